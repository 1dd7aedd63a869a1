/*
 * Wraps one application command that can appear as up to three DevExpress bar items, kept under a
 * slot key (toolbar, main menu, context menu) together with the link that places each item.
 * Property setters such as Caption, Image, Enabled, Visible, HotKey and Checked store the value
 * and push it onto every registered item or link, so the command looks the same in all places at
 * once. A click on any registered item toggles a button's Down state and raises Clicked with the
 * command as sender. ControlCommand adds a command type and input/output DObject bags. The list
 * classes keep commands in insertion order and create new ones through an overridable factory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.XtraBars;
using Calculation.Interfaces;
using Calculation.Service;

namespace Calculation.Controls
{
    /// <summary>
    /// Класс команд engine.класс который описывает команду в режиме запуска engine
    /// </summary>
    public class Command : ICommand, IDisposable
    {
        /// <summary>
        /// Keys of the items and itemsLinks dictionaries; a command holds at most one item and one
        /// link per key.
        /// </summary>
        private const string ToolBar = "ToolBar";
        private const string Menu = "Menu";
        private const string ContextMenu = "ContextMenu";

        /// <summary>
        /// Set by CommandHelper when the context menu item is placed under a parent submenu;
        /// FillContextMenu then leaves the command out of its top-level list.
        /// </summary>
        public bool HasParentContextItem = false;

        #region Поля класса
        /// <summary>
        /// Иконка
        /// </summary>
        private Bitmap image;

        /// <summary>
        /// Заголовок
        /// </summary>
        private string caption;

        /// <summary>
        /// Имя
        /// </summary>
        private string name;

        /// <summary>
        /// Владелец заголовка
        /// </summary>
        private ICommandManager manager;

        /// <summary>
        /// Хранилище пунктов
        /// </summary>
        private Dictionary<string, BarItem> items = new Dictionary<string, BarItem>();
        /// <summary>
        /// Links parallel to items, under the same keys. BeginGroup and link Visible are set here
        /// because they belong to a placement (BarItemLink) rather than to the BarItem.
        /// </summary>
        private Dictionary<string, BarItemLink> itemsLinks = new Dictionary<string, BarItemLink>();

        /// <summary>
        /// Доступен ли пункт
        /// </summary>
        private bool enabled = true;

        /// <summary>
        /// Горячие клавиши
        /// </summary>
        private Keys shortcut = Keys.None;

        /// <summary>
        /// Флаг установки переключателя
        /// </summary>
        private bool check = false;

        /// <summary>
        /// Отображается ли пункт
        /// </summary>
        private bool visible = true;

        /// <summary>
        /// Группировать с предыдущими
        /// </summary>
        private bool beginGroup = false;

        /// <summary>
        /// Доступность горячих клавиш
        /// </summary>
        private bool hotKeyEnabled = true;

        /// <summary>
        /// Free-form value for callers; nothing in this class reads it.
        /// </summary>
        private object tag=null;
        #endregion Поля класса

        #region Конструктор класса
        /// <summary>
        /// Конструктор класса
        /// </summary>
        /// <param name="name">Имя</param>
        /// <param name="image">Иконка</param>
        public Command(string name, Bitmap image)
        {
            this.name = name;
            this.image = image;
        }
        /// <summary>
        /// Leaves the image null; if Image is set later, it is pushed to every registered item.
        /// </summary>
        public Command(string name)
        {
            this.name = name;
        }
        #endregion Конструктор класса

        #region Методы класса
        /// <summary>
        /// Dictionary.Add throws if a toolbar item is already registered, whereas the menu and
        /// context menu variants overwrite. The item gets the current HotKey as its shortcut. The
        /// handler is removed before it is added, so registering the same item again wires its
        /// click only once.
        /// </summary>
        public void AddToolBarItem(BarItem item, BarItemLink link)
        {
            items.Add(ToolBar, item);
            itemsLinks.Add(ToolBar, link);
            if (item != null) item.ItemShortcut = new BarShortcut(HotKey);
            item.ItemClick -= new ItemClickEventHandler(item_ItemClick);
            item.ItemClick += new ItemClickEventHandler(item_ItemClick);
        }
        /// <summary>
        /// Lists and debug views show the command name.
        /// </summary>
        public override string ToString()
        {
            return CommandName;
        }

        /// <summary>
        /// The indexer replaces any earlier context menu item and link under this key.
        /// </summary>
        public void AddContextMenuItem(BarItem item, BarItemLink link)
        {
            items[ContextMenu] = item;
            itemsLinks[ContextMenu] = link;
            if (item != null) item.ItemShortcut = new BarShortcut(HotKey);
            item.ItemClick -= new ItemClickEventHandler(item_ItemClick);
            item.ItemClick += new ItemClickEventHandler(item_ItemClick);
        }

        public void AddMenuItem(BarItem item, BarItemLink link)
        {
            items[Menu] = item;
            itemsLinks[Menu] = link;
            if (item != null) item.ItemShortcut = new BarShortcut(HotKey);
            item.ItemClick -= new ItemClickEventHandler(item_ItemClick);
            item.ItemClick += new ItemClickEventHandler(item_ItemClick);
        }

        /// <summary>
        /// Shared click handler of every registered item. A BarButtonItem has its Down flag
        /// flipped; this shows as a pressed state once Checked has given it the Check style.
        /// Clicked is then raised with this command as the sender, not the bar item.
        /// </summary>
        void item_ItemClick(object sender, ItemClickEventArgs e)
        {
            BarButtonItem bbi = e.Item as BarButtonItem;
            if (bbi != null) bbi.Down = !bbi.Down;
            OnClicked(new EventArgs());
        }
        void item_Click(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// CommandHelper subscribes here to route clicks to its ICommandManager.
        /// </summary>
        public event EventHandler Clicked;
        protected virtual void OnClicked(EventArgs e)
        {
            if (Clicked != null)
            {
                Clicked(this, e);
            }
        }        
        /// <summary>
        /// Returns null when the slot was never registered.
        /// </summary>
        public BarItem GetToolBarButton()
        {
            if (items.ContainsKey(ToolBar))
                return items[ToolBar];
            return null;
        }
        public BarItem GetMenuButton()
        {
            if (items.ContainsKey(Menu))
                return items[Menu];
            return null;
        }
        /// <summary>
        /// Empties the child link list of each registered item that is a BarSubItem, such as a
        /// button converted into a submenu parent; other item types are left as they are.
        /// </summary>
        public void ClearSubItems()
        {
            foreach (KeyValuePair<string, BarItem> kvp in items)
            {
                BarSubItem sitem = kvp.Value as BarSubItem;
                if (sitem != null)
                    sitem.ItemLinks.Clear();
            }
        }
        public BarItem GetContextMenuButton()
        {
            if (items.ContainsKey(ContextMenu))
                return items[ContextMenu];
            return null;
        }
        #endregion Методы класса

        #region Свойства класса

        public Bitmap Image
        {
            get
            {
                return image;
            }

            // Each non-null registered item gets this bitmap as its Glyph at its given size; only
            // CommandHelper.CreateButton resizes icons, and only when an item is created.
            set
            {
                image = value;
                foreach (KeyValuePair<string, BarItem> kvp in items)
                {
                    if (kvp.Value != null) kvp.Value.Glyph = value;
                }
            }
        }
        /// <summary>
        /// Untyped ICommand view; a value that is not a Bitmap becomes null through the as cast.
        /// </summary>
        object ICommand.Image
        {
            get
            {
                return Image;
            }

            set
            {
                Image = value as Bitmap;
            }
        }
        public string Caption
        {
            get
            {
                return caption;
            }

            // Every non-null registered item receives the same caption.
            set
            {
                caption = value;
                foreach (KeyValuePair<string, BarItem> kvp in items)
                {
                    if (kvp.Value != null) kvp.Value.Caption = value;
                }
            }
        }

        public ICommandManager Manager
        {
            get
            {
                return manager;
            }

            set
            {
                manager = value;
            }
        }

        public string CommandName
        {
            get
            {
                return name;
            }

            set
            {
                name = value;
            }
        }
        /// <summary>
        /// Returns the live dictionary itself. Entries added through it bypass the shortcut and
        /// click wiring done by the Add*Item methods.
        /// </summary>
        public Dictionary<string, BarItem> Items
        {
            get
            {
                return items;
            }
        }
        public bool Enabled
        {
            get
            {
                return enabled;
            }

            // Applied to every registered item, so every placement is enabled or disabled
            // together.
            set
            {
                enabled = value;
                foreach (KeyValuePair<string, BarItem> kvp in items)
                {
                    kvp.Value.Enabled = value;
                }
            }
        }
        public bool BeginGroup
        {
            get
            {
                return beginGroup;
            }

            // Only the stored links change. Links registered later do not read this field;
            // CommandHelper sets their BeginGroup itself.
            set
            {
                beginGroup = value;
                foreach (KeyValuePair<string, BarItemLink> kvp in itemsLinks)
                {
                    kvp.Value.BeginGroup = value;
                }
            }
        }

        public bool HotKeyEnabled
        {
            get
            {
                return hotKeyEnabled;
            }

            // Reassigning HotKey to its own stored value reruns the HotKey setter. That setter
            // attaches or clears the shortcut on each item according to the new flag.
            set
            {
                hotKeyEnabled = value;
                HotKey = shortcut;
            }
        }
        /// <summary>
        /// Casts between int and Keys, so the int carries the key code plus modifier bits; for
        /// example, Keys.Control | Keys.S is 131072 + 83 = 131155.
        /// </summary>
        int ICommand.HotKey
        {
            get
            {
                return (int)HotKey;
            }

            set
            {
                HotKey = (Keys)value;
            }
        }
        public Keys HotKey
        {
            get
            {
                return shortcut;
            }

            // With HotKeyEnabled false, the items get no shortcut, but the value is still stored
            // in shortcut so that re-enabling restores it.
            set
            {
                shortcut = value;
                foreach (KeyValuePair<string, BarItem> kvp in items)
                {
                    if (kvp.Value != null)
                    {
                        if (HotKeyEnabled) kvp.Value.ItemShortcut = new BarShortcut(HotKey);
                        else kvp.Value.ItemShortcut = null;
                    }
                }
            }
        }


        public bool Checked
        {
            get
            {
                return check;
            }

            // Switches every BarButtonItem to check style and mirrors the flag in Down; other item
            // types are skipped. Item clicks flip Down without changing this field.
            set
            {
                check = value;
                foreach (KeyValuePair<string, BarItem> kvp in items)
                {
                    if (kvp.Value is BarButtonItem)
                    {
                        (kvp.Value as BarButtonItem).ButtonStyle = DevExpress.XtraBars.BarButtonStyle.Check;
                        (kvp.Value as BarButtonItem).Down = check;
                    }
                }
            }
        }
        public object Tag
        {
            get
            {
                return tag;
            }

            set
            {
                tag = value;
            }
        }
        public bool Visible
        {
            get
            {
                return visible;
            }

            // Sets item Visibility to Always or Never and each link's Visible to the same flag, so
            // both levels agree.
            set
            {
                visible = value;
                foreach (KeyValuePair<string, BarItem> kvp in items)
                {
                    if (visible)
                    {
                        kvp.Value.Visibility = DevExpress.XtraBars.BarItemVisibility.Always;
                    }
                    else
                    {
                        kvp.Value.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
                    }
                }
                foreach (KeyValuePair<string, BarItemLink> kvp in itemsLinks)
                {
                    kvp.Value.Visible = visible;
                }
            }
        }
        #endregion Свойства класса

        #region члены IDisposable

        /// <summary>
        /// Drops the manager and disposes every registered bar item. The command stays in any list
        /// until it is removed; CommandList.RemoveCommand calls this method after removing it.
        /// </summary>
        public void Dispose()
        {
            Manager = null;
            foreach (KeyValuePair<string, BarItem> kvp in Items) kvp.Value.Dispose();
        }

        #endregion
    }

    /// <summary>
    /// Класс команд engine.класс который описывает команду в режиме запуска движка
    /// </summary>
    public class ControlCommand : Command
    {
        public ControlCommand(string name)
            : base(name)
        { }
        public ControlCommand(string name, Bitmap image)
            : base(name, image)
        { }

        /// <summary>
        /// Stored in AdditionalOutput under the key "Result", so it is the same value callers see
        /// in that bag; replacing AdditionalOutput also replaces Result.
        /// </summary>
        public object Result
        {
            get
            {
                return AdditionalOutput["Result"];
            }
            set
            {
                AdditionalOutput["Result"] = value;
            }
        }
        CommandType commandType;
        public CommandType CommandType
        {
            get { return commandType; }
            set { commandType = value; }
        }
        /// <summary>
        /// Both bags start empty, and callers can replace either one as a whole.
        /// </summary>
        DObject additionalInput = new DObject();
        public DObject AdditionalInput
        {
            get { return additionalInput; }
            set { additionalInput = value; }
        }
        DObject additionalOutput = new DObject();
        public DObject AdditionalOutput
        {
            get { return additionalOutput; }
            set { additionalOutput = value; }
        }
    }

    /// <summary>
    /// Класс описывает сборник команд engine
    /// </summary>
    public class ControlCommandList : CommandList
    {
        public ControlCommandList():base() { }

        /// <summary>
        /// Несистемные команды engine
        /// </summary>
        public ControlCommandList GetCustomCommands()
        {
            // Builds a new list that holds the same command objects. It takes those that are
            // ControlCommand with a CommandType other than System; plain Command entries are
            // skipped.
            ControlCommandList res = new ControlCommandList();
            foreach (Command com in commands)
            {
                if (com is ControlCommand)
                {
                    if ((com as ControlCommand).CommandType != CommandType.System)
                    {
                        res.AddCommand(com);
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Factory override, so AddCommand(name, image) on this list creates ControlCommand
        /// instances.
        /// </summary>
        protected override Command CreateCommand(string name, Bitmap image)
        {
            return new ControlCommand(name, image);
        }
    }

    /// <summary>
    /// Класс описывает сборник команд
    /// </summary>
    public class CommandList
    {
        /// <summary>
        /// Хранилище команд
        /// </summary>
        protected List<Command> commands;

        public CommandList()
        {
            commands = new List<Command>();
        }

        public Command[] ToArray()
        {
            return commands.ToArray();
        }

        public int Count
        {
            get
            {
                return commands.Count;
            }
        }
        public Command this[int i]
        {
            get
            {
                return commands[i];
            }
        }
        /// <summary>
        /// Linear search by exact, case-sensitive name; if names repeat, the first match wins, and
        /// it returns null when none matches.
        /// </summary>
        public Command FindCommand(string name)
        {
            for (int i = 0; i < commands.Count; i++)
            {
                if (commands[i].CommandName == name) return commands[i];
            }
            return null;
        }
        
        /// <summary>
        /// Factory hook used by AddCommand(name, image); subclasses return their own command type.
        /// </summary>
        protected virtual Command CreateCommand(string name, Bitmap image)
        {
            return new Command(name, image);
        }
        /// <summary>
        /// Creates the command through CreateCommand and returns the entry just appended at the
        /// end.
        /// </summary>
        public Command AddCommand(string name, Bitmap image)
        {
            commands.Add(CreateCommand(name, image));
            return commands[commands.Count - 1];
        }
        /// <summary>
        /// The parameter shadows the commands field. The loop reads the argument list and appends
        /// each of its entries to this list, sharing the same objects.
        /// </summary>
        public void AddCommands(CommandList commands)
        {
            for (int i = 0; i < commands.Count; i++)
            {
                AddCommand(commands[i]);
            }
        }
        /// <summary>
        /// Appends without a duplicate check, so the same command can be held twice; the result is
        /// always true.
        /// </summary>
        public bool AddCommand(Command command)
        {
            commands.Add(command);
            return true;
        }

        /// <summary>
        /// List.Remove drops only the first occurrence. The method returns true whether or not
        /// anything was removed and does not dispose the command.
        /// </summary>
        public bool Remove(Command command)
        {
            commands.Remove(command);
            return true;
        }

        /// <summary>
        /// Also disposes the command, which disposes its bar items; use Remove to keep them alive.
        /// </summary>
        public bool RemoveCommand(Command command)
        {
            commands.Remove(command);
            command.Dispose();
            return true;
        }
    }
}
