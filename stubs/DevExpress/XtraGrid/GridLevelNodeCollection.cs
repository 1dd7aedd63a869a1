// Stands in for DevExpress.XtraGrid.GridLevelNodeCollection: the detail levels of a grid, found by relation name.
using System.Collections.ObjectModel;

namespace DevExpress.XtraGrid
{
    public class GridLevelNodeCollection : Collection<GridLevelNode>
    {
        public GridLevelNode this[string relationName]
        {
            get
            {
                foreach (GridLevelNode node in this)
                    if (node.RelationName == relationName) return node;
                return null;
            }
        }

        public bool Contains(string relationName)
        {
            return this[relationName] != null;
        }
    }
}
