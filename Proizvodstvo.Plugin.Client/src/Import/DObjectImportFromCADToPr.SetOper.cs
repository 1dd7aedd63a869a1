/*
 * Builds the operation row for an imported object under chapter ch and returns it. It first reuses
 * an existing row: an Oper row matched by Code, or else one of the parent row's unique Oper links
 * that has an empty Code and the same NomerOper. If neither is found, it creates a new row. It
 * then resolves or creates the operation type, copies the norm fields, and saves both rows.
 */
using Calculation;
using Calculation.Database;
using Calculation.Service;
using Calculation.Database.Service;
using Calculation.Database.Service.Import;
using Calculation.Database;
using Calculation.BaseControls;
using System;
using System.Windows.Forms;
using System.Data;
using System.IO;

namespace Proizvodstvo.Plugin.Client.Import
{
    public partial class DObjectImportFromCADToPr : DObjectImportBase
    {
        public Row SetOper(Row parentRow, DObject obj, BaseChapter ch, string objtype)
        {
            Row activeRow = null;
            string Name = Convert.ToString(obj.GetValue("Name"));
            string Type = Convert.ToString(obj.GetValue("CodeOperType"));
            string Code = Convert.ToString(obj.GetValue("Code"));
            string nomerOper = Convert.ToString(obj.GetValue("NomerOper"));
            Row templateOperRow = null;
            // The Code lookup runs only when Code is non-empty and takes the first Oper row with
            // ParentObjId 0 for the profile object type.
            if (!String.IsNullOrEmpty(Code))
            {
                templateOperRow = (Query.Create("SELECT * FROM Oper WHERE ParentObjId = ? AND Code = ?", ObjectType.Profile, 0, Code).LoadRows().First as Row);
            }

            // Fallback search over the Oper links of a clone of parentRow, matching rows flagged
            // Unique with an empty Code and an equal NomerOper.
            if (templateOperRow == null){
                templateOperRow = ((parentRow.Clone(false) as Row).OwnLinks.FindChapterLinks("Oper").ToObjectsList().Find(x=>(x as Row).FlagExist(ObjectFlags.Unique) && (x as dynamic).Code == "" && (x as dynamic).NomerOper == nomerOper)) as Row;
            }
            if (templateOperRow != null){
                templateOperRow.SetFlag(ObjectFlags.Unique);
                templateOperRow.Chapter = ch;
            } else {
                templateOperRow = ch.CreateObject() as Row;
                templateOperRow.SetFlag(ObjectFlags.Unique);
            }
            SetValue(templateOperRow, "Code", Code);
            SetValue(templateOperRow, "NomerOper", nomerOper);
            SetValue(templateOperRow, "IOT", obj.GetValue("IOT"));
            dynamic operType = null;
            // The operation type is looked up by Code when CodeOperType is non-empty, then by
            // Name, and only otherwise created and saved with both values.
            if (!String.IsNullOrEmpty(Type)){
                operType = (Part.ActivePart.FindChapter("OperType") as ChapterElement).GetBaseRow("Code", Type) as Row;
            }
            if (operType == null) operType = (Part.ActivePart.FindChapter("OperType") as ChapterElement).GetBaseRow("Name", Name) as Row;
            if (operType == null){
                operType = Part.ActivePart.FindChapter("OperType").CreateObject();
                SetValue(operType, "Name", Name);
                SetValue(operType, "Code", Type);
                operType.Save();
            }
            // Norm unit and time go onto the operation type row, so they affect every operation
            // that uses that type.
            if (obj.HasValue("NormaEdIzm")){
                SetValue(operType, "NormaEdIzm", obj.GetValue("NormaEdIzm"));
            }
            if (obj.HasValue("NormaTime")){
                SetValue(operType, "NormaTime", obj.GetValue("NormaTime"));
            }
            // A second save stores the norm fields, including for a type created just above.
            operType.Save();
            if (obj.HasValue("Norma"))
                SetValue(templateOperRow, "Norma", obj.GetValue("Norma"));
            if (obj.HasValue("NormaEdIzm"))
                SetValue(templateOperRow, "NormaEdIzm", obj.GetValue("NormaEdIzm"));
            SetValue(templateOperRow, "OperType", operType);
            templateOperRow.Save(false);
            activeRow = templateOperRow;
            return activeRow;
        }
    }
}
