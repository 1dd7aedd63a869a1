// Stands in for DevExpress.XtraLayout.LayoutControlGroup: a layout group, also used as the root of a layout control and as a tab page.
namespace DevExpress.XtraLayout
{
    public class LayoutControlGroup : LayoutGroup
    {
        public LayoutControlGroup()
        {
        }

        public LayoutControlGroup(LayoutGroup parent)
            : base(parent)
        {
        }
    }
}
