// Stand-in for ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CompletionItem
// (Actipro SyntaxEditor for WPF): text, icon, description, the text put before and after the caret when
// the item is chosen, and a tag.
namespace ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation
{
    public class CompletionItem : ICompletionItem
    {
        private readonly string text;
        private readonly IImageSourceProvider imageSourceProvider;
        private readonly IContentProvider descriptionProvider;
        private readonly string autoCompletePreText;
        private readonly string autoCompletePostText;
        private readonly object tag;

        public CompletionItem(string text, IImageSourceProvider imageSourceProvider, IContentProvider descriptionProvider,
            string autoCompletePreText, string autoCompletePostText, object tag)
        {
            this.text = text;
            this.imageSourceProvider = imageSourceProvider;
            this.descriptionProvider = descriptionProvider;
            this.autoCompletePreText = autoCompletePreText;
            this.autoCompletePostText = autoCompletePostText;
            this.tag = tag;
        }

        public string Text
        {
            get { return text; }
        }

        public IContentProvider DescriptionProvider
        {
            get { return descriptionProvider; }
        }

        public string AutoCompletePreText
        {
            get { return autoCompletePreText; }
        }

        public string AutoCompletePostText
        {
            get { return autoCompletePostText; }
        }

        public object Tag
        {
            get { return tag; }
        }
    }
}
