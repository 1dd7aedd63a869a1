using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Calculation.Database;
using System.Drawing;
using Controls.Filters;
using Controls.Dialogs;
using Calculation.Controls.Dialogs;
using System.ComponentModel;
using Calculation.BaseControls;
using Calculation.Interfaces;
using System.Runtime.CompilerServices;
using System.Reflection;
using DevExpress.XtraBars.Docking;
using Calculation.Controls.CardViews;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraBars.Docking2010;
using DevExpress.XtraBars.Docking2010.Views;
using DevExpress.Utils.Serializing;
using System.Xml.Serialization;
using DevExpress.Utils;
using Service;

namespace Calculation.Controls
{
    /// <summary>
    /// cla
    /// </summary>
    public class StatusCommandCheckedHelper
    {
        /// <summary>
        /// cla
        /// </summary>
        private Dictionary<string, bool> dictionary = null;

        /// <summary>
        /// cla
        /// </summary>
        public StatusCommandCheckedHelper()
        {
            dictionary = new Dictionary<string, bool>();
        }

        /// <summary>
        /// Gets the status command checked.
        /// </summary>
        /// <param name="CommandName">Name of the command.</param>
        /// <returns></returns>
        public bool GetStatusCommandChecked(string CommandName)
        {
            // A command that is unknown or null counts as checked, so the default for every
            // command is true.
            if (CommandName != null && dictionary.ContainsKey(CommandName))
                return dictionary[CommandName];
            else
                return true;
        }

        /// <summary>
        /// Sets the status command checked.
        /// </summary>
        /// <param name="CommandName">Name of the command.</param>
        /// <param name="IsChecked">if set to <c>true</c> [is checked].</param>
        public void SetStatusCommandChecked(string CommandName, bool IsChecked)
        {
            if (CommandName != null)
            {
                // A key is kept only for commands that are unchecked. Checking a stored command
                // removes its key, and unchecking a command not yet stored adds it as false, so
                // the dictionary never holds a true value.
                if (dictionary.ContainsKey(CommandName) & IsChecked)
                    dictionary.Remove(CommandName);
                else if (!dictionary.ContainsKey(CommandName) && !IsChecked)
                    dictionary[CommandName] = false;
            }
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // Writes only the keys, each followed by ';'. Since every stored value is false, the
            // keys alone are enough; for example, commands "A" and "B" give "A;B;".
            string str = "";
            foreach (KeyValuePair<string, bool> pair in dictionary)
                str += pair.Key + ";";
            return str;
        }

        /// <summary>
        /// Froms the string.
        /// </summary>
        /// <param name="str">The STR.</param>
        public void FromString(string str)
        {
            // Reads the form written by ToString. Empty pieces, such as the one after the trailing
            // ';', are skipped. Keys are added and never cleared, so calling this twice merges
            // both lists.
            if (!string.IsNullOrEmpty(str))
            {
                string[] ss = str.Split(';');
                foreach (string s in ss)
                    if (!string.IsNullOrEmpty(s))
                        dictionary[s] = false;
            }
        }
    }

    /// <summary>
    /// ПРОПЕРТИ ГРИД
    /// </summary>
    public class IxsafenPropertyGrid : BasePropertyGrid
    {
        /// <summary>
        /// ShowSystemProps
        /// </summary>
        private static bool ShowSystemProps = false;

        /// <summary>
        /// ShowCalcProps
        /// </summary>
        private static bool ShowCalcProps = true;

        /// <summary>
        /// WndProc
        /// </summary>
        /// <param name="m">The m.</param>
        protected override void WndProc(ref Message m)
        {
            // 0x14 is WM_ERASEBKGND; returning without calling the base skips background erasing,
            // which together with the double-buffer styles set in Init avoids flicker.
            if (m.Msg == 0x14) return;
            base.WndProc(ref m);
        }

        /// <summary>
        /// sortCat
        /// </summary>
        private ToolStripButton bSortCat;

        /// <summary>
        /// sortAl
        /// </summary>
        private ToolStripButton bSortAl;

        /// <summary>
        /// butShowSysProp
        /// </summary>
        private ToolStripButton butShowSysProp;

        /// <summary>
        /// butShowCalcProp
        /// </summary>
        private ToolStripButton butShowCalcProp;

        /// <summary>
        /// butAddAdditProp
        /// </summary>
        private ToolStripButton butAddAdditProp;

        /// <summary>
        /// butDelAdditProp
        /// </summary>
        private ToolStripButton butDelAdditProp;

        /// <summary>
        /// butEditAdditProp
        /// </summary>
        private ToolStripButton butEditAdditProp;

        /// <summary>
        /// butSetPrototype
        /// </summary>
        private ToolStripButton butSetPrototype;
        /// <summary>
        /// ts
        /// </summary>
        protected ToolStrip ts;

        /// <summary>
        /// selectedObject
        /// </summary>
        private object selectedObject;

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="IxsafenPropertyGrid" />.
        /// </summary>
        public IxsafenPropertyGrid()
        {
            // DesignMode is still false while the constructor runs, because no Site has been
            // assigned yet, so this check does not stop Init at design time.
            if (!DesignMode)
            {
                Init();
            }
        }

