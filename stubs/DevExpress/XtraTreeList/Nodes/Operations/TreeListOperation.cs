// Stands in for DevExpress.XtraTreeList.Nodes.Operations.TreeListOperation: an action the nodes iterator runs on each node.
namespace DevExpress.XtraTreeList.Nodes.Operations
{
    public abstract class TreeListOperation
    {
        public abstract void Execute(TreeListNode node);

        public virtual bool NeedsVisitChildren(TreeListNode node)
        {
            return true;
        }

        public virtual bool CanContinueIteration(TreeListNode node)
        {
            return true;
        }

        public virtual bool NeedsFullIteration
        {
            get { return true; }
        }

        public virtual void FinalizeOperation()
        {
        }
    }
}
