// Stand-in for ActiproSoftware.Windows.Controls.SyntaxEditor.EditorSearchScope (Actipro SyntaxEditor for
// WPF): where a search looks.
namespace ActiproSoftware.Windows.Controls.SyntaxEditor
{
    public enum EditorSearchScope
    {
        Document
    }
}
