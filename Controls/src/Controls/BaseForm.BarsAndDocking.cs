using System;
using System.Drawing;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Docking2010;
using Calculation.Interfaces;

namespace Calculation.Controls
{
    /// <summary>
    /// The main window part of BaseForm: the bar manager holds the main menu, the tool bars and
    /// the status bar, the commands live in commandHelper, tool windows dock through the dock and
    /// document managers.
    /// </summary>
    public partial class BaseForm : ICommandManager, IDockWrapper
    {
        public BarManager barManager;
        public Bar mainMenu;
        public Bar statusStrip;
        public PopupMenu contextMenu;
        public CommandHelper commandHelper;
        public IxsafenDockManager dockManager;
        public DocumentManager documentManager;

        partial void InitBars()
        {
            this.barManager = new BarManager();
            this.barManager.BeginInit();
            this.mainMenu = new Bar(this.barManager, "MainMenu");
            this.mainMenu.Text = "Главное меню";
            this.barManager.MainMenu = this.mainMenu;
            this.statusStrip = new Bar(this.barManager, "StatusBar");
            this.statusStrip.Text = "Строка состояния";
            this.statusStrip.DockStyle = BarDockStyle.Bottom;
            this.barManager.StatusBar = this.statusStrip;
            this.barManager.Form = this;
            this.barManager.EndInit();
            this.contextMenu = new PopupMenu(this.barManager);
            this.commandHelper = new CommandHelper(this, this.mainMenu, this.contextMenu, this.barManager);

            this.documentManager = new DocumentManager();
            this.documentManager.ContainerControl = this.panel1;
            this.dockManager = new IxsafenDockManager(this);
            this.dockManager.DocumentManager = this.documentManager;
            this.dockManager.DockWrapper = this;
        }

        public Command AddCommand(string name, string text, Image image, bool addMainMenu, BarItem parentMenuItem, bool addContextMenu, BarItem parentContextMenuItem, bool addToToolbar, Bar bar, ICommandManager manager)
        {
            return commandHelper.AddCommand(name, text, image, addMainMenu, parentMenuItem, addContextMenu, parentContextMenuItem, addToToolbar, bar, manager);
        }

        public Command AddCommand(string name, string text, Image image, bool beginGroup, bool addMainMenu, BarItem parentMenuItem, bool addContextMenu, BarItem parentContextMenuItem, bool addToToolbar, Bar bar, ICommandManager manager)
        {
            return commandHelper.AddCommand(name, text, image, beginGroup, addMainMenu, parentMenuItem, addContextMenu, parentContextMenuItem, addToToolbar, bar, manager);
        }

        public Command AddCommand(string name, string text, Image image, bool beginGroup, bool addMainMenu, string beforeMenuItem, BarItem parentMenuItem, bool addContextMenu, string beforeContextMenuItem, BarItem parentContextMenuItem, bool addToToolbar, string beforeToolbarItem, Bar bar, ICommandManager manager)
        {
            return commandHelper.AddCommand(name, text, image, beginGroup, addMainMenu, beforeMenuItem, parentMenuItem, addContextMenu, beforeContextMenuItem, parentContextMenuItem, addToToolbar, beforeToolbarItem, bar, manager);
        }

        public Command AddCommand(string name, string text, Image image, bool beginGroup, bool addMainMenu, string beforeMenuItem, BarItem parentMenuItem, bool addContextMenu, string beforeContextMenuItem, BarItem parentContextMenuItem, bool addToToolbar, string beforeToolbarItem, Type toolBarItemType, Bar bar, ICommandManager manager)
        {
            return commandHelper.AddCommand(name, text, image, beginGroup, addMainMenu, beforeMenuItem, parentMenuItem, addContextMenu, beforeContextMenuItem, parentContextMenuItem, addToToolbar, beforeToolbarItem, toolBarItemType, bar, manager);
        }

        public Command FindCommand(string name)
        {
            return commandHelper.FindCommand(name);
        }

        /// <summary>
        /// Добавление панели инструментов; location gives the dock column (X) and row (Y)
        /// </summary>
        public Bar AddToolStrip(string name, string text, Point location)
        {
            Bar bar = FindToolStrip(name);
            if (bar != null) return bar;
            bar = new Bar();
            bar.BarName = name;
            bar.Text = text;
            bar.DockCol = location.X;
            bar.DockRow = location.Y;
            bar.DockStyle = BarDockStyle.Top;
            barManager.Bars.Add(bar);
            return bar;
        }

        public Bar FindToolStrip(string name)
        {
            foreach (Bar bar in barManager.Bars)
                if (bar.BarName == name) return bar;
            return null;
        }

        public Image LoadImage(string image)
        {
            return ImageLoader.LoadImage(image);
        }

        /// <summary>
        /// Показ окна в доке формы
        /// </summary>
        public DevExpress.XtraBars.Docking.DockPanel AddDockControl(IxsafenToolWindow window, DockState state)
        {
            return window.Show(dockManager, documentManager, null, state);
        }

        /// <summary>
        /// Элемент строки состояния с именем name; создаётся при первом обращении
        /// </summary>
        public IxsafenToolStripItem SetStatus(string name, string text, Image image, object item)
        {
            IxsafenToolStripItem status = null;
            foreach (BarItemLink link in statusStrip.ItemLinks)
                if (link.Item.Name == name) status = link.Item as IxsafenToolStripItem;
            if (status == null)
            {
                status = new IxsafenToolStripItem(text, item);
                status.Name = name;
                barManager.Items.Add(status);
                statusStrip.AddItem(status);
            }
            status.Item = item;
            if (item == null) status.Caption = text;
            status.Glyph = image;
            return status;
        }

        public void UpdateStatus()
        {
            commandHelper.UpdateStatus();
        }

        public void UpdateStatus(Command[] commands)
        {
            CommandList list = new CommandList();
            foreach (Command com in commands) list.AddCommand(com);
            commandHelper.UpdateStatus(list);
        }

        public void UpdateStatus(CommandList commands)
        {
            commandHelper.UpdateStatus(commands);
        }

        /// <summary>
        /// Обновление состояния системных команд (копировать, вставить...) after the focus moved
        /// </summary>
        public void UpdateSystemStatus()
        {
            commandHelper.UpdateStatus();
        }

        public virtual bool CanShowInContextMenu(ICommand sender)
        {
            return false;
        }

        public virtual bool Execute(ICommand sender)
        {
            return false;
        }

        public virtual bool Status(ICommand sender)
        {
            return false;
        }

        /// <summary>
        /// Called for every dock panel restored from a saved layout; one whose window could not be
        /// created is dropped.
        /// </summary>
        public virtual void Deserialize(IxsafenDockPanel panel)
        {
            if (panel.IxsafenToolWindow == null)
                dockManager.RemovePanel(panel);
        }
    }
}
