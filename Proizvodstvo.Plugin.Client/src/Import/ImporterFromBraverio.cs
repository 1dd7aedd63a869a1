/*
 * Imports a spreadsheet specification into the production structure. Import lets the user pick a
 * file and passes it to DoTask, which accepts only .xlsx files. ParseFile reads the worksheet into
 * a DataList, renaming known columns through GetColumnName and numbering the rows, and GetDObject
 * turns each row into a typed DObject. DoTask rejects duplicate positions, then hangs each object
 * under the object whose SumPos is its position minus the last segment, all below a root marked
 * FileType "Braverio". The tree is then shown in the import form or imported directly, and
 * DObjectImportFromBraverioToPr accepts trees with that mark while the production part is active.
 */
using System;
using System.Collections.Generic;
using Calculation.Database;
using Service;
using Calculation.Service;
using Calculation.Forms.Import;
using Calculation.Database.Service;
using System.Windows.Forms;
using System.IO;
using System.Text;

using OfficeOpenXml;
using Excel.Plugin;
using System.Data;

namespace Proizvodstvo.Plugin.Client.Import
{
    #region Класс для импорта спецификаций Компаса в проискодственный
    public class DObjectImportFromBraverioToPr : DObjectImportFromCADToPr
    {
        /// <summary>
        /// Same gate as the design-structure importer, but for trees whose root was marked
        /// "Braverio"; DoTask sets exactly that value on its root.
        /// </summary>
        public override bool CanImport(Row row, DObject obj)
        {
            return Part.ActivePart.Id == SystemConsts.ProizvodstvoPart &&
                (Convert.ToString(obj.TopParent.GetValue("FileType")) == "Braverio" ||
                Convert.ToString(obj.TopParent.GetValue("FileType1")) == "Braverio");
        }
    }
    #endregion

    #region Класс импорта спецификаций Компаса
    public class ImporterFromBraverio
    {
        public void Import()
        {
            OpenFileDialog fd = new OpenFileDialog();
            // The dialog also offers .spw, but DoTask acts only on ".xlsx", so picking any other
            // file only shows a message.
            fd.Filter = "Excel files (*.xlsx)|*.xlsx| КОМПАС-Спецификации (*.spw)|*.spw";
            if (fd.ShowDialog() == DialogResult.OK)
            {
                DoTask(fd.FileName);
            }
        }

        /// <summary>
        /// Maps a column heading to the field name used on DataValue and DObject, for example
        /// "Количество" becomes "Kolvo" and "N" becomes "SumPos". Any other heading returns null,
        /// and ParseFile drops that column. Matching is exact and case-sensitive.
        /// </summary>
        private string GetColumnName(string col)
        {
            switch (col)
            {
                case "N":
                    return "SumPos";
                case "Версия":
                    return "NomerVersion";
                case "Количество":
                    return "Kolvo";
                case "Масса":
                    return "Weight";
                case "Материал":
                    return "Material";
                case "Позиция":
                    return "Position";
                case "Обозначение":
                    return "Description";
                case "Наименование":
                    return "Name";
                case "Раздел спецификации":
                    return "Type";
                case "Уровень":
                    return "Level";
                default: return null;    
            }
        }

