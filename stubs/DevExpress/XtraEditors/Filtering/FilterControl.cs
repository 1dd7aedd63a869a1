// Stands in for DevExpress.XtraEditors.Filtering.FilterControl: the editor of filter conditions; offers its menu on a right click.
using System.Windows.Forms;
using DevExpress.Utils.Menu;

namespace DevExpress.XtraEditors.Filtering
{
    public class FilterControl : Control
    {
        public FilterControl()
        {
            MouseUp += (s, e) =>
            {
                if (e.Button != MouseButtons.Right) return;
                DXPopupMenu menu = new DXPopupMenu();
                PopupMenuShowingEventArgs args = new PopupMenuShowingEventArgs(menu, e.Location);
                PopupMenuShowing?.Invoke(this, args);
                ShowFilterControlMenu?.Invoke(this, new ShowFilterControlMenuEventArgs(menu));
                if (args.Allow) menu.ShowPopup(this, e.Location);
            };
        }

        public event ShowValueEditorEventHandler BeforeShowValueEditor;

        public event PopupMenuShowingEventHandler PopupMenuShowing;

        public event ShowFilterControlMenuEventHandler ShowFilterControlMenu;

        // Asks the owner for the value editor of a condition (a text editor unless it gives another).
        protected Repository.RepositoryItem GetValueEditor(ClauseNode node)
        {
            ShowValueEditorEventArgs e = new ShowValueEditorEventArgs(node) { CustomRepositoryItem = new Repository.RepositoryItemTextEdit() };
            BeforeShowValueEditor?.Invoke(this, e);
            return e.CustomRepositoryItem;
        }
    }
}
