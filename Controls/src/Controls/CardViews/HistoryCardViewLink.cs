using System;
using System.Collections.Generic;
using System.Data;
using Calculation.Database;
using Calculation.Controls.Dialogs;

namespace Calculation.Controls.CardViews
{
	/// <summary>
	/// Tab that shows the history of one link: every version plus the deleted ones, merged and
	/// ordered by HistoryViewComparerLinks.
	/// </summary>
	public class HistoryCardViewLink : BaseCardView
	{
		#region Controls

		IxsafenPlainLinkDataControl Grid;
		private System.ComponentModel.IContainer components = null;

		#endregion

		#region Constructors

		/// <summary>
		/// When init is false, Grid is never created, and ShowView then needs it.
		/// </summary>
		public HistoryCardViewLink(Card card, ObjectBaseList obj, bool init) : base (card, obj, init) 
		{
			if (init)
			{
				this.SetStyle(System.Windows.Forms.ControlStyles.UserPaint, true);
				this.SetStyle(System.Windows.Forms.ControlStyles.DoubleBuffer, true);
				this.SetStyle(System.Windows.Forms.ControlStyles.OptimizedDoubleBuffer, true);
				this.SetStyle(System.Windows.Forms.ControlStyles.AllPaintingInWmPaint, true);
				this.SetStyle(System.Windows.Forms.ControlStyles.UserPaint, true);
				InitializeComponent();
			}
			Order = 110;
		}

		public HistoryCardViewLink() : base()
		{
			this.SetStyle(System.Windows.Forms.ControlStyles.UserPaint, true);
			this.SetStyle(System.Windows.Forms.ControlStyles.DoubleBuffer, true);
			this.SetStyle(System.Windows.Forms.ControlStyles.OptimizedDoubleBuffer, true);
			this.SetStyle(System.Windows.Forms.ControlStyles.AllPaintingInWmPaint, true);
			this.SetStyle(System.Windows.Forms.ControlStyles.UserPaint, true);
			InitializeComponent();
		}

		#endregion

		#region Base implementations
		
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
		}
		/// <summary>
		/// Можем ли мы отобразить этот вид для данного списка объектов
		/// </summary>
		/// <returns>True - объекты подходящие, False - объекты неподходящие</returns>
		protected override bool CanShowView()
		{
			// Always false, so this view never reports itself as suitable through CanShowView.
			return false;
		}
		/// <summary>
        /// Отображает объект в карточке
        /// Object имеет уже установленное значение
		/// </summary>
		public override void ShowView()
		{
			base.ShowView();
            // Both loads use the same link keys and the same current time. The first asks for all
            // versions, the second only for deleted ones.
            LinkList cur = DatabaseHelper.Connector.LoadLinks(Link.RowId, Link.ChildRowId, Link.ParentChapter, 0, ObjectType.AllVersions, global::Service.IxsafenDateTime.CurrentTime);
            LinkList deleted = DatabaseHelper.Connector.LoadLinks(Link.RowId, Link.ChildRowId, Link.ParentChapter, 0, ObjectType.DeletedOnly, global::Service.IxsafenDateTime.CurrentTime);
            // The deleted links are appended to the list returned by the first load, which is then
            // passed to the grid.
            cur.AddRange(deleted);
            // Sorting happens after the merge so that deleted entries take their place by the
            // comparer's rules rather than staying at the end.
            cur.Sort(new HistoryViewComparerLinks());
			Grid.SetObject(Object as Row, cur);
		}
		/// <summary>
		/// Имя вида
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{			
			return "История изменений связи";
		}
		/// <summary>
		/// Можем ли мы применить к объекту выполнение выбранной команды.
		/// Используется в контекстных меню.
		/// Параметры команды стоит заполнять при вызове Status, так как при Execute заново формировать объект команды не будут
		/// </summary>
		/// <param name="sender">Команда</param>
		/// <returns>True - команда доступна, False - команда недоступна</returns>
		public override bool CanShowInContextMenu(global::Calculation.Interfaces.ICommand sender)
		{
			switch(sender.CommandName)
			{
				case "VersionOpenCard":												
					return true;				
				default: return false;
			}
		}
		/// <summary>
		/// Выполняет зaпрошенную функцию. Текущий стэк команд генерируемый
		/// из основной программы передается в качестве параметра
		/// </summary>
		/// <param name="sender">Команда</param>
		/// <returns></returns>
		public override bool Status(global::Calculation.Interfaces.ICommand sender)
		{
			switch(sender.CommandName)
			{
				case "VersionOpenCard":
					return true;			
				default:return false;
			}
		}
		/// <summary>
		/// Выполняет зaпрошенную функцию. Текущий стэк команд генерируемый
		/// из основной программы передается в качестве параметра
		/// </summary>
		/// <param name="sender">Команда</param>
		/// <returns></returns>
		public override bool Execute(global::Calculation.Interfaces.ICommand sender)
		{
			switch(sender.CommandName)
			{
				case "VersionOpenCard":
					return true;
				default:return false;
			}
		}
		void Grid_SelectionChanged(object sender, EventArgs e)
		{
			
		}
		/// <summary>
		/// Orders links for the history list. Both arguments must be Link objects: the as-casts
		/// give null otherwise, and reading Deleted then throws.
		/// </summary>
		public class HistoryViewComparerLinks : IComparer<DBObject>
		{
			#region IComparer<DBObject> Members