        /// <summary>
        /// Освободить все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Inits this instance.
        /// </summary>
        protected virtual void Init()
        {
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.DoubleBuffer, true);
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            PropertySort = System.Windows.Forms.PropertySort.Categorized;

            Type type = typeof(PropertyGrid);
            // PropertyGrid keeps its toolbar in a private field; reflection is the only way to
            // reach it. Mono names the field "toolbar".
            System.Reflection.FieldInfo ctlFieldInfo = type.GetField("toolStrip", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                ?? type.GetField("toolbar", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            ts = (ToolStrip)ctlFieldInfo.GetValue(this);
            ts.Paint += new PaintEventHandler(ts_Paint);

            // Removes the stock toolbar items (five on .NET, four on Mono), highest index first
            // so each removal leaves the lower indices where they were.
            for (int i = Math.Min(5, ts.Items.Count) - 1; i >= 0; i--)
                ts.Items.RemoveAt(i);

            string name = "Calculation.Controls.Resources.Refresh.png";
            Image img = ImageHelper.LoadImage(this.GetType(), name);
            var refreshButton = new ToolStripButton(img);
            refreshButton.Click += new EventHandler(but_Click);
            refreshButton.ToolTipText = "Обновить";
            ts.Items.Add(refreshButton);

            name = "Calculation.Controls.Resources.SystemProps.png";
            img = ImageHelper.LoadImage(this.GetType(), name);
            butShowSysProp = new ToolStripButton(img);
            butShowSysProp.Click += new EventHandler(butShowSysProp_Click);
            butShowSysProp.ToolTipText = "Показывать системные свойства";
            butShowSysProp.CheckOnClick = true;
            butShowSysProp.Checked = ShowSystemProps;
            ts.Items.Add(butShowSysProp);

            name = "Calculation.Controls.Resources.CalcProps.png";
            img = ImageHelper.LoadImage(this.GetType(), name);
            butShowCalcProp = new ToolStripButton(img);
            butShowCalcProp.Click += new EventHandler(butShowCalcProp_Click);
            butShowCalcProp.ToolTipText = "Показывать расчетные свойства";
            butShowCalcProp.CheckOnClick = true;
            butShowCalcProp.Checked = ShowCalcProps;
            ts.Items.Add(butShowCalcProp);

            var s = new ToolStripSeparator();
            ts.Items.Add(s);

            name = "Calculation.Controls.Resources.Query-New.png";
            img = ImageHelper.LoadImage(this.GetType(), name);
            butAddAdditProp = new ToolStripButton(img);
            butAddAdditProp.Click += new EventHandler(butAddAdditProp_Click);
            butAddAdditProp.ToolTipText = "Добавить дополнительное свойство";
            ts.Items.Add(butAddAdditProp);

            name = "Calculation.Controls.Resources.Query-Delete.png";
            img = ImageHelper.LoadImage(this.GetType(), name);
            butDelAdditProp = new ToolStripButton(img);
            butDelAdditProp.Click += new EventHandler(butDelAdditProp_Click);
            butDelAdditProp.ToolTipText = "Удалить дополнительное свойство";
            ts.Items.Add(butDelAdditProp);

            name = "Calculation.Controls.Resources.Query-Edit.png";
            img = ImageHelper.LoadImage(this.GetType(), name);
            butEditAdditProp = new ToolStripButton(img);
            butEditAdditProp.Click += new EventHandler(butEditAdditProp_Click);
            butEditAdditProp.ToolTipText = "Редактировать дополнительные свойства";
            ts.Items.Add(butEditAdditProp);

            name = "Calculation.Controls.Resources.Query-Parameters.png";
            img = ImageHelper.LoadImage(this.GetType(), name);
            butSetPrototype = new ToolStripButton(img);
            butSetPrototype.Click += new EventHandler(butSetPrototype_Click);
            butSetPrototype.ToolTipText = "Указать прототип";
            ts.Items.Add(butSetPrototype);

            s = new ToolStripSeparator();
            ts.Items.Add(s);

            img = IxsafenIcons.FilterImage;
            var but = new ToolStripButton(img);
            but.Click += new EventHandler(but1_Click);
            but.ToolTipText = "Настройка";
            ts.Items.Add(but);
            KeepOwnItems();
        }

        /// <summary>
        /// The bar's own items: Mono's PropertyGrid lays its stock buttons out anew on each new selection.
        /// </summary>
        private ToolStripItem[] ownItems;

        /// <summary>
        /// The value of the selected item before its edit.
        /// </summary>
        private object selectedValue;

        private void KeepOwnItems()
        {
            ownItems = new ToolStripItem[ts.Items.Count];
            ts.Items.CopyTo(ownItems, 0);
        }

        /// <summary>
        /// Handles the Click event of the butShowSysProp control.
        /// </summary>
        /// <param name="sender">Источник события.</param>
        /// <param name="e">Аргументы события.</param>
        void butShowSysProp_Click(object sender, EventArgs e)
        {
            ShowSystemProps = (sender as ToolStripButton).Checked;
            this.Refresh();
        }

        /// <summary>
        /// Handles the Click event of the butShowCalcProp control.
        /// </summary>
        /// <param name="sender">Источник события.</param>
        /// <param name="e">Аргументы события.</param>
        void butShowCalcProp_Click(object sender, EventArgs e)
        {
            ShowCalcProps = (sender as ToolStripButton).Checked;
            this.Refresh();
        }

        /// <summary>
        /// Handles the Click event of the butAddAdditProp control.
        /// </summary>
        /// <param name="sender">Источник события.</param>
        /// <param name="e">Аргументы события.</param>
        void butAddAdditProp_Click(object sender, EventArgs e)
        {
            DBObject obj = null;
            if (SelectedObjects != null && SelectedObjects.Length > 0)
                obj = SelectedObjects[0] as DBObject;
            if (obj != null && obj is Row)
            {
                var newProp = new AdditionalProperty();
                newProp.Browsable = true;
                var f = new AdditionalPropertyDialog();
                f.ParentObject = obj;
                if (f.ShowDialog() == DialogResult.OK)
                {
                    newProp = f.Property;
                    if (newProp != null)
                    {
                        newProp.PropertyTemplate.Chapter = (obj as Row).Chapter;
                        newProp.Value = newProp.PropertyTemplate.DefaultValue;
                        newProp.Parent = obj;
                        (obj as IElementWithProperties).RowPropertyHelper.AddAdditionalProperty(newProp);
                        Refresh();
                        if (Parent is ObjectPropsCardView)
                        {
                            (Parent as ObjectPropsCardView).changed = true;
                        }

                        // Walks up from the selected item to the root, so the search below covers
                        // every category and property. This needs SelectedGridItem to be set,
                        // otherwise item.Parent throws.
                        GridItem rootItem;
                        {
                            var item = SelectedGridItem;
                            for (; item.Parent != null; item = item.Parent) ;
                            rootItem = item;
                        }

                        // Finds the new property by descriptor name so it can be selected; prop
                        // stays null when the name does not show up, for example because it is
                        // filtered out.
                        var prop = EnumerateAllItems(rootItem)
                        .FirstOrDefault(item => item.PropertyDescriptor != null && item.PropertyDescriptor.Name == newProp.Name);
                        this.Focus();
                        if(prop != null)
                            prop.Select();
                        if (newProp.PropertyType == PropertyType.rFile)
                            SendKeys.SendWait("{F4}"); //делаем так чтобы появилось окно с возможными файлами
                        // This can pass a null item when the property was not found; the
                        // OnPropertyValueChanged override below checks ChangedItem for null.
                        OnPropertyValueChanged(new PropertyValueChangedEventArgs(prop, null));
                    }
                }
            }
        }

        /// <summary>
        /// Handles the Click event of the butEditAdditProp control.
        /// </summary>
        /// <param name="sender">Источник события.</param>
        /// <param name="e">Аргументы события.</param>
        void butEditAdditProp_Click(object sender, EventArgs e)
        {
            Row obj = null;
            if (SelectedObjects != null && SelectedObjects.Length > 0)
                obj = SelectedObjects[0] as Row;
            {
                var a = new AdditionalPropertiesDialog();
                a.Execute(obj);
            }
            // obj is used here without a null check, so this handler relies on a Row being
            // selected. RefreshButtons enables this button only in that case.
            obj.RowPropertyHelper.LoadAdditionalProperties();
            // Assigning SelectedObject to itself makes the grid rebuild its descriptors, so edited
            // additional properties appear.
            SelectedObject = SelectedObject;
            Refresh();
            OnPropertyValueChanged(new PropertyValueChangedEventArgs(null, null));
        }

        /// <summary>
        /// Handles the Click event of the butDelAdditProp control.
        /// </summary>
        /// <param name="sender">Источник события.</param>
        /// <param name="e">Аргументы события.</param>
        void butDelAdditProp_Click(object sender, EventArgs e)
        {
            DBObject obj = null;
            if (SelectedObjects != null && SelectedObjects.Length > 0)
                obj = SelectedObjects[0] as DBObject;

            GridItem grI = SelectedGridItem;
            if (obj != null && obj is Row && grI != null && grI.PropertyDescriptor != null && grI.PropertyDescriptor.Name != string.Empty)
            {
                (obj as IElementWithProperties).RowPropertyHelper.DeleteAdditionalProperty(grI.PropertyDescriptor.Name);
                Refresh();
                if (Parent is ObjectPropsCardView)
                {
                    (Parent as ObjectPropsCardView).changed = true;
                }
            }
        }

        /// <summary>
        /// Handles the Click event of the butSetPrototype control.
        /// </summary>
        /// <param name="sender">Источник события.</param>
        /// <param name="e">Аргументы события.</param>
        void butSetPrototype_Click(object sender, EventArgs e)
        {
            Row obj = null;
            if (SelectedObjects != null && SelectedObjects.Length > 0)
                obj = SelectedObjects[0] as Row;

            // Like the edit handler, this assumes a selected Row. When the row's parent object
            // belongs to the parent chapter, the prototype is chosen from that parent chapter.
            ChapterElement chapter = obj.ChapterElement;
            if (obj.ParentObject != null && obj.ParentObject.Chapter == chapter.ParentChapter)
                chapter = chapter.ParentChapter as ChapterElement;

            var proto = API.SelectObject(chapter, false, "") as Row;
            if (proto != null)
            {
                proto.RowPropertyHelper.LoadAdditionalProperties();
                var d = new SelectAdditionalPropertiesDialog();
                BasePropertyList props = d.Execute(proto);
                if (props != null)
                {
                    (obj as IElementWithProperties).RowPropertyHelper.CopyAdditionalProperties(proto.RowPropertyHelper, props);
                    Refresh();
                    if (Parent is ObjectPropsCardView)
                    {
                        (Parent as ObjectPropsCardView).changed = true;
                    }
                }
            }
        }

        /// <summary>
        /// Adds the button.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="toolTip">The tool tip.</param>
        /// <param name="image">The image.</param>
        /// <param name="beginGroup">if set to <c>true</c> [begin group].</param>
        /// <returns></returns>
        public ToolStripButton AddButton(string text, string toolTip, Image image, bool beginGroup)
        {
            if (beginGroup)
            {
                var s = new ToolStripSeparator();
                ts.Items.Add(s);
            }
            var but = new ToolStripButton(text, image);
            but.ToolTipText = toolTip;
            ts.Items.Add(but);
            KeepOwnItems();
            return but;
        }
        /// <summary>
        /// Handles the Paint event of the ts control.
        /// </summary>
        /// <param name="sender">Источник события.</param>
        /// <param name="e">Аргументы события.</param>
        void ts_Paint(object sender, PaintEventArgs e)
        {
        }

        /// <summary>
        /// Handles the Click event of the but control.
        /// </summary>
        /// <param name="sender">Источник события.</param>
        /// <param name="e">Аргументы события.</param>
        void but_Click(object sender, EventArgs e)
        {
            Refresh();
        }

        /// <summary>
        /// Filters the properties.
        /// </summary>
        private void FilterProperties()
        {
        }

        /// <summary>
        /// Enumerates all items.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns></returns>
        private static IEnumerable<GridItem> EnumerateAllItems(GridItem item)
        {
            // Depth-first and pre-order: each item comes before its children. The recursion is as
            // deep as the tree.
            yield return item;

            foreach (GridItem child in item.GridItems)
            {
                foreach (GridItem grandChild in EnumerateAllItems(child))
                    yield return grandChild;
            }
        }

        /// <summary>
        /// RefreshButtons
        /// </summary>
        public void RefreshButtons()
        {
            Row obj = null;
            if (SelectedObjects != null && SelectedObjects.Length > 0)
                obj = SelectedObjects[0] as Row;

            // Rows are the only objects that can carry additional properties, so every edit button
            // depends on this. butSetPrototype is enabled and disabled here but never hidden.
            bool isObj = obj != null;

            bool isPropSelected = false;
            if (isObj)
            {
                GridItem grI = SelectedGridItem;
                if (grI != null && grI.PropertyDescriptor != null && grI.PropertyDescriptor.Name != string.Empty)
                {
                    AdditionalProperty prop = (obj as IElementWithProperties).RowPropertyHelper.GetAdditionalProperty(grI.PropertyDescriptor.Name);
                    // Delete is allowed only when the selected grid row really is an additional
                    // property, not a built-in one.
                    if (prop != null) isPropSelected = true;
                }
            }

            butAddAdditProp.Visible = isObj;
            butDelAdditProp.Visible = isObj;
            butEditAdditProp.Visible = isObj;

            // Read-only rows and rows not yet saved cannot change additional properties.
            butAddAdditProp.Enabled = obj != null && !obj.ReadOnly && !obj.IsNew;
            butDelAdditProp.Enabled = obj != null && !obj.ReadOnly && !obj.IsNew && isPropSelected;
            butEditAdditProp.Enabled = obj != null && !obj.ReadOnly && !obj.IsNew;
            butSetPrototype.Enabled = obj != null && !obj.ReadOnly && !obj.IsNew;
        }

        /// <summary>
        /// Refresh
        /// </summary>
        public override void Refresh()
        {
            // Buttons are updated even while the grid has no form; the base repaint is skipped
            // until the grid has a form.
            RefreshButtons();
            if (ParentForm != null)
                base.Refresh();
        }

        /// <summary>
        /// Gets or sets the filter.
        /// </summary>
        /// <value>
        /// The filter.
        /// </value>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ColumnFilter Filter
        {
            get { return filter; }
            set
            {
                filter = value;
                FilterProperties();
            }
        }
        /// <summary>
        /// filter
        /// </summary>
        private ColumnFilter filter = new ColumnFilter();

        /// <summary>
        /// Вызывает событие OnSelectedObjectsChanged
        /// </summary>
        /// <param name="e">Аргументы события.</param>
        protected override void OnSelectedObjectsChanged(EventArgs e)
        {
            if (ownItems != null && !ts.Items.Contains(ownItems[0]))
            {
                ts.Items.Clear();
                ts.Items.AddRange(ownItems);
            }
            IVisualProperties candidate = selectedObject as IVisualProperties;
            if (candidate != null)
            {
                // Unsubscribes from the previously selected object before the base call changes
                // the selection. Without this, old objects keep calling prop_ShowProperty and keep
                // this grid alive.
                candidate.ShowProperty -= new ShowProperty_EventHandler(prop_ShowProperty);
            }
            base.OnSelectedObjectsChanged(e);
            // Mono's setter reads the rows before raising this event (.NET raises it first), so a
            // newly selected object was read without prop_ShowProperty: it is read again below.
            bool reread = selectedObject != SelectedObject && Type.GetType("Mono.Runtime") != null;
            selectedObject = SelectedObject;

            candidate = selectedObject as IVisualProperties;
            if (candidate != null)
            {
                candidate.ShowProperty += new ShowProperty_EventHandler(prop_ShowProperty);
            }

            if (selectedObject is IChapterType)
            {
                // The filter is stored per user under the key "<ChapterType>_PropertyGrid", for
                // example "X_PropertyGrid". When no value is stored, the filter falls back to an
                // empty ColumnFilter, so a filter from a previously shown type is not carried
                // over.
                string str = (selectedObject as IChapterType).ChapterType + "_PropertyGrid";
                if (User.CurrentUser.GetProperty(str) != null)
                {
                    Filter = Filter.GetObject(User.CurrentUser.GetProperty(str));
                }
                else
                    Filter = new ColumnFilter();

            }

            FilterProperties();
            RefreshButtons();
            if (reread && selectedObject is IVisualProperties)
                Refresh();
        }

        /// <summary>
        /// activatingProps
        /// </summary>
        private bool activatingProps = false;

        /// <summary>
        /// Обработчик ShowProperty.
        /// </summary>
        /// <param name="sender">Источник события.</param>
        /// <param name="e">Аргументы события.</param>
        protected virtual void prop_ShowProperty(object sender, ShowProperty_EventArgs e)
        {
            // While but1_Click lists properties for the column dialog, every property must be
            // listed, including ones hidden by the filter; this flag turns the hiding off.
            if (activatingProps) return;
            Property prop = e.Property;
            // A row's template descriptors give only the property's name.
            if (Filter.InVisibleFields.Contains(prop != null ? prop.Name : e.PropertyName))
                e.Show = false;
            if (prop == null) return;
            // Each check below can only hide a property, never show it again, so the order of the
            // checks does not matter.
            if (prop.PropertyTemplate != null && !prop.PropertyTemplate.Browsable)
                e.Show = false;

            if (e.Attributes != null)
            {
                DebugProperty debug = e.Attributes[typeof(DebugProperty)] as DebugProperty;
                if (!ApplicationOptions.DebugMode && debug != null)
                {
                    e.Show = false;
                }
                SystemProperty sys = e.Attributes[typeof(SystemProperty)] as SystemProperty;
                if (!ShowSystemProps && sys != null)
                {
                    e.Show = false;
                }
            }
            if (!ShowCalcProps)
            {
                // Hides only calculated properties that are not saved; calculated properties that
                // are saved stay visible.
                if (prop.PropertyTemplate != null && prop.PropertyTemplate.Calculated && !prop.PropertyTemplate.Saveble)
                    e.Show = false;
            }
        }

        /// <summary>
        /// but1_Click
        /// </summary>
        private void but1_Click(object sender, EventArgs e)
        {
            DBObject obj = null;
            if (SelectedObjects != null && SelectedObjects.Length > 0)
                obj = SelectedObjects[0] as DBObject;

            if (obj != null)
            {
                var list = new List<PropertyDescriptor>();
                PropertyDescriptorCollection props = null;

                props = TypeDescriptor.GetProperties(obj);
                foreach (PropertyDescriptor prop in props)
                {
                    // The flag is raised around each IsBrowsable call, because that call raises
                    // ShowProperty through the object's descriptors.
                    activatingProps = true;

                    if (prop.IsBrowsable)
                    {
                        list.Add(prop);
                    }
                    activatingProps = false;
                }

                var f = new SelectColumnDlg(list, Filter);
                if (f.ShowDialog() == DialogResult.OK)
                {
                    Filter = f.Filter;

                    if (obj is IChapterType)
                    {
                        string name = (obj as IChapterType).ChapterType;
                        if (name != null)
                        {
                            // The key here must match the one read in OnSelectedObjectsChanged. A
                            // null ChapterType means nothing is saved.
                            name = name + "_PropertyGrid";
                            var ser = Filter.GetString();
                            User.CurrentUser.SetProperty(name, ser);
                        }
                    }

                    Refresh();
                }
            }
        }

        /// <summary>
        /// Вызывает событие OnSizeChanged
        /// </summary>
        /// <param name="e">Аргументы события.</param>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
        }

