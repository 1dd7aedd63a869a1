/*
 * A DevExpress bar edit item that can carry any object; while one is attached, that object's
 * ToString() is shown as the caption in place of the stored text. Setting a glyph switches the
 * paint style so that image and caption both show, and Visible maps a bool onto BarItemVisibility.
 */
using DevExpress.Utils;
using DevExpress.XtraBars;
using System.Drawing;

namespace Calculation.Controls
{
    public class IxsafenToolStripEditItem : BarEditItem
    {
        private object item;

        public object Item
        {
            get { return item; }
            set
            {
                // A non-null Item clears the stored caption. Setting Item back to null later
                // leaves the caption empty, because the old text is not restored.
                item = value;
                if (item != null)
                    Caption = "";
            }
        }
        public void ToolTipText(string text)
        {
            this.SuperTip = new SuperToolTip();
            this.SuperTip.Items.AddTitle(text);
        }
        /// <summary>
        /// Item is set before the caption, so the text survives as the base caption: ("Open", null)
        /// shows "Open", while a non-null Item shows its ToString().
        /// </summary>
        public IxsafenToolStripEditItem(string text, object Item)
		{
            this.Item = Item;
            Caption = text;
        }

        public override Image Glyph
        {
            get
            {
                return base.Glyph;
            }
            set
            {
                base.Glyph = value;
                this.PaintStyle = BarItemPaintStyle.CaptionGlyph;
            }
        }
        public override string Caption
        {
            get
            {
                string caption = "";
                if (Item != null)
                    caption = Item.ToString();
                else
                    caption = base.Caption;

                return caption;

            }
            set
            {
                base.Caption = value;
            }
        }
        private bool visible;

        public bool Visible
        {
            // OnlyInRuntime also counts as visible, while the setter only ever writes Always or
            // Never.
            get { return this.Visibility == BarItemVisibility.Always || this.Visibility == BarItemVisibility.OnlyInRuntime; }
            set
            {
                visible = value;
                this.Visibility = visible ? BarItemVisibility.Always : BarItemVisibility.Never;
            }
        }
    }
}
