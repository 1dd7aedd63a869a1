/*
 * Imports a tab-separated Solid Edge structure listing into a chosen product. Import lets the user
 * pick a file and, for cloned versions, a product version, then DoTask reads the file as
 * Windows-1251. ParseFile maps each row to a DataValue keyed by internal field names, and
 * GetDObject turns it into a DObject. DoTask nests these by Level under a root node for the
 * product and hands the whole tree to base.Import. Database messages stay locked for the whole
 * run.
 */
using Calculation.Database;
using Calculation.Database.Service;
using Calculation.Service;
using DevExpress.XtraEditors;
using Service;
using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace Proizvodstvo.Plugin.Client.Import
{
    public class ImporterFromSolidEdge : ImporterBase
    {
        public void Import(Row izdelie)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Txt files (*.txt)|*.txt";
            // A cancelled file dialog ends the import before anything is read or locked.
            if (openFileDialog.ShowDialog() != DialogResult.OK) return;
            ObjectBase izd = izdelie;
            //Проверка версий
            if (izd.Versionable && izd.Version == VersionType.Clone)
            {
                // A clone with several versions lets the user pick which one receives the import;
                // with one version the passed row is kept.
                var list = ((Chapter)izd.Chapter).GetVersions(izd);
                if (list.Count > 1) izd = API.SelectObject(list, "");
            }

            DoTask(izd as Row, openFileDialog.FileName);
        }

        private DataList ParseFile(string[] file)
        {
            DataList t = new DataList();

            string[] cols = file[1].Split('\t');
            for (int i = 0; i < cols.Length; i++)
                cols[i] = cols[i].Replace("\t", "").Trim();

            for (int r = 2; r < file.Length; r++)
            {
                string[] strs = file[r].Split('\t');
                for (int i = 0; i < strs.Length; i++)
                    strs[i] = strs[i].Replace("\t", "").Trim();

                // Rows whose first cell is blank are skipped, including trailing empty lines.
                if (strs[0] == "") continue;

                DataValue dv = t.AddNew();
                for (int i = 0; i < strs.Length; i++)
                {
                    string val = strs[i];
                    // Cells under captions GetColumnName does not know are dropped.
                    string col = GetColumnName(cols[i]);
                    if (col != null) dv.SetValue(col, val);
                }
                // ItemIndex is the zero-based line index, so the file's third line gives 2.
                // DoTask's error message reports it.
                dv.SetValue("ItemIndex", r);
            }

            return t;
        }
        /// <summary>
        /// Maps a header caption to its field name, or to null for any other caption.
        /// </summary>
        private string GetColumnName(string col)
        {
            switch (col)
            {
                case "Версия": return "NomerVersion";
                case "Количество": return "Kolvo";
                case "Масса (Элемент)": return "Weight";
                case "Материал": return "Material";
                case "Номер позиции": return "Position";
                case "Обозначение": return "Description";
                case "Описание": return "Name";
                case "Тип элемента Teamcenter": return "Type";
                case "Уровень": return "Level";
                default: return null;
            }
        }

        /// <summary>
        /// Copies only the fields the row actually has. A row without a recognised Type gets no
        /// ObjectType, and DoTask then drops it.
        /// </summary>
        private DObject GetDObject(DataValue dv)
        {
            DObject dobj = new DObject();
            //Уровень
            if (dv.HasValue("Level"))
            {
                // Non-numeric level text makes Convert.ToInt32 throw and aborts the import.
                int val = Convert.ToInt32(dv.GetValue("Level"));
                dobj.SetValue("Level", val);
            }
            //Позиция
            if (dv.HasValue("Position"))
            {
                object val = dv.GetValue("Position");
                dobj.SetValue("Position", val);
            }

            //Тип
            if (dv.HasValue("Type"))
            {
                int tp = 0;
                if (!int.TryParse(Convert.ToString(dv.GetValue("Type")), out tp)) tp = 0;
                string tip = "";
                string objtype = "";

                // A code other than 20 to 70 in steps of ten, or non-numeric text, leaves tip
                // empty, so neither field is set. Codes 20 and 70 give the same pair.
                switch (tp)
                {
                    case 20: tip = "СБЕ"; objtype = "Sb"; break;
                    case 30: tip = "ДЕТ"; objtype = "Det"; break;
                    case 40: tip = "КРП"; objtype = "StandartIzd"; break;
                    case 50: tip = "ПОК"; objtype = "Pocup"; break;
                    case 60: tip = "МАТ"; objtype = "MaterOsn"; break;
                    case 70: tip = "СБЕ"; objtype = "Sb"; break;
                }
                if (tip != "")
                {
                    dobj.SetValue("Type", tip);
                    dobj.SetValue("ObjectType", objtype);
                }
            }

            //Обозначение
            if (dv.HasValue("Description"))
            {
                string val = Convert.ToString(dv.GetValue("Description"));

                // In the "AS" script, a designation without "GBUR." has every "GBUR" replaced, so
                // "GBUR123" becomes "GBUR.123".
                if (Part.ActivePart.ScriptCode == "AS" && val.IndexOf("GBUR.") == -1)
                {
                    val = val.Replace("GBUR", "GBUR.");
                }

                dobj.SetValue("Description", val);
            }
            //Имя
            if (dv.HasValue("Name"))
            {
                object val = dv.GetValue("Name");
                dobj.SetValue("Name", val);
            }
            //Кол-во
            if (dv.HasValue("Kolvo"))
            {
                // Only the text before the first space is parsed, using the current culture. "12
                // шт" gives 12, and unparsable text gives 0.
                string[] ss = Convert.ToString(dv.GetValue("Kolvo")).Split(' ');
                double val = 0;
                if (!Double.TryParse(ss[0], out val)) val = 0;
                dobj.SetValue("Kolvo", val);
            }
            //Вес
            if (dv.HasValue("Weight"))
            {
                // Same rule as quantity: the leading number is used, or 0.
                string[] ss = Convert.ToString(dv.GetValue("Weight")).Split(' ');
                double val = 0;
                if (!Double.TryParse(ss[0], out val)) val = 0;
                dobj.SetValue("Weight", val);
            }
            //Версия
                        if (dv.HasValue("NomerVersion"))
                        {
                            object val = dv.GetValue("NomerVersion");
                            dobj.SetValue("NomerVersion", val);
                        }

            if (dv.HasValue("Article"))
            {
                object val = dv.GetValue("Article");
                dobj.SetValue("Article", val);
            }
            //Материал
            if (dv.HasValue("Material"))
            {
                object val = dv.GetValue("Material");
                dobj.SetValue("Material", val);
            }

            return dobj;
        }
        private void DoTask(Row izdelie, string fileName)
        {
            // The lock is released in the finally block even when parsing or tree building throws.
            DBMessagesService.Lock(true);
            try
            {
                string[] file = File.ReadAllLines(fileName, Encoding.GetEncoding(1251));

                DObject top = new DObject();
                // The root's FileType is what DObjectImportFromSolidEdgeToPr checks on TopParent.
                top.SetValue("FileType", "SolidEdge");

                // Level 0 node standing for the product itself, so level-1 rows find it as a
                // parent.
                DObject first = new DObject();
                first.SetValue("Level", 0);
                first.SetValue("Izdelie", ((DBObject)izdelie).Id);
                first.SetValue("ObjectType", ((ObjectBase)izdelie).Chapter.Type);
                first.SetValue("Name", izdelie["Name"]);
                first.SetValue("Description", izdelie["Description"]);
                first.SetValue("NomerVersion", izdelie["NomerVersion"]);
                top.AddChild(first);

                DataList list = ParseFile(file);
                DObject prev = null;
                foreach (DataValue dv in list)
                {
                    DObject obj = GetDObject(dv);
                    // Skipped rows never become prev, so they cannot serve as parents.
                    if (!obj.HasValue("ObjectType")) continue;

                    if (prev == null)
                    {
                        // The first accepted row goes under the product whatever its level.
                        first.AddChild(obj);
                    }
                    else
                    {
                        int l1 = Convert.ToInt32(obj.GetValue("Level")) - 1;

                        // The parent is the nearest node one level up, either prev itself or one
                        // of its ancestors. For levels 1, 2, 3, 2, the last row's search from the
                        // level-3 node finds the level-1 row.
                        var parent = Convert.ToInt32(prev.GetValue("Level")) == l1 ? prev : prev.FindValueInParents("Level", l1);

                        if (parent == null)
                        {
                            // The run stops at the first row with no parent one level up, such as
                            // a row that jumps two levels.
                            throw new Exception("Не найден родитель для " + Convert.ToString(obj.GetValue("Description")) + ". Строка " + Convert.ToString(dv.GetValue("ItemIndex")));
                        }
                        parent.AddChild(obj);
                    }
                    prev = obj;
                }

                // Importing happens only after the whole file is parsed and nested, so a bad row
                // imports nothing.
                base.Import(top);
            }
            finally
            {
                DBMessagesService.Unlock();
            }
        }
    }
}
