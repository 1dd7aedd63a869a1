/*
 * Imports specification rows from a DataTable under a product chosen by the caller. DoTask
 * requires the product Row. ParseFile walks the table, using section heading rows in the
 * "Наименование" column to set a type that carries over to the rows that follow, and keeps only
 * rows that have a position. GetDObject turns each kept row into a DObject, and all of them are
 * added side by side under one assembly node built from the product, below a root marked FileType
 * "Braverio". The result goes to the import form or straight to the import helper, depending on
 * the plugin option.
 */
using System;
using Calculation.Database;
using Calculation.Service;
using Calculation.Forms.Import;
using Calculation.Database.Service;
using System.Windows.Forms;

using System.Data;

namespace Proizvodstvo.Plugin.Client.Import
{
    #region Класс для импорта спецификаций Компас ГРАФ в проиводственный состав
    public class ImporterFromBraverioSP
    {
        public void DoTask(Row izdelie, DataTable table)
        {
            if (izdelie == null)
                throw new NotifyException("Не выбрано изделие");
            
            DataList mylist = ParseFile(table);

            DObject root = new DObject();
            root.SetValue("FileType", "Braverio");
            
            
            // The product becomes the single child of root. Its ObjectType comes from the
            // product's chapter type, it is always typed as an assembly, and NeedUpdate is set to
            // false on it.
            DObject car_unit = root.AddChild();
            car_unit.SetValue("ObjectType", izdelie.Chapter.Type);
            car_unit.SetValue("Type", "СБЕ");
            car_unit.SetValue("Code", izdelie["Code"]);
            car_unit.SetValue("Description", izdelie["Description"]);
            car_unit.SetValue("Name", izdelie["Name"]);
            car_unit.SetValue("NeedUpdate", false);

            // Rows are not nested by position here: every parsed row becomes a direct child of the
            // product node, with CheckNotAffected set to false.
            foreach (DataValue dv in mylist)
            {
                DObject obj = GetDObject(dv);
                obj.SetValue("CheckNotAffected", false);
                car_unit.AddChild(obj);
            }

            if (ProizvodstvoPlugin.Instance.Options.ShowImportWindow)
                DObjectImportForm.Execute(root, null, false);
            else
                new DObjectImportHelper().Import(root,true,true);
        }

        /// <summary>
        /// The section type is state carried across rows. A row whose "Наименование" is a section
        /// name switches the current type, and later rows inherit it until the next heading. Rows
        /// before the first heading and rows with an empty "Позиция" are dropped. For example, a
        /// row "Детали" with no position followed by a row with position "1" keeps only the second
        /// row, typed ДЕТ/Det. The table must have both columns, or the DataRow indexer throws.
        /// </summary>
        private DataList ParseFile(DataTable table)
        {   
            DataList list = new DataList();
            
            int i = 1;

            var curent_type = "";
            var current_oType = "";

            foreach(DataRow dr in table.Rows)
            {
                i++;

                var type = GetType(Convert.ToString(dr["Наименование"]));

                if (type!=null)
                {
                    curent_type = type[0];
                    current_oType = type[1];
                }

                if(curent_type!="")
                {
                    var pos = Convert.ToString(dr["Позиция"]);
                    if(pos!="")
                    {
                    // Type and ObjectType are set after the column copy, so they come from the
                    // current section rather than from any column.
                    DataValue dv = list.AddNew();
                    foreach(DataColumn dc in table.Columns)
                    {
                        var col_name = GetColumnName(dc.ColumnName);
                        if (col_name == null)
                            continue;

                        dv.SetValue(col_name, dr[dc]);
                    }

                   dv.SetValue("Type", curent_type);
                   dv.SetValue("ObjectType", current_oType);
                    }
                  
                }
                
            }

            return list;
        }

        /// <summary>
        /// Unlike GetDObject in ImporterFromBraverio, this method never returns null and does no
        /// type inference; it copies the type that ParseFile fixed.
        /// </summary>
        private DObject GetDObject(DataValue dv)
        {
            DObject obj = new DObject();
 
            if (dv.HasValue("Position"))
            {
                var pos = Convert.ToString(dv.GetValue("Position"));
                obj.SetValue("Position", pos);
            }

            if(dv.HasValue("Type"))
            {
                obj.SetValue("Type", dv.GetValue("Type"));
                obj.SetValue("ObjectType", dv.GetValue("ObjectType"));
            }

            if (dv.HasValue("Description"))
            {
                var description = Convert.ToString(dv.GetValue("Description"));
                obj.SetValue("Description", description);
            }

            if (dv.HasValue("Name"))
            {
                var name = dv.GetValue("Name");
                obj.SetValue("Name", name);
            }

            // Only the text before the first space is parsed, so "4 шт" gives 4, and anything that
            // does not parse gives 0.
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
        /// Returns {Type, ObjectType} for a known section name, with "Комплекты" mapped like
        /// assemblies. Any other text returns null, which ParseFile treats as an ordinary row
        /// rather than a heading.
        /// </summary>
        private string[] GetType(string str)
        {   
            var type = "";
            var oType = "";  

            switch(str)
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
                    default:
                        type = "";
                        oType = "";
                        break;
                }

                if (type!="")
                {
                    return new [] {type, oType};
                }
                else
                    return null;
        }

        /// <summary>
        /// Only these headings are copied into a DataValue. "Формат" and "Зона" are stored as
        /// Format and Zona, and all other columns are ignored.
        /// </summary>
        private string GetColumnName(string col)
        {
            switch (col)
            {
                case "Формат":
                    return "Format";
                case "Зона":
                    return "Zona";
                case "Позиция":
                    return "Position";
                case "Обозначение":
                    return "Description";
                case "Наименование":
                    return "Name";
                case "Количество":
                    return "Kolvo";
                default: return null;
            }
        }
    }
    #endregion
}
