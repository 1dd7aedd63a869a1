/*
 * Holds the drawing state that every chart item view shares: the item it shows, the chart view
 * that owns it, its rectangle, an optional preview rectangle, visibility and selection flags, and
 * two static selection colors. Subclasses override Draw and Selected to paint and to cascade
 * selection. Bounds returns the preview rectangle whenever one is set, so every reader sees the
 * preview until it is reset to Rectangle.Empty. Selected writes into the owning view's SelectedUI
 * collection, so Body must be assigned before selection changes.
 */
using System.Collections.Generic;
using System.Drawing;

namespace GanttChart
{
    public class BaseUI
    {
        /// <summary>
        /// Owning chart view; it supplies the font, the text color and the SelectedUI collection.
        /// </summary>
        GanttChartView body;

        public override string ToString()
        {
            return this.Item.ToString();
        }

        bool mselected = false;

        public virtual bool MainSelected
        {
            get { return mselected; }
            // Only stores the flag; changing it does not touch Body.SelectedUI, unlike Selected.
            set { if (mselected != value) mselected = value; }
        }


        internal GanttChartView Body
        {
            get { return body; }
            set { body = value; }
        }

        BaseItem item;

        public virtual BaseItem Item
        {
            get { return item; }
            set { item = value; }
        }

        Rectangle bounds = Rectangle.Empty;

        public virtual Rectangle Bounds
        {
            get 
            {
                // A non-empty preview rectangle takes precedence over the stored rectangle.
                if (this.PreviewBounds != Rectangle.Empty)
                    return this.PreviewBounds;
                else
                return bounds;
            
            }
            // Writes the stored rectangle even while a preview is active, so the new value only
            // shows once PreviewBounds is cleared.
            set { bounds = value; }
        }



        private Rectangle previewBounds = Rectangle.Empty;

        internal virtual Rectangle PreviewBounds
        {
            get { return previewBounds; }
            set { previewBounds = value; }
        }
        bool visible;

        public virtual void Draw(Graphics g)
        {
        }

        public virtual bool Visible
        {
            get { return visible; }
            set { this.visible = value; }
        }

        bool selected = false;

        public virtual bool Selected
        {
            get { return selected; }
            // Each assignment calls Add or Remove on Body.SelectedUI, even when the value has not
            // changed; a null Body throws here.
            set
            {
                selected = value;
                if (selected)
                    Body.SelectedUI.Add(this);
                else
                    Body.SelectedUI.Remove(this);
            }
        }

        private static System.Drawing.Color selectionColor = Color.Gold;

        public static System.Drawing.Color SelectionColor
        {
            get { return BaseUI.selectionColor; }
            set { BaseUI.selectionColor = value; }
        }
        /// <summary>
        /// A public field rather than a property, unlike SelectionColor; ElementUI uses it for the
        /// thick border of the main selection.
        /// </summary>
        public static Color MainSelectionColor = Color.Magenta;
    }
}
