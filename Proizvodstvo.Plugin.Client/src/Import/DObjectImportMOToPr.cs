/*
 * Imports a tree of file objects into the active part, mapping each file object to a database row.
 * Import walks the tree depth-first through CreateObjects. For each node, CreateObject finds or
 * creates a row, and GetLink finds or adds the link from the parent row and marks it with
 * LinkFlagClear. After a parent's children are handled, that parent's links without the mark are
 * pruned, so the mark decides which existing links survive. The importedRows and importedLinks
 * maps record results per file object. When the walk ends, even on an exception, every imported
 * TechMarshrut row is checked in.
 */
using System;
using System.Linq;
using Calculation.Database;
using Calculation.Service;
using Calculation.Forms;
using Calculation.Database.Service.Import;

namespace Proizvodstvo.Plugin.Client.Import
{
    /// <summary>
    /// Импорт каждого объекта дерева изделия
    /// </summary>
    public class DObjectImportMOToPr : DObjectImportBase
    {
        #region Методы
            /// <summary>
            /// Both conditions must hold: the active part id equals ProizvodstvoPart, and FileType
            /// or FileType1 on the root of the object's tree equals "MO". Convert.ToString turns a
            /// null value into an empty string, so an absent value fails the comparison.
            /// </summary>
            public override bool CanImport(Row row, DObject obj)
            {
                return Part.ActivePart.Id == Service.SystemConsts.ProizvodstvoPart
                    && (Convert.ToString(obj.TopParent.GetValue("FileType")) == "MO" 
                    || Convert.ToString(obj.TopParent.GetValue("FileType1")) == "MO");
            }

            public override void Import(Task task, Row row, DObject obj)
            {
                base.Import(task, row, obj);

                var tmpObj = obj.Childs[0];
                int index = 0;
                try
                {
                    // The total is the count DObject.GetAll returns for the root. The index is
                    // passed by reference, so all recursion levels advance one shared counter.
                    CreateObjects(task, null, obj, ref index, DObject.GetAll(obj).Count);
                }
                finally
                {
                    // The finally block runs even when the walk throws, so every TechMarshrut row
                    // recorded in importedRows is checked in, including those CreateObject checked
                    // out.
                    foreach (Row child in importedRows.Values)
                    {
                        if (child.ChapterElement.Type == "TechMarshrut")
                        {
                            child.CheckIn(false);
                        }
                    }
                }
            }

            /// <summary>
            /// For the root call objRow is null, so no links are made or pruned at that level; only
            /// the root's children get rows.
            /// </summary>
            private void CreateObjects(Task task, Row objRow, DObject obj, ref int index,  int total)
            {
                // Progress is the share of file objects visited so far. For example, 30 of 120
                // gives 25. The total is counted from the whole imported tree.
                int percent = (int)((double)index / total * 100);
                task.ReportProgress(percent, "Импорт объектов");
                
                foreach (DObject child in obj.Childs)
                {
                    // CreateObject returns null for unknown or unmatched nodes. Such a node gets
                    // no link and its subtree is skipped, though index still counts the node
                    // itself.
                    Row childRow =  CreateObject(objRow, child);

                    if (objRow != null && childRow != null)
                    {
                        Link link = GetLink(objRow, childRow, child);
                    }
                    index++;

                    // UpdateChilds returns true for every object, so descent depends only on
                    // whether the child got a row.
                    if (UpdateChilds(child) && childRow != null)
                        CreateObjects(task, childRow, child, ref index, total);
                }

                // Pruning runs only after every child of this node has been linked, so the
                // LinkFlagClear marks set by GetLink in this call are already in place.
                if (objRow != null)
                {
                    var Links = new LinkList(objRow.OwnLinks);

                    bool CheckNotAffected = true;
                    // CheckNotAffected defaults to true; a file object that sets it to false keeps
                    // all existing links of its row.
                    if (obj.HasValue("CheckNotAffected"))
                    {
                        CheckNotAffected = (bool)obj.GetValue("CheckNotAffected");
                    }

                    // Удаляем лишние связи
                    if (CheckNotAffected)
                    {
                        var RemoveList = new LinkList();
                        // A link lacking LinkFlagClear was not matched by any file child in this
                        // import. Under an Izdelie parent only such TechMarshrut links are
                        // removed; other child types are kept.
                        foreach (Link link in Links)
                            if (!link.FlagExist(LinkFlagsTemp.LinkFlagClear))
                                if (objRow.ChapterElement.Type == "Izdelie" && link.ChildChapter.Type != "TechMarshrut")
                                {
                                    //При корректировании МО не удаляем техпроцессы.
                                    continue;
                                }
                                else
                                    RemoveList.Add(link);

                    // For links flagged LinkFlagTempHistory the child row is deleted after
                    // detaching. For the rest only the link itself is deleted.
                    foreach (Link link in RemoveList)
                            if (link.FlagExist(LinkFlags.LinkFlagTempHistory))
                            {
                                objRow.RemoveLink(link);
                                link.ChildRow.Delete();
                            }
                            else
                            {
                                objRow.RemoveLink(link);
                                link.Delete();
                            }
                    }
                }
            }

