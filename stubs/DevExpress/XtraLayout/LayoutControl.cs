// Stands in for DevExpress.XtraLayout.LayoutControl: a panel that places the controls of its items at the items' locations inside the Root group.
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraLayout
{
    public class LayoutControl : Panel, ISupportInitialize
    {
        private LayoutControlGroup root;
        private int initCount;
        private int updateCount;

        public LayoutControl()
        {
            Root = new LayoutControlGroup { TextVisible = false, GroupBordersVisible = false };
        }

        public LayoutControlGroup Root
        {
            get { return root; }
            set
            {
                if (root != null) root.owner = null;
                root = value;
                if (root != null) root.owner = this;
                PerformItemsLayout();
            }
        }

        public OptionsView OptionsView { get; } = new OptionsView();

        public OptionsCustomizationForm OptionsCustomizationForm { get; } = new OptionsCustomizationForm();

        public virtual void BeginInit()
        {
            initCount++;
        }

        public virtual void EndInit()
        {
            if (initCount > 0) initCount--;
            PerformItemsLayout();
        }

        public virtual void BeginUpdate()
        {
            updateCount++;
        }

        public virtual void EndUpdate()
        {
            if (updateCount > 0) updateCount--;
            PerformItemsLayout();
        }

        public virtual BaseLayoutItem CreateLayoutItem(LayoutGroup parent)
        {
            LayoutControlItem item = new LayoutControlItem();
            parent?.Items.Add(item);
            return item;
        }

        public virtual LayoutGroup CreateLayoutGroup(LayoutGroup parent)
        {
            return new LayoutControlGroup(parent);
        }

        // Places every item's caption and control; items of hidden groups and unselected tabs are hidden.
        public void PerformItemsLayout()
        {
            if (initCount > 0 || updateCount > 0 || root == null) return;
            SuspendLayout();
            try { root.Arrange(this, Point.Empty, true); }
            finally { ResumeLayout(); }
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
        }
    }
}
