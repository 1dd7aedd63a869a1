using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using DevExpress.Utils;

namespace Calculation.BaseControls
{
    /// <summary>
    /// Tree of IxsafenTreeNodes drawn by the control itself: single or multiple selection, check
    /// boxes, several images per node, coloured text. Changes to the nodes are shown after
    /// RebuildTree (or the next repaint).
    /// </summary>
    public class CustomTreeView : UserControl
    {
        private readonly IxsafenTreeNode root = new IxsafenTreeNode();
        private readonly List<IxsafenTreeNode> rows = new List<IxsafenTreeNode>();
        private readonly ToolTip toolTip = new ToolTip();
        private IxsafenTreeNodeList selection = new IxsafenTreeNodeList(null);
        private IxsafenTreeNode selectedNode;
        private IxsafenTreeNode hotNode;
        private IxsafenTreeNode dropNode;
        private bool rowsValid;
        private int refreshSuspended;
        private bool enableDragDrop;
        private int indent = 19;
        private ImageList imageList;

        public CustomTreeView()
        {
            root.ownerTree = this;
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
            BackColor = SystemColors.Window;
            AutoScroll = true;
            ShowLines = true;
            ShowPlusMinus = true;
            LineColor = Color.Gray;
            ImageIndex = -1;
            Appearance.Changed += (s, e) => Appearance.ApplyTo(this);
        }

        public event IxsafenTreeViewEventHandler AfterSelect;

        public event IxsafenTreeViewCancelEventHandler BeforeSelect;

        public event IxsafenTreeViewEventHandler AfterCheck;

        public AppearanceObject Appearance { get; } = new AppearanceObject();

        /// <summary>
        /// Hidden node above the top-level nodes; its Nodes are the tree's Nodes.
        /// </summary>
        [Browsable(false)]
        public IxsafenTreeNode Root
        {
            get { return root; }
        }

        [Browsable(false)]
        public IxsafenTreeNodeList Nodes
        {
            get { return root.Nodes; }
        }

        /// <summary>
        /// The selected nodes; with MultiSelect off at most the SelectedNode.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IxsafenTreeNodeList Selection
        {
            get { return selection; }
            set
            {
                selection = value ?? new IxsafenTreeNodeList(null);
                if (!selection.Contains(selectedNode))
                    selectedNode = selection.Count > 0 ? selection[selection.Count - 1] : null;
                Invalidate();
            }
        }

        /// <summary>
        /// The node selected last. Setting it makes it the only selected node; BeforeSelect may
        /// cancel, AfterSelect follows.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IxsafenTreeNode SelectedNode
        {
            get { return selectedNode; }
            set
            {
                if (value == selectedNode && selection.Count == (value == null ? 0 : 1)) return;
                ChangeSelection(value, value == null ? new IxsafenTreeNode[0] : new[] { value });
            }
        }

        /// <summary>
        /// Tag of the SelectedNode; setting it selects the node with that Tag.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object SelectedTag
        {
            get { return selectedNode == null ? null : selectedNode.Tag; }
            set
            {
                foreach (IxsafenTreeNode node in AllNodes)
                    if (Equals(node.Tag, value))
                    {
                        SelectedNode = node;
                        return;
                    }
            }
        }

        /// <summary>
        /// Every node of the tree, parents before their children.
        /// </summary>
        [Browsable(false)]
        public IxsafenTreeNodeList AllNodes
        {
            get
            {
                IxsafenTreeNodeList list = new IxsafenTreeNodeList(null);
                Collect(root, list, false);
                return list;
            }
        }

        [Browsable(false)]
        public IxsafenTreeNodeList CheckedNodes
        {
            get
            {
                IxsafenTreeNodeList list = new IxsafenTreeNodeList(null);
                foreach (IxsafenTreeNode node in AllNodes)
                    if (node.Checked)
                        list.Add(node);
                return list;
            }
        }

        public bool MultiSelect { get; set; }

        public bool ShowCheckBoxes { get; set; }

