// Stands in for DevExpress.Utils.SuperToolTip: a tool tip made of text items.
using System.Collections.Generic;

namespace DevExpress.Utils
{
    public class SuperToolTip
    {
        public ToolTipItemCollection Items { get; } = new ToolTipItemCollection();

        public override string ToString()
        {
            return string.Join(System.Environment.NewLine, Items);
        }
    }
}
