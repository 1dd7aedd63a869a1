/*
 * Lets a DevExpress tree list refresh one node's cached row in place: RefreshRowData looks up the
 * row by node Id, has the base class produce fresh cell values for its virtual node and converts
 * them, then writes them back by column index.
 */
using DevExpress.XtraTreeList.Data;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList;

namespace Proizvodstvo.Plugin.Client.Shedule
{
	public class MyTreeListVirtualData : TreeListVirtualData
	{
		public MyTreeListVirtualData(TreeListDataHelper helper, TreeListVirtualDataHelper virtualDataHelper)
			: base(helper, virtualDataHelper) { }

		public void RefreshRowData(TreeListNode node)
		{
			var dr = GetVirtualDataRow(node.Id);
			var virtualNode = dr.VirtualNode;
			var data = GetCellsData(virtualNode, (IVirtualTreeListData)null);
			data = ConvertValues(data);

			for (int i = 0; i < data.Length; i++)
				dr.ItemArray[i] = data[i];
		}
	}
}
