using System;
using System.Windows.Forms;
using Calculation.Database;

namespace Calculation.Controls.RowEditor
{
    /// <summary>
    /// Document window of the row editor: hosts a RowEditorControl for one row at a date.
    /// </summary>
    public class RowEditorForm : IxsafenToolWindow
    {
        private RowEditorControl editorControl;

        public RowEditorForm(BaseForm form, ObjectBase obj, DateTime date, bool edit, bool childRowsMode)
            : base(form)
        {
            editorControl = new RowEditorControl(form);
            editorControl.Dock = DockStyle.Fill;
            // The control reports to this window while it loads, so the window is set first.
            editorControl.RowEditorForm = this;
            editorControl.ActualTime = date;
            editorControl.Edit = edit;
            editorControl.ChildRowsMode = childRowsMode;
            Controls.Add(editorControl);
            DockableAreas = DockAreas.Document;
            editorControl.LoadObject(obj);
        }

        public RowEditorControl EditorControl
        {
            get { return editorControl; }
        }

        /// <summary>
        /// The card of the row selected in the editor.
        /// </summary>
        public Card Card
        {
            get { return FindCard(editorControl); }
        }

        /// <summary>
        /// Called before the row's content is loaded; the caption shows the row until the load
        /// completes.
        /// </summary>
        internal void BeforeLoad(ContentObjectRow row)
        {
            Text = row.BaseRow.Caption;
        }

        private static Card FindCard(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                if (c is Card) return c as Card;
                Card card = FindCard(c);
                if (card != null) return card;
            }
            return null;
        }
    }
}
