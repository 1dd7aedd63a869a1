// Stands in for DevExpress.XtraLayout.ResizeManager: re-lays out a layout group when its items changed.
namespace DevExpress.XtraLayout
{
    public class ResizeManager
    {
        public ResizeManager(LayoutGroup owner)
        {
            Owner = owner;
        }

        public LayoutGroup Owner { get; }

        public static void ResetResizer(LayoutGroup group)
        {
            if (group != null) new ResizeManager(group).DoRefreshResizer();
        }

        protected virtual void DoRefreshResizer()
        {
            Owner.Owner?.PerformItemsLayout();
        }
    }
}
