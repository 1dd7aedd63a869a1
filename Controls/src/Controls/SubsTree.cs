/*
 * Displays the substitute groups of a Row as top-level nodes, each with the links that belong to
 * it as children. Setting Row calls Load, which builds an ImageList from the images of the row
 * chapter's consisted chapters and their child chapters, keyed by Type, plus a group icon under
 * SG, and then calls UpdateTree. Link children are rebuilt from Row.AllLinks when a group is first
 * filled and again on every expand, colored by their state. The selection properties map the
 * selected node back to its group or link.
 */
using System;
using System.Windows.Forms;
using Calculation.Database;
using Calculation.BaseControls;
using System.Drawing;
using Service;

namespace Calculation.Controls
{
	public class SubsTree : CustomTreeView
	{
		Row row;
		ImageList ownImages;
		/// <summary>
		/// One bold font shared by every bold group node; it is disposed and recreated on each
		/// UpdateTree.
		/// </summary>
		Font boldFont;

		public Row Row
		{
			get
			{
				return row;
			}
			set
			{
				// Every assignment reloads, even with the same row; null clears the tree.
				row = value;
				Load();
			}
		}

		public SubsTree()
		{
			// Turns on user painting with double buffering to reduce flicker while nodes are
			// redrawn.
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e); 
		}
		
		public void Load()
		{
			// Row.Chapter must be a Chapter, since it is cast with as and then used directly.
			if (Row != null && Row.Chapter != null)
			{
				ImageList imgs = new ImageList();
				imgs.TransparentColor = Color.White;
				imgs.ImageSize = new Size(16, 16);
				// The SG key matches the type given to group nodes in UpdateTree.
				imgs.Images.Add("SG", IxsafenIcons.SubstituteGroup);
				for (int i = 0; i < (Row.Chapter as Chapter).ChapterElement.ConsistedChapters.Count; i++)
				{
					BaseChapter dchap = (Row.Chapter as Chapter).ChapterElement.ConsistedChapters[i].ChildChapter;
					System.Drawing.Image im = dchap.Image as Image;
					if (im != null)
						imgs.Images.Add(dchap.Type, im);
                    BaseChapterList chaps = dchap.GetChildChapters();
                    foreach (BaseChapter chap in chaps)
                    {
                        im = chap.Image as Image;
                        if (im != null)
                            imgs.Images.Add(chap.Type, im);
                    }
				}
				// The new list is attached before the old one is disposed.
				ImageList old = ownImages;
				ownImages = imgs;
				ImageList = imgs;
				if (old != null)
					old.Dispose();
				UpdateTree();
			}
			else
			{
				// Without a row or chapter the nodes are cleared, and RebuildTree and Refresh
				// still run as in UpdateTree.
				Nodes.Clear();
				RebuildTree();
				this.Refresh();
			}
		}

		public void UpdateTree()
		{
			Nodes.Clear();
			if (boldFont != null)
			{
				boldFont.Dispose();
				boldFont = null;
			}
			if (Row != null)
			{

				SubstitutesList sgs = Row.Substitutes;
				for (int i = 0; i < sgs.Count; i++)
				{
					IxsafenTreeNode node = new IxsafenTreeNode(Row.Substitutes[i].Caption, "SG");
					node.Tag = Row.Substitutes[i];
					// Groups also listed in Row.OwnSubstitutes are drawn bold; the font is created
					// only on the first such group.
					if (Row.OwnSubstitutes.Contains(sgs[i])) {
						if (boldFont == null)
							boldFont = new Font(this.Font, FontStyle.Bold);
						node.Font = boldFont;
					}
					this.Nodes.Add(node);
					UpdateTree(sgs[i], node);
				}
			}
			RebuildTree();
			this.Refresh();
		}

		/// <summary>
		/// Clears the parent's children first, so repeated calls do not duplicate links, then scans
		/// every link of the row and keeps those whose SubstituteId equals the group's ObjectId.
		/// </summary>
		public void UpdateTree(SubstitutesGroup sg, IxsafenTreeNode parent)
		{
			LinkList links = Row.AllLinks;
			parent.Nodes.Clear();
			for (int i = 0; i < links.Count; i++)
			{
				Link link = (Link)links[i];
				if (link.SubstituteId == sg.ObjectId)
				{
					// The node's image key is the Type of the chapter found by the link's
					// ProductId in the row chapter's Part.
					string type = Row.Chapter.Part.FindChapter(link.ChildChapter.ProductId).Type;
					IxsafenTreeNode node = new IxsafenTreeNode(link.ToString(), type);
					// Later checks override earlier ones, giving green for replaced over dark
					// violet for main, red for active and gray for unmodifiable; a link that is
					// both active and replaced shows green.
					if(!link.CanModify())
						node.TextColor = Color.Gray;
					if (link.SubstituteObjectId == sg.ActiveLink)
						node.TextColor = Color.Red;
					if (link.SubstituteObjectId == sg.MainLink)
						node.TextColor = Color.DarkViolet;
					if (link.ReplacedId != Guid.Empty)
						node.TextColor = Color.Green;
					node.Tag = link;
					parent.Nodes.Add(node);
				}
			}
			
		}

		public override void OnBeforeExpand(IxsafenTreeViewCancelEventArgs e)
		{
			base.OnBeforeExpand(e);
			// The links are taken from the group of the expanding node's top-level ancestor, which
			// for a group node is the node itself.
			SubstitutesGroup sg = (GetRootNode(e.Node).Tag) as SubstitutesGroup;
			UpdateTree(sg, e.Node);
			RebuildTree();
			this.Refresh();
		}
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
		}

		IxsafenTreeNode GetRootNode(IxsafenTreeNode node)
		{
			// Climbs Parent until Level 0; a top-level node returns itself.
			IxsafenTreeNode result = node;
			while (result.Level != 0)
			{
				result = result.Parent;
			}
			return result;
		}
	

		[System.ComponentModel.Browsable(false)]
		public SubstitutesGroup SelectedSubstitutesGroup
		{
			get
			{
				// Both group and link nodes resolve to their top-level group.
				if (SelectedNode != null)
				{
					return GetRootNode(SelectedNode).Tag as SubstitutesGroup;
				}
				return null;
			}
			set
			{
				// Matches by ObjectId rather than by reference; value must not be null, and if
				// several nodes match, the last one found is selected.
				foreach (IxsafenTreeNode node in AllNodes)
				{
					SubstitutesGroup sg = node.Tag as SubstitutesGroup;
					if (sg != null && sg.ObjectId == value.ObjectId)
					{
						SelectedNode = node;
					}
				}
			}
		}
		[System.ComponentModel.Browsable(false)]
		public Link SelectedLink
		{
			get
			{
				if (SelectedNode != null && SelectedNode.Tag as Link != null)
				{
					return SelectedNode.Tag as Link;
				}
				return null;
			}
			set
			{
				foreach (IxsafenTreeNode node in AllNodes)
				{
					// Matches by reference; when nothing matches, the selection is left unchanged.
					if (node.Tag == value)
					{
						SelectedNode = node;
					}
				}
			}
		}
	}
}
