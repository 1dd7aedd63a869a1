/*
 * Shows one database object in a dockable document window through the Card control, and runs
 * toolbar commands against that object. The CurrentObject property ties everything together: its
 * getter prefers the first object of the card's current view, and its setter hands an object to
 * the card and rebuilds the caption through UpdateHeader. Execute handles check-in/out, lock,
 * commit, rollback, refresh and edit. Each state-changing branch asks the card to save, stops if
 * the save is cancelled, calls the server, and shows the returned or reloaded object by assigning
 * CurrentObject. Status sets enabling and visibility, and rebuilds the report, custom action and
 * document drop-down menus whose clicks reach the three ItemClick handlers. GetBuilder and
 * LoadConfiguration store and restore the shown object by id and chapter type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.XtraBars;

using Calculation.Service;
using Service;

namespace Calculation.Controls.Forms
{
	public partial class CardViewForm : Calculation.Controls.IxsafenToolWindow, global::Calculation.Interfaces.IDBObjectSelected, Calculation.Controls.Dialogs.ICardForm
	{

		private Card card;
		private global::Calculation.BaseControls.IxsafenGroupControl ixsafenGroupControl;

		/// <summary>
		/// Read-only access to the hosted card, which InitializeComponent creates and docks inside
		/// the group control; it is null until a constructor has run.
		/// </summary>
		public Card Card
		{
			get { return card; }
		}

		/// <summary>
		/// Builds the controls only, without a base form and without the paint styles or the
		/// document dock area that the other constructor sets.
		/// </summary>
		public CardViewForm()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Turns on user painting with double buffering, so all painting is done off-screen in
		/// WM_PAINT, before the controls are built. The window may then dock only in the document
		/// area.
		/// </summary>
		public CardViewForm(BaseForm form) : base(form)
		{
			this.SetStyle(ControlStyles.UserPaint, true);
			this.SetStyle(ControlStyles.DoubleBuffer, true);
			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			InitializeComponent();
			DockableAreas = Calculation.Controls.DockAreas.Document;
		}

		#region Методы работы с формой

		/// <summary>
		/// Before the window closes, pending card edits are saved, but only when the object still
		/// loads from its chapter by ObjectId. If the object is not an ObjectBase, or no longer
		/// loads, the close goes ahead without saving.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			CancelEventArgs editorCancel = new CancelEventArgs();
			if (CurrentObject is Database.ObjectBase)
			{
				Database.DBObject row = (CurrentObject as Database.ObjectBase).Chapter.LoadObject(CurrentObject.ObjectId);
				if (row != null)
					Card.OnSave(editorCancel);
			}
			// A fresh CancelEventArgs starts with Cancel false, so a skipped or successful save
			// lets the window close, while a save that cancels keeps it open.
			e.Cancel = editorCancel.Cancel;
			base.OnClosing(e);
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
		}

		#region Свойства

		/// <summary>
		/// Runtime state only, so it is hidden from the designer's serializer and the property
		/// grid.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public Calculation.Database.DBObject CurrentObject
		{
			get
			{
				// When the current view holds objects, the first one wins; with several objects
				// only list[0] is reported. A missing or empty view falls back to Card.CurrentObj,
				// which may be null.
				if (Card.GetCurrentView() != null)
				{
					Calculation.Database.ObjectBaseList list = Card.GetCurrentView().Objects;
					if (list != null && list.Count > 0)
					{
						return list[0];
					} //if (list.Count)
				} // if (Card.CurrentView != null)
				return Card.CurrentObj;
			}
			set
			{
				// Window redraw is frozen while the card swaps objects and re-reads the header,
				// and released after UpdateHeader, also when an exception occurs in between.
				Win32.WinLockWindowUpdate(this.Handle);
				try
				{
				if (value != null)
				{
					// Cached or new objects switch the card to UseCachedObject. This setter only
					// ever turns the flag on, never off.
					if ((value as Database.ObjectBase).FlagExist(Database.ObjectFlags.IsObjectCached) || value.IsNew)
					{
						Card.UseCachedObject = true;
					}
				}
				Card.CurrentObj = value as Database.ObjectBase;
				// The card's object is tagged with this window, so code holding the object can
				// find the form that shows it. A null value, or one that is not an ObjectBase,
				// makes CurrentObj null and leaves nothing to tag.
				if (Card.CurrentObj != null)
					Card.CurrentObj.Tag = this;
				// UpdateHeader reads back through the getter, so the caption follows the card's
				// current view, not value itself, whenever that view holds objects.
				UpdateHeader();
				}
				finally
				{
					Win32.WinLockWindowUpdate(IntPtr.Zero);
				}
			}
		}

		#endregion

		#region Методы

		/// <summary>
		/// Rebuilds the window title, group caption and images from the current object and its
		/// chapter, then has the card refresh its own header and the base form its status. It
		/// returns without any change when CurrentObject is not an ObjectBase.
		/// </summary>
		private void UpdateHeader()
		{
			Database.ObjectBase obj = CurrentObject as Database.ObjectBase;
			if (obj == null)
				return;
			if (obj.Chapter != null)
			{
				ixsafenGroupControl.CaptionImage = obj.Chapter.Image as Image;
				ixsafenGroupControl.Text = obj.Chapter.Caption;
				this.Image = obj.Chapter.Image as Image;

			} // if (obj.Chapter != null)
			Text = obj.Caption;
			// An empty caption falls back to a text built from the chapter caption, for example
			// "Объект 'Orders'". Without a card object or chapter the caption stays empty.
			if (Text == String.Empty && Card.CurrentObj != null && Card.CurrentObj.Chapter != null)
			{
				Text = String.Format("Объект '{0}'", Card.CurrentObj.Chapter.Caption);
			}
			// Objects the user may not edit get a view-only suffix; for example, a caption "Order
			// 5" becomes "Order 5 (Просмотр)".
			if (!obj.CanEdit())
			{
				Text += " (Просмотр)";
			}
			card.UpdateHeader();
			form.UpdateStatus();
		}

		/// <summary>
		/// A view switch can change which object CurrentObject returns, so the status of the base
		/// form's commands is recomputed.
		/// </summary>
		private void Card_CurrentViewChanged(object sender, EventArgs e)
		{
			form.UpdateStatus();
		}

		/// <summary>
		/// Loads nothing itself: it only refreshes the caption, images and status from whatever the
		/// card currently shows.
		/// </summary>
		public void ReloadObjects(bool setToCard)
		{

			UpdateHeader();
		}

		#endregion

		#region Реализация сохранения и загрузки конфигурации

		/// <summary>
		/// Adds the object's Id to the base layout data, and for a Row also its chapter element
		/// type as text, so that LoadConfiguration can reopen the same object. Without a current
		/// object, only the base properties are stored.
		/// </summary>
		protected override PersistStringBuilder GetBuilder()
		{
			PersistStringBuilder baseBuilder = base.GetBuilder();
			if (CurrentObject != null)
			{
				baseBuilder.Properties.Add("Object.Id", CurrentObject.Id.ToString());
				if (CurrentObject is Database.Row)
					baseBuilder.Properties.Add("Object.Chapter", (CurrentObject as Database.Row).ChapterElement.Type.ToString());
			} // if (CurrentObject != null)
			return baseBuilder;
		}

		/// <summary>
		/// Reverses GetBuilder. Object.Id is read with int.Parse, so a non-numeric value throws
		/// FormatException. Without a usable Object.Chapter entry the object is loaded generically
		/// through the connector; otherwise the chapter loads it. A null result throws, so
		/// restoring a layout fails for an object that no longer exists.
		/// </summary>
		public override void LoadConfiguration(PersistStringBuilder builder)
		{
			if (builder != null)
			{
				int objectId = int.Parse(builder.Properties["Object.Id"]);
				Database.ChapterElement chapter = null;
				if (builder.Properties.ContainsKey("Object.Chapter"))
				{
					chapter = Database.Part.GetChapter(builder.Properties["Object.Chapter"]) as Database.ChapterElement;
				}

				Calculation.Database.ObjectBase obj = null;
				if (chapter == null)
					obj = Database.DatabaseHelper.Connector.LoadObject(objectId, typeof(Calculation.Database.ObjectBase), false, Calculation.Database.ObjectType.Normal, null) as Database.ObjectBase;
				else
					obj = chapter.LoadObject(objectId, true) as Database.ObjectBase;
				if (obj != null)
				{
					CurrentObject = obj;
				}
				else
					throw new Exception("Объект не найден");
			}
		}		

		#endregion

		#region методы ICardControl

		/// <summary>
		/// With setChanged the card is told its content changed; otherwise the current view's
		/// changed flag is cleared. Every Execute branch passes false right after its server call,
		/// so the view just written back is not treated as edited.
		/// </summary>
		public void DoAfterObjectChanges(Database.Service.ObjectAction action, bool setChanged)
		{
			if (setChanged)
				Card.OnChanged();
			else
				Card.GetCurrentView().changed = false;
		}		

		#endregion


		#endregion
		
		#region Реализация команд

		/// <summary>
		/// Commands not handled here go to the base class. obj is captured once from CurrentObject
		/// on entry, and each branch that changes it shows the new instance by assigning
		/// CurrentObject.
		/// </summary>
		public override bool Execute(global::Calculation.Interfaces.ICommand sender)
		{
			string commandName = sender.CommandName;
			Database.ObjectBase obj = CurrentObject as Database.ObjectBase;
			switch (commandName)
			{
				// Claimed as handled with no action, so the base class never runs it.
				case ("MainContent_History"):
					return true;
				case ("App_CheckIn"):
					CancelEventArgs editorCancel = new CancelEventArgs();
					Card.OnSave(editorCancel);
					if (!editorCancel.Cancel)
					{
						// The card stays in LockChanged from the server call until the new object
						// is shown. finally always pairs it with UnLockChanged, even when CheckIn
						// or the reassignment throws.
						Card.LockChanged();
						try
						{
							// CheckIn returns the object as the server now holds it, and that
							// returned instance, not the old one, becomes the current object.
							obj = Database.DatabaseHelper.Connector.CheckIn(obj, true);
							DoAfterObjectChanges(Calculation.Database.Service.ObjectAction.CheckIn, false);
							CurrentObject = obj;
						}
						finally
						{
							Card.UnLockChanged();
						}
						form.UpdateStatus();
					} //editorCancel.Cancel
					return true;
				case ("App_UndoCheckOut"):
					editorCancel = new CancelEventArgs();
					this.Card.OnSave(editorCancel);
					// Unlike the check-in branch, this runs without LockChanged around the server
					// call.
					if (!editorCancel.Cancel)
					{
						obj = Database.DatabaseHelper.Connector.UndoCheckOut(obj);
						DoAfterObjectChanges(Calculation.Database.Service.ObjectAction.UndoCheckOut, false);
						CurrentObject = obj;

						form.UpdateStatus();
					} //editorCancel.Cancel
					return true;
				case ("App_CheckOut"):
					editorCancel = new CancelEventArgs();
					Card.OnSave(editorCancel);
					if (!editorCancel.Cancel)
					{
						this.Card.LockChanged();
						try
						{
							obj = Database.DatabaseHelper.Connector.CheckOut(obj);
							DoAfterObjectChanges(Calculation.Database.Service.ObjectAction.CheckOut, false);
							CurrentObject = obj;
						}
						finally
						{
							this.Card.UnLockChanged();
						}
					}
					// Status is refreshed here even when the save was cancelled and nothing
					// changed.
					form.UpdateStatus();
					return true;
				case ("App_Lock"):
					editorCancel = new CancelEventArgs();
					this.Card.OnSave(editorCancel);
					if (!editorCancel.Cancel)
					{
						Database.DatabaseHelper.Connector.LockRow(obj);
						DoAfterObjectChanges(Calculation.Database.Service.ObjectAction.Lock, false);
						// LockRow returns nothing, so the object is reloaded by id and chapter to
						// pick up its new lock state before it is shown.
						obj = Database.DatabaseHelper.Connector.LoadObject(obj.Id, typeof(Database.ObjectBase), true, obj.Chapter) as Database.ObjectBase;
						CurrentObject = obj;
					}
					form.UpdateStatus();
					return true;
				case ("App_Unlock"):
					// Unlike App_Lock, no card save comes first, so unsaved edits are not written
					// before the unlock.
					Database.DatabaseHelper.Connector.UnLockRow(obj);
					DoAfterObjectChanges(Calculation.Database.Service.ObjectAction.Lock, false);
					obj = Database.DatabaseHelper.Connector.LoadObject(obj.Id, typeof(Database.ObjectBase), true, obj.Chapter) as Database.ObjectBase;
					CurrentObject = obj;
					form.UpdateStatus();
					return true;
				case ("RemoveElement"):
					// The docking panel is closed only when the card reports that the element was
					// removed.
					if (this.Card.RemoveElement(CurrentObject))
						this.DockPanel.Close();
					return true;
				case ("Refresh"):
					// The object is reloaded from its chapter first, then the selected view
					// reloads, and finally assigning the fresh object rebuilds the header.
					obj = (CurrentObject as Database.ObjectBase).Chapter.LoadObject(CurrentObject.ObjectId) as Database.ObjectBase;
					this.Card.SelectedView.OnReload();
					CurrentObject = obj;
					form.UpdateStatus();
					return true;
				case ("MainContent_Edit"):

					// The editor is looked up by the object's runtime type; Status enables this
					// command only when such an editor exists and accepts the object.
					Calculation.Editors.EditorBase editor = Calculation.Editors.EditorHelper.Instance.GetEditor(CurrentObject.GetType(), CurrentObject);
					editor.Edit(CurrentObject);
					form.UpdateStatus();
					return true;

				case ("App_Commit"):
					// The wait form is hidden in the outer finally, so it closes even when the
					// save, Commit or the reload throws. Commit receives the object as a Row,
					// which is then reloaded by id and chapter to show its committed state.
					Calculation.BaseControls.Wait.ShowWaitForm();
					try
					{
						editorCancel = new CancelEventArgs();
						Card.OnSave(editorCancel);
						if (!editorCancel.Cancel)
						{
							this.Card.LockChanged();
							try
							{
								Database.API.Documents.Commit(obj as Database.Row, false);
								DoAfterObjectChanges(Database.Service.ObjectAction.Lock, false);
								obj = Database.DatabaseHelper.Connector.LoadObject(obj.Id, typeof(Database.ObjectBase), true, obj.Chapter) as Database.ObjectBase;

								CurrentObject = obj;
							}
							finally
							{
								this.Card.UnLockChanged();
							}
							// Repaints the form once the committed object is in place.
							this.Refresh();
						} //editorCancel.Cancel
						form.UpdateStatus();
					}
					finally
					{
						Calculation.BaseControls.Wait.HideWaitForm();
					}
					return true;

				case ("App_Rollback"):
					// Same sequence as App_Commit, with Rollback as the server call.
					Calculation.BaseControls.Wait.ShowWaitForm();
					try
					{
						editorCancel = new CancelEventArgs();
						Card.OnSave(editorCancel);
						if (!editorCancel.Cancel)
						{
							this.Card.LockChanged();
							try
							{
								Database.API.Documents.Rollback(obj as Database.Row);
								DoAfterObjectChanges(Database.Service.ObjectAction.Lock, false);
								obj = Database.DatabaseHelper.Connector.LoadObject(obj.Id, typeof(Database.ObjectBase), true, obj.Chapter) as Database.ObjectBase;

								CurrentObject = obj;
							}
							finally
							{
								this.Card.UnLockChanged();
							}
							this.Refresh();
						} //editorCancel.Cancel
						form.UpdateStatus();
					}
					finally
					{
						Calculation.BaseControls.Wait.HideWaitForm();
					}
					return true;

				default:
					return base.Execute(sender);
			}
		}

		/// <summary>
		/// Writes enabled and visible flags to the sender and returns true for the names handled
		/// here; unknown names go to the base class. When the card shows more than one object,
		/// every command, including unknown ones, is hidden and disabled without reaching the base.
		/// </summary>
		public override bool Status(global::Calculation.Interfaces.ICommand sender)
		{
			string commandName = sender.CommandName;
			bool enabled = false;
			bool visible = false;
			if (Card.CurrentObjects != null &&Card.CurrentObjects.Count > 1)
			{
				sender.Enabled = false;
				sender.Visible = false;
				return true;
			} //if
			switch (commandName)
			{
				case ("Elements"):
					// Visible only while the active document window is a card form, and the
					// Elements toolbar follows the same flag.
					visible = ServiceManager.Instance.ActiveDocumentWindow is CardViewForm;
					Bar bm = form.FindToolStrip("Elements");
					sender.Visible = visible;
					bm.Visible = visible;
					return true;
				case ("MainContent_History"):
					visible = true;
					enabled = true;
					sender.Enabled = enabled;
					sender.Visible = visible;
					return true;
				case ("App_CheckIn"):
					// Enabled only when the object's UserId equals the current user's Id and the
					// object has no parent (ParentObjId 0).
					enabled = CurrentObject != null && CurrentObject.UserId == Database.DatabaseHelper.Connector.CurrentUser.Id
						&&
						(CurrentObject as Database.ObjectBase).ParentObjId == 0;
					sender.Enabled = enabled;
					sender.Visible = true;
					return true;
				case ("App_Commit"):
					// Visibility is computed only inside this branch, so when the window is
					// inactive or shows no ObjectBase the button is hidden. Both flags require the
					// chapter's IChapter to be a ChapterElement with a non-empty CommitScript and
					// an ItemApplied property. Enabling then also needs Commit permission and a
					// UserId of 0 or the current user.
					enabled = IsActive() && CurrentObject is Database.ObjectBase;
					if (enabled)
					{
						Database.BaseChapter baseChapter = ((CurrentObject as Database.ObjectBase).Chapter);
						enabled &= baseChapter != null && baseChapter.IChapter is Database.ChapterElement && (baseChapter.IChapter as Database.ChapterElement).CommitScript != string.Empty && (baseChapter.IChapter as Database.ChapterElement).Properties["ItemApplied"] != null;
						visible = baseChapter != null && baseChapter.IChapter is Database.ChapterElement && (baseChapter.IChapter as Database.ChapterElement).CommitScript != string.Empty && (baseChapter.IChapter as Database.ChapterElement).Properties["ItemApplied"] != null;
						if (enabled)
						{
							Database.Row row = (CurrentObject as Database.ObjectBase) as Database.Row;
							bool isApplied = Convert.ToBoolean(row["ItemApplied"]);
							enabled = row.Permission.Commit && (row.UserId == Database.DatabaseHelper.Connector.CurrentUser.Id || row.UserId == 0);
						} //enabled
					} // enabled
					sender.Enabled = enabled;
					sender.Visible = visible;
					return true;
				case ("App_Rollback"):
					// Same rules as App_Commit, including the Commit permission check.
					enabled = IsActive() && CurrentObject is Database.ObjectBase;
					if (enabled)
					{
						Database.BaseChapter baseChapter = ((CurrentObject as Database.ObjectBase).Chapter);
						enabled &= baseChapter != null && baseChapter.IChapter is Database.ChapterElement && (baseChapter.IChapter as Database.ChapterElement).CommitScript != string.Empty && (baseChapter.IChapter as Database.ChapterElement).Properties["ItemApplied"] != null;
						visible = baseChapter != null && baseChapter.IChapter is Database.ChapterElement && (baseChapter.IChapter as Database.ChapterElement).CommitScript != string.Empty && (baseChapter.IChapter as Database.ChapterElement).Properties["ItemApplied"] != null;
						if (enabled)
						{
							Database.Row row = (CurrentObject as Database.ObjectBase) as Database.Row;
							bool isApplied = Convert.ToBoolean(row["ItemApplied"]);
							enabled = row.Permission.Commit && (row.UserId == Database.DatabaseHelper.Connector.CurrentUser.Id || row.UserId == 0);
						} //enabled
					} // enabled
					sender.Enabled = enabled;
					sender.Visible = visible;
					return true;
				case ("App_CheckOut"):
					// Needs CanCheckOut, no parent object and Edit permission; the button stays
					// visible when disabled.
					enabled = CurrentObject != null && CurrentObject.CanCheckOut()
						&& (CurrentObject as Database.ObjectBase).ParentObjId == 0 && (CurrentObject as Database.ObjectBase).Permission.Edit;
					sender.Enabled = enabled;
					sender.Visible = true;
					return true;
				case ("App_UndoCheckOut"):
					enabled = true;
					// The same owner and parent test as App_CheckIn, plus Edit permission.
					enabled = CurrentObject != null && CurrentObject.UserId == Database.DatabaseHelper.Connector.CurrentUser.Id && (CurrentObject as Database.ObjectBase).ParentObjId == 0 && (CurrentObject as Database.ObjectBase).Permission.Edit;
					sender.Enabled = enabled;
					sender.Visible = true;
					return true;
				case ("App_Lock"):
					Database.ObjectBase obj = (CurrentObject as Database.ObjectBase);
					// Lock and Unlock differ only in the Locked test. An object with Locked 0,
					// UserId 0, no parent, and Locking and Edit rights enables Lock and disables
					// Unlock.
					enabled = obj != null && CurrentObject.UserId == 0 && obj.ParentObjId == 0 && obj.Locked == 0 && obj.Permission.Locking && obj.Permission.Edit;
					sender.Enabled = enabled;
					sender.Visible = true;
					return true;
				case ("App_Unlock"):
					obj = (CurrentObject as Database.ObjectBase);
					enabled = obj != null && obj.UserId == 0 && obj.ParentObjId == 0 && obj.Locked != 0 && obj.Permission.Locking && obj.Permission.Edit;
					sender.Enabled = enabled;
					sender.Visible = true;
					return true;
				case ("RemoveElement"):
					enabled = IsActive();
					obj = ((CurrentObject as Database.ObjectBase));
					// Enabling depends on CanDelete and the Delete permission of the object.
					enabled = obj != null && CurrentObject.CanDelete() && (CurrentObject as Database.ObjectBase).Permission.Delete;
					sender.Enabled = enabled;
					sender.Visible = true;
					return true;
				case ("Refresh"):
					visible = IsActive();
					enabled = IsActive();
					sender.Enabled = enabled;
					sender.Visible = visible;
					return true;
				case ("MainContent_Edit"):
					enabled = CurrentObject != null;
					if (enabled)
					{
						// The same editor lookup as in Execute; if no editor is found, the command
						// is disabled.
						Calculation.Editors.EditorBase editor = Calculation.Editors.EditorHelper.Instance.GetEditor(CurrentObject.GetType(), CurrentObject);
						enabled &= editor != null && editor.CanEdit(CurrentObject);
					}
					sender.Enabled = enabled;
					sender.Visible = true;
					return true;
				case ("App_CreateReport"):
					// The list wraps only the current object, so list[0] is that object and Count
					// is what Enabled tests. The menu is shown when the Row's chapter lists report
					// names or the current view implements ICustomCreateReports.
					Database.ObjectBaseList list = new Database.ObjectBaseList(CurrentObject as Database.ObjectBase);
					Database.ChapterElement chapter = null;
					if (list[0] is Database.Row)
						chapter = (list[0] as Database.Row).ChapterElement;
					Database.Interfaces.ICustomCreateReports obj0 = Card.GetCurrentView() as Database.Interfaces.ICustomCreateReports;
					sender.Visible = (chapter != null && chapter.AllReportNames != null && chapter.AllReportNames.Length > 0) || obj0 != null;
					sender.Enabled = list.Count > 0;
					BarSubItem bi = (sender as Command).GetToolBarButton() as BarSubItem;
					bi.BeginUpdate();
					List<BarItem> oldReportItems = new List<BarItem>();
					// Old items are unhooked from reportitem_ItemClick and collected; the links
					// are cleared and then the items are disposed. Each status poll therefore
					// rebuilds the drop-down without piling up handlers or items.
					foreach (BarItemLink link in bi.ItemLinks)
					{
						if (link.Item != null)
						{
							link.Item.ItemClick -= new ItemClickEventHandler(reportitem_ItemClick);
							oldReportItems.Add(link.Item);
						}
					}
					bi.ItemLinks.Clear();
					foreach (BarItem oldReportItem in oldReportItems)
						oldReportItem.Dispose();
					// The first link paints caption and glyph, the caption moves to the hint and
					// is blanked, so the button shows only its glyph. A later poll finds an empty
					// caption and keeps the earlier hint.
					bi.Links[0].UserPaintStyle = BarItemPaintStyle.CaptionGlyph;
					if (bi.Caption != string.Empty)
						bi.Hint = bi.Caption;
					bi.Caption = "";
					if (sender.Visible)
					{
						if (chapter != null && chapter.AllReportNames != null)
						{
							for (int i = 0; i < chapter.AllReportNames.Length; i++)
							{
								string s = chapter.AllReportNames[i];
								Database.ReportNameStruct rs = Database.ReportNameStruct.Create(s);
								// Report names that ReportNameStruct.Create turns into a null
								// caption get no menu item.
								if (rs.Caption != null)
								{
									BarButtonItem b = new BarButtonItem();
									b.Caption = rs.Caption;
									// Tag holds the ReportNameStruct, or the ICustomCreateReport
									// below, so that reportitem_ItemClick can tell which kind was
									// clicked.
									b.Tag = rs;
									b.Glyph = Database.Part.ActivePart.FindChapter(global::Service.GuidHelper.DocTemplates).Image as Image;
									b.ItemClick += new ItemClickEventHandler(reportitem_ItemClick);
									bi.AddItem(b);
								}
							}
						}
						if (obj0 != null && obj0.GetReports() != null)
						{
							foreach (Database.Interfaces.ICustomCreateReport report in obj0.GetReports())
							{
								// Only custom reports whose CanExecute is true at the time of the
								// poll are offered.
								if (report.CanExecute())
								{
									BarButtonItem b = new BarButtonItem();
									b.Caption = report.Caption;
									b.Tag = report;
									b.Glyph = Database.Part.ActivePart.FindChapter(global::Service.GuidHelper.DocTemplates).Image as Image;
									b.ItemClick += new ItemClickEventHandler(reportitem_ItemClick);
									bi.AddItem(b);
								}
							}
						}
					} // if (sender.Visible)
					bi.EndUpdate();
					return true;
				case ("App_CustomAction"):
					// Rebuilt like the report menu, except that old items are only unhooked and
					// their links cleared, not disposed. Visibility needs a Row chapter with at
					// least one registered action, and each action is offered only if CanExecute
					// accepts a list of the current object.
					list = new Database.ObjectBaseList(CurrentObject as Database.ObjectBase);
					chapter = null;
					if (list[0] is Database.Row)
						chapter = (list[0] as Database.Row).ChapterElement;
					List<Database.ICustomAction> actions = Database.CustomActionsManager.GetActions(chapter);
					sender.Visible = chapter != null  && actions.Count > 0;
					sender.Enabled = list.Count > 0;
					bi = (sender as Command).GetToolBarButton() as BarSubItem;
					bi.BeginUpdate();
					foreach (BarItemLink link in bi.ItemLinks)
					{
						if (link.Item != null)
							link.Item.ItemClick -= new ItemClickEventHandler(customActionitem_ItemClick);
					}
					bi.ItemLinks.Clear();
					bi.Links[0].UserPaintStyle = BarItemPaintStyle.CaptionGlyph;
					if (bi.Caption != string.Empty)
						bi.Hint = bi.Caption;
					bi.Caption = "";
					if (sender.Visible)
					{
						foreach (Database.ICustomAction action in actions)
						{
							if (action.CanExecute(new Database.ObjectBaseList(CurrentObject as Database.ObjectBase)))
							{
								BarButtonItem b = new BarButtonItem();
								b.Caption = action.Caption;
								b.Tag = action;
								b.Glyph = ImageLoader.LoadImage("actions16.png");
								b.ItemClick += new ItemClickEventHandler(customActionitem_ItemClick);
								bi.AddItem(b);
							}
						}
					} // if (sender.Visible)
					bi.EndUpdate();
					return true;
				case ("App_CreateDocument"):
					// The chapter comes from the first object. The fallback loop runs only when
					// that gives null, and keeps a chapter only if every item is a Row of one
					// ChapterElement. For example, with one non-Row object the first test leaves
					// null, and the loop's else branch keeps it null.
					list = new Database.ObjectBaseList(CurrentObject as Database.ObjectBase);
					chapter = null;
					if (list[0] is Database.Row)
						chapter = (list[0] as Database.Row).ChapterElement;
					if (chapter == null && list.Count > 0)
					{
						if (list[0] is Database.Row)
							chapter = (list[0] as Database.Row).ChapterElement;
						foreach (Database.DBObject item in list)
						{
							if (item is Database.Row)
							{
								if (chapter != (item as Database.Row).ChapterElement)
								{
									chapter = null;
									break;
								} //if
							} // if
							else
							{
								chapter = null;
								break;
							} //else
						} //foreach
					} //if
					sender.Visible = chapter != null && chapter.DocumentNames != null && chapter.DocumentNames.Length > 0;
					sender.Enabled = list.Count > 0;
					bi = (sender as Command).GetToolBarButton() as BarSubItem;
					bi.BeginUpdate();
					foreach (BarItemLink link in bi.ItemLinks)
					{
						if (link.Item != null)
							link.Item.ItemClick -= new ItemClickEventHandler(documentitem_ItemClick);
					}
					bi.ItemLinks.Clear();
					bi.Links[0].UserPaintStyle = BarItemPaintStyle.CaptionGlyph;
					if (bi.Caption != string.Empty)
						bi.Hint = bi.Caption;
					bi.Caption = "";
					if (sender.Visible)
					{
						// Each document name is resolved in the active part, and names that do not
						// give a ChapterElement are skipped.
						foreach (String name in chapter.DocumentNames)
						{
							Calculation.Database.ChapterElement item = Database.Part.ActivePart.FindChapter(name) as Database.ChapterElement;
							if (item != null)
							{
								BarButtonItem b = new BarButtonItem();
								b.Caption = item.Caption;
								b.Tag = item;
								b.Glyph = Database.Part.ActivePart.FindChapter(global::Service.GuidHelper.DocTemplates).Image as Image;
								b.ItemClick += new ItemClickEventHandler(documentitem_ItemClick);
								bi.AddItem(b);
							}
						}
					} // if (sender.Visible)
					bi.EndUpdate();
					return true;
			}
			return base.Status(sender);
		}

		/// <summary>
		/// Asks the current form view to create a document of the clicked chapter from the current
		/// Row. A non-null result is saved, reported to the output as a success event and opened. A
		/// null result hands creation to the object's own chapter with a one-item list instead.
		/// </summary>
		private void documentitem_ItemClick(object sender, ItemClickEventArgs e)
		{
			Calculation.Controls.CardViews.FormCardView view = Card.GetCurrentView() as Calculation.Controls.CardViews.FormCardView;
			Database.Row doc = view.FormControl.CreateDocument(e.Item.Tag as Database.ChapterElement, CurrentObject as Database.Row);
			if (doc == null)
			{
				Database.ChapterElement formChapter = (CurrentObject as Database.Row).ChapterElement;
				if (formChapter != null)
				{
					Calculation.Database.ObjectBaseList list = new Database.ObjectBaseList(CurrentObject as Database.Row);
					formChapter.CreateDocument(e.Item.Tag as Database.ChapterElement, list);
				} //if
			} //if
			else
			{
				doc.SaveAll();
				Database.API.PrintOutput(new Calculation.Interfaces.ImportEvent(String.Format("Создан документ {0}", doc.ToString()), Calculation.Interfaces.EventResult.Success, "Создание документов", doc), false);
				Database.API.Open(doc);
			} //else
		}

		/// <summary>
		/// ReportNameStruct tags go through the form view first and fall back to the object's
		/// chapter when the view returns null; without a form view nothing happens for them.
		/// ICustomCreateReport tags call Execute directly, whatever view is selected.
		/// </summary>
		private void reportitem_ItemClick(object sender, ItemClickEventArgs e)
		{
			Database.ObjectBaseList list = new Database.ObjectBaseList(CurrentObject as Database.Row);
			Calculation.Controls.CardViews.FormCardView view = Card.GetCurrentView() as Calculation.Controls.CardViews.FormCardView;
			if (view != null)
			{
				if (e.Item.Tag is Database.ReportNameStruct)
				{
					Database.Document doc = view.FormControl.CreateReport(e.Item.Tag as Database.ReportNameStruct, list);
					if (doc == null)
					{
						Database.ChapterElement formChapter = (CurrentObject as Database.Row).ChapterElement;
						if (formChapter != null)
						{
							formChapter.CreateReport(e.Item.Tag as Database.ReportNameStruct, list);
						} //if
					} //if
				} //if
			} //if
			if (e.Item.Tag is Database.Interfaces.ICustomCreateReport)
			{
				(e.Item.Tag as Database.Interfaces.ICustomCreateReport).Execute();
			} //if
		}

		/// <summary>
		/// The form view tab must be selected; otherwise a message asks the user to switch to it.
		/// The view may supply its own version of the clicked action through GetAction; if not, the
		/// clicked action itself runs, but only when the current Row has a chapter.
		/// </summary>
		private void customActionitem_ItemClick(object sender, ItemClickEventArgs e)
		{
			Calculation.Controls.CardViews.FormCardView view = Card.GetCurrentView() as Calculation.Controls.CardViews.FormCardView;
			if (view == null)
			{
				global::Service.IxsafenMessage.ShowInformation("Перейдите на вкладку формы");
			} //if
			else
			{
				Database.ICustomAction formAction = view.FormControl.GetAction(e.Item.Tag as Database.ICustomAction);
				Database.ObjectBaseList list = new Database.ObjectBaseList(CurrentObject as Database.Row);
				if (formAction != null)
				{
					Database.CustomActionsManager.Execute(formAction, list);
				} //if
				else
				{
					Database.ChapterElement formChapter = (CurrentObject as Database.Row).ChapterElement;
					if (formChapter != null)
					{
						Database.CustomActionsManager.Execute(e.Item.Tag as Database.ICustomAction, list);
					} //if
				} //if
			} //if
		}


		#endregion

		#region IDBObjectSelected Members

		global::Calculation.Interfaces.IDBObjectList global::Calculation.Interfaces.IDBObjectSelected.Selection
		{
			// Each read builds a new one-item list from CurrentObject.
			get { return new Calculation.Database.DBObjectList(CurrentObject); }
		}

		#endregion


		/// <summary>
		/// InitializeComponent attaches this to the group control's MouseClick event. For a form or
		/// property view of an editable object, it lets the user pick another chapter from a fully
		/// expanded tree.
		/// </summary>
		private void ixsafenGroupControl_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			Database.ObjectBase obj = Card.SelectedView.Objects[0];
			if ((Card.SelectedView is Calculation.Controls.CardViews.FormCardView || Card.SelectedView is Calculation.Controls.CardViews.ObjectPropsCardView) && obj.CanEdit())
			{
				Calculation.Controls.Dialogs.ChapterSelectorDlg dlg = new Calculation.Controls.Dialogs.ChapterSelectorDlg(obj.Chapter.IChapter, false);
				dlg.ConfigTree.ExpandAll();
				if (dlg.ShowDialog() == DialogResult.OK)
				{
					Calculation.Database.BaseChapter newChapter = dlg.ConfigTree.SelectedChapter;
					Type chapterType = newChapter.GetDataType();
					Type objType = obj.Chapter.GetDataType();
					if (chapterType != null && objType != null)
					{
						// The chapter is replaced only when the new chapter's data type equals the
						// old one, for example when moving between two chapters of the same row
						// type. A mismatch, or a null type on either side, leaves the object
						// unchanged with no message.
						if (chapterType.Equals(objType))
						{
							obj.Chapter = newChapter;
							UpdateHeader();
						}
					} //if (chapterType != null && objType != null)
				}
			} //if (obj.CanEdit())
		}


	}
}