			public int Compare(DBObject x, DBObject y)
			{
				Link l1 = x as Link;
				Link l2 = y as Link;
				if (l1.Deleted == l2.Deleted)
				{
					// Same Deleted state compares by CreationTime, earliest first. For example, a
					// link created at 10:00 sorts before one created at 11:00.
					return l1.CreationTime.CompareTo(l2.CreationTime);
				}
                else
                {
                    // Exactly one is deleted: a deleted x goes first (-1), otherwise the deleted y
                    // goes first (1).
                    if (l1.Deleted) return -1;
                    else if (l2.Deleted) return 1;
                    return 0;
                }
			}

			#endregion
		}
		#endregion
	
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose( bool disposing )
		{
			if( disposing && (components != null) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Grid = new Calculation.Controls.IxsafenPlainLinkDataControl();
			((System.ComponentModel.ISupportInitialize)(this.popupMenu)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.Grid)).BeginInit();
			this.SuspendLayout();
			// 
			// Grid
			// 
			this.Grid.Dock = System.Windows.Forms.DockStyle.Fill;
			this.Grid.Location = new System.Drawing.Point(0, 0);
			this.Grid.MultiSelect = false;
			this.Grid.Name = "Grid";
			this.Grid.ShowToolbar = false;
			this.Grid.Size = new System.Drawing.Size(644, 350);
			this.Grid.TabIndex = 4;
			this.Grid.UseCachedObject = false;
			this.Grid.SelectionChanged += new System.EventHandler(this.Grid_SelectionChanged);
			// 
			// HistoryCardViewLink
			// 
			this.Controls.Add(this.Grid);
			this.Name = "HistoryCardViewLink";
			this.barManagerBase.SetPopupContextMenu(this, this.popupMenu);
			this.Size = new System.Drawing.Size(644, 350);
			this.Controls.SetChildIndex(this.Grid, 0);
			((System.ComponentModel.ISupportInitialize)(this.popupMenu)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.Grid)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
	}
    /// <summary>
    /// Tab that shows every version of one row plus its deleted versions, in the order given by
    /// HistoryViewForm.HistoryViewComparer.
    /// </summary>
    public class HistoryCardViewObject : BaseCardView
	{
		#region Controls

		IxsafenDataGridView Grid;
		private System.ComponentModel.IContainer components = null;

		#endregion

		#region Constructors

		/// <summary>
		/// When init is false, Grid is never created, and ShowView then needs it.
		/// </summary>
		public HistoryCardViewObject(Card card, ObjectBaseList obj, bool init) : base (card, obj, init) 
		{
			if (init)
			{
				this.SetStyle(System.Windows.Forms.ControlStyles.UserPaint, true);
				this.SetStyle(System.Windows.Forms.ControlStyles.DoubleBuffer, true);
				this.SetStyle(System.Windows.Forms.ControlStyles.OptimizedDoubleBuffer, true);
				this.SetStyle(System.Windows.Forms.ControlStyles.AllPaintingInWmPaint, true);
				this.SetStyle(System.Windows.Forms.ControlStyles.UserPaint, true);
				InitializeComponent();
			}
			Order = 110;
		}

