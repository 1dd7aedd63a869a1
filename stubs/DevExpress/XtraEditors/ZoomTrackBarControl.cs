// Stands in for DevExpress.XtraEditors.ZoomTrackBarControl: a TrackBarControl for zoom levels.
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public class ZoomTrackBarControl : TrackBarControl
    {
        public new RepositoryItemZoomTrackBar Properties
        {
            get { return (RepositoryItemZoomTrackBar)base.Properties; }
        }

        protected override RepositoryItem CreateRepositoryItem()
        {
            return new RepositoryItemZoomTrackBar();
        }
    }
}