        /// <summary>
        /// Builds one DObject from a parsed row, copying only the fields that are present. It
        /// returns null when the row has a Type that maps to nothing and no Description, and DoTask
        /// skips such rows. A row with no Type comes back without an ObjectType, and DoTask skips
        /// it as well.
        /// </summary>
        private DObject GetDObject(DataValue dv)
        {
            DObject obj = new DObject();
            if (dv.HasValue("SumPos"))
            {
                var sum_pos = dv.GetValue("SumPos");
                obj.SetValue("SumPos", sum_pos);
            }
            if (dv.HasValue("Position"))
            {
                var pos = dv.GetValue("Position");
                obj.SetValue("Position", pos);
            }

            // This is preset so that every object carries a Description string, which the default
            // branch below reads.
            obj.SetValue("Description", "");
            if (dv.HasValue("Description"))
            {
                var description = Convert.ToString(dv.GetValue("Description"));
                obj.SetValue("Description", description);
            }

            if (dv.HasValue("Type"))
            {
                var mytype = Convert.ToString(dv.GetValue("Type"));
                
                var type = "";
                var oType = "";
                // Each section name maps to a display type and an ObjectType, and "Комплекты" is
                // treated the same as assemblies.
                switch (mytype)
                {
                    case "Сборочные единицы":
                        type = "СБЕ";
                        oType = "Sb";
                        break;
                    case "Детали":
                        type = "ДЕТ";
                        oType = "Det";
                        break;
                    case "Стандартные изделия":
                        type = "КРП";
                        oType = "StandartIzd";
                        break;
                    case "Прочие изделия":
                        type = "ПОК";
                        oType = "Pocup";
                        break;
                    case "Материалы":
                        type = "МАТ";
                        oType = "MaterOsn";
                        break;
                    case "Комплекты":
                        type = "СБЕ";
                        oType = "Sb";
                        break;
                    // An unknown or empty section still yields a detail when the row has a
                    // designation. The "ДЕТ2" mark lets DoTask promote it to an assembly later if
                    // child rows follow.
                    default:
                        if (!String.IsNullOrEmpty((string)obj.GetValue("Description")))
                        {
                            type = "ДЕТ2";
                            oType = "Det";
                        }
                        break;
                }

                if (type != "")
                {
                    obj.SetValue("Type", type);
                    obj.SetValue("ObjectType", oType);
                }
                else
                   return null; 

            }

            if (dv.HasValue("Name"))
            {
                var name = dv.GetValue("Name");
                obj.SetValue("Name", name);
            }
            // Only the text before the first space is parsed, so "2 шт" gives 2. Anything that
            // does not parse under the current culture's number format gives 0.
            if (dv.HasValue("Kolvo"))
            {
                var splt = Convert.ToString(dv.GetValue("Kolvo")).Split(' ');
                double kolvo = 0;
                if (!double.TryParse(splt[0], out kolvo))
                    kolvo = 0;

                obj.SetValue("Kolvo", kolvo);
            }
            if (dv.HasValue("Weight"))
            {
                var splt = Convert.ToString(dv.GetValue("Weight")).Split(' ');
                double weight = 0;
                if(!double.TryParse(splt[0], out weight))
                    weight = 0;
                
                obj.SetValue("Weight", weight);
            }
            if (dv.HasValue("NomerVersion"))
            {
                var nomer = dv.GetValue("NomerVersion");  
                obj.SetValue("NomerVersion", nomer);    
            }
            if (dv.HasValue("Article"))
            {
                var art = dv.GetValue("Article");    
                obj.SetValue("Article", art);
            }
            if (dv.HasValue("Material"))
            {
                var v = dv.GetValue("Material");
                obj.SetValue("Material", v);
            }

            return obj;
        }

        /// <summary>
        /// Reads the worksheet at index 1 of the workbook into a DataTable, then copies each row
        /// into a new DataValue under the mapped names. ItemIndex is 2 for the first row and rises
        /// by one per row, so it matches the sheet row when the first sheet row holds the headings.
        /// DoTask quotes this number in its error messages.
        /// </summary>
        private Calculation.Database.DataList ParseFile(string file)
        {
            FileInfo existingFile = new FileInfo(file);
            ExcelPackage package = new ExcelPackage(existingFile);

            ExcelWorksheet worksheet = package.Workbook.Worksheets[1];

            DataList dataList = new DataList(); 
            
            DataTable tb = ExcelExtensions.ToDataTable(worksheet, true);
            package.Dispose();

            int i = 1;
            foreach(DataRow dr in tb.Rows)
            {
                i++;
                DataValue dv = dataList.AddNew();
                foreach(DataColumn dc in tb.Columns)
                {
                    var col_name = GetColumnName(dc.ColumnName);
                    if (col_name == null)
                        continue;

                    dv.SetValue(col_name, dr[dc]);
                }

                dv.SetValue("ItemIndex", i);
            }

            return dataList;
        }


