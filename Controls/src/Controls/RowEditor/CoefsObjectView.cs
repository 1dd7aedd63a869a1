/*
 * Shows a card's content row coefficients as a chapter tree, a grid of matching coefficients and
 * an editor for the selected one. ShowView reloads Objects from the database unless the card uses
 * a cached object, points the grid at the content row, roots the tree at the first object's
 * coefficient chapter and selects the first node. That node's AfterSelect filters the row's
 * Coefficients into the grid. Grid selection hands the chosen element to coefEditor and hooks its
 * ShowProperty event, so coefficients inherited from elsewhere open read-only. Editor changes set
 * the changed flag, OK and Cancel clear it and reload, and the Apply handler saves each object
 * inside a checkout.
 */
using System;
using System.Linq;
using Service;
using System.Windows.Forms;
using Calculation.Database;
using Calculation.BaseControls;
using Calculation.Controls.FormsDesigner.SystemControls;

namespace Calculation.Controls.RowEditor
{
    /// <summary>
    /// Card tab showing a content row's coefficients: chapter tree on the left, grid of matching
    /// coefficients, and an editor for the selected one.
    /// </summary>
    public class CoefsObjectView : CardViews.BaseCardView
    {
        /// <summary>
        /// Chapter tree whose AfterSelect decides which of the row's coefficients the grid lists.
        /// </summary>
        internal KoefTree koefTree;
        private ToolStripButton ApplyButton;
        private ToolStripButton CancelButton;
        CollapsibleSplitter collapsibleSplitter1;
        BaseControls.OKCancelBar okCancelBar;
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Receives the filtered coefficient list and the content row, and its selection feeds
        /// coefEditor.
        /// </summary>
        CoefCardViewGrid Grid;
        CollapsibleSplitter collapsibleSplitter2;
        FormsDesigner.SystemControls.CoefEditor coefEditor;
        IxsafenPanel ixsafenPanel1;

        // оставлено для конструктора
        public CoefsObjectView(Card card, ObjectBaseList obj, bool init)
            : base(card, obj, init)
        {
            // With init false, no layout is built and no handlers are wired, so only Order is set.
            if (init)
            {
                // Включаем стиль DoubleBuffered
                SetStyle(ControlStyles.UserPaint, true);
                SetStyle(ControlStyles.DoubleBuffer, true);
                SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
                SetStyle(ControlStyles.AllPaintingInWmPaint, true);
                SetStyle(ControlStyles.UserPaint, true);

                InitializeComponent();
                // The OK/Cancel bar appears only when the card does not use a cached object. Its
                // DialogResult is cleared so pressing a button reloads the view instead of closing
                // the form.
                if (!card.UseCachedObject)
                {
                    okCancelBar.Visible = true;
                    okCancelBar.OK.DialogResult = DialogResult.None;
                    okCancelBar.Cancel.DialogResult = DialogResult.None;

                    okCancelBar.OK.Click += new EventHandler(OK_Click);
                    okCancelBar.Cancel.Click += new EventHandler(Cancel_Click);
                }
                else
                    okCancelBar.Visible = false;

                // Wired whether or not the card uses a cached object, so the flag is tracked in
                // both modes.
                coefEditor.Changed += new EventHandler(coefEditor_Changed);

            }
            Order = 25;
        }

        void coefEditor_Changed(object sender, EventArgs e)
        {
            // Set on any editor change; OK and Cancel reset it and reload from the database.
            changed = true;
        }

        void Cancel_Click(object sender, EventArgs e)
        {
            changed = false;
            ShowView();
        }

        void OK_Click(object sender, EventArgs e)
        {
            try
            {
                changed = false;
            }
            finally
            {
                ShowView();
            }
        }

        void CancelButton_Click(object sender, EventArgs e)
        {
            // Reloading from the database discards any unsaved edits before the toolbar buttons
            // are hidden.
            ShowView();

            CancelButton.Visible = false;
            ApplyButton.Visible = false;
        }

        void ApplyButton_Click(object sender, EventArgs e)
        {
            try
            {
                foreach (ObjectBase Value in Objects)
                {
                    // With a cached object nothing is written here.
                    if (!card.UseCachedObject)
                    {
                        bool isCheckOut = false;
                        // Checks the object out only if it can be, and checks it back in only when
                        // this method did so, leaving an existing checkout alone.
                        if (Value.CanCheckOut())
                        {
                            DatabaseHelper.Connector.CheckOut(Value);
                            Value.SetCheckOut();
                            isCheckOut = true;
                        }

                        try
                        {
                            // Runs even when the object could not be checked out here; the finally
                            // still checks it back in if SaveRow throws.
                            DatabaseHelper.Connector.SaveRow(Value);
                        }
                        finally
                        {
                            if (isCheckOut)
                            {
                                DatabaseHelper.Connector.CheckIn(Value, true);
                                Value.SetCheckIn();
                            }
                        }
                    }
                }
            }
            finally
            {
                // Reloads in every case, so after a failed save the view shows the stored state,
                // not the unsaved edits.
                ShowView();
                CancelButton.Visible = false;
                ApplyButton.Visible = false;
            }
        }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
        }

