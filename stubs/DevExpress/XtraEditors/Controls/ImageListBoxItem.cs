// Stands in for DevExpress.XtraEditors.Controls.ImageListBoxItem: an item of an image list box, a value with an image index.
namespace DevExpress.XtraEditors.Controls
{
    public class ImageListBoxItem
    {
        public ImageListBoxItem()
        {
        }

        public ImageListBoxItem(object value, int imageIndex)
        {
            Value = value;
            ImageIndex = imageIndex;
        }

        public object Value { get; set; }

        public int ImageIndex { get; set; } = -1;

        public override string ToString()
        {
            return Value == null ? string.Empty : Value.ToString();
        }
    }
}