        private void DoTask(string fileName)
        {
            var ext = "";
            System.IO.FileInfo fileInfo = new System.IO.FileInfo(fileName);
            ext = fileInfo.Extension;

            // Anything other than ".xlsx" (extension compared case-insensitively) is not imported
            // and a message is shown.
            if (String.Equals(ext, ".xlsx", StringComparison.OrdinalIgnoreCase))
            {
                // The lock is taken before the try block so that the finally block always releases
                // it, including when a NotifyException aborts the import.
                DBMessagesService.Lock(true);
                try
                {
                    string[] allLines = File.ReadAllLines(fileName, Encoding.GetEncoding(1251));
                    DObject root = new DObject();
                    root.SetValue("FileType", "Braverio");

                    DataList mylist = ParseFile(fileName);

                    List<string> errors = new List<string>();

                    //---проверка на дубликаты позиций -->>
                    List<string> list_positions = new List<string>();

                    // In this first pass, every non-empty SumPos must be unique, compared as raw
                    // text, because the second pass finds parents by their SumPos value. All
                    // duplicates are collected and thrown together before any tree is built. For
                    // example, if rows 5 and 9 are both "2.1", row 9 is reported.
                    foreach (DataValue dv in mylist)
                    {
                        string pos_str = Convert.ToString(dv.GetValue("SumPos"));

                        if(!String.IsNullOrEmpty(pos_str))
                        {
                            if (list_positions.Contains(pos_str))
                            {
                                errors.Add("Дублирование позиции в строке №"+dv.GetValue("ItemIndex").ToString());
                            }
                            else
                            {
                                list_positions.Add(pos_str);
                            }
                        }
                    }

                    if(errors.Count>0)
                    {
                        throw new NotifyException(String.Join(Environment.NewLine, errors));
                    }
                    //--<< 
                    DObject currentObject = null;
                    errors = new List<string>();

                    // In the second pass, rows are processed in sheet order, and each parent is
                    // looked up among the objects already added. A parent row must therefore come
                    // before its children.
                    foreach (DataValue dv in mylist)
                    {
                       
                        DObject obj = GetDObject(dv);
                        if (obj == null)
                            continue;

                        if (obj.HasValue("ObjectType")==false)
                            continue;
                            
                        // Rows that reach this point have an ObjectType. An empty SumPos fails the
                        // integer conversion below and aborts the import with the row number.
                        var pos = Convert.ToString(dv.GetValue("SumPos"));
                        var item_index = Convert.ToInt32(dv.GetValue("ItemIndex"));

                        int num = 0;
                        var path = "";

                        try 
                        {
                            // Commas count as level separators, so "2,3" and "2.3" are treated
                            // alike. The "\r\n" removal runs before the "\n" removal.
                            pos = pos.Replace(",", ".");
                            pos = pos.Replace("\r\n", "");
                            pos = pos.Replace("\n", "");

                            // For "2.3.1" the segments are "2", "3" and "1". The last segment must
                            // convert to an integer, and path becomes "2.3", which is the parent's
                            // position. For "4", path is empty.
                            var arr_pos = pos.Split('.');
                            num = Convert.ToInt32(arr_pos[arr_pos.Length-1]);
                            path = String.Join(".", arr_pos, 0, arr_pos.Length-1);
                        }
                        catch(Exception e)
                        {
                            throw new NotifyException("Не удалось разобрать позицию в строке №"+item_index.ToString() + Environment.NewLine + e.Message);
                        }                        
                        
                        // The normalized position is stored so that later rows can find this
                        // object by it.
                        obj.SetValue("SumPos", pos);
                        DObject findObject = root;

                        // A nested position looks up its parent by path. A top-level position
                        // other than "1" goes under the object with SumPos "1", and "1" itself
                        // goes directly under root. So "3" becomes a child of "1", not its
                        // sibling.
                        if(!String.IsNullOrEmpty(path))
                            findObject = root.FindFirstByValue("SumPos", path);
                        else
                        {
                            if(pos!="1")
                                findObject = root.FindFirstByValue("SumPos", "1");
                        }

                        if (findObject != null)
                        {
                            var child_my_type = (string)obj.GetValue("ObjectType");
                            var father_my_type = (string)findObject.GetValue("Type");

                            //по ГОСТ, если в спецификации есть хоть одна строка последующего уровня, который 
                            // вложен в текущий уровень - текущий уровень становится сборочным единицей, даже если в нем указана деталь
                            if(father_my_type == "ДЕТ2")
                            {
                                // Only inferred details ("ДЕТ2") are promoted. A parent from the
                                // explicit "Детали" section keeps "ДЕТ" even when it has children,
                                // and standard, purchased or material children never trigger
                                // promotion.
                                if(child_my_type == "Sb" || child_my_type == "Det")
                                {
                                    findObject.SetValue("Type", "СБЕ");
                                    findObject.SetValue("ObjectType","Sb");
                                }
                            }

                            findObject.AddChild(obj);
                        }
                        else
                        {
                            // A parent that cannot be found, such as "5.2" when no "5" has been
                            // added, ends the whole import, and nothing built so far is imported.
                            throw new NotifyException(String.Format("Для объекта '{0}' не найден родитель, возможно неправильно указана позиция", obj));
                        }
                    }

                    if (errors.Count > 0) 
                        throw new NotifyException(String.Join(Environment.NewLine, errors));

                    // The plugin option chooses between reviewing the tree in the import form and
                    // importing it straight away.
                    if (ProizvodstvoPlugin.Instance.Options.ShowImportWindow)
                        DObjectImportForm.Execute(root, null, false);
                    else
                        new DObjectImportHelper().Import(root,true,true);

                }
                finally
                {
                    DBMessagesService.Unlock();
                }
            }
            else
            {
                MessageBox.Show("Формат файла не поддерживается: " + ext);
            }

        }
    }
    #endregion
}
