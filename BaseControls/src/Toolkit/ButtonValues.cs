using System;
using System.ComponentModel;
using System.Drawing;

namespace Calculation.BaseControls.Toolkit
{
    /// <summary>
    /// Text and image of a button or label kept apart from the control; a control that owns the
    /// values shows them as soon as they are set.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ButtonValues
    {
        private string text = string.Empty;
        private Image image;

        public ButtonValues()
        {
        }

        internal ButtonValues(Action changed)
        {
            this.changed = changed;
        }

        private readonly Action changed;

        public string Text
        {
            get { return text; }
            set
            {
                text = value;
                changed?.Invoke();
            }
        }

        public string ExtraText { get; set; }

        public Image Image
        {
            get { return image; }
            set
            {
                image = value;
                changed?.Invoke();
            }
        }
    }
}
