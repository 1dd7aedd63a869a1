/*
 * Opens an Excel workbook in a visible Excel instance and turns the user's live Excel selection
 * into report items in the designer form passed to the constructor. The Add button reads which
 * item-type radio button is checked and hands that type to AddItem. AddItem builds text items, a
 * table, table rows or a page, and attaches them to the designer's selected item or active page.
 * GetTextItem, GetTableItem and GetPage convert Excel positions from points to millimetres through
 * Converter, scaling them by the sheet's print zoom only when checkZoom is set. GetBorder maps an
 * Excel edge's weight and line style onto the designer's border line.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using QuadeDor.Items;
using System.Drawing;

namespace QuadeDor.Import
{
	public partial class ImportFromXLS : Form
	{
		/// <summary>
		/// Set only by the file-opening constructor; the parameterless constructor leaves it unset.
		/// Every handler reads Selection, ActiveCell or ActiveSheet from this instance.
		/// </summary>
		private Microsoft.Office.Interop.Excel.Application app;

		private Microsoft.Office.Interop.Excel.Workbook book;
		
		/// <summary>
		/// Designer target: new items go to its selected item or active page, and UpdateAll and
		/// UpdatePages refresh it afterwards.
		/// </summary>
		private DesignerForm form;

		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.RadioButton rTableRow;
		private System.Windows.Forms.RadioButton rTable;
		private System.Windows.Forms.RadioButton rCommon;
		private Calculation.BaseControls.IxsafenButton bAdd;
		private System.Windows.Forms.RadioButton rColumns;
		private System.Windows.Forms.RadioButton rTextBox;
		private System.Windows.Forms.RadioButton rPage;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.RadioButton rTextBoxes;
		private System.Windows.Forms.CheckBox cbZoom;

		/// <summary>
		/// Mirrors cbZoom. While false, every conversion uses a zoom factor of 1 and ignores the
		/// sheet's PageSetup.Zoom.
		/// </summary>
		private bool checkZoom = false;
		
		public ImportFromXLS()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Chains to the parameterless constructor so the controls exist before Excel starts. Excel
		/// is made visible because the user selects cells in it directly, and each import reads
		/// that current selection.
		/// </summary>
		public ImportFromXLS(DesignerForm form, string fileName) : this()
		{
			this.form = form;
			
			app = new Microsoft.Office.Interop.Excel.Application { Visible = true };

			book = app.Workbooks.Open(fileName,
				Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
				Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);

			// Page layout view lets the user pick cells while seeing the printed page.
			app.ActiveWindow.View = Microsoft.Office.Interop.Excel.XlWindowView.xlPageLayoutView;
		}

		#region Event-----------------------------------------------------------
		private void bAdd_Click(object sender, EventArgs e)
		{
			// The checks run in order, so the last checked button wins. With none checked the type
			// stays Common, and rColumns is never consulted.
			ItemType type = ItemType.Common;
			if (rTextBox.Checked) type = ItemType.Text;
			if (rPage.Checked) type = ItemType.Page;
			if (rTableRow.Checked) type = ItemType.TableRows;
			if (rTable.Checked) type = ItemType.Table;
			if (rTextBoxes.Checked) type = ItemType.Texts;

			AddItem(type);
		}

		private void button1_Click(object sender, EventArgs e)
		{
			// Finds the next merged cell after the active cell inside the selection and selects
			// it, so each click steps to another merged area. The empty search text matches any
			// content; the final true argument turns on format search, which uses
			// FindFormat.MergeCells.
			Microsoft.Office.Interop.Excel.Range range = app.Selection as Microsoft.Office.Interop.Excel.Range;
			app.FindFormat.MergeCells = true;
			Microsoft.Office.Interop.Excel.Range findRange = range.Find("",
				app.ActiveCell,
				Type.Missing,
				Type.Missing,
				Microsoft.Office.Interop.Excel.XlSearchOrder.xlByRows,
				Microsoft.Office.Interop.Excel.XlSearchDirection.xlNext,
				false,
				false,
				true
				);
				
			// Find returns null when nothing matches, and the selection is then left unchanged.
			if (findRange == null) return;
			
			findRange.Select();
		}
		#endregion
		
		#region From Excel------------------------------------------------------
		/// <summary>
		/// Splits the current selection into ranges: first the merged areas found by Find, then the
		/// plain cells, either all of them or, when all is false, only those holding a value. If
		/// anything throws, the partial list is dropped and the whole selection becomes the only
		/// entry.
		/// </summary>
		private List<Microsoft.Office.Interop.Excel.Range> GetSelected(bool all)
		{
			List<Microsoft.Office.Interop.Excel.Range> list = new List<Microsoft.Office.Interop.Excel.Range>();
			Microsoft.Office.Interop.Excel.Range range = app.Selection as Microsoft.Office.Interop.Excel.Range;
			try
			{
				// FindFormat is application-wide state; with MergeCells set, a format-restricted
				// Find matches only merged cells.
				app.FindFormat.MergeCells = true;
				Microsoft.Office.Interop.Excel.Range lastRange = null;
				Microsoft.Office.Interop.Excel.Range findRange = null;
				
				// Find wraps around after the last match, so the loop ends when it returns to the
				// first hit. Trace with merged areas A1:B1 and A3:C3: A1 is found and stored as
				// lastRange, and added while first is true. A3 clears first and is added. The wrap
				// back to A1 equals lastRange, so it is not added and the condition fails.
				bool first = true;
				while ((findRange == null || lastRange == null || findRange.Row != lastRange.Row || findRange.Column != lastRange.Column) || first)
				{
					
					findRange = range.Find("",
						app.ActiveCell,
						Type.Missing,
						Type.Missing,
						Microsoft.Office.Interop.Excel.XlSearchOrder.xlByRows,
						Microsoft.Office.Interop.Excel.XlSearchDirection.xlNext,
						false,
						false,
						true
					);
					
					// No merged cell exists in the selection.
					if (findRange == null) break;
					// Activating the hit moves ActiveCell, which is the After argument of the next
					// Find, so the search advances instead of finding the same cell again.
					findRange.Activate();
					if (lastRange == null) 
					{
						lastRange = findRange;
					}
					else first = false;
					
					if ((findRange.Row != lastRange.Row || findRange.Column != lastRange.Column) || first) list.Add(findRange);
				}

				// For a multi-cell range Value is a 1-based two-dimensional array, so r and c
				// index both values and range.Cells. For a single cell the cast throws, and the
				// catch returns the selection itself.
				object[,] values = (object[,])range.Value;

				for (int r=1;r<=values.GetLength(0);r++)
				{
					for (int c=1;c<=values.GetLength(1);c++)
					{
						if (!all)
						{
							if (values[r,c]!=null)
							{
								Microsoft.Office.Interop.Excel.Range cell = range.Cells[r,c] as Microsoft.Office.Interop.Excel.Range;
								// Merged cells are left to the Find pass above, so a merged area
								// is not added cell by cell.
								if (!cell.MergeCells) {
									list.Add(cell);
								}
							}
						}
						else {
							Microsoft.Office.Interop.Excel.Range cell = range.Cells[r,c] as Microsoft.Office.Interop.Excel.Range;
							if (!cell.MergeCells) {
								list.Add(cell);
							}
						}
					}
				}
			}
			catch {
				list.Clear();
				list.Add(range);
			}

			return list;
		}

		/// <summary>
		/// Common and Texts both add one text item per collected range, differing only in whether
		/// empty plain cells are kept. Text turns the whole selection into a single item. Every
		/// type ends with a full designer refresh.
		/// </summary>
		private void AddItem(ItemType type)
		{
			if (type==ItemType.Common)
			{
				List<Microsoft.Office.Interop.Excel.Range> list = GetSelected(false);

				foreach (Microsoft.Office.Interop.Excel.Range range in list)
				{
					GetActiveItem().AddItem(GetTextItem(range));
				}
			}

			if (type==ItemType.Texts)
			{
				List<Microsoft.Office.Interop.Excel.Range> list = GetSelected(true);

				foreach (Microsoft.Office.Interop.Excel.Range range in list)
				{
					GetActiveItem().AddItem(GetTextItem(range));
				}
			}
			
			
			if (type==ItemType.Text)
			{
				Microsoft.Office.Interop.Excel.Range range = app.Selection as Microsoft.Office.Interop.Excel.Range;

				GetActiveItem().AddItem(GetTextItem(range));
			}

			if (type == ItemType.Page) {
				PageItem page = GetPage();
				form.Document.AddItem(page);
				form.UpdatePages();
			}
			
			if (type==ItemType.Table)
			{
				Microsoft.Office.Interop.Excel.Range range = app.Selection as Microsoft.Office.Interop.Excel.Range;

				TableItem item = GetTableItem(range);
				
				GetActiveItem().AddItem(item);
				// Selecting the new table makes GetActiveItem return it, so a following row import
				// targets this table.
				form.ActiveSheetItemControl.Selected = new BaseItemsList( new BaseItem [] {item} );
			}

			if (type==ItemType.TableRows)
			{
				AddRows();
			}

			form.UpdateAll(false);
		}

		private PageItem GetPage()
		{
			PageItem page = new PageItem();

			// The page size comes from the print area of the active sheet, not from the selection.
			// With no print area defined, the used range of the sheet is taken instead.
			string printArea = (app.ActiveSheet as Microsoft.Office.Interop.Excel.Worksheet).PageSetup.PrintArea;
			Microsoft.Office.Interop.Excel.Range range = string.IsNullOrEmpty(printArea) ? (app.ActiveSheet as Microsoft.Office.Interop.Excel.Worksheet).UsedRange : (app.ActiveSheet as Microsoft.Office.Interop.Excel.Worksheet).Range[printArea,Type.Missing];
			// Zoom is a percentage, so 80 gives 0.8. A boolean false read from Zoom converts to 0,
			// which the next line treats the same as an unchecked box.
			float zoom = (float)Convert.ToDouble(range.Worksheet.PageSetup.Zoom)/100;

			if (!checkZoom || zoom <= 0) zoom = 1;
			float left = Converter.PointToMm((float)Convert.ToDouble(

				range.Left));

			float top = Converter.PointToMm((float)Convert.ToDouble(

				range.Top));

			// Only width and height are scaled by zoom; the margins below are taken unscaled.
			float width = Converter.Round(Converter.PointToMm((float)Convert.ToDouble(

				range.Width)) * zoom);

			float height = Converter.Round(Converter.PointToMm((float)Convert.ToDouble(

				range.Height)) * zoom);

			float leftMargin = Converter.Round(Converter.PointToMm((float)Convert.ToDouble(

				(app.ActiveSheet as Microsoft.Office.Interop.Excel.Worksheet).PageSetup.LeftMargin)));

			float rightMargin = Converter.Round(Converter.PointToMm((float)Convert.ToDouble(

				(app.ActiveSheet as Microsoft.Office.Interop.Excel.Worksheet).PageSetup.RightMargin)));
				
			float topMargin = Converter.Round(Converter.PointToMm((float)Convert.ToDouble(
				
				(app.ActiveSheet as Microsoft.Office.Interop.Excel.Worksheet).PageSetup.TopMargin)));

			float bottomMargin = Converter.Round(Converter.PointToMm((float)Convert.ToDouble(
				
				(app.ActiveSheet as Microsoft.Office.Interop.Excel.Worksheet).PageSetup.BottomMargin)));

			// Width and Height are stored as measured even when Landscape is set; they are not
			// swapped.
			if (width>height) {
				page.Landscape = true;
			}

			page.Width = width;
			page.Height = height;
			page.LeftMargin = leftMargin;
			page.RightMargin = rightMargin;
			page.TopMargin = topMargin;
			page.BottomMargin = bottomMargin;

			return page;
		}

		/// <summary>
		/// Rebuilds the selected table's grid from the selection. Each distinct left or right edge
		/// of the text items becomes a column boundary, and each distinct top or bottom edge a row
		/// boundary. Each grid cell whose top-left corner matches an item then copies it and spans
		/// its extent. Example: items at x 0–20 and 20–50 give the edges 0, 20 and 50, so the
		/// columns are 20 and 30 wide.
		/// </summary>
		private void AddRows()
		{
			TableItem table = GetActiveItem() as TableItem;
			
			// Nothing changes unless the active item is a table.
			if (table == null) return;

			List<Microsoft.Office.Interop.Excel.Range> list = GetSelected(true);

			
			List<float> left = new List<float>();
			List<float> top = new List<float>();
			
			List<BaseTextItem> textItems = new List<BaseTextItem>();
			
			foreach (Microsoft.Office.Interop.Excel.Range r in list)
			{
				BaseTextItem b = GetTextItem(r);
				textItems.Add(b);
				// Contains compares exact floats; because GetTextItem rounds edges to one decimal,
				// neighbouring cells sharing an edge yield a single entry.
				if (!left.Contains(b.Left)) left.Add(b.Left);
				if (!left.Contains(b.Right)) left.Add(b.Right);
				if (!top.Contains(b.Top)) top.Add(b.Top);
				if (!top.Contains(b.Bottom)) top.Add(b.Bottom);
			}
			
			left.Sort();
			top.Sort();

			table.Columns.Clear();
			
			for (int i=1;i<left.Count;i++)
			{
				float c = Converter.Round(left[i]-left[i-1]);
				table.AddColumn(new TableColumnItem(c, false));
			}
			
			for (int i=1;i<top.Count;i++)
			{
				float r = Converter.Round(top[i]-top[i-1]);
				TableRowItem row = new TableRowItem();
				// Height and MinHeight both take the gap between boundaries, so the row keeps its
				// measured height.
				row.Top = top[i-1];
				row.Height = r;
				row.MinHeight = r;
				table.AddItem(row);
			}
			
			// This layout pass must run before the matching loop, because the cell bounds, Index
			// and BottomCell used there come from it.
			table.UpdateLayout();
			
			for (int i=0;i<table.Items.Count;i++)
			{
				TableRowItem row = table.Items[i] as TableRowItem;
				
				foreach (TableCellItem cell in row.Items)
				{
					BaseTextItem item = null;
					int spanX = 1;
					int spanY = 1;

					foreach (BaseTextItem text in textItems)
					{
						PointF p = text.Bounds.Location;
						// Exact equality works because cell and item corners come from the same
						// rounded boundary values.
						if (p.Equals(cell.Bounds.Location)) {
							item = text;
							// Walks right to the cell whose right edge equals the item's. An item
							// spanning 0–50 over columns 0–20 and 20–50 gives spanX = 1 - 0 + 1 =
							// 2.
							if (item.Right > cell.Right) {
								for (int j=cell.Index+1;j<row.Items.Count;j++)
								{
									TableCellItem next = row.Items[j] as TableCellItem;
									if (next.Right == item.Right)
									{
										spanX = next.Index-cell.Index+1;
										break;
									}
								}
							}
							// spanY starts at 1 and gains one for each cell walked downward until
							// the item's bottom edge is reached.
							if (item.Bottom > cell.Bottom) {
								for (TableCellItem next=cell.BottomCell;next!=null;next=next.BottomCell)
								{
									spanY++;
									if (next.Bottom == item.Bottom) {
										break;
									}
								}
							}
							break;
						}
					}
					
					if (item!=null) {
						cell.CopyFrom(item, false);
						cell.Name = spanX.ToString();
						cell.SpanX = spanX;
						cell.SpanY = spanY;

						// The cell keeps only the copied properties. Removing the item stops it
						// matching any later cell.
						item.Dock = DockStyle.Fill;
						cell.Items.Clear();
						textItems.Remove(item);
					}
				}
			}

			// A second layout pass applies the spans set above.
			table.UpdateLayout();
		}

		/// <summary>
		/// Uses the selection's outer bounds and only the top-left cell's borders; the table is
		/// locked like imported text items.
		/// </summary>
		private TableItem GetTableItem(Microsoft.Office.Interop.Excel.Range r)
		{
			Microsoft.Office.Interop.Excel.Range range = r;
			
			float zoom = (float)Convert.ToDouble(r.Worksheet.PageSetup.Zoom)/100;
			if (!checkZoom || zoom <= 0) zoom = 1;
			float left = Converter.PointToMm((float)Convert.ToDouble(range.Left))*zoom;
			float top = Converter.PointToMm((float)Convert.ToDouble(range.Top))*zoom;
			float width = Converter.PointToMm((float)Convert.ToDouble(range.Width))*zoom;
			float height = Converter.PointToMm((float)Convert.ToDouble(range.Height))*zoom;
			
			// Right and bottom are rounded from the unrounded sums before left and top are
			// rounded. For example, left 10.04 and width 5.04 give right 15.1 and left 10.0.
			float bottom = (float)Math.Round(top+height,1);
			float right = (float)Math.Round(left+width,1);

			left = (float)Math.Round(left,1);
			top = (float)Math.Round(top,1);
			
			System.Drawing.RectangleF rect = System.Drawing.RectangleF.FromLTRB(left, top, right, bottom);

			Microsoft.Office.Interop.Excel.Range cell = range.Cells[1,1] as Microsoft.Office.Interop.Excel.Range;

			Border border = new Border();
			border.BottomLine = GetBorder(cell, Microsoft.Office.Interop.Excel.XlBordersIndex.xlEdgeBottom);
			border.TopLine = GetBorder(cell, Microsoft.Office.Interop.Excel.XlBordersIndex.xlEdgeTop);
			border.LeftLine = GetBorder(cell, Microsoft.Office.Interop.Excel.XlBordersIndex.xlEdgeLeft);
			border.RightLine = GetBorder(cell, Microsoft.Office.Interop.Excel.XlBordersIndex.xlEdgeRight);

			TableItem item = new TableItem();
			item.Bounds = rect;
			item.Border = border;
			item.Locked = true;

			return item;
		}


		/// <summary>
		/// Builds one locked text item. Its bounds come from the range, while its text, font,
		/// alignment, wrap, borders, fill and colour all come from the range's top-left cell.
		/// </summary>
		private BaseTextItem GetTextItem(Microsoft.Office.Interop.Excel.Range r)
		{
			float zoom = (float)Convert.ToDouble(r.Worksheet.PageSetup.Zoom)/100;
			if (!checkZoom || zoom <= 0) zoom = 1;
			Microsoft.Office.Interop.Excel.Range range = r;

			try {
				// A merged single-column range, such as one cell returned by Find, is widened to
				// its whole merged area so the item covers it. Any error while reading these
				// properties leaves the range as given.
				if (r.MergeCells && r.Columns.Count==1) {
					range = r.MergeArea;
				}
			}
			catch {
			}
			
			float left = Converter.PointToMm((float)Convert.ToDouble(range.Left))*zoom;
			float top = Converter.PointToMm((float)Convert.ToDouble(range.Top))*zoom;
			float width = Converter.PointToMm((float)Convert.ToDouble(range.Width))*zoom;
			float height = Converter.PointToMm((float)Convert.ToDouble(range.Height))*zoom;
			
			float bottom = (float)Math.Round(top+height,1);
			float right = (float)Math.Round(left+width,1);
			left = (float)Math.Round(left,1);
			top = (float)Math.Round(top,1);

			System.Drawing.RectangleF rect = System.Drawing.RectangleF.FromLTRB(left, top, right, bottom);

			Microsoft.Office.Interop.Excel.Range cell = range.Cells[1,1] as Microsoft.Office.Interop.Excel.Range;

			string text = Convert.ToString(cell.Value);
			
			System.Drawing.FontStyle style = System.Drawing.FontStyle.Regular;
			// Font properties read as DBNull when the range mixes values; such a property counts
			// as not set.
			if (!(cell.Font.Bold is DBNull) && Convert.ToBoolean(cell.Font.Bold))
				style |= System.Drawing.FontStyle.Bold;
			if (!(cell.Font.Italic is DBNull) && Convert.ToBoolean(cell.Font.Italic))
				style |= System.Drawing.FontStyle.Italic;
			if (!(cell.Font.Strikethrough is DBNull) && Convert.ToBoolean(cell.Font.Strikethrough))
				style |= System.Drawing.FontStyle.Strikeout;
			object fontSize = cell.Font.Size;
			if (fontSize is DBNull) fontSize = app.StandardFontSize;
			object fontName = cell.Font.Name;
			if (fontName is DBNull) fontName = app.StandardFont;
			// The size is scaled and then truncated, so 11 pt at zoom 0.8 becomes 8.8 and then 8.
			float size = Convert.ToSingle(Math.Truncate(Convert.ToDouble(fontSize)*zoom));
			System.Drawing.Font font = new Font(Convert.ToString(fontName), size, style);

			// Alignments other than center and right, including general and justify, become Left;
			// the vertical mapping below likewise defaults to Top.
			Microsoft.Office.Interop.Excel.XlHAlign excelHorzAlign = (Microsoft.Office.Interop.Excel.XlHAlign)cell.HorizontalAlignment;
			QuadeDor.Items.HorzAlign horzAlign = QuadeDor.Items.HorzAlign.Left;
			if (excelHorzAlign == Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter)
			{
				horzAlign = QuadeDor.Items.HorzAlign.Center;
			}
			if (excelHorzAlign == Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignRight)
			{
				horzAlign = QuadeDor.Items.HorzAlign.Right;
			}

			Microsoft.Office.Interop.Excel.XlVAlign excelVertAlign = (Microsoft.Office.Interop.Excel.XlVAlign)cell.VerticalAlignment;
			QuadeDor.Items.VertAlign vertAlign = QuadeDor.Items.VertAlign.Top;
			if (excelVertAlign == Microsoft.Office.Interop.Excel.XlVAlign.xlVAlignCenter)
			{
				vertAlign = QuadeDor.Items.VertAlign.Center;
			}
			if (excelVertAlign == Microsoft.Office.Interop.Excel.XlVAlign.xlVAlignBottom)
			{
				vertAlign = QuadeDor.Items.VertAlign.Bottom;
			}

			bool wordWrap = Convert.ToBoolean(cell.WrapText);

			Border border = new Border();

			border.BottomLine = GetBorder(cell, Microsoft.Office.Interop.Excel.XlBordersIndex.xlEdgeBottom);
			border.TopLine = GetBorder(cell, Microsoft.Office.Interop.Excel.XlBordersIndex.xlEdgeTop);
			border.LeftLine = GetBorder(cell, Microsoft.Office.Interop.Excel.XlBordersIndex.xlEdgeLeft);
			border.RightLine = GetBorder(cell, Microsoft.Office.Interop.Excel.XlBordersIndex.xlEdgeRight);
			
			
			// Excel colours are OLE integers, which FromOle converts.
			System.Drawing.Color fill = System.Drawing.ColorTranslator.FromOle(Convert.ToInt32(cell.Interior.Color));

			System.Drawing.Color color = System.Drawing.ColorTranslator.FromOle(Convert.ToInt32(cell.Font.Color));

			BaseTextItem item = new SimpleTextItem();
			item.Fill =  new SolidFill(fill);
			item.ForeColor = color;
			item.Bounds = rect;
			item.Text = text;
			item.Font = font;
			item.HorzAlign = horzAlign;
			item.VertAlign = vertAlign;
			item.WordWrap = wordWrap;
			item.Trim = wordWrap;
			item.Border = border;
			item.Locked = true;

			return item;
		}

		/// <summary>
		/// Widths are thin 0.2, medium 0.5, thick 1, and any other weight 0.1. A double line is
		/// always 0.2 wide, and no line gives width 0 with a solid style.
		/// </summary>
		private BorderLine GetBorder(Microsoft.Office.Interop.Excel.Range cell, Microsoft.Office.Interop.Excel.XlBordersIndex index)
		{
			float width = 0.1f;

			Microsoft.Office.Interop.Excel.XlBorderWeight weight = (Microsoft.Office.Interop.Excel.XlBorderWeight)cell.Borders[index].Weight;
			
			if (weight == Microsoft.Office.Interop.Excel.XlBorderWeight.xlThin)
			{
				width = 0.2f;
			}

			if (weight == Microsoft.Office.Interop.Excel.XlBorderWeight.xlMedium)
			{
				width = 0.5f;
			}

			if (weight == Microsoft.Office.Interop.Excel.XlBorderWeight.xlThick)
			{
				width = 1f;
			}

			Microsoft.Office.Interop.Excel.XlLineStyle xlLine = (Microsoft.Office.Interop.Excel.XlLineStyle)cell.Borders[index].LineStyle;
			
			LineStyle lineStyle = LineStyle.Solid;
			
			if (xlLine == Microsoft.Office.Interop.Excel.XlLineStyle.xlDash)
			{
				lineStyle = LineStyle.Dash;
			}
			if (xlLine == Microsoft.Office.Interop.Excel.XlLineStyle.xlDashDot)
			{
				lineStyle = LineStyle.DashDot;
			}
			if (xlLine == Microsoft.Office.Interop.Excel.XlLineStyle.xlDashDotDot)
			{
				lineStyle = LineStyle.DashDotDot;
			}
			if (xlLine == Microsoft.Office.Interop.Excel.XlLineStyle.xlDot)
			{
				lineStyle = LineStyle.Dot;
			}
			if (xlLine == Microsoft.Office.Interop.Excel.XlLineStyle.xlDouble)
			{
				lineStyle = LineStyle.Double;
				width = 0.2f;
			}
			if (xlLine == Microsoft.Office.Interop.Excel.XlLineStyle.xlLineStyleNone)
			{
				lineStyle = LineStyle.Solid;
				width = 0;
			}
			
			BorderLine border = new BorderLine { Width = width, Style = lineStyle };

			Color color = System.Drawing.ColorTranslator.FromOle(Convert.ToInt32(cell.Borders[index].Color));
			
			border.Color = color;
			
			return border;
		}

		#endregion
		
		/// <summary>
		/// The first selected designer item receives imported items; with nothing selected the
		/// active page does.
		/// </summary>
		private BaseItem GetActiveItem()
		{
			if (form.ActiveSheetItemControl.Selected.Count>0) return form.ActiveSheetItemControl.Selected[0];
			
			return form.ActivePage;
		}

		/// <summary>
		/// The flag is read only when items are built, so toggling it affects later imports only.
		/// </summary>
		private void cbZoom_CheckedChanged(object sender, EventArgs e)
		{
			checkZoom = cbZoom.Checked;
		}
	}
}