        /// <summary>
        /// Вызывает событие OnSelectedGridItemChanged
        /// </summary>
        /// <param name="e">Аргументы события.</param>
        protected override void OnSelectedGridItemChanged(SelectedGridItemChangedEventArgs e)
        {
            selectedValue = e.NewSelection != null ? e.NewSelection.Value : null;
            base.OnSelectedGridItemChanged(e);
            if (butAddAdditProp != null && butDelAdditProp != null)
            {
                DBObject obj = null;
                if (SelectedObjects != null && SelectedObjects.Length == 1)
                    obj = SelectedObjects[0] as DBObject;
                RefreshButtons();
            }
        }

        /// <summary>
        /// Вызывает событие OnCreateControl.
        /// </summary>
        protected override void OnCreateControl()
        {
            base.OnCreateControl();

            // Removes the per-component property tabs so that only the grid's own view remains.
            PropertyTabs.Clear(PropertyTabScope.Component);

            DevExpress.Skins.Skin skin = DevExpress.Skins.CommonSkins.GetSkin(DevExpress.LookAndFeel.UserLookAndFeel.Default);
            DevExpress.Skins.SkinElement element;
            element = skin[DevExpress.Skins.CommonSkins.SkinGroupPanel];
            Color color = element.Color.BackColor;
            this.BackColor = color;
            this.HelpBackColor = color;
        }

