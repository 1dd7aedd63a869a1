/*
 * Shows the links of one Row in a LinkGridTreeViews grid and wraps the grid in a toolbar, context
 * menu and status strip driven by named commands. Status sets each command's visibility from the
 * VisibleCommands flags and its enablement from CanModify and the selection, and Execute
 * dispatches each command by name. AddLink runs a loop of dialogs, collects the new links, then
 * attaches them to Grid.Row and refreshes the tree, while removal works through each selected
 * link. Before and After events let a host cancel, replace or observe each add and remove.
 * SetObject supplies the row and link list that all of this works on.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;


using System.ComponentModel;
using System.Data;
using Calculation.Service;
using Calculation.Database;
using Calculation.Controls.Dialogs;
using Calculation.BaseControls;
using Service;
using DevExpress.XtraEditors;
using DevExpress.XtraBars;


namespace Calculation.Controls
{

	public class IxsafenPlainLinkDataControl : IxsafenUserControl, ISupportInitialize, IShowCard
	{
		/// <summary>
		/// Created in InitializeComponent; its Row is the object that links are added to and
		/// removed from.
		/// </summary>
		public LinkGridTreeViews Grid;





		private bool showCachedCard = false;

		/// <summary>
		/// When true, AddLink places newly created objects under Grid.Row or under that row's
		/// parent.
		/// </summary>
		private bool setNewAsChild = false;

		/// <summary>
		/// Flags that decide which commands are visible; Status and OpenCard treat the value 0 as
		/// showing everything.
		/// </summary>
		private PlainVisibleLinkCommandEnum visibleCommandEnum = PlainVisibleLinkCommandEnum.All;

		/// <summary>
		/// When true, removing a link also registers its child object with the row as deleted.
		/// </summary>
		private bool removeWithObject = false;

		/// <summary>
		/// When true, AddLink shows a RowDialog for each newly created object before linking it.
		/// </summary>
		private bool showCreateDialog = true;

		private bool showToolbar = true;

		private bool autoCreate = false;

		private Calculation.Database.LinkList visibleLinks = new Calculation.Database.LinkList ();

		private DBObjectList rowsource = null;

		/// <summary>
		/// Backing value for the explicit IShowCard.ShowCachedCard; OpenCard treats it as a second
		/// reason to open a cached card.
		/// </summary>
		private bool iShowCardShowCachedCard = false;

		public IxsafenPlainLinkDataControl()
		: base()
		{
			// InitializeComponent creates Grid, which every step below uses.
			this.InitializeComponent ();
			// Commands, icons and status items are set up only at run time, so the designer never
			// loads images or calls UpdateStatus.
			if (!DesignMode)
			{
				// Turns off in-place editing and overrides the value set in InitializeComponent,
				// so changes go through the commands and dialogs.
				this.Grid.EnableEditing = false;
                this.ContextMenuStrip = null;
				// Each name registered here is matched by a case in Execute or Status; names
				// without a case fall through to the base class.
				AddCommand("CreateRow", "Создать новый объект", ImageLoader.LoadImage("link_new16.png"), true);

				AddCommand("CreateVersion", "Создать версию объекта", ImageLoader.LoadImage("gear_new16.png"), true);

				AddCommand("AddRow", "Добавить", ImageLoader.LoadImage("link_add16.png"), true);

				AddCommand("AddFromCommonChapter", "Добавить из общих данных", ImageLoader.LoadImage("environment_add16.png"), true);

				AddCommand("RemoveLink", "Удалить связь", ImageLoader.LoadImage("link_delete16.png"), true);

				AddCommand("SelectColumns", "Настроить столбцы", global::Service.IxsafenIcons.FilterImage, true);

				AddCommand("Refresh", "Обновить", ImageLoader.LoadImage("refresh16.png"), true, false, true);

				AddCommand("Find", "Найти", ImageLoader.LoadImage("findGrid.png"), true);

				// Ctrl+A selects all rows; Status enables this hotkey only while focus is inside
				// this control.
				Command comm=AddCommand("SelectAll", "Выделить все", ImageLoader.LoadImage("Select All.png"), true);
                comm.HotKey = Keys.A | Keys.Control;

				AddCommand("OpenCard", "Свойства объекта", ImageLoader.LoadImage("Card16.png"), true, false, true);


                AddCommand("Print", "Печать", ImageLoader.LoadImage("print.png"), true);
                AddCommand("ToExcel", "Передать в Excel", ImageLoader.LoadImage("Doc-Excel.png"), true);


				UpdateStatus();



				// Three empty status items are added in order; SetObject writes the total into
				// index 0 and Grid_SelectionChanged writes the selection count into index 1, so
				// this order matters.
				statusStrip.AddItem(new IxsafenToolStripItem("",null));
				statusStrip.AddItem(new IxsafenToolStripItem("",null));
                statusStrip.AddItem(new IxsafenToolStripItem("", null));
                Grid.PopupMenu = this.contextMenu;

			}
		}
		/// <summary>
		/// Finds a status item by Name and updates it, or appends a new one when none matches; if
		/// several items share the name, the last one found is used. Example: calling
		/// SetStatus("x", "Ready", img, obj) twice creates one item on the first call and only
		/// updates its caption, glyph and item on the second.
		/// </summary>
		public void SetStatus(string name, string text, System.Drawing.Image image, object item)
		{
			IxsafenToolStripItem status=null;
			foreach (BarItemLink bl in this.statusStrip.ItemLinks)
			{
				if (bl.Item.Name == name)
				{
					status = bl.Item as IxsafenToolStripItem;
				}
			}
			if (status == null)
			{
				status = new IxsafenToolStripItem(text, item);
				statusStrip.AddItem(status);

			}
			status.Glyph = image;
			status.Caption = text;
			status.Name = name;
			status.Item = item;
		}






		/// <summary>
		/// Stored here and pushed into the grid, so that OpenCard and the grid agree on using
		/// cached objects.
		/// </summary>
		public bool UseCachedObject
		{
			get	
			{
				return showCachedCard;
			}
			set
			{
				showCachedCard=value;
				Grid.UseCachedObject=value;
			}			
		}
		public CompareChaptersEnum СompareChapters
		{
			get
			{
				return Grid.СompareChapters;
			}
			set
			{
				Grid.СompareChapters=value;
			}
		}





		/// <summary>
		/// Opens a modal card for the child object of the first selected link, then refreshes the
		/// control. A new object is always shown from the cache, as is any object when
		/// UseCachedObject or IShowCard.ShowCachedCard is set. Nothing happens when no link is
		/// selected, or when the OpenCard flag is hidden outside debug mode.
		/// </summary>
		public void OpenCard()
		{
			if ((VisibleCommands == 0 || FlagsEditor.FlagExist(VisibleCommands, PlainVisibleLinkCommandEnum.OpenCard)) || Options.Instance.ViewOptions.DebugMode)
			{
				if (Grid.SelectedLinks.Count == 0)
					return;
				DBObject row=Grid.SelectedLinks[0].ChildRow;
				CardForm card=new CardForm();
				bool useCachedObject=this.UseCachedObject;
				if (!useCachedObject && row.IsNew)
					useCachedObject=true;
				if (!useCachedObject && ((IShowCard)this).ShowCachedCard)
					useCachedObject=true;
				// The card gets the link itself under the key "Link", alongside the child object.
				card.CurrentObjectsDict["Link"]= this.Grid.SelectedLinks[0];
				card.UseCachedObject=useCachedObject;
				card.CurrentObject=row;
				card.ShowDialog();
				// A form shown with ShowDialog is not disposed when it closes, so it is disposed
				// here.
				card.Dispose();
				this.Refresh();
			}
		}
		/// <summary>
		/// Returns true for a command handled here; any other name goes to the base class.
		/// </summary>
		public override bool Execute(Command sender) 
		{
			switch(sender.CommandName)
			{
				case "Refresh":
					// RefreshGrid handlers run before the grid itself refreshes.
					OnRefreshGrid( EventArgs.Empty);
					Grid.Refresh();
					return true;
				case "OpenCard":
					OpenCard();
					return true;
				case "SelectColumns":
					// Column setup is skipped while the filter is locked, but the command still
					// counts as handled.
					if (!Grid.LockFilter)
						Grid.FilterProperties(null);
					return true;

				case "Find":
					Grid.ShowSearchBox("");
					return true;
				case "SelectAll":
					Grid.SelectAll();
					return true;
				case "CreateRow":
					AddLink(true, false, false);
					return true;
				case "CreateVersion":
					AddLink(false, true, false);
					return true;
				case "AddRow":
					AddLink(false, false, false);
					return true;
                case "Print":
                    Grid.Print();
                    return true;
                case "ToExcel":
                    Grid.ExportToXLS();
                    return true;
				case "AddFromCommonChapter":
					AddLink(false, false, true);
					return true;
				case "RemoveLink":
                    // Each selected link whose CanDelete is true raises BeforeLinkRemoved; a
                    // handler can set Cancel to keep that link while the rest are still processed.
                    // Links that cannot be deleted are skipped without notice.
                    foreach (Link link in Grid.SelectedLinks)
                    {
                        if (link.CanDelete())
                        {
                            PlainLinkDataControlEventArgs args = new PlainLinkDataControlEventArgs(link);
                            OnBeforeLinkRemoved(args);
                            Row objRow = Grid.Row;
                            if (!args.Cancel)
                            {
                                objRow.RemoveLink(link);

                                // With RemoveWithObject, the child object is also passed to the
                                // row's AddDeleted.
                                if (RemoveWithObject && link.ChildRow != null)
                                    objRow.AddDeleted(link.ChildRow);
                                OnAfterLinkRemoved(new PlainLinkDataControlEventArgs(link));

                            }
                        }
				}
                    
				// The tree is rebuilt and the change is raised even when nothing was removed.
				Grid.UpdateTree();
				Grid.ExpandAll();
				Grid.OnChanged();
				return true;
				
			}
			return base.Execute(sender);
		
		}
		public bool SetNewAsChild
		{
			get
			{
				return setNewAsChild;
			}
			set
			{
				setNewAsChild=value;
			}
		}
		public PlainVisibleLinkCommandEnum VisibleCommands
		{
			get
			{
				return visibleCommandEnum;
			}
			set
			{
				// Setting this at run time re-evaluates command state at once, so commands hide or
				// show immediately.
				visibleCommandEnum=value;
				if (!DesignMode)
					UpdateStatus();
			}
		}
		public event EventHandler RefreshGrid;
		protected virtual void OnRefreshGrid(EventArgs e)
		{
			if (RefreshGrid != null) 
			{
				RefreshGrid(this, e);
			}
		}
		public bool RemoveWithObject
		{
			get
			{
				return  removeWithObject;
			}
			set
			{
				removeWithObject=value;
			}
		}
		public bool ShowCreateDialog
		{
			get
			{
				return  showCreateDialog;
			}
			set
			{
				showCreateDialog=value;
			}
		}
		/// <summary>
		/// Returns the links it attached to Grid.Row, raising AfterLinkAdded for each one. newObj
		/// creates a new object, newVersion versions an object the user picks, fromCommon links
		/// objects from the common part, and all false links existing objects picked in a dialog;
		/// newObj is checked first when several are set. The loop repeats while a dialog returns
		/// Retry, so the user can add several batches; a Cancel from BeforeLinkAdded returns at
		/// once with what was collected, none of it attached.
		/// </summary>
		public List<BaseLink> AddLink(bool newObj, bool newVersion, bool fromCommon)
		{
			List<BaseLink> result = new List<BaseLink>();
			// Without a selected link template there is no target chapter, so the result stays
			// empty.
			if (Grid.SelectedLinkTemplate == null)
				return result;
			Row objRow=Grid.Row;
			bool flag = true;
			while (flag)
			{
				// BeforeLinkAdded is raised on every pass of the loop, not only once.
				PlainLinkDataControlEventArgs args = new PlainLinkDataControlEventArgs(null);
				OnBeforeLinkAdded(args);
				if (args.Cancel)
					return result;
				// If a handler sets Handled, no dialog is shown and only the handler's Link, if
				// any, is attached.
				if (args.Handled == false)
				{
					if (newObj || newVersion)
					{


						ObjectBase objobj = null;
						if (newObj)
						{
							
							BaseChapter chrow=Grid.SelectedLinkTemplate.ChildChapter;
							// For a chapter of type Base, the user picks the chapter to create in
							// through ChapterSelectorDlg.
							if ( Grid.SelectedLinkTemplate.ChildChapter.ChapterType == ChapterType.Base)
							{
								chrow= ChapterSelectorDlg.Execute(Grid.SelectedLinkTemplate.ChildChapter, false);
							}
							objobj = chrow.CreateObject();
							if (chrow is Chapter)
							{
								ChapterElement chElem = ((chrow as Chapter).ChapterElement);
								if (chElem != null)
								{
									// A configured creation script prepares the new object;
									// otherwise a configured property with a property chapter is
									// filled by asking the user to pick an object.
									if (chElem.Options.CreationObjectScript != string.Empty)
										chElem.ExecuteScriptMethod(chElem.Options.CreationObjectScript, objobj);
									else
									{
										if (chElem.Options.CreeationObjectProperty != string.Empty && chElem.Properties[chElem.Options.CreeationObjectProperty] != null && chElem.Properties[chElem.Options.CreeationObjectProperty].PropertyChapter != null)
										{
											ObjectBase selectedObject =
												API.SelectObject(chElem.Properties[chElem.Options.CreeationObjectProperty].PropertyChapter, false, "");
											if (selectedObject == null)
											{
												// If the selection dialog returns nothing, the whole
												// loop ends; this object is not linked, but links
												// from earlier Retry passes are still attached
												// below.
												break;
											}
											(objobj as Row)[chElem.Options.CreeationObjectProperty] = selectedObject;
										}
									}
								}
							}
						}




						// Version creation runs once; the loop ends whatever the dialog returns.
						if (newVersion)
						{
							LinkDialog ld = new LinkDialog(Grid.SelectedLinkTemplate.ChildChapter, IxsafenDateTime.MaxTime);
							ld.ShowAdd = false;
							ld.MultiSelect = false;
							if (ld.ShowDialog() == DialogResult.OK)
							{
								if (ld.SelectedRows.Count > 0 && ld.SelectedRows[0] is ObjectBase)
									objobj = (ld.SelectedRows[0] as ObjectBase).CreateVersion();
							}
							flag = false;
						}
						if (objobj != null)
						{
							// A top-level row (ParentObjId 0) becomes the new object's parent;
							// otherwise the new object shares that row's parent. A negative
							// ParentObjId then leads to SetCheckOut on the new object.
							if (SetNewAsChild)
							{
								if (objRow.ParentObjId == 0)
									objobj.ParentObject = objRow;
								else
									objobj.ParentObjId = objRow.ParentObjId;
								if (objobj.ParentObjId < 0)
									objobj.SetCheckOut();
							}
							DialogResult dr = DialogResult.OK;
							if (ShowCreateDialog)
							{
								using(RowDialog dlg = new RowDialog(objobj))
								{
									dr = dlg.ShowDialog(this);
								}
							}
							// OK links the object and stops, Retry links it and loops to create
							// another, and any other result drops it and stops.
							if (dr == DialogResult.OK || dr == DialogResult.Retry)
							{
								if (dr == DialogResult.OK)
									flag = false;
								BaseLink lnk = objRow .CreateLink(typeof(Calculation.Database.Link), objobj);
								result.Add(lnk);
							}
							else
								flag = false;
						}
						else
							flag = false;
					}
					else if (fromCommon)
					{
						// Objects come from the common part's chapter with the same KeyChapter; if
						// there is none, the loop ends and nothing is added.
						Chapter ch = Part.CommonPart.FindChapter(Grid.SelectedLinkTemplate.ChildChapter.KeyChapter) as Chapter;
						if (ch != null)
						{
							LinkDialog ld = new LinkDialog(ch, IxsafenDateTime.MaxTime);
							DialogResult dr = ld.ShowDialog(this);
							if (dr == DialogResult.OK || dr == DialogResult.Retry)
							{
								for (int i = 0; i < ld.SelectedRows.Count; i++)
								{
									
									Row newRow=ld.SelectedRows[i] as Row;
									// Each picked common row is mapped to a local row tied to it
									// as MainProduct. When there is none, one is created through
									// the matching local chapter, and rows that cannot be mapped
									// are skipped.
									Row objRow2 = MainProductHelper.GetForMainProduct(newRow, Grid.SelectedLinkTemplate.ChildChapter);
									if (objRow2 == null)
									{
										Chapter objChapter = MainProductHelper.GetChapterForMainProduct(newRow.Chapter, Grid.SelectedLinkTemplate.ChildChapter);
										if (objChapter != null)
										{
											objRow2 = objChapter.CreateObject() as Row;
											objRow2.MainProduct = newRow;
											MainProductHelper.SetFromMainProduct(objRow2);
											objRow2.Create(false);
										}
									}
									if (objRow2 == null)
										continue;
									BaseLink lnk = objRow .CreateLink(typeof(Calculation.Database.Link), objRow2);
									result.Add(lnk);
								}
								if (dr == DialogResult.OK)
									flag = false;
							}
							else
								flag = false;
							ld.Dispose();
						}
						else 
							flag = false;
					}
					else
					{
						LinkDialog ld = new LinkDialog(Grid.SelectedLinkTemplate.ChildChapter, IxsafenDateTime.MaxTime);
						DialogResult dr = ld.ShowDialog(this);
						if (dr == DialogResult.OK || dr == DialogResult.Retry)
						{
							for (int i = 0; i < ld.SelectedRows.Count; i++)
							{
								BaseLink lnk = objRow .CreateLink(typeof(Calculation.Database.Link), ld.SelectedRows[i] as Row);
								result.Add(lnk);
							}
							if (dr == DialogResult.OK)
								flag = false;
						}
						else
							flag = false;
						ld.Dispose();
					}
				}
				else
				{
					// A handler that handled the add may supply the link to attach; if Link stays
					// null, nothing is added.
					if (args.Link != null)
					{
						result.Add(args.Link);
					}
					flag = false;
				}
			}
			// Links are attached only after the loop ends, so each dialog pass only collects them.
			foreach (Link lnk in result)
			{
				objRow .AddLink(lnk);
				OnAfterLinkAdded(new PlainLinkDataControlEventArgs(lnk));
			}
			// The grid is refreshed and notified of the change only when something was added.
			if (result.Count > 0)
			{
				Grid.UpdateTree();
				Grid.ExpandAll();
				UpdateStatus();
				Grid.OnChanged();
			}
			return result;
		}
		/// <summary>
		/// Editing needs a row that allows manual editing or has AllowEditing; Status applies this
		/// to every add and remove command.
		/// </summary>
		public bool CanModify()
		{

			return Grid != null && Grid.Row != null && (Grid.Row.CanManualEdit() || Grid.Row.AllowEditing);
		
		}
		public override bool Status(Command sender)
		{
			switch(sender.CommandName)
			{
				case "CreateRow":
					// A VisibleCommands value of 0 shows the command as if every flag were set.
					sender.Visible= VisibleCommands==0 ||  FlagsEditor.FlagExist(VisibleCommands, PlainVisibleLinkCommandEnum.CreateRow);
					sender.Enabled=CanModify();
					return true;
				case "CreateVersion":
					sender.Visible= VisibleCommands==0 ||  FlagsEditor.FlagExist(VisibleCommands, PlainVisibleLinkCommandEnum.CreateVersion);
					sender.Enabled=CanModify();
					return true;
				case "AddRow":
					sender.Visible= VisibleCommands==0 ||  FlagsEditor.FlagExist(VisibleCommands, PlainVisibleLinkCommandEnum.AddRow);
					sender.Enabled=CanModify();
					return true;
				case "AddFromCommonChapter":
					sender.Visible= VisibleCommands==0 ||  FlagsEditor.FlagExist(VisibleCommands, PlainVisibleLinkCommandEnum.AddFromCommonChapter);
					// Adding from common data also needs a common part to exist.
					sender.Enabled=CanModify() && Part.CommonPart!=null;
					return true;
				case "OpenCard":
					sender.Visible=(VisibleCommands==0 ||  FlagsEditor.FlagExist(VisibleCommands, PlainVisibleLinkCommandEnum.OpenCard))||Options.Instance.ViewOptions.DebugMode;
					// Enabled only when exactly one link is selected, although OpenCard always
					// opens the first one.
					sender.Enabled=Grid.SelectedLinks.Count==1;
					return true;
				case "RemoveLink":
					sender.Visible= VisibleCommands==0 ||  FlagsEditor.FlagExist(VisibleCommands, PlainVisibleLinkCommandEnum.RemoveLink);
					// Stays enabled only if at least one selected link reports CanDelete, so a
					// selection where no link can be deleted disables removal.
					sender.Enabled=Grid.SelectedLinks.Count>0 && CanModify();
					bool CanDelete = false;
					if (sender.Enabled)
					{
						foreach (DBObject DataRow in Grid.SelectedLinks)
						{
							if (DataRow.CanDelete())
							{
								CanDelete=true;
								break;
							}
						}
					}
					sender.Enabled = CanDelete;
					return true;
				case "SelectAll":
					sender.Visible= VisibleCommands==0 ||  FlagsEditor.FlagExist(VisibleCommands, PlainVisibleLinkCommandEnum.SelectAll);
					sender.Enabled=true;
					// The hotkey works only while this control contains focus and has an active
					// child control.
					sender.HotKeyEnabled = this.ContainsFocus && this.ActiveControl!=null;
					return true;
				case "Refresh":
					sender.Visible= VisibleCommands==0 ||  FlagsEditor.FlagExist(VisibleCommands, PlainVisibleLinkCommandEnum.Refresh);
					sender.Enabled=true;
					return true;
				case "Find":
					sender.Visible= VisibleCommands==0 ||  FlagsEditor.FlagExist(VisibleCommands, PlainVisibleLinkCommandEnum.Find);
					sender.Enabled=true;
					return true;
			};
			return base.Status(sender);
		
		}
		
		public bool ShowToolbar
		{
			get
			{
				return showToolbar;
			}
			set
			{
				showToolbar=value;
				this.bar.Visible=showToolbar;
			}
		}
		public bool MultiSelect
		{
			get
			{
				return Grid.MultiSelect;
			}
			set
			{
				Grid.MultiSelect=value;
			}
		}
		[
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Browsable(false)
		]
		public IComparer<Calculation.Database.DBObject> Comparer
		{
			get
			{
				return Grid.Comparer;
			}
			set
			{
				Grid.Comparer=value;
			}
		}

		[
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Browsable(false)
		]
		public List<ColumnInfo> UserColumns
		{
			get
			{
				return Grid.UserColumns;
			}
		}
		public string  VisibleLinkTemplate
		{
			get
			{
				return Grid.VisibleLinkTemplate;
			}
			set
			{
				Grid.VisibleLinkTemplate=value;
			}
		}
		[
		System.ComponentModel.Browsable(true),
		System.ComponentModel.DisplayName("Создавать автоматически")]
		public bool AutoCreate
		{
			get
			{
				return autoCreate;
			}
			set
			{
				autoCreate=value;
			}
		}


		/// <summary>
		/// Gives the grid the link list and the row, then writes the link count into the first
		/// status item; a null list shows a total of 0.
		/// </summary>
		public void SetObject(Calculation.Database.Row obj, Calculation.Database.LinkList links)
		{
			Grid.Links = links;
			Grid.Row = obj;

			// The total comes from the links passed in.
			statusStrip.ItemLinks[0].Item.Caption = "Всего: " + (links != null ? links.Count : 0).ToString() + "   ";
		}


		private void CreateGridRowSource(DBObjectList source)
		{


			statusStrip.ItemLinks[1].Item.Caption = "Выбрано: 0";
		}


		[
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Browsable(false)
		]
		public List<int> SelectedRows
		{
			get
			{
				return null;
			}
		}
		[
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Browsable(false)
		]
		public LinkList SelectedLinks
		{
			get
			{
				return Grid.SelectedLinks;
			}
			set
			{
				Grid.SelectedLinks = value;
			}
		}




		/// <summary>
		/// Raised once for each link, after AddLink has attached it to Grid.Row.
		/// </summary>
		public event PlainLinkDataControlEventHandler AfterLinkAdded;
		protected virtual void OnAfterLinkAdded(PlainLinkDataControlEventArgs e)
		{
			if (AfterLinkAdded != null) 
			{
				AfterLinkAdded(this, e);
			}
		}
		/// <summary>
		/// Raised at the start of each AddLink pass with a null Link; handlers may set Cancel to
		/// stop, or set Handled and Link to supply the link themselves.
		/// </summary>
		public event PlainLinkDataControlEventHandler BeforeLinkAdded;
		protected virtual void OnBeforeLinkAdded(PlainLinkDataControlEventArgs e)
		{
			if (BeforeLinkAdded != null) 
			{
				BeforeLinkAdded(this, e);
			}
		}

		/// <summary>
		/// Raised after a link is removed from the row and, with RemoveWithObject, after its child
		/// has been passed to AddDeleted.
		/// </summary>
		public event PlainLinkDataControlEventHandler AfterLinkRemoved;
		protected virtual void OnAfterLinkRemoved(PlainLinkDataControlEventArgs e)
		{
			if (AfterLinkRemoved != null) 
			{
				AfterLinkRemoved(this, e);
			}
		}
		/// <summary>
		/// Raised for each selected link that can be deleted; setting Cancel keeps that link.
		/// </summary>
		public event PlainLinkDataControlEventHandler BeforeLinkRemoved;
		protected virtual void OnBeforeLinkRemoved(PlainLinkDataControlEventArgs e)
		{
			if (BeforeLinkRemoved != null) 
			{
				BeforeLinkRemoved(this, e);
			}
		}
		/// <summary>
		/// Hides the base event and passes subscriptions on to Grid, so handlers run on the grid's
		/// own selection changes.
		/// </summary>
		public new event EventHandler SelectionChanged
		{
			add
			{
				Grid.SelectionChanged+=value;
			}
			remove
			{
				Grid.SelectionChanged-=value;
			}
		}


		#region ISupportInitialize Members

		public void BeginInit()
		{
			
		}

		public void EndInit()
		{
		
		}

		#endregion

		/// <summary>
		/// Writes the selection count into the second status item and re-evaluates commands, whose
		/// Enabled state for OpenCard and RemoveLink depends on the selection.
		/// </summary>
		private void Grid_SelectionChanged(object sender, EventArgs e)
		{
			statusStrip.ItemLinks[1].Item.Caption = "Выбрано: " + Grid.SelectedLinks.Count.ToString();
			UpdateStatus();

		}
		/// <summary>
		/// Has its own backing field, separate from UseCachedObject, but both setters write
		/// Grid.UseCachedObject, so the grid keeps whichever was set last.
		/// </summary>
		bool IShowCard.ShowCachedCard
		{
			get
			{
				return iShowCardShowCachedCard;
			}
			set
			{
				iShowCardShowCachedCard=value;
				Grid.UseCachedObject=value;
			}
		}

		private void Grid_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			OpenCard();
		}



		private System.ComponentModel.IContainer components = null;

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			bar=null;
			base.Dispose( disposing );
		}




		/// <summary>
		/// Creates Grid, docks it into panel1, and connects SelectionChanged and MouseDoubleClick
		/// to the handlers above.
		/// </summary>
		private void InitializeComponent()
		{
			this.Grid = new Calculation.Controls.LinkGridTreeViews();
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.contextMenu)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.Grid)).BeginInit();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.Grid);
			this.panel1.Size = new System.Drawing.Size(546, 254);
			// 
			// Grid
			// 
			this.Grid.Comparer = null;
			this.Grid.Dock = System.Windows.Forms.DockStyle.Fill;
			this.Grid.EnableEditing = true;
			this.Grid.FilterAutoload = true;
			this.Grid.FilterChapter = null;
			this.Grid.FilterName = "";
			this.Grid.Location = new System.Drawing.Point(0, 0);
			this.Grid.LockFilter = false;
			this.Grid.MultiSelect = false;
			this.Grid.Name = "Grid";
			this.Grid.PopupMenu = null;
			this.Grid.SelectedLink = null;
			this.Grid.SelectedObjects = new object[0];
			this.Grid.ShowHidden = true;
			this.Grid.Size = new System.Drawing.Size(546, 254);
			this.Grid.TabIndex = 3;
			this.Grid.UseCachedObject = false;
			this.Grid.SelectionChanged += new System.EventHandler(this.Grid_SelectionChanged);
			this.Grid.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.Grid_MouseDoubleClick);
			// 
			// IxsafenPlainLinkDataControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "IxsafenLinkDataControl";
			this.ck.SetPopupContextMenu(this, this.contextMenu);
			this.panel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.contextMenu)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.Grid)).EndInit();
			this.ResumeLayout(false);

		}
	}
}
