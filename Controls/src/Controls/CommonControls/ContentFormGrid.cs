/*
 * Shows a list of database objects in a grid with a toolbar and status line, and lets callers
 * change its rows. The constructor fixes the display options and hooks the inner grid's
 * double-click and context-menu events; Dispose unhooks them. The Add command's state comes from
 * the chapter of the first selected row or of the grid. The grid's own menu is replaced by a bar
 * popup that opens only over row cells or the empty row area. The IView methods replace, add or
 * remove single rows and reset the selection, with the caller choosing whether to refresh.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using Calculation.Service;
using Calculation.BaseControls;
using Calculation.Database;

namespace Calculation.Controls.CommonControls
{
	public partial class ContentFormGrid : IxsafenDataGridView, IView, IFilterView, IPopupMenu
	{

		/// <summary>
		/// The row context-menu handler reads this field, so assigning a new menu changes what
		/// appears on right-click.
		/// </summary>
		public PopupMenu PopupMenu
		{
			get
			{
				return popupMenu;
			}
			set
			{
				popupMenu = value;
			}
		}

		public ContentFormGrid ()
		{
			InitializeComponent ();
			Dock = DockStyle.Fill;
			Location = new System.Drawing.Point ( 0, 0 );
			MultiSelect = true;
			Name = "Grid";
			NeedCreateGridRowSource = false;
			PlainGrid = false;
			ShowActualVersions = false;
			ShowBaseVersions = true;
			ShowHaveParent = false;
			ShowNonActualVersions = true;
			ShowToolbar = true;

			Grid.AutoFilter = true;
			Grid.AsyncMode = true;
			TabIndex = 0;
			UseCachedObject = false;
			UseCachedRows = false;

			// Both handlers are removed again in Dispose.
			Grid.MouseDoubleClick += Grid_MouseDoubleClick;
			( Grid.ColumnView as GridView ).PopupMenuShowing += ContentFormGrid_PopupMenuShowing;
			ShowStatus = true;
		}

		/// <summary>
		/// Handles only "Add"; every other command goes to the base class.
		/// </summary>
		public override bool Status ( Command sender )
		{
			var r = false;

			switch ( sender.CommandName )
			{
				case "Add":
					sender.Visible = VisibleCommands == VisibleDataControlCommandEnum.Default || FlagsEditor.FlagExist ( VisibleCommands, VisibleDataControlCommandEnum.Add );
					// The chapter is chosen in steps: the grid's chapter first; for a
					// SelectionChapter, its ChapterForSelection, or null for a Logs chapter; and
					// if any row is selected, the first row's chapter wins. So with one row
					// selected, a read-only chapter on that row disables Add even when the grid's
					// chapter allows it.
					var chap = Chapter;
					var ss = chap as SelectionChapter;
					if ( ss != null )
					{
						chap = ( ss.ChapterType != ChapterType.Logs ? ss.ChapterForSelection : null );
					}

					if ( Selected.Count > 0 )
						chap = ( ( Selected [0] as ObjectBase ).Chapter );

					// A null chapter fails the type checks, so Add stays visible but disabled.
					r = ( ( chap is IChapter || chap is ISubChapter ) && ( chap.GetDataType () != null && chap.ChapterType != ChapterType.Logs ) && !( chap.BaseChapterFlags.HasFlag ( BaseChapterFlagsEnum.ReadOnlyObject ) ) );

					sender.Enabled = r;
					return true;
			}
			return base.Status ( sender );
		}

		/// <summary>
		/// Sets Cancel, so any popup the base class routes through this handler never opens.
		/// </summary>
		protected override void popupMenu_BeforePopup ( object sender, System.ComponentModel.CancelEventArgs e )
		{
			e.Cancel = true;
		}

		/// <summary>
		/// A right-click on a header or a group row shows nothing, because the menu opens only for
		/// a row cell or the empty row area.
		/// </summary>
		void ContentFormGrid_PopupMenuShowing ( object sender, DevExpress.XtraGrid.Views.Grid.PopupMenuShowingEventArgs e )
		{
			var view = ( sender as GridView );
			var hi = view.CalcHitInfo ( e.Point );
			if ( hi.InRowCell || hi.HitTest == GridHitTest.EmptyRow )
			{
				popupMenu.ShowPopup ( barManager1, view.GridControl.PointToScreen ( e.Point ) );
			}
		}

		public override bool Execute ( Command sender )
		{
			return base.Execute ( sender );
		}

		protected override void OnMouseDown ( MouseEventArgs e )
		{
			base.OnMouseDown ( e );
		}

		/// <summary>
		/// Raises the inner grid's double-click as this control's own, so handlers on the outer
		/// control receive it.
		/// </summary>
		private void Grid_MouseDoubleClick ( object sender, MouseEventArgs e )
		{
			OnMouseDoubleClick ( e );
		}

		protected override void Dispose ( bool disposing )
		{
			if ( Grid != null )
				Grid.MouseDoubleClick -= Grid_MouseDoubleClick;

			( Grid.ColumnView as GridView ).PopupMenuShowing -= ContentFormGrid_PopupMenuShowing;
			base.Dispose ( disposing );
		}

		#region IView Members


		/// <summary>
		/// Looks the row up by ObjectId, reloads the object from its chapter and puts it back at
		/// the same index. If the reload returns null, the row is simply removed. Returns true
		/// whenever a matching row was found, false for an object that is not an ObjectBase or is
		/// not shown.
		/// </summary>
		public bool ReplaceObject ( DBObject sObj )
		{
			if ( sObj is ObjectBase )
			{
				var dbObj = RowSource.FindByObjectId ( ( sObj as ObjectBase ).ObjectId );
				if ( dbObj != null )
				{
					var ind = Grid.RowSource.IndexOf ( dbObj );
					if ( ind != -1 )
					{
						var obj1 = ( sObj as ObjectBase ).Chapter.LoadObject ( sObj.Id, true, sObj.ObjectType );
						RowSource.RemoveAt ( ind );
						if ( obj1 != null )
							RowSource.Insert ( ind, obj1 );
					}
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// When the grid already has rows, the add runs with refresh suspended and the selection
		/// locked. With refresh false, structure-change notices are locked around it too. An empty
		/// or null row source is replaced by a new list holding only obj.
		/// </summary>
		public void AddToRowsource ( Database.ObjectBase obj, bool refresh )
		{
			if ( Grid.RowSource != null && Grid.RowSource.Count > 0 )
			{
				Grid.SuspendRefresh ();
				Grid.LockSelected ();
				if ( !refresh )
					RowSource.LockStructureChanged ();
				RowSource.Add ( obj );
				if ( !refresh )
					RowSource.UnLockStructureChanged ();
				Grid.UnLockSelected ();
				Grid.ResumeRefresh ();
			}
			else
			{
				var l = new ObjectBaseList ();
				l.Add ( obj );
				RowSource = l;
			}
			if ( refresh )
			{
				Refresh ();
			}
		}

		public void DeleteFromRowsource ( Database.ObjectBase obj, bool refresh )
		{
			Grid.LockSelected ();
			if ( !refresh )
				RowSource.LockStructureChanged ();
			RowSource.Remove ( obj );
			if ( !refresh )
				RowSource.UnLockStructureChanged ();
			Grid.UnLockSelected ();
			if ( refresh )
			{
				Refresh ();
			}
		}

		/// <summary>
		/// With refresh, the row source is assigned to itself to rebuild the grid while the
		/// selection is locked. Selected is then set in either case.
		/// </summary>
		public void SelectRows ( ObjectBaseList rows, bool refresh )
		{
			if ( refresh )
			{
				Grid.LockSelected ();
				Grid.RowSource = Grid.RowSource;
				Refresh ();
				Grid.UnLockSelected ();
			}
			Selected = rows;
		}

		#endregion
	}
}
