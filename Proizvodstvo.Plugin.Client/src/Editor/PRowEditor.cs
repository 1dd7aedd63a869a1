using Calculation.Controls;
using Calculation.Database;
using Calculation.Editors;
using Service;

namespace Proizvodstvo.Plugin.Editor
{
    /// <summary>
    /// Opens the orders of the production part (chapter Zakaz) in the order editor.
    /// </summary>
    public class PRowEditor : EditorBase
    {
        public override bool CanEdit(DBObject obj)
        {
            if (IsZakaz(obj) && obj.CanModify()) return true;
            return base.CanEdit(obj);
        }

        public override void Edit(DBObject obj)
        {
            if (!IsZakaz(obj))
            {
                base.Edit(obj);
                return;
            }
            Row row = obj as Row;
            ContentObjectRow content = row as ContentObjectRow;
            var editor = new PEditorForm(ServiceManager.Instance.MainForm, row, content != null ? content.CreationTime : System.DateTime.Now, true);
            ServiceManager.Instance.MainForm.AddDockControl(editor, DockState.Document);
        }

        public override bool CanView(DBObject obj)
        {
            if (IsZakaz(obj)) return true;
            return base.CanView(obj);
        }

        public override void View(DBObject obj)
        {
            Edit(obj);
        }

        private static bool IsZakaz(DBObject obj)
        {
            Row row = obj as Row;
            return row != null && row.ChapterElement != null && row.ChapterElement.Type == "Zakaz" && Part.ActivePart != null && Part.ActivePart.Id == SystemConsts.ProizvodstvoPart;
        }
    }
}
