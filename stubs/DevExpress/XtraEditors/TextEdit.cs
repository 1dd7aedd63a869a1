// Stands in for DevExpress.XtraEditors.TextEdit: a text box whose text is the formatted EditValue; typed text becomes the EditValue.
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public class TextEdit : BaseEdit
    {
        private readonly TextBox textBox = new TextBox();
        private bool updating;

        public TextEdit()
        {
            textBox.BorderStyle = BorderStyle.FixedSingle;
            textBox.Dock = DockStyle.Fill;
            textBox.ScrollBars = ScrollBars.Vertical; // shown once the box is multi-line (ShowText)
            textBox.TextChanged += TextBox_TextChanged;
            textBox.Leave += (s, e) => DoValidate();
            textBox.KeyDown += TextBox_KeyDown;
            textBox.KeyPress += (s, e) => OnEditorKeyPress(e);
            textBox.MouseDoubleClick += (s, e) => OnMouseDoubleClick(e);
            Controls.Add(textBox);
            Size = new Size(100, 20);
        }

        public new RepositoryItemTextEdit Properties
        {
            get { return (RepositoryItemTextEdit)base.Properties; }
        }

        protected TextBox MaskBox
        {
            get { return textBox; }
        }

        public override string Text
        {
            get { return textBox.Text; }
            set
            {
                object parsed;
                if (TryParseText(value, out parsed)) EditValue = parsed;
                else ShowText(value);
            }
        }

        public int SelectionStart
        {
            get { return textBox.SelectionStart; }
            set { textBox.SelectionStart = value; }
        }

        public int SelectionLength
        {
            get { return textBox.SelectionLength; }
            set { textBox.SelectionLength = value; }
        }

        public string SelectedText
        {
            get { return textBox.SelectedText; }
            set { textBox.SelectedText = value; }
        }

        public override void SelectAll()
        {
            textBox.SelectAll();
        }

        public void Select(int start, int length)
        {
            textBox.Select(start, length);
        }

        public override bool DoValidate()
        {
            object parsed;
            if (TryParseText(textBox.Text, out parsed))
            {
                updating = true;
                try { SetEditValue(parsed); }
                finally { updating = false; }
                UpdateDisplay();
                return true;
            }
            UpdateDisplay();
            return false;
        }

        protected override RepositoryItem CreateRepositoryItem()
        {
            return new RepositoryItemTextEdit();
        }

        // Whether each keystroke already changes the EditValue (plain text) or only leaving the box does.
        protected virtual bool ParseWhileTyping
        {
            get { return true; }
        }

        protected virtual bool TryParseText(string text, out object value)
        {
            value = text;
            return true;
        }

        protected override void UpdateDisplay()
        {
            if (updating) return;
            updating = true;
            try
            {
                string s = Properties.GetDisplayText(EditValue);
                if (textBox.Text != s) ShowText(s);
            }
            finally { updating = false; }
        }

        protected override void OnPropertiesChanged()
        {
            RepositoryItemTextEdit p = Properties;
            textBox.MaxLength = p.MaxLength > 0 ? p.MaxLength : 32767;
            textBox.PasswordChar = p.PasswordChar;
            textBox.CharacterCasing = p.CharacterCasing;
            textBox.ReadOnly = p.ReadOnly;
            textBox.TabStop = p.AllowFocused;
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            textBox.Enabled = Enabled;
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            textBox.Font = Font;
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            textBox.Focus();
        }

        // Mono's single-line TextBox measures a line break with the rest of its line, and libgdiplus then writes past its
        // buffer (the process aborts later with a corrupted heap): a text with line breaks is shown in a multi-line box.
        private void ShowText(string s)
        {
            if (s != null && s.IndexOfAny(new[] { '\r', '\n' }) >= 0) textBox.Multiline = true;
            textBox.Text = s;
        }

        private void TextBox_TextChanged(object sender, EventArgs e)
        {
            if (updating) return;
            base.OnTextChanged(e);
            object parsed;
            if (ParseWhileTyping && TryParseText(textBox.Text, out parsed))
            {
                updating = true;
                try { SetEditValue(parsed); }
                finally { updating = false; }
            }
        }

        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            OnEditorKeyDown(e);
            if (!e.Handled && e.KeyCode == Keys.Enter) DoValidate();
        }
    }
}
