/*
 * Extends a property grid so that each property-value edit also raises this control's own Changed
 * event. When additional-properties mode is on, the grid shows only rows whose descriptor is a
 * ValuePropPropertyDescriptor.
 */
using Calculation.Database;
using System;
using System.Windows.Forms;

namespace Calculation.Controls.FormsDesigner.Controls
{
    public class FormPropertyGrid : IxsafenPropertyGrid, IBaseFormControl
    {
        private bool additionalPropertiesMode = false;
        public bool AdditionalPropertiesMode { get => additionalPropertiesMode; set => additionalPropertiesMode = value; }

        #region Информация об изменении в элементе
        /// <summary>
        /// Backing delegate for Changed, kept explicitly so OnChanged can invoke it; it is null
        /// until someone subscribes.
        /// </summary>
        EventHandler changed;
        public event EventHandler Changed
        {
            add { this.changed += value; }
            remove { this.changed -= value; }
        }

        /// <summary>
        /// The base handling runs first, then Changed subscribers are notified, so every committed
        /// grid edit reaches form-level listeners.
        /// </summary>
        protected override void OnPropertyValueChanged(PropertyValueChangedEventArgs e)
        {
            base.OnPropertyValueChanged(e);
            this.OnChanged();
        }

        public virtual void OnChanged()
        {
            if (this.changed != null) this.changed(this, EventArgs.Empty);
        }
        #endregion

        #region Реализация
        protected override void prop_ShowProperty(object sender, ShowProperty_EventArgs e)
        {
            base.prop_ShowProperty(sender, e);
            // The base decision is computed first and replaced only in additional-properties mode;
            // outside that mode the base result stands.
            if (AdditionalPropertiesMode)
            {
                if (!(e.PropertyDescriptor is ValuePropPropertyDescriptor))
                {
                    e.Show = false;
                }
                else
                    e.Show = true;
            }
            
        }
        #endregion
    }
}
