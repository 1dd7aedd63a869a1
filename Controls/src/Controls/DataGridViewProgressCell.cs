using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Calculation.Controls
{
    /// <summary>
    /// Cell that shows its value (0-100) as a progress bar with the percentage on it.
    /// </summary>
    public class DataGridViewProgressCell : DataGridViewImageCell
    {
        public DataGridViewProgressCell()
        {
            ValueType = typeof(int);
        }

        protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle, TypeConverter valueTypeConverter, TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
        {
            // The bar is painted by Paint, so no image is formatted.
            return null;
        }

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            int percent = 0;
            if (value != null && value != DBNull.Value)
                percent = Math.Max(0, Math.Min(100, Convert.ToInt32(value)));
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts & ~DataGridViewPaintParts.ContentForeground);
            Rectangle bar = new Rectangle(cellBounds.X + 2, cellBounds.Y + 2, (cellBounds.Width - 5) * percent / 100, cellBounds.Height - 5);
            if (bar.Width > 0)
                graphics.FillRectangle(Brushes.YellowGreen, bar);
            string text = percent.ToString() + "%";
            using (Brush brush = new SolidBrush(cellStyle.ForeColor))
            {
                SizeF size = graphics.MeasureString(text, cellStyle.Font);
                graphics.DrawString(text, cellStyle.Font, brush, cellBounds.X + (cellBounds.Width - size.Width) / 2, cellBounds.Y + (cellBounds.Height - size.Height) / 2);
            }
        }
    }
}
