// Stands in for DevExpress.XtraEditors.Filtering.ClauseNode: one condition of a filter: the property it tests, the operation and its values.
using System.Collections.Generic;
using System.ComponentModel;

namespace DevExpress.XtraEditors.Filtering
{
    public class ClauseNode
    {
        public ClauseNode(PropertyDescriptor property)
        {
            Property = property;
        }

        public PropertyDescriptor Property { get; }

        public string Operation { get; set; }

        public List<object> AdditionalOperands { get; } = new List<object>();
    }
}
