/*
 * Binds a track bar and a numeric text box to one int property, named by PropName, on the DBObject
 * that Index selects from a list. SetObjects resolves that object and a browsable property
 * descriptor, then UpdateControls pushes the value into both editors. During that push the shared
 * lockChanged flag is raised, so the editors' change handlers do not write the value back. User
 * edits go the other way: the track bar's changing event and the text box's changed event write
 * through the descriptor and raise OnChanged. The control also reports fixed size limits to the
 * layout.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Data;
using System.ComponentModel;
using System.Windows.Forms;

using Calculation.Database;

namespace Calculation.Controls.FormsDesigner.Controls
{
    [ToolboxBitmap(typeof(FormDate), "ToolBox.track.png")]
    public partial class FormTrackBar : BaseFormControl, IDataFormElement, IShowElement, IPropertyDescriptorItem, DevExpress.Utils.Controls.IXtraResizableControl
    {
        public FormTrackBar() : base()
        {
            // Creates both editors and wires their event handlers.
            InitializeComponent();
        }

        /// <summary>
        /// Минимальное значение TrackBarControl
        /// </summary>
        [Browsable(true)]
        [DisplayName("Минимум")]
        public int Minimum
        {
            get
            {
                // Minimum, Maximum and TickFrequency are stored only in the track bar's
                // Properties. This control keeps no copy of them.
                return trackBarControl1.Properties.Minimum;
            }
            set
            {
                trackBarControl1.Properties.Minimum = value;
            }
        }
        /// <summary>
        /// Максимальное значение TrackBarControl
        /// </summary>
        [Browsable(true)]
        [DisplayName("Максимум")]
        public int Maximum
        {
            get
            {
                return trackBarControl1.Properties.Maximum;
            }
            set
            {
                trackBarControl1.Properties.Maximum = value;
            }
        }
        /// <summary>
        /// Частота TrackBarControl
        /// </summary>
        [Browsable(true)]
        [DisplayName("Частота")]
        public int TickFrequency
        {
            get
            {
                return trackBarControl1.Properties.TickFrequency;
            }
            set
            {
                trackBarControl1.Properties.TickFrequency = value;
            }
        }

        /// <summary>
        /// Режим редактирования TextBox
        /// </summary>
        [Browsable(true)]
        [DisplayName("Режим редактирования")]
        public bool EditMode
        {
            get
            {
                // Only the text box is affected. The track bar's enabled state is decided in
                // UpdateControls.
                return textEdit1.Enabled;
            }
            set
            {
                textEdit1.Enabled = value;
            }
        }
        private void trackBarControl1_EditValueChanged(object sender, EventArgs e)
        {
        }

        private bool hidded = false;
        public bool Hidded
        {
            // Only stores a flag. UpdateControls sets it together with Visible.
            get { return hidded; }
            set { hidded = value; }
        }

        /// <summary>
        /// Until the first SetObjects call, UpdateControls returns at once, so setting PropName or
        /// showing the control earlier changes nothing.
        /// </summary>
        private bool objectSetted = false;

        void IDataFormElement.SetObjects(DBObjectList objs)
        {
            try
            {
                objects = objs;
                objectSetted = true;
                // Index must fall inside the list. For example, Count 2 with Index 2 takes the
                // else branch and clears the binding.
                if (objects != null && objects.Count > Index)
                {
                    obj = objects[Index];
                    PropertyDescriptorCollection tdc = TypeDescriptor.GetProperties(obj);
                    pd = null;
                    foreach (PropertyDescriptor p in tdc)
                    {
                        // The name match is exact and case-sensitive, the property must be
                        // browsable, and the first match wins.
                        if (p.Name == PropName && p.IsBrowsable)
                        {
                            pd = p;
                            break;
                        }
                    }
                    if (pd != null)
                    {
                        // A type-descriptor context exists only while a matching property was
                        // found.
                        context = new FormTypeDescriptorContext(obj, pd);
                    }
                    else
                    {
                        context = null;
                    }
                    UpdateControls();
                }
                else
                {
                    objects = null;
                    obj = null;
                    pd = null;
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

        public override void Refresh()
        {
            UpdateControls();
            base.Refresh();
        }

        public void UpdateControls()
        {
            if (!objectSetted) { return; }
            // With no bound property the control hides itself outside design mode and disables the
            // track bar.
            if (pd != null && pd.IsBrowsable)
            {
                Hidded = false;
                this.Visible = true;
                // Assigning EditValue below fires the editors' change handlers. The flag makes
                // them skip writing back to the object.
                lockChanged = true;
                try
                {
                    object val = pd.GetValue(obj);
                    // Only a boxed int enables the track bar. Other types, including null, leave
                    // it disabled and leave the editor values unchanged.
                    if (val is int)
                    {
                        trackBarControl1.Enabled = true;
                        Int32 newVal = Convert.ToInt32(val);
                        // Int32.Equals(object) is true for a boxed int of the same value, so an
                        // unchanged value is not reassigned and fires no change events.
                        if (!newVal.Equals(trackBarControl1.EditValue))
                            trackBarControl1.EditValue = newVal;
                        if (textEdit1.EditValue != trackBarControl1.EditValue)
                        { 
                            textEdit1.EditValue = trackBarControl1.EditValue; 
                        }
                    }
                    else
                    {
                        trackBarControl1.Enabled = false;
                    }
                    // Editing needs all three conditions: an int value, CanManualEdit on the
                    // object, and a writable property. For example, an int on a read-only property
                    // stays disabled.
                    trackBarControl1.Enabled &= obj.CanManualEdit();
                    trackBarControl1.Enabled &= !pd.IsReadOnly;
                }
                finally
                {
                    lockChanged = false;
                }
            }
            else
            {
                // In the designer the control stays visible even without a bound property.
                if (!this.DesignMode)
                {
                    Hidded = true;
                    this.Visible = false;
                }
                trackBarControl1.Enabled = false;
            }
            // The text box is read-only whenever the track bar is disabled, so both editors are
            // either editable or locked together.
            textEdit1.Properties.ReadOnly = !trackBarControl1.Enabled;
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            // Re-reads the bound value each time the control becomes visible.
            if (this.Visible) UpdateControls();
        }

        private string propName;
        [DisplayName("Имя свойства")]
        [Category("Данные")]
        [Editor(typeof(Controls.Converters.FormPropertyEditor), typeof(UITypeEditor))]
        public string PropName
        {
            get
            {
                return propName;
            }
            set
            {
                propName = value;
                // UpdateControls reuses the descriptor from the last SetObjects call, so a new
                // name takes effect only on the next SetObjects.
                UpdateControls();
            }
        }

        #region IDataFormElement members
        void IDataFormElement.SetObject(DBObject obj, int index)
        {
            // Only an in-range index equal to this control's own Index is applied. The list entry
            // is replaced, and the whole binding is then re-resolved through SetObjects.
            if (objects != null && objects.Count > index)
            {
                if (index == this.Index)
                {
                    objects[index] = obj;
                    ((IDataFormElement)this).SetObjects(objects);
                }
            }
        }
        #endregion

        private Database.DBObject obj = null;
        private Database.DBObjectList objects = null;
        private PropertyDescriptor pd;
        [Browsable(false)]
        public PropertyDescriptor PropertyDescriptor
        {
            get
            {
                return pd;
            }
        }
        private FormTypeDescriptorContext context;
        private FormServiceProvider service = null;
        private bool lockChanged = false;
        #region IXtraResizableControl Members

        event EventHandler DevExpress.Utils.Controls.IXtraResizableControl.Changed
        {
            // Subscriptions are discarded, so the layout is never told that this control's size
            // limits changed.
            add { }
            remove { }
        }

        bool DevExpress.Utils.Controls.IXtraResizableControl.IsCaptionVisible
        {
            get { return true; }
        }

        Size DevExpress.Utils.Controls.IXtraResizableControl.MaxSize
        {
            // Minimum and maximum heights are both 45 scaled by scaleFactor.Height and truncated,
            // so the layout cannot stretch the control vertically. For example, a factor of 1.25
            // gives 56.25, which becomes 56. Width may range from 150 to 1000.
            get { return new Size(1000, (int)(45 * scaleFactor.Height)); }
        }

        Size DevExpress.Utils.Controls.IXtraResizableControl.MinSize
        {
            get { return new Size(150, (int)(45 * scaleFactor.Height)); }
        }

        #endregion

        private void trackBarControl1_EditValueChanging(object sender, DevExpress.XtraEditors.Controls.ChangingEventArgs e)
        {
            // The new value is written while the edit is still in progress. Changes made by
            // UpdateControls are skipped because it holds lockChanged.
            if (lockChanged == false)
            {
                pd.SetValue(obj, e.NewValue);
                OnChanged();
            }
        }
        private void textEdit1_EditValueChanging(object sender, DevExpress.XtraEditors.Controls.ChangingEventArgs e)
        {
        }

        private void trackBarControl1_Validated(object sender, EventArgs e)
        {
        }

        private void textEdit1_EditValueChanged(object sender, EventArgs e)
        {
            if (lockChanged == false)
            {
                int val = 0;
                // Holding the lock while writing stops a refresh that SetValue triggers from
                // writing back again.
                lockChanged = true;
                // Text that does not parse as Int32, such as an empty string, is not written, but
                // OnChanged is still raised.
                if (Int32.TryParse(Convert.ToString(textEdit1.EditValue), out val))
                    pd.SetValue(obj, val);
                lockChanged = false;
                OnChanged();
            }

        }
    }
}
