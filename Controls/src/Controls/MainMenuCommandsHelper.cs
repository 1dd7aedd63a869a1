/*
 * Builds a form's toolbars and its command set from the active part's ToolBars and Commands
 * chapters, then places each command in the main menu, a toolbar and the context menu as its row
 * asks. Commands are created first so that rows can refer to each other by name. Placement runs in
 * repeated passes because an item can only go under or before another command's item once that
 * item exists. One shared instance also holds the user's custom commands, kept as a serialized
 * DObject in a base64 user property, and turns them into form commands on the CustomElements
 * toolbar.
 */
using System;
using System.Linq;
using Calculation.Database;
using System.Windows.Forms;
using System.Drawing;
using DevExpress.XtraBars;
using Calculation.Interfaces;
using System.IO;
using DevExpress.Skins;

namespace Calculation.Controls
{
    public class MainMenuCommandsHelper
    {
        /// <summary>
        /// Created lazily by Instance on first access and then shared, so the loaded custom command
        /// list is kept across forms.
        /// </summary>
        private static MainMenuCommandsHelper instance;
        /// <summary>
        /// Stays null until CreateCustomCommands loads it, and FindCustomCommand, AddCustomCommand
        /// and RemoveCustomCommand read it directly.
        /// </summary>
        private Calculation.Service.DObject сustomCommands = null;
        public static MainMenuCommandsHelper Instance
        {
            get
            {
                if (instance == null) instance = new MainMenuCommandsHelper();
                return instance;
            }
        }

        public Calculation.Service.DObject CustomCommands { get => сustomCommands; set => сustomCommands = value; }

        public void CreateCommands(BaseForm form)
        {
            // Toolbars come first so that command rows placed later can find their toolbar by
            // name. A toolbar that already exists on the form is left as it is.
            BaseChapter TB = Part.ActivePart.FindChapter(global::Service.GuidHelper.ToolBars);
            if (TB != null)
            {
                ObjectBaseList list = TB.GetRows();
                foreach (Row comm in list)
                {
                    if (!comm.Permission.View) continue;
                    ToolBarRow cRow = comm as ToolBarRow;
                    if (cRow == null) continue;
                    if (form.FindToolStrip(cRow.Name) != null) continue;

                    // The default position has column 0 and the row's own ToolBarY as the Y value.
                    // If ToolBarBefore names an existing bar, its DockCol and DockRow are used
                    // instead.
                    Point point = new Point(0, cRow.ToolBarY);

                    Bar tb = form.FindToolStrip(cRow.ToolBarBefore);
                    if (tb != null)
                    {
                        point = new Point(tb.DockCol, tb.DockRow);
                    }
                    Bar toolBar = form.AddToolStrip(cRow.Name, cRow.Name, point);
                }
            }

            BaseChapter CH = Part.ActivePart.FindChapter(global::Service.GuidHelper.Commands);
            if (CH == null) return;
            ObjectBaseList list2 = CH.GetRows();
            // Rows are sorted by Command_Index, with Command_Name breaking ties. This order
            // decides which items are added first within each placement pass.
            list2.Sort(new string[] { "Command_Index", "Command_Name" }, System.ComponentModel.ListSortDirection.Ascending, false);
            CommandHelper help = form.commandHelper;
            foreach (CommandRow cRow in list2)
            {
                if (!cRow.Permission.View) continue;
                // An existing command of the same name is removed and replaced, so calling this
                // again on a form rebuilds commands from the current rows.
                Command com = form.commandHelper.FindCommand(cRow.Name);
                if (com != null) form.commandHelper.Commands.RemoveCommand(com);

                com = new Command(cRow.Name);
                com.Caption = cRow.CommandCaption;
                com.Image = cRow.CommandImage as Bitmap;
                com.HotKey = (Keys)cRow.HotKey;
                form.commandHelper.AddCommand(com);
                // The new command is stored on its row so that the placement passes below can
                // reach it from the sorted list.
                cRow.Command = com;
            }

            // Each placement method returns false when the parent or anchor command it needs has
            // no item yet. That clears complite and triggers another pass, at most one pass per
            // command row. Items already placed are skipped on later passes because their
            // Get...Button check is no longer null. For example, if row B must go in A's submenu
            // but sorts before A, pass one places A and fails B, and pass two places B.
            bool complite = false;
            int count = 0;
            while (!complite && count < list2.Count)
            {
                complite = true;
                foreach (CommandRow cRow in list2)
                {
                    if (!cRow.Permission.View) continue;
                    Command com = cRow.Command as Command;
                    // An unresolved menu parent triggers another pass, like the other items.
                    bool r = CreateMainMenuItem(com, cRow, help);
                    // The three placement calls are combined with &= rather than short-circuited,
                    // so a failure in one menu does not stop the other two from being tried in the
                    // same pass.
                    complite &= r;
                    r = CreateToolBarItem(com, cRow, help, form);
                    complite &= r;
                    r = CreateContextMenuItem(com, cRow, help);
                    complite &= r;
                }
                count++;
            }
            // Custom commands are added after the chapter commands, whatever the passes ended
            // with.
            CreateCustomCommands(form);
        }

