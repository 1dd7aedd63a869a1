using DevExpress.XtraTab;

namespace Calculation.Controls
{
    /// <summary>
    /// The pages of an IxsafenNavigator.
    /// </summary>
    public class IxsafenTabPageCollection : XtraTabPageCollection
    {
        public IxsafenTabPageCollection(IxsafenNavigator owner)
            : base(owner)
        {
        }
    }
}
