/*
 * Binds one object-valued property of a data-form row to a DevExpress popup editor, with a picture
 * box showing the value's chapter image and editor buttons for card, new, add and remove.
 * SetObjects takes the row at Index, finds the browsable descriptor named PropName and builds a
 * type-descriptor context; UpdateControls then rebuilds the text, image, button state and popup
 * content from that descriptor. Button clicks go through ixsafenTextBox1_ButtonClick to the card,
 * new, add and remove handlers, which change the value through the descriptor, raise the
 * Before/After events, refresh and call OnChanged. Typing two or more characters searches the
 * property's chapters and either assigns a single match or lists the candidates in the popup. The
 * isUpdating and lockChanged flags stop refreshes from re-entering and stop text set by code from
 * feeding back into the search.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Calculation.Controls.FormsDesigner.Designer.UI;
using DevExpress.XtraEditors;
using Calculation.Database;
using Calculation.Controls.FormsDesigner.Controls;

namespace Calculation.Controls.FormsDesigner.Controls
{
    [ToolboxBitmap(typeof(FormObjectControl), "ToolBox.Card-Edit.png")] 
    public partial class FormObjectControl : BaseFormControl, IDataFormElement, IShowElement, IDataFormSaveable, IShowCard, IPropertyDescriptorItem, DevExpress.Utils.Controls.IXtraResizableControl
    {
        /// <summary>
        /// Bit flags that choose which command buttons UpdateControls shows; several values can be
        /// combined, and the zero value has its own meaning.
        /// </summary>
        [Flags][Editor(typeof(Calculation.BaseControls.FlagsEditor), typeof(System.Drawing.Design.UITypeEditor))][TypeConverter(typeof(global::Service.EnumCustomConverter))]
        public enum VisibleCommandEnum
        {
            /// <summary>
            /// Zero, so no bit is set; UpdateControls treats a value equal to All as "show all four
            /// commands", while a combination such as Add|Remove (6) shows only those two.
            /// </summary>
            All=0,
            AddNew=1,
            Add=2,
            Remove=4,
            OpenCard=8,
            CommandSelect=16,
            CommandClear=32,
            /// <summary>
            /// Shares the value 8 with OpenCard, so both names test the same bit.
            /// </summary>
            CommandOpen=OpenCard
        }

        /// <summary>
        /// Only builds the designer layout; nothing is bound here, so UpdateControls syncs only the
        /// size until SetObjects runs.
        /// </summary>
        public FormObjectControl()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Created by UpdateControls in multivalue mode; QueryPopUp and the text search check
        /// whether its Parent is set to tell whether it is the active popup content.
        /// </summary>
        MultivalueEditorControl multivalueEditorControl = null;
        /// <summary>
        /// One container is shared by three kinds of content (the multivalue editor, the search
        /// list and a named form), and QueryPopUp decides what to load from its child count.
        /// </summary>
        private PopupContainerControl popupContainerControl;
        /// <summary>
        /// Built in SetObjects from the bound row and descriptor and passed to every converter call
        /// on the descriptor.
        /// </summary>
        FormTypeDescriptorContext context;
        FormServiceProvider service;
        /// <summary>
        /// Set while UpdateControls writes the caption, so the text-change and validation handlers
        /// ignore text that was set by code.
        /// </summary>
        bool lockChanged;
        /// <summary>
        /// The row at Index in the bound list; the new-object and search handlers do nothing while
        /// it is null.
        /// </summary>
        DBObject obj;
        DBObjectList objects;
        /// <summary>
        /// Stays null when no browsable property named PropName exists or when that descriptor is
        /// not a PropPropertyDescriptor, and UpdateControls then treats the control as unbound.
        /// </summary>
        PropPropertyDescriptor pd;
        /// <summary>
        /// Becomes true on the first SetObjects call, even for a null or too-short list; before
        /// that UpdateControls only resizes.
        /// </summary>
        bool objectSetted = false;
        /// <summary>
        /// ixsafenTextBox1_Validated writes the text back through the converter only while this is
        /// true.
        /// </summary>
        bool needChanged = false;
        /// <summary>
        /// Control for SelectValue
        /// </summary>
        private SelectValueEditorControl selectvalueEditorControl = null;
        /// <summary>
        /// Creates the search list lazily and makes it the only child of the shared container; it
        /// does not attach the container to the editor, which UpdateControls does.
        /// </summary>
        private SelectValueEditorControl SelectvalueEditorControl
        {
            get
            {
                if (selectvalueEditorControl == null)
                {
                    selectvalueEditorControl = new SelectValueEditorControl();
                    selectvalueEditorControl.Dock = DockStyle.Fill;
                    selectvalueEditorControl.Control = this;
                    if (popupContainerControl == null) popupContainerControl = new PopupContainerControl();
                    // Clearing first removes any named form or multivalue editor already in the
                    // container, so afterwards the list's Parent is set and QueryPopUp treats the
                    // list as the active content.
                    popupContainerControl.Controls.Clear();
                    popupContainerControl.Controls.Add(selectvalueEditorControl);
                }
                return selectvalueEditorControl;
            }
        }

        /// <summary>
        /// Returns true for PropName, ControlText and ControlFont whatever the base returns; any
        /// other name, such as "Size", gets BaseFormControl's answer.
        /// </summary>
        public override bool FilterProp(string name)
        {
            string[] props = new string[] { "PropName","ControlText","ControlFont"};
            List<string> filteredProps = new List<string>();
            filteredProps.AddRange( props);
            bool existInFilter = filteredProps.Contains(name);
            if (existInFilter) return true;
            else return base.FilterProp(name);
        }
        /// <summary>
        /// Add new bottom command
        /// </summary>
        /// <param name="name"></param>
        /// <param name="text"></param>
        /// <param name="image"></param>
        /// <returns></returns>
        public Command AddCommand(string name, string text,Image image)
        {
            // Buttons added here are appended after the six fixed ones, so the fixed indices stay
            // valid. The command travels in Tag, and UpdateStatus and ixsafenTextBox1_ButtonClick
            // find it there.
            Command command = new ControlCommand(name);
            DevExpress.XtraEditors.Controls.EditorButton button = new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph);
            button.Caption = text;
            button.ToolTip = text;
            button.Tag = command;
            button.Image = image;
            ixsafenTextBox1.Properties.Buttons.Add(button);
            return command;
        }
        /// <summary>
        /// Command DROPDOWN
        /// </summary>
        private DevExpress.XtraEditors.Controls.EditorButton bDropDown
        {
            get
            {
                // The accessor indices follow the order of the designer's AddRange: 0 drop-down, 1
                // card, 2 new, 3 add, 4 delete, 5 count. Adding a designer button before these
                // would shift every accessor.
                return ixsafenTextBox1.Properties.Buttons[0];
            }
        }
        /// <summary>
        /// Command SHOW COUNT
        /// </summary>
        private DevExpress.XtraEditors.Controls.EditorButton bCount
        {
            get
            {
                // The text-only count button, whose caption UpdateControls replaces with the
                // number of values.
                return ixsafenTextBox1.Properties.Buttons[5];
            }
        }
        /// <summary>
        /// Command ADD
        /// </summary>
        private DevExpress.XtraEditors.Controls.EditorButton bAdd
        {
            get
            {
                return ixsafenTextBox1.Properties.Buttons[3];
            }
        }
        /// <summary>
        /// Command new
        /// </summary>
        private DevExpress.XtraEditors.Controls.EditorButton bNew
        { 
            get{
                return ixsafenTextBox1.Properties.Buttons[2];
            }
        }
        /// <summary>
        /// Command card
        /// </summary>
        private DevExpress.XtraEditors.Controls.EditorButton bCard
        {
            get
            {
                return ixsafenTextBox1.Properties.Buttons[1];
            }
        }
        /// <summary>
        /// Command remove
        /// </summary>
        private DevExpress.XtraEditors.Controls.EditorButton bRemove
        {
            get
            {
                return ixsafenTextBox1.Properties.Buttons[4];
            }            
        }

        /// <summary>
        /// The default of All shows every command button until the designer property is changed.
        /// </summary>
        VisibleCommandEnum visibleCommandEnum = VisibleCommandEnum.All;
        /// <summary>
        /// Visible bottoms
        /// </summary>
        [Browsable(true),DisplayName("Видимые команды")]
        public VisibleCommandEnum VisibleCommands
        {
            get
            {
                return visibleCommandEnum;
            }
            set
            {
                visibleCommandEnum = value;                
                // The setter refreshes at once, so a change made in the designer shows without
                // rebinding.
                UpdateControls();
            }
        }
        /// <summary>
        /// bCard_Click reads this; when it is true the card always opens in cached mode.
        /// </summary>
        bool useCachedObject = false;
        /// <summary>
        /// Use cached card
        /// </summary>
        [Browsable(true), DisplayName("Кеш. карточка")]
        public bool UseCachedObject
        {
            get { return useCachedObject; }
            set { useCachedObject = value; }
        }
        #region Events 
        public event ObjectEventHandler AfterObjectAdded;
        /// <summary>
        /// Raised after bAdd_Click, bNew_Click and SelectObject assign a value, and when a
        /// BeforeObjectCreated handler takes over creation; the args carry the assigned objects.
        /// </summary>
        protected virtual void OnAfterObjectAdded(ObjectEventArgs e)
        {
            if (AfterObjectAdded != null)
            {
                AfterObjectAdded(this, e);
            }
        }

        public event EventHandler<StringEventArgs> GetCustomCaption;
        /// <summary>
        /// UpdateControls raises this after setting the caption; a handler that sets a non-null
        /// Value replaces the displayed text.
        /// </summary>
        protected virtual void OnGetCustomCaption(StringEventArgs e)
        {
            if (GetCustomCaption != null)
            {
                GetCustomCaption(this, e);
            }
        }
        public event ObjectEventHandler BeforeObjectCreated;
        /// <summary>
        /// bNew_Click raises this with a null object. A handler can cancel, supply the object to
        /// use in Object, or set Handled to skip the built-in creation.
        /// </summary>
        protected virtual void OnBeforeObjectCreated(ObjectEventArgs e)
        {
            if (BeforeObjectCreated != null)
            {
                BeforeObjectCreated(this, e);
            }
        }


        public event ObjectEventHandler BeforeObjectAdded;
        /// <summary>
        /// In bAdd_Click a handler can cancel, or supply Objects and set Handled to skip the script
        /// and the link dialog. Any subscriber also stops UpdateControls from turning on inline
        /// typing, because that branch requires the event to be null.
        /// </summary>
        protected virtual void OnBeforeObjectAdded(ObjectEventArgs e)
        {
            if (BeforeObjectAdded != null)
            {
                BeforeObjectAdded(this, e);
            }
        }

        public event ObjectEventHandler AfterObjectDeleted;
        /// <summary>
        /// Raised by bRemove_Click with the owning element, not the removed value.
        /// </summary>
        protected virtual void OnAfterObjectDeleted(ObjectEventArgs e)
        {
            if (AfterObjectDeleted != null)
            {
                AfterObjectDeleted(this, e);
            }
        }
        public event ObjectEventHandler BeforeObjectDeleted;
        /// <summary>
        /// When a handler sets Cancel or Handled, the value is not cleared, but UpdateControls and
        /// OnChanged still run.
        /// </summary>
        protected virtual void OnBeforeObjectDeleted(ObjectEventArgs e)
        {
            if (BeforeObjectDeleted != null)
            {
                BeforeObjectDeleted(this, e);
            }
        }
        #endregion
        #region IDataFormElement members

        /// <summary>
        /// Устанавливаем объект и дескриптор свойства элемента
        /// </summary> 
        void IDataFormElement.SetObjects(DBObjectList objs)
        {
            try
            {
                // objectSetted is set even when the list cannot supply this control's row.
                objects = objs;
                objectSetted = true;
                // Index must be within the list: with 3 rows and Index 3 nothing is rebound and
                // obj, pd and context keep their earlier values.
                if (objects != null && objects.Count > Index)
                {
                    obj = objects[Index];
                    PropertyDescriptorCollection col = TypeDescriptor.GetProperties(obj);
                    pd = null;
                    // The first browsable descriptor named PropName wins; the as-cast leaves pd
                    // null if that descriptor is not a PropPropertyDescriptor.
                    foreach (PropertyDescriptor p in col)
                    {
                        if (p.Name == PropName && p.IsBrowsable)
                        {
                            pd = p as PropPropertyDescriptor;
                            break;
                        }
                    }

                    if (pd != null)
                    {
                        // When pd is null the earlier context is kept rather than reset.
                        context = new FormTypeDescriptorContext(obj, pd);
                    }
                    UpdateControls();
                }
            }
            finally
            {
            }
        }
        /// <summary>
        /// Flag object setted
        /// </summary>
        bool IDataFormElement.ObjectSetted
        {
            get
            {
                return objectSetted;
            }
        }
 
        #endregion

        public override void Refresh()
        {
            // Rebuilds the state from the object before the base repaint.
            UpdateControls();
            base.Refresh();
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
        }

        /// <summary>
        /// UpdateControls sets this to true at runtime when there is no usable descriptor, at the
        /// same time it hides the control.
        /// </summary>
        protected bool hidded = false;
        /// <summary>
        /// Control hidded
        /// </summary>
        public bool Hidded
        {
            get
            {
                return hidded;
            }
            set
            {
                hidded = value;
            }
        }
        bool isUpdating = false;
        /// <summary>
        /// Update control. Set text from object
        /// </summary>
        public void UpdateControls()
        {
            // Guards against re-entry: setting Visible or the text inside the update fires
            // OnVisibleChanged and EditValueChanged, which would otherwise call back into this
            // method.
            if (isUpdating) return;
            isUpdating = true;
            try
            {
                // Runs before the objectSetted check, so the height and width stay in sync even
                // before binding.
                UpdateBounds();
                if (!objectSetted) return;
                SuspendLayout();
                // BeginInit and BeginUpdate batch the many property changes below, and the finally
                // block ends them.
                ixsafenTextBox1.Properties.BeginInit();
                ixsafenTextBox1.Properties.BeginUpdate();

                #region Установка текста поля
                // The bound branch, taken only when the descriptor exists and is browsable.
                if (PropertyDescriptor != null && PropertyDescriptor.IsBrowsable)
                {
                    Hidded = false;
                    Visible = true;
                    
                    ixsafenTextBox1.Font = Font;
                    // Raised around the text assignments so that ixsafenTextBox1_TextChanged does
                    // not start a search for a caption set by code.
                    lockChanged = true;
                    try
                    {
                         
                        // For a multivalue property this is the current single Value, so the
                        // caption and image show that item.
                        ObjectBase cl = PropertyObject;
                        if (cl != null)
                        {                            
                            ixsafenTextBox1.Text = cl.Caption;
                            pictureBox1.Image = cl.Chapter.Image as Image;
                        }
                        else
                        {
                            pictureBox1.Image = null;
                            ixsafenTextBox1.Text = "";
                        }
                        // The custom caption is asked for last so that it overrides the object's
                        // own caption.
                        StringEventArgs ea = new StringEventArgs();
                        OnGetCustomCaption(ea);
                        if (ea.Value != null)
                        {
                            ixsafenTextBox1.Text = ea.Value;
                        }

                        // Only a provisional value; the command-button section sets ReadOnly again
                        // from the descriptor.
                        ixsafenTextBox1.Properties.ReadOnly = false;
                        //! Установка доступности кнопок
                        bCard.Enabled = cl != null;
                        // New and add need a writable descriptor and a row that allows manual
                        // editing; remove also needs a current value, and card needs only a value.
                        bNew.Enabled = PropertyDescriptor != null && !PropertyDescriptor.IsReadOnly && obj.CanManualEdit();
                        bAdd.Enabled = PropertyDescriptor != null && !PropertyDescriptor.IsReadOnly && obj.CanManualEdit();
                        bRemove.Enabled = cl != null && PropertyDescriptor != null && !PropertyDescriptor.IsReadOnly && obj.CanManualEdit();
                    }
                    finally
                    {
                        lockChanged = false;
                    }
                }
                else
                {
                    // Unbound: the text and image are cleared and all commands disabled; in the
                    // designer the control stays visible so it can still be placed.
                    ixsafenTextBox1.Enabled = true;
                    ixsafenTextBox1.Text = "";
                    bCard.Enabled = false;
                    bAdd.Enabled = false;
                    bNew.Enabled = false;
                    bRemove.Enabled = false;
                    pictureBox1.Image = null;
                    if (!DesignMode)
                    {
                        Hidded = true;
                        Visible = false;
                    }
                }
                #endregion


                #region Установка командных кнопок и редактора

                // The control's own MultiValue flag decides multivalue mode here, not the property
                // template.
                bool multiValue = MultiValue;
                // Any non-empty PopupName switches to named-popup mode, which takes priority over
                // multivalue handling below.
                bool propPopup = !string.IsNullOrEmpty(PopupName);

                ixsafenTextBox1.Enabled = true;
                // The editor starts read-only; the descriptor block below can make it writable
                // again.
                ixsafenTextBox1.Properties.ReadOnly = true;
                bDropDown.Visible = multiValue;
                bCount.Visible = multiValue;
                
                #region MultiValue
                if (!propPopup)
                {
                    if (multiValue)
                    {
                        // The count is shown only for two or more values: 3 values give the
                        // caption "3", while 1 value hides the button.
                        if (PropertyMultiValueObject != null && PropertyMultiValueObject.Count > 1)
                        {
                            bCount.Caption = PropertyMultiValueObject.Count.ToString();
                        }
                        else
                        {
                            bCount.Visible = false;
                        }
                        // The multivalue editor and its container are created only while no popup
                        // control is attached, so later refreshes reuse them.
                        if (ixsafenTextBox1.Properties.PopupControl == null)
                        {
                            popupContainerControl = new PopupContainerControl();
                            multivalueEditorControl = new MultivalueEditorControl();
                            multivalueEditorControl.Dock = DockStyle.Fill;
                            popupContainerControl.Controls.Add(multivalueEditorControl);
                            ixsafenTextBox1.Properties.PopupControl = popupContainerControl;
                            ixsafenTextBox1.Properties.PopupFormMinSize = new Size(400, 250);
                        }
                    }
                    else
                    {
                        // Single-valued without a named popup, the popup is detached; the
                        // inline-typing branch below may attach it again.
                        ixsafenTextBox1.Properties.PopupControl = null;
                    }
                }
                else
                {
                    // A named popup form is loaded lazily in ixsafenTextBox1_QueryPopUp, once the
                    // container is still empty.
                    if (ixsafenTextBox1.Properties.PopupControl == null)
                    {
                        // Only an empty container is attached here, and the drop-down stays
                        // visible even when MultiValue is false.
                        popupContainerControl = new PopupContainerControl();
                        ixsafenTextBox1.Properties.PopupControl = popupContainerControl;
                    }
                    bDropDown.Visible = true;
                }
                #endregion

                if (pd != null)
                {
                    // The base read-only state comes from the descriptor, and the branches below
                    // narrow or widen it.
                    ixsafenTextBox1.Properties.ReadOnly = pd.IsReadOnly;
                    // True when the property's converter can parse text, which decides whether
                    // typing is allowed.
                    bool canConvertTo = pd.Converter.CanConvertFrom(context, typeof(string));
                    // Single-valued and without a popup, a writable descriptor whose converter
                    // cannot parse strings still leaves the editor read-only.
                    if ((!multiValue && !propPopup)) ixsafenTextBox1.Properties.ReadOnly = ixsafenTextBox1.Properties.ReadOnly || !canConvertTo;
                    else
                    {
                        // In multivalue or popup mode the editor is not set read-only on these
                        // grounds; text entry is turned off when strings cannot be converted.
                        if (canConvertTo) ixsafenTextBox1.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.Standard;
                        else ixsafenTextBox1.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
                    }

                    // Inline search mode: when add is allowed for a single value and no
                    // BeforeObjectAdded subscriber exists, the text becomes editable, the
                    // drop-down hides, and the shared container is attached so that
                    // ixsafenTextBox1_TextChanged can pop up matches.
                    if (bAdd.Enabled && !multiValue && !propPopup && BeforeObjectAdded == null)
                    {
                        ixsafenTextBox1.Properties.ReadOnly = false;
                        ixsafenTextBox1.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.Standard;
                        bDropDown.Visible = false;
                        if (popupContainerControl == null) popupContainerControl = new PopupContainerControl();
                        ixsafenTextBox1.Properties.PopupControl = popupContainerControl;
                        ixsafenTextBox1.Properties.PopupFormMinSize = new Size(400, 250);
                    }

                }
                // Example: VisibleCommands = Add|OpenCard (10) shows add and card and hides new
                // and remove.
                bNew.Visible = VisibleCommands == VisibleCommandEnum.All || Calculation.BaseControls.FlagsEditor.FlagExist(VisibleCommands, VisibleCommandEnum.AddNew);
                bAdd.Visible = VisibleCommands == VisibleCommandEnum.All || Calculation.BaseControls.FlagsEditor.FlagExist(VisibleCommands, VisibleCommandEnum.Add);
                bRemove.Visible = VisibleCommands == VisibleCommandEnum.All || Calculation.BaseControls.FlagsEditor.FlagExist(VisibleCommands, VisibleCommandEnum.Remove);
                bCard.Visible = VisibleCommands == VisibleCommandEnum.All || Calculation.BaseControls.FlagsEditor.FlagExist(VisibleCommands, VisibleCommandEnum.OpenCard);


                #endregion                

                // The order matters: bounds first, then command statuses, then button widths,
                // which depend on the editor height.
                UpdateBounds();
                UpdateStatus();
                UpdateButtons();
                ResumeLayout(true);
            }
            finally
            {
                // The finally block runs even after the early return for unbound controls, which
                // clears isUpdating.
                ixsafenTextBox1.Properties.EndInit();
                ixsafenTextBox1.Properties.EndUpdate();
                isUpdating = false;
            }
        }

        /// <summary>
        /// Set bottoms state
        /// </summary>
        private void UpdateStatus()
        {
            // Only buttons whose Tag is a Command with a Manager are touched, so buttons without
            // one keep the state UpdateControls set.
            foreach (DevExpress.XtraEditors.Controls.EditorButton button in ixsafenTextBox1.Properties.Buttons)
            {
                Command cmd = button.Tag as Command;
                if (cmd != null &&cmd.Manager!=null)
                {
                    // The manager is asked for the status first, and then the command's Visible
                    // and Enabled are copied onto the button, so the manager decides both.
                    cmd.Manager.Status(cmd);
                    button.Visible = cmd.Visible;
                    button.Enabled = cmd.Enabled;
                }
            }
        }

        /// <summary>
        /// Set control bounds
        /// </summary>
        private void UpdateBounds()
        {
            // The height follows the editor, and the width fills what the picture box leaves: a
            // Width of 339 with the editor at Left 20 gives 319.
            Height = ixsafenTextBox1.Height;

            ixsafenTextBox1.Width = Width - ixsafenTextBox1.Left;
        }

        /// <summary>
        /// Multivalue object
        /// </summary>
        MultiValueObjectBase PropertyMultiValueObject
        {
            get
            {
                // Null unless the property value is a MultiValueObjectBase.
                if (PropertyDescriptor != null)
                {
                    return PropertyDescriptor.Value as MultiValueObjectBase;
                }
                return null;
            }
        }
        private ObjectBase PropertyObject
        {
            get
            {
                // A multivalue property yields its current Value; with no descriptor the bound row
                // itself is returned.
                if (PropertyDescriptor != null)
                {
                    if (PropertyDescriptor.Value is MultiValueObjectBase) return (PropertyDescriptor.Value as MultiValueObjectBase).Value;
                    return (PropertyDescriptor.Value as ObjectBase);
                }
                return obj as ObjectBase;
            }
        }
        IElementWithProperties Object
        {
            // Needs PropertyDescriptor to be set; this is the element that owns the property, and
            // the add, new and remove paths use it for deletion and flags.
            get
            {
                return PropertyDescriptor.Elem;
            }
        }


        /// <summary>
        /// Event - get custom card
        /// </summary>
        public event DBObjectEventHandler GetCustomCard;
        /// <summary>
        /// bCard_Click opens the card for whatever ea.Object holds after the handlers run, so a
        /// handler can put in another object or set it to null so that no card opens.
        /// </summary>
        protected virtual void OnGetCustomCard(DBObjectEventArgs e)
        {
            if (GetCustomCard != null)
            {
                GetCustomCard(this, e);
            }
        }
        protected override void OnVisibleChanged(EventArgs e)
        {
            // Each time the control becomes visible it resyncs from the object; the isUpdating
            // guard stops the Visible changes made by UpdateControls from looping.
            base.OnVisibleChanged(e);
            if (Visible) UpdateControls();
        }
        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            // The control's font is pushed to the editor, overriding ControlFont, and the bounds
            // follow because the editor height depends on the font.
            ixsafenTextBox1.Font = Font;
            
            UpdateBounds();
        }


        /// <summary>
        /// PropPropertyDescriptor
        /// </summary>
        [Browsable(false)]
        public PropPropertyDescriptor PropertyDescriptor
        {
            get
            {
                return pd;
            }
        }
        bool DevExpress.Utils.Controls.IXtraResizableControl.IsCaptionVisible
        {
            get { return true; }
        }
        /// <summary>
        /// Layout sizes are pinned to the editor height: with a 20-pixel editor the limits are
        /// 1000×20 at most and 150×20 at least.
        /// </summary>
        Size DevExpress.Utils.Controls.IXtraResizableControl.MaxSize
        {
            get 
            {
                int height = ixsafenTextBox1.Height;
                return new Size(1000, height);
            }
        }
        Size DevExpress.Utils.Controls.IXtraResizableControl.MinSize
        {
            get
            {
                int height = ixsafenTextBox1.Height;
                return new Size(150,height);
            }
        }

        #region Properties

        string propName;
        /// <summary>
        /// PropName
        /// </summary>
        [DisplayName("Имя свойства"), Category("Данные"), System.ComponentModel.Editor(typeof(Controls.Converters.FormPropertyEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string PropName
        {
            get
            {
                return propName;
            }
            set
            {
                propName = value;
                // While unbound, the property name is shown as the text, so the designer shows
                // which property is bound.
                if (PropertyDescriptor == null) ixsafenTextBox1.Text = propName;
                
            }
        }
        /// <summary>
        /// A non-empty value switches UpdateControls into named-popup mode, and QueryPopUp loads
        /// the form of this name through FormManager.
        /// </summary>
        string popupName;
        /// <summary>
        /// popupName
        /// </summary>
        [DisplayName("Имя выпадающей формы"), Category("Данные")]
        public string PopupName
        {
            get
            {
                return popupName;
            }
            set
            {
                popupName = value;
                if (PropertyDescriptor == null) ixsafenTextBox1.Text = propName;
                
            }
        }
        /// <summary>
        /// Text of control
        /// </summary>
        [DisplayName("Текст"), Category("Общие")]
        public string ControlText
        {
            get
            {
                // A pass-through to the editor text; while bound, the next UpdateControls replaces
                // it with the caption.
                return ixsafenTextBox1.Text;
            }
            set
            {
                ixsafenTextBox1.Text = value;
            }
        }

        private bool setNewAsChild = false;
        /// <summary>
        /// Устанавливать новый объект владельцем
        /// </summary>
        [Browsable(true), DisplayName("Устанавливать владельцем")]
        public bool SetNewAsChild
        {
            get { return setNewAsChild; }
            set { setNewAsChild = value; }
        }

        /// <summary>
        /// bNew_Click uses this: when true the new object is created with Create(true) and the row
        /// dialog is saved right after.
        /// </summary>
        private bool autoCreate = true;
        /// <summary>
        /// Создавать автоматически
        /// </summary>
        [Browsable(true), DisplayName("Создавать автоматически")]
        public bool AutoCreate
        {
            get { return autoCreate; }
            set { autoCreate = value; }
        }
        /// <summary>
        /// bNew_Click uses this: when true a RowDialog opens for the new object, and a result other
        /// than OK abandons it.
        /// </summary>
        private bool showCreateDialog = true;
        /// <summary>
        /// Показывать диалога при создании нового объекта
        /// </summary>
        [Browsable(true), DisplayName("Показывать диалог при создании новой строки")]
        public bool ShowCreateDialog
        {
            get { return showCreateDialog; }
            set { showCreateDialog = value; }

        }
        /// <summary>
        /// Font Of Control
        /// </summary>
        [DisplayName("Шрифт"), Category("Общие")]
        public Font ControlFont
        {
            // This sets only the editor's font; a later change to the control's Font overrides it
            // through OnFontChanged.
            get
            {
                return ixsafenTextBox1.Font;
            }
            set
            {
                ixsafenTextBox1.Font = value;
                
            }
        }

        #endregion
        private void bCard_Click(object sender, EventArgs e)
        {
            // Nothing opens without a current value, though the control still refreshes.
            ObjectBase cl = PropertyObject;
            if (cl != null)
            {

                DBObjectEventArgs ea = new DBObjectEventArgs(cl);
                OnGetCustomCard(ea);
                if (ea.Object != null)
                {
                    Dialogs.CardForm cm = new Calculation.Controls.Dialogs.CardForm();
                    // Cached mode is used when the property asks for it, when the object is still
                    // new, or when IShowCard.ShowCachedCard is set: a new object with
                    // UseCachedObject false still opens cached.
                    bool useCache = UseCachedObject;
                    if (!useCache && cl.IsNew) useCache = true;
                    if (!useCache && (this as IShowCard).ShowCachedCard) useCache = true;
                    cm.UseCachedObject = useCache;
                    cm.CurrentObject = ea.Object as ObjectBase;
                    cm.ShowDialog();
                    cm.Dispose();
                }
            }
            // The refresh after the modal card closes brings edits made in the card into the
            // caption.
            UpdateControls();
 
        }
        private void bAdd_Click(object sender, EventArgs e)
        {

            // Objects is read before Cancel is checked; a handler that sets Handled supplies the
            // whole list to assign.
            ObjectEventArgs ea = new ObjectEventArgs();
            OnBeforeObjectAdded(ea);
            ObjectBaseList cl = ea.Objects;
            if (ea.Cancel) return;
            if (!ea.Handled)
            {
                //Проверяем наличие скрипта добавления цепочки объектов
                if (PropertyDescriptor.PropertyTemplate.CreateFormula != null)
                {
                    // The script gets a Property that wraps the current value and returns the
                    // object to link; DBNull means nothing to add, and any other result is cast to
                    // ObjectBase and wrapped in a one-item list.
                    Property pr = new Property(PropertyDescriptor.PropertyTemplate, PropertyDescriptor.Elem as DBObject);
                    pr.Value = PropertyDescriptor.GetValue(PropertyDescriptor.Elem);
                    object retVal =PropertyDescriptor.PropertyTemplate.ExecuteScriptMethod(PropertyDescriptor.PropertyTemplate.CreateFormula, new object[] {pr});
                    if (retVal == DBNull.Value)
                    {
                        cl = null;
                    }
                    else
                    {
                        cl = new ObjectBaseList(retVal as ObjectBase);
                    }
                }
                else
                {
                    BaseChapterList chapters = PropertyDescriptor.PropertyTemplate.PropertyChapters;
                    // With no chapters and no formula, cl keeps whatever the event gave, so
                    // usually nothing is added.
                    if (chapters.Count > 0)
                    {
                        Dialogs.LinkDialog dlg = new Calculation.Controls.Dialogs.LinkDialog(chapters, global::Service.IxsafenDateTime.MaxTime);
                        // Multi-select follows the property template, not the control's MultiValue
                        // flag.
                        dlg.MultiSelect = PropertyDescriptor.PropertyTemplate.MultiValue;
                        if (dlg.ShowDialog() == DialogResult.OK && dlg.SelectedRows.Count > 0)
                        {
                            cl = new ObjectBaseList();
                            foreach (ObjectBase obj in dlg.SelectedRows)
                            {
                                ObjectBase pobj = obj;
                                // For LINK properties each picked row is reloaded from its chapter
                                // element by ProductId at the owner's ActualDate.
                                if (pobj != null && PropertyDescriptor.PropertyTemplate.Type == PropertyType.LINK)
                                {
                                    Chapter ch = pobj.Chapter as Chapter;
                                    if (ch != null) pobj = ch.ChapterElement.LoadObject(pobj.ProductId, (PropertyDescriptor.Elem as DBObject).ActualDate, true);
                                }
                                cl.Add(pobj);
                            }
                        }
                        dlg.Dispose();
                    }
                }
            }
            // When cl is null nothing is assigned, and the control does not refresh or signal a
            // change.
            if (cl != null)
            {

                try
                {
                    //Если нужно. удаляется привязанный объект
                    if (PropertyObject != null && RemoveObject)
                    {
                        // With RemoveObject set, the old value is queued for deletion on the
                        // owning Row, or on the Row of the owning Link.
                        if (Object is Row)
                        {
                            (Object as Row).AddDeleted(PropertyObject);
                        }
                        if (Object is Link && ((Object as Link).Row) != null)
                        {
                            ((Object as Link).Row as Row).AddDeleted(PropertyObject);
                        }
                    }
                    // One object is assigned directly; for two or more, e.g. 3 picked rows, the
                    // multivalue is cleared and refilled and the owner gets WasChanged and
                    // LoadChildLinks, which needs the value to be a MultiValueObjectBase.
                    if (cl.Count<=1) PropertyDescriptor.SetValue(cl.First);
                    else
                    {
                        (PropertyMultiValueObject).Clear();
                        PropertyMultiValueObject.AddValues(cl);
                        Object.SetPropertyFlag(propName, PropertyFlags.WasChanged);
                        Object.SetPropertyFlag(propName, PropertyFlags.LoadChildLinks);
                    }
                    OnAfterObjectAdded(new ObjectEventArgs(cl));

                }
                finally
                {
                    if (FormControl != null)
                    {
                    }
                }
                // Refresh first, so listeners of OnChanged see the updated caption and button
                // state.
                UpdateControls();
                OnChanged();
            }
            
        }
        /// <summary>
        /// Automatically remove old object when it is changed
        /// </summary>
        private bool removeObject = false;
        /// <summary>
        /// Удалить старый объект при изменении
        /// </summary>
        [Browsable(true), DisplayName("Удалять старый объект при изменении")]
        public bool RemoveObject
        {
            get { return removeObject; }
            set { removeObject = value; }
        }
        private void bRemove_Click(object sender, EventArgs e)
        {
            // The args carry the owning element, not the value being removed.
            ObjectEventArgs ea = new ObjectEventArgs((Object as ObjectBase));
            OnBeforeObjectDeleted(ea);
            ObjectBaseList cl = ea.Objects;
            // A cancelled or handled removal leaves the value as it is, but the refresh and
            // OnChanged below still run.
            if (!ea.Handled && !ea.Cancel)
            {
                //Если нужно. удаляется привязанный объект
                if (PropertyObject != null && RemoveObject)
                {
                    if (Object is Row)
                    {
                        (Object as Row).AddDeleted(PropertyObject);
                    }
                    if (Object is Link && ((Object as Link).Row) != null)
                    {
                        ((Object as Link).Row as Row).AddDeleted(PropertyObject);
                    }
                }
                // Clearing goes through the descriptor, so the owner records the change.
                PropertyDescriptor.SetValue(null);
                OnAfterObjectDeleted(new ObjectEventArgs((Object as ObjectBase)));
            }
            UpdateControls();
            OnChanged();
 
        }

        private void bNew_Click(object sender, EventArgs e)
        {            
            ObjectBase cl= null;
            
            // The handler may supply the object to use via ea.Object; cl is taken from it only
            // when not cancelled.
            ObjectEventArgs ea = new ObjectEventArgs(cl);
            OnBeforeObjectCreated(ea);
            if (!ea.Cancel)
            {
                cl = ea.Object;

            }
            if (ea.Cancel) return;
            // Handled means creation was done outside: only the after-event, refresh and change
            // notice run, and the descriptor is not touched.
            if (ea.Handled)
            {
                OnAfterObjectAdded(new ObjectEventArgs(cl));                
                UpdateControls();
                OnChanged();
                return;
            }
            // Creation needs a single PropertyChapter on the template; without one the click does
            // nothing.
            if (PropertyDescriptor != null && PropertyDescriptor.PropertyTemplate.PropertyChapter != null)
            {
                BaseChapter chapter = PropertyDescriptor.PropertyTemplate.PropertyChapter;
                // The chapter creates the object only when no handler supplied one.
                if (cl == null) cl = PropertyDescriptor.PropertyTemplate.PropertyChapter.CreateObject();
                if (cl != null)
                {
                    bool newObject = true;
                    Dialogs.RowDialog dlg = null;
                    if (chapter is Chapter)
                    {
                        ChapterElement el = (chapter as Chapter).ChapterElement;
                        if (el!= null)
                        {
                            //Задан скрипт обработки
                            if (el.Options.CreationObjectScript != string.Empty)
                            {
                                // A configured creation script is looked up by name and run on the
                                // new object before the dialog opens.
                                global::Interfaces.IScript script = Calculation.Database.Service.ScriptManager.Instance.GetScriptByName(el.Options.CreationObjectScript, true);
                                if (script != null)
                                {
                                    script.Execute(cl);
                                }                                    
                            }
                            //Задано свойство, так что сначала идет запрос значения
                            else if (el.Options.CreeationObjectProperty != string.Empty)
                            {
                                // When a creation property is configured instead, the user picks
                                // its value first; cancelling that pick aborts the whole creation.
                                if (el.Properties[el.Options.CreeationObjectProperty] != null &&
                                    el.Properties[el.Options.CreeationObjectProperty].PropertyChapter != null)
                                {
                                    ObjectBase obj = API.SelectObject(el.Properties[el.Options.CreeationObjectProperty].PropertyChapter,false,"");
                                    if (obj == null)
                                    {
                                        return;
                                    }
                                    (cl as Row)[el.Options.CreeationObjectProperty] = obj;
                                }
                            }
                        }
                    }
                    if (ShowCreateDialog)
                    {
                        dlg = new Calculation.Controls.Dialogs.RowDialog(cl);
                        // Any result other than OK abandons the object; the dialog is still
                        // disposed at the end.
                        if (dlg.ShowDialog() != DialogResult.OK)
                        {
                            newObject = false;
                        }
                    }
                    if (newObject)
                    {
                        ea = new ObjectEventArgs(cl);
                        // BeforeObjectAdded runs again with the new object, and cancelling it
                        // leaves the object unassigned.
                        OnBeforeObjectAdded(ea);
                        if (!ea.Cancel)
                        {
                            // With SetNewAsChild on, the new object's ParentObject is set to the
                            // owning object.
                            if (SetNewAsChild) cl.ParentObject = Object as ObjectBase;
                            if (AutoCreate)
                            {
                                // The object is created before the dialog saves, so the dialog
                                // saves onto an object that already exists.
                                cl.Create(true);
                                if (dlg != null) dlg.Save();
                            }
                            //Если нужно. удаляется привязанный объект
                            if (PropertyObject != null && RemoveObject)
                            {
                                if (Object is Row)
                                {
                                    (Object as Row).AddDeleted(PropertyObject);
                                }
                                if (Object is Link && ((Object as Link).Row) != null)
                                {
                                    ((Object as Link).Row as Row).AddDeleted(PropertyObject);
                                }
                            }
                            // Assignment happens whether or not AutoCreate persisted the object.
                            PropertyDescriptor.SetValue(cl);
                            OnAfterObjectAdded(new ObjectEventArgs(cl));
                            UpdateControls();
                            OnChanged();
                        }
                    }
                    if (dlg != null) dlg.Dispose();
                }
            }
        }


        #region IDataFormSaveable Members

        void IDataFormSaveable.Save()
        {
            // Only the current value is saved: a new object is created, a changed one is saved, an
            // unchanged one is left alone; for a multivalue only its current Value counts.
            if (PropertyObject != null)
            {
                if (PropertyObject.IsNew)
                {
                    PropertyObject.Create(false);
                }
                else
                {
                    if (PropertyObject.IsChanged)
                    {
                        PropertyObject.Save(false);
                    }
                }
            }
        }
        void IDataFormElement.SetObject(DBObject obj, int index)
        {
            // Only a replacement at this control's own Index within the list is taken, and then
            // the whole list is rebound.
            if (objects != null && objects.Count > index)
            {
                if (index == Index)
                {
                    objects[index] = obj;
                    (this as IDataFormElement).SetObjects(objects);
                }
            }
        }

        #endregion

        private void ixsafenTextBox1_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Double-click runs add only when add is visible and enabled and the drop-down is
            // hidden, which is the single-valued, no-popup case.
            if (bAdd.Enabled && bAdd.Visible && !bDropDown.Visible)  bAdd_Click(null, null);
        }

        private void ixsafenTextBox1_DoubleClick(object sender, EventArgs e)
        {

        }

        internal void SelectObject(Row obj)
        {
            // Assigns the search match through the descriptor, then runs the same after-event,
            // refresh and change notice as the buttons.
            PropertyDescriptor.SetValue(obj);
            OnAfterObjectAdded(new ObjectEventArgs(obj));
            UpdateControls();
            OnChanged();
            // This timestamp starts the two-second window that ixsafenTextBox1_EditValueChanging
            // checks.
            d = DateTime.Now;
        }

        
        private void ixsafenTextBox1_TextChanged(object sender, EventArgs e)
        {
            // Ignores text set by code during refresh or caption updates, and does nothing until a
            // row is bound.
            if (!lockChanged && obj != null && !isUpdating)
            {
                Calculation.Controls.Service.ObjectIndexFinder find = new Calculation.Controls.Service.ObjectIndexFinder();
                BaseChapterList chapters = PropertyDescriptor.PropertyTemplate.PropertyChapters;
                // At least two characters are needed: "a" does not search, "ab" does.
                if (ixsafenTextBox1.Text.Length > 1)
                {
                    founded = find.FindObjects(chapters, ixsafenTextBox1.Text);
                    // Exactly one match is assigned at once; founded.First is cast to Row, so a
                    // match of another type is assigned as null.
                    if (founded.Count == 1)
                    {
                        ixsafenTextBox1.ClosePopup();
                        SelectObject(founded.First as Row);
                    }
                    else
                    {
                        // The search list is filled unless the multivalue editor is the active
                        // popup content.
                        if (multivalueEditorControl == null || multivalueEditorControl.Parent == null) SelectvalueEditorControl.Rows = founded;
                        // No matches hide the drop-down and show nothing; two or more open the
                        // list.
                        bDropDown.Visible= founded.Count > 1;
                        if (founded.Count > 1)
                        {
                            ixsafenTextBox1.ShowPopup();
                            ixsafenTextBox1.Focus();
                            // Putting the caret past the end keeps the user typing after the popup
                            // takes focus.
                            ixsafenTextBox1.Select(ixsafenTextBox1.Text.Length + 1, 0);
                        }
                    }
                    
                }
            }
        }

        
        private void ixsafenTextBox1_Validated(object sender, EventArgs e)
        {
            try
            {
                // Writes the text back through the converter only when not locked, bound and
                // needChanged is set.
                if (!lockChanged && obj != null && needChanged)
                {
                    if (pd.Converter.CanConvertFrom(context, typeof(string)))
                    {
                        object val = pd.Converter.ConvertFromString(context, ixsafenTextBox1.Text);
                        pd.SetValue(obj,val);
                        OnChanged();
                    }

                }
            }
            catch
            {}            
        }
        bool iShowCardShowCachedCard = false;
        /// <summary>
        /// bCard_Click reads this, and when it is true the card opens in cached mode.
        /// </summary>
        bool IShowCard.ShowCachedCard 
        {
            get
            {
                return iShowCardShowCachedCard;
            }
            set
            {
                iShowCardShowCachedCard = value;
            }            
        }

        /// <summary>
        /// The latest search result, filled by ixsafenTextBox1_TextChanged and shown again by
        /// QueryPopUp.
        /// </summary>
        ObjectBaseList founded = new ObjectBaseList();

        private void ixsafenTextBox1_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
        {
            // The fixed buttons are matched by reference; a button can also carry a Command, which
            // runs after any built-in handler.
            if (e.Button == bCard)
            {
                bCard_Click(null, EventArgs.Empty);
            }
            if (e.Button == bNew)
            {
                bNew_Click(null, EventArgs.Empty);
            }
            if (e.Button == bAdd)
            {
                bAdd_Click(null, EventArgs.Empty);
            }
            if (e.Button == bRemove)
            {
                bRemove_Click(null, EventArgs.Empty);
            }
            Command cmd = e.Button.Tag as Command;
            if (cmd != null && cmd.Manager != null)
            {
                cmd.Manager.Execute(cmd);
            }
            // Statuses are refreshed after every click, since a command may change what the others
            // allow.
            UpdateStatus();
        }

        #region IPropertyDescriptorItem Members

        PropertyDescriptor IPropertyDescriptorItem.PropertyDescriptor
        {
            get { return this.PropertyDescriptor; }
        }

        #endregion
        /// <summary>
        /// Decides the multivalue UI in UpdateControls; bAdd_Click's dialog multi-select follows
        /// the property template instead.
        /// </summary>
        [Browsable(true), DisplayName("Многозначный аттрибут")]
        public bool MultiValue
        {
            get => multiValue;
            set => multiValue = value;
        }

        private void UpdateButtons()
        {

            // Every button, including added commands, gets the editor height minus 5: a 20-pixel
            // editor gives 15-pixel buttons.
            int y = 5;
            foreach (DevExpress.XtraEditors.Controls.EditorButton button in ixsafenTextBox1.Properties.Buttons)
            {
                button.Width = ixsafenTextBox1.Height - y;
            }

        }

        private void ixsafenTextBox1_SizeChanged(object sender, EventArgs e)
        {
            // Keeps the button widths in line with the editor height when the font or the layout
            // changes it.
            UpdateButtons();
        }

        private void ixsafenTextBox1_QueryPopUp(object sender, CancelEventArgs e)
        {
            if (popupContainerControl != null)
            {
                // A named form is loaded only into an empty container, so once the search list or
                // the multivalue editor fills it the form is not loaded.
                if (popupContainerControl.Controls.Count == 0)
                {
                    Calculation.Controls.FormsDesigner.Controls.FormUserControl frm = FormManager.Instance.GetFormByName(PopupName);
                    if (frm != null)
                    {
                        // The popup takes the form's designed size as its minimum.
                        ixsafenTextBox1.Properties.PopupFormMinSize = frm.Size;
                        frm.Dock = DockStyle.Fill;
                        popupContainerControl.Controls.Add(frm);
                    }
                }
                if (multivalueEditorControl != null && multivalueEditorControl.Parent != null)
                {
                    // The active multivalue editor is handed the current multivalue object each
                    // time the popup opens.
                    if (PropertyMultiValueObject != null) multivalueEditorControl.SetObject(PropertyMultiValueObject);
                }
                else
                {
                    // The search list is filled only when it already exists in the container, so a
                    // named form is left in place.
                    if (selectvalueEditorControl != null && selectvalueEditorControl.Parent != null)
                    {
                        SelectvalueEditorControl.Rows = founded;
                    }

                    else if (popupContainerControl.Controls.Count > 0)
                    {
                        Calculation.Controls.FormsDesigner.Controls.FormUserControl frm = popupContainerControl.Controls[0] as Calculation.Controls.FormsDesigner.Controls.FormUserControl;
                        // A named form gets the whole bound row list, so it binds to the same rows
                        // as this control.
                        if (frm != null) frm.SetObjects(objects);
                    }
                }
            }

        }

        private void ixsafenTextBox1_QueryResultValue(object sender, DevExpress.XtraEditors.Controls.QueryResultValueEventArgs e)
        {
        }

        private void ixsafenTextBox1_QueryDisplayText(object sender, DevExpress.XtraEditors.Controls.QueryDisplayTextEventArgs e)
        {

        }

        private void ixsafenTextBox1_QueryCloseUp(object sender, CancelEventArgs e)
        {
            // Every close notifies a change and refreshes, whether or not anything was chosen.
            OnChanged();
            UpdateControls();
        }

        bool multiValue = false;
        private void ixsafenTextBox1_QueryProcessKey(object sender, DevExpress.XtraEditors.Controls.QueryProcessKeyEventArgs e)
        {

        }
        /// <summary>
        /// Stays at DateTime.MinValue until the first selection, so no edit is blocked before then.
        /// </summary>
        DateTime d;
        private void ixsafenTextBox1_EditValueChanging(object sender, DevExpress.XtraEditors.Controls.ChangingEventArgs e)
        {
            // Example: after a selection at 10:00:00.0, a change at 10:00:01.5 is cancelled and
            // one at 10:00:02.1 goes through.
            if ((DateTime.Now - d).TotalSeconds < 2)
            {
                e.Cancel = true;
            }
        }
    }

}
