// Stand-in for the editor view of Actipro SyntaxEditor for WPF: keeps the selection (anchor and caret
// offsets) and moves it with the changes of the document.
using System;
using ActiproSoftware.Text;
using ActiproSoftware.Windows.Controls.SyntaxEditor.EditActions;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor
{
    internal class EditorView : IEditorView, IEditorViewSelection, ICaret
    {
        private readonly SyntaxEditor editor;
        private readonly EditorDocument document;
        private int anchorOffset = 0;
        private int caretOffset = 0;
        private TextPosition firstVisiblePosition;

        public EditorView(SyntaxEditor editor, EditorDocument document)
        {
            this.editor = editor;
            this.document = document;
            document.TextReplaced += Document_TextReplaced;
        }

        internal SyntaxEditor Editor
        {
            get { return editor; }
        }

        internal EditorDocument Document
        {
            get { return document; }
        }

        internal TextSnapshot Snapshot
        {
            get { return (TextSnapshot)document.CurrentSnapshot; }
        }

        public ITextSnapshot CurrentSnapshot
        {
            get { return document.CurrentSnapshot; }
        }

        public TextPosition FirstVisiblePosition
        {
            get { return firstVisiblePosition; }
            set { firstVisiblePosition = value; }
        }

        public IEditorViewSelection Selection
        {
            get { return this; }
        }

        public ICaret Caret
        {
            get { return this; }
        }

        public void ExecuteEditAction(EditActionBase action)
        {
            action.Execute(this);
        }

        public void DeleteSelectedText(TextChangeTypes type)
        {
            TextRange range = TextRange;
            if (range.Length > 0)
                document.DeleteText(type, range);
        }

        internal string SelectedText
        {
            get
            {
                TextRange range = TextRange;
                return Snapshot.Text.Substring(range.FirstOffset, range.Length);
            }
        }

        #region Selection

        public TextPosition StartPosition
        {
            get { return Snapshot.OffsetToPosition(anchorOffset); }
            set { anchorOffset = caretOffset = Snapshot.PositionToOffset(value); }
        }

        public int EndOffset
        {
            get { return caretOffset; }
        }

        public TextRange TextRange
        {
            get { return new TextRange(anchorOffset, caretOffset); }
        }

        public void SelectRange(TextRange range)
        {
            anchorOffset = Clamp(range.StartOffset);
            caretOffset = Clamp(range.EndOffset);
        }

        public void SelectToLineStart()
        {
            TextPosition pos = Snapshot.OffsetToPosition(caretOffset);
            caretOffset = Snapshot.Lines[pos.Line].StartOffset;
        }

        #endregion

        #region Caret

        public int Offset
        {
            get { return caretOffset; }
            set { anchorOffset = caretOffset = Clamp(value); }
        }

        public TextPosition Position
        {
            get { return Snapshot.OffsetToPosition(caretOffset); }
        }

        #endregion

        private int Clamp(int offset)
        {
            return Math.Max(0, Math.Min(offset, Snapshot.Text.Length));
        }

        /// <summary>
        /// Offsets after the change move with it; offsets inside removed text go to its start.
        /// </summary>
        private void Document_TextReplaced(int offset, int removed, int inserted)
        {
            anchorOffset = Shift(anchorOffset, offset, removed, inserted);
            caretOffset = Shift(caretOffset, offset, removed, inserted);
        }

        private static int Shift(int value, int offset, int removed, int inserted)
        {
            if (value < offset)
                return value;
            if (value < offset + removed)
                return offset;
            return value - removed + inserted;
        }
    }
}
