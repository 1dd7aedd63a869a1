// Stands in for DevExpress.XtraEditors.Controls.ImageListBoxItem: an item of an image list box, a value with an image index.
namespace DevExpress.XtraEditors.Controls
{
    public class ImageListBoxItem : ListBoxItem
    {
        public ImageListBoxItem()
        {
        }

        public ImageListBoxItem(object value, int imageIndex)
            : base(value)
        {
            ImageIndex = imageIndex;
        }

        public int ImageIndex { get; set; } = -1;
    }
}