        public Calculation.Service.DObject FindCustomCommand(string name)
        {
            // Children are matched by their dynamic Name member, and the first match wins. The
            // result is null when no child matches.
            foreach (dynamic c in CustomCommands.Childs)
            {
                if (c.Name == name)
                {
                    return c;
                }
            }
            return null;
        }

        /// <summary>
        /// Only the stored list changes and is persisted. The form command itself appears the next
        /// time CreateCustomCommands runs, which skips names that already exist.
        /// </summary>
        public void AddCustomCommand(string name, string type)
        {
            dynamic d = CustomCommands.AddChild();
            d.Name = name;
            d.Type = type;
            SaveCustomCommand();
        }

        /// <summary>
        /// Removes the first child whose Name matches, along with its form command under the
        /// CustomCommand. prefix. The list is saved even when nothing matched.
        /// </summary>
        public void RemoveCustomCommand(BaseForm form, string name)
        {
            Calculation.Service.DObject d = CustomCommands.FindFirstByValue("Name", name);
            if (d != null)
            {
                CustomCommands.RemoveChild(d);
                name = "CustomCommand." + name;
                Command com = form.FindCommand(name);
                if (com != null) form.commandHelper.Commands.RemoveCommand(com);
            }
            SaveCustomCommand();
        }

        private void SaveCustomCommand()
        {
            // The list is serialized, encoded as base64 and stored in the same user property that
            // CreateCustomCommands reads back.
            global::Service.IxsafenStream ms = new global::Service.IxsafenStream();
            CustomCommands.Save(ms);
            string value = Convert.ToBase64String(ms.ToArray());
            User.CurrentUser.SetProperty("CustomCommands", value);
        }

        public void CreateCustomCommands(BaseForm form)
        {
            // The stored list is read only once per instance. A missing or empty property leaves
            // an empty DObject, so later lookups iterate an empty list rather than a null one.
            if (CustomCommands == null)
            {
                CustomCommands = new Calculation.Service.DObject();
                string value = User.CurrentUser.GetProperty("CustomCommands");
                if (!String.IsNullOrEmpty(value))
                {
                    MemoryStream ms = new MemoryStream(Convert.FromBase64String(value));
                    CustomCommands = Calculation.Service.DObject.Load(ms);
                }

            }

            Bar customBar = form.FindToolStrip("CustomElements");
            foreach (dynamic c in CustomCommands.Childs)
            {
                string name = c.Name;
                string type = c.Type;
                object Tag = null;
                Image image = null;
                string caption = "";

                // Only Chapter entries get a caption and image, taken from the chapter with that
                // name. Entries of any other type are still created, but with an empty caption and
                // a blank glyph.
                if (type == "Chapter")
                {
                    BaseChapter chap = Part.ActivePart.FindChapter(name);
                    if (chap != null)
                    {
                        caption = chap.Caption;
                        image = chap.Image as Image;
                    }
                    else
                    {
                        // A chapter that no longer exists in the active part turns into a skipped
                        // entry. The entry stays in the stored list.
                        name = null;
                    }
                }
                // The 16-pixel image is drawn at offset 4 inside a 24-pixel bitmap, which centres
                // it with a 4-pixel margin on each side.
                Bitmap newImage = new Bitmap(24, 24);
                using (Graphics gr = Graphics.FromImage(newImage))
                {
                    if (image != null) gr.DrawImage(image, 4, 4, 16, 16);
                }
                if (name != null)
                {
                    // The prefix keeps custom command names apart from chapter command names, and
                    // RemoveCustomCommand builds the same prefixed name.
                    name = "CustomCommand." + name;
                    Command com = form.commandHelper.FindCommand(name);
                    // The bitmap is disposed whenever it is not handed to a command, here because
                    // the command already exists.
                    if (com != null) { newImage.Dispose(); continue; }
                    com = form.AddCommand(name, caption, newImage, false, null, false, null, true, customBar, form);
                    // The command's Tag holds the stored DObject entry, so later handling can read
                    // its Name and Type.
                    com.Tag = c;
                }
                else newImage.Dispose();
            }
        }

