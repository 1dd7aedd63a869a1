using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Calculation.BaseControls;
using Xunit;

namespace BaseControls.Tests
{
    // The tree on a shown form (run under Xvfb), filled the way the program's trees fill it.
    public class CustomTreeViewTests : System.IDisposable
    {
        class ClickTree : CustomTreeView
        {
            public readonly List<IxsafenTreeNode> Expanding = new List<IxsafenTreeNode>();

            public void Click(Point p)
            {
                OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0));
            }

            public override void OnBeforeExpand(IxsafenTreeViewCancelEventArgs e)
            {
                base.OnBeforeExpand(e);
                Expanding.Add(e.Node);
            }
        }

        readonly Form form = new Form { Size = new Size(300, 300) };
        readonly ClickTree tree = new ClickTree { Dock = DockStyle.Fill };
        readonly IxsafenTreeNode group, first, second;
        readonly List<IxsafenTreeNode> selected = new List<IxsafenTreeNode>();

        public CustomTreeViewTests()
        {
            form.Controls.Add(tree);
            group = new IxsafenTreeNode("Группа", "Group");
            first = new IxsafenTreeNode("Первый", "User");
            second = new IxsafenTreeNode("Второй", "User");
            tree.Nodes.Add(group);
            group.Nodes.Add(first);
            group.Nodes.Add(second);
            tree.RebuildTree();
            tree.AfterSelect += (s, e) => selected.Add(e.Node);
            form.Show();
        }

        public void Dispose()
        {
            form.Dispose();
        }

        Point RowPoint(int row)
        {
            return new Point(tree.Indent * 3, row * 18 + 5);
        }

        [Fact]
        public void ClickOnRow_SelectsItsNodeAndRaisesAfterSelect()
        {
            tree.ExpandAll();
            tree.Click(RowPoint(2));
            Assert.Same(second, tree.SelectedNode);
            Assert.Equal(new[] { second }, selected);
            Assert.Equal(new[] { second }, tree.Selection);
        }

        [Fact]
        public void CollapsedChildren_AreNoRowsUntilExpanded()
        {
            Assert.Null(tree.GetNodeAt(RowPoint(1)));
            group.Expand();
            Assert.Equal(new[] { group }, tree.Expanding);
            Assert.Same(first, tree.GetNodeAt(RowPoint(1)));
            Assert.Same(group, first.Parent);
            Assert.Equal(1, first.Level);
        }

        [Fact]
        public void SelectNode_WithMultiSelect_AddsToSelection()
        {
            tree.MultiSelect = true;
            tree.SelectedNode = first;
            tree.SelectNode(second);
            Assert.Equal(new[] { first, second }, tree.Selection);
            Assert.Same(second, tree.SelectedNode);
            Assert.Equal(new[] { first, second }, selected);
        }

        [Fact]
        public void SelectNode_WithoutMultiSelect_ReplacesSelection()
        {
            tree.SelectedNode = first;
            tree.SelectNode(second);
            Assert.Equal(new[] { second }, tree.Selection);
        }

        [Fact]
        public void BeforeSelect_Cancel_KeepsSelection()
        {
            tree.SelectedNode = first;
            tree.BeforeSelect += (s, e) => e.Cancel = true;
            tree.SelectedNode = second;
            Assert.Same(first, tree.SelectedNode);
            Assert.Equal(new[] { first }, selected);
        }

        [Fact]
        public void RemovedNode_LeavesSelectionOnRebuild()
        {
            tree.SelectedNode = first;
            group.Nodes.Remove(first);
            tree.RebuildTree();
            Assert.Null(tree.SelectedNode);
            Assert.Empty(tree.Selection);
        }

        [Fact]
        public void CheckChild_ChecksChildrenAndRaisesAfterCheck()
        {
            List<IxsafenTreeNode> checkedNodes = new List<IxsafenTreeNode>();
            tree.AfterCheck += (s, e) => checkedNodes.Add(e.Node);
            tree.CheckChild = true;
            group.Checked = true;
            Assert.Equal(new[] { group, first, second }, checkedNodes);
            Assert.Equal(new[] { group, first, second }, tree.CheckedNodes);
        }
    }
}
