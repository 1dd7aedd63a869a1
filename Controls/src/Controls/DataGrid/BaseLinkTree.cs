/*
 * Shows database objects and their links in a DevExpress TreeList running in virtual mode:
 * subclasses supply child records through GetChildNodes, and each cell is resolved on demand
 * through property descriptors. Resolved values, display text, colors and state icons are cached
 * in RowTags, which is keyed by ObjectId and holds one CellTag per field name. Styling, tooltips,
 * editor choice and editing all read from that cache, and ResetTags empties it so values are
 * fetched again. Column layout comes from a column filter that is stored as a user property under
 * FilterName. RefreshData and SetSelection restore selection and expansion through slash-separated
 * GUID paths, while a LockSelected counter keeps SelectedChanged from firing during bulk changes.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes.Operations;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.Data;
using DevExpress.XtraEditors;
using Service;
using DevExpress.XtraEditors.Repository;
using System.Drawing;
using DevExpress.XtraTreeList.Menu;
using Calculation.Controls.Dialogs;
using DevExpress.Export;
using DevExpress.XtraPrinting;
using DevExpress.XtraTreeList.ViewInfo;
using Calculation.Database;
using Calculation.Database.Filters;
using Calculation;
using Controls.Filters;
using DevExpress.Utils;
using DevExpress.Utils.Menu;
using DevExpress.XtraBars;
using Calculation.Controls.DataGrid.Editor;
using DevExpress.XtraEditors.Mask;
using System.CodeDom;
using System.Data;
using Link = Calculation.Database.Link;
using Document = Calculation.Database.Document;

namespace Calculation.Controls.DataGrid
	{
	/// <summary>
	/// Base for concrete trees, which override GetChildNodes, FilterObject, FilterType and the
	/// other virtual hooks to bind the tree to their data.
	/// </summary>
	public class BaseLinkTree : TreeList
		{
		/// <summary>
		/// Static, so every tree shares one caption map, keyed by Prop.ToString().
		/// UpdatePropsCaptions rebuilds it, and CreateColumns reads it to fill in empty column
		/// captions.
		/// </summary>
		public static Dictionary<string, string> PropCaptions;
		/// <summary>
		/// Width given to filter columns that have no saved width. It is static, so changing it
		/// affects every tree built afterwards.
		/// </summary>
		static public int DefaultColumnWidth = 150;

		/// <summary>
		/// Virtual mode is driven entirely by the three VirtualTree handlers, which route to the
		/// overridable GetChildNodes, GetCellValue and SetCellValue. The other handlers read the
		/// per-row tag cache those methods fill.
		/// </summary>
		public BaseLinkTree()
			{
			OptionsView.ShowIndicator = false;
            OptionsSelection.EnableAppearanceFocusedCell = true;
			OptionsBehavior.AllowIncrementalSearch = true;			
			OptionsBehavior.ExpandNodesOnIncrementalSearch = true;

			VirtualTreeGetChildNodes += BaseLinkTree_VirtualTreeGetChildNodes;
			VirtualTreeGetCellValue += BaseLinkTree_VirtualTreeGetCellValue;
			VirtualTreeSetCellValue += BaseLinkTree_VirtualTreeSetCellValue;
			CustomNodeCellEdit += BaseLinkTree_CustomNodeCellEdit;
			CustomNodeCellEditForEditing += BaseLinkTree_CustomNodeCellEditForEditing;
			ShowingEditor += BaseLinkTree_ShowingEditor;

			CellValueChanged += BaseLinkTree_CellValueChanged;
			CellValueChanging += BaseLinkTree_CellValueChanging ;
			ColumnWidthChanged += BaseLinkTree_ColumnWidthChanged;
			ColumnPositionChanged += BaseLinkTree_ColumnPositionChanged;
			GetNodeDisplayValue += BaseLinkTree_GetNodeDisplayValue;

			SelectionChanged += BaseLinkTree_SelectionChanged;
			FocusedNodeChanged += BaseLinkTree_FocusedNodeChanged;
			BeforeExpand += BaseLinkTree_BeforeExpand;
			PopupMenuShowing += BaseLinkTree_PopupMenuShowing;

			LayoutUpdated += BaseLinkTree_LayoutUpdated;
			CustomDrawNodeCell += BaseLinkTree_CustomDrawNodeCell;
			FilterNode += BaseLinkTree_FilterNode;
			NodeCellStyle += BaseLinkTree_NodeCellStyle;
			CompareNodeValues += BaseLinkTree_CompareNodeValues;

			// Each tree owns its tooltip controller, so GetActiveObjectInfo only has to resolve
			// hits on this control.
			toolTipController = new ToolTipController();
			ToolTipController = toolTipController;
			toolTipController.GetActiveObjectInfo += toolTipController_GetActiveObjectInfo;

			// Used by the Find item of the column header menu, and detached again in Dispose.
			this.FindReplaceManager = new FindReplaceManager(this);
			}

		/// <summary>
		/// Commits a check box at once, so toggling raises CellValueChanged without the user having
		/// to leave the cell.
		/// </summary>
		void checkEdit_EditValueChanged(object sender, EventArgs e)
			{
			PostEditor();
			}

		void BaseLinkTree_ColumnPositionChanged(object sender, EventArgs e)
			{
			}

		/// <summary>
		/// Custom sort, used because CreateColumns gives every filter column ColumnSortMode.Custom.
		/// When chapter grouping is enabled, nodes are ordered first by chapter ViewIndex and only
		/// then by cell value. For example, tags with chapter ViewIndex 2 and 5 give -1, or 1 when
		/// the sort is descending. Only the chapter difference is negated for a descending sort;
		/// the value comparison is not.
		/// </summary>
		void BaseLinkTree_CompareNodeValues(object sender, CompareNodeValuesEventArgs e)
			{
			try
				{
				ObjectBase obj1 = GetRow(e.Node1);
				ObjectBase obj2 = GetRow(e.Node2);

				if (obj1 != null && obj2 != null)
					{
					RowTag tag1 = GetRowTag(obj1);
					RowTag tag2 = GetRowTag(obj2);

					int result = 0;

					// The global GroupChapters option enables chapter ordering, but an
					// ObjectsGridViewComparer with SortChapters false turns it off for this tree.
					bool filteringChapters = global::Calculation.Service.Options.Instance.ViewOptions.GroupChapters;
					ObjectsGridViewComparer c = Comparer as ObjectsGridViewComparer;
					if (c != null)
						{
						if (!c.SortChapters)
							filteringChapters = false;
						}

					if (filteringChapters)
						{
						// Row-tag chapters are checked first. A difference between them decides
						// the order immediately.
						if (tag1 != null && tag2 != null && tag1.Chapter != null && tag2.Chapter != null)
							{
							if (tag1.Chapter != tag2.Chapter)
								result = tag1.Chapter.ViewIndex.CompareTo(tag2.Chapter.ViewIndex);
							if (result != 0)
								{
								if (e.SortOrder == SortOrder.Descending)
									result = -result;

								e.Result = result;
								return;
								}
							}

						// Falls back to the chapters of the rows themselves (child rows for links,
						// via GetRow). This comparison also runs when the tag chapters are missing
						// or equal.
						if (obj1.Chapter != obj2.Chapter)
							result = obj1.Chapter.ViewIndex.CompareTo(obj2.Chapter.ViewIndex);
						}

					// When the chapters are equal, the raw cell values are compared with the
					// non-generic default comparer, which needs comparable values of matching
					// types.
					if (result == 0)
						{
						result = System.Collections.Comparer.Default.Compare(e.NodeValue1, e.NodeValue2);
						}
					else
						{
						if (e.SortOrder == SortOrder.Descending)
							{
							result = -result;
							}
						}


					e.Result = result;
					}
				else
					{
					e.Result = System.Collections.Comparer.Default.Compare(e.NodeValue1, e.NodeValue2);
					}
				}
			catch (Exception ex)
				{
				API.PrintOutputDebug(ex.Message);
				e.Result = 0;
				}
			}

		/// <summary>
		/// Selected nodes or cells return early and keep the grid's selection look. For other cells
		/// a new appearance is built from the row and cell tags and assigned only when the row has
		/// a cached tag.
		/// </summary>
		void BaseLinkTree_NodeCellStyle(object sender, GetCustomNodeCellStyleEventArgs e)
			{
			if (this.OptionsSelection.MultiSelectMode == TreeListMultiSelectMode.CellSelect)
				{
				if (IsCellSelected(e.Node, e.Column))
					return;
				}
			else
				{
				if (e.Node.Selected)
					return;
				}

			AppearanceObject a = new AppearanceObject();

			DBObject obj = GetDataRecordByNode(e.Node) as DBObject;
			RowTag tag = GetRowTag(obj);
			if (tag != null)
				{
				string colName = e.Column.FieldName;
				bool flag = false ;

				// A CellTag exists only after GetCellValue has resolved that cell, so row coloring
				// and cell styles apply only to cells that have already been read.
				if (tag.CellTags.ContainsKey(colName))
					{
					SetNodeStyle(obj, tag, a);

					CellTag cellTag = tag.CellTags[colName];

					// A Prop with Bold set forces bold on or off, whatever SetNodeStyle produced.
					Prop prop = e.Column.Tag as Prop;
					if (prop != null)
						{
						if (prop.Bold.HasValue)
							{
							FontStyle style = a.Font.Style;
							if (prop.Bold.Value)
								style = a.Font.Style | FontStyle.Bold;
							else
								{
								// XOR clears the bold bit only after checking that it is set;
								// without the check, XOR would turn bold on.
								if (a.Font.Style.HasFlag(FontStyle.Bold))
									style ^= FontStyle.Bold;
								}
							a.Font = new Font(a.Font, style);
							flag = true;
							}
						}

					// Cells holding an ObjectBase or a CellTagObject are underlined. OnMouseDown
					// opens a card for ObjectBase cell values on a middle click or Alt+left click.
					if (cellTag.Value is ObjectBase || cellTag.Value is CellTagObject)
						{
						a.Font = new Font(a.Font, a.Font.Style | FontStyle.Underline);
						}

					// A cell-level back color, such as the LightYellow that GetCellValue gives
					// calculated properties, also makes the text bold and counts as styled.
					if (cellTag.BackColor.HasValue)
						{
						a.Font = new Font(a.Font, a.Font.Style | FontStyle.Bold);
						a.BackColor = cellTag.BackColor.Value;
						a.BackColor2 = cellTag.BackColor2.Value;

						e.Appearance.BackColor = cellTag.BackColor.Value;
						flag = true;;
						}
					else
						{
						// Without a cell color, the row tag color is copied to the appearance only
						// while printing.
						if (IsPrinting && tag.BackColor.HasValue)
							{
							e.Appearance.BackColor = tag.BackColor.Value;
							}
						}
					}

				// When no Bold override or cell color applied, the gradient is set to a white
				// second color on a forward diagonal.
				if (flag == false)
					{
					a.BackColor2 = Color.White;
					a.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.ForwardDiagonal;
					}

				e.Appearance.Assign(a);
				}
			}

		/// <summary>
		/// Returns true when it changed a color, and does nothing unless SetNodesStyle is on.
		/// Assignments run from lowest to highest priority: deleted is grey, a row owned by another
		/// user is LightGreen, and a row owned by the current user or a new row in InChanges mode
		/// is LightBlue. A row tag BackColor overrides all of them.
		/// </summary>
		protected virtual bool SetNodeStyle(DBObject obj, RowTag tag, AppearanceObject e)
			{
			if (!SetNodesStyle)
				return false;

			bool flag = false;

			// For a Link, ownership and newness are read from its child row, while Deleted is read
			// from the link itself.
			DBObject obj1 = obj;
			if (obj is Link)
				obj1 = (obj as Link).ChildRow;

			if (obj != null)
				{
				if (obj.Deleted)
					{
					e.BackColor = Color.LightGray;
					e.ForeColor = Color.Gray;
					flag = true;
					}

				if (obj1 != null && obj1.Deleted == false)
					{
					// Ownership checks need a database connector. Without one, only the deleted
					// and tag colors can apply.
					if (DatabaseHelper.Connector != null)
						{
						// UserId 0 means no owner, so such rows skip the LightGreen check.
						if (obj1.UserId != 0)
							{
							if (obj1.UserId != DatabaseHelper.Connector.CurrentUser.Id)
								{
								e.BackColor = Color.LightGreen;
								flag = true;
								}
							}

						if ((obj1.UserId != 0 && obj1.UserId == DatabaseHelper.Connector.CurrentUser.Id) || (
							(obj1.IsNew && obj1 is ObjectBase && (obj1 as ObjectBase).EditMode == EditMode.InChanges)
							))
							{
							e.BackColor = Color.LightBlue;
							flag = true;
							}
						}

					}

				if (tag.BackColor != null)
					{
					e.BackColor = tag.BackColor.Value;
					flag = true;
					}
				}

			return flag;
			}

		/// <summary>
		/// Off by default, so SetNodeStyle returns at once unless a tree enables it.
		/// </summary>
		bool setNodeStyle = false ;
		public bool SetNodesStyle
			{
			get { return setNodeStyle; }
			set { setNodeStyle = value; }
			}

		/// <summary>
		/// Default mode shows descendants of matching nodes; the Parents flag instead shows
		/// ancestors of matching nodes.
		/// </summary>
		TreeFilterMode treeFilterMode = TreeFilterMode.Childs;
		public TreeFilterMode TreeFilterMode
			{
			get { return treeFilterMode; }
			set { treeFilterMode = value; }
			}

		/// <summary>
		/// Subscribers run before the built-in filter, and setting Handled skips it.
		/// </summary>
		public event FilterNodeEventHandler CustomRowFilter;
		void BaseLinkTree_FilterNode(object sender, FilterNodeEventArgs e)
			{
			bool custom = CustomRowFilter != null;
			if (custom)
				{
				CustomRowFilter(sender, e);
				}

			// The built-in filter runs only while FilterHelper has criteria. It sets visibility
			// itself and marks the event handled.
			bool def = !e.Handled;
			if (def)
				{
				if (FilterHelper.FilterCriteria != null)
					{
					TreeList t = sender as TreeList;
					e.Node.Visible = IsNodeVisible(e.Node, treeFilterMode);
					e.Handled = true;
					}
				}
			}

		/// <summary>
		/// A node is shown if it matches. In Childs mode it is also shown if any ancestor matches,
		/// and in Parents mode if any descendant matches. Each recursive call keeps to a single
		/// direction, so the walk never bounces up and down. For example, with both flags, a
		/// non-matching node under a matching parent is shown through the Childs walk.
		/// </summary>
		bool IsNodeVisible(TreeListNode node, TreeFilterMode mode)
			{
			if (FilterHelper.Fit(node))
				return true;

			bool flag = false;

			if (mode.HasFlag(TreeFilterMode.Childs))
				{
				if (node.ParentNode == null)
					flag = false;
				else
					flag = IsNodeVisible(node.ParentNode, TreeFilterMode.Childs);
				}

			if (mode.HasFlag(TreeFilterMode.Parents))
				{
				if (node.Nodes != null && node.Nodes.Count > 0)
					{
					foreach (TreeListNode n in node.Nodes)
						{
						// OR over all children: one matching descendant anywhere in the subtree is
						// enough.
						flag |= IsNodeVisible(n, TreeFilterMode.Parents);
						}
					}
				}

			return flag;
			}

		void BaseLinkTree_CustomDrawNodeCell(object sender, CustomDrawNodeCellEventArgs e)
			{
			}


		/// <summary>
		/// Asks for a target file, exports through CustomizeCell, and then opens the result with
		/// the shell's default program for .xlsx. Nothing happens if the dialog is cancelled.
		/// </summary>
		public void ExportToXLS()
			{
			SaveFileDialog saveFileDialog = new SaveFileDialog();
			saveFileDialog.DefaultExt = "xlsx";
			saveFileDialog.Filter = "Файлы Excel |*.xlsx";
			if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
				var opts = new XlsxExportOptionsEx(TextExportMode.Value);
				// The handler is attached only for this export and removed afterwards, so other
				// exports are unaffected.
				opts.CustomizeCell += opts_CustomizeCell;
				opts.ExportType = DevExpress.Export.ExportType.Default;
				ExportToXlsx(saveFileDialog.FileName, opts);
				opts.CustomizeCell -= opts_CustomizeCell;

				System.Diagnostics.Process.Start(saveFileDialog.FileName);
				}
			}

		/// <summary>
		/// Converts cached cell values for Excel. A CellTagObject is unwrapped to its Value, which
		/// becomes null when that value is not an ObjectBase. Booleans become the two fixed words,
		/// dates get a day.month.year hours:minutes format, and int or double values are marked
		/// numeric.
		/// </summary>
		private void opts_CustomizeCell(CustomizeCellEventArgs e)
			{
			if (e.Value is CellTagObject)
				{
				e.Value = (e.Value as CellTagObject).Value as ObjectBase;
				e.Handled = true;
				}

			if (e.Value is bool)
				{
				bool f = (bool)e.Value;
				if (f)
					e.Value = "Да";
				else
					e.Value = "Нет";
				e.Handled = true;
				}
			if (e.Value is DateTime)
				{
				e.Formatting.FormatType = FormatType.DateTime;
				e.Formatting.FormatString = "dd.MM.yyyy HH:mm";
				e.Handled = true;
				}
			if (e.Value is int || e.Value is double)
				{
				e.Formatting.FormatType = FormatType.Numeric;
				e.Handled = true;
				}
			}

		/// <summary>
		/// Sets PrintAllNodes on the control itself, so the setting stays after printing. It then
		/// builds an A4 landscape document for this tree and shows it in a non-modal ribbon preview
		/// window. Margins are 50 left and right and 20 top and bottom in the printing system's
		/// units.
		/// </summary>
		public void Print()
			{
			OptionsPrint.PrintAllNodes = true;
			PrintingSystem printingSystem1 = new PrintingSystem();
			PrintableComponentLink printableComponentLink1 = new PrintableComponentLink(printingSystem1);
			printableComponentLink1.Component = this;
			printableComponentLink1.Landscape = true;
			printableComponentLink1.PaperKind = System.Drawing.Printing.PaperKind.A4;
			printableComponentLink1.Margins.Left = 50;
			printableComponentLink1.Margins.Right = 50;
			printableComponentLink1.Margins.Top = 20;
			printableComponentLink1.Margins.Bottom = 20;
			printableComponentLink1.CreateDocument();
			printingSystem1.Document.ScaleFactor = 1f;
			DevExpress.XtraPrinting.Preview.PrintPreviewRibbonFormEx formEx = new DevExpress.XtraPrinting.Preview.PrintPreviewRibbonFormEx();
			formEx.PrintingSystem = printingSystem1;
			formEx.Show();
			}

		/// <summary>
		/// Raised through OnCreateFormula whenever one of the property grid repository items built
		/// in GetRepositoryItem fires CreateFormula.
		/// </summary>
		public event CreateFormulaEventHandler SelectPropertyValue;
		protected virtual void OnCreateFormula(CreateFormulaEventArgs e)
			{
			if (SelectPropertyValue != null)
				{
				SelectPropertyValue(this, e);
				}
			}

		void RepositoryItemCreateFormula(CreateFormulaEventArgs args)
			{
			OnCreateFormula(args);
			}

		/// <summary>
		/// Widens the _State column to fit the widest set of state images among cached row tags. It
		/// then resizes the first column for nesting depth through SetColWidth. For example, with
		/// statusWidth 24 and a tag needing 40, the column becomes 44.
		/// </summary>
		void BaseLinkTree_LayoutUpdated(object sender, EventArgs e)
			{
			foreach (KeyValuePair<Guid, RowTag> tag in RowTags)
				{
				RowTag rowTag = tag.Value;

				int width = rowTag.StateImageWidth;
				if (statusWidth < width)
					statusWidth = width + 4;

				if (Columns["_State"] != null)
					if (Columns["_State"].Width != statusWidth)
						Columns["_State"].Width = statusWidth;
				}

			SetColWidth();
			}

		/// <summary>
		/// Base disposal runs first. The find manager is then unhooked from this control and
		/// dropped.
		/// </summary>
		protected override void Dispose(bool disposing)
			{
			base.Dispose(disposing);
			if (FindReplaceManager != null)
				FindReplaceManager.DocumentControl = null;
			FindReplaceManager = null;
			}

		/// <summary>
		/// Only column header menus get the Find and column-chooser items. Each item's Tag holds
		/// the menu so the click handler can reach the clicked column.
		/// </summary>
		private void BaseLinkTree_PopupMenuShowing(object sender, PopupMenuShowingEventArgs e)
			{
			if (e.Menu is TreeListColumnMenu)
				{
				e.Menu.Items.Add(new DevExpress.Utils.Menu.DXMenuItem("Найти", findMenuItemClick) { Tag = e.Menu });
				e.Menu.Items.Add(new DevExpress.Utils.Menu.DXMenuItem("Выбор колонок", filterItemClick) { Tag = e.Menu });
				}
			}

		protected override void OnAfterChangeExpanded(TreeListNode node, int prevIndex)
			{
			base.OnAfterChangeExpanded(node, prevIndex);
			}

		public PopupMenu PopupMenu { get; set; }

		/// <summary>
		/// Opens the column chooser for the default chapter and saves the chosen filter.
		/// </summary>
		private void filterItemClick(object sender, EventArgs e)
			{
			FilterProperties(null, null, false, true);
			}

		/// <summary>
		/// Points the find manager and the focus at the column whose header menu was used, then
		/// opens the find form without blocking.
		/// </summary>
		private void findMenuItemClick(object sender, EventArgs e)
			{
			DXMenuItem item = sender as DXMenuItem;
			IxsafenFindForm f = new IxsafenFindForm(FindReplaceManager);
			FindReplaceManager.Column = (item.Tag as TreeListColumnMenu).Column;
			FocusedColumn = FindReplaceManager.Column;
			f.Show();
			}

		internal FindReplaceManager FindReplaceManager;

		public event BeforeExpandObjectEventHandler BeforeExpandObject;

		protected virtual void OnBeforeExpand(BeforeExpandObjectEventArgs e)
			{
			if (BeforeExpandObject != null)
				{
				BeforeExpandObject(this, e);
				}
			}

		/// <summary>
		/// The record is passed as Row, so expanding a link or any other record raises
		/// BeforeExpandObject with a null row.
		/// </summary>
		void BaseLinkTree_BeforeExpand(object sender, BeforeExpandEventArgs e)
			{
			Row row = GetDataRecordByNode(e.Node) as Row;

			BeforeExpandObjectEventArgs arg = new BeforeExpandObjectEventArgs(row);

			OnBeforeExpand(arg);
			}

		/// <summary>
		/// Only mouse hits on cells can produce a tooltip.
		/// </summary>
		private void toolTipController_GetActiveObjectInfo(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e)
			{
			var tree = e.SelectedControl as TreeList;
			if (tree == null) return;

			var hit = tree.CalcHitInfo(e.ControlMousePosition);
			if (hit.HitInfoType == HitInfoType.Cell)
				{
				GetCellTooltip(hit, e);
				}
			}

		/// <summary>
		/// Built-in tooltips exist only for the two image columns. _RowImage shows the cell state
		/// text or, failing that, a prefixed chapter caption, and _State shows the row state text.
		/// The CustomToolTip event then runs for any cell with a cached tag, and a handled result
		/// replaces the built-in text.
		/// </summary>
		public virtual void GetCellTooltip(TreeListHitInfo hit, ToolTipControllerGetActiveObjectInfoEventArgs e)
			{
			if (hit.Column.FieldName == "_RowImage" || hit.Column.FieldName == "_State")
				{
				string tooltip = null;

				RowTag rowTag = GetRowTag(GetDataRecordByNode(hit.Node) as DBObject);
				CellTag cellTag = GetCellTag(GetDataRecordByNode(hit.Node) as DBObject, hit.Column.FieldName);

				if (cellTag != null)
					{
					if (hit.Column.FieldName == "_RowImage")
						{
						if (cellTag.StateText != null)
							{
							tooltip = cellTag.StateText;
							}
						else
							{
							// Prefers the row tag chapter, then the chapter GetCellValue stored in
							// the cell Tag when it drew the chapter image.
							BaseChapter ch = rowTag.Chapter;
							if (ch == null)
								{
								ch = cellTag.Tag as BaseChapter;
								}
							if (ch != null)
								tooltip = "Раздел: " + ch.Caption;
							}
						}

					if (hit.Column.FieldName == "_State")
						{
						tooltip = rowTag.StateText;
						}
					}

				if (tooltip != null)
					{
					TreeListCellToolTipInfo info = new TreeListCellToolTipInfo(hit.Node, hit.Column, null);
					e.Info = new ToolTipControlInfo(info, tooltip);
					}
				}

			// Runs after the built-in text, so a handler that sets Handled always wins.
			if (CustomToolTip != null)
				{
				RowTag rowTag = GetRowTag(GetDataRecordByNode(hit.Node) as DBObject);
				CellTag cellTag = GetCellTag(GetDataRecordByNode(hit.Node) as DBObject, hit.Column.FieldName);

				if (cellTag != null)
					{
					TooltipEventArgs ev = new TooltipEventArgs();
					ev.CellTag = cellTag;

					DBObject obj = GetDataRecordByNode(hit.Node) as DBObject;
					ev.Object = obj;

					CustomToolTip(this, ev);
					if (ev.Handled)
						{
						TreeListCellToolTipInfo info = new TreeListCellToolTipInfo(hit.Node, hit.Column, null);
						e.Info = new ToolTipControlInfo(info, ev.Tooltip);
						}
					}
				}
			}

		public event ToolTipEventHandler CustomToolTip;

		/// <summary>
		/// Focus changes and selection changes both raise SelectedChanged, unless a LockSelected
		/// section is open.
		/// </summary>
		void BaseLinkTree_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e)
			{
			if (!LockedSelected)
				{
				if (SelectedChanged != null)
					SelectedChanged(this, EventArgs.Empty);
				}
			}

		void BaseLinkTree_SelectionChanged(object sender, EventArgs e)
			{
			if (!LockedSelected)
				{
				if (SelectedChanged != null)
					SelectedChanged(this, EventArgs.Empty);
				}
			}

		/// <summary>
		/// Text cells show the cached DisplayText, which is the converter output stored by
		/// GetCellValue or SetCellValue, instead of the raw value. Bool and Image values keep their
		/// own check box or picture display.
		/// </summary>
		void BaseLinkTree_GetNodeDisplayValue(object sender, GetNodeDisplayValueEventArgs e)
			{
			if (!(e.Value is bool) && !(e.Value is Image))
				{
				CellTag cellTag = GetCellTag(GetDataRecordByNode(e.Node) as DBObject, e.Column.FieldName);

				if (cellTag != null && cellTag.DisplayText != null)
					e.Value = cellTag.DisplayText;
				}
			}

		/// <summary>
		/// Saves a resized column's width into the filter under Prop.ToString() and stores the
		/// filter in the user properties. Nothing is saved during locked sections, such as the
		/// column rebuild in CreateTreeColumns, or for columns without a Prop.
		/// </summary>
		void BaseLinkTree_ColumnWidthChanged(object sender, ColumnChangedEventArgs e)
			{
			Prop prop = e.Column.Tag as Prop;
			if (prop != null)
				{
				if (Filter != null && LockedSelected == false)
					{
					Filter.ColumnsWidths[prop.ToString()] = e.Column.Width;
					SaveFilter();
					}
				}
			}

		/// <summary>
		/// Forwarded only when the cached cell has a property descriptor, whose name identifies the
		/// changed property.
		/// </summary>
		void BaseLinkTree_CellValueChanging(object sender, CellValueChangedEventArgs e)
			{
			DBObject obj = GetDataRecordByNode(e.Node) as DBObject;

			CellTag cellTag = GetCellTag(obj, e.Column.FieldName);
			if (cellTag != null)
				{
				if (cellTag.PropertyDescriptor != null)
					OnValueChanging(new ValueChangingEventArgs(obj, e.Value, cellTag.PropertyDescriptor.Name));
				}
			}

		/// <summary>
		/// Unlike the changing event, a cell without a descriptor is still reported, using the
		/// column Name as the property name.
		/// </summary>
		void BaseLinkTree_CellValueChanged(object sender, CellValueChangedEventArgs e)
			{
			DBObject obj = GetDataRecordByNode(e.Node) as DBObject;

			CellTag cellTag = GetCellTag(obj, e.Column.FieldName);
			if (cellTag != null)
				{
				if (cellTag.PropertyDescriptor != null)
					OnValueChanged(new ValueChangedEventArgs(obj, cellTag.PropertyDescriptor.Name, e.Value));
				else
					OnValueChanged(new ValueChangedEventArgs(obj, e.Column.Name, e.Value));
				}
			}

		private void BaseLinkTree_ShowingEditor(object sender, CancelEventArgs e)
			{
			NeedShowingEditor(e);
			}

		/// <summary>
		/// Reads the focused cell's cached tag and cancels editing when its descriptor is
		/// read-only. Cells with no cached tag or descriptor stay editable.
		/// </summary>
		protected virtual void NeedShowingEditor(CancelEventArgs e)
			{
			DBObject obj = GetDataRecordByNode(FocusedNode) as DBObject;
			CellTag cellTag = GetCellTag(obj, FocusedColumn.FieldName);
			if (cellTag != null)
				{
				if (cellTag.PropertyDescriptor != null)
					if (cellTag.PropertyDescriptor.IsReadOnly)
						{
						e.Cancel = true;
						}
				}
			}

		private void BaseLinkTree_CustomNodeCellEditForEditing(object sender, GetCustomNodeCellEditEventArgs e)
			{
			GetRepositoryItem(e);
			}

		/// <summary>
		/// Builds the whole editor set on the first call and returns instances from the same
		/// dictionary afterwards, so every cell of this tree shares one instance per name. An
		/// unknown name throws KeyNotFoundException.
		/// </summary>
		internal RepositoryItem GetRepositoryItem(string name)
			{
			if (repositaryItems == null)
				{
				repositaryItems = new Dictionary<string, RepositoryItem>();

				// These three property grid items differ only in the editor control they host, and
				// all of them forward CreateFormula to SelectPropertyValue.
				PropertyGridEditorRepositoryItem pg = new PropertyGridEditorRepositoryItem();
				pg.CreateFormula += new RepositoryItemCreateFormula(RepositoryItemCreateFormula);
				pg.ControlType = typeof(PropertyGridEditorControl);
				repositaryItems["PropertyGridEditorRepositoryItem"] = pg;


				PropertyGridEditorRepositoryItem pgl = new PropertyGridEditorRepositoryItem();
				pgl.CreateFormula += new RepositoryItemCreateFormula(RepositoryItemCreateFormula);
				pgl.ControlType = typeof(LinkGridEditorControl);
				repositaryItems["LinkGridEditorRepositoryItem"] = pgl;

				PropertyGridEditorRepositoryItem pgt = new PropertyGridEditorRepositoryItem();
				pgt.CreateFormula += new RepositoryItemCreateFormula(RepositoryItemCreateFormula);
				pgt.ControlType = typeof(TimeSpanGridEditorControl);
				repositaryItems["TimeSpanGridEditorControl"] = pgt;

				// Date-only and date-with-time editors use the same day.month.year layout for
				// mask, display and edit text.
				RepositoryItemDateEdit dedit = new RepositoryItemDateEdit();
				dedit.EditMask = "dd.MM.yyyy";
				dedit.DisplayFormat.FormatString = "dd.MM.yyyy";
				dedit.EditFormat.FormatString = "dd.MM.yyyy";
				repositaryItems["RepositoryItemDateEdit"] = dedit;

				RepositoryItemDateEdit tedit = new RepositoryItemDateEdit();
				tedit.EditMask = "dd.MM.yyyy, HH:mm";
				tedit.DisplayFormat.FormatString = "dd.MM.yyyy, HH:mm";
				tedit.EditFormat.FormatString = "dd.MM.yyyy, HH:mm";
				repositaryItems["RepositoryItemDateTimeEdit"] = tedit;

				// Posts on every change through checkEdit_EditValueChanged, so a toggle is
				// committed at once.
				IxsafenRepositoryItemCheckEdit checkEdit = new IxsafenRepositoryItemCheckEdit();
				checkEdit.AllowGrayed = false;
				checkEdit.Name = "RepositoryItemCheckEdit11";
				checkEdit.EditValueChanged += checkEdit_EditValueChanged;
				repositaryItems["RepositoryItemCheckEdit"] = checkEdit;

				RepositoryItemCalcEdit calcEdit = new RepositoryItemCalcEdit();
				repositaryItems["RepositoryItemCalcEdit"] = calcEdit;

				RepositoryItemTextEdit textEdit = new RepositoryItemTextEdit();
				repositaryItems["RepositoryItemTextEdit"] = textEdit;

				checkEdit.GetEvent();
				}

			return repositaryItems[name];
			}

		/// <summary>
		/// Chooses the in-place editor for a cell by its PropertyTemplate type. Link and
		/// BaseChapter properties get the link editor, or the generic property grid editor when
		/// their chapter is a SelectionChapter. Descriptors other than PropPropertyDescriptor also
		/// get the generic editor. Cells without a descriptor get none, and the grid default stays.
		/// </summary>
		RepositoryItem GetRepositoryItem(GetCustomNodeCellEditEventArgs e)
			{
			RepositoryItem item = null;
			DBObject obj = GetDataRecordByNode(e.Node) as DBObject;
			CellTag cellTag = GetCellTag(obj, e.Column.FieldName);

			if (cellTag != null)
				{
				if (cellTag.PropertyDescriptor != null)
					{
					if (cellTag.PropertyDescriptor is PropPropertyDescriptor)
						{
						PropertyTemplate prop = (cellTag.PropertyDescriptor as PropPropertyDescriptor).PropertyTemplate;
						switch (prop.Type)
							{
							case PropertyType.Bool:
								item = GetRepositoryItem("RepositoryItemCheckEdit");
								break;
							case PropertyType.Date:
								item = GetRepositoryItem("RepositoryItemDateEdit");
								break;
							case PropertyType.DateTime:
								item = GetRepositoryItem("RepositoryItemDateTimeEdit");
								break;
							case PropertyType.TimeSpan:
								item = GetRepositoryItem("TimeSpanGridEditorControl");
								break;
							case PropertyType.Link:
							case PropertyType.BaseChapter:
								if (!(prop.PropertyChapter is SelectionChapter))
									item = GetRepositoryItem("LinkGridEditorRepositoryItem");
								else
									item = GetRepositoryItem("PropertyGridEditorRepositoryItem");
								break;
							default:
								item = GetRepositoryItem("PropertyGridEditorRepositoryItem");
								break;
							}
						}
					else
						{
						item = GetRepositoryItem("PropertyGridEditorRepositoryItem");
						}
					}


				// Each property grid item is shared by all cells, so its Dictionary is cleared and
				// refilled with this cell's descriptor, object, view and cache flag before the
				// editor opens.
				if (item is PropertyGridEditorRepositoryItem)
					{
					Dictionary<string, object> d = (item as PropertyGridEditorRepositoryItem).Dictionary;
					d.Clear();
					d["Descriptor"] = cellTag.PropertyDescriptor;
					d["Object"] = cellTag.Object;
					d["View"] = this;
					d["UseCachedObject"] = UseCachedObject;
					}

				// The item's ReadOnly follows the descriptor on each call, because the same
				// instance may serve a writable cell next.
				if(cellTag.PropertyDescriptor != null)
					item.ReadOnly = cellTag.PropertyDescriptor.IsReadOnly;
				}

			if (item != null)
				e.RepositoryItem = item;

			return item;
			}

		void BaseLinkTree_CustomNodeCellEdit(object sender, GetCustomNodeCellEditEventArgs e)
			{
			Tree_CustomNodeCellEdit(e);
			}

		/// <summary>
		/// Chooses the editor used for display rather than editing: only Bool properties get the
		/// shared check edit, so they draw as check boxes. Every other cell keeps the column's
		/// default editor.
		/// </summary>
		protected virtual void Tree_CustomNodeCellEdit(GetCustomNodeCellEditEventArgs e)
			{
			RepositoryItem item = null;
			DBObject obj = GetDataRecordByNode(e.Node) as DBObject;
			CellTag cellTag = GetCellTag(obj, e.Column.FieldName);

			if (cellTag != null)
				{
				if (cellTag.PropertyDescriptor is PropPropertyDescriptor)
					{
					PropertyType type = (cellTag.PropertyDescriptor as PropPropertyDescriptor).PropertyTemplate.Type;
					switch (type)
						{
						case PropertyType.Bool:
							item = GetRepositoryItem("RepositoryItemCheckEdit");
							break;
						default:
							break;
						}
					}
				}

			if (item != null)
				e.RepositoryItem = item;
			}

		void BaseLinkTree_VirtualTreeSetCellValue(object sender, VirtualTreeSetCellValueInfo e)
			{
			SetCellValue(e);
			}

		/// <summary>
		/// Runs only for cells that already have a cached tag. It updates the cached value, writes
		/// the new value to the object through the descriptor, and recomputes DisplayText with the
		/// descriptor's converter so GetNodeDisplayValue shows the new text.
		/// </summary>
		protected virtual void SetCellValue(VirtualTreeSetCellValueInfo e)
			{
			DBObject obj1 = e.Node as DBObject;
			RowTag rowTag = GetRowTag(obj1);
			if (rowTag != null)
				{
				string colName = e.Column.FieldName;

				if (rowTag.CellTags.ContainsKey(colName))
					{
					CellTag cellTag = rowTag.CellTags[colName];

					if (cellTag != null)
						{
						cellTag.Value = e.NewCellData;

						if (cellTag.PropertyDescriptor != null)
							{
							cellTag.PropertyDescriptor.SetValue(cellTag.Object, e.NewCellData);

							TypeConverter conv = cellTag.PropertyDescriptor.Converter;
							if (conv != null)
								cellTag.DisplayText = Convert.ToString(conv.ConvertTo(new GridEditorDescriptorContext(cellTag.Object, cellTag.PropertyDescriptor), CultureInfo.CurrentCulture, cellTag.Value, typeof(string)));
							}
						}
					}
				}
			}

		void BaseLinkTree_VirtualTreeGetCellValue(object sender, VirtualTreeGetCellValueInfo e)
			{
			GetCellValue(e);
			}

		/// <summary>
		/// Hook for subclasses. Returning true means they filled cellTag.Value themselves, and
		/// GetCellValue then uses it instead of the descriptor lookup.
		/// </summary>
		protected virtual bool GetCellTagData(DBObject obj, RowTag rowTag, CellTag cellTag)
			{
			return false;
			}

		/// <summary>
		/// Needs a focused node and a focused column, or the access fails with a
		/// NullReferenceException.
		/// </summary>
		public object CurrentCellValue
			{
			get
				{
				return FocusedNode.GetValue(FocusedColumn);
				}
			}

		/// <summary>
		/// Returns the cached value when a CellTag exists. Otherwise it creates the row tag if
		/// needed and an empty cell tag, then resolves the value in order: the global
		/// DataGridManager hook, then GetCellTagData, then a property descriptor. The result is
		/// stored in the tag at the end, so later reads are served from the cache until ResetTags
		/// or RefreshRow.
		/// </summary>
		protected virtual void GetCellValue(VirtualTreeGetCellValueInfo e)
			{
			DBObject obj = e.Node as DBObject;
			if (obj == null) return;

			BaseLink baseLink = obj as BaseLink;
			ObjectBase row = obj as ObjectBase;
			if (baseLink != null)
				row = baseLink.ChildRow;

			CellTag cellTag = null;
			RowTag rowTag = null;

			// Name decides whether the cell is an image column and may be redirected to a
			// second-level property. FieldName is the cache key. CreateColumns sets both to the
			// same value for the image columns.
			string colName = e.Column.Name;

			string cellName = e.Column.FieldName;

			if (RowTags.ContainsKey(obj.ObjectId))
				{
				rowTag = RowTags[obj.ObjectId];
				}

			if (rowTag != null)
				{
				if (rowTag.CellTags.ContainsKey(cellName))
					cellTag = rowTag.CellTags[cellName];
				}
			else
				{
				// A new row tag also widens statusWidth to fit the row's state icons.
				rowTag = CreateRowTag(obj);
				}

			if (cellTag != null)
				e.CellData = cellTag.Value;
			else
				{
				// The tag is registered before the value is resolved, so the hooks below receive
				// the same instance that is cached.
				cellTag = new CellTag { ColumnName = cellName };
				rowTag.CellTags[cellName] = cellTag;

				if (colName != "_RowImage" && colName != "_State")
					{
					Prop prop = e.Column.Tag as Prop;
					if (prop != null)
						{
						NeedCellDataEventArgs args = new NeedCellDataEventArgs(obj, cellTag, null);
						try
							{
							// Exceptions from the global hook are swallowed, and resolution
							// continues as if it had not handled the cell.
							DataGridManager.Instance.OnNeedCellData(args);
							}
						catch
							{}
						bool flag = false;
						if (!args.Handled)
							{
							if (!GetCellTagData(obj, rowTag, cellTag))
								{
								// Link properties are read from the link and row properties from
								// the row; a link's row is its child row. When neither source
								// applies, objWithProp stays null and the cell keeps an empty
								// value.
								IVisualElementWithProperties objWithProp = null;
								if (prop.LinkProp && baseLink != null)
									{
									objWithProp = baseLink as IVisualElementWithProperties;
									}

								if (prop.LinkProp == false && row != null)
									{
									objWithProp = row ;
									}

								// A two-level Prop first reads FirstName to reach an intermediate
								// object, then reads SecondName on that object. For example,
								// FirstName A and SecondName B show property B of the object
								// stored in A. The cache key stays the column FieldName.
								if (prop.SecondName != "" && objWithProp != null)
									{
									colName = prop.SecondName;
									PropertyDescriptor descr = objWithProp.GetDescriptor(prop.FirstName);
									if (descr != null)
										{
										var v = descr.GetValue(objWithProp);

										obj = v as DBObject;
										objWithProp = obj as IVisualElementWithProperties;
										if (!prop.LinkProp)
											row = obj as ObjectBase;
										}
									}

								if (objWithProp != null)
									{
									// A missing descriptor means the object has no such property.
									// The cell then shows any tag cached for the object, or a
									// dash.
									PropertyDescriptor descr = objWithProp.GetDescriptor(colName);
									if (descr != null)
										{
										cellTag.PropertyDescriptor = descr;

										object val = null;

										// Link properties are read through GetLink, which by
										// default is the object itself cast to Link. When no link
										// is found, the value stays null.
										if (prop.LinkProp)
											{
											Link link = GetLink(prop, obj);
											if (link != null)
												{
												val = descr.GetValue(link);
												cellTag.Object = link;
												}
											}
										else
											{
											val = descr.GetValue(row);
											cellTag.Object = row;

											IElementWithProperties b = row as IElementWithProperties;
											string s = null;
											if (b != null)
												{
												// Calculated properties get a LightYellow cell
												// background, and properties flagged both
												// OrientateForBlock and IsOption get bold text.
												PropertyFlags flags = b.GetPropertyFlags(colName);

												if (flags.HasFlag(PropertyFlags.Calculate))
													{
													cellTag.BackColor = Color.LightYellow;
													}

												if (flags.HasFlag(PropertyFlags.OrientateForBlock) && flags.HasFlag(PropertyFlags.IsOption))
													{
													if (cellTag.FontStyle != null)
														cellTag.FontStyle = cellTag.FontStyle | FontStyle.Bold;
													else
														cellTag.FontStyle = FontStyle.Bold;
													}
												}
											}

										// IxsafenDateTime.MinValue marks an unset date, so it is
										// shown as an empty cell rather than as a date.
										if (val is DateTime && ((DateTime)val) == IxsafenDateTime.MinValue)
											{
											val = null;
											}
										e.CellData = val;

										// DisplayText is the converter's string for the current
										// culture, using a context that carries the owning object
										// and descriptor.
										TypeConverter converter = descr.Converter;
										if (converter != null)
											val = converter.ConvertTo(new GridEditorDescriptorContext(cellTag.Object, descr), CultureInfo.CurrentCulture, val, typeof(string));
										cellTag.DisplayText = val.ToString();
										}
									else
										{
										cellTag = GetCellTag(obj, e.Column.FieldName);
										if (cellTag != null && cellTag.Value != null)
											{
											e.CellData = cellTag.Value;
											}
										else
											e.CellData = "-";
										}
									}
								}
							else
								{
								// A handler or override already filled cellTag.Value, and it
								// becomes the cell data.
								flag = true;
								}
							}
						else
							{
							flag = true;
							}

						if (flag)
							{
							e.CellData = cellTag.Value;
							}
						}
					}

				// The type column shows the chapter image. The row tag chapter is used first, then
				// the object's SubChapter, then its Chapter. For links, the child row's chapter
				// overrides. The chapter is kept in the cell Tag for the tooltip.
				if (colName == "_RowImage")
					{
					BaseChapter ch = rowTag.Chapter;

					if (ch == null)
						{
						if (obj is ObjectBase && (obj as ObjectBase).Chapter != null)
							{
							if ((obj as ObjectBase).SubChapter != null)
								{
								ch = (obj as ObjectBase).SubChapter;
								}
							else
								{
								ch = (obj as ObjectBase).Chapter;
								}
							}

						if (obj is Link && (obj as Link).ChildRow != null)
							{
							ch = (obj as Link).ChildRow.Chapter;
							}
						}

					if (ch != null && ch.Image != null)
						{
						e.CellData = ch.Image;
						cellTag.Tag = ch;
						}
					}

				// The state column shows the composite image that the row tag builds from its
				// sub-tags.
				if (colName == "_State")
					{
					if (rowTag != null)
						{
						e.CellData = rowTag.StateImage;
						}
					}


				// Caches the final value, including image cells, so the next request returns
				// without recomputing.
				if (cellTag != null)
					cellTag.Value = e.CellData;
				}
			}

		void BaseLinkTree_VirtualTreeGetChildNodes(object sender, VirtualTreeGetChildNodesInfo e)
			{
			e.Children = GetChildNodes(e.Node);
			}

		/// <summary>
		/// Base trees have no data, and subclasses return each record's children here. FindNode
		/// also walks the data model through this method.
		/// </summary>
		protected virtual IList GetChildNodes(Object node)
			{
			return default(IList);
			}

		bool IsFile(System.IO.DirectoryInfo info)
			{
			try
				{
				return (info.Attributes & System.IO.FileAttributes.Directory) == 0;
				}
			catch
				{
				return false;
				}
			}

		bool IsDrive(string val)
			{
			string[] drives = System.IO.Directory.GetLogicalDrives();
			foreach (string drive in drives)
				if (drive.Equals(val)) return true;
			return false;
			}

		/// <summary>
		/// Default treats the record itself as the link. Subclasses can return a different link for
		/// a given Prop.
		/// </summary>
		protected virtual Link GetLink(Prop p, DBObject obj)
			{
			return obj as Link;
			}

		/// <summary>
		/// Filter class created through Activator in LoadFilter, so it needs a public parameterless
		/// constructor.
		/// </summary>
		public virtual Type FilterType
			{
			get { return typeof(LinkGridColumnFilter); }
			}

		/// <summary>
		/// Key of the user property that stores this tree's column filter. An empty name turns off
		/// both loading and saving.
		/// </summary>
		public virtual string FilterName
			{
			get { return filterName; }
			set { filterName = value; }
			}

		string filterName = "";

		/// <summary>
		/// Base returns null, so default filters and chapters come only from subclasses that supply
		/// an object.
		/// </summary>
		public virtual DBObject FilterObject
			{
			get { return default(DBObject); }
			}

		ChapterElement filterChapter;

		/// <summary>
		/// An explicitly assigned chapter wins. Otherwise the chapter comes from FilterObject,
		/// which must then be an ObjectBase.
		/// </summary>
		public virtual ChapterElement FilterChapter
			{
			get
				{
				if (filterChapter != null)
					return filterChapter;

				if (FilterObject == null)
					return null;
				else
					return (FilterObject as ObjectBase).Chapter.IChapter as ChapterElement;
				}
			set
				{
				filterChapter = value;
				}
			}


		/// <summary>
		/// Opens the column chooser for the active schema part. On OK it replaces the filter,
		/// rebuilds captions through UpdateTree, and saves only when asked. A cancelled dialog
		/// changes nothing.
		/// </summary>
		public void FilterProperties(BaseChapter ch = null, LinkTemplate lt = null, bool system = false, bool save = true)
			{
			if (ch == null)
				ch = FilterChapter;

			SelectProperties props = new SelectProperties(DataSchema.Instance.ActivePart,
				FilterObject, Filter, null, SelectType, ch, lt);

			if (props.ShowDialog(ServiceManager.Instance.MainForm) == System.Windows.Forms.DialogResult.OK)
				{
				Filter = props.Filter;
				UpdateTree();
				if (save)
					SaveFilter();
				}
			}

		internal BaseObjectLinkColumnFilter filter = null;

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public BaseObjectLinkColumnFilter Filter
			{
			// Each read calls LoadFilter while a type and name are set. LoadFilter builds a filter
			// only when none is loaded or the loaded one has no visible fields, but it re-applies
			// captions every time.
			get
				{
				if (FilterType != null && FilterName != "")
					{
					LoadFilter();
					}

				return filter;
				}
			set
				{
				filter = value;
				}
			}

		public virtual SelectType SelectType
			{
			get { return SelectType.All; }
			}

		/// <summary>
		/// Raisers are protected internal so other classes in this assembly can report that changes
		/// were applied or cancelled.
		/// </summary>
		protected internal virtual void OnChangesApplyed()
			{
			if (changesApplyed != null)
				changesApplyed(this, EventArgs.Empty);
			}

		EventHandler changesApplyed;
		public event EventHandler ChangesApplyed
			{
			add { changesApplyed += value; }
			remove { changesApplyed -= value; }
			}

		protected internal virtual void OnChangesCanceled()
			{
			if (changesCanceled != null)
				changesCanceled(this, EventArgs.Empty);
			}

		EventHandler changesCanceled;
		public event EventHandler ChangesCanceled
			{
			add { changesCanceled += value; }
			remove { changesCanceled -= value; }
			}

		/// <summary>
		/// Called on every freshly created filter before defaults are loaded. Note that a chapter
		/// clone below replaces that instance.
		/// </summary>
		protected virtual void InitFilter(BaseObjectLinkColumnFilter filter)
			{
			}

		/// <summary>
		/// Loads the stored filter string from the current user when one exists. If there is none,
		/// or it has no visible fields, it builds a default: a clone of the chapter's Filter or
		/// FilterLinks when FilterType is one of those two classes, otherwise LoadDefaults. With
		/// FilterAutoload off, only captions are refreshed.
		/// </summary>
		public virtual void LoadFilter()
			{
			if (FilterName != "" && FilterAutoload)
				{
				if (filter == null)
					{
					if (User.CurrentUser != null && User.CurrentUser.GetProperty(FilterName) != null)
						{
						filter = Activator.CreateInstance(FilterType) as BaseObjectLinkColumnFilter;

						filter = filter.GetObject(User.CurrentUser.GetProperty(FilterName));
						}
					}

				if (filter == null || filter.VisibleFields.Count == 0)
					{
					filter = Activator.CreateInstance(FilterType) as BaseObjectLinkColumnFilter;
					InitFilter(filter);

					if (FilterObject is ObjectBase)
						{
						BaseChapter chap = (FilterObject as ObjectBase).Chapter as BaseChapter;

						if (FilterType == typeof(ObjectColumnFilter))
							filter = chap.Filter.Clone() as ObjectColumnFilter;
						else if (FilterType == typeof(LinkGridColumnFilter))
							filter = chap.FilterLinks.Clone() as LinkGridColumnFilter;
						else
							filter.LoadDefaults(FilterObject);
						}
					else
						filter.LoadDefaults(FilterObject);
					}
				}

			LoadFilterCaptions();
			}

		/// <summary>
		/// Replaces the captions of row properties with the chapter's template captions. A
		/// two-level property gets "first/second"; if several linked chapters define the second
		/// property, the last one wins. Link properties keep their captions.
		/// </summary>
		public virtual void LoadFilterCaptions()
			{
			ChapterElement ch = FilterChapter;
			if (ch != null && filter != null)
				{
				foreach (Prop prop in filter.VisibleFields)
					{
					if (!prop.LinkProp)
						{
						if (prop.SecondName != "")
							{
							PropertyTemplate p = ch.Properties[prop.FirstName];

							if (p != null)
								{
								foreach (BaseChapter c in p.PropertyChapters)
									{
									PropertyTemplate p1 = (c.IChapter as ChapterElement).Properties[prop.SecondName];
									if (p1 != null)
										prop.Caption = p.Caption + "/" + p1.Caption;
									}
								}
							}
						else
							{
							PropertyTemplate p = ch.Properties[prop.Name];

							if (p != null)
								prop.Caption = p.Caption;
							}
						}
					}
				}
			}

		/// <summary>
		/// Serializes the current filter into the user property named by FilterName. It returns
		/// without saving when the name is empty.
		/// </summary>
		public void SaveFilter()
			{
			string str = FilterName;
			if(str == "")
				return ;

			string SKey = filter.GetString();

			User.CurrentUser.SetProperty(str, SKey);
			}

		bool filterAutoload = true;

		[Browsable(false)]
		public bool FilterAutoload
			{
			get { return filterAutoload; }
			set { filterAutoload = value; }
			}


		/// <summary>
		/// Decides whether CreateColumns adds the fixed chapter image column.
		/// </summary>
		bool createTypeColumn = true;
		public bool CreateTypeColumn
			{
			get { return createTypeColumn; }
			set { createTypeColumn = value; }
			}

		/// <summary>
		/// Decides whether CreateColumns adds the fixed state icon column.
		/// </summary>
		bool createStatusColumn = true;
		public bool CreateStatusColumn
			{
			get { return createStatusColumn; }
			set { createStatusColumn = value; }
			}

		ToolTipController toolTipController;
		protected Dictionary<string, RepositoryItem> repositaryItems = null;

		/// <summary>
		/// Width of the _State column. It only grows as row tags with more icons are cached, and
		/// returns to 24 on ResetTags or UpdateTree.
		/// </summary>
		int statusWidth = 24;


		/// <summary>
		/// The base refreshes only the shared captions, and subclasses extend it to rebuild columns
		/// and data.
		/// </summary>
		public virtual void UpdateTree()
			{
			statusWidth = 24;
			UpdatePropsCaptions();
			}

		/// <summary>
		/// Rebuilds the shared caption map from browsable properties of Row, Coefficient, Document
		/// and FormBase as row props, and of Link as link props. Then every chapter of the active
		/// part is added. The first caption registered for a key wins, because later ones are
		/// skipped.
		/// </summary>
		protected virtual void UpdatePropsCaptions()
			{
			PropCaptions = new Dictionary<string, string>();

			PropertyDescriptorCollection props = TypeDescriptor.GetProperties(typeof(Row));

			foreach (PropertyDescriptor p in props)
				{
				if (p.IsBrowsable)
					{
					Prop prp = new Prop(p.Name, p.DisplayName, false);
					if (!PropCaptions.ContainsKey(prp.ToString()))
						PropCaptions.Add(prp.ToString(), p.DisplayName);
					}
				}

			props = TypeDescriptor.GetProperties(typeof(Link));

			foreach (PropertyDescriptor p in props)
				{
				if (p.IsBrowsable)
					{
					Prop prp = new Prop(p.Name, p.DisplayName, true);
					if (!PropCaptions.ContainsKey(prp.ToString()))
						PropCaptions.Add(prp.ToString(), p.DisplayName);
					}
				}

			props = TypeDescriptor.GetProperties(typeof(Coefficient));

			foreach (PropertyDescriptor p in props)
				{
				if (p.IsBrowsable)
					{
					Prop prp = new Prop(p.Name, p.DisplayName, false);
					if (!PropCaptions.ContainsKey(prp.ToString()))
						PropCaptions.Add(prp.ToString(), p.DisplayName);
					}
				}

			props = TypeDescriptor.GetProperties(typeof(Document));

			foreach (PropertyDescriptor p in props)
				{
				if (p.IsBrowsable)
					{
					Prop prp = new Prop(p.Name, p.DisplayName, false);
					if (!PropCaptions.ContainsKey(prp.ToString()))
						PropCaptions.Add(prp.ToString(), p.DisplayName);
					}
				}

			props = TypeDescriptor.GetProperties(typeof(FormBase));

			foreach (PropertyDescriptor p in props)
				{
				if (p.IsBrowsable)
					{
					Prop prp = new Prop(p.Name, p.DisplayName, false);
					if (!PropCaptions.ContainsKey(prp.ToString()))
						PropCaptions.Add(prp.ToString(), p.DisplayName);
					}
				}

			if (DataSchema.Instance != null && DataSchema.Instance.ActivePart != null)
				GetProps(DataSchema.Instance.ActivePart.Config.AllChapters, false);
			}

		/// <summary>
		/// Walks the chapter tree recursively. Properties of consisted link templates are
		/// registered as link props, and row template properties as row props. With replace, later
		/// captions overwrite earlier ones.
		/// </summary>
		protected void GetProps(BaseChapter chap, bool replace)
			{
			if (chap is ChapterElement)
				{
				foreach (LinkTemplate templ in (chap as ChapterElement).ConsistedChapters)
					{
					foreach (PropertyTemplate prop in templ.Properties)
						{
						Prop prp = new Prop(prop.Name, prop.Caption, true);

						if (replace == false)
							{
							if (!PropCaptions.ContainsKey(prp.ToString()))
								PropCaptions.Add(prp.ToString(), prop.Caption);
							}
						else
							PropCaptions[prp.ToString()] = prop.Caption;
						}
					}

				foreach (PropertyTemplate prop in (chap as ChapterElement).RowTemplate.Properties)
					{
					Prop prp = new Prop(prop.Name, prop.Caption, false);

					if (replace == false)
						{
						if (!PropCaptions.ContainsKey(prp.ToString()))
							PropCaptions.Add(prp.ToString(), prop.Caption);
						}
					else
						PropCaptions[prp.ToString()] = prop.Caption;
					}
				}

			foreach (BaseChapter childchap in chap.Chapters)
				{
				GetProps(childchap, replace);
				}
			}

		/// <summary>
		/// Extra columns that CreateColumns inserts at each ColumnInfo.Index, or at the end when
		/// the index is past the list.
		/// </summary>
		List<ColumnInfo> userColumns = new List<ColumnInfo>();

		public List<ColumnInfo> UserColumns
			{
			get { return userColumns; }
			}

		/// <summary>
		/// Extra Prop columns added after the filter's columns. Their width comes from Prop.Width,
		/// not from saved filter widths.
		/// </summary>
		List<Prop> userProps = new List<Prop>();

		public List<Prop> UserProps
			{
			get { return userProps; }
			}

		/// <summary>
		/// Also turns in-place editing of the whole tree on or off.
		/// </summary>
		bool enableEditing = true;
		public bool EnableEditing
			{
			get { return enableEditing; }
			set
				{
				enableEditing = value;
				OptionsBehavior.Editable = enableEditing;
				}
			}

		/// <summary>
		/// One switch for the auto filter row, filtering and the filter editor. Extended filter
		/// mode is set whichever way it is switched.
		/// </summary>
		bool autoFilter = false;
		public bool AutoFilter
			{
			get { return autoFilter; }
			set
				{
				autoFilter = value;
				OptionsView.ShowAutoFilterRow = autoFilter;
				OptionsBehavior.EnableFiltering = autoFilter;
				OptionsFilter.AllowFilterEditor = autoFilter;
				OptionsFilter.FilterMode = FilterMode.Extended;
				}
			}

		bool lockFilter = false;
		public bool LockFilter
			{
			get { return lockFilter; }
			set { lockFilter = value; }
			}

		public void ShowSearchBox(string searchString)
			{
			}

		/// <summary>
		/// Clearing runs under the lock so it raises no SelectedChanged. The lock is released
		/// before adding, so adding all nodes can report the change. BeginUpdate keeps it to one
		/// repaint.
		/// </summary>
		public virtual void SelectAll()
			{
			LockSelected();
			BeginUpdate();
			try
				{
				Selection.Clear();
				UnLockSelected();
				Selection.Add(AllNodes());
				}
			finally
				{
				EndUpdate();
				}
			}

		public event ValueChangingEventHandler ValueChanging;
		/// <summary>
		/// Raises the specific event first, then the general Changed event.
		/// </summary>
		protected virtual void OnValueChanging(ValueChangingEventArgs e)
			{
			if (ValueChanging != null)
				{
				ValueChanging(this, e);
				}

			if (changed != null)
				changed(this, EventArgs.Empty);
			}

		public event ValueChangedEventHandler ValueChanged;
		/// <summary>
		/// A new link edited in the grid is added to its row's Links if missing. Its id sign
		/// follows the row's mode: while the row is in InChanges mode the id is made negative and
		/// the current user is recorded, otherwise it is made positive. For example, id 7 becomes
		/// -7 in InChanges mode, and -7 becomes 7 otherwise. The events follow.
		/// </summary>
		protected virtual void OnValueChanged(ValueChangedEventArgs e)
			{
			if (e.Object is Link)
				{
				Link lnk = e.Object as Link;
				if (lnk.IsNew && !(lnk.Row as Row).Links.Contains(lnk))
					{
					(lnk.Row as Row).AddLink(lnk);
					}

				if (lnk.IsNew)
					{
					if (lnk.Row.EditMode == EditMode.InChanges)
						{
						lnk.Id = -Math.Abs(lnk.Id);
						lnk.UserId = DatabaseHelper.Connector.CurrentUser.Id;
						}
					else
						lnk.Id = Math.Abs(lnk.Id);
					}
				}

			if (ValueChanged != null)
				{
				ValueChanged(this, e);
				}

			if (changed != null)
				changed(this, EventArgs.Empty);
			}

		/// <summary>
		/// Lets callers raise Changed for edits made outside the grid.
		/// </summary>
		public virtual void OnChanged()
			{
			if (changed != null)
				changed(this, EventArgs.Empty);
			}

		EventHandler changed;
		public event EventHandler Changed
			{
			add { changed += value; }
			remove { changed -= value; }
			}

		public event EventHandler SelectedChanged;
		/// <summary>
		/// Same lock rule as the internal handlers: nothing is raised while a LockSelected section
		/// is open.
		/// </summary>
		protected virtual void OnSelectedChanged(EventArgs e)
			{
			if (!LockedSelected)
				{
				if (SelectedChanged != null)
					SelectedChanged(this, e);
				}
			}

		/// <summary>
		/// A right click on an unselected cell selects only that node, and in single-select mode
		/// also focuses the clicked column. A middle click or Alt+left click on an ObjectBase cell
		/// value opens its card, except for rows whose chapter is a prototype. A plain left click
		/// on a Bool property cell toggles it at once. The base handler always runs last.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
			{
			TreeListHitInfo hit = CalcHitInfo(e.Location);
			if (e.Button == MouseButtons.Right)
				{
				if (hit.HitInfoType == HitInfoType.Cell)
					{
					if (hit.Node.Selected == false)
						{
						// Same lock pattern as SelectAll: clearing is silent, and only the new
						// selection can raise SelectedChanged.
						LockSelected();
						BeginUpdate();
						try
							{
							Selection.Clear();
							UnLockSelected();
							hit.Node.Selected = true;
							if (!Selection.Contains(hit.Node)) Selection.Add(hit.Node);
							}
						finally
							{
							EndUpdate();
							}
						}

					if (MultiSelect == false)
						{
						if (FocusedColumn != hit.Column)
							{
							FocusedColumn = hit.Column;
							}
						}
					}
				}

			if (e.Button == MouseButtons.Middle || (e.Button == MouseButtons.Left && ModifierKeys == Keys.Alt))
				{
				TreeListHitInfo hit1 = CalcHitInfo(e.Location);

				if (hit1.Node != null && hit1.Column != null)
					{
					ObjectBase b = hit1.Node.GetValue(hit1.Column) as ObjectBase;
					if (b != null)
						{
						bool f = true;

						if (b is Row)
							{
							if ((b as Row).ChapterElement.FlagExist(ObjectFlags.ProtoType))
								f = false;
							}

						if (f)
							CardForm.Execute(b, UseCachedObject, true);
						}
					}
				}

			// Ctrl clicks are left out so they keep the grid's multi-select behavior.
			if ((ModifierKeys & Keys.Control) != Keys.Control && (e.Button == MouseButtons.Left))
				{
				TreeListHitInfo hit1 = CalcHitInfo(e.Location);

				if (hit1.HitInfoType == HitInfoType.Cell)
					{
					DBObject obj = GetDataRecordByNode(hit1.Node) as DBObject;
					CellTag ct = GetCellTag(obj, hit1.Column.FieldName);

					if (ct != null)
						{
						if (ct.PropertyDescriptor is PropPropertyDescriptor)
							{
							if ((ct.PropertyDescriptor as PropPropertyDescriptor).PropertyTemplate.Type == PropertyType.Bool)
								{
								FocusedNode = hit1.Node;
								FocusedColumn = hit1.Column;
								// The editor must be open before it can be toggled. The toggle
								// then posts through checkEdit_EditValueChanged.
								ShowEditor();

								CheckEdit editor = ActiveEditor as CheckEdit;
								if (editor != null)
									{
									editor.Toggle();
									}
								}
							}
						}
					}
				}
			base.OnMouseDown(e);
			}

		/// <summary>
		/// Kept in step with the grid's own multi-select option.
		/// </summary>
		bool multiSelect = false;
		public bool MultiSelect
			{
			get { return multiSelect; }
			set
				{
				multiSelect = value;
				OptionsSelection.MultiSelect = multiSelect;
				}
			}

		/// <summary>
		/// Passed to card forms and to the property grid editors.
		/// </summary>
		bool showCachedCard = false;
		public bool UseCachedObject
			{
			get { return showCachedCard; }
			set { showCachedCard = value; }
			}

		/// <summary>
		/// Read by CompareNodeValues for its SortChapters setting and by CreateColumns to give the
		/// matching column its initial sort order.
		/// </summary>
		IComparer<DBObject> comparer;
		public IComparer<DBObject> Comparer
			{
			get { return comparer; }
			set { comparer = value; }
			}

		public override void Refresh()
			{
			base.Refresh();
			}

		/// <summary>
		/// Link nodes contribute their child row and ObjectBase nodes contribute themselves. Other
		/// records are skipped.
		/// </summary>
		public ObjectBaseList GetAllObjects()
			{
			ObjectBaseList result = new ObjectBaseList();

			List<object> objs = GetObjects(AllNodes());

			foreach (object o in objs)
				{
				if (o is BaseLink)
					result.Add((o as BaseLink).ChildRow);

				if (o is ObjectBase)
					result.Add(o as ObjectBase);
				}

			return result;
			}

		/// <summary>
		/// Saves the GUID paths of the selected nodes and of expanded nodes that have no expanded
		/// child. The deepest path is enough, because restoring it expands every ancestor. The tag
		/// cache is then cleared so every cell is resolved again. Paths are restored in finally,
		/// under the lock, so the reload raises no selection events.
		/// </summary>
		public virtual void RefreshData()
			{
			List<string> selectedPath = new List<string>();
			List<string> expandedPath = new List<string>();

			foreach (TreeListNode node in Selection)
				{
				string path = GetSelectionPath(node);
				selectedPath.Add(path);
				}

			foreach (TreeListNode node in AllNodes())
				{
				if (node.Expanded)
					{
					bool flag = true ;
					foreach(TreeListNode subNode in node.Nodes)
						{
						if(subNode.Expanded)
							{
							flag = false;
							break ;
							}
						}

					if (flag)
						{
						string path = GetSelectionPath(node);
						expandedPath.Add(path);
						}
					}
				}

			BeginUpdate();
			LockSelected();
			try
				{
				ResetTags();

				RefreshDataSource();
				}
			finally
				{
				foreach (string path in selectedPath)
					{
					RestoreSelection(path);
					}
				foreach (string path in expandedPath)
					{
					RestoreExpand(path);
					}

				UnLockSelected();
				EndUpdate();
				}
			}

		protected void RestoreSelection(string s)
			{
			string[] pathparts = s.Split(new Char[] { '/' });

			RestoreSelection(null, pathparts, false);
			}

		/// <summary>
		/// The path segment used is the one at this depth (parent level plus one). A node matches
		/// by link id, or by child row id for ChildRoot links, by LinkTemplate ChildChapterId, or
		/// by ObjectBase ObjectId. The last segment expands its ancestors and is selected; earlier
		/// segments are expanded and searched further. Only the first match at each level is
		/// followed, and a non-GUID segment ends the walk.
		/// </summary>
		protected void RestoreSelection(TreeListNode parentNode, string[] path, bool select)
			{
			int c = parentNode != null ? parentNode.Level + 1 : 0;

			string index = path[c];
			if (!GuidHelper.IsGuid(index))
				return;
			Guid gindex = new Guid(index);

			TreeListNodes childs = Nodes;
			if (parentNode != null) childs = parentNode.Nodes;
			foreach (TreeListNode node in childs)
				{
				object obj = GetDataRecordByNode(node);

				bool flag = false;
				if (obj is Link)
					{
					Link lnk = (obj as Link);
					if(lnk.FlagExist(LinkFlags.ChildRoot) == false)
						{
						flag |= obj is Link && (obj as Link).ObjectId == gindex;
						}
					else
						{
						flag |= obj is Link && (obj as Link).ChildRow.ObjectId == gindex;
						}
					}

				flag |= obj is LinkTemplate && (obj as LinkTemplate).ChildChapterId == gindex;
				flag |= obj is ObjectBase && (obj as ObjectBase).ObjectId == gindex;

				if (flag)
					{
					if (c == path.Length - 1)
						{
						ExpandToNode(node);
						node.Selected = true;
						if (!Selection.Contains(node)) Selection.Add(node);
						}
					else
						{
						node.Expanded = true;
						RestoreSelection(node, path, select);
						}

					break;
					}
				}
			}

		protected void RestoreExpand(string s)
			{
			string[] pathparts = s.Split(new Char[] { '/' });
			foreach (string path in pathparts)
				{
				RestoreExpand(null, pathparts);
				}
			}

		/// <summary>
		/// Matches nodes exactly as RestoreSelection does, and at the last segment expands the
		/// ancestors and the node itself, without selecting it.
		/// </summary>
		protected void RestoreExpand(TreeListNode parentNode, string[] path)
			{
			int c = parentNode != null ? parentNode.Level + 1 : 0;

			string index = path[c];
			if (!GuidHelper.IsGuid(index))
				return;

			Guid gindex = new Guid(index);

			TreeListNodes childs = Nodes;
			if (parentNode != null) childs = parentNode.Nodes;
			foreach (TreeListNode node in childs)
				{
				object obj = GetDataRecordByNode(node);

				bool flag = false;

				if (obj is Link)
					{
					Link lnk = obj as Link;
					flag |= (lnk.FlagExist(LinkFlags.ChildRoot) && lnk.ChildRow != null ? lnk.ChildRow.ObjectId : lnk.ObjectId) == gindex;
					}
				flag |= obj is LinkTemplate && (obj as LinkTemplate).ChildChapterId == gindex;
				flag |= obj is ObjectBase && (obj as ObjectBase).ObjectId == gindex;

				if (flag)
					{
					if (c == path.Length - 1)
						{
						ExpandToNode(node);
						node.Expanded = true;
						}
					else
						RestoreExpand(node, path);

					break;
					}
				}
			}

		/// <summary>
		/// Builds the path from the node up to its root and removes the leading slash. For example,
		/// root A with child B gives "A/B".
		/// </summary>
		protected string GetSelectionPath(TreeListNode node)
			{
			StringBuilder sb = new StringBuilder();

			GetSelectionPath(node, sb);

			if (sb.Length > 0)
				sb.Remove(0, 1);

			return sb.ToString();
			}

		/// <summary>
		/// Path segment for one record: the child row id for ChildRoot links that have a child row,
		/// the link id for other links, ChildChapterId for link templates, and ObjectId for
		/// objects. Anything else gives an empty segment, which RestoreSelection treats as the end
		/// of the path.
		/// </summary>
		protected string GetSelectionPath(object value)
			{
			if (value is Link)
				{
				Link lnk = value as Link;
				if (lnk.FlagExist(LinkFlags.ChildRoot) && (value as Link).ChildRow != null)
					{
					return (value as Link).ChildRow.ObjectId.ToString();
					}
				else
					return (value as Link).ObjectId.ToString();
				}

			else if (value is LinkTemplate)
				return (value as LinkTemplate).ChildChapterId.ToString();
			else if (value is ObjectBase)
				return (value as ObjectBase).ObjectId.ToString();
			else
				return "";
			}

		/// <summary>
		/// Joins segments with "/" and no leading slash, in the format RestoreSelection splits.
		/// </summary>
		protected string GetSelectionPath(List<object> values)
			{
			StringBuilder sb = new StringBuilder();

			for (int i = 0; i < values.Count; i++)
				{
				object value = values[i];
				sb.Append(GetSelectionPath(value));
				if (i != values.Count - 1)
					sb.Append("/");
				}

			return sb.ToString();
			}

		/// <summary>
		/// Recurses toward the root and prepends "/segment" at each level, so the result starts
		/// with a slash.
		/// </summary>
		protected void GetSelectionPath(TreeListNode node, StringBuilder sb)
			{
			if (node == null) return;

			object obj = GetDataRecordByNode(node);

			string v = GetSelectionPath(obj);

			sb.Insert(0, v);
			sb.Insert(0, "/");

			GetSelectionPath(node.ParentNode, sb);
			}

		/// <summary>
		/// Rebuilds all bands and columns in this order: optional image and state columns fixed on
		/// the left, then the filter's visible fields, then UserProps, then user columns inserted
		/// at their index. If any Prop is a group, bands are used: each group Prop opens a band,
		/// later columns go into the most recent band, and columns before the first group get a
		/// band without a caption.
		/// </summary>
		protected virtual void CreateColumns(bool createTypeColumn, bool createStatusColumn, BaseObjectLinkColumnFilter filter, IComparer<DBObject> comparer, List<ColumnInfo> userColumns)
			{
			Bands.Clear();
			Columns.Clear();

			List<TreeListColumn> col = new List<TreeListColumn>();

			#region First
			if (createTypeColumn)
				{
				TreeListColumn colObjects = new TreeListColumn();
				colObjects.Width = 24;
				colObjects.MinWidth = 24;
				colObjects.Name = "_RowImage";
				colObjects.FieldName = "_RowImage";
				colObjects.Caption = " ";
				colObjects.OptionsColumn.AllowSize = false;
				colObjects.OptionsColumn.FixedWidth = true;
				colObjects.ColumnEdit = new RepositoryItemPictureEdit();
				colObjects.Fixed = FixedStyle.Left;
				colObjects.OptionsColumn.AllowSort = false;
				colObjects.OptionsColumn.AllowEdit = false;
				colObjects.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;

				col.Add(colObjects);
				}

			if (createStatusColumn)
				{
				TreeListColumn colState = new TreeListColumn();
				colState.Width = statusWidth;
				colState.Name = "_State";
				colState.FieldName = "_State";
				colState.Caption = " ";
				colState.OptionsColumn.AllowSize = false;
				colState.OptionsColumn.FixedWidth = true;
				colState.OptionsColumn.AllowEdit = false;
				RepositoryItemPictureEdit label = new RepositoryItemPictureEdit();
				colState.ColumnEdit = label;
				colState.Fixed = FixedStyle.Left;

				colState.OptionsColumn.AllowSort = false;
				colState.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
				col.Add(colState);
				}
			#endregion

			if (filter != null)
				{
				// Without a comparer, the chapter's sort settings supply a local one that only
				// sets the initial column sort. The Comparer property is not changed.
				if (FilterObject is ObjectBase && comparer == null)
					{
					BaseChapter chap = (FilterObject as ObjectBase).Chapter.IChapter;

					if (chap.SortName != string.Empty && chap.SortName != null)
						comparer = new ObjectsGridViewComparer(chap.Direction, chap.SortName, true);
					}

				Prop contextColumn = null;

				foreach (Prop prop in filter.VisibleFields)
					{
					string key = prop.ToString();

					// Shared captions only fill an empty caption. Names are used as a last resort.
					if (PropCaptions.ContainsKey(key))
						{
						if (prop.Caption == string.Empty)
							prop.Caption = PropCaptions[key];
						}

					TreeListColumn column = new TreeListColumn();
					column.Name = prop.Name;
					column.FieldName = prop.Key;
					column.Tag = prop;
					column.Caption = prop.Caption;
					column.OptionsColumn.AllowSort = true;
					// Custom sort mode routes every comparison through CompareNodeValues.
					column.SortMode = DevExpress.XtraGrid.ColumnSortMode.Custom;

					if(prop.Frozen != FrozenType.None)
						column.Fixed = (FixedStyle)prop.Frozen;

					if (prop.Caption == string.Empty)
						{
						column.Caption = column.Name;
						}

					column.OptionsFilter.AutoFilterCondition = DevExpress.XtraTreeList.Columns.AutoFilterCondition.Contains;

					// For Row filter objects, link, chapter and value properties filter on the
					// shown text rather than the raw value.
					if (FilterObject is Row)
						{
						PropertyTemplate p = (FilterObject as Row).ChapterElement.Properties[prop.Name];

						if (p != null)
							{
							switch (p.Type)
								{
								case PropertyType.Link:
								case PropertyType.BaseChapter:
								case PropertyType.Value:
									column.FilterMode = DevExpress.XtraGrid.ColumnFilterMode.DisplayText;
									break;
								}
							}
						}

					// A saved width above 1 is used as a fixed width. A saved width of 1 or less
					// is cast to int and leaves the column resizable. A column with no saved width
					// gets DefaultColumnWidth, fixed.
					if (filter.ColumnsWidths.ContainsKey(key))
						{
						double w = filter.ColumnsWidths[key];
						if (w > 1)
							{
							column.Width = (int)w;
							column.OptionsColumn.FixedWidth = true;
							}
						else
							{
							column.OptionsColumn.FixedWidth = false;
							column.Width = (int)w;
							}
						}
					else
						{
						column.OptionsColumn.FixedWidth = true;
						column.Width = DefaultColumnWidth;
						}

					col.Add(column);
					}
				}

			foreach (Prop prop in UserProps)
				{
				string key = prop.ToString();

				if (PropCaptions.ContainsKey(key))
					{
					if (prop.Caption == string.Empty)
						prop.Caption = PropCaptions[key];
					}

				TreeListColumn column = new TreeListColumn();
				column.Name = prop.Name;
				column.FieldName = prop.Key;
				column.Tag = prop;
				column.Caption = prop.Caption;
				column.OptionsColumn.AllowSort = true;

				if (prop.Frozen != FrozenType.None)
					column.Fixed = (FixedStyle)prop.Frozen;

				if (prop.Caption == string.Empty)
					{
					column.Caption = column.Name;
					}

				column.OptionsFilter.AutoFilterCondition = DevExpress.XtraTreeList.Columns.AutoFilterCondition.Contains;

				double w = prop.Width;
				if (w > 1)
					{
					column.Width = (int)w;
					column.OptionsColumn.FixedWidth = true;
					}
				else
					{
					column.OptionsColumn.FixedWidth = false;
					column.Width = (int)w;
					}

				col.Add(column);
				}

			if (userColumns != null)
				{
				foreach (ColumnInfo info in userColumns)
					{
					// The index is clamped to the current count. For example, with 5 columns so
					// far, Index 9 inserts at 5.
					int index = col.Count;

					if (info.Column is TreeListColumn)
						{
						TreeListColumn column = info.Column as TreeListColumn;
						if (info.Index < index) index = info.Index;

						col.Insert(index, column);
						}
					}
				}

			bool fixedWidth = true;
			TreeListBand band = null;
			bool flag = false;

			// First pass only finds out whether any group Prop exists, so the leading columns know
			// they need a band.
			for (int i = 0; i < col.Count; i++)
				{
				TreeListColumn column = col[i];
				Prop prop = column.Tag as Prop;

				if (prop != null)
					{
					if (prop.IsGroup)
						{
						flag = true;

						break;
						}
					}
				}
			for (int i = 0; i < col.Count; i++)
				{
				TreeListColumn column = col[i];
				Prop prop = column.Tag as Prop;

				// A group Prop does not become a column. It becomes a band header that takes the
				// entry's caption, visibility, width and fixed side, and turns on band mode with
				// multi-row headers.
				if (prop != null && prop.IsGroup)
					{
					OptionsView.ShowBandsMode = DefaultBoolean.True;
					OptionsBehavior.AutoNodeHeight = false;


					OptionsView.AllowHtmlDrawHeaders = true;
					OptionsView.AllowBandColumnsMultiRow = true;

					TreeListBand newBand = Bands.Add();
					newBand.Caption = prop.Caption;
					newBand.Visible = prop.Visible;
					newBand.Name = prop.Name;
					newBand.Width = column.Width;
					newBand.OptionsBand.FixedWidth = column.OptionsColumn.FixedWidth;
					newBand.Fixed = column.Fixed;

					band = newBand;

					if (!column.OptionsColumn.FixedWidth)
						{
						fixedWidth = false;
						}

					if (prop.Frozen != FrozenType.None)
						newBand.Fixed = (FixedStyle)prop.Frozen;
					}
				else
					{
					// In cell-select mode, focused cell and row highlighting are switched off and
					// selection is shown through the indicator.
					if (OptionsSelection.MultiSelectMode == TreeListMultiSelectMode.CellSelect)
						{
						OptionsSelection.EnableAppearanceFocusedCell = false;
						OptionsSelection.EnableAppearanceFocusedRow = false;
						OptionsSelection.UseIndicatorForSelection = true;
						}

					// Columns that come before the first group get a band without a caption, so
					// every column sits in a band once band mode is on.
					if (flag && band == null)
						{
						TreeListBand newBand = Bands.Add();
						newBand.Caption = "";

						newBand.Name = column.Name;
						newBand.Width = column.Width;
						newBand.OptionsBand.FixedWidth = column.OptionsColumn.FixedWidth;
						newBand.Fixed = column.Fixed;

						band = newBand;
						}

					if (band != null)
						{
						band.Columns.Add(column);
						}
					else
						Columns.AddRange(new TreeListColumn[] { column });

					if (!column.OptionsColumn.FixedWidth)
						{
						fixedWidth = false;
						}

					// AutoWidth is decided at the last entry: on when any column so far is not
					// fixed width. It is set only when that entry is an ordinary column.
					if (i == col.Count - 1)
						{
						OptionsView.AutoWidth = !fixedWidth;
						}

					column.Visible = true;
					column.UnboundType = DevExpress.XtraTreeList.Data.UnboundColumnType.Bound;

					ObjectsGridViewComparer c = comparer as ObjectsGridViewComparer;
					// A column whose Name matches the comparer's column takes its direction as the
					// initial sort order.
					if (c != null && column.Name == c.ColumnName)
						{
						if (c.Direction == ListSortDirection.Ascending)
							column.SortOrder = SortOrder.Ascending;
						else
							column.SortOrder = SortOrder.Descending;
						}
					}
				}
			}

		/// <summary>
		/// Cached cells depend on the columns, so tags are cleared before rebuilding. The lock
		/// stops width and selection events raised during the rebuild from saving the filter or
		/// raising SelectedChanged.
		/// </summary>
		protected void CreateTreeColumns()
			{
			LockSelected();
			ResetTags();
			try
				{
				CreateColumns(createTypeColumn, createStatusColumn, Filter, Comparer, UserColumns);
				}
			finally
				{
				UnLockSelected();
				}
			}

		/// <summary>
		/// Node iterator that collects nodes whose record, or whose link child row, is in the given
		/// list.
		/// </summary>
		class TreeListOperationFindNodeByObjects : TreeListOperation
			{
			public const String ProductIDColumnName = "ProductID";
			public const String CountryIDColumnName = "CountryID";

			object productIDCore;
			object countryIDCore;
			bool isNullCore = false;

			List<TreeListNode> nodesCore = new List<TreeListNode>();
			List<object> objects = new List<object>();

			public TreeListOperationFindNodeByObjects(object[] objs)
				{
				objects.AddRange(objs);
				}

			/// <summary>
			/// A node is added once for its own record and again if its link's child row is also in
			/// the list.
			/// </summary>
			public override void Execute(TreeListNode node)
				{
				object obj = node.TreeList.GetDataRecordByNode(node);

				if (objects.Contains(obj))
					{
					nodesCore.Add(node);
					}

				if (obj is BaseLink)
					{
					if (objects.Contains((obj as BaseLink).ChildRow))
						{
						nodesCore.Add(node);
						}
					}
				}

			List<TreeListNode> nodesExpanded = new List<TreeListNode>();
			public override void FinalizeOperation()
				{
				base.FinalizeOperation();
				}

			public override bool NeedsVisitChildren(TreeListNode node)
				{
				return true;
				}

			protected bool IsNull
				{
				get { return isNullCore; }
				}

			/// <summary>
			/// Stops once the number of collected nodes equals the number of objects, so the walk
			/// ends early when every object has been found once.
			/// </summary>
			public override bool CanContinueIteration(TreeListNode node)
				{
				return nodesCore.Count != objects.Count;
				}

			public override bool NeedsFullIteration
				{
				get { return true; }
				}

			public List<TreeListNode> Nodes
				{
				get { return nodesCore; }
				}
			}

		/// <summary>
		/// Node iterator that collects nodes whose Checked state equals the flag given to the
		/// constructor.
		/// </summary>
		class TreeListOperationFindCheckedNodes : TreeListOperation
			{
			public const String ProductIDColumnName = "ProductID";
			public const String CountryIDColumnName = "CountryID";

			object productIDCore;
			object countryIDCore;
			bool isNullCore = false;

			List<TreeListNode> nodesCore = new List<TreeListNode>();

			bool isCheck = true;
			public TreeListOperationFindCheckedNodes(bool check)
				{
				isCheck = check;
				}

			public override void Execute(TreeListNode node)
				{
				if (node.Checked == isCheck)
					{
					nodesCore.Add(node);
					}
				}


			protected bool IsNull
				{
				get { return isNullCore; }
				}

			public override bool CanContinueIteration(TreeListNode node)
				{
				return true ;
				}

			public override bool NeedsFullIteration
				{
				get { return true; }
				}

			public List<TreeListNode> Nodes
				{
				get { return nodesCore; }
				}
			}

		/// <summary>
		/// Node iterator that collects every node it is asked to visit.
		/// </summary>
		class TreeListOperationFindAllNodes : TreeListOperation
			{
			object productIDCore;
			object countryIDCore;
			bool isNullCore = false;

			List<TreeListNode> nodesCore = new List<TreeListNode>();

			bool isCheck = true;
			public TreeListOperationFindAllNodes(bool check)
				{
				isCheck = check;
				}

			public override void Execute(TreeListNode node)
				{
				nodesCore.Add(node);
				}


			protected bool IsNull
				{
				get { return isNullCore; }
				}

			public override bool CanContinueIteration(TreeListNode node)
				{
				return true;
				}

			public override bool NeedsFullIteration
				{
				get { return true; }
				}

			public List<TreeListNode> Nodes
				{
				get { return nodesCore; }
				}
			}

		/// <summary>
		/// A counter rather than a flag, so nested lock sections only unlock when the outermost one
		/// ends.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public virtual bool LockedSelected { get { return lockSelected > 0; } }

		int lockSelected = 0;

		public void LockSelected()
			{
			lockSelected++;
			}

		/// <summary>
		/// Never goes below zero, so an extra unlock does no harm.
		/// </summary>
		public void UnLockSelected()
			{
			if (lockSelected > 0)
				lockSelected--;
			}

		/// <summary>
		/// Cache of resolved rows keyed by ObjectId. Nodes showing the same object share one tag,
		/// while a link and its child row have separate entries.
		/// </summary>
		protected Dictionary<Guid, RowTag> RowTags = new Dictionary<Guid, RowTag>() ;

		/// <summary>
		/// Метод сбрасывает теги для всех ячеек отображаемых объектов
		/// </summary>
		public void ResetTags()
			{
			statusWidth = 24 ; 
			RowTags.Clear(); 
			}

		/// <summary>
		/// Drops the object's cached tag and repaints each node that shows it directly or as a link
		/// child row, so its cells are resolved again.
		/// </summary>
		public void RefreshRow(DBObject obj)
			{
			bool flag = false;

			if (RowTags.ContainsKey(obj.ObjectId))
				{
				flag = RowTags[obj.ObjectId].CheckedState;
				RowTags.Remove(obj.ObjectId);
				}

			List<TreeListNode> nodes = GetNodes(new object[] { obj });

			foreach (TreeListNode node in nodes)
				{
				RefreshNode(node);
				}
			}

		/// <summary>
		/// Returns null for a null object or one whose cells have not been read yet; it never
		/// creates a tag.
		/// </summary>
		protected RowTag GetRowTag(DBObject obj)
			{
			if (obj == null) 
				return null;

			if (RowTags.ContainsKey(obj.ObjectId))
				return RowTags[obj.ObjectId];

			return null;
			}

		/// <summary>
		/// Создать даннные ячейки
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		protected RowTag CreateRowTag(DBObject obj)
			{
			RowTag rf = GetAllRowTag(obj);
			RowTags[obj.ObjectId] = rf ;
			int width = rf.StateImageWidth ;

			if (statusWidth < width)
				statusWidth = width + 4;

			return rf;
			}

		/// <summary>
		/// Gathers the state sub-tags, grows statusWidth to StateImageSize per icon plus 4, and
		/// lets handlers or the main form script adjust the new tag. For example, 3 icons at size
		/// 16 need 52.
		/// </summary>
		protected virtual RowTag GetAllRowTag(DBObject obj) 
			{
			Dictionary<string, SubRowTag> images = GetRowTags(obj);

			if (images.Count > 0)
				{
				if (statusWidth < RowTag.StateImageSize * images.Count)
					statusWidth = RowTag.StateImageSize * images.Count + 4;
				}
			RowTag rf = new RowTag(images ,obj) ;

			OnGetAllRowTagEvent(new CellTagEventArgs(obj, rf, null));

			return rf;
			}

		public event CellTagEventHandler GetAllRowTagEvent;
		/// <summary>
		/// Subscribers take priority. Without any, the main form script is called late-bound, and
		/// any failure, including a script without that method, is silently ignored.
		/// </summary>
		protected virtual void OnGetAllRowTagEvent(CellTagEventArgs e)
			{
			if (GetAllRowTagEvent != null)
				{
				GetAllRowTagEvent(this, e);
				}
			else
				{
				try
					{
					dynamic script = FormManager.Instance.MainFormScript;
					if (script != null)
						script.OnGetAllRowTagEvent(this, e);
					}
				catch
					{
					}
				}

			}

		public event CellTagEventHandler GetCellTagEvent;
		/// <summary>
		/// Raised on every successful GetCellTag call, which covers styling, tooltips, display text
		/// and editing. Handlers therefore run often and see the cached instance.
		/// </summary>
		protected virtual void OnGetCellTagEvent(CellTagEventArgs e)
			{
			if (GetCellTagEvent != null)
				{
				GetCellTagEvent(this, e);
				}
			else
				{
				try
					{
					dynamic script = FormManager.Instance.MainFormScript;
					if (script != null)
						script.OnGetCellTagEvent(this, e);
					}
				catch
					{
					}
				}
			}

		/// <summary>
		/// Reads only from the cache. A missing row tag or cell tag returns null and raises no
		/// event.
		/// </summary>
		protected CellTag GetCellTag(DBObject obj, string cellName)
			{
			RowTag rowFlag = GetRowTag(obj);
			if (rowFlag != null)
				{
				CellTag cellTag = rowFlag.GetCellTag(cellName) ;

				if (cellTag != null)
					OnGetCellTagEvent(new CellTagEventArgs(obj, rowFlag, cellTag));

				return cellTag;
				}
			else
				return null ;
			}

		/// <summary>
		/// Only links get state icons; other records return an empty set. Link flags are added
		/// first, and child row flags are then merged into them under the same keys by appending
		/// text, so Dictionary.Add never meets a key twice. Rows not found in import drop
		/// ImportChanged and show ImportNew, and ImportChanged hides Imported.
		/// </summary>
		protected virtual Dictionary<string, SubRowTag> GetRowTags(DBObject obj)
			{
			Dictionary<string, SubRowTag> dict = new Dictionary<string, SubRowTag>();
			BaseLink link = obj as BaseLink;

			if (link != null)
				{
				if (link.IsActiveSubstitute)
					{
					if (link.IsMainSubstitute)
						{
						dict.Add("ActiveMainSubstitute", new SubRowTag(IxsafenIcons.ActiveMainSubstitute , "Основной активный заменитель"));
						}
					else
						{
						dict.Add("ActiveNonMainSubstitute", new SubRowTag(IxsafenIcons.ActiveNonMainSubstitute, "Неосновной активный заменитель"));
						}
					}
				else
					{
					if (link.IsMainSubstitute)
						{
						dict.Add("MainSubstitute", new SubRowTag(IxsafenIcons.MainSubstitute, "Основной заменитель"));
						}
					}

				if (link.FlagExist(LinkFlags.Imported))
					{
					dict.Add("Imported", new SubRowTag(IxsafenIcons.Imported, "Импортирована связь"));
					}

				if (link.FlagExist(LinkFlags.HasPrototype))
					{
					dict.Add("HasPrototype", new SubRowTag(IxsafenIcons.HasPrototype, "Связь создана по прототипу"));
					}

				if (link.FlagExist(LinkFlags.ImportChanged))
					{
					dict.Add("ImportChanged", new SubRowTag(IxsafenIcons.ImportChanged, "Связь изменена"));
					}

				if (link.FlagExist(LinkFlags.MarkDeleted))
					{
					dict.Add("MarkDeleted", new SubRowTag(IxsafenIcons.MarkDeleted, "Связь помечена на удаление"));
					}

				if (link is Link && (link as Link).RealRow != null)
					dict.Add("HaveParent", new SubRowTag(IxsafenIcons.HaveParent, "Родительская связь"));

				if (link.ReplacedId != Guid.Empty)
					dict.Add("Replaced", new SubRowTag(IxsafenIcons.Replaced, "Заменен"));

				ObjectBase row = link.ChildRow;
				if (row != null)
					{
					string text = "";

					if (row.Version == VersionType.Base)
						{
						dict.Add("BaseVersion", new SubRowTag(IxsafenIcons.BaseVersion, "Базовая версия"));
						}

					if (row.Version == VersionType.Clone)
						{
						dict.Add("CloneVersion", new SubRowTag(IxsafenIcons.CloneVersion, "Копия"));
						}

					// Locked holds the locking user's id. The tooltip names that user when found
					// among all users.
					if (row.Locked != 0)
						{
						text = "Заблокирован";
						User user = DataSchema.Instance.AllUsers.FindById(row.Locked) as User;
						if (user != null)
							text += " пользователем " + user.Caption;
						dict.Add("Locked", new SubRowTag(IxsafenIcons.Locked, text));
						}

					if (row.ParentObjId != 0)
						{
						dict.Add("HaveParentObject", new SubRowTag(IxsafenIcons.HaveParentObject, "Принадлежит объекту"));
						}

					if (row.FlagExist(ObjectFlags.IsFixed))
						{
						dict.Add("Fixed", new SubRowTag(IxsafenIcons.Fixed, "Зафиксирован"));
						}

					// The row's delete mark is shown only when the link has no delete mark of its
					// own, which also avoids adding the same key twice.
					if (row.FlagExist(ObjectFlags.MarkDeleted) && !link.FlagExist(LinkFlags.MarkDeleted))
						dict.Add("MarkDeleted", new SubRowTag(IxsafenIcons.MarkDeleted, "Объект помечен на удаление"));

					if (row is Row)
						{
						ChapterElement ce = (row as Row).ChapterElement;

						if (ce.Properties["Status"] != null)
							{
							Guid status = (row as IElementWithProperties).GetLinkValue("Status");

							// The status icon comes from the status chapter of the active part and
							// is keyed by status name, so each status gets its own entry.
							StatusRow r = (Part.ActivePart.FindChapter(GuidHelper.Status) as StatusChapter).GetStatusRow(status);

							if (r != null && r.StatusImage is Image)
								dict.Add("Status" + r.Name, new SubRowTag(r.StatusImage as Image, r.Caption));
							}
						}

					bool flag = false;

					if (row.FlagExist(ObjectFlags.NotFoundInImport))
						{
						if (dict.ContainsKey("ImportChanged"))
							dict.Remove("ImportChanged");

						if (dict.ContainsKey("ImportNew"))
							{
							dict["ImportNew"].StateText += " Объект создан" ;
							
							dict["ImportNew"].StateImage = IxsafenIcons.ImportNew;
							}
						else
							dict.Add("ImportNew", new SubRowTag( IxsafenIcons.ImportNew, "Объект создан"));
						}
					else
						{
						if (row.FlagExist(ObjectFlags.ImportChanged))
							{
							if (dict.ContainsKey("ImportChanged"))
								{
								dict["ImportChanged"].StateText += " Объект изменен";
								}
							else
								dict.Add("ImportChanged", new SubRowTag(IxsafenIcons.ImportChanged, "Объект изменен"));
							}
						}

					if (row.FlagExist(ObjectFlags.Imported))
						{
						if (dict.ContainsKey("Imported"))
							{
							dict["Imported"].StateText += " Импортирован объект";
							}
						else
							dict.Add("Imported", new SubRowTag(IxsafenIcons.Imported, "Импортирован объект"));
						}

					if (row.FlagExist(ObjectFlags.HasPrototype))
						{
						if (dict.ContainsKey("HasPrototype"))
							{
							dict["HasPrototype"].StateText += " Объект создан по прототипу";
							}
						else
							dict.Add("HasPrototype", new SubRowTag(IxsafenIcons.HasPrototype, "Объект создан по прототипу"));
						}

					// When both are present, only the changed marker stays.
					if (dict.ContainsKey("ImportChanged") && dict.ContainsKey("Imported"))
						dict.Remove("Imported");
					}
				}

			return dict;
			}

		protected override void OnPaint(PaintEventArgs e)
			{
			base.OnPaint(e);
			}

		/// <summary>
		/// Deepest level among visible nodes. Hidden nodes are skipped together with their whole
		/// subtree.
		/// </summary>
		private void GetMaxLevel(TreeListNode node, ref int value)
			{
			if (!node.Visible)
				return;
			if (node.Level > value)
				value = node.Level;
			foreach (TreeListNode n in node.Nodes)
				{
				GetMaxLevel(n, ref value);
				}
			}

		/// <summary>
		/// Sizes the first column for indentation: 18 per level of the deepest visible node, plus
		/// 40, plus 16 when check boxes are shown. For example, depth 2 with check boxes gives 92.
		/// An empty tree has depth -1, giving 22.
		/// </summary>
		protected void SetColWidth()
			{
			int max = -1;
			foreach (TreeListNode node in Nodes)
				{
				int l = -1;
				GetMaxLevel(node, ref l);
				if (l > max) { max = l; }
				}

			int w = 18, bw = 40, cw = 0;
			if (OptionsView.ShowCheckBoxes)
				cw = 16;
			int width = max * w + bw + cw;
			if (Columns.Count > 0)
				if (Columns[0].Width != width)
					Columns[0].Width = width;
			}

		/// <summary>
		/// For a link node this is the child row; otherwise the record as ObjectBase, or null.
		/// </summary>
		public ObjectBase GetRow(TreeListNode node)
			{
			DBObject obj = GetDataRecordByNode(node) as DBObject;
			if (obj is Link)
				{
				return (obj as Link).ChildRow;
				}
			else
				return obj as ObjectBase;
			}

		/// <summary>
		/// Selected records in selection order, without duplicates. Assigning through this property
		/// holds the lock for the whole call, so SetSelection's own SelectedChanged is suppressed
		/// there.
		/// </summary>
		public object[] SelectedObjects
			{
			get
				{
				List<object> result = new List<object>();
				foreach (TreeListNode node in Selection)
					{
					object obj = GetDataRecordByNode(node);

					if (obj != null && !result.Contains(obj))
						{
						result.Add(obj);
						}
					}
				return result.ToArray();
				}
			set
				{
				LockSelected();
				try
					{
					SetSelection(value);
					}
				finally
					{
					UnLockSelected();
					}
				}
			}

		/// <summary>
		/// Expands ancestors from the root downward, so each node is expanded only after its
		/// parent.
		/// </summary>
		public void ExpandToNode(TreeListNode node)
			{
			List<TreeListNode> nodes = new List<TreeListNode>();
			TreeListNode parentNode = node.ParentNode;
			while (parentNode != null)
				{
				nodes.Insert(0, parentNode);
				parentNode = parentNode.ParentNode;
				}

			foreach (TreeListNode n in nodes)
				{
				n.Expanded = true;
				}
			}

		/// <summary>
		/// Searches the data model from DataSource through GetChildNodes, not the built nodes, and
		/// returns the records from the top level down to the match without DataSource itself. A
		/// record matches when it equals the value or is a link to it, and returns null when
		/// nothing matches.
		/// </summary>
		protected List<object> FindNode(object val)
			{
			return FindNode(DataSource, val);
			}

		private List<object> FindNode(object node, object val)
			{
			List<object> result = null;
			if (node == null)
				return null;

			IList childs = GetChildNodes(node);

			bool f = false;
			if (node.Equals(val))
				{
				f = true;
				}

			if (node is Link)
				{
				if (val.Equals((node as Link).ChildRow))
					{
					f = true;
					}
				}

			if (f)
				{
				result = new List<object>();
				result.Add(node);
				}
			else
				{
				if (childs != null)
					{
					foreach (object child1 in childs)
						{
						List<object> chres = FindNode(child1, val);
						if (chres != null)
							{
							result = new List<object>();
							// When several children contain a match, the result is rebuilt for
							// each one, so the last branch found is returned.
							if (!node.Equals(DataSource))
								result.Add(node);
							result.AddRange(chres);
							}
						}
					}
				}

			return result;
			}

		/// <summary>
		/// For each non-null object, finds its path in the data, turns it into GUID segments and
		/// lets RestoreSelection expand and select it. SelectedChanged is raised at the end unless
		/// an outer lock is held, and the first selected node is scrolled to the top.
		/// </summary>
		public void SetSelection(object[] objs)
			{
			BeginUpdate();

			LockSelected();
			Selection.Clear();

			foreach (object val in objs)
				{
				if (val == null)
					{
					continue;
					}

				List<object> vals = FindNode(val);
				if (vals != null)
					{
					string path = GetSelectionPath(vals);
					RestoreSelection(path);
					}
				}

			UnLockSelected();
			EndUpdate();

			OnSelectedChanged(EventArgs.Empty);

			if (Selection.Count > 0)
				TopVisibleNodeIndex = GetVisibleIndexByNode(Selection[0]);
			}

		/// <summary>
		/// Looks the column up by Name and does nothing when there is none.
		/// </summary>
		public void GoToColumn(string colName)
			{
			TreeListColumn column = Columns[colName];
			if (column != null)
				FocusedColumn = column;
			}

		/// <summary>
		/// Nodes for the given records, including link nodes whose child row is one of them.
		/// </summary>
		protected List<TreeListNode> GetNodes(object[] objs)
			{
			TreeListOperationFindNodeByObjects allObjects = new TreeListOperationFindNodeByObjects(objs);
			NodesIterator.DoOperation(allObjects);
			return allObjects.Nodes;
			}

		/// <summary>
		/// Records of the given nodes, in order, without nulls.
		/// </summary>
		protected List<object> GetObjects(List<TreeListNode> nodes)
			{
			List<object> res = new List<object>();

			foreach (TreeListNode node in nodes)
				{
				object obj = GetDataRecordByNode(node);
				if (obj != null)
					{
					res.Add(obj);
					}
				}

			return res;
			}

		/// <summary>
		/// Every node reached by the tree's node iterator, in iteration order.
		/// </summary>
		protected List<TreeListNode> AllNodes()
			{
			TreeListOperationFindAllNodes root = new TreeListOperationFindAllNodes(true);
			NodesIterator.DoOperation(root);
			return root.Nodes;
			}

		/// <summary>
		/// Nodes whose check box is checked.
		/// </summary>
		protected List<TreeListNode> GetCheckedNodes()
			{
			TreeListOperationFindCheckedNodes root = new TreeListOperationFindCheckedNodes(true);
			NodesIterator.DoOperation(root);
			return root.Nodes;
			}
		}
	}