        /// <summary>
        /// Checking or unchecking a node does the same to its children.
        /// </summary>
        public bool CheckChild { get; set; }

        /// <summary>
        /// Accepts dragged data and marks the node under the pointer while dragging.
        /// </summary>
        public bool EnableDragDrop
        {
            get { return enableDragDrop; }
            set
            {
                enableDragDrop = value;
                AllowDrop = value;
            }
        }

        public bool HotTracking { get; set; }

        public bool ShowLines { get; set; }

        public bool ShowPlusMinus { get; set; }

        public bool ShowNodeToolTips { get; set; }

        public int Indent
        {
            get { return indent; }
            set
            {
                indent = value;
                NodesChanged();
            }
        }

        public Color LineColor { get; set; }

        public ImageList ImageList
        {
            get { return imageList; }
            set
            {
                imageList = value;
                Invalidate();
            }
        }

        /// <summary>
        /// ImageList image of a node that names none.
        /// </summary>
        public int ImageIndex { get; set; }

        public string ImageKey { get; set; }

        /// <summary>
        /// Takes up the changes made to the nodes: lays the rows out again and repaints.
        /// </summary>
        public void RebuildTree()
        {
            for (int i = selection.Count - 1; i >= 0; i--)
                if (selection[i].TreeView != this)
                    selection.RemoveAt(i);
            if (selectedNode != null && selectedNode.TreeView != this)
                selectedNode = selection.Count > 0 ? selection[selection.Count - 1] : null;
            rowsValid = false;
            EnsureRows();
            Invalidate();
        }

        /// <summary>
        /// Opens the nodes of the levels 0 to level, so that the nodes down to level + 1 show.
        /// </summary>
        public void Expand(int level)
        {
            foreach (IxsafenTreeNode node in AllNodes)
                if (node.Level <= level)
                    node.Expand();
            RebuildTree();
        }

        /// <summary>
        /// Stops repainting until ResumeRefresh, so that many changes show at once.
        /// </summary>
        public void SuspendRefresh()
        {
            refreshSuspended++;
        }

        public void ResumeRefresh(bool rebuild)
        {
            if (refreshSuspended > 0) refreshSuspended--;
            if (refreshSuspended > 0) return;
            if (rebuild) RebuildTree();
            else Invalidate();
        }

        public virtual void ExpandAll()
        {
            foreach (IxsafenTreeNode node in AllNodes)
                node.Expand();
            RebuildTree();
        }

        /// <summary>
        /// Adds the node to the selection and makes it the SelectedNode; with MultiSelect off it
        /// only selects it.
        /// </summary>
        public void SelectNode(IxsafenTreeNode node)
        {
            if (!MultiSelect)
            {
                SelectedNode = node;
                return;
            }
            List<IxsafenTreeNode> list = new List<IxsafenTreeNode>(selection);
            if (!list.Contains(node)) list.Add(node);
            ChangeSelection(node, list);
        }

        /// <summary>
        /// The node in the row at the point (client coordinates), or null.
        /// </summary>
        public IxsafenTreeNode GetNodeAt(Point point)
        {
            EnsureRows();
            int y = point.Y - AutoScrollPosition.Y;
            if (y < 0) return null;
            int i = y / RowHeight;
            return i < rows.Count ? rows[i] : null;
        }

        /// <summary>
        /// Scrolls so that the node's row can be seen, if it is shown.
        /// </summary>
        public void ScrollToNode(IxsafenTreeNode node)
        {
            EnsureRows();
            int i = rows.IndexOf(node);
            if (i < 0) return;
            int top = i * RowHeight;
            int scroll = -AutoScrollPosition.Y;
            if (top < scroll) scroll = top;
            else if (top + RowHeight > scroll + ClientSize.Height) scroll = top + RowHeight - ClientSize.Height;
            AutoScrollPosition = new Point(-AutoScrollPosition.X, scroll);
            Invalidate();
        }

        /// <summary>
        /// Raised before a node opens; an override may refill the node's children or cancel.
        /// </summary>
        public virtual void OnBeforeExpand(IxsafenTreeViewCancelEventArgs e)
        {
        }

