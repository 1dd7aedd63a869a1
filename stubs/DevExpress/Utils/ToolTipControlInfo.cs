// Stands in for DevExpress.Utils.ToolTipControlInfo: the object under the mouse and the tool tip text to show for it.
namespace DevExpress.Utils
{
    public class ToolTipControlInfo
    {
        public ToolTipControlInfo()
        {
        }

        public ToolTipControlInfo(object obj, string text)
        {
            Object = obj;
            Text = text;
        }

        public ToolTipControlInfo(object obj, string text, string title)
            : this(obj, text)
        {
            Title = title;
        }

        public object Object { get; set; }

        public string Text { get; set; }

        public string Title { get; set; }
    }
}
