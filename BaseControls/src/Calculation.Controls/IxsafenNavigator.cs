using DevExpress.XtraTab;

namespace Calculation.Controls
{
    /// <summary>
    /// Tab control: Pages are its pages, SelectedPage the page shown; switching pages raises
    /// SelectedPageChanged.
    /// </summary>
    public class IxsafenNavigator : XtraTabControl
    {
        /// <summary>
        /// Set by the owner while it rebuilds the pages, so that page handlers can ignore the
        /// switches this causes.
        /// </summary>
        public bool SuspendSelect { get; set; }

        public IxsafenTabPageCollection Pages
        {
            get { return (IxsafenTabPageCollection)TabPages; }
        }

        public XtraTabPage SelectedPage
        {
            get { return SelectedTabPage; }
            set { SelectedTabPage = value; }
        }

        protected override XtraTabPageCollection CreateTabCollection()
        {
            return new IxsafenTabPageCollection(this);
        }
    }
}
