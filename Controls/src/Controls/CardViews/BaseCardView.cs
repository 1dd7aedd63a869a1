/*
 * A base user control for card views. It holds the card, the list of shown objects, a dirty flag
 * and a command helper, and it asks whether to save whenever the objects are replaced, the view is
 * hidden or the view is shown again. The static CanShowView sets a view's index and objects, asks
 * the virtual check and takes the caption from ToString. OnLoad creates the command helper; before
 * that, UpdateStatus does nothing. It can check the first object out of the database and later
 * check the same object back in, and it builds the context menu from the helper's commands.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using System.ComponentModel;

using Service;

using Calculation.Interfaces;
using Calculation.Controls;
using Calculation.BaseControls;
using Calculation.Service;
using Calculation.Database;
using Calculation.Database.Service;

using DevExpress.XtraBars;

namespace Calculation.Controls.CardViews
{
    /// <summary>
    /// Базовая вью
    /// </summary>
	public class BaseCardView : XtraUserControl, ICommandManager
    {
        /// <summary>
        /// Dirty flag read by OnSave to decide whether to ask the user anything.
        /// </summary>
        bool _changed = false;

        /// <summary>
        /// Base sort key; the Order getter adds ViewIndex to it.
        /// </summary>
        int order = 0;

        protected CommandHelper manager;

        protected Card card;

        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        protected DevExpress.XtraBars.BarManager barManagerBase;
        protected DevExpress.XtraBars.PopupMenu popupMenu;

        private System.ComponentModel.IContainer components = null;

        public virtual bool changed
        {
            get
            {
                return _changed;
            }
            set
            {
                // The field is written only on a real change of value.
                if (value != _changed)
                {
                    _changed = value;
                }
            }
        }

        /// <summary>
        /// Объект, показываемый объектом
        /// </summary>
        ObjectBaseList objs;

        protected virtual ObjectBaseList objects
        {
            get
            {
                return objs;
            }
            set
            {
                objs = value;
            }
        }
        /// <summary>
        /// Бизнес объект показываемый карточкой
        /// </summary>
        public ObjectBase Object 
        {
            get
            {
                // Returns the list's First, or null when no list is set.
                if (objects != null)
                    return objects.First;
                else
                    return null;
            }
        }

        public Link Link 
        {
            get
            {
                // Null when the card has no "Link" entry, or when the entry is not a Link, because
                // of the as cast.
                if (card.CurrentObjectsDict.ContainsKey("Link"))
                    return card.CurrentObjectsDict["Link"] as Link;
                else
                    return null;
            }
        }

        /// <summary>
        /// Список объектов, показываемый вьюхой
        /// </summary>
        public ObjectBaseList Objects
        {
            get
            {
                return objects;
            }
            set
            {
                // Runs the save prompt for the old list before replacing it. The first assignment,
                // while the list is still null, asks nothing.
                if (objects != null)
                    OnSave();
                objects = value;
            }
        }
        /// <summary>
        /// Выполнить действия после изменения объектов
        /// </summary>
        /// <param name="action"></param>
        public void DoAfterObjectChanges(ObjectAction action)
        {
            // The action is not used; only the card is told that it changed.
            card.OnChanged();
        }

        /// <summary>
        /// Backing fields for ViewCount and ViewIndex.
        /// </summary>
        int tabCount = 1;
        int tabIndex = 0;

        /// <summary>
        /// Обработка сохранения изменений
        /// </summary>
        /// <param name="e"></param>
        public virtual bool OnSave(CancelEventArgs e = null)
        {
            // Writes nothing itself: it returns true only when the flag was set and the user
            // answered Yes, and otherwise returns false.
            if (changed)
            {
                // A cached card drops its changes without asking.
                if (card.UseCachedObject)
                {
                    changed = false;
                    return false;
                }

                MessageResult result = IxsafenMessage.ShowQuestion("Сохранить изменения?", MessageButtons.YesNoCancel);

                // Cancel keeps the flag set and cancels e when one is given. Yes and No both clear
                // the flag, but only Yes returns true.
                if (result == MessageResult.Cancel)
                {
                    if (e != null)
                        e.Cancel = true;
                }
                else
                {
                    changed = false;
                }

                if (result == MessageResult.Yes)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Обработка обновления карточки
        /// </summary>
        public virtual void OnReload()
        {

        }

        public CommandHelper Manager { get { return manager; } }

        public virtual int Order
        {
            get
            {
                // For example, an order of 80 at ViewIndex 1 gives 81, so views of one type sort
                // by their index.
                return order + ViewIndex;
            }
            set
            {
                order = value;
            }
        }

        string viewName;

        public string ViewName
        {
            get
            { return viewName; }
            set { viewName = value; }
        }

        /// <summary>
        /// Zero is turned into 1, while negative values are kept as they are.
        /// </summary>
        public int ViewCount { get { return tabCount; }  set { tabCount = value; if (tabCount == 0) tabCount = 1; } }
        public int ViewIndex { get { return tabIndex;  } set { tabIndex = value; } }

        bool initialized = false;

		/// <summary>
		/// Конструктор
		/// </summary>
        public BaseCardView()
        {
            InitializeComponent();
        }

        public BaseCardView(Card card, ObjectBaseList obj, bool init)
		{
            objects = obj;
            this.card = card;

            
            // When init is false, no layout is built and Initialized stays false, so
            // barManagerBase and popupMenu stay null.
            if (!DesignMode)
                if (init)
                {
                    InitializeComponent();
                    Initialized = true;
                }
        }

        /// <summary>
        /// Обработка события загрузки представления
        /// </summary>
        /// <param name="e"></param>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);

            // The helper is created only here, with this view, the popup menu and the virtual
            // BarManager. UpdateStatus before load is a no-op.
            manager = new CommandHelper(this, null, popupMenu, BarManager);

            UpdateStatus();
        }

        public bool CanModify(DBObject obj)
        {
            // Editable when the object allows manual editing, or when the card is cached and the
            // object allows editing.
            return obj.CanManualEdit() || (card.UseCachedObject && obj.AllowEditing);
        }

        protected bool NeedCheckIn = false;

        private ObjectBase checkedOutObject;

        public virtual void CheckOut()
        {
            // Works on the first object only. Cached cards and objects that cannot be checked out
            // are skipped.
            ObjectBase obj = Objects[0];

            if (!card.UseCachedObject && obj.CanCheckOut())
            {
                DatabaseHelper.Connector.CheckOut(obj);

                obj.SetCheckOut();

                // Remembered so that CheckIn releases this same object even if Objects was
                // replaced in between.
                checkedOutObject = obj;
                NeedCheckIn = true;
            }
        }

        public virtual void CheckIn()
        {
            ObjectBase obj = Objects [0];

            // Does nothing unless a CheckOut succeeded. After it runs, the flag and the stored
            // object are cleared, so a second call is a no-op.
            if (NeedCheckIn)
            {
                if (checkedOutObject != null)
                    obj = checkedOutObject;

                DatabaseHelper.Connector.CheckIn(obj, true);

                obj.SetCheckIn();

                checkedOutObject = null;
                NeedCheckIn = false;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);

            // Hiding the view asks whether to save.
            if (!Visible)
                OnSave();
        }

        public virtual void ShowView()
        {
            OnSave();
        }

        protected virtual bool CanShowView()
        {
            // Default rule: at least one object.
            return (Objects != null && Objects.Count > 0);
        }

        public static bool CanShowView(Card card, BaseCardView view, ObjectBaseList obj, out string caption, int viewIndex)
        {
            // Setting Objects may run the save prompt for the view's previous list before the
            // virtual check runs on the new one.
            view.ViewIndex = viewIndex;
            view.Objects = obj;
            bool can = view.CanShowView();
            caption = view.ToString();

            return can;
        }

        #region Выполнение команд

        public void UpdateStatus()
        {
            if (manager != null)
                UpdateStatus(manager.Commands);
        }

        public virtual void UpdateStatus(CommandList commands)
        {
            // Asks the virtual Status for each command; the base Status returns false for every
            // command.
            for (int i = 0; i < commands.Count; i++)
            {
                Status(commands[i]);
            }
        }

        public virtual void FillContextMenu()
        {
            // Rebuilds the menu from scratch, refreshing each command's status first. Only
            // visible, enabled commands that their own manager allows are added, and each keeps
            // its group separator.
            popupMenu.LinksPersistInfo.Clear();
            for (int i = 0; i < manager.Commands.Count; i++)
            {
                Command c = manager.Commands[i];

                Status(c);
                BarItem b = c.GetContextMenuButton();

                if (c.Manager.CanShowInContextMenu(c) && c.Visible && c.Enabled)
                {
                    popupMenu.LinksPersistInfo.Add(new DevExpress.XtraBars.LinkPersistInfo(b) { BeginGroup = c.BeginGroup});
                }
            }
        }

        /// <summary>
        /// Base views handle no commands; subclasses override these three.
        /// </summary>
        public virtual bool Execute(ICommand sender)
        {
            return false;
        }

        public virtual bool Status(ICommand sender)
        {
            return false;
        }

        public virtual bool CanShowInContextMenu(ICommand sender)
        {
            return false;
        }

        #endregion Выполнение команд

        private void contextMenu_Opening(object sender, CancelEventArgs e)
        {
            FillContextMenu();
        }


        #region icon
        private void BaseCardView_Load(object sender, EventArgs e)
        {
        }
        #endregion

        /// <summary>
        /// Virtual so that a subclass can hand the command helper another bar manager.
        /// </summary>
        protected virtual BarManager BarManager { get { return barManagerBase; } }

        private void popupMenu_BeforePopup(object sender, CancelEventArgs e)
        {
            // Refreshes command statuses just before the menu opens.
            UpdateStatus();
        }

        public bool Initialized { get => initialized; set => initialized = value; }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.barManagerBase = new DevExpress.XtraBars.BarManager(this.components);
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.popupMenu = new DevExpress.XtraBars.PopupMenu(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.barManagerBase)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenu)).BeginInit();
            this.SuspendLayout();
            // 
            // barManagerBase
            // 
            this.barManagerBase.DockControls.Add(this.barDockControlTop);
            this.barManagerBase.DockControls.Add(this.barDockControlBottom);
            this.barManagerBase.DockControls.Add(this.barDockControlLeft);
            this.barManagerBase.DockControls.Add(this.barDockControlRight);
            this.barManagerBase.Form = this;
            this.barManagerBase.MaxItemId = 0;
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.barDockControlTop.Location = new System.Drawing.Point(0, 0);
            this.barDockControlTop.Size = new System.Drawing.Size(583, 0);
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barDockControlBottom.Location = new System.Drawing.Point(0, 468);
            this.barDockControlBottom.Size = new System.Drawing.Size(583, 0);
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.barDockControlLeft.Location = new System.Drawing.Point(0, 0);
            this.barDockControlLeft.Size = new System.Drawing.Size(0, 468);
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.barDockControlRight.Location = new System.Drawing.Point(583, 0);
            this.barDockControlRight.Size = new System.Drawing.Size(0, 468);
            // 
            // popupMenu
            // 
            this.popupMenu.Manager = this.barManagerBase;
            this.popupMenu.Name = "popupMenu";
            this.popupMenu.BeforePopup += new System.ComponentModel.CancelEventHandler(this.popupMenu_BeforePopup);
            // 
            // BaseCardView
            // 
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.Name = "BaseCardView";
            this.barManagerBase.SetPopupContextMenu(this, this.popupMenu);
            this.Size = new System.Drawing.Size(583, 468);
            this.Load += new System.EventHandler(this.BaseCardView_Load);
            ((System.ComponentModel.ISupportInitialize)(this.barManagerBase)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenu)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }

    /// <summary>
    /// Список вьюх
    /// </summary>
    class BaseCardViewList : System.Collections.Generic.List<BaseCardView>
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        public BaseCardViewList()
        {
        }
    }

}
