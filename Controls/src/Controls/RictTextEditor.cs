using System;
using System.Windows.Forms;
using Service;

namespace Calculation.Controls
{
    /// <summary>
    /// Window that shows and edits RTF text. With AskSave on, closing after a change asks whether
    /// to keep it; a "no" restores the text given in Rtf.
    /// </summary>
    public class RictTextEditor : global::BaseControls.IxsafenForm
    {
        private RichTextBox richTextBox;
        private string original;
        private bool askSave = true;

        public RictTextEditor()
        {
            richTextBox = new RichTextBox();
            richTextBox.Dock = DockStyle.Fill;
            richTextBox.Name = "richTextBox";
            Controls.Add(richTextBox);
            ClientSize = new System.Drawing.Size(600, 450);
            StartPosition = FormStartPosition.CenterParent;
            Text = "Редактор";
        }

        /// <summary>
        /// The text as RTF; null or an empty string gives an empty text.
        /// </summary>
        public string Rtf
        {
            get { return richTextBox.Rtf; }
            set
            {
                if (string.IsNullOrEmpty(value))
                    richTextBox.Clear();
                else
                    richTextBox.Rtf = value;
                original = richTextBox.Rtf;
                richTextBox.Modified = false;
            }
        }

        public bool ReadOnlyMode
        {
            get { return richTextBox.ReadOnly; }
            set { richTextBox.ReadOnly = value; }
        }

        public bool AskSave
        {
            get { return askSave; }
            set { askSave = value; }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            if (!askSave || ReadOnlyMode || !richTextBox.Modified)
                return;
            MessageResult res = IxsafenMessage.ShowQuestion("Сохранить изменения?", MessageButtons.YesNoCancel);
            if (res == MessageResult.Cancel)
                e.Cancel = true;
            else if (res == MessageResult.No)
                Rtf = original;
        }
    }
}
