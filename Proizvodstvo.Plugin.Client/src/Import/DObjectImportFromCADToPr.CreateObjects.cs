/*
 * Imports a tree of source objects into database rows by walking it depth-first and recursing into
 * each child. For every child it creates or finds the row, then creates or updates the
 * parent-to-child link with quantity, unit, position and item index. Each link it touches is
 * flagged Updated in the createdObjects pass. After the children are done it applies type-specific
 * steps: check-in for routes and a default work-place norm for operations. It then deletes links
 * added by an earlier import that this run did not touch.
 */
using System;
using System.Threading.Tasks;
using System.Data;
using System.Data.OleDb;
using Calculation.Database;
using Calculation.Database.Service;
using Calculation.Service;
using Calculation.Forms;
using Calculation.Interfaces;
using Calculation.Database.Service.Import;
using System.IO.Compression;

using Proizvodstvo.Plugin.Server;

namespace Proizvodstvo.Plugin.Client.Import
{
    public partial class DObjectImportFromCADToPr : DObjectImportBase
    {
        
        private void CreateObjects(Calculation.Forms.Task task, Row objRow, DObject obj, ref int index, int total)
        {
            // Percentage of objects processed so far, e.g. index 5 of total 20 gives 25.
            int val =(int)( (double)index/ (double)total*100);
            task.ReportProgress(val, "Импорт объектов");
            // Checked with a null child row, so this decides whether the row's composition as a
            // whole may change; it also gates the removal pass at the end.
            bool canupdate = CanUpdateSostav(objRow, null, obj);

            string name = "";
            if (objRow != null)
                name = Convert.ToString(objRow["Name"]);
            
            
            if (!canupdate)
                API.PrintOutput(new ImportEvent(String.Format("Объект '{0}' помечен как необновляемый", objRow.Caption), EventResult.SoftError, "Импорт: Не обновлять", obj));

            
            // Children are processed before the parent's own type-specific steps and the removal
            // pass.
            foreach (var child in obj.Childs)
            {
                var childRow = CreateObject(objRow, child);
                if (objRow != null && childRow != null)
                {
                    // Remembers which row each source child was mapped to.
                    createdObjects[child] = childRow;
                    bool canupdate2 = CanUpdateSostav(objRow, childRow, obj);
                    string pos = Convert.ToString(child.GetValue("Position"));

                    // Without a position, the first link to this child row is reused.
                    var link = objRow.OwnLinks.Find(x => (x as Link).ChildRow == childRow) as Link;
                    // With a position, only a link with the same position or an empty one matches.
                    // A child that repeats under another position therefore gets a link of its
                    // own.
                    if (child.HasValue("Position"))
                        link =  objRow.OwnLinks.Find(x => ((x as Link).ChildRow == childRow) && (((dynamic)x).Position == pos || ((dynamic)x).Position == "")) as Link;

                    if (canupdate2)
                    {
                        if (link == null)
                        {
                            link = objRow.AddLink(childRow);
                            // AddByImport marks the link as owned by the import, which is what
                            // lets a later run remove it.
                            link.SetFlag(LinkFlags.AddByImport);
                        }
                        if (link != null)
                        {
                            double kolvo = Convert.ToDouble(child.GetValue("Kolvo"));
                            // The quantity is written only when the source actually carries one.
                            if (child.HasValue("Kolvo"))
                                SetValue(link, "Kolvo", kolvo);

                            // With no unit in the source, the child row's own quantity unit is
                            // used.
                            if (child.HasValue("KolvoEdIzm"))
                                SetValue(link, "Ed_Izm", child.GetValue("KolvoEdIzm"));
                            else
                                SetValue(link, "Ed_Izm", ((dynamic)childRow).KolvoEd_Izm);
                            
                            if (child.HasValue("Position"))
                                SetValue(link, "Position", child.GetValue("Position"));
                            if (child.HasValue("ItemIndex"))
                                SetValue(link, "ItemIndex", child.GetValue("ItemIndex"));
                            link.Save();
                            // Marks the link as touched in this run so the removal pass keeps it.
                            link.SetFlag(LinkFlagsTemp.Updated);
                            // The script hook may return a different link, which replaces the
                            // current one.
                            link = CADScript.ExecuteMethod("AfterCreateLink", GetFileType(obj), obj, link) as Link;
                        }
                        else API.PrintError(String.Format("Не удалось создать связь между объектами '{0}' и '{1}'", objRow, childRow));
                        
                    }

                    
                    
                    // Links of rows whose composition may not change are still flagged, so they
                    // are never removed.
                    if (link != null)
                    {
                        link.SetFlag(LinkFlagsTemp.Updated);
                    }
                    //для операц на маршрутах            
                    if (childRow.ChapterElement.Type == "TechMarshrut" && objRow.ChapterElement.Type == "Izdelie")
                    {
                        // Only an actual route becomes the item's route, but the item row is saved
                        // in either case.
                        if (((dynamic)childRow).Actual)
                        {
                            ((dynamic)objRow).TechMarshrut = childRow;
                        } 
                        objRow.Save();                       
                    }                   
                }

                // The counter grows per child before recursion, so progress counts the tree
                // depth-first.
                index++;
                // Recursion goes only into children that UpdateChilds allows, with the child row
                // as the new parent.
                if (UpdateChilds(objRow, childRow, child))
                    CreateObjects(task, childRow, child, ref index, total);
            }

            // The top call has no parent row; only its children are processed.
            if (objRow == null) return;
            // A route is checked in only after all its children have been linked.
            if (objRow != null && objRow.ChapterElement.Type == "TechMarshrut")
                objRow.CheckIn(false);

            if (objRow != null && objRow.ChapterElement.Type == "Oper")
            {
                // An operation needs one work-place norm. The first existing one is used,
                // otherwise one is created and linked.
                dynamic rabMestoNorma = objRow.OwnLinks.FindChapterLinks("RabMestoNorma").ToObjectsList().First;
                if (rabMestoNorma == null)
                {
                    rabMestoNorma = Part.ActivePart.FindChapter("RabMestoNorma").CreateObject();
                    Link link = objRow.AddLink(rabMestoNorma);
                    link.Save();
                }
                    
                // Only empty fields are filled from the operation type, so values set earlier are
                // kept. For example, TPz 0 with an operation-type TPz of 12 gives TPz 12, and
                // TPzPlan 12 as well if it was 0.
                if (rabMestoNorma.RabMesto == null)
                    rabMestoNorma.RabMesto = ((dynamic)objRow).OperType.RabMesto;

                if (rabMestoNorma.TPz == 0)
                {
                    rabMestoNorma.TPz = ((dynamic)objRow).OperType.TPz;
                }
                if (rabMestoNorma.TSh == 0)
                {
                    rabMestoNorma.TSh = ((dynamic)objRow).OperType.TSh;
                }
                    
                if (rabMestoNorma.TPzPlan == 0)
                { 
                    rabMestoNorma.TPzPlan = ((dynamic)objRow).OperType.TPz;
                }
                if (rabMestoNorma.TShPlan == 0)
                    rabMestoNorma.TShPlan = ((dynamic)objRow).OperType.TSh;
                rabMestoNorma.Save();
                
            }
            
            // Link list that the removal pass walks, while removals are applied to objRow
            // afterwards.
            LinkList links = new LinkList(objRow.OwnLinks);

            if (canupdate)
            {
                // Defaults used when neither the object nor any parent sets the option; technology
                // links are excluded from removal by default.
                bool CheckNotAffected = true;
                bool CheckPocup = true;
                bool CheckConstr = true;
                bool CheckTech = false;
                
                // Each option is read from the object first, then from the first parent that has
                // it.
                if (obj.HasValue("CheckNotAffected"))
                {
                    CheckNotAffected = (bool)obj.GetValue("CheckNotAffected");
                }
                else
                {
                    var property = obj.FindValueInParents("CheckNotAffected");
                    if (property != null)
                        CheckNotAffected = (bool)property.GetValue("CheckNotAffected");
                }

                if (obj.HasValue("CheckPocup"))
                {
                    CheckPocup = (bool)obj.GetValue("CheckPocup");
                }
                else
                {
                    var property = obj.FindValueInParents("CheckPocup");
                    if (property != null)
                        CheckPocup = (bool)property.GetValue("CheckPocup");
                }


                if (obj.HasValue("CheckConstr"))
                {
                    CheckConstr = (bool)obj.GetValue("CheckConstr");
                }
                else
                {
                    var property = obj.FindValueInParents("CheckConstr");
                    if (property != null)
                        CheckConstr = (bool)property.GetValue("CheckConstr");
                }


                if (obj.HasValue("CheckTech"))
                {
                    CheckTech = (bool)obj.GetValue("CheckTech");
                }
                else
                {
                    var property = obj.FindValueInParents("CheckTech");
                    if (property != null)
                        CheckTech = (bool)property.GetValue("CheckTech");
                }
                
                // Only links that were added by import, were not touched in this run and are not
                // excluded by category are collected. For example, with CheckPocup false a
                // purchased-item link is always kept.
                if (CheckNotAffected)
                {
                    LinkList remove = new LinkList();
                    foreach (Link link in links)
                    {
                        if (!CheckPocup)
                        {
                            if (IsPocup(obj, objRow, link))
                                continue;
                        }

                        if (!CheckTech)
                        {
                            if (IsTech(obj, objRow, link))
                                continue;
                        }

                        if (!CheckConstr)
                        {
                            if (IsConstr(obj, objRow, link))
                                continue;
                        }

                        if (!link.FlagExist(LinkFlags.AddByImport))
                            continue;

                        if (link.FlagExist(LinkFlagsTemp.Updated))
                            continue;

                        remove.Add(link);
                    }

                    // Removal happens after collection, so the list being walked is not altered
                    // mid-loop.
                    foreach (Link link in remove)
                    {
                        objRow.RemoveLink(link);
                        link.Delete();
                        // An Outside link also owns its child row, so that row is deleted with the
                        // link.
                        if (link.FlagExist(LinkFlags.Outside))
                        {
                            link.ChildRow.Delete();
                        }
                    }
                }
            }

        }
    }
}