        private bool CreateToolBarItem(Command com, CommandRow cRow, CommandHelper help, BaseForm form)
        {
            // Returns true whenever there is nothing to wait for: no toolbar wanted, the named
            // toolbar missing, or the button already created. Only an unready parent or anchor
            // returns false.
            if (!cRow.CreateToolbar) return true;
            BarItem parentButton = null;
            int info = -1;
            Bar toolBar = form.FindToolStrip(cRow.ToolBar);
            if (toolBar != null && com.GetToolBarButton() == null)
            {
                // ищем родительскую кнопку
                if (cRow.ToolBarIn != String.Empty)
                {
                    // A ToolBarIn naming an unknown command is ignored. A known command whose
                    // toolbar button does not exist yet makes this pass fail so a later pass can
                    // retry.
                    Command cm = help.FindCommand(cRow.ToolBarIn);
                    if (cm != null)
                    {
                        parentButton = cm.GetToolBarButton();
                        if (parentButton == null) return false;
                    }
                }
                // ищем перед кем встаить 
                BarItem befButton = null;
                if (cRow.ToolBarBefore != String.Empty)
                {
                    Command cm = help.FindCommand(cRow.ToolBarBefore);
                    if (cm != null)
                    {
                        befButton = cm.GetToolBarButton();
                        if (befButton == null) return false;
                    }
                }
                // The anchor's index in the toolbar's links is used as the insert position, so the
                // new button appears before it. Without an anchor, the button is appended.
                if (befButton != null)
                {
                    // находим  позиицю
                    info = CommandHelper.GetInfo(toolBar.ItemLinks, befButton);
                }

                // создаем кнопку
                BarItem parBarItem = help.CreateButton(com, typeof(BarButtonItem));
                LinkPersistInfo persInfo = new LinkPersistInfo(parBarItem, cRow.BeginGroup);

                // встраимваем в тулбар
                BarItemLink link = null;
                if (parentButton == null)
                {
                    if (info != -1)
                    {
                        link = toolBar.ItemLinks.Insert(info, parBarItem);
                    }
                    else
                    {
                        link = toolBar.ItemLinks.Add(parBarItem);
                    }
                }
                link.BeginGroup = cRow.BeginGroup;
                link.UserDefine = BarLinkUserDefines.PaintStyle;
                // The glyph size comes from the toolbar's BarTag ImageSize when the Tag is one,
                // and otherwise defaults to 16.
                link.UserGlyph = CommandHelper.CreateImage(com.Image, (toolBar.Tag is BarTag) ? (toolBar.Tag as BarTag).ImageSize : 16);
                // Registering the item makes GetToolBarButton non-null, which stops later passes
                // from adding the button twice and lets other rows use it as parent or anchor.
                com.AddToolBarItem(parBarItem, link);
            }
            return true;
        }

        private bool CreateContextMenuItem(Command com, CommandRow cRow, CommandHelper help)
        {
            // Unlike the other two menus, an anchor command without a context item does not fail
            // the pass; the item is simply appended.
            if (!cRow.CreateContextMenu) return true;
            BarItem parentButton = null;
            int info = -1;
            if (com.GetContextMenuButton() == null)
            {
                // создаем кнопку
                BarItem parBarItem = help.CreateButton(com, typeof(BarButtonItem));

                BarItemLink link = null;
                // ищем перед кем встаить 
                BarItem befButton = null;
                if (cRow.ContextMenuBefore != null)
                {
                    Command cm = help.FindCommand(cRow.ContextMenuBefore);
                    if (cm != null)
                    {
                        befButton = cm.GetContextMenuButton();
                    }
                }
                if (befButton != null)
                {
                    // находим  позиицю
                    BarItemLinkCollection links = CommandHelper.FindLinksInfo(help.contextMenu.ItemLinks, befButton);
                    // FindLinksInfo finds the links collection that actually holds the anchor,
                    // which may be a submenu, and the index is taken within that collection.
                    if (links != null) info = CommandHelper.GetInfo(links, befButton);
                }

                // ищем родительскую кнопку
                parentButton = null;
                if (cRow.ContextMenuIn != String.Empty)
                {
                    Command cm = help.FindCommand(cRow.ContextMenuIn);
                    if (cm != null)
                    {
                        parentButton = cm.GetContextMenuButton();
                    }
                    else
                    {
                        // A ContextMenuIn naming an unknown command fails every pass. A known
                        // command without a context item leaves parentButton null, and the item
                        // goes to the top level.
                        return false;
                    }
                }

                // встраимваем в контекстное меню
                LinkPersistInfo persInfo = null;
                if (parentButton != null)
                {
                    // создаем подменю если нужно
                    BarSubItem cs = parentButton as BarSubItem;
                    if (cs == null)
                    {
                        // A plain parent button is turned into a BarSubItem the first time a child
                        // is attached, so the parent becomes a submenu.
                        cs = CommandHelper.ButoonItemToBarSubItem(help.barManager, parentButton as BarButtonItem, help.contextMenu.ItemLinks, 2);
                    }

                    if (info != -1) link = cs.ItemLinks.Insert(info, parBarItem); else link = cs.ItemLinks.Add(parBarItem);
                    // устанавливаем флаг, что комманда имеет дочерние итемы
                    com.HasParentContextItem = true;
                    // ищем  PersistInfo 
                    persInfo = CommandHelper.GetPersistInfo1(cs.LinksPersistInfo, parBarItem);
                }
                else
                {
                    // At the top level, the anchor's index is used for insertion into the context
                    // menu's own links.
                    if (info != -1)
                    {
                        link = help.contextMenu.ItemLinks.Insert(info, parBarItem);
                    }
                    else
                    {
                        link = help.contextMenu.ItemLinks.Add(parBarItem);
                    }

                    // ищем  PersistInfo 
                    persInfo = CommandHelper.GetPersistInfo1(help.contextMenu.LinksPersistInfo, parBarItem);
                }

                // берем начало группы
                if (persInfo != null) persInfo.BeginGroup = cRow.BeginGroup;

                // Context menu glyphs are always created at 16 pixels, independent of any toolbar
                // size.
                link.UserGlyph = CommandHelper.CreateImage(com.Image, 16);
                // Registering the item makes GetContextMenuButton non-null, so later passes skip
                // this command and other rows can find it.
                com.AddContextMenuItem(parBarItem, link);
            }
            return true;
        }

