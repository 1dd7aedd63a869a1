// Stands in for DevExpress.XtraTreeList.Columns.TreeListColumnCollection: the columns of a tree list, found by index or field name.
using System.Collections.ObjectModel;
using System.Linq;

namespace DevExpress.XtraTreeList.Columns
{
    public class TreeListColumnCollection : Collection<TreeListColumn>
    {
        private readonly TreeList treeList;

        internal TreeListColumnCollection(TreeList treeList)
        {
            this.treeList = treeList;
        }

        public TreeListColumn this[string fieldName]
        {
            get { return ColumnByFieldName(fieldName); }
        }

        public TreeListColumn ColumnByFieldName(string fieldName)
        {
            return this.FirstOrDefault(c => c.FieldName == fieldName);
        }

        public TreeListColumn ColumnByName(string name)
        {
            return this.FirstOrDefault(c => c.Name == name);
        }

        public TreeListColumn Add()
        {
            TreeListColumn c = new TreeListColumn();
            Add(c);
            return c;
        }

        public TreeListColumn AddField(string fieldName)
        {
            TreeListColumn c = new TreeListColumn { FieldName = fieldName, Name = "col" + fieldName };
            Add(c);
            return c;
        }

        public void AddRange(TreeListColumn[] columns)
        {
            foreach (TreeListColumn c in columns) Add(c);
        }

        internal int VisibleCount()
        {
            return this.Count(c => c.Visible && c.VisibleIndex >= 0);
        }

        protected override void InsertItem(int index, TreeListColumn item)
        {
            base.InsertItem(index, item);
            item.TreeList = treeList;
            treeList.RefreshNodeTexts();
        }

        protected override void RemoveItem(int index)
        {
            this[index].TreeList = null;
            base.RemoveItem(index);
            treeList.RefreshNodeTexts();
        }

        protected override void ClearItems()
        {
            foreach (TreeListColumn c in this) c.TreeList = null;
            base.ClearItems();
            treeList.RefreshNodeTexts();
        }
    }
}
