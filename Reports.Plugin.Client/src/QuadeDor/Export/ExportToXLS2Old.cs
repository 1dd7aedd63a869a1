/*
 * Exports a document to an Excel workbook with one worksheet per page, building a grid of columns
 * and rows from the page's snap points and placing every rectangle item onto that grid. Export
 * sets widths, heights, fonts and print margins, then calls ExportItem, which recurses through the
 * item tree, merges the range each rectangle covers and styles it through SetText and SetBorder.
 * Item edges are found by exact lookup in the same point lists Export built, including the extra
 * row points it inserts. After saving, the file is started.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OfficeOpenXml;
using QuadeDor.Items;
using Calculation.Database.Service;
using System.Drawing;
using QuadeDor.UI;
using QuadeDor.Export;
using OfficeOpenXml.Style;

namespace QuadeDor.Export
{
	class ExportToXLS2Old
	{
		/// <summary>
		/// Identifies a side, used both to read the item's border line and to choose the Excel edge
		/// to write.
		/// </summary>
		enum BorderType
		{
			Left = 0,
			Right = 1,
			Top = 2,
			Bottom = 3
	}

		public void Export(DocumentItem doc, string filename)
		{
			using (ExcelPackage excel = new ExcelPackage())
			{
			for (int p = 0; p < doc.Items.Count; p++)
			{
				PageItem page = doc.Items[p] as PageItem;
				// The page index is appended so pages sharing a name still get distinct worksheet
				// names.
				ExcelWorksheet sheet = excel.Workbook.Worksheets.Add(page.Name + p.ToString());

				// Gives the whole sheet a default font; text items change the family only when
				// theirs differs.
				sheet.Cells["A:XFD"].Style.Font.Name = "Calibri";
				sheet.Cells["A:XFD"].Style.Font.Size = 11f;

				PageUI pageUI = page.ItemUI as PageUI;

				List<decimal> x = pageUI.GetSnapPointsD(true, false);
				// A zero origin is added when missing so the grid starts at the page edge.
				if (!x.Contains(0))
					x.Insert(0, 0);
				List<decimal> y = pageUI.GetSnapPointsD(false, false);
				if (!y.Contains(0))
					y.Insert(0, 0);

				int col = 1;
				// Widths come from differences of neighbouring points: with 0, 15, 40 the zero is
				// skipped and columns of 15 mm and 25 mm are made, converted through pixels to
				// characters.
				for (int i = 0; i < x.Count; i++)
				{
					decimal x2 = x[i];
					if (x2 == 0)
						continue;
					if (i > 0)
						x2 -= x[i - 1];

					float pixels = Converter.MmToPixels((float)x2);
					// Dividing by 1.08 narrows the column slightly below the direct conversion.
					float chars = Converter.PixelsToCharacters(pixels)/1.08f;

					double w = (double)Converter.RoundD(chars);
					sheet.Cells[1, col, 1, col].Value = " ";
					sheet.Column(col).Width = w;
					col++;
				}

				// Gaps larger than 100 get intermediate points every 100 units; a gap from 50 to
				// 180 adds 150, so rows of 100 and 30 replace one of 130.
				List<decimal> ys = new List<decimal>();
				for (int i = 0; i < y.Count; i++)
				{
					decimal b2 = y[i];
					if (i > 0)
					{
						b2 -= y[i - 1];
					}
					if (b2 > 100)
					{
						decimal yi = b2;
						decimal ty = 0;
						if (i > 0) ty = y[i - 1];
						while (yi > 100)
						{
							ty = ty + 100;
							if (ty < y[i])
								ys.Add(ty);
							yi -= 100;
						}
					}

					ys.Add(y[i]);
				}
				// The expanded list replaces y and is what ExportItem searches, so item edges may
				// land on the added points.
				y = ys;
				int row = 1;
				for (int i = 0; i < y.Count; i++)
				{
					decimal y2 = y[i];
					if (y2 == 0)
						continue;
					if (i > 0)
					{
						y2 -= y[i - 1];
					}
					y2 = (decimal)Converter.MmToPoints((float)y2);

					sheet.Cells[row, 1, row, 1].Value = " ";
					// Row heights are truncated to whole points by the int cast.
					sheet.Row(row).Height = (int)y2;
					row++;
				}



				// Margins are converted from millimetres to inches for printing.
				sheet.PrinterSettings.LeftMargin = (decimal)Converter.MmToInch(page.LeftMargin);
				sheet.PrinterSettings.RightMargin = (decimal)Converter.MmToInch(page.RightMargin);
				sheet.PrinterSettings.TopMargin = (decimal)Converter.MmToInch(page.TopMargin);
				sheet.PrinterSettings.BottomMargin = (decimal)Converter.MmToInch(page.BottomMargin);
				if (page.Landscape)
					sheet.PrinterSettings.Orientation = eOrientation.Landscape;

				// The grid must exist first, because item edges are resolved against these lists.
				ExportItem(sheet, page, x, y);



			}
			excel.SaveAs(new System.IO.FileInfo(filename));
			}
			// Starts the file only after the package has been saved and disposed at the end of the
			// using block.
			System.Diagnostics.Process.Start(filename);
		}

		/// <summary>
		/// Walks all descendants of item depth first; a child is styled after its parent, so its
		/// settings win where their cells overlap.
		/// </summary>
		private void ExportItem(ExcelWorksheet sheet, BaseItem item, List<decimal> x, List<decimal> y)
		{
			foreach (BaseItem i in item.Items)
			{
				RectangleItem r = i as RectangleItem;
				if (r != null)
				{
					TableCellItem t = r as TableCellItem;
					if (t != null)
					{
						// Zero-span cells are skipped together with their children.
						if (t.SpanX == 0 || t.SpanY == 0)
							continue;
					}


					// Point index k is the right edge of column k and the left edge of column k+1,
					// so only left and top add one; with points 0, 15, 40 an item from 0 to 40
					// gives l = 1 and right = 2. An edge missing from the lists gives -1 and fails
					// the check below.
					int l = x.IndexOf(Converter.RoundD(r.GetBounds().Left)) + 1;
					int top = y.IndexOf(Converter.RoundD(r.GetBounds().Top)) + 1;
					int right = x.IndexOf(Converter.RoundD(r.GetBounds().Right));
					int bottom = y.IndexOf(Converter.RoundD(r.GetBounds().Bottom));

					try
					{
						// All edges must be on the grid and the range must not be inverted.
						if (l >= 1 && right >= 1 && top >= 1 && bottom >= 1 && right >= l && bottom >= top)
						{
							ExcelRange cell = sheet.Cells[top, l, bottom, right];
							BaseTextItem text = r as BaseTextItem;
							// A multi-cell range is merged only if the item has no children or
							// carries text, leaving child items their own cells.
							if (((top - bottom) != 0 || (right - l) != 0) && (r.Items.Count == 0 || (text != null && text.Text != null && text.Text != string.Empty)))
								cell.Merge = true;
							// Style and fill target the top-left cell, which a merged range
							// displays.
							ExcelRange ec = sheet.Cells[top, l];
							if (text != null)
							{
								SetText(text, cell, ec);
							}
							if (r.Fill is SolidFill)
							{
								var c = (r.Fill as SolidFill).Color;
								// White and transparent fills are not written.
								if (c != Color.Transparent && c != Color.White)
								{
									ec.Style.Fill.PatternType = ExcelFillStyle.Solid;
									ec.Style.Fill.BackgroundColor.SetColor(c);
								}
							}


							// Rows and columns are inclusive: Right and Bottom are the last cells
							// of the range.
							Rectangle rect = Rectangle.FromLTRB(l, top, right, bottom);
							SetBorder(r, cell, BorderType.Left, rect);
							SetBorder(r, cell, BorderType.Right, rect);
							SetBorder(r, cell, BorderType.Top, rect);
							SetBorder(r, cell, BorderType.Bottom, rect);
						}
					}
					catch (Exception e)
					{
					}

				}

				ExportItem(sheet, i, x, y);
			}
		}

		/// <summary>
		/// Returns early on null or empty text; otherwise sets font, alignment and wrapping on the
		/// top-left cell and the value on the range.
		/// </summary>
		private void SetText(BaseTextItem text, ExcelRange cell, ExcelRange ecell)
		{
			ExcelStyle style = ecell.Style;
			var font = ecell.Style.Font;
			if (text.Text == null || text.Text == string.Empty)
				return;
			// Flags are only switched on.
			if (text.Font.Bold)
				font.Bold = true;
			if (text.Font.Italic)
				font.Italic = true;
			if (text.Font.Strikeout)
				font.Strike = true;
			font.Size = text.Font.Size;

			// Anything not centred or right-aligned stays left; anything not centred or
			// top-aligned stays bottom.
			ExcelHorizontalAlignment h = ExcelHorizontalAlignment.Left;
			if (text.HorzAlign == HorzAlign.Center)
				h = ExcelHorizontalAlignment.Center;
			if (text.HorzAlign == HorzAlign.Right)
				h = ExcelHorizontalAlignment.Right;

			ExcelVerticalAlignment v = ExcelVerticalAlignment.Bottom;
			if (text.VertAlign == VertAlign.Center)
				v = ExcelVerticalAlignment.Center;
			if (text.VertAlign == VertAlign.Top)
				v = ExcelVerticalAlignment.Top;

			style.HorizontalAlignment = h;
			style.VerticalAlignment = v;
			style.WrapText = text.WordWrap;

			double dd = 0;
			// Numeric text is stored as a double so it behaves as a number; other text is stored
			// as written.
			if (IxsafenDoubleConverter.TryParse(text.Text, out dd))
			{
				cell.Value = dd;
			}
			else
			cell.Value = text.Text;

			string f = text.Font.FontFamily.Name;
			// Only families other than the Calibri default are written.
			if (!string.IsNullOrEmpty(f) && f != "Calibri")
			{
				style.Font.Name = f;
			}
			style.Font.Color.SetColor(text.ForeColor);
		}

		/// <summary>
		/// Reads one side's border line, derives an Excel style from its width and line style, and
		/// writes it to each cell along that edge.
		/// </summary>
		private void SetBorder(RectangleItem item, ExcelRange cell, BorderType type, Rectangle rect)
		{
			BorderLine bl = null;
			switch (type)
			{
				case BorderType.Left:
					bl = item.Border.LeftLine;
					break;
				case BorderType.Right:
					bl = item.Border.RightLine;
					break;
				case BorderType.Top:
					bl = item.Border.TopLine;
					break;
				case BorderType.Bottom:
					bl = item.Border.BottomLine;
					break;
			}

			// 0.4 yields Thin, 0.8 Medium, above 1 Thick; dash, dot and double styles override the
			// weight, and a width of 0 overrides all with None.
			OfficeOpenXml.Style.ExcelBorderStyle es = OfficeOpenXml.Style.ExcelBorderStyle.Thin;
			if (bl.Width > 0.5)
				es = OfficeOpenXml.Style.ExcelBorderStyle.Medium;
			if (bl.Width > 1)
				es = OfficeOpenXml.Style.ExcelBorderStyle.Thick;

			if (bl.Style == LineStyle.Dash)
			{
				es = OfficeOpenXml.Style.ExcelBorderStyle.Dashed;
			}
			if (bl.Style == LineStyle.DashDot)
			{
				es = OfficeOpenXml.Style.ExcelBorderStyle.DashDot;
			}
			if (bl.Style == LineStyle.DashDotDot)
			{
				es = OfficeOpenXml.Style.ExcelBorderStyle.DashDotDot;
			}
			if (bl.Style == LineStyle.Dot)
			{
				es = OfficeOpenXml.Style.ExcelBorderStyle.Dotted;
			}
			if (bl.Style == LineStyle.Double)
			{
				es = OfficeOpenXml.Style.ExcelBorderStyle.Double;
			}
			if (bl.Width == 0)
			{
				es = OfficeOpenXml.Style.ExcelBorderStyle.None;
			}


			// Horizontal edges loop over columns on the top or bottom row, vertical edges over
			// rows in the left or right column.
			if (type == BorderType.Top)
			{
				for (int x = rect.Left; x <= rect.Right; x++)
				{
					ExcelRange cell2 = cell[rect.Top, x];
					SetBorder(cell2, type, es, bl.Color);
				}
			}
			if (type == BorderType.Bottom)
			{
				for (int x = rect.Left; x <= rect.Right; x++)
				{
					ExcelRange cell2 = cell[rect.Bottom, x];
					SetBorder(cell2, type, es, bl.Color);
				}
			}
			if (type == BorderType.Left)
			{
				for (int y = rect.Top; y <= rect.Bottom; y++)
				{
					ExcelRange cell2 = cell[y, rect.Left];
					SetBorder(cell2, type, es, bl.Color);
				}
			}
			if (type == BorderType.Right)
			{
				for (int y = rect.Top; y <= rect.Bottom; y++)
				{
					ExcelRange cell2 = cell[y, rect.Right];
					SetBorder(cell2, type, es, bl.Color);
				}
			}
		}

		/// <summary>
		/// Writes one edge of one cell; for None only the style is set.
		/// </summary>
		void SetBorder(ExcelRange cell,BorderType type, ExcelBorderStyle style, Color color)
		{
			ExcelBorderItem line = null;
			switch (type)
			{
				case BorderType.Left:
					line = cell.Style.Border.Left;
					break;
				case BorderType.Right:
					line = cell.Style.Border.Right;
					break;
				case BorderType.Top:
					line = cell.Style.Border.Top;
					break;
				case BorderType.Bottom:
					line = cell.Style.Border.Bottom;
					break;
			}
			if(style!=ExcelBorderStyle.None)
			{
				line.Style = style;
				line.Color.SetColor(color);
			}
			else
				line.Style = style;
		}

		void SetBorder(BorderLine border, ExcelRange cell, ExcelBorderItem line, ExcelRange ecell)
		{
			OfficeOpenXml.Style.ExcelBorderStyle es = OfficeOpenXml.Style.ExcelBorderStyle.Thin;
			if (border.Width > 0.5)
				es = OfficeOpenXml.Style.ExcelBorderStyle.Medium;
			if (border.Width > 1)
				es = OfficeOpenXml.Style.ExcelBorderStyle.Thick;

			if (border.Style == LineStyle.Dash)
			{
				es = OfficeOpenXml.Style.ExcelBorderStyle.Dashed;
			}
			if (border.Style == LineStyle.DashDot)
			{
				es = OfficeOpenXml.Style.ExcelBorderStyle.DashDot;
			}
			if (border.Style == LineStyle.DashDotDot)
			{
				es = OfficeOpenXml.Style.ExcelBorderStyle.DashDotDot;
			}
			if (border.Style == LineStyle.Dot)
			{
				es = OfficeOpenXml.Style.ExcelBorderStyle.Dotted;
			}
			if (border.Style == LineStyle.Double)
			{
				es = OfficeOpenXml.Style.ExcelBorderStyle.Double;
			}
			if (border.Width == 0)
			{
				es = OfficeOpenXml.Style.ExcelBorderStyle.None;
			}
			if (es != ExcelBorderStyle.None)
			{
				line.Style = es;
				line.Color.SetColor(border.Color);
			}
			else
				line.Style = es;
		}

		bool f = false;
	}
}
