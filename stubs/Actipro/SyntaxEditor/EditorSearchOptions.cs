// Stand-in for ActiproSoftware.Windows.Controls.SyntaxEditor.EditorSearchOptions (Actipro SyntaxEditor for
// WPF): the settings of a find.
using ActiproSoftware.Text.Searching;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor
{
    public class EditorSearchOptions : ISearchOptions
    {
        public string FindText { get; set; }

        public bool MatchCase { get; set; }

        public bool MatchWholeWord { get; set; }

        public bool SearchUp { get; set; }

        public EditorSearchScope Scope { get; set; }
    }
}
