using DevExpress.XtraEditors.Controls;

namespace Calculation.BaseControls
{
    /// <summary>
    /// Item of an IxsafenListBox: an object with the text and image shown for it.
    /// </summary>
    public class IxsafenListBoxItem : ImageListBoxItem
    {
        public IxsafenListBoxItem()
        {
            Value = new IxsafenListBoxItemTag();
        }

        public IxsafenListBoxItem(string displayText, object obj)
            : this()
        {
            DisplayText = displayText;
            Object = obj;
        }

        private IxsafenListBoxItemTag Tag
        {
            get { return (IxsafenListBoxItemTag)Value; }
        }

        public string DisplayText
        {
            get { return Tag.DisplayText; }
            set { Tag.DisplayText = value; }
        }

        public object Object
        {
            get { return Tag.Value; }
            set { Tag.Value = value; }
        }
    }
}
