/*
 * Defines an image column whose cell template is IxsafenDataGridStatusCell, so the grid creates
 * cells of that type for the column. The cell type overrides Paint and PaintBorder, but both only
 * forward their arguments unchanged to DataGridViewImageCell. As a result, status cells render
 * exactly like ordinary image cells.
 */
using System.Windows.Forms;
using System.Drawing;

namespace Calculation.Controls
{
    //http://www.dotnetperls.com/datagridviewcell
    //http://archive.msdn.microsoft.com/CSWinFormsMaskedEd
    //http://msdn.microsoft.com/en-us/library/system.windows.forms.datagridviewimagecell.aspx
    //http://stackoverflow.com/questions/14409499/adding-datagridviewimagecell-to-datagridview-c-sharp-windows-forms
    internal class IxsafenDataGridStatusColumn : DataGridViewImageColumn
    {
        public IxsafenDataGridStatusColumn()
        {
            // The grid clones CellTemplate for every new cell in the column, so assigning it here
            // gives each row a status cell. DataGridViewImageColumn accepts only
            // DataGridViewImageCell-derived templates, which this cell type satisfies.
            this.CellTemplate = new IxsafenDataGridStatusCell();
        }
    }//end IxsafenDataGridStatusColumn

    //http://code.msdn.microsoft.com/windowsdesktop/Checkbox-column-in-DataGrid-b6c6f5f6
    public class IxsafenDataGridStatusCell : DataGridViewImageCell
    {
        /// <summary>
        /// Called by the grid whenever the cell is drawn. All arguments, including paintParts, pass
        /// through untouched, so background, image, selection and focus are drawn by the base image
        /// cell.
        /// </summary>
        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, 
                                      int rowIndex, DataGridViewElementStates elementState, 
                                      object value, object formattedValue, string errorText, 
                                      DataGridViewCellStyle cellStyle, 
                                      DataGridViewAdvancedBorderStyle advancedBorderStyle, 
                                      DataGridViewPaintParts paintParts)
        {
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, elementState, value, 
                formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
        }//end Paint

	    /// <summary>
	    /// Called by the grid to draw the cell's border; it passes bounds and border style through
	    /// unchanged, so borders match those of the base image cell.
	    /// </summary>
	    protected override void PaintBorder(Graphics graphics, Rectangle clipBounds, 
                                            Rectangle bounds, 
		                                    DataGridViewCellStyle cellStyle, 
		                                    DataGridViewAdvancedBorderStyle advancedBorderStyle)
        {
            base.PaintBorder(graphics, clipBounds, bounds, cellStyle, advancedBorderStyle);
        }//end PaintBorder
    }//end IxsafenDataGridStatusCell
}//end namespace