		public HistoryCardViewObject() : base()
		{
			this.SetStyle(System.Windows.Forms.ControlStyles.UserPaint, true);
			this.SetStyle(System.Windows.Forms.ControlStyles.DoubleBuffer, true);
			this.SetStyle(System.Windows.Forms.ControlStyles.OptimizedDoubleBuffer, true);
			this.SetStyle(System.Windows.Forms.ControlStyles.AllPaintingInWmPaint, true);
			this.SetStyle(System.Windows.Forms.ControlStyles.UserPaint, true);
			InitializeComponent();
		}

		#endregion

		#region Base implementations
		
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
		}
		/// <summary>
		/// Можем ли мы отобразить этот вид для данного списка объектов
		/// </summary>
		/// <returns>True - объекты подходящие, False - объекты неподходящие</returns>
		protected override bool CanShowView()
		{
			// Always false, so this view never reports itself as suitable through CanShowView.
			return false;
		}
		/// <summary>
        /// Отображает объект в карточке
        /// Object имеет уже установленное значение
		/// </summary>
		public override void ShowView()
		{
			base.ShowView();
            // Versions are found by ObjectId. Deleted rows are found by ProductId, VersionId and
            // Part.Id instead, so both keys must be set on Object.
            ObjectBaseList cur = DatabaseHelper.Connector.LoadRows(Object.ObjectId, 0, ObjectType.AllVersions, Object.Chapter);
            ObjectBaseList deleted = DatabaseHelper.Connector.LoadRows(Object.ProductId, Object.VersionId, Object.Part.Id, 0, ObjectType.DeletedOnly, Object.Chapter);
            // The deleted rows are appended to the list from the first load before sorting.
            cur.AddRange(deleted);
            cur.Sort(new Calculation.Forms.HistoryViewForm.HistoryViewComparer());
			Grid.RowSource = cur;
		}
		/// <summary>
		/// Имя вида
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{			
			return "История изменений объекта";
		}
		/// <summary>
		/// Можем ли мы применить к объекту выполнение выбранной команды.
		/// Используется в контекстных меню.
		/// Параметры команды стоит заполнять при вызове Status, так как при Execute заново формировать объект команды не будут
		/// </summary>
		/// <param name="sender">Команда</param>
		/// <returns>True - команда доступна, False - команда недоступна</returns>
		public override bool CanShowInContextMenu(global::Calculation.Interfaces.ICommand sender)
		{
			switch(sender.CommandName)
			{
				case "VersionOpenCard":
					return Grid.Selected.Count == 1;
				default: return false;
			}
		}
		/// <summary>
		/// Выполняет зaпрошенную функцию. Текущий стэк команд генерируемый
		/// из основной программы передается в качестве параметра
		/// </summary>
		/// <param name="sender">Команда</param>
		/// <returns></returns>
		public override bool Status(global::Calculation.Interfaces.ICommand sender)
		{
			switch(sender.CommandName)
			{
				case "VersionOpenCard":
					sender.Enabled = Grid.Selected.Count == 1;
					return true;			
				default:return false;
			}
		}
		/// <summary>
		/// Выполняет зaпрошенную функцию. Текущий стэк команд генерируемый
		/// из основной программы передается в качестве параметра
		/// </summary>
		/// <param name="sender">Команда</param>
		/// <returns></returns>
		public override bool Execute(global::Calculation.Interfaces.ICommand sender)
		{
			switch(sender.CommandName)
			{
				case "VersionOpenCard":
				{						
                    // Relies on Status having enabled the command only for exactly one selected
                    // row.
                    DBObject obj = Grid.Selected[0];
                    CardForm form = new CardForm();
                    form.CurrentObject = obj;
                    form.Show();
					return true;
				}
				default:return false;
			}
		}
		void Grid_SelectionChanged(object sender, EventArgs e)
		{
			
		}
		#endregion
	
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose( bool disposing )
		{
			if( disposing && (components != null) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Grid = new Calculation.Controls.IxsafenDataGridView();
			((System.ComponentModel.ISupportInitialize)(this.popupMenu)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.Grid)).BeginInit();
			this.SuspendLayout();
			// 
			// Grid
			// 
			this.Grid.Chapter = null;
			this.Grid.Dock = System.Windows.Forms.DockStyle.Fill;
			this.Grid.Location = new System.Drawing.Point(0, 0);
			this.Grid.MultiSelect = false;
			this.Grid.Name = "Grid";
			this.Grid.NeedCreateGridRowSource = true;
			this.Grid.OpenCardForAllSelected = false;
			this.Grid.OpenCardModal = true;
			this.Grid.PlainGrid = false;
			this.Grid.ShowActualVersions = false;
			this.Grid.ShowBaseVersions = false;
			this.Grid.ShowHaveParent = false;
			this.Grid.ShowNonActualVersions = true;
			this.Grid.ShowStatus = true;
			this.Grid.ShowToolbar = false;
			this.Grid.Size = new System.Drawing.Size(644, 350);
			this.Grid.TabIndex = 4;
			this.Grid.UseCachedObject = false;
			this.Grid.VisibleCommands = Calculation.Controls.VisibleDataControlCommandEnum.All;
			this.Grid.SelectionChanged += new System.EventHandler(this.Grid_SelectionChanged);
			// 
			// HistoryCardViewObject
			// 
			this.Controls.Add(this.Grid);
			this.Name = "HistoryCardView";
			this.barManagerBase.SetPopupContextMenu(this, this.popupMenu);
			this.Size = new System.Drawing.Size(644, 350);
			this.Controls.SetChildIndex(this.Grid, 0);
			((System.ComponentModel.ISupportInitialize)(this.popupMenu)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.Grid)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
	}
    /// <summary>
    /// Tab that shows the change log of one object from the IHistory service, one grid row per
    /// history record, with property names replaced by their captions.
    /// </summary>
    public class HistoryCardView : BaseCardView
	{
		#region Controls

