/*
 * Shows a single property of a bound data object on a docked, word-wrapped label, either as the
 * property's display name or, in data mode, as its converted value. Data arrives through
 * SetObjects, which takes the item at Index, looks up the browsable descriptor named by PropName,
 * builds a descriptor context and then calls UpdateControls to write the text. SetObject swaps one
 * list item and reruns SetObjects only when its index matches Index. UpdateControls does nothing
 * until SetObjects has accepted a list, and at run time it hides the control when no descriptor
 * was found.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using Calculation.Database;
using System.Collections.Generic;
using DevExpress.Utils.Controls;
using DevExpress.XtraEditors;
using Service;

namespace Calculation.Controls.FormsDesigner.Controls
{
    [ToolboxBitmap(typeof(FormLabel), "ToolBox.Control-Label.png")]
    public partial class FormLabel : BaseFormControl, IDataFormElement, IShowElement, IXtraResizableControl, IPropertyDescriptorItem
    {
        bool lockChanged = false;
        /// <summary>
        /// Set by the first SetObjects call that has a non-empty PropName, even when the list is
        /// null; until then UpdateControls returns at once.
        /// </summary>
        bool objectSetted = false;
        bool hidded = false;
        bool dataMode = false;

        /// <summary>
        /// Rebuilt only when a descriptor is found, so after a failed lookup it can still hold the
        /// earlier object and descriptor pair.
        /// </summary>
        FormTypeDescriptorContext context;
        FormServiceProvider service;

        DBObject obj;
        DBObjectList objects;

        PropertyDescriptor pd;

        string propName;

        public FormLabel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns true for the three label-specific property names and defers every other name to
        /// the base class; for example, "ControlFont" gives true without consulting the base.
        /// </summary>
        public override bool FilterProp(String name)
        {
            string[] filtered = { "PropName", "ControlText", "ControlFont" };
            List<string> lst = new List<string>();
            lst.AddRange(filtered);
            bool filter = lst.Contains(name);
            if (filter) return true;
            else return base.FilterProp(name);
        }

        #region Переопределенные свойства группы IXtraResizableControl

        /// <summary>
        /// The caption counts as visible only when a property name is set and data mode is on.
        /// </summary>
        bool IXtraResizableControl.IsCaptionVisible
        {
            get
            {
                return !string.IsNullOrEmpty(PropName) && DataMode == true;
            }
        }
        Size IXtraResizableControl.MaxSize
        {
            get
            {
                return new Size(1000, 1000);
            }
        }
        Size IXtraResizableControl.MinSize
        {
            get
            {
                return new Size(10, 0);
            }
        }
        #endregion

        #region Переопределенные свойства группы IDataFormElement

        /// <summary>
        /// With a null or empty PropName nothing is stored and objectSetted stays false. If Index
        /// is not below the list count, the list is stored but obj, pd and the text keep their
        /// previous values.
        /// </summary>
        void IDataFormElement.SetObjects(DBObjectList objs)
        {
            try
            {
                if (PropName == null || PropName == string.Empty)
                    return;

                objects = objs;

                objectSetted = true;

                if (objects != null && objects.Count > Index)
                {
                    obj = objects[Index];
                    PropertyDescriptorCollection pdc = TypeDescriptor.GetProperties(obj);

                    // Cleared before the search so that a property missing from the new object is
                    // not displayed with the old descriptor.
                    pd = null;
                    foreach (PropertyDescriptor item in pdc)
                    {
                        // The name must match exactly and the property must be browsable; a
                        // property marked Browsable(false) is never bound, even when its name
                        // matches.
                        if (item.Name == PropName && item.IsBrowsable)
                        {
                            pd = item;
                            break;
                        }
                    }

                    if (pd != null)
                    {
                        context = new FormTypeDescriptorContext(obj, pd);
                    }

                    // Runs even when pd stayed null, which at run time hides the control.
                    UpdateControls();
                }
            }
            finally
            {

            }
        }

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
            UpdateControls();

            base.Refresh();
        }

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
            if (!objectSetted)
                return;

            if (pd != null && pd.IsBrowsable)
            {
                Hidded = false;
                Visible = true;
                lockChanged = true;
                try
                {
                    if (DataMode == true)
                    {
                        // In data mode the descriptor's converter turns the current value into
                        // text, using the context built in SetObjects; otherwise the descriptor's
                        // display name is shown.
                        labelCaption.Text = pd.Converter.ConvertToString(context, pd.GetValue(obj));
                    }
                    else labelCaption.Text = pd.DisplayName;
                }
                finally
                {
                    lockChanged = false;
                }
            }
            else
            {
                // In the designer the control stays visible so it can still be selected and
                // edited.
                if (!DesignMode && PropName != string.Empty)
                {
                    Hidded = true;
                    Visible = false;
                }
            }
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            // Showing the control again re-reads the bound value, so the text is current whenever
            // it becomes visible.
            if (Visible)
                UpdateControls();
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);

            // Passes the container's font on to the inner label, which renders all the text.
            labelCaption.Font = Font;
        }

        #region Переопределенные свойства группы IPropertyDescriptorItem

        [Browsable(false)]
        public PropertyDescriptor PropertyDescriptor
        {
            get
            {
                return pd;
            }
        }

        [DisplayName("Имя свойства")]
        [Category("Данные")]
        [Editor(typeof(Controls.Converters.FormPropertyEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string PropName
        {
            get
            {
                return propName;
            }
            set
            {
                propName = value;

                // The name serves as placeholder text only while no descriptor is bound; once
                // SetObjects has found one, the label text comes from UpdateControls.
                if (pd == null && propName != null)
                    labelCaption.Text = propName;
            }
        }      

        [DisplayName("Текст")]
        [Category("Общие")]
        public string ControlText
        {
            get
            {
                return labelCaption.Text;
            }
            set
            {
                labelCaption.Text = value;
            }
        }

        [DisplayName("Шрифт")]
        [Category("Общие")]
        public Font ControlFont
        {
            get
            {
                return labelCaption.Font;
            }
            set
            {
                labelCaption.Font = value;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Color ControlBackColor
        {
            get
            {
                return labelCaption.BackColor;
            }
            set
            {
                labelCaption.BackColor = value;
            }
        }

        [DisplayName("Выводить значение")]
        [Category("Данные")]
        public bool DataMode
        {
            get { return dataMode; }
            set { dataMode = value; }
        }

        #endregion

        /// <summary>
        /// Only the item at this control's own Index is replaced, and only when that index lies
        /// within the stored list; any other index is ignored. The full SetObjects pass then
        /// rebinds the descriptor against the new object.
        /// </summary>
        void IDataFormElement.SetObject(DBObject obj, int index)
        {
            if (objects != null && objects.Count > index)
            {
                if (index == Index)
                {
                    objects[index] = obj;
                    ((IDataFormElement)this).SetObjects(objects);
                }
            }
        }

        /// <summary>
        /// The label fills the whole control, so its clicks are raised as clicks of this control.
        /// </summary>
        private void labelCaption_Click(object sender, EventArgs e)
        {
            OnClick(e);
        }
    }
}
