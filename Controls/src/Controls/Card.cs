/*
 * Shows one or more database objects as a set of tabbed views inside a group control. The group
 * control's header carries the object's caption, status button and flag buttons. Assigning
 * CurrentObjects, or CurrentObj which wraps one object in a list, runs CustomizeCard.
 * CustomizeCard collects view types from the instance GetViews event, seeded with viewsTypes, and
 * from the static GetViewsStatic event. It builds ViewTab pages when the navigator is empty, shows
 * or hides each tab through BaseCardView.CanShowView, and then picks the active tab. UpdateHeader
 * rebuilds the header from the object's flags. Header button presses go through CustomButtonClick,
 * which changes flags or status on the target objects and marks the selected view changed.
 * Switching tabs saves the outgoing view first.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using Calculation.Database;
using Calculation.BaseControls;
using Calculation.Service;
using Service;
using Calculation.Controls.CardViews;
using Calculation.Interfaces;
using Calculation.Controls.Dialogs;
using Calculation.Controls.Setting;
using Calculation.Forms;
using System.ComponentModel;
using DevExpress.XtraBars.Docking2010;
using DevExpress.XtraEditors.ButtonsPanelControl;

namespace Calculation.Controls
{
    /// <summary>
    /// Delegate GetViews_EventHandler represents the method to execute on
    /// the GetViews event. It takes two parameters:
    /// sender - the Card which initiates the event.
    /// e - A GetViews_EventArgs object that contains the event data.
    /// </summary>
    public delegate void GetViews_EventHandler(Card sender, GetViews_EventArgs e);

    /// <summary>
    /// Карточка объекта или отображение списка объектов
    /// </summary>
    public class Card : IxsafenUserControl, IMessagesLocked
    {
        /// <summary>
        /// Every ViewTab that CustomizeCard built, whether shown or hidden. Navigator.Pages holds
        /// only the shown subset, and Dispose disposes each entry here.
        /// </summary>
        private List<CardViews.ViewTab> tabs = new List<CardViews.ViewTab>();
        /// <summary>
        /// Созданные представления
        /// </summary>
        internal List<Type> AllViewsTypes = new List<Type>();
        private EventHandler changed;
        /// <summary>
        /// Shared by all cards. The static constructor fills it with sixteen types, and the
        /// StaticViewsTypes setter can replace it. Init reads it when each card is constructed.
        /// </summary>
        private static List<Type> sviewsTypes = new List<Type>();
        private static GetViews_EventHandler getViewsStatic;
        /// <summary>
        /// Per-card view types after the user filter in Init. CustomizeCard passes them as the
        /// starting list for the GetViews event.
        /// </summary>
        private List<Type> viewsTypes = new List<Type>();
        private GetViews_EventHandler getViews;
        private EventHandler currentViewChanged;

        private bool lockMessages = false;
        /// <summary>
        /// Nesting counter: each LockChanged adds one, and each UnLockChanged removes one down to
        /// zero.
        /// </summary>
        private int lockedChange = 0;
        /// <summary>
        /// Nesting counter read by Refresh through IsLockedRefresh.
        /// </summary>
        private int lockedRefresh = 0;
        private bool useCachedObject = false;
        private bool saveObject = true;
        private ObjectBaseList currentObjects;
        private ContentObjectRow contentObjectRow;
        /// <summary>
        /// Keyed bag shared with views. UpdateHeader checks it for the key
        /// "FormCardViewNotShowControl", and Dispose sets it to null.
        /// </summary>
        private Dictionary<string, object> currentObjectsDict = new Dictionary<string, object>();

        /// <summary>
        /// Stored only; nothing in this class reads the value.
        /// </summary>
        public bool LockMessages
        {
            get
            {
                return lockMessages;
            }
            set
            {
                lockMessages = value;
            }
        }

        /// <summary>
        /// Calls nest, so each one needs a matching UnLockChanged. For example, two locks followed
        /// by one unlock leave IsLockedChanged true.
        /// </summary>
        public void LockChanged()
        {
            lockedChange++;
        }

        /// <summary>
        /// The counter stops at zero. Without that, extra unlocks could drive it negative, and a
        /// later LockChanged would then bring it only back to zero and not lock anything.
        /// </summary>
        public void UnLockChanged()
        {
            if (lockedChange > 0)
                lockedChange--;
        }

        public bool IsLockedChanged
        {
            get
            {
                return lockedChange > 0 ? true : false;
            }
        }

        /// <summary>
        /// Same nesting rule as LockChanged, and it suspends Refresh until it is matched by
        /// UnLockRefresh.
        /// </summary>
        public void LockRefresh()
        {
            lockedRefresh++;
        }

        /// <summary>
        /// The counter stops at zero for the same reason as in UnLockChanged.
        /// </summary>
        public void UnLockRefresh()
        {
            if (lockedRefresh > 0)
                lockedRefresh--;
        }

        public bool IsLockedRefresh
        {
            get
            {
                return lockedRefresh > 0 ? true : false;
            }
        }

        /// <summary>
        /// In this class the flag only changes the header padding in UpdateHeader: a top padding of
        /// 7 instead of 5.
        /// </summary>
        public bool UseCachedObject
        {
            get
            {
                return useCachedObject;
            }
            set
            {
                useCachedObject = value;
            }
        }

        /// <summary>
        /// Получить текущий объект
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public ObjectBase CurrentObj
        {
            get
            {
                // The Count > 0 and Count <= 1 tests together mean exactly one object. With two or
                // more selected objects, or an empty list, the getter returns null.
                if (CurrentObjects != null && CurrentObjects.Count > 0 && CurrentObjects.Count <= 1)
                {
                    return CurrentObjects[0];
                }
                else
                    return null;
            }
            set
            {
                // A null value gives an empty list, not null. The CurrentObjects setter still runs
                // CustomizeCard for it, but that method builds tabs only when objects are present.
                ObjectBaseList smb = new ObjectBaseList();
                if (value != null)
                    smb.Add(value);
                CurrentObjects = smb;
            }
        }

        /// <summary>
        /// Получить текущий выбранный объект
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public DBObject CurrentViewObject
        {
            get
            {
                // The header and the tooltip use this. They prefer the first object of the
                // selected tab and fall back to CurrentObj when no tab is selected or the tab
                // holds no objects.
                if (SelectedView != null && SelectedView.Objects.Count > 0)
                {
                    return SelectedView.Objects[0];
                }
                else
                    return CurrentObj;
            }
        }
        /// <summary>
        /// Признак сохранять объект
        /// </summary>
        public bool SaveObject
        {
            get
            {
                return saveObject;
            }
            set
            {
                saveObject = value;
            }
        }

        /// <summary>
        /// Обновить
        /// </summary>
        public override void Refresh()
        {
            // While refresh is locked, the whole call is skipped, including the base control's
            // refresh, not only the view's.
            if (!IsLockedRefresh)
            {
                if (SelectedView != null)
                    SelectedView.Refresh();
                base.Refresh();
            }
        }

        /// <summary>
        /// Предварительная обработка комманд
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="keyData"></param>
        /// <returns></returns>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            return base.ProcessCmdKey(ref msg, keyData);
        }

        #region Events
        /// <summary>
        /// Событие - изменен объект
        /// </summary>
        public event EventHandler Changed
        {
            add
            {
                changed += value;
            }
            remove
            {
                changed -= value;
            }
        }

        /// <summary>
        /// Вызов обработчиков событий Changed
        /// </summary>
        public virtual void OnChanged()
        {
            // Raised with EventArgs.Empty, and only when at least one handler is subscribed.
            if (changed != null)
                changed(this, EventArgs.Empty);
        }

        private void OwnLinks_StructureChanged(object sender, EventArgs e)
        {
        }
        #endregion
        #region Private Section
        /// <summary>
        /// Получение объекта вкладки
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public ICardForm CardForm
        {
            get
            {
                // Try to find parent form
                Control parentControl = Parent;
                // Walks up the parent chain and returns the nearest ancestor that implements
                // ICardForm. It returns null when the card is not hosted in one, and RemoveElement
                // depends on a non-null result.
                while (parentControl != null)
                {
                    if (parentControl is ICardForm)
                    {
                        return (ICardForm)parentControl;
                    }
                    parentControl = parentControl.Parent;
                }
                return null;
            }
        }
        /// <summary>
        /// Получить текущие выбранные объекты
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public ObjectBaseList CurrentObjects
        {
            get
            {
                return currentObjects;
            }
            set
            {
                // Any non-null assignment runs CustomizeCard, even when the same list is assigned
                // again. Assigning null only clears the field and leaves the tabs as they are.
                currentObjects = value;
                if (currentObjects != null)
                    CustomizeCard();
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public ContentObjectRow ContentObjectRow
        {
            get
            {
                return contentObjectRow;
            }
            set
            {
                contentObjectRow = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public Dictionary<string, object> CurrentObjectsDict
        {
            get
            {
                // Returns the live dictionary, so callers add and remove keys directly. It returns
                // null after Dispose.
                return currentObjectsDict;
            }
        }

        /// <summary>
        /// Статичсисок типов представлений
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        static public List<Type> StaticViewsTypes
        {
            get
            {
                return sviewsTypes;
            }
            set
            {
                // A null or empty list is ignored, so the shared list can't be cleared this way. A
                // replacement affects only cards constructed later, because Init copies from it at
                // construction.
                if (value == null || value.Count == 0)
                    return;
                sviewsTypes = value;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public List<Type> ViewsTypes
        {
            get
            {
                return viewsTypes;
            }
            set
            {
                // A null or empty list is ignored. The new types are used at the next
                // CustomizeCard, but tabs are built only when the navigator has no pages, so
                // already built tabs keep their old types.
                if (value == null || value.Count == 0)
                    return;
                viewsTypes = value;
            }
        }
        #endregion        // private section

        #region Текущая вкладка
        /// <summary>
        /// Получить выбраную вкладку
        /// </summary>
        /// <value>The selected view.</value>
        public BaseCardView SelectedView
        {
            get
            {
                // Assumes every navigator page is a ViewTab. Any other page type makes the cast
                // yield null, and reading View then throws.
                if (this.Navigator.SelectedPage != null)
                    return (this.Navigator.SelectedPage as ViewTab).View;
                else
                    return null;
            }
        }
        #endregion
        #region Статичские методы
        /// <summary>
        /// Static, so one subscription receives the request from every Card's CustomizeCard until
        /// it is removed.
        /// </summary>
        public static event GetViews_EventHandler GetViewsStatic
        {
            add
            {
                getViewsStatic += value;
            }
            remove
            {
                getViewsStatic -= value;
            }
        }

        void OnGetViewsStatic(Card sender, GetViews_EventArgs e)
        {
            // Raises the static event with this card as sender, so shared handlers can tell cards
            // apart.
            if (getViewsStatic != null)
                getViewsStatic(sender, e);
        }
        #endregion
        #region Методы
        /// <summary>
        /// Добавление события
        /// </summary>
        public event GetViews_EventHandler GetViews
        {
            add
            {
                getViews += value;
            }
            remove
            {
                getViews -= value;
            }
        }

        /// <summary>
        /// Произошел запрос показать список представлений
        /// </summary>
        /// <param name="e"></param>
        void OnGetViews(Card sender, GetViews_EventArgs e)
        {
            if (getViews != null)
                getViews(sender, e);
        }

        /// <summary>
        /// Отобразить вкладку с формой
        /// </summary>
        /// <param name="formName"></param>
        public void ShowView(string formName)
        {
            // The loop does not stop at the first match. If several FormCardView tabs share the
            // form name, the last one ends up selected. The foreach casts every page to ViewTab.
            foreach (ViewTab page in this.Navigator.Pages)
            {
                if (page.View is FormCardView)
                {
                    if ((page.View as FormCardView).FormName == formName)
                        this.Navigator.SelectedPage = page;
                }
            }
        }

        /// <summary>
        /// Отобразить вкладку с типом
        /// </summary>
        /// <param name="formName"></param>
        public void ShowView(Type t)
        {
            // Matches on the exact ViewType, so a derived type is not matched. When a type
            // produced several tabs (ViewCount > 1), the last matching tab is the one left
            // selected.
            foreach (CardViews.ViewTab page in this.Navigator.Pages)
            {
                if (page.ViewType.Equals(t))
                    this.Navigator.SelectedPage = page;
            }
        }

        /// <summary>
        /// Событие - изменена текущая вкладка
        /// </summary>
        public event EventHandler CurrentViewChanged
        {
            add
            {
                currentViewChanged = (EventHandler)Delegate.Combine(currentViewChanged, value);
            }
            remove
            {
                currentViewChanged = (EventHandler)Delegate.Remove(currentViewChanged, value);
            }
        }

        /// <summary>
        /// Произошло событие изменения текущей вкладки
        /// </summary>
        private void OnCurrentViewChanged()
        {
            // Raised from Navigator_SelectedPageChanged, after the navigator has switched pages.
            if (currentViewChanged != null)
                currentViewChanged(this, new EventArgs());
        }
        /// <summary>
        /// Получить текущую вкладку
        /// </summary>
        /// <returns></returns>
        public BaseCardView GetCurrentView()
        {
            // Same lookup as SelectedView, under the same rule that each page must be a ViewTab.
            if (this.Navigator.SelectedPage != null)
                return (this.Navigator.SelectedPage as ViewTab).View;
            else
                return null;
        }
        /// <summary>
        /// Получить вкладку по индексу
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public BaseCardView GetView(int index)
        {
            // Only the upper bound is checked here. An index at or past Count returns null.
            if (index < this.Navigator.Pages.Count)
                if (this.Navigator.Pages[index] != null)
                    return (this.Navigator.Pages[index] as ViewTab).View;
            return null;
        }
        /// <summary>
        /// Поиск позиции для вставки выкладки
        /// </summary>
        /// <param name="order"></param>
        /// <returns></returns>
        int FindTabOrder(int order)
        {
            // Scans from the last page backwards and returns the position just after the last page
            // whose Order is lower. For pages with orders [5, 1000, 1002], order 1001 gives 2.
            // Order 1000 gives 1, so it goes before the page with the equal order. An order below
            // all others gives 0.
            for (int i = this.Navigator.Pages.Count - 1; i >= 0; i--)
            {
                ViewTab vt = this.Navigator.Pages[i] as ViewTab;
                if (vt.Order < order)
                    return i + 1;
            }
            return 0;
        }
        /// <summary>
        /// Коллекция открытых вкладок
        /// </summary>
        public IxsafenTabPageCollection Pages
        {
            get
            {
                return Navigator.Pages;
            }
        }

        /// <summary>
        /// True while CustomizeCard runs, and reset in its finally block.
        /// </summary>
        bool customizing = false;

        private void CustomizeCard()
        {
            // Without a database connector, nothing about the card changes, not even the header.
            if (DatabaseHelper.Connector == null)
                return;
            string lastUniqueName = null;
            // Remembers which tab was selected so the same tab can be selected again after tabs
            // are shown or hidden.
            if (Navigator.SelectedPage != null && Navigator.SelectedPage is ViewTab)
                lastUniqueName = (Navigator.SelectedPage as ViewTab).UniqueName;
            if (DesignMode)
                return;
            // Window updating, the card layout and the navigator layout are all released in the
            // outer finally, so an exception part-way through still restores them.
            Win32.WinLockWindowUpdate(this.Handle);
            this.SuspendLayout();
            Navigator.SuspendLayout();
            try
            {
            customizing = true;
            List<Type> allviewsTypes = new List<Type>();
            //	Событие заполнения отображений только для текущего объекта
            GetViews_EventArgs e = new GetViews_EventArgs(currentObjects);
            e.ViewsTypes.AddRange(viewsTypes);
            OnGetViews(this, e);
            allviewsTypes.AddRange(e.ViewsTypes);

            //	Событие заполнения отображений для всех карточек
            e = new GetViews_EventArgs(currentObjects);
            OnGetViewsStatic(this, e);
            allviewsTypes.AddRange(e.ViewsTypes);

            // Tabs are rebuilt whenever the navigator is empty and there are objects. That
            // includes a card whose previous pass hid every tab. Otherwise the existing tabs are
            // reused and the collected types are not applied.
            if (Navigator.Pages.Count == 0 &&
                currentObjects != null &&
                currentObjects.Count > 0)
            {
                //	Создать список вкладок
                tabs = new List<ViewTab>();
                // Default order for views whose own Order is 0. The counter advances for every tab
                // built, including tabs with their own Order. Example: type A has ViewCount 2 and
                // Order 0, so it gets 1000 and 1001. Type B has Order 5, so it keeps 5 and the
                // counter reaches 1003. Type C has Order 0 and gets 1003.
                int order = 1000;
                foreach (Type t in allviewsTypes)
                {
                    string s;
                    // This first instance is used only to read ViewCount, and each tab gets its
                    // own fresh instance. Every type must have a constructor taking (Card,
                    // ObjectBaseList, bool), or Activator throws. A ViewCount of 0 adds no tab for
                    // that type.
                    BaseCardView bcv = (BaseCardView)Activator.CreateInstance(t, new object[] { this, currentObjects, false });
                    for (int i = 0; i < bcv.ViewCount; i++)
                    {
                        bcv = (BaseCardView)Activator.CreateInstance(t, new object[] { this, currentObjects, false });
                        ViewTab tab = new ViewTab(this, t, currentObjects);
                        // This text holds only until CanShowView supplies the caption for tabs
                        // that are shown.
                        s = bcv.ToString();
                        tab.Text = s;
                        bcv.ViewIndex = i;
                        tab.ViewIndex = i;
                        tab.View = bcv;
                        tab.Order = bcv.Order;
                        if (tab.Order == 0)
                        {
                            tab.Order = order;
                        }
                        // The key that the show and hide dictionaries use and that restores the
                        // selection. For example, type LinksCardView with ViewName "A" and index 0
                        // gives "LinksCardViewA0".
                        tab.UniqueName = tab.ViewType.Name + bcv.ViewName + tab.ViewIndex.ToString();
                        order++;
                        tabs.Add(tab);
                    }
                }
            }

            Dictionary<string, ViewTab> hideTabs = new Dictionary<string, ViewTab>();
            Dictionary<string, ViewTab> showTabs = new Dictionary<string, ViewTab>();

            // Held true while pages are removed and inserted, and cleared in the finally block
            // even if a step throws.
            Navigator.SuspendSelect = true;
            try
            {
                foreach (ViewTab tab in tabs)
                {
                    string s = null;
                    // Each tab is judged against the current objects. Tabs that are shown take the
                    // caption returned through s, and their object list is replaced.
                    if (BaseCardView.CanShowView(this, tab.View, currentObjects, out s, tab.ViewIndex))
                    {
                        tab.Text = s;
                        tab.Objects = currentObjects;
                        showTabs.Add(tab.UniqueName, tab);
                    }
                    else
                    {
                        hideTabs.Add(tab.UniqueName, tab);
                    }
                }
                // Hidden tabs are removed before any insert, so FindTabOrder places new tabs only
                // among pages that stay. Pages already present keep their position and are not
                // sorted again.
                foreach (KeyValuePair<string, ViewTab> el in hideTabs)
                {
                    if (Navigator.Pages.Contains(el.Value))
                        Navigator.Pages.Remove(el.Value);
                }
                foreach (KeyValuePair<string, ViewTab> el in showTabs)
                {
                    if (!Navigator.Pages.Contains(el.Value))
                    {
                        int index = FindTabOrder(el.Value.Order);
                        Navigator.Pages.Insert(index, el.Value);
                    }
                }
            }
            finally
            {
                Navigator.SuspendSelect = false;
            }
            // Заполнение закладок видов
            UpdateHeader();

            // Установка активной закладки
            ViewTab tab_o = null;
            // The previous tab is restored only if it is still shown. A tab whose UniqueName
            // contains "FormCardView" is never restored, and the card falls back to the first
            // page, as it also does when the restored tab is not visible.
            if (lastUniqueName != null && showTabs.ContainsKey(lastUniqueName))
                tab_o = showTabs[lastUniqueName];
            if (tab_o != null && tab_o.UniqueName.Contains("FormCardView"))
            {
                tab_o = null;
            }
            if ((tab_o == null || tab_o.Visible == false) && Navigator.Pages.Count > 0)
            {
                tab_o = this.Navigator.Pages[0] as ViewTab;
            }

            if (tab_o != null)
            {
                // When the target is already selected, no selection change happens, so the view is
                // created if it is missing or uninitialized and then given the objects and shown
                // here. Otherwise setting SelectedPage goes through the navigator's Selecting
                // handler, which saves the old view, and its SelectedPageChanged handler.
                if (this.Navigator.SelectedPage == tab_o)
                {
                    BaseCardView view = (this.Navigator.SelectedPage as ViewTab).View;
                    if (view == null || view.Initialized == false)
                        (this.Navigator.SelectedPage as ViewTab).CreateView();
                    view = (this.Navigator.SelectedPage as ViewTab).View;
                    if (view != null)
                    {
                        view.Objects = currentObjects;
                        view.ShowView();
                    }
                }
                else
                    this.Navigator.SelectedPage = tab_o;
            }
            UpdateHeader();
            }
            finally
            {
                // Undoes the window lock, the customizing flag and both suspended layouts in every
                // case, including the early-exit-free exception path.
                customizing = false;
                Win32.WinLockWindowUpdate(IntPtr.Zero);
                this.Navigator.ResumeLayout(false);
                this.ResumeLayout(true);
            }
        }

        private void CustomizeCard1()
        {
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
        }


        #endregion        // методы

        static Card()
        {
            // Default view types shared by all cards. After user filtering in Init, this sequence
            // is the order in which tabs are built, so it decides default tab order among views
            // whose Order is 0.
            sviewsTypes.Add(typeof(FormCardView));
            sviewsTypes.Add(typeof(DocumentCardView));
            sviewsTypes.Add(typeof(ObjectPropsCardView));
            sviewsTypes.Add(typeof(LinkPropsCardView));
            sviewsTypes.Add(typeof(LinksCardView));
            sviewsTypes.Add(typeof(DocsCardView));
            sviewsTypes.Add(typeof(VersionsCardView));
            sviewsTypes.Add(typeof(ChildsForParentObjectCardView));
            sviewsTypes.Add(typeof(ApplicabilityCardView));
            sviewsTypes.Add(typeof(ChildsCardView));
            sviewsTypes.Add(typeof(PermissionsCardView));
            sviewsTypes.Add(typeof(WorkCalendarCardView));
            sviewsTypes.Add(typeof(HistoryCardView));
            sviewsTypes.Add(typeof(HistoryCardViewObject));
            sviewsTypes.Add(typeof(HistoryCardViewLink));
            sviewsTypes.Add(typeof(SignsCardView));
        }

        /// <summary>  Создает объект карточки.
        /// </summary>
        public Card()
        {
            // Painting styles are set before the child controls are created.
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.DoubleBuffer, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            InitializeComponent();
            if (!DesignMode)
            {
                Init();
            }
            // Supplies the header tooltip text, but only while the mouse is over the caption area.
            ixsafenGroupControl.ToolTipController.GetActiveObjectInfo += ToolTipController_GetActiveObjectInfo;
        }

        /// <summary>
        /// Формирует список доступных представлений карточки
        /// </summary>
        private void Init()
        {
            // Fills viewsTypes only when a data schema exists; otherwise the empty initial list
            // stays.
            if (!DesignMode)
            {
                if (DataSchema.Instance != null)
                {
                    List<Type> views = new List<Type>();
                    AllViewsTypes = new List<Type>();
                    AllViewsTypes.AddRange(sviewsTypes);
                    //Проверка видимости закладок
                    foreach (Type t in sviewsTypes)
                    {
                        // No current user, or the user with Id 1, gets every type. Any other user
                        // gets the types whose Name is not in CardInVisibleViewsArray. If the
                        // options instance or that array is null, no type is added and viewsTypes
                        // ends up empty.
                        if (User.CurrentUser == null || User.CurrentUser.Id == 1)
                        {
                            //Если система не работает или пользователь - администратор
                            views.Add(t);
                        }
                        else
                        {
                            if (ControlsOptions.Instance != null && ControlsOptions.Instance.CardInVisibleViewsArray != null && !ControlsOptions.Instance.CardInVisibleViewsArray.Contains(t.Name))
                            {
                                views.Add(t);
                            }
                        }
                    }
                    viewsTypes = views;
                }
            }
            // Runs even without a schema. With no current objects, it only hides the header
            // caption.
            UpdateHeader();
        }

        /// <summary>  Открывает выбранную карточку документа
        /// </summary>
        public void OpenSelectedCard()
        {

            // Needs a selected view. For a FormCardView, the objects come from its form control
            // instead of the view. Only the first object is opened.
            DBObjectList objList = SelectedView.Objects;
            if (SelectedView is FormCardView)
            {
                objList = (SelectedView as FormCardView).FormControl.Objects;
            }
            Dialogs.CardForm.Execute(objList.First, false);
        }

        private void ToolTipController_GetActiveObjectInfo(object sender, DevExpress.Utils.ToolTipControllerGetActiveObjectInfoEventArgs e)
        {
            // Tooltip text is built only over the group control's caption. If the object has no
            // chapter, the text starts as null, and the first += gives a string that begins with a
            // line break. If there is no ObjectBase, e.Info is left unset and no tooltip appears.
            if (e.SelectedControl != ixsafenGroupControl)
                return;
            if (!ixsafenGroupControl.GetCaptionBounds().Contains(e.ControlMousePosition))
                return;
            string text = null;
            ObjectBase objectBase = CurrentViewObject as ObjectBase;
            if (objectBase != null)
            {
                BaseChapter ch = objectBase.Chapter;
                if (ch != null)
                    text = "Раздел: " + ch.ToString();
                string userName = "";
                // An owner id that no user matches leaves empty quotes after "Владелец".
                User user = DataSchema.Instance.AllUsers.FindById(objectBase.OwnerId) as User;
                if (user != null)
                    userName = user.Caption;
                text += Environment.NewLine + $"Владелец '{userName}'";
                // The line for the user holding the object for editing is added only when UserId
                // is positive.
                if (objectBase.UserId > 0)
                {
                    userName = "";
                    user = DataSchema.Instance.AllUsers.FindById(objectBase.UserId) as User;
                    if (user != null)
                        userName = user.Caption;
                    text += Environment.NewLine + $"Взят на изменение пользователем '{userName}'";
                }
                text += Environment.NewLine + $"Время создания '{objectBase.CreationTime.ToString()}'";
                text += Environment.NewLine + $"Время изменения '{objectBase.ChangedTime.ToString()}'";
            }

            if (text != null)
            {
                DevExpress.Utils.ToolTipControlInfo tt = new DevExpress.Utils.ToolTipControlInfo(ixsafenGroupControl, text);
                e.Info = tt;
            }
        }

        /// <summary>  Реакция на не нажатие кнопки в группе контролов.
        /// </summary>
        /// <param name="sender">Объект, вызвавший событие.</param>
        /// <param name="e">Параметры события.</param>
        private void ixsafenGroupControl_CustomButtonUnchecked(object sender, BaseButtonEventArgs e)
        {
            // Unchecking is handled exactly like a click; the tag name decides the action.
            CustomButtonClick(e);
        }

        /// <summary>  Реакция на нажатие кнопки в группе контролов.
        /// </summary>
        /// <param name="sender">Объект, вызвавший событие.</param>
        /// <param name="e">Параметры события.</param>
        private void ixsafenGroupControl_CustomButtonChecked(object sender, BaseButtonEventArgs e)
        {
            CustomButtonClick(e);
        }
        /// <summary>  Реакция на действия происходящие с кнопкой дополнительного интерфейса.
        /// </summary>
        private void CustomButtonClick(BaseButtonEventArgs e)
        {
            // The target objects are the selected view's objects only for an ObjectPropsCardView
            // that holds some. Otherwise the target is a one-item list of CurrentViewObject. The
            // Count test runs only after the type test succeeds, so objs is not null there.
            ObjectBase cur = CurrentViewObject as ObjectBase;
            ObjectBaseList objs = SelectedView != null ? SelectedView.Objects : null;
            if (!(SelectedView is ObjectPropsCardView) || objs.Count == 0)
            {
                objs = new ObjectBaseList(cur);
            }

            // Every header button must carry a CardObjectTag. Tag names with no case below, such
            // as "Locked" or "BaseVersion", only lead to UpdateHeader.
            CardObjectTag tag = (e.Button as ButtonControl).Tag as CardObjectTag;
            switch (tag.Name)
            {
                case "ShowHistory":
                    // Opens a history form for CurrentViewObject only, whatever the target list
                    // holds.
                    HistoryViewForm hf = new HistoryViewForm(ServiceManager.Instance.MainForm);
                    hf.CurrentObject = cur;
                    Database.API.AddDocument(hf);
                    break;
                case "Status":
                    // Requires the current object to be a Row. The choice offers the statuses
                    // allowed from the current one plus a synthetic row flagged OutOfSchema with
                    // the caption "Статус не выбран".
                    if ((cur as Row).ChapterElement.StatusSchema != null)
                    {
                        ObjectBaseList resultAvailableState = (cur as Row).ChapterElement.StatusSchema.GetAvailableNewStatus((cur as Row)["Status"] as StatusRow).ToObjectsList();
                        dynamic emptyStatus = (cur as Row).Part.FindChapter("Status").CreateObject() as StatusRow;
                        emptyStatus.SetFlag(ObjectFlags.OutOfSchema);
                        emptyStatus.Status_Caption = "Статус не выбран";
                        resultAvailableState.Add(emptyStatus);
                        ObjectBase newStatus = API.SelectObject(resultAvailableState, "");
                        if (newStatus != null)
                        {
                            foreach (DBObject dbo in objs)
                            {
                                ObjectBase o = dbo as ObjectBase;
                                if (o != null)
                                {
                                    // The "no status" choice is recognised by its caption, so any
                                    // chosen row with that same caption clears Status on every
                                    // target instead of being assigned.
                                    if (newStatus.Caption == "Статус не выбран")
                                    {
                                        (o as Row)["Status"] = null;
                                    }
                                    else
                                        (o as Row)["Status"] = newStatus;
                                }
                            }
                        }
                    }
                    // The view is marked changed even when the dialog returns nothing or the
                    // chapter element has no status schema.
                    if (SelectedView != null)
                        SelectedView.changed = true;
                    break;
                case "Imported":
                    // Each object is toggled on its own. In a mixed selection, objects that have
                    // the flag lose it and the others gain it. Each toggled object is marked
                    // IsChanged.
                    foreach (DBObject dbo in objs)
                    {
                        ObjectBase o = dbo as ObjectBase;
                        if (o != null)
                        {
                            if (o.FlagExist(ObjectFlags.Imported_fl))
                                o.ResetFlag(ObjectFlags.Imported_fl);
                            else
                                o.SetFlag(ObjectFlags.Imported_fl);
                            o.IsChanged = true;
                        }
                    }
                    if (SelectedView != null)
                        SelectedView.changed = true;
                    break;
                // Same per-object toggle as "Imported", applied to ImportChanged_fl.
                case "ImportChanged":
                    foreach (DBObject dbo in objs)
                    {
                        ObjectBase o = dbo as ObjectBase;
                        if (o != null)
                        {
                            if (o.FlagExist(ObjectFlags.ImportChanged_fl))
                                o.ResetFlag(ObjectFlags.ImportChanged_fl);
                            else
                                o.SetFlag(ObjectFlags.ImportChanged_fl);
                            o.IsChanged = true;
                        }
                    }
                    if (SelectedView != null)
                        SelectedView.changed = true;
                    break;
                // Same per-object toggle, applied to ImportNew_fl.
                case "ImportNew":
                    foreach (DBObject dbo in objs)
                    {
                        ObjectBase o = dbo as ObjectBase;
                        if (o != null)
                        {
                            if (o.FlagExist(ObjectFlags.ImportNew_fl))
                                o.ResetFlag(ObjectFlags.ImportNew_fl);
                            else
                                o.SetFlag(ObjectFlags.ImportNew_fl);
                            o.IsChanged = true;
                        }
                    }
                    if (SelectedView != null)
                        SelectedView.changed = true;
                    break;
                // Same per-object toggle, applied to MarkedDeleted_fl.
                case "MarkDeleted":
                    foreach (DBObject dbo in objs)
                    {
                        ObjectBase o = dbo as ObjectBase;
                        if (o != null)
                        {
                            if (o.FlagExist(ObjectFlags.MarkedDeleted_fl))
                                o.ResetFlag(ObjectFlags.MarkedDeleted_fl);
                            else
                                o.SetFlag(ObjectFlags.MarkedDeleted_fl);
                            o.IsChanged = true;
                        }
                    }
                    if (SelectedView != null)
                        SelectedView.changed = true;
                    break;
            }
            UpdateHeader();
        }

        /// <summary>  Обновляет заголовок карточки.
        /// </summary>
        public void UpdateHeader()
        {
            // When the dictionary holds this key, the header is left exactly as it was, buttons
            // included.
            bool show = CurrentObjectsDict.ContainsKey("FormCardViewNotShowControl");
            if (show)
                return;
            ObjectBase ob = CurrentViewObject as ObjectBase;

            // With no object, the caption is hidden and the method returns before the button list
            // is cleared, so earlier buttons remain.
            ixsafenGroupControl.ShowCaption = ob != null;
            if (ob == null)
                return;
            if (ob.Chapter != null)
            {
                ixsafenGroupControl.CaptionImage = ob.Chapter.Image as Image;
                ixsafenGroupControl.Text = ob.Chapter.Caption;
            }
            if (UseCachedObject)
                ixsafenGroupControl.Padding = new Padding(0, 7, 0, 0);
            else
                ixsafenGroupControl.Padding = new Padding(0, 5, 0, 0);
            this.Text = "Карточка  '" + ob.Caption + "'";

            ObjectStatusStripHelper.SetStatus(statusStrip, ob);
            UpdateStatus();
            string text = "";
            // Keyed by tag name, so each indicator appears at most once. Each entry becomes one
            // check button below.
            Dictionary<string, CardObjectTag> pList = new Dictionary<string, CardObjectTag>();
            if (ob != null)
            {
                if (ob is Row && ((ob as Row).ChapterElement != null))
                {
                    ChapterElement chel = (ob as Row).ChapterElement;
                    if (FlagsEditor.FlagExist(chel.ChapterElementFlags, ChapterElementFlagsEnum.IsSupportedCommitDocument))
                    {
                        if (chel.Properties["ItemApplied"] != null)
                        {
                            // Requires the ItemApplied value to be a bool. A value that is not a
                            // bool makes the cast throw.
                            bool ItemApplied = (bool)(ob as Row)["ItemApplied"];
                            if (ItemApplied)
                                pList.Add("DocCommited", new CardObjectTag("DocCommited", global::Service.IxsafenIcons.DocCommited, "Документ применен"));
                            else
                                pList.Add("DocCommited", new CardObjectTag("DocCommited", global::Service.IxsafenIcons.DocNonCommited, "Документ не применен"));
                        }
                    }
                }

                // Если версия база
                if (ob.Version == VersionType.BaseVersion)
                {
                    pList.Add("BaseVersion", new CardObjectTag("BaseVersion", global::Service.IxsafenIcons.BaseVersion, "Базовая версия"));
                }

                if (ob.Version == VersionType.CloneVersion)
                {
                    pList.Add("CloneVersion", new CardObjectTag("CloneVersion", global::Service.IxsafenIcons.CloneVersion, "Копия"));
                }

                // Locked holds a user id. The text names that user when the id is found, and
                // otherwise stays "Заблокирован".
                if (ob.Locked != 0)
                {
                    text = "Заблокирован";
                    User user = DataSchema.Instance.AllUsers.FindById(ob.Locked) as User;
                    if (user != null)
                        text += " пользователем " + user.Caption;
                    pList.Add("Locked", new CardObjectTag("Locked", global::Service.IxsafenIcons.Locked, text));
                }

                if (ob.ParentObjId != 0)
                {
                    pList.Add("HaveParentObject", new CardObjectTag("HaveParentObject", global::Service.IxsafenIcons.HaveParentObject, "Принадлежит объекту"));
                }

                if (ob.ParentId != Guid.Empty)
                {
                    pList.Add("HaveParent", new CardObjectTag("HaveParent", global::Service.IxsafenIcons.HaveParent, "Имеет родителя"));
                }


                if (ob.FlagExist(ObjectFlags.Replaced))
                {
                    pList.Add("Replaced", new CardObjectTag("Replaced", global::Service.IxsafenIcons.Replaced, "Заменён"));
                }

                if (ob.FlagExist(ObjectFlags.Fixed))
                {
                    pList.Add("Fixed", new CardObjectTag("Fixed", global::Service.IxsafenIcons.Fixed, "Зафиксирован", true, true));
                }

                if (ob.FlagExist(ObjectFlags.ImportChanged_fl))
                {
                    pList.Add("ImportChanged", new CardObjectTag("ImportChanged", global::Service.IxsafenIcons.ImportChanged, "Изменен при импорте", true, true));
                }

                if (ob.FlagExist(ObjectFlags.ImportNew_fl))
                {
                    pList.Add("ImportNew", new CardObjectTag("ImportNew", global::Service.IxsafenIcons.ImportNew, "Создан при импорте", true, true));
                }

                // Imported and MarkDeleted are always added, with the flag test passed where the
                // other indicators pass true. This lets them show as unchecked and be switched on
                // through CustomButtonClick.
                pList.Add("Imported", new CardObjectTag("Imported", global::Service.IxsafenIcons.Imported, "Импортирован", ob.FlagExist(ObjectFlags.Imported_fl), true));
                pList.Add("MarkDeleted", new CardObjectTag("MarkDeleted", global::Service.IxsafenIcons.MarkDeleted, "Объект помечен на удаление", ob.FlagExist(ObjectFlags.MarkedDeleted_fl), true));
            }

            // The header buttons are rebuilt from scratch on every call. The status push button
            // comes first, then the indicator check buttons.
            ixsafenGroupControl.CustomHeaderButtons.Clear();
            ixsafenGroupControl.CustomHeaderButtonsLocation = DevExpress.Utils.GroupElementLocation.AfterText;

            if (ob is Row && ((ob as Row).ChapterElement != null))
            {
                ChapterElement cel = (ob as Row).ChapterElement;
                if (cel.Properties["Status"] != null)
                {
                    // The status is resolved from the link guid through the active part's Status
                    // chapter. If no row is found, the button keeps the "Статус не выбран" text
                    // with no image. It is enabled when the object can be edited or checked out.
                    Guid statusId = (ob as IElementWithProperties).GetLinkValue("Status");
                    StatusRow statusRow = (Part.ActivePart.FindChapter(global::Service.GuidHelper.Status) as StatusChapter).GetStatusRow(statusId);
                    var statusTag = new CardObjectTag("Status", null, "Статус не выбран");

                    if (statusRow != null)
                    {
                        statusTag = new CardObjectTag("Status", statusRow.StatusImage as Image, statusRow.Caption);
                    }
                    var btn = new ButtonControl(statusTag.Text, statusTag.Image);
                    btn.Tag = statusTag;
                    btn.ToolTip = statusTag.Text;
                    btn.Properties.Style = DevExpress.XtraBars.Docking2010.ButtonStyle.PushButton;
                    bool enab = ob.CanEdit() || ob.CanCheckOut();
                    btn.Enabled = enab;
                    ixsafenGroupControl.CustomHeaderButtons.Add(btn);
                }
            }

            foreach (CardObjectTag rt in pList.Values)
            {

                ButtonControl bt = new ButtonControl(rt.Text, rt.Image);
                bt.Checked = rt.Setted;
                bt.Tag = rt;
                bt.ToolTip = rt.Text;
                bt.UseCaption = false;
                bt.Properties.Style = DevExpress.XtraBars.Docking2010.ButtonStyle.CheckButton;

                // Indicator buttons are enabled only when the object can be modified, whether or
                // not they are checked.
                bt.Enabled = ob.CanModify();
                ixsafenGroupControl.CustomHeaderButtons.Add(bt);
            }
        }

        private void ixsafenGroupControl_CustomButtonClick(object sender, BaseButtonEventArgs e)
        {
            CustomButtonClick(e);
        }

        private void ixsafenGroupControl_MouseClick(object sender, MouseEventArgs e)
        {
            // Clicks on the header outside its buttons let the user move objects to a subchapter.
            // This happens only for form or property views whose first object can be edited
            // manually and whose chapter has subchapters.
            if (!ixsafenGroupControl.GetButtonsBounds().Contains(e.Location))
            {
                if (SelectedView != null && SelectedView.Objects.Count > 0)
                {
                    ObjectBase column = SelectedView.Objects[0] ;
                    if (SelectedView is FormCardView || SelectedView is ObjectPropsCardView)
                    {
                        if (column.CanManualEdit() && column.Chapter.IChapter.GetSubChapters().Count > 0)
                        {
                            ChapterSelectorDlg chsd = new ChapterSelectorDlg(column.Chapter.IChapter, false);
                            chsd.ConfigTree.ShowSelections = false;
                            chsd.ConfigTree.ShowChildChapterElements = false;
                            chsd.ConfigTree.ShowNotManualAdd = false;
                            chsd.ConfigTree.ExpandAll();
                            if (chsd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                            {
                                BaseChapter ch = chsd.ConfigTree.SelectedChapter;
                                if (ch != null)
                                {
                                    Type chType, colType;
                                    chType = ch.GetDataType();
                                    foreach (ObjectBase columns in SelectedView.Objects)
                                    {
                                        colType = columns.Chapter.GetDataType();
                                        // A chosen chapter is applied only to objects whose
                                        // chapter has the same data type. Row objects also require
                                        // the same IChapter and are skipped otherwise. Every
                                        // object changed marks the view changed.
                                        if (chType != null && colType != null && chType.Equals(colType))
                                        {
                                            if (columns is Row)
                                            {
                                                if (ch.IChapter != columns.Chapter.IChapter)
                                                {
                                                    continue;
                                                }
                                            }
                                            columns.Chapter = ch;
                                            SelectedView.changed = true;
                                        }
                                    }

                                    UpdateHeader();
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Accepts every command without doing anything.
        /// </summary>
        public override bool Execute(Command sender)
        {
            return true;
        }

        /// <summary>
        /// Reports every command as available.
        /// </summary>
        public override bool Status(Command sender)
        {
            return true;
        }

        #region Drag-n-drop
        protected override void OnDragOver(DragEventArgs drgevent)
        {
            base.OnDragOver(drgevent);
        }



        #endregion		// Drag-n-drop	

        private void linkTree_AfterSelect(object sender, IxsafenTreeViewEventArgs e)
        {
        }

        private void Navigator_SelectedPageChanged(object sender, EventArgs e)
        {
            OnCurrentViewChanged();
        }

        private void Navigator_Selecting(object sender, DevExpress.XtraTab.TabPageCancelEventArgs e)
        {
            // Before another tab is selected, the outgoing view saves. It receives null rather
            // than cancel arguments, unlike the OnSave call from the form.
            if (Navigator.SelectedPage != null && (Navigator.SelectedPage as ViewTab).View != null)
                (Navigator.SelectedPage as ViewTab).View.OnSave(null);
        }

        /// <summary>
        /// При закрытии формы сохранить результаты
        /// </summary>
        /// <param name="e"></param>
        public void OnSave(System.ComponentModel.CancelEventArgs e)
        {
            // Passes the caller's cancel arguments to the selected view, so closing can be
            // cancelled by the view.
            if (Navigator.SelectedPage != null && (Navigator.SelectedPage as ViewTab).View != null)
                (Navigator.SelectedPage as ViewTab).View.OnSave(e);
        }

        /// <summary>
        /// Удаление элементов
        /// </summary>
        public bool RemoveElement(DBObject dboEl)
        {
            // The user confirms in DeleteListObjectsDialog; a null result means the action was
            // abandoned, and false is returned. Only the first object of the returned list is
            // deleted, and only if it can be deleted or is already marked deleted. On success, the
            // selected view must be a FormCardView and the card must sit in an ICardForm. The wait
            // form and the message lock are released in finally.
            bool rt = false;

            DBObjectList list = new DBObjectList(dboEl);

            list = DeleteListObjectsDialog.Execute(list);
            if (list != null)
            {
                Wait.ShowWaitForm();
                Database.Service.DBMessagesService.Lock(false);
                try
                {
                    ObjectBase o = list[0] as ObjectBase;

                    if ((o.CanDelete() || o.Deleted))
                    {
                        if (DatabaseHelper.Connector.DeleteObject(o))
                        {
                            rt = true;
                            FormCardView view = SelectedView as FormCardView;
                            view.changed = false;
                            CardForm.ReloadObjects(false);
                        }
                    }
                }
                finally
                {
                    Wait.HideWaitForm();
                    Database.Service.DBMessagesService.Unlock();
                }
            }
            return rt;
        }

        /// <summary>
        /// Navigator fills ixsafenGroupControl, which fills the card. Selecting saves the outgoing
        /// view and SelectedPageChanged raises CurrentViewChanged. Click, check and uncheck on
        /// header buttons all reach CustomButtonClick, and other clicks on the group control reach
        /// the chapter selector handler.
        /// </summary>
        void InitializeComponent()
        {
            Navigator = new IxsafenNavigator();
            ixsafenGroupControl = new BaseControls.IxsafenGroupControl();
            ((System.ComponentModel.ISupportInitialize)panel1).BeginInit();
            ((System.ComponentModel.ISupportInitialize)contextMenu).BeginInit();
            ((System.ComponentModel.ISupportInitialize)Navigator).BeginInit();
            ((System.ComponentModel.ISupportInitialize)ixsafenGroupControl).BeginInit();
            ixsafenGroupControl.SuspendLayout();
            SuspendLayout();

            // 
            // panel1
            // 
            panel1.Appearance.BackColor = SystemColors.Control;
            panel1.Appearance.Options.UseBackColor = true;
            panel1.Location = new System.Drawing.Point(0, 29);
            panel1.Size = new System.Drawing.Size(546, 254);

            Navigator.Dock = DockStyle.Fill;
            Navigator.Location = new System.Drawing.Point(2, 25);
            Navigator.Name = "Navigator";
            Navigator.SelectedIndex = -1;
            Navigator.SelectedPage = null;
            Navigator.Size = new System.Drawing.Size(542, 227);
            Navigator.TabIndex = 0;
            Navigator.SelectedPageChanged += new DevExpress.XtraTab.TabPageChangedEventHandler(Navigator_SelectedPageChanged);
            Navigator.Selecting += new DevExpress.XtraTab.TabPageCancelEventHandler(Navigator_Selecting);
            // 
            // ixsafenGroupControl
            // 
            ixsafenGroupControl.Appearance.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            ixsafenGroupControl.Appearance.Options.UseFont = true;
            ixsafenGroupControl.CaptionImagePadding = new Padding(0, 4, 4, 4);
            ixsafenGroupControl.CaptionLocation = DevExpress.Utils.Locations.Right;
            ixsafenGroupControl.Controls.Add(Navigator);
            ixsafenGroupControl.Dock = DockStyle.Fill;
            ixsafenGroupControl.Location = new System.Drawing.Point(0, 29);
            ixsafenGroupControl.Name = "ixsafenGroupControl";
            ixsafenGroupControl.Padding = new Padding(0, 5, 0, 0);
            ixsafenGroupControl.Size = new System.Drawing.Size(546, 254);
            ixsafenGroupControl.TabIndex = 6;
            ixsafenGroupControl.Text = "ixsafenGroupControl1";
            ixsafenGroupControl.CustomButtonClick += new BaseButtonEventHandler(ixsafenGroupControl_CustomButtonClick);
            ixsafenGroupControl.CustomButtonUnchecked += new BaseButtonEventHandler(ixsafenGroupControl_CustomButtonUnchecked);
            ixsafenGroupControl.CustomButtonChecked += new BaseButtonEventHandler(ixsafenGroupControl_CustomButtonChecked);
            ixsafenGroupControl.MouseClick += ixsafenGroupControl_MouseClick;
            // 
            // Card
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(ixsafenGroupControl);
            Name = "Card";
            ck.SetPopupContextMenu(this, contextMenu);
            Controls.SetChildIndex(panel1, 0);
            Controls.SetChildIndex(ixsafenGroupControl, 0);
            ((System.ComponentModel.ISupportInitialize)panel1).EndInit();
            ((System.ComponentModel.ISupportInitialize)contextMenu).EndInit();
            ((System.ComponentModel.ISupportInitialize)Navigator).EndInit();
            ((System.ComponentModel.ISupportInitialize)ixsafenGroupControl).EndInit();
            ixsafenGroupControl.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Удаление всех элементов
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // The base control is disposed first. Then the pages are cleared with selection
            // suspended, every built ViewTab is disposed, including hidden ones, and the object
            // references are dropped, so CurrentObjectsDict returns null afterwards.
            if( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose(disposing);

            if (disposing)
            {
                Navigator.SuspendSelect = true;
                Navigator.Pages.Clear();
                foreach (ViewTab t in tabs)
                {
                    t.Dispose();
                }
                tabs.Clear();
                currentObjects = null;
                currentObjectsDict = null;
                ContentObjectRow = null;
            }
        }

        /// <summary>
        /// Объект, содержащий все вкладки с объектами
        /// </summary>
        internal IxsafenNavigator Navigator;
        /// <summary>
        /// Hosts the navigator and shows the header caption, image, status and flag buttons and the
        /// caption tooltip.
        /// </summary>
        private BaseControls.IxsafenGroupControl ixsafenGroupControl;

    }
}
