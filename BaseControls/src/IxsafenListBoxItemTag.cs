namespace Calculation.BaseControls
{
    /// <summary>
    /// Value of an IxsafenListBox item: the object it stands for and the text shown for it.
    /// </summary>
    public class IxsafenListBoxItemTag
    {
        public string DisplayText { get; set; }

        public object Value { get; set; }

        public override string ToString()
        {
            return DisplayText ?? (Value == null ? string.Empty : Value.ToString());
        }
    }
}
