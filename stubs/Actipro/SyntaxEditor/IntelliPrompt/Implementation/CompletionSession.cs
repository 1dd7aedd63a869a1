// Stand-in for ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CompletionSession
// (Actipro SyntaxEditor for WPF): a popup list of completion items at the mouse over the editor; Enter or
// a double click commits the chosen item, Escape closes the list.
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation
{
    public class CompletionSession
    {
        private readonly List<ICompletionItem> items = new List<ICompletionItem>();
        private ICompletionItem selection;
        private Popup popup;
        private ListBox list;

        public event EventHandler Committed;

        public IList<ICompletionItem> Items
        {
            get { return items; }
        }

        public ICompletionItem Selection
        {
            get { return selection; }
        }

        public void Open(IEditorView view)
        {
            list = new ListBox();
            foreach (ICompletionItem item in items)
            {
                ListBoxItem entry = new ListBoxItem();
                entry.Content = item.Text;
                entry.Tag = item;
                CompletionItem full = item as CompletionItem;
                if (full != null && full.DescriptionProvider != null)
                    entry.ToolTip = full.DescriptionProvider.GetContent();
                list.Items.Add(entry);
            }
            list.MouseDoubleClick += delegate { Commit(); };
            list.KeyDown += delegate(object sender, KeyEventArgs e)
            {
                if (e.Key == Key.Enter)
                    Commit();
                else if (e.Key == Key.Escape)
                    Close();
            };
            popup = new Popup();
            popup.Child = list;
            popup.PlacementTarget = ((EditorView)view).Editor;
            popup.Placement = PlacementMode.MousePoint;
            popup.StaysOpen = false;
            popup.IsOpen = true;
            list.Focus();
        }

        public void Commit()
        {
            ListBoxItem entry = list != null ? list.SelectedItem as ListBoxItem : null;
            selection = entry != null ? (ICompletionItem)entry.Tag : null;
            Close();
            if (selection != null && Committed != null)
                Committed(this, EventArgs.Empty);
        }

        private void Close()
        {
            if (popup != null)
                popup.IsOpen = false;
        }
    }
}
