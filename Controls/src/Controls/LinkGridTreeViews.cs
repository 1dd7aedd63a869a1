using System.Collections.Generic;
using System.ComponentModel;
using Calculation.Database;
using DevExpress.XtraGrid.Views.Grid;

namespace Calculation.Controls
{
    /// <summary>
    /// Grid of the links of a row: shows Row.Links (or the Links given) whose child chapter is
    /// among VisibleLinkTemplate (';'-separated chapter types; empty shows all).
    /// </summary>
    public class LinkGridTreeViews : ObjectsGridView
    {
        Row row = null;
        LinkList links = null;
        string visibleLinkTemplate = null;
        bool showHidden = true;

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Row Row
        {
            get { return row; }
            set
            {
                row = value;
                LoadLinks();
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public LinkList Links
        {
            get { return links; }
            set { links = value; }
        }

        public string VisibleLinkTemplate
        {
            get { return visibleLinkTemplate; }
            set { visibleLinkTemplate = value; }
        }

        public bool ShowHidden
        {
            get { return showHidden; }
            set { showHidden = value; }
        }

        private List<string> VisibleTypes
        {
            get
            {
                if (visibleLinkTemplate == null || visibleLinkTemplate.Trim() == string.Empty) return null;
                return new List<string>(visibleLinkTemplate.Split(';'));
            }
        }

        bool loadingLinks = false;

        /// <summary>
        /// The list is rebuilt from the row on every update, so added and removed links show.
        /// </summary>
        public override void UpdateTree()
        {
            if (row != null && !loadingLinks)
            {
                LoadLinks();
                return;
            }
            base.UpdateTree();
        }

        private void LoadLinks()
        {
            LinkList list = new LinkList();
            if (row != null)
            {
                List<string> types = VisibleTypes;
                foreach (BaseLink link in (links ?? row.Links))
                {
                    Link l = link as Link;
                    if (types != null && (l == null || l.LinkTemplate == null || !types.Contains(l.LinkTemplate.ChildChapter.Type)))
                        continue;
                    list.Add(link);
                }
            }
            loadingLinks = true;
            try
            {
                RowSource = list;
            }
            finally
            {
                loadingLinks = false;
            }
        }

        /// <summary>
        /// The template of the selected link; with nothing selected, the last template of the
        /// row's chapter that passes VisibleLinkTemplate.
        /// </summary>
        [Browsable(false)]
        public LinkTemplate SelectedLinkTemplate
        {
            get
            {
                Link link = SelectedLink as Link;
                if (link != null) return link.LinkTemplate;
                if (row == null) return null;
                List<string> types = VisibleTypes;
                LinkTemplate result = null;
                foreach (object o in (row.Chapter as Chapter).ChapterElement.ConsistedChapters)
                {
                    LinkTemplate lt = o as LinkTemplate;
                    if (lt == null || (types != null && !types.Contains(lt.ChildChapter.Type))) continue;
                    result = lt;
                }
                return result;
            }
        }

        [Browsable(false)]
        public ChapterElement SelectedChapter
        {
            get
            {
                LinkTemplate lt = SelectedLinkTemplate;
                return lt != null ? lt.ChildChapter : null;
            }
        }

        [Browsable(false)]
        public BaseLink SelectedLink
        {
            get
            {
                object[] objs = SelectedObjects;
                return objs.Length == 1 ? objs[0] as BaseLink : null;
            }
            set
            {
                SelectedObjects = new object[] { value };
            }
        }

        [Browsable(false)]
        public LinkList SelectedLinks
        {
            get
            {
                LinkList list = new LinkList();
                foreach (object o in SelectedObjects)
                {
                    BaseLink link = o as BaseLink;
                    if (link != null) list.Add(link);
                }
                return list;
            }
            set
            {
                SelectedObjects = value.ToArray();
            }
        }

        public LinkList GetCheckedLinks()
        {
            LinkList list = new LinkList();
            foreach (object o in CheckedObjects)
            {
                BaseLink link = o as BaseLink;
                if (link != null) list.Add(link);
            }
            return list;
        }

        public void ExpandAll()
        {
            GridView view = ColumnView as GridView;
            if (view != null) view.ExpandAllGroups();
        }
    }
}
