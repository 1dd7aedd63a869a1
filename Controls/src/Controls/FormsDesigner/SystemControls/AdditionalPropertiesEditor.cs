/*
 * Shows the additional properties of one Row as an editable grid and writes every change back to
 * the property objects, saving them through DatabaseHelper.Connector. Assigning Row runs Load,
 * which builds chapterFields as the grid's column schema, and then UpdateGrid, which turns each
 * AdditionalProperty into a synthetic grid row whose Tag points back to that property. Commands
 * add, remove, sort and reorder properties. Cell edits are copied into the tagged property's
 * template and saved. Display order lives in each row's ItemIndex, mirrored to
 * PropertyTemplate.Index, which is what gets saved.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Windows.Forms;
using System.ComponentModel;
using DevExpress.XtraGrid;
using DevExpress.XtraTreeList;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using Service;
using Calculation;
using Calculation.Database;
using Calculation.Database.Filters;
using Calculation.Controls.Dialogs;

namespace Calculation.Controls.FormsDesigner.SystemControls
{
	public class AdditionalPropertiesEditor : IxsafenUserControl
	{		
		System.ComponentModel.IContainer components = null;
		/// <summary>
		/// Column schema for the synthetic rows, rebuilt by every Load. CreateRow needs it, so
		/// UpdateGrid only works after Load has run, which the Row setter guarantees.
		/// </summary>
		ChapterElement chapterFields = null;
		Calculation.Controls.ObjectsGridView grid;

		/// <summary>
		/// The row being edited. UpdateGrid does nothing while it is null. Several methods declare
		/// a local named row that hides this field inside their loops.
		/// </summary>
		Row row = null;

		public AdditionalPropertiesEditor()
		{
			InitializeComponent();

			grid.AfterPropertyValueChanged += new PropertyEventHandler(Grid_AfterPropertyValueChanged);
			grid.SelectPropertyValue += new CreateFormulaEventHandler(Grid_SelectPropertyValue);
			grid.CanSelectPropertyValue += new CreateFormulaEventHandler(Grid_CanSelectPropertyValue);

			// These settings come after InitializeComponent, so they override the designer's false
			// values for multi-edit and multi-select.
			grid.EnableEditing = true;
			grid.EnableMultiEdit = true;
			grid.MultiSelect = true;

			grid.CustomColumnSort += new SortObjectEventHandler(Grid_CustomColumnSort);

			AddCommand("AddProperty", "", IxsafenIcons.Add16);
			AddCommand("RemoveProperty", "", IxsafenIcons.Remove16);

			AddCommand("Sort", "", ImageLoader.LoadImage("Sort-Ascending.png"));
			AddCommand("MoveUp", "", ImageLoader.LoadImage("up.png"));
			AddCommand("MoveDown", "", ImageLoader.LoadImage("down.png"));
		}

		public bool ReadOnlyGrid
		{
			// Load reads this flag for chapterFields.ReadOnly and to choose columns. Set it before
			// assigning Row, because changing it later does not alter the columns until the next
			// Load.
			get => !grid.EnableEditing;
			set => grid.EnableEditing = !value;
		}

		public override bool Execute(Command sender)
		{
			switch (sender.CommandName)
			{
				case "AddProperty":
					{
						// Needs Row to be set. The new property starts as a browsable String
						// property in the fixed category below, with its value taken from the
						// template default.
						AdditionalProperty prop = new AdditionalProperty();
						prop.Browsable = true;
						prop.PropertyTemplate = new PropertyTemplate();
						prop.PropertyTemplate.Type = PropertyType.String;
						prop.PropertyTemplate.Category = "Дополнительные";
						prop.PropertyTemplate.Chapter = Row.Chapter;
						prop.Value = prop.PropertyTemplate.DefaultValue;
						prop.Parent = Row;

						Row.RowPropertyHelper.AddAdditionalProperty(prop);

						// Keeps a running maximum and writes it into each grid row. For example,
						// indices 1, 3, 2 become 1, 3, 3 and the new property gets 4. An empty
						// grid leaves 0, so the first property gets 1. UpdateGrid then rebuilds
						// the rows from the templates.
						int index = 0;

						foreach (dynamic r in grid.RowSource)
						{
							if (r.ItemIndex > index)
								index = (int)r.ItemIndex;

							r.ItemIndex = index;
						}

						prop.PropertyTemplate.Index = index + 1;
						DatabaseHelper.Connector.SaveProperty(prop);

						UpdateGrid();
						Selected = prop;
					}
					return true;

				case "RemoveProperty":
					// Each selected grid row is removed from the Row's helper by name and from
					// storage. One UpdateGrid runs after the loop rather than once per row.
					foreach (Row row in grid.Selected)
					{
						AdditionalProperty prop = row.Tag as AdditionalProperty;
						Row.RowPropertyHelper.DeleteAdditionalProperty(prop.Name);
						DatabaseHelper.Connector.DeleteProperty(prop);
					}
					UpdateGrid();
					return true;

				case "Sort":
					// Renumbers from 1 in SortRows order and saves each template. For example,
					// (B,1), (A,5), (A,2) become (A,2)→1, (A,5)→2, (B,1)→3. Only Refresh is
					// called, so the same row objects stay in the grid.
					int i = 1;
					DBObjectList list = new DBObjectList(grid.RowSource);

					list.Sort(SortRows);
					
					foreach (dynamic row in list)
					{
						row.ItemIndex = i;
						AdditionalProperty p = row.Tag as AdditionalProperty;
						p.PropertyTemplate.Index = i;
						DatabaseHelper.Connector.SaveProperty(p);
						i++;
					}

					grid.Refresh();
					return true;

				case "MoveUp":
					MoveUp();
					return true;

				case "MoveDown":
					MoveDown();
					return true;
			}

			return base.Execute(sender);
		}

		/// <summary>
		/// Swaps ItemIndex between the first selected row and the previous visible row, then saves
		/// both templates. For example, indices 3 and 2 become 2 and 3. It does nothing when
		/// nothing is selected or the row is already first.
		/// </summary>
		public void MoveUp()
		{
			dynamic row = grid.Selected.First;

			if (row != null)
			{
				dynamic prev = grid.GetPrevVisibleObject(row);

				if (prev != null)
				{
					int buf = (int)row.ItemIndex;

					row.ItemIndex = prev.ItemIndex;
					prev.ItemIndex = buf;

					AdditionalProperty prop = row.Tag as AdditionalProperty;
					prop.PropertyTemplate.Index = (int)row.ItemIndex;
					DatabaseHelper.Connector.SaveProperty(prop);

					prop = prev.Tag as AdditionalProperty;
					prop.PropertyTemplate.Index = (int)prev.ItemIndex;
					DatabaseHelper.Connector.SaveProperty(prop);

					grid.Refresh();
				}
			}
		}

		/// <summary>
		/// Mirror of MoveUp using the next visible row. It does nothing when nothing is selected or
		/// the row is already last.
		/// </summary>
		public void MoveDown()
		{
			dynamic row = grid.Selected.First;

			if (row != null)
			{
				dynamic next = grid.GetNextVisibleObject(row);

				if (next != null)
				{
					int buf = (int)row.ItemIndex;

					row.ItemIndex = next.ItemIndex;
					next.ItemIndex = buf;

					AdditionalProperty prop = row.Tag as AdditionalProperty;
					prop.PropertyTemplate.Index = (int)row.ItemIndex;
					DatabaseHelper.Connector.SaveProperty(prop);

					prop = next.Tag as AdditionalProperty;
					prop.PropertyTemplate.Index = (int)next.ItemIndex;
					DatabaseHelper.Connector.SaveProperty(prop);

					grid.Refresh();
				}
			}
		}

		public override bool Status(Command sender)
		{
			// The editing commands are hidden while the grid is read-only. Other commands fall
			// through to the base class.
			switch (sender.CommandName)
			{
				case "AddProperty":
					sender.Visible = !this.ReadOnlyGrid;
					return true;

				case "RemoveProperty":
					sender.Visible = !this.ReadOnlyGrid;
					return true;

				case "CopyProperty":
					sender.Visible = !this.ReadOnlyGrid;
					return true;
			}

			return base.Status(sender);
		}

		private void Grid_CanSelectPropertyValue(object sender, CreateFormulaEventArgs e)
		{
			AdditionalProperty p = (e.Property.Parent.Tag as AdditionalProperty);

			// Contains also matches "ChaptersGuids". A chapter list can be picked only for Chapter
			// and SpecialChapter properties.
			if (e.Property.Name.Contains("Chapters"))
			{
				e.Handled = true;
				e.CanSelect = (p.PropertyTemplate.Type == PropertyType.Chapter || p.PropertyTemplate.Type == PropertyType.SpecialChapter);
			}
		}

		private void Grid_SelectPropertyValue(object sender, CreateFormulaEventArgs e)
		{
			AdditionalProperty p = (e.Property.Parent.Tag as AdditionalProperty);

			if (e.Property.Name.Contains("Chapters"))
			{
				e.Handled = true;
				// The selector lists every chapter of the active part. A null result leaves the
				// property and the cell unchanged.
				BaseChapterList list = ChapterSelectorDlg.ExecuteList(Part.ActivePart.Config.AllChapters, false);

				if (list != null)
				{
					p.PropertyTemplate.PropertyChapters = list;
					// The cell shows the chapter captions joined by "|", the same text CreateRow
					// produces.
					e.Value = GetChapters(list);
					DatabaseHelper.Connector.SaveProperty(p);
				}
			}
		}

		private void Grid_AfterPropertyValueChanged(object sender, PropertyEventArgs e)
		{
			AdditionalProperty prop = e.Obj.Tag as AdditionalProperty;
			dynamic dynRow = e.Obj;

			// The stored record is deleted while the property still holds its old values. The
			// property is saved again after the edits below.
			DatabaseHelper.Connector.DeleteProperty(prop);

			if (e.PropertyName.Contains("ItemIndex"))
			{
				prop.PropertyTemplate.Index = Convert.ToInt32(e.NewValue);
			}
			
			if (e.PropertyName.Contains("Name"))
			{
				prop.Name = e.NewValue.ToString();
				prop.PropertyTemplate.Name = prop.Name;
			}

			if (e.PropertyName.Contains("Caption"))
			{
				prop.PropertyTemplate.Caption = e.NewValue.ToString();
				// A caption entered for a property with no name also becomes its name, both in the
				// template and in the visible Name cell.
				if (string.IsNullOrEmpty(prop.Name))
				{
					prop.Name = prop.PropertyTemplate.Caption;
					prop.PropertyTemplate.Name = prop.Name;
					dynRow.Name = prop.Name;
				}
			}

			if (e.PropertyName.Contains("Category"))
			{
				prop.PropertyTemplate.Category = e.NewValue.ToString();
			}

			if (e.PropertyName.Contains("Type"))
			{
				// The Type cell holds an enum description, so the text is matched against each
				// PropertyType's description. Only a real type change resets the value.
				string newValue = e.NewValue.ToString();

				foreach (Enum item in Enum.GetValues(typeof(PropertyType)))
				{
					if (newValue == EnumCustomConverter.GetEnumDescription(item))
						if (prop.PropertyTemplate.Type != (PropertyType)item)
						{
							object value = prop.Value;
							// The old type is read before the template type is replaced. It drives
							// the conversions below, and every other change gets the new type's
							// default value.
							PropertyType oldType = prop.PropertyType;
							prop.PropertyTemplate.Type = (PropertyType)item;
							prop.Value = prop.PropertyTemplate.GetDefaultValue();

							if (oldType == PropertyType.Double && prop.PropertyTemplate.Type == PropertyType.Int)
								prop.Value = (int)Math.Round((double)value);
							else if (oldType == PropertyType.Int && prop.PropertyTemplate.Type == PropertyType.Double)
								prop.Value = Convert.ToDouble((int)value);

							// Types other than the chapter types lose their chapter link, and the
							// Chapters cell is cleared.
							if (prop.PropertyTemplate.Type != PropertyType.Chapter && prop.PropertyTemplate.Type != PropertyType.SpecialChapter)
							{
								prop.PropertyTemplate.PropertyChapter = null;
								dynRow.Chapters = "";
							}
						}
				}
			}

			if (e.PropertyName.Contains("DefaultValues"))
			{
				string newValues = e.NewValue.ToString();
				// The grid edits the list with "|" as the separator, while the template stores it
				// one value per line. For example, "a|b" is stored as a and b on separate lines.
				newValues = newValues.Replace("|", Environment.NewLine);
				prop.PropertyTemplate.DefaultValues = newValues;
			}

			DatabaseHelper.Connector.SaveProperty(prop);

			grid.RefreshCurrentRow();
		}
		
		public void Load()
		{
			List<string> types = new List<string>();
			// The descriptions of all PropertyType values become the choices of the Type column.
			foreach (Enum item in Enum.GetValues(typeof(PropertyType)))
			{
				types.Add(EnumCustomConverter.GetEnumDescription(item));
			}

			chapterFields = new ChapterElement();
			chapterFields.ViewIndex = 0;
			chapterFields.ObjectId = Guid.NewGuid();
			chapterFields.SetFlag(ObjectFlags.DBDirect);
			chapterFields.ParentChapter = null;
			chapterFields.Part = null;
			chapterFields.ReadOnly = this.ReadOnlyGrid;

			chapterFields.Properties.Add(new PropertyTemplate("ItemIndex", "Индекс") { Type = PropertyType.Int });
			chapterFields.Properties.Add(new PropertyTemplate("Name", "Наименование") { Type = PropertyType.String });
			chapterFields.Properties.Add(new PropertyTemplate("Caption", "Заголовок") { Type = PropertyType.String });
			chapterFields.Properties.Add(new PropertyTemplate("Type", "Тип свойства") { Type = PropertyType.String, DefaultValues = string.Join(Environment.NewLine, types) });
			chapterFields.Properties.Add(new PropertyTemplate("Category", "Категория") { Type = PropertyType.String });
			chapterFields.Properties.Add(new PropertyTemplate("DefaultValues", "Значения по умолчанию") { Type = PropertyType.String });
			chapterFields.Properties.Add(new PropertyTemplate("Chapters", "Разделы") { Type = PropertyType.String });
			chapterFields.Properties.Add(new PropertyTemplate("ChaptersGuids", "Разделы") { Type = PropertyType.String});

			chapterFields.SortName = "Excel";

			BaseObjectLinkColumnFilter filter = new BaseObjectLinkColumnFilter();

			// The ItemIndex column is visible only in debug mode.
			if(ApplicationOptions.DebugMode)
				filter.VisibleFields.Add(new Prop("ItemIndex", false));
			filter.VisibleFields.Add(new Prop("Name", false));
			filter.VisibleFields.Add(new Prop("Caption", false));
			filter.VisibleFields.Add(new Prop("Category", false));

			if (ApplicationOptions.DebugMode)
				chapterFields.Filter.VisibleFields.Add(new Prop("ItemIndex", false));
			chapterFields.Filter.VisibleFields.Add(new Prop("Name", false));
			chapterFields.Filter.VisibleFields.Add(new Prop("Caption", false));
			chapterFields.Filter.VisibleFields.Add(new Prop("Category", false));

			chapterFields.SortName = "Caption";

			// Type, DefaultValues and Chapters are shown only when the grid is editable.
			if (!this.ReadOnlyGrid)
			{
				chapterFields.Filter.VisibleFields.Add(new Prop("Type", false));
				chapterFields.Filter.VisibleFields.Add(new Prop("DefaultValues", false));
				chapterFields.Filter.VisibleFields.Add(new Prop("Chapters", false));
			}
		}
		
		/// <summary>
		/// Sends the grid's column sorting through SortRows, so it matches the order the Sort
		/// command saves.
		/// </summary>
		private void Grid_CustomColumnSort(object sender, SortObjectsEventArgs e)
		{
			dynamic x = e.Object1;
			dynamic y = e.Object2;
			int result = SortRows(x, y);
			e.Result = result;
			e.Handled = true;
		}

		/// <summary>
		/// Compares by Category, then ItemIndex, then Caption, each through dynamic CompareTo on
		/// the synthetic rows.
		/// </summary>
		private int SortRows (DBObject x, DBObject y)
		{
			dynamic x1 = x;
			dynamic y1 = y;

			int result;

			result = x1.Category.CompareTo(y1.Category);

			if (result == 0)
			{
				result = x1.ItemIndex.CompareTo(y1.ItemIndex);
			}

			if (result == 0)
				result = x1.Caption.CompareTo(y1.Caption);

			return result;
		}

		public Row Row
		{
			get => this.row;
			// Assigning null keeps the current grid contents. Any other value rebuilds both the
			// schema and the rows.
			set { row = value; if (row != null) { Load(); UpdateGrid(); } }
		}
		
		public BasePropertyList Selection
		{
			// A new list is built on each read, one entry per selected grid row.
			get
			{
				BasePropertyList list = new BasePropertyList();

				foreach (DBObject row in grid.Selected)
				{
					list.Add(row.Tag as AdditionalProperty);
				}

				return list;
			}
		}

		public AdditionalProperty Selected
		{
			get
			{
				// Returns the first selected property, or null when nothing is selected.
				foreach (DBObject row in grid.Selected)
				{
					return row.Tag as AdditionalProperty;
				}

				return null;
			}

			set
			{
				if (grid.RowSource != null)
				{
					foreach (DBObject row in grid.RowSource)
					{
						// Matches rows by reference on Tag, so this works right after UpdateGrid
						// has rebuilt the rows, as AddProperty relies on. With no match, the
						// selection is left unchanged.
						if (row.Tag == value)
						{
							grid.SelectedObject = row;
						}
					}
				}
			}
		}

		private string GetChapters(BaseChapterList chaps)
		{
			// An empty list gives an empty string.
			var list = chaps.Select((x) => x.Caption).ToList();

			return string.Join("|", list);
		}
				
		private Row CreateRow(AdditionalProperty prop)
		{
			dynamic row = chapterFields.CreateObject();

			// int.MaxValue marks an index that was never assigned. It is replaced by 1 and saved
			// before the row is filled.
			if (prop.PropertyTemplate.Index == int.MaxValue)
			{
				prop.PropertyTemplate.Index = 1;
				DatabaseHelper.Connector.SaveProperty(prop);
			}

			row.ItemIndex = prop.PropertyTemplate.Index;
			row.Name = prop.Name;
			row.Caption = prop.PropertyTemplate.Caption;
			// The Type cell shows the enum description, which the Type branch of
			// Grid_AfterPropertyValueChanged maps back to the enum.
			row.Type = EnumCustomConverter.GetEnumDescription(prop.PropertyTemplate.Type);
			row.Category = prop.PropertyTemplate.Category;
			string defaultValues = "";
			if(prop.PropertyTemplate.DefaultValues != null)
				defaultValues = prop.PropertyTemplate.DefaultValues.Replace(Environment.NewLine, "|"); ;
			row.DefaultValues = defaultValues;
      row.Chapters = GetChapters(prop.PropertyTemplate.PropertyChapters);

			((Row)row).Tag = prop;
			return row;
		}

		private void UpdateGrid()
		{
			if(row == null) return;

			// Every grid row is recreated from the helper's list, so earlier row objects and any
			// ItemIndex values written only to them are discarded.
			ObjectBaseList rows = new ObjectBaseList();
			foreach (AdditionalProperty prop in row.RowPropertyHelper.AdditionalProperties)
			{
				rows.Add(CreateRow(prop));
			}

			grid.RowSource = rows;			
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				// Disposes the components container only when disposing is true.
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		/// <summary>
		/// The designer sets EnableMultiEdit and MultiSelect to false here. The constructor turns
		/// them on afterwards.
		/// </summary>
		private void InitializeComponent()
		{
			this.grid = new Calculation.Controls.ObjectsGridView();
			((System.ComponentModel.ISupportInitialize)(this.panel1)).BeginInit();
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.contextMenu)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.grid)).BeginInit();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.grid);
			this.panel1.Location = new System.Drawing.Point(0, 29);
			this.panel1.Size = new System.Drawing.Size(467, 307);
			// 
			// grid
			// 
			this.grid.AutoFilter = false;
			this.grid.CheckedHandles = new int[0];
			this.grid.CheckedObjects = new object[0];
			this.grid.Comparer = null;
			this.grid.CreateCheckColumn = false;
			this.grid.CreateStatusColumn = true;
			this.grid.CreateTypeColumn = true;
			this.grid.CustomGridViewer = null;
			this.grid.Dock = System.Windows.Forms.DockStyle.Fill;
			this.grid.EnableEditing = true;
			this.grid.EnableGroup = true;
			this.grid.EnableMultiEdit = false;
			this.grid.FilterAutoload = true;
			this.grid.FilterChapter = null;
			this.grid.FilterName = "";
			this.grid.KeyColumnName = "";
			this.grid.Location = new System.Drawing.Point(0, 0);
			this.grid.LockFilter = false;
			this.grid.MultiSelect = false;
			this.grid.MultiSelectionEditingHelper = null;
			this.grid.Name = "grid";
			this.grid.PopupMenu = null;
			this.grid.RowsMultiEdit = true;
			this.grid.SelectedHandle = -1;
			this.grid.SelectedHandles = new int[0];
			this.grid.SelectedObjects = new object[0];
			this.grid.SelectionInOrder = false;
			this.grid.SetNodesStyle = true;
			this.grid.Size = new System.Drawing.Size(467, 307);
			this.grid.TabIndex = 0;
			this.grid.UseCachedObject = false;
			this.grid.СompareChapters = Calculation.Controls.CompareChaptersEnum.Default;
			// 
			// AdditionalPropertiesEditor
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "AdditionalPropertiesEditor";
			this.ck.SetPopupContextMenu(this, this.contextMenu);
			this.Size = new System.Drawing.Size(467, 359);
			((System.ComponentModel.ISupportInitialize)(this.panel1)).EndInit();
			this.panel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.contextMenu)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.grid)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
	}
}
