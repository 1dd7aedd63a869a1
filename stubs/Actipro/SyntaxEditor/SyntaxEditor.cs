// Stand-in for ActiproSoftware.Windows.Controls.SyntaxEditor.SyntaxEditor (Actipro SyntaxEditor for WPF):
// the code editor control with its document, view and caret. It draws nothing: WPF does not run here.
using System;
using System.Windows;
using System.Windows.Controls;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor
{
    public class SyntaxEditor : Control
    {
        private readonly EditorDocument document;
        private readonly EditorView activeView;

        public SyntaxEditor()
        {
            document = new EditorDocument();
            document.IsModifiedChanged += delegate
            {
                if (DocumentIsModifiedChanged != null)
                    DocumentIsModifiedChanged(this, new RoutedEventArgs());
            };
            activeView = new EditorView(this, document);
        }

        public event RoutedEventHandler DocumentIsModifiedChanged;

        public IEditorDocument Document
        {
            get { return document; }
        }

        public IEditorView ActiveView
        {
            get { return activeView; }
        }

        public ICaret Caret
        {
            get { return activeView.Caret; }
        }

        public string Text
        {
            get { return document.CurrentSnapshot.Text; }
            set { document.SetText(value); }
        }
    }
}