        /// <summary>
        /// Вызывает событие OnPropertyValueChanged
        /// </summary>
        /// <param name="e">Аргументы события.</param>
        protected override void OnPropertyValueChanged(PropertyValueChangedEventArgs e)
        {
            // Mono's PropertyGrid hands on the new value as the old one: the value the edited item had is given instead.
            if (e.ChangedItem != null && e.ChangedItem == SelectedGridItem)
            {
                if (Equals(e.OldValue, e.ChangedItem.Value))
                    e = new PropertyValueChangedEventArgs(e.ChangedItem, selectedValue);
                selectedValue = e.ChangedItem.Value;
            }
            // Clears the Checked flag only when the value really changed. A null OldValue, as sent
            // by the add and edit handlers, always counts as a change.
            if (e.ChangedItem != null && (e.OldValue == null || !e.OldValue.Equals(e.ChangedItem.Value)))
            {
                PropPropertyDescriptor descr = e.ChangedItem.PropertyDescriptor as PropPropertyDescriptor;
                if (descr != null)
                    descr.Elem.ResetPropertyFlag(descr.Name, PropertyFlags.Checked);
            }
            base.OnPropertyValueChanged(e);
        }

        /// <summary>
        /// Raises the <see cref="E:VisibleChanged" /> event.
        /// </summary>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
        }

