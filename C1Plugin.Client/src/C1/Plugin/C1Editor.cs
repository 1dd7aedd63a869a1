/*
 * Claims rows whose chapter element belongs to the import-changes product and whose ImportType
 * column is "1C", and opens them in the 1C import form. CanEdit and CanView use the same test, and
 * Edit loads the row's stored package, turns it into an object when it has bytes, then gives that
 * object and the row to the form.
 */
using Calculation.Database;
using Service;

namespace C1.Plugin
{
    internal class C1Editor : Calculation.Editors.EditorBase
    {
        public static string GARVARENBody = "ImportBody";


        public override bool CanEdit(DBObject obj)
        {
            // obj must be a Row whose Chapter is a Chapter, because any other object makes the
            // member access throw instead of returning false; a null ImportType compares unequal.
            if ((((obj as Row).Chapter as Chapter).ChapterElement).ProductId == GuidHelper.ImportChanges &&
                (string)(obj as Row)["ImportType"] == "1C")
                return true;
            return false;
        }

        public override bool CanView(DBObject obj)
        {
            if ((((obj as Row).Chapter as Chapter).ChapterElement).ProductId == GuidHelper.ImportChanges &&
                (string)(obj as Row)["ImportType"] == "1C")
                return true;
            return false;
        }

        public override void Edit(DBObject obj)
        {
            // The package is stored under GARVARENBody. If it is missing or empty, the form opens with
            // a null object and an empty tree.
            BaseProperty ch = DatabaseHelper.Connector.LoadProperty(obj, GARVARENBody, ObjectType.BaseProperty);
            Calculation.Service.DObject dobj = null;
            if (ch != null && ch.DataValue != null && ch.DataValue.Length > 0)
            {
                dobj = Calculation.Service.DObject.Load(new System.IO.MemoryStream(ch.DataValue));
            }
            // The row is assigned only after Execute returns the form.
            C1ImportForm import = C1ImportForm.Execute(dobj,false);
            import.ImportRow = obj as Row;
        }


    }
}
