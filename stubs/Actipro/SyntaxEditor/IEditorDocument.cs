// Stand-in for ActiproSoftware.Windows.Controls.SyntaxEditor.IEditorDocument (Actipro SyntaxEditor for
// WPF): the text being edited.
using ActiproSoftware.Text;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor
{
    public interface IEditorDocument
    {
        ITextSnapshot CurrentSnapshot { get; }

        ISyntaxLanguage Language { get; set; }

        bool IsModified { get; set; }

        void SetText(string text);

        void InsertText(TextChangeTypes type, int offset, string text);

        void DeleteText(TextChangeTypes type, TextRange range);

        void DeleteText(TextChangeTypes type, int offset, int length);
    }
}
