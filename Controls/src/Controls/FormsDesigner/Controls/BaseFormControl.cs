using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace Calculation.Controls.FormsDesigner.Controls
{
    /// <summary>
    /// Base of the data-bound form controls: the index of the bound object in the form's object
    /// list, the owning form control, and the Changed notification.
    /// </summary>
    [ToolboxItem(false)]
    public class BaseFormControl : XtraUserControl
    {
        protected SizeF scaleFactor = new SizeF(1f, 1f);

        public event EventHandler Changed;

        public virtual void OnChanged()
        {
            if (Changed != null) Changed(this, EventArgs.Empty);
        }

        /// <summary>
        /// Whether the designer lists the named property for this control; the base lists none extra.
        /// </summary>
        public virtual bool FilterProp(string name)
        {
            return false;
        }

        private int index = 0;
        [DisplayName("Индекс объекта")]
        [Category("Данные")]
        public int Index
        {
            get { return index; }
            set { index = value; }
        }

        /// <summary>
        /// The nearest FormUserControl among the ancestors, or null if there is none.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public FormUserControl FormControl
        {
            get
            {
                for (Control c = this.Parent; c != null; c = c.Parent)
                {
                    if (c is FormUserControl) return c as FormUserControl;
                }
                return null;
            }
        }

        protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
        {
            scaleFactor = new SizeF(scaleFactor.Width * factor.Width, scaleFactor.Height * factor.Height);
            base.ScaleControl(factor, specified);
        }
    }
}
