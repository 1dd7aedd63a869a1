// Stand-in for ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.
// DirectContentProvider (Actipro SyntaxEditor for WPF): gives the content it was made with.
namespace ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation
{
    public class DirectContentProvider : IContentProvider
    {
        private readonly object content;

        public DirectContentProvider(object content)
        {
            this.content = content;
        }

        public object GetContent()
        {
            return content;
        }
    }
}