		IxsafenDataGridView Grid;
		private System.ComponentModel.IContainer components = null;

		#endregion

		#region Constructors

		/// <summary>
		/// When init is false, Grid is never created, and ShowView then needs it.
		/// </summary>
		public HistoryCardView(Card card, ObjectBaseList obj, bool init) : base (card, obj, init) 
		{
			if (init)
			{
				this.SetStyle(System.Windows.Forms.ControlStyles.UserPaint, true);
				this.SetStyle(System.Windows.Forms.ControlStyles.DoubleBuffer, true);
				this.SetStyle(System.Windows.Forms.ControlStyles.OptimizedDoubleBuffer, true);
				this.SetStyle(System.Windows.Forms.ControlStyles.AllPaintingInWmPaint, true);
				this.SetStyle(System.Windows.Forms.ControlStyles.UserPaint, true);
				InitializeComponent();
			}
			Order = 110;
		}

		public HistoryCardView() : base()
		{
			this.SetStyle(System.Windows.Forms.ControlStyles.UserPaint, true);
			this.SetStyle(System.Windows.Forms.ControlStyles.DoubleBuffer, true);
			this.SetStyle(System.Windows.Forms.ControlStyles.OptimizedDoubleBuffer, true);
			this.SetStyle(System.Windows.Forms.ControlStyles.AllPaintingInWmPaint, true);
			this.SetStyle(System.Windows.Forms.ControlStyles.UserPaint, true);
			InitializeComponent();
		}

		#endregion

