// Stands in for DevExpress.XtraEditors.ButtonEdit: a TextEdit with the buttons of Properties.Buttons beside the text; a click raises ButtonClick.
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public class ButtonEdit : TextEdit
    {
        private readonly List<Button> buttons = new List<Button>();

        public ButtonEdit()
        {
            OnPropertiesChanged();
        }

        public event ButtonPressedEventHandler ButtonClick;

        public new RepositoryItemButtonEdit Properties
        {
            get { return (RepositoryItemButtonEdit)base.Properties; }
        }

        // Clicks the given button as the user would.
        public void PerformClick(EditorButton button)
        {
            OnClickButton(new EditorButtonObjectInfoArgs(button, Properties.Appearance));
        }

        protected override RepositoryItem CreateRepositoryItem()
        {
            return new RepositoryItemButtonEdit();
        }

        protected virtual void OnClickButton(EditorButtonObjectInfoArgs buttonInfo)
        {
            OnClickButton(buttonInfo.Button);
        }

        protected virtual void OnClickButton(EditorButton button)
        {
            ButtonPressedEventArgs e = new ButtonPressedEventArgs(button);
            Properties.RaiseButtonClick(this, e);
            ButtonClick?.Invoke(this, e);
        }

        protected override void OnPropertiesChanged()
        {
            base.OnPropertiesChanged();
            RepositoryItemButtonEdit p = Properties;
            if (p.TextEditStyle == TextEditStyles.DisableTextEditor) MaskBox.ReadOnly = true;
            MaskBox.Visible = p.TextEditStyle != TextEditStyles.HideTextEditor;
            RebuildButtons();
        }

        private void RebuildButtons()
        {
            foreach (Button b in buttons)
            {
                Controls.Remove(b);
                b.Dispose();
            }
            buttons.Clear();
            foreach (EditorButton eb in Properties.Buttons)
            {
                if (!eb.Visible) continue;
                EditorButton editorButton = eb;
                Button b = new Button();
                b.Text = eb.Image == null ? eb.GetDisplayText() : string.Empty;
                b.Image = eb.Image;
                b.Enabled = eb.Enabled; // a read-only editor keeps its buttons working: they open its value's editor
                b.TabStop = false;
                b.Width = eb.Width > 0 ? eb.Width : 20;
                b.Dock = eb.IsLeft ? DockStyle.Left : DockStyle.Right;
                b.Tag = eb;
                b.Click += (s, e) => OnClickButton(new EditorButtonObjectInfoArgs(editorButton, Properties.Appearance));
                buttons.Add(b);
                Controls.Add(b);
            }
            MaskBox.BringToFront();
        }
    }
}