        protected internal virtual void OnAfterCheck(IxsafenTreeViewEventArgs e)
        {
            AfterCheck?.Invoke(this, e);
        }

        protected virtual void OnBeforeSelect(IxsafenTreeViewCancelEventArgs e)
        {
            BeforeSelect?.Invoke(this, e);
        }

        protected virtual void OnAfterSelect(IxsafenTreeViewEventArgs e)
        {
            AfterSelect?.Invoke(this, e);
        }

        internal void NodesChanged()
        {
            rowsValid = false;
            Invalidate();
        }

        private int RowHeight
        {
            get { return Math.Max(Font.Height + 4, 18); }
        }

        private int GlyphWidth
        {
            get { return ShowPlusMinus || ShowLines ? indent : 0; }
        }

        private void ChangeSelection(IxsafenTreeNode node, IEnumerable<IxsafenTreeNode> nodes)
        {
            IxsafenTreeViewCancelEventArgs ce = new IxsafenTreeViewCancelEventArgs(node);
            OnBeforeSelect(ce);
            if (ce.Cancel) return;
            selection.Clear();
            foreach (IxsafenTreeNode n in nodes)
                if (n != null && !selection.Contains(n))
                    selection.Add(n);
            selectedNode = node;
            Invalidate();
            OnAfterSelect(new IxsafenTreeViewEventArgs(node));
        }

        private void SelectByMouse(IxsafenTreeNode node, MouseButtons button)
        {
            Keys keys = ModifierKeys;
            if (MultiSelect && (keys & Keys.Control) == Keys.Control)
            {
                List<IxsafenTreeNode> list = new List<IxsafenTreeNode>(selection);
                if (list.Remove(node))
                    ChangeSelection(list.Count > 0 ? list[list.Count - 1] : null, list);
                else
                {
                    list.Add(node);
                    ChangeSelection(node, list);
                }
            }
            else if (MultiSelect && (keys & Keys.Shift) == Keys.Shift && selectedNode != null && rows.Contains(selectedNode))
            {
                int a = rows.IndexOf(selectedNode), b = rows.IndexOf(node);
                ChangeSelection(node, rows.GetRange(Math.Min(a, b), Math.Abs(a - b) + 1));
            }
            else if (!(button == MouseButtons.Right && selection.Contains(node)))
                SelectedNode = node;
        }

        private static void Collect(IxsafenTreeNode node, IList<IxsafenTreeNode> list, bool onlyExpanded)
        {
            foreach (IxsafenTreeNode child in node.Nodes)
            {
                list.Add(child);
                if (!onlyExpanded || child.IsExpanded)
                    Collect(child, list, onlyExpanded);
            }
        }

        private void EnsureRows()
        {
            if (rowsValid) return;
            rowsValid = true;
            rows.Clear();
            Collect(root, rows, true);
            int width = 0;
            using (Graphics g = CreateGraphics())
                foreach (IxsafenTreeNode node in rows)
                    width = Math.Max(width, TextLeft(node, 0) + TextRenderer.MeasureText(g, node.Text, node.Font ?? Font).Width + 4);
            Size size = new Size(width, rows.Count * RowHeight);
            if (AutoScrollMinSize != size) AutoScrollMinSize = size;
        }

        private List<Image> NodeImages(IxsafenTreeNode node)
        {
            List<Image> list = new List<Image>();
            if (node.Images != null)
            {
                foreach (Image image in node.Images)
                    if (image != null) list.Add(image);
            }
            else if (node.Image != null)
                list.Add(node.Image);
            else if (imageList != null)
            {
                if (!string.IsNullOrEmpty(node.ImageKey) && imageList.Images.ContainsKey(node.ImageKey))
                    list.Add(imageList.Images[node.ImageKey]);
                else if (node.ImageIndex >= 0 && node.ImageIndex < imageList.Images.Count)
                    list.Add(imageList.Images[node.ImageIndex]);
                else if (string.IsNullOrEmpty(node.ImageKey) && node.ImageIndex < 0)
                {
                    if (!string.IsNullOrEmpty(ImageKey) && imageList.Images.ContainsKey(ImageKey))
                        list.Add(imageList.Images[ImageKey]);
                    else if (ImageIndex >= 0 && ImageIndex < imageList.Images.Count)
                        list.Add(imageList.Images[ImageIndex]);
                }
            }
            return list;
        }

