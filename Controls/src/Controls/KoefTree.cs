/*
 * Shows a MainKoefChapter and all of its descendants as a tree under a single top node for the
 * main chapter, with each node tagged with its chapter. Setting MainChapter rebuilds the tree, or
 * empties it for null. UpdateTree assumes MainChapter is set.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Calculation.BaseControls;
using Calculation.Database;
using DevExpress.Utils;


namespace Calculation.Controls {
	public class KoefTree : CustomTreeView {
		private MainKoefChapter mainChapter;
		public MainKoefChapter MainChapter {
			get {
				return mainChapter;
			}
			set {
				// ExpandAll runs even when the value is null; the tree is rebuilt for a non-null
				// chapter and emptied for null.
				mainChapter = value;
				if (mainChapter != null) UpdateTree();
				else { SelectedNode = null; Nodes.Clear(); RebuildTree(); Refresh(); }
				ExpandAll();
			}
		}
		public KoefTree()
			: base() {
		}
		public void Load() {
		}
		int GetImageIndex(BaseChapter chap) {
			int index = -1;
			switch (chap.Type) {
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
		public void UpdateTree() {
			Nodes.Clear();
			IxsafenTreeNode parentNode = new IxsafenTreeNode(MainChapter.Caption, MainChapter.Type);
			Nodes.Add(parentNode);
			// The new ImageList is assigned before the old one is disposed, so the control never
			// holds a disposed list. Images are keyed by chapter Type.
			ImageList oldImageList = ImageList;
			ImageList = new ImageList();
			if (oldImageList != null) oldImageList.Dispose();
			if (MainChapter.Image != null) ImageList.Images.Add(MainChapter.Type, MainChapter.Image as Image);
			parentNode.Tag = MainChapter; 
			UpdateTree(MainChapter, parentNode);
			RebuildTree();
			Refresh();
		}
		public void UpdateCaptions(IxsafenTreeNodeList nodes) {
			foreach (IxsafenTreeNode node in nodes) {
				node.Text = (node.Tag as BaseChapter).Caption;
				UpdateCaptions(node.Nodes);
			}
		}
		/// <summary>
		/// Adds every child recursively with no other filtering. With CreateSubchapters off, the
		/// children of a SubChapter are left out.
		/// </summary>
		private void UpdateTree(BaseChapter chap, IxsafenTreeNode parent) {
			for (int i = 0; i < chap.Count; i++) {
				if (createSub || !createSub && !(chap is SubChapter)) {
					IxsafenTreeNode node = new IxsafenTreeNode(chap[i].Caption, chap[i].Type);
					if (chap[i].Image != null) ImageList.Images.Add(chap[i].Type, chap[i].Image as Image);
					node.Tag = chap[i];
					parent.Nodes.Add(node);
					UpdateTree(chap[i], node);
				}
			}
		}
		Boolean createSub = true;
		public Boolean CreateSubchapters {
			get {
				return createSub;
			}
			set {
				createSub = value;
			}
		}

		[Browsable(false)]
		public BaseChapter SelectedChapter {
			get {
				if (SelectedNode != null && SelectedNode.Tag is BaseChapter) return SelectedNode.Tag as BaseChapter;
				else return null;
			}
			set {
				// Searches from Nodes[0], the main chapter node, and clears the selection when no
				// node carries value.
				if (Nodes.Count > 0 && Nodes[0] != null) {
					IxsafenTreeNode node = SetSelectedChapter(Nodes[0], value);
					SelectedNode = node;
				}
			}
		}
		private IxsafenTreeNode SetSelectedChapter(IxsafenTreeNode node, BaseChapter value) {
			IxsafenTreeNode newNode = null;
			if ((node.Tag as BaseChapter) == value) {
				return node;
			}
			for (int i = 0; i < node.Nodes.Count; i++) {
				if ((node.Nodes[i].Tag as BaseChapter) == value) return node.Nodes[i];
				newNode = SetSelectedChapter(node.Nodes[i], value);
				if (newNode != null) return newNode;
			}
			return newNode;
		}
	}
}
