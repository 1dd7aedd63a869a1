/*
 * A Windows Forms dialog that lists selectable property names in a two-group tree and returns the
 * ones the user picks. Object-side entries come from the browsable .NET properties of Row,
 * Coefficient, FormBase and Document, plus each chapter's row templates. Link-side entries come
 * from Link's browsable properties and each chapter's linked templates. Setting Part or Chapter
 * calls UpdateProps, which clears both lists, refills them, sorts them and rebuilds the tree. The
 * chapter picked through the chapter box is kept in a static field so later dialogs can open on
 * the same chapter.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Calculation.BaseControls;
using Calculation.Database;
using Calculation.Database.Filters;
using Controls.Filters;

namespace Controls.Dialogs
{
    public class SelectPropertiesDialog : OKCancelDialog
    {
        /// <summary>
        /// Decides which groups are collected and shown: Object skips link properties and Link
        /// skips object properties; any other value shows both.
        /// </summary>
        private SelectType SType = SelectType.All;
        private Part part;
        /// <summary>
        /// Both lists are emptied and refilled on every UpdateProps call, so they hold only the
        /// current Part/Chapter combination.
        /// </summary>
        private List<Prop> linkProps = new List<Prop>();
        private List<Prop> objProps = new List<Prop>();
        /// <summary>
        /// Shared by every instance: it holds the last chapter chosen or cleared in tbChapter and
        /// is used when the constructor gets no chapter.
        /// </summary>
        private static BaseChapter stchapter;
        /// <summary>
        /// When null, the fields of all five types are offered; otherwise only the types obj is an
        /// instance of.
        /// </summary>
        DBObject object1 = null;

        private CustomTreeView allFields;
        private Calculation.Controls.IxsafenPanel ixsafenPanel1;
        private IxsafenLabel ixsafenLabel1;
        private DevExpress.XtraEditors.ButtonEdit tbChapter;
        private System.ComponentModel.IContainer components = null;

        public SelectPropertiesDialog(Part part, DBObject obj, List<Prop> AvailableProps, SelectType stype )
            :this( part, obj, AvailableProps, stype, null)
        {

        }

        public SelectPropertiesDialog(Part part, DBObject obj, List<Prop> AvailableProps, SelectType stype, BaseChapter chapter )
        {
            // Must run first because the Chapter setter writes tbChapter.Text and UpdateProps
            // fills allFields, and both controls are created here.
            InitializeComponent();
            SType = stype;

            ImageList images = new ImageList();
            images.ColorDepth = ColorDepth.Depth32Bit;
            images.TransparentColor = Color.Transparent;

            string prefix = "Calculation.Controls.Resources.";

          
            images.Images.Add("Link", Service.ImageHelper.LoadImage(GetType(), prefix + "linkTree.png"));
            images.Images.Add("Object", Service.ImageHelper.LoadImage(GetType(), prefix + "objectTree.png"));

            allFields.ImageList = images;
            object1 = obj;
            // UpdateProps returns at once here because part is still null; object1 is already set
            // so the Part assignment below builds the tree with the right type filter.
            Chapter = chapter;
            if (chapter == null ) Chapter = stchapter;
            Part = part;
		}

       
        /// <summary>
        /// Group header nodes carry no Tag, so only leaf nodes holding a Prop end up in the result;
        /// with nothing selected the list is empty.
        /// </summary>
        public List<Prop> Selected
        {
            get
            {
                List<Prop> list = new List<Prop>();

                foreach (IxsafenTreeNode node in allFields.Selection)
                {
                    if (node.Tag is Prop)
                        list.Add(node.Tag as Prop);
                }
                return list;
            }
        }
        public Part Part
        {
            get
            {
                return part;
            }
            set
            {
                // Assigning Part rebuilds both lists and the tree, even when the same Part is
                // assigned again.
                part = value;
                UpdateProps();
            }
        }

        bool systemDialog = false;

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

        /// <summary>
        /// Walks the chapter tree depth-first and collects template properties only from
        /// ChapterElement nodes that pass the filter below.
        /// </summary>
        void GetProps(BaseChapter chap)
        {
            // With no chapter selected every ChapterElement contributes; with one selected only
            // that exact node does, not its children, because they fail the equality test while
            // the walk still descends into them.
            if (chap is ChapterElement && ( Chapter == null || chap == Chapter))
            {
                if (SType != SelectType.Object)
                {
                    foreach (LinkTemplate lt in (chap as ChapterElement).ConsistedChapters)
                    {
                        foreach (PropertyTemplate pt in lt.Properties)
                        {
                            Prop lp = new Prop(pt.Name, pt.Caption, true);
                            // Duplicates are skipped through Prop.Contains, so a template property
                            // shared by several chapters is listed once.
                            if (!lp.Contains(linkProps))
                                linkProps.Add(lp);
                        }
                    }
                }
                if (SType != SelectType.Link)
                {
                    foreach (PropertyTemplate pt in (chap as ChapterElement).RowTemplate.Properties)
                    {
                        Prop p = new Prop(pt.Name, pt.Caption, false);
                        if (!p.Contains(objProps))
                            objProps.Add(p);
                    }
                }
            }
            // Recursion happens whether or not this node contributed, so a selected chapter deep
            // in the tree is still reached from the root.
            foreach (BaseChapter bc in chap.Chapters)
            {
                GetProps(bc);
            }
        }

        BaseChapter chapter = null;

        public BaseChapter Chapter
        {
            get
            {
                return chapter;
            }
            set
            {
                chapter = value;
                if (chapter == null)
                    tbChapter.Text = "";
                else
                    tbChapter.Text = chapter.Caption;
                // Clearing the chapter to null widens the lists to every chapter in the
                // configuration.
                UpdateProps();
            }
        }

        void UpdateProps()
        {
            // No Part means no configuration to read; the existing tree is left unchanged.
            if (Part == null)
                return;
            linkProps.Clear();
            objProps.Clear();

            System.ComponentModel.PropertyDescriptorCollection props = null;
            if (object1 == null || object1 is Row)
            {
                // Row's properties go in without a Contains check because objProps was just
                // cleared; the later types check so a name already listed is skipped.
                props = System.ComponentModel.TypeDescriptor.GetProperties(typeof(Row));
                foreach (System.ComponentModel.PropertyDescriptor p in props)
                {
                    if (p.IsBrowsable)
                    {
                        Prop sp = new Prop(p.Name, p.DisplayName, false);
                        sp.Field = true;
                        objProps.Add(sp);
                    }
                }
            }
            if (object1 == null || object1 is Coefficient)
            {
                props = System.ComponentModel.TypeDescriptor.GetProperties(typeof(Coefficient));
                foreach (System.ComponentModel.PropertyDescriptor p in props)
                {
                    if (p.IsBrowsable)
                    {
                        Prop sp = new Prop(p.Name, p.DisplayName, false);
                        sp.Field = true;
                        if (!sp.Contains(objProps))
                            objProps.Add(sp);
                    }
                }
            }
            if (object1 == null || object1 is FormBase)
            {
                props = System.ComponentModel.TypeDescriptor.GetProperties(typeof(FormBase));
                foreach (System.ComponentModel.PropertyDescriptor p in props)
                {
                    if (p.IsBrowsable)
                    {
                        Prop sp = new Prop(p.Name, p.DisplayName, false);
                        sp.Field = true;
                        if (!sp.Contains(objProps))
                            objProps.Add(sp);
                    }
                }
            }
            if (object1 == null || object1 is Document)
            {
                props = System.ComponentModel.TypeDescriptor.GetProperties(typeof(Document));
                foreach (System.ComponentModel.PropertyDescriptor p in props)
                {
                    if (p.IsBrowsable)
                    {
                        Prop sp = new Prop(p.Name, p.DisplayName, false);
                        sp.Field = true;
                        if (!sp.Contains(objProps))
                            objProps.Add(sp);
                    }
                }
            }
            // Link's browsable properties are marked as link properties and go to linkProps, which
            // is still empty at this point.
            if (object1 == null || object1 is Link)
            {
                props = System.ComponentModel.TypeDescriptor.GetProperties(typeof(Link));
                foreach (System.ComponentModel.PropertyDescriptor p in props)
                {
                    if (p.IsBrowsable)
                    {
                        Prop sp = new Prop(p.Name, p.DisplayName, true);
                        sp.Field = true;
                        linkProps.Add(sp);
                    }
                }
            }

            // This call and the full walk below overlap: with Chapter set, the walk from
            // AllChapters reaches the same node again, and the Contains checks keep its entries
            // from doubling.
            if (Chapter != null)
            {
                GetProps(Chapter);
            }
            GetProps(Part.Config.AllChapters);

            // Ordering comes from Prop's own comparison, so the tree order follows whatever Prop
            // compares on.
            linkProps.Sort();
            objProps.Sort();

            allFields.Nodes.Clear();

            // Nodes are rebuilt from scratch, so any selection made before a Part or Chapter
            // change is lost.
            if (SType != SelectType.Link)
            {
                IxsafenTreeNode objNode = new IxsafenTreeNode("Свойства объекта", "Object");
                allFields.Nodes.Add(objNode);
                foreach (Prop sp in objProps)
                {
                    // Each leaf shows the caption followed by the internal name, e.g. caption
                    // "Price" and name "Cost" display as "Price(Cost)".
                    string disp = string.Format("{0}({1})", sp.Caption, sp.Name);
                    IxsafenTreeNode node = new IxsafenTreeNode(disp, "Object");
                    node.Tag = sp;
                    objNode.Nodes.Add(node);
                }
            }

            if (SType != SelectType.Object)
            {
                IxsafenTreeNode linkNode = new IxsafenTreeNode("Свойства связи", "Link");
                allFields.Nodes.Add(linkNode);
                foreach (Prop sp in linkProps)
                {
                    string disp = string.Format("{0}({1})", sp.Caption, sp.Name);
                    IxsafenTreeNode node = new IxsafenTreeNode(disp, "Link");
                    node.Tag = sp;
                    linkNode.Nodes.Add(node);
                }
            }

            allFields.ExpandAll();
        }

        /// <summary>
        /// Accepts the dialog on any double-click, including one on a group header; Selected then
        /// only returns Props from the selected leaves.
        /// </summary>
        private void allFields_DoubleClick(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }
        private void bRemove_Click(object sender, EventArgs e)
        {
        }

        private void bSelectChapter_Click(object sender, EventArgs e)
        {
        }

        private void tbChapter_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
        {
            // Button 0 is the plain editor button added first in InitializeComponent; button 1 is
            // the predefined Delete button, so their order there must match these checks.
            if (e.Button == tbChapter.Properties.Buttons[0])
            {
                BaseChapterList chaps = Part.Config.AllChapters.Chapters;
                using (Calculation.Controls.Dialogs.ChapterSelectorDlg dlg = new Calculation.Controls.Dialogs.ChapterSelectorDlg(chaps, part.Config, SystemDialog))
                {
                    if (dlg.ShowDialog() == DialogResult.OK)
                    {
                        Chapter = dlg.ConfigTree.SelectedChapter;
                        // Stored in the static field so the next dialog opened without a chapter
                        // starts with this one.
                        stchapter = Chapter;
                    }
                }
            }
            if (e.Button == tbChapter.Properties.Buttons[1])
            {
                Chapter = null;
                // Clearing is remembered too, so later dialogs open with no chapter filter.
                stchapter = Chapter;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// panel1 and okCancelBar are inherited from OKCancelDialog; this method places the tree
        /// above a bottom strip holding the chapter label and chapter box.
        /// </summary>
        private void InitializeComponent()
        {
            allFields = new CustomTreeView();
            ixsafenPanel1 = new Calculation.Controls.IxsafenPanel();
            tbChapter = new DevExpress.XtraEditors.ButtonEdit();
            ixsafenLabel1 = new IxsafenLabel();
            ((System.ComponentModel.ISupportInitialize)panel1).BeginInit();
            panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)ixsafenPanel1).BeginInit();
            ixsafenPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)tbChapter.Properties).BeginInit();
            SuspendLayout();
            // 
            // panel1
            // 
            panel1.Controls.Add(allFields);
            panel1.Controls.Add(ixsafenPanel1);
            panel1.Size = new Size(492, 384);
            // 
            // okCancelBar
            // 
            okCancelBar.Location = new Point(0, 384);
            okCancelBar.Size = new Size(492, 49);
            // 
            // allFields
            // 
            allFields.AutoScroll = true;
            allFields.Dock = DockStyle.Fill;
            allFields.EnableDragDrop = true;
            allFields.HotTracking = true;
            allFields.ImageIndex = 0;
            allFields.ImageKey = "";
            allFields.Indent = 19;
            allFields.LineColor = Color.Black;
            allFields.Location = new Point(0, 0);
            allFields.MultiSelect = true;
            allFields.Name = "allFields";
            allFields.ShowCheckBoxes = false;
            allFields.ShowLines = true;
            allFields.ShowNodeToolTips = true;
            allFields.ShowPlusMinus = true;
            allFields.Size = new Size(492, 336);
            allFields.TabIndex = 6;
            allFields.DoubleClick += new EventHandler(allFields_DoubleClick);
            // 
            // ixsafenPanel1
            // 
            ixsafenPanel1.Controls.Add(tbChapter);
            ixsafenPanel1.Controls.Add(ixsafenLabel1);
            ixsafenPanel1.Dock = DockStyle.Bottom;
            ixsafenPanel1.Location = new Point(0, 336);
            ixsafenPanel1.Name = "ixsafenPanel1";
            ixsafenPanel1.Size = new Size(492, 48);
            ixsafenPanel1.TabIndex = 7;
            // 
            // tbChapter
            // 
            tbChapter.Location = new Point(45, 9);
            tbChapter.Name = "tbChapter";
            tbChapter.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton(),
                new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Delete)});
            tbChapter.Size = new Size(239, 20);
            tbChapter.TabIndex = 18;
            tbChapter.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(tbChapter_ButtonClick);
            // 
            // ixsafenLabel1
            // 
            ixsafenLabel1.Location = new Point(3, 12);
            ixsafenLabel1.Name = "ixsafenLabel1";
            ixsafenLabel1.Size = new Size(36, 13);
            ixsafenLabel1.TabIndex = 1;
            ixsafenLabel1.Text = "Раздел";
            // 
            // SelectPropertiesDialog
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            ClientSize = new Size(492, 433);
            MinimumSize = new Size(500, 459);
            Name = "SelectPropertiesDialog";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Выбор свойств";
            ((System.ComponentModel.ISupportInitialize)panel1).EndInit();
            panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)ixsafenPanel1).EndInit();
            ixsafenPanel1.ResumeLayout(false);
            ixsafenPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)tbChapter.Properties).EndInit();
            ResumeLayout(false);
        }

    }
}
