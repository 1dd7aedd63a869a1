// Stand-in for ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation.EditorDocument (Actipro
// SyntaxEditor for WPF): holds the text as snapshots and tells the views where it changed.
using System;
using ActiproSoftware.Text;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation
{
    public class EditorDocument : IEditorDocument
    {
        private TextSnapshot snapshot = new TextSnapshot("");
        private ISyntaxLanguage language;
        private bool isModified = false;

        internal event EventHandler IsModifiedChanged;

        /// <summary>
        /// Offset, removed length and inserted length of each change.
        /// </summary>
        internal event Action<int, int, int> TextReplaced;

        public ITextSnapshot CurrentSnapshot
        {
            get { return snapshot; }
        }

        public ISyntaxLanguage Language
        {
            get { return language; }
            set { language = value; }
        }

        public bool IsModified
        {
            get { return isModified; }
            set
            {
                if (isModified == value) return;
                isModified = value;
                if (IsModifiedChanged != null)
                    IsModifiedChanged(this, EventArgs.Empty);
            }
        }

        public void SetText(string text)
        {
            Replace(0, snapshot.Text.Length, text ?? "");
        }

        public void InsertText(TextChangeTypes type, int offset, string text)
        {
            Replace(offset, 0, text ?? "");
        }

        public void DeleteText(TextChangeTypes type, TextRange range)
        {
            Replace(range.FirstOffset, range.Length, "");
        }

        public void DeleteText(TextChangeTypes type, int offset, int length)
        {
            Replace(offset, length, "");
        }

        private void Replace(int offset, int length, string text)
        {
            string old = snapshot.Text;
            offset = Math.Max(0, Math.Min(offset, old.Length));
            length = Math.Max(0, Math.Min(length, old.Length - offset));
            snapshot = new TextSnapshot(old.Remove(offset, length).Insert(offset, text));
            if (TextReplaced != null)
                TextReplaced(offset, length, text.Length);
            IsModified = true;
        }
    }
}
