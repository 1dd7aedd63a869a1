/*
 * Shows a database row as a checkable tree of its links, grouped and ordered by the link templates
 * of the row's chapter. Setting Row triggers Load and UpdateTree. UpdateTree records the selected
 * and expanded paths, rebuilds the data source and then restores those paths. The tree pulls
 * children lazily through GetChildNodes. It starts from the sentinel data source 0, which yields
 * the root row. Link nodes expand through the same link-building branch as the root row. Other
 * rows list their ChildRows instead when ShowChildRows is set. The selection properties translate
 * selected links into their child rows or parent rows. ObjectLinkTreeLinksComparer orders links by
 * the position of their chapter's template.
 */
#undef DEBUG
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Design;
using Calculation.BaseControls;
using Calculation.Database.Filters;
using Calculation.Database;
using Calculation.Service;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;

namespace Calculation.Controls
{
    public class ObjectLinkTree : Calculation.Controls.DataGrid.BaseLinkTree
    {
        /// <summary>
        /// Sets checkboxes, fill docking, the "ObjectTreeDataGrid" filter name and double-buffered
        /// painting. Link templates are hidden and the root row is shown.
        /// </summary>
        public ObjectLinkTree()
        {
            OptionsView.ShowCheckBoxes = true;
            CreateSubchapters = true;

            Dock = DockStyle.Fill;
            FilterName = "ObjectTreeDataGrid";
            ShowEmptyLinkTemplates = false;
            ShowLinkTemplates = false;
            ShowRow = true;
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.DoubleBuffer, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
        }

