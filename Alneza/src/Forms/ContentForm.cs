/*
 * Shows a chapter tree on the left and, on the right, a grid of the objects in the selected
 * chapter, with an optional card panel below the grid for the selected object. Selecting a tree
 * node builds a view, loads its rows on a background task and installs the view as Grid; selection
 * changes then update the card and command status. Execute performs each command by its name,
 * Status sets its Enabled and Visible state, and CanShowInContextMenu filters by the focused
 * control. Database change notifications patch grid rows in place, and GetBuilder and
 * LoadConfiguration save and restore the window's state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;

using Calculation.Controls;
using Calculation.Controls.Dialogs;
using Calculation.Database;
using Calculation.BaseControls;
using Calculation.Controls.Interfaces;
using Service;
using Calculation.Database.Interfaces;
using Calculation.HelperClasses;
using Calculation.Common;
using Calculation.Controls.Service;
using Calculation.Controls.CommonControls;
using Calculation.Controls.CardViews;
using Calculation.Editors;
using Calculation.Controls.Forms;
using DevExpress.XtraBars;
using Calculation.Database.Service;
using System.Drawing;
using Calculation.Service;
using Calculation.Dialogs;
using Calculation.Interfaces;
using Calculation.Controls.Filters;

using SampleDesignerApplication;
using Calculation.Controls.FormsDesigner;
using Calculation.Controls.FormsDesigner.Controls;
using Controls.Selections;
using System.ComponentModel;


namespace Calculation.Forms
{
	/// <summary>
	/// Both selection interfaces return Grid.Selected, so other components read the same list the
	/// grid holds.
	/// </summary>
	public class ContentForm : IxsafenToolWindow, Calculation.Interfaces.IDBObjectSelected, Calculation.Controls.Interfaces.ISelectedItems
	{
		/// <summary>
		/// When true, DBMessagesService_AfterObjectChanges returns at once. Only the check-in
		/// command sets it to true, for the length of its loop, while it swaps grid rows itself.
		/// </summary>
		bool dBMessagesServiceLock = false;
		/// <summary>
		/// Backing field for Grid. Assign through the Grid property so that event handlers move
		/// from the old view to the new one.
		/// </summary>
		IView grid;
		/// <summary>
		/// Guid.Empty means the tree shows the whole configuration. Any other value limits the tree
		/// to that chapter when Part is assigned, and LoadConfiguration then shows the close
		/// button.
		/// </summary>
		Guid rootChapter = Guid.Empty;
		/// <summary>
		/// Floating CardForm windows opened from this form. They are tracked so they can be closed
		/// when the active part changes or their object is deleted. Dispose sets the list to null,
		/// so the card handlers check for null first.
		/// </summary>
		List<CardForm> cards = new List<CardForm>();
		int id = 0;
		/// <summary>
		/// When true, GetRows loads objects of type ForDelete, keeps only those with the Deleted
		/// flag, and most commands hide themselves in Status.
		/// </summary>
		bool recycleMode = false;
		/// <summary>
		/// The background row load in progress. UpdateRows aborts it before starting another, and
		/// GetRowsCompleted clears it.
		/// </summary>
		Task getRowsTask = null;
		System.ComponentModel.IContainer components = null;

		/// <summary>
		/// This constructor only sets paint styles and builds the controls. It registers no
		/// commands and subscribes to no database, schema or options events.
		/// </summary>
		public ContentForm()
		{
			// UserPaint, double buffering and AllPaintingInWmPaint together draw through an
			// off-screen buffer, which avoids flicker when the grid is swapped or refreshed.
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.DoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
			InitializeComponent();
		}

		/// <summary>
		/// This is the constructor used at run time. It subscribes to notifications, builds the
		/// Elements menu and toolbar commands on the host form, and installs an empty
		/// ContentFormGrid.
		/// </summary>
		public ContentForm(BaseForm form): base(form)
		{
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.DoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
			InitializeComponent();

			// Removed again in Dispose. Until then every object change reported by
			// DBMessagesService reaches this form.
			DBMessagesService.AfterObjectChanges += new AfterDBObjectActionEventHandler(DBMessagesService_AfterObjectChanges);
			DockableAreas = DockAreas.Document;

			// The admin and programmer menus are looked up on the host form. Later AddCommand
			// calls use their menu buttons, so the host form must already define both commands.
			Command adminMenu = form.FindCommand("MainContent_Admin");
			Command programmerMenu = form.FindCommand("MainContent_Programmer");
			// The top-level Elements menu. Most MainContent_ commands below hang under its menu
			// button and also go onto the Elements toolbar.
			Command elementsMenu = AddCommand1("Elements", "Элементы", null, false, true, "Help", null, false, null, null, false, null, null, this);

			DevExpress.XtraBars.Bar elementsBar = form.FindToolStrip("Elements");
			// Ctrl+N triggers AddElement, which Status enables only for chapters where new objects
			// can be created.
			Command command = AddCommand("AddElement", "Добавить", "addd.png", true, elementsMenu.GetMenuButton(), true, null, true, elementsBar, this);
			command.HotKey = Keys.N | Keys.Control;

			// A submenu for the parent-link commands. AddElementWithParent, RemoveParent and
			// MainContent_ParentView go into both its menu button and its context-menu button.
			Command parentMenu = AddCommand("MainContent_ParentMenu", "Родитель", "", true, elementsMenu.GetMenuButton(), true, null, false, elementsBar, this);
			command = AddCommand("AddElementWithParent", "Установить родителя", "add note.png", true, parentMenu.GetMenuButton(), true, parentMenu.GetContextMenuButton(), true, elementsBar, this);
			command = AddCommand("RemoveElement", "Удалить", "remove.png", true, elementsMenu.GetMenuButton(), true, null, true, elementsBar, this);
			command.HotKey = Keys.Control | Keys.Back | Keys.Space | Keys.MButton | Keys.RButton ;
			command = AddCommand("RemoveParent", "Удалить связь с родителем", "remove note.png", true, parentMenu.GetMenuButton(), true, parentMenu.GetContextMenuButton(), true, elementsBar, this);
			command.HotKey = Keys.Control | Keys.D;
			command = AddCommand("MainContent_ParentView", "Родитель...", "", true, parentMenu.GetMenuButton(), true, parentMenu.GetContextMenuButton(), false, elementsBar, this);
			command = AddCommand("MainContent_UndoRemove", "Отменить удаление", "removeUndo.png", true, elementsMenu.GetMenuButton(), true, null, true, elementsBar, this);
			command = AddCommand("MainContent_CreateCopy", "Создать копию", "Copy To.png", true, elementsMenu.GetMenuButton(), true, null, true, elementsBar, this);
			command.HotKey = Keys.Control | Keys.Q;
			command = AddCommand("MainContent_NewVersion", "Создать новую версию", "Version_New.png", true, elementsMenu.GetMenuButton(), true, null, true, elementsBar, this);
			// A submenu for replacement. MainContent_Replace and MainContent_ReplaceView are
			// placed under its menu and context-menu buttons.
			Command replaceMenu = AddCommand("MainContent_ReplaceMenu", "Заменитель", "", true, elementsMenu.GetMenuButton(), true, null, false, elementsBar, this);
			command = AddCommand("MainContent_Replace", "Заменить объект", "Replacer.png", true, replaceMenu.GetMenuButton(), true, replaceMenu.GetContextMenuButton(), true, elementsBar, this);
			command.HotKey = Keys.Control | Keys.R;
			command = AddCommand("MainContent_ReplaceView", "Заменитель...", "", true, replaceMenu.GetMenuButton(), true, replaceMenu.GetContextMenuButton(), false, elementsBar, this);
			// Grid_MouseDoubleClick also runs MainContent_Edit, so whatever Status decides for
			// this command also decides whether a double-click does anything.
			command = AddCommand("MainContent_Edit", "Редактировать", "EditObjectBase.png", true, true, elementsMenu.GetMenuButton(), true, null, true, elementsBar, this);
			command.HotKey = Keys.F4;
			command = AddCommand("MainContent_View", "Просмотр", "View.png", true, elementsMenu.GetMenuButton(), true, null, true, elementsBar, this);
			command.HotKey = Keys.F3;
			command = AddCommand("MainContent_OpenInWindow", "Открыть в новом окне", "window_view.png", false, elementsMenu.GetMenuButton(), true, null, false, elementsBar, this);
			// The App_ commands pass null where the MainContent_ commands pass a menu button, and
			// they are given the Elements toolbar.
			command = AddCommand("App_CheckOut", "Взять на изменение", "CheckOut.png", true, false, null, true, null, true, elementsBar, this);
			command.HotKey = Keys.F5;
			command = AddCommand("App_CheckIn", "Сдать изменения", "CheckIn.png", false, false, null, true, null, true, elementsBar, this);
			command.HotKey = Keys.F6;
			command = AddCommand("App_UndoCheckOut", "Отменить изменения", "UndoCheckOut.png", false, null, true, null, true, elementsBar, this);
			command.HotKey = Keys.F7;
			command = AddCommand("App_Lock", "Заблокировать", "LockObject.png", true, false, null, true, null, true, elementsBar, this);
			command = AddCommand("App_Unlock", "Разблокировать", "UnlockObject.png", false, null, true, null, true, elementsBar, this);
			command = AddCommand("App_Hide", "Скрыть", "lightbulb.png", true, false, null, true, null, true, elementsBar, this);
			command = AddCommand("App_Show", "Показать", "lightbulb_on.png", false, null, true, null, true, elementsBar, this);
			command = AddCommand("App_Commit", "Применить документ", "document_out.png", true, false, null, true, null, true, elementsBar, this);
			command = AddCommand("App_Rollback", "Отменить документ", "document_error.png", false, false, null, true, null, true, elementsBar, this);
			command = AddCommand("App_ReplaceObject", "Заменить объект", "Replacer.png", true, false, null, true, null, true, elementsBar, this);
			command = AddCommand("MainContent_Card", "Свойства объекта", "Card.png", true, true, elementsMenu.GetMenuButton(), true, null, true, elementsBar, this);
			command.HotKey = Keys.F2;
			command = AddCommand("MainContent_History", "История изменений", "History.png", true, elementsMenu.GetMenuButton(), true, null, true, elementsBar, this);
			command.HotKey = Keys.Control | Keys.W;
			command = AddCommand("MainContent_OpenScript", "Открыть скрипт", "", true, true, elementsMenu.GetMenuButton(), true, null, false, elementsBar, this);
			command = AddCommand("MainContent_OpenForm", "Открыть форму", "", true, true, elementsMenu.GetMenuButton(), true, null, false, elementsBar, this);
			command = AddCommand("MainContent_CreateSelection", "Создать выборку", "table_new.png", true, true, elementsMenu.GetMenuButton(), true, null, false, elementsBar, this);
			command = AddCommand("MainContent_EditSelection", "Редактировать выборку", "table_preferences.png", true, elementsMenu.GetMenuButton(), true, null, false, elementsBar, this);
			command = AddCommand("MainContent_DeleteSelection", "Удалить выборку", "table_delete.png", true,  elementsMenu.GetMenuButton(), true, null, false, elementsBar, this);
			command = AddCommand("MainContent_AddToSelection", "Добавить в выборку", "table_add.png", true,  elementsMenu.GetMenuButton(), true, null, false, elementsBar, this);
			command = AddCommand("MainContent_DeleteFromSelection", "Исключить из выборки", "table_delete.png", true, elementsMenu.GetMenuButton(), true, null, false, elementsBar, this);
			command = AddCommand("MainContent_AddDeleteCustomCommandsToolbar", "Панель быстрого запуска", "Toolbar.png", true, true, elementsMenu.GetMenuButton(), true, null, false, elementsBar, this);
			command = AddCommand("MainContent_ToBriefcase", "В портфель", "briefcase_into.png", true, elementsMenu.GetMenuButton(), false, null, false, elementsBar, this);
			command = AddCommand("MainContent_ToDataCollector", "В сборщик данных", "briefcase_into11.png", true, elementsMenu.GetMenuButton(), false, null, false, elementsBar, this);
			command.HotKey = Keys.Control | Keys.B;
			// These commands sit under the programmer menu. Status shows them only when
			// ViewOptions.DebugMode is on and the window is not in recycle mode.
			command = AddCommand("MainContent_ReSaveCards", "Пересохранить используя карточку", "", true, programmerMenu.GetMenuButton(), false, null, false, elementsBar, this);
			command = AddCommand("MainContent_ReSave", "Пересохранить", "", true, programmerMenu.GetMenuButton(), false, null, false, elementsBar, this);
			command = AddCommand("MainContent_ReSaveForms", "Пересохранить формы/скрипты", "", true, programmerMenu.GetMenuButton(), false, null, false, elementsBar, this);
			command = AddCommand("MainContent_FindTextForms", "Найти текст в формах/скриптах", "", true, programmerMenu.GetMenuButton(), false, null, false, elementsBar, this);
			command = AddCommand("MainContent_FindPropertyForms", "Найти свойства в формах/скриптах/разделе", "", true, programmerMenu.GetMenuButton(), false, null, false, elementsBar, this);
			command = AddCommand("MainContent_CheckForms", "Проверить формы/скрипты", "", true, programmerMenu.GetMenuButton(), false, null, false, elementsBar, this);
			command = AddCommand("MainContent_SaveMetadata", "Все метаданные в портфель", "", true, programmerMenu.GetMenuButton(), false, null, false, elementsBar, this);
			command = AddCommand("MainContent_SaveAllMetadata", "Все метаданные в файлы", "", true, programmerMenu.GetMenuButton(), false, null, false, elementsBar, this);
			// These commands sit under the admin menu. Their visibility depends on debug mode and,
			// for some of them, on the current user being an administrator.
			command = AddCommand("MainContent_ExecuteScript", "Выполнить скрипт", "", true, adminMenu.GetMenuButton(), false, null, false, elementsBar, this);
			command = AddCommand("MainContent_Test", "Панель администратора", "", true, adminMenu.GetMenuButton(), false, null, false, elementsBar, this);
			command = AddCommand("MainContent_MobileOptions", "Настройки мобильного приложения", "", true, adminMenu.GetMenuButton(), false, null, false, elementsBar, this);
			command = AddCommand("MainContent_CounterOptions", "Настройки счетчиков", "", true, adminMenu.GetMenuButton(), false, null, false, elementsBar, this);

			// The window icon is loaded from an embedded resource of this assembly.
			Bitmap image = ImageHelper.LoadImage(GetType(), "Calculation.Resources.Forms.explorer.png");
			Image = image;
			
			// A change of active part closes the floating cards and may close this window. An
			// options change reloads the grid. Dispose removes both subscriptions.
			DataSchema.Instance.ActivePartChanged += new EventHandler(Instance_ActivePartChanged);
			projectTree.MultiSelect = false;
			Options.Instance.Changed += new EventHandler(Instance_Changed);
			// This runs after InitializeComponent, which enables drag and drop on the tree, so the
			// value set here is the one in effect.
			projectTree.EnableDragDrop = false;

			// The initial view has no chapter. The Grid setter wires its events, so later handlers
			// can call Grid without a null check.
			Grid = new ContentFormGrid();

			// The main explorer window cannot be closed. ShowForm, LoadConfiguration for a rooted
			// window and RecycleMode turn the button on.
			ShowCloseButton = false;
		}


		/// <summary>
		/// Each changed object is passed to Grid.ReplaceObject, and the returned flags are ORed
		/// together. For example, if three objects change and only the second is in the grid,
		/// refresh becomes true and the grid is redrawn once.
		/// </summary>
		private void DBMessagesService_AfterObjectChanges(object sender, AfterDBObjectActionEventArgs e)
		{
			if (dBMessagesServiceLock) return;
			// With no rows loaded there is nothing to patch.
			if (Grid.RowSource == null) return;

			bool refresh = false;

			foreach (DBObjectActionObject d in e.Objects)
			{
				refresh |= Grid.ReplaceObject(d.Object);
			}
			// The redraw is skipped when the notification arrives on a thread other than the
			// control's own, because a control may only be touched from its owning thread.
			if (!InvokeRequired && refresh)
				(Grid as Control).Refresh();
		}

		/// <summary>
		/// Status is called first so that Enabled reflects the current selection. The command runs
		/// only if that check enables it, which gives a double-click the same rules as F4.
		/// </summary>
		private void Grid_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			Command c = commands.FindCommand("MainContent_Edit");
			if (c != null)
			{
				form.Status(c);
				if (c.Enabled)
				{
					form.Execute(c);
				}
			}
		}


		/// <summary>
		/// Passing null picks the List&lt;Guid&gt; overload, because null cannot convert to Guid.
		/// That path keeps the current selection after the reload.
		/// </summary>
		private void Instance_Changed(object sender, EventArgs e)
		{
			ReloadGrid(null);
		}

		private void Instance_ActivePartChanged(object sender, EventArgs e)
		{
			// ToList iterates a copy, because RemoveCard removes entries from cards and changing a
			// List while enumerating it would throw.
			foreach (CardForm cardForm in cards.ToList())
			{
				RemoveCard(cardForm);
			}
			// The window stays open only while its part has the same Id as the new active part.
			// Otherwise it closes.
			if (part != null && Part.ActivePart != null && part.Id == Part.ActivePart.Id) return;
			Close();
		}

	
		/// <summary>
		/// Restores the state written by GetBuilder. RootChapter has to be read before Part,
		/// because the Part setter uses RootChapter to limit the tree. Malformed Guid or integer
		/// values make new Guid or int.Parse throw.
		/// </summary>
		public override void LoadConfiguration(PersistStringBuilder builder)
		{
			if (builder.Properties.ContainsKey("RootChapter"))
			{
				RootChapter = new Guid(builder.Properties["RootChapter"]);
				
			}

			ShowCloseButton = RootChapter != Guid.Empty;

			if (builder.Properties.ContainsKey("Part"))
			{
				// If FindById returns nothing of type Part, Part becomes null and the Part setter
				// clears the tree configuration.
				int id = int.Parse(builder.Properties["Part"]);
				Part = DataSchema.Instance.Parts.FindById(id) as Part;
			}
			else
			{
				// Without a saved Part key the window uses the schema's active part.
				Part = DataSchema.Instance.ActivePart;
			}
			if ((builder != null) && (Part != null))
			{
				// A saved chapter id that no longer exists in the part is ignored, and the tree
				// keeps its default selection.
				if (builder.Properties.ContainsKey("SelectedChapter.Id"))
				{
					Guid id = new Guid(builder.Properties["SelectedChapter.Id"]);
					Calculation.Database.BaseChapter chapter = Part.FindChapter(id);
					if (chapter != null)
					{
						projectTree.SelectedChapter = chapter;
					}
				}
			}
			if (builder.Properties.ContainsKey("CardVisible"))
			{
				card.Visible = bool.Parse(builder.Properties["CardVisible"]);
				if (card.Visible)
				{
					// The saved height is applied only when the card is restored as visible.
					if (builder.Properties.ContainsKey("CardHeight"))
					{
						card.Height = int.Parse(builder.Properties["CardHeight"]);
					}
				}
			}
		}


		/// <summary>
		/// Writes the keys that LoadConfiguration reads. The selected chapter is saved by
		/// ProductId, which Part.FindChapter resolves on load. RootChapter is written only when it
		/// is not empty, which matches the default on load.
		/// </summary>
		protected override PersistStringBuilder GetBuilder()
		{
			PersistStringBuilder b = base.GetBuilder();
			if (SelectedChapter != null) b.Properties.Add("SelectedChapter.Id", SelectedChapter.ProductId.ToString());
			if (RootChapter != Guid.Empty) b.Properties.Add("RootChapter", RootChapter.ToString());
			if (Part != null) b.Properties.Add("Part", Part.Id.ToString());
			// The card exists after InitializeComponent, but Dispose sets it to null.
			if (card != null)
			{
				b.Properties.Add("CardVisible", card.Visible.ToString());
				b.Properties.Add("CardHeight", card.Height.ToString());
			}
			return b;
		}


		/// <summary>
		/// A new list is built on each read. It adds the card view's manager commands only while
		/// the card is visible and has a selected view, so the host sees them alongside this
		/// window's own commands.
		/// </summary>
		public override CommandList AppCommands
		{
			get
			{
				CommandList commands1 = new CommandList();
				commands1.AddCommands(base.AppCommands);
				if (card.Visible && card.SelectedView != null)
					commands1.AddCommands(card.SelectedView.Manager.Commands);
				return commands1;
			}
		}

		/// <summary>
		/// Setting this alone does not rebuild the tree. The Part setter reads it, so assign
		/// RootChapter before Part.
		/// </summary>
		public Guid RootChapter
		{
			get
			{
				return rootChapter;
			}
			set
			{
				rootChapter = value;
			}
		}

		/// <summary>
		/// The setter assigns base.Part first, then rebuilds the tree. If RootChapter resolves in
		/// the new part, only that chapter is shown and its caption becomes the window title;
		/// otherwise the title stays at the default. The card and grid rows are always cleared, so
		/// nothing from the previous part stays on screen.
		/// </summary>
		public override Part Part
		{
			get { return base.Part; }
			set
			{
				string caption = "Проводник";
				base.Part = value;
				if (part != null)
				{
					BaseChapter mainChapter = Part.FindChapter(RootChapter);
					if (mainChapter != null)
					{
						// Limiting AvailableChapters to the root chapter is what makes this a
						// rooted window.
						projectTree.AvailableChapters = new BaseChapterList(new[] { mainChapter });
						caption = mainChapter.Caption;
					}
					
					projectTree.Config = Part.Config;
					
					projectTree.ExpandAll();
				}
				else
					projectTree.Config = null;
				// The card and grid are reset even when the new part is null.
				card.CurrentObj = null;
				Grid.RowSource = null;
				TabText = caption.ToString();
				Text = caption.ToString();
			}
		}

		public BaseChapter SelectedChapter
		{
			get
			{
				return projectTree.SelectedChapter;
			}
			set
			{
				projectTree.SelectedChapter = value;
			}
		}

		public DBObjectList Selected
		{
			get
			{
				return Grid.Selected;
			}
		}


		private void MessagesService_AfterObjectChanges(object sender, AfterObjectChangesEventArgs e)
		{
			if (Grid.RowSource == null) return;

			foreach (DBObject dbo in e.Objs)
			{
				Grid.ReplaceObject(dbo);
			}
			(Grid as Control).Refresh();
		}


		/// <summary>
		/// Tree captions and command status may have changed while the window was hidden, so both
		/// are refreshed each time it becomes visible.
		/// </summary>
		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			if (Visible)
			{
				projectTree.UpdateCaptions();
				form.UpdateStatus(WindowCommands);
			}
		}

		protected override void OnClick(EventArgs e)
		{
			base.OnClick(e);
		}

		protected override void OnMouseClick(System.Windows.Forms.MouseEventArgs e)
		{
			base.OnMouseClick(e);
		}

		protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
		{
			base.OnMouseUp(e);
		}

		/// <summary>
		/// FormClosed is hooked so that a card the user closes removes itself from the list.
		/// </summary>
		private void AddCard(Calculation.Controls.Dialogs.CardForm form)
		{
			cards.Add(form);
			form.FormClosed += new FormClosedEventHandler(form_FormClosed);
		}

		void form_FormClosed(object sender, FormClosedEventArgs e)
		{
			// Dispose sets cards to null, but a card may still close afterwards.
			if (cards == null) return;
			cards.Remove(sender as Calculation.Controls.Dialogs.CardForm);
		}

		/// <summary>
		/// The handler is removed before Close, so closing does not call back into form_FormClosed
		/// for a card that has already been removed.
		/// </summary>
		private void RemoveCard(Calculation.Controls.Dialogs.CardForm form)
		{
			if (cards == null) return;
			cards.Remove(form);
			form.FormClosed -= new FormClosedEventHandler(form_FormClosed);
			form.Close();
		}

		/// <summary>
		/// The selection handler is called with null arguments, which it does not use, to resync
		/// the card and command status after the redraw.
		/// </summary>
		private void RefreshGrid()
		{
			(Grid as Control).Refresh();
			Grid_SelectionChanged(null, null);
			form.UpdateStatus(WindowCommands);
		}

		/// <summary>
		/// The returned object is the reloaded instance the grid holds in place of the one passed in,
		/// so that the selection finds it.
		/// </summary>
		private ObjectBase ReloadObject(ObjectBase obj, bool select, bool refresh)
		{
			// The copy loaded here is returned only when the grid's row source has no row with the
			// same ObjectId. Grid.RowSource is searched directly, so it must be set before this is
			// called.
			ObjectBase result = DatabaseHelper.Connector.LoadObject(obj.Id, typeof(ObjectBase), true, obj.Chapter) as ObjectBase;
			Grid.ReplaceObject(obj);
			result = Grid.RowSource.FindByObjectId(obj.ObjectId) as ObjectBase ?? result;
			if (select) SelectRow(result, refresh);
			return result;
		}

		/// <summary>
		/// Batch callers pass false and then call SelectRow with refresh true once, so the status
		/// is updated a single time.
		/// </summary>
		private void AddToRowsource(ObjectBase obj, bool refresh)
		{
			Grid.AddToRowsource(obj, refresh);
			if (refresh)
			{
				form.UpdateStatus(WindowCommands);
			}
		}

		private void DeleteFromRowsource(ObjectBase obj, bool refresh)
		{
			Grid.DeleteFromRowsource(obj, refresh);
		}

		/// <summary>
		/// Opens a rooted explorer window for the chapter on the main form. RootChapter is set
		/// before Part, and the window is docked before the chapter is selected. A caption, if
		/// given, replaces only TabText; Text keeps the chapter caption.
		/// </summary>
		public static ContentForm ShowForm(BaseChapter chap, string caption = null)
		{
			var result = new ContentForm(ServiceManager.Instance.MainForm);
			var newform = result;
			newform.RootChapter = chap.ProductId;
			newform.Part = DataSchema.Instance.ActivePart;
			newform.ShowCloseButton = true;
			(ServiceManager.Instance.MainForm as MainForm).AddDockControl(newform, DockState.Document);
			newform.SelectedChapter = chap;
			if (caption != null)
				newform.TabText = caption;
			newform.Refresh();
			return result;
		}

		/// <summary>
		/// Callers pass null when nothing was processed. The list then holds a single null entry,
		/// and Grid.SelectRows decides what that means.
		/// </summary>
		private void SelectRow(ObjectBase obj, bool refresh)
		{
			ObjectBaseList rows = new ObjectBaseList();
			rows.Add(obj);
			SelectRows(rows, refresh);
		}

		private void SelectRows(ObjectBaseList rows, bool refresh)
		{
			Grid.SelectRows(rows, refresh);
			if (refresh)
				form.UpdateStatus(WindowCommands);
		}

		/// <summary>
		/// Перезагружает объекты сетки сохраняя выделение
		/// </summary>
		/// <param name="guid">Guid объекта, который нужно выделить после перезагрузки, если не указан , то сохраняет выделение перезагружаемых объектов</param>
		public void ReloadGrid(Guid guid)
		{
			// Guid.Empty produces an empty list, not null. The overload below therefore clears the
			// selection in that case. Only a null list keeps the current selection.
			List<Guid> selectedGuids = new List<Guid>();
			if (guid != Guid.Empty) selectedGuids.Add(guid);
			ReloadGrid(selectedGuids);
		}

		/// <summary>
		/// While this counter is above zero, Grid_SelectionChanged does not push the selection into
		/// the card. A counter rather than a flag lets calls nest.
		/// </summary>
		int lockCard = 0;
		/// <summary>
		/// Перезагружает объекты сетки сохраняя выделение
		/// </summary>
		/// <param name="selectedGuids">Список Guid, объекты которого нужно выделить после перезагрузки, если очищен, сохраняет выделение перезагружаемых объектов</param>
		public void ReloadGrid(List<Guid> selectedGuids)
		{
			// Assigning RowSource and Selected can raise intermediate selection events. Those are
			// kept from the card, and the finally block reports the final selection once, even if
			// loading throws.
			lockCard++;
			try
			{
				List<Guid> guids = new List<Guid>();

				// Если указан guid, сохраняет его как выделенный
				if (selectedGuids != null)
					guids = selectedGuids;

				// Иначе список выделенных объектов
				else
				{
					foreach (ObjectBase row in Grid.Selected)
					{
						if (row != null)
							guids.Add(row.ObjectId);
					}
				}

				// Rows are reloaded synchronously here, unlike UpdateRows. Without a selected
				// chapter the existing row source is kept and searched, so it must not be null
				// when guids are given.
				if (projectTree.SelectedChapter != null)
				{
					ObjectBaseList list = GetRows(Grid);
					Grid.RowSource = list;
				}

				DBObjectList newSelected = new DBObjectList();

				// Reloading creates new instances, so the selection is matched by ObjectId. Guids
				// that are no longer present are dropped. For example, if A and B were selected
				// and B is gone after the reload, only A is selected.
				foreach (Guid guid in guids)
				{
					DBObject obj = Grid.RowSource.FindByObjectId(guid);
					if (obj != null)
						newSelected.Add(obj);
				}
				Grid.Selected = newSelected;
			}
			finally
			{
				lockCard--;
				Grid_SelectionChanged(Grid, EventArgs.Empty);
			}
		}


		/// <summary>
		/// Выполнение команды
		/// </summary>
		/// <param name="sender">интерфейс команды</param>
		public override bool Execute(ICommand sender)
		{
			// Each branch handles one command name and returns true. Unknown names return false.
			// Most branches read Grid.Selected[0] without checking, so they rely on Status having
			// enabled the command for a matching selection.
			string name = sender.CommandName;

			if (name == "AddElement")
			{
				id++;
				BaseChapter editChapter = projectTree.SelectedChapter;
				// Objects cannot be created in a selection chapter itself, so its source chapter
				// receives the new object.
				if (projectTree.SelectedChapter is Calculation.Database.SelectionChapter)
				{
					// Если это подраздел то вместо выборки будем использовать головной раздел
					// этой выборки для создания объекта
					editChapter = (projectTree.SelectedChapter as Calculation.Database.SelectionChapter).ChapterForSelection;
				}

				if (editChapter != null)
				{
					bool res = true;
					// A dialog result of Retry saves the object and goes round again to create
					// another. OK saves and stops, and any other result stops without saving.
					while (res)
					{
						// The new object is marked as checked out before the dialog opens, so the
						// dialog can edit it.
						ObjectBase row = editChapter.CreateObject();
						row.SetCheckOut();
						if (editChapter is Calculation.Database.Chapter)
						{
							ChapterElement ce = (editChapter as Calculation.Database.Chapter).ChapterElement;
							if (ce != null)
							{
								// A creation script takes precedence. The creation-property prompt
								// is used only when no script is configured.
								if (ce.Options.CreationObjectScript != string.Empty)
								{
									ce.ExecuteScriptMethod(ce.Options.CreationObjectScript, row);
								}
								else
								{
									// The prompt runs only when the property name is set, the
									// property exists and the property points to a chapter.
									if ((ce.Options.CreeationObjectProperty != string.Empty) && (ce.Properties[ce.Options.CreeationObjectProperty] != null) && (ce.Properties[ce.Options.CreeationObjectProperty].PropertyChapter != null))
									{
										ObjectBase row1 = API.SelectObject(ce.Properties[ce.Options.CreeationObjectProperty].PropertyChapter, false, "");
										// Cancelling the selection of the creation-property object
										// ends the whole command without showing the row dialog.
										if (row1 == null) break;
										(row as Row)[ce.Options.CreeationObjectProperty] = row1;
									}
								}
							}
						}

						RowDialog dialog = new RowDialog(row);
						using (dialog)
						{
							DialogResult dr = dialog.ShowDialog(this);
							if (dr == DialogResult.OK || dr == DialogResult.Retry)
							{
								// The object is created before the dialog's own save runs. It is
								// then added to the grid without a refresh, and SelectRow
								// refreshes once.
								row.Create(true);
								dialog.Save();
								AddToRowsource(row, false);
								SelectRow(row, true);
								if (dr == DialogResult.OK)
								{
									res = false;
									// An object whose chapter element has OpenForEdit is opened
									// only on OK, not after each Retry.
									if ((row is Row) && (row as Row).ChapterElement.ChapterElementFlags.HasFlag(ChapterElementFlagsEnum.OpenForEdit))
									{
										API.Open(row);
									}
								}
							}
							else res = false;
						}
					}
				}
				return true;
			}

			if (name == "MainContent_CreateCopy")
			{
				BaseChapter editChapter = projectTree.SelectedChapter;
				if (IxsafenMessage.ShowQuestion("Создать копию объекта?") == MessageResult.Yes)
				{
					// The first selected object is reloaded, and its FromRecycleLog flag is
					// cleared on that reloaded copy before it is passed to CreateClone.
					ObjectBase row1 = Grid.Selected[0] as ObjectBase;
					row1 = row1.Chapter.LoadObject(row1.Id, true, Calculation.Database.ObjectType.Object) as ObjectBase;
					row1.ResetFlag(ObjectFlags.FromRecycleLog);

					row1 = DatabaseHelper.Connector.CreateClone(row1, new ObjectCreateOptions()) as ObjectBase;
					AddToRowsource(row1, false);

					SelectRow(row1, true);
				}
				return true;
			}

			if (name == "RemoveElement")
			{
				RemoveElement();
				return true;
			}

			// Links the first selected object to a parent chosen in LinkDialog. The cast to
			// Chapter relies on Status, which enables this command only when the selected chapter
			// is a Chapter.
			if (name == "AddElementWithParent")
			{
				id++;
				DBObject obj0 = Grid.Selected[0];
				BaseChapter editChapter = projectTree.SelectedChapter;
				bool deleted = false;
				if (editChapter != null)
				{
					LinkDialog f = new LinkDialog(((editChapter as Calculation.Database.Chapter).ChapterElement as BaseChapter), IxsafenDateTime.MaxTime);
					ObjectBase obj = obj0 as ObjectBase;
					// The object is reloaded before the dialog opens. Even when the dialog is
					// cancelled, this reloaded instance is the one selected at the end.
					obj = DatabaseHelper.Connector.LoadObject(obj.Id, obj.GetType(), true, obj.Chapter) as ObjectBase;
					if ((f.ShowDialog() == DialogResult.OK) && (f.SelectedRows.Count > 0))
					{
						if (obj.CanCheckOut())
						{
							obj = DatabaseHelper.Connector.CheckOut(obj);
							// Here deleted means that this command checked the object out, so it
							// must check it back in after saving. An object already checked out by
							// the user stays checked out.
							deleted = true;
						}
						ObjectBase parentObj = f.SelectedRows[0] as ObjectBase;
						obj.SetParent(parentObj);
						DatabaseHelper.Connector.SaveRow(obj);
						if (deleted)
						{
							obj = DatabaseHelper.Connector.CheckIn(obj, true);
						}
					}
					SelectRow(obj, true);
					return true;
				}
				return true;
			}

			if (name == "RemoveParent")
			{
				DBObject obj0 = Grid.Selected[0];
				bool deleted = false;
				if (obj0 != null)
				{
					ObjectBase obj = obj0 as ObjectBase;
					// Same checkout, save and check-in pattern as AddElementWithParent, without a
					// dialog. The parent link is removed from a freshly loaded copy.
					obj = DatabaseHelper.Connector.LoadObject(obj.Id, obj.GetType(), true, obj.Chapter) as ObjectBase;
					if (obj.CanCheckOut())
					{
						obj = DatabaseHelper.Connector.CheckOut(obj);
						deleted = true;
					}
					obj.DeleteParent();
					DatabaseHelper.Connector.SaveRow(obj);
					if (deleted)
					{
						obj = DatabaseHelper.Connector.CheckIn(obj, true);
					}
					SelectRow(obj, true);
					form.UpdateStatus(WindowCommands);
				}
				return true;
			}

			if (name == "MainContent_UndoRemove")
			{
				DBObject obj0 = Grid.Selected[0];
				// Status offers this command only in recycle mode, where the grid lists deleted
				// objects, so the restored object is taken out of the grid.
				DatabaseHelper.Connector.UndoDelete(obj0 as ObjectBase, new ObjectCreateOptions());
				DeleteFromRowsource(obj0 as ObjectBase, true);
				form.UpdateStatus(WindowCommands);
				return true;
			}

			if (name == "MainContent_Card")
			{
				DBObject obj = Grid.Selected[0];
				// Each floating card is added to cards, so it closes when the part changes or its
				// object is deleted.
				CardForm db = new CardForm();
				db.CurrentObject = obj;
				db.Show();

				AddCard(db);
				return true;
			}

			if (name == "MainContent_OpenInWindow")
			{
				// If the grid has focus and a selection, the first selected object opens in a
				// docked CardViewForm. Otherwise the selected chapter opens in a new rooted
				// explorer window.
				if (ActiveControl == Grid && Grid.Selected.Count > 0)
				{
					DBObject obj = Grid.Selected[0];
					// Main form layout is suspended while the new document is docked, and the
					// finally block resumes it even if docking throws.
					ServiceManager.Instance.MainForm.SuspendLayout();
					try
					{
						CardViewForm form1 = new CardViewForm(form);
						form1.TabText = obj.Caption;
						form1.Text = form1.TabText;
						(ServiceManager.Instance.MainForm as MainForm).AddDockControl(form1, DockState.Document);
						form1.CurrentObject = obj;
					}
					finally
					{
						ServiceManager.Instance.MainForm.ResumeLayout();
					}
				}
				else
				{
					// RootChapter is set before Part, for the same reason as in ShowForm.
					ContentForm grid1 = new ContentForm(form);
					grid1.RootChapter = SelectedChapter.ProductId;
					grid1.Part = DataSchema.Instance.ActivePart;
					grid1.ShowCloseButton = true;
					(form as MainForm).AddDockControl(grid1, DockState.Document);
					grid1.SelectedChapter = SelectedChapter;
					grid1.Refresh();
				}
				return true;
			}

			if (name == "MainContent_ParentView")
			{
				DBObject obj0 = Grid.Selected[0];
				// Opens the parent only when one exists. Status already requires a non-empty
				// ParentId.
				ObjectBase result = (obj0 as ObjectBase).Parent;
				if (result != null)
				{
					CardForm card = new CardForm();
					card.CurrentObject = result;
					card.Show();
					AddCard(card);
				}
				return true;
			}

			if (name == "MainContent_ReplaceView")
			{
				DBObject obj0 = Grid.Selected[0];
				ObjectBase result = (obj0 as ObjectBase).Replaced;
				if (result != null)
				{
					CardForm card = new CardForm();
					card.CurrentObject = result;
					card.Show();
					AddCard(card);
				}
				return true;
			}

			if (name == "MainContent_History")
			{
				DBObject obj0 = Grid.Selected[0];
				// The local variable form hides the field, so this.form names the host form passed
				// to the history window.
				HistoryViewForm form = new HistoryViewForm(this.form);
				form.CurrentObject = obj0 as ObjectBase;
				(ServiceManager.Instance.MainForm as MainForm).AddDockControl(form, DockState.Document);
				return true;
			}

			if (name == "MainContent_NewVersion")
			{
				DBObjectList rows = Grid.Selected;
				ObjectBase row = rows[0] as ObjectBase;
				ObjectBase row1 = row;
				// The defaults are the current view time and SetAsParent false. The dialog may
				// change both and returns its own options object.
				ObjectCreateOptions options = new ObjectCreateOptions();
				options.Time = Options.Instance.ViewOptions.CurrentTime;
				options.SetAsParent = false;
				CreateVersionDialog res = new CreateVersionDialog(options, row);
				if (res.ShowDialog(ServiceManager.Instance.MainForm) == DialogResult.OK)
				{
					options = res.ObjectCreateOptions;
					// When the new version is set as parent, the options stop links and objects
					// from being created for it.
					if (options.SetAsParent)
					{
						options.CreateLinks = false;
						options.CreateObjects = false;
					}
					options.Edit = true;

					ObjectBase newRow = DatabaseHelper.Connector.CreateVersion(row, options);
					// The old row is removed and then reloaded by ObjectId. Both the reloaded old
					// version and the new version are added, and the new one is selected.
					// Selecting v1 thus leaves v1 and v2 in the grid with v2 selected.
					DeleteFromRowsource(row1, false);
					row = DatabaseHelper.Connector.LoadObject(row.ObjectId, row.GetType(), true, row.Chapter) as ObjectBase;
					AddToRowsource(row, false);
					AddToRowsource(newRow, false);
					SelectRow(newRow, true);
				}
				return true;
			}

			if (name == "MainContent_Replace")
			{
				DBObjectList rows = Grid.Selected;
				ObjectBase row = rows[0] as ObjectBase;
				ObjectBase row1 = rows[0] as ObjectBase;
				ObjectBase resultRow = null;
				bool checkOut = false;
				// An object that nobody holds (UserId 0) in Export edit mode is checked out first,
				// and checkOut records this so the checkout can be undone on cancel or failure.
				if (row.UserId == 0 && row.EditMode == Calculation.Database.EditMode.Export)
				{
					row = DatabaseHelper.Connector.CheckOut(row);
					checkOut = true;
				}
				// With no replacement set, the user picks one from the object's chapter as of its
				// creation time. With a replacement already set, resultRow stays null, so the save
				// below removes it; this matches the caption Status shows.
				if (row.ReplacedId == Guid.Empty)
				{
					LinkDialog f = new LinkDialog(row1.Chapter.IChapter, row1.CreationTime);
					f.MultiSelect = false;
					if (f.ShowDialog() == DialogResult.OK)
					{
						// OK with no row picked also leaves resultRow null.
						if (f.SelectedRows.Count == 1)
						{
							resultRow = f.SelectedRows[0] as ObjectBase;
						}
					}
					else
					{
						if (checkOut) DatabaseHelper.Connector.UndoCheckOut(row);
						return true;
					}
				}
				try
				{
					row.Replaced = resultRow;
					DatabaseHelper.Connector.SaveRow(row);
					if (checkOut) row = DatabaseHelper.Connector.CheckIn(row, true);
					// The flag is cleared after a successful check-in, so the catch block does not
					// undo a checkout that is already complete.
					checkOut = false;
					DeleteFromRowsource(row1, false);
					AddToRowsource(row, false);
					SelectRow(row, true);
				}
				catch
				{
					if (checkOut) DatabaseHelper.Connector.UndoCheckOut(row);
					throw;
				}
				return true;
			}

			if (name == "App_ReplaceObject")
			{

				// Replacement is done by ReplaceObjectHelper. Afterwards the grid is redrawn and
				// the card and status are resynced.
				ObjectBaseList rows = new ObjectBaseList(Grid.Selected);
				ReplaceObjectHelper rm = new ReplaceObjectHelper();
				rm.Replace(rows);
				RefreshGrid();
				return true;
			}

			if (name == "App_CheckIn")
			{
				DBObjectList rows = Grid.Selected;
				ObjectBase obj = null;
				// Notifications are held for the batch, and the form's own flag makes its handler
				// ignore any that arrive. Each checked-in row is swapped into the grid by hand. A
				// failure on one row is swallowed and the loop continues. The last checked-in
				// object is selected, or null if none.
				Wait.ShowWaitForm();
				DBMessagesService.Lock(true);
				dBMessagesServiceLock = true;
				for (int i = 0; i < rows.Count; i++)
				{
					ObjectBase row = rows[i] as ObjectBase;
					try
					{
                        if (row.CanCheckIn())
                        {
                            // CheckIn returns a new instance, which replaces the old row in the
                            // grid.
                            obj = DatabaseHelper.Connector.CheckIn(row, true);
                            DeleteFromRowsource(row, false);
                            AddToRowsource(obj, false);
                        }
                    }
					catch
					{
					}
				}
				DBMessagesService.Unlock();
				dBMessagesServiceLock = false;
				Wait.HideWaitForm();
				SelectRow(obj, true);
				return true;
			}

			if (name == "App_CheckOut")
			{
				// Same batch pattern as App_CheckIn, using CanCheckOut and CheckOut for each row.
				DBObjectList rows = Grid.Selected;
				ObjectBase obj = null;
				Wait.ShowWaitForm();
				DBMessagesService.Lock(true);
				dBMessagesServiceLock = false;
				for (int i = 0; i < rows.Count; i++)
				{
					ObjectBase row = rows[i] as ObjectBase;
					try
					{
						if (row.CanCheckOut())
						{
							obj = DatabaseHelper.Connector.CheckOut(row);
							DeleteFromRowsource(row, false);
							AddToRowsource(obj, false);
						}
					}
					catch
					{
					}
				}

				DBMessagesService.Unlock();
				dBMessagesServiceLock = false;
				Wait.HideWaitForm();
				SelectRow(obj, true);
				return true;
			}

			if (name == "App_UndoCheckOut")
			{
				DBObjectList rows = Grid.Selected;
				ObjectBase obj = null;
				if (IxsafenMessage.ShowQuestion("Отменить изменения?") == MessageResult.Yes)
				{
					DBMessagesService.Lock(true);
					dBMessagesServiceLock = false;
					foreach (ObjectBase row in rows)
					{
						try
						{
							// Undo is allowed for the row's own holder, or for an administrator
							// when someone holds the row. The row must also have no parent object
							// and must grant Edit permission. Status uses the same rule.
							if (((row.UserId == DatabaseHelper.Connector.CurrentUser.Id) || ((row.UserId != 0) && (User.CurrentUser.IsAdmin))) && row.ParentObjId == 0 && row.Permission.Edit)
							{
								obj = DatabaseHelper.Connector.UndoCheckOut(row);
								DeleteFromRowsource(row, false);
								AddToRowsource(obj, false);
							}
						}
						catch (Exception ex)
						{
							// Each row's error is shown and the loop goes on with the next row.
							Calculation.Controls.ExtensionsHelper.Show(ex, "");
						}
					}
					DBMessagesService.Unlock();
					dBMessagesServiceLock = false;
					if (obj != null) SelectRow(obj, true);
				}
				return true;
			}

			if (name == "App_Lock")
			{
				DBObjectList rows = Grid.Selected;
				ObjectBase obj = null;
				foreach (ObjectBase row in rows)
				{
					try
					{
						// Each lockable row is locked, and ReloadObject swaps the fresh instance
						// into the grid without selecting or refreshing. The last one is selected
						// once at the end.
						if (row.CanLock())
						{
							DatabaseHelper.Connector.LockRow(row);
							obj = ReloadObject(row, false, false);
						}
					}
					catch
					{
					}
				}

				SelectRow(obj, true);
				return true;
			}

			if (name == "App_Unlock")
			{
				DBObjectList rows = Grid.Selected;
				ObjectBase obj = null;
				foreach (ObjectBase row in rows)
				{
					try
					{
						if (row.CanUnlock())
						{
							// Mirrors App_Lock, using CanUnlock and UnLockRow.
							DatabaseHelper.Connector.UnLockRow(row);
							obj = ReloadObject(row, false, false);
						}
					}
					catch
					{
					}
				}

				SelectRow(obj, true);
				return true;
			}

			if (name == "App_Hide")
			{
				ObjectBase obj = null;
				if (IxsafenMessage.ShowQuestion("Скрыть выделенные элементы?") == MessageResult.Yes)
				{
					DBMessagesService.Lock(true);
					dBMessagesServiceLock = false;
					try
					{
						foreach (ObjectBase row in Grid.Selected)
						{
							// The Hidden flag is set and saved on each selected object, which is
							// then reloaded into the grid. The finally block releases
							// notifications even if a save throws.
							row.SetFlag(ObjectFlags.Hidden);
							row.Save(false);
							obj = ReloadObject(row, false, false);
						}
					}
					finally
					{
						DBMessagesService.Unlock();
						dBMessagesServiceLock = false;
					}
					if (obj != null) SelectRow(obj, true);
				}
				return true;
			}

			if (name == "App_Show")
			{
				ObjectBase obj = null;
				if (IxsafenMessage.ShowQuestion("Показать выделенные элементы?") == MessageResult.Yes)
				{
					DBMessagesService.Lock(true);
					dBMessagesServiceLock = false;
					try
					{
						foreach (ObjectBase row in Grid.Selected)
						{
							// Reverses App_Hide by clearing the Hidden flag on each selected
							// object.
							row.ResetFlag(ObjectFlags.Hidden);
							row.Save(false);
							obj = ReloadObject(row, false, false);
						}
					}
					finally
					{
						DBMessagesService.Unlock();
						dBMessagesServiceLock = false;
					}
					if (obj != null) SelectRow(obj, true);
				}
				return true;
			}

			if (name == "MainContent_Edit")
			{
				// An editor registered for the object's type takes precedence. Without one, the
				// object opens in a CardViewForm added as a document.
				EditorBase editor = EditorHelper.Instance.GetEditor(Grid.Selected[0].GetType(), Grid.Selected[0]);
				if (editor != null)
					editor.Edit(Grid.Selected[0]);
				else
				{
					CardViewForm cForm = new CardViewForm(form);
					DBObject obj = Grid.Selected[0];
					cForm.CurrentObject = obj;
					Calculation.Database.API.AddDocument(cForm);
				}
				return true;
			}

			if (name == "MainContent_View")
			{
				// Same lookup as MainContent_Edit, but calls the editor's View.
				EditorBase editor = EditorHelper.Instance.GetEditor(Grid.Selected[0].GetType(), Grid.Selected[0]);
				if (editor != null)
					editor.View(Grid.Selected[0]);
				else
				{
					CardViewForm cForm = new CardViewForm(form);
					DBObject obj = Grid.Selected[0];
					cForm.CurrentObject = obj;
					Calculation.Database.API.AddDocument(cForm);
				}
				return true;
			}

			if (name == "MainContent_AddDeleteCustomCommandsToolbar")
			{
				BaseChapter ch = projectTree.SelectedChapter;
				if (ch != null)
				{
					// The custom command is keyed by the chapter's Type. This branch toggles it,
					// then rebuilds all custom commands on the host form. Status derives the
					// Checked state from the same key.
					if (MainMenuCommandsHelper.Instance.FindCustomCommand(ch.Type) != null)
					{
						MainMenuCommandsHelper.Instance.RemoveCustomCommand(form, ch.Type);
					}
					else
					{
						MainMenuCommandsHelper.Instance.AddCustomCommand(ch.Type, "Chapter");
					}
					MainMenuCommandsHelper.Instance.CreateCustomCommands(form);
					form.UpdateStatus();
				}
				return true;
			}

			if (name == "MainContent_OpenScript")
			{
				ChapterElement ch = projectTree.SelectedChapter as ChapterElement;
				// The script name is looked up for the selected chapter element, and the two
				// script-form variants are collected. When both exist and differ, the user picks
				// one before it opens in its editor.
				string scriptName = ch.Connector.ConnectorData.ScriptManager.GetScriptName(ch);
				if (scriptName != null)
				{
					ObjectBaseList list = new ObjectBaseList();
					// Если есть непустой скрипт, добавляем форму вызывающую скрипт
					DataForm df1 = ch.Connector.ConnectorData.ScriptManager.GetScriptFormByName(scriptName, true);
					if (df1 != null)
						list.Add(df1);
					// Если есть скрипт, добавляем форму вызывающую скрипт
					DataForm df2 = ch.Connector.ConnectorData.ScriptManager.GetScriptFormByName(scriptName, false);
					if ((df2 != df1) && (df2 != null))
					{
						list.Add(df2);
					}
					if (list.Count > 1)
					{
						df1 = Calculation.Database.API.SelectObject(list, "") as DataForm;
					}
					if (df1 != null)
					{
						EditorBase editor = EditorHelper.Instance.GetEditor(df1.GetType(), df1);
						editor.Edit(df1);
					}
				}
				return true;
			}

			if (name == "MainContent_OpenForm")
			{
				ChapterElement ch = projectTree.SelectedChapter as ChapterElement;
				// Same flow as MainContent_OpenScript, with form names resolved through
				// FormManager.
				string scriptName = ch.Connector.ConnectorData.ScriptManager.GetFormName(ch);
				if (scriptName != null)
				{
					ObjectBaseList list = new ObjectBaseList();
					DataForm df1 = FormManager.Instance.GetDataFormByName(scriptName, true);
					if (df1 != null)
						list.Add(df1);
					DataForm df2 = FormManager.Instance.GetDataFormByName(scriptName, false);
					if ((df2 != df1) && (df2 != null))
					{
						list.Add(df2);
					}
					if (list.Count > 1)
					{
						df1 = Calculation.Database.API.SelectObject(list, "") as DataForm;
					}
					if (df1 != null)
					{
						EditorBase editor = EditorHelper.Instance.GetEditor(df1.GetType(), df1);
						editor.Edit(df1);
					}
				}
				return true;
			}

			if (name == "MainContent_CreateSelection")
			{
				BaseChapter editChapter = projectTree.SelectedChapter;
				// A new selection chapter goes under the selected chapter. It takes its
				// SelectionChapterId from a Chapter's ProductId or inherits it from a parent
				// selection; under a MainChapter it is left unset. If the editor is cancelled,
				// nothing is saved or added to the tree.
				if ((editChapter is Chapter) || (editChapter is MainChapter) || (editChapter is SelectionChapter))
				{
					SelectionChapter subChapter = new SelectionChapter();
					subChapter.Part = Part;
					subChapter.InitNew();
					subChapter.ParentChapter = editChapter;
					if (editChapter is Chapter) subChapter.SelectionChapterId = (editChapter as Chapter).ProductId;
					if (editChapter is SelectionChapter) subChapter.SelectionChapterId = (editChapter as SelectionChapter).SelectionChapterId;
					DialogResult dlgResult = SelectionChapterEditor.Execute(subChapter.Part, subChapter);
					if (dlgResult == DialogResult.OK)
					{
						subChapter.Save(false);
						editChapter.Chapters.Add(subChapter);
						projectTree.UpdateTree();
						projectTree.ExpandAll();
					}
				}
				return true;
			}

			if (name == "MainContent_EditSelection")
			{
				BaseChapter editChapter = projectTree.SelectedChapter;
				if (editChapter is SelectionChapter)
				{
					SelectionChapter subChapter = editChapter as SelectionChapter;
					DialogResult dlgResult = SelectionChapterEditor.Execute(subChapter.Part, subChapter);
					if (dlgResult == DialogResult.OK)
					{
						subChapter.Save(false);
						projectTree.UpdateCaptions();
					}
				}
				return true;
			}

			if (name == "MainContent_DeleteSelection")
			{
				BaseChapter editChapter = projectTree.SelectedChapter;
				if (editChapter is SelectionChapter)
				{
					SelectionChapter subChapter = editChapter as SelectionChapter;
					BaseChapter parent = subChapter.ParentChapter;
					if (IxsafenMessage.ShowQuestion("Удалить выборку?") == MessageResult.Yes)
					{
						// The selection is deleted in the database first, then detached from its
						// parent, and the tree is rebuilt.
						DatabaseHelper.Connector.DeleteObject(subChapter);
						parent.Chapters.Remove(subChapter);
						projectTree.UpdateTree();
						projectTree.ExpandAll();
					}
				}
				return true;
			}

	        if (name == "MainContent_DeleteFromSelection")
			{
				BaseChapter editChapter = projectTree.SelectedChapter;
				if (editChapter is SelectionChapter)
				{
					DBObjectList rows = Grid.Selected;
					DBObjectList rowSource = Grid.RowSource;

					SelectionChapter subChapter = editChapter as SelectionChapter;
					BaseChapter parent = subChapter.ParentChapter;
					if (IxsafenMessage.ShowQuestion("Исключить выбранные элементы из выборки?") == MessageResult.Yes)
					{
						foreach (ObjectBase row in rows)
						{
							// Every link in this selection whose child is the row is deleted, and
							// the row is removed from both the grid and the row source. The final
							// SelectRow(null) runs even when the user answers no.
							LinkList linkList = subChapter.Links.FindByChildRowId(row.ObjectId);
							foreach (BaseLink link in linkList)
							{
								link.Deleted = true;
								link.Delete();
							}
							DeleteFromRowsource(row, false);
							rowSource.Remove(row);
							
						}
					}
					SelectRow(null, true);
				}
				return true;
			}

			if (name == "MainContent_AddToSelection")
			{
				BaseChapter editChapter = projectTree.SelectedChapter;
				if (editChapter is SelectionChapter)
				{
					SelectionChapter subChapter = editChapter as SelectionChapter;
					BaseChapter parent = subChapter.IChapter;
					bool res = true;
					// The dialog lists the selection's source chapter, and ShowAdd is turned on. A
					// result of Retry adds the picked rows and shows the dialog again. Each picked
					// row gets a saved SelectionLink and a grid row, and the last one added is
					// selected.
					LinkDialog dlg = new LinkDialog(parent, DateTime.MaxValue);
					dlg.ShowAdd = true;
					ObjectBase ob = null;
					while (res)
					{
						DialogResult dialog = dlg.ShowDialog(this);
						if (dialog == DialogResult.OK || dialog == DialogResult.Retry)
						{
							SelectionLink link = null;
							foreach (ObjectBase selRow in dlg.SelectedRows)
							{
								link = subChapter.CreateLink(typeof(SelectionLink), selRow) as SelectionLink;

								link.Save(false);
								subChapter.Links.Add(link);
								AddToRowsource(selRow, false);
								ob = selRow;
							}
							if (dialog == DialogResult.OK)
								res = false;
						}
						else res = false;
					}
					SelectRow(ob, true);
				}
				return true;
			}

			if (name == "MainContent_ToBriefcase")
			{
				MainContent_ToBriefcase();
				return true;
			}

			if (name == "MainContent_ToDataCollector")
			{
				MainContent_ToDataCollector();
				return true;
			}

			if (name == "MainContent_ReSave")
			{
				MainContent_ReSave();
				return true;
			}

			if (name == "MainContent_ReSaveCards")
			{
				MainContent_ReSaveCards();
				return true;
			}

			if (name == "MainContent_ReSaveForms")
			{
				// With nothing selected, every form and report template is resaved. Otherwise only
				// the selected objects are resaved.
				if (grid.Selected.Count == 0) MainContent_ReSaveForms(null, true);
				else
				{
					MainContent_ReSaveForms(grid.Selected, true);
				}
				return true;
			}

			if (name == "MainContent_FindTextForms")
			{
				FindInMetadataHelper finder = new FindInMetadataHelper();
				finder.Find(new ObjectBaseList(grid.Selected));
				return true;
			}

			if (name == "MainContent_FindPropertyForms")
			{
				FindPropertyInMetadataHelper finder = new FindPropertyInMetadataHelper();
				finder.Find(new ObjectBaseList(grid.Selected), null, null, Calculation.Database.PropertyType.Link);
				return true;
			}

			if (name == "MainContent_CheckForms")
			{
				// Same routing as MainContent_ReSaveForms with save false, so the forms are
				// compiled and checked but not saved.
				if (grid.Selected.Count == 0) MainContent_ReSaveForms(null, false);
				else
				{
					MainContent_ReSaveForms(grid.Selected, false);
				}
				return true;
			}

			if (name == "MainContent_SaveMetadata")
			{
				MainContent_SaveMetadata();
				return true;
			}

			if (name == "MainContent_SaveAllMetadata")
			{
				MainContent_SaveAllMetadata();
				return true;
			}

			if (name == "MainContent_ExecuteScript")
			{
				MainContent_ExecuteScript();
				return true;
			}

			if (name == "MainContent_Test")
			{
				MainContent_Test();
				return true;
			}

			if (name == "MainContent_MobileOptions")
			{
				// Opens a form by name from FormManager as a document. MainContent_CounterOptions
				// below does the same with another form.
				FormUserControl f = FormManager.Instance.GetFormByName("MobileClientOptionsForm");
				Calculation.Database.API.AddDocument(f);

				return true;
			}

			if (name == "MainContent_CounterOptions")
			{
				FormUserControl f = FormManager.Instance.GetFormByName("CountersEditorForm");
				Calculation.Database.API.AddDocument(f);

				return true;
			}

			if (name == "App_Commit")
			{
				try
				{
					Wait.ShowWaitForm();
					// Selected rows are committed in ascending Id order, so Ids 7, 3 and 5 are
					// processed as 3, 5 and 7. Each row is reloaded and selected without a
					// refresh, and the wait form closes in the finally block.
					var orderedGrid = Grid.Selected.OrderBy(x => x.Id);
					foreach (ObjectBase row in orderedGrid)
					{
						API.Documents.Commit(row as Row, false);
						ReloadObject(row, true, false);
					}
				}
				finally
				{
					Wait.HideWaitForm();
				}
				(Grid as Control).Refresh();
				Refresh();
				return true;
			}

			if (name == "App_Rollback")
			{
				try
				{
					Wait.ShowWaitForm();
					// Same ordering and reload pattern as App_Commit, calling Rollback instead.
					var orderedGrid = Grid.Selected.OrderBy(x => x.Id);
					foreach (ObjectBase row in orderedGrid)
					{
						API.Documents.Rollback(row as Row);
						ReloadObject(row, true, false);
					}
				}
				finally
				{
					Wait.HideWaitForm();
				}
				(Grid as Control).Refresh();
				Refresh();
				return true;
			}

			// Command names not handled above return false.
			return false;
		}

		private void RemoveElement()
		{
			BaseChapter editChapter = projectTree.SelectedChapter;
			if (editChapter != null)
			{
				BaseChapter parentChapter = ((projectTree.SelectedNode.TopVisibleNode.Tag) as BaseChapter);
				DBObjectList rows = Grid.Selected;
				DBObjectList rowSource = Grid.RowSource;
				// The structure lock is taken before the dialog; the cancel path releases it.
				rowSource.LockStructureChanged();
				DBObjectList deleteRows = new DBObjectList();
				// The dialog returns the rows the user confirmed, or null on cancel.
				rows = DeleteListObjectsDialog.Execute(rows);
				if (rows == null)
				{
					rowSource.UnLockStructureChanged();
					return;
				}

				Wait.ShowWaitForm();

				DBMessagesService.Lock(false);
				try
				{
					int i = 0;
					// The first pass keeps the rows that can be deleted or are already deleted.
					// The second pass checks each of them again just before deleting it.
					while (i < rows.Count)
					{
						ObjectBase row = rows[i] as ObjectBase;
						if (row.CanDelete() || row.Deleted)
						{
							deleteRows.Add(row);
						}
						i++;
					}

					int j = 0;
					while (j < deleteRows.Count)
					{
						try
						{
							ObjectBase row = deleteRows[j] as ObjectBase;
							if (row.CanDelete() || row.Deleted)
							{
								if (DatabaseHelper.Connector.DeleteObject(row))
								{
									// Cards showing the deleted object are collected first and
									// closed afterwards, because RemoveCard changes cards and it
									// cannot change while being enumerated.
									List<CardForm> cardsToRemove = new List<CardForm>();
									foreach (CardForm form1 in cards)
									{
										if (form1.CurrentObject.ObjectId == row.ObjectId)
											cardsToRemove.Add(form1);
									}

									foreach (CardForm form1 in cardsToRemove)
									{
										RemoveCard(form1);
									}
									DBObject row1 = rowSource.FindByObjectId(row.ObjectId);
									if (row1 != null)
										rowSource.Remove(row1);
								}
							}
						}
						catch
						{
							throw;
						}
						j++;
					}
				}
				finally
				{
					Wait.HideWaitForm();
					DBMessagesService.Unlock();
				}
				rowSource.UnLockStructureChanged();
				// Assigning the row source back after the structure lock is released makes the
				// grid show the removed rows as gone.
				Grid.RowSource = rowSource;
			}
		}

		private void MainContent_ToBriefcase()
		{
			BriefcaseManager.Instance.Add(Grid.Selected);
		}

		private void MainContent_ToDataCollector()
		{
			var dc = DatabaseHelper.Connector.GetService<DataCollectorManager>();
			// The foreach casts each selected object to Row, so any other object type throws
			// InvalidCastException. Each row is added to the data collector twice, once with true
			// and once with false.
			foreach (Row row in Grid.Selected)
			{
				dc.AddRowToData(row, true);
				dc.AddRowToData(row, false);
			}
		}

		private void MainContent_Test()
		{
			FormUserControl f = FormManager.Instance.GetFormByName("AdminTestForm");
			Calculation.Database.API.AddDocument(f);
        }

		private void MainContent_ExecuteScript()
		{
			OpenFileDialog dialog = new OpenFileDialog();
			if (dialog.ShowDialog() == DialogResult.OK)
			{
				int count = 0;
				// Each line holding the case-sensitive text INSERT, UPDATE or DELETE is run as a
				// separate statement. Other lines are skipped, and the counts returned are summed.
				// For example, an INSERT returning 1, a comment line and an UPDATE returning 4
				// give a count of 5.
				string[] lines = File.ReadAllLines(dialog.FileName);
				IClientServerService service = DatabaseHelper.Connector.GetService<IClientServerService>();
				foreach (string line in lines)
				{
					if (line.Contains("INSERT") || line.Contains("UPDATE") || line.Contains("DELETE"))
					{
						count += service.Execute(line, true);
					}
				}
				IxsafenMessage.ShowInformation("Скрипт выполнен. Обработано строк: " + count.ToString());
			}
		}

		private void MainContent_SaveAllMetadata()
		{
			Wait.ShowWaitForm();
			// The briefcase is cleared, filled with the whole configuration and exported to a
			// fixed file path. It is then cleared again, filled by MainContent_SaveMetadata and
			// exported to a second fixed path.
			BriefcaseManager.Instance.Objs.Clear();
			ConfiguratorForm.AllConfig_ToBriefcase(Part.ActivePart.Config);
			ObjectsIEManager manager = new ObjectsIEManager();
			manager.Export("Y:\\Calculation2\\SetupProject\\Data\\meta1.brc", BriefcaseManager.Instance.Objs, null);
			BriefcaseManager.Instance.Objs.Clear();
			MainContent_SaveMetadata();
			manager.Export("Y:\\Calculation2\\SetupProject\\Data\\data1.brc", BriefcaseManager.Instance.Objs, null);
			Wait.HideWaitForm();
			IxsafenMessage.ShowInformation("Метаданные сохранены");
		}

		private void MainContent_SaveMetadata()
		{
			// Forms, object forms and report templates are added chapter by chapter, leaving out
			// objects flagged FromRecycleLog.
			foreach (string chapterName in new[] { "Forms", "ObjForms", "ReportsTemplates" })
			{
				BaseChapterList chapters = Part.ActivePart.FindChapter(chapterName).GetAllChapters();
				foreach (BaseChapter chapter in chapters)
				{
					ObjectBaseList list = new ObjectBaseList();
					foreach (ObjectBase obj in chapter.GetRows())
					{
						if (!obj.FlagExist(ObjectFlags.FromRecycleLog))
							list.Add(obj);
					}
					BriefcaseManager.Instance.Add(list);
				}
			}

			foreach (string chapterName in new[] { "Toolbars", "Commands" })
			{
				BaseChapterList chapters = Part.ActivePart.FindChapter(chapterName).GetAllChapters();
				foreach (BaseChapter chapter in chapters)
				{
					BriefcaseManager.Instance.Add(chapter.GetRows());
				}
			}

			// Chapters whose GetRows returns null are skipped for this group.
			foreach (string chapterName in new[] { "Enums", "Tasks", "Koef" })
			{
				BaseChapterList chapters = Part.ActivePart.FindChapter(chapterName).GetAllChapters();
				foreach (BaseChapter chapter in chapters)
				{
					ObjectBaseList list = chapter.GetRows();
					if (list != null)
						BriefcaseManager.Instance.Add(list);
				}
			}

			foreach (string chapterName in new[] { "Role", "DefaultInterface", "Status", "StatusSchema", "Permissions", "SystemNotification", "DataCollector", "SpecSection" })
			{
				BaseChapter chapter = Part.ActivePart.FindChapter(chapterName);
				// Of these single chapters only DefaultInterface may be absent. The others are
				// dereferenced directly, so each must exist in the active part.
				if (chapter == null && chapterName == "DefaultInterface") continue;
				ObjectBaseList list = chapter.GetRows();
				if (list != null)
					BriefcaseManager.Instance.Add(list);
			}
		}
        
        private void MainContent_ReSaveForms(DBObjectList forms, bool save)
		{
			Wait.ShowWaitForm();
			try
			{
				// With an explicit list, data forms are resaved through CheckCompiled. Other
				// objects are treated as report templates; when saving, they are compiled only if
				// ResaveReport returns true. With a null list, every form is processed and then
				// every report template, and compilation runs whatever ResaveReport returns.
				if (forms != null)
				{
					IReportManager rm = ServiceProvider.GetService(typeof(IReportManager)) as IReportManager;
					foreach (ObjectBase obj in forms)
					{
						DataForm df = obj as DataForm;
						if (df != null)
						{
							bool r1 = df.CanCheckOut();
							// A form is checked out only when saving and only if it can be, and it
							// is checked back in only in that same case.
							if (r1 && save) df.CheckOut();
							CheckCompiled(df, save);
							if (r1 && save) df.CheckIn(true);
						}
						else
						{
							if (!save || (rm.ResaveReport(obj)))
							{
								string errors = null;
								rm.CompileReport(obj, out errors);
								if ((errors != null) && (errors != string.Empty))
								{
									API.PrintOutput(obj.Caption + Environment.NewLine + errors);
								}
							}
						}
					}
				}
				else
				{

					BaseChapter formsForm = Part.ActivePart.FindChapter("Forms");
					BaseChapterList chapters = formsForm.GetAllChapters();
					foreach (BaseChapter chapter in chapters)
					{
						ObjectBaseList list = chapter.GetRows();
						foreach (ObjectBase obj in list)
						{
							DataForm df = obj as DataForm;
							if (df != null)
							{
								bool r1 = df.CanCheckOut();
								if (r1 && save) df.CheckOut();
								CheckCompiled(df, save);
								if (r1 && save) df.CheckIn(true);
							}
						}
					}

					BaseChapter reportsForm = Part.ActivePart.FindChapter("ReportsTemplates");
					BaseChapterList repchapters = reportsForm.GetAllChapters();
					IReportManager rm = ServiceProvider.GetService(typeof(IReportManager)) as IReportManager;
					foreach (BaseChapter chapter in repchapters)
					{
						ObjectBaseList list = chapter.GetRows();
						foreach (ObjectBase obj in list)
						{
							if (save)
							{
								rm.ResaveReport(obj);
							}
							string errors = null;
							rm.CompileReport(obj, out errors);
							if ((errors != null) && (errors != string.Empty))
							{
								API.PrintOutput(obj.Caption + Environment.NewLine + errors);
							}
						}
					}
				}
			}
			finally
			{
				// The completion message is printed even when an exception stops the run.
				API.PrintOutput("Проверка завершена");
				Wait.HideWaitForm();
			}
		}

		public void CheckCompiled(ObjectBase obj, IReportManager rm)
		{
			if (!obj.CanModify()) return;
		}

		public void CheckCompiled(DataForm form, bool save)
		{
			// Forms the user cannot modify are skipped. When saving, the form is loaded into the
			// designer and saved from there before it is compiled. If CreateFormType returns no
			// type, its error text is printed.
			if (!form.CanModify()) return;
			string s;
			if (save)
			{
				DesignerMainForm designer = new DesignerMainForm(ServiceManager.Instance.MainForm);
				designer.LoadFormDesigner(form, false, false);
				designer.SaveForm();
			}
			Type t = form.CreateFormType(out s, !save);
			if (t == null)
			{
				API.PrintOutput(s);
			}
		}

		private void MainContent_ReSaveCards()
		{
			Wait.ShowWaitForm();
			try
			{
				// One Card control is reused for every editable selected row. It shows a
				// FormCardView for that row and saves through the view.
				Card card = new Card();
				foreach (ObjectBase row in Grid.Selected)
				{
					if (row.CanEdit())
					{
						card.CurrentObj = row;
						card.ShowView(typeof(FormCardView));
						FormCardView formCardView = card.SelectedView as FormCardView;
						formCardView.Save(null, false);
					}
				}
			}
			finally
			{
				Wait.HideWaitForm();
			}
		}

		private void MainContent_ReSave()
		{
			if (Grid.Selected.Count > 0)
			{
				Wait.ShowWaitForm();

				try
				{
					DBMessagesService.Lock(true);
					// In test mode the batch is opened and closed on the chapter type of the first
					// selected row.
					if (ApplicationOptions.TestMode)
					{
						IBatchSaveService service = DatabaseHelper.Connector.GetService<IBatchSaveService>();
						service.BeginBatchSaveRow((Grid.Selected.First as Row).Chapter.IChapter.Type);
					}

					foreach (ObjectBase row in Grid.Selected)
					{
						if (row.CanEdit())
						{
							// Each editable row is checked out, gets "1" appended to its Name
							// through dynamic, and is marked changed, saved and checked in. A row
							// with no Name member makes the dynamic call throw
							// RuntimeBinderException.
							row.CheckOut();
							((dynamic)row).Name = ((dynamic)row).Name + "1";
							row.IsChanged = true;
							row.Save(false);
							row.CheckIn(false);
						}
					}

					if (ApplicationOptions.TestMode)
					{
						IBatchSaveService service = DatabaseHelper.Connector.GetService<IBatchSaveService>();
						service.EndBatchSaveRow((Grid.Selected.First as Row).Chapter.IChapter.Type);
					}
				}
				finally
				{
					DBMessagesService.Unlock();
					Wait.HideWaitForm();
				}
			}
		}

		/// <summary>
		/// Статус команды
		/// </summary>
		/// <param name="sender">Команда, для которой вызывается статус</param>
		public override bool Status(Calculation.Interfaces.ICommand sender)
		{
			// Returns false without a connector. Returns true when Grid is null, without touching
			// the command. Each branch below sets Enabled and Visible and returns true, and
			// unknown names return false. The flag active is true when any ContentForm is the
			// active document, not necessarily this one.
			if (DatabaseHelper.Connector == null) return false;
			string name = sender.CommandName;
			bool enabled = false;
			bool visible = false;
			bool active = (ServiceManager.Instance.ActiveDocumentWindow is ContentForm);
			if (Grid == null) return true;

			if (name == "Elements")
			{
				visible = ServiceManager.Instance.ActiveDocumentWindow is ContentForm;
				Bar bar = form.FindToolStrip("Elements");
				sender.Visible = visible;
				// Shows or hides the whole Elements toolbar together with the menu entry.
				bar.Visible = visible;
				return true;
			}

			if (name == "AddElement")
			{
				visible = active;
				BaseChapter editChapter = projectTree.SelectedChapter;
				if (projectTree.SelectedChapter is Calculation.Database.SelectionChapter)
				{
					// A selection chapter of type Chapter hides AddElement. Other selection
					// chapters are judged by their source chapter, the same redirection Execute
					// uses.
					if (!(editChapter.ChapterType == ChapterType.Chapter))
						editChapter = (projectTree.SelectedChapter as Calculation.Database.SelectionChapter).ChapterForSelection;
					else
						editChapter = null;
				}

				visible = active && editChapter != null && !BaseControls.FlagsEditor.FlagExist(editChapter.BaseChapterFlags, BaseChapterFlagsEnum.CreateParent) && !RecycleMode;
				// Creation needs an IChapter or ISubChapter that grants Edit, has a data type and
				// is not of type Chapter, in a part that can be modified.
				enabled = ((editChapter is IChapter || editChapter is ISubChapter) && (editChapter.Permission.Edit && editChapter.GetDataType() != null) && (editChapter.ChapterType != ChapterType.Chapter));
				enabled &= Part != null && Part.CanModify();
				sender.Enabled = enabled;
				sender.Visible = visible;
				return true;
			}

			if (name == "MainContent_ParentMenu")
			{
				BaseChapter editChapter = projectTree.SelectedChapter;
				// The parent submenu is hidden for chapters flagged CreateVersion, and the replace
				// submenu below is hidden for chapters flagged CreateReplace.
				visible = (active && editChapter != null && !BaseControls.FlagsEditor.FlagExist(editChapter.BaseChapterFlags, BaseChapterFlagsEnum.CreateVersion) && !RecycleMode);
				sender.Visible = visible;
				return true;
			}

			if (name == "MainContent_ReplaceMenu")
			{
				BaseChapter editChapter = projectTree.SelectedChapter;
				visible = (active && editChapter != null && !BaseControls.FlagsEditor.FlagExist(editChapter.BaseChapterFlags, BaseChapterFlagsEnum.CreateReplace) && !RecycleMode);
				sender.Visible = visible;
				return true;
			}

			if (name == "AddElementWithParent")
			{
				BaseChapter editChapter = projectTree.SelectedChapter;
				visible = (active && editChapter != null && !BaseControls.FlagsEditor.FlagExist(editChapter.BaseChapterFlags, BaseChapterFlagsEnum.CreateVersion) && !RecycleMode);
				Chapter cEdit = projectTree.SelectedChapter as Chapter;
				// Needs exactly one selected object that is not deleted, in a chapter of type
				// Chapter, in a part that can be modified.
				enabled = ((cEdit != null)
					&& Grid.Selected.Count == 1
					&& !Grid.Selected[0].Deleted
				);
				enabled &= (Part != null && Part.CanModify());
				sender.Enabled = enabled;
				sender.Visible = visible;
				return true;
			}

			if (name == "MainContent_ParentView")
			{
				BaseChapter editChapter = projectTree.SelectedChapter;
				visible = (active && (editChapter != null) && (editChapter != null) && !BaseControls.FlagsEditor.FlagExist(editChapter.BaseChapterFlags, BaseChapterFlagsEnum.CreateVersion) && !RecycleMode);
				BaseChapter cEdit = projectTree.SelectedChapter;
				enabled = ((cEdit != null) && (Grid.Selected.Count == 1));
				// Enabled only for a single selected object whose ParentId is not empty.
				if (enabled) enabled = (Grid.Selected[0] as ObjectBase != null) && ((Grid.Selected[0] as ObjectBase).ParentId != Guid.Empty);
				sender.Enabled = enabled;
				sender.Visible = visible;
				return true;
			}

			if (name == "MainContent_Card")
			{
				visible = active;
				BaseChapter edit = projectTree.SelectedChapter;
				enabled = ((edit != null) && (Grid.Selected.Count == 1));
				sender.Enabled = enabled;
				sender.Visible = visible;
				return true;
			}

			if (name == "MainContent_OpenInWindow")
			{
				visible = active;
				BaseChapter edit = projectTree.SelectedChapter;
				// Enabled whenever a chapter is selected, even with no selection, because Execute
				// then opens the chapter in a new window.
				enabled = (edit != null);
				sender.Enabled = enabled;
				sender.Visible = visible;
				return true;
			}

			if (name == "MainContent_History")
			{
				visible = active && !RecycleMode;
				BaseChapter edit = projectTree.SelectedChapter;
				enabled = (edit != null) && (Grid.Selected.Count == 1);
				sender.Enabled = enabled;
				sender.Visible = visible;
				return true;
			}

			if (name == "MainContent_NewVersion")
			{
				visible = active && !RecycleMode;
				BaseChapter edit = projectTree.SelectedChapter;
				enabled = ((edit != null) && edit.Permission.Edit && Grid.Selected.Count == 1);
				if (enabled)
					enabled = (Grid.Selected[0] as ObjectBase != null) && (Grid.Selected[0] as ObjectBase).Versionable;
				sender.Enabled = enabled;
				sender.Visible = visible;
				return true;
			}

			if (name == "MainContent_Replace")
			{
				BaseChapter editChapter = projectTree.SelectedChapter;
				visible = (active && editChapter != null && !BaseControls.FlagsEditor.FlagExist(editChapter.BaseChapterFlags, BaseChapterFlagsEnum.CreateReplace) && !RecycleMode);
				BaseChapter edit = projectTree.SelectedChapter;
				ObjectBase o = null;
				if (Grid.Selected.Count == 1) o = Grid.Selected[0] as ObjectBase;
				enabled = ((edit != null) && (o != null) && (o.CanManualEdit()));
				string cap = "Заменить объект";
				// The caption switches when the object already has a replacement. Execute then
				// removes that replacement instead of asking for one.
				if (enabled && o.ReplacedId != Guid.Empty) cap = "Удалить замену";
				sender.Caption = cap;
				sender.Enabled = enabled;
				sender.Visible = visible;
				return true;
			}

			if (name == "App_ReplaceObject")
			{
				BaseChapter editChapter = projectTree.SelectedChapter;
				// Shown only to administrators, for chapters whose IChapter is a ChapterElement.
				visible = (active && editChapter != null && editChapter.IChapter is ChapterElement && Calculation.Database.User.CurrentUser.IsAdmin && !RecycleMode);

				BaseChapter edit = projectTree.SelectedChapter;
				ObjectBase o = null;
				if (Grid.Selected.Count > 0) o = Grid.Selected[0] as ObjectBase;
				enabled = ((edit != null) && (o != null));
				sender.Enabled = enabled;
				sender.Visible = visible;
				return true;
			}

			if (name == "MainContent_ReplaceView")
			{
				BaseChapter editChapter = projectTree.SelectedChapter;
				visible = (active && editChapter != null && !BaseControls.FlagsEditor.FlagExist(editChapter.BaseChapterFlags, BaseChapterFlagsEnum.CreateReplace) && !RecycleMode);
				BaseChapter cEdit = projectTree.SelectedChapter;
				enabled = ((cEdit != null) && (Grid.Selected.Count == 1));
				if (enabled) enabled = (Grid.Selected[0] as ObjectBase != null) && ((Grid.Selected[0] as ObjectBase).ReplacedId != Guid.Empty);
				sender.Enabled = enabled;
				sender.Visible = visible;
				return true;
			}

			if (name == "RemoveElement")
			{
				visible = active;
				BaseChapter editChapter = projectTree.SelectedChapter;
				// Enabled when at least one selected object can be deleted. For example, if three
				// are selected and only one passes CanDelete, the command is enabled. Selection
				// chapters use DeleteFromSelection instead.
				enabled = ((editChapter != null) && !(editChapter is SelectionChapter) && (Grid.Selected.Count > 0));
				bool canDel = false;
				foreach (ObjectBase o in Grid.Selected)
				{
					if (o.CanDelete())
					{
						canDel = true;
						break;
					}
				}
				enabled &= canDel;
				enabled &= (Part != null && Part.CanModify());
				sender.Enabled = enabled;
				sender.Visible = visible;
				return true;
			}

			if (name == "RemoveParent")
			{
				BaseChapter editChapter = projectTree.SelectedChapter;
				visible = (active && (editChapter != null) && (editChapter != null) && !BaseControls.FlagsEditor.FlagExist(editChapter.BaseChapterFlags, BaseChapterFlagsEnum.CreateVersion) && !RecycleMode);
				Chapter cEdit0 = projectTree.SelectedChapter as Chapter;

				// Needs exactly one modifiable object in a Chapter that has a parent.
				enabled = ((cEdit0 != null)
					&& Grid.Selected.Count == 1
					&& Grid.Selected[0] as ObjectBase != null
					&& (Grid.Selected[0] as ObjectBase).Parent != null
					&& Grid.Selected[0].CanModify()
				);
				sender.Enabled = enabled;
				sender.Visible = visible;
				return true;
			}

			if (name == "MainContent_CreateCopy")
			{
				visible = ServiceManager.Instance.ActiveDocumentWindow is ContentForm && !RecycleMode;
				bool canCreateClones = true;
				// If the part has no CanCreateObjectClones coefficient, cloning is allowed.
				// Administrators may clone whatever the coefficient says.
				if (Part.ActivePart.Coefficients["CanCreateObjectClones"] != null)
					canCreateClones = (bool)Part.ActivePart.Coefficients["CanCreateObjectClones"];
				enabled = IsActive() && (Calculation.Database.User.CurrentUser.IsAdmin || canCreateClones);
				ChapterElement ce = projectTree.SelectedChapter as ChapterElement;
				if (ce != null)
				{
					// Chapter elements that have consisted chapters and a non-empty
					// LoadedChaptersList cannot be cloned.
					if (ce.ConsistedChapters.Count > 0 && ce.OptimizationOptions.LoadedChaptersList.Length != 0)
						enabled = false;
				}
				ObjectBase o = null;
				if (Grid.Selected.Count == 1) o = Grid.Selected[0] as ObjectBase;
				enabled &= o != null && !o.Deleted;
				sender.Enabled = enabled;
				sender.Visible = visible;
				return true;
			}

			if (name == "MainContent_UndoRemove")
			{
				visible = (active && RecycleMode);
				BaseChapter editChapter = projectTree.SelectedChapter;
				enabled = ((editChapter != null) && Grid.Selected.Count == 1 && Grid.Selected[0].Deleted);
				sender.Enabled = enabled;
				sender.Visible = visible;
				return true;
			}

			if (name == "App_CheckIn")
			{

				enabled = IsActive();
				BaseChapter editChapter = projectTree.SelectedChapter;
				enabled &= (editChapter != null) && (Grid.Selected.Count > 0);
				bool canCheckIn = false;
				foreach (ObjectBase o in Grid.Selected)
				{
					// Enabled if any selected object is held by the current user and has no parent
					// object. Execute then checks CanCheckIn for each row.
					if ((o.UserId == DatabaseHelper.Connector.CurrentUser.Id) && o.ParentObjId == 0)
					{
						canCheckIn = true;
						break;
					}
				}
				sender.Enabled = enabled && canCheckIn;
				sender.Visible = !RecycleMode;
				return true;
			}

			if (name == "App_Commit")
			{
				enabled = IsActive() && !RecycleMode;
				BaseChapter editChapter = projectTree.SelectedChapter;
				enabled &= (editChapter != null) && (Grid.Selected.Count > 0);
				// Commit is offered only for chapter elements with a non-empty commit script and
				// an ItemApplied property.
				bool scriptExists = editChapter != null && editChapter.IChapter is ChapterElement &&
					(editChapter.IChapter as ChapterElement).CommitScript != string.Empty && (editChapter.IChapter as ChapterElement).Properties["ItemApplied"] != null;
				enabled &= scriptExists && Grid.Selected.Count > 0;
				visible = !RecycleMode & scriptExists;
				bool canCheckOut = true;
				if (enabled)
				{
					// Every selected object must be a Row with Commit permission that is either
					// free or held by the current user. One failing object disables the command.
					// For example, three rows with one held by another user leave it disabled.
					foreach (ObjectBase o in Grid.Selected)
					{
						bool fl = false;
						if (o.Permission.Commit && o is Row)
						{
							bool commit = System.Convert.ToBoolean((o as Row)["ItemApplied"]);
							if ((o.UserId == DatabaseHelper.Connector.CurrentUser.Id) || (o.UserId == 0))
							{
								fl = true;
							}
						}
						if (!fl)
						{
							canCheckOut = false;
							break;
						}
					}
				}
				sender.Enabled = enabled && canCheckOut;
				sender.Visible = visible;
				return true;
			}

			if (name == "App_Rollback")
			{
				enabled = IsActive() && !RecycleMode;
				BaseChapter editChapter = projectTree.SelectedChapter;
				enabled &= (editChapter != null) && (Grid.Selected.Count > 0);
				// Uses the same script test and per-row rule as App_Commit.
				bool scriptExists = editChapter != null && editChapter.IChapter is ChapterElement &&
					(editChapter.IChapter as ChapterElement).CommitScript != string.Empty && (editChapter.IChapter as ChapterElement).Properties["ItemApplied"] != null;
				enabled &= scriptExists && Grid.Selected.Count > 0;
				visible = !RecycleMode & scriptExists;
				bool canCheckOut = true;
				if (enabled)
				{
					foreach (ObjectBase o in Grid.Selected)
					{
						bool fl = false;
						if (o.Permission.Commit && o is Row)
						{
							bool commit = System.Convert.ToBoolean((o as Row)["ItemApplied"]);
							if ((o.UserId == DatabaseHelper.Connector.CurrentUser.Id) || (o.UserId == 0))
							{
								fl = true;
							}
						}
						if (!fl)
						{
							canCheckOut = false;
							break;
						}
					}
				}
				sender.Enabled = enabled && canCheckOut;
				sender.Visible = visible;
				return true;
			}

			if (name == "App_CheckOut")
			{
				enabled = IsActive();
				BaseChapter editChapter = projectTree.SelectedChapter;
				enabled &= (editChapter != null) && (Grid.Selected.Count > 0);
				bool canCheckIn = false;
				foreach (ObjectBase o in Grid.Selected)
				{
					if (o.CanCheckOut())
					{
						canCheckIn = true;
						break;
					}
				}
				sender.Enabled = enabled && canCheckIn;
				sender.Visible = !RecycleMode;
				return true;
			}

			if (name == "App_CreateReport")
			{
				enabled = IsActive();
				if (enabled)
				{
					// The report, document and custom-action submenus are rebuilt for both the
					// toolbar and the context menu on every status pass, so their items follow the
					// current selection.
					DevExpress.XtraBars.BarSubItem tmi = ((sender as Command).GetToolBarButton() as DevExpress.XtraBars.BarSubItem);
					DevExpress.XtraBars.BarSubItem mmi = ((sender as Command).GetContextMenuButton() as DevExpress.XtraBars.BarSubItem);
					FillReportActionItem(sender, tmi, false);
					FillReportActionItem(sender, mmi, true);
				}
				else
				{
					sender.Enabled = false;
					sender.Visible = false;
				}
				return true;
			}

			if (name == "App_CreateDocument")
			{
				enabled = IsActive();
				if (enabled)
				{
					DevExpress.XtraBars.BarSubItem tmi = ((sender as Command).GetToolBarButton() as DevExpress.XtraBars.BarSubItem);
					DevExpress.XtraBars.BarSubItem mmi = ((sender as Command).GetContextMenuButton() as DevExpress.XtraBars.BarSubItem);
					FillDocumentActionItem(sender, tmi, false);
					FillDocumentActionItem(sender, mmi, true);
				}
				else
				{
					sender.Enabled = false;
					sender.Visible = false;
				}
				return true;
			}

			if (name == "App_CustomAction")
			{
				enabled = IsActive();
				if (enabled)
				{
					DevExpress.XtraBars.BarSubItem tmi = ((sender as Command).GetToolBarButton() as DevExpress.XtraBars.BarSubItem);
					DevExpress.XtraBars.BarSubItem mmi = ((sender as Command).GetContextMenuButton() as DevExpress.XtraBars.BarSubItem);
					FillCustomActionItem(sender, tmi, false);
					FillCustomActionItem(sender, mmi, true);
				}
				else
				{
					sender.Enabled = false;
					sender.Visible = false;
				}
				return true;
			}

			if (name == "App_UndoCheckOut")
			{
				enabled = IsActive();
				BaseChapter editChapter = projectTree.SelectedChapter;
				bool canUndo = false;
				foreach (ObjectBase o in Grid.Selected)
				{
					// Uses the same rule as the App_UndoCheckOut branch of Execute. One qualifying
					// object enables the command.
					if (((o.UserId == DatabaseHelper.Connector.CurrentUser.Id) || ((o.UserId != 0) && (Calculation.Database.User.CurrentUser.IsAdmin)))
						&& o.ParentObjId == 0 && o.Permission.Edit)
					{
						canUndo = true;
						break;
					}
				}
				enabled &= (editChapter != null) && canUndo;
				sender.Enabled = enabled;
				sender.Visible = !RecycleMode;
				return true;
			}

			if (name == "App_Lock")
			{
				enabled = IsActive();
				BaseChapter editChapter = projectTree.SelectedChapter;
				enabled &= (editChapter != null);
				bool canLock = false;
				// Enabled if any selected object can be locked. App_Unlock below does the same
				// with CanUnlock.
				foreach (ObjectBase o in Grid.Selected)
				{
					if (o.CanLock())
					{
						canLock = true;
						break;
					}
				}
				sender.Enabled = enabled && canLock;
				sender.Visible = !RecycleMode;
				return true;
			}

			if (name == "App_Unlock")
			{
				enabled = IsActive();
				BaseChapter editChapter = projectTree.SelectedChapter;
				enabled &= (editChapter != null);
				bool canLock = false;
				foreach (ObjectBase o in Grid.Selected)
				{
					if (o.CanUnlock())
					{
						canLock = true;
						break;
					}
				}
				sender.Enabled = enabled && canLock;
				sender.Visible = !RecycleMode;
				return true;
			}

			if (name == "App_Hide")
			{
				enabled = IsActive();
				BaseChapter editChapter = projectTree.SelectedChapter;
				enabled &= (editChapter != null);
				bool fl = false;
				foreach (ObjectBase o in Grid.Selected)
				{
					// Enabled when at least one selected object is not yet hidden. App_Show below
					// needs at least one that is hidden. Both are visible only to administrators
					// for ChapterElement chapters.
					fl |= !o.FlagExist(ObjectFlags.Hidden);
				}
				sender.Enabled = enabled && fl;
				ChapterElement ce = null;
				if (editChapter != null) ce = editChapter.IChapter as ChapterElement;
				sender.Visible = !RecycleMode && ce != null && User.CurrentUser.IsAdmin;
				return true;
			}

			if (name == "App_Show")
			{
				enabled = IsActive();
				BaseChapter editChapter = projectTree.SelectedChapter;
				enabled &= (editChapter != null);
				bool fl = false;
				foreach (ObjectBase o in Grid.Selected)
				{
					fl |= o.FlagExist(ObjectFlags.Hidden);
				}
				sender.Enabled = enabled && fl;
				ChapterElement ce = null;
				if (editChapter != null) ce = editChapter.IChapter as ChapterElement;
				sender.Visible = !RecycleMode && ce != null && User.CurrentUser.IsAdmin;
				return true;
			}

			if (name == "MainContent_Edit")
			{
				// Edit and View need exactly one selected object.
				enabled = (Grid.Selected != null && Grid.Selected.Count == 1);
				sender.Enabled = enabled;
				sender.Visible = !RecycleMode;
				return true;
			}

			if (name == "MainContent_View")
			{
				enabled = (Grid.Selected != null && Grid.Selected.Count == 1);
				sender.Enabled = enabled;
				sender.Visible = !RecycleMode;
				return true;
			}

			if (name == "MainContent_AddDeleteCustomCommandsToolbar")
			{
				BaseChapter result = projectTree.SelectedChapter;
				enabled = result != null;
				sender.Enabled = enabled;
				if (result != null)
					sender.Checked = form.commandHelper.FindCommand("CustomCommand." + result.Type) != null;
				sender.Visible = enabled && !RecycleMode;
				return true;
			}

			if (name == "MainContent_DeleteFromToolbar")
			{
				BaseChapter result = projectTree.SelectedChapter;
				enabled = (result != null);
				sender.Enabled = (result != null);
				sender.Visible = enabled && !RecycleMode;
				return true;
			}

			if ((name == "MainContent_OpenScript") || (name == "MainContent_OpenForm"))
			{
				BaseChapter result = projectTree.SelectedChapter;
				enabled = result is ChapterElement;
				// Visible for chapter elements but enabled only when ApplicationOptions.DebugMode
				// is on.
				sender.Enabled = enabled && ApplicationOptions.DebugMode;
				sender.Visible = enabled && !RecycleMode;
				return true;
			}

			if (name == "MainContent_CreateSelection")
			{
				BaseChapter result = projectTree.SelectedChapter;
				// A new selection may be created under Chapter, MainChapter and SelectionChapter
				// nodes, the same types Execute accepts.
				enabled = (result is Chapter ||
					result is MainChapter ||
					result is SelectionChapter);
				sender.Enabled = enabled;
				sender.Visible = enabled && !RecycleMode;
				return true;
			}

			if (name == "MainContent_EditSelection")
			{
				SelectionChapter result = projectTree.SelectedChapter as SelectionChapter;
				enabled = (result != null);
				bool visible1 = (result != null);
				sender.Enabled = enabled;
				sender.Visible = visible1 && !RecycleMode;
				return true;
			}

			if (name == "MainContent_DeleteSelection")
			{
				SelectionChapter result = projectTree.SelectedChapter as SelectionChapter;
				enabled = (result != null);
				bool visible1 = (result != null);
				sender.Enabled = enabled;
				sender.Visible = visible1 && !RecycleMode;
				return true;
			}

			if (name == "MainContent_DeleteFromSelection")
			{
				SelectionChapter result = projectTree.SelectedChapter as SelectionChapter;
				enabled = (result != null);
				// Adding to and removing from a selection by hand is hidden for selections that
				// have query conditions.
				bool visible1 = (result != null && !result.HasQueryConditions());
				sender.Enabled = enabled;
				sender.Visible = visible1 && !RecycleMode;
				return true;
			}

			if (name == "MainContent_AddToSelection")
			{
				SelectionChapter result = projectTree.SelectedChapter as SelectionChapter;
				enabled = (result != null);
				bool visible1 = (result != null && !result.HasQueryConditions());
				sender.Enabled = enabled;
				sender.Visible = visible1 && !RecycleMode;
				return true;
			}

			if (name == "MainContent_ToBriefcase")
			{
				enabled = (Grid.Selected != null && !(Grid.Selected.Count < 1));
				sender.Enabled = enabled;
				// Briefcase and data-collector commands need a non-empty selection and are shown
				// only to administrators.
				sender.Visible = !RecycleMode && Calculation.Database.User.CurrentUser.IsAdmin;
				return true;
			}

			if (name == "MainContent_ToDataCollector")
			{
				enabled = (Grid.Selected != null && !(Grid.Selected.Count < 1));
				sender.Enabled = enabled;
				sender.Visible = !RecycleMode && Calculation.Database.User.CurrentUser.IsAdmin;
				return true;
			}

			if (name == "MainContent_ReSave")
			{
				sender.Enabled = true;
				// The programmer commands are always enabled. Their visibility follows
				// ViewOptions.DebugMode, which is a different setting from the
				// ApplicationOptions.DebugMode used for OpenScript.
				sender.Visible = !RecycleMode && Calculation.Service.Options.Instance.ViewOptions.DebugMode;
				return true;
			}

			if (name == "MainContent_ReSaveForms")
			{
				sender.Enabled = true;
				sender.Visible = !RecycleMode && Calculation.Service.Options.Instance.ViewOptions.DebugMode;
				return true;
			}

			if (name == "MainContent_FindTextForms")
			{
				sender.Enabled = true;
				sender.Visible = !RecycleMode && Calculation.Service.Options.Instance.ViewOptions.DebugMode;
				return true;
			}

			if (name == "MainContent_FindPropertyForms")
			{
				sender.Enabled = true;
				sender.Visible = !RecycleMode && Calculation.Service.Options.Instance.ViewOptions.DebugMode;
				return true;
			}

			if (name == "MainContent_CheckForms")
			{
				sender.Enabled = true;
				sender.Visible = !RecycleMode && Calculation.Service.Options.Instance.ViewOptions.DebugMode;
				return true;
			}

			if (name == "MainContent_SaveMetadata")
			{
				sender.Enabled = true;
				sender.Visible = !RecycleMode && Calculation.Service.Options.Instance.ViewOptions.DebugMode;
				return true;
			}

			if (name == "MainContent_SaveAllMetadata")
			{
				sender.Enabled = true;
				sender.Visible = !RecycleMode && Calculation.Service.Options.Instance.ViewOptions.DebugMode;
				return true;
			}

			if (name == "MainContent_ExecuteScript")
			{
				sender.Enabled = true;
				sender.Visible = !RecycleMode && Calculation.Service.Options.Instance.ViewOptions.DebugMode;
				return true;
			}

			if (name == "MainContent_Test")
			{
				sender.Enabled = true;
				// Shown in debug mode or to administrators. MainContent_CounterOptions has no
				// branch here, so Status returns false for it.
				sender.Visible = !RecycleMode && (Calculation.Service.Options.Instance.ViewOptions.DebugMode || Calculation.Database.User.CurrentUser.IsAdmin);
				return true;
			}

			if (name == "MainContent_MobileOptions")
			{
				sender.Enabled = true;
				sender.Visible = !RecycleMode && (Calculation.Service.Options.Instance.ViewOptions.DebugMode || Calculation.Database.User.CurrentUser.IsAdmin);
				return true;
			}

			return false;
		}

        private void FillDocumentActionItem(ICommand sender, BarSubItem button, bool menuItem)
		{
			// The chapter element is the grid's chapter when that is a ChapterElement. Otherwise
			// it is the element shared by every selected Row. A mix of elements, or any object
			// that is not a Row, gives null and hides the submenu. For example, rows from elements
			// A and B give null.
			DBObjectList obj = Grid.Selected;
			ChapterElement el = Grid.Chapter as Calculation.Database.ChapterElement;
			if (el == null)
			{
				if (obj.Count > 0)
				{
					if (obj[0] is Row) el = (obj[0] as Row).ChapterElement;
					foreach (DBObject dbo in obj)
					{
						if (dbo is Row)
						{
							if (el != (dbo as Row).ChapterElement)
							{
								el = null;
								break;
							}
						}
						else
						{
							el = null;
							break;
						}
					}
				}
			}
			sender.Visible = el != null && el.DocumentNames != null && el.DocumentNames.Length > 0;
			sender.Enabled = obj.Count > 0;
			button.BeginUpdate();
			// Each rebuild creates new items, so handlers on the old items are removed before
			// their links are cleared.
			foreach (DevExpress.XtraBars.BarItemLink item in button.ItemLinks)
			{
				if (item.Item != null) item.Item.ItemClick -= new ItemClickEventHandler(documentitem_ItemClick);
			}
			button.ItemLinks.Clear();
			button.Links[0].UserPaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
			// The toolbar button shows only its glyph. Its caption is copied to the hint before
			// being cleared, and on later passes the caption is already empty, so the hint from
			// the first pass stays.
			if (button.Caption != string.Empty)
				button.Hint = button.Caption;
			if (!menuItem)
				button.Caption = "";
			if (sender.Visible == true)
			{
				foreach (string name in el.DocumentNames)
				{
					// Document names are resolved in the active part, and names that are not
					// chapter elements there are skipped.
					ChapterElement doc = (Calculation.Database.Part.ActivePart.FindChapter(name) as ChapterElement);
					if (doc != null)
					{
						DevExpress.XtraBars.BarButtonItem mi = new DevExpress.XtraBars.BarButtonItem();
						mi.Caption = doc.Caption;
						mi.Tag = doc;
						mi.Glyph = Calculation.Database.Part.ActivePart.FindChapter(global::Service.GuidHelper.DocTemplates).Image as Image;
						mi.ItemClick += new ItemClickEventHandler(documentitem_ItemClick);
						button.AddItem(mi);
					}
				}
			}
			button.EndUpdate();
		}

        private void FillReportActionItem(ICommand sender, BarSubItem button, bool menuItem)
		{
			// Same element resolution and button rebuild as FillDocumentActionItem, with one item
			// for each entry in AllReportNames.
			DBObjectList obj = Grid.Selected;
			ChapterElement el = Grid.Chapter as Calculation.Database.ChapterElement;
			if (el == null)
			{
				if (obj.Count > 0)
				{
					if (obj[0] is Row) el = (obj[0] as Row).ChapterElement;
					foreach (DBObject dbo in obj)
					{
						if (dbo is Row)
						{
							if (el != (dbo as Row).ChapterElement)
							{
								el = null;
								break;
							}
						}
						else
						{
							el = null;
							break;
						}
					}
				}
			}
			sender.Visible = el != null && el.AllReportNames != null && el.AllReportNames.Length > 0;
			sender.Enabled = obj.Count > 0;
			button.BeginUpdate();
			foreach (DevExpress.XtraBars.BarItemLink item in button.ItemLinks)
			{
				if (item.Item != null) item.Item.ItemClick -= new ItemClickEventHandler(reportitem_ItemClick);
			}
			button.ItemLinks.Clear();
			button.Links[0].UserPaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
			if (button.Caption != string.Empty)
				button.Hint = button.Caption;
			if (!menuItem)
				button.Caption = "";
			if (sender.Visible == true)
			{
				foreach (string name in el.AllReportNames)
				{
					ReportNameStruct rns = ReportNameStruct.Create(name);
					// Report names whose parsed caption is null get no menu item.
					if (rns.Caption != null)
					{
						DevExpress.XtraBars.BarButtonItem mi = new DevExpress.XtraBars.BarButtonItem();
						mi.Caption = rns.Caption;
						mi.Tag = rns;
						mi.Glyph = Calculation.Database.Part.ActivePart.FindChapter(global::Service.GuidHelper.DocTemplates).Image as Image;
						mi.ItemClick += new ItemClickEventHandler(reportitem_ItemClick);
						button.AddItem(mi);
					}
				}
			}
			button.EndUpdate();
		}

        private void FillCustomActionItem(ICommand sender, BarSubItem button, bool menuItem)
		{
			DBObjectList obj = Grid.Selected;
			ChapterElement el = Grid.Chapter as Calculation.Database.ChapterElement;
			if (el == null)
			{
				if (obj.Count > 0)
				{
					if (obj[0] is Row) el = (obj[0] as Row).ChapterElement;
					foreach (DBObject dbo in obj)
					{
						if (dbo is Row)
						{
							if (el != (dbo as Row).ChapterElement)
							{
								el = null;
								break;
							}
						}
						else
						{
							el = null;
							break;
						}
					}
				}
			}
			// Actions are fetched even when el is null. Only actions whose CanExecute accepts the
			// current selection get menu items.
			List<ICustomAction> actions = CustomActionsManager.GetActions(el);
			sender.Visible = el != null && actions.Count > 0;
			sender.Enabled = obj.Count > 0;
			button.BeginUpdate();
			foreach (DevExpress.XtraBars.BarItemLink item in button.ItemLinks)
			{
				if (item.Item != null) item.Item.ItemClick -= new ItemClickEventHandler(customActionitem_ItemClick);
			}
			button.ItemLinks.Clear();
			button.Links[0].UserPaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
			if (button.Caption != string.Empty)
				button.Hint = button.Caption;
			if (!menuItem)
				button.Caption = "";
			if (sender.Visible == true)
			{
				foreach (ICustomAction action in actions)
				{
					if (!action.CanExecute(new ObjectBaseList(obj))) continue;
					DevExpress.XtraBars.BarButtonItem mi = new DevExpress.XtraBars.BarButtonItem();
					mi.Caption = action.Caption;
					mi.Tag = action;
					mi.Glyph = Calculation.Controls.ImageLoader.LoadImage("actions16.png");
					mi.ItemClick += new ItemClickEventHandler(customActionitem_ItemClick);
					button.AddItem(mi);
				}
			}
			button.EndUpdate();
		}

		private void documentitem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			// Unlike the fill method, this uses Grid.Chapter.IChapter, so nothing happens when the
			// grid has no chapter or its chapter is not a chapter element.
			if (Grid.Chapter != null)
			{
				ChapterElement el = Grid.Chapter.IChapter as Calculation.Database.ChapterElement;
				if (el != null)
				{
					var list = new ObjectBaseList(Grid.Selected);
					el.CreateDocument(e.Item.Tag as ChapterElement, list);
				}
			}
		}

		private void customActionitem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			if (Grid.Chapter != null)
			{
				ChapterElement el = Grid.Chapter.IChapter as Calculation.Database.ChapterElement;
				if (el != null)
				{
					var list = new ObjectBaseList(Grid.Selected);
					CustomActionsManager.Execute(e.Item.Tag as ICustomAction, list);
				}
			}
		}

		private void reportitem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			// Falls back to the element of the first selected Row, without checking the other
			// selected rows.
			ChapterElement el = Grid.Chapter as Calculation.Database.ChapterElement;
			if (el == null)
			{
				if (Grid.Selected.Count > 0)
				{
					if (Grid.Selected[0] is Row) el = (Grid.Selected[0] as Row).ChapterElement;
				}
			}
			if (el != null)
			{
				var list = new ObjectBaseList(Grid.Selected);
				el.CreateReport(e.Item.Tag as ReportNameStruct, list);
			}
		}

		public override bool CanShowInContextMenu(Calculation.Interfaces.ICommand sender)
		{
			// A command appears in the context menu only when it is visible, enabled and the right
			// control has focus. Selection management also needs an administrator, and
			// OpenScript/OpenForm need debug mode. Unknown names return false.
			string name = sender.CommandName;
			switch (name)
			{
				case "AddElement":
					return (sender.Visible && sender.Enabled
						&& (ActiveControl == Grid || ActiveControl == projectTree)
						);

				case "AddElementWithParent":
				case "MainContent_ParentMenu":
				case "MainContent_ParentView":
				case "App_ReplaceObject":
					return (sender.Visible && sender.Enabled
						&& ActiveControl == Grid
						);

				case "MainContent_AddDeleteCustomCommandsToolbar":
					return (sender.Visible && sender.Enabled && TreeActive);

				case "MainContent_Card":
				case "MainContent_OpenInWindow":
					return (sender.Visible && sender.Enabled
						&& (ActiveControl == Grid || TreeActive)
						);

				case "MainContent_History":
					return (sender.Visible && sender.Enabled
						&& ActiveControl == Grid
						);

				case "MainContent_NewVersion":
					return (sender.Visible && sender.Enabled
						&& ActiveControl == Grid
						);

				case "MainContent_Replace":
				case "MainContent_ReplaceMenu":
				case "MainContent_ReplaceView":
					return (sender.Visible && sender.Enabled
						&& ActiveControl == Grid
						);

				case "RemoveElement":
					return (sender.Visible && sender.Enabled
						&& ActiveControl == Grid
						);

				case "RemoveParent":
					return (sender.Visible && sender.Enabled
						&& ActiveControl == Grid
						);

				case "MainContent_UndoRemove":
					return (sender.Visible && sender.Enabled
						&& ActiveControl == Grid
						);

				case "App_CheckIn":
					return (sender.Visible && sender.Enabled
						&& ActiveControl == Grid
						);

				case "App_CheckOut":
					return (sender.Visible && sender.Enabled
						&& ActiveControl == Grid
						);

				case "App_UndoCheckOut":
					return (sender.Visible && sender.Enabled
						&& ActiveControl == Grid
						);

				case "App_Lock":
					return (sender.Visible && sender.Enabled
						&& ActiveControl == Grid
						);

				case "App_Unlock":
					return (sender.Visible && sender.Enabled
						&& ActiveControl == Grid
						);

				case "App_Show":
					return (sender.Visible && sender.Enabled
						&& ActiveControl == Grid
						);

				case "App_Hide":
					return (sender.Visible && sender.Enabled
						&& ActiveControl == Grid
						);

				case "MainContent_Edit":
					return (sender.Visible && sender.Enabled
						&& ActiveControl == Grid
						);

				case "MainContent_View":
					return (sender.Visible && sender.Enabled
						&& ActiveControl == Grid
						);

				case "MainContent_CreateCopy":
					return (sender.Visible && sender.Enabled
						&& ActiveControl == Grid
						);

				case "MainContent_CreateSelection":
				case "MainContent_DeleteSelection":
				case "MainContent_EditSelection":
					return (sender.Visible && sender.Enabled
						&& ActiveControl == projectTree
						&& User.CurrentUser.IsAdmin
						);

				case "MainContent_OpenScript":
				case "MainContent_OpenForm":
					return (sender.Visible && sender.Enabled
						&& ActiveControl == projectTree
						&& ApplicationOptions.DebugMode
						);

				case "MainContent_DeleteFromSelection":
				case "MainContent_AddToSelection":
					return (sender.Visible && sender.Enabled
						&& ActiveControl == Grid
						);

				case "App_CreateDocument":
					return (sender.Visible && sender.Enabled
						&& ActiveControl == Grid
						);

				case "App_CreateReport":
					return (sender.Visible && sender.Enabled
						&& ActiveControl == Grid
						);

				case "App_CustomAction":
					return (sender.Visible && sender.Enabled
						&& ActiveControl == Grid
						);
			}
			return false;
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool GridActive
		{
			get
			{
				return ActiveControl == Grid;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool TreeActive
		{
			get
			{
				return ActiveControl == projectTree;
			}
		}

		private void dataGridView_RowPrePaint(object sender, DataGridViewRowPrePaintEventArgs e)
		{
			e.InheritedRowStyle.BackColor = System.Drawing.Color.Red;
		}

		private void dataGridView_RowPostPaint(object sender, DataGridViewRowPostPaintEventArgs e)
		{
			e.InheritedRowStyle.BackColor = System.Drawing.Color.Red;
		}

		private void dataGridView_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
		{
		}

		private void dataGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
		{
		}

		private void button1_Click(object sender, EventArgs e)
		{
		}


		private void projectTree_DrawNode(object sender, DrawTreeNodeEventArgs e)
		{
		}

		/// <summary>
		/// Setting true renames the tab and enables closing. Setting false does not restore the
		/// caption. Rows are not reloaded here; the next GetRows reads the new value.
		/// </summary>
		public bool RecycleMode
		{
			get { return recycleMode; }
			set
			{
				recycleMode = value;
				if (recycleMode)
				{
					TabText = "Корзина";
					Text = "Корзина";
					ShowCloseButton = true;
				}
			}
		}

		private ObjectBaseList GetRows(IView view)
		{
			ObjectBaseList list = null;
			if ((view.Chapter != null) && (Part != null))
			{
				// Ordinary chapters are queried with the view's version and parent flags, which
				// default to false, true and false when the view is not an IFilterView. A view
				// that is itself an IGridDBFilter is used as the filter in place of
				// SelectedFilter.
				if (!(view.Chapter is SelectionChapter))
				{
					bool showBaseVersion = false;
					bool showActualVersions = false;
					bool showHaveParent = true;
					if (view is IFilterView) showBaseVersion = (view as IFilterView).ShowBaseVersions;
					if (view is IFilterView) showActualVersions = (view as IFilterView).ShowActualVersions;
					if (view is IFilterView) showHaveParent = (view as IFilterView).ShowHaveParent;
					Calculation.Database.ObjectType objectType = Calculation.Database.ObjectType.Object;
					if (RecycleMode) objectType = Calculation.Database.ObjectType.ForDelete;
					Calculation.Database.Interfaces.IGridDBFilter filter = null;
					if (view is IFilterView) filter = (view as IFilterView).SelectedFilter as Calculation.Database.Interfaces.IGridDBFilter;
					if (view is Calculation.Database.Interfaces.IGridDBFilter) filter = view as Calculation.Database.Interfaces.IGridDBFilter;
					list = view.Chapter.GetRows(showBaseVersion, showHaveParent, showActualVersions, null, filter, objectType);
					// In recycle mode only objects carrying the Deleted flag are kept from the
					// ForDelete query.
					if (recycleMode && list != null)
					{
						list = new ObjectBaseList(list.Where(x => (x as ObjectBase).FlagExist(ObjectFlags.Deleted)));

					}
				}
				else
				{
					// Selection chapters show no rows in recycle mode, so the list stays null.
					if (!RecycleMode) list = view.Chapter.GetRows();
				}
				// Button filters are applied only when a selected filter is set. A row stays only
				// if it passes both the selected filter and every button filter.
				if (view is IFilterView && (view as IFilterView).SelectedFilter != null)
				{
					if (list != null)
					{
						// The list is walked from the end, so RemoveAt does not shift rows that
						// are still unchecked. In a forward loop, removing index 2 would make the
						// old index 3 be skipped.
						for (int i = list.Count - 1; i >= 0; i--)
						{
							if (!(view as IFilterView).SelectedFilter.CanShowObject(list[i]))
							{
								list.RemoveAt(i);
								continue;
							}
							foreach (IGridButtonFilter f in (view as IFilterView).ButtonFilters)
							{
								if (!f.CanShowObject(list[i]))
								{
									list.RemoveAt(i);
									break;
								}
							}
						}
					}
				}
			}
			return list;
		}


		public IView Grid
		{
			get { return grid; }
			set
			{
				// Window redraw is frozen during the swap. EmptyView, which Dispose assigns, skips
				// the freeze and its release.
				if (!(value is EmptyView)) global::Service.Win32.WinLockWindowUpdate(Handle);

				splitContainer2.BeginInit();

				splitContainer2.Panel1.SuspendLayout();
				splitContainer2.Panel2.SuspendLayout();
				splitContainer2.SuspendLayout();
				panel1.SuspendLayout();

				SuspendLayout();

				// The old view loses every handler this form attached, so it no longer calls back
				// after being replaced.
				if (grid != null)
				{
					panel2.Controls.Remove(grid as Control);
					(grid as Control).Enter -= new EventHandler(Grid_Enter);
					(grid as Control).Leave -= new EventHandler(Grid_Leave);
					(grid as Control).MouseDoubleClick -= new MouseEventHandler(Grid_MouseDoubleClick);
					grid.NeedGridRowSource -= new EventHandler(Grid_NeedGridRowSource);
					grid.SelectionChanged -= new EventHandler(Grid_SelectionChanged);
					if (grid is IView1)
					{
						(grid as IView1).BeforeObjectDeleted -= new ObjectEventHandler(ContentForm_BeforeObjectDeleted);
					}
					if (grid is IPopupMenu)
					{
						PopupMenu.Manager = BarManager;
						(grid as IPopupMenu).PopupMenu.BeforePopup -= new CancelEventHandler(GridPopupMenu_BeforePopup);
					}
				}

				grid = value;

				if (grid != null)
				{
					(grid as Control).Dock = DockStyle.None;
					panel2.Controls.Add(grid as Control);
					(grid as Control).Dock = DockStyle.Fill;
					(grid as Control).Enter += new EventHandler(Grid_Enter);
					(grid as Control).Leave += new EventHandler(Grid_Leave);
					(grid as Control).MouseDoubleClick += new MouseEventHandler(Grid_MouseDoubleClick);
					grid.NeedGridRowSource += new EventHandler(Grid_NeedGridRowSource);
					grid.SelectionChanged += new EventHandler(Grid_SelectionChanged);
					if (grid is IView1)
					{
						(grid as IView1).BeforeObjectDeleted += new ObjectEventHandler(ContentForm_BeforeObjectDeleted);
					}
					if (grid is IPopupMenu)
					{
						(grid as IPopupMenu).PopupMenu.BeforePopup += new CancelEventHandler(GridPopupMenu_BeforePopup);
					}
				}

				if (!(value is EmptyView)) global::Service.Win32.WinLockWindowUpdate(IntPtr.Zero);

				splitContainer2.Panel1.ResumeLayout(false);
				splitContainer2.Panel1.PerformLayout();
				splitContainer2.Panel2.ResumeLayout(false);
				splitContainer2.EndInit();
				splitContainer2.ResumeLayout(false);
				panel1.ResumeLayout(false);

				ResumeLayout(true);
			}
		}

		private void ContentForm_BeforeObjectDeleted(object sender, ObjectEventArgs e)
		{
			// The grid's own delete is cancelled, and deletion goes through RemoveElement with its
			// confirmation dialog and card cleanup.
			e.Handled = true;
			e.Cancel = true;
			RemoveElement();
		}


		private void projectTree_BeforeSelect(object sender, IxsafenTreeViewCancelEventArgs e)
		{
			// Shift held while a node is chosen opens that chapter in a new rooted window and
			// cancels the selection in this tree. This happens only when the form has a parent.
			if (ModifierKeys == Keys.Shift && Parent != null)
			{
				BaseChapter chapter = e.Node.Tag as BaseChapter;
				var mdiChildForm = new ContentForm(form);
				mdiChildForm.RootChapter = chapter.ProductId;
				mdiChildForm.Part = DataSchema.Instance.ActivePart;
				mdiChildForm.ShowCloseButton = true;
				mdiChildForm.SelectedChapter = chapter;
				(form as MainForm).AddDockControl(mdiChildForm, DockState.Document);
				mdiChildForm.Refresh();
				e.Cancel = true;
			}
		}

		private void projectTree_AfterSelect(object sender, IxsafenTreeViewEventArgs e)
		{
			if (projectTree.SelectedChapter != null)
			{
				// ViewsManager may supply a view type for the chapter, and ContentFormGrid is used
				// otherwise. The row load starts before the view is installed, and
				// GetRowsCompleted fills whichever view it was started for.
				Type t = ViewsManager.GetType(projectTree.SelectedChapter);
				if (t == null) t = typeof(ContentFormGrid);
				IView g = Activator.CreateInstance(t) as IView;
				g.Chapter = projectTree.SelectedChapter;
				UpdateRows(g);
				Grid = g as IView;
				if (g is IxsafenUserControl)
				{
					(g as IxsafenUserControl).UpdateStatus();
				}
			}
			else
				form.UpdateStatus(WindowCommands);
		}

		public void UpdateRows(IView view)
		{
			// The previous load is aborted, so only the latest request completes. For example, if
			// the user clicks A and then B quickly, A's task is aborted and only B's rows arrive.
			view.BeginLoadData(null);
			if (getRowsTask != null) getRowsTask.Abort();
			getRowsTask = Task.StartHidedTask(GetRowsThread, GetRowsCompleted, view);
		}

		private object GetRowsThread(object view)
		{
			ObjectBaseList list = GetRows(view as IView);
			return new object[] { list, view };
		}

		private void GetRowsCompleted(object res)
		{
			getRowsTask = null;
			// The array is unpacked in the order GetRowsThread packs it: the list first, then the
			// view.
			ObjectBaseList list = (res as System.Array).GetValue(0) as ObjectBaseList;
			IView view = (res as System.Array).GetValue(1) as IView;
			view.EndLoadData();
			view.RowSource = list;
			// A null or empty result calls the selection handler directly, so the card and command
			// status are reset for an empty grid.
			if (list == null || list.Count == 0)
			{
				Grid_SelectionChanged(null, null);
			}
			form.UpdateStatus(WindowCommands);
		}

		protected override void OnBeforePopupMenu(CancelEventArgs e)
		{
			base.OnBeforePopupMenu(e);
			// The form's own popup opens only while the tree has focus. The grid fills its own
			// popup in GridPopupMenu_BeforePopup.
			if (!TreeActive)
				e.Cancel = true;
		}

		private void GridPopupMenu_BeforePopup(object sender, CancelEventArgs e)
		{
			FillContextMenu((sender as DevExpress.XtraBars.PopupMenu));
		}

		private void Grid_SelectionChanged(object sender, EventArgs e)
		{
			// Nothing is done while the form is being disposed. The card follows the selection
			// only while it is visible and ReloadGrid is not running. One object goes to
			// CurrentObj, and any other count goes to CurrentObjects.
			if (Disposing || IsDisposed) return;
			if (card != null && card.Visible && lockCard == 0)
			{
				if (Grid.Selected.Count == 1)
				{
					card.CurrentObj = Grid.Selected[0] as ObjectBase;
				}
				else
				{
					card.CurrentObjects = new ObjectBaseList(Grid.Selected);
				}
			}
			form.UpdateStatus(WindowCommands);
		}

		private void button1_Click_1(object sender, EventArgs e)
		{
		}

		private void projectTree_ChangeUICues(object sender, UICuesEventArgs e)
		{
		}

		string S = "";
		private void button2_Click(object sender, EventArgs e)
		{
			S = "";
			GetProps(DataSchema.Instance.ActivePart.Config.AllChapters);
		}

		private void GetProps(BaseChapter chap)
		{
			S = S + Environment.NewLine + "-------------------------------'Раздел' " + chap.Type + " - " + chap.Caption + Environment.NewLine;
			if (chap is ChapterElement)
			{
				foreach (Calculation.Database.LinkTemplate l in ((chap as ChapterElement).ConsistedChapters as LinkTemplateList))
				{
					S = S + Environment.NewLine + "------------------'Свойства Связи' " + l.ChildChapter.Type + " - " + l.ChildChapter.Caption + Environment.NewLine;
					foreach (Calculation.Database.PropertyTemplate p in l.Properties)
					{
						S = S + Environment.NewLine + "'Свойство' " + p.Name + " - " + p.Caption;
					}
				}
				S = S + Environment.NewLine + "------------------'Свойства Объекта' " + Environment.NewLine;
				foreach (Calculation.Database.PropertyTemplate p in (chap as ChapterElement).RowTemplate.Properties)
				{
					S = S + Environment.NewLine + "'Свойство' " + p.Name + " - " + p.Caption;
				}
			}
			foreach (Calculation.Database.BaseChapter bch in chap.Chapters)
			{
				GetProps(bch);
			}
		}

		private void Grid_Enter(object sender, EventArgs e)
		{
			// Context-menu filtering depends on which control has focus, so status is updated on
			// enter and on leave.
			form.UpdateStatus(WindowCommands);
		}

		#region IDBObjectSelected Members

		Calculation.Interfaces.IDBObjectList Calculation.Interfaces.IDBObjectSelected.Selection
		{
			get { return Grid.Selected; }
		}

		#endregion

		private void Grid_Leave(object sender, EventArgs e)
		{
			form.UpdateStatus(WindowCommands);
		}

		private void button3_Click(object sender, EventArgs e)
		{
			SampleTask sampleTask = new SampleTask();
			sampleTask.AddTask();
		}

		private void Grid_NeedGridRowSource(object sender, EventArgs e)
		{
			// The view asks for its rows, and they are reloaded on the background task.
			UpdateRows(Grid);
		}

		private void card_VisibleChanged(object sender, EventArgs e)
		{

		}

		#region ISelectedItems Members

		Calculation.Database.DBObjectList ISelectedItems.SelectedItems
		{
			get { return Grid.Selected; }
		}

		#endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null) {
                components.Dispose();
            }

			// Assigning EmptyView detaches the real view's handlers. The global subscriptions are
			// removed next, and card and cards are set to null so that late handlers return early.
			Grid = new EmptyView();
			DBMessagesService.AfterObjectChanges -= new AfterDBObjectActionEventHandler(DBMessagesService_AfterObjectChanges);
			DataSchema.Instance.ActivePartChanged -= new EventHandler(Instance_ActivePartChanged);
			Options.Instance.Changed -= new EventHandler(Instance_Changed);
            card = null;
            cards = null;
            collapsibleSplitter1 = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// splitContainer2 holds the tree on the left and panel1 on the right. In panel1, panel2
        /// fills the space and hosts the grid, with a collapsible splitter above the card, which
        /// starts hidden, at the bottom.
        /// </summary>
        private void InitializeComponent()
        {
            this.splitContainer1 = new DevExpress.XtraEditors.SplitContainerControl();
            this.splitContainer2 = new DevExpress.XtraEditors.SplitContainerControl();
            this.button3 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.projectTree = new Calculation.Controls.ConfigTree();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.collapsibleSplitter1 = new Calculation.Controls.CollapsibleSplitter();
            this.card = new Calculation.Controls.Card();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).BeginInit();
            this.splitContainer2.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Cursor = System.Windows.Forms.Cursors.Default;
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Size = new System.Drawing.Size(942, 538);
            this.splitContainer1.SplitterPosition = 313;
            this.splitContainer1.TabIndex = 4;
            // 
            // splitContainer2
            // 
            this.splitContainer2.Cursor = System.Windows.Forms.Cursors.Default;
            this.splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer2.Location = new System.Drawing.Point(0, 0);
            this.splitContainer2.Name = "splitContainer2";
            // 
            // splitContainer2.Panel1
            // 
            this.splitContainer2.Panel1.Controls.Add(this.button3);
            this.splitContainer2.Panel1.Controls.Add(this.button2);
            this.splitContainer2.Panel1.Controls.Add(this.button1);
            this.splitContainer2.Panel1.Controls.Add(this.projectTree);
            // 
            // splitContainer2.Panel2
            // 
            this.splitContainer2.Panel2.Controls.Add(this.panel1);
            this.splitContainer2.Size = new System.Drawing.Size(942, 616);
            this.splitContainer2.SplitterPosition = 295;
            this.splitContainer2.TabIndex = 0;
            // 
            // button3
            // 
            this.button3.Location = new System.Drawing.Point(60, 399);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(21, 23);
            this.button3.TabIndex = 3;
            this.button3.Text = "button3";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Visible = false;
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(32, 399);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(22, 23);
            this.button2.TabIndex = 2;
            this.button2.Text = "button2";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Visible = false;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(5, 399);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(21, 24);
            this.button1.TabIndex = 1;
            this.button1.Text = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Visible = false;
            this.button1.Click += new System.EventHandler(this.button1_Click_1);
            // 
            // projectTree
            // 
            this.projectTree.AllowDrop = true;
            this.projectTree.AutoScroll = true;
            this.projectTree.AvailableChapters = null;
            this.projectTree.CheckChild = true;
            this.projectTree.Config = null;
            this.projectTree.CreateSubchapters = true;
            this.projectTree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.projectTree.EnableDragDrop = true;
            this.projectTree.HotTracking = true;
            this.projectTree.ImageIndex = -1;
            this.projectTree.ImageKey = "";
            this.projectTree.ImageList = null;
            this.projectTree.Indent = 19;
            this.projectTree.LineColor = System.Drawing.Color.Black;
            this.projectTree.Location = new System.Drawing.Point(0, 0);
            this.projectTree.MultiSelect = false;
            this.projectTree.Name = "projectTree";
            this.projectTree.NotAvailableChapters = null;
            this.projectTree.SelectedChapter = null;
            this.projectTree.ShowChapterName = false;
            this.projectTree.ShowCheckBoxes = false;
            this.projectTree.ShowChildChapterElements = true;
            this.projectTree.ShowLines = true;
            this.projectTree.ShowNodeToolTips = true;
            this.projectTree.ShowNotManualAdd = true;
            this.projectTree.ShowPlusMinus = true;
            this.projectTree.ShowSelections = true;
            this.projectTree.Size = new System.Drawing.Size(295, 616);
            this.projectTree.TabIndex = 0;
            this.projectTree.AfterSelect += new Calculation.BaseControls.IxsafenTreeViewEventHandler(this.projectTree_AfterSelect);
            this.projectTree.BeforeSelect += new Calculation.BaseControls.IxsafenTreeViewCancelEventHandler(this.projectTree_BeforeSelect);
            this.projectTree.ChangeUICues += new System.Windows.Forms.UICuesEventHandler(this.projectTree_ChangeUICues);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.panel2);
            this.panel1.Controls.Add(this.collapsibleSplitter1);
            this.panel1.Controls.Add(this.card);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(642, 616);
            this.panel1.TabIndex = 1;
            // 
            // panel2
            // 
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(642, 302);
            this.panel2.TabIndex = 3;
            // 
            // collapsibleSplitter1
            // 
            this.collapsibleSplitter1.AnimationDelay = 20;
            this.collapsibleSplitter1.AnimationStep = 20;
            this.collapsibleSplitter1.BorderStyle3D = System.Windows.Forms.Border3DStyle.Flat;
            this.collapsibleSplitter1.ControlToHide = this.card;
            this.collapsibleSplitter1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.collapsibleSplitter1.ExpandParentForm = false;
            this.collapsibleSplitter1.Location = new System.Drawing.Point(0, 302);
            this.collapsibleSplitter1.Name = "collapsibleSplitter1";
            this.collapsibleSplitter1.TabIndex = 2;
            this.collapsibleSplitter1.TabStop = false;
            this.collapsibleSplitter1.UseAnimations = false;
            this.collapsibleSplitter1.VisualStyle = Calculation.Controls.VisualStyles.Default;
            // 
            // card
            // 
            this.card.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.card.Location = new System.Drawing.Point(0, 310);
            this.card.LockMessages = false;
            this.card.Name = "card";
            this.card.SaveObject = true;
            this.card.Size = new System.Drawing.Size(642, 306);
            this.card.TabIndex = 1;
            this.card.UseCachedObject = false;
            this.card.Visible = false;
            this.card.VisibleChanged += new System.EventHandler(this.card_VisibleChanged);
            // 
            // ContentForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer2);
            this.Name = "ContentForm";
            this.Size = new System.Drawing.Size(942, 616);
            this.TabText = "Проводник";
            this.Controls.SetChildIndex(this.splitContainer2, 0);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).EndInit();
            this.splitContainer2.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        DevExpress.XtraEditors.SplitContainerControl splitContainer1;
        DevExpress.XtraEditors.SplitContainerControl splitContainer2;
        System.Windows.Forms.Button button1;
        /// <summary>
        /// The chapter tree whose AfterSelect drives which view fills panel2.
        /// </summary>
        Calculation.Controls.ConfigTree projectTree;
        System.Windows.Forms.Button button2;
        System.Windows.Forms.Panel panel1;
        /// <summary>
        /// The Grid setter adds and removes grid views only from this panel.
        /// </summary>
        System.Windows.Forms.Panel panel2;
        CollapsibleSplitter collapsibleSplitter1;
        /// <summary>
        /// The card panel, shown only when its Visible flag is set. It follows the grid selection
        /// through Grid_SelectionChanged.
        /// </summary>
        Card card;
        System.Windows.Forms.Button button3;
	}
}
