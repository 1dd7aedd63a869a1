/*
 * Displays a chapter hierarchy as a tree rooted at MainChapter, rebuilding every node whenever a
 * non-null MainChapter is assigned. The public UpdateTree creates the root node, replaces the
 * control's ImageList with a fresh one and then recurses through each chapter's indexed children,
 * tagging every node with its chapter. Images are keyed by the chapter Type string, the same value
 * passed to each node's constructor. SelectedChapter converts between the selected node and its
 * chapter, using a depth-first search when setting.
 */
using System;
using System.Windows.Forms;
using Calculation.Database;
using Calculation.BaseControls;
using System.Drawing;

namespace Calculation.Controls
{
	public class ProjectTree : CustomTreeView
	{
		MainChapter mainChapter;
		public MainChapter MainChapter
		{
			get
			{
				return mainChapter;
			}
			set
			{
				// Assigning null keeps the existing nodes; only a non-null chapter triggers a full
				// rebuild.
				mainChapter = value;
				if (mainChapter != null)
					UpdateTree();
			}
		}
		/// <summary>
		/// Read by the recursive UpdateTree; changing it through CreateSubchapters does not rebuild
		/// the tree by itself.
		/// </summary>
		bool createSub = true;
		/// <summary>
		/// ImageList created by this control, kept so the next rebuild can dispose it.
		/// </summary>
		ImageList ownImages;


		public ProjectTree()
		{		

		}

		public void Load()
		{
		}

		/// <summary>
		/// Maps a chapter Type string to a fixed image index; any other Type, including null, gives
		/// -1.
		/// </summary>
		int GetImageIndex(BaseChapter chap)
		{
			int index = -1;
			switch (chap.Type)
			{
				case "Main":
					return 1;
				case "Sb":
					return 2;
				case "Det":
					return 3;
				case "Pocup":
					return 4;
				case "Mater":
					return 5;
				case "Storon":
					return 6;

			}
			return index;
		}
		/// <summary>
		/// Refreshes node texts recursively from their tagged chapters without rebuilding; every
		/// node must carry a BaseChapter tag.
		/// </summary>
		public void UpdateCaptions(IxsafenTreeNodeList nodes)
		{
			foreach(IxsafenTreeNode node in nodes)
			{
				node.Text = (node.Tag as BaseChapter).Caption;
				UpdateCaptions(node.Nodes);
			}
		}

		public void UpdateTree()
		{
			Nodes.Clear();
			IxsafenTreeNode ptn = new IxsafenTreeNode(MainChapter.Caption, MainChapter.Type);
			this.Nodes.Add(ptn);
			// The new list is attached before the old one is disposed, so the tree never refers to
			// a disposed list.
			ImageList previousImages = ownImages;
			this.ImageList = ownImages = new ImageList();
			if (previousImages != null)
				previousImages.Dispose();
			if (MainChapter.Image != null)
				this.ImageList.Images.Add(MainChapter.Type, MainChapter.Image as Image);
			ptn.Tag = MainChapter;

			UpdateTree(MainChapter, ptn);
			this.Refresh(); 
		}

		/// <summary>
		/// Depth-first: each child is added in index order and its own children are built before
		/// the next sibling.
		/// </summary>
		void UpdateTree(BaseChapter chap, IxsafenTreeNode parent)
		{
			for (int i = 0; i < chap.Count; i++)
			{
				if (createSub || ((!createSub) && !(chap is SubChapter)))
				{
					IxsafenTreeNode node = new IxsafenTreeNode(chap[i].Caption, chap[i].Type);
					if (chap[i].Image != null)
						this.ImageList.Images.Add(chap[i].Type, chap[i].Image as Image);
					node.Tag = chap[i];
					parent.Nodes.Add(node);
					UpdateTree(chap[i], node);
				}
			}
		}

		public bool CreateSubchapters
		{
			get
			{
				return createSub;
			}
			set
			{
				createSub = value;
			}
		}

		[System.ComponentModel.Browsable(false)]
		public BaseChapter SelectedChapter
		{
			get
			{
				if(SelectedNode != null && SelectedNode.Tag is BaseChapter)
					return SelectedNode.Tag as BaseChapter;
				return null;
			}
			set
			{
				// With an empty tree the setter does nothing; when no node holds the chapter,
				// SelectedNode becomes null.
				if (Nodes.Count > 0 && Nodes[0] != null)
				{
					IxsafenTreeNode node = SetSelectedChapter(Nodes[0], value);
					SelectedNode = node;
				}
			}
		}

		/// <summary>
		/// Returns the first node in depth-first order whose tag equals value by ==, or null when
		/// none does.
		/// </summary>
		IxsafenTreeNode SetSelectedChapter(IxsafenTreeNode node, BaseChapter value)
		{
			IxsafenTreeNode found = null;
			if (node.Tag as BaseChapter == value)
			{
				return node;
			}
			for (int i = 0; i < node.Nodes.Count; i++)
			{
				if (node.Nodes[i].Tag as BaseChapter == value)
					return node.Nodes[i];
				found = SetSelectedChapter(node.Nodes[i], value);
				if (found != null)
					return found;
			}
			return found;
		}
	}
}
