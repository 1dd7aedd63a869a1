// Stands in for DevExpress.Utils.ToolTipItemCollection: the text items of a SuperToolTip, the title first when added as one.
using System.Collections.Generic;

namespace DevExpress.Utils
{
    public class ToolTipItemCollection : List<string>
    {
        public void AddTitle(string text)
        {
            Add(text);
        }
    }
}