        private bool CreateMainMenuItem(Command com, CommandRow cRow, CommandHelper help)
        {
            // This is the strictest placement. An unknown MainMenuIn command fails the pass, and
            // so does a known parent or anchor whose menu item is not created yet.
            if (!cRow.CreateMainMenu) return true;
            BarItem parentButton = null;
            int info = -1;
            if (com.GetMenuButton() == null)
            {
                // ищем родительскую кнопку
                if (cRow.MainMenuIn != String.Empty)
                {
                    Command cm = help.FindCommand(cRow.MainMenuIn);
                    if (cm != null)
                    {
                        parentButton = cm.GetMenuButton();
                        if (parentButton == null) return false;
                    }
                    else
                    {
                        return false;
                    }
                }
                // ищем перед кем встаить 
                BarItem befButton = null;
                if (cRow.MainMenuBefore != String.Empty)
                {
                    Command cm = help.FindCommand(cRow.MainMenuBefore);
                    if (cm != null)
                    {
                        befButton = cm.GetMenuButton();
                        if (befButton == null) return false;
                    }
                }
                if (befButton != null)
                {
                    // находим  позиицю
                    BarItemLinkCollection links = CommandHelper.FindLinksInfo(help.menu.ItemLinks, befButton);
                    // The insert position is looked up in whichever menu or submenu collection
                    // holds the anchor. The item then goes into the parent's submenu, or the main
                    // menu when no parent is set.
                    if (links != null) info = CommandHelper.GetInfo(links, befButton);
                }

                // создаем кнопку
                BarItem parBarItem = help.CreateButton(com, typeof(BarButtonItem));

                // встраиваем в меню
                BarItemLink link = null;
                if (parentButton != null)
                {
                    // создаем подменю если нужно
                    BarSubItem cs = parentButton as BarSubItem;
                    if (cs == null)
                    {
                        // As with the context menu, the parent is turned into a submenu on first
                        // use, here within the main menu's links.
                        cs = CommandHelper.ButoonItemToBarSubItem(help.barManager, parentButton as BarButtonItem, help.menu.ItemLinks, 0);
                    }

                    if (info == -1) link = cs.ItemLinks.Add(parBarItem); else link = cs.ItemLinks.Insert(info, parBarItem);
                }
                else
                {
                    if (info != -1)
                    {
                        link = help.menu.ItemLinks.Insert(info, parBarItem);
                    }
                    else
                    {
                        link = help.menu.ItemLinks.Add(parBarItem);
                    }
                }
                // BeginGroup is set on the link, so a separator is drawn before this item in the
                // menu where it was placed.
                link.BeginGroup = cRow.BeginGroup;
                // After registering, GetMenuButton returns this item, which ends retries for this
                // command and unblocks rows that name it as parent or anchor.
                com.AddMenuItem(parBarItem, link);
            }
            return true;
        }

    }
}
