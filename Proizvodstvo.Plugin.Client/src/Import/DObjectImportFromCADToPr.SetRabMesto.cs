/*
 * Resolves or creates a RabMesto row matching an imported DObject, then returns a
 * RabMestoNorma-style row under parentRow that links to it. Lookup tries Code1, then Code, and
 * falls back to Name only when both codes are blank. When nothing is found, a new RabMesto is
 * built from the object's code, name, its parent's UchastokCode and its norm values, then saved.
 * Either way the norm values are copied when present, and the linked row gets the object's TPz and
 * TSh.
 */
using System;
using Calculation.Database;
using Calculation.Database.Service.Import;
using Calculation.Service;

namespace Proizvodstvo.Plugin.Client.Import
{
    public partial class DObjectImportFromCADToPr : DObjectImportBase
    {
        public Row SetRabMesto(Row parentRow, DObject obj, BaseChapter ch, String objtype)
        {
            Row _result = null;

            // Convert turns a null value into an empty string here and into 0 for the two doubles
            // below.
            String _name = Convert.ToString(obj.GetValue("Name"));
            String _code = Convert.ToString(obj.GetValue("Code"));
            String _code1 = Convert.ToString(obj.GetValue("Code1"));
            Double _toc = Convert.ToDouble(obj.GetValue("TPz"));
            Double _days = Convert.ToDouble(obj.GetValue("TSh"));
            dynamic rabMesto = null;
            // For example, if Code1 is "A" with no match and Code is "B", the row coded "B" is
            // used; Name is never consulted while either code is non-blank.
            if (!string.IsNullOrWhiteSpace(_code1) || !string.IsNullOrWhiteSpace(_code))
            {
                if (!string.IsNullOrWhiteSpace(_code1)) rabMesto = (Part.ActivePart.FindChapter("RabMesto") as ChapterElement).GetBaseRow("Code", _code1) as Row;
                if ((rabMesto == null) && !string.IsNullOrWhiteSpace(_code))
                {
                    rabMesto = (Part.ActivePart.FindChapter("RabMesto") as ChapterElement).GetBaseRow("Code", _code) as Row;
                }
            }
            else
            {
                if (!string.IsNullOrWhiteSpace(_name)) rabMesto = (Part.ActivePart.FindChapter("RabMesto") as ChapterElement).GetBaseRow("Name", _name) as Row;
            }
            // A new row keeps Code, not Code1, so a later lookup by Code1 alone will not find it.
            if (rabMesto == null)
            {
                rabMesto = Part.ActivePart.FindChapter("RabMesto").CreateObject();
                rabMesto.Code = _code;
                rabMesto.Name = _name;
                // The parent object is read dynamically; an empty code leaves Uchastok unset.
                var _uchastokCode = ((dynamic)obj.Parent).UchastokCode;
                if (!String.IsNullOrEmpty(_uchastokCode))
                {
                    Row _uchastok = (Part.ActivePart.FindChapter("Uchastok") as ChapterElement).GetBaseRow("Code", _uchastokCode) as Row;
                    rabMesto.Uchastok = _uchastok;
                }
                if (obj.HasValue("NormaEdIzm"))
                {
                    SetValue(rabMesto, "NormaEdIzm", obj.GetValue("NormaEdIzm"));
                }
                if (obj.HasValue("NormaTime"))
                {
                    SetValue(rabMesto, "NormaTime", obj.GetValue("NormaTime"));
                }
                rabMesto.Save();
                API.PrintWarning("Создано рабочее место: " + rabMesto, "", rabMesto);
            }
            else
            {
                // Existing rows keep their own norm values unless the imported object carries
                // them.
                if (obj.HasValue("NormaEdIzm"))
                {
                    SetValue(rabMesto, "NormaEdIzm", obj.GetValue("NormaEdIzm"));
                }
                if (obj.HasValue("NormaTime"))
                {
                    SetValue(rabMesto, "NormaTime", obj.GetValue("NormaTime"));
                }
                rabMesto.Save();
            }
            // Searches the links of a clone of parentRow for one already pointing at this
            // RabMesto, so a repeated import reuses it instead of adding a duplicate.
            Row _result1 = (parentRow.Clone(false, false) as Row).OwnLinks.FindChapterLinks("RabMestoNorma").ToObjectsList().Find(x => ((dynamic)x).RabMesto == rabMesto) as Row;
            if (_result1 != null)
            {
                // A reused row is flagged and moved to ch.
                _result1.SetFlag(ObjectFlags.InDatabase);
                _result1.Chapter = ch;
            }
            else
            {

                // No match, so a fresh row from ch is linked to the RabMesto.
                _result1 = ch.CreateObject() as Row;
                _result1.SetFlag(ObjectFlags.InDatabase);
                SetValue(_result1, "RabMesto", rabMesto);

            }
            // Times are overwritten on every call, including 0 when the source values are null.
            SetValue(_result1, "TPz", _toc);
            SetValue(_result1, "TSh", _days);
            _result1.Save(false);
            _result = _result1;

            return _result;

        }
    }
}
