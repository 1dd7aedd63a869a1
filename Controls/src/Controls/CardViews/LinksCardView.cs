/*
 * Shows the links of a single Row as a tab of a card and lets the user create, add, remove, hide,
 * replace and group them. A LinkGridTree lists the links, and the selected link appears in a
 * property grid and in a form control chosen by its template. OnLoad registers named commands on
 * the toolbar, and CanShowInContextMenu, Status and Execute handle them by CommandName. When the
 * card does not use a cached object, each change is written to the database straight away, inside
 * a check-out and check-in of the row; otherwise changes are made only in memory. ShowView reloads
 * the row and its links and replaces Objects[0], so handlers that keep a selection across it look
 * the link up again by ObjectId.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Data;

using System.Windows.Forms;

using Calculation.Database;
using Calculation.Database.Service;

using Calculation.Interfaces;
using Calculation.BaseControls;
using Calculation.Controls;
using Calculation.Controls.Dialogs;

using System.ComponentModel.Design;

using Service;


namespace Calculation.Controls.CardViews
{
  /// <summary>
  /// Order fixes the tab position among card views; the handlers below are wired only when the card
  /// edits live data.
  /// </summary>
  public class LinksCardView : BaseCardView
  {
    /// <summary>
    /// Designer component container; Dispose releases it only when it is not null.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Cache of form controls keyed by FormLinkName, filled by GetFormUserControl, so a form is
    /// built once per name and reused when later links share that name.
    /// </summary>
    Dictionary<string, FormsDesigner.Controls.FormUserControl> controls = new Dictionary<string, FormsDesigner.Controls.FormUserControl>();

    /// <summary>
    /// Apply and Cancel toolbar buttons; ShowView hides them after every reload only when they are
    /// set, while the Apply and Cancel click handlers hide them without that check.
    /// </summary>
    ToolStripButton ApplyButton;
    ToolStripButton CancelButton;

    private Calculation.Controls.CollapsibleSplitter collapsibleSplitter1;
    /// <summary>
    /// Central control: it lists the row's link templates and links, and its selection drives the
    /// property grid, the form page and the enabled state of every command.
    /// </summary>
    private Calculation.Controls.LinkGridTree linkGridTree;
    /// <summary>
    /// Holds two pages, pForm for the template's form control and pProps for the property grid; the
    /// selection handlers switch between them by index.
    /// </summary>
    private Calculation.Controls.IxsafenNavigator ixsafenNavigator1;
    private Calculation.Controls.IxsafenTabPage pForm;
    private Calculation.Controls.IxsafenTabPage pProps;
    private Calculation.Controls.IxsafenPropertyGrid pgLinkProps;
    /// <summary>
    /// Returned by the BarManager override, so the base class places its commands on this manager;
    /// bar1 is the toolbar that OnLoad fills.
    /// </summary>
    private DevExpress.XtraBars.BarManager barManager1;
    private DevExpress.XtraBars.Bar bar1;
    private DevExpress.XtraBars.BarDockControl barDockControlTop;
    private DevExpress.XtraBars.BarDockControl barDockControlBottom;
    private DevExpress.XtraBars.BarDockControl barDockControlLeft;
    private DevExpress.XtraBars.BarDockControl barDockControlRight;

    /// <summary>
    /// With init false no child controls are created, so linkGridTree, bar1 and the other designer
    /// fields stay null on that instance, and only Order is set.
    /// </summary>
    public LinksCardView( Card card, ObjectBaseList obj, bool init )
      : base( card, obj, init )
    {
      if (init)
	    {
		    // User painting with double buffering makes the control draw off-screen and then copy
		    // the result, which reduces flicker when the tree is rebuilt.
		    this.SetStyle(ControlStyles.UserPaint, true);
		    this.SetStyle(ControlStyles.DoubleBuffer, true);
		    this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
		    this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
		    this.SetStyle(ControlStyles.UserPaint, true);
		    this.InitializeComponent();
        // In cached mode, edits in the property grid do not refresh the tree, and the tree's apply
        // and cancel events are not handled here.
        if (!card.UseCachedObject )
        {
          pgLinkProps.PropertyValueChanged += new PropertyValueChangedEventHandler( pgProps_PropertyValueChanged );

          linkGridTree.ChangesApplyed += new EventHandler( linkGridTree_ChangesApplyed );
          linkGridTree.ChangesCanceled += new EventHandler( linkGridTree_ChangesCanceled );
        }
      }
      // Sets this view's tab position among the card views, as the class summary describes.
      Order = 30;
    }

    /// <summary>
    /// Registers every command on bar1 with this view as the handler, each with an Alt hot key or
    /// none. A name registered here must match a case in Status and Execute to have any effect;
    /// Links_AddFromCommon has no case in CanShowInContextMenu, so it falls to the default there
    /// and is left out of the context menu.
    /// </summary>
    protected override void OnLoad( EventArgs e )
    {
      base.OnLoad( e );

      Command cmd = manager.AddCommand( "Links_New", "Создать связь", ImageLoader.LoadImage( "link_new.png"), false, null, true, null, true, bar1, this );
      cmd.HotKey = Keys.N | Keys.Alt;
      cmd = manager.AddCommand( "Links_Add", "Добавить связь", ImageLoader.LoadImage( "link_add.png" ), false, null, true, null, true, bar1, this );
      cmd.HotKey = Keys.A | Keys.Alt;
      cmd = manager.AddCommand("Links_AddFromCommon", "Добавить из общих данных", ImageLoader.LoadImage("environment_add24.png"), false, null, true, null, true, bar1, this);
      cmd.HotKey = Keys.C | Keys.Alt;

      cmd = manager.AddCommand( "Links_Remove", "Удалить связь", ImageLoader.LoadImage( "link_delete.png" ), false, null, true, null, true, bar1, this );
      cmd.HotKey = Keys.Delete | Keys.Alt;

      cmd = manager.AddCommand( "Links_Replace", "Заменить связь", ImageLoader.LoadImage( "Replacer.png" ), true, false, null, true, null, true, bar1, this );
      cmd.HotKey = Keys.R | Keys.Alt;
      cmd = manager.AddCommand( "Links_ReplaceRemove", "Удалить замену", ImageLoader.LoadImage( "Replacer.png" ), false, null, true, null, true, bar1, this );
      cmd.HotKey = Keys.D | Keys.Alt;

      // These two commands are registered without an image.
      cmd = manager.AddCommand( "Links_CreateSubGroup", "Создать группу заменителей", null, false, null, true, null, false, bar1, this );
      cmd = manager.AddCommand( "Links_ViewHide", "Скрыть", ImageLoader.LoadImage( "linkView.png" ), true, false, null, true, null, true, bar1, this );
      cmd = manager.AddCommand( "Links_ShowHidden", "Отображать скрытые", ImageLoader.LoadImage( "linkHiddens.png" ), false, null, true, null, true, bar1, this );
      cmd = manager.AddCommand( "Links_UndoDelete", "Отменить удаление", ImageLoader.LoadImage( "removeUndo.png" ), false, null, true, null, true, bar1, this );
      cmd = manager.AddCommand( "Links_ShowSubs", "Перейти к заменителям", null, false, null, true, null, false, bar1, this );

      cmd = manager.AddCommand( "LinkOpenCard", "Свойства объекта", ImageLoader.LoadImage( "Card.png" ), true, false, null, true, null, true, bar1, this );
    }

    /// <summary>
    /// Hands the designer's bar manager to the base class, so commands added through manager appear
    /// on this view's toolbar.
    /// </summary>
    protected override DevExpress.XtraBars.BarManager BarManager { get { return this.barManager1; } }

    /// <summary>
    /// Forwards the tree's cancel event to bCancel_Click; the event is wired only in live mode.
    /// </summary>
    void linkGridTree_ChangesCanceled( object sender, EventArgs e )
    {
      bCancel_Click( null,  EventArgs.Empty );
    }

    /// <summary>
    /// Forwards the tree's apply event to bApply_Click, which saves pending link and child-row
    /// changes.
    /// </summary>
    void linkGridTree_ChangesApplyed( object sender, EventArgs e )
    {
      bApply_Click( null, EventArgs.Empty );
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Parameterless constructor, as used by the designer; it builds the controls but has no card,
    /// wires no data handlers and leaves Order unset.
    /// </summary>
    public LinksCardView()
      : base()
    {
      this.SetStyle( ControlStyles.UserPaint, true );
      this.SetStyle( ControlStyles.DoubleBuffer, true );
      this.SetStyle( ControlStyles.OptimizedDoubleBuffer, true );
      this.SetStyle( ControlStyles.AllPaintingInWmPaint, true );
      this.SetStyle( ControlStyles.UserPaint, true );

      InitializeComponent();
    }

    /// <summary>
    /// Refreshes the tree after any property edit so that its columns show the edited link's new
    /// values.
    /// </summary>
    void pgProps_PropertyValueChanged( object s, PropertyValueChangedEventArgs e )
    {
      linkGridTree.Refresh();
    }

    /// <summary>
    /// Needs a selected link, because its ObjectId is read before the reload so the same link can
    /// be selected again in the new link list.
    /// </summary>
    void CancelButton_Click( object sender, EventArgs e )
    {
      Guid linkid = linkGridTree.SelectedLink.ObjectId;
      ShowView();
      BaseLink link = ( Objects[0] as Row ).Links.FindByObjectId( linkid );
      this.linkGridTree.SelectedLink = link as Link;

      CancelButton.Visible = false;
      ApplyButton.Visible = false;
    }

    /// <summary>
    /// Unlike bApply_Click, this saves links only and checks the row out and back in separately for
    /// each changed link.
    /// </summary>
    void ApplyButton_Click( object sender, EventArgs e )
    {
      try
      {
        Row row = Objects[0] as Row;
        List<BaseLink> savedLinks = new List<BaseLink>();
        foreach (BaseLink link in row.Links)
        {
          // Only links that are new or changed and that the user may edit are saved; the others
          // are skipped.
          if (( link.IsChanged || link.IsNew ) && link.CanEdit() )
          {
            bool check = false;
            // Check-out happens per link and only when the row allows it; when it does not, the
            // link is still saved but stays unflagged.
            if (row.CanCheckOut())
            {
              DatabaseHelper.Connector.CheckOut( row );
              link.SetCheckOut();
              check = true;
            }
            savedLinks.Add( link );
            DatabaseHelper.Connector.SaveLink( link );
            // Clearing the changed state after the save keeps a second apply from saving the link
            // again.
            link.ResetChanged();
            if (check)
            {
              DatabaseHelper.Connector.CheckIn( row, true );
              link.SetCheckIn();
            }
          }
        }
      }
      finally
      {
        // ShowView reloads the row from the database, so the selected link is looked up again by
        // ObjectId in the fresh link list.
        Guid linkid = Guid.Empty;
        if (linkGridTree.SelectedLink != null )
          linkid = linkGridTree.SelectedLink.ObjectId;
        ShowView();
        if (linkid != Guid.Empty)
        {
          BaseLink link = ( Objects[0] as Row ).Links.FindByObjectId( linkid );
          this.linkGridTree.SelectedLink = link as Link;
        }

        CancelButton.Visible = false;
        ApplyButton.Visible = false;

        // Raised in finally so the card is notified even when a save fails.
        card.OnChanged(); 
      }
    }

    /// <summary>
    /// The tab appears only for administrators, only for exactly one Row, and only when the row's
    /// chapter defines at least one consisted chapter.
    /// </summary>
    protected override bool CanShowView()
    {
      if (!User.CurrentUser.IsAdmin)
        return false;
  
      if ( Objects == null || Objects.Count != 1 )
        return false;
    
      // Count is 1 at this point, so this only rejects objects that are not a Row.
      if ( Objects.Count == 1 && !(Objects[0] is Row ))
        return false;

      // ConsistedChapters is the list of the chapter's link templates, the same list CanAddLinks
      // checks dropped objects against; with none, nothing could be linked.
      if (((Objects[0] as Row ).Chapter as Chapter).ChapterElement.ConsistedChapters.Count == 0 )
        return false;

      // Even when all the checks above pass, the base class can still hide the tab.
      return base.CanShowView();
    }

    /// <summary>
    /// Unless the card works on a cached object, reloads the row from its chapter and replaces
    /// Objects[0] with the fresh copy, so any earlier reference to the old row is stale after this
    /// call.
    /// </summary>
    public override void ShowView()
    {
      // The base view is updated first, and then this view rebuilds its own data.
      base.ShowView();

      if (!card.UseCachedObject )
      {
        Application.UseWaitCursor = true;
        ObjectBase mainobj = Objects[0];
        // The reloaded object does not carry its chapter over, so it is copied from the previous
        // instance before the row is used further.
        ObjectBase reload = mainobj.Chapter.LoadObject( mainobj.Id, true, mainobj.ObjectType ) as ObjectBase;
        reload.Chapter = mainobj.Chapter;
        Objects[0] = reload;
        // Loads the Link-type links of the reloaded row for its own object type and passes the
        // row's creation date to the loader.
        LinkList links = DatabaseHelper.Connector.LoadLinks( Objects[0].Id, Guid.Empty, mainobj.Chapter, DataTypes.GetTypeId(typeof( Link) ), Objects[0].ObjectType, IxsafenDateTime.GetDate( Objects[0].CreationTime ) );
        // For real objects, links stored for the virtual object type are appended, so the tree
        // shows both sets together.
        if (Object.ObjectType == ObjectType.Real )
        {
          LinkList links2 = DatabaseHelper.Connector.LoadLinks( Objects[0].Id, Guid.Empty, mainobj.Chapter, DataTypes.GetTypeId( typeof( Link ) ), ObjectType.Virtual, IxsafenDateTime.GetDate( Objects[0].CreationTime ) );
          links.AddRange( links2 );
        }
        // The loaded list is attached to the new row instance, and then it becomes the row's
        // OwnLinks, which CheckOut and CheckIn go through.
        links.Parent = Objects[0];
        ObjectBase parent = ( Objects[0] as Row ).Parent;

        ( Objects[0] as Row ).OwnLinks = links;
      }

      // Binding the tree to the new row rebuilds it from the fresh link objects, and expanding
      // every node shows all templates and links at once.
      linkGridTree.Row = Objects[0] as Row;
      linkGridTree.ExpandAll();
      // Old link objects no longer belong to the current row, so the property grid is cleared
      // rather than left showing one.
      pgLinkProps.SelectedObject = null;
      // Reset outside the reload branch so the wait cursor is cleared on both paths.
      Application.UseWaitCursor = false;
      // Makes Status run again for the commands, since the selection and the row have both
      // changed.
      UpdateStatus();
      if (ApplyButton != null)
        ApplyButton.Visible = false;
      if (CancelButton != null)
        CancelButton.Visible = false;
    }

    #endregion

    /// <summary>
    /// The string returned here is the tab's caption.
    /// </summary>
    public override string ToString()
    {
      return "Состав";
    }

    /// <summary>
    /// A change inside the form control marks the card as changed only in cached mode; in live mode
    /// this handler does nothing.
    /// </summary>
    void control_Changed( object sender, EventArgs e )
    {
      if (card.UseCachedObject)
        card.OnChanged();
    }
    /// <summary>
    /// FormLinkName of the last lookup; when the next link has the same name, the current control
    /// is kept and no lookup is made.
    /// </summary>
    string prevGuid = null;
    /// <summary>
    /// The form control currently in use, shared by GetFormUserControl and the selection handlers
    /// that place it on pForm.
    /// </summary>
    protected FormsDesigner.Controls.FormUserControl control = null;
    /// <summary>
    /// Reuses one form control per FormLinkName across selections; the Changed handler is always
    /// detached first and attached once at the end so repeated selections never stack handlers.
    /// </summary>
    private void GetFormUserControl( Link lnk )
    {
      string uname = lnk.LinkTemplate.FormLinkName;
      // Detaching the handler before control may be replaced keeps the old control from still
      // calling control_Changed.
      if (control != null)
        control.Changed -= new EventHandler( control_Changed );

      // For example, selecting links whose names are A, A, B and then A again gives a FormManager
      // lookup for the first, reuse of the current control for the second, a FormManager lookup
      // for B, and a dictionary hit for the last A.
      if (prevGuid != uname || control == null )
      {
        // A null form name is never looked up in the cache and goes straight to FormManager.
        if (uname != null && controls.ContainsKey( uname ))
          control = controls[uname];
        else
          control = FormManager.Instance.GetFormByName( uname );
        // A null result is not cached, so the same name is looked up again on the next selection.
        if (control != null)
          controls[uname] = control;
        prevGuid = uname;
      }

      if (control != null)
        control.Changed += new EventHandler( control_Changed );
    }

    /// <summary>
    /// Shows a link that has a child row in the property grid, and puts the form page first when
    /// the template provides a control; otherwise the form page is removed and only the properties
    /// remain.
    /// </summary>
    void linkTree_AfterSelect( object sender, IxsafenTreeViewEventArgs e )
    {
      this.pgLinkProps.Enabled = true;
      if( linkGridTree.SelectedLink != null && linkGridTree.SelectedLink.ChildRow != null )
      {
        pgLinkProps.SelectedObject = linkGridTree.SelectedLink;
        GetFormUserControl( linkGridTree.SelectedLink );
        if (control != null)
        {
          pForm.Controls.Clear();
          if (control != null)
          {
            pForm.Controls.Add( control );
            control.Dock = DockStyle.Fill;
            control.Visible = true;
          }
      
          // The form page is inserted at index 0 and selected, so the form shows ahead of the
          // properties page.
          ixsafenNavigator1.Pages.Insert( 0, pForm );
          ixsafenNavigator1.SelectedIndex = 0;
        }
        else
        {
          ixsafenNavigator1.Pages.Remove( pForm );
        }
      }
      else
      {
        pgLinkProps.SelectedObject = null;
        ixsafenNavigator1.Pages.Remove( pForm );
      }

      UpdateStatus();
    }

    /// <summary>
    /// Link commands appear in the context menu only while the tree has focus; Links_ShowHidden and
    /// any unknown name never appear there.
    /// </summary>
    public override bool CanShowInContextMenu( ICommand sender )
    {
      switch( sender.CommandName )
      {
        case "Links_Add":
          return base.ActiveControl == linkGridTree;
        case "Links_UndoDelete":
          return base.ActiveControl == linkGridTree;
        case "Links_New":
          return base.ActiveControl == linkGridTree;
        case "Links_Remove":
          return base.ActiveControl == linkGridTree;
        case "Links_Replace":
          return base.ActiveControl == linkGridTree;
        case "Links_ReplaceRemove":
          return base.ActiveControl == linkGridTree;
        case "Links_ShowHidden":
          return false;
        case "Links_ViewHide":
          return base.ActiveControl == linkGridTree;
        case "LinkOpenCard":
          return base.ActiveControl == linkGridTree;
        case "Links_ShowSubs":
          return base.ActiveControl == linkGridTree;
        case "Links_CreateSubGroup":
          return base.ActiveControl == linkGridTree;
        default:
          return false;
      }
    }

    /// <summary>
    /// Sets Enabled, Visible and, for the toggles, Checked for each command of this view, and
    /// returns true when it handled the name. vis stays true, so the handled commands that set
    /// Visible always show, except Links_UndoDelete.
    /// </summary>
    public override bool Status( ICommand sender )
    {
      bool en = true;
      bool vis = true;
      
      switch( sender.CommandName )
      {
        case "Links_Add":
          // The add and create commands need a selected template, because Execute reads
          // SelectedLinkTemplate.ChildChapter, and they need the row to allow changes.
          en = linkGridTree.SelectedLinkTemplate != null && CanModify( Objects[0] );
          sender.Enabled = en;
          sender.Visible = vis;
          return true;
        case "Links_AddFromCommon":
          en = linkGridTree.SelectedLinkTemplate != null && CanModify(Objects[0]);
          sender.Enabled = en;
          sender.Visible = vis;
          return true;
        case "Links_New":
          en = linkGridTree.SelectedLinkTemplate != null && CanModify( Objects[0] );
          sender.Enabled = en;
          sender.Visible = vis;
          return true;
        case "Links_Remove":
          {
            // Enabled when at least one selected link can be edited. With three links selected
            // where only the third is editable, the loop stops at the third and the command is
            // enabled.
            LinkList sels = linkGridTree.SelectedLinks;
            en = false;
            foreach (Link l in sels )
              if ( l.CanEdit() ) { en = true; break; }
            sender.Enabled = en && CanModify( Objects[0] );
            sender.Visible = vis;
            return true;
          }       
        case "Links_CreateSubGroup":
          Link link = linkGridTree.SelectedLink;
          // Only a link that is not yet in a substitutes group, with SubstituteId empty, can start
          // a new group.
          en = link != null && link.SubstituteId == Guid.Empty && link.CanEdit() && CanModify( Objects[0] );
          sender.Enabled = en;
          sender.Visible = vis;
          return true;
        case "Links_ViewHide":
          link = linkGridTree.SelectedLink;
          sender.Enabled = link != null && link.CanEdit() && CanModify( Objects[0] );
          sender.Visible = vis;
          // A disabled item is never shown as checked, even when the selected link is hidden.
          if (sender.Enabled && link.FlagExist( LinkFlags.Hidden ) )
            sender.Checked = true;
          else
            sender.Checked = false;
          return true;
        case "Links_ShowHidden":
          sender.Enabled = true;
          sender.Checked = linkGridTree.ShowHidden;
          sender.Visible = vis;
          return true;
        case "Links_UndoDelete" :
          link = linkGridTree.SelectedLink;
          // This command changes its visibility instead of its enabled state, so it shows only for
          // a selected link that is marked deleted.
          sender.Visible = link!= null && link.Deleted;
          return true;
        case "Links_Replace":
          link = linkGridTree.SelectedLink;
          sender.Enabled = link != null && CanModify( Objects[0] );
          sender.Visible = vis;
          return true;
        case "Links_ReplaceRemove" :
          link = linkGridTree.SelectedLink;
          // A non-empty ReplacedId marks the selected link as a replacement, and only such a link
          // can have its replacement removed.
          sender.Enabled = link != null && CanModify( Objects[0] ) && link.ReplacedId != Guid.Empty ;
          sender.Visible = vis;
          return true;
        case "LinkOpenCard":
          link = linkGridTree.SelectedLink;
          // Opening the card needs a child row, because Execute reads link2.ChildRow.IsNew;
          // Visible is not changed here.
          sender.Enabled = link != null && link.ChildRow != null;
          return true;
        case "Links_ShowSubs":
          link = linkGridTree.SelectedLink;
          sender.Enabled = link != null && link.SubstituteId != Guid.Empty;
          return true;
        default:
          // Returning false tells the caller that this view does not handle the name.
          return false;
      }
    }

    /// <summary>
    /// Every dropped object must be an ObjectBase whose chapter one of the row's link templates
    /// accepts, and must not have a creation date later than the row's; a single failing object
    /// rejects the whole drop.
    /// </summary>
    private bool CanAddLinks( DBObjectList rows )
    {
      Row row = (Row)Objects[0];
      // A row that cannot be modified rejects every drop, including an empty one.
      if ( !row.CanModify() )
        return false;

      for ( int i = 0; i < rows.Count; i++ )
      {
        ObjectBase r = rows[i] as ObjectBase;
        if ( r == null )
          return false;
        bool can = false;
        foreach (LinkTemplate l in (row.Chapter as Chapter).ChapterElement.ConsistedChapters )
        {
          // can becomes true once any template matches, and the loop goes on through the remaining
          // templates without stopping.
          if (l.ChildChapter.IsChildOf( r.Chapter, true) )
          {
            can = true;
          }
        }
        if ( !can )
          return false;
        // Only the date part is compared, so an object created later on the same day is still
        // accepted.
        if ( r.CreationTime.Date > row.CreationTime.Date )
          return false;

      }
      return true;
    }

    /// <summary>
    /// Null entries are skipped, which lets Links_AddFromCommon pass objects it could not resolve.
    /// With a cached object the links are only added in memory and saved later through Apply.
    /// </summary>
    private void AddLinks( DBObjectList rows )
    {
      Row row = (Row)Objects[0];
      Link link = null;
      for ( int i = 0; i < rows.Count; i++ )
      {
        if ( rows[i] != null )
        {
          // Each non-null entry is cast to Row, so every entry must be a Row; the link is created
          // by the row and added to its link list before it is saved.
          link = row.CreateLink( typeof( Link ), (Row)rows[i] ) as Link;
          row.AddLink( link );
          if ( !card.UseCachedObject )
            DatabaseHelper.Connector.SaveLink( link );
        }
      }

      // The tree is rebuilt after the whole batch rather than after each link, and then fully
      // expanded.
      if ( linkGridTree.SelectedChapter != null )
      {
        if ( linkGridTree.SelectedLink == null )
          linkGridTree.UpdateTree();
        else
          linkGridTree.UpdateTree();
      }
      else
        linkGridTree.UpdateTree();
      linkGridTree.ExpandAll();
    }

    /// <summary>
    /// Sets the check-out flag on the row and on each of its own links so later saves see them as
    /// checked out; CheckIn below must undo exactly the same set.
    /// </summary>
    private void CheckOut()
    {
      ObjectBase obj = Objects[0];
      DatabaseHelper.Connector.CheckOut( obj );
      obj.SetCheckOut();
      foreach (BaseLink l in ( obj as Row ).OwnLinks )
        l.SetCheckOut();
    }

    /// <summary>
    /// Reverses CheckOut: checks the row in, clears its flag, and clears the flag on each link in
    /// OwnLinks.
    /// </summary>
    private void CheckIn()
    {
      ObjectBase obj = Objects[0];
      DatabaseHelper.Connector.CheckIn( obj, true );
      obj.SetCheckIn();
      foreach (BaseLink l in ( obj as Row ).OwnLinks )
        l.SetCheckIn();
    }

    /// <summary>
    /// Each modifying command follows the same order: check out only if the row allows it and the
    /// card is not cached, change and save, then check in only if this command did the check-out,
    /// in a finally block, so a failed change or save does not leave the row checked out.
    /// </summary>
    public override bool Execute( ICommand sender )
    {
      // The row is captured once at entry; every case below works on this instance.
      ObjectBase row = Objects[0];
      
      switch( sender.CommandName )
      {
        case "Links_New":
          
          bool closeCheckout = false;
          bool repeat = true;

          // Retry from the dialog saves the current object and reopens the dialog for another one;
          // OK saves and stops; any other result stops without saving.
          try
          {
            while( repeat )
            {
              // Creates an unsaved object in the selected template's child chapter; a new object
              // is made on every Retry pass.
              ObjectBase childobj = linkGridTree.SelectedLinkTemplate.ChildChapter.CreateObject();
              // The new object gets its owner as the link data controls give it: a top-level row whose chapter takes
              // child rows of its chapter becomes its parent, otherwise it shares the row's parent.
              if (row.ParentObjId == 0)
              {
                if (((Row)row).ChapterElement.ChildRowsChapters.FindByType(childobj.Chapter.IChapter.Type) != null)
                  childobj.ParentObject = row;
              }
              else
                childobj.ParentObjId = row.ParentObjId;
              using ( RowDialog d = new RowDialog( childobj ) )
              {
                DialogResult dr = d.ShowDialog( this );
                // The single new object is wrapped in a list so that it goes through the same
                // AddLinks path as objects picked in a dialog.
                DBObjectList lst = new DBObjectList();
                lst.Add( childobj );
                if ( dr == DialogResult.OK || dr == DialogResult.Retry)
                {
                  if (!card.UseCachedObject)
                  {
                    // In live mode the object is created in the database first, and the instance
                    // that comes back is the one that gets linked.
                    childobj = DatabaseHelper.Connector.CreateRow( childobj, false ) ;
                  }
                  // Check-out is repeated on every Retry pass, but closeCheckout ensures a single
                  // CheckIn after the loop.
                  if (!card.UseCachedObject && row.CanCheckOut() )
                  {
                    CheckOut();
                    closeCheckout = true;
                  }

                  AddLinks( lst );
                  if ( dr == DialogResult.OK )
                    repeat = false;
                }
                else
                  repeat = false;

              }
            }
          }
          finally
          {
            if ( closeCheckout )
              CheckIn();
          }

          // Runs after the loop even when the first dialog was cancelled and nothing changed.
          base.DoAfterObjectChanges( ObjectAction.ModifyLinks );
          UpdateStatus();
          return true;
        case "Links_Add":
          closeCheckout = false;
          try
          {
            repeat = true;
            // One dialog is built from the child chapter and the row's creation time and then
            // reused on every Retry pass.
            LinkDialog ldlg = new LinkDialog( linkGridTree.SelectedLinkTemplate.ChildChapter, Objects[0].CreationTime );
            ldlg.ShowAdd = true;
            while ( repeat )
            {
              DialogResult dr = ldlg.ShowDialog( this );
              if ( dr == DialogResult.OK || dr == DialogResult.Retry)
              {
                if (!card.UseCachedObject && row.CanCheckOut() )
                {
                  CheckOut();
                  closeCheckout = true;
                }
                AddLinks( ldlg.SelectedRows );
                if ( dr == DialogResult.OK )
                  repeat = false;
              }
              else
                repeat = false;

            }
          }
          finally
          {
            if ( closeCheckout )
              CheckIn();
          }
          base.DoAfterObjectChanges( ObjectAction.ModifyLinks );
          UpdateStatus();
      
          return true;

        case "Links_AddFromCommon":
          closeCheckout = false;
          repeat = true;
          // The command does anything only when the common part exists and has a chapter with the
          // same KeyChapter; otherwise only the status is refreshed.
          if (Part.CommonPart != null)
          {
            Chapter ch = Part.CommonPart.FindChapter( linkGridTree.SelectedLinkTemplate.ChildChapter.KeyChapter ) as Chapter;
            if (ch != null)
            {
              LinkDialog ldlgcommon = new LinkDialog( ch, Objects[0].CreationTime );
              ldlgcommon.ShowAdd = true;
              try
              {
                while ( repeat )
                {
                  DialogResult dr1 = ldlgcommon.ShowDialog( this );
                  if ( dr1 == DialogResult.OK || dr1 == DialogResult.Retry )
                  {
                    if (!card.UseCachedObject && row.CanCheckOut() )
                    {
                      CheckOut();
                      closeCheckout = true;
                    }
                    DBObjectList objs = new DBObjectList();
                    for (int i = 0; i < ldlgcommon.SelectedRows.Count; i++ )
                    {
                      Row r = ldlgcommon.SelectedRows[i] as Row;
                      //Режим зависимости от главной продукции
                      Row o = MainProductHelper.GetForMainProduct( r, linkGridTree.SelectedLinkTemplate.ChildChapter );
                      if ( o == null )
                      {
                        // When no such row exists, a new one is created in the matching chapter,
                        // filled from the common row as its main product, and created before it is
                        // linked.
                        Chapter ch1 = MainProductHelper.GetChapterForMainProduct( r.Chapter, linkGridTree.SelectedLinkTemplate.ChildChapter );
                        if ( ch1 != null )
                        {
                          o = ch1.CreateObject() as Row;
                          o.MainProduct = r;
                          MainProductHelper.SetFromMainProduct( o );
                          o.Create( false );
                        }
                      }
                      // When no matching chapter is found, o stays null and is added anyway;
                      // AddLinks skips null entries.
                      objs.Add( o );
                    }
                    AddLinks( objs );
                    if ( dr1 == DialogResult.OK )
                      repeat = false;
                  }
                  else
                    repeat = false;
                }
              }
              finally
              {
                if ( closeCheckout )
                  CheckIn();
              }
              base.DoAfterObjectChanges( ObjectAction.ModifyLinks );
            }
          }
          UpdateStatus();
          return true;

        case "Links_Remove":
          // The template is captured before UpdateTree rebuilds the nodes, so the same group can
          // be reselected afterwards.
          LinkTemplate lnkTempl = linkGridTree.SelectedLinkTemplate;
          // Nothing is removed or checked out unless the user answers Yes.
          if (IxsafenMessage.ShowQuestion("Удалить выбранные элементы?") == MessageResult.Yes )
          {
            closeCheckout = false;
            try
            {
              if (!card.UseCachedObject && row.CanCheckOut() )
              {
                CheckOut();
                closeCheckout = true;
              }
              // Every selected link is removed from the row, and in live mode it is also deleted
              // from the database.
              foreach (Link link in linkGridTree.SelectedLinks )
              {
                Row r = Objects[0] as Row; 
                r.RemoveLink( link );
                if (!card.UseCachedObject)
                {
                  DatabaseHelper.Connector.DeleteObject( link );
                }
              }
            }
            finally
            {
              if ( closeCheckout )
              {
                CheckIn();
              }
            }
            base.DoAfterObjectChanges( ObjectAction.ModifyLinks );

              linkGridTree.UpdateTree();
              // The captured template is selected again in the rebuilt tree.
              linkGridTree.SelectedLinkTemplate = lnkTempl;
              linkGridTree.Refresh();
            UpdateStatus();
          }
          return true;
        case "Links_ShowHidden":
          {
            // The selected link is captured first because UpdateTree rebuilds the nodes and drops
            // the selection.
            Link link1 = linkGridTree.SelectedLink;
            // Only the view changes: there is no check-out, no save and no DoAfterObjectChanges.
            linkGridTree.ShowHidden = !linkGridTree.ShowHidden;
            linkGridTree.UpdateTree();
            linkGridTree.ExpandAll();

            linkGridTree.SelectedLink = link1;
            UpdateStatus();
          }
          return true;

        case "Links_ViewHide":
          {
             Link link1 = linkGridTree.SelectedLink;
             closeCheckout = false;
             try
             {
               if ( !card.UseCachedObject && row.CanCheckOut() )
               {
                 CheckOut();
                 closeCheckout = true;
               }
               // Toggles the Hidden flag; link1 must not be null, and Status enables the command
               // only when a link is selected.
               if ( link1.FlagExist( LinkFlags.Hidden ) )
                 link1.ResetFlag( LinkFlags.Hidden );
               else
                 link1.SetFlag( LinkFlags.Hidden );
               if (!card.UseCachedObject)
               {
                 DatabaseHelper.Connector.SaveLink( link1 );
               }
             }
             finally
             {
               if ( closeCheckout )
               {
                  CheckIn();
               }
             }

             base.DoAfterObjectChanges( ObjectAction.ModifyLinks );

             linkGridTree.UpdateTree();
             linkGridTree.ExpandAll();
             linkGridTree.SelectedLink = link1;

             UpdateStatus();
          }
          return true;

        case "Links_UndoDelete" :
          {
            Link link = linkGridTree.SelectedLink;
            if ( link != null && link.Deleted )
            {
              // Runs without a check-out and whatever UseCachedObject is, because the restore is
              // always done by the database connector.
              Link undoLink = DatabaseHelper.Connector.UndoDelete( link, new ObjectCreateOptions() ) as Link;
              
              // Data from the restored copy is written into the existing Link instance so
              // references held by the tree stay valid.
              link.CopyDataFields( undoLink, CopyFieldsMode.EntireObject );
            }
            base.DoAfterObjectChanges( ObjectAction.ModifyLinks );

            linkGridTree.UpdateTree();
            linkGridTree.ExpandAll();

            linkGridTree.SelectedLink = link;
            UpdateStatus();
            return true;
          }
        case "Links_Replace":
          Link lnk = linkGridTree.SelectedLink;
          // Only one row can be chosen, and it must come from the selected template's child
          // chapter and fit the row's creation time.
          LinkDialog ld = new LinkDialog( linkGridTree.SelectedLinkTemplate.ChildChapter, Objects[0].CreationTime );

          ld.MultiSelect = false;
          Link replaceLink = null;
          if (ld.ShowDialog() == DialogResult.OK )
          {
            closeCheckout = false;
            try
            {
              if (!card.UseCachedObject && row.CanCheckOut() )
              {
                CheckOut();
                closeCheckout = true;
              }
              Row parent = (Row)Objects[0];
              // Only the first chosen row is used, and the new link points to it.
              Row child = ld.SelectedRows[0] as Row;
              replaceLink = parent.CreateLink( typeof( Link ), child ) as Link;
              // A replacement always points at the first replaced link, so replacing a replacement
              // does not build a chain.
              if (lnk.Replaced != null )
                replaceLink.Replaced = lnk.Replaced;
              else
                replaceLink.Replaced = lnk;
              parent.AddLink( replaceLink );
              // Marked new after AddLink so the link also counts as unsaved for Apply when the card
              // is cached.
              replaceLink.IsNew = true;
              if (!card.UseCachedObject)
                DatabaseHelper.Connector.SaveLink( replaceLink );

              if ( linkGridTree.SelectedLink == null )
                linkGridTree.UpdateTree();
              else
                linkGridTree.UpdateTree();
            }
            finally
            {
              if ( closeCheckout )
              {
                CheckIn();
              }
            }

            base.DoAfterObjectChanges( ObjectAction.ModifyLinks );
            linkGridTree.ExpandAll();
            // After the tree is rebuilt, the new replacement link becomes the selection.
            linkGridTree.SelectedLink = replaceLink;
          }
          UpdateStatus();
          return true;

        case "Links_CreateSubGroup":
          lnk = linkGridTree.SelectedLink;
          
          closeCheckout = false;
          try
          {
            if (!card.UseCachedObject && row.CanCheckOut() )
            {
              CheckOut();
              closeCheckout = true;
            }

            Row rr = ( Objects[0] as Row );
            // The group's active and main link both start as the selected link; the row is saved
            // before the link so the stored SubstituteId refers to an existing group.
            SubstitutesGroup sub = new SubstitutesGroup( Guid.NewGuid(), Guid.Empty );
            // The caption comes from the child row, so the selected link must have one.
            sub.Caption = "Заменители для " + lnk.ChildRow.Caption;
            sub.ActiveLink = lnk.ObjectId;
            sub.MainLink = lnk.ObjectId;
            rr.OwnSubstitutes.Add( sub );
            if (!card.UseCachedObject)
              DatabaseHelper.Connector.SaveRow( rr );

            // Joins the selected link to the new group; in live mode the link is saved after the
            // row, as described above.
            lnk.SubstituteId = sub.ObjectId;
            if (!card.UseCachedObject)
              DatabaseHelper.Connector.SaveLink( lnk );

            if ( linkGridTree.SelectedLink == null )
              linkGridTree.UpdateTree();
            else
              linkGridTree.UpdateTree();
          }
          finally
          {
            if ( closeCheckout )
            {
              CheckIn();
            }
          }

          base.DoAfterObjectChanges( ObjectAction.ModifyLinks );
          linkGridTree.ExpandAll();
          linkGridTree.SelectedLink = lnk;
          UpdateStatus();
          return true;
        case "Links_ReplaceRemove":
          // On Yes, the selected replacement link is removed entirely; the link it replaced is not
          // changed here.
          if ( IxsafenMessage.ShowQuestion( "Удалить замену?" ) == MessageResult.Yes )
          {
            closeCheckout = false;
            try
            {
              if (!card.UseCachedObject && row.CanCheckOut() )
              {
                CheckOut();
                closeCheckout = true;
              }
              // The selection is read inside the try block, after the row has been checked out.
              lnk = linkGridTree.SelectedLink;
              Row parent = (Row)Objects[0];
              parent.RemoveLink( lnk );
              if (!card.UseCachedObject)
                DatabaseHelper.Connector.DeleteObject( lnk );

              if ( linkGridTree.SelectedLink == null )
                linkGridTree.UpdateTree();
              else
                linkGridTree.UpdateTree();
              linkGridTree.ExpandAll();
            }
            finally
            {
              if ( closeCheckout )
              {
                CheckIn();
              }
            }

            base.DoAfterObjectChanges( ObjectAction.ModifyLinks );
        
          }          
          UpdateStatus();

          return true;
        
        case "LinkOpenCard":
          Link link2 = linkGridTree.SelectedLink;
          // Opens a separate, non-modal card form for the linked child row.
          CardForm fr = new CardForm();
          // A new object has no stored copy yet, so its cached instance must be shown.
          fr.UseCachedObject = link2.ChildRow.IsNew;
          fr.CurrentObject = link2.ChildRow;
          fr.Show();
          return true;

        case "Links_ShowSubs":
          return true;
      }
      // Command names not handled by any case return false.
      return false;
    }

    /// <summary>
    /// Wired to the tree's SelectedChanged event. Unlike linkTree_AfterSelect, it keeps pForm in
    /// the navigator and only clears and refills it, so index 0 is the form page and index 1 is the
    /// properties page.
    /// </summary>
    private void linkGridTree_SelectionChanged( object sender, EventArgs e )
    {
      this.pgLinkProps.Enabled = true;
      if ( linkGridTree.SelectedLink != null && linkGridTree.SelectedLink.ChildRow != null )
      {
        pgLinkProps.SelectedObject = linkGridTree.SelectedLink;
        GetFormUserControl( linkGridTree.SelectedLink );
        pForm.Controls.Clear();
        if (control != null)
        {
          if (control != null )
          {
            pForm.Controls.Add( control );
            control.Dock = DockStyle.Fill;
            control.UseWaitCursor = false;
            ixsafenNavigator1.SelectedIndex = 0;
            // The form control receives the selected link, so it edits that link.
            control.SetObjects( linkGridTree.SelectedLink );
          }
        }
        else
        {
          // A link whose template has no form control shows the properties page.
          ixsafenNavigator1.SelectedIndex = 1;
        }
      }
      else
      {
        pgLinkProps.SelectedObject = null;
        pForm.Controls.Clear();
      }
      UpdateStatus();
    }

    private void linkGridTree_DragOver( object sender, DragEventArgs e )
    {
      // Only DBObjectList payloads are accepted; for any other data the effect is None.
      DBObjectList objs = e.Data.GetData( typeof( DBObjectList ) ) as DBObjectList;
      if ( objs != null && CanAddLinks( objs ) )
        e.Effect = DragDropEffects.Move;
      else
        e.Effect = DragDropEffects.None;
    }

    private void linkGridTree_DragDrop( object sender, DragEventArgs e )
    {
      // Uses the list that DragOver accepted. The links are added without a check-out or
      // DoAfterObjectChanges, but AddLinks still saves each one when the card is live.
      DBObjectList objs = e.Data.GetData( typeof( DBObjectList ) ) as DBObjectList;
      AddLinks( objs );
    }

    /// <summary>
    /// Saves every changed or new editable link, then every changed child row, under one check-out
    /// of the owning row; the finally block checks the row in and reloads the view even if a save
    /// throws, so the row is not left checked out and the tree never shows half-saved state as
    /// current.
    /// </summary>
    void bApply_Click( object sender, EventArgs e )
    {
      Row row = null;
      bool closeCheckout = false;
      try
      {
        row = Objects[0] as Row;
        List<DBObject> savedLinks = new List<DBObject>();

        // Check-out is attempted only when the row allows it; when it does not, links are still
        // saved, just without the check-out flags being set on them.
        if ( row.CanCheckOut() )
        {
          DatabaseHelper.Connector.CheckOut( row );
          closeCheckout = true;
        }

        foreach (BaseLink link in row.Links)
        {
          // Uses the same filter as ApplyButton_Click: only new or changed links that the user may
          // edit.
          if (( link.IsChanged || link.IsNew ) && link.CanEdit() )
          {
            // The check-out flag is set on a link only when the row was checked out, and it is
            // cleared again right after the save.
            if (closeCheckout)
              link.SetCheckOut();
            savedLinks.Add( link );
            DatabaseHelper.Connector.SaveLink( link );
            link.ResetChanged();
            if (closeCheckout)
            {
              link.SetCheckIn();
            }
          }
          // Child rows are checked out, saved and checked in one by one, independent of the owning
          // row's check-out.
          if ( link.ChildRow != null && link.ChildRow.IsChanged && link.ChildRow.CanEdit())
          {
            link.ChildRow.CheckOut();
            link.ChildRow.Save( false );
            link.ChildRow.CheckIn( true );
            savedLinks.Add( link.ChildRow );
          }
        }
      }
      finally
      {
        if ( closeCheckout )
        {
          // The row is checked in before the view reloads, so the reloaded row reflects the
          // check-in.
          DatabaseHelper.Connector.CheckIn( row, true );
        }
        // The selection is remembered by ObjectId because ShowView replaces the row and its link
        // objects, so the old Link instance would no longer be in the tree.
        Guid guid = Guid.Empty;
        if (linkGridTree.SelectedLink != null )
          guid = linkGridTree.SelectedLink.ObjectId;
        ShowView();
        if (guid != Guid.Empty)
        {
        BaseLink link = ( Objects[0] as Row ).Links.FindByObjectId( guid );
          this.linkGridTree.SelectedLink = link as Link;
        }

        // The card is notified even when a save threw an exception, because this runs in finally.
        card.OnChanged(); 
      }
    }

    /// <summary>
    /// Drops unsaved in-memory changes by reloading the row. It is reached from the tree's cancel
    /// event, which is wired only in live mode, so ShowView takes its reload branch.
    /// </summary>
    private void bCancel_Click( object sender, EventArgs e )
    {
      Guid linkId = Guid.Empty;
      if (linkGridTree.SelectedLink != null )
        linkId = linkGridTree.SelectedLink.ObjectId;
      ShowView();
      // The lookup runs before the check, but its result is used only when a link was selected
      // before the reload.
      BaseLink link = ( Objects[0] as Row ).Links.FindByObjectId( linkId );
      if (linkId != Guid.Empty)
      {
        this.linkGridTree.SelectedLink = link as Link;
      }

    }

    private void treeList1_VirtualTreeGetCellValue(object sender, DevExpress.XtraTreeList.VirtualTreeGetCellValueInfo e)
    {
      // Fills every cell of a virtual tree list with the same fixed text.
      e.CellData = "QWERTY";
    }

    private void treeList1_VirtualTreeGetChildNodes(object sender, DevExpress.XtraTreeList.VirtualTreeGetChildNodesInfo e)
    {
      // Gives each node three children, each of them the integer 5.
      List<int> list = new List<int>();
      list.Add(5);
      list.Add(5);
      list.Add(5);
      e.Children = list;
    }
    protected override void Dispose( bool disposing )
    {
      // Disposes the designer container only when disposing from code and the container exists,
      // and then lets the base release the rest.
      if ( disposing && ( components != null ) )
      {
        components.Dispose();
      }
      base.Dispose( disposing );
    }

    /// <summary>
    /// Lays out the tree to fill the area, with the navigator docked right and collapsible through
    /// the splitter, and the toolbar docked on top. The tree starts with hidden links shown and
    /// single selection. This method also wires the tree's selection and drag events in both
    /// constructors, and AllowDrop lets the view accept dropped objects.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LinksCardView));
      this.collapsibleSplitter1 = new Calculation.Controls.CollapsibleSplitter();
      this.ixsafenNavigator1 = new Calculation.Controls.IxsafenNavigator();
      this.pForm = new Calculation.Controls.IxsafenTabPage();
      this.pProps = new Calculation.Controls.IxsafenTabPage();
      this.pgLinkProps = new Calculation.Controls.IxsafenPropertyGrid();
      this.linkGridTree = new Calculation.Controls.LinkGridTree();
      this.barManager1 = new DevExpress.XtraBars.BarManager();
      this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
      this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
      this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
      this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
      this.bar1 = new DevExpress.XtraBars.Bar();
      ((System.ComponentModel.ISupportInitialize)(this.ixsafenNavigator1)).BeginInit();
      this.ixsafenNavigator1.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.linkGridTree)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.barManager1)).BeginInit();
      this.SuspendLayout();
      // 
      // collapsibleSplitter1
      // 
      this.collapsibleSplitter1.AnimationDelay = 20;
      this.collapsibleSplitter1.AnimationStep = 20;
      this.collapsibleSplitter1.BorderStyle3D = System.Windows.Forms.Border3DStyle.Flat;
      this.collapsibleSplitter1.ControlToHide = this.ixsafenNavigator1;
      this.collapsibleSplitter1.Dock = System.Windows.Forms.DockStyle.Right;
      this.collapsibleSplitter1.ExpandParentForm = false;
      this.collapsibleSplitter1.Location = new System.Drawing.Point(330, 29);
      this.collapsibleSplitter1.Name = "collapsibleSplitter1";
      this.collapsibleSplitter1.TabIndex = 9;
      this.collapsibleSplitter1.TabStop = false;
      this.collapsibleSplitter1.UseAnimations = false;
      this.collapsibleSplitter1.VisualStyle = Calculation.Controls.VisualStyles.Mozilla;
      // 
      // ixsafenNavigator1
      // 
      this.ixsafenNavigator1.Dock = System.Windows.Forms.DockStyle.Right;
      this.ixsafenNavigator1.Location = new System.Drawing.Point(338, 29);
      this.ixsafenNavigator1.Name = "ixsafenNavigator1";
      this.ixsafenNavigator1.SelectedIndex = 0;
      this.ixsafenNavigator1.SelectedPage = this.pForm;
      this.ixsafenNavigator1.SelectedTabPage = this.pForm;
      this.ixsafenNavigator1.Size = new System.Drawing.Size(306, 321);
      this.ixsafenNavigator1.TabIndex = 13;
      this.ixsafenNavigator1.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            this.pForm,
            this.pProps});
      // 
      // pForm
      // 
      this.pForm.MinimumSize = new System.Drawing.Size(50, 50);
      this.pForm.Name = "pForm";
      this.pForm.Size = new System.Drawing.Size(300, 295);
      this.pForm.Text = "Форма";
      this.pForm.ToolTipTitle = "";
      this.pForm.UniqueName = "A5CB6AD1A51642DAA5CB6AD1A51642DA";
      // 
      // pProps
      // 
      this.pProps.Controls.Add(this.pgLinkProps);
      this.pProps.MinimumSize = new System.Drawing.Size(50, 50);
      this.pProps.Name = "pProps";
      this.pProps.Size = new System.Drawing.Size(300, 299);
      this.pProps.Text = "Свойства";
      this.pProps.ToolTipTitle = "";
      this.pProps.UniqueName = "0545B7025216470F0545B7025216470F";
      // 
      // pgLinkProps
      // 
      this.pgLinkProps.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(219)))), ((int)(((byte)(255)))));
      this.pgLinkProps.Dock = System.Windows.Forms.DockStyle.Fill;
      this.pgLinkProps.HelpBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(219)))), ((int)(((byte)(255)))));
      this.pgLinkProps.Location = new System.Drawing.Point(0, 0);
      this.pgLinkProps.Name = "pgLinkProps";
      this.pgLinkProps.PropertySort = System.Windows.Forms.PropertySort.Categorized;
      this.pgLinkProps.Size = new System.Drawing.Size(300, 299);
      this.pgLinkProps.SpliterSet = true;
      this.pgLinkProps.TabIndex = 9;
      // 
      // linkGridTree
      // 
      this.linkGridTree.Comparer = null;
      this.linkGridTree.CreateStatusColumn = true;
      this.linkGridTree.CreateSubchapters = true;
      this.linkGridTree.CreateTypeColumn = true;
      this.linkGridTree.Dock = System.Windows.Forms.DockStyle.Fill;
      this.linkGridTree.EnableEditing = true;
      this.linkGridTree.FilterAutoload = true;
      this.linkGridTree.FilterChapter = null;
      this.linkGridTree.FilterName = "LinkCardViewFilter";
      this.linkGridTree.Location = new System.Drawing.Point(0, 29);
      this.linkGridTree.LockFilter = false;
      this.linkGridTree.MultiSelect = false;
      this.linkGridTree.Name = "linkGridTree";
      this.linkGridTree.OptionsBehavior.AllowIncrementalSearch = true;
      this.linkGridTree.OptionsBehavior.ExpandNodesOnIncrementalSearch = true;
      this.linkGridTree.OptionsView.ShowIndicator = false;
      this.linkGridTree.SelectedLink = null;
      this.linkGridTree.SelectedLinkTemplate = null;
      this.linkGridTree.SelectedObjects = new object[0];
      this.linkGridTree.ShowEmptyLinkTemplates = true;
      this.linkGridTree.ShowHidden = true;
      this.linkGridTree.ShowLinkTemplates = true;
      this.linkGridTree.ShowRow = false;
      this.linkGridTree.Size = new System.Drawing.Size(330, 321);
      this.linkGridTree.TabIndex = 12;
      this.linkGridTree.UseCachedObject = false;
      this.linkGridTree.VisibleLinkTemplates = null;
      this.linkGridTree.SelectedChanged += new System.EventHandler(this.linkGridTree_SelectionChanged);
      this.linkGridTree.DragDrop += new System.Windows.Forms.DragEventHandler(this.linkGridTree_DragDrop);
      this.linkGridTree.DragOver += new System.Windows.Forms.DragEventHandler(this.linkGridTree_DragOver);
      // 
      // barManager1
      // 
      this.barManager1.AllowCustomization = false;
      this.barManager1.AllowMoveBarOnToolbar = false;
      this.barManager1.AllowQuickCustomization = false;
      this.barManager1.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
            this.bar1});
      this.barManager1.DockControls.Add(this.barDockControlTop);
      this.barManager1.DockControls.Add(this.barDockControlBottom);
      this.barManager1.DockControls.Add(this.barDockControlLeft);
      this.barManager1.DockControls.Add(this.barDockControlRight);
      this.barManager1.Form = this;
      this.barManager1.MaxItemId = 0;
      // 
      // barDockControlTop
      // 
      this.barDockControlTop.CausesValidation = false;
      this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
      this.barDockControlTop.Location = new System.Drawing.Point(0, 0);
      this.barDockControlTop.Size = new System.Drawing.Size(644, 29);
      // 
      // barDockControlBottom
      // 
      this.barDockControlBottom.CausesValidation = false;
      this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.barDockControlBottom.Location = new System.Drawing.Point(0, 350);
      this.barDockControlBottom.Size = new System.Drawing.Size(644, 0);
      // 
      // barDockControlLeft
      // 
      this.barDockControlLeft.CausesValidation = false;
      this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
      this.barDockControlLeft.Location = new System.Drawing.Point(0, 29);
      this.barDockControlLeft.Size = new System.Drawing.Size(0, 321);
      // 
      // barDockControlRight
      // 
      this.barDockControlRight.CausesValidation = false;
      this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
      this.barDockControlRight.Location = new System.Drawing.Point(644, 29);
      this.barDockControlRight.Size = new System.Drawing.Size(0, 321);
      // 
      // bar1
      // 
      this.bar1.BarName = "Tools";
      this.bar1.DockCol = 0;
      this.bar1.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
      this.bar1.Text = "Tools";
      // 
      // LinksCardView
      // 
      this.AllowDrop = true;
      this.Appearance.BackColor = System.Drawing.SystemColors.Control;
      this.Appearance.Options.UseBackColor = true;
      this.Controls.Add(this.linkGridTree);
      this.Controls.Add(this.collapsibleSplitter1);
      this.Controls.Add(this.ixsafenNavigator1);
      this.Controls.Add(this.barDockControlLeft);
      this.Controls.Add(this.barDockControlRight);
      this.Controls.Add(this.barDockControlBottom);
      this.Controls.Add(this.barDockControlTop);
      this.Name = "LinksCardView";
      this.Size = new System.Drawing.Size(644, 350);
      ((System.ComponentModel.ISupportInitialize)(this.ixsafenNavigator1)).EndInit();
      this.ixsafenNavigator1.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.linkGridTree)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.barManager1)).EndInit();
      this.ResumeLayout(false);

    }
  }
}
