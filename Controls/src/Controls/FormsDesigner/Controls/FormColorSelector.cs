/*
 * Binds a color picker to an integer property of one database object, which holds the color as a
 * packed ARGB value. SetObjects picks the object at Index and calls UpdateControls, which unpacks
 * the integer into a Color and sets the enabled and visible state. A user's pick is packed back
 * with ToArgb and written at once, and OnChanged follows immediately. lockChanged stops the
 * picker's own ColorChanged from writing back while UpdateControls sets the color.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Calculation.BaseControls;
using Calculation.Service;
using Calculation.Controls.FormsDesigner.Controls.Converters;
using Calculation.Database;

namespace Calculation.Controls.FormsDesigner.Controls
{
    public partial class FormColorSelector : BaseFormControl, IDataFormElement, IShowElement, IPropertyDescriptorItem, DevExpress.Utils.Controls.IXtraResizableControl
    {
        private FormTypeDescriptorContext context;
        private FormServiceProvider service;
        /// <summary>
        /// Raised while UpdateControls assigns Color, so colorSelector1_ColorChanged ignores that
        /// assignment.
        /// </summary>
        private bool lockChanged = false;
        private DBObject obj;
        private DBObjectList objects;
        private string propName = null;
        private bool objectSetted = false;
        private bool hidded = false;

        /// <summary>
        /// Accepts these three names directly and defers any other to the base filter.
        /// </summary>
        public override bool FilterProp(string name)
        {
            List<string> allowed = new List<string>(new string[] {
               "PropName",
               "ControlText",
               "ControlFont"});
            if (allowed.Contains(name)) return true;
            return base.FilterProp(name);
        }

        /// <summary>
        /// Does nothing while PropName is empty, so objectSetted stays false and UpdateControls
        /// returns early. When the list has no element at Index, obj is cleared.
        /// </summary>
        void IDataFormElement.SetObjects(DBObjectList objs)
        {
            try
            {
                if (PropName == null || PropName == string.Empty) return;
                objects = objs;
                objectSetted = true;
                if (objects != null && objects.Count > Index)
                    obj = objects[Index];
                else
                    obj = null;
                UpdateControls();
            }
            finally
            {
            }
        }

        bool IDataFormElement.ObjectSetted
        {
            get { return objectSetted; }
        }

        bool DevExpress.Utils.Controls.IXtraResizableControl.IsCaptionVisible
        {
            get { return true; }
        }

        Size DevExpress.Utils.Controls.IXtraResizableControl.MaxSize
        {
            get { return new Size(1000, colorSelector1.Height); }
        }

        Size DevExpress.Utils.Controls.IXtraResizableControl.MinSize
        {
            get { return new Size(100, colorSelector1.Height); }
        }

        public override void Refresh()
        {
            UpdateControls();

            base.Refresh();
        }

        public bool Hidded
        {
            get { return hidded; }
            set { hidded = value; }
        }

        /// <summary>
        /// The picker is enabled only for a non-null Integer property; for example -65536 unpacks
        /// to opaque red. For any other type or a null value, it is disabled and keeps its previous
        /// color.
        /// </summary>
        public void UpdateControls()
        {
            if (!objectSetted) return;
            if (this.PropertyDescriptor != null && PropertyDescriptor.IsBrowsable)
            {
                lockChanged = true;
                try
                {
                    if (PropertyDescriptor.Value != null && PropertyDescriptor.PropertyTemplate.Type == PropertyType.Integer)
                    {
                        colorSelector1.Color = Color.FromArgb((int)PropertyDescriptor.Value);
                        colorSelector1.Enabled = true;
                    }
                    else
                    {
                        colorSelector1.Enabled = false;
                    }
                    // obj is non-null here, because a non-null PropertyDescriptor requires it.
                    colorSelector1.Enabled = colorSelector1.Enabled && obj.CanManualEdit();
                    colorSelector1.Visible = true;
                    Hidded = false;
                    this.Visible = true;
                }
                finally
                {
                    lockChanged = false;
                }
            }
            else
            {
                // Only the inner picker is hidden here; the control's own Visible is left
                // unchanged.
                colorSelector1.Enabled = false;
                if (!this.DesignMode)
                {
                    Hidded = true;
                    colorSelector1.Visible = false;
                }
            }
        }

        [Browsable(false)]
        public PropPropertyDescriptor PropertyDescriptor
        {
            get
            {
                // Returns a new descriptor per access, or null when no object is set or it lacks a
                // template for PropName.
                if (obj != null && (obj as IElementWithProperties).GetPropertyTemplate(PropName) != null)
                    return new PropPropertyDescriptor(obj as IElementWithProperties, PropName);
                return null;
            }
        }

        System.ComponentModel.PropertyDescriptor IPropertyDescriptorItem.PropertyDescriptor
        {
            get { return PropertyDescriptor; }
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (this.Visible)
                UpdateControls();
        }

        [DisplayName("Имя свойства")]
        [Category("Данные")]
        [Editor(typeof(Converters.FormPropertyEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string PropName
        {
            get { return propName; }
            // Unlike the text box, setting the name puts nothing into the picker.
            set { propName = value; }
        }

        /// <summary>
        /// Replaces the stored object only for this control's own Index within the current list,
        /// then rebinds through SetObjects.
        /// </summary>
        void IDataFormElement.SetObject(DBObject obj, int index)
        {
            if (objects != null && objects.Count > index)
            {
                if (index == Index)
                {
                    objects[index] = obj;
                    (this as IDataFormElement).SetObjects(objects);
                }
            }
        }

        private void colorSelector1_ColorChanged(object sender, EventArgs e)
        {
            // OnChanged is raised for every user pick, even when no descriptor exists to store it.
            if (!lockChanged)
            {
                if (PropertyDescriptor != null)
                    PropertyDescriptor.SetValue(colorSelector1.Color.ToArgb());
                OnChanged();
            }
        }
    }
}
