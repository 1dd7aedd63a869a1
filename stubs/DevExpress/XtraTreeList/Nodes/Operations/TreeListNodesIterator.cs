// Stands in for DevExpress.XtraTreeList.Nodes.Operations.TreeListNodesIterator: runs an operation over the nodes, depth first.
using System;

namespace DevExpress.XtraTreeList.Nodes.Operations
{
    public class TreeListNodesIterator
    {
        private readonly TreeList treeList;

        internal TreeListNodesIterator(TreeList treeList)
        {
            this.treeList = treeList;
        }

        public void DoOperation(TreeListOperation operation)
        {
            DoOperation(treeList.Nodes, operation);
        }

        public void DoOperation(TreeListNodes nodes, TreeListOperation operation)
        {
            Visit(nodes, operation);
            operation.FinalizeOperation();
        }

        public void DoOperation(Action<TreeListNode> action)
        {
            DoOperation(new ActionOperation(action));
        }

        public void DoLocalOperation(TreeListOperation operation, TreeListNodes nodes)
        {
            DoOperation(nodes, operation);
        }

        // Returns false once the operation asks to stop.
        private static bool Visit(TreeListNodes nodes, TreeListOperation operation)
        {
            foreach (TreeListNode node in nodes)
            {
                if (!operation.CanContinueIteration(node)) return false;
                operation.Execute(node);
                if ((operation.NeedsFullIteration || node.Expanded) && operation.NeedsVisitChildren(node))
                    if (!Visit(node.Nodes, operation)) return false;
            }
            return true;
        }

        private class ActionOperation : TreeListOperation
        {
            private readonly Action<TreeListNode> action;

            public ActionOperation(Action<TreeListNode> action)
            {
                this.action = action;
            }

            public override void Execute(TreeListNode node)
            {
                action(node);
            }
        }
    }
}
