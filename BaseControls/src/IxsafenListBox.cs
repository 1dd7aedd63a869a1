using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;

namespace Calculation.BaseControls
{
    /// <summary>
    /// List box of image items (IxsafenListBoxItem): each row shows the ImageList image of the
    /// item and its text. SelectedValue is the object behind the selected item.
    /// </summary>
    public class IxsafenListBox : ListBox, ISupportInitialize
    {
        private ImageList imageList = new ImageList();

        public IxsafenListBox()
        {
            DrawMode = DrawMode.OwnerDrawFixed;
            ItemHeight = Math.Max(Font.Height + 2, 18);
        }

        public ImageList ImageList
        {
            get { return imageList; }
            set
            {
                imageList = value;
                Invalidate();
            }
        }

        [Browsable(false)]
        public ImageList Images
        {
            get { return ImageList; }
        }

        /// <summary>
        /// The object behind the selected item; setting it selects the item that stands for it.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new object SelectedValue
        {
            get { return ValueOf(SelectedItem); }
            set
            {
                for (int i = 0; i < Items.Count; i++)
                    if (Equals(ValueOf(Items[i]), value))
                    {
                        SelectedIndex = i;
                        return;
                    }
                SelectedIndex = -1;
            }
        }

        private static object ValueOf(object item)
        {
            ImageListBoxItem imageItem = item as ImageListBoxItem;
            if (imageItem == null) return item;
            IxsafenListBoxItemTag tag = imageItem.Value as IxsafenListBoxItemTag;
            return tag != null ? tag.Value : imageItem.Value;
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (e.Index < 0 || e.Index >= Items.Count) return;
            object item = Items[e.Index];
            int x = e.Bounds.X + 2;
            ImageListBoxItem imageItem = item as ImageListBoxItem;
            if (imageItem != null && imageList != null && imageItem.ImageIndex >= 0 && imageItem.ImageIndex < imageList.Images.Count)
            {
                Image image = imageList.Images[imageItem.ImageIndex];
                e.Graphics.DrawImage(image, new Rectangle(x, e.Bounds.Y + (e.Bounds.Height - 16) / 2, 16, 16));
                x += 18;
            }
            Rectangle text = new Rectangle(x, e.Bounds.Y, e.Bounds.Right - x, e.Bounds.Height);
            TextRenderer.DrawText(e.Graphics, Convert.ToString(item), e.Font, text, e.ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.NoPrefix);
            e.DrawFocusRectangle();
        }

        // Designer code wraps its settings in BeginInit/EndInit; the list box needs nothing there.
        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }
}
