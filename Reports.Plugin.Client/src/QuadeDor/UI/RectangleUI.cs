/*
 * Lets a user select, move, resize and create a rectangular item on a design sheet with the mouse,
 * and paints its frame, grab handles, menu button and a live size hint. A press records
 * mouseDownPos; a drag in OnMouseMove picks a handle, sets grab and lastPoint, turns on the
 * sheet's resize mode and keeps pending bounds in millimetres in NewBounds, which GrabMove updates
 * on each step. OnMouseUp commits NewBounds through SetNewBounds and clears grab, lastPoint and
 * NewBounds together. Because GetBounds prefers NewBounds, painting and hit tests follow the
 * pending rectangle during a drag. Subclasses limit handles through CanMove and CanGrab and change
 * how bounds are applied through SetNewBounds.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using QuadeDor.Items;
using Service;
using DevExpress.Utils;
using DevExpress.XtraBars;

namespace QuadeDor.UI
{
	public class RectangleUI : BaseUI
	{
		/// <summary>
		/// Loads the two shared icons once for the type, from embedded resources under one common
		/// prefix.
		/// </summary>
		static RectangleUI()
		{
			var n = "Reports.Plugin.Resources.";
			Cross = ImageHelper.LoadImage(typeof(RectangleUI), n + "Cross.png");
			MenuButton = ImageHelper.LoadImage(typeof(RectangleUI), n + "MenuButton.png");
		}

		/// <summary>
		/// Only HideHint is called on this controller; the size hint itself is painted directly by
		/// ShowHint.
		/// </summary>
		ToolTipController ttc = new ToolTipController();

		/// <summary>
		/// Half the side of a resize handle in pixels, so each handle is 8x8; the size hint is also
		/// offset by this much from the pending bottom-right corner.
		/// </summary>
		public const int GrabSize = 4;

		/// <summary>
		/// Handle being dragged; while set, GetGrabPoint returns it whatever the pointer is over,
		/// so the handle cannot change mid-drag.
		/// </summary>
		private GrabPoints? grab;
		/// <summary>
		/// Pointer position at the previous drag step; a value means a drag is in progress, and
		/// OnMouseUp commits only in that case.
		/// </summary>
		private Point? lastPoint;
		/// <summary>
		/// Press location, in the coordinates returned by GetArgs; it is the origin of a move and
		/// the reference for the drag threshold.
		/// </summary>
		private Point mouseDownPos;
		/// <summary>
		/// Pending bounds in millimetres, null when no drag or creation is under way.
		/// </summary>
		internal RectangleF? NewBounds;

		public RectangleUI()
		{
		}

		private void OnGlobalPaletteChanged(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Set by OnMouseMove when the pointer is over the menu button, so Paint fills the button
		/// background.
		/// </summary>
		private bool hotButton = false;

		private static Image Cross;
		private static Image MenuButton;

		/// <summary>
		/// Builds a captioned popup from GetContextMenu on the designer's bar manager and opens it
		/// at the screen cursor position.
		/// </summary>
		private void ShowContextMenu()
		{
			if (Sheet == null) return;
			var bar = Sheet.DesignerForm.BarManager;
			var pm = new PopupMenu(bar);

			pm.ShowCaption = true;

			var items = GetContextMenu();
			foreach (var item in items)
			{
				pm.AddItem(item);
			}

			pm.ShowPopup(System.Windows.Forms.Control.MousePosition);
		}
		/// <summary>
		/// Handles three independent cases in one press: opening the menu, running the item's
		/// reference, and anchoring a new item.
		/// </summary>
		public override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			// Every later hit test uses the arguments returned by GetArgs rather than the raw
			// ones.
			e = GetArgs(e);
			mouseDownPos = e.Location;
			var ri = Owner as RectangleItem;
			var rect = GetBounds();
			if (Selected)
			{
				// The menu button reacts only while the item is selected, matching where Paint
				// draws it.
				if (GetMenuRectangle().Contains(e.Location))
				{
					ShowContextMenu();
				}
			}

			if (rect.Contains(e.Location))
			{
				if (DocumentControl != null && e.Button == MouseButtons.Left)
				{
					if (ri.Reference != null)
					{
						ri.Reference.Execute();
					}
				}
			}
			// The first press anchors the new rectangle; the check keeps a later press from moving
			// the anchor.
			if (Creation && !StartCreationPoint.HasValue)
			{
				StartCreationPoint = mouseDownPos;
			}
		}

		/// <summary>
		/// A click selects the item only in selection mode, or when there is no sheet, and only if
		/// the point is inside the bounds (enlarged by one pixel) and the owner is visible now.
		/// </summary>
		public override bool CanSelect(MouseEventArgs e)
		{
			e = GetArgs(e);
			var rect = GetBounds();
			if (Sheet == null || Sheet.SelectionMode)
			{
				if (rect.Contains(e.Location) && Owner.IsVisibleNow)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Rubber-band selection needs the whole item rectangle inside the selection rectangle; a
		/// partial overlap does not select.
		/// </summary>
		public override bool CanSelect(MouseEventArgs e, Rectangle selectionRect)
		{
			e = GetArgs(e);
			selectionRect = GetRectangle(selectionRect);
			var rect = GetBounds();
			if (Sheet == null || Sheet.SelectionMode)
			{
				if (selectionRect.Contains(rect))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// A press on a resize or move handle, or on the menu button, keeps the item selected; the
		/// Center grab does not block, so such a press falls through to the base rule.
		/// </summary>
		public override bool CanUnselect(MouseEventArgs e)
		{
			e = GetArgs(e);
			var rect = GetBounds();
			var g = GetGrabPoint(rect, e);
			if (g.HasValue && g.Value != GrabPoints.Center)
				return false;
			if (GetMenuRectangle().Contains(e.Location))
				return false;
			return base.CanUnselect(e);
		}

		/// <summary>
		/// A 10x10 square whose right edge is 4 px inside the bounds and which straddles the top
		/// edge; for bounds with Right=200 and Y=50 it is (186,45,10,10).
		/// </summary>
		public override Rectangle GetMenuRectangle()
		{
			var rect = GetBounds();
			var r = rect;
			return new Rectangle(r.Right - 4 - 10, r.Y - 5, 10, 10);
		}

		/// <summary>
		/// Ends creation for this item and, only if a drag took place, commits the pending bounds.
		/// </summary>
		public override void OnMouseUp(MouseEventArgs e)
		{
			e = GetArgs(e);
			base.OnMouseUp(e);
			if (Sheet == null) return;
			if (Sheet.CreationItem == Owner)
			{
				Sheet.CreationItem = null;
			}
			if (lastPoint.HasValue)
			{
				// The undo manager is called for the page before the bounds change, and only when
				// an existing item is edited, not while one is being created.
				if (!Creation)
				{
					var page = (Owner as PageElementItem).Page;
					Sheet.DesignerForm.UndoRedoMng.Do(page, "Изменение размера/расположения", false);
				}
				Sheet.SelectionMode = true;
				lastPoint = null;
				// grab.Value relies on grab being set whenever lastPoint is; OnMouseMove sets them
				// together.
				SetNewBounds(NewBounds, grab.Value);
				NewBounds = null;
				grab = null;
				Sheet.Refresh();
			}
		}

		/// <summary>
		/// A null rectangle leaves the bounds unchanged; the handle argument is unused here but is
		/// available to overrides.
		/// </summary>
		public virtual void SetNewBounds(RectangleF? rect, GrabPoints grab)
		{
			if(rect.HasValue) (Owner as RectangleItem).Bounds = rect.Value;
		}

		private void HideHint()
		{
			ttc.HideHint();
		}

		/// <summary>
		/// Draws a white box sized to the measured text plus 10 px in width and 2 px in height,
		/// with a black border and the text centred in it.
		/// </summary>
		private void ShowHint(Graphics g, Point location, String text)
		{
			var color = Color.Black;
			var font = Sheet.Font;
			var size = TextRenderer.MeasureText(text, font);
			var rect = new Rectangle(location.X, location.Y, size.Width+10, size.Height + 2);
			using (var bg = new SolidBrush(Color.White))
				g.FillRectangle(bg, rect);
			{
				g.DrawRectangle(Pens.Black, rect);
				using (var sf = new StringFormat
				{
					Alignment = StringAlignment.Center,
					LineAlignment = StringAlignment.Center
				})
				using (var tb = new SolidBrush(color))
					g.DrawString(text, font, tb, rect, sf);
			}
		}

		/// <summary>
		/// Acts only in resize or creation mode; the pointer is converted to millimetres, and only
		/// the edges named by the handle change, while the other edges keep their NewBounds values.
		/// </summary>
		private void GrabMove(GrabPoints g, MouseEventArgs e)
		{
			if (Sheet == null) return;
			if (Sheet.ResizeMode || Sheet.CreationMode)
			{
				var page = (Owner as PageElementItem).Page;
				float x = page.Converter.ConvertPixelsToMM(e.X);
				float y = page.Converter.ConvertPixelsToMM(e.Y);
				var left = NewBounds.Value.Left;
				var top = NewBounds.Value.Top;
				var right = NewBounds.Value.Right;
				var bottom = NewBounds.Value.Bottom;
				PointF p;
				switch (g)
				{
					// A move adds the pointer offset from the press to the committed Bounds, not
					// to NewBounds, then snaps the top-left corner and keeps the size; with
					// Bounds.X=20 mm, a press at 10 mm and the pointer at 15 mm, left is 25 mm
					// before snapping.
					case GrabPoints.Center:
					case GrabPoints.Move:
						var sx = page.Converter.ConvertPixelsToMM(mouseDownPos.X);
						var sy = page.Converter.ConvertPixelsToMM(mouseDownPos.Y);
						float dx = x - sx;
						float dy = y - sy;
						var mleft = page.Converter.ConvertMMToPixels(NewBounds.Value.Left);
						var mtop = page.Converter.ConvertMMToPixels(NewBounds.Value.Top);
						var mright = page.Converter.ConvertMMToPixels(NewBounds.Value.Right);
						var mbottom = page.Converter.ConvertMMToPixels(NewBounds.Value.Bottom);
						mleft += (e.Location.X - lastPoint.Value.X);
						mtop += (e.Location.Y - lastPoint.Value.Y);
						mright += (e.Location.X - lastPoint.Value.X);
						mbottom += (e.Location.Y - lastPoint.Value.Y);
						var rectmm = (Owner as RectangleItem).Bounds;
						left = rectmm.X + dx;
						top = rectmm.Y + dy;
						p = page.PageUI.Snap(new PointF(left,top));
						left = p.X;
						top = p.Y;
						right = left + rectmm.Width;
						bottom = top + rectmm.Height;
						break;
					// For single-edge handles, Snap gets 0 on the unused axis and only the
					// coordinate for the moved edge is read back.
					case GrabPoints.BottomMiddle:
						bottom = y;
						p = page.PageUI.Snap(new PointF(0, bottom));
						bottom = p.Y;
						break;
					case GrabPoints.LeftBottom:
						left = x;
						bottom = y;
						p = page.PageUI.Snap(new PointF(left, bottom));
						left = p.X;
						bottom = p.Y;
						break;
					case GrabPoints.LeftMiddle:
						left = x;
						p = page.PageUI.Snap(new PointF(left, 0));
						left = p.X;
						break;
					case GrabPoints.LeftTop:
						left = x;
						top = y;
						p = page.PageUI.Snap(new PointF(left, top));
						left = p.X;
						top = p.Y;
						break;
					case GrabPoints.RightBottom:
						right = x;
						bottom = y;
						p = page.PageUI.Snap(new PointF(right, bottom));
						right = p.X;
						bottom = p.Y;
						break;
					case GrabPoints.RightMiddle:
						right = x;
						p = page.PageUI.Snap(new PointF(right, bottom));
						right = p.X;
						break;
					case GrabPoints.RightTop:
						right = x;
						top = y;
						p = page.PageUI.Snap(new PointF(right, top));
						right = p.X;
						top = p.Y;
						break;
					case GrabPoints.TopMiddle:
						top = y;
						p = page.PageUI.Snap(new PointF(0, top));
						top = p.Y;
						break;
				}
				NewBounds = RectangleF.FromLTRB(left, top, right, bottom);
				// Stored at every step so the drag stays marked as in progress until mouse up.
				lastPoint = e.Location;
				Sheet.Refresh();
			}
		}

		/// <summary>
		/// hotButton is cleared first and set again only while the pointer is over the menu button
		/// of a selected item.
		/// </summary>
		public override void OnMouseMove(MouseEventArgs e)
		{
			hotButton = false;
			var page = (Owner as PageElementItem).Page;
			e = GetArgs(e);
			base.OnMouseMove(e);
			if (DocumentControl != null)
			{
			}
			if (Sheet == null) return;
			var rect = GetBounds();
			if (Selected)
			{
				if (GetMenuRectangle().Contains(e.Location))
				{
					hotButton = true;
				}
			}
			// A drag needs a selected, unlocked item, the left button and a handle under the
			// pointer.
			if (Selected && e.Button == MouseButtons.Left && !Owner.Locked)
			{
				var grabs = GetGrabPoint(rect, e);
				if (!grabs.HasValue)
					return;
				if (Sheet.SelectionMode && Sheet.Selected.Count == 1)
				{
					// Manhattan distance below 1 means the same pixel, so a move of one pixel or
					// more from the press starts resize mode.
					if (!(Math.Abs(e.Location.X - mouseDownPos.X) + Math.Abs(e.Location.Y - mouseDownPos.Y) < 1))
					{
						// Resets the pending bounds from the committed ones, so GrabMove edits a
						// copy until mouse up.
						NewBounds = (Owner as RectangleItem).Bounds;
						lastPoint = e.Location;
						grab = grabs;
						Sheet.ResizeMode = true;
					}
				}
				GrabMove(grabs.Value, e);
			}
			// On the first move of the item being created, lastPoint and grab are seeded so that
			// OnMouseUp will commit.
			if (Sheet.CreationItem == Owner)
			{
				if (!lastPoint.HasValue)
				{
					lastPoint = e.Location;
					grab = GrabPoints.Center;
				}

				// A new item spans from the anchor to the pointer; Min and Max keep the size
				// non-negative whatever the drag direction, for example an anchor at (50,40) mm
				// and the pointer at (30,60) mm give L30 T40 R50 B60, and both corners are then
				// snapped.
				if (!CreateExisted)
				{
					if (StartCreationPoint.HasValue)
					{
						var x1 = page.Converter.ConvertPixelsToMM(StartCreationPoint.Value.X);
						var y1 = page.Converter.ConvertPixelsToMM(StartCreationPoint.Value.Y);
						var x2 = page.Converter.ConvertPixelsToMM(e.X);
						var y2 = page.Converter.ConvertPixelsToMM(e.Y);
						var left1 = Math.Min(x1, x2);
						var top1 = Math.Min(y1, y2);
						var right1 = Math.Max(x1, x2);
						var bottom1 = Math.Max(y1, y2);
						PointF l = page.PageUI.Snap(new PointF(left1, top1));
						PointF r = page.PageUI.Snap(new PointF(right1, bottom1));

						NewBounds = RectangleF.FromLTRB(l.X, l.Y, r.X, r.Y);
						Sheet.Refresh();
					}
				}
				else
				{
					// An item that already exists keeps its pending size and has its top-left
					// corner follow the pointer, which needs NewBounds to be set already.
					var left1 = page.Converter.ConvertPixelsToMM(e.X);
					var top1 = page.Converter.ConvertPixelsToMM(e.Y);
					NewBounds = new RectangleF(left1, top1, NewBounds.Value.Width, NewBounds.Value.Height);
					Sheet.Refresh();
				}
			}
		}

		/// <summary>
		/// Adds this item's left and right edges for the x axis, or its top and bottom edges
		/// otherwise, to the base snap positions.
		/// </summary>
		internal override List<float> GetSnapPoints(bool x)
		{
			var res = base.GetSnapPoints(x);
			var ri = Owner as RectangleItem;
			if (x)
			{
				res.Add(ri.Left); res.Add(ri.Right);
			}
			else
			{
				res.Add(ri.Top); res.Add(ri.Bottom);
			}
			return res;
		}

		/// <summary>
		/// Starts from Cursors.No; creation always shows a cross, and an item with a reference
		/// under the pointer shows a hand in a DocumentControl.
		/// </summary>
		public override Cursor GetCursor(MouseEventArgs e)
		{
			e = GetArgs(e);
			var res = Cursors.No;
			if (Creation)
			{
				res = Cursors.Cross;
				return res;
			}
			var rect = GetBounds();
			if (DocumentControl != null)
			{
				if (rect.Contains(e.Location))
				{
					var r = Owner as RectangleItem;
					if (r.Reference != null)
					{
						res = Cursors.Hand;
					}
				}
			}
			if (Selected && Sheet != null)
			{
				var g = GetGrabPoint(rect, e);
				// With no handle under the pointer, the earlier choice of No or Hand is returned
				// unchanged.
				if (!g.HasValue)
					return res;
				switch (g.Value)
				{
					case GrabPoints.BottomMiddle:
						res = Cursors.SizeNS;
						break;
					case GrabPoints.LeftBottom:
						res = Cursors.SizeNESW;
						break;
					case GrabPoints.LeftMiddle:
						res = Cursors.SizeWE;
						break;
					case GrabPoints.LeftTop:
						res = Cursors.SizeNWSE;
						break;
					case GrabPoints.RightBottom:
						res = Cursors.SizeNWSE;
						break;
					case GrabPoints.RightMiddle:
						res = Cursors.SizeWE;
						break;
					case GrabPoints.RightTop:
						res = Cursors.SizeNESW;
						break;
					case GrabPoints.TopMiddle:
						res = Cursors.SizeNS;
						break;
					case GrabPoints.Center:
						res = Cursors.Hand;
						break;
					case GrabPoints.Move:
						res = Cursors.SizeAll;
						break;
				}
				// The menu button's arrow overrides any handle cursor it overlaps.
				if (GetMenuRectangle().Contains(e.Location))
					res = Cursors.Arrow;
			}
			return res;

		}

		/// <summary>
		/// Tests the handles in a fixed order, so where squares overlap on a small item the first
		/// one listed wins; Center is the fallback for the interior, and only when the item can
		/// move.
		/// </summary>
		private GrabPoints? GetGrabPoint(Rectangle rect, MouseEventArgs e)
		{
			if (grab.HasValue)
				return grab.Value;
			if (GetGrabPointCoords(GrabPoints.BottomMiddle, rect).Contains(e.Location))
				return GrabPoints.BottomMiddle;
			if (GetGrabPointCoords(GrabPoints.LeftBottom, rect).Contains(e.Location))
				return GrabPoints.LeftBottom;
			if (GetGrabPointCoords(GrabPoints.LeftMiddle, rect).Contains(e.Location))
				return GrabPoints.LeftMiddle;
			if (GetGrabPointCoords(GrabPoints.LeftTop, rect).Contains(e.Location))
				return GrabPoints.LeftTop;
			if (GetGrabPointCoords(GrabPoints.RightBottom, rect).Contains(e.Location))
				return GrabPoints.RightBottom;
			if (GetGrabPointCoords(GrabPoints.RightMiddle, rect).Contains(e.Location))
				return GrabPoints.RightMiddle;
			if (GetGrabPointCoords(GrabPoints.RightTop, rect).Contains(e.Location))
				return GrabPoints.RightTop;
			if (GetGrabPointCoords(GrabPoints.TopMiddle, rect).Contains(e.Location))
				return GrabPoints.TopMiddle;
			if (GetGrabPointCoords(GrabPoints.Move, rect).Contains(e.Location))
				return GrabPoints.Move;
			if (rect.Contains(e.Location) && CanMove())
			{
				return GrabPoints.Center;
			}

			return null;
		}

		/// <summary>
		/// Gives the pixel rectangle, preferring pending bounds, enlarged by 1 px on every side;
		/// with no page it returns (-1,-1,2,2).
		/// </summary>
		public virtual Rectangle GetBounds()
		{
			var r = Owner as RectangleItem;
			var rect = Rectangle.Empty;
			if (r.Page != null)
			{
				if (NewBounds.HasValue)
					rect = r.Page.Converter.ConvertMMToPixels(NewBounds.Value);
				else
					rect = r.Page.Converter.ConvertMMToPixels(r.GetBounds());
			}

			rect = Rectangle.FromLTRB(rect.Left - 1, rect.Top - 1, rect.Right + 1, rect.Bottom + 1);
			return rect;
		}

		/// <summary>
		/// Draws only while the item is selected or being created, and draws nothing before a
		/// creation anchor or pending bounds exist.
		/// </summary>
		public override void Paint(UIPaintArgs e)
		{
			if (Sheet != null && (Selected || Sheet.CreationItem == Owner))
			{
				if ((Creation && !StartCreationPoint.HasValue && !NewBounds.HasValue))
					return;
				var rect = GetBounds();
				// A dashed 1 px frame is drawn during resize or creation, and a solid 2 px frame
				// otherwise.
				if (Sheet.ResizeMode || Sheet.CreationMode)
				{
					Pen p = new Pen(Color.Black, 1);
					p.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
					var r = Owner as RectangleItem;

					e.Graphics.DrawRectangle(p, rect);
					p.Dispose();
				}
				else
				{
					var p = new Pen(Color.Black, 2f);
					var r = Owner as RectangleItem;
					e.Graphics.DrawRectangle(p, rect);
					p.Dispose();
				}


				if (Selected)
				{
					var mrect = GetMenuRectangle();
					if (hotButton)
					{
						using (Brush b = new SolidBrush(SelectionColor))
							e.Graphics.FillRectangle(b, mrect);
					}
					e.Graphics.DrawImage(MenuButton, mrect);
				}

				DrawGrabs(e, rect);

				// && binds tighter than ||, so the hint shows in resize mode, or in creation mode
				// for the item being created, and only with pending bounds.
				if ((Sheet.ResizeMode || Sheet.CreationMode && Creation) && NewBounds.HasValue)
				{
					var page = (Owner as PageElementItem).Page;
					var p = new Point(
						page.Converter.ConvertMMToPixels(NewBounds.Value.Right) + GrabSize,
						page.Converter.ConvertMMToPixels(NewBounds.Value.Bottom) + GrabSize);
					var t = String.Format("X={0};Y={1};Ширина={2};Высота={3}",
						NewBounds.Value.X, NewBounds.Value.Y, NewBounds.Value.Width, NewBounds.Value.Height);
					ShowHint(e.Graphics, p, t);
				}
				else
				{
					HideHint();
				}
			}
			else
			{
				if (DocumentControl != null && Selected)
				{
				}
			}

			base.Paint(e);
		}

		/// <summary>
		/// Center is not drawn here; it is shown only by the cursor.
		/// </summary>
		private void DrawGrabs(UIPaintArgs e, Rectangle rect)
		{
			DrawGrab(e, GrabPoints.Move, rect);
			DrawGrab(e, GrabPoints.BottomMiddle, rect);
			DrawGrab(e, GrabPoints.LeftBottom, rect);
			DrawGrab(e, GrabPoints.LeftMiddle, rect);
			DrawGrab(e, GrabPoints.LeftTop, rect);
			DrawGrab(e, GrabPoints.RightBottom, rect);
			DrawGrab(e, GrabPoints.RightMiddle, rect);
			DrawGrab(e, GrabPoints.RightTop, rect);
			DrawGrab(e, GrabPoints.TopMiddle, rect);
		}

		/// <summary>
		/// Only undocked, unlocked items can be moved.
		/// </summary>
		protected virtual bool CanMove()
		{
			return Owner.Dock == DockStyle.None && !Owner.Locked;
		}

		/// <summary>
		/// An empty rectangle means the handle is disabled; the Move handle is drawn as the cross
		/// icon and the others as filled circles with a black outline.
		/// </summary>
		private void DrawGrab(UIPaintArgs e, GrabPoints p, Rectangle rect)
		{
			var r = GetGrabPointCoords(p, rect);
			if (r == Rectangle.Empty)
				return;
			if (p == GrabPoints.Center)
			{
				if (CanMove())
				{
					using (Brush b = new SolidBrush(SelectionColor))
						e.Graphics.FillRectangle(b, r);
				}
			}
			else
			{
				Brush b = new SolidBrush(SelectionColor);
				if (p == GrabPoints.Move)
				{
					e.Graphics.DrawImage(Cross, r);
				}
				else
				{
					e.Graphics.FillEllipse(b, r);
					e.Graphics.DrawEllipse(Pens.Black, r);
				}
				b.Dispose();
			}
		}

		/// <summary>
		/// A locked item exposes no handles; a docked item can be resized only on the edge away
		/// from its dock side, so an item docked Top keeps only BottomMiddle, and handles not
		/// listed, such as Center, default to true.
		/// </summary>
		protected virtual bool CanGrab(GrabPoints p)
		{
			var res = true;
			if (Owner.Locked) return false;
			switch (p)
			{
				case GrabPoints.Move:
					res = CanMove();
					break;
				case GrabPoints.BottomMiddle:
					res = Owner.Dock == DockStyle.None || Owner.Dock == DockStyle.Top;
					break;
				case GrabPoints.LeftBottom:
					res = Owner.Dock == DockStyle.None;
					break;
				case GrabPoints.LeftMiddle:
					res = Owner.Dock == DockStyle.None || Owner.Dock == DockStyle.Right;
					break;
				case GrabPoints.LeftTop:
					res = Owner.Dock == DockStyle.None;
					break;
				case GrabPoints.RightBottom:
					res = Owner.Dock == DockStyle.None;
					break;
				case GrabPoints.RightMiddle:
					res = Owner.Dock == DockStyle.None || Owner.Dock == DockStyle.Left;
					break;
				case GrabPoints.RightTop:
					res = Owner.Dock == DockStyle.None;
					break;
				case GrabPoints.TopMiddle:
					res = Owner.Dock == DockStyle.None || Owner.Dock == DockStyle.Bottom;
					break;
			}
			return res;
		}

		/// <summary>
		/// int.MinValue marks a handle with no position (Center, or Move when the item cannot
		/// move), which yields Rectangle.Empty.
		/// </summary>
		private Rectangle GetGrabPointCoords(GrabPoints p, Rectangle rect)
		{
			if (!CanGrab(p)) return Rectangle.Empty;
			int x = int.MinValue;
			int y = int.MinValue;
			switch (p)
			{
				case GrabPoints.Move:
					if (CanMove())
					{
						x = rect.Left + 12;
						y = rect.Top;
					}
					else
					{
						
					}
					break;
				case GrabPoints.BottomMiddle:
					x = rect.Left + rect.Width / 2;
					y = rect.Bottom;
					break;
				case GrabPoints.LeftBottom:
					x = rect.Left;
					y = rect.Bottom;
					break;
				case GrabPoints.LeftMiddle:
					x = rect.Left;
					y = rect.Top + rect.Height / 2;
					break;
				case GrabPoints.LeftTop:
					x = rect.Left;
					y = rect.Top;
					break;
				case GrabPoints.RightBottom:
					x = rect.Right;
					y = rect.Bottom;
					break;
				case GrabPoints.RightMiddle:
					x = rect.Right;
					y = rect.Top + rect.Height / 2;
					break;
				case GrabPoints.RightTop:
					x = rect.Right;
					y = rect.Top;
					break;
				case GrabPoints.TopMiddle:
					x = rect.Left + rect.Width / 2;
					y = rect.Top;
					break;
			}
			if (x == int.MinValue || y == int.MinValue)
				return Rectangle.Empty;
			int size = GrabSize;
			// Handles are 8x8 squares centred on a corner or edge midpoint; for bounds with
			// Left=100 and Top=50, LeftTop is (96,46,8,8).
			var res = new Rectangle(x - size, y - size, size * 2, size * 2);
			int size2 = 8;
			if (p == GrabPoints.Move)
			{
				// The Move handle is 16x16, centred 12 px right of the top-left corner, so with
				// Left=100 and Top=50 it is (104,42,16,16).
				res = new Rectangle(x - size2, y - size2, size2 * 2, size2 * 2);
			}
			return res;
		}
	}
}
