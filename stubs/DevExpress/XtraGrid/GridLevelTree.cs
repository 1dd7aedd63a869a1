// Stands in for DevExpress.XtraGrid.GridLevelTree: the tree of a grid's detail levels.
namespace DevExpress.XtraGrid
{
    public class GridLevelTree
    {
        public GridLevelNodeCollection Nodes { get; } = new GridLevelNodeCollection();
    }
}
