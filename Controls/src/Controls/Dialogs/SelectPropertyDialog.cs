/*
 * A Windows Forms dialog for picking one property, plus the SelectedProperty value type it
 * returns. The dialog lists the saveable row-template properties of a single chapter under one
 * group and Row's browsable .NET properties, minus any named in InvisibleFields, under another.
 * The lists and tree are built when the form loads and again on each GetProperty call, not when
 * Part is set. SelectedProperty round-trips through a short "Name.F" / "Name.P" string and can
 * find its matching PropertyTemplate in a Part's chapter tree.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Calculation.BaseControls;
using Calculation.Database;

namespace Controls.Dialogs
{
    public class SelectPropertyDialog : OKCancelDialog
    {
        /// <summary>
        /// Names placed here before the form loads, or before GetProperty is called, are left out
        /// of the field group.
        /// </summary>
        public List<string> InvisibleFields = new List<string>();
        private Part part;
        private List<SelectedProperty> fielsProps = new List<SelectedProperty>();
        private List<SelectedProperty> objProps = new List<SelectedProperty>();
        /// <summary>
        /// Only this one chapter is read; its child chapters are not visited.
        /// </summary>
        private ChapterElement chap = null;

        private CustomTreeView allFields;
        private System.ComponentModel.IContainer components = null;

        public SelectPropertyDialog(Part part, ChapterElement chapter)
        {
            InitializeComponent();

            ImageList images = new ImageList();
            images.ColorDepth = ColorDepth.Depth32Bit;
            images.TransparentColor = Color.Transparent;

            string prefix = "Calculation.Controls.Resources.";

            images.Images.Add("Link", Service.ImageHelper.LoadImage(GetType(), prefix + "linkTree.png"));
            images.Images.Add("Object", Service.ImageHelper.LoadImage(GetType(), prefix + "objectTree.png"));

            allFields.ImageList = images;

            chap = chapter;
            Part = part;

        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The tree is first built here, so InvisibleFields and Part set after construction but
            // before showing still take effect.
            UpdateProps();
        }

        public Part Part
        {
            get
            {
                return part;
            }
            set
            {
                // Unlike the multi-select dialog, assigning Part does not rebuild anything.
                part = value;
            }
        }

        /// <summary>
        /// Skips templates whose Saveble flag is false and adds the rest as non-field properties,
        /// ignoring names already collected with the same Field value.
        /// </summary>
        void GetProps(BaseChapter chap)
        {
            if (chap == null)
                return;
            if (chap is ChapterElement)
            {
                foreach (PropertyTemplate pt in (chap as ChapterElement).RowTemplate.Properties)
                {
                    if (!pt.Saveble)
                        continue;
                    SelectedProperty p = new SelectedProperty(pt.Name, pt.Caption, false);
                    if (!p.Contains(objProps))
                        objProps.Add(p);
                }
            }
        }

        /// <summary>
        /// Rebuilds both lists (and the tree) before searching, so it works without the form ever
        /// being shown. Chapter properties are searched first, so a name present in both groups
        /// resolves to the chapter property; unknown names give null.
        /// </summary>
        public SelectedProperty GetProperty(string name)
        {
            UpdateProps();
            foreach (SelectedProperty sp in objProps)
            {
                if (sp.Name == name)
                    return sp;
            }
            foreach (SelectedProperty sp in fielsProps)
            {
                if (sp.Name == name)
                    return sp;
            }
            return null;
        }

        void UpdateProps()
        {
            fielsProps.Clear();
            objProps.Clear();

            System.ComponentModel.PropertyDescriptorCollection props = System.ComponentModel.TypeDescriptor.GetProperties(typeof(Row));
            foreach (System.ComponentModel.PropertyDescriptor p in props)
            {
                if (p.IsBrowsable && !InvisibleFields.Contains(p.Name))
                {
                    SelectedProperty sp = new SelectedProperty(p.Name, p.DisplayName, true);
                    fielsProps.Add(sp);
                }
            }

            
            GetProps(chap);
           
            fielsProps.Sort();
            objProps.Sort();

            allFields.Nodes.Clear();

            IxsafenTreeNode objNode = null;

            // Without a chapter the object-property group is omitted and only the field group
            // appears.
            if (chap != null)
            {
                objNode = new IxsafenTreeNode("Свойства объекта", "Object");
                allFields.Nodes.Add(objNode);
                foreach (SelectedProperty sp in objProps)
                {
                    IxsafenTreeNode node = new IxsafenTreeNode(sp.Caption, "Object");
                    node.Tag = sp;
                    objNode.Nodes.Add(node);
                }
            }
            
            objNode = new IxsafenTreeNode("Поля объекта", "Link");
            allFields.Nodes.Add(objNode);
            foreach (SelectedProperty sp in fielsProps)
            {
                IxsafenTreeNode node = new IxsafenTreeNode(sp.Caption, "Link");
                node.Tag = sp;
                objNode.Nodes.Add(node);
            }

            allFields.ExpandAll();
        }

        public SelectedProperty Selected
        {
            get
            {
                // Header nodes have no Tag, so selecting one yields null through the as cast.
                if (allFields.SelectedNode != null)
                    return allFields.SelectedNode.Tag as SelectedProperty;
                return null;
            }
        }

        private void allFields_DoubleClick(object sender, EventArgs e)
        {
            // Double-clicking a header does nothing; only a leaf with a property closes the dialog
            // with OK.
            if (Selected != null)
            {
                DialogResult = DialogResult.OK;
                Close();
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

        private void InitializeComponent()
        {
            allFields = new CustomTreeView();
            ((System.ComponentModel.ISupportInitialize)panel1).BeginInit();
            panel1.SuspendLayout();
            SuspendLayout();
            // 
            // panel1
            // 
            panel1.Controls.Add(allFields);
            panel1.Size = new Size(292, 384);
            // 
            // okCancelBar
            // 
            okCancelBar.Location = new Point(0, 384);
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
            allFields.Size = new Size(292, 384);
            allFields.TabIndex = 6;
            allFields.DoubleClick += new EventHandler(allFields_DoubleClick);
            // 
            // SelectPropertyDialog
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            ClientSize = new Size(292, 433);
            MinimumSize = new Size(300, 459);
            Name = "SelectPropertyDialog";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Выбор свойства";
            ((System.ComponentModel.ISupportInitialize)panel1).EndInit();
            panel1.ResumeLayout(false);
            ResumeLayout(false);
        }
    }


    public class SelectedProperty : IComparable
    {
        public string Name;
        public string Caption;
        public bool Field;

        /// <summary>
        /// Matches on both Name and Field, so a field and a template property with the same name
        /// can both be in one list.
        /// </summary>
        public bool Contains(List<SelectedProperty> list)
        {
            foreach (SelectedProperty sp in list)
            {
                if (sp.Name == Name && sp.Field == Field)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Unlike Contains, this matches on Name alone and returns the first such position, or -1.
        /// </summary>
        public int IndexOf(List<SelectedProperty> list)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].Name == Name)
                    return i;
            }
            return -1;
        }

        public SelectedProperty(string name, bool field)
        {
            Name = name;
            Field = field;
            Caption = "";
        }

        public SelectedProperty(string name, string caption, bool field)
        {
            Name = name;
            Field = field;
            Caption = caption;
        }
        /// <summary>
        /// Encodes as name, a dot, then F for a field or P otherwise, e.g. Name "Cost" with Field
        /// true gives "Cost.F".
        /// </summary>
        public override string ToString()
        {
            string type = "P";
            if (Field)
                type = "F";
            return string.Format("{0}.{1}", Name, type);
        }

        public PropertyTemplate GetPropertyTemplate(Part part)
        {
            return GetPropertyTemplate(part.Config.AllChapters);
        }

        /// <summary>
        /// Depth-first search for the first row-template property with this Name; for a field it
        /// walks the tree but never matches, so the result is always null.
        /// </summary>
        PropertyTemplate GetPropertyTemplate(BaseChapter chap)
        {
            if (chap is ChapterElement)
            {
                if (!Field)
                {
                    foreach (PropertyTemplate pt in (chap as ChapterElement).RowTemplate.Properties)
                    {
                        if (pt.Name == Name)
                            return pt;
                    }
                }
            }
            foreach (BaseChapter bc in chap.Chapters)
            {
                PropertyTemplate pt = GetPropertyTemplate(bc);
                if (pt != null)
                    return pt;
            }

            return null;
        }

        /// <summary>
        /// Reverses ToString: "Cost.F" gives Name "Cost" with Field true, anything else after the
        /// dot gives Field false. Caption comes back empty, and a string with no dot makes strs[1]
        /// throw IndexOutOfRangeException.
        /// </summary>
        public static SelectedProperty FromString(string str)
        {
            string[] strs = str.Split('.');
            bool f = false;
            if (strs[1] == "F")
                f = true;
            return new SelectedProperty(strs[0], f);
        }

        int IComparable.CompareTo(object obj)
        {
            // Sorting is by Caption only, using the culture-aware string comparison, so entries
            // with equal captions have no defined relative order.
            return Caption.CompareTo((obj as SelectedProperty).Caption);
        }
    }

}
