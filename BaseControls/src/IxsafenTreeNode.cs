using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Calculation.BaseControls
{
    /// <summary>
    /// Node of a CustomTreeView: text, images, colour and font, check state, expanded state and
    /// child nodes.
    /// </summary>
    public class IxsafenTreeNode
    {
        private readonly IxsafenTreeNodeList nodes;
        private bool expanded;
        private CheckState checkState = CheckState.Unchecked;
        internal CustomTreeView ownerTree;

        public IxsafenTreeNode()
            : this(string.Empty)
        {
        }

        public IxsafenTreeNode(string text)
        {
            nodes = new IxsafenTreeNodeList(this);
            Text = text;
            ImageIndex = -1;
        }

        public IxsafenTreeNode(string text, string imageKey)
            : this(text)
        {
            ImageKey = imageKey;
        }

        public IxsafenTreeNode(string text, int imageIndex)
            : this(text)
        {
            ImageIndex = imageIndex;
        }

        public string Text { get; set; }

        public object Tag { get; set; }

        public string ImageKey { get; set; }

        public int ImageIndex { get; set; }

        /// <summary>
        /// Image drawn before the text; takes the place of the ImageList image.
        /// </summary>
        public Image Image { get; set; }

        /// <summary>
        /// Several images drawn side by side before the text; take the place of Image.
        /// </summary>
        public Image[] Images { get; set; }

        /// <summary>
        /// Colour of the text; Color.Empty draws it in the tree's ForeColor.
        /// </summary>
        public Color TextColor { get; set; }

        /// <summary>
        /// Font of the text; null draws it in the tree's Font.
        /// </summary>
        public Font Font { get; set; }

        public IxsafenTreeNodeList Nodes
        {
            get { return nodes; }
        }

        public IxsafenTreeNode Parent { get; internal set; }

        /// <summary>
        /// The tree this node is shown in, or null.
        /// </summary>
        public CustomTreeView TreeView
        {
            get
            {
                IxsafenTreeNode node = this;
                while (node.Parent != null)
                    node = node.Parent;
                return node.ownerTree;
            }
        }

        /// <summary>
        /// Depth below the tree's root: 0 for a top-level node.
        /// </summary>
        public int Level
        {
            get { return Parent == null ? -1 : Parent.Level + 1; }
        }

        /// <summary>
        /// The top-level node this node is under (the node itself at level 0).
        /// </summary>
        public IxsafenTreeNode TopVisibleNode
        {
            get
            {
                IxsafenTreeNode node = this;
                while (node.Parent != null && node.Parent.Parent != null)
                    node = node.Parent;
                return node;
            }
        }

        public bool IsExpanded
        {
            get { return expanded; }
        }

        public IxsafenTreeNode NextNode
        {
            get
            {
                if (Parent == null) return null;
                int i = Parent.Nodes.IndexOf(this);
                return i + 1 < Parent.Nodes.Count ? Parent.Nodes[i + 1] : null;
            }
        }

        public IxsafenTreeNode PrevNode
        {
            get
            {
                if (Parent == null) return null;
                int i = Parent.Nodes.IndexOf(this);
                return i > 0 ? Parent.Nodes[i - 1] : null;
            }
        }

        public bool Checked
        {
            get { return checkState == CheckState.Checked; }
            set { CheckState = value ? CheckState.Checked : CheckState.Unchecked; }
        }

        /// <summary>
        /// Setting it raises the tree's AfterCheck; with CheckChild on, the children take the
        /// same state.
        /// </summary>
        public CheckState CheckState
        {
            get { return checkState; }
            set
            {
                if (checkState == value) return;
                checkState = value;
                CustomTreeView tree = TreeView;
                if (tree == null) return;
                tree.OnAfterCheck(new IxsafenTreeViewEventArgs(this));
                if (tree.CheckChild)
                    foreach (IxsafenTreeNode child in Nodes)
                        child.CheckState = value;
                tree.Invalidate();
            }
        }

        /// <summary>
        /// Opens the node; the tree's OnBeforeExpand may refill the children first or cancel.
        /// A node without children stays as it is.
        /// </summary>
        public void Expand()
        {
            if (expanded || Nodes.Count == 0) return;
            CustomTreeView tree = TreeView;
            if (tree != null)
            {
                IxsafenTreeViewCancelEventArgs e = new IxsafenTreeViewCancelEventArgs(this);
                tree.OnBeforeExpand(e);
                if (e.Cancel) return;
            }
            expanded = true;
            if (tree != null) tree.NodesChanged();
        }

        public void Collapse()
        {
            if (!expanded) return;
            expanded = false;
            CustomTreeView tree = TreeView;
            if (tree != null) tree.NodesChanged();
        }

        public void ExpandAll()
        {
            Expand();
            foreach (IxsafenTreeNode child in new List<IxsafenTreeNode>(Nodes))
                child.ExpandAll();
        }

        /// <summary>
        /// Opens every parent of the node so that it can be seen.
        /// </summary>
        public void ExpandToNode()
        {
            List<IxsafenTreeNode> parents = new List<IxsafenTreeNode>();
            for (IxsafenTreeNode node = Parent; node != null && node.Parent != null; node = node.Parent)
                parents.Insert(0, node);
            foreach (IxsafenTreeNode node in parents)
                node.Expand();
        }

        public override string ToString()
        {
            return Text;
        }
    }
}
