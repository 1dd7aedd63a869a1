/*
 * Shows the chapter hierarchy of a Config as a tree whose nodes are each tagged with their
 * BaseChapter, and lets the user move chapters by drag and drop. Setting Config, or calling
 * UpdateTree, clears the nodes and walks either Config.AllChapters or a temporary root holding
 * AvailableChapters. That walk filters chapters by the Show* flags, NotAvailableChapters,
 * permissions and CreateSubchapters. The flags are read only during the walk, so changing them
 * takes effect on the next UpdateTree. A drop edits the chapter model itself, then rebuilds the
 * tree, expands it and reselects the moved chapter.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Calculation.BaseControls;
using Calculation.Database;
using System.ComponentModel;

namespace Calculation.Controls {
	public class ConfigTree : CustomTreeView {
		private Config config;
		private bool showChapterName = false;
		private bool showSelections = true;
		private bool showNotManualAdd = true;
		private bool showChildChapterElements = true;
		public Config Config {
			get {
				return config;
			}
			set {
				config = value;
				UpdateTree();
			}
		}
		/// <summary>
		/// Expands every node except those tagged with a SelectionChapter, which keep their current
		/// state, then rebuilds and repaints.
		/// </summary>
		public override void ExpandAll() {
			IxsafenTreeNodeList list = this.AllNodes;
			foreach (IxsafenTreeNode node in list) {
				Boolean expand = true;
				BaseChapter chapter = node.Tag as BaseChapter;
				if (chapter != null) {
					SelectionChapter chap = chapter as SelectionChapter;
					if (chap != null) {
						expand = false;
					}
				}
				if (expand) node.Expand();
			}
			RebuildTree();
			Refresh();
		}
		public bool ShowChapterName {
			get {
				return this.showChapterName;
			}
			set {
				this.showChapterName = value;
			}
		}
		private BaseChapterList availableChapters;
		public BaseChapterList AvailableChapters {
			get { return availableChapters; }
			set { availableChapters = value; }
		}
		private BaseChapterList notavailableChapters;
		public BaseChapterList NotAvailableChapters {
			get { return notavailableChapters; }
			set { notavailableChapters = value; }
		}
		public ConfigTree()
			: base() {
			MultiSelect = false;
			EnableDragDrop = false;
			InitializeComponent();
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
		public void UpdateCaptions() {
			UpdateCaptions(AllNodes);
		}
		/// <summary>
		/// Recursively resets each node's text from its chapter's Caption, appending " - " and the
		/// Type when ShowChapterName is set. Chapters with EditMode.none turn blue only in that
		/// mode and every other node turns black; every node must carry a BaseChapter tag.
		/// </summary>
		public void UpdateCaptions(IxsafenTreeNodeList nodes) {
			foreach (IxsafenTreeNode node in nodes) {
				BaseChapter chapter = (node.Tag as BaseChapter);
				String text = (node.Tag as BaseChapter).Caption;
				if (ShowChapterName) text = text + " - " + (node.Tag as BaseChapter).Type;
				node.Text = text;
				if (chapter.ChapterEditMode == EditMode.none && ShowChapterName) node.TextColor = Color.Blue;
				else node.TextColor = Color.Black;
				UpdateCaptions(node.Nodes);
			}
		}

		public void UpdateImages(IxsafenTreeNodeList nodes) {
			foreach (IxsafenTreeNode node in nodes) {
				node.Image = (node.Tag as BaseChapter).Image as Image;
				UpdateImages(node.Nodes);
			}
		}
		/// <summary>
		/// Refreshes the text, colour and image of the existing nodes in place, without rebuilding
		/// the tree.
		/// </summary>
		public void UpdateData() {
			UpdateCaptions(Nodes);
			UpdateImages(Nodes);
		}
		public void UpdateTree() {
			Nodes.Clear();
			if (Config == null) {
				Refresh();
				return;
			}
			ImageList = new ImageList();
			if (AvailableChapters == null)
				UpdateTree(Config.AllChapters, Config.AllChapters, Root);
			else {
				// With AvailableChapters set, a temporary root holds only those chapters, so they
				// become the top-level nodes.
				BaseChapter root = new BaseChapter();
				root.InitNew();
				root.Chapters.AddRange(AvailableChapters);
				UpdateTree(root, root, Root);
			}
			RebuildTree();
			Refresh();
		}

		private void UpdateTree(BaseChapter rootChapter, BaseChapter chap, IxsafenTreeNode parent) {
			if (chap == null)
				return;
			// Sorts the chapter's own child list, so the model's order changes as well as the
			// display.
			chap.Chapters.Sort();
			for (int i = 0; i < chap.Count; i++) {
				BaseChapter bc = chap[i];
				if (bc is SelectionChapter && !ShowSelections) {
					continue;
				}
				// This filter never removes a top-level ChapterElement, only the deeper ones.
				if (chap != rootChapter && bc is ChapterElement && !ShowChildChapterElements) {
					continue;
				}
				// With ShowNotManualAdd off, a ManualAdd chapter gets no node of its own, and its
				// children are attached to the current parent node one level up.
				bool useParent = false;
				if (!ShowNotManualAdd) {
					if (bc.BaseChapterFlags.HasFlag(BaseChapterFlagsEnum.ManualAdd))
						useParent = true;
				}
				// A chapter rejected here or by the permission check is skipped together with its
				// whole subtree.
				if (NotAvailableChapters != null && NotAvailableChapters.Contains(bc)) continue;
				// Unless chapter names are shown or the chapter is listed in AvailableChapters, it
				// needs both View and Select permission.
				if (!ShowChapterName && (AvailableChapters == null || !AvailableChapters.Contains(bc)) && (!bc.Permission.View || !bc.Permission.Select)) continue;
				// With CreateSubchapters off, the children of an ISubChapter are not added, so the
				// tree stops at that node.
				if (createSub || !createSub && !(chap is ISubChapter)) {
					IxsafenTreeNode node = null;
					if (useParent)
						node = parent;
					else {
						String text = chap[i].Caption;
						if (ShowChapterName) text = text + " - " + chap[i].Type;
						node = new IxsafenTreeNode(text, chap[i].Type);
						if (chap[i].Image != null) {
							node.Image = chap[i].Image as Image;
						}
						node.Tag = chap[i];
						if (chap[i].ChapterEditMode == EditMode.none && ShowChapterName) node.TextColor = Color.Blue;
						parent.Nodes.Add(node);
					}
					UpdateTree(rootChapter, chap[i], node);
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
		public BaseChapterList SelectedChapters {
			get {
				BaseChapterList list = new BaseChapterList();
				foreach (IxsafenTreeNode node in this.Selection) {
					if (node != null && node.Tag is BaseChapter) list.Add(node.Tag as BaseChapter);
				}
				return list;
			}
		}
		[Browsable(false)]
		public BaseChapterList CheckedChapters {
			get {
				BaseChapterList list = new BaseChapterList();
				foreach (IxsafenTreeNode node in this.CheckedNodes) {
					if (node != null && node.Tag is BaseChapter) list.Add(node.Tag as BaseChapter);
				}
				return list;
			}
		}

		[Browsable(false)]
		public BaseChapter SelectedChapter {
			get {
				if (SelectedNode != null && SelectedNode.Tag is BaseChapter) return SelectedNode.Tag as BaseChapter;
				else return null;
			}
			// Searches depth-first from Root; the selection is cleared when no node carries value.
			set {
				if (Nodes.Count > 0 && Root != null) {
					IxsafenTreeNode node = SetSelectedChapter(Root, value);
					SelectedNode = node;
				}
			}
		}
		public bool ShowSelections {
			get => showSelections;
			set => showSelections = value;
		}
		public bool ShowChildChapterElements {
			get => showChildChapterElements;
			set => showChildChapterElements = value;
		}
		public bool ShowNotManualAdd {
			get => showNotManualAdd;
			set => showNotManualAdd = value;
		}
		protected override void OnMouseMove(MouseEventArgs e) {
			base.OnMouseMove(e);
			// A drag needs EnableDragDrop, which the constructor turns off, a held left button and
			// a selected node; it never starts within 15 pixels of the right edge.
			if (EnableDragDrop && e.Button == MouseButtons.Left && SelectedNode != null) {
				if (e.X < Width - 15) DoDragDrop(SelectedNode, DragDropEffects.Move);
			}
		}
		/// <summary>
		/// Allows Move over any node tagged with a BaseChapter; the stricter rules are checked only
		/// on drop.
		/// </summary>
		protected override void OnDragOver(DragEventArgs drgevent) {
			base.OnDragOver(drgevent);
			Point point = PointToClient(new Point(drgevent.X, drgevent.Y));
			IxsafenTreeNode node = GetNodeAt(point);
			if (node != null) {
				IxsafenTreeNode dragNode = drgevent.Data.GetData(typeof(IxsafenTreeNode)) as IxsafenTreeNode;
				if (dragNode != null) {
					BaseChapter dragChapter = dragNode.Tag as BaseChapter;
					BaseChapter targetChapter = node.Tag as BaseChapter;
					if (targetChapter != null) {
						drgevent.Effect = DragDropEffects.Move;
						return;
					}
				}
			}
			drgevent.Effect = DragDropEffects.None;
		}

		protected override void OnDragDrop(DragEventArgs drgevent) {
			Point point = PointToClient(new Point(drgevent.X, drgevent.Y));
			IxsafenTreeNode node = GetNodeAt(point);
			BaseChapter targetChapter = node.Tag as BaseChapter;
			IxsafenTreeNode dragNode = drgevent.Data.GetData(typeof(IxsafenTreeNode)) as IxsafenTreeNode;
			BaseChapter dragChapter = dragNode.Tag as BaseChapter;
			// A move is allowed when the dragged chapter is under Config.AllChapters or is a
			// sibling of the target, and never onto itself or one of its own descendants. The
			// drop point must hit a node, or this line throws.
			if ((dragChapter.IsChildOf(Config.AllChapters, false) || dragChapter.ParentChapter == targetChapter.ParentChapter) && dragChapter != targetChapter && !IsDescendantOf(targetChapter, dragChapter)) {
				// Alt appends the dragged chapter to the target's parent, making it the target's
				// last sibling.
				if (ModifierKeys == Keys.Alt) {
					dragChapter.ParentChapter.Chapters.Remove(dragChapter);
					targetChapter.ParentChapter.Chapters.Add(dragChapter);
				}
				else {
					// For siblings without Ctrl, the target's index is read after the removal, so
					// the dragged chapter lands just before the target. For example, with
					// [A,B,C,D], dropping A on C gives [B,C,D], then an insert at 1 gives
					// [B,A,C,D].
					if (dragChapter.ParentChapter == targetChapter.ParentChapter && ModifierKeys != Keys.Control) {
						dragChapter.ParentChapter.Chapters.Remove(dragChapter);
						targetChapter.ParentChapter.Chapters.Insert(targetChapter.ParentChapter.Chapters.IndexOf(targetChapter), dragChapter);
					}
					else {
						// For different parents, or with Ctrl held, the dragged chapter becomes
						// the target's last child.
						dragChapter.ParentChapter.Chapters.Remove(dragChapter);
						targetChapter.Chapters.Add(dragChapter);
					}
				}
				dragChapter.Part.SetViewIndexes();
				UpdateTree();
				ExpandAll();
				SelectedChapter = dragChapter;
			}
			base.OnDragDrop(drgevent);
		}
		/// <summary>
		/// Walks up the ParentChapter links starting at chapter itself, so the result is also true
		/// when chapter equals ancestor.
		/// </summary>
		private static bool IsDescendantOf(BaseChapter chapter, BaseChapter ancestor) {
			for (BaseChapter c = chapter; c != null; c = c.ParentChapter) {
				if (c == ancestor) return true;
			}
			return false;
		}
		/// <summary>
		/// Checks node, then each child before descending into it, and returns null when nothing
		/// matches.
		/// </summary>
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
		private void InitializeComponent() {
			this.SuspendLayout();
			// 
			// ConfigTree
			// 
			this.Name = "ConfigTree";
			this.ResumeLayout(false);
		}
	}

}
