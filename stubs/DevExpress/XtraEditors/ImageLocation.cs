// Stands in for DevExpress.XtraEditors.ImageLocation: where a SimpleButton draws its image.
namespace DevExpress.XtraEditors
{
    public enum ImageLocation
    {
        Default,
        MiddleCenter,
        TopCenter,
        BottomCenter
    }
}
