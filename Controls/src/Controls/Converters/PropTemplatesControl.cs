/*
 * A list-and-detail editor for a PropertyTemplateList: the left list box mirrors List, and
 * whatever is selected there is handed to propTemplateControl1 on the right for editing. SetObject
 * must run first, because RefreshItems and the button handlers dereference List. Add, remove and
 * paste change List, raise IChangeableList.OnChanged when the list supports it, then rebuild the
 * list box and reselect. Registered commands cover clipboard copy and paste, editing a single
 * template's override flags, and promoting a parentless template into Config's default properties.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using DevExpress.XtraEditors;
using DevExpress.XtraBars;
using System.Collections.Generic;
using Calculation.BaseControls;
using Calculation.Database;
using Calculation.Controls.Dialogs;
using Service;
using Calculation.Interfaces;
using System.Linq;

namespace Calculation.Controls.Converters
{
    public class PropTemplatesControl : IxsafenUserControl
    {
        /// <summary>
        /// Конфиг для перегрузки
        /// </summary>
        Config Config;

        /// <summary>
        /// Setting SelectedIndex to 0 raises SelectedIndexChanged, which loads the first template
        /// into the editor; an empty list leaves the editor without properties.
        /// </summary>
        public void SetObject(PropertyTemplateList list, Type type, Calculation.Database.Config cfg)
        {
            List = list;
            Config = cfg;
            ItemType = type;
            RefreshItems();
            if (lbItems.Items.Count > 0)
                lbItems.SelectedIndex = 0;

            propTemplateControl1.Changed += new EventHandler(propTemplateControl_Changed);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
        }

        /// <summary>
        /// Repaints the list box so that captions edited in the detail control show at once.
        /// </summary>
        private void propTemplateControl_Changed(object sender, EventArgs e)
        {
            lbItems.Refresh();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
        }

        protected IxsafenButton bRemove;
        protected IxsafenButton bAdd;
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private ListBoxControl lbItems;
        private PropTemplateControl propTemplateControl1;
        protected PopupMenu popupMenu1;
        private BarButtonItem bCopy;
        private BarButtonItem bPaste;

        public PropTemplatesControl()
        {
            InitializeComponent();

            // These command names are the keys matched in Status and Execute; any other name falls
            // through to the base class.
            AddCommand("CopyProperty", "Копировать", null, false, true, false, null);
            AddCommand("PasteProperty", "Вставить", null, false, true, false, null);
            AddCommand("ToDefault", "Добавить в стандартные", null, false, true, false, null);
            AddCommand("Overrides", "Перегруженные поля", null, false, true, false, null);
            
        }
        /// <summary>
        /// Each handled command returns true; Overrides is shown and enabled only when exactly one
        /// template is selected, e.g. two selected hides it.
        /// </summary>
        public override bool Status(Command sender)
        {
            switch (sender.CommandName)
            {
                case "CopyProperty":
                    sender.Visible = true;
                    sender.Enabled = true;
                    return true;
                case "PasteProperty":
                    sender.Visible = true;
                    sender.Enabled = true;
                    return true;
                case "ToDefault":
                    sender.Visible = true;
                    sender.Enabled = true;
                    return true;
                case "Overrides":
                    sender.Visible = SelectedProperties!=null && SelectedProperties.Count == 1;
                    sender.Enabled = SelectedProperties != null && SelectedProperties.Count == 1;
                    return true;
            }
            return base.Status(sender);
        }
        public override bool Execute(Command sender)
        {
            switch (sender.CommandName)
            {
                case "Overrides":
                    if (SelectedProperties.Count == 1)
                    {
                        // The edited flags are written back to the template, then SetSelected
                        // rebuilds the editor's list so it shows the new flags.
                        var prop = SelectedProperties[0];
                        FlagsEditor editor = new FlagsEditor();
                        PropertyTemplateOverrides overs = prop.Overrides;
                        var bb = editor.EditValue<PropertyTemplateOverrides>(overs);
                        prop.Overrides = bb;
                        
                        SetSelected();
                    }
                    return true;
                case "CopyProperty":
                    ClipboardHelper.SetToClipboard(SelectedProperties);
                    return true;
                case "PasteProperty":
                    // Outside the system database, each pasted template is flagged IsOverriding.
                    // OnChanged fires once per added item, so pasting three templates raises it
                    // three times and leaves the third one selected.
                    var result = ClipboardHelper.GetObject(typeof(PropertyTemplateList)) as PropertyTemplateList;
                    if (result != null)
                    {
                        object obj = null;
                        foreach (PropertyTemplate ptRes in result)
                        {
                            if (!IsSystemDatabase)
                                ptRes.Overrides |= PropertyTemplateOverrides.IsOverriding;
                            List.Add(ptRes);
                            if (List is IChangeableList)
                                (List as IChangeableList).OnChanged();
                            obj = ptRes;
                        }
                       
                        RefreshItems();
                        lbItems.SelectedItem = obj;
                    }
                    return true;
                case "ToDefault":
                    PropertyTemplate pt = lbItems.SelectedItem as PropertyTemplate;
                    if (pt == null || Config == null)
                        return true;
                    // A default with the same Name blocks promotion. Config and the selected item
                    // are known to be set here.
                    if (Config.AllChapters.DefaultProps.Find(x => x.Name == pt.Name) == null)
                    {
                        // Only a template with no parent name (empty, or null) is promoted. It is
                        // deep-copied by a serialization round trip into a fresh PropertyTemplate,
                        // the copy goes into the defaults, and the original is attached to the
                        // copy as its parent.
                        if (pt.ParentName == string.Empty || (pt.ParentName == null && Config != null))
                        {
                            SerializationWriter writer = SerializationWriter.GetWriter(101);
                            writer.WriteRemotableObject(pt);
                            // Rewinding is needed because, after writing, the stream sits at its
                            // end and the reader would find nothing to read.
                            writer.BaseStream.Position = 0;
                            SerializationReader reader = SerializationReader.GetReader(writer.BaseStream);
                            PropertyTemplate res = new PropertyTemplate();
                            reader.ReadObject(res);
                            Config.AllChapters.DefaultProps.Add(res);
                            pt.AssignParent(res, true);
                        }
                    }
                    else
                        IxsafenMessage.ShowError("Свойство с таким именем уже существует");
                    return true;
                default:
                    return base.Execute(sender);
            }
            
            
        }
        public PropertyTemplateList List
        {
            get { return list; }
            set { list = value; }
        }
    
        public Type ItemType
        {
            get { return itemtype; }
            set { itemtype = value; }
        }
        
        /// <summary>
        /// Rebuilds the whole list box from List, which drops the current selection, so callers
        /// reselect afterwards.
        /// </summary>
        private void RefreshItems()
        {
            lbItems.Items.Clear();
            for (int i = 0; i < List.Count; i++)
            {
                lbItems.Items.Add(List[i]);
            }
        }

        private void lbItems_SelectedIndexChanged(object sender, EventArgs e)
        {
            SetSelected();
        }
        /// <summary>
        /// A new list is built on every selection change; an empty selection hands the editor an
        /// empty list.
        /// </summary>
        private void SetSelected()
        {
            PropertyTemplateList lst = new PropertyTemplateList();
            foreach (var item in lbItems.SelectedItems)
            {
                lst.Add(item as PropertyTemplate);
            }

            propTemplateControl1.Properties = lst;
        }
        private Calculation.Database.PropertyTemplateList list;
        private Type itemtype;
        /// <summary>
        /// True when the global option is set or the list's chapter is virtual; a null List or
        /// chapter counts as false. While this is false, added and pasted templates get the
        /// IsOverriding flag.
        /// </summary>
        private bool IsSystemDatabase
        {
            get
            {
                return ApplicationOptions.IsSystemDatabase || 
                    (List != null && List.Chapter != null && List.Chapter.IsVirtual);
            }
        }
        private void bAdd_Click(object sender, EventArgs e)
        {
            var newItem = AddItem();
            if (!IsSystemDatabase)
            {
                (newItem as PropertyTemplate).Overrides |= PropertyTemplateOverrides.IsOverriding;
            }
            RefreshItems();
            lbItems.SelectedItem = newItem;
        }

        /// <summary>
        /// Creates ItemType through its parameterless constructor; it is virtual so derived
        /// controls can build items another way.
        /// </summary>
        protected virtual object AddItem()
        {
            object newItem = Activator.CreateInstance(ItemType);
            List.Add(newItem as PropertyTemplate);
            if (List is IChangeableList)
                (List as IChangeableList).OnChanged();

            return newItem;
        }

        private void bRemove_Click(object sender, EventArgs e)
        {
            if (lbItems.SelectedItems.Count > 0)
            {
                // Removal works on List, not on the list box, so this live selection collection
                // stays intact during the loop. The first selected index is captured before
                // anything is removed.
                var selected = lbItems.SelectedItems;
                int selectedIndex = lbItems.Items.IndexOf(lbItems.SelectedItems[0]);
                foreach (object obj in selected)
                {
                    List.Remove(obj as PropertyTemplate);
                }
                if (List is IChangeableList)
                    (List as IChangeableList).OnChanged();

                RefreshItems();
                // The new selection lands one row above the first removed item, clamped to the
                // list. For A,B,C,D with C removed, index 2 becomes 1, so B is selected; removing
                // every item clamps to -1 and clears the selection.
                selectedIndex--;
                if (selectedIndex < 0)
                {
                    selectedIndex = 0;
                }
                if (selectedIndex > lbItems.Items.Count - 1)
                {
                    selectedIndex = lbItems.Items.Count - 1;
                }
                if (selectedIndex >= 0)
                {
                    lbItems.SelectedItem = lbItems.Items[selectedIndex];
                }
                else
                {
                    lbItems.SelectedItem = null;
                }
            }
        }

        private void PropertyGrid_SelectedGridItemChanged(object sender, System.Windows.Forms.SelectedGridItemChangedEventArgs e)
        {
            lbItems.Refresh();
        }

        private void propTemplateCommonControl_Changed(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Runs the same promotion as the inner branch of the ToDefault command.
        /// </summary>
        private void alnezaContextMenuItem1_Click(object sender, EventArgs e)
        {
            PropertyTemplate pt = lbItems.SelectedItem as PropertyTemplate;
            if (pt.ParentName == string.Empty || (pt.ParentName == null && Config != null))
            {
                SerializationWriter writer = SerializationWriter.GetWriter(101);
                writer.WriteRemotableObject(pt);
                writer.BaseStream.Position = 0;
                SerializationReader reader = SerializationReader.GetReader(writer.BaseStream);
                PropertyTemplate res = new PropertyTemplate();
                reader.ReadObject(res);
                Config.AllChapters.DefaultProps.Add(res);
                pt.AssignParent(res, true);
            }
        }
        /// <summary>
        /// Builds a fresh list on every access, so Status creates two of them when it evaluates
        /// Overrides.
        /// </summary>
        PropertyTemplateList SelectedProperties
        {
            get
            {
                PropertyTemplateList retVal = new PropertyTemplateList();
                foreach (PropertyTemplate item in lbItems.SelectedItems)
                {
                    retVal.Add(item);
                }
                return retVal;
            }
        }
        private void mPaste_Click(object sender, EventArgs e)
        {

        }

        private void mCopy_Click(object sender, EventArgs e)
        {
            ClipboardHelper.SetToClipboard(SelectedProperties);
        }

        private void barManager1_ItemClick(object sender, ItemClickEventArgs e)
        {

        }

        /// <summary>
        /// Runs the same promotion as the inner branch of the ToDefault command.
        /// </summary>
        private void bDefault_ItemClick(object sender, ItemClickEventArgs e)
        {
            PropertyTemplate pt = lbItems.SelectedItem as PropertyTemplate;
            if (pt.ParentName == string.Empty || (pt.ParentName == null && Config != null))
            {
                SerializationWriter writer = SerializationWriter.GetWriter(101);
                writer.WriteRemotableObject(pt);
                writer.BaseStream.Position = 0;
                SerializationReader reader = SerializationReader.GetReader(writer.BaseStream);
                PropertyTemplate res = new PropertyTemplate();
                reader.ReadObject(res);
                Config.AllChapters.DefaultProps.Add(res);
                pt.AssignParent(res, true);
            }
        }

        private void bCopy_ItemClick(object sender, ItemClickEventArgs e)
        {
            ClipboardHelper.SetToClipboard(SelectedProperties);
        }

        /// <summary>
        /// Pastes like the PasteProperty command but leaves each template's Overrides flags as they
        /// are.
        /// </summary>
        private void bPaste_ItemClick(object sender, ItemClickEventArgs e)
        {
            var result = ClipboardHelper.GetObject(typeof(PropertyTemplateList)) as PropertyTemplateList;
            if (result != null)
            {
                object obj = null;
                foreach (PropertyTemplate ptRes in result)
                {
                    List.Add(ptRes);
                    if (List is IChangeableList)
                        (List as IChangeableList).OnChanged();
                    obj = ptRes;
                }
                RefreshItems();
                lbItems.SelectedItem = obj;
            }
        }

        private void lbItems_MouseDown(object sender, MouseEventArgs e)
        {
        }

        private void bUp_Click(object sender, EventArgs e)
        {
            List<PropertyTemplate> selected = new List<PropertyTemplate>();
            foreach (PropertyTemplate pt in lbItems.SelectedItems)
            {
                selected.Insert(0, pt);
            }
            if (selected.Count == 0) return;
            // The negated comparison sorts by descending position, so Last() is the topmost
            // selected item, and newPos is the slot just above it. If that item is already first,
            // nothing moves.
            selected.Sort((x, y) => -List.IndexOf(x).CompareTo(List.IndexOf(y)));
            int newPos = List.IndexOf(selected.Last()) - 1;
            if (newPos < 0) return;
            // Items are moved bottom-up into the same slot, so each one lands above the one before
            // and their order is kept. For A,B,C,D with C,D selected, newPos is 1: D gives
            // A,D,B,C, then C gives A,C,D,B. A gapped selection is gathered into one block.
            foreach (PropertyTemplate item in selected)
            {
                list.Remove(item);
                list.Insert(newPos, item);
            }

            RefreshItems();

            // RefreshItems cleared the selection, so the moved items are selected again at their
            // new positions.
            lbItems.UnSelectAll();
            foreach (PropertyTemplate selItem in selected)
            {
                lbItems.SetSelected(list.IndexOf(selItem), true);
            }
        }

        /// <summary>
        /// Sorts List in place by Caption; the selection is not restored after the rebuild.
        /// </summary>
        private void bSort_Click(object sender, EventArgs e)
        {
            List.Sort((x, y) => x.Caption.CompareTo(y.Caption));
            RefreshItems();
        }


        private void bDown_Click(object sender, EventArgs e)
        {
            List<PropertyTemplate> selected = new List<PropertyTemplate>();
            foreach (PropertyTemplate pt in lbItems.SelectedItems)
            {
                selected.Insert(0, pt);
            }
            if (selected.Count == 0) return;
            // Sorted by ascending position, so Last() is the lowest selected item and newPos is
            // the slot just below it. If that item is already last, nothing moves.
            selected.Sort((x, y) => List.IndexOf(x).CompareTo(List.IndexOf(y)));
            int newPos = List.IndexOf(selected.Last()) + 1;
            if (newPos > list.Count - 1) return;
            for (int i = 0; i < selected.Count; i++)
            {
                list.Remove(selected[i]);
                list.Insert(newPos, selected[i]);

                // newPos follows the item just placed, so the next one lands after it. For A,B,C,D
                // with A,B selected, newPos is 2: A gives B,C,A,D, then B gives C,A,B,D.
                newPos = List.IndexOf(selected[i]);
            }

            RefreshItems();

            lbItems.UnSelectAll();
            foreach (PropertyTemplate selItem in selected)
            {
                lbItems.SetSelected(list.IndexOf(selItem), true);
            }
        }
        protected IxsafenButton bSort;
        protected IxsafenButton bDown;
        protected IxsafenButton bUp;
        /// <summary>
        /// Disposes the designer's component container, which holds popupMenu1, before the base
        /// class's own cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PropTemplatesControl));
            this.bAdd = new Calculation.BaseControls.IxsafenButton();
            this.bRemove = new Calculation.BaseControls.IxsafenButton();
            this.lbItems = new DevExpress.XtraEditors.ListBoxControl();
            this.propTemplateControl1 = new Calculation.Controls.Converters.PropTemplateControl();
            this.popupMenu1 = new DevExpress.XtraBars.PopupMenu(this.components);
            this.bCopy = new DevExpress.XtraBars.BarButtonItem();
            this.bPaste = new DevExpress.XtraBars.BarButtonItem();
            this.bUp = new Calculation.BaseControls.IxsafenButton();
            this.bDown = new Calculation.BaseControls.IxsafenButton();
            this.bSort = new Calculation.BaseControls.IxsafenButton();
            ((System.ComponentModel.ISupportInitialize)(this.panel1)).BeginInit();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.contextMenu)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lbItems)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenu1)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.bSort);
            this.panel1.Controls.Add(this.bDown);
            this.panel1.Controls.Add(this.bUp);
            this.panel1.Controls.Add(this.propTemplateControl1);
            this.panel1.Controls.Add(this.lbItems);
            this.panel1.Controls.Add(this.bRemove);
            this.panel1.Controls.Add(this.bAdd);
            this.panel1.Location = new System.Drawing.Point(0, 29);
            this.panel1.Size = new System.Drawing.Size(948, 585);
            // 
            // bAdd
            // 
            this.bAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.bAdd.Image = ((System.Drawing.Image)(resources.GetObject("bAdd.Image")));
            this.bAdd.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
            this.bAdd.Location = new System.Drawing.Point(5, 554);
            this.bAdd.Name = "bAdd";
            this.bAdd.Size = new System.Drawing.Size(29, 25);
            this.bAdd.TabIndex = 0;
            this.bAdd.Text = "Добавить";
            this.bAdd.Click += new System.EventHandler(this.bAdd_Click);
            // 
            // bRemove
            // 
            this.bRemove.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.bRemove.Image = ((System.Drawing.Image)(resources.GetObject("bRemove.Image")));
            this.bRemove.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
            this.bRemove.Location = new System.Drawing.Point(40, 554);
            this.bRemove.Name = "bRemove";
            this.bRemove.Size = new System.Drawing.Size(30, 25);
            this.bRemove.TabIndex = 1;
            this.bRemove.Text = "Удалить";
            this.bRemove.Click += new System.EventHandler(this.bRemove_Click);
            // 
            // lbItems
            // 
            this.lbItems.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)));
            this.lbItems.Location = new System.Drawing.Point(0, 0);
            this.lbItems.Name = "lbItems";
            this.lbItems.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.lbItems.Size = new System.Drawing.Size(275, 548);
            this.lbItems.TabIndex = 4;
            this.lbItems.SelectedIndexChanged += new System.EventHandler(this.lbItems_SelectedIndexChanged);
            this.lbItems.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lbItems_MouseDown);
            // 
            // propTemplateControl1
            // 
            this.propTemplateControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.propTemplateControl1.AutoScroll = true;
            this.propTemplateControl1.Enabled = false;
            this.propTemplateControl1.Location = new System.Drawing.Point(278, 0);
            this.propTemplateControl1.Name = "propTemplateControl1";
            this.propTemplateControl1.Properties = ((Calculation.Database.PropertyTemplateList)(resources.GetObject("propTemplateControl1.Properties")));
            this.propTemplateControl1.Size = new System.Drawing.Size(670, 579);
            this.propTemplateControl1.TabIndex = 5;
            // 
            // popupMenu1
            // 
            this.popupMenu1.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.bCopy),
            new DevExpress.XtraBars.LinkPersistInfo(this.bPaste)});
            this.popupMenu1.Manager = this.ck;
            this.popupMenu1.Name = "popupMenu1";
            // 
            // bCopy
            // 
            this.bCopy.Caption = "Копировать";
            this.bCopy.Id = 0;
            this.bCopy.Name = "bCopy";
            // 
            // bPaste
            // 
            this.bPaste.Caption = "Вставить";
            this.bPaste.Id = 1;
            this.bPaste.Name = "bPaste";
            // 
            // bUp
            // 
            this.bUp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.bUp.Image = ((System.Drawing.Image)(resources.GetObject("bUp.Image")));
            this.bUp.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
            this.bUp.Location = new System.Drawing.Point(76, 554);
            this.bUp.Name = "bUp";
            this.bUp.Size = new System.Drawing.Size(29, 25);
            this.bUp.TabIndex = 6;
            this.bUp.Text = "Добавить";
            this.bUp.Click += new System.EventHandler(this.bUp_Click);
            // 
            // bDown
            // 
            this.bDown.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.bDown.Image = ((System.Drawing.Image)(resources.GetObject("bDown.Image")));
            this.bDown.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
            this.bDown.Location = new System.Drawing.Point(111, 554);
            this.bDown.Name = "bDown";
            this.bDown.Size = new System.Drawing.Size(29, 25);
            this.bDown.TabIndex = 7;
            this.bDown.Text = "Добавить";
            this.bDown.Click += new System.EventHandler(this.bDown_Click);
            // 
            // bSort
            // 
            this.bSort.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.bSort.Image = ((System.Drawing.Image)(resources.GetObject("bSort.Image")));
            this.bSort.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
            this.bSort.Location = new System.Drawing.Point(146, 554);
            this.bSort.Name = "bSort";
            this.bSort.Size = new System.Drawing.Size(29, 25);
            this.bSort.TabIndex = 8;
            this.bSort.Text = "Добавить";
            this.bSort.Click += new System.EventHandler(this.bSort_Click);
            // 
            // PropTemplatesControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.MinimumSize = new System.Drawing.Size(401, 0);
            this.Name = "PropTemplatesControl";
            this.ck.SetPopupContextMenu(this, this.contextMenu);
            this.Size = new System.Drawing.Size(948, 637);
            ((System.ComponentModel.ISupportInitialize)(this.panel1)).EndInit();
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.contextMenu)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lbItems)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenu1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
