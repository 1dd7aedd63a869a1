/*
 * Registers an editor for Row objects and a custom "ImportChanges" action, both of which open
 * stored import data for a row. Each path loads the row's ImportBody property, rebuilds a DObject
 * from its bytes, and opens DObjectImportForm for that row. The action then runs the import and
 * closes the form for every selected row. Edit only opens the form and leaves the user to act on
 * it.
 */
using System.Linq;
using Calculation.Editors;
using Calculation.Database;
using Service;
using Calculation.Service;
using System.IO;

namespace Calculation.Forms.Import
{
    class DObjectEditor : EditorBase
    {
        public static void Init()
        {
            // Init must run before the editor registry can offer this editor for Row objects or
            // the action can be found under its Guid.
            EditorHelper.Instance.AddEditor(typeof(Row), typeof(DObjectEditor),new DObjectEditor());
            ScriptCustomAction c = new ScriptCustomAction("ImportChanges", "Импортировать", ImportChanges, null);
            CustomActionsManager.AddAction(GuidHelper.ImportChanges, c);
        }
        public static void ImportChanges(ObjectBaseList objects)
        {
            // Rows are processed in ascending Id order, so their imports are applied in that
            // order.
            var orderedobjects = objects.OrderBy(x => x.Id);

            foreach (DBObject obj in orderedobjects)
            {
                BaseProperty property = DatabaseHelper.Connector.LoadProperty(obj, DObjectImportForm.ImportBody, ObjectType.Row);

                DObject dobj = null;
                // Rows with no stored body, or an empty one, are skipped, and no form is opened
                // for them.
                if ((property != null) && (property.DataValue != null) && (property.DataValue.Length != 0))
                {
                    dobj = DObject.Load(new DataFile(new IxsafenStream(property.DataValue)).MemoryStream);
                    DObjectImportForm form = DObjectImportForm.Execute(dobj, (obj as Row), false);
                    form.ImportRow = (obj as Row);
                    form.Import(false);
                    form.Close();
                }

            }
        }
        public override bool CanEdit(DBObject obj)
        {
            // Editing needs both the import product's chapter and an ImportType of "1C", while
            // CanView checks only the chapter.
            if((((obj as Row).Chapter as Chapter).ChapterElement.ProductId==GuidHelper.ImportChanges) 
            && (string)(obj as Row)["ImportType"]=="1C") 
                return true;
            else return false;
        }
        public override bool CanView(DBObject obj)
        {
            if ((((obj as Row).Chapter as Chapter).ChapterElement.ProductId == GuidHelper.ImportChanges))
                return true;
            else return false;
        }
        public override void Edit(DBObject obj)
        {
            BaseProperty property = DatabaseHelper.Connector.LoadProperty(obj, DObjectImportForm.ImportBody, ObjectType.Row);

            DObject dobj = null;
            if ((property != null) && (property.DataValue != null) && (property.DataValue.Length != 0))
            {
                // If no body is stored, dobj stays null and the form below is still opened, with
                // null data.
                dobj = DObject.Load(new DataFile(new IxsafenStream(property.DataValue)).MemoryStream);
            }

            DObjectImportForm form = DObjectImportForm.Execute(dobj, (obj as Row), false);

            // ImportRow is set after Execute, and unlike ImportChanges no import runs and the form
            // stays open.
            form.ImportRow = (obj as Row);
        }
    }

}
