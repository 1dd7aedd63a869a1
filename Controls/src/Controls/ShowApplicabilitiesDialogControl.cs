/*
 * Fills a three-tab dialog about the row set in RowObject, so that property must be assigned
 * before Fill is called. Fill takes two lists from ReplaceObjectHelper, builds a temporary
 * in-memory chapter for each, wraps every entry in a new row of that chapter's generated code
 * type, and hands the finished lists to GridObjects and GridLinks. The third grid shows the row's
 * applicabilities as their parent rows. The two row-tag handlers point each grid row's tag at a
 * real object's chapter rather than the temporary one.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraTreeList.Nodes;
using Calculation.Database;
using Calculation.BaseControls;
using Calculation.Controls.Filters;
using Calculation.Database.Filters;

namespace Calculation.Controls
{
    public partial class ShowApplicabilitiesDialogControl : UserControl
    {
        public ShowApplicabilitiesDialogControl()
        {
            InitializeComponent();
        }

        Row rObject;

        /// <summary>
        /// GridObjects raises this for its rows; the chapter is read through dynamic, so a row with
        /// no Object member fails only when the event fires.
        /// </summary>
        private void GridObjects_GetAllRowTagEvent(object sender, CellTagEventArgs e)
        {
            RowTag tag = e.RowTag;
            tag.Chapter = ((dynamic)e.Object).Object.Chapter;
        }

        /// <summary>
        /// Fill dereferences this without a null check, so a null value throws inside Fill once the
        /// wait form is shown.
        /// </summary>
        public Row RowObject
        {
            get
            {
                return rObject;
            }
            set
            {
                rObject = value;
            }
        }

        /// <summary>
        /// Tab captions are appended to, not replaced, so each call adds another count suffix such
        /// as " (3)".
        /// </summary>
        public void Fill()
        {
            Wait.ShowWaitForm();
            try
            {
                ReplaceObjectHelper helper = new ReplaceObjectHelper();

                DataList dlObjects = helper.GetPropertiesRowsList(RowObject);


                // Defines the columns of the Objects grid; it gets a fresh id on every call and is
                // flagged NotSave.
                ChapterElement objElem = new ChapterElement();
                objElem.ViewIndex = (int)KnownChapterViewIndexes.ObjectsAsList;
                objElem.ObjectId = Guid.NewGuid();
                objElem.SetFlag(ObjectFlags.NotSave);
                objElem.ParentChapter = Part.ActivePart.Config.AllChapters;
                objElem.Part = Part.ActivePart;
                objElem.Properties.Add(new PropertyTemplate("Type", "Тип") { Type = PropertyType.STRING });
                objElem.Properties.Add(new PropertyTemplate("Object", "Объект") { Type = PropertyType.OBJECT });
                objElem.Properties.Add(new PropertyTemplate("Properties", "Название свойства") { Type = PropertyType.STRING });
                objElem.SortName = "Type";
                objElem.Filter.VisibleFields.Add(new Prop("Type", false));
                objElem.Filter.VisibleFields.Add(new Prop("Object", false));
                objElem.Filter.VisibleFields.Add(new Prop("Properties", false));

                ObjectBaseList listObjectBase = new ObjectBaseList();
                // When no code type is found, the loop is skipped and the tab shows " (0)".
                Type tagType = DBWrapperCreator.GetCodeType(objElem);
                if (tagType != null)
                {
                    foreach (DataValue dvValue in dlObjects)
                    {
                        Row row = Activator.CreateInstance(tagType) as Row;
                        row.Part = objElem.Part;
                        row.Chapter = objElem;
                        row.InitNew();
                        // The Type column holds the caption of the listed object's chapter;
                        // because of the "as" cast, an Object that is not an ObjectBase throws
                        // here.
                        row["Type"] = (((dynamic)dvValue).Object as ObjectBase).Chapter.Caption;
                        row["Object"] = ((dynamic)dvValue).Object;
                        row["Properties"] = ((dynamic)dvValue).PropertyCaption;
                        listObjectBase.Add(row);
                    }
                }
                DataList dlLinks = helper.GetPropertiesLinksList(RowObject);

                // Same pattern as the objects chapter, but with parent and child columns for
                // links.
                ChapterElement objElem2 = new ChapterElement();
                objElem2.ViewIndex = (int)KnownChapterViewIndexes.ObjectsAsList;
                objElem2.ObjectId = Guid.NewGuid();
                objElem2.SetFlag(ObjectFlags.NotSave);
                objElem2.ParentChapter = Part.ActivePart.Config.AllChapters;
                objElem2.Part = Part.ActivePart;
                objElem2.Properties.Add(new PropertyTemplate("ParentObject", "Родительский объект") { Type = PropertyType.OBJECT });
                objElem2.Properties.Add(new PropertyTemplate("ChildObject", "Дочерний объект") { Type = PropertyType.OBJECT });
                objElem2.Properties.Add(new PropertyTemplate("Properties", "Название свойства") { Type = PropertyType.STRING });
                objElem2.SortName = "ParentObject";
                objElem2.Filter.VisibleFields.Add(new Prop("ParentObject", false));
                objElem2.Filter.VisibleFields.Add(new Prop("ChildObject", false));
                objElem2.Filter.VisibleFields.Add(new Prop("Properties", false));

                ObjectBaseList listObjectBase2 = new ObjectBaseList();
                Type tagType2 = DBWrapperCreator.GetCodeType(objElem2);
                if (tagType2 != null)
                {
                    foreach (DataValue dvValue in dlLinks)
                    {
                        Row row = Activator.CreateInstance(tagType2) as Row;
                        row.Part = objElem2.Part;
                        row.Chapter = objElem2;
                        row.InitNew();
                        // The Link itself is kept in Tag, while the columns hold its two ends.
                        row.Tag = ((dynamic)dvValue).Object as Link;
                        row["ParentObject"] = (((dynamic)dvValue).Object as Link).Row;
                        row["ChildObject"] = (((dynamic)dvValue).Object as Link).ChildRow;
                        row["Properties"] = ((dynamic)dvValue).PropertyCaption;
                        listObjectBase2.Add(row);
                    }
                }

                // The designer turns on NeedCreateGridRowSource; it is switched off before
                // RowSource is assigned so the grid shows the supplied list.
                GridObjects.NeedCreateGridRowSource = false;
                GridObjects.RowSource = listObjectBase;
                ixsafenTabPageObjects.Text += " (" + listObjectBase.Count.ToString() + ")";

                GridLinks.NeedCreateGridRowSource = false;
                GridLinks.RowSource = listObjectBase2;
                ixsafenTabPageLinks.Text += " (" + listObjectBase2.Count.ToString() + ")";

                // The count in the caption comes from the link list, while the grid shows the
                // result of ToParentList.
                LinkList al = RowObject.GetApplicabilities();

                GridAppls.NeedCreateGridRowSource = false;
                // Names the filter and leaves Caption as its only visible column before the rows
                // are bound.
                GridAppls.Grid.FilterName = "ShowApplicabilitiesDialog.GridAppls";
                BaseObjectLinkColumnFilter filter = GridAppls.Grid.Filter;
                filter.VisibleFields.Clear();
                filter.VisibleFields.Add(new Prop("Caption", false) { Width=1 });
                GridAppls.RowSource = al.ToParentList();
                ixsafenTabPageApplicabilities.Text += " (" + al.Count.ToString() + ")";
            }
            finally
            {
                // The wait form is hidden even when building a list throws.
                Wait.HideWaitForm();
            }
        }

        /// <summary>
        /// Link rows take their chapter from the ParentObject column, matching the sort column of
        /// the links chapter.
        /// </summary>
        private void GridLinks_GetAllRowTagEvent(object sender, CellTagEventArgs e)
        {
            RowTag tag = e.RowTag;
            tag.Chapter = ((dynamic)e.Object).ParentObject.Chapter;
        }
    }
}