            /// <summary>
            /// An existing own link to childRow is reused, otherwise one is added. Either way it is
            /// saved and marked LinkFlagClear so the pruning in CreateObjects keeps it. The result
            /// is stored in importedLinks under the file object even when it is null.
            /// </summary>
            public Link GetLink(Row objRow, Row childRow, DObject child)
            {
                Link link = objRow.OwnLinks.Find(x => (x as Link).ChildRow == childRow) as Link;

                if (link == null)
                    link = objRow.AddLink(childRow);

                if (link != null)
                {
                    link.Save();
                    link.SetFlag(LinkFlagsTemp.LinkFlagClear);
                }
                else
                    API.PrintError(string.Format("Не удалось создать связь между объектами '{0}' и '{1}'", objRow, childRow));

                importedLinks[child] = link;

                return link;
            }

            private bool UpdateChilds(DObject obj)
            {
                return true;
            }

            /// <summary>
            /// Создает объект
            /// </summary>
            /// <param name="parentRow">Родительский объект</param>
            /// <param name="obj">Объект из файла</param>
            private Row CreateObject(Row parentRow, DObject obj)
            {
                // The row stays null unless a type branch fills it. An empty ObjectType, an
                // unknown chapter or an unhandled type therefore returns null, and nothing is
                // saved or recorded.
                Row row = null;
                string objectType = (string) obj.GetValue("ObjectType");

                if (!string.IsNullOrEmpty(objectType))
                {
                    Chapter chapter = Part.GetChapter(objectType) as Chapter;
                    if (chapter == null)
                        return null;

                    string description = Convert.ToString(obj.GetValue("Description"));
                    string name = Convert.ToString(obj.GetValue("Name"));
                    string code = Convert.ToString(obj.GetValue("Code"));
                    
                    // Izdelie rows are never created here. An existing row is matched by
                    // Description, and a miss returns null, which stops descent into that branch.
                    if (chapter.IChapter.Type == "Izdelie")
                    {
                        dynamic Izdelie = chapter.GetBaseRow("Description", description);
                        if (Izdelie == null)
                            return null;
                        row = Izdelie;
                    }

                    ///Создание и заполнение объектов ТехМаршрутов
                    if (objectType == "TechMarshrut")
                    {
                        // TechMarshrut is matched by Code. A new one takes a default name from the
                        // parent's imported row and is attached to it through SetTechMarshrut. An
                        // existing one is checked out so it can be edited; Import checks it in at
                        // the end.
                        dynamic TechMarshrut = chapter.GetBaseRow("Code", code);
                        if (TechMarshrut == null)
                        {
                            TechMarshrut = chapter.CreateObject();

                            dynamic mdRow = GetImportedObject(obj.Parent);
                            if (mdRow == null)
                                return null;

                            TechMarshrut.Name = TechMarshrut.GetDefaultTechMarshrutName(mdRow);
                            mdRow.SetTechMarshrut(TechMarshrut);
                        }
                        else
                            (TechMarshrut as Row).CheckOut();

                        // A non-empty file name overrides the default name. The code is always
                        // written back.
                        if (!string.IsNullOrEmpty(name))
                            TechMarshrut.Name = name;
                        TechMarshrut.Code = code;
                        
                        row = TechMarshrut;
                    }

                    ///Создание и заполнение объектов ТехПроцессов
                    if (objectType == "TechProcess")
                    {
                        // A new TechProcess is named from the parent's imported row and its
                        // Izdelie, gets that row as TechMarshrut and is marked Actual. An existing
                        // match by Code is edited in place.
                        dynamic TechProcess = chapter.GetBaseRow("Code", code);
                        if (TechProcess == null)
                        {
                            TechProcess = chapter.CreateObject();
                            
                            dynamic mdRow = GetImportedObject(obj.Parent);
                            if (mdRow == null)
                                return null;
                            
                            TechProcess.Name = mdRow.GetDefaultTechProcessName(TechProcess, mdRow.Izdelie);
                            TechProcess.TechMarshrut = mdRow;
                            TechProcess.Actual = true;
                        }

                        if (!string.IsNullOrEmpty(name))
                            TechProcess.Name = name;
                        TechProcess.Code = code;

                        row = TechProcess;
                    }
                    
                    ///Создание и заполнение объектов Операций
                    if (objectType == "Oper")
                    {
                        string operType = Convert.ToString(obj.GetValue("OperType"));
                        // The operation type is looked up by Name in the OperType chapter. A miss
                        // prints a message and the node is skipped.
                        dynamic OperType = (Part.GetChapter("OperType") as ChapterElement).GetBaseRow("Name", operType);

                        if (OperType == null)
                        {
                            API.PrintMessage(string.Format("Операция '{0}' не найдена", operType));
                            return null;
                        }

                        int iNomer = obj.Parent.Childs.IndexOf(obj);
                        string nomerOper = Convert.ToString(obj.GetValue("NomerOper"));

                        dynamic TechProcess = GetImportedObject(obj.Parent);
                        if (TechProcess == null)
                            return null;
                        // Operations are matched by Code only among the Oper links of this
                        // TechProcess row, so the same code under another process yields a
                        // separate operation. An empty code skips the node.
                        ObjectBaseList OperList = (TechProcess as Row).OwnLinks.FindChapterLinks("Oper").ToObjectsList();

                        dynamic Oper = null;

                        if (!string.IsNullOrEmpty(code))
                        {
                            Oper = OperList.Find(x => ((dynamic)x).Code == code);
                        }
                        else
                            return null;

                        if (Oper == null)
                        {
                            // A new operation gets its type and is added through CreateOper on the
                            // process. NomerOper is overwritten only when the file supplies one.
                            Oper = chapter.CreateObject();
                            Oper.OperType = OperType;
                            TechProcess.CreateOper(Oper, true);
                        }
                        
                        if (!string.IsNullOrEmpty(nomerOper))
                            Oper.NomerOper = nomerOper;
                        Oper.Code = code;

                        row = Oper;
                    }

                    ///Создание и заполнение объектов Трудозатрат на рабочих или производственных местах
                    if (objectType == "RabMestoNorma")
                    {
                        string operType = Convert.ToString(obj.GetValue("OperType"));
                        int TPz = Convert.ToInt32(obj.GetValue("TPz"));
                        int TSht = Convert.ToInt32(obj.GetValue("TSht"));
                        string rabMesto = Convert.ToString(obj.GetValue("RabMesto"));

                        // The first RabMestoNorma linked to the parent row is reused whatever the
                        // file holds. A new one is created only when none is linked.
                        dynamic RabMesto = parentRow.OwnLinks.FindChapterLinks("RabMestoNorma").ToObjectsList().First;
                        if (RabMesto == null)
                        {
                            RabMesto = chapter.CreateObject();
                        }

                        // Times of zero or less leave stored values unchanged, and a null value
                        // converts to 0, so it is ignored the same way. For example, TPz 0 with
                        // TSht 15 updates only TSh.
                        if  (TPz > 0)
                            RabMesto.TPz = TPz;

                        if (TSht > 0)
                            RabMesto.TSh = TSht;

                        row = RabMesto;
                    }
                }

                // Each row a branch returns is saved, flagged InSpecObject and stored in
                // importedRows under its file object. The check-in loop in Import depends on that
                // map.
                if (row != null)
                {
                    row.Save();
                    row.SetFlag(ObjectFlagsTemp.InSpecObject);
                    importedRows[obj] = row;
                }
                return row;
            }

            public override void AfterSave()
            {
                base.AfterSave();
            }
        #endregion
    }
}
