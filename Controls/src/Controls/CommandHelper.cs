/*
 * Builds and keeps the bar items for a set of commands on a DevExpress BarManager. AddCommand
 * creates a command and three bar items for it, then places them in the main menu bar, the popup
 * context menu and a toolbar as requested. An item can go before another command's item or under a
 * parent item that is turned into a submenu. Each command's Clicked event is routed to
 * ToolStripMenuItem_Click, which refreshes status through the shared ICommandManager and executes
 * the command when it is enabled and not hidden by the commands options. UpdateStatus and
 * FillContextMenu refresh command state and rebuild the context menu's top-level entries; item ids
 * come from a static counter shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;


using DevExpress.XtraBars;
using Calculation.Interfaces;
using Calculation.Controls;
using DevExpress.XtraLayout;
using System.Drawing.Imaging;

namespace Calculation.Controls
{
    public class CommandHelper
    {
        /// <summary>
        /// Win32 GetFocus returns the handle of the window that has focus in the calling thread's
        /// message queue, or zero.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        internal static extern IntPtr GetFocus();

        /// <summary>
        /// Every command created or adopted by this helper; FindCommand searches it.
        /// </summary>
        CommandList commands = new CommandList();

        public Bar menu;
        public BarManager barManager;
        public PopupMenu contextMenu;

        ICommandManager commandManager;

        /// <summary>
        /// Maps the focused native window to a WinForms Control. Returns null when nothing has
        /// focus or when the handle does not belong to a managed control.
        /// </summary>
        protected Control GetFocusControl()
        {
            Control ctl = null;
            IntPtr hCtl = GetFocus();
            if (hCtl != IntPtr.Zero) ctl = Control.FromHandle(hCtl);

            return ctl;
        }

        public CommandHelper(ICommandManager commandManager, Bar menu, PopupMenu contextMenu, BarManager barManager)
        {
            this.commandManager = commandManager;
            this.contextMenu = contextMenu;
            this.menu = menu;
            this.barManager = barManager;
            // Forces the manager to create its links before commands are inserted into the bars'
            // link collections.
            barManager.ForceLinkCreate();
            barManager.ShortcutItemClick += new ShortcutItemClickEventHandler(barManager_ShortcutItemClick);
        }

        void barManager_ShortcutItemClick(object sender, ShortcutItemClickEventArgs e)
        {
            // Every shortcut click the BarManager reports is cancelled here, so the manager does
            // not act on it.
            e.Cancel = true;
        }

        public CommandList Commands
        {
            get
            {
                return commands;
            }
        }

        public void UpdateStatus(CommandList coms = null)
        {
            // With no argument, all of this helper's commands are refreshed. Each command's own
            // manager updates its state first, then commands the options hide are forced
            // invisible. This method only ever sets Visible to false; making a command visible
            // again is left to Status.
            if (coms == null) coms = Commands;
            for (int i = 0;i<coms.Count;i++)
            {
                if (coms[i].Manager != null) coms[i].Manager.Status(coms[i]);
                if (Hidden(coms[i])) coms[i].Visible = false;
            }
        }

        // A command the options ("Видимые комманд") hide from the current user or his group.
        private static bool Hidden(Command com)
        {
            // False when no options instance exists, so every command counts as visible until
            // options are loaded.
            return Setting.CommandsOptions.Instance != null && !Setting.CommandsOptions.Instance.IsCommandVisible(com);
        }

        /// <summary>
        /// Создание элементлв контекстного меню
        /// </summary>
        public virtual void FillContextMenu(CommandList commands = null)
        {
            // Clears all current links, so the menu is rebuilt from scratch on each call.
            contextMenu.ItemLinks.Clear();
            List<Command> cmds = new List<Command>();
            List<BarItem> topItems = new List<BarItem>();
            // A null argument means all of this helper's commands. UpdateStatus receives the same
            // null and falls back the same way, so status is refreshed on exactly the commands
            // being listed.
            cmds.AddRange((commands ?? this.Commands).ToArray());
            UpdateStatus(commands);
            for (int i = 0; i < cmds.Count; i++)
            {
                // An exception while examining one command is swallowed and that command is left
                // out, so the remaining commands are still listed.
                try
                {
                    BarItem item = cmds[i].GetContextMenuButton();

                    // Commands placed under a parent submenu are reached through that submenu and
                    // are not added at top level.
                    bool isItemVisible = (cmds[i].HasParentContextItem == false);

                    if (isItemVisible == true)
                    {
                        //только если по рутовой опции в коммандманагера работаем дальше.
                        if (topItems.Contains(item) == false)
                        {
                            // A command is shown at top level if the helper's manager allows it,
                            // or otherwise if the command's own manager does. Either way it must
                            // also be Visible and Enabled, so disabled commands are left out
                            // rather than greyed.
                            if (commandManager.CanShowInContextMenu(cmds[i]) == true && cmds[i].Visible && cmds[i].Enabled)
                            { topItems.Add(item); }
                            else
                            {
                                if (cmds[i].Manager != null && cmds[i].Manager.CanShowInContextMenu(cmds[i]) == true && cmds[i].Visible && cmds[i].Enabled)
                                {
                                    //если рутовая опция не поддерживается откладываем решение на опшин менееджера
                                    topItems.Add(item);
                                }
                            }
                        }
                    }
                }
                catch { }
            }
            // Items are added in command order, with BeginGroup taken from the Command that
            // CreateButton stored in the item's Tag.
            foreach (BarItem item in topItems)
            {
                Command com = item.Tag as Command;
                if (com != null)
                    contextMenu.ItemLinks.Add(item, com.BeginGroup);
                else
                    contextMenu.ItemLinks.Add(item);
            }
        }

        /// <summary>
        /// Добавление команды
        /// </summary>
        public Command AddCommand(string name, string text, Image image, bool addMainMenu, BarItem parentMenuItem, bool addContextMenu, BarItem parentContextMenuItem, bool addToToolbar, Bar bar, ICommandManager manager)
        {
            // Delegates with beginGroup false.
            return AddCommand(name, text, image, false, addMainMenu, parentMenuItem, addContextMenu, parentContextMenuItem, addToToolbar, bar, manager);
        }
        /// <summary>
        /// Добавление готовой команды
        /// </summary>
        /// <param name="com">Команда</param>
        /// <returns>Добавленная команда</returns>
        public Command AddCommand(Command com)
        {
            // The handler is removed before it is added, so adopting the same command twice still
            // routes each click only once; the list itself gains a second entry.
            commands.AddCommand(com);            
            com.Clicked -= new EventHandler(ToolStripMenuItem_Click);
            com.Clicked += new EventHandler(ToolStripMenuItem_Click);
            return com;
        }
        public Command AddCommand(string name, string text, Image image, bool beginGroup, bool addMainMenu, BarItem parentMenuItem, bool addContextMenu, BarItem parentContextMenuItem, bool addToToolbar, Bar bar, ICommandManager manager)
        {
            // No before-item names are given, so every requested placement appends at the end.
            return AddCommand(name, text, image, beginGroup, addMainMenu, null, parentMenuItem, addContextMenu, null, parentContextMenuItem, addToToolbar, null, bar, manager);
        }
        /// <summary>
        /// Replaces a plain button with a BarSubItem that copies its name, glyph, caption, tag and
        /// id. The submenu takes the button's position in whichever collection under infos holds
        /// it. The type argument picks the command slot to re-register: 0 main menu, 1 toolbar, 2
        /// context menu. The button's Tag must be its Command, and for type 1 the command must not
        /// yet hold a toolbar item.
        /// </summary>
        public static BarSubItem ButoonItemToBarSubItem(BarManager manager,BarButtonItem item,BarItemLinkCollection infos, int type/*0  -main menu / 1 -toll bar / 2 -context menu*/)
        {
            if (item == null) return null;
            BarSubItem res = new BarSubItem();
            res.Name = item.Name;
            res.Glyph = item.Glyph;
            res.Caption = item.Caption;
            res.Tag = item.Tag;
            res.Id = item.Id;
            manager.Items.Add(res);
            BarItemLinkCollection info1 = FindLinksInfo(infos, item);
            BarItemLink link = null;
            if(infos!=null)
            {
                // The search reaches nested submenus. The button's index there is reused, so the
                // submenu takes exactly the button's place.
                BarItemLinkCollection links = FindLinksInfo(infos, item);
                int i1 = GetInfo(links, item);
                links.RemoveAt(i1);
                link = links.Insert(i1, res);
            }
            if (type == 0) (item.Tag as Command).AddMenuItem(res, link);
            if (type == 1) (item.Tag as Command).AddToolBarItem(res, link);
            if(type == 2) (item.Tag as Command).AddContextMenuItem(res, link);
            return res;
        }

        /// <summary>
        /// Depth-first search inside one link. If the link is a submenu, it returns the submenu's
        /// ItemLinks when a direct child has the item's name; otherwise it recurses into each child
        /// in order.
        /// </summary>
        private static BarItemLinkCollection FindLinksInfo(BarItemLink info0, BarItem item)
        {
            BarItemLinkCollection res = null;
            if (info0.Item is BarSubItem)
            {
                foreach (BarItemLink info in ((info0.Item as BarSubItem).ItemLinks))
                {
                    if (info.Item.Name == item.Name) res = (info0.Item as BarSubItem).ItemLinks;
                    if (res != null) return res;
                    res = FindLinksInfo(info, item);
                    if (res != null) return res;
                }
            }
            return res;
        }
        /// <summary>
        /// Depth-first over a top-level collection. Returns the collection itself when it directly
        /// contains an item with the same Name, otherwise the first nested submenu collection that
        /// does, or null. Matching is by Name, so two items sharing a name cannot be told apart.
        /// </summary>
        public static BarItemLinkCollection FindLinksInfo(BarItemLinkCollection infos, BarItem item)
        {
            BarItemLinkCollection res = null;
            foreach (BarItemLink info0 in infos)
            {
                if (info0.Item.Name == item.Name) res = infos;
                if (res != null) return res;
                res = FindLinksInfo(info0, item);
                if (res != null) return res; 
            }
            return res;
        }

        /// <summary>
        /// Index of the first link whose item has the same Name, or -1 when there is none.
        /// </summary>
        public static int GetInfo(BarItemLinkCollection infos, BarItem item)
        {
            int res = -1;
            for (int i = 0; i < infos.Count; i++)
            {
                if (infos[i].Item.Name == item.Name) return i;
            }
            return res;
        }
        /// <summary>
        /// Same match by Name as GetInfo, returning the link itself or null.
        /// </summary>
        public static BarItemLink GetInfo1(BarItemLinkCollection infos, BarItem item)
        {
            BarItemLink res = null;
            for (int i = 0; i < infos.Count; i++)
            {
                if (infos[i].Item.Name == item.Name) return infos[i];
            }
            return res;
        }

        /// <summary>
        /// Searches the persisted layout entries by item name. When it returns null, callers skip
        /// setting BeginGroup on the layout entry.
        /// </summary>
        public static LinkPersistInfo GetPersistInfo1(LinksInfo infos, BarItem item)
        {
            LinkPersistInfo res = null;
            for (int i = 0; i < infos.Count; i++)
            {
                if (infos[i].Item.Name == item.Name) return infos[i];
            }
            return res;
        }

        /// <summary>
        /// Creates an item of the given BarItem subtype through its parameterless constructor. It
        /// copies the caption, a 16-pixel copy of the icon and the name from the command. It stores
        /// the command in Tag, where FillContextMenu and ButoonItemToBarSubItem read it back, and
        /// registers the item with the manager under a fresh id.
        /// </summary>
        public BarItem CreateButton(Command com,Type itemType)
        {
            BarItem item = Activator.CreateInstance(itemType) as BarItem;
            item.Caption = com.Caption;
            item.Glyph = CreateImage(com.Image, 16);
            item.Name = com.CommandName;
            item.Tag = com;
            item.Id = GetId();
            barManager.Items.Add(item);
            return item;
        }
        /// <summary>
        /// Static, so ids are unique across every helper in the process; the post-increment hands
        /// out 0, 1, 2 and so on.
        /// </summary>
        static int idCounter = 0;
        private static int GetId()
        {
            return idCounter++;
        }
        /// <summary>
        /// Returns a new size-by-size bitmap with the image stretched to fill it, ignoring aspect
        /// ratio. For example, a 32x24 icon with size 16 is drawn into 16x16, scaling the width by
        /// 0.5 and the height by 2/3. A null image gives null.
        /// </summary>
        public static Bitmap CreateImage(Image image, int size)
        {
            if (image == null) return null;
            Bitmap res = new Bitmap(size, size);
            using (Graphics gfx = Graphics.FromImage(res))
            {
                gfx.SmoothingMode = SmoothingMode.AntiAlias;
                gfx.InterpolationMode = InterpolationMode.HighQualityBicubic;
                gfx.PixelOffsetMode = PixelOffsetMode.HighQuality;
                gfx.DrawImage(image, new Rectangle(0, 0, size, size));
            }
            return res;
        }
        /// <summary>
        /// Добавление команды
        /// </summary>
        /// <param name="name">Имя команды</param>
        /// <param name="text">Заголовок</param>
        /// <param name="image">Иконка</param>
        /// <param name="beginGroup">Группировать с предыдущими</param>
        /// <param name="addMainMenu">Нужно ли добавить в главное меню</param>
        /// <param name="parentMenuItem">Родительский пункт меню (null если он отсутвует)</param>
        /// <param name="addContextMenu">Нужно ли добавить в контестное меню</param>
        /// <param name="parentContextMenuItem">Родительский пункт энкстного меню (null если он отсутвует)</param>
        /// <param name="addToToolbar">Нужно ли добавить на панель инструментов</param>
        /// <param name="bar">Панель инструментов</param>
        /// <param name="manager">Владелец команды</param>
        /// <returns>Созданная команда</returns>
        public Command AddCommand(string name, string text, Image image, bool beginGroup, bool addMainMenu, string beforeMenuItem, BarItem parentMenuItem, bool addContextMenu, string beforeContextMenuItem, BarItem parentContextMenuItem, bool addToToolbar, string beforeToolbarItem, Bar bar, ICommandManager manager)
        {            
            return AddCommand(name, text, image, beginGroup, addMainMenu, beforeMenuItem, parentMenuItem, addContextMenu, beforeContextMenuItem, parentContextMenuItem, addToToolbar, beforeToolbarItem, typeof(BarButtonItem), bar, manager);
        }
        public Command AddCommand(string name, string text, Image image, bool beginGroup, bool addMainMenu, string beforeMenuItem, BarItem parentMenuItem, bool addContextMenu, string beforeContextMenuItem, BarItem parentContextMenuItem, bool addToToolbar, string beforeToolbarItem, Type toolBarItemType, Bar bar, ICommandManager manager)
        {            
            
            // A name that is already present returns the existing command after only switching its
            // manager; caption, image and placements stay unchanged. A manager of a different
            // class throws, but a null manager on either side is allowed.
            Command com = FindCommand(name);
            if (com != null)
            {
                if (com.Manager != null && manager!=null  && com.Manager.GetType() != manager.GetType())
                    throw new Exception(string.Format("Команда {0} уже добавлена", name));

                com.Manager = manager;
                return com;
            }
            // The image must be a Bitmap or null; any other Image type makes the cast throw.
            com = commands.AddCommand(name, (Bitmap)image);
            com.Caption = text;
            com.BeginGroup = beginGroup;
            com.Manager = manager;
            com.Clicked += new EventHandler(ToolStripMenuItem_Click);

            // Each place gets its own item, since each item is registered in a different slot and
            // carries its own link. All three are added to barManager.Items even when a place is
            // not requested.
            BarItem item = CreateButton(com, toolBarItemType);
            BarItem item1 = CreateButton(com, toolBarItemType);
            BarItem item2 = CreateButton(com, toolBarItemType);

            barManager.Items.Add(item);
            LinkPersistInfo info=null;
            if (addMainMenu)
            {
                BarItem main = null;
                // The new menu item goes before the before-command's menu item. That item is found
                // by command name and then searched for through menu.ItemLinks, including nested
                // submenus.
                if (beforeMenuItem != null)
                {
                    Command cm1 = FindCommand(beforeMenuItem);
                    if (cm1 != null)
                    {
                        main = cm1.GetMenuButton();
                    }
                }
                int index = -1;
                if (main != null)
                {
                    BarItemLinkCollection info0 = FindLinksInfo(menu.ItemLinks, main);
                    // The index of the named item, so the new one is inserted before it. If the
                    // named item is not found, index stays -1 and the new item is appended at the end.
                    if (info0 != null) index = GetInfo(info0, main);
                }
                
                BarItemLink link = null;
                if (parentMenuItem != null)
                {
                    BarSubItem sbt = parentMenuItem as BarSubItem;
                    if (sbt == null)
                    { sbt = ButoonItemToBarSubItem(this.barManager, parentMenuItem as BarButtonItem, this.menu.ItemLinks, 0); }
                    if (index != -1) link = sbt.ItemLinks.Insert(index, item); else link = sbt.ItemLinks.Add(item);
                    // info is the persisted layout entry, kept in step with the live link's
                    // BeginGroup.
                    info = GetPersistInfo1(sbt.LinksPersistInfo, item);
                }
                else
                {
                    if (index != -1)
                    {
                        link = menu.ItemLinks.Insert(index, item);
                    }
                    else
                    {
                        link = menu.ItemLinks.Add(item);
                    }
                    info = GetPersistInfo1(menu.LinksPersistInfo, item);
                }
                link.BeginGroup = beginGroup;                
                // Marks the caption as user-defined on this link and gives the link its own
                // 16-pixel glyph.
                link.UserDefine = DevExpress.XtraBars.BarLinkUserDefines.Caption;
                link.UserGlyph = CreateImage(com.Image, 16);
                
                if (info != null) info.BeginGroup = beginGroup;
                // Registration comes last, so from now on the command's setters reach this item
                // and link.
                com.AddMenuItem(item, link);
            }
            //Добавление в контестное меню
            if (addContextMenu)
            {
                // Same placement rules as the main menu, applied to the popup context menu and
                // item1.
                BarItemLink link = null;                
                BarItem context = null;
                if (beforeContextMenuItem != null)
                {
                    Command cm1 = FindCommand(beforeContextMenuItem);
                    if (cm1 != null)
                    {
                        context = cm1.GetContextMenuButton();
                    }
                }
                int index = -1;
                if (context != null)
                {
                    BarItemLinkCollection info1 = FindLinksInfo(contextMenu.ItemLinks, context);
                    if (info1 != null) index = GetInfo(info1, context);
                }
                if (parentContextMenuItem != null)
                {
                    BarSubItem sbt = parentContextMenuItem as BarSubItem;
                    if (sbt == null)
                    { sbt = ButoonItemToBarSubItem(this.barManager, parentContextMenuItem as BarButtonItem, this.contextMenu.ItemLinks, 2); }
                    if (index != -1) link = sbt.ItemLinks.Insert(index, item1); else link = sbt.ItemLinks.Add(item1);
                    // Stops FillContextMenu from listing the command at top level; it stays
                    // reachable through the parent submenu.
                    com.HasParentContextItem = true;
                    info = GetPersistInfo1(sbt.LinksPersistInfo, item1);
                }
                else
                {
                    if (index != -1)
                    {
                        link = contextMenu.ItemLinks.Insert(index, item1);
                    }
                    else
                    {
                        link = contextMenu.ItemLinks.Add(item1);
                    }
                    info = GetPersistInfo1(contextMenu.LinksPersistInfo, item1);
                }
                link.UserGlyph = CreateImage(com.Image, 16);
                link.BeginGroup = beginGroup;
                if (info != null) info.BeginGroup = beginGroup;
                com.AddContextMenuItem(item1, link);
            }

            //Добавление на панель
            if (addToToolbar)
            {
                // There is no parent here: the button is placed directly on bar, and the
                // before-item is looked up only in bar.ItemLinks.
                BarItemLink link = null;
                BarItem toolbar = null;
                if (beforeToolbarItem != null)
                {
                    Command cm1 = FindCommand(beforeToolbarItem);
                    if (cm1 != null)
                    {
                        toolbar = cm1.GetToolBarButton();
                    }
                }
                int index = -1;
                if (toolbar != null)
                {
                    // Only bar.ItemLinks is searched, with no nested lookup. A missing item gives
                    // -1 and the new item is appended at the end.
                    index = GetInfo(bar.ItemLinks, toolbar);
                }
                if (index != -1)
                {
                    link = bar.ItemLinks.Insert(index, item2);
                }
                else
                {
                    link = bar.ItemLinks.Add(item2);
                }
                info = GetPersistInfo1(bar.LinksPersistInfo, item2);
                link.BeginGroup = beginGroup;
                link.UserDefine = DevExpress.XtraBars.BarLinkUserDefines.Caption;
                // Toolbar icons use the bar's BarTag.ImageSize when the bar's Tag holds a BarTag,
                // otherwise 16.
                link.UserGlyph = CreateImage(com.Image, bar.Tag is BarTag ? (bar.Tag as BarTag).ImageSize : 16);
                if (info != null) info.BeginGroup = beginGroup;
                com.AddToolBarItem(item2, link);
            }
            
            return com;
        }


        /// <summary>
        /// Действие при щелчке по кнопкам
        /// </summary>
        protected void ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The sender is the Command, because Command.OnClicked raises Clicked with itself.
            // Status runs before the check, so Enabled reflects the current state, and again after
            // Execute to reflect what the command changed. Disabled commands and those hidden by
            // the options are not executed.
            commandManager.Status(sender as Command);
            if((sender as Command).Enabled && !Hidden(sender as Command))
                commandManager.Execute(sender as Command);
            commandManager.Status(sender as Command);
        }

        

        /// <summary>
        /// Поиск команды
        /// </summary>
        public Command FindCommand(string name)
        {
            // Delegates to the list; returns null when the name is unknown.
            return commands.FindCommand(name);
        }
    }

    /// <summary>
    /// Assigned to a toolbar's Tag to choose the icon size used when commands are added to that
    /// toolbar.
    /// </summary>
    public class BarTag
    {
        public int ImageSize
        {
            get
            {
                return imageSize;
            }

            set
            {
                imageSize = value;
            }
        }
        /// <summary>
        /// Default size in pixels when the property is not set.
        /// </summary>
        int imageSize = 24;
    }
}
