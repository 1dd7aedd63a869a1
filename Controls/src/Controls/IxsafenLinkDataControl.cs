/*
 * A WinForms control that shows the links of one row in a LinkGridTree and lets the user create,
 * attach, detach, reorder, open, print and export them through named commands. The constructor
 * registers the commands. Execute runs each command by name, and Status sets its visibility and
 * enabled state from the VisibleCommands flags, the grid selection and whether the row may be
 * edited. Callers supply the data through SetObject. Adding and removing go through AddLink and
 * RemoveLinks, which raise Before/After events so host code can cancel, take over or react, and
 * then rebuild the tree and call Grid.OnChanged. Reordering swaps ItemIndex values between
 * neighbouring links of the same chapter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using Calculation.Database;
using Calculation.BaseControls;
using Service;
using Calculation.Service;
using Calculation.Controls.Dialogs;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.ViewInfo;
using Calculation;
using DevExpress.XtraBars;


namespace Calculation.Controls
{
  /// <summary>
  /// Hosts the grid inside the base control's panel, toolbar and status bar, and implements
  /// IShowCard so a caller can force cached objects in the card dialog through the explicit
  /// property near the end.
  /// </summary>
  public class IxsafenLinkDataControl : IxsafenUserControl, ISupportInitialize, IShowCard
  {
    /// <summary>
    /// Public so host code can reach selection and links directly; InitializeComponent creates it,
    /// and most properties of this control simply forward to it.
    /// </summary>
    public LinkGridTree Grid;

    /// <summary>
    /// Backs UseCachedObject. The separate iShowCardShowCachedCard field also writes
    /// Grid.UseCachedObject, so whichever of the two setters runs last decides the grid's setting.
    /// </summary>
    bool showCachedCard = false;
    bool setNewAsChild = false;
    /// <summary>
    /// Status treats the value None like All: every flag-controlled command is shown when no flags
    /// are set.
    /// </summary>
    VisibleLinkCommandEnum visibleCommandEnum = VisibleLinkCommandEnum.All;
    /// <summary>
    /// When true, RemoveLinks also hands the linked child row to the parent's AddDeleted.
    /// </summary>
    bool removeWithObject = false;
    /// <summary>
    /// When false, AddLink skips RowDialog and treats each new object as accepted with OK.
    /// </summary>
    bool showCreateDialog = true;
    bool showToolbar = true;
    bool autoCreate = false;
    LinkList visibleLinks = new LinkList();

    DBObjectList rowsource = null;

    private System.ComponentModel.IContainer components = null;

    public IxsafenLinkDataControl()
    {
      // Must run before the block below, which uses Grid and statusStrip created or configured
      // there.
      InitializeComponent();

      if (!DesignMode)
      {
        // Overrides the true set in InitializeComponent, so at run time the grid is a view and
        // every change goes through the commands.
        Grid.EnableEditing = false;
        ContextMenuStrip = null;
        // Each command name registered here must match a case in Execute and Status, or the
        // command falls through to the base handlers.
        AddCommand("CreateRow", "Создать новый объект", ImageLoader.LoadImage("link_new16.png"), true, false);
        AddCommand("CreateVersion", "Создать версию объекта", ImageLoader.LoadImage("gear_new16.png"), true, false);
        AddCommand("AddRow", "Добавить", ImageLoader.LoadImage("link_add16.png"), true, false);
        AddCommand("AddFromCommonChapter", "Добавить из общих данных", ImageLoader.LoadImage("environment_add16.png"), true, false);
        AddCommand("RemoveLink", "Удалить связь", ImageLoader.LoadImage("link_delete16.png"), true, false);
        AddCommand("MoveUp", "Вверх", ImageLoader.LoadImage("up.png"), true, false);
        AddCommand("MoveDown", "Вниз", ImageLoader.LoadImage("down.png"), true, false);
        AddCommand("SelectColumns", "Настроить столбцы", IxsafenIcons.FilterImage, true, false);
        AddCommand("Refresh", "Обновить", ImageLoader.LoadImage("refresh16.png"), true, false, true);
        AddCommand("Find", "Найти", ImageLoader.LoadImage("findGrid.png"), true, false);
        // Status enables this hotkey only while focus is inside this control, so Ctrl+A elsewhere
        // is not taken over.
        Command c = AddCommand("SelectAll", "Выделить все", ImageLoader.LoadImage("Select All.png"), true, false);
        c.HotKey = Keys.Control | Keys.A;

        AddCommand("OpenCard", "Свойства объекта", ImageLoader.LoadImage("Card16.png"), true, false, true);

        AddCommand("Print", "Печать", ImageLoader.LoadImage("print.png"), true, false);
        AddCommand("ToExcel", "Передать в Excel", ImageLoader.LoadImage("Doc-Excel.png"), true, false);

        // Runs after every command exists so their first visibility reflects VisibleCommands.
        UpdateStatus();

        // Order matters: SetObject writes the total into item 0 and Grid_SelectionChanged writes
        // the selection count into item 1, both by position.
        statusStrip.AddItem(new IxsafenToolStripItem("", null  ));
        statusStrip.AddItem(new IxsafenToolStripItem("", null));

        //НЕ ДОЛЖНО БЫТЬ КОНТЕКСТНОГО МЕНЮ ПО УМОЛЧАНИЮ!
        Grid.PopupMenuShowing += new DevExpress.XtraTreeList.PopupMenuShowingEventHandler(Grid_PopupMenuShowing);
      }
    }


    /// <summary>
    /// Looks up a status item by Name and, when several match, keeps the last one. If none matches
    /// it creates and appends one. It then overwrites glyph, caption, name and attached item, so
    /// repeated calls with the same name update one item in place.
    /// </summary>
    public void SetStatus(string name, string text, System.Drawing.Image image, object item)
    {
      IxsafenToolStripItem st = null;
      foreach (BarItemLink link in statusStrip.ItemLinks)
      {
        if (link.Item.Name == name)
        {
          st = link.Item as IxsafenToolStripItem;
        }
      }
      if (st == null)
      {
        st = new IxsafenToolStripItem(text, item); ;
        statusStrip.AddItem(st);
      }

      st.Glyph = image;
      st.Caption = text;
      st.Name = name;
      st.Item = item;
    }

    /// <summary>
    /// The menu appears only when the right-click lands on a cell; headers and empty space get no
    /// menu.
    /// </summary>
    void Grid_PopupMenuShowing(object sender, DevExpress.XtraTreeList.PopupMenuShowingEventArgs e)
    {
      TreeListHitInfo hi = Grid.CalcHitInfo(e.Point);
      if (hi.HitInfoType == HitInfoType.Cell)
        contextMenu.ShowPopup(ck, Grid.PointToScreen(e.Point));
    }

    public bool UseCachedObject
    {
      get
      {
        return showCachedCard;
      }
      set
      {
        showCachedCard = value;
        Grid.UseCachedObject = value;
      }
    }

    /// <summary>
    /// Checks the same visibility rule that Status applies to OpenCard, so a double-click obeys it
    /// too. Only the first selected link is opened. A new object, or the IShowCard flag, forces the
    /// cached instance even when UseCachedObject is false. After the modal dialog closes, the form
    /// is disposed and Refresh reloads the grid.
    /// </summary>
    public void OpenCard()
    {
      if (VisibleCommands == VisibleLinkCommandEnum.None || FlagsEditor.FlagExist(VisibleCommands, VisibleLinkCommandEnum.OpenCard) || Options.Instance.ViewOptions.DebugMode)
      {
        if (Grid.SelectedLinks.Count == 0)
          return;
        DBObject obj = Grid.SelectedLinks[0].ChildRow;
        CardForm cf = new CardForm();
        bool useCachedObj = UseCachedObject;
        if (!useCachedObj && obj.IsNew)
          useCachedObj = true;
        if (!useCachedObj && ((IShowCard)this).ShowCachedCard)
          useCachedObj = true;
        // The link is placed under "Link" before CurrentObject is assigned, so the form has it
        // when it receives the object.
        cf.CurrentObjectsDict["Link"] = Grid.SelectedLinks[0];
        cf.UseCachedObject = useCachedObj;
        cf.CurrentObject = obj;
        cf.ShowDialog();
        cf.Dispose();
        Refresh();
      }
    }

    

    /// <summary>
    /// Returns true for every name handled here; other names go to the base control.
    /// </summary>
    public override bool Execute(Command sender)
    {
      switch (sender.CommandName)
      {
        case "Refresh":
          // RefreshGrid handlers run before the grid redraws, so data they reload appears in this
          // pass.
          OnRefreshGrid(EventArgs.Empty);
          Grid.Refresh();
          return true;
        case "Print":
          Grid.Print();
          return true;
        case "ToExcel":
          Grid.ExportToXLS();
          return true;
        case "OpenCard":
          OpenCard();
          return true;
        case "SelectColumns":
          // With LockFilter set the column chooser is skipped, but the command still counts as
          // handled.
          if (!Grid.LockFilter)
            Grid.FilterProperties(null, null, false, true);
          return true;
        case "Find":
          Grid.ShowSearchBox("");
          return true;
        case "SelectAll":
          Grid.SelectAll();
          return true;
        // The four add commands differ only in the flags passed to AddLink: (newObj, newVersion,
        // fromCommon).
        case "CreateRow":
          AddLink(true, false, false);
          return true;
        case "CreateVersion":
          AddLink(false, true, false);
          return true;
        case "AddRow":
          AddLink(false, false, false);
          return true;
        case "AddFromCommonChapter":
          AddLink(false, false, true);
          return true;
        case "RemoveLink":
          // Null makes RemoveLinks act on the current grid selection.
          RemoveLinks(null);
          return true;
        case "MoveUp":
          MoveUp();
          return true;
        case "MoveDown":
          MoveDown();
          return true;
        default:
          return base.Execute(sender);
      }
    }


    /// <summary>
    /// Works on the given list, or on the grid selection when it is null. Links whose CanDelete is
    /// false are skipped without notice. A BeforeLinkRemoved handler can set Cancel to keep one
    /// link while the rest are still processed. The tree is rebuilt and OnChanged raised once at
    /// the end, even when nothing was removed.
    /// </summary>
    public void RemoveLinks(LinkList rows)
    {
      LinkList links = Grid.SelectedLinks;
      if (rows != null)
      {
        links = rows;
      }
      foreach (Link lnk in links)
      {
        if (!lnk.CanDelete())
          continue;
        LinkDataControlEventArgs args = new LinkDataControlEventArgs(lnk);
        OnBeforeLinkRemoved(args);
        Row par = Grid.Row;
        if (!args.Cancel)
        {
          par.RemoveLink(lnk);
          // The child is queued for deletion only when RemoveWithObject is set and the link
          // actually has a child row.
          if (RemoveWithObject && lnk.ChildRow != null)
            par.AddDeleted(lnk.ChildRow);
          OnAfterLinkRemoved(new LinkDataControlEventArgs(lnk));
        }        
      }
      Grid.UpdateTree();
      Grid.ExpandAll();
      Grid.OnChanged();
    }

    /// <summary>
    /// Swaps the first selected link with its predecessor among the row's links of the same child
    /// chapter, ordered by ItemIndex. Example: ItemIndex values 10, 20, 30 with 30 selected at
    /// position 2 become 10, 30, 20, so the selected link now sorts second. At position 0, or when
    /// the link is not found (-1), nothing happens.
    /// </summary>
    public void MoveUp()
    {
      dynamic obj = SelectedLinks.First;
      if (obj != null)
      {
        Link prev = null;
        LinkList list = Grid.Row.OwnLinks.FindChapterLinks((obj as Link).ChildChapter);
        // Sorting makes list positions follow ItemIndex order, so index - 1 is the link shown just
        // above.
        list.Sort("ItemIndex", ListSortDirection.Ascending, false);
        int index = list.IndexOf(obj);
        if (index > 0)
        {
          prev = list[index - 1] as Link;
          // The selected link's old value is saved before it is overwritten, so it can be given to
          // the neighbour.
          int i1 = GetItemIndex(obj);
          SetItemIndex(obj, GetItemIndex(prev));
          SetItemIndex(prev, i1);
          Grid.UpdateTree();
          // Reselects the moved link, since UpdateTree rebuilds the nodes.
          Grid.SelectedLink = obj as Link;
          Grid.OnChanged();
        }
      }
    }


    /// <summary>
    /// Reads ItemIndex from the link first, then from the child row, and returns 0 when neither has
    /// a value. Two links without values both read 0, so swapping them changes nothing.
    /// </summary>
    public int GetItemIndex(Link lnk)
    {
      if (lnk["ItemIndex"] != null)
        return Convert.ToInt32(lnk["ItemIndex"]);
      else
        if ((lnk.ChildRow as Row)["ItemIndex"] != null)
          return Convert.ToInt32((lnk.ChildRow as Row)["ItemIndex"]);
        else
          return 0;
    }

    /// <summary>
    /// Writes to the same place GetItemIndex read from; when neither the link nor the child row
    /// holds a value, nothing is written.
    /// </summary>
    private void SetItemIndex(Link lnk, int index)
    {
      if (lnk["ItemIndex"] != null)
        lnk["ItemIndex"] = index;
      else
        if ((lnk.ChildRow as Row)["ItemIndex"] != null)
          (lnk.ChildRow as Row)["ItemIndex"] = index;
    }


    /// <summary>
    /// Mirror of MoveUp: the index &gt;= 0 test skips a link that is not found, and the last link
    /// cannot move down.
    /// </summary>
    public void MoveDown()
    {
      dynamic obj = SelectedLinks.First;
      if (obj != null)
      {
        Link next = null;
        LinkList list = Grid.Row.OwnLinks.FindChapterLinks((obj as Link).ChildChapter);
        list.Sort("ItemIndex", ListSortDirection.Ascending, false);
        int index = list.IndexOf(obj);
        if (index >= 0 && index < list.Count - 1)
        {
          next = list[index + 1] as Link;
          int i1 = GetItemIndex(obj);
          SetItemIndex(obj, GetItemIndex(next));
          SetItemIndex(next, i1);
          Grid.UpdateTree();
          Grid.SelectedLink = obj as Link;
          Grid.OnChanged();
        }
      }
    }


    public bool SetNewAsChild
    {
      get
      {
        return setNewAsChild;
      }
      set
      {
        setNewAsChild = value;
      }
    }

    /// <summary>
    /// At run time a new value immediately recomputes the command states.
    /// </summary>
    public VisibleLinkCommandEnum VisibleCommands
    {
      get
      {
        return visibleCommandEnum;
      }
      set
      {
        visibleCommandEnum = value;
        if (!DesignMode)
          UpdateStatus();
      }
    }

    public bool RemoveWithObject
    {
      get
      {
        return removeWithObject;
      }
      set
      {
        removeWithObject = value;
      }
    }

    public bool ShowCreateDialog
    {
      get
      {
        return showCreateDialog;
      }
      set
      {
        showCreateDialog = value;
      }
    }

    /// <summary>
    /// The chapter comes from the grid's selected link template unless one is passed; with neither,
    /// an empty list is returned. Each loop pass raises BeforeLinkAdded and then opens the dialog
    /// for the chosen mode. A Retry result keeps looping to add another object; OK and the other
    /// results stop. Collected links are attached to the parent only after the loop, each followed
    /// by AfterLinkAdded.
    /// </summary>
    public List<BaseLink> AddLink(bool newObj, bool newVersion, bool fromCommon, BaseChapter chapter = null)
    {
      List<BaseLink> list = new List<BaseLink>();
      ChapterElement chapter_element = Grid.SelectedLinkTemplate != null ? Grid.SelectedLinkTemplate.ChildChapter : null;
      if (chapter != null)
        chapter_element = (chapter.IChapter as ChapterElement);
      if (chapter_element == null)
      {
        return list;
      }
      Row parent = Grid.Row;
      // The loop repeats while dialogs return Retry, so the user can add several objects in one
      // command.
      bool loop = true;
      while (loop)
      {
        LinkDataControlEventArgs ee = new LinkDataControlEventArgs(null);
        ee.CreateNew = newObj;
        ee.Chapter = chapter_element;
        OnBeforeLinkAdded(ee);

        // Cancel returns the links gathered in earlier passes without attaching any of them to the
        // parent.
        if (ee.Cancel)
          return list;

        if (!ee.Handled)
        {
          if (newObj | newVersion)
          {
            
            ObjectBase obj = null;
            if (newObj)
            {
              BaseChapter objectChapter = chapter_element;
              // For plugin chapters the user picks the concrete chapter; a cancelled picker leaves
              // obj null, which ends the loop below.
              if (chapter_element.ChapterType == ChapterType.Plugin)
              {
                //ВЫБРАТЬ КОНКРЕТНЫЙ ТИП ОБЪЕКТА
                objectChapter = ChapterSelectorDlg.Execute(chapter_element, false);
              }
              if (objectChapter != null)
              {
                obj = objectChapter.CreateObject();
                if (objectChapter is Chapter)
                {
                  ChapterElement chapterElement = (objectChapter as Chapter).ChapterElement;
                  if (chapterElement != null)
                  {
                    // A creation script takes priority over a creation property; the script
                    // receives the new object as its only argument.
                    if (chapterElement.Options.CreationObjectScript != string.Empty)
                    {
                      chapterElement.ExecuteScriptMethod(chapterElement.Options.CreationObjectScript, new object[] { obj });
                    }
                    else
                      if ((chapterElement.Options.CreeationObjectProperty != string.Empty) && (chapterElement.Properties[chapterElement.Options.CreeationObjectProperty] != null) && (chapterElement.Properties[chapterElement.Options.CreeationObjectProperty].PropertyChapter != null))
                      {
                        // Cancelling this selection breaks out of the while loop, so links
                        // collected in earlier passes are still attached below.
                        ObjectBase pcObj = API.SelectObject(chapterElement.Properties[chapterElement.Options.CreeationObjectProperty].PropertyChapter);
                        if (pcObj == null)
                          break;
                        (obj as Row)[chapterElement.Options.CreeationObjectProperty] = pcObj;
                      }
                  }
                }
              }
            }
            // Single selection; a version is made from the chosen object, and the loop ends in
            // every case, so one call creates at most one version.
            if (newVersion)
            {
			  LinkDialog ldlg = new LinkDialog(chapter_element, IxsafenDateTime.MaxTime);
              ldlg.ShowAdd = false;
              ldlg.MultiSelect = false;
              if (ldlg.ShowDialog() == DialogResult.OK)
              {
                if (ldlg.SelectedRows.Count > 0)
                  if (ldlg.SelectedRows[0] is ObjectBase)
                    obj = (ldlg.SelectedRows[0] as ObjectBase).CreateVersion();
              }
              ldlg.Dispose();
              loop = false;
            }

            if (obj != null)
            {
              // A parent with ParentObjId 0 adopts obj only when its chapter lists obj's chapter
              // type among its child row chapters. Otherwise obj takes the parent's own
              // ParentObjId, and a negative result triggers SetCheckOut.
              if (SetNewAsChild)
              {
                if (parent.ParentObjId == 0)
                {
                  if (parent.ChapterElement.ChildRowsChapters.FindByType(obj.Chapter.IChapter.Type) != null)
                    obj.ParentObject = parent;
                }
                else
                  obj.ParentObjId = parent.ParentObjId;

                if (obj.ParentObjId < 0)
                  obj.SetCheckOut();
              }

              // Without the dialog the object counts as confirmed with OK.
              DialogResult res = DialogResult.OK;
              if (ShowCreateDialog)
              {
			    using (RowDialog dlg = new RowDialog(obj))
			    {
			      res = dlg.ShowDialog(this);
			    }
              }
              // Retry links the object and reopens for the next one; any other result drops obj
              // without creating a link.
              if (res == DialogResult.OK || res == DialogResult.Retry)
              {
                if (res == DialogResult.OK)
                  loop = false;
                BaseLink lnk = parent.CreateLink(typeof(Link), obj);
                list.Add(lnk);
              }
              else
                loop = false;
            }
            else
            {
              // No object means stop; continue goes back to the while test, which now fails.
              loop = false;
              continue;
            }
          }
          else
          {
            if (fromCommon)
            {
              // The shared chapter is matched by KeyChapter; when none exists the command ends
              // without links.
              Chapter commonChapter = Part.CommonPart.FindChapter(chapter_element.KeyChapter) as Chapter;
              if (commonChapter != null)
              {
                LinkDialog ldlg = new LinkDialog(commonChapter, IxsafenDateTime.MaxTime);
                DialogResult res = ldlg.ShowDialog(this);
                if (res == DialogResult.OK || res == DialogResult.Retry)
                {
                  for (int i = 0; i < ldlg.SelectedRows.Count; i++)
                  {
                    Row commonObj = ldlg.SelectedRows[i] as Row;
                    // Reuses an existing row tied to the shared object when one is found.
                    // Otherwise a row is created in the matching chapter and filled from the
                    // shared object. When no matching chapter exists, row stays null and no link is
                    // created for it.
                    Row row = MainProductHelper.GetForMainProduct(commonObj, chapter_element);

                    BaseLink lnk;
                    if (row == null)
                    {
                      Chapter ch = MainProductHelper.GetChapterForMainProduct(commonObj.Chapter, chapter_element);
                      if (ch != null)
                      {
                        row = ch.CreateObject() as Row;
                        // MainProduct must be set before SetFromMainProduct, which fills the row
                        // from it; Create(false) runs only after that.
                        row.MainProduct = commonObj;
                        MainProductHelper.SetFromMainProduct(row);
                        row.Create(false);
                      }
                    }
                    if (row == null) continue;
                    lnk = parent.CreateLink(typeof(Link), row);
                    list.Add(lnk);
                  }
                  if (res == DialogResult.OK)
                    loop = false;
                }
                else
                  loop = false;
                ldlg.Dispose();
              }
              else
              {
                loop = false;
              }
            }
            else
            {
              // Plain add: every row selected in the dialog gets a link.
              LinkDialog ldlg = new LinkDialog(chapter_element, IxsafenDateTime.MaxTime);
              DialogResult res = ldlg.ShowDialog(this);
              if (res == DialogResult.OK || res == DialogResult.Retry)
              {
                for (int i = 0; i < ldlg.SelectedRows.Count; i++)
                {
                  Row row = ldlg.SelectedRows[i] as Row;
                  Link lnk = parent.CreateLink(typeof(Link), row) as Link;

                  // For ToObjects templates the child is replaced by the row loaded by ProductId
                  // for the parent's ActualDate.
                  if (lnk.LinkTemplate.LinkTemplateType == LinkTemplateType.ToObjects)
                  {
                     Row row2 = row.ChapterElement.LoadObject(row.ProductId, parent.ActualDate, true) as Row;
                     lnk.ChildRow = row2;
                  }
                  list.Add(lnk);
                }
                if (res == DialogResult.OK)
                  loop = false;
              }
              else
                loop = false;
              ldlg.Dispose();
            }
          }
        }
        else
        {
          // A handler that sets Handled supplies its own links; they are merged without duplicates
          // and the loop ends.
          if (ee.Links.Count > 0)
          {
            foreach (BaseLink item in ee.Links)
            {
              if (!list.Contains(item))
                list.Add(item);
            }
          }
          loop = false;
        }
      }

      // Null entries are skipped; every AfterLinkAdded receives the same CreateNew flag as
      // BeforeLinkAdded.
      foreach (Link lnk in list)
      {
        if (lnk == null)
          continue;
        parent.AddLink(lnk);
        LinkDataControlEventArgs e1 = new LinkDataControlEventArgs(lnk);
        e1.CreateNew = newObj;
        OnAfterLinkAdded(e1);
      }
      // The tree is rebuilt and change notifications are raised only when something was added.
      if (list.Count > 0)
      {
        Grid.UpdateTree();
        Grid.ExpandAll();
        UpdateStatus();
        Grid.OnChanged();
      }
      return list;
    }

    /// <summary>
    /// False when there is no grid or no row; otherwise the row must allow manual edit or have
    /// AllowEditing set.
    /// </summary>
    public bool CanModify()
    {
      return Grid != null && Grid.Row != null && (Grid.Row.CanManualEdit() || Grid.Row.AllowEditing);
    }

    /// <summary>
    /// Visibility follows VisibleCommands (None shows everything), except for MoveUp and MoveDown.
    /// The add commands also need a selected link template and an editable row. AddRow additionally
    /// needs Edit permission on the template, and AddFromCommonChapter needs a common part.
    /// </summary>
    public override bool Status(Command sender)
    {
      switch (sender.CommandName)
      {
        case "CreateRow":
          sender.Visible = VisibleCommands == VisibleLinkCommandEnum.None || FlagsEditor.FlagExist(VisibleCommands, VisibleLinkCommandEnum.CreateRow);
          sender.Enabled = Grid.SelectedLinkTemplate != null && CanModify();
          return true;
        case "CreateVersion":
          sender.Visible = VisibleCommands == VisibleLinkCommandEnum.None || FlagsEditor.FlagExist(VisibleCommands, VisibleLinkCommandEnum.CreateVersion);
          sender.Enabled = Grid.SelectedLinkTemplate != null && CanModify();
          return true;
        case "AddRow":
          sender.Visible = VisibleCommands == VisibleLinkCommandEnum.None || FlagsEditor.FlagExist(VisibleCommands, VisibleLinkCommandEnum.AddRow);
          sender.Enabled = Grid.SelectedLinkTemplate != null && Grid.SelectedLinkTemplate.Permission.Edit && CanModify();
          return true;
        case "AddFromCommonChapter":
          sender.Visible = VisibleCommands == VisibleLinkCommandEnum.None || FlagsEditor.FlagExist(VisibleCommands, VisibleLinkCommandEnum.AddFromCommonChapter);
          sender.Enabled = Grid.SelectedLinkTemplate != null && CanModify() && Part.CommonPart != null;
          return true;
        case "OpenCard":
          sender.Visible = VisibleCommands == VisibleLinkCommandEnum.None || FlagsEditor.FlagExist(VisibleCommands, VisibleLinkCommandEnum.OpenCard) || Options.Instance.ViewOptions.DebugMode;
          // Enabled only for exactly one selected link, while OpenCard itself uses just the first.
          sender.Enabled = Grid.SelectedLinks.Count == 1;
          return true;
        case "RemoveLink":
          sender.Visible = VisibleCommands == VisibleLinkCommandEnum.None || FlagsEditor.FlagExist(VisibleCommands, VisibleLinkCommandEnum.RemoveLink);
          sender.Enabled = Grid.SelectedLinks.Count > 0 && CanModify();
          // Enabled only when at least one selected link passes CanDelete, the same test
          // RemoveLinks uses to skip links.
          bool can = false;
          if (sender.Enabled)
            foreach (DBObject o in Grid.SelectedLinks)
            {
              if (o.CanDelete())
              {
                can = true;
                break;
              }
            }
          sender.Enabled = can;
          return true;
        case "SelectAll":
          sender.Visible = VisibleCommands == VisibleLinkCommandEnum.None || FlagsEditor.FlagExist(VisibleCommands, VisibleLinkCommandEnum.SelectAll);
          sender.Enabled = true;
          sender.HotKeyEnabled = ContainsFocus && ActiveControl != null;
          return true;
        case "Refresh":
          sender.Visible = VisibleCommands == VisibleLinkCommandEnum.None || FlagsEditor.FlagExist(VisibleCommands, VisibleLinkCommandEnum.Refresh);
          sender.Enabled = true;
          return true;
        case "Find":
          sender.Visible = VisibleCommands == VisibleLinkCommandEnum.None || FlagsEditor.FlagExist(VisibleCommands, VisibleLinkCommandEnum.Find);
          sender.Enabled = true;
          return true;
        case "MoveUp":
          // Visible only when the selected chapter has an ItemIndex property; VisibleCommands is
          // not consulted.
          sender.Visible = Grid.SelectedChapter != null && Grid.SelectedChapter.Properties["ItemIndex"] != null;
          sender.Enabled = true;
          return true;
        case "MoveDown":
          sender.Visible = Grid.SelectedChapter != null && Grid.SelectedChapter.Properties["ItemIndex"] != null;
          sender.Enabled = true;
          return true;
        default:
          return base.Status(sender);
      }
    }

    public bool ShowToolbar
    {
      get
      {
        return showToolbar;
      }
      set
      {
        showToolbar = value;
        // Shows or hides the toolbar inherited from the base control.
        bar.Visible = showToolbar;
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
        Grid.MultiSelect = value;
      }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public System.Collections.Generic.IComparer<Calculation.Database.DBObject> Comparer
    {
      get
      {
        return Grid.Comparer;
      }
      set
      {
        Grid.Comparer = value;
      }
    }


    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public System.Collections.Generic.List<ColumnInfo> UserColumns
    {
      get
      {
        return Grid.UserColumns;
      }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public DevExpress.XtraTreeList.Columns.TreeListColumnCollection Columns
    {
      get
      {
        return Grid.Columns;
      }
    }

    public string VisibleLinkTemplates
    {
      get
      {
        return Grid.VisibleLinkTemplates;
      }
      set
      {
        Grid.VisibleLinkTemplates = value;
      }
    }

    public bool ShowLinkTemplates
    {
      get
      {
        return Grid.ShowLinkTemplates;
      }
      set
      {
        Grid.ShowLinkTemplates = value;
      }
    }


    public bool ShowEmptyLinkTemplates
    {
      get
      {
        return Grid.ShowEmptyLinkTemplates;
      }
      set
      {
        Grid.ShowEmptyLinkTemplates = value;
      }
    }

    public bool ShowRow
    {
      get
      {
        return Grid.ShowRow;
      }
      set
      {
        Grid.ShowRow = value;
      }
    }

    [Browsable(true)]
    [DisplayName("Создавать автоматически")]
    public bool AutoCreate
    {
      get
      {
        return autoCreate;
      }
      set
      {
        autoCreate = value;
      }
    }

    /// <summary>
    /// Links must be assigned before Row. The total is read from the links passed in.
    /// </summary>
    public void SetObject(Row obj, LinkList links)
    {
      Grid.Links = links;
      Grid.Row = obj;
      // A null list shows a total of 0.
      statusStrip.ItemLinks[0].Item.Caption = "Всего: " + (links != null ? links.Count : 0).ToString() + "   ";
    }

    /// <summary>
    /// Tags are reset before RefreshData reloads the tree, then the base control repaints.
    /// </summary>
    public override void Refresh()
    {
      Grid.ResetTags();
      Grid.RefreshData();
      base.Refresh();
    }


    /// <summary>
    /// Raised only by the Refresh command, not by the Refresh method.
    /// </summary>
    public event EventHandler RefreshGrid;

    protected virtual void OnRefreshGrid(EventArgs e)
    {
      if (RefreshGrid != null)
      {
        RefreshGrid(this, e);
      }
    }


    private void CreateGridRowSource(DBObjectList source)
    {
      statusStrip.ItemLinks[1].Item.Caption = "Выбрано: 0";
    }


    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public List<int> SelectedRows
    {
      get
      {
        return null;
      }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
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
    /// Raised once per link after parent.AddLink has attached it.
    /// </summary>
    public event LinkDataControlEventHandler AfterLinkAdded;

    protected virtual void OnAfterLinkAdded(LinkDataControlEventArgs e)
    {
      if (AfterLinkAdded != null)
      {
        AfterLinkAdded(this, e);
      }
    }


    /// <summary>
    /// Raised at the start of each AddLink pass with no link set; handlers may set Cancel, or set
    /// Handled and fill Links.
    /// </summary>
    public event LinkDataControlEventHandler BeforeLinkAdded;

    protected virtual void OnBeforeLinkAdded(LinkDataControlEventArgs e)
    {
      if (BeforeLinkAdded != null)
      {
        BeforeLinkAdded(this, e);
      }
    }

    /// <summary>
    /// Raised after the link is removed and, when RemoveWithObject applies, its child is queued for
    /// deletion.
    /// </summary>
    public event LinkDataControlEventHandler AfterLinkRemoved;

    protected virtual void OnAfterLinkRemoved(LinkDataControlEventArgs e)
    {
      if (AfterLinkRemoved != null)
      {
        AfterLinkRemoved(this, e);
      }
    }

    /// <summary>
    /// Raised for each deletable link; setting Cancel keeps that link in place.
    /// </summary>
    public event LinkDataControlEventHandler BeforeLinkRemoved;

    protected virtual void OnBeforeLinkRemoved(LinkDataControlEventArgs e)
    {
      if (BeforeLinkRemoved != null)
      {
        BeforeLinkRemoved(this, e);
      }
    }

    /// <summary>
    /// Subscriptions are passed straight to Grid.SelectedChanged, so handlers live on the grid
    /// rather than on this control.
    /// </summary>
    public event EventHandler SelectionChanged
    {
      add
      {
        Grid.SelectedChanged += value;
      }
      remove
      {
        Grid.SelectedChanged -= value;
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
    /// Updates status item 1 and recomputes command states, since most of them depend on the
    /// selection.
    /// </summary>
    private void Grid_SelectionChanged(object sender, EventArgs e)
    {
      statusStrip.ItemLinks[1].Item.Caption = "Выбрано: " + Grid.SelectedLinks.Count.ToString();
      UpdateStatus();
    }


    /// <summary>
    /// Read by OpenCard to force the cached object in the card dialog.
    /// </summary>
    bool iShowCardShowCachedCard = false;

    bool IShowCard.ShowCachedCard
    {
      get
      {
        return iShowCardShowCachedCard;
      }
      set
      {
        iShowCardShowCachedCard = value;
        Grid.UseCachedObject = value;
      }
    }

    /// <summary>
    /// Runs the same checks as the OpenCard command.
    /// </summary>
    private void Grid_MouseDoubleClick(object sender, MouseEventArgs e)
    {
      OpenCard();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      // The toolbar reference is dropped after components are disposed and before the base control
      // disposes.
      bar = null;
      base.Dispose(disposing);
    }

    /// <summary>
    /// Builds and configures Grid inside the base panel and attaches the context menu to this
    /// control. Several defaults set here, such as EnableEditing, are changed again by the
    /// constructor at run time.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.Grid = new LinkGridTree();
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
      this.Grid.CreateStatusColumn = true;
      this.Grid.CreateSubchapters = true;
      this.Grid.CreateTypeColumn = true;
      this.Grid.Dock = System.Windows.Forms.DockStyle.Fill;
      this.Grid.EnableEditing = true;
      this.Grid.FilterAutoload = true;
      this.Grid.FilterChapter = null;
      this.Grid.FilterName = "";
      this.Grid.Location = new System.Drawing.Point(0, 0);
      this.Grid.LockFilter = false;
      this.Grid.MultiSelect = false;
      this.Grid.Name = "Grid";
      this.Grid.OptionsBehavior.AllowIncrementalSearch = true;
      this.Grid.OptionsBehavior.ExpandNodesOnIncrementalSearch = true;
      this.Grid.OptionsView.ShowIndicator = false;
      this.Grid.PopupMenu = null;
      this.Grid.SelectedLink = null;
      this.Grid.SelectedLinkTemplate = null;
      this.Grid.SelectedObjects = new object[0];
      this.Grid.ShowEmptyLinkTemplates = true;
      this.Grid.ShowHidden = true;
      this.Grid.ShowLinkTemplates = false;
      this.Grid.ShowRow = true;
      this.Grid.Size = new System.Drawing.Size(546, 254);
      this.Grid.TabIndex = 3;
      this.Grid.UseCachedObject = false;
      this.Grid.VisibleLinkTemplates = null;
      this.Grid.SelectionChanged += new System.EventHandler(this.Grid_SelectionChanged);
      this.Grid.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.Grid_MouseDoubleClick);
      // 
      // IxsafenLinkDataControl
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
