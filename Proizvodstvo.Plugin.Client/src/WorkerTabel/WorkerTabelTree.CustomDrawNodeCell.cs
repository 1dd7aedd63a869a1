/*
 * Custom-paints the day cells of the worker timesheet tree as three stacked bands, one per shift.
 * Each cell is first drawn by the tree's default painter. Each band is then tinted by the day's
 * status. When any shift has a worker, all bands are overpainted with selection-dependent colors
 * and the worker's icon and caption. Band borders and a focus frame are drawn last so they sit on
 * top of every fill.
 */
using System;
using Calculation.Database;
using Calculation.Controls;
using System.Windows.Forms;
using Calculation;
using System.Drawing;
using Service;
using Alneza;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes.Operations;
using System.Data.OleDb;
using DevExpress.XtraEditors;
using DevExpress.XtraPrinting;

namespace Proizvodstvo.Plugin.Client.WorkerTabel
{
	public partial class WorkerTabelTree : ObjectLinkTree
	{
		/// <summary>
		/// Only columns whose name starts with "Day" are handled here; other columns keep the
		/// tree's own drawing because Handled stays false.
		/// </summary>
		private void WorkerTabelTree_CustomDrawNodeCell(object sender, DevExpress.XtraTreeList.CustomDrawNodeCellEventArgs e)
		{
			if (e.Column.Name.StartsWith("Day"))
			{
				e.Handled = true;
				// Bands split the height by integer division, so the last band takes the leftover
				// pixels; for example, Y=10 and Height=31 give y12=20 and y23=30, so the bands are
				// 10, 10 and 11 pixels high.
				int y12 = e.Bounds.Y + e.Bounds.Height / 3;

				int y23 = e.Bounds.Y + e.Bounds.Height / 3 * 2;

				int y34 = e.Bounds.Bottom;

				Color sel1 = Color.LightGreen;
				// Unselected nodes pass each base color through GetSelColor, while selected nodes
				// use the base colors as they are.
				if (!e.Node.Selected)
					sel1 = GetSelColor(sel1);
				Color sel2 = Color.LightSkyBlue;
				if (!e.Node.Selected)
					sel2 = GetSelColor(sel2);
				Color sel3 = Color.LightYellow;
				if (!e.Node.Selected)
					sel3 = GetSelColor(sel3);

				Rectangle r1 = Rectangle.FromLTRB(e.Bounds.X, e.Bounds.Y, e.Bounds.Right, y12);

				Rectangle r2 = Rectangle.FromLTRB(e.Bounds.X, y12, e.Bounds.Right, y23);

				Rectangle r3 = Rectangle.FromLTRB(e.Bounds.X, y23, e.Bounds.Right, y34);

				// The default content is painted first, and every fill below draws over it.
				e.DefaultDraw();

				if (e.CellValue != null)
				{
					// A value that is not a Row, or a deleted row, gets no status or worker
					// painting, only the default drawing plus borders and the focus frame.
					Row row = e.CellValue as Row;

					if (row != null && !row.Deleted)
					{
						// Members are bound at runtime through dynamic, so the row must expose
						// these shift, holiday and celebration members, or drawing the cell fails.
						var tabel1 = (row as dynamic).Smena1Worker;
						var tabel2 = (row as dynamic).Smena2Worker;
						var tabel3 = (row as dynamic).Smena3Worker;
						bool isWorked1 = (row as dynamic).Smena1Work;
						bool isWorked2 = (row as dynamic).Smena2Work;
						bool isWorked3 = (row as dynamic).Smena3Work;
						bool isHoliday = (row as dynamic).Holiday;
						bool isCelebration = (row as dynamic).Celebration;

						Color color1 = Color.LightGray;
						Color color2 = Color.Yellow;
						Color color3 = Color.LimeGreen;
						// A celebration outranks a holiday, and both outrank the per-shift work
						// flags, so unworked shifts are grayed only on ordinary days.
						if (isCelebration)
						{
							using (SolidBrush brush = new SolidBrush(color3)) e.Graphics.FillRectangle(brush, r1);
							using (SolidBrush brush = new SolidBrush(color3)) e.Graphics.FillRectangle(brush, r2);
							using (SolidBrush brush = new SolidBrush(color3)) e.Graphics.FillRectangle(brush, r3);
						}
						else if (isHoliday)
						{
							using (SolidBrush brush = new SolidBrush(color2)) e.Graphics.FillRectangle(brush, r1);
							using (SolidBrush brush = new SolidBrush(color2)) e.Graphics.FillRectangle(brush, r2);
							using (SolidBrush brush = new SolidBrush(color2)) e.Graphics.FillRectangle(brush, r3);
						}
						else
						{
							if (!isWorked1)
							{
								using (SolidBrush brush = new SolidBrush(color1)) e.Graphics.FillRectangle(brush, r1);
							}
							if (!isWorked2)
							{
								using (SolidBrush brush = new SolidBrush(color1)) e.Graphics.FillRectangle(brush, r2);

							}
							if (!isWorked3)
							{
								using (SolidBrush brush = new SolidBrush(color1)) e.Graphics.FillRectangle(brush, r3);
							}
						}

						// If any shift has a worker, all three bands are overpainted, which hides
						// the status tint even on bands that have no worker.
						if (tabel1 != null || tabel2 != null || tabel3 != null)
						{
							using (SolidBrush brush = new SolidBrush(sel1)) e.Graphics.FillRectangle(brush, r1);
							using (SolidBrush brush = new SolidBrush(sel2)) e.Graphics.FillRectangle(brush, r2);
							using (SolidBrush brush = new SolidBrush(sel3)) e.Graphics.FillRectangle(brush, r3);

							if (tabel1 != null)
							{
								Rectangle rWorker = r1;
								// The chapter icon is drawn at its own size, inset by one pixel,
								// and the caption area starts 24 pixels to the right so the text
								// follows the icon.
								e.Graphics.DrawImage(((tabel1 as Row).ChapterElement as BaseChapter).Image as Image, new Point(rWorker.Location.X + 1, rWorker.Location.Y + 1));
								rWorker = new Rectangle(rWorker.X + 24, rWorker.Y, rWorker.Width - 24, rWorker.Height);
								// The caption stays on one line, is centered vertically and is
								// aligned to the left of its band.
								StringFormat sf = new StringFormat(StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoWrap);
								sf.LineAlignment = StringAlignment.Center;
								sf.Alignment = StringAlignment.Near;
								e.Graphics.DrawString(tabel1.Caption, this.Font, Brushes.Black, rWorker, sf);
								sf.Dispose();
							}
							if (tabel2 != null)
							{
								Rectangle rWorkerNight1 = r2;
								e.Graphics.DrawImage(((tabel2 as Row).ChapterElement as BaseChapter).Image as Image, new Point(rWorkerNight1.Location.X + 1, rWorkerNight1.Location.Y + 1));
								rWorkerNight1 = new Rectangle(rWorkerNight1.X + 24, rWorkerNight1.Y, rWorkerNight1.Width - 24, rWorkerNight1.Height);
								StringFormat sf = new StringFormat(StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoWrap);
								sf.LineAlignment = StringAlignment.Center;
								sf.Alignment = StringAlignment.Near;
								e.Graphics.DrawString(tabel2.Caption, this.Font, Brushes.Black, rWorkerNight1, sf);
								sf.Dispose();
							}
							if (tabel3 != null)
							{
								Rectangle rWorkerNight2 = r3;
								e.Graphics.DrawImage(((tabel3 as Row).ChapterElement as BaseChapter).Image as Image, new Point(rWorkerNight2.Location.X + 1, rWorkerNight2.Location.Y + 1));
								rWorkerNight2 = new Rectangle(rWorkerNight2.X + 24, rWorkerNight2.Y, rWorkerNight2.Width - 24, rWorkerNight2.Height);
								StringFormat sf = new StringFormat(StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoWrap);
								sf.LineAlignment = StringAlignment.Center;
								sf.Alignment = StringAlignment.Near;
								e.Graphics.DrawString(tabel3.Caption, this.Font, Brushes.Black, rWorkerNight2, sf);
								sf.Dispose();
							}
						}
					}
				}


				// Borders are drawn after all fills so no fill covers them.
				e.Graphics.DrawRectangle(Pens.Black, r1);

				e.Graphics.DrawRectangle(Pens.Black, r2);

				e.Graphics.DrawRectangle(Pens.Black, r3);

				if (e.Focused)
				{
					// The frame is one pixel narrower and shorter than the cell so its right and
					// bottom edges stay inside the cell bounds.
					using (Pen pen = new Pen(Color.CadetBlue, 2f)) e.Graphics.DrawRectangle(pen, new Rectangle(e.Bounds.Location, new Size(e.Bounds.Width - 1, e.Bounds.Height - 1)));
				}

			}
		}
	}
}
