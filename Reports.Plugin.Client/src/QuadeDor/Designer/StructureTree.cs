/*
 * Shows the item hierarchy under a root item as a tree, with two-way selection and drag-and-drop
 * reparenting. Setting Page rebuilds every node from the item tree recursively, tagging each node
 * with its item. It then reapplies the stored selection and rebuilds the tree. The Selected getter
 * reads items from the tree's node selection, while the setter stores a list and marks the
 * matching nodes. A left-button vertical drag starts a move that drops only where the target item
 * accepts the dragged one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using QuadeDor.Items;

namespace QuadeDor.Designer
{
    /// <summary>
    /// Отображение структуры 
    /// </summary>
    public class StructureTree : Calculation.BaseControls.CustomTreeView
    {
        /// <summary>
        /// Страница с текстом
        /// </summary>
        QuadeDor.Items.BaseItem page;
        /// <summary>
        /// Текущий выделенные объекты
        /// </summary>
        QuadeDor.Items.BaseItemsList selected;
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Конструктор
        /// </summary>
        public StructureTree()
        {
            
        }
        
        /// <summary>
        /// The previous mouse position, used to detect vertical movement between consecutive move
        /// events.
        /// </summary>
        Point prevPoint = new Point();

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // A drag starts only when dragging is enabled, the left button is down, a node is
            // selected, the pointer is left of the last 15 pixels of the width, and it moved over
            // 5 pixels vertically since the last event. For example, moving from y=100 to y=107
            // starts one, but to y=104 does not.
            if (EnableDragDrop)
            {
                if (e.Button == MouseButtons.Left)
                {
                    if (SelectedNode != null)
                    {
                        if (e.X < Width - 15)
                        {
                            if (prevPoint != Point.Empty && Math.Abs(prevPoint.Y - e.Y) > 5)
                            {
                                DragDropEffects drp = DoDragDrop(SelectedNode, DragDropEffects.Move);
                            }
                        }
                    }
                }
            }
            // Updated on every move, so the 5-pixel test compares consecutive events rather than
            // the press point.
            prevPoint = e.Location;
        }

        protected override void OnDragOver(DragEventArgs drgevent)
        {
            base.OnDragOver(drgevent);
            // Drag coordinates are in screen space, hence PointToClient. A move is offered only
            // over a node whose item's CanAddItem accepts the dragged item; anywhere else shows no
            // drop.
            Point p =PointToClient(new Point(drgevent.X,drgevent.Y));
            Calculation.BaseControls.IxsafenTreeNode dest =  GetNodeAt(p);
            if(dest!=null)
            {
                Calculation.BaseControls.IxsafenTreeNode node = drgevent.Data.GetData(typeof(Calculation.BaseControls.IxsafenTreeNode)) as Calculation.BaseControls.IxsafenTreeNode;
                if (node != null)
                {
                    BaseItem item = node.Tag as BaseItem;
                    BaseItem p2 = dest.Tag as BaseItem;
                    if (p2 != null)
                        if (p2.CanAddItem(item))
                        {
                            drgevent.Effect = DragDropEffects.Move;
                            return;
                        }
                }
            }
            drgevent.Effect = DragDropEffects.None;
        }

        protected override void OnDragDrop(DragEventArgs drgevent)
        {
            
            // On a drop, the item is added to the target item first, and then the node is moved
            // under the target node, so the tree matches the model.
            Point p = PointToClient(new Point(drgevent.X, drgevent.Y));
            Calculation.BaseControls.IxsafenTreeNode dest = GetNodeAt(p);
            Calculation.BaseControls.IxsafenTreeNode node = drgevent.Data.GetData(typeof(Calculation.BaseControls.IxsafenTreeNode)) as Calculation.BaseControls.IxsafenTreeNode;
            BaseItem item = node.Tag as BaseItem;
            BaseItem p2 = dest.Tag as BaseItem;
            if (p2.CanAddItem(item))
            {
                p2.AddItem(item);
                node.Parent.Nodes.Remove(node);
                dest.Nodes.Add(node);
                Refresh();    
            }
            
            base.OnDragDrop(drgevent);
        }
        /// <summary>
        /// Корневая страница
        /// </summary>
        internal QuadeDor.Items.BaseItem Page
        {
            get { return page; }
            set
            {
                page = value;
                UpdateStructure();
            }
        }
        
        public void UpdateStructure()
        {
            Root.Nodes.Clear();
            // The root is refilled from Page, and the stored selection is re-marked before the
            // tree is rebuilt.
            UpdateStructure(Page, Root);
            UpdateSelection();
            RebuildTree();
        }

        public void UpdateCurrentNodes()
        {
            // Updates only the nodes of selected items, while UpdateNodes covers every node.
            foreach (Calculation.BaseControls.IxsafenTreeNode node in Selection)
            {
                UpdateNode(node);
            }
            this.Refresh();
        }

        public void UpdateNodes()
        {
            foreach (Calculation.BaseControls.IxsafenTreeNode node in AllNodes)
            {
                UpdateNode(node);
            }
            this.Refresh();
        }

        public void UpdateNode(Calculation.BaseControls.IxsafenTreeNode node)
        {
            // Copies the image, text and visibility of the node's item; items not visible now are
            // shown in grey.
            BaseItem item = node.Tag as BaseItem;
            node.Image = item.Image;

            if (!item.IsVisibleNow)
            {
                node.TextColor = Color.Gray;
            }
            else
                node.TextColor = Color.Black;

            node.Text = item.ToString();
        }

        public void UpdateStructure(BaseItem item, Calculation.BaseControls.IxsafenTreeNode parent)
        {
            // Depth-first: adds a node for the item under the parent and then recurses into its
            // children. A null item adds nothing.
            if (item != null)
            {
                Calculation.BaseControls.IxsafenTreeNode node = new Calculation.BaseControls.IxsafenTreeNode(item.ToString());
                node.Tag = item;
                parent.Nodes.Add(node);
                UpdateNode(node);

                foreach (BaseItem i in item.Items)
                {
                    UpdateStructure(i, node);
                }
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public QuadeDor.Items.BaseItemsList Selected
        {
            get
            {
                // Built from the tree's node selection on each read, not from the stored field, so
                // it reflects clicks made in the tree.
                QuadeDor.Items.BaseItemsList selected = new BaseItemsList();
                foreach (Calculation.BaseControls.IxsafenTreeNode node in Selection)
                {
                    if(node!=null)
                        if (node.Tag is QuadeDor.Items.BaseItem)
                            selected.Add(node.Tag as QuadeDor.Items.BaseItem);
                }
                return selected;
            }
            set
            {
                // An equal list changes nothing. Otherwise, repainting is suspended while the
                // nodes are re-marked and then resumed.
                if (!Selected.IsEqual(value))
                {
                    SuspendRefresh();
                    selected = value;
                    UpdateSelection();
                    ResumeRefresh(true);
                }
            }
        }

        void UpdateSelection()
        {
            // Node selection is cleared first, so a null stored list leaves nothing selected. Each
            // node whose item is in the list is selected and expanded to.
            Selection.Clear();
            if(selected==null)
                return;

            foreach (Calculation.BaseControls.IxsafenTreeNode node in AllNodes)
            {
                BaseItem n = node.Tag as BaseItem;
                if (selected.Contains(n))
                {
                    Selection.Add(node);
                    node.ExpandToNode();
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
    }
}
