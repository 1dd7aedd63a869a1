using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using DevExpress.XtraBars;
using Calculation.Interfaces;
using Calculation.Database.Service;

namespace Calculation.Controls
{
    /// <summary>
    /// Базовый класс для пользовательских классов управления, который предоставлет необходит
    /// Инициализиорует классы для рабоыт с командами и автоматом обработки команд
    /// </summary>
    public class IxsafenUserControl : DevExpress.XtraEditors.XtraUserControl, ICommandManager
    {
        /// <summary>
        /// Коллекция всех команд этого класса управления
        /// </summary>
        ControlCommandList commands;
        /// <summary>
        /// Derived controls place their own content in panel1, which fills the area between the
        /// toolbar and the status bar.
        /// </summary>
        protected IxsafenPanel panel1;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        protected DevExpress.XtraBars.Bar bar;
        /// <summary>
        /// ck owns both bars and the context menu, so it must outlive every command item created
        /// through it.
        /// </summary>
        protected DevExpress.XtraBars.BarManager ck;
        protected DevExpress.XtraBars.PopupMenu contextMenu;
        protected DevExpress.XtraBars.Bar statusStrip;
        /// <summary>
        /// Коллекция всех команд этого класса управления
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ControlCommandList Commands
        {
            get { return commands; }
            set { commands = value; }
        }

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Создает экземпляр класса 
        /// </summary>
        public IxsafenUserControl()
            : base()
        {
            // InitializeComponent runs before commands exists. This is fine because
            // popupMenu_BeforePopup, the only handler wired there, reads commands only when the
            // menu opens.
            InitializeComponent();
            commands = new ControlCommandList();
        }
        /// <summary>
        /// Закрыть контекстное менб, чтобы обработать его самостоятельно
        /// </summary>
        public void DisableContextMenu()
        {
            // Without a manager, the menu is no longer opened by ck on right-click, so a derived
            // control can show it itself.
            contextMenu.Manager = null;
        }
        /// <summary>
        /// Находит команду по ее имени
        /// </summary>
        /// <param name="name">Имя команды</param>
        /// <returns>Найденная команда</returns>
        public Command FindCommand(string name)
        {
            return commands.FindCommand(name);
        }
        /// <summary>
        /// Удалит команду по ее имени
        /// </summary>
        /// <param name="name">Имя команды</param>
        public void RemoveCommand(string name)
        {
            // An unknown name is ignored. Only the link on the toolbar is removed here.
            Command command = commands.FindCommand(name);
            if (command != null)
            {
                BarItemLink Info = CommandHelper.GetInfo1(bar.ItemLinks, command.GetToolBarButton());
                bar.ItemLinks.Remove(Info);
            }
        }
        /// <summary>
        /// Вставит в строку меню новую команду
        /// </summary>
        /// <param name="name">Имя команды</param>
        /// <param name="text">Заголовок команды, который будет отображен в меню и кнопке</param>
        /// <param name="image">Изображение команды, которое будет отображено в меню и кнопке</param>
        /// <param name="nextCom">Имя команды(или null(если не известно), перед которой будет вставленна команда)</param>
        /// <returns>Вставленная команда</returns>
        public Command InsertCommand(string name, string text, System.Drawing.Image image, string nextCom)
        {
            // Puts the command on the toolbar only, not in the context menu.
            return InsertCommand(name, text, image, nextCom, true, false);
        }
        /// <summary>
        /// Вставит в строку меню новую команду
        /// </summary>
        /// <param name="name">Имя команды</param>
        /// <param name="text">Заголовок команды, который будет отображен в меню и кнопке</param>
        /// <param name="image">Изображение команды, которое будет отображено в меню и кнопке</param>
        /// <param name="nextCom">Имя команды(или null(если не известно), перед которой будет вставленна команда)</param>
        /// <param name="toolbarItem">Флаг указывающий что данная команда вставленна в ToolBar</param>
        /// <param name="contextMenuItem">Флаг указывающий, что данная команда вставленна в ContextMenu</param>
        /// <returns>Вставленная команда</returns>
        public Command InsertCommand(string name, string text, System.Drawing.Image image, string nextCom, bool toolbarItem, bool contextMenuItem, bool beginGroup = false,
            DevExpress.XtraBars.BarItem parentContextMenuItem = null)
        {
            // Items created through this overload are always BarButtonItem.
            return InsertCommand(name, text, image, nextCom, toolbarItem, typeof(BarButtonItem), contextMenuItem,beginGroup,parentContextMenuItem);
        }

