/*
 * Shows a list of parts as a two-level tree: one node per distinct category, with that category's
 * parts beneath it. Assigning a non-null Parts rebuilds the tree. UpdateTree records each part
 * node in partsNodes, and the SelectedPart setter searches that list to select a part by Id. Only
 * one node can be selected at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

using Calculation.BaseControls;

using Calculation.Database;
using Calculation.Database.Filters;
using Calculation.Service;

namespace Calculation.Controls
{
    #region PartsTree
    public class PartsTree : CustomTreeView
    {
        private DBObjectList parts;
        public DBObjectList Parts
        {
            get
            {
                return parts;
            }
            set
            {
                parts = value;
                // A null assignment stores the value but keeps the existing nodes.
                if (parts != null)
                    UpdateTree();
            }
        }

        /// <summary>
        /// The part nodes from the last rebuild, cleared and refilled by UpdateTree.
        /// </summary>
        IxsafenTreeNodeList partsNodes = new IxsafenTreeNodeList(null);

        public PartsTree()
        {
            MultiSelect = false;
        }

        /// <summary>
        /// Recursively sets each node's text to its tag's caption, so every node in the given list
        /// and its subtrees must carry a BaseChapter tag.
        /// </summary>
        public void UpdateCaptions(IxsafenTreeNodeList nodes)
        {
            foreach (IxsafenTreeNode node in nodes)
            {
                node.Text = (node.Tag as BaseChapter).Caption;
                UpdateCaptions(node.Nodes);
            }
        }

        public void UpdateTree()
        {
            partsNodes.Clear();
            // Categories are collected without duplicates in first-seen order, which becomes the
            // order of the category nodes.
            List<string> cats = new List<string>();
            foreach (Part part in Parts)
            {
                if (!cats.Contains(part.Category))
                    cats.Add(part.Category);
            }

            Nodes.Clear();
            foreach (string str in cats)
            {
                IxsafenTreeNode node = new IxsafenTreeNode(str, "Category");
                Nodes.Add(node);
            }

            foreach (Part part in Parts)
            {
                // Each part goes under the first category node whose text matches its category.
                foreach (IxsafenTreeNode node in Nodes)
                    if (node.Text == part.Category)
                    {
                        IxsafenTreeNode pn1 = new IxsafenTreeNode(part.Caption, "Part");
                        node.Nodes.Add(pn1);
                        pn1.Tag = part;
                        partsNodes.Add(pn1);
                        break;
                    }
            }

            // The new image list is installed before the old one is disposed. The image names
            // match the second constructor argument of the category and part nodes. A missing
            // image is simply not added.
            ImageList oldImageList = ImageList;
            ImageList = new ImageList();
            if (oldImageList != null)
                oldImageList.Dispose();
            Type t = GetType();
            Image img = global::Service.ImageHelper.LoadImage(t, "Calculation.Controls.Resources.Partfolder.png");
            if (img != null)
                ImageList.Images.Add("Category", img);

            img = global::Service.ImageHelper.LoadImage(t, "Calculation.Controls.Resources.Part.png");
            if (img != null)
                ImageList.Images.Add("Part", img);

            ExpandAll();
            Refresh();
        }

        [Browsable(false)]
        public Part SelectedPart
        {
            get
            {
                if (SelectedNode != null && SelectedNode.Tag is Part)
                    return SelectedNode.Tag as Part;
                return null;
            }
            // Assigning null, or a part whose Id matches no node, leaves the selection unchanged.
            set
            {
                if (value != null)
                foreach(IxsafenTreeNode node in partsNodes)
                {
                    if(((Part)node.Tag).Id == value.Id)
                    {
                        SelectedNode = node;
                        break;
                    }
                }
            }
        }
    }
    #endregion
}
