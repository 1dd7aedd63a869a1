/*
 * Decides when a production-part import applies to a purchase-order file, and builds the order
 * header rows and their item lines. CreateObject maps the source ObjectType "ZakazPocup" to the
 * ZakazPocup chapter and "Izdelie" to ZakazPocupRow. A "BeforeCreateObject" script hook may supply
 * the row first. Otherwise SetZakaz or SetZakazIzdelie builds it, and the "AfterCreateObject" hook
 * then gets the final say. Headers are reused by code, and item lines are reused by product under
 * their parent row.
 */
using System;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using Calculation.Database;
using Calculation.Forms;
using Calculation.Forms.Import;
using Calculation.Service;
using Service;
using Proizvodstvo.Plugin.Client.Import;

namespace Proizvodstvo.Plugin.Client.Import
{
    /// <summary>
    /// Importer for purchase-order files, used only while the production part is active and the
    /// top-level object's FileType or FileType1 is "GARVARENZakazPocup".
    /// </summary>
    public class DObjectImportFromGARVARENZakazPocupToPr : DObjectImportFromCADToPr
    {
        /// <summary>
        /// The check reads the top-level parent, so every nested object of a matching file
        /// qualifies as well.
        /// </summary>
        public override bool CanImport(Row row, DObject obj)
        {
            return Part.ActivePart.Id == SystemConsts.ProizvodstvoPart &&
                   (Convert.ToString(obj.TopParent.GetValue("FileType")) == "GARVARENZakazPocup" ||
                    Convert.ToString(obj.TopParent.GetValue("FileType1")) == "GARVARENZakazPocup");
        }

        protected override bool FindOnlyByCode
        {
            get { return false; }
        }

        protected override Row CreateObject(Row parentRow, DObject obj)
        {
            Row row = null;
            string objtype = (string)obj.GetValue("ObjectType");
            var ch = (BaseChapter)null;
            switch (objtype)
            {
                case "ZakazPocup":
                    ch = Part.GetChapter("ZakazPocup");
                    break;
                case "Izdelie":
                    ch = Part.GetChapter("ZakazPocupRow");
                    break;

            }
            // Any other ObjectType returns here, before either script hook runs.
            if (ch == null)
                return null;
            // If the hook returns a Row, the built-in creation below is skipped. Any non-Row
            // result becomes null through the as-cast.
            row =
                CADScript.ExecuteMethod("BeforeCreateObject", GetFileType(obj), obj) as
                    Row;
            if (row == null)
            {
                switch (objtype)
                {

                    case "Izdelie":
                        row = SetZakazIzdelie(parentRow, obj, ch, objtype);

                        break;
                    case "ZakazPocup":
                        row = SetZakaz(parentRow, obj, ch, objtype);

                        break;
                }

            }
            // Whatever this hook returns replaces the row built above. A non-Row or null result
            // discards it, so null is returned.
            row =
                CADScript.ExecuteMethod("AfterCreateObject", GetFileType(obj), obj, row) as Row;
            return row;
        }

        public override void Import(Task task, Row row, DObject obj)
        {
            base.Import(task, row, obj);
        }

        /// <summary>
        /// Links a source product to an order line under parentRow. It returns the line, or null
        /// when no product matches.
        /// </summary>
        public Row SetZakazIzdelie(Row parentRow, DObject obj, BaseChapter ch, string objtype)
        {

            Row row = null;
            var match = FindIzdelie(parentRow, obj, ch, objtype);
            string code = Convert.ToString(obj.GetValue("Code"));
            string name = Convert.ToString(obj.GetValue("Description"));
            string art = Convert.ToString(obj.GetValue("Article"));

            if (match != null)
            {
                // Searching the existing children by product means that a repeated import updates
                // the same line's quantity instead of adding a duplicate.
                dynamic ok = parentRow.ChildRows.Find(x => (((dynamic)x).Izdelie == match));
                if (ok == null)
                {
                    // The new line is attached to parentRow before its fields are filled and
                    // saved.
                    ok = Part.ActivePart.FindChapter("ZakazPocupRow").CreateObject();
                    parentRow.AddChildRow(ok);

                }
                ok.Izdelie = match;
                // The quantity is copied from the source's Kolvo value as is.
                ok.Kolvo = ((dynamic)obj).Kolvo;
                ok.Save();

                return ok;
            } 
            else
            {
                // An unmatched product only produces a warning, and no line is created for it.
                API.PrintWarning($"Не найдено изделие {code}", "");
            }
                return row;

        }
        /// <summary>
        /// Finds the order header by code, or creates a new one, then overwrites its Code and Name
        /// and saves it.
        /// </summary>
        public Calculation.Database.Row SetZakaz(Calculation.Database.Row parentRow, Calculation.Service.DObject obj, Calculation.Database.BaseChapter ch, string objtype)
        {
            Calculation.Database.Row row = null;
            string name = Convert.ToString(obj.GetValue("Name"));
            string code = Convert.ToString(obj.GetValue("Code"));
            var match = (Calculation.Database.Row)null;

            // With an empty code the lookup is skipped, so a new header is always created. First
            // is null when nothing matches.
            if (!(string.IsNullOrEmpty(code)))
                match = Calculation.Database.Query.Create(@"SELECT * FROM ZakazPocup WHERE ParentObjId = ? AND Code = ?", Calculation.Database.ObjectType.NotValid, 0, code).LoadRows().First as Calculation.Database.Row;


            if (match != null)
            {
                // A reused row is marked modified and moved into chapter ch so that the save below
                // applies to it.
                match.SetFlag(Calculation.Database.ObjectFlags.Modified);
                match.Chapter = ch;
            }
            else
            {
                match = ch.CreateObject() as Calculation.Database.Row;
                match.SetFlag(ObjectFlags.Modified);
            }
            SetValue(match, "Code", code);
            SetValue(match, "Name", name);
            match.Save();


            row = match;
            return row;
        }

    }
}
