// Stands in for DevExpress.XtraTreeList.VirtualTreeGetChildNodesInfo: asks for the child objects of a data object in virtual mode.
using System.Collections;

namespace DevExpress.XtraTreeList
{
    public class VirtualTreeGetChildNodesInfo
    {
        public VirtualTreeGetChildNodesInfo(object node)
        {
            Node = node;
        }

        public object Node { get; }

        public IList Children { get; set; }
    }
}
