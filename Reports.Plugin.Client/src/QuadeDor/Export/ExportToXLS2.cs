/*
 * Lays out all pages of a document on one Excel worksheet as a grid, saves it to the given file
 * and, on Windows, opens it. Export first merges every page's horizontal snap points into one
 * sorted list of column lines and sizes each column from the gap between neighbouring lines. Then,
 * page by page, it builds row lines from that page's vertical snap points, sizes the rows, copies
 * the print settings and passes the page to ExportItem with the number of rows already used.
 * ExportItem walks the item tree recursively, finds each rectangle's edges in those line lists to
 * get cell indices, and calls SetText and SetBorder to write values, merges, fill and borders.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using QuadeDor.Items;
using QuadeDor.UI;
using System.IO;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using Tools;
using Calculation.Database.Service;

namespace QuadeDor.Export
{
	class ExportToXLS2
	{
		bool f = false;
		public void Export(DocumentItem doc, string filename)
		{
			doc.CreateLog = true;

			using (ExcelPackage excelPackage = new ExcelPackage())
			{

			// A single sheet receives every page; pages are stacked downwards and share the same
			// columns.
			ExcelWorksheet sheet = excelPackage.Workbook.Worksheets.Add("Лист");
			List<decimal> linesX = new List<decimal>();
			sheet.Cells["A:XFD"].Style.Font.Name = "Calibri";
			sheet.Cells["A:XFD"].Style.Font.Size = 11f;

			//geometry
			for (int i = 0; i < doc.Items.Count; i++)
			{
				PageItem page = doc.Items[i] as PageItem;
				PageUI ui = page.ItemUI as PageUI;

				List<decimal> snaps = ui.GetSnapPointsD(true, false);
				// Zero is added so that the first column is measured from the left edge of the
				// page.
				if (!snaps.Contains(0)) snaps.Insert(0, 0);

				foreach (decimal p in snaps)
				{
					if (!linesX.Contains(p))
						linesX.Add(p);
				}
			}

			linesX.Sort();

			int column = 1;
			for (int i = 0; i < linesX.Count; i++)
			{
				decimal pos = linesX[i];
				if (pos == 0) continue;
				if (i > 0)
				{
					pos -= linesX[i - 1];
				}
				// The millimetre gap is converted to pixels at 96 DPI, then to character units,
				// divided by the constant 1.08 and rounded before it is used as the column width.
				float ppos = Converter.MmToPixels((float)pos, 96);
				float cpos = (float)Converter.PixelsToCharacters(ppos) / 1.08f;
				double cposr = (double)Converter.RoundD(cpos);
				sheet.Cells[1, column, 1, column].Value = " ";
				sheet.Column(column).Width = cposr;
				column++;
			}

			// The offset in rows for the page being exported; it equals the number of rows written
			// by earlier pages.
			int lastRow = 0;
			int row = 1;
			for (int d = 0; d < doc.Items.Count; d++)
			{
				PageItem page = doc.Items[d] as PageItem;
				PageUI ui = page.ItemUI as PageUI;

				List<decimal> linesY = ui.GetSnapPointsD(false, false);
				if (!linesY.Contains(0)) linesY.Insert(0, 0);

				//создаем строки пустые с нужной высотой,
				//но учитываем линии выравнивания блоков
				List<decimal> tlinesY = new List<decimal>();
				for (int i = 0; i < linesY.Count; i++)
				{
					decimal pos = linesY[i];
					if (i > 0)
					{
						pos -= linesY[i - 1];
					}

					if (pos > 100)
					{
						decimal oldPos = pos;
						decimal tpos = 0;
						if (i > 0) tpos = linesY[i - 1];

						while (oldPos > 100)
						{
							tpos += 100;
							// This stops an extra line being added at or beyond the next real
							// line; a gap of exactly 200 adds only the line at 100.
							if (tpos < linesY[i])
								tlinesY.Add(tpos);

							oldPos -= 100;
						}
					}

					tlinesY.Add(linesY[i]);
				}

				// The split list replaces the original, so ExportItem finds item edges among these
				// lines. Line i of this page ends row i + lastRow.
				linesY = tlinesY;
				linesY.Sort();

				for (int i = 0; i < linesY.Count; i++)
				{
					decimal pos = linesY[i];
					if (pos == 0) continue;
					if (i > 0)
					{
						pos -= linesY[i - 1];
					}
					pos = (decimal)Converter.MmToPoints((float)pos);

					sheet.Cells[row, 1, row, 1].Value = " ";
					// The height in points is truncated to a whole number.
					sheet.Row(row).Height = (int)pos;
					row++;
				}

				// Printer settings belong to the whole sheet, so each page overwrites them and the
				// last page's margins and orientation are the ones that remain.
				sheet.PrinterSettings.LeftMargin = (decimal)Converter.MmToInch(page.LeftMargin);
				sheet.PrinterSettings.RightMargin = (decimal)Converter.MmToInch(page.RightMargin);
				sheet.PrinterSettings.TopMargin = (decimal)Converter.MmToInch(page.TopMargin);
				sheet.PrinterSettings.BottomMargin = (decimal)Converter.MmToInch(page.BottomMargin);
				sheet.PrinterSettings.Orientation = page.Landscape ? eOrientation.Landscape : eOrientation.Portrait;

				ExportItem(sheet, page, linesX, linesY, lastRow);
				// At this point row is the next free row, so lastRow becomes the count of rows
				// used so far.
				lastRow = row - 1;
			}

			excelPackage.SaveAs(new FileInfo(filename));
			}

			// opened by the program the shell associates with .xlsx; Mono has no such association on Linux
			if (Environment.OSVersion.Platform == PlatformID.Win32NT)
				System.Diagnostics.Process.Start(filename);
		}

		/// <summary>
		/// Maps each rectangle in the subtree to a cell range, using the column lines x, the page's
		/// row lines y and the row offset index.
		/// </summary>
		private void ExportItem(ExcelWorksheet sheet, BaseItem item, List<decimal> x, List<decimal> y, int index)
		{
			foreach (BaseItem child in item.Items)
			{
				RectangleItem rec = child as RectangleItem;
				if (rec != null)
				{
					TableCellItem cell = rec as TableCellItem;
					if (cell != null)
					{
						// The continue also skips the recursive call below, so a cell with a zero
						// span in either direction is dropped together with all of its children.
						if (cell.SpanX == 0
							|| cell.SpanY == 0)
							continue;
					}

					// Edges are rounded to match the rounded snap values. An edge that is not in a
					// list gives IndexOf -1, which makes the check below fail, so the rectangle is
					// not drawn, although its children are still visited.
					int left = x.IndexOf(Converter.RoundD(rec.GetBounds().Left)) + 1;
					int top = y.IndexOf(Converter.RoundD(rec.GetBounds().Top)) + 1 + index;
					int right = x.IndexOf(Converter.RoundD(rec.GetBounds().Right));
					int bottom = y.IndexOf(Converter.RoundD(rec.GetBounds().Bottom)) + index;

					try
					{

						if (left >= 1 && right >= 1 && top >= 1 && bottom >= 1 && right >= left && bottom >= top)
						{
							var cellRange = sheet.Cells[top, left, bottom, right];
							
							// Ranges are merged only if they cover more than one cell and the item
							// has no children or is text with some content; containers with
							// children stay unmerged.
							if ((top - bottom != 0 || right - left != 0)
								&& ((child.Items.Count == 0)
								|| (child is BaseTextItem && !string.IsNullOrEmpty((child as BaseTextItem).Text))
								))
							{
								cellRange.Merge = true;
							}
							// Font, alignment and fill go to the top-left cell only, while the
							// value is written to the whole range.
							var cellTopLeft = sheet.Cells[top, left];
							if (child is BaseTextItem)
							{
								var text = child as BaseTextItem;
								SetText(text, cellRange, cellTopLeft);
							}
							if (rec.Fill is SolidFill)
							{
								Color c = (rec.Fill as SolidFill).Color;
								// Transparent and white fills leave the cell without a fill
								// pattern.
								if (c != Color.Transparent && c != Color.White)
								{
									cellTopLeft.Style.Fill.PatternType = ExcelFillStyle.Solid;
									cellTopLeft.Style.Fill.BackgroundColor.SetColor(c);
								}
							}
							// This rectangle holds sheet indices, with columns as X and rows as Y,
							// so Right and Bottom are the last column and row of the range.
							Rectangle rect = Rectangle.FromLTRB(left, top, right, bottom);
							SetBorder(rec, cellRange, BorderType.Left, rect);
							SetBorder(rec, cellRange, BorderType.Right, rect);
							SetBorder(rec, cellRange, BorderType.Top, rect);
							SetBorder(rec, cellRange, BorderType.Bottom, rect);
						}
					}
					catch
					{
					}
				}
				ExportItem(sheet, child, x, y, index);
			}
		}


		/// <summary>
		/// Returns before touching any style when the text is null or empty. Bold, italic and
		/// strike are only ever switched on, never cleared.
		/// </summary>
		private void SetText(BaseTextItem text, ExcelRange cell, ExcelRange ecell)
		{
			ExcelStyle style = ecell.Style;
			if (text.Text == null || text.Text == string.Empty) return;
			if (text.Font.Bold) style.Font.Bold = true;
			if (text.Font.Italic) style.Font.Italic = true;
			if (text.Font.Strikeout) style.Font.Strike = true;
			style.Font.Size = text.Font.Size;
			ExcelHorizontalAlignment horalign = ExcelHorizontalAlignment.Left;
			if (text.HorzAlign == HorzAlign.Center) horalign = ExcelHorizontalAlignment.Center;
			if (text.HorzAlign == HorzAlign.Right) horalign = ExcelHorizontalAlignment.Right;
			ExcelVerticalAlignment veralign = ExcelVerticalAlignment.Bottom;
			if (text.VertAlign == VertAlign.Center) veralign = ExcelVerticalAlignment.Center;
			if (text.VertAlign == VertAlign.Top) veralign = ExcelVerticalAlignment.Top;

			style.HorizontalAlignment = horalign;
			style.VerticalAlignment = veralign;
			style.WrapText = text.WordWrap;

			double ndb = 0;
			// Text that parses as a number is stored as a double so that Excel treats it as a
			// number; anything else is stored as a string.
			if (IxsafenDoubleConverter.TryParse(text.Text, out ndb))
			{
				cell.Value = ndb;
			}
			else
			{
				cell.Value = text.Text;
			}
			string fontName = text.Font.FontFamily.Name;
			style.Font.Name = fontName;

			style.Font.Color.SetColor(text.ForeColor);
		}

		/// <summary>
		/// Width 0.5 or less gives Thin, above 0.5 Medium and above 1 Thick. A dash or dot style
		/// replaces the width-based choice, and a width of 0 gives None in every case. For example,
		/// width 0.75 solid gives Medium and width 2 dashed gives Dashed. The chosen style is then
		/// applied to every cell along that edge.
		/// </summary>
		private void SetBorder(RectangleItem item, ExcelRange cell, BorderType type, Rectangle rect)
		{
			BorderLine border = null;

			switch (type)
			{
				case BorderType.Left:
					border = item.Border.LeftLine;
					break;
				case BorderType.Right:
					border = item.Border.RightLine;
					break;
				case BorderType.Top:
					border = item.Border.TopLine;
					break;
				case BorderType.Bottom:
					border = item.Border.BottomLine;
					break;
			}

			ExcelBorderStyle style = ExcelBorderStyle.Thin;

			if (border.Width > 0.5) style = ExcelBorderStyle.Medium;
			if (border.Width > 1) style = ExcelBorderStyle.Thick;

			if (border.Style == LineStyle.Dash)
			{
				style = ExcelBorderStyle.Dashed;
			}
			if (border.Style == LineStyle.DashDot)
			{
				style = ExcelBorderStyle.DashDot;
			}
			if (border.Style == LineStyle.DashDotDot)
			{
				style = ExcelBorderStyle.DashDotDot;
			}
			if (border.Style == LineStyle.Dot)
			{
				style = ExcelBorderStyle.Dotted;
			}
			if (border.Style == LineStyle.Double)
			{
				style = ExcelBorderStyle.Double;
			}
			if (border.Width == 0f)
			{
				style = ExcelBorderStyle.None;
			}

			if (type == BorderType.Top)
			{
				// The indexer takes absolute sheet coordinates, so each cell from the left column
				// to the right column on the top row gets a top border.
				for (int i = rect.Left; i <= rect.Right; i++)
				{
					var cellBorder = cell[rect.Top, i];
					SetBorder(cellBorder, type, style, border.Color);

				}
			}
			if (type == BorderType.Bottom)
			{
				for (int i = rect.Left; i <= rect.Right; i++)
				{
					var cellBorder = cell[rect.Bottom, i];
					SetBorder(cellBorder, type, style, border.Color);
				}
			}
			if (type == BorderType.Left)
			{
				for (int i = rect.Top; i <= rect.Bottom; i++)
				{
					var cellBorder = cell[i, rect.Left];
					SetBorder(cellBorder, type, style, border.Color);
				}
			}
			if (type == BorderType.Right)
			{
				for (int i = rect.Top; i <= rect.Bottom; i++)
				{
					var cellBorder = cell[i, rect.Right];
					SetBorder(cellBorder, type, style, border.Color);
				}
			}
		}

		private void SetBorder(ExcelRange cell, BorderType type, ExcelBorderStyle style, System.Drawing.Color color)
		{
			ExcelBorderItem border = null;
			switch (type)
			{
				case BorderType.Left:
					border = cell.Style.Border.Left;
					break;
				case BorderType.Right:
					border = cell.Style.Border.Right;
					break;
				case BorderType.Top:
					border = cell.Style.Border.Top;
					break;
				case BorderType.Bottom:
					border = cell.Style.Border.Bottom;
					break;
			}
			// Any style other than None also takes the line colour; None clears the edge without
			// setting a colour.
			if (style > 0)
			{
				border.Style = style;
				border.Color.SetColor(color);
			}
			else border.Style = style;
		}

		/// <summary>
		/// Uses the same width and style mapping as the overload above, but writes the result
		/// directly to the given border item.
		/// </summary>
		private void SetBorder(BorderLine border, ExcelRange cell, ExcelBorderItem line, ExcelRange ecell)
		{
			ExcelBorderStyle style = ExcelBorderStyle.Thin;

			if (border.Width > 0.5) style = ExcelBorderStyle.Medium;
			if (border.Width > 1) style = ExcelBorderStyle.Thick;

			if (border.Style == LineStyle.Dash)
			{
				style = ExcelBorderStyle.Dashed;
			}
			if (border.Style == LineStyle.DashDot)
			{
				style = ExcelBorderStyle.DashDot;
			}
			if (border.Style == LineStyle.DashDotDot)
			{
				style = ExcelBorderStyle.DashDotDot;
			}
			if (border.Style == LineStyle.Dot)
			{
				style = ExcelBorderStyle.Dotted;
			}
			if (border.Style == LineStyle.Double)
			{
				style = ExcelBorderStyle.Double;
			}
			if (border.Width == 0f)
			{
				style = ExcelBorderStyle.None;
			}

			if (style > 0)
			{
				line.Style = style;
				line.Color.SetColor(border.Color);
			}
			else line.Style = style;
		}

		private enum BorderType
		{
			Left,
			Right,
			Top,
			Bottom
		};
	}
}
