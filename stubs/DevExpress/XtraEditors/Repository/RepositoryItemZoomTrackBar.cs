// Stands in for DevExpress.XtraEditors.Repository.RepositoryItemZoomTrackBar: a track bar whose middle value marks 100%.
namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItemZoomTrackBar : RepositoryItemTrackBar
    {
        public int Middle { get; set; }
    }
}
