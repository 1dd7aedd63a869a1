/*
 * Hosts a control inside a DevExpress dock panel, either docked at an edge or shown as a tabbed
 * document, and lets it act as the command manager for commands it registers through its owning
 * form. Show asks the dock manager for a panel, puts this control in it, and in the document state
 * subscribes to document activation so the window can take over its commands when its tab becomes
 * active. Each setter for text, tooltip, image, close button and dockable areas calls
 * InitDockPanel again, so these can be set before or after the panel exists. OnClosed1 and Close
 * remove the activation handler. The context menu is rebuilt each time it pops up, from the
 * window's commands and the form's commands.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.ComponentModel;
using Calculation.Interfaces;
using Calculation.Database;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraBars.Docking2010.Views;
using DevExpress.XtraBars.Docking2010.Views.Tabbed;
using DevExpress.XtraBars.Docking2010;

namespace Calculation.Controls
{
	public partial class IxsafenToolWindow : UserControl, ICommandManager
	{

		/// <summary>
		/// Owning form, used to create commands, load images and update command status. It stays
		/// null when the parameterless constructor is used, and OnActivate checks for that.
		/// </summary>
		protected BaseForm form;




		/// <summary>
		/// Assigned by Show; until then InitDockPanel does nothing, and Close, Activate and
		/// IsDockStateAutoHide cannot be used.
		/// </summary>
		private IxsafenDockPanel dockPanel;
		/// <summary>
		/// Set only when Show is called with DockState.Document; otherwise null, which
		/// InitDockPanel, Close and OnClosed1 check before using it.
		/// </summary>
		private DevExpress.XtraBars.Docking2010.Views.Tabbed.Document document;
		private string toolTipText;
		private string tabText;
		private Image image;
		private bool showCloseButton = true;
		private DockAreas dockableAreas = DockAreas.All;
		private DevExpress.XtraBars.BarDockControl barDockControlTop;
		private DevExpress.XtraBars.BarDockControl barDockControlBottom;
		private DevExpress.XtraBars.BarDockControl barDockControlLeft;
		private DevExpress.XtraBars.BarDockControl barDockControlRight;
		private DevExpress.XtraBars.BarManager barManager;
		private DevExpress.XtraBars.Bar bar1;
		private DevExpress.XtraBars.BarDockControl barDockControl1;
		private DevExpress.XtraBars.BarDockControl barDockControl2;
		private DevExpress.XtraBars.BarDockControl barDockControl3;
		private DevExpress.XtraBars.BarDockControl barDockControl4;
		private DevExpress.XtraBars.PopupMenu popupMenu;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Commands created through the AddCommand overloads; OnActivate points each of them at
		/// this window.
		/// </summary>
		protected CommandList commands = new CommandList();
		protected Part part;

		public IxsafenToolWindow(BaseForm form)
		{
			this.form = form;
			this.InitializeComponent();
		}

		/// <summary>
		/// Serialized form of GetBuilder; any exception while building gives an empty string. With
		/// the base builder the result is the full type name followed by "~".
		/// </summary>
		internal string PersistString
		{
			get
			{
				try
				{
					return this.GetBuilder().GetString();
				}
				catch
				{
					return "";
				}
			}
		}
		public IxsafenDockPanel DockPanel
		{
			get
			{
				return this.dockPanel;
			}
			// Assigning the panel applies the current appearance and docking settings to it right
			// away.
			set
			{
				this.dockPanel = value;
				this.InitDockPanel();
			}
		}
		public DevExpress.XtraBars.Docking2010.Views.Tabbed.Document Document
		{
			get
			{
				return this.document;
			}
			set
			{
				this.document = value;
			}
		}
		private void InitDockPanel()
		{
			if (this.DockPanel != null)
			{
				// With DockAreas.None the panel's allow flags are left as they are. Otherwise fill
				// docking is allowed only when Document is not among the areas, and floating is
				// always turned off.
				if (this.dockableAreas != DockAreas.None)
				{
					this.DockPanel.Options.AllowDockFill = !this.dockableAreas.HasFlag(DockAreas.Document);
					this.DockPanel.Options.AllowDockAsTabbedDocument = this.dockableAreas.HasFlag(DockAreas.Document);
					this.DockPanel.Options.AllowDockBottom = this.dockableAreas.HasFlag(DockAreas.DockBottom);
					this.DockPanel.Options.AllowDockLeft = this.dockableAreas.HasFlag(DockAreas.DockLeft);
					this.DockPanel.Options.AllowDockRight = this.dockableAreas.HasFlag(DockAreas.DockRight);
					this.DockPanel.Options.AllowDockTop = this.dockableAreas.HasFlag(DockAreas.DockTop);
					this.DockPanel.Options.AllowFloating = false;

				}
				this.DockPanel.Options.ShowCloseButton = this.ShowCloseButton;
				this.DockPanel.Image = image;
				this.DockPanel.TabText = this.Text;

				// Long titles are shortened for the panel caption only: a 50-character text
				// becomes its first 20 characters, "...", and its last 20, which is 43 characters.
				// TabText and the hint keep the full text.
				var shortText = this.Text;
				if (shortText != null && shortText.Length > 40)
				{
					shortText = shortText.Substring(0, 20) + "..." + shortText.Substring(shortText.Length - 20, 20);
				}
				this.DockPanel.Text = shortText;


				// The tooltip falls back to Text only when ToolTipText is null; an empty
				// ToolTipText still replaces it.
				var pHint = this.Text;
				if (this.ToolTipText!=null) pHint = this.ToolTipText;
				this.DockPanel.Hint =pHint;
				// Tooltip, image and pin settings reach the tab only once Document is set, which
				// is why Show calls this method again at the end.
				if (this.Document != null)
				{
					this.Document.Tooltip = pHint;
					this.Document.Image = this.Image;
					if (this.Document.Properties != null)
					{
						this.Document.Properties.AllowPin = DevExpress.Utils.DefaultBoolean.True;
						this.Document.Properties.ShowPinButton = DevExpress.Utils.DefaultBoolean.True;
					}
				}

			}

		}
		public override string Text
		{
			get
			{
				return base.Text;
			}
			set
			{
				base.Text = value;
				this.InitDockPanel();

			}
		}

		/// <summary>
		/// The subclass hook runs first, while the document and its manager are still reachable.
		/// The handler is removed before Dispose. A new delegate instance still removes the earlier
		/// one because delegates compare equal by target and method.
		/// </summary>
		internal void OnClosed1(EventArgs e)
		{
			this.OnClosed(e);
			if (this.Document != null && this.Document.Manager!=null) this.Document.Manager.DocumentActivate -= new DocumentEventHandler(DocumentManager_DocumentActivate);
			this.Dispose();
		}


		/// <summary>
		/// Lets code in this assembly raise the protected closing hook. Derived windows receive the
		/// same CancelEventArgs.
		/// </summary>
		internal void OnClosing1(CancelEventArgs e)
		{
			this.OnClosing(e);
		}
		/// <summary>
		/// Lets code in this assembly raise the protected activation hook.
		/// </summary>
		internal void OnActivate1()
		{
			this.OnActivate();
		}

		protected virtual void OnClosed(EventArgs e)
		{

		}
		protected virtual void OnClosing(CancelEventArgs e)
		{


		}
		/// <summary>
		/// The commands the window shares with the other windows of its type are run by the active one.
		/// </summary>
		protected virtual void OnActivate()
		{
			foreach (Command command in WindowCommands.ToArray())
				command.Manager = this;
			// The form is null when the window was built with the parameterless constructor, so
			// the status update is skipped then.
			if (form != null)
				form.UpdateStatus(WindowCommands);
		}

		/// <summary>
		/// Requires Show to have assigned DockPanel, otherwise the first line throws. It also drops
		/// the activation subscription made for document windows.
		/// </summary>
		public void Close()
		{
			this.DockPanel.Close();
			if (this.Document != null && this.Document.Manager!=null) this.Document.Manager.DocumentActivate -= new DocumentEventHandler(DocumentManager_DocumentActivate);
		}
		public bool ShowCloseButton
		{
			get
			{
				return showCloseButton;
			}
			set
			{
				// Like the other appearance and docking setters, this stores the value and
				// reapplies all settings to the panel and tab.
				showCloseButton = value;
				this.InitDockPanel();


			}
		}
		public string ToolTipText
		{
			get
			{
				return this.toolTipText;
			}
			set
			{
				this.toolTipText = value;
				this.InitDockPanel();
			}
		}
		public string TabText
		{
			get
			{
				return this.tabText;
			}
			set
			{
				this.tabText = value;
				this.InitDockPanel();
			}
		}
		public Image Image
		{
			get
			{
				return this.image;
			}
			set
			{
				this.image = value;
				this.InitDockPanel();

			}
		}
		/// <summary>
		/// Passes the runtime type, so for a derived window the image is looked up with that
		/// derived type rather than this base class.
		/// </summary>
		public Image LoadImage(String name)
		{
			return global::Service.ImageHelper.LoadImage(GetType(), name);
		}

		/// <summary>
		/// Leaves form null, so methods that create commands or build the context menu through the
		/// form cannot be used on such an instance.
		/// </summary>
		public IxsafenToolWindow()
		{
			this.InitializeComponent();
		}

		public DockAreas DockableAreas
		{
			get
			{
				return this.dockableAreas;
			}
			set
			{
				this.dockableAreas = value;
				this.InitDockPanel();

			}
		}

		/// <summary>
		/// Only changes the control's own visibility; the dock panel is not shown by this.
		/// </summary>
		public void ShowWindow()
		{
			this.Show();

		}
		public DockPanel Show(DevExpress.XtraBars.Docking.DockManager dockManager,DocumentManager documentManager, DockPanel parentPanel, DockState state)
		{
			// Visible and Fill are the defaults, which Unknown, Float and Hidden keep. For
			// example, DockLeftAutoHide gives a Left panel in AutoHide, and DockLeft gives a Left
			// panel that stays Visible.
			DockVisibility dockVisibility = DockVisibility.Visible;
			DockingStyle dockingStyle = DockingStyle.Fill;
			switch (state)
			{
				case DockState.Unknown:
					break;
				case DockState.Float:
					break;
				case DockState.DockTopAutoHide:
					dockVisibility = DockVisibility.AutoHide;
					dockingStyle = DockingStyle.Top;
					break;
				case DockState.DockLeftAutoHide:
					dockVisibility = DockVisibility.AutoHide;
					dockingStyle = DockingStyle.Left;
					break;
				case DockState.DockBottomAutoHide:
					dockVisibility = DockVisibility.AutoHide;
					dockingStyle = DockingStyle.Bottom;
					break;
				case DockState.DockRightAutoHide:
					dockVisibility = DockVisibility.AutoHide;
					dockingStyle = DockingStyle.Right;
					break;
				case DockState.Document:
					// A document is created as a floating panel first and then turned into an MDI
					// document further down.
					dockingStyle = DockingStyle.Float;
					 
					break;
				case DockState.DockTop:
					dockingStyle = DockingStyle.Top;
					break;
				case DockState.DockLeft:
					dockingStyle = DockingStyle.Left;
					break;
				case DockState.DockBottom:
					dockingStyle = DockingStyle.Bottom;
					break;
				case DockState.DockRight:
					dockingStyle = DockingStyle.Right;
					break;
				case DockState.Hidden:
					break;
			}

			// The cast assumes the dock manager creates IxsafenDockPanel instances; any other panel
			// type makes the following dereference throw.
			var res = dockManager.AddPanel(dockingStyle);
 
			(res as IxsafenDockPanel).IxsafenToolWindow = this;
			res.Visibility = dockVisibility;
			// The control fills the panel, and the panel takes the control's current size before
			// the control is added to it.
			this.Dock = DockStyle.Fill;
			this.DockPanel = res as IxsafenDockPanel;
			
			this.DockPanel.Size = this.Size;
			res.Controls.Add(this);

			// Setting DockableAreas here runs InitDockPanel before Document is known. The final
			// InitDockPanel call then applies the tooltip, image and pin options to the new tab.
			if (state == DockState.Document)
			{
				this.DockableAreas = DockAreas.Document;
				res.DockAsMdiDocument(true);
				this.Document = documentManager.GetDocument(res) as DevExpress.XtraBars.Docking2010.Views.Tabbed.Document;
				this.Document.Manager.DocumentActivate+= new DocumentEventHandler(DocumentManager_DocumentActivate);
			}

			this.InitDockPanel();

			return res;
		}

		/// <summary>
		/// Fires for every document in the manager, so it locates the hosted tool window from the
		/// event's panel and acts only when it is this instance.
		/// </summary>
		private void DocumentManager_DocumentActivate(object sender, DocumentEventArgs e)
		{
			// The panel's first child is either this window itself or a container that holds it as
			// its own first child; both layouts are checked.
			var dp = e.Document.Control as DockPanel;
			if (dp!=null && dp.Controls.Count > 0)
			{
				var tw = dp.Controls[0] as IxsafenToolWindow;
				if (tw == null) if (dp.Controls[0] is ControlContainer && (dp.Controls[0] as ControlContainer).Controls.Count > 0) tw = (dp.Controls[0] as ControlContainer).Controls[0] as IxsafenToolWindow;
				if (tw != null && tw == this)
				{
					tw.OnActivate();
				}
			}
		}

		public void HideWindow()
		{
			this.Hide();

		}
		/// <summary>
		/// Only switches between AutoHide and Visible; a hidden panel is left unchanged.
		/// </summary>
		public void ToggleAutoHideState()
		{
			if (this.DockPanel != null)
			{
				if (this.DockPanel.Visibility == DockVisibility.AutoHide)
				{
					this.DockPanel.Visibility = DockVisibility.Visible;
				}
				else
				{
					if (this.DockPanel.Visibility == DockVisibility.Visible)
					{
						this.DockPanel.Visibility = DockVisibility.AutoHide;
					}
				}
			}
		}
		/// <summary>
		/// Document windows are activated through ServiceManager; any other window just shows its
		/// panel, which must already be assigned.
		/// </summary>
		public void Activate()
		{
			if (this.DockableAreas == DockAreas.Document)
			{
				ServiceManager.Instance.ActivateDocument(this);
				return;
			}
		   this.DockPanel.Show();

		}
		/// <summary>
		/// The base class cannot restore itself; a derived window that is restored from a persist
		/// string must override this.
		/// </summary>
		public virtual void LoadConfiguration(PersistStringBuilder builder)
		{
			throw new Exception("Восстановление не поддерживается");
		}
		public bool IsDockStateAutoHide()
		{
			return this.DockPanel.Visibility == DockVisibility.AutoHide;
		}

		/// <summary>
		/// The base builder records only the full runtime type name. Derived windows can add
		/// properties, which then appear after the "~" in PersistString.
		/// </summary>
		protected virtual PersistStringBuilder GetBuilder()
		{
			var res = new PersistStringBuilder();
			res.Type = GetType().FullName;
			return res;
		}

		public BarManager BarManager
		{
			get
			{
				return this.barManager;
				
			}
			set { this.barManager = value;
			}
		}

		public DevExpress.XtraBars.PopupMenu PopupMenu
		{
			get
			{
				return this.popupMenu;

			}
			set
			{
				this.popupMenu = value;
			}
		}


		public virtual CommandList WindowCommands
		{
			get
			{
				return commands;
			}
		}
		/// <summary>
		/// By default the application-level list is the same object as WindowCommands.
		/// </summary>
		public virtual CommandList AppCommands
		{
			get
			{
				return this.WindowCommands;
			}
		}

		/// <summary>
		/// Every overload creates the command through the owning form and then records it in
		/// commands, so OnActivate and FillContextMenu include it. Overloads that take an image
		/// name load it through the form, and those without beginGroup pass false.
		/// </summary>
		public Command AddCommand(string name, string text, string image, bool addMainMenu, BarItem parentMenuItem, bool addContextMenu, BarItem parentContextMenuItem, bool addToToolbar, DevExpress.XtraBars.Bar bar, ICommandManager manager)
		{
			var res = this.form.AddCommand(name, text, form.LoadImage(image), false, addMainMenu, parentMenuItem, addContextMenu, parentContextMenuItem, addToToolbar, bar, manager);
			this.commands.AddCommand(res);
			return res;
		}
		public Command AddCommand1(string name, string text, Image image, bool beginGroup, bool addMainMenu, string beforeMenuItem, BarItem parentMenuItem, bool addContextMenu, string beforeContextMenuItem, BarItem parentContextMenuItem, bool addToToolbar, string beforeToolbarItem, DevExpress.XtraBars.Bar bar, ICommandManager manager)
		{
			var res = this.form.AddCommand(name, text, image, beginGroup, addMainMenu, beforeMenuItem, parentMenuItem, addContextMenu, beforeContextMenuItem, parentContextMenuItem, addToToolbar, beforeToolbarItem, bar, manager);
			this.commands.AddCommand(res);
			return res;
		}
		
		public Command AddCommand1(string name, string text, Image image, bool beginGroup, bool addMainMenu, string beforeMenuItem, BarItem parentMenuItem, bool addContextMenu, string beforeContextMenuItem, BarItem parentContextMenuItem, bool addToToolbar, string beforeToolbarItem, Type toolBarItemType, DevExpress.XtraBars.Bar bar, ICommandManager manager)
		{
			var res = this.form.AddCommand(name, text, image, beginGroup, addMainMenu, beforeMenuItem, parentMenuItem, addContextMenu, beforeContextMenuItem, parentContextMenuItem, addToToolbar, beforeToolbarItem, toolBarItemType, bar, manager);
			this.commands.AddCommand(res);
			return res;
		}
		
		public Command AddCommand1(string name, string text, Image image, bool addMainMenu, BarItem parentMenuItem, bool addContextMenu, BarItem parentContextMenuItem, bool addToToolbar, DevExpress.XtraBars.Bar bar, ICommandManager manager)
		{
			var res = this.form.AddCommand(name, text, image, false, addMainMenu, parentMenuItem, addContextMenu, parentContextMenuItem, addToToolbar, bar, manager);
			this.commands.AddCommand(res);
			return res;
		}
		public Command AddCommand(string name, string text, string image, bool beginGroup, bool addMainMenu, BarItem parentMenuItem, bool addContextMenu, BarItem parentContextMenuItem, bool addToToolbar, DevExpress.XtraBars.Bar bar, ICommandManager manager)
		{
			var res = this.form.AddCommand(name, text, form.LoadImage(image), beginGroup, addMainMenu, parentMenuItem, addContextMenu, parentContextMenuItem, addToToolbar, bar, manager);
			this.commands.AddCommand(res);
			return res;
		}
		public Command AddCommand1(string name, string text, Image image, bool beginGroup, bool addMainMenu, BarItem parentMenuItem, bool addContextMenu, BarItem parentContextMenuItem, bool addToToolbar, DevExpress.XtraBars.Bar bar, ICommandManager manager)
		{
			var res = this.form.AddCommand(name, text, image, beginGroup, addMainMenu, parentMenuItem, addContextMenu, parentContextMenuItem, addToToolbar, bar, manager);
			this.commands.AddCommand(res);
			return res;
		}
		
		/// <summary>
		/// The base window handles no command and reports false for status; derived windows
		/// override both.
		/// </summary>
		public virtual Boolean Execute(ICommand sender)
		{
			return false;
		}
		public virtual Boolean Status(ICommand sender)
		{
			return false;
		}
		public virtual void CreateCommands()
		{
		}

		/// <summary>
		/// True if a child holds focus, the control itself is focused, or ServiceManager reports it
		/// as the active window or the active document window.
		/// </summary>
		public bool IsActive()
		{
			return ((this.ActiveControl != null) || this.Focused || (ServiceManager.Instance.ActiveWindow == this))||(ServiceManager.Instance.ActiveDocumentWindow == this);
		}
		public virtual Part Part
		{
			get
			{
				return this.part;
			}
			set
			{
				this.part = value;
				
			}
		}
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
			this.barManager = new DevExpress.XtraBars.BarManager(this.components);
			this.bar1 = new DevExpress.XtraBars.Bar();
			this.barDockControl1 = new DevExpress.XtraBars.BarDockControl();
			this.barDockControl2 = new DevExpress.XtraBars.BarDockControl();
			this.barDockControl3 = new DevExpress.XtraBars.BarDockControl();
			this.barDockControl4 = new DevExpress.XtraBars.BarDockControl();
			this.popupMenu = new DevExpress.XtraBars.PopupMenu(this.components);
  
			((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.popupMenu)).BeginInit();
			this.SuspendLayout();
			// 
			// barDockControlTop
			// 
			this.barDockControlTop.CausesValidation = false;
			this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
			this.barDockControlTop.Location = new System.Drawing.Point(0, 29);
			this.barDockControlTop.Size = new System.Drawing.Size(292, 0);
			// 
			// barDockControlBottom
			// 
			this.barDockControlBottom.CausesValidation = false;
			this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.barDockControlBottom.Location = new System.Drawing.Point(0, 266);
			this.barDockControlBottom.Size = new System.Drawing.Size(292, 0);
			// 
			// barDockControlLeft
			// 
			this.barDockControlLeft.CausesValidation = false;
			this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
			this.barDockControlLeft.Location = new System.Drawing.Point(0, 29);
			this.barDockControlLeft.Size = new System.Drawing.Size(0, 237);
			// 
			// barDockControlRight
			// 
			this.barDockControlRight.CausesValidation = false;
			this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
			this.barDockControlRight.Location = new System.Drawing.Point(292, 29);
			this.barDockControlRight.Size = new System.Drawing.Size(0, 237);
			// 
			// barManager
			// 
			this.barManager.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
            this.bar1});
			this.barManager.DockControls.Add(this.barDockControl1);
			this.barManager.DockControls.Add(this.barDockControl2);
			this.barManager.DockControls.Add(this.barDockControl3);
			this.barManager.DockControls.Add(this.barDockControl4);
			this.barManager.Form = this;
			this.barManager.MaxItemId = 0;
			// 
			// bar1
			// 
			this.bar1.BarName = "Tools";
			this.bar1.DockCol = 0;
			this.bar1.DockRow = 0;
			this.bar1.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
			this.bar1.OptionsBar.AllowQuickCustomization = false;
			this.bar1.OptionsBar.DisableCustomization = true;
			this.bar1.OptionsBar.DrawDragBorder = false;
			this.bar1.OptionsBar.UseWholeRow = true;
			this.bar1.Text = "Tools";
			this.bar1.Visible = false;
			// 
			// barDockControl1
			// 
			this.barDockControl1.CausesValidation = false;
			this.barDockControl1.Dock = System.Windows.Forms.DockStyle.Top;
			this.barDockControl1.Location = new System.Drawing.Point(0, 0);
			this.barDockControl1.Size = new System.Drawing.Size(292, 29);
			// 
			// barDockControl2
			// 
			this.barDockControl2.CausesValidation = false;
			this.barDockControl2.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.barDockControl2.Location = new System.Drawing.Point(0, 266);
			this.barDockControl2.Size = new System.Drawing.Size(292, 0);
			// 
			// barDockControl3
			// 
			this.barDockControl3.CausesValidation = false;
			this.barDockControl3.Dock = System.Windows.Forms.DockStyle.Left;
			this.barDockControl3.Location = new System.Drawing.Point(0, 29);
			this.barDockControl3.Size = new System.Drawing.Size(0, 237);
			// 
			// barDockControl4
			// 
			this.barDockControl4.CausesValidation = false;
			this.barDockControl4.Dock = System.Windows.Forms.DockStyle.Right;
			this.barDockControl4.Location = new System.Drawing.Point(292, 29);
			this.barDockControl4.Size = new System.Drawing.Size(0, 237);
			// 
			// popupMenu
			// 
			this.popupMenu.Manager = this.barManager;
			this.popupMenu.Name = "popupMenu";
            this.popupMenu.BeforePopup += popupMenu_BeforePopup;
			// 
			// IxsafenToolWindow
			// 


			this.ClientSize = new System.Drawing.Size(292, 266);
			this.Controls.Add(this.barDockControlLeft);
			this.Controls.Add(this.barDockControlRight);
			this.Controls.Add(this.barDockControlBottom);
			this.Controls.Add(this.barDockControlTop);
			this.Controls.Add(this.barDockControl3);
			this.Controls.Add(this.barDockControl4);
			this.Controls.Add(this.barDockControl2);
			this.Controls.Add(this.barDockControl1);
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.Name = "IxsafenToolWindow";
			this.barManager.SetPopupContextMenu(this, this.popupMenu);
			((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.popupMenu)).EndInit();
			this.ResumeLayout(false);

		}

		private void contextMenuStrip_Opened(object sender, EventArgs e)
		{
			 
		}
        /// <summary>
        /// The base answer is false; FillContextMenu also asks the form and the command's own
        /// manager.
        /// </summary>
        public virtual bool CanShowInContextMenu(ICommand sender)
        {
            return false;
        }


        /// <summary>
        /// A derived window can set e.Cancel in OnBeforePopupMenu; the menu is then not refilled.
        /// </summary>
        private void popupMenu_BeforePopup(object sender, System.ComponentModel.CancelEventArgs e)
        {
            OnBeforePopupMenu(e);
            if (!e.Cancel)
            {
                FillContextMenu(popupMenu);
            }
        }


        protected virtual void OnBeforePopupMenu(CancelEventArgs e)
        {

        }


        /// <summary>
        /// Statuses are updated first so that the Visible and Enabled checks below use current
        /// values.
        /// </summary>
        virtual public void FillContextMenu(PopupMenu menu)
        {
            menu.ItemLinks.Clear();
            List<Command> lst = new List<Command>();
            List<DevExpress.XtraBars.BarItem> links = new List<BarItem>();
            lst.AddRange(this.WindowCommands.ToArray());
            lst.AddRange(this.form.commandHelper.Commands.ToArray());
            this.form.UpdateStatus(lst.ToArray());

            // Only top-level items are taken; items with a parent context item are skipped. An
            // item already collected is not added twice. An exception from one command skips only
            // that command.
            for (int i = 0; i < lst.Count; i++)
            {
                try
                {
                    BarItem mi = lst[i].GetContextMenuButton();
                    if (mi == null) continue;
                    bool hasParent = lst[i].HasParentContextItem;
                    if (!hasParent)
                    {
                        if (!links.Contains(mi))
                        {
                            // A command is shown if this window, the form or the command's own
                            // manager allows it, and it is also visible and enabled.
                            if ((this.CanShowInContextMenu(lst[i]) || this.form.CanShowInContextMenu(lst[i])) && lst[i].Visible && lst[i].Enabled)
                            {
                                links.Add(mi);
                            }
                            else
                            {
                                if (lst[i].Manager != null && lst[i].Manager.CanShowInContextMenu(lst[i]) && lst[i].Visible && lst[i].Enabled)
                                {
                                    links.Add(mi);
                                }
                           }

                        }

                    }
                }
                catch
                {
                    
                }
            }
            foreach (var l in links)
            {
                // Submenus with no links are left out. A Command in the item's Tag decides whether
                // a group separator comes before the item.
                if ((l is BarSubItem) && (l as BarSubItem).ItemLinks.Count == 0)
                {

                }
                else {
                    var cmd = l.Tag as Command;
                    if (cmd != null)
                    {
                        menu.ItemLinks.Add(l,cmd.BeginGroup);
                    }
                    else
                    {
                        menu.ItemLinks.Add(l);
                    }

                }

            }

        }

 
	}
}
