/*
 * Normalizes an imported object tree in place before it is used: it fills defaults, cleans names
 * and descriptions, decides each object's type and reshapes children. Orders ("Zakaz") have name
 * prefixes stripped, and their Sb/Det children are either wrapped in new Product objects (script
 * code "BG") or flagged for update. Sub-orders named "0" are detached from their parent. Products
 * are checked for a Det/Sb child, the type is derived from code or group code when missing, and
 * then it is refined by name parsing and child content before every child is prepared the same
 * way.
 */
using Calculation.Service;
using System;
using System.Collections.Generic;
using System.Linq;
using Calculation.Database.Service.Import;
using Calculation.Database.Service;
using System.Data;
using Service;
using Calculation.Database;

namespace Proizvodstvo.Plugin.Client.Import
{
    public partial class DObjectImportFrom1CToPr : DObjectImportBase
    {
        public override void Prepare(DObject obj)
        {
            // The base preparation runs before any field here is read or defaulted.
            base.Prepare(obj);
            dynamic d = obj;

            if (obj.GetValue("Kolvo") == null)
                obj.SetValue("Kolvo", 0);
            if (obj.GetValue("CreationTime") == null)
                obj.SetValue("CreationTime", IxsafenDateTime.CurrentTime.Date);

            string pik = Convert.ToString(obj.GetValue("GroupCode"));
            string er = Convert.ToString(obj.GetValue("Code"));
            string itm = Convert.ToString(obj.GetValue("ObjectType"));

            // An empty type is turned into null so that the derivation from code and group code
            // further down runs for it.
            if (itm == string.Empty)
                itm = null;

            if(itm == "Zakaz")
            {
                string name = Convert.ToString(obj.GetValue("Name"));
                string descr = Convert.ToString(obj.GetValue("Description"));

                // Replace removes every occurrence of the prefix, not only the leading one; for
                // example "АДН-ПД.123" gives Name "123", and an empty Description receives the
                // full original name.
                if (name.StartsWith("АДН-ПД."))
                {
                    string newname = name.Replace("АДН-ПД.", "");
                    obj.SetValue("Name", newname);
                    if (string.IsNullOrEmpty(descr))
                        obj.SetValue("Description", name);
                }
                if (name.StartsWith("АДН.ПД-"))
                {
                    string newname = name.Replace("АДН.ПД-", "");
                    obj.SetValue("Name", newname);
                    if (string.IsNullOrEmpty(descr))
                        obj.SetValue("Description", name);
                }

                //Проверяем есть ли флаг на обновление детали из заказа
                bool upDet = false;
                if (obj.HasValue("UpdateIzdelie"))
                    upDet = Convert.ToBoolean(obj.GetValue("UpdateIzdelie"));

                // A copy of the child list is iterated because the BG branch removes and adds
                // children of obj during the loop.
                var chchild = new List<DObject>(obj.Childs);
                foreach (var child in chchild)
                {
                    var objtype = Convert.ToString(child.GetValue("ObjectType"));
                    if (objtype == "Sb"  || objtype == "Det")
                    {
                        // With script code "BG" and no update flag, each Sb/Det child is replaced
                        // by a clone typed Product with Kolvo 1 that holds the original child. In
                        // this branch upDet never changes, so one decision covers every child.
                        if (Service.ApplicationOptions.ScriptCode == "BG")
                        {                              
                            if (!upDet)
                            {              
                                //а теперь клонируем
                                DObject newizd = child.Clone(false);
                                newizd.SetValue("Kolvo", 1);
                                newizd.SetValue("ObjectType", "Product");
                                obj.RemoveChild(child);
                                newizd.AddChild(child);
                                obj.AddChild(newizd);
                            }
                            continue;
                        }

                        // Outside BG, each Sb/Det child gets UpdateChapter false, and the order is
                        // marked UpdateIzdelie true after the loop.
                        child.SetValue("UpdateChapter", false);
                        upDet = true;
                        continue;
                    }
                }
                if(upDet)
                    obj.SetValue("UpdateIzdelie", true);
            }
            if(itm == "SubZakaz")
            {
                //здесь удаляем заказы со значением 0 
                string name = Convert.ToString(obj.GetValue("Name"));
                if (name == "0")
                {
                    // Returning here skips the recursion, so nothing below this sub-order is
                    // prepared.
                    obj.Parent.RemoveChild(obj);
                    return;
                }

                //здесь удаляем детали, которые почему то идут вложенными в заказы
                obj.Childs.Clear();
            }
            // Only the local type changes here; it reaches the object at the final
            // SetValue("ObjectType", itm).
            if(itm == "Product" && pik != "000000054" && pik != "ПФ")
            {
                itm = "ProductUsluga";
            }
            if (itm == "ProductUsluga")
            {
                // If no Det/Sb child exists, a clone of the product typed Det with Kolvo 1 is
                // created, all current children are moved under it, and it becomes the only child.
                DObject child = obj.Childs.Find(x => ((dynamic)x).ObjectType == "Det" || ((dynamic)x).ObjectType == "Sb");
                if(child == null)
                {
                    child = obj.Clone(false);  //копируем прям все, даже картинки
                    child.SetValue("Kolvo", 1);
                    child.SetValue("ObjectType", "Det");
                    foreach (DObject ch in obj.Childs)
                    {
                        child.AddChild(ch);
                    }
                    obj.Childs.Clear();
                    obj.AddChild(child);  //добавить новый
                }
            }

            // Later matches win, so the checks run in order "ПФ", "Б", "А", "В"; for example code
            // "А12В" ends as Pocup, not MaterOsn.
            if (itm == null)
            {
                if (er != null && er != string.Empty)
                {
                    if (er.Contains("ПФ"))
                    {
                        itm = "Det";
                    }
                    if (er.Contains("Б"))
                        itm = "MaterVs";
                    if (er.Contains("А"))
                       itm = "MaterOsn";
                    if (er.Contains("В"))
                        itm = "Pocup";
                }
                if (itm == null && pik != string.Empty)
                {
                    BaseChapter onlyone = null;
                    switch (pik)
                    {
                        case "Материалы": itm = "AllPocup"; onlyone = Part.ActivePart.FindChapter("AllPocup"); break;
                        case "МО": itm = "MaterVs"; onlyone = Part.ActivePart.FindChapter("MaterVs"); break;
                        // An unmapped group code is used as the type name itself.
                        default: itm = pik; break;
                    }
                }
            }

            if (er != null && er != string.Empty)
            {
                // Parents are prepared before their children, so the parent type read here is
                // already final. Setting pik to "ПФ" also enables the name parsing below.
                if (er.Contains("11В") && obj.Parent != null && (((dynamic)obj.Parent).ObjectType == "ProductUsluga" || ((dynamic)obj.Parent).ObjectType == "Product"))
                {
                    itm = "Det";
                    pik = "ПФ";
                }
            }

            if (obj.Properties.ContainsKey("Name"))
            {
                string s = Convert.ToString(obj.GetValue("Description"));
                if (String.IsNullOrEmpty(s))
                {
                    // некоторым из старых объектов 1С не проставлено поле Descr, 
                    // но его мы сможем восстановить из Name
                    try
                    {
                        string st = Convert.ToString(obj.GetValue("Name")).Trim();
                        string st1 = st;
                        // && binds tighter than ||, so this reads pik == "ПФ" || (pik == "" && the
                        // object has children).
                        if (pik == "ПФ" || pik == "" && obj.Childs.Count > 0)  // нежесткая проверка типа ПФ
                        {
                            //Заготовки - тоже ПФ
                            if (st.StartsWith("Заготовка"))
                            {
                                st = st.Remove(0, "Заготовка".Length);
                            }

                            st = st.Trim();
                            // Example "АБВ.123 СБ Корпус": nn is 7, the description becomes
                            // "АБВ.123 СБ" and the name "Корпус"; the trailing "СБ" is cut from
                            // the description further down.
                            int nn = st.IndexOf(" СБ ");
                            if (nn != -1)
                            {
                                itm = "Sb";
                                d.ObjectType = itm;
                                s = st.Substring(0, nn + 3);
                                st1 = st.Substring(nn + 4, st.Length - (nn + 4));
                            }
                            else
                            {
                                itm = "Det";
                                d.ObjectType = itm;
                                // Collects a run of words made only of digits, uppercase letters,
                                // '.' or '-'. A failing word ends the scan if a '.' or '-' was
                                // seen in any word so far, otherwise it resets the run. Example
                                // "Вал АБ.01-02 длинный": the description is "АБ.01-02" and the
                                // name keeps "Вал" and "длинный".
                                string[] words = st.Split(' ');
                                if (words != null)
                                {
                                    bool wasone = false;
                                    string sBig = "";
                                    for (int i = 0; i < words.Length; i++)
                                    {
                                        string s1 = words[i];
                                        bool bb = true;
                                        foreach (char c in s1)
                                            if (Char.IsNumber(c) || Char.IsUpper(c) || c == '.' || c == '-')
                                            {
                                                if (c == '.' || c == '-')
                                                    wasone = true;
                                            }
                                            else
                                                bb = false;
                                        if (bb)
                                            sBig += s1 + " ";
                                        else
                                        {
                                            if (wasone)
                                                break;
                                            else
                                                sBig = "";
                                        }
                                    }
                                    s = sBig.Trim();
                                    if (!String.IsNullOrEmpty(st1) && !String.IsNullOrEmpty(s))
                                        st1 = st1.Replace(s, "").Trim();
                                }
                            }
                        }
                        // Name is rewritten even when no parsing happened, in which case it is
                        // just the trimmed original name.
                        d.Name = st1;
                        if (s != string.Empty)
                            d.Description = s;
                    }
                    catch (Exception e)
                    {
                        // A parsing failure is logged and not rethrown; the description is then
                        // re-read from the object.
                        LogManager.Instance.AddLine(e.Message + Environment.NewLine + e.StackTrace);
                    }
                    s = Convert.ToString(obj.GetValue("Description"));
                }
                string str2 = s;
                s = s.Trim();
                // A description ending in "СБ" loses those two letters, and it is written back
                // only if the result is non-empty and differs from the original.
                if (s.EndsWith("СБ"))
                    s = s.Remove(s.Length - 2, 2);
                if (s != string.Empty && s != str2)
                    d.Description = s;  // полагаем, что записали то, что есть
            }
            // This overwrites any ObjectType set through d above with the local itm, which can be
            // null when nothing was derived.
            obj.SetValue("ObjectType", itm);

            // A Det that holds any Det or Sb child is promoted to Sb.
            if (d.ObjectType == "Det")
            {
                foreach (dynamic child in obj.Childs)
                {
                    string childType = Convert.ToString(child.ObjectType);
                    if (childType == "Det" || childType == "Sb")
                    {
                        d.ObjectType = "Sb";
                    }
                }
            }

            if (d.ObjectType == "Sb")
            {
                foreach (dynamic child in obj.Childs)
                {
                    // Inside an assembly, a child flagged as main material that is not itself a
                    // part or assembly loses the flag and becomes MaterVs.
                    if (child.MainMaterial != null && child.MainMaterial == true && child.ObjectType != "Sb" && child.ObjectType != "Det")
                    {
                        child.MainMaterial = false;
                        child.ObjectType = "MaterVs";
                    }
                }
            }

            // The snapshot lets the recursive calls detach children, as the "0" sub-order case
            // does, without disturbing this loop.
            var childsList = new List<DObject>(obj.Childs);
            foreach (var child in childsList)  // рекурсия
                Prepare(child);
        }
    }
}