        protected override void OnLocationChanged(EventArgs e)
        {
            base.OnLocationChanged(e);
        }

        /// <summary>
        /// Вызывает событие OnPaint
        /// </summary>
        /// <param name="pevent">The <see cref="System.Windows.Forms.PaintEventArgs" /> instance containing the event data.</param>
        protected override void OnPaint(PaintEventArgs pevent)
        {
            if (butShowSysProp != null)
                butShowSysProp.Checked = ShowSystemProps;
            if (butShowCalcProp != null)
                butShowCalcProp.Checked = ShowCalcProps;

            base.OnPaint(pevent);
            if (!DesignMode)
            {
                // Runs on the first paint only. SetSplitter is called only when spliterSet is
                // true, and nothing shown ever sets it, but splitterPosChanged still becomes true,
                // so this branch never runs again.
                if (!splitterPosChanged)
                {
                    int w = Size.Width / 3;
                    if (spliterSet)
                        SetSplitter(w);
                    splitterPosChanged = true;
                }
            }
        }

        /// <summary>
        /// splitterPosChanged
        /// </summary>
        bool splitterPosChanged = false;
        /// <summary>
        /// spliterSet
        /// </summary>
        bool spliterSet = false;

        /// <summary>
        /// Вызывает событие OnPaintBackground
        /// </summary>
        /// <param name="e">The <see cref="System.Windows.Forms.PaintEventArgs" /> instance containing the event data.</param>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
            if (!DesignMode)
            {
            }
        }
    }

    /// <summary>
    /// ToolStripItem
    /// </summary>
    public class IxsafenToolStripItem : BarStaticItem
    {
        /// <summary>
        /// item
        /// </summary>
        private object item;

        /// <summary>
        /// Gets or sets the item.
        /// </summary>
        /// <value>
        /// The item.
        /// </value>
        public object Item
        {
            get
            {
                return item;
            }
            set
            {
                item = value;
                // When an item is attached, Caption is built from Item.ToString() by the getter,
                // so the stored text is cleared.
                if (item != null)
                    Caption = "";
            }
        }

        /// <summary>
        /// visible
        /// </summary>
        private bool visible;

        /// <summary>
        /// Tools the tip text.
        /// </summary>
        /// <param name="text">The text.</param>
        public void ToolTipText(string text)
        {
            SuperTip = new SuperToolTip();
            SuperTip.Items.AddTitle(text);
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="IxsafenToolStripItem" />.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="Item">The item.</param>
        public IxsafenToolStripItem(string text, object Item = null)
        {
            this.Item = Item;
            Caption = text;
        }

        /// <summary>
        /// Gets or sets the image.
        /// </summary>
        /// <value>
        /// The image.
        /// </value>
        public override Image Glyph
        {
            get
            {
                return base.Glyph;
            }
            set
            {
                base.Glyph = value;
                PaintStyle = BarItemPaintStyle.CaptionGlyph;
            }
        }

        /// <summary>
        /// Текст надписи визуальных элементов.
        /// </summary>
        public override string Caption
        {
            get
            {
                string s = "";
                if (Item != null)
                    s = Item.ToString();
                else
                    s = base.Caption;
                return s;
            }
            set
            {
                base.Caption = value;
            }
        }

        /// <summary>
        /// Получает или устанавливает значение, указывающее, отображается ли элемент управления на панели элементов
        /// </summary>
        /// <value><c>true</c> if visible; otherwise, <c>false</c>.</value>
        public bool Visible
        {
            get { return visible; }
            set
            {
                visible = value;
                this.Visibility = visible ? BarItemVisibility.Always : BarItemVisibility.Never;
            }
        }
    }

    /// <summary>
    /// IxsafenDockManager
    /// </summary>
    public class IxsafenDockManager : DockManager
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="IxsafenDockManager" />.
        /// </summary>
        public IxsafenDockManager()
        {
            Init();
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="IxsafenDockManager" />.
        /// </summary>
        /// <param name="form">The form.</param>
        public IxsafenDockManager(ContainerControl form)
            : base(form)
        {
            Init();
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="IxsafenDockManager" />.
        /// </summary>
        /// <param name="container">The container.</param>
        public IxsafenDockManager(IContainer container)
            : base(container)
        {
            Init();
        }

        /// <summary>
        /// Inits this instance.
        /// </summary>
        private void Init()
        {
            Docking += new DockingEventHandler(IxsafenDockManager_Docking);
            StartDocking += new DockPanelCancelEventHandler(IxsafenDockManager_StartDocking);
            EndDocking += new EndDockingEventHandler(IxsafenDockManager_EndDocking);
        }

        /// <summary>
        /// Handles the EndDocking event of the IxsafenDockManager control.
        /// </summary>
        /// <param name="sender">Источник события.</param>
        /// <param name="e">Аргументы события.</param>
        void IxsafenDockManager_EndDocking(object sender, EndDockingEventArgs e)
        {
        }

        /// <summary>
        /// Handles the StartDocking event of the IxsafenDockManager control.
        /// </summary>
        /// <param name="sender">Источник события.</param>
        /// <param name="e">Аргументы события.</param>
        void IxsafenDockManager_StartDocking(object sender, DockPanelCancelEventArgs e)
        {
            // Stops the last remaining MDI document from being dragged out. Any other drag is
            // allowed, but the panel can no longer float.
            if (DocumentManager.View.Documents.Count == 1 && e.Panel.IsMdiDocument)
            {
                e.Cancel = true;
            }
            else
                e.Panel.Options.AllowFloating = false;
        }

        /// <summary>
        /// Handles the Docking event of the IxsafenDockManager control.
        /// </summary>
        /// <param name="sender">Источник события.</param>
        /// <param name="e">Аргументы события.</param>
        void IxsafenDockManager_Docking(object sender, DockingEventArgs e)
        {
        }

        /// <summary>
        /// Creates the dock panel.
        /// </summary>
        /// <param name="dock">The dock.</param>
        /// <param name="createControlContainer">if set to <c>true</c> [create control container].</param>
        /// <returns></returns>
        protected override DockPanel CreateDockPanel(DockingStyle dock, bool createControlContainer)
        {
            // Every created panel gets a unique GUID name, so layout save and restore can tell
            // panels apart.
            return new IxsafenDockPanel(createControlContainer, dock, this) { Name = Guid.NewGuid().ToString()};
        }

        /// <summary>
        /// dockWrapper
        /// </summary>
        private IDockWrapper dockWrapper;

        /// <summary>
        /// Gets or sets the dock wrapper.
        /// </summary>
        /// <value>
        /// The dock wrapper.
        /// </value>
        public IDockWrapper DockWrapper
        {
            get
            {
                return dockWrapper;
            }
            set
            {
                dockWrapper = value;
            }
        }
    }

    /// <summary>
    /// IxsafenDockPanel
    /// </summary>
    public class IxsafenDockPanel : DockPanel
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="IxsafenDockPanel" />.
        /// </summary>
        public IxsafenDockPanel()
        {
            Init();
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="IxsafenDockPanel" />.
        /// </summary>
        /// <param name="createControlContainer">if set to <c>true</c> [create control container].</param>
        /// <param name="dock">The dock.</param>
        /// <param name="dockManager">The dock manager.</param>
        public IxsafenDockPanel(bool createControlContainer, DockingStyle dock, DockManager dockManager)
            : base(createControlContainer, dock, dockManager)
        {
            Init();
        }

        /// <summary>
        /// Inits this instance.
        /// </summary>
        public void Init()
        {
            SetStyle(ControlStyles.Selectable, false);
            ClosedPanel += new DockPanelEventHandler(IxsafenDockPanel_ClosedPanel);
            ClosingPanel += new DockPanelCancelEventHandler(IxsafenDockPanel_ClosingPanel);
            VisibilityChanged += new VisibilityChangedEventHandler(IxsafenDockPanel_VisibilityChanged);
        }

        /// <summary>
        /// Docks to core.
        /// </summary>
        /// <param name="info">The info.</param>
        /// <param name="dock">The dock.</param>
        /// <param name="index">The index.</param>
        protected override void DockToCore(DevExpress.XtraBars.Docking.Helpers.BaseLayoutInfo info, DockingStyle dock, int index)
        {
            base.DockToCore(info, dock, index);
        }

        /// <summary>
        /// Raises the <see cref="E:ParentChanged" /> event.
        /// </summary>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected override void OnParentChanged(EventArgs e)
        {
            if (Parent == null)
            {

            }
            base.OnParentChanged(e);
        }

        /// <summary>
        /// Raises the <see cref="E:Paint" /> event.
        /// </summary>
        /// <param name="e">The <see cref="PaintEventArgs"/> instance containing the event data.</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
        }

        /// <summary>
        /// Raises the <see cref="E:Activate" /> event.
        /// </summary>
        protected override void OnActivate()
        {
            base.OnActivate();
            // Activating a panel also turns floating off again, matching the rule set in
            // StartDocking.
            Options.AllowFloating = false;
        }

        /// <summary>
        /// Handles the VisibilityChanged event of the IxsafenDockPanel control.
        /// </summary>
        /// <param name="sender">Источник события.</param>
        /// <param name="e">Аргументы события.</param>
        void IxsafenDockPanel_VisibilityChanged(object sender, VisibilityChangedEventArgs e)
        {
        }

        /// <summary>
        /// Handles the ClosingPanel event of the IxsafenDockPanel control.
        /// </summary>
        /// <param name="sender">Источник события.</param>
        /// <param name="e">Аргументы события.</param>
        void IxsafenDockPanel_ClosingPanel(object sender, DockPanelCancelEventArgs e)
        {
            if (this.IxsafenToolWindow != null)
            {
                // Passes the closing request on to the tool window, which can cancel it.
                CancelEventArgs cea = new CancelEventArgs(e.Cancel);
                this.IxsafenToolWindow.OnClosing1(cea);
                e.Cancel = cea.Cancel;
            }
        }

        /// <summary>
        /// Закрывает этот экземпляр.
        /// </summary>
        public override void Close()
        {
            base.Close();
            // The window reference is dropped after the base Close, so ClosedPanel raised during
            // base.Close can still reach the window.
            this.IxsafenToolWindow = null;
        }

        /// <summary>
        /// Handles the ClosedPanel event of the IxsafenDockPanel control.
        /// </summary>
        /// <param name="sender">Источник события.</param>
        /// <param name="e">Аргументы события.</param>
        void IxsafenDockPanel_ClosedPanel(object sender, DockPanelEventArgs e)
        {
            if (this.IxsafenToolWindow != null)
            {
                this.IxsafenToolWindow.OnClosed1(new EventArgs());
            }
            // The panel unsubscribes its own handlers after closing, so a closed panel no longer
            // reacts to these events.
            ClosedPanel -= new DockPanelEventHandler(IxsafenDockPanel_ClosedPanel);
            ClosingPanel -= new DockPanelCancelEventHandler(IxsafenDockPanel_ClosingPanel);
            VisibilityChanged -= new VisibilityChangedEventHandler(IxsafenDockPanel_VisibilityChanged);
        }

        /// <summary>
        /// toolWindow
        /// </summary>
        private IxsafenToolWindow toolWindow;

        /// <summary>
        /// Gets or sets the ixsafen tool window.
        /// </summary>
        /// <value>
        /// The ixsafen tool window.
        /// </value>
        public IxsafenToolWindow IxsafenToolWindow
        {
            get { return toolWindow; }
            set
            {
                if (value == null)
                {

                }
                toolWindow = value;
            }
        }

        /// <summary>
        /// Raises the <see cref="E:DockChanged" /> event.
        /// </summary>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected override void OnDockChanged(EventArgs e)
        {
            base.OnDockChanged(e);
        }

        /// <summary>
        /// Заголовок для этой вкладки
        /// </summary>
        public override string TabText
        {
            get
            {
                return base.TabText;
            }
            set
            {
                base.TabText = value;
            }
        }

        /// <summary>
        /// Сериализация
        /// </summary>
        /// <value>The persist string.</value>
        [XtraSerializableProperty]
        public string PersistString
        {
            get
            {
                if (this.IxsafenToolWindow != null)
                    return this.IxsafenToolWindow.PersistString;
                else
                    return string.Empty;
            }
            set
            {
                if (!string.IsNullOrWhiteSpace(value))
                {
                    var persist = new PersistStringBuilder(value);
                    // The window type is looked up only among the registered window types, by full
                    // name, so a persist string cannot name an arbitrary type. An unknown type
                    // skips the window but still reaches Deserialize below.
                    Type tp = FindType(persist.Type);
                    if (tp != null)
                    {
                        try
                        {
                            // The constructor of the window type must take the dock wrapper as a
                            // BaseForm. Any failure in creating or configuring the window is
                            // reported, and the panel is then left empty.
                            var window = Activator.CreateInstance(tp, ((this.DockManager as IxsafenDockManager).DockWrapper as BaseForm)) as IxsafenToolWindow;
                            window.LoadConfiguration(persist);
                            this.IxsafenToolWindow = window;
                            
                            // Configuration is loaded before the window is attached and filled
                            // into the panel.
                            window.Dock = DockStyle.Fill;
                            window.DockPanel = this;
                            this.Controls.Add(window);
                        }
                        catch (Exception ex)
                        {
                            this.IxsafenToolWindow = null;
                            XtraMessageBox.Show(ex.Message);
                        }
                    }
                    else
                    {

                    }
                }
                (this.DockManager as IxsafenDockManager).DockWrapper.Deserialize(this);
            }
        }
        /// <summary>
        /// FindType
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        private Type FindType(string s)
        {
            foreach (Type type in ServiceManager.Instance.WindowsTypes)
            {
                // Exact, case-sensitive comparison of full type names; the first match wins.
                if (type.FullName == s)
                    return type;
            }
            return null;
        }
    }
}
