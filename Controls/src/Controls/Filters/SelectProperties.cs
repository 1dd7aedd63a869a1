/*
 * Runs a dialog for choosing, ordering and grouping the columns shown by a column filter, and
 * edits a clone of the filter passed in, which is exposed through Filter. UpdateProps gathers the
 * available object and link properties into objProps and linkProps, taking them from reflected
 * type properties and from the chapter and link templates of the part's configuration, then
 * rebuilds the left tree from those two lists. RefreshItems rebuilds the right tree from
 * Filter.VisibleFields and looks up captions in objProps and linkProps, so it must run after
 * UpdateProps. Column widths are kept in Filter.ColumnsWidths, keyed by each Prop's ToString. The
 * chapter last picked is held in a static field that every instance shares.
 */
using Calculation.BaseControls;
using Calculation.Database;
using Calculation.Database.Filters;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Controls.Filters
{
	/// <summary>
	/// The result of the dialog is the edited filter copy, read back through Filter; the
	/// constructor's filter argument itself is never modified here.
	/// </summary>
	public class SelectProperties : OKCancelDialog
	{
		private Part part;
		private LinkTemplate linkTemplate;
		private BaseObjectLinkColumnFilter filter;
		private IxsafenLabel alnezaLabel2;
		private IxsafenLabel alnezaLabel1;
		private IxsafenButton bRemove;
		private IxsafenButton bAdd;
		private CustomTreeView visibleFields;
		private CustomTreeView allFields;
		private IxsafenButton bDown;
		private IxsafenButton bUp;
		private IxsafenButton bDefaults;
		private IxsafenLabel ixsafenLabel2;
		private IxsafenButton bFields;
		private BasePropertyGrid basePropertyGrid;
		private IxsafenButton bAddGroup;
		private ButtonEdit tbChapter;
		private IxsafenButton bCopy;
		private IxsafenButton bPaste;
		/// <summary>
		/// Width shown and used for any field that has no entry in Filter.ColumnsWidths; it is
		/// static, so changing it affects every instance.
		/// </summary>
		public static int DefaultColumnWidth = 150;
		/// <summary>
		/// Static, so a chapter chosen in one dialog becomes the starting chapter of the next
		/// dialog opened without a chapter.
		/// </summary>
		private static BaseChapter stchapter = null;
		/// <summary>
		/// Link hides object properties everywhere, Object hides link properties, and All shows
		/// both.
		/// </summary>
		private SelectType SType = SelectType.All;
		/// <summary>
		/// Both lists are cleared and refilled by every UpdateProps call.
		/// </summary>
		private PropList linkProps = new PropList();
		private PropList objProps = new PropList();
		private DBObject object1 = null;
		private BaseChapter chapter = null;
		private bool lockChanged = false;
		private bool systemDialog = false;
		private IContainer components = null;
		/// <summary>
		/// Passes a null chapter, so the constructor falls back to the chapter remembered in
		/// stchapter.
		/// </summary>
		public SelectProperties(Part part, DBObject obj, BaseObjectLinkColumnFilter filter, List<Prop> AvailableProps, SelectType stype) : this(part, obj, filter, AvailableProps, stype, (BaseChapter)null, (LinkTemplate)null)
		{
		}
		/// <summary>
		/// Order matters: assigning Part runs UpdateProps while Chapter is still null, so the whole
		/// configuration is scanned; assigning Chapter runs it again, and the stchapter fallback
		/// can run it a third time.
		/// </summary>
		public SelectProperties(Part part, DBObject obj, BaseObjectLinkColumnFilter filter, List<Prop> AvailableProps, SelectType stype, BaseChapter chapter, LinkTemplate lt)
		{
			InitializeComponent();
			SType = stype;
			if(filter != null)
			{
				// Edits in the dialog go to this copy, not to the filter argument.
				this.filter = filter.Clone();
				this.filter.DefaultFilter = filter.DefaultFilter;
			}
			else
			{
				throw new Exception("Фильтр колонок не задан");
			}
			// The keys Link, Object, Group and Field are the image keys used by every node in both
			// trees.
			var imageList = new ImageList();
			imageList.ColorDepth = ColorDepth.Depth32Bit;
			imageList.TransparentColor = Color.Transparent;
			string r = "Calculation.Controls.Resources.";
			imageList.Images.Add("Link", Service.ImageHelper.LoadImage(this.GetType(), r + "linkTree.png"));
			imageList.Images.Add("Object", Service.ImageHelper.LoadImage(this.GetType(), r + "objectTree.png"));
			imageList.Images.Add("Group", Service.ImageHelper.LoadImage(this.GetType(), r + "folder_brick.png"));
			imageList.Images.Add("Field", Service.ImageHelper.LoadImage(this.GetType(), r + "brick.png"));
			allFields.ImageList = imageList;
			visibleFields.ImageList = imageList;
			object1 = obj;
			linkTemplate = lt;
			Part = part;
			Chapter = chapter;
			if(this.chapter == null)
				Chapter = stchapter;
			// Must follow the property lists being filled, because visible-field captions are
			// looked up in them.
			RefreshItems(false);
		}
		public Part Part
		{
			get
			{
				return part;
			}
			set
			{
				// Part and its Config must be set whenever Chapter or LinkTemplate is null,
				// because UpdateProps then reads Part.Config.AllChapters.
				part = value;
				UpdateProps();
			}
		}
		/// <summary>
		/// Each property of the link template becomes a link prop, and GetProps(PropertyTemplate)
		/// then adds its dotted sub-properties.
		/// </summary>
		private void GetProps(LinkTemplate lt)
		{
			foreach(PropertyTemplate item in lt.Properties)
			{
				var prop = new Prop(item.Name, item.Caption, true);
				if(!prop.Contains(linkProps))
					linkProps.Add(prop);
				GetProps(item);
			}
		}
		/// <summary>
		/// A property template that has its own Chapter sends its sub-properties to objProps,
		/// otherwise to linkProps. Sub-properties are named Parent.Child and captioned
		/// Parent/Child; for example, template Client with row property Code yields Client.Code,
		/// captioned Client/Code.
		/// </summary>
		private void GetProps(PropertyTemplate pt)
		{
			PropList props = linkProps;
			if(pt.Chapter != null)
			{
				props = objProps;
			}
			foreach(BaseChapter chap in pt.PropertyChapters)
			{
				if(chap != null)
				{
					ChapterElement el = chap.IChapter as ChapterElement;
					if(el != null)
						foreach(PropertyTemplate p in el.RowTemplate.Properties)
						{
							if(p != null)
							{
								var prop = new Prop(pt.Name + "." + p.Name, pt.Caption + "/" + p.Caption, false);
								if(!prop.Contains(props))
									props.Add(prop);
							}
						}
				}
			}
			// Predefined choice properties that have a property chapter also get every browsable
			// property of Row as a sub-field.
			if((pt.Type == PropertyType.PredefinedSingleChoice || pt.Type == PropertyType.PredefinedMultiChoice) && pt.PropertyChapter != null)
			{
				PropertyDescriptorCollection descriptorCollection = TypeDescriptor.GetProperties(typeof(Row));
				foreach(PropertyDescriptor desc in descriptorCollection)
				{
					if(desc.IsBrowsable)
					{
						// Properties marked with DebugProperty are offered only when the
						// application runs in debug mode.
						DebugProperty dp = desc.Attributes[typeof(DebugProperty)] as DebugProperty;
						if(dp != null)
							if(!Service.ApplicationOptions.DebugMode)
								continue;
						var prop = new Prop(pt.Name + "." + desc.Name, pt.Caption + "/" + desc.DisplayName, false);
						prop.Field = true;
						if(!prop.Contains(props))
							props.Add(prop);
					}
				}
			}
		}
		/// <summary>
		/// Walks the chapter tree depth first. A ChapterElement contributes only when no Chapter is
		/// selected or when it is the selected Chapter itself, while child chapters are always
		/// visited, so with a selected chapter just that one node adds properties.
		/// </summary>
		private void GetProps(BaseChapter chap, SelectType stype)
		{
			if(chap is ChapterElement)
			{
				if(this.Chapter == null || chap == Chapter)
				{
					// Templates of the consisted chapters supply link props, except in Object
					// mode.
					if(stype != SelectType.Object)
					{
						foreach(LinkTemplate lt in (chap as ChapterElement).ConsistedChapters)
						{
							GetProps(lt);
						}
					}
					// Row template properties supply object props and their sub-properties, except
					// in Link mode.
					if(stype != SelectType.Link)
					{
						foreach(PropertyTemplate pt in (chap as ChapterElement).RowTemplate.Properties)
						{
							var prop = new Prop(pt.Name, pt.Caption, false);
							if(!prop.Contains(objProps))
								objProps.Add(prop);
							GetProps(pt);
						}
					}
				}
			}
			foreach(BaseChapter chap2 in chap.Chapters)
			{
				GetProps(chap2, stype);
			}
		}
		public BaseChapter Chapter
		{
			get
			{
				return chapter;
			}
			// Every assignment rebuilds the property lists and the left tree, even when the same
			// chapter is assigned again.
			set
			{
				chapter = value;
				if(value == null)
					tbChapter.Text = "";
				else
					tbChapter.Text = chapter.Caption;
				UpdateProps();
			}
		}
		/// <summary>
		/// Every call discards both lists, rebuilds them from scratch and repopulates the left
		/// tree.
		/// </summary>
		private void UpdateProps()
		{
			linkProps.Clear();
			objProps.Clear();
			PropertyDescriptorCollection descriptorCollection;
			// With no object, all four object types are reflected; otherwise only the type
			// matching the object is. objProps was just cleared, so Row properties are added
			// without a duplicate check.
			if(object1 == null || object1 is Row || object1 is ChapterElement)
			{
				descriptorCollection = TypeDescriptor.GetProperties(typeof(Row));
				foreach(PropertyDescriptor desc in descriptorCollection)
				{
					if(desc.IsBrowsable)
					{
						DebugProperty dp = desc.Attributes[typeof(DebugProperty)] as DebugProperty;
						if(dp != null)
							if(!Service.ApplicationOptions.DebugMode)
								continue;
						objProps.Add(new Prop(desc.Name, desc.DisplayName, false) { Field = true });
					}
				}
			}
			if(object1 == null || object1 is Coefficient)
			{
				descriptorCollection = TypeDescriptor.GetProperties(typeof(Coefficient));
				foreach(PropertyDescriptor desc in descriptorCollection)
				{
					if(desc.IsBrowsable)
					{
						DebugProperty dp = desc.Attributes[typeof(DebugProperty)] as DebugProperty;
						if(dp != null)
							if(!Service.ApplicationOptions.DebugMode)
								continue;
						var prop = new Prop(desc.Name, desc.DisplayName, false) { Field = true };
						if(!prop.Contains(objProps))
							objProps.Add(prop);
					}
				}
			}
			if(object1 == null || object1 is FormBase)
			{
				descriptorCollection = TypeDescriptor.GetProperties(typeof(FormBase));
				foreach(PropertyDescriptor desc in descriptorCollection)
				{
					if(desc.IsBrowsable)
					{
						DebugProperty dp = desc.Attributes[typeof(DebugProperty)] as DebugProperty;
						if(dp != null)
							if(!Service.ApplicationOptions.DebugMode)
								continue;
						var prop = new Prop(desc.Name, desc.DisplayName, false) { Field = true };
						if(!prop.Contains(objProps))
							objProps.Add(prop);
					}
				}
			}
			if(object1 == null || object1 is Document)
			{
				descriptorCollection = TypeDescriptor.GetProperties(typeof(Document));
				foreach(PropertyDescriptor desc in descriptorCollection)
				{
					if(desc.IsBrowsable)
					{
						DebugProperty dp = desc.Attributes[typeof(DebugProperty)] as DebugProperty;
						if(dp != null)
							if(!Service.ApplicationOptions.DebugMode)
								continue;
						var prop = new Prop(desc.Name, desc.DisplayName, false) { Field = true };
						if(!prop.Contains(objProps))
							objProps.Add(prop);
					}
				}
			}
			if(object1 == null || object1 is Link)
			{
				descriptorCollection = TypeDescriptor.GetProperties(typeof(Link));
				foreach(PropertyDescriptor desc in descriptorCollection)
				{
					if(desc.IsBrowsable)
					{
						DebugProperty dp = desc.Attributes[typeof(DebugProperty)] as DebugProperty;
						if(dp != null)
							if(!Service.ApplicationOptions.DebugMode)
								continue;
						var prop = new Prop(desc.Name, desc.DisplayName, true) { Field = true };
						// linkProps is empty when this block runs, so no duplicate check is made.
						linkProps.Add(prop);
					}
				}
			}
			// Without a chapter, object props come from every chapter of the configuration, and
			// the walk is forced to Object mode.
			if(Chapter != null)
			{
				GetProps(Chapter, SType);
			}
			else if(SType != SelectType.Link)
				GetProps(Part.Config.AllChapters, SelectType.Object);
			// Without a link template, outside Object mode, link props are gathered from the
			// configuration walk, which is restricted to the selected chapter when one is set.
			if(LinkTemplate != null)
			{
				GetProps(LinkTemplate);
			}
			else if(SType != SelectType.Object)
				GetProps(Part.Config.AllChapters, SelectType.Link);
			// Sorted before the tree is built, so nodes appear in the order defined by Prop's
			// comparison.
			linkProps.Sort();
			objProps.Sort();
			allFields.Nodes.Clear();
			if(SType != SelectType.Link)
			{
				var objPropNode = new IxsafenTreeNode("Свойства объекта", "Object");
				allFields.Nodes.Add(objPropNode);
				foreach(var prop in objProps)
				{
					// Only props with an empty SecondName become top-level nodes. Each gets as
					// children the props whose Name starts with its Name plus a dot, so
					// Client.Code lands under Client. This inner scan is quadratic in the list
					// size.
					if(prop.SecondName == "")
					{
						string text = $"{prop.Caption}({prop.Name})";
						IxsafenTreeNode node = new IxsafenTreeNode(text, prop.Field?"Field":"Object");
						node.Tag = prop;
						objPropNode.Nodes.Add(node);
						foreach(var prop2 in objProps)
						{
							if(prop2.Name.StartsWith(prop.Name + "."))
							{
								string text2 = $"{prop2.Caption}({prop2.Name})";
								IxsafenTreeNode node2 = new IxsafenTreeNode(text2, prop2.Field ? "Field" : "Object");
								node2.Tag = prop2;
								node.Nodes.Add(node2);
							}
						}
					}
				}
			}
			if(SType != SelectType.Object)
			{
				var linkPropNode = new IxsafenTreeNode("Свойства связи", "Link");
				allFields.Nodes.Add(linkPropNode);
				foreach(var prop in linkProps)
				{
					if(prop.SecondName == "")
					{
						string text = $"{prop.Caption}({prop.Name})";
						IxsafenTreeNode node = new IxsafenTreeNode(text, prop.Field ? "Field" : "Link");
						node.Tag = prop;
						linkPropNode.Nodes.Add(node);
						foreach(var prop2 in linkProps)
						{
							if(prop2.Name.StartsWith(prop.Name + "."))
							{
								string text2 = $"{prop2.Caption}({prop2.Name})";
								// Non-field children under a link prop use the Object icon, while
								// non-field top-level link nodes use Link.
								IxsafenTreeNode node2 = new IxsafenTreeNode(text2, prop2.Field ? "Field" : "Object");
								node2.Tag = prop2;
								node.Nodes.Add(node2);
							}
						}
					}
				}
			}
			allFields.Expand(0);
		}

		#region Implementation
		public BaseObjectLinkColumnFilter Filter
		{
			get
			{
				return filter;
			}
		}
		/// <summary>
		/// The flat VisibleFields list defines the tree: a group entry opens a group node at the
		/// root, and every following field nests under it until the next group. For example, [A,
		/// Group0, B, C] shows A at the root and B and C inside Group0. With saveSelection true,
		/// previously selected entries are reselected by Prop equality.
		/// </summary>
		private void RefreshItems(bool saveSelection)
		{
			if(Filter == null) return;
			var oldSelection = new List<Prop>();

			if(saveSelection)
			{
				foreach(IxsafenTreeNode node in visibleFields.Selection)
				{
					var prop = node.Tag as Prop;
					if(prop != null)
					{
						oldSelection.Add(prop);
					}
				}
			}

			visibleFields.Nodes.Clear();
			visibleFields.Selection.Clear();

			IxsafenTreeNode root = visibleFields.Root;
			var toDel = new List<Prop>();

			//заполняем отображаемые поля
			var nodeGroup = root;
			foreach(Prop visfield in Filter.VisibleFields)
			{
				if(visfield.IsGroup)
				{
					nodeGroup = new IxsafenTreeNode(visfield.Caption, "Group");
					nodeGroup.Tag = visfield;
					root.Nodes.Add(nodeGroup);
					if(!visfield.Visible)
						nodeGroup.TextColor = Color.Gray;
					if(oldSelection.Contains(visfield))
						visibleFields.SelectNode(nodeGroup);
				}
				else
				{
					//обычные поля объекта
					if(!visfield.LinkProp && !(SType == SelectType.Link))
					{
						// The matching Prop from objProps supplies the current caption and icon,
						// while the node's Tag keeps the filter's own entry, so removal and
						// reordering act on the filter list.
						Prop prop = visfield;
						if(visfield.IndexOf(objProps) != -1)
						{
							prop = objProps[visfield.IndexOf(objProps)];
						}
						string text = $"{prop.Caption}({prop.Name})";
						// The label ends with the width; for example, caption Title with no stored
						// width reads Title(Title)/150.
						if(Filter.ColumnsWidths.ContainsKey(prop.ToString()))
							text += "/" + Filter.ColumnsWidths[prop.ToString()];
						else
						  text += "/" + DefaultColumnWidth;
						IxsafenTreeNode node = new IxsafenTreeNode(text, prop.Field?"Field":"Object");
						if(!visfield.Visible)
							node.TextColor = Color.Gray;
						node.Tag = visfield;
						nodeGroup.Nodes.Add(node);
						if(oldSelection.Contains(visfield))
							visibleFields.SelectNode(node);
					}
					else if(visfield.LinkProp && !(SType == SelectType.Object))
					{
						//поля связи
						Prop prop = visfield;
						if(visfield.IndexOf(linkProps) != -1)
						{
							prop = linkProps[visfield.IndexOf(linkProps)];
						}
						string text = $"{prop.Caption}({prop.Name})";
						if(Filter.ColumnsWidths.ContainsKey(prop.ToString()))
							text += "/" + Filter.ColumnsWidths[prop.ToString()];
						else
							text += "/" + DefaultColumnWidth;
						IxsafenTreeNode node = new IxsafenTreeNode(text, prop.Field ? "Field" : "Link");
						if(!visfield.Visible)
							node.TextColor = Color.Gray;
						node.Tag = visfield;
						nodeGroup.Nodes.Add(node);
						if(oldSelection.Contains(visfield))
							visibleFields.SelectNode(node);
					}
					else
					{
						// Entries that do not fit the dialog's mode are collected here and removed
						// from the filter after the loop, rather than while the same list is being
						// enumerated.
						toDel.Add(visfield);
					}
				}
			}

			foreach(Prop p in toDel)
			{
				Filter.VisibleFields.Remove(p);
			}

			visibleFields.ExpandAll();
		}

		/// <summary>
		/// Each selected available prop that is not already visible is inserted just after the
		/// selected visible entry, or at index 0 when nothing is selected. The index is recomputed
		/// from the same anchor for each prop, so selecting X then Y after S gives S, Y, X.
		/// </summary>
		private void bAdd_Click(object sender, EventArgs e)
		{
			Prop temp = null;
			foreach(IxsafenTreeNode node in allFields.Selection)
			{
				var prop = node.Tag as Prop;
				if(prop != null && !prop.Contains(Filter.VisibleFields))
				{
					temp = prop;
					int index = 0;
					if(visibleFields.SelectedNode != null)
					{
						// If the selected node's Tag is not found, IndexOf gives -1, and the
						// insert goes to index 0.
						index = Filter.VisibleFields.IndexOf(visibleFields.SelectedNode.Tag as Prop);
						++index;
					}
					Filter.VisibleFields.Insert(index, prop);
				}
			}
			RefreshItems(false);
			// After the rebuild, the last inserted prop is selected again.
			visibleFields.SelectedTag = temp;
		}

		private void bRemove_Click(object sender, EventArgs e)
		{
			foreach(IxsafenTreeNode node in visibleFields.Selection)
			{
				var prop = node.Tag as Prop;
				if(prop != null && prop.Contains(Filter.VisibleFields))
				{
					Filter.VisibleFields.Remove(prop);
				}
			}
			RefreshItems(false);
		}

		private void allFields_DoubleClick(object sender, EventArgs e)
		{
			bAdd_Click(null, EventArgs.Empty);
		}

		/// <summary>
		/// Double-click removes the selection, as the Remove button does, but by position.
		/// </summary>
		private void visibleFields_DoubleClick(object sender, EventArgs e)
		{
			foreach(IxsafenTreeNode node in visibleFields.Selection)
			{
				var prop = node.Tag as Prop;
				if(prop != null && prop.Contains(Filter.VisibleFields))
				{
					Filter.VisibleFields.RemoveAt(prop.IndexOf(Filter.VisibleFields));
				}
			}
			RefreshItems(false);
		}

		/// <summary>
		/// Swaps the selected entry with the next one in the flat list. Because group markers are
		/// entries in that list, moving a field past a marker moves it into or out of that group.
		/// </summary>
		private void bDown_Click(object sender, EventArgs e)
		{
			if(visibleFields.SelectedNode != null)
			{
				Prop p1 = visibleFields.SelectedNode.Tag as Prop;
				if(p1 != null)
				{
					int index1 = p1.IndexOf(Filter.VisibleFields);
					if(index1 < Filter.VisibleFields.Count - 1)
					{
						Prop p2 = Filter.VisibleFields[index1 + 1];
						Filter.VisibleFields[index1 + 1] = p1;
						Filter.VisibleFields[index1] = p2;
						RefreshItems(true);
					}
				}
			}
		}

		private void bUp_Click(object sender, EventArgs e)
		{
			if(visibleFields.SelectedNode != null)
			{
				Prop p1 = visibleFields.SelectedNode.Tag as Prop;
				if(p1 != null)
				{
					int index1 = p1.IndexOf(Filter.VisibleFields);
					// An entry that is not found gives -1, so nothing moves. For [Group0, A],
					// moving A up gives [A, Group0], which takes A out of the group and places it
					// at the root.
					if(index1 > 0)
					{
						Prop p2 = Filter.VisibleFields[index1 - 1];
						Filter.VisibleFields[index1 - 1] = p1;
						Filter.VisibleFields[index1] = p2;
						RefreshItems(true);
					}
				}
			}
		}

		/// <summary>
		/// Resets the visible fields from the filter's defaults for the edited object, then
		/// rebuilds the right tree without keeping the selection.
		/// </summary>
		private void bDefaults_Click(object sender, EventArgs e)
		{
			if(Filter != null)
				Filter.LoadDefaults(object1);
			RefreshItems(false);
		}

		/// <summary>
		/// Copies the stored width, or the default, into each selected Prop's Width before it is
		/// shown, so the property grid edits the current value; several selected nodes are shown
		/// together.
		/// </summary>
		private void visibleFields_AfterSelect(object sender, IxsafenTreeViewEventArgs e)
		{
			double d = 0;
			lockChanged = true;
			if(visibleFields.SelectedNode != null)
			{
				Prop prop = visibleFields.SelectedNode.Tag as Prop;
				if(prop != null)
				{
					if(Filter.ColumnsWidths.ContainsKey(prop.ToString()))
					{
						d = Filter.ColumnsWidths[prop.ToString()];
					}
					else
						d = DefaultColumnWidth;
					prop.Width = d;
					basePropertyGrid.SelectedObject = prop;
				}
			}
			else if(visibleFields.Selection != null && visibleFields.Selection.Count > 0)
			{
				var props = new List<Prop>();
				foreach(IxsafenTreeNode node in visibleFields.Selection)
				{
					var prop = node.Tag as Prop;
					if(prop != null)
					{
						if(Filter.ColumnsWidths.ContainsKey(prop.ToString()))
						{
							d = Filter.ColumnsWidths[prop.ToString()];
						}
						else
							d = DefaultColumnWidth;
						prop.Width = d;
						props.Add(prop);
					}
				}
				basePropertyGrid.SelectedObjects = props.ToArray();
			}
			else
				basePropertyGrid.SelectedObject = null;
			lockChanged = false;
		}
		/// <summary>
		/// Only affects whether the chapter selector opened from bSelectChapter_Click shows chapter
		/// names.
		/// </summary>
		public bool SystemDialog
		{
			get
			{
				return systemDialog;
			}
			set
			{
				systemDialog = value;
			}
		}

		public LinkTemplate LinkTemplate
		{
			get => linkTemplate;
			set => linkTemplate = value;
		}

		#endregion

		/// <summary>
		/// A confirmed choice is also stored in stchapter, so later dialogs start with it.
		/// </summary>
		private void bSelectChapter_Click(object sender, EventArgs e)
		{
			var chapters = Part.Config.AllChapters.Chapters;
			using(var dlg = new Calculation.Controls.Dialogs.ChapterSelectorDlg(chapters, Part.Config, false))
			{
				if(SystemDialog)
					dlg.ConfigTree.ShowChapterName = true;
				if(dlg.ShowDialog() == DialogResult.OK)
				{
					Chapter = dlg.ConfigTree.SelectedChapter;
					stchapter = Chapter;
				}
			}
		}

		private void ixsafenButton1_Click(object sender, EventArgs e)
		{
			Chapter = null;
			stchapter = Chapter;
		}

		/// <summary>
		/// Copies the visible fields and widths from a chosen chapter's filter clone. A chapter
		/// whose filter has no visible fields leaves the current list unchanged.
		/// </summary>
		private void bFields_Click(object sender, EventArgs e)
		{
			var chapters = Part.Config.AllChapters.Chapters;
			using(var dlg = new Calculation.Controls.Dialogs.ChapterSelectorDlg(chapters, Part.Config, true))
			{
				if(dlg.ShowDialog() == DialogResult.OK)
				{
					var ch = dlg.ConfigTree.SelectedChapter;
					if(ch != null)
					{
						var filt = ch.Filter.Clone();
						if(filt.VisibleFields.Count > 0)
						{
							Filter.VisibleFields = filt.VisibleFields;
							Filter.ColumnsWidths = filt.ColumnsWidths;
							RefreshItems(false);
						}
					}
				}
			}
		}

		/// <summary>
		/// The new group's number is the count of existing groups; with two groups present it is
		/// Group2. It is appended at the end, so fields moved below it join it.
		/// </summary>
		private void bAddGroup_Click(object sender, EventArgs e)
		{
			int nf = 0; //количество групп
			foreach(Prop p in Filter.VisibleFields)
			{
				if(p.IsGroup)
				{
					++nf;
				}
			}
			var prop = new Prop("Group" + nf.ToString(), "Группа " + nf.ToString(), false);
			prop.IsGroup = true;
			Filter.VisibleFields.Add(prop);
			
			RefreshItems(true);
		}

		/// <summary>
		/// An edit to Width or Visible writes each selected Prop's width into ColumnsWidths and
		/// rebuilds the tree with the selection kept, so the width suffix and the gray color for
		/// hidden fields update.
		/// </summary>
		private void basePropertyGrid_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
		{
			if(e.ChangedItem.PropertyDescriptor.Name == "Width" ||
				  e.ChangedItem.PropertyDescriptor.Name == "Visible")
			{
				
				if(visibleFields.SelectedNode != null)
				{
					Prop prop = visibleFields.SelectedNode.Tag as Prop;
					if(prop != null)
					{
						double newWidth = prop.Width;
						Filter.ColumnsWidths[prop.ToString()] = newWidth;						
						RefreshItems(true);
					}
				}
				else
				{
					bool changed = false;
					foreach(IxsafenTreeNode node in visibleFields.Selection)
					{
						var prop = node.Tag as Prop;
						if(prop != null)
						{
							double newWidth = prop.Width;
							Filter.ColumnsWidths[prop.ToString()] = newWidth;
							changed = true;
						}
					}
					if(changed)
						RefreshItems(true);
				}
			}
			basePropertyGrid.Refresh();
		}

		private void tbChapter_ButtonClick(object sender, ButtonPressedEventArgs e)
		{
			// Button 0 opens the chapter selector; button 1, the Down arrow, clears the chapter.
			// Both choices are remembered in stchapter.
			if(e.Button == tbChapter.Properties.Buttons[0])
			{
				var chapters = Part.Config.AllChapters.Chapters;
				using(var dlg = new Calculation.Controls.Dialogs.ChapterSelectorDlg(chapters, Part.Config, true))
				{
					if(dlg.ShowDialog() == DialogResult.OK)
					{
						Chapter = dlg.ConfigTree.SelectedChapter;
						stchapter = Chapter;
					}
				}
			}
			if(e.Button == tbChapter.Properties.Buttons[1])
			{
				Chapter = null;
				stchapter = Chapter;
			}
		}

		/// <summary>
		/// Puts the filter's string form on the clipboard, so it can be pasted into another
		/// instance of this dialog.
		/// </summary>
		private void bCopy_Click(object sender, EventArgs e)
		{
			var s = Filter.GetString();
			Clipboard.SetText(s);
		}

		/// <summary>
		/// Replaces the edited filter with one parsed from clipboard text. Any failure is silently
		/// ignored, and the current filter stays in place.
		/// </summary>
		private void bPaste_Click(object sender, EventArgs e)
		{
			try
			{
				filter = Filter.GetObject(Clipboard.GetText());
				RefreshItems(false);
			}
			catch
			{
			}
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the layout and wires the event handlers; bDefaults is placed on the form itself
		/// rather than on panel1.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			ToolStripSystemRenderer toolStripSystemRenderer1 = new ToolStripSystemRenderer();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(SelectProperties));
			this.alnezaLabel1 = new IxsafenLabel();
			this.alnezaLabel2 = new IxsafenLabel();
			this.visibleFields = new CustomTreeView();
			this.allFields = new CustomTreeView();
			this.bDefaults = new IxsafenButton();
			this.ixsafenLabel2 = new IxsafenLabel();
			this.bFields = new IxsafenButton();
			this.basePropertyGrid = new BasePropertyGrid();
			this.tbChapter = new ButtonEdit();
			this.bCopy = new IxsafenButton();
			this.bPaste = new IxsafenButton();
			this.bAddGroup = new IxsafenButton();
			this.bAdd = new IxsafenButton();
			this.bDown = new IxsafenButton();
			this.bUp = new IxsafenButton();
			this.bRemove = new IxsafenButton();
			((ISupportInitialize)(this.panel1)).BeginInit();
			this.panel1.SuspendLayout();
			((ISupportInitialize)(this.tbChapter.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.tbChapter);
			this.panel1.Controls.Add(this.basePropertyGrid);
			this.panel1.Controls.Add(this.bCopy);
			this.panel1.Controls.Add(this.bPaste);
			this.panel1.Controls.Add(this.bAddGroup);
			this.panel1.Controls.Add(this.bFields);
			this.panel1.Controls.Add(this.ixsafenLabel2);
			this.panel1.Controls.Add(this.allFields);
			this.panel1.Controls.Add(this.visibleFields);
			this.panel1.Controls.Add(this.bAdd);
			this.panel1.Controls.Add(this.bDown);
			this.panel1.Controls.Add(this.bUp);
			this.panel1.Controls.Add(this.bRemove);
			this.panel1.Controls.Add(this.alnezaLabel2);
			this.panel1.Controls.Add(this.alnezaLabel1);
			this.panel1.Size = new Size(995, 499);
			// 
			// okCancelBar
			// 
			this.okCancelBar.Location = new Point(0, 499);
			this.okCancelBar.Size = new Size(995, 49);
			// 
			// alnezaLabel1
			// 
			this.alnezaLabel1.Location = new Point(3, 3);
			this.alnezaLabel1.Name = "alnezaLabel1";
			this.alnezaLabel1.Size = new Size(44, 13);
			this.alnezaLabel1.TabIndex = 3;
			this.alnezaLabel1.Text = "Все поля";
			// 
			// alnezaLabel2
			// 
			this.alnezaLabel2.Location = new Point(488, 3);
			this.alnezaLabel2.Name = "alnezaLabel2";
			this.alnezaLabel2.Size = new Size(105, 13);
			this.alnezaLabel2.TabIndex = 3;
			this.alnezaLabel2.Text = "Отображаемые поля";
			// 
			// visibleFields
			// 
			this.visibleFields.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.visibleFields.AutoScroll = true;
			this.visibleFields.EnableDragDrop = true;
			this.visibleFields.HotTracking = true;
			this.visibleFields.ImageIndex = 0;
			this.visibleFields.ImageKey = "";
			this.visibleFields.Indent = 19;
			this.visibleFields.LineColor = Color.Black;
			this.visibleFields.Location = new Point(488, 21);
			this.visibleFields.MultiSelect = true;
			this.visibleFields.Name = "visibleFields";
			this.visibleFields.ShowCheckBoxes = false;
			this.visibleFields.ShowLines = true;
			this.visibleFields.ShowNodeToolTips = true;
			this.visibleFields.ShowPlusMinus = true;
			this.visibleFields.Size = new Size(504, 291);
			this.visibleFields.TabIndex = 5;
			this.visibleFields.AfterSelect += new IxsafenTreeViewEventHandler(this.visibleFields_AfterSelect);
			this.visibleFields.DoubleClick += new EventHandler(this.visibleFields_DoubleClick);
			// 
			// allFields
			// 
			this.allFields.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
			this.allFields.AutoScroll = true;
			this.allFields.EnableDragDrop = true;
			this.allFields.HotTracking = true;
			this.allFields.ImageIndex = 0;
			this.allFields.ImageKey = "";
			this.allFields.Indent = 19;
			this.allFields.LineColor = Color.Black;
			this.allFields.Location = new Point(3, 21);
			this.allFields.MultiSelect = true;
			this.allFields.Name = "allFields";
			this.allFields.ShowCheckBoxes = false;
			this.allFields.ShowLines = true;
			this.allFields.ShowNodeToolTips = true;
			this.allFields.ShowPlusMinus = true;
			this.allFields.Size = new Size(438, 392);
			this.allFields.TabIndex = 6;
			this.allFields.DoubleClick += new EventHandler(this.allFields_DoubleClick);
			// 
			// bDefaults
			// 
			this.bDefaults.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.bDefaults.Location = new Point(9, 509);
			this.bDefaults.Name = "bDefaults";
			this.bDefaults.Size = new Size(137, 25);
			this.bDefaults.TabIndex = 2;
			this.bDefaults.Text = "По умолчанию";
			this.bDefaults.Click += new EventHandler(this.bDefaults_Click);
			// 
			// ixsafenLabel2
			// 
			this.ixsafenLabel2.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.ixsafenLabel2.Location = new Point(7, 437);
			this.ixsafenLabel2.Name = "ixsafenLabel2";
			this.ixsafenLabel2.Size = new Size(36, 13);
			this.ixsafenLabel2.TabIndex = 10;
			this.ixsafenLabel2.Text = "Раздел";
			// 
			// bFields
			// 
			this.bFields.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.bFields.Location = new Point(7, 462);
			this.bFields.Name = "bFields";
			this.bFields.Size = new Size(434, 25);
			this.bFields.TabIndex = 13;
			this.bFields.Text = "Поля раздела";
			this.bFields.Click += new EventHandler(this.bFields_Click);
			// 
			// basePropertyGrid
			// 
			this.basePropertyGrid.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.basePropertyGrid.BackColor = Color.FromArgb(191, 219, 255);
			this.basePropertyGrid.CategoryForeColor = SystemColors.InactiveCaptionText;
			this.basePropertyGrid.HelpBackColor = Color.FromArgb(191, 219, 255);
			this.basePropertyGrid.HelpVisible = false;
			this.basePropertyGrid.Location = new Point(488, 318);
			this.basePropertyGrid.Name = "basePropertyGrid";
			this.basePropertyGrid.PropertySort = PropertySort.Categorized;
			this.basePropertyGrid.Renderer = toolStripSystemRenderer1;
			this.basePropertyGrid.Size = new Size(504, 169);
			this.basePropertyGrid.SpliterSet = false;
			this.basePropertyGrid.TabIndex = 16;
			this.basePropertyGrid.ToolbarVisible = false;
			this.basePropertyGrid.PropertyValueChanged += new PropertyValueChangedEventHandler(this.basePropertyGrid_PropertyValueChanged);
			// 
			// tbChapter
			// 
			this.tbChapter.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.tbChapter.Location = new Point(62, 439);
			this.tbChapter.Name = "tbChapter";
			this.tbChapter.Properties.Buttons.AddRange(new EditorButton[] {
				new EditorButton(),
				new EditorButton(ButtonPredefines.Down)});
			this.tbChapter.Size = new Size(379, 20);
			this.tbChapter.TabIndex = 17;
			this.tbChapter.ButtonClick += new ButtonPressedEventHandler(this.tbChapter_ButtonClick);
			// 
			// bCopy
			// 
			this.bCopy.Image = ((Image)(resources.GetObject("bCopy.Image")));
			this.bCopy.ImageLocation = ImageLocation.MiddleCenter;
			this.bCopy.Location = new Point(447, 313);
			this.bCopy.Name = "bCopy";
			this.bCopy.Size = new Size(35, 35);
			this.bCopy.TabIndex = 15;
			this.bCopy.Text = "Button";
			this.bCopy.Click += new EventHandler(this.bCopy_Click);
			// 
			// bPaste
			// 
			this.bPaste.Image = ((Image)(resources.GetObject("bPaste.Image")));
			this.bPaste.ImageLocation = ImageLocation.MiddleCenter;
			this.bPaste.Location = new Point(447, 354);
			this.bPaste.Name = "bPaste";
			this.bPaste.Size = new Size(35, 35);
			this.bPaste.TabIndex = 15;
			this.bPaste.Text = "Button";
			this.bPaste.Click += new EventHandler(this.bPaste_Click);
			// 
			// bAddGroup
			// 
			this.bAddGroup.Image = ((Image)(resources.GetObject("bAddGroup.Image")));
			this.bAddGroup.ImageLocation = ImageLocation.MiddleCenter;
			this.bAddGroup.Location = new Point(447, 210);
			this.bAddGroup.Name = "bAddGroup";
			this.bAddGroup.Size = new Size(35, 35);
			this.bAddGroup.TabIndex = 15;
			this.bAddGroup.Text = "Button";
			this.bAddGroup.Click += new EventHandler(this.bAddGroup_Click);
			// 
			// bAdd
			// 
			this.bAdd.Image = ((Image)(resources.GetObject("bAdd.Image")));
			this.bAdd.Location = new Point(447, 22);
			this.bAdd.Name = "bAdd";
			this.bAdd.Size = new Size(35, 35);
			this.bAdd.TabIndex = 4;
			this.bAdd.Text = "Button";
			this.bAdd.Click += new EventHandler(this.bAdd_Click);
			// 
			// bDown
			// 
			this.bDown.Image = ((Image)(resources.GetObject("bDown.Image")));
			this.bDown.ImageLocation = ImageLocation.MiddleCenter;
			this.bDown.Location = new Point(447, 161);
			this.bDown.Name = "bDown";
			this.bDown.Size = new Size(35, 35);
			this.bDown.TabIndex = 4;
			this.bDown.Text = "Button";
			this.bDown.Click += new EventHandler(this.bDown_Click);
			// 
			// bUp
			// 
			this.bUp.Image = ((Image)(resources.GetObject("bUp.Image")));
			this.bUp.ImageLocation = ImageLocation.MiddleCenter;
			this.bUp.Location = new Point(447, 120);
			this.bUp.Name = "bUp";
			this.bUp.Size = new Size(35, 35);
			this.bUp.TabIndex = 4;
			this.bUp.Text = "Button";
			this.bUp.Click += new EventHandler(this.bUp_Click);
			// 
			// bRemove
			// 
			this.bRemove.Image = ((Image)(resources.GetObject("bRemove.Image")));
			this.bRemove.Location = new Point(447, 63);
			this.bRemove.Name = "bRemove";
			this.bRemove.Size = new Size(35, 35);
			this.bRemove.TabIndex = 4;
			this.bRemove.Text = "Button";
			this.bRemove.Click += new EventHandler(this.bRemove_Click);
			// 
			// SelectProperties
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.ClientSize = new Size(995, 548);
			this.Controls.Add(this.bDefaults);
			this.MinimumSize = new Size(656, 459);
			this.Name = "SelectProperties";
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Выбор видимых полей";
			this.Controls.SetChildIndex(this.okCancelBar, 0);
			this.Controls.SetChildIndex(this.panel1, 0);
			this.Controls.SetChildIndex(this.bDefaults, 0);
			((ISupportInitialize)(this.panel1)).EndInit();
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			((ISupportInitialize)(this.tbChapter.Properties)).EndInit();
			this.ResumeLayout(false);
		}
	}
}
