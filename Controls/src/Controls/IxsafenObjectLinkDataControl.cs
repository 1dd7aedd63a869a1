/*
 * Shows the links of one row in an ObjectLinkTree grid and lets the user add, create, version and
 * remove them through named commands. The constructor registers the commands, whose state is set
 * in Status and whose actions run in Execute. AddLink and RemoveLinks both act on Grid.Row, so
 * SetObject must supply the row and its links first. Before* events let handlers cancel or supply
 * links, and After* events report each change. The two status bar items created in the constructor
 * are later addressed by position: index 0 for the total and index 1 for the selected count.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design.Serialization;
using Calculation.BaseControls;
using Calculation.Database;
using Calculation.Service;
using Calculation.Controls.Dialogs;
using Service;

namespace Calculation.Controls
{
	/// <summary>
	/// Summary description for IxsafenObjectLinkDataControl.
	/// </summary>
	public class IxsafenObjectLinkDataControl : IxsafenUserControl, System.ComponentModel.ISupportInitialize, IShowCard
	{
    /// <summary>
    /// Hosted tree grid; most properties of this control simply forward to it.
    /// </summary>
    public ObjectLinkTree Grid;
    /// <summary>
    /// Backs UseCachedObject; OpenCard combines it with the IShowCard flag, while both setters
    /// write the same Grid.UseCachedObject, so the grid follows whichever was set last.
    /// </summary>
    private bool showCachedCard = false;
    private bool setNewAsChild = false;
    /// <summary>
    /// Defaults to All; the visibility checks in Status and OpenCard also treat a value of 0 as
    /// "show everything".
    /// </summary>
    private VisibleObjectLinkCommandEnum visibleCommandEnum = VisibleObjectLinkCommandEnum.All;
    private bool removeWithObject = false;
    /// <summary>
    /// When false, AddLink skips RowDialog and treats each new object as accepted with OK.
    /// </summary>
    private bool showCreateDialog = true;
    private bool showToolbar = true;
    private bool autoCreate = false;
    private LinkList visibleLinks = new LinkList();
    private DBObjectList rowsource = null;
    /// <summary>
    /// Backs the explicit IShowCard.ShowCachedCard, kept apart from showCachedCard so the two flags
    /// can differ.
    /// </summary>
    private bool iShowCardShowCachedCard = false;

    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    public IxsafenObjectLinkDataControl()
    {
      // This call is required by the Windows.Forms Designer.
      InitializeComponent();

      // Runtime-only setup (commands, status items, popup handler) is skipped whenever DesignMode
      // reports true.
      if (!DesignMode)
      {
        // Overrides the EnableEditing = true from InitializeComponent, so links change only
        // through the commands below, not by in-place cell edits.
        Grid.EnableEditing = false;
        // The standard context menu is cleared; the right-click menu is shown instead by
        // Grid_PopupMenuShowing.
        ContextMenuStrip = null;

        //commands
        AddCommand("CreateRow", "Создать новый объект", ImageLoader.LoadImage("link_new16.png"), true);
        AddCommand("CreateVersion", "Создать версию объекта", ImageLoader.LoadImage("gear_new16.png"), true);
        AddCommand("AddRow", "Добавить", ImageLoader.LoadImage("link_add16.png"), true);
        AddCommand("AddFromCommonChapter", "Добавить из общих данных", ImageLoader.LoadImage("environment_add16.png"), true);
        AddCommand("RemoveLink", "Удалить связь", ImageLoader.LoadImage("link_delete16.png"), true);
        AddCommand("SelectColumns", "Настроить столбцы", IxsafenIcons.FilterImage, true);
        AddCommand("Refresh", "Обновить", ImageLoader.LoadImage("refresh16.png"), true, false, true);
        AddCommand("Find", "Найти", ImageLoader.LoadImage("findGrid.png"), true);

        // AddCommand returns the Command, which allows the Ctrl+A hot key to be attached; Status
        // later enables that hot key only while focus is inside this control.
        Command c = AddCommand("SelectAll", "Выделить все", ImageLoader.LoadImage("Select All.png"), true);
        c.HotKey = Keys.A | Keys.Control;
        AddCommand("OpenCard", "Свойства объекта", ImageLoader.LoadImage("Card16.png"), true, false, true);
        AddCommand("Print", "Печать", ImageLoader.LoadImage("print.png"), true);
        AddCommand("ToExcel", "Передать в Excel", ImageLoader.LoadImage("Doc-Excel.png"), true);
        AddCommand("Collapse", "Свернуть все", ImageLoader.LoadImage("Outline-Collapse.png"), true, false, true);
        AddCommand("Expand", "Развернуть все", ImageLoader.LoadImage("Outline-Expand.png"), true);
        // Called after every command is registered so Status can set the initial Visible/Enabled
        // state of each one.
        UpdateStatus();

        //Status bar
        statusStrip.AddItem(new IxsafenToolStripItem("", null));
        statusStrip.AddItem(new IxsafenToolStripItem("", null));

        Grid.PopupMenuShowing += new DevExpress.XtraTreeList.PopupMenuShowingEventHandler(Grid_PopupMenuShowing);
      }
    }

    /// <summary>
    /// Looks an item up by Name, with the last match winning, and creates one when none is found or
    /// the match is not an IxsafenToolStripItem. In both cases the glyph, caption, name and
    /// attached item are then overwritten.
    /// </summary>
    public void SetStatus(string name, string text, System.Drawing.Image image, object item)
    {
      IxsafenToolStripItem mtic = null;
      foreach (DevExpress.XtraBars.BarItemLink b in statusStrip.ItemLinks)
      {
        if (b.Item.Name == name)
        {
          mtic = b.Item as IxsafenToolStripItem;
        }
      }
      if (mtic == null)
      {
        mtic = new IxsafenToolStripItem(text, item);
        statusStrip.AddItem(mtic);
      }

      mtic.Glyph = image;
      mtic.Caption = text;
      mtic.Name = name;
      mtic.Item = item;
    }

    /// <summary>
    /// Показать контекстное меню при нажатии на правую кнопку мыши
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Grid_PopupMenuShowing(
        object sender, DevExpress.XtraTreeList.PopupMenuShowingEventArgs e)
    {
      // Check the node type.
      DevExpress.XtraTreeList.TreeListHitInfo hoveredObject = Grid.CalcHitInfo(e.Point);
      // Only a hit on a cell opens the menu; right-clicks on headers or empty grid space show
      // nothing.
      if (hoveredObject.HitInfoType == DevExpress.XtraTreeList.HitInfoType.Cell)
      {
        contextMenu.ShowPopup(ck, Grid.PointToScreen(e.Point));
      }
    }

    /// <summary>
    /// Использовать объекты из кеша
    /// </summary>
    public bool UseCachedObject
    {
      get { return showCachedCard; }
      set
      {
        showCachedCard = value;
        Grid.UseCachedObject = value;
      }
    }

    /// <summary>
    /// Открыть карточку объекта
    /// </summary>
    public void OpenCard()
    {
      // Same gate as the OpenCard visibility in Status: no flags set, the OpenCard flag present,
      // or debug mode.
      if ((VisibleCommands == 0 || FlagsEditor.FlagExist(VisibleCommands, VisibleObjectLinkCommandEnum.OpenCard)
        || Options.Instance.ViewOptions.DebugMode))
      {
        if (Grid.SelectedRow == null) return;
        DBObject o = Grid.SelectedRow;
        DBObjectEventArgs e = new DBObjectEventArgs(o);
        // GetCustomCard handlers may replace the object in e.Object, or set it to null to cancel
        // opening the card.
        this.OnGetCustomCard(e);
        o = e.Object;
        if (o == null) return;
        Calculation.Controls.Dialogs.CardForm f = new Calculation.Controls.Dialogs.CardForm();
        // Cached mode is used if any of three conditions holds: the UseCachedObject property, a
        // new object, or the IShowCard flag. For example, UseCachedObject false and o.IsNew true
        // gives uc = true.
        bool uc = this.UseCachedObject;
        if (!uc && o.IsNew) uc = true;
        if (!uc && ((IShowCard)this).ShowCachedCard) uc = true;
        // The first selected link goes to the card under the key "Link"; with no selected link the
        // key is not set.
        if (Grid.SelectedLinks.Count > 0) f.CurrentObjectsDict["Link"] = Grid.SelectedLinks[0];
        f.UseCachedObject = uc;
        f.CurrentObject = o;
        f.ShowDialog();
        f.Dispose();
        // Reloads the grid after the modal card closes so that edits made in the card are shown.
        Refresh();
      }
    }

    /// <summary>
    /// Выполнение команд
    /// </summary>
    /// <param name="sender"></param>
    /// <returns></returns>
    public override bool Execute(Command sender)
    {
      // Names handled here return true; any other name falls through to base.Execute.
      switch (sender.CommandName)
      {
        case "Collapse":
          // Collapse recurses from the focused node through all of its descendants, while Expand
          // uses the node's own ExpandAll; without a focused node both do nothing.
          if (Grid.FocusedNode != null) Collapse_Command(Grid.FocusedNode);
          return true;
        case "Expand":
          if (Grid.FocusedNode != null) Grid.FocusedNode.ExpandAll();
          return true;
        case "Refresh":
          // RefreshGrid is raised before Grid.Refresh so handlers can reload data that the repaint
          // will then show.
          this.OnRefreshGrid(EventArgs.Empty);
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
          // A locked filter turns column selection into a no-op.
          if (!Grid.LockFilter) Grid.FilterProperties();
          return true;
        case "Find":
          Grid.ShowSearchBox("");
          return true;
        case "SelectAll":
          Grid.SelectAll();
          return true;
        // The three AddLink flags mean create new object, create version, and add from the common
        // part; all false means pick existing objects.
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
          // Null tells RemoveLinks to use the grid's current selection.
          RemoveLinks(null);
          return true;
        default:
          return base.Execute(sender);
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

    /// <summary>
    /// Collapses the node first and then each child recursively, so the recursion depth equals the
    /// depth of the subtree.
    /// </summary>
    private void Collapse_Command(DevExpress.XtraTreeList.Nodes.TreeListNode node)
    {
      node.Expanded = false;
      if (node.Nodes != null)
      {
        foreach (DevExpress.XtraTreeList.Nodes.TreeListNode tmpNode in node.Nodes)
        {
          Collapse_Command(tmpNode);
        }
      }
    }

    /// <summary>
    /// Удаление выбранных связей.
    /// </summary>
    public void RemoveLinks(LinkList rows)
    {
      LinkList list = Grid.SelectedLinks;
      // An explicit list replaces the grid selection entirely, not in addition to it.
      if (rows != null) { list = rows; }
      foreach (Link l in list)
      {
        // Links that refuse CanDelete are skipped silently, and no Before/After events are raised
        // for them.
        if (!l.CanDelete()) continue;
        LinkDataControlEventArgs e = new LinkDataControlEventArgs(l);
        OnBeforeLinkRemoved(e);
        // Grid.Row is read again for each link, so the removal always applies to the grid's
        // current row.
        Row row = Grid.Row;
        if (!e.Cancel)
        {
          row.RemoveLink(l);
          // With RemoveWithObject set, the child row is also recorded as deleted on the parent
          // row, not just unlinked.
          if (RemoveWithObject && l.ChildRow != null) row.AddDeleted(l.ChildRow);
          OnAfterLinkRemoved(new LinkDataControlEventArgs(l));
        }
      }
      // The tree is rebuilt once after the loop, even when no link was removed.
      Grid.UpdateTree();
      Grid.ExpandAll();
      Grid.OnChanged();
    }

    /// <summary>
    /// Создаваемый объект является дочерним
    /// </summary>
    public bool SetNewAsChild
    {
      get { return setNewAsChild; }
      set { setNewAsChild = value; }
    }

    /// <summary>
    /// Видимые команды - набор флагов
    /// </summary>
    public VisibleObjectLinkCommandEnum VisibleCommands
    {
      get { return visibleCommandEnum; }
      set 
      {
        visibleCommandEnum = value;
        // Re-evaluates command states so a new flag set takes effect on the visible commands at
        // once.
        if(!DesignMode) UpdateStatus();
      }
    }

    /// <summary>
    /// Удалять объект при удалении связи
    /// </summary>
    public bool RemoveWithObject
    {
      get { return removeWithObject; }
      set { removeWithObject = value; }
    }

    /// <summary>
    /// Отображать диалог для создаваемых объектов
    /// </summary>
    public bool ShowCreateDialog
    {
      get { return showCreateDialog; }
      set { showCreateDialog = value; }
    }

    /// <summary>
    /// Вставка на грид добавленных объектов
    /// </summary>
    public List<BaseLink> AddLink(bool newObj, bool newVersion, bool fromCommon, BaseChapter chapter = null)
    {
      // Collects links across one or more dialog rounds and attaches them to Grid.Row only after
      // the loop; the returned list holds exactly the links that were attached, or is empty.
      List<BaseLink> links = new List<BaseLink>();
      ChapterElement ch = Grid.SelectedLinkTemplate != null ? Grid.SelectedLinkTemplate.ChildChapter : null;
      // An explicit chapter wins over the selected template, but only when its IChapter is a
      // ChapterElement; otherwise ch becomes null and nothing is added.
      if (chapter != null) ch = chapter.IChapter as ChapterElement;

      if (ch == null) return links;
      Calculation.Database.Row row = Grid.Row;
      // Each round repeats while a dialog returns Retry ("add and continue"); OK stops after this
      // round, and any other result stops at once.
      bool loop = true;
      while (loop)
      {
        LinkDataControlEventArgs le = new LinkDataControlEventArgs(null);
        // Raised once per round. Cancel returns immediately; links collected in earlier rounds are
        // returned but are not added to the row and get no AfterLinkAdded.
        OnBeforeLinkAdded(le);
        if (le.Cancel) return links;
        // Handled means the handler supplied the links itself in le.Link or le.Links; the else
        // branch below takes those instead of showing any dialog.
        if (!le.Handled)
        {
          if (newObj | newVersion)
          {
            ObjectBase newrow = null;
            if (newObj)
            {
              //Если chapter объект, то при создании объекта нужно спросить, какой разделите этого объекта
              BaseChapter chapran = ch;
              // For object-type chapters the user picks the concrete subchapter; a null choice
              // leaves newrow null and ends the loop.
              if (ch.ChapterType == ChapterType.Object)
              {
                chapran = ChapterSelectorDlg.Execute(ch, false);
              }
              if (chapran != null)
              {
                newrow = chapran.CreateObject();
                if (chapran is Chapter)
                {
                  ChapterElement cc = ((Chapter)chapran).ChapterElement;
                  if (cc != null)
                  {
                    // A creation script takes priority over the creation property; the script
                    // receives the new object as its only argument.
                    if (cc.Options.CreationObjectScript != string.Empty)
                    {
                      cc.ExecuteScriptMethod(cc.Options.CreationObjectScript, new object[] { newrow });
                    }
                    else
                    {
                      // Applies only if the named property exists and has a property chapter; the
                      // user then picks a value object for it.
                      if (cc.Options.CreeationObjectProperty != string.Empty && cc.Properties[cc.Options.CreeationObjectProperty] != null && cc.Properties[cc.Options.CreeationObjectProperty].PropertyChapter != null)
                      {
                        Calculation.Database.ObjectBase o = API.SelectObject(cc.Properties[cc.Options.CreeationObjectProperty].PropertyChapter, false, "");
                        if (o == null)
                        {
                          // Cancelling the value selection leaves the while loop entirely; links
                          // from earlier rounds are still attached below.
                          break;
                        }
                        (newrow as Row)[cc.Options.CreeationObjectProperty] = o;
                      }
                    }
                  }
                }

              }
            }
            // Single-select dialog with adding disabled: the user picks one existing object to
            // version. The loop ends after this round whatever the result.
            if (newVersion)
            {
              LinkDialog ld = new LinkDialog(ch, IxsafenDateTime.MaxTime);
              ld.ShowAdd = false;
              ld.MultiSelect = false;
              if (ld.ShowDialog() == DialogResult.OK)
              {
                if (ld.SelectedRows.Count > 0 && ld.SelectedRows[0] is ObjectBase)
                  newrow = (ld.SelectedRows[0] as ObjectBase).CreateVersion();
              }

              loop = false;
            }
            if (newrow != null)
            {
              // With SetNewAsChild, a row without a parent (ParentObjId 0) becomes the parent
              // itself; otherwise the new object shares the row's parent. A negative parent id
              // then triggers SetCheckOut.
              if (SetNewAsChild)
              {
                if (row.ParentObjId == 0) newrow.ParentObject = row;
                else newrow.ParentObjId = row.ParentObjId;
                if (newrow.ParentObjId < 0) newrow.SetCheckOut();
              }
              DialogResult res = DialogResult.OK;
              if (ShowCreateDialog)
              {
                using (RowDialog d = new RowDialog(newrow))
                {
                  res = d.ShowDialog(this);
                }
              }
              // OK and Retry both create a link to the new object; any other result discards it
              // and ends the loop.
              if (res == DialogResult.OK || res == DialogResult.Retry)
              {
                if (res == DialogResult.OK) loop = false;
                BaseLink l = row.CreateLink(typeof(Link), newrow);
                links.Add(l);
              }
              else loop = false;
            }
            else loop = false;
          }
          else
          {
            if (fromCommon)
            {
              // The chapter with the same KeyChapter is looked up in the common part; if none
              // exists, the loop ends with nothing added.
              Chapter commonchapter = Part.CommonPart.FindChapter(ch.KeyChapter) as Chapter;
              if (commonchapter != null)
              {
                LinkDialog ld = new LinkDialog(commonchapter, IxsafenDateTime.MaxTime);
                DialogResult res = ld.ShowDialog(this);
                if (res == DialogResult.OK || res == DialogResult.Retry)
                {
                  for (int i = 0; i < ld.SelectedRows.Count; i++)
                  {
                    Row valueRow = ld.SelectedRows[i] as Row;
                    // Each common row is mapped to its local counterpart. If none exists, a local
                    // object is created in the matching chapter, bound to the common row as
                    // MainProduct, filled from it and created.
                    Row newRow = MainProductHelper.GetForMainProduct(valueRow, ch);
                    if (newRow == null)
                    {
                      Chapter chGpoduct = MainProductHelper.GetChapterForMainProduct(valueRow.Chapter, ch);
                      if (chGpoduct != null)
                      {
                        newRow = chGpoduct.CreateObject() as Row;
                        newRow.MainProduct = valueRow;
                        MainProductHelper.SetFromMainProduct(newRow);
                        newRow.Create(false);
                      }
                    }
                    // If no local chapter matches the main product, newRow stays null and no link
                    // is created.
                    if (newRow == null) continue;
                    BaseLink l = row.CreateLink(typeof(Link), newRow);
                    links.Add(l);
                  }
                  if (res == DialogResult.OK) loop = false;
                }
                else loop = false;
                ld.Dispose();
              }
              else loop = false;
            }
            else
            {
              // Ordinary add: the user picks existing objects of the target chapter, and each
              // becomes a link.
              LinkDialog ld = new LinkDialog(ch, IxsafenDateTime.MaxTime);
              DialogResult res = ld.ShowDialog(this);
              if (res == DialogResult.OK || res == DialogResult.Retry)
              {
                for (int i = 0; i < ld.SelectedRows.Count; i++)
                {
                  Row valueRow = (Row)ld.SelectedRows[i];
                  Link l = row.CreateLink(typeof(Link), valueRow) as Link;
                  // For Type1 templates the link also carries a child row loaded as a template at
                  // the parent row's ActualDate.
                  if (l.LinkTemplate.LinkTemplateType == LinkTemplateType.Type1)
                  {
                    Row childrow = valueRow.ChapterElement.LoadObject(valueRow.ProductId, row.ActualDate, true, ObjectType.Template) as Row;
                    l.ChildRow = childrow;
                  }

                  links.Add(l);
                }
                if (res == DialogResult.OK) loop = false;
              }
              else loop = false;
              ld.Dispose();
            }
          }

        }
        else
        {
          // A handled event can supply a single link, a list of links or both; all are added and
          // the loop ends.
          if (le.Link != null) links.Add(le.Link);
          if (le.Links.Count > 0)
          {
            foreach (BaseLink l in le.Links) links.Add(l);
          }
          loop = false;
        }
      }
      // Links are added to the row here in collection order, and AfterLinkAdded is raised for each
      // right after it is attached.
      foreach (Link l in links)
      {
        row.AddLink(l);
        OnAfterLinkAdded(new LinkDataControlEventArgs(l));
      }
      // The tree and command states are refreshed only when at least one link was added.
      if (links.Count > 0)
      {
        Grid.UpdateTree();
        Grid.ExpandAll();
        UpdateStatus();
        Grid.OnChanged();
      }
      return links;
    }

    /// <summary>
    /// Editing needs a grid with a row that either permits manual editing or has AllowEditing set;
    /// a missing grid or row gives false.
    /// </summary>
    public bool CanModify()
    {
      return (Grid != null) && Grid.Row != null && (Grid.Row.CanManualEdit() || Grid.Row.AllowEditing);
    }

    /// <summary>
    /// Обработка статуса выполнения комманд
    /// </summary>
    /// <param name="sender"></param>
    /// <returns></returns>
    public override bool Status(Command sender)
    {
      // The editing commands are forced invisible here whatever VisibleCommands holds; only their
      // Enabled state is computed.
      switch (sender.CommandName)
      {
        case "CreateRow":
          sender.Visible = false;
          sender.Enabled = Grid.SelectedLinkTemplate != null && CanModify();
          return true;
        case "CreateVersion":
          sender.Visible = false;
          sender.Enabled = Grid.SelectedLinkTemplate != null && CanModify();
          return true;
        case "AddRow":
          sender.Visible = false;
          // AddRow additionally requires Edit permission on the selected link template.
          sender.Enabled = Grid.SelectedLinkTemplate != null && Grid.SelectedLinkTemplate.Permission.Edit && CanModify();
          return true;
        case "AddFromCommonChapter":
          sender.Visible = false;
          // Adding from common data also needs a common part to exist.
          sender.Enabled = Grid.SelectedLinkTemplate != null && CanModify() && Part.CommonPart != null;
          return true;
        case "OpenCard":
          sender.Visible = (VisibleCommands == 0 || FlagsEditor.FlagExist(VisibleCommands, VisibleObjectLinkCommandEnum.OpenCard) || Options.Instance.ViewOptions.DebugMode);
          sender.Enabled = Grid.SelectedRow != null;
          return true;
        case "RemoveLink":
          sender.Visible = false;
          sender.Enabled = Grid.SelectedLinks.Count > 0 && CanModify();
          // RemoveLink stays enabled only if at least one selected link can be deleted; the scan
          // stops at the first such link.
          bool enable = false;
          if (sender.Enabled)
          {
            foreach (DBObject o in Grid.SelectedLinks)
            {
              if (o.CanDelete())
              {
                enable = true;
                break;
              }
            }
          }
          sender.Enabled = enable;
          return true;
        case "SelectAll":
          sender.Visible = (VisibleCommands == 0 || FlagsEditor.FlagExist(VisibleCommands, VisibleObjectLinkCommandEnum.SelectAll));
          sender.Enabled = true;
          // The Ctrl+A hot key works only while focus is inside this control and it has an active
          // child.
          sender.HotKeyEnabled = (ContainsFocus && ActiveControl != null);
          return true;
        case "Refresh":
          sender.Visible = (VisibleCommands == 0 || FlagsEditor.FlagExist(VisibleCommands, VisibleObjectLinkCommandEnum.Refresh));
          sender.Enabled = true;
          return true;
        case "Find":
          sender.Visible = (VisibleCommands == 0 || FlagsEditor.FlagExist(VisibleCommands, VisibleObjectLinkCommandEnum.Find));
          sender.Enabled = true;
          return true;
        default:
          return base.Status(sender);
      }
    }

    /// <summary>
    /// Отображать панель инструментов
    /// </summary>
    public bool ShowToolbar
    {
      get { return showToolbar; }
      // Hiding the toolbar also turns on double-click opening of the card, handled in
      // Grid_MouseDoubleClick.
      set { showToolbar = value; bar.Visible = showToolbar; }
    }

    /// <summary>
    /// Множественный выбор
    /// </summary>
    /// <value><c>true</c> if [multi select]; otherwise, <c>false</c>.</value>
    public bool MultiSelect
    {
      get { return Grid.MultiSelect; }
      set { Grid.MultiSelect = value; }
    }

    /// <summary>
    /// Обработчик сортировки
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public IComparer<DBObject> Comparer
    {
      get { return Grid.Comparer; }
      set { Grid.Comparer = value;}
    }

    /// <summary>
    /// Колонки
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public List<ColumnInfo> UserColumns
    {
      get { return Grid.UserColumns; }
    }

    /// <summary>
    /// Колонки
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public DevExpress.XtraTreeList.Columns.TreeListColumnCollection Columns
    {
      get { return Grid.Columns; }
    }

    /// <summary>
    /// Отображать шаблоны связей
    /// </summary>
    public bool ShowLinkTemplates
    {
      get { return Grid.ShowLinkTemplates; }
      set { Grid.ShowLinkTemplates = value; }
    }

    public bool ShowEmptyLinkTemplates
    {
      get { return Grid.ShowEmptyLinkTemplates; }
      set { Grid.ShowEmptyLinkTemplates = value; }
    }


    /// <summary>
    /// Отображать связанные объекты
    /// </summary>
    public bool ShowRow
    {
      get { return Grid.ShowRow; }
      set { Grid.ShowRow = value; }
    }

    /// <summary>
    /// Автоматическое создание объектов
    /// </summary>
    [Browsable(true)]
    [DisplayName("Создавать автоматически")]
    public bool AutoCreate
    {
      get { return autoCreate; }
      set { autoCreate = value; }
    }

    /// <summary>
    /// Обновление грида
    /// </summary>
    public void SetObject(Row obj, LinkList links)
    {
      // Links are assigned before Row, and that row is what AddLink and RemoveLinks later change.
      Grid.Links = links;
      Grid.Row = obj;
      // The total count comes from the links passed in.
      statusStrip.ItemLinks[0].Item.Caption = "Всего: " + (links != null ? links.Count : 0).ToString() + "   ";
    }

    /// <summary>
    /// Переопределение обновления
    /// </summary>
    public override void Refresh()
    {
      // Tags are reset and the data reloaded before the base repaint, so cached node state from
      // the previous load is not reused.
      Grid.ResetTags();
      Grid.RefreshData();
      base.Refresh();
    }


    private void CreateGridRowSource(DBObjectList source)
    {
      statusStrip.ItemLinks[1].Item.Caption = "Выбрано: 0";
    }

    /// <summary>
    /// Выбранные связи
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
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
    /// Выбранные строки
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public ObjectBaseList SelectedRows
    {
      get { return Grid.SelectionRows; }
      set { Grid.SelectionRows = value; }
    }

    public event LinkDataControlEventHandler AfterLinkAdded;
    protected virtual void OnAfterLinkAdded(LinkDataControlEventArgs e)
		{
			if ( AfterLinkAdded != null )
			{
				AfterLinkAdded(this, e);
			}
		}

    /// <summary>
    /// Handlers may set Cancel to stop the add, or set Handled and supply links in Link or Links.
    /// </summary>
    public event LinkDataControlEventHandler BeforeLinkAdded;
    protected virtual void OnBeforeLinkAdded(LinkDataControlEventArgs e)
    {
      if (BeforeLinkAdded != null)
      {
        BeforeLinkAdded(this, e);
      }
    }

    public event LinkDataControlEventHandler AfterLinkRemoved;
    protected virtual void OnAfterLinkRemoved(LinkDataControlEventArgs e)
    {
      if (AfterLinkRemoved != null)
      {
        AfterLinkRemoved(this, e);
      }
    }

    /// <summary>
    /// Handlers may set Cancel to keep a link; the removal of the remaining links goes on.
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
    /// Обработчик события изменения выбранных строк на гриде
    /// </summary>
    public event EventHandler SelectionChanged
    {
      // Subscriptions go straight to Grid.SelectedChanged, which is a different event from the
      // Grid.SelectionChanged that Grid_SelectionChanged handles.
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

    /// <summary>
    /// ISupportInitialize is implemented with no work in BeginInit or EndInit.
    /// </summary>
    public void BeginInit()
    {
    }

    public void EndInit()
    {
    }

    #endregion
    private void Grid_SelectionChanged(object sender, EventArgs e)
    {
      // Keeps the "Выбрано" count in status item 1 in step with the selection and re-evaluates
      // which commands are enabled.
      statusStrip.ItemLinks[1].Item.Caption = "Выбрано: " + Grid.SelectedLinks.Count.ToString();
      UpdateStatus();
    }

    #region IShowCard Members
    /// <summary>
    /// Explicit implementation; OpenCard reads it through an IShowCard cast.
    /// </summary>
    bool IShowCard.ShowCachedCard
    {
      get { return iShowCardShowCachedCard; }
      set
      {
        iShowCardShowCachedCard = value;
        Grid.UseCachedObject = value;
      }
    }

    public event DBObjectEventHandler GetCustomCard;
    protected virtual void OnGetCustomCard(DBObjectEventArgs e)
    {
      if (GetCustomCard != null)
      {
        GetCustomCard(this, e);
      }
    }

    /// <summary>
    /// Double-click opens the card only when the toolbar is hidden; with the toolbar shown it does
    /// nothing here.
    /// </summary>
    private void Grid_MouseDoubleClick(object sender, MouseEventArgs e)
    {
      if (!ShowToolbar) OpenCard();
    }
    #endregion

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null)
        {
          components.Dispose();
        }
      }

      // The bar reference is cleared on both disposal paths before the base dispose runs.
      bar = null;
      base.Dispose(disposing);
    }

    #region Component Designer generated code
    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.Grid = new Calculation.Controls.ObjectLinkTree();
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
      this.Grid.SelectedObjects = new object[0];
      this.Grid.ShowEmptyLinkTemplates = true;
      this.Grid.ShowLinkTemplates = false;
      this.Grid.ShowRow = true;
      this.Grid.Size = new System.Drawing.Size(546, 254);
      this.Grid.TabIndex = 3;
      this.Grid.UseCachedObject = false;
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
    #endregion
  }
}