        /// <summary>
        /// Filters in this tree are resolved against the current root row.
        /// </summary>
        public override DBObject FilterObject
        {
            get
            {
                return Row;
            }
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
        }


        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Row Row
        {
            get
            {
                return row;
            }
            // Every assignment reloads the tree, even when the same row is assigned again.
            set
            {
                row = value;
                Load();
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ContentObjectRow Object
        {
            get
            {
                return obj;
            }
            set
            {
                obj = value;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public LinkList Links
        {
            get
            {
                return links;
            }
            set
            {
                links = value;
            }
        }
        /// <summary>
        /// The root row whose links the tree displays.
        /// </summary>
        Row row = null;
        /// <summary>
        /// Checked for substitutions when tagging link rows.
        /// </summary>
        ContentObjectRow obj = null;
        /// <summary>
        /// When not null, only links contained in this list are shown among the templated children.
        /// </summary>
        LinkList links = null;

        /// <summary>
        /// Set to true for the duration of UpdateTree(bool, bool) and cleared at its end.
        /// </summary>
        bool suspendUpdateExpanding = false;
        bool createSub = true;


        /// <summary>
        /// The column filter type used for this tree, which restores its defaults as described for
        /// ObjectLinkColumnFilter.
        /// </summary>
        public override Type FilterType
        {
            get
            {
                return typeof(ObjectLinkColumnFilter);
            }
        }


        /// <summary>
        /// Adjusts the base row tags for links whose child row belongs to the root row. The
        /// "HaveParentObject" and "CloneVersion" tags are replaced with "HaveParentObjectThis".
        /// "IsReplacer" is added when the content object has a substitution for the link.
        /// </summary>
        protected override Dictionary<string, SubRowTag> GetRowTags(DBObject obj)
        {
            Dictionary<string, SubRowTag> res = base.GetRowTags(obj);
            Link lnk = obj as Link;
       
            if (lnk != null && lnk.ChildRow!=null)
            {
                // Row is dereferenced here, so this path relies on a root row being set.
                if (lnk.ChildRow.ParentObjId == Row.Id)
                {
                    if (res.ContainsKey("HaveParentObject"))
                        res.Remove("HaveParentObject");
                    if (res.ContainsKey("CloneVersion"))
                        res.Remove("CloneVersion");
                    res.Add("HaveParentObjectThis", new SubRowTag(global::Service.IxsafenIcons.HaveParentObjectThis, "Принадлежит данному объекту"));
                }
                if (Object != null && Object.GetSubstitution(lnk) != null)
                {
                    res.Add("IsReplacer", new SubRowTag(global::Service.IxsafenIcons.Replaced, "Заменен в составе"));
                }
            }
            return res;
        }

        protected override void InitFilter(Calculation.Database.Filters.BaseObjectLinkColumnFilter filter)
        {
            base.InitFilter(filter);
        }


        /// <summary>
        /// Does nothing until both a row and its chapter are available, so the tree is never built
        /// for a row without a chapter.
        /// </summary>
        public void Load()
        { 
            if (Row != null && Row.Chapter != null)
            {
                UpdateTree();
            }
        }

        public bool SuspendUpdateExpanding
        {
            set
            {
                suspendUpdateExpanding = value;
            }
            get
            {
                return suspendUpdateExpanding;
            }
        }

        protected override void GetCellValue(VirtualTreeGetCellValueInfo e)
        {
            base.GetCellValue(e);
        }


        /// <summary>
        /// A link is shown only if the link and its child row are viewable and the child chapter
        /// allows view or select. Any non-link object is always accepted.
        /// </summary>
        protected virtual bool CanAddChild(DBObject obj)
        {
            Link lnk = obj as Link;
            if (lnk != null)
            {
                if (!lnk.Permission.View || !lnk.ChildRow.Permission.View || (!lnk.ChildChapter.Permission.View && !lnk.ChildChapter.Permission.Select))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Supplies children for the virtual tree. The sentinel 0 returns a list holding only Row.
        /// The root row and every link node expand into links ordered by the row's
        /// consisted-chapter templates. Links not claimed by a template are appended afterwards.
        /// Other rows expand into permitted ChildRows when ShowChildRows is on. Any other node
        /// returns null.
        /// </summary>
        protected override IList GetChildNodes(object node)
        {
            if (node == null)
                return null;
            if (node.Equals(0))
            {
                ObjectBaseList list = new ObjectBaseList();
                list.Add(Row);
                return list;
            }
            if (ShowLinks) {
                // This is true only when the active part's coefficient is set and test mode is
                // off. In that case a "Product" level with at most one link is skipped in the
                // display.
                bool oneProductForAllIzdelia = (bool)Part.ActivePart.Coefficients["OneProductForAllIzdelia"] && !global::Service.ApplicationOptions.TestMode;
                if (node == Row || node is Link)
                {
                    Row row = node as Row;
                    Link lnk2 = node as Link;
                    // For a link node, the children come from the row on the link's child side.
                    if (row == null && node is Link)
                        row = (node as Link).ChildRow as Row;

                    bool linkTemplatesAdd = false;
                    LinkList res = new LinkList();
                    if (row == null)
                        return res;
                   

                    if (lnk2 != null)
                    {
                        // Links from an "IzdPartia" chapter to an "Izdelie" chapter expand to
                        // nothing, so the tree stops at that level.
                        if (lnk2.ParentChapter.Type == "IzdPartia" && lnk2.ChildChapter.Type == "Izdelie")
                        {
                            return res;
                        }
                    }

                    LinkList restLinks;
                    
                    // Holds the links left after the template loop. Links matched by a template
                    // are removed from it, and whatever remains is appended to the result.
                    LinkList restLinks2 = row.Links;

                    restLinks = row.Links;
                    foreach (LinkTemplate lt in row.ChapterElement.ConsistedChapters)
                    {
                        LinkTemplate lt2 = lt;
                        LinkList conseq = restLinks.FindChapterLinks(lt.ChildChapter.Type);
                        if (oneProductForAllIzdelia)
                            if (lt.ChildChapter.Type == "Product" && conseq.Count <= 1)
                            {
                                // With a single product link, the product row's "Izdelie" links
                                // are shown in its place. Leftovers are then taken from the
                                // product's links. An empty list gives no row, so the template is
                                // used unchanged.
                                Row childProd = conseq.ToObjectsList().First as Row;
                                if (childProd != null)
                                {
                                    lt2 = childProd.ChapterElement.ConsistedChapters.FindByChildChapterType("Izdelie", true);
                                    conseq = childProd.Links.FindChapterLinks(lt2.ChildChapter.Type);
                                    restLinks2 = childProd.Links;
                                }
                            }


                        string sortName = lt2.SortName;
                        ListSortDirection direction = lt2.Direction;

                        // An empty sort name on the template means the child chapter's own sort
                        // name and direction are used.
                        if (sortName == string.Empty) //default
                        {
                            sortName = lt2.ChildChapter.SortName;
                            direction = lt2.ChildChapter.Direction;
                        }

                        if (sortName != string.Empty)
                        {
                            conseq.Sort(sortName, direction, true);
                            linkTemplatesAdd = true;
                        }

                        foreach (Link lnk in conseq)
                        {
                            // The link is removed from the leftovers before filtering. A link
                            // hidden by Links or by permissions is therefore not appended again
                            // later.
                            restLinks2.Remove(lnk);
                            if (Links != null && !Links.Contains(lnk)) continue;
                            if (!CanAddChild(lnk))
                                continue;
                            res.Add(lnk);
                        }
                    }

                    // The leftover links skip the Links and CanAddChild checks applied to
                    // templated links.
                    res.AddRange(restLinks2);

                    return res;
                }
                     
            }


            if (ShowChildRows)
            {
                // Reached for rows other than the root row while ShowLinks is on, or for any row
                // when ShowLinks is off.
                if (node is Row)
                {
                    Row row = node as Row;
                    if (row == null)
                    {
                        return null;
                    }
                    ObjectBaseList list = new ObjectBaseList();
                    foreach (DBObject obj in row.ChildRows)
                    {
                        if(CanAddChild(obj))
                            list.Add(obj);
                    }
                    return list;
                }
            }
            return null;
        }

        protected override void SetCellValue(VirtualTreeSetCellValueInfo e)
        {
            base.SetCellValue(e);
        }

        /// <summary>
        /// Calls from other threads are marshalled to the UI thread through Invoke. The rebuild
        /// itself always restores selection and refreshes.
        /// </summary>
        public override void UpdateTree()
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(UpdateTree));
            }
            else
                UpdateTree(true, true);
        }

        /// <summary>
        /// Rebuilds the tree while keeping the user's view. Paths of selected nodes and of every
        /// expanded node are saved before the data source is replaced. Afterwards the expansions
        /// are restored first, so the nodes on selected paths exist when the selection is
        /// reapplied.
        /// </summary>
        public void UpdateTree(bool restoreSelection, bool refresh)
        {
            SuspendUpdateExpanding = true;
            List<string> selectedPaths = new List<string>();
            List<string> expandedPaths = new List<string>();
            base.UpdateTree();
            // Selection is locked and the tree is held in update mode while the nodes are
            // replaced. The finally block releases them in reverse order, even if column creation
            // throws.
            LockSelected();
            BeginUnboundLoad();
            BeginUpdate();

            foreach (TreeListNode node in Selection)
            {
                string path = GetSelectionPath(node);
                selectedPaths.Add(path);
            }
            foreach (TreeListNode node in AllNodes())
            {
                if (node.Expanded)
                {
                    bool addExpand = true;
                    if (addExpand)
                    {
                        string path = GetSelectionPath(node);
                        expandedPaths.Add(path);
                    }
                }
            }
            try
            {
                CreateTreeColumns();
                if (Row != null)
                {
                    if (ShowRow)
                        DataSource = 0;   //create and append rootnode
                    else
                    {
                        DataSource = Row;
                    }
                }
            }
            finally
            {
                EndUpdate();
                EndUnboundLoad();
                RefreshDataSource();

                if (restoreSelection)
                {

                    foreach (string path in expandedPaths)
                    {
                        RestoreExpand(path);
                    }
                    // The old selection is cleared only when there are saved paths to restore. A
                    // tree with no previous selection keeps whatever the rebuild selected.
                    if (selectedPaths.Count > 0)
                        Selection.Clear();
                    foreach (string path in selectedPaths)
                    {
                        RestoreSelection(path);
                    }
                }
                SuspendUpdateExpanding = false;
                UnLockSelected();
                if(restoreSelection)
                {
                    // A single selection-changed notification is raised after the restore, while
                    // the lock is off.
                    OnSelectedChanged(EventArgs.Empty);
                }
                if (refresh)
                    Refresh();
            }
        }

        public bool CreateSubchapters
        {
            set
            {
                createSub = value;
            }
            get
            {
                return createSub;
            }
        }

        /// <summary>
        /// Walks up through Parent until a node at level 0 is reached. The node passed in must not
        /// be null.
        /// </summary>
        private IxsafenTreeNode GetRootNode(IxsafenTreeNode node)
        {
            IxsafenTreeNode curNode;

            curNode = node;

            while (curNode.Level != 0)
            {
                curNode = curNode.Parent;
            }
            return curNode;
        }


        /// <summary>
        /// Checked link nodes contribute their child row, and checked ObjectBase nodes contribute
        /// themselves. Other checked objects are ignored.
        /// </summary>
        public ObjectBaseList GetCheckedRows()
        {            
            ObjectBaseList res = new ObjectBaseList();
            List<object> checkedObjects = GetObjects(GetCheckedNodes());
            foreach (object o in checkedObjects)
            {
                if (o is BaseLink)
                    res.Add((o as BaseLink).ChildRow);
                if (o is ObjectBase)
                    res.Add((o as ObjectBase));
            }
            return res;
        }

        public LinkList GetCheckedLinks()
        {
            LinkList res = new LinkList();
            List<object> checkedObjects = GetObjects(GetCheckedNodes());
            foreach (object o in checkedObjects)
            {
                if(o is BaseLink)
                    res.Add(o as BaseLink);
            }
            return res;
        }

        /// <summary>
        /// The child chapter of SelectedLinkTemplate, or null when no template is selected.
        /// </summary>
        [Browsable(false)]
        public ChapterElement SelectedChapter
        {
            get
            {
                if (SelectedLinkTemplate != null)
                {
                    return SelectedLinkTemplate.ChildChapter;
                }
                return null;
            }
        }

        /// <summary>
        /// The first selected data object, or null if nothing is selected. Assigning it replaces
        /// the selection with that single object.
        /// </summary>
        object CurrentNode
        {
            get
            {
                if (SelectedObjects.Length > 0)
                    return SelectedObjects[0];
                return null;
            }
            set
            {
                SelectedObjects = new object[] { value };
            }
        } 

        private TreeListNode CurrentTreeNode
        {
            get
            {
                if (Selection.Count > 0)
                    return Selection[0];
                return null;
            }
        }

        /// <summary>
        /// The base captions are extended with the properties of every child chapter in the root
        /// row's templates, so template columns get their captions too.
        /// </summary>
        protected override void UpdatePropsCaptions()
        {
            base.UpdatePropsCaptions();
            if(row!=null)
                foreach (LinkTemplate consChap in row.ChapterElement.ConsistedChapters)
                {
                    if(consChap.ChildChapter != null)
                        GetProps(consChap.ChildChapter, true);
                }
        }

        /// <summary>
        /// This applies only to a single selection. It returns the selected template itself, or the
        /// template that is the parent of the selected node.
        /// </summary>
        [Browsable(false)]
        public LinkTemplate SelectedLinkTemplate
        {
            get
            {
                if (SelectedObjects.Length == 1)
                {
                    if (CurrentNode != null && CurrentNode is LinkTemplate)
                    {
                        return CurrentNode as LinkTemplate;
                    }
                    // CurrentTreeNode is dereferenced without a null check, so this relies on the
                    // tree selection matching SelectedObjects.
                    if (CurrentTreeNode.ParentNode != null && GetDataRecordByNode(CurrentTreeNode.ParentNode) is LinkTemplate)
                    {
                        return GetDataRecordByNode(CurrentTreeNode.ParentNode) as LinkTemplate;
                    }
                }
                return null;
            }
        }

        bool showLinks = true;
        bool showChildRows = false;
        bool showLinkTemplates = false;
        bool showEmptyLinkTemplates = true;
        bool showRow = true;

        public bool ShowLinks
        {
            get
            {
                return showLinks;
            }
            set
            {
                showLinks = value;
            }
        }

        public bool ShowChildRows
        {
            get
            {
                return showChildRows;
            }
            set
            {
                showChildRows = value;
            }
        }

        public bool ShowLinkTemplates
        {
            get
            {
                return showLinkTemplates;
            }
            set
            {
                showLinkTemplates = value;
            }
        }

        public bool ShowEmptyLinkTemplates
        {
            get
            {
                return showEmptyLinkTemplates;
            }
            set
            {
                showEmptyLinkTemplates = value;
            }
        }

        public bool ShowRow
        {
            get
            {
                return showRow;
            }
            set
            {
                showRow = value;
            }
        }

        /// <summary>
        /// FindNode gives the path of objects from the root to the link, and the second-to-last
        /// entry is the parent. A link directly under the root row gives a Row there, so the cast
        /// returns null.
        /// </summary>
        public Link GetParentLink(Link lnk)
        {
            if(lnk==null)
                return null;

            List<object> path = FindNode(lnk);
            if(path!=null && path.Count>1)
            {      
                return path[path.Count - 2] as Link; 
            }

            return null;
        }

        [Browsable(false)]
        public Link SelectedLink
        {
            get
            {
                if (SelectedObjects.Length == 1)
                    if (CurrentNode != null && CurrentNode is Link)
                    {
                        return CurrentNode as Link;
                    }
                return null;
            }
            set
            {
                SetSelection(new object[] { value });
            }
        }

        /// <summary>
        /// Selected links map to their child rows, and selected rows are taken as they are. The
        /// setter selects the given objects directly, so assigning rows selects row nodes.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ObjectBaseList SelectionRows
        {
            get
            {
                ObjectBaseList res = new ObjectBaseList();
                foreach (object o in SelectedObjects)
                {
                    if (o != null && o is Link)
                    {
                        res.Add((Row)(o as Link).ChildRow);
                    }
                    if (o != null && o is Row)
                    {
                        res.Add(o as Row);
                    }
                }
                return res;
            }
            set
            {
                object[] arr = value.ToArray();
                SelectedObjects = arr;
            }
        }

        /// <summary>
        /// Only Link instances are returned, while SelectedLinks accepts any BaseLink.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public LinkList SelectionLinks
        {
            get
            {
                LinkList res = new LinkList();
                foreach (object o in SelectedObjects)
                {
                    if (o is Link)
                        res.Add(o as Link);
                }
                return res;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public LinkList SelectedLinks
        {
            get
            {
                LinkList res = new LinkList();
                foreach (object o in SelectedObjects)
                {
                    BaseLink l = o as BaseLink;
                    if (l != null)
                        res.Add(l);
                }
                return res;
            }
            set
            {
                object[] arr = value.ToArray();
                SelectedObjects = arr;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Row SelectedRow
        {
            get
            {
                if (SelectedObjects.Length == 1)
                {
                    if (CurrentNode != null && CurrentNode is Link)
                    {
                        return (Row)((CurrentNode as Link).ChildRow);
                    }
                    if (CurrentNode != null && CurrentNode is Row)
                    {
                        return CurrentNode as Row;
                    }
                }
                return null;
            }
            set
            {
                SetSelection(new object[] { value });
            }
        }

        /// <summary>
        /// For a selected link this is the row on the parent side of the link, and for a selected
        /// row it is the row itself. It is null unless exactly one object is selected.
        /// </summary>
        [Browsable(false)]
        public Row SelectedParentRow
        {
            get
            {
                if (SelectedObjects.Length == 1)
                {
                    if (CurrentNode != null && CurrentNode is Link)
                    {
                        return (Row)((CurrentNode as Link).Row);
                    }
                    if (CurrentNode != null && CurrentNode is Row)
                    {
                        return CurrentNode as Row;
                    }
                }
                return null;
            }
        }

    }




    /// <summary>
    /// Orders links by where their child chapter appears in a chapter's consisted-chapter
    /// templates. Ties are broken by chapter id and then by the property comparer. When an explicit
    /// comparer is supplied, it is used instead.
    /// </summary>
    public class ObjectLinkTreeLinksComparer : IComparer<DBObject>
    {
        private ChapterElement chap;
        private IComparer<DBObject> comp = null;
        private PropertyComparer propComp = null;

        public ObjectLinkTreeLinksComparer(IComparer<DBObject> comparer, ChapterElement chapter, PropertyComparer propComp)
        {
            comp = comparer;
            chap = chapter;
            this.propComp = propComp;
        }

        public int Compare(DBObject x, DBObject y)
        {
            BaseLink l1 = x as BaseLink;
            BaseLink l2 = y as BaseLink;
            // Template ordering applies only when no comparer was given, both links have child
            // rows and a chapter is set. If the comparer was given, it is used. Otherwise every
            // pair compares as 0.
            if (comp == null && l1.ChildRow != null && l2.ChildRow != null && chap != null)
            {
                // Example: the templates list chapters A then B. A link to a B row gets index 1
                // and a link to an A row gets index 0, so the A link sorts first.
                int i1 = chap.ConsistedChapters.IndexOf(chap.ConsistedChapters.FindByChildChapterId(l1.ChildRow.ChapterId, true));
                int i2 = chap.ConsistedChapters.IndexOf(chap.ConsistedChapters.FindByChildChapterId(l2.ChildRow.ChapterId, true));
                int res = i1.CompareTo(i2);
                if(res==0)
                {
                    res = l1.ChildRow.ChapterId.CompareTo(l2.ChildRow.ChapterId);
                    if (res == 0)
                        res = propComp.Compare(l1, l2);
                }
                return res; 
            }
            else
                if(comp != null)
                    return comp.Compare(x, y);
            return 0;
        }

    }

}