		#region Base implementations
		
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
		}
		/// <summary>
		/// Можем ли мы отобразить этот вид для данного списка объектов
		/// </summary>
		/// <returns>True - объекты подходящие, False - объекты неподходящие</returns>
		protected override bool CanShowView()
		{
			// Shown only for exactly one object; ShowView reads Objects[0].
			if (Objects == null || Objects.Count > 1) return false;
			else if (Objects.Count == 1) return true;
			else return false;
		}
		/// <summary>
        /// Отображает объект в карточке
        /// Object имеет уже установленное значение
		/// </summary>
		public override void ShowView()
		{
			base.ShowView();

			global::Calculation.Interfaces.IHistory hh = DatabaseHelper.Connector.GetService<global::Calculation.Interfaces.IHistory>();
			DataTable tb = hh.GetHistory(Objects[0].ObjectId);


			ChapterElement ch = new ChapterElement();
            ch.ViewIndex = 0;
            ch.ObjectId = Guid.NewGuid();
            ch.SetFlag(ObjectFlags.Cached);
            ch.ParentChapter = Part.ActivePart.Config.AllChapters;
            ch.Part = Part.ActivePart;
            ch.Properties.Add(new PropertyTemplate("Date", "Дата") { Type = PropertyType.DateTime });
			ch.Properties.Add(new PropertyTemplate("User", "Пользователь") { Type = PropertyType.Text });
			ch.Properties.Add(new PropertyTemplate("Change", "Изменение") { Type = PropertyType.Text });
			ch.Properties.Add(new PropertyTemplate("OldValue", "Старое значение") { Type = PropertyType.Text });
			ch.Properties.Add(new PropertyTemplate("NewValue", "Новое значение") { Type = PropertyType.Text });
            ch.Properties.Add(new PropertyTemplate("Connection", "Соединение") { Type = PropertyType.Text });

			// Rows are ordered by change date.
			ch.SortName = "Date";
			ch.Filter.VisibleFields.Add(new Calculation.Database.Filters.Prop("User", false));
			ch.Filter.VisibleFields.Add(new Calculation.Database.Filters.Prop("Change", false));
			ch.Filter.VisibleFields.Add(new Calculation.Database.Filters.Prop("OldValue", false));
			ch.Filter.VisibleFields.Add(new Calculation.Database.Filters.Prop("NewValue", false));
			ch.Filter.VisibleFields.Add(new Calculation.Database.Filters.Prop("Date", false));
            ch.Filter.VisibleFields.Add(new Calculation.Database.Filters.Prop("Connection", false));


			var list = new ObjectBaseList();
			Type type = DBWrapperCreator.GetCodeType(ch);
			if (type != null)
			{
				foreach (DataRow row in tb.Rows)
				{
					var r = Activator.CreateInstance(type) as Row;
					r.Part = ch.Part;
					r.Chapter = ch;
					r.InitNew();
					r["Date"] = row["ChangeDate"];
					// UserId must convert to an int; a DBNull value throws here. An id with no
					// matching user leaves User empty.
					DBObject obj = DataSchema.Instance.AllUsers.FindById(Convert.ToInt32(row["UserId"]));
					if (obj != null) r["User"] = obj.Caption;
					r["Change"] = row["ChangeText"];
					r["Connection"] = row["Connection"];
					// Convert.ToString turns DBNull into an empty string, so such records skip the
					// property handling and keep the raw change text.
					String type2 = Convert.ToString(row["ChangeType"]);
					if (!String.IsNullOrEmpty(type2))
					{
                        if (type2.StartsWith("ChangeProperty_"))
						{							
							// Replace removes every occurrence of the prefix, not only the leading
							// one. For example, "ChangeProperty_Mass" gives "Mass".
							String tt = type2.Replace("ChangeProperty_", "");
                            // Objects[0] must implement IElementWithProperties, otherwise the
                            // as-cast gives null and this line throws.
                            var tmp = (Objects[0] as IElementWithProperties).PropertiesTemplates[tt];
							// A name ending in "_F" is looked up without that suffix, and the
							// result overrides the first lookup. For example, "Mass_F" uses the
							// template "Mass". The text replacement and value formatting below
							// still use "Mass_F".
							if (tt.EndsWith("_F"))
							{
                                tmp = (Objects[0] as IElementWithProperties).PropertiesTemplates[tt.Replace("_F", "")];
							}
							// Without a template, Change keeps the raw property name and OldValue
							// and NewValue stay unset.
							if (tmp != null)
							{
								r["Change"] = ((string)r["Change"]).Replace(tt, tmp.Caption);
                                r["OldValue"] = FieldChange.GetViewValue(Objects[0] as IElementWithProperties, tt, Convert.ToString(row["OldValue"]));
                                r["NewValue"] = FieldChange.GetViewValue(Objects[0] as IElementWithProperties, tt, Convert.ToString(row["NewValue"]));
							}
						}
					}
					list.Add(r);
				}
			}
            Grid.RowSource = list;
		}
		/// <summary>
		/// Имя вида
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{			
            return "История изменений";
		}
		/// <summary>
		/// Можем ли мы применить к объекту выполнение выбранной команды.
		/// Используется в контекстных меню.
		/// Параметры команды стоит заполнять при вызове Status, так как при Execute заново формировать объект команды не будут
		/// </summary>
		/// <param name="sender">Команда</param>
		/// <returns>True - команда доступна, False - команда недоступна</returns>
		public override bool CanShowInContextMenu(global::Calculation.Interfaces.ICommand sender)
		{
			switch(sender.CommandName)
			{
				case "VersionOpenCard":
					return Grid.Selected.Count == 1;
				default: return false;
			}
		}
		/// <summary>
		/// Выполняет зaпрошенную функцию. Текущий стэк команд генерируемый
		/// из основной программы передается в качестве параметра
		/// </summary>
		/// <param name="sender">Команда</param>
		/// <returns></returns>
		public override bool Status(global::Calculation.Interfaces.ICommand sender)
		{
			switch(sender.CommandName)
			{
				case "VersionOpenCard":
					sender.Enabled = Grid.Selected.Count == 1;
					return true;			
				default:return false;
			}
		}
		/// <summary>
		/// Выполняет зaпрошенную функцию. Текущий стэк команд генерируемый
		/// из основной программы передается в качестве параметра
		/// </summary>
		/// <param name="sender">Команда</param>
		/// <returns></returns>
		public override bool Execute(global::Calculation.Interfaces.ICommand sender)
		{
			switch(sender.CommandName)
			{
				case "VersionOpenCard":
					{						
						DBObject obj = Grid.Selected[0];
						CardForm form = new CardForm();
						form.CurrentObject = obj;
						form.Show();
						return true;
					}
				default:return false;
			}
		}
		void Grid_SelectionChanged(object sender, EventArgs e)
		{
			
		}
		#endregion
	
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose( bool disposing )
		{
			if( disposing && (components != null) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Grid = new Calculation.Controls.IxsafenDataGridView();
			((System.ComponentModel.ISupportInitialize)(this.popupMenu)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.Grid)).BeginInit();
			this.SuspendLayout();
			// 
			// Grid
			// 
			this.Grid.Chapter = null;
			this.Grid.Dock = System.Windows.Forms.DockStyle.Fill;
			this.Grid.Location = new System.Drawing.Point(0, 0);
			this.Grid.MultiSelect = false;
			this.Grid.Name = "Grid";
			this.Grid.NeedCreateGridRowSource = true;
			this.Grid.OpenCardForAllSelected = false;
			this.Grid.OpenCardModal = true;
			this.Grid.PlainGrid = false;
			this.Grid.ShowActualVersions = false;
			this.Grid.ShowBaseVersions = false;
			this.Grid.ShowHaveParent = false;
			this.Grid.ShowNonActualVersions = true;
			this.Grid.ShowStatus = true;
			this.Grid.ShowToolbar = false;
			this.Grid.Size = new System.Drawing.Size(644, 350);
			this.Grid.TabIndex = 4;
			this.Grid.UseCachedObject = false;
			this.Grid.VisibleCommands = Calculation.Controls.VisibleDataControlCommandEnum.All;
			this.Grid.SelectionChanged += new System.EventHandler(this.Grid_SelectionChanged);
			// 
			// HistoryCardView
			// 
			this.Controls.Add(this.Grid);
			this.Name = "HistoryCardView";
			this.barManagerBase.SetPopupContextMenu(this, this.popupMenu);
			this.Size = new System.Drawing.Size(644, 350);
			this.Controls.SetChildIndex(this.Grid, 0);
			((System.ComponentModel.ISupportInitialize)(this.popupMenu)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.Grid)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
