// Stands in for DevExpress.XtraBars.BarManager: owns bars, items and dock controls of a form, places the bars' strips on it and raises ItemClick.
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraBars
{
    public class BarManager : Component, ISupportInitialize
    {
        private Control form;
        private Form keyForm;
        private int initCount;
        private int maxItemId;

        public BarManager()
        {
            Bars = new BarsCollection(this);
            Items = new BarManagerItemsCollection(this);
            DockControls = new BarDockControlsCollection(this);
        }

        public BarManager(IContainer container)
            : this()
        {
            if (container != null) container.Add(this);
        }

        public event ItemClickEventHandler ItemClick;

        public event ShortcutItemClickEventHandler ShortcutItemClick;

        public BarsCollection Bars { get; }

        public BarManagerItemsCollection Items { get; }

        public BarDockControlsCollection DockControls { get; }

        public RepositoryItemCollection RepositoryItems { get; } = new RepositoryItemCollection();

        public Bar MainMenu { get; set; }

        public Bar StatusBar { get; set; }

        public object Images { get; set; }

        public bool AllowCustomization { get; set; } = true;

        public bool AllowQuickCustomization { get; set; } = true;

        public bool AllowMoveBarOnToolbar { get; set; } = true;

        public bool TransparentEditors { get; set; }

        public int MaxItemId
        {
            get { return maxItemId; }
            set { maxItemId = value; }
        }

        public Control Form
        {
            get { return form; }
            set
            {
                form = value;
                if (form is Form) ListenToKeys((Form)form);
                else if (form != null) form.HandleCreated += (s, e) => ListenToKeys(((Control)s).FindForm());
                PlaceBars();
            }
        }

        public bool IsLoading
        {
            get { return initCount > 0; }
        }

        public void BeginInit()
        {
            initCount++;
        }

        public void EndInit()
        {
            if (initCount > 0) initCount--;
            if (initCount == 0) PlaceBars();
        }

        public void BeginUpdate()
        {
            BeginInit();
        }

        public void EndUpdate()
        {
            EndInit();
        }

        // Creates the strips of all bars now instead of on first layout.
        public void ForceLinkCreate()
        {
            PlaceBars();
        }

        // The popup menus given to controls, and the controls whose right clicks are watched.
        private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Control, Tuple<BarManager, PopupMenu>> popupMenus =
            new System.Runtime.CompilerServices.ConditionalWeakTable<Control, Tuple<BarManager, PopupMenu>>();
        private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Control, object> watched =
            new System.Runtime.CompilerServices.ConditionalWeakTable<Control, object>();

        // Shows the popup menu when the control, or a control inside it without a menu of its own, is right-clicked (the
        // context menu message goes up to the parents).
        public void SetPopupContextMenu(Control control, PopupMenu menu)
        {
            if (control == null) return;
            popupMenus.Remove(control);
            popupMenus.Add(control, Tuple.Create(this, menu));
            Watch(control);
        }

        private static void Watch(Control control)
        {
            object hooked;
            if (watched.TryGetValue(control, out hooked)) return;
            watched.Add(control, null);
            control.MouseUp += (s, e) =>
            {
                if (e.Button != MouseButtons.Right || control.ContextMenuStrip != null || control.ContextMenu != null) return;
                Tuple<BarManager, PopupMenu> owner = null;
                for (Control c = control; c != null && !popupMenus.TryGetValue(c, out owner); c = c.Parent) { }
                if (owner != null && owner.Item2 != null) owner.Item2.ShowPopup(owner.Item1, control.PointToScreen(e.Location));
            };
            control.ControlAdded += (s, e) => Watch(e.Control);
            foreach (Control child in control.Controls) Watch(child);
        }

        internal int GetNewItemId()
        {
            return maxItemId++;
        }

        internal void RaiseItemClick(ItemClickEventArgs e)
        {
            ItemClick?.Invoke(this, e);
        }

        // The dock control of a side; the four are created on the form when the designer gave none.
        internal BarDockControl GetDockControl(BarDockStyle style)
        {
            if (form == null) return null;
            if (DockControls.Count == 0)
            {
                foreach (DockStyle d in new[] { DockStyle.Top, DockStyle.Bottom, DockStyle.Left, DockStyle.Right })
                {
                    BarDockControl c = new BarDockControl { Dock = d, CausesValidation = false, Size = System.Drawing.Size.Empty };
                    DockControls.Add(c);
                    form.Controls.Add(c);
                }
            }
            DockStyle wanted = style == BarDockStyle.Bottom ? DockStyle.Bottom : style == BarDockStyle.Left ? DockStyle.Left
                : style == BarDockStyle.Right ? DockStyle.Right : DockStyle.Top;
            foreach (BarDockControl c in DockControls) if (c.Dock == wanted) return c;
            return null;
        }

        internal void UpdateDockSizes()
        {
            foreach (BarDockControl c in DockControls) c.UpdateSize();
        }

        // The shortcuts of the items are read from the key strokes of the form the manager's control sits on.
        private void ListenToKeys(Form f)
        {
            if (f == null || f == keyForm) return;
            if (keyForm != null) keyForm.KeyDown -= Form_KeyDown;
            keyForm = f;
            f.KeyPreview = true;
            f.KeyDown += Form_KeyDown;
        }

        // A key matching an item's shortcut clicks the item unless a ShortcutItemClick handler cancels.
        private void Form_KeyDown(object sender, KeyEventArgs e)
        {
            foreach (BarItem item in Items)
            {
                if (item.ItemShortcut.Key == Keys.None || item.ItemShortcut.Key != e.KeyData || !item.Enabled) continue;
                ShortcutItemClickEventArgs args = new ShortcutItemClickEventArgs(item, item.ItemShortcut);
                ShortcutItemClick?.Invoke(this, args);
                if (!args.Cancel)
                {
                    item.PerformClick();
                    e.Handled = true;
                }
                return;
            }
        }

        private void PlaceBars()
        {
            if (IsLoading || form == null) return;
            foreach (Bar b in Bars) b.Place();
        }
    }
}
