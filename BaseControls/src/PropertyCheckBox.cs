using System;
using System.Collections;

namespace Calculation.BaseControls
{
    /// <summary>
    /// Check box for the boolean property PropName of the object given to SetObject: it shows
    /// the property's value, and a click writes the new value into the property, then Changed is
    /// raised.
    /// </summary>
    public class PropertyCheckBox : IxsafenCheckBox
    {
        private readonly PropertyBinding binding = new PropertyBinding();
        private bool updating;

        public event EventHandler Changed;

        /// <summary>
        /// Name of the edited property.
        /// </summary>
        public string PropName { get; set; }

        /// <summary>
        /// Caption shown instead of the property's display name.
        /// </summary>
        public string PropCaption { get; set; }

        /// <summary>
        /// Binds the check box to the object (null unbinds) and shows its property value.
        /// </summary>
        public void SetObject(object obj)
        {
            SetObjects(obj == null ? null : new[] { obj });
        }

        /// <summary>
        /// Binds the check box to several objects: it shows the value of the first, a click is
        /// written into all.
        /// </summary>
        public void SetObjects(IList objects)
        {
            binding.Bind(objects, PropName);
            updating = true;
            try
            {
                if (PropCaption != null) Properties.Caption = PropCaption;
                else if (binding.Descriptor != null) Properties.Caption = binding.Descriptor.DisplayName;
                Checked = binding.Descriptor != null && Convert.ToBoolean(binding.GetValue());
            }
            finally
            {
                updating = false;
            }
        }

        protected override void OnEditValueChanged()
        {
            base.OnEditValueChanged();
            if (updating || !binding.CanWrite) return;
            binding.SetValue(Checked);
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }
}
