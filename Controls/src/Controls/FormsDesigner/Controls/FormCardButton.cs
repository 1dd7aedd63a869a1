/*
 * A button for the forms designer that opens a modal CardForm. It opens either the element of a
 * bound object list that sits at this control's Index, or the DBObject held in that element's
 * property named by PropName. SetObjects stores the list, picks the element and looks up the
 * property descriptor by name. It then calls UpdateControls, which enables the button only while
 * an element is bound. SetObject swaps one element of the stored list and runs SetObjects again.
 * The click handler reads the property value at click time and decides whether the card uses its
 * cached object, from UseCachedObject, the object's IsNew flag and the IShowCard flag.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Collections.Generic;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using Calculation.Database;
using DevExpress.Utils.Controls;


namespace Calculation.Controls.FormsDesigner.Controls
{
    /// <summary>
    /// Button that opens a card for the bound object, or for the object held in its PropName
    /// property.
    /// </summary>
    [ToolboxBitmap(typeof(FormCardButton), "ToolBox.Card16.png")]
    public class FormCardButton : BaseFormControl, IDataFormElement, IShowElement, IShowCard, IXtraResizableControl
    {
        FormTypeDescriptorContext context;
        FormServiceProvider service;
        bool lockChanged = false;

        /// <summary>
        /// Element of the bound list at Index. It stays null until a list long enough for Index
        /// arrives, and it alone decides whether the button is enabled.
        /// </summary>
        DBObject obj;
        /// <summary>
        /// The bound list is kept so that SetObject can replace one element and rebind through
        /// SetObjects.
        /// </summary>
        DBObjectList objects;
        /// <summary>
        /// Descriptor of the browsable property whose name equals PropName. While it is set, a
        /// click opens that property's value instead of obj.
        /// </summary>
        System.ComponentModel.PropertyDescriptor pd;
        private DevExpress.XtraEditors.SimpleButton ixsafenButton;


        #region IXtraResizableControl
        /// <summary>
        /// The layout never draws a caption for this control.
        /// </summary>
        bool IXtraResizableControl.IsCaptionVisible
        {
            get { return false; }
        }
        Size IXtraResizableControl.MaxSize
        {
            // Layout bounds of 22 to 1000 pixels in each direction; the minimum matches the
            // designer size.
            get { return new Size(1000, 1000); }
        }
        Size IXtraResizableControl.MinSize
        {
            get { return new Size(22, 22); }
        }


        #endregion






        /// <summary>
        /// Only builds the docked button and wires its Click handler. The button's enabled state is
        /// left alone until SetObjects runs.
        /// </summary>
        public FormCardButton()
        {

            InitializeComponent();
        }





        #region Отображаемые свойства
        /// <summary>
        /// Adds three designer properties to those the base class shows. For example, "PropName"
        /// returns true without asking the base, while any other name is decided by
        /// base.FilterProp.
        /// </summary>
        public override bool FilterProp(string name)
        {
            string[] names = { "PropName", "ControlText", "ControlFont" };
            List<string> lnames = new List<string>();
            lnames.AddRange(names);
            bool b = lnames.Contains(name);
            if (b) return true;
            return base.FilterProp(name);
        }
        #endregion





        #region IDataFormElement Members




        /// <summary>
        /// Unlike the grid, a list too short for Index leaves obj and the button state unchanged
        /// instead of clearing them.
        /// </summary>
        void IDataFormElement.SetObjects(DBObjectList objs)
        {
            try
            {
                objects = objs;
                objectSetted = true;
                // Index must be a valid position. For example, with Count 3 and Index 2 the third
                // element is picked, while with Count 2 nothing here runs and obj keeps its
                // previous value.
                if (objects != null && objects.Count > Index)
                {
                    obj = objects[Index];
                    // pd is reset only when PropName is set; with an empty PropName, a descriptor
                    // found earlier for another object is kept.
                    if (PropName != null && PropName.Trim() != string.Empty)
                    {
                        System.ComponentModel.PropertyDescriptorCollection pdc = System.ComponentModel.TypeDescriptor.GetProperties(obj);
                        pd = null;
                        // The name comparison is exact and case-sensitive, and the first matching
                        // browsable descriptor wins.
                        foreach (System.ComponentModel.PropertyDescriptor pde in pdc)
                        {
                            // Only browsable properties match, so a hidden property of that name
                            // leaves pd null and the button opens the bound object itself.
                            if (pde.Name == PropName && pde.IsBrowsable)
                            {
                                pd = pde;
                                break;
                            }
                        }
                    }
                    // Called only inside this branch, so a null or short list does not touch the
                    // button's enabled state.
                    UpdateControls();
                }
            }
            finally { }
        }

        bool IDataFormElement.ObjectSetted
        {
            get
            {
                return objectSetted;
            }
        }

        private bool objectSetted = false;
        #endregion



        /// <summary>
        /// Recomputes the enabled state before the base repaint, so a Refresh also picks up a
        /// changed obj.
        /// </summary>
        public override void Refresh()
        {
            UpdateControls();
            base.Refresh();
        }


        bool hidded = false;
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


        public void UpdateControls()
        {
            // Before the first SetObjects the button keeps its designer state.
            if (!objectSetted) return;
            // The enabled state depends only on obj. Whether pd yields a DBObject is checked only
            // at click time.
            if (obj != null)
            {
                lockChanged = true;
                try
                {
                    ixsafenButton.Enabled = true;
                }
                finally
                {
                    lockChanged = false;
                }
            }
            else
            {
                ixsafenButton.Enabled = false;
            }
        }

        /// <summary>
        /// Resyncs the enabled state each time the control becomes visible.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (Visible) UpdateControls();
        }





        #region Действия при изменении формы
        /// <summary>
        /// Holds the property name that SetObjects resolves on the bound element. Changing it has
        /// no effect until the next SetObjects.
        /// </summary>
        string propName;
        [DisplayName("Имя свойства")]
        [Category("Данные")]
        [Editor(typeof (Controls.Converters.FormPropertyEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string PropName
        {
            get
            {
                return propName;
            }
            set
            {
                propName = value;
            }
        }

        #endregion



        #region IListElement Members

        /// <summary>
        /// Replaces only the element at this control's Index; other indexes are ignored.
        /// </summary>
        void IDataFormElement.SetObject(DBObject obj, int index)
        {
            // An index outside the stored list, or any index other than Index, is ignored. A
            // matching index replaces the element and then rebinds as if the whole list had just
            // arrived.
            if (objects != null && objects.Count > index)
            {
                if (index == Index)
                {
                    objects[index] = obj;
                    ((IDataFormElement)this).SetObjects(objects);
                }
            }
        }
        #endregion


        /// <summary>
        /// Backing field for UseCachedObject. It is separate from showCard, which backs the
        /// IShowCard flag.
        /// </summary>
        bool showCachedCard;

        [DisplayName("Использовать кешированную карточку")]
        public bool UseCachedObject
        {
            get
            {
                return showCachedCard;
            }
            set
            {
                showCachedCard = value;
            }
        }

        /// <summary>
        /// With pd set, the property value is opened; if it is not a DBObject, nothing happens.
        /// </summary>
        private void ixsafenButton_Click(object sender, EventArgs e)
        {
            // A disabled button cannot be clicked, but this check keeps the handler correct when
            // it is reached any other way.
            if (obj != null)
            {
                DBObject o = obj;
                if (pd != null)
                {
                    // The value is read at click time. A null value or a non-DBObject value gives
                    // null, and then no card opens.
                    o = pd.GetValue(obj) as DBObject;
                }
                if (o != null)
                {
                    bool u = UseCachedObject;
                    // New objects and the IShowCard flag always force the cached card, whatever
                    // UseCachedObject says.
                    if (!u && o.IsNew) u = true;
                    if (!u && ((IShowCard)this).ShowCachedCard) u = true;

                    // ShowDialog blocks until the card closes. The form is then disposed, because
                    // a form shown modally is not disposed when it closes.
                    Calculation.Controls.Dialogs.CardForm card = new Calculation.Controls.Dialogs.CardForm();
                    card.UseCachedObject = u;
                    card.CurrentObject = o;
                    card.ShowDialog();
                    card.Dispose();
                }
            }
        }





        #region IShowCard Members

        /// <summary>
        /// Set only through the IShowCard interface. When true, every click opens the cached card.
        /// </summary>
        bool showCard;
        bool IShowCard.ShowCachedCard
        {
            get
            {
                return showCard;
            }
            set
            {
                showCard = value;
            }
        }
        #endregion

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout set up in the designer. The 22 by 22 button fills the control and matches the
        /// MinSize reported to the layout.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormCardButton));
            this.ixsafenButton = new DevExpress.XtraEditors.SimpleButton();
            this.SuspendLayout();
            // 
            // ixsafenButton
            // 
            this.ixsafenButton.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ixsafenButton.Image = ((System.Drawing.Image)(resources.GetObject("ixsafenButton.Image")));
            this.ixsafenButton.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
            this.ixsafenButton.Location = new System.Drawing.Point(0, 0);
            this.ixsafenButton.Name = "ixsafenButton";
            this.ixsafenButton.Size = new System.Drawing.Size(22, 22);
            this.ixsafenButton.TabIndex = 2;
            this.ixsafenButton.Click += new System.EventHandler(this.ixsafenButton_Click);
            // 
            // FormCardButton
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.ixsafenButton);
            this.Name = "FormCardButton";
            this.Size = new System.Drawing.Size(22, 22);
            this.ResumeLayout(false);
        }
    }
}
