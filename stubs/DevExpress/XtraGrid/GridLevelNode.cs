// Stands in for DevExpress.XtraGrid.GridLevelNode: a detail level of a grid: the relation and the view that shows it.
using DevExpress.XtraGrid.Views.Base;

namespace DevExpress.XtraGrid
{
    public class GridLevelNode
    {
        public string RelationName { get; set; }

        public BaseView LevelTemplate { get; set; }
    }
}
