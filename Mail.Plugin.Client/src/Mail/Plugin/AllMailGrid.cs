/*
 * Shows the selection chapters of the mail chapter as a flat folder list, with each folder's row
 * count in the second column. Clicking a folder sets the selected chapter of the active content
 * form. Only the RowSource setter and the selection handler do real work. The other IView members
 * return empty lists, false or null, or do nothing. Each fill of RowSource rebuilds the list and
 * then raises SelectionChanged.
 */
using System;
using System.Windows.Forms;
using Calculation.Controls;
using Calculation.Controls.CommonControls;
using Calculation.Controls.Forms;
using Calculation.Database;
using Calculation.Forms;
using Mail.Plugin.Server;

namespace Mail.Plugin
{
    public partial class AllMailGrid : UserControl, IView
    {
        /// <summary>
        /// Backing delegate for SelectionChanged, which is exposed through explicit add and remove
        /// accessors.
        /// </summary>
        private EventHandler selectionChanged;

        public AllMailGrid()
        {
            InitializeComponent();
        }

        #region IView Members

        /// <summary>
        /// Always returns a new empty list, and assignments are ignored.
        /// </summary>
        DBObjectList IView.Selected
        {
            get
            {
                return new DBObjectList();
            }
            set
            {
              
            }
        }

        /// <summary>
        /// The getter returns an empty list. The setter ignores its value and reads the folders
        /// from MailChapter.Instance instead.
        /// </summary>
        DBObjectList IView.RowSource
        {
            get
            {
                return new DBObjectList();
            }
            set
            {
                // Without a mail chapter the list is left unchanged and SelectionChanged is not
                // raised.
                if (MailChapter.Instance == null)
                    return;
                listView1.BeginUpdate();
                try
                {
                    // Images are cleared along with the items, so image keys from the previous
                    // fill do not remain.
                    imageList1.Images.Clear();
                    listView1.Items.Clear();
                    foreach (BaseChapter ch in MailChapter.Instance.Chapters)
                    {
                        SelectionChapter sel = ch as SelectionChapter;
                        if (sel != null)
                        {
                            // The rows are loaded only to count them, so each fill runs one
                            // GetRows per selection chapter.
                            ObjectBaseList rows = sel.GetRows();
                            ListViewItem item = new ListViewItem();
                            item.ImageKey = sel.Type;
                            item.Text = sel.Caption;
                            item.Tag = sel;
                            item.SubItems.Add(new ListViewItem.ListViewSubItem() { Text = rows.Count.ToString() });
                            imageList1.Images.Add(sel.Type, sel.Image as System.Drawing.Image);
                            listView1.Items.Add(item);
                        }
                    }
                }
                finally
                {
                    // This runs in finally, so the list is unfrozen and listeners are notified
                    // even if GetRows throws partway through the loop.
                    listView1.EndUpdate();
                    OnSelectionChanged(EventArgs.Empty);
                }
            }
        }

        void IView.AssignRowSource(DBObjectList rowSource)
        {

        }

        bool IView.ReplaceObject(DBObject sObj)
        {
            return false;
        }

        void IView.AddToRowsource(ObjectBase obj, bool refresh)
        {
        }

        void IView.DeleteFromRowsource(ObjectBase obj, bool refresh)
        {
        }

        void IView.SelectRows(ObjectBaseList rows, bool refresh)
        {
        }

        /// <summary>
        /// Handlers are discarded, so this event is never raised.
        /// </summary>
        event EventHandler IView.NeedGridRowSource
        {
            add
            {
            }
            remove
            {
            }
        }

        /// <summary>
        /// Listeners always receive EventArgs.Empty, whatever e is passed in.
        /// </summary>
        protected void OnSelectionChanged(EventArgs e)
        {
            if (selectionChanged != null)
                selectionChanged(this, EventArgs.Empty);
        }

        public event EventHandler SelectionChanged
        {
            add
            {
                selectionChanged += value;
            }
            remove
            {
                selectionChanged -= value;
            }
        }
        #endregion




        #region Event listView

        /// <summary>
        /// This runs only when this grid is the Grid of the active ContentForm. The event fires on
        /// deselection too, and e.Item's chapter is assigned in both cases.
        /// </summary>
        private void listView1_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            ContentForm form = ServiceManager.Instance.ActiveDocumentWindow as ContentForm;
            if (form.Grid == this )
            {
                form.SelectedChapter = e.Item.Tag as BaseChapter;
            }
        }

        private void listView1_ItemActivate(object sender, EventArgs e)
        {

        }

        private void listView1_ItemCheck(object sender, ItemCheckEventArgs e)
        {

        }

        #endregion



        /// <summary>
        /// Does nothing, because the list is filled synchronously in the RowSource setter.
        /// </summary>
        public void BeginLoadData(Action cancelAction)
        {
        }

        public void EndLoadData()
        {
        }

        /// <summary>
        /// Always returns null, and assignments are ignored.
        /// </summary>
        BaseChapter IView.Chapter
        {
            get { return null; }
            set { }
        }
    }
}
