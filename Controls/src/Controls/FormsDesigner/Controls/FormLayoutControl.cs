/*
 * Hosts form layout items and keeps its background transparent. Refresh walks the whole item tree
 * before the base repaint: nested groups recurse, tabbed groups expand into their pages, and each
 * FormLayoutControlItem re-checks its own visibility. The CreateLayoutItem and CreateLayoutGroup
 * overrides make new items and groups the form-specific subclasses. FindFormUserControl climbs the
 * parent chain to reach the hosting form control.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraLayout;
using Calculation.Database;
using DevExpress.XtraLayout.Utils;

namespace Calculation.Controls.FormsDesigner.Controls
{
    public class FormLayoutControl : LayoutControl
    {
        private int initCount = 0;
        private int updateCount = 0;
        private bool sizeChange = false;

        public FormLayoutControl()
            : base()
        {
            // A transparent back color lets the surface of the hosting container show through the
            // layout.
            this.OptionsView.EnableTransparentBackColor = true;
            this.Padding = new System.Windows.Forms.Padding(0);
            this.Margin = new System.Windows.Forms.Padding(0);
        }

        public override void Refresh()
        {
            // Visibility is re-checked before base.Refresh, so items shown or hidden by
            // CheckVisibility are drawn in their new state.
            ProcessLayoutControlGroup(this.Root);
            base.Refresh();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
        }

        public FormUserControl FindFormUserControl()
        {
            // Returns the nearest FormUserControl ancestor, or null when no ancestor is one,
            // including when the control has no parent.
            for (Control c = this.Parent; c != null; c = c.Parent)
            {
                if (c is FormUserControl) return c as FormUserControl;
            }
            return null;
        }

        private void ProcessLayoutControlGroup(LayoutControlGroup group)
        {
            // This is a depth-first walk, so items inside groups and tab pages at any depth are
            // reached.
            foreach (object item in group.Items) 
            {
                if (item is LayoutControlGroup) ProcessLayoutControlGroup((LayoutControlGroup)item);
                if (item is TabbedControlGroup) ProcessTabbedGroup((TabbedControlGroup)item);
                if (item is LayoutControlItem) ProcessLayoutControlItem((LayoutControlItem)item);
            }
        }

        private void ProcessTabbedGroup(TabbedControlGroup group)
        {
            foreach (LayoutControlGroup c in group.TabPages) ProcessLayoutControlGroup(c);  
        }

        private void ProcessLayoutControlItem(LayoutControlItem item)
        {
            FormLayoutControlItem layoutItem = item as FormLayoutControlItem;
            // Items of other LayoutControlItem types are passed over.
            if (layoutItem != null)
            {
                var itemAppearance = layoutItem.AppearanceItemCaption;
                layoutItem.CheckVisibility();
            }
        }

        protected override void OnBackColorChanged(EventArgs e)
        {
            base.OnBackColorChanged(e);
            // Any non-transparent color is replaced at once. The reassignment re-enters this
            // handler a single time, where the check is false, so the recursion stops.
            if (BackColor != System.Drawing.Color.Transparent)
            {
                this.BackColor = System.Drawing.Color.Transparent;
            }
        }

        public override void BeginInit()
        {
            base.BeginInit();
            // Tracks how deeply BeginInit/EndInit calls are nested. It is raised after the base
            // call and lowered before the base EndInit.
            initCount++;
        }

        public override void EndInit()
        {
            initCount--;
            base.EndInit();
        }

        /// <summary>
        /// This declares a new BeginUpdate that hides the base one, so calls made through a
        /// base-typed reference skip the counter.
        /// </summary>
        public void BeginUpdate()
        {
            base.BeginUpdate();
            updateCount++;
        }

        public void EndUpdate()
        {
            updateCount--;
            base.EndUpdate();
        }

        internal void UpdateLayoutItemText()
        {
            // Walks the item tree in the same order as Refresh.
            UpdateLayoutControlGroup(this.Root);
        }

        private void UpdateLayoutControlGroup(LayoutControlGroup group)
        {
            foreach (object item in group.Items)
            {
                if (item is LayoutControlGroup) UpdateLayoutControlGroup((LayoutControlGroup)item);
                if (item is TabbedControlGroup) UpdateTabbedGroup((TabbedControlGroup)item);
                if (item is LayoutControlItem) UpdateLayoutControlItem((LayoutControlItem)item);
            }
        }

        private void UpdateTabbedGroup(TabbedControlGroup group)
        {
            foreach (LayoutControlGroup c in group.TabPages) UpdateLayoutControlGroup(c);
        }

        private void UpdateLayoutControlItem(LayoutControlItem item)
        {
            string text = item.Text;
        }

        public override BaseLayoutItem CreateLayoutItem(LayoutGroup parent)
        {
            // The parent is cast with as, so a parent that is not a LayoutControlGroup reaches the
            // item constructor as null.
            return new FormLayoutControlItem(parent as LayoutControlGroup);
        }

        public override LayoutGroup CreateLayoutGroup(LayoutGroup parent)
        {
            return new FormLayoutGroup(parent);
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            // sizeChange is true only while the base handler runs.
            sizeChange = true;
            base.OnSizeChanged(e);
            sizeChange = false;
        }
    }
}
