// Stands in for the DevExpress collection of a group control's header buttons; a change repaints the owner.
using System.Collections.ObjectModel;
using System.Windows.Forms;

namespace DevExpress.XtraEditors.ButtonsPanelControl
{
    public class ButtonCollection : Collection<ButtonControl>
    {
        private readonly Control owner;

        public ButtonCollection(Control owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, ButtonControl item)
        {
            base.InsertItem(index, item);
            owner.Invalidate();
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            owner.Invalidate();
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            owner.Invalidate();
        }
    }
}
