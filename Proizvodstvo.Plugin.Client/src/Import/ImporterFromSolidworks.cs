/*
 * Imports a product structure from a spreadsheet or an XML file into the database. Import lets the
 * user pick the file and starts a background task. For XML, DoTaskXml hands the loaded tree to the
 * import form or the import helper. For xlsx, DoTask checks the positions, builds a DObject tree
 * from the dotted positions and shows it in the import form. CreateObjects then walks that tree
 * recursively, using CreateObject to find or create a row for each node and linking it to its
 * parent row with quantity and position. Both tasks hold the DBMessagesService lock until they
 * finish, error or not.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Calculation.Forms;
using Calculation.Interfaces;
using Calculation.Service;
using Calculation.Database;
using Calculation.Database.Service;
using Microsoft.CSharp.RuntimeBinder;
using Excel.Plugin;

namespace Proizvodstvo.Plugin.Client.Import
{
    /// <summary>
    /// Entry point and worker routines for importing a structure. The tasks share no state; every
    /// call works on the file name passed to it.
    /// </summary>
    public class ImporterFromSolidworks
    {
        /// <summary>
        /// Chooses the worker by file extension, and the file name reaches the worker as
        /// args.Argument. A name that ends in neither extension starts no task.
        /// </summary>
        public void Import()
        {
            var open = new System.Windows.Forms.OpenFileDialog();
            open.Filter = "Файлы данных (*.xlsx;*.xml)|*.xlsx;*.xml;";
            if (open.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // The name is lower-cased first, so ".XLSX" and ".Xml" are accepted too.
                if (open.FileName.ToLower().EndsWith(".xlsx"))
                {
                    var task = Task.AddTask("Импорт из Solidworks", DoTask);
                    task.StartTask(open.FileName);
                }
                if (open.FileName.ToLower().EndsWith(".xml"))
                {
                    var task = Task.AddTask("Импорт из Solidworks", DoTaskXml);
                    task.StartTask(open.FileName);
                }
            }
        }

        /// <summary>
        /// Loads an XML file into a DObject tree through ImporterFromSolidworksPDM.LoadXml, then
        /// imports it. It does not go through CreateObjects as the xlsx path does.
        /// </summary>
        private void DoTaskXml(Task task, DoWorkEventArgs args)
        {
            // The lock is taken before the try, and the matching Unlock in the finally block runs
            // even when loading or importing throws.
            DBMessagesService.Lock(true);
            try
            {
                var file = (string)args.Argument;
                var importer = new ImporterFromSolidworksPDM();
                DObject result = importer.LoadXml(file);
                // The ShowImportWindow option decides between the interactive form and a direct
                // import through DObjectImportHelper.
                if (ProizvodstvoPlugin.Instance.Options.ShowImportWindow)
                    Calculation.Forms.Import.DObjectImportForm.Execute(result, null, false);
                else
                    (new Calculation.Forms.Import.DObjectImportHelper()).Import(result, true, true);
            }
            finally 
            {
                DBMessagesService.Unlock();
            }
        }

        /// <summary>
        /// Reads the first listed worksheet into a DataTable and runs two passes over its rows. The
        /// first pass rejects duplicate positions. The second builds a DObject tree in which each
        /// node's SumPos holds its cleaned position. Then the tree is shown and written to the
        /// database.
        /// </summary>
        private void DoTask(Task task, DoWorkEventArgs args)
        {
            DBMessagesService.Lock(true);
            // Declared outside the try so that the finally block can dispose it. It stays null if
            // opening the file throws.
            OfficeOpenXml.ExcelPackage package = null;
            try
            {
                var file = (string)args.Argument;
                package = new OfficeOpenXml.ExcelPackage(new System.IO.FileInfo(file));
                var sheet = package.Workbook.Worksheets[1];
                var data = sheet.ToDataTable(true);
                int index = 0;

                var obj = new DObject();

                task.ReportProgress(0, "Разбор файла");
                // Both passes stop at this count. An empty sheet gives an empty tree, and
                // CreateObjects then has no children to visit.
                int count = data.Rows.Count;
                // Reads row 0 only when the sheet has rows. The value is
                // overwritten in the second pass before it is used.
                var posObj = count > 0 ? Convert.ToString(data.Rows[index][0]) : "";
                var recordedPos = new List<string>();
                var posErrors = new List<string>();
                // The first pass only gathers errors, so every duplicate is reported in one
                // message and no object is built when any exists. Rows with an empty position are
                // not checked.
                while (index < count)
                {
                    var pos = Convert.ToString(data.Rows[index][0]);
                    if (!string.IsNullOrEmpty(pos))
                    {
                        if (recordedPos.Contains(pos))
                        {
                            posErrors.Add("Дублирование позиции в строке №" + index);
                        }
                        else
                        {
                            recordedPos.Add(pos);
                        }
                    }
                    index++;
                }
                // The index goes back to zero so the second pass starts again from the first row.
                index = 0;
                if (posErrors.Count > 0)
                {
                    throw new NotifyException(String.Join(Environment.NewLine, posErrors));
                }

                // The second pass skips rows whose position or type is empty. Parents must come
                // before their children in the sheet, because the parent is looked up among nodes
                // already added.
                while (index < count)
                {
                    posObj = Convert.ToString(data.Rows[index][0]);
                    if (!string.IsNullOrEmpty(posObj))
                    {
                        var row = data.Rows[index];
                        // The columns Тип, Art.-/Zeichn.-Nr., Benennung, Кол., Weight, Revision,
                        // EVRARIA-Nr., Поверхность and Длина are read without a check, and DataRow
                        // throws if a named column does not exist. The other columns are tested
                        // first.
                        var type = Convert.ToString(row["Тип"]);

                        if (type != null)
                        {
                            // Type prefixes become the codes used by CreateObject. "11." and "12."
                            // do not match "1.", because their second character is not a dot. A
                            // value with no known prefix is kept as it stands.
                            if (type.StartsWith("1.")) type = "СБЕ";
                            if (type.StartsWith("2.")) type = "ДЕТ";
                            if (type.StartsWith("3.")) type = "КРП";
                            if (type.StartsWith("4.")) type = "ПОК";
                            if (type.StartsWith("5.")) type = "МАТ";
                            if (type.StartsWith("11.")) type = "СБЕ1";
                            if (type.StartsWith("12.")) type = "ДЕТ1";
                            if (type.StartsWith("9.")) type = "КОМ";
                        }
                        if (!string.IsNullOrEmpty(type))
                        {
                                // num is the last part of the position and sum_pos is everything
                                // before it, which names the parent.
                                int num = 0;
                                string sum_pos = "";
                                try
                                {
                                    posObj = posObj.Replace(",", ".");
                                    // Removing "\r\n" before "\n" clears both kinds of line
                                    // break from the position.
                                    posObj = posObj.Replace("\r\n", "");
                                    posObj = posObj.Replace("\n", "");
                                    // For example, "1,2,3" becomes "1.2.3" and splits into num 3
                                    // and sum_pos "1.2". "5" gives num 5 and an empty sum_pos.
                                    // "1.A" fails in ToInt32, and the error is rethrown with the
                                    // row number.
                                    var posSplit = posObj.Split(new char[] { '.' });
                                    num = Convert.ToInt32(posSplit[posSplit.Length - 1]);
                                    sum_pos = String.Join(".", posSplit, 0, posSplit.Length - 1);
                                }
                                catch (Exception ex)
                                {
                                    throw new NotifyException("Не удалось разобрать позицию в строке №" + index + Environment.NewLine + ex.Message);
                                }
                                // A node hangs under the node whose SumPos equals its prefix. A
                                // one-part position goes under the node with SumPos "0", and "0"
                                // itself goes under the root.
                                var parent = obj;
                                if (!string.IsNullOrEmpty(sum_pos))
                                    parent = obj.FindFirstByValue("SumPos", sum_pos);
                                else
                                {
                                    if (posObj != "0") parent = obj.FindFirstByValue("SumPos", "0");
                                }

                                // Convert.ToString gives an empty string for DBNull. The null
                                // checks only guard against other values.
                                string description = Convert.ToString(row["Art.-/Zeichn.-Nr."]);
                                if (description == null)
                                    description = "";
                                description = description.Trim();
                                string name = Convert.ToString(row["Benennung"]);
                                if (name == null)
                                    name = "";
                                name = name.Trim();
                                // Name1 and Description1 are the trimmed texts with line breaks
                                // turned into spaces. Description1 is later used as the code and
                                // article of purchased items.
                                string name1 = name.Replace(Environment.NewLine, " ").Replace("\n", " ");
                                string description1 = description.Replace(Environment.NewLine, " ").Replace("\n", " ");
                                // The quantity is read with no fallback, unlike weight and area,
                                // so a value that does not convert stops the import.
                                double kolvo = Convert.ToDouble(row["Кол."]);
                                string weight = Convert.ToString(row["Weight"]);
                                double dweight = 0;
                                if (!string.IsNullOrEmpty(weight))
                                {
                                    weight = weight.Replace(".", ",");
                                    try
                                    {
                                        dweight = Convert.ToDouble(weight);
                                    }
                                    catch
                                    {
                                        API.PrintWarning("масса в строке №" + index + " не число");
                                    }
                                }
                                // A revision of "-" counts as empty. The replacements that follow
                                // turn Cyrillic А, В, С and Е into the Latin letters that look the
                                // same, and print a message for each.
                                var nomerversion = Convert.ToString(row["Revision"]);
                                if (nomerversion == "-")
                                    nomerversion = "";
                                if (nomerversion.Contains("А"))
                                {
                                    nomerversion = nomerversion.Replace("А", "A");
                                    API.PrintMessage("Номер версии содержал русскую букву А в строке №" + index);
                                }
                                if (nomerversion.Contains("В"))
                                {
                                    nomerversion = nomerversion.Replace("В", "B");
                                    API.PrintMessage("Номер версии содержал русскую букву В в строке №" + index);
                                }
                                if (nomerversion.Contains("С"))
                                {
                                    nomerversion = nomerversion.Replace("С", "C");
                                    API.PrintMessage("Номер версии содержал русскую букву С в строке №" + index);
                                }
                                if (nomerversion.Contains("Е"))
                                {
                                    nomerversion = nomerversion.Replace("Е", "E");
                                    API.PrintMessage("Номер версии содержал русскую букву Е в строке №" + index);
                                }
                                var article = Convert.ToString(row["EVRARIA-Nr."]);
                                var area = Convert.ToString(row["Поверхность"]);
                                double darea = 0;
                                if (!string.IsNullOrEmpty(area))
                                {
                                    try
                                    {
                                        area = area.Replace(".", ",");
                                        darea = Convert.ToDouble(area);
                                        // Math.Round with no mode rounds half to even, so an area
                                        // of 12.5 is stored as 12 and 13.5 as 14.
                                        darea = Math.Round(darea);
                                    }
                                    catch
                                    {
                                        API.PrintWarning("площадь в строке №" + index + " не число");
                                    }
                                }

                                // Each row becomes a child node holding its values. NameEx,
                                // ConstructorMaterial, CoatType and EdIzm are set only when their
                                // columns exist, and CreateObject and CreateObjects test for them
                                // with HasValue.
                                var values = new DObject();
                                var dlina = Convert.ToString(row["Длина"]);
                                if (data.Columns["Benennung EN."] != null)
                                {
                                    var nameex = Convert.ToString(row["Benennung EN."]);
                                    values.SetValue("NameEx", nameex);
                                }
                                if (data.Columns["Halbzeug"] != null && data.Columns["MATERIAL"] != null)
                                {
                                    var matshort = Convert.ToString(row["Halbzeug"]);
                                    var mat = Convert.ToString(row["MATERIAL"]);

                                    var all = matshort;
                                    // Both parts give "semi/material". If only one part is
                                    // filled, that part is used.
                                    if (!string.IsNullOrEmpty(matshort) && !string.IsNullOrEmpty(mat))
                                    {
                                        all = string.Join("/",matshort, mat);
                                    }
                                    else
                                        all = string.IsNullOrEmpty(mat) ? matshort : mat;
                                    values.SetValue("ConstructorMaterial", all);
                                }
                                if (data.Columns["Покрытие"] != null)
                                {
                                    var coattype = Convert.ToString(row["Покрытие"]);
                                    values.SetValue("CoatType", coattype);
                                }
                                if (data.Columns["Единицы измерения"] != null)
                                {
                                    var edizm = Convert.ToString(row["Единицы измерения"]);
                                    values.SetValue("EdIzm", edizm);
                                }

                                values.SetValue("Dlina", dlina);
                                // SumPos holds the cleaned full position, and rows further down
                                // look for their parent by this value.
                                values.SetValue("SumPos", posObj);
                                values.SetValue("Position", num);
                                values.SetValue("NomerVersion", nomerversion);
                                values.SetValue("Description", description);
                                values.SetValue("Name", name);
                                values.SetValue("Kolvo", kolvo);
                                values.SetValue("Description1", description1);
                                values.SetValue("Name1", name1);
                                values.SetValue("Type", type);
                                values.SetValue("Weight", dweight);
                                values.SetValue("Article", article);
                                values.SetValue("Area", darea);
                                // A null parent means no earlier row had the prefix as its
                                // position. The import then stops with an error naming the node.
                                if (parent != null)
                                    parent.AddChild(values);
                                else
                                {
                                    throw new NotifyException(string.Format("Для объекта '{0}' не найден родитель, возможно неправильно указана позиция", values));
                                }
                        }
                    }
                    index++;
                }

                index = 0;
                // The tree is shown in the import form before any database object is created or
                // linked.
                Calculation.Forms.Import.DObjectImportForm.Execute(obj, null, false);
                // The counter starts at zero and the total is the node count from DObject.GetAll,
                // which CreateObjects uses to work out the progress percentage.
                CreateObjects(task, null, obj, ref index, DObject.GetAll(obj).Count);
            }
            finally 
            {
                // The package is disposed before the lock is released, and both happen even when a
                // pass throws.
                if (package != null)
                    package.Dispose();
                DBMessagesService.Unlock();
            }
        }

        /// <summary>
        /// Handles one tree level and recurses. For each child it gets a row from CreateObject and
        /// links it under objRow. It recurses into the child unless UpdateChilds says no. Then it
        /// removes this row's links that the run did not touch. At the root, objRow is null, so no
        /// links are made there. index counts visited nodes across all levels, because it is passed
        /// by ref.
        /// </summary>
        private void CreateObjects(Task task, Row objRow, DObject obj, ref int index, int total)
        {
            // For example, index 30 of total 120 reports 25 percent.
            var val = (int)(((double)index / (double)total) * 100);
            task.ReportProgress(val, "Импорт объектов");
            var canupdate = CanUpdateSostav(objRow, null, obj);
            // This message reads objRow.Caption. It can only be reached with a non-null row,
            // because CanUpdateSostav returns false only for one.
            if (!canupdate)
                API.PrintOutput(new ImportEvent(String.Format("Объект '{0}' помечен как необновляемый", objRow.Caption), EventResult.Success, "Импорт: Не обновлять", obj));
            foreach (DObject child in obj.Childs)
            {
                
                var type = (string)child.GetValue("Type");
                // The row is created or found even when the parent may not be updated.
                // CreateObject returns null for an unknown type, or for a missing item of type
                // СБЕ1, ДЕТ1 or КОМ.
                var childRow = CreateObject(child);
                // A null parent row or child row means no link for this child, but the recursion
                // below still goes into the child.
                if (objRow != null && childRow != null)
                {
                    bool canupdate2 = CanUpdateSostav(objRow, childRow, obj);
                    if (canupdate2)
                    {
                        string pos = System.Convert.ToString(child.GetValue("Position"));
                        // An existing link is reused only when both the child row and the Position
                        // text match. The same child at two positions gets two links.
                        var link = objRow.OwnLinks.Find(x => (x as Link).ChildRow == childRow && ((dynamic)x).Position == pos) as Link;

                        if (link == null)
                        {
                            link = objRow.AddLink(childRow);
                        }
                        if (link != null)
                        {
                            double kolvo = Convert.ToDouble(child.GetValue("Kolvo"));
                            // Quantities are converted only when the sheet had a units column, and
                            // only for type МАТ.
                            if (child.HasValue("EdIzm"))
                            {
                                string mat = Convert.ToString(child.GetValue("Name"));
                                if (type == "МАТ")
                                {
                                    
                                    string dlina2 = System.Convert.ToString(child.GetValue("Dlina"));
                                    // The double replacement shrinks runs of up to four spaces, so
                                    // "1500    мм" becomes "1500 мм". The first token is the
                                    // number and the second is the unit.
                                    dlina2 = dlina2.Trim().Replace("  ", " ").Replace("  ", " ");

                                    var dlinaOp = dlina2.Split(new char[] { ' '});
                                
                                    double value = 0;
                                    string ed_izm = Convert.ToString(child.GetValue("EdIzm"));
                                    if (String.IsNullOrEmpty(((dynamic)childRow).Ed_Izm))
                                        API.PrintError(String.Format("Для материала {0} не задана базовая единица измерения", mat), "", childRow);
                                    // With a length that parses, the quantity is multiplied by the
                                    // length in the base unit. For example, quantity 2 with a
                                    // converted length of 1.5 gives 3.
                                    if (!string.IsNullOrEmpty(dlina2) && double.TryParse(dlinaOp[0], out value))
                                    {
                                        
                                        // A length with no unit token is taken as "мм".
                                        ed_izm = "мм";
                                        if(dlinaOp.Length>1)
                                        {
                                            ed_izm = dlinaOp[1];
                                        }
                                        value = ((dynamic)childRow).ConvertToBaseEdIzm(value, ed_izm);
                                        // A zero result counts as a failed conversion, and the
                                        // quantity stays as it was.
                                        if (value != 0)
                                        {
                                            kolvo *= value;
                                    
                                        }
                                        else
                                        {
                                            API.PrintError(String.Format("Для материала {0} не удалось перевести единицу измерения {1} в базовую", mat, ed_izm), "", childRow);
                                        }
                                    }
                                    else
                                    {
                                        // With no usable length, the quantity itself is converted
                                        // from the EdIzm unit. Zero again means a failure and
                                        // leaves it unchanged.
                                        if(!string.IsNullOrEmpty(ed_izm))
                                        {
                                            if (String.IsNullOrEmpty(((dynamic)childRow).Ed_Izm))
                                                API.PrintError(String.Format("Для материала {0} не задана базовая единица измерения", mat), "", childRow);
                                            value = ((dynamic)childRow).ConvertToBaseEdIzm(kolvo, ed_izm);
                                            if (value != 0)
                                            {
                                                kolvo = value;
                                            }
                                            else
                                            {
                                                API.PrintError(String.Format("Для материала {0} не удалось перевести единицу измерения {1} в базовую", mat, ed_izm), "", childRow);
                                            }

                                        }
                                    }
                                }
                            }
                            // The quantity is written whether or not the sheet has a units column;
                            // only its conversion to the base unit needs that column.
                            link["Kolvo"] = kolvo;
                            link["Position"] = child.GetValue("Position");
                            link.Save();
                            // The LinkUpdated flag marks the link as seen in this run, so the
                            // cleanup of stale links keeps it.
                            link.SetFlag(LinkFlagsTemp.LinkUpdated);
                        }
                        else
                        {
                            API.PrintError(String.Format("Не удалось создать связь между объектами '{0}' и '{1}'", objRow, childRow));
                        }
                    }
                }
                index++;
                // Children of СБЕ1, ДЕТ1 and КОМ nodes are not visited. Such rows are linked, but
                // their own contents are left alone.
                var updatechilds = UpdateChilds(child);
                if (updatechilds)
                    CreateObjects(task, childRow, child, ref index, total);
            }
            // Runs after all children, so every link that matches the sheet is already flagged.
            // Links into AllPocup or Izdelie chapters without the flag are removed. Links into
            // other chapters stay.
            if (canupdate)
            {
                if (objRow != null)
                {
                    // The loop runs over a copy because RemoveLink changes OwnLinks while it is
                    // being looped over.
                    var copylist = new LinkList(objRow.OwnLinks);
                    foreach (Link link in copylist)
                    {
                        if (link.ChildChapter.Type == "AllPocup" || link.ChildChapter.Type == "Izdelie")
                        {
                            if (!link.FlagExist(LinkFlagsTemp.LinkUpdated))
                            {
                                objRow.RemoveLink(link);

                                link.Delete();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns false for СБЕ1, ДЕТ1 and КОМ and true for every other type, which decides
        /// whether CreateObjects goes into a node's children.
        /// </summary>
        private bool UpdateChilds(DObject obj)
        {
            var type = (string)obj.GetValue("Type");

            var returnvalue = (type == "СБЕ1" || type == "ДЕТ1" || type == "КОМ");
            return !returnvalue;
        }

        /// <summary>
        /// Returns false only when the row exists and its CanUpdate value is "Нет". The other
        /// arguments are not read.
        /// </summary>
        private bool CanUpdateSostav(Row row, Row childRow, DObject obj)
        {
            if (row != null && Convert.ToString(row["CanUpdate"]) == "Нет")
                return false;
            
            return true;
        }

        /// <summary>
        /// Finds or creates the row for one node and copies the sheet values into it. Assemblies,
        /// parts and products are searched in Izdelie with version matching. Purchased items,
        /// standard items and materials are searched in AllPocup. An unknown type, or a blank
        /// description for the second group, returns null.
        /// </summary>
        private Row CreateObject(DObject obj)
        {
            Row result = null;

            var type = (string)obj.GetValue("Type");
            BaseChapter chapter = null;
            // Chooses the chapter for new rows and for moving found purchased rows. Types with no
            // case leave it null.
            switch (type)
            {
                case "СБЕ":
                    chapter = Part.GetChapter("Sb");
                    break;
                case "ДЕТ":
                    chapter = Part.GetChapter("Det");
                    break;
                case "ПОК":
                    chapter = Part.GetChapter("Pocup");
                    break;
                case "КРП":
                    chapter = Part.GetChapter("StandartIzd");
                    break;
                case "МАТ":
                    chapter = Part.GetChapter("MaterOsn");
                    break;
                case "СБЕ1":
                    chapter = Part.GetChapter("Sb");
                    break;
                case "ДЕТ1":
                    chapter = Part.GetChapter("Det");
                    break;
                case "КОМ":
                    chapter = Part.GetChapter("Izdelie");
                    break;
            }

            // Only a non-blank Description or Article starts a search. Otherwise result stays
            // null.
            switch (type)
            {
                case "СБЕ":
                case "ДЕТ":
                case "СБЕ1":
                case "ДЕТ1":
                case "КОМ":
                    string description = Convert.ToString(obj.GetValue("Description"));
                    string article = Convert.ToString(obj.GetValue("Article"));
                    string nomerVersion = Convert.ToString(obj.GetValue("NomerVersion"));
                    if (!string.IsNullOrWhiteSpace(description) || !string.IsNullOrWhiteSpace(article))
                    {
                        var items_art = new ObjectBaseList();
                        var res_list = new ObjectBaseList();
                        if (!string.IsNullOrWhiteSpace(article))
                        {
                            // Top-level rows (ParentObjId 0) with this article, not flagged
                            // Deleted, ordered by Id, so "first" means the earliest created.
                            items_art = new ObjectBaseList(Query.Create("SELECT * FROM Izdelie WHERE ParentObjId = ? AND Article = ?", ObjectType.Object, 0, article).LoadRows().FindAll(x => !(x as ObjectBase).FlagExist(ObjectFlags.Deleted)).OrderBy(x => (x as ObjectBase).Id).ToList());
                        }
                        var items = items_art;
                        if (items.Count > 0 )
                        {
                            // Base versions come first. If there are none, the non-base matches
                            // are used with a warning.
                            res_list = new ObjectBaseList(items.FindAll(x => (x as ObjectBase).Version == VersionType.Base));
                            if (res_list.Count == 0)
                            {
                                res_list = items;
                                API.PrintWarning(String.Format("Не найдена базовая версия изделия c артикулом '{0}', но найдена небазовая версия - используем ее", article), "", res_list.First);
                            }
                            else
                            {
                                if (res_list.Count > 1) 
                                    API.PrintWarning(String.Format("Найдено более одной базовой версии непомеченной на удаление c артикулом '{0}', используем созданную первой", article), "", res_list.First);
                            }
                            
                        } 
                        else
                        {
                            // The search by description runs only when the article is blank. A
                            // given article that is not found leaves the list empty.
                            if (!string.IsNullOrWhiteSpace(description) && string.IsNullOrWhiteSpace(article))
                            {
                                items = new ObjectBaseList(Query.Create("SELECT * FROM Izdelie WHERE ParentObjId = ? AND Description = ?", ObjectType.Object, 0, description).LoadRows().FindAll(x => !(x as ObjectBase).FlagExist(ObjectFlags.Deleted)).OrderBy(x => (x as ObjectBase).Id).ToList());
                                res_list = new ObjectBaseList(items.FindAll(x => (x as ObjectBase).Version == VersionType.Base));
                                if (res_list.Count == 0)
                                {
                                    res_list = items;
                                    API.PrintWarning(String.Format("Не найдена базовая версия изделия c обозначением '{0}', но найдена небазовая версия - используем ее", description), "", res_list.First);
                                }
                                else
                                {
                                    if (res_list.Count > 1)
                                        API.PrintWarning(String.Format("Найдено более одной базовой версии непомеченной на удаление c обозначением '{0}', используем созданную первой", description), "", res_list.First);
                                }

                            }
                        }

                        Row row = res_list.First as Row;
                        // For СБЕ1, ДЕТ1 and КОМ, rows are neither flagged for update nor created.
                        // They must already exist.
                        bool issb = (type == "СБЕ1" || type == "ДЕТ1" || type == "КОМ");
                        if (row != null)
                        {
                            // The Latin letters are turned back into Cyrillic for a second try.
                            // For example, "B1" becomes "В1" and matches a version stored with a
                            // Cyrillic letter.
                            string nomerVersionCyr = nomerVersion.Replace("A", "А").Replace("B", "В").Replace("C", "С").Replace("E", "Е");
                            var versions = ((Chapter)row.ChapterElement).GetVersions(row);
                            DBObject versionObjectAll = null;
                            if (!string.IsNullOrWhiteSpace(article))
                            {
                                // The version is matched on revision together with article, or
                                // together with description when the article is blank.
                                versionObjectAll = versions.Find(x => ((dynamic)x).NomerVersion == nomerVersion && ((dynamic)x).Article == article);

                                if (versionObjectAll == null)
                                {
                                    versionObjectAll = versions.Find(x => ((dynamic)x).NomerVersion == nomerVersionCyr && ((dynamic)x).Article == article);
                                    if (versionObjectAll != null)
                                    {
                                        API.PrintMessage("Надена версия объекта  с русскими буквами в номере изменения вместо латинских, используем ее. " + versionObjectAll.ToString(), "", versionObjectAll);
                                    }
                                }                                  
                            }
                            if (versionObjectAll == null && !string.IsNullOrWhiteSpace(description) && string.IsNullOrWhiteSpace(article))
                            {
                                versionObjectAll = versions.Find(x => ((dynamic)x).NomerVersion == nomerVersion && ((dynamic)x).Description == description);

                                if (versionObjectAll == null)
                                {
                                    versionObjectAll = versions.Find(x => ((dynamic)x).NomerVersion == nomerVersionCyr && ((dynamic)x).Description == description);

                                    if (versionObjectAll != null)
                                    {
                                        API.PrintMessage("Надена версия объекта  с русскими буквами в номере изменения вместо латинских, используем ее. " + versionObjectAll.ToString(), "", versionObjectAll);
                                    }
                                }
                            }

                            // If no version has this revision, a new version of the found row is
                            // created, and its TechMarshrut is cleared.
                            if (versionObjectAll == null)
                            {
                                row = row.CreateVersion() as Row;
                                ((dynamic)row).TechMarshrut = null;
                            }
                            else
                            {
                                row = versionObjectAll as Row;
                            }
                        }

                        if (row != null)
                        {
                            if (!issb)
                            {
                                row.SetFlag(ObjectFlags.ToUpdate);
                            }
                        }
                        else
                        {
                            // If nothing is found, a new row is created in the type's chapter,
                            // except for the types in issb, which are reported and give null.
                            if (!issb)
                            {
                                row = chapter.CreateObject() as Row;
                                row.SetFlag(ObjectFlags.ToUpdate);
                            }
                            else
                            {
                                API.PrintError(String.Format("Не найдено изделие c обозначением '{0}' или артикулом '{1}'", description, article), "", row);
                            }
                        }


                        if (row != null)
                        {
                            SetValue(row, "Name", obj.GetValue("Name"));
                            if(obj.HasValue("NameEx"))
                                SetValue(row, "NameEx", obj.GetValue("NameEx"));
                            // The Article is written only when the sheet value is not blank, so an
                            // existing article is not cleared.
                            if (obj.GetValue("Article").ToString().Trim() != "")
                                SetValue(row, "Article", obj.GetValue("Article"));
                            SetValue(row, "NamePDM", obj.GetValue("Name"));
                            SetValue(row, "Description", obj.GetValue("Description"));
                            // For example, description "X-10" with revision "B" gives
                            // DescriptionEx "X-10 B". Without a revision it is the description
                            // alone.
                            if (!string.IsNullOrEmpty((string)obj.GetValue("NomerVersion")))
                                SetValue(row, "DescriptionEx", (string)obj.GetValue("Description") + " " + (string)obj.GetValue("NomerVersion"));
                            else
                                SetValue(row, "DescriptionEx", (string)obj.GetValue("Description"));
                            // CodeGARVAREN receives the same description value.
                            SetValue(row, "CodeGARVAREN", obj.GetValue("Description"));
                            SetValue(row, "NomerVersion", obj.GetValue("NomerVersion"));
                            SetValue(row, "Weight", obj.GetValue("Weight"));
                            SetValue(row, "Area", obj.GetValue("Area"));
                            // The material is copied only for plain ДЕТ rows, not for ДЕТ1.
                            if (type == "ДЕТ")
                            {
                                if (obj.HasValue("ConstructorMaterial"))
                                SetValue(row, "ConstructorMaterial", obj.GetValue("ConstructorMaterial"));
                            }
                            if (obj.HasValue("CoatType"))
                            {
                                var coattype_str = (string)obj.GetValue("CoatType");
                                // The coating is looked up by name among the base rows of the
                                // CoatType chapter. A missing one is created and saved, and then
                                // the row is given a reference to it.
                                dynamic coattype = ((Chapter)(Part.ActivePart.FindChapter("CoatType") as ChapterElement)).GetBaseRow("Name", coattype_str) as Row;
                                if (coattype == null)
                                {
                                    coattype = Part.ActivePart.FindChapter("CoatType").CreateObject();
                                    coattype.Name = coattype_str;
                                    coattype.Save();
                                }
                                SetValue(row, "CoatType", coattype);
                            }
                            row.Save();
                        }
                        result = row;
                    }
                    break;
                case "ПОК":
                case "КРП":
                case "МАТ":
                    // The description must be non-blank, but the searches use Description1, the
                    // same text with line breaks replaced by spaces.
                    description = Convert.ToString(obj.GetValue("Description"));
                    article = Convert.ToString(obj.GetValue("Article"));
                    string name1 = Convert.ToString(obj.GetValue("Description1"));
                    if (description != null && description.Trim() != string.Empty)
                    {
                        Row main = null;
                        Row pocup = null;
                        Row analog = null;
                        // Search order: article, then the Description1 value as the GARVAREN code, then
                        // that value as the article. Only the first match is taken and the deleted
                        // flag is not checked.
                        if(!string.IsNullOrEmpty(article))
                            analog = Query.Create("SELECT * FROM AllPocup WHERE ParentObjId = ? AND Article = ?", ObjectType.Object, 0, article).LoadRows().First as Row;
                        if (analog == null && !String.IsNullOrEmpty(name1))
                        {
                            analog = Query.Create("SELECT * FROM AllPocup WHERE ParentObjId = ? AND CodeGARVAREN = ?", ObjectType.Object, 0, name1).LoadRows().First as Row;
                            if (analog == null)
                                analog = Query.Create("SELECT * FROM AllPocup WHERE ParentObjId = ? AND Article = ?", ObjectType.Object, 0, name1).LoadRows().First as Row;
                        }
                        if (analog != null)
                        {
                            // A found item may have a main analog. In the RT script, when the main
                            // material differs, that material is used instead.
                            main = ((dynamic)Part.ActivePart.FindChapter("MaterialAnalog")).FindMainAnalogRow(analog);
                            if (main != null && ((dynamic)main).Material != analog && Part.ActivePart.ScriptCode == "RT")
                            {
                                // The node's quantity is divided by the analog's Koef. For
                                // example, 10 with Koef 2 gives 5. pocup is set so that the main
                                // material's own values are not overwritten below.
                                dynamic analogRow = ((dynamic)Part.ActivePart.FindChapter("MaterialAnalog")).FindAnalogRow(analog);
                                analog = ((dynamic)main).Material;
                                pocup = analog;
                                ((dynamic)obj).Kolvo = ((dynamic)obj).Kolvo / analogRow.Koef;
                            }
                            else
                            {
                                // Otherwise the found item is flagged for update and moved into
                                // the chapter of the node's type.
                                analog.SetFlag(ObjectFlags.ToUpdate);
                                analog.Chapter = chapter;
                            }
                        }
                        else
                        {
                            // With no match, a new item is created in the type's chapter and
                            // reported. Here chapter must be non-null, which the three types in
                            // this branch give.
                            analog = chapter.CreateObject() as Row;
                            analog.SetFlag(ObjectFlags.ToUpdate);
                            API.PrintOutput(String.Format("Создано приобретаемое изделие {0}", obj.GetValue("Name1")), EventResult.Success, "Новое приобретаемое изделие", analog);
                        }
                        // Values are written only to items flagged for update that were not
                        // swapped for their main analog. The row is saved either way.
                        if (analog.FlagExist(ObjectFlags.ToUpdate) && pocup == null)
                        {
                            SetValue(analog, "CodeGARVAREN", obj.GetValue("Description1"));
                            // A blank sheet article falls back to Description1, but only when the
                            // item has no article yet.
                            if (obj.GetValue("Article").ToString().Trim() != "")
                                SetValue(analog, "Article", obj.GetValue("Article"));
                            else
                            {
                                if (string.IsNullOrEmpty(((dynamic)analog).Article))
                                    SetValue(analog, "Article", obj.GetValue("Description1"));
                            }
                            // The description field of purchased items is always cleared; the
                            // sheet value goes to CodeGARVAREN instead.
                            SetValue(analog, "Description", "");
                            
                            SetValue(analog, "NamePDM", obj.GetValue("Name1"));
                            if (obj.HasValue("NameEx"))
                                SetValue(analog, "NameEx", obj.GetValue("NameEx"));
                            
                            SetValue(analog, "Weight", obj.GetValue("Weight"));
                        }
                        analog.Save();
                        result = analog;
                    }
                    break;
            }
            return result;
        }
        

        

        /// <summary>
        /// Writes one property, marks it ToUpdate and marks the object changed. Objects without
        /// properties are ignored. On existing objects, properties flagged Temporary are not
        /// written.
        /// </summary>
        public void SetValue(DBObject obj, string name, object value)
        {
            
            IElementWithProperties element = obj as IElementWithProperties;
            if (element == null) return;
            // The value is written even when it equals the current one, so the property is always
            // flagged whenever this test passes.
            if (obj.IsNew || (!element.PropertyFlagExist(name, PropertyFlags.Temporary)))
            {
                element[name] = value;
                element.SetPropertyFlag(name, PropertyFlags.ToUpdate);
                obj.IsChanged = true;
            }
        }
    }
}