        /// <summary>
        /// Builds the controls with no card or objects and wires no OK/Cancel or editor-change
        /// handlers, so this path never sets changed.
        /// </summary>
        public CoefsObjectView()
        {
            // Включаем стиль DoubleBuffered
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.DoubleBuffer, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.UserPaint, true);

            InitializeComponent();

            // Включаем стиль DoubleBuffered
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.DoubleBuffer, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.UserPaint, true);
        }

        public override string ToString()
        {
            return "Коэффициенты";
        }

        protected override bool CanShowView()
        {
            // Returning false for a null or empty list keeps the Objects[0] accesses below and in
            // ShowView from failing.
            if ((Objects == null) || (Objects.Count == 0))
                return false;
            if (card.ContentObjectRow == null)
                return false;
            // Shown only when the card's content row belongs to the first displayed object.
            if (card.ContentObjectRow.ObjectId != Objects[0].ObjectId)
                return false;
            return true;
        }

        public override void ShowView()
        {
            // The base view is shown first, then the objects are replaced by fresh copies from the
            // database.
            base.ShowView();
            if (!card.UseCachedObject)
            {
                ObjectBaseList newObjects = new ObjectBaseList();
                foreach (ObjectBase ob in Objects)
                {
                    // Reloads each object from the database and drops any that no longer load. If
                    // all are gone, Objects[0] below fails.
                    ObjectBase newOb = (ObjectBase)DatabaseHelper.Connector.LoadObject(ob.Id, ob.GetType(), true, ob.ObjectType, ob.Chapter);
                    if (newOb != null)
                    {
                        // Copies the chapter from the old instance so the reloaded object keeps
                        // the chapter it was shown under.
                        newOb.Chapter = ob.Chapter;
                        newObjects.Add(newOb);
                    }
                }
                // Later saves in ApplyButton_Click work on these reloaded instances, not the ones
                // the card passed in.
                Objects = newObjects;
            }
            // Handing the grid this view lets it call koefTree_AfterSelect to refresh itself.
            Grid.Object = card.ContentObjectRow;
            Grid.View = this;

            koefTree.MainChapter = Objects[0].Part.Config.KoefChapter;
            // Selecting the first node fires AfterSelect, which fills the grid.
            koefTree.SelectedNode = koefTree.Nodes[0];
        }

        /// <summary>
        /// Also called by CoefCardViewGrid to refresh the grid after a replacement changes
        /// Coefficients.
        /// </summary>
        internal void koefTree_AfterSelect(object sender, IxsafenTreeViewEventArgs e)
        {
            if (e.Node != null)
            {
                // Each tree node carries its chapter in Tag.
                BaseChapter chapter = e.Node.Tag as BaseChapter;

                DBObjectList list = new DBObjectList();

                BaseChapterList blist = new BaseChapterList();
                blist = chapter.GetChildChapters();
                // The selected chapter and its child chapters are matched, so picking a group
                // shows coefficients from all its subgroups.
                blist.Add(chapter);

                var row = card.ContentObjectRow;
                // Example: selecting group A with child chapters A1 and A2 lists coefficients
                // whose Chapter is A, A1 or A2, and hides the rest of the row's coefficients.
                foreach (Coefficient coef in row.Coefficients)
                {
                    if (blist.Contains(coef.Chapter))
                    {
                        list.Add(coef);
                    }
                }
                // Assigning RowSource replaces the grid's whole contents; the null branch empties
                // the grid when no node is selected.
                Grid.RowSource = list;
            }
            else
                Grid.RowSource = null;
        }

        private void Grid_SelectionChanged(object sender, EventArgs e)
        {
            // coefEditor.Objects still holds the element edited before this selection change.
            if (coefEditor.Objects != null && coefEditor.Objects.Count > 0)
            {
                IVisualProperties elem = coefEditor.Objects[0];
                if (elem != null)
                {
                    // Detaches from the previously edited element before attaching to the new one,
                    // so no element keeps a stale handler.
                    elem.ShowProperty -= new ShowProperty_EventHandler(elem_ShowProperty);
                }
            }
            if (Grid.Selected != null && Grid.Selected.Count > 0)
            {
                IVisualProperties elem = Grid.Selected[0];
                if (elem != null)
                {
                    elem.ShowProperty += new ShowProperty_EventHandler(elem_ShowProperty);
                }
            }

            // When the selection becomes empty, SetObjects is not called and the editor keeps
            // showing the previous element.
            if (Grid.Selected.Count > 0)
                coefEditor.SetObjects(Grid.Selected[0]);
        }

        void elem_ShowProperty(object sender, ShowProperty_EventArgs e)
        {
                // Inherited coefficients are shown read-only; only local replacements of the base
                // row can be edited.
                if (card.ContentObjectRow != null && Grid.Selected[0] is Coefficient && (Grid.Selected[0] as Coefficient).ParentObjId != card.ContentObjectRow.BaseRow.Id)
                {
                    // Example: with a base row id of 10, a coefficient with ParentObjId 7 opens
                    // read-only, while one with ParentObjId 10 stays editable.
                    e.ReadOnly = true;
                }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // The designer container is released only on an explicit Dispose; on the finalizer
            // path only the base cleanup runs.
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.koefTree = new Calculation.Controls.KoefTree();
            this.collapsibleSplitter1 = new Calculation.Controls.CollapsibleSplitter();
            this.okCancelBar = new BaseControls.OKCancelBar();
            this.Grid = new Calculation.Controls.RowEditor.CoefCardViewGrid();
            this.collapsibleSplitter2 = new Calculation.Controls.CollapsibleSplitter();
            this.ixsafenPanel1 = new Calculation.Controls.IxsafenPanel();
            this.coefEditor = new Calculation.Controls.FormsDesigner.SystemControls.CoefEditor();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenu)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Grid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel1)).BeginInit();
            this.ixsafenPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // koefTree
            // 
            this.koefTree.AllowDrop = true;
            this.koefTree.AutoScroll = true;
            this.koefTree.CreateSubchapters = true;
            this.koefTree.Dock = System.Windows.Forms.DockStyle.Left;
            this.koefTree.EnableDragDrop = true;
            this.koefTree.HotTracking = true;
            this.koefTree.ImageIndex = 0;
            this.koefTree.ImageKey = "";
            this.koefTree.Indent = 19;
            this.koefTree.LineColor = System.Drawing.Color.Black;
            this.koefTree.Location = new System.Drawing.Point(0, 0);
            this.koefTree.MainChapter = null;
            this.koefTree.MultiSelect = true;
            this.koefTree.Name = "koefTree";
            this.koefTree.SelectedChapter = null;
            this.koefTree.ShowCheckBoxes = false;
            this.koefTree.ShowLines = true;
            this.koefTree.ShowNodeToolTips = true;
            this.koefTree.ShowPlusMinus = true;
            this.koefTree.Size = new System.Drawing.Size(190, 506);
            this.koefTree.TabIndex = 5;
            this.koefTree.AfterSelect += new BaseControls.IxsafenTreeViewEventHandler(this.koefTree_AfterSelect);
            // 
            // collapsibleSplitter1
            // 
            this.collapsibleSplitter1.AnimationDelay = 20;
            this.collapsibleSplitter1.AnimationStep = 20;
            this.collapsibleSplitter1.BorderStyle3D = System.Windows.Forms.Border3DStyle.Flat;
            this.collapsibleSplitter1.ControlToHide = this.koefTree;
            this.collapsibleSplitter1.ExpandParentForm = false;
            this.collapsibleSplitter1.Location = new System.Drawing.Point(190, 0);
            this.collapsibleSplitter1.Name = "collapsibleSplitter1";
            this.collapsibleSplitter1.TabIndex = 6;
            this.collapsibleSplitter1.TabStop = false;
            this.collapsibleSplitter1.UseAnimations = false;
            this.collapsibleSplitter1.VisualStyle = VisualStyles.Mozilla;
            // 
            // okCancelBar
            // 
            this.okCancelBar.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.okCancelBar.Location = new System.Drawing.Point(0, 506);
            this.okCancelBar.Name = "okCancelBar";
            this.okCancelBar.SetDefaultButtons = true;
            this.okCancelBar.ShowAdd = false;
            this.okCancelBar.ShowApply = false;
            this.okCancelBar.Size = new System.Drawing.Size(910, 49);
            this.okCancelBar.TabIndex = 10;
            this.okCancelBar.YPos = -1;
            // 
            // Grid
            // 
            this.Grid.AddMode = false;
            this.Grid.CanFilterRows = true;
            this.Grid.Chapter = null;
            this.Grid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Grid.EnableEditing = false;
            this.Grid.Location = new System.Drawing.Point(198, 0);
            this.Grid.MultiSelect = false;
            this.Grid.Name = "Grid";
            this.Grid.NeedCreateGridRowSource = false;
            this.Grid.OpenCardForAllSelected = false;
            this.Grid.OpenCardModal = true;
            this.Grid.PlainGrid = false;
            this.Grid.ShowActualVersions = false;
            this.Grid.ShowBaseVersions = false;
            this.Grid.ShowCheckBoxes = false;
            this.Grid.ShowCreateDialog = true;
            this.Grid.ShowHaveParent = false;
            this.Grid.ShowNonActualVersions = true;
            this.Grid.ShowStatus = true;
            this.Grid.ShowToolbar = true;
            this.Grid.Size = new System.Drawing.Size(712, 271);
            this.Grid.TabIndex = 13;
            this.Grid.UseCachedObject = false;
            this.Grid.UseCachedRows = true;
            this.Grid.VisibleCommands = Calculation.Controls.VisibleDataControlCommandEnum.Find;
            this.Grid.SelectionChanged += new System.EventHandler(this.Grid_SelectionChanged);
            // 
            // collapsibleSplitter2
            // 
            this.collapsibleSplitter2.AnimationDelay = 20;
            this.collapsibleSplitter2.AnimationStep = 20;
            this.collapsibleSplitter2.BorderStyle3D = System.Windows.Forms.Border3DStyle.Flat;
            this.collapsibleSplitter2.ControlToHide = this.ixsafenPanel1;
            this.collapsibleSplitter2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.collapsibleSplitter2.ExpandParentForm = false;
            this.collapsibleSplitter2.Location = new System.Drawing.Point(198, 271);
            this.collapsibleSplitter2.Name = "collapsibleSplitter2";
            this.collapsibleSplitter2.TabIndex = 14;
            this.collapsibleSplitter2.TabStop = false;
            this.collapsibleSplitter2.UseAnimations = false;
            this.collapsibleSplitter2.VisualStyle = VisualStyles.Mozilla;
            // 
            // ixsafenPanel1
            // 
            this.ixsafenPanel1.Controls.Add(this.coefEditor);
            this.ixsafenPanel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.ixsafenPanel1.Location = new System.Drawing.Point(198, 279);
            this.ixsafenPanel1.Name = "ixsafenPanel1";
            this.ixsafenPanel1.Size = new System.Drawing.Size(712, 227);
            this.ixsafenPanel1.TabIndex = 15;
            // 
            // coefEditor
            // 
            this.coefEditor.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(236)))), ((int)(((byte)(239)))));
            this.coefEditor.Appearance.Options.UseBackColor = true;
            this.coefEditor.AutoScroll = true;
            this.coefEditor.AutoScrollMargin = new System.Drawing.Size(10, 10);
            this.coefEditor.AutoSize = true;
            this.coefEditor.Dock = System.Windows.Forms.DockStyle.Fill;
            this.coefEditor.IgnoreCachedCard = false;
            this.coefEditor.Location = new System.Drawing.Point(0, 0);
            this.coefEditor.LockMessages = false;
            this.coefEditor.Margin = new System.Windows.Forms.Padding(10);
            this.coefEditor.MinimumDialogSize = new System.Drawing.Size(712, 227);
            this.coefEditor.Name = "coefEditor";
            this.coefEditor.Padding = new System.Windows.Forms.Padding(10);
            this.coefEditor.PropertiesBody = null;
            this.coefEditor.SaveFormValues = Calculation.Controls.FormsDesigner.Controls.SaveFormsValuesMode.Inherited;
            this.coefEditor.Size = new System.Drawing.Size(712, 227);
            this.coefEditor.TabIndex = 0;
            this.coefEditor.UseCached = false;
            // 
            // CoefsObjectView
            // 
            this.Controls.Add(this.Grid);
            this.Controls.Add(this.collapsibleSplitter2);
            this.Controls.Add(this.ixsafenPanel1);
            this.Controls.Add(this.collapsibleSplitter1);
            this.Controls.Add(this.koefTree);
            this.Controls.Add(this.okCancelBar);
            this.Name = "CoefsObjectView";
            this.barManagerBase.SetPopupContextMenu(this, this.popupMenu);
            this.Size = new System.Drawing.Size(910, 555);
            this.Controls.SetChildIndex(this.okCancelBar, 0);
            this.Controls.SetChildIndex(this.koefTree, 0);
            this.Controls.SetChildIndex(this.collapsibleSplitter1, 0);
            this.Controls.SetChildIndex(this.ixsafenPanel1, 0);
            this.Controls.SetChildIndex(this.collapsibleSplitter2, 0);
            this.Controls.SetChildIndex(this.Grid, 0);
            ((System.ComponentModel.ISupportInitialize)(this.popupMenu)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Grid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel1)).EndInit();
            this.ixsafenPanel1.ResumeLayout(false);
            this.ixsafenPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
