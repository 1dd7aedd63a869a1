/*
 * Shows the links of a Row grouped by template. Each top-level node is one LinkTemplate of the
 * row's chapter element, and its children are one node per Link that Row.Links finds for the
 * template's child chapter. Setting Row calls Load, which builds an ImageList keyed by Type and
 * then calls UpdateTree. Child nodes are rebuilt each time a node is about to expand. The
 * selection properties map a selected node back to its link, or to the template of its top-level
 * node.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using Calculation.BaseControls;
using Calculation.Database;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace Calculation.Controls {
	public class LinkTree : CustomTreeView {
		private Row row;
		private ImageList loadedImages;
		private Font boldFont;
		public Row Row {
			get {
				return row;
			}
			set {
				row = value;
				Load();
			}
		}
		public LinkTree()
			: base() {
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
		}

		protected override void OnPaint(PaintEventArgs e) {
			base.OnPaint(e);
		}

		protected override void Dispose(bool disposing) {
			base.Dispose(disposing);
			if (disposing) {
				if (loadedImages != null) loadedImages.Dispose();
				loadedImages = null;
				if (boldFont != null) boldFont.Dispose();
				boldFont = null;
			}
		}
		/// <summary>
		/// Does nothing unless Row and its Chapter are set, and Row.Chapter must be a Chapter. The
		/// list holds the images of each linked chapter and its children, plus the Selected icon.
		/// </summary>
		public void Load() {
			if (Row != null && Row.Chapter != null) {
				ImageList il = new ImageList();
				il.TransparentColor = Color.White;
				il.ImageSize = new Size(16, 16);
				il.Images.Add("Selected", global::Service.ImageHelper.LoadImage(GetType(), "Calculation.Controls.Resources.Selected.PNG"));
				for (int i = 0; i < (Row.Chapter as Chapter).ChapterElement.ConsistedChapters.Count; i++) {
					BaseChapter linkedChapter = (Row.Chapter as Chapter).ChapterElement.ConsistedChapters[i].ChildChapter;
					Image image = linkedChapter.Image as Image;
					if (image != null) il.Images.Add(linkedChapter.Type, image);
					BaseChapterList children = linkedChapter.GetChildChapters();
					foreach (BaseChapter chld in children) {
						image = chld.Image as Image;
						if (image != null) il.Images.Add(chld.Type, image);
					}
				}
				ImageList = il;
				// Only the list this control built earlier is disposed, and only after the new one
				// is in place.
				if (loadedImages != null) loadedImages.Dispose();
				loadedImages = il;
				UpdateTree();
			}
		}
		private Boolean showHidden =true;
		public Boolean ShowHidden {
			get {
				return showHidden;
			}
			set {
				showHidden = value;
			}
		}
		public void UpdateTree() {
			Nodes.Clear();
			if (Row != null) {
				for (int i = 0; i < (Row.Chapter as Chapter).ChapterElement.ConsistedChapters.Count; i++) {
					LinkTemplate templ = (Row.Chapter as Chapter).ChapterElement.ConsistedChapters[i];
					IxsafenTreeNode parentNode = new IxsafenTreeNode(templ.ChildChapter.Caption, templ.ChildChapter.Type);
					parentNode.Tag = templ;
					Nodes.Add(parentNode);
					UpdateTree(templ.ChildChapter, parentNode);
				}
			}
			RebuildTree();
			Refresh();
		}

		public void UpdateTree(ChapterElement chap, IxsafenTreeNode parent) {
			LinkList list = Row.Links.FindChapterLinks(chap);
			// Clearing first lets OnBeforeExpand call this repeatedly without duplicating nodes.
			parent.Nodes.Clear();
			for (int j = 0; j < list.Count; j++) {
				Link link = (Link)list[j];
				// With ShowHidden off, links flagged Dublicate get no node.
				if (link.FlagExist(LinkFlags.Dublicate) && !ShowHidden) continue;
				List<Image> images = new List<Image>();
				// The first image is the child chapter found in the row's part by ProductId; state
				// icons follow it.
				images.Add((Row.Chapter.Part.FindChapter(link.ChildChapter.ProductId).Image as Image));
				if (link.IsActiveSubstitute) images.Add(global::Service.IxsafenIcons.ActiveMainSubstitute);
				if (link.FlagExist(LinkFlags.Imported)) images.Add(global::Service.IxsafenIcons.Imported);
				if (link.FlagExist(LinkFlags.MarkDeleted)) images.Add(global::Service.IxsafenIcons.MarkDeleted);
				if (link.Replaced != null) images.Add(global::Service.IxsafenIcons.Replaced);
				IxsafenTreeNode node = new IxsafenTreeNode(link.ToString());
				node.Images = images.ToArray();
				// Links that cannot be modified or are Dublicate are grey in both branches. Only
				// when the row has a parent are links without a RealRow shown bold, using one
				// lazily created font.
				if (Row.Parent != null) {
					if (!link.CanModify() || link.FlagExist(LinkFlags.Dublicate)) node.TextColor = Color.Gray;
					if (link.RealRow == null) {
						if (boldFont == null) boldFont = new Font(Font, FontStyle.Bold);
						node.Font = boldFont;
					}
				}
				else {
					if (!link.CanModify() || link.FlagExist(LinkFlags.Dublicate)) node.TextColor = Color.Gray;
				}
				node.Tag = link;
				// A deleted link is hidden while ShowDeletedElements is off, unless its row is
				// deleted too.
				if (!(link.Deleted && !Calculation.Service.Options.Instance.ViewOptions.ShowDeletedElements) || link.Row.Deleted) parent.Nodes.Add(node);
			}
		}
		public override void OnBeforeExpand(IxsafenTreeViewCancelEventArgs e) {
			base.OnBeforeExpand(e);
			LinkTemplate templ = GetRootNode(e.Node).Tag as LinkTemplate;
			UpdateTree(templ.ChildChapter, e.Node);
			RebuildTree();
			Refresh();
		}

		protected override void OnMouseDown(MouseEventArgs e) {
			base.OnMouseDown(e);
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

		/// <summary>
		/// Climbs Parent until Level 0, which is the template node.
		/// </summary>
		private IxsafenTreeNode GetRootNode(IxsafenTreeNode node) {
			IxsafenTreeNode parentNode = node;
			while (parentNode.Level != 0) {
				parentNode = parentNode.Parent;
			}
			return parentNode;
		}

		[Browsable(false)]
		public ChapterElement SelectedChapter {
			// Returns the child chapter of the top-level template, whether a template node or a
			// link node is selected.
			get {
				if (SelectedNode != null) {
					LinkTemplate templ = GetRootNode(SelectedNode).Tag as LinkTemplate;
					return templ.ChildChapter;
				}
				return null;
			}
		}
		[Browsable(false)]
		public LinkTemplate SelectedLinkTemplate {
			get {
				if (SelectedNode != null) {
					return GetRootNode(SelectedNode).Tag as LinkTemplate;
				}
				return null;
			}
			set {
				// Clears the selection when no node is tagged with value.
				foreach (IxsafenTreeNode node in AllNodes) {
					if (node.Tag == value) {
						SelectedNode = node;
						return;
					}
				}
				SelectedNode = null;
			}
		}
		[Browsable(false)]
		public Link SelectedLink {
			get {
				if (SelectedNode != null && SelectedNode.Tag is Link) {
					return SelectedNode.Tag as Link;
				}
				return null;
			}
			set {
				foreach (IxsafenTreeNode node in AllNodes) {
					if (node.Tag == value) {
						SelectedNode = node;
						return;
					}
				}
				SelectedNode = null;
			}
		}
	}


}