        private int NodeLeft(IxsafenTreeNode node, int offsetX)
        {
            return offsetX + 2 + node.Level * indent;
        }

        private int CheckLeft(IxsafenTreeNode node, int offsetX)
        {
            return NodeLeft(node, offsetX) + GlyphWidth;
        }

        private int TextLeft(IxsafenTreeNode node, int offsetX)
        {
            return CheckLeft(node, offsetX) + (ShowCheckBoxes ? 16 : 0) + NodeImages(node).Count * 18;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (refreshSuspended > 0) return;
            EnsureRows();
            Graphics g = e.Graphics;
            int h = RowHeight;
            Point offset = AutoScrollPosition;
            int first = Math.Max(0, (e.ClipRectangle.Top - offset.Y) / h);
            using (Pen linePen = new Pen(LineColor) { DashStyle = DashStyle.Dot })
                for (int i = first; i < rows.Count; i++)
                {
                    int y = offset.Y + i * h;
                    if (y > e.ClipRectangle.Bottom) break;
                    DrawNode(g, rows[i], y, offset.X, linePen);
                }
        }

        private void DrawNode(Graphics g, IxsafenTreeNode node, int y, int offsetX, Pen linePen)
        {
            int h = RowHeight;
            int left = NodeLeft(node, offsetX);
            int cx = left + indent / 2, cy = y + h / 2;
            if (ShowLines)
            {
                g.DrawLine(linePen, cx, cy, left + indent, cy);
                g.DrawLine(linePen, cx, y, cx, node.NextNode != null ? y + h : cy);
                for (IxsafenTreeNode p = node.Parent; p != null && p.Parent != null; p = p.Parent)
                    if (p.NextNode != null)
                    {
                        int px = NodeLeft(p, offsetX) + indent / 2;
                        g.DrawLine(linePen, px, y, px, y + h);
                    }
            }
            if (ShowPlusMinus && node.Nodes.Count > 0)
            {
                Rectangle box = new Rectangle(cx - 4, cy - 4, 8, 8);
                g.FillRectangle(SystemBrushes.Window, box);
                g.DrawRectangle(SystemPens.ControlDark, box);
                g.DrawLine(SystemPens.ControlText, cx - 2, cy, cx + 2, cy);
                if (!node.IsExpanded) g.DrawLine(SystemPens.ControlText, cx, cy - 2, cx, cy + 2);
            }
            int x = CheckLeft(node, offsetX);
            if (ShowCheckBoxes)
            {
                CheckBoxState state = node.CheckState == CheckState.Checked ? CheckBoxState.CheckedNormal : node.CheckState == CheckState.Indeterminate ? CheckBoxState.MixedNormal : CheckBoxState.UncheckedNormal;
                CheckBoxRenderer.DrawCheckBox(g, new Point(x, y + (h - 13) / 2), state);
                x += 16;
            }
            foreach (Image image in NodeImages(node))
            {
                g.DrawImage(image, new Rectangle(x, y + (h - 16) / 2, 16, 16));
                x += 18;
            }
            Font font = node.Font ?? Font;
            bool hot = HotTracking && node == hotNode;
            if (hot) font = new Font(font, font.Style | FontStyle.Underline);
            Size textSize = TextRenderer.MeasureText(g, node.Text, font);
            Rectangle textRect = new Rectangle(x, y + 1, textSize.Width + 2, h - 2);
            Color color = node.TextColor.IsEmpty ? ForeColor : node.TextColor;
            if (selection.Contains(node))
            {
                g.FillRectangle(Focused ? SystemBrushes.Highlight : SystemBrushes.ControlLight, textRect);
                if (Focused) color = SystemColors.HighlightText;
            }
            if (node == dropNode)
                g.DrawRectangle(SystemPens.Highlight, textRect.X, textRect.Y, textRect.Width - 1, textRect.Height - 1);
            TextRenderer.DrawText(g, node.Text, font, textRect, color, TextFormatFlags.VerticalCenter | TextFormatFlags.NoPrefix);
            if (hot) font.Dispose();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Focus();
            IxsafenTreeNode node = GetNodeAt(e.Location);
            if (node == null) return;
            int left = NodeLeft(node, AutoScrollPosition.X);
            int check = CheckLeft(node, AutoScrollPosition.X);
            if (e.Button == MouseButtons.Left && node.Nodes.Count > 0 && e.X >= left && e.X < left + GlyphWidth)
                Toggle(node);
            else if (e.Button == MouseButtons.Left && ShowCheckBoxes && e.X >= check && e.X < check + 16)
                node.Checked = !node.Checked;
            else if (e.X >= check)
                SelectByMouse(node, e.Button);
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            IxsafenTreeNode node = GetNodeAt(e.Location);
            if (node != null && e.X >= CheckLeft(node, AutoScrollPosition.X) + (ShowCheckBoxes ? 16 : 0))
                Toggle(node);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            IxsafenTreeNode node = GetNodeAt(e.Location);
            if (node == hotNode) return;
            hotNode = node;
            if (HotTracking) Invalidate();
            if (ShowNodeToolTips) toolTip.SetToolTip(this, node == null ? null : node.Text);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            hotNode = null;
            if (HotTracking) Invalidate();
        }