        /// <summary>
        /// Вставит в строку меню новую команду
        /// </summary>
        /// <param name="name">Имя команды</param>
        /// <param name="text">Заголовок команды, который будет отображен в меню и кнопке</param>
        /// <param name="image">Изображение команды, которое будет отображено в меню и кнопке</param>
        /// <param name="nextCom">Имя команды(или null(если не известно), перед которой будет вставленна команда)</param>
        /// <param name="toolbarItem">Флаг указывающий что данная команда вставленна в ToolBar</param>
        /// <param name="contextMenuItem">Флаг указывающий, что данная команда вставленна в ContextMenu</param>
        /// <returns>Вставленная команда</returns>
        public Command InsertCommand(string name, string text, System.Drawing.Image image, string nextCom, bool toolbarItem,System.Type typeofToolbarItem, bool contextMenuItem,bool beginGroup=false,DevExpress.XtraBars.BarItem parentContextMenuItem  =null)
        {
            // A duplicate name returns the existing command unchanged, and the text, image and
            // placement arguments are ignored.
            Command command = FindCommand(name);
            if (command != null)
                return command;
            command = commands.AddCommand(name, image as System.Drawing.Bitmap);
            // pos is the toolbar index of nextCom's button. It stays -1 when nextCom is null or
            // unknown, and the item is then appended. The same index is used for the context menu
            // and the submenu.
            Command nextCommand = commands.FindCommand(nextCom);
            int pos = -1;
            if (nextCommand != null)
                pos = CommandHelper.GetInfo(bar.ItemLinks, nextCommand.GetToolBarButton());
            // Every command reaches Execute through this handler, whichever menu it was clicked
            // in.
            command.Clicked += new EventHandler(ToolStripMenuItem_Click);

            // A null type gives a BarSubItem. Any type passed must derive from BarItem and have a
            // public parameterless constructor.
            if (typeofToolbarItem == null)
                typeofToolbarItem = typeof(BarSubItem);
            BarItem barItem = Activator.CreateInstance(typeofToolbarItem) as BarItem;
            barItem.Caption = text;
            barItem.Glyph = command.Image;
            barItem.Name = name;
            // popupMenu_BeforePopup reads Tag back to get the command's BeginGroup.
            barItem.Tag = command;
            if (contextMenuItem)
            {
                // One BarItem serves both the toolbar and the context menu, each through its own
                // link.
                BarItemLink link = null;
                if (parentContextMenuItem == null)
                {
                    if (pos != -1)
                        link = contextMenu.ItemLinks.Insert(pos, barItem);
                    else
                        link = contextMenu.ItemLinks.Add(barItem);
                }
                else
                {
                    BarSubItem subItem = parentContextMenuItem as BarSubItem;
                    if (subItem == null)
                    {
                        subItem = CommandHelper.ButoonItemToBarSubItem(ck, parentContextMenuItem as BarButtonItem, contextMenu.ItemLinks, 2);
                    }
                    if (pos != -1)
                        link = subItem.ItemLinks.Insert(pos, barItem);
                    else
                        link = subItem.ItemLinks.Add(barItem);
                    // This flag makes popupMenu_BeforePopup skip the command at top level, so it
                    // appears only under its parent.
                    command.HasParentContextItem = true;
                }
                command.AddContextMenuItem(barItem, link);
                link.BeginGroup = beginGroup;
            }
            if (toolbarItem)
            {
                ck.ForceLinkCreate();
                // The toolbar starts hidden and is shown by the first command added to it.
                bar.Visible = true;
                BarItemLink link = null;
                if (pos != -1)
                    link = bar.ItemLinks.Insert(pos, barItem);
                else
                    link = bar.ItemLinks.Add(barItem);
                command.AddToolBarItem(barItem, link);
                LinkPersistInfo info = IxsafenUserControl.GetPersistInfo1(bar.LinksPersistInfo, barItem);
                link.BeginGroup = beginGroup;
            }
            command.Caption = text;
            return command;
        }
        /// <summary>
        /// Returns the first entry whose item has the same Name, or null if none does. Command
        /// names are unique per control because duplicates are rejected on insert.
        /// </summary>
        public static LinkPersistInfo GetPersistInfo1(LinksInfo infos, BarItem item)
        {
            LinkPersistInfo result = null;
           
            for (int i = 0; i < infos.Count; i++)
            {
                if (infos[i].Item.Name == item.Name)
                    return infos[i];
            }
            return result;
        }
        /// <summary>
        /// Вставит в строку меню новую команду
        /// </summary>
        /// <param name="name">Имя команды</param>
        /// <param name="text">Заголовок команды, который будет отображен в меню и кнопке</param>
        /// <param name="image">Изображение команды, которое будет отображено в меню и кнопке</param>
        /// <param name="toolbarItem">Флаг указывающий что данная команда вставленна в ToolBar</param>
        /// <param name="contextMenuItem">Флаг указывающий, что данная команда вставленна в ContextMenu</param>
        /// <returns>Вставленная команда</returns>
        public Command AddCommand(string name, string text, System.Drawing.Image image, bool toolbarItem, System.Type typeofToolbarItem, bool contextMenuItem = false, bool beginGroup = false,
            DevExpress.XtraBars.BarItem parentContextMenuItem = null)
        {
            // A null nextCom always appends to the end.
            return InsertCommand(name, text, image, null, toolbarItem, typeofToolbarItem, contextMenuItem, beginGroup, parentContextMenuItem);
        }
        /// <summary>
        /// Вставит в строку меню новую команду
        /// </summary>
        /// <param name="name">Имя команды</param>
        /// <param name="text">Заголовок команды, который будет отображен в меню и кнопке</param>
        /// <param name="image">Изображение команды, которое будет отображено в меню и кнопке</param>
        /// <param name="toolbarItem">Флаг указывающий что данная команда вставленна в ToolBar</param>
        /// <param name="contextMenuItem">Флаг указывающий, что данная команда вставленна в ContextMenu</param>
        /// <returns>Вставленная команда</returns>
        public Command AddCommand(string name, string text, System.Drawing.Image image, bool toolbarItem = true, bool contextMenuItem = false, bool beginGroup = false,
            DevExpress.XtraBars.BarItem parentContextMenuItem = null)
        {
            // Appends a BarButtonItem; by default it goes on the toolbar only.
            return InsertCommand(name, text, image, null, toolbarItem, contextMenuItem, beginGroup, parentContextMenuItem);
        }
        /// <summary>
        /// Автоматический вызов обработчика из Tool или Context Menu
        /// </summary>
        /// <param name="sender">Объект, который вызвал событие</param>
        /// <param name="e">Аргументы     события</param>
        protected void ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // sender must be a Command. A command that has a Manager is executed by that manager
            // instead of this control. In either case, a true result refreshes the status of all
            // of this control's commands.
            if ((sender as Command).Manager != null)
            {
                bool ans = (sender as Command).Manager.Execute(sender as Command);
                if (ans)
                {
                    UpdateStatus();
                }
                return;

            }
            bool answer = Execute(sender as Command);
            if (answer)
            {
                UpdateStatus();
            }

        }
        /// <summary>
        /// Обработка события команды
        /// </summary>
        /// <param name="sender">Команда, которая вызвала событие</param>
        /// <returns>Если результат true тогда вызывается обновление команды</returns>
        public virtual bool Execute(Command sender)
        {
            // Returning true means a click refreshes status even when a derived class does not
            // override Execute.
            return true;
        }
        /// <summary>
        /// Обновляет статус команд
        /// </summary>
        /// <param name="commandList">Список команд для обновления</param>
        public virtual void UpdateStatus(ControlCommandList commandList)
        {
            // A null list is ignored and null entries are skipped. A command with a Manager gets
            // its status from that manager.
            if (NeedUpdateStatus())
            {
                if (commandList != null)
                {
                    for (int coun = 0; coun < commandList.Count; coun++)
                    {
                        if (commandList[coun] != null)
                            if (commandList[coun].Manager != null)
                                commandList[coun].Manager.Status(commandList[coun]);
                            else
                                Status(commandList[coun]);
                    }
                }
            }
        }
        /// <summary>
        /// Проверяет может ли компонент обновляться
        /// </summary>
        /// <returns>Возвращает значение указывающее может ли компонент обновиться или нет</returns>
        public virtual bool NeedUpdateStatus()
        {
            // Status is skipped while disposing and until the control sits on a form.
            return (!IsDisposed && !Disposing && this.GetOwnerForm() != null);
        }
        /// <summary>
        /// Обновляет статус команд
        /// </summary>
        public virtual void UpdateStatus()
        {
            UpdateStatus(commands);
        }
        /// <summary>
        /// Focus changes only pass through to the base class. Status is refreshed on Enter, Leave,
        /// visibility changes and parent changes.
        /// </summary>
        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
        }
        protected override void OnLeave(EventArgs e)
        {
            base.OnLeave(e);
            UpdateStatus();
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            UpdateStatus();
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            UpdateStatus();
        }
        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);
            UpdateStatus();
        }
        /// <summary>
        /// Обновляет статус команд
        /// </summary>
        /// <param name="sender">Команда для обновления</param>
        /// <returns></returns>
        public virtual bool Status(Command sender)
        {
            // UpdateStatus ignores this result, so the return value matters only to direct
            // callers.
            return false;
        }
        /// <summary>
        /// Вызывается неавтоматически при нажатии мыши на контектном меню,чтобы заполнить его.
        /// Возможно наследоваться от него, чтобы добавить больше команд. При этом переопределить контект меню
        /// не обязательно, достаточно вставить команды который относятся к контекстному меню, они автоматич. попадут, как тольок пользователь
        /// нажмет на правую кнопку мыши.
        /// </summary>
        /// <param name="sender">Объект, который вызвал событие</param>
        /// <param name="e">Аргументы события</param>
        protected virtual void popupMenu_BeforePopup(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Status must be refreshed before filtering, because the filter reads Visible and
            // Enabled. The menu is rebuilt from scratch on every popup, from this control's
            // commands plus those of the owning BaseForm.
            UpdateStatus();
            contextMenu.ItemLinks.Clear();
            List<Command> commandLst = new List<Command>();
            List<BarItem> barItemLst = new List<BarItem>();
            commandLst.AddRange(commands.ToArray());
            BaseForm fm = this.GetOwnerForm() as BaseForm;
            if (fm != null)
            {
                commandLst.AddRange(fm.commandHelper.Commands.ToArray());
                fm.UpdateStatus(commandLst.ToArray());
            }
            for (int i = 0; i < commandLst.Count; i++)
            {
                try
                {
                    if (commandLst[i].GetContextMenuButton() == null)
                        continue;
                    if (commandLst[i].HasParentContextItem == false)
                    {
                        // One BarItem may be reached from more than one command, so it is added
                        // only once.
                        if (barItemLst.Contains(commandLst[i].GetContextMenuButton()) == false)
                        {
                            // An item is shown only when it is visible, enabled, and accepted
                            // either by this control or by the command's Manager.
                            if (CanShowInContextMenu(commandLst[i]) && commandLst[i].Visible && commandLst[i].Enabled)
                                barItemLst.Add(commandLst[i].GetContextMenuButton());
                            else
                            {
                                if (commandLst[i].Manager != null && commandLst[i].Manager.CanShowInContextMenu(commandLst[i]) && commandLst[i].Visible && commandLst[i].Enabled)
                                    barItemLst.Add(commandLst[i].GetContextMenuButton());
                            }
                        }
                    }
                }
                catch
                {
                }
            }
            foreach (BarItem item in barItemLst)
            {
                // A submenu with no children is left out.
                if ((item is BarSubItem) && (item as BarSubItem).ItemLinks.Count == 0)
                    continue;

                Command com = item.Tag as Command;
                if (com != null)
                    contextMenu.ItemLinks.Add(item, com.BeginGroup);
                else
                    contextMenu.ItemLinks.Add(item);
            }
            // Cancelling the popup avoids showing an empty menu.
            if (contextMenu.ItemLinks.Count == 0)
                e.Cancel = true;
        }
        #region ICommandManager Members

        /// <summary>
        /// An ICommand that is not a Command arrives as null.
        /// </summary>
        bool ICommandManager.Execute(ICommand sender)
        {
            return Execute(sender as Command);
        }

        bool ICommandManager.Status(ICommand sender)
        {
            return Status(sender as Command);
        }
        /// <summary>
        /// Проверяет, есть ли команда в меню контекстном меню
        /// </summary>
        /// <param name="sender"></param>
        /// <returns></returns>
        public virtual bool CanShowInContextMenu(ICommand sender)
        {
            // Accepts only commands registered in this control. Commands belonging to the form
            // depend on their Manager instead.
            if (commands.FindCommand(sender.CommandName) != null)
                return true;
            return false;
        }

        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
            // After this call, commands is null. UpdateStatus() then does nothing because
            // IsDisposed is true.
            if (disposing && ck != null)
                ck.Dispose();
            ck = null;
            commands = null;
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.panel1 = new IxsafenPanel();
            this.ck = new DevExpress.XtraBars.BarManager(this.components);
            this.bar = new DevExpress.XtraBars.Bar();
            this.statusStrip = new DevExpress.XtraBars.Bar();
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.contextMenu = new DevExpress.XtraBars.PopupMenu(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.ck)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.contextMenu)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 29);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(546, 252);
            this.panel1.TabIndex = 1;
            // 
            // ck
            // 
            this.ck.AllowCustomization = false;
            this.ck.AllowMoveBarOnToolbar = false;
            this.ck.AllowQuickCustomization = false;
            this.ck.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
            this.bar,
            this.statusStrip});
            this.ck.DockControls.Add(this.barDockControlTop);
            this.ck.DockControls.Add(this.barDockControlBottom);
            this.ck.DockControls.Add(this.barDockControlLeft);
            this.ck.DockControls.Add(this.barDockControlRight);
            this.ck.Form = this;
            this.ck.MaxItemId = 0;
            this.ck.StatusBar = this.statusStrip;
            // 
            // bar
            // 
            this.bar.BarName = "Custom 2";
            this.bar.DockCol = 0;
            this.bar.DockRow = 0;
            this.bar.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            this.bar.OptionsBar.AllowQuickCustomization = false;
            this.bar.OptionsBar.DrawDragBorder = false;
            this.bar.OptionsBar.UseWholeRow = true;
            this.bar.Text = "Custom 2";
            this.bar.Visible = false;
            // 
            // statusStrip
            // 
            this.statusStrip.BarName = "Custom 3";
            this.statusStrip.CanDockStyle = DevExpress.XtraBars.BarCanDockStyle.Bottom;
            this.statusStrip.DockCol = 0;
            this.statusStrip.DockRow = 0;
            this.statusStrip.DockStyle = DevExpress.XtraBars.BarDockStyle.Bottom;
            this.statusStrip.OptionsBar.AllowQuickCustomization = false;
            this.statusStrip.OptionsBar.DrawDragBorder = false;
            this.statusStrip.OptionsBar.UseWholeRow = true;
            this.statusStrip.Text = "Custom 3";
            this.statusStrip.Visible = false;
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.barDockControlTop.Location = new System.Drawing.Point(0, 0);
            this.barDockControlTop.Size = new System.Drawing.Size(546, 29);
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barDockControlBottom.Location = new System.Drawing.Point(0, 281);
            this.barDockControlBottom.Size = new System.Drawing.Size(546, 25);
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.barDockControlLeft.Location = new System.Drawing.Point(0, 29);
            this.barDockControlLeft.Size = new System.Drawing.Size(0, 252);
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.barDockControlRight.Location = new System.Drawing.Point(546, 29);
            this.barDockControlRight.Size = new System.Drawing.Size(0, 252);
            // 
            // contextMenu
            // 
            this.contextMenu.Manager = this.ck;
            this.contextMenu.Name = "contextMenu";
            this.contextMenu.BeforePopup += popupMenu_BeforePopup;
            // 
            // IxsafenUserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.Name = "IxsafenUserControl";
            this.ck.SetPopupContextMenu(this, this.contextMenu);
            this.Size = new System.Drawing.Size(546, 306);
            ((System.ComponentModel.ISupportInitialize)(this.ck)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.contextMenu)).EndInit();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Bottom bar owned by ck; it starts hidden.
        /// </summary>
        public DevExpress.XtraBars.Bar StatusStrip
        {
            get
            {
                return statusStrip;
            }

        }
    }
}