        protected override void OnDragOver(DragEventArgs drgevent)
        {
            base.OnDragOver(drgevent);
            Point p = PointToClient(new Point(drgevent.X, drgevent.Y));
            IxsafenTreeNode node = GetNodeAt(p);
            if (p.Y < RowHeight) AutoScrollPosition = new Point(-AutoScrollPosition.X, -AutoScrollPosition.Y - RowHeight);
            else if (p.Y > ClientSize.Height - RowHeight) AutoScrollPosition = new Point(-AutoScrollPosition.X, -AutoScrollPosition.Y + RowHeight);
            if (node != dropNode)
            {
                dropNode = node;
                Invalidate();
            }
        }

        protected override void OnDragLeave(EventArgs e)
        {
            base.OnDragLeave(e);
            dropNode = null;
            Invalidate();
        }

        protected override void OnDragDrop(DragEventArgs drgevent)
        {
            dropNode = null;
            Invalidate();
            base.OnDragDrop(drgevent);
        }

        protected override bool IsInputKey(Keys keyData)
        {
            switch (keyData & Keys.KeyCode)
            {
                case Keys.Up:
                case Keys.Down:
                case Keys.Left:
                case Keys.Right:
                    return true;
            }
            return base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            EnsureRows();
            IxsafenTreeNode node = selectedNode;
            int i = rows.IndexOf(node);
            switch (e.KeyCode)
            {
                case Keys.Up:
                    if (i > 0) SelectedNode = rows[i - 1];
                    break;
                case Keys.Down:
                    if (i + 1 < rows.Count) SelectedNode = rows[i + 1];
                    break;
                case Keys.Left:
                    if (node == null) break;
                    if (node.IsExpanded) node.Collapse();
                    else if (node.Level > 0) SelectedNode = node.Parent;
                    break;
                case Keys.Right:
                    if (node == null) break;
                    if (!node.IsExpanded) node.Expand();
                    else if (node.Nodes.Count > 0) SelectedNode = node.Nodes[0];
                    break;
                case Keys.Space:
                    if (node != null && ShowCheckBoxes) node.Checked = !node.Checked;
                    break;
                default:
                    return;
            }
            if (selectedNode != null) ScrollToNode(selectedNode);
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            Invalidate();
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            Invalidate();
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            NodesChanged();
        }

        private void Toggle(IxsafenTreeNode node)
        {
            if (node.IsExpanded) node.Collapse();
            else node.Expand();
        }
    }
}
