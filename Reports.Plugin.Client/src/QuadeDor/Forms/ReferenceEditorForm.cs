/*
 * Runs a dialog that picks a report element's link kind from four navigator tabs: none, card,
 * report and sign. Each tab after the first has a property grid and its own link instance in
 * FFills. Choosing a tab assigns that tab's slot to Fill. Assigning Fill stores the value in its
 * kind's slot, binds it to that kind's grid and selects that kind's tab. PopulateFills must run
 * before either path, since both index FFills.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using QuadeDor.Items;
using QuadeDor.Controls;
using System.Drawing.Drawing2D;
using System.Drawing.Design;

using Calculation.Controls;
using Calculation.BaseControls;
using Calculation;

namespace QuadeDor.Forms {
    /// <summary>
    /// Dialog that picks which kind of link a report element has. The result is read back through
    /// Fill.
    /// </summary>
    internal class ReferenceEditorForm : BaseDialogForm {
        /// <summary>
        /// The link chosen so far and the value read back by callers; it is null while the no-link
        /// tab is chosen.
        /// </summary>
        private ReferenceBase FFill;
        /// <summary>
        /// Slot i holds the link object for tab i: 0 is null for the no-link tab, then card, report
        /// and sign.
        /// </summary>
        private ReferenceBase[] FFills;
        /// <summary>
        /// True only while the tab-change handler is running.
        /// </summary>
        private bool FUpdating;

        private System.ComponentModel.IContainer components = null;
        private GroupBox gbPathShape;
        private GroupBox gbPathColors;
        private RadioButton rbPathRectangle;
        private ColorComboBox cbxPathEdgeColor;
        private Label lblPathEdgeColor;
        private Label lblPathCenterColor;
        private GroupBox gbGlassOptions;
        private ColorComboBox cbxGlassColor;
        private Label lblGlassColor;
        private CheckBox cbGlassHatch;
        private TrackBar trbGlassBlend;
        private Label lblGlassBlend;
        private PageControlPage pnPath;
        private PageControlPage pnGlass;

        /// <summary>
        /// Each accessor casts a fixed slot with as, so it yields null if that slot holds another
        /// type.
        /// </summary>
        private ReferenceToCard ReferenceToCard {
            get { return FFills[1] as ReferenceToCard; }
            set { FFills[1] = value; }
        }

        private ReferenceToReport ReferenceToReport {
            get { return FFills[2] as ReferenceToReport; }
            set { FFills[2] = value; }
        }

        private ReferenceToSign ReferenceToSign {
            get { return FFills[3] as ReferenceToSign; }
            set { FFills[3] = value; }
        }

        /// <summary>
        /// One fresh instance per link kind. Moving between tabs keeps each tab's edits, but only
        /// the selected one becomes Fill.
        /// </summary>
        private void PopulateFills() {
            FFills = new ReferenceBase[4] { null, new ReferenceToCard(), new ReferenceToReport(), new ReferenceToSign() };
        }

        /// <summary>
        /// A null FFill matches no branch, so no grid is bound and the navigator keeps its current
        /// tab.
        /// </summary>
        private void UpdateControls() {
            if (FFill is ReferenceToCard) {
                basePropertyGrid1.SelectedObject = FFill;
                ixsafenNavigator1.SelectedIndex = 1;
            } else if (FFill is ReferenceToReport) {
                basePropertyGrid2.SelectedObject = FFill;
                ixsafenNavigator1.SelectedIndex = 2;
            } else if (FFill is ReferenceToSign) {
                basePropertyGrid3.SelectedObject = FFill;
                ixsafenNavigator1.SelectedIndex = 3;
            }
        }

        public override void Localize() {
            base.Localize();            
        }

        private void Change() {

        }

        public ReferenceBase Fill {
            get { return FFill; }
            set {
                FFill = value;

                // Storing the given link in its kind's slot makes that tab show this instance
                // instead of the fresh default. A null value changes no slot and leaves the tab as
                // it is.
                if (FFill is ReferenceToCard) FFills[1] = FFill;
                else if (FFill is ReferenceToReport) FFills[2] = FFill;
                else if (FFill is ReferenceToSign) FFills[3] = FFill;

                // Set from outside, the tab change made here runs the unguarded handler, which
                // assigns Fill again from the slot that now holds this same instance.
                UpdateControls();
            }
        }      

        public ReferenceEditorForm() {
            InitializeComponent();
            // Must run before anything sets Fill or changes tabs, since both index FFills.
            PopulateFills();
            Localize();
        }

        private void ixsafenNavigator1_SelectedPageChanged(object sender, DevExpress.XtraTab.TabPageChangedEventArgs e) {
            // UpdateControls sets SelectedIndex, which raises this event again. The flag stops
            // that nested call from reassigning Fill.
            if (FUpdating) return;
            FUpdating = true;
            // Choosing the report tab gives index 2, so Fill becomes FFills[2], the
            // ReferenceToReport instance, and basePropertyGrid2 shows it.
            int NewIndex = ixsafenNavigator1.SelectedIndex;
            // Picking the first tab sets Fill to null.
            Fill = FFills[NewIndex];
            FUpdating = false;
        }

        /// <summary>
        /// Disposes the designer container only on an explicit dispose, then lets the base form
        /// release the rest.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls; the TabPages order added here, alnezaPage3, alnezaPage1,
        /// alnezaPage2, alnezaPage4, fixes the tab indexes 0 to 3 that FFills and UpdateControls
        /// rely on.
        /// </summary>
        private void InitializeComponent() {
            System.Windows.Forms.ToolStripSystemRenderer toolStripSystemRenderer1 = new System.Windows.Forms.ToolStripSystemRenderer();
            System.Windows.Forms.ToolStripSystemRenderer toolStripSystemRenderer2 = new System.Windows.Forms.ToolStripSystemRenderer();
            System.Windows.Forms.ToolStripSystemRenderer toolStripSystemRenderer3 = new System.Windows.Forms.ToolStripSystemRenderer();
            this.pnPath = new QuadeDor.Controls.PageControlPage();
            this.gbPathShape = new System.Windows.Forms.GroupBox();
            this.gbPathColors = new System.Windows.Forms.GroupBox();
            this.rbPathRectangle = new System.Windows.Forms.RadioButton();
            this.cbxPathEdgeColor = new QuadeDor.Controls.ColorComboBox();
            this.lblPathEdgeColor = new System.Windows.Forms.Label();
            this.lblPathCenterColor = new System.Windows.Forms.Label();
            this.gbGlassOptions = new System.Windows.Forms.GroupBox();
            this.trbGlassBlend = new System.Windows.Forms.TrackBar();
            this.cbxGlassColor = new QuadeDor.Controls.ColorComboBox();
            this.lblGlassBlend = new System.Windows.Forms.Label();
            this.lblGlassColor = new System.Windows.Forms.Label();
            this.cbGlassHatch = new System.Windows.Forms.CheckBox();
            this.pnGlass = new QuadeDor.Controls.PageControlPage();
            this.alnezaPage3 = new Calculation.Controls.IxsafenTabPage();
            this.alnezaPage4 = new Calculation.Controls.IxsafenTabPage();
            this.alnezaLabel1 = new Calculation.BaseControls.IxsafenLabel();
            this.alnezaPage1 = new Calculation.Controls.IxsafenTabPage();
            this.basePropertyGrid1 = new Calculation.BaseControls.BasePropertyGrid();
            this.alnezaPage2 = new Calculation.Controls.IxsafenTabPage();
            this.basePropertyGrid2 = new Calculation.BaseControls.BasePropertyGrid();
            this.basePropertyGrid3 = new Calculation.BaseControls.BasePropertyGrid();
            this.ixsafenNavigator1 = new Calculation.Controls.IxsafenNavigator();
            this.pnPath.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trbGlassBlend)).BeginInit();
            this.alnezaPage3.SuspendLayout();
            this.alnezaPage1.SuspendLayout();
            this.alnezaPage2.SuspendLayout();
            this.alnezaPage4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenNavigator1)).BeginInit();
            this.ixsafenNavigator1.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnPath
            // 
            this.pnPath.BackColor = System.Drawing.SystemColors.Window;
            this.pnPath.Controls.Add(this.gbPathShape);
            this.pnPath.Controls.Add(this.gbPathColors);
            this.pnPath.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnPath.Location = new System.Drawing.Point(139, 1);
            this.pnPath.Name = "pnPath";
            this.pnPath.Size = new System.Drawing.Size(356, 262);
            this.pnPath.TabIndex = 2;
            this.pnPath.Text = "Path gradient";
            // 
            // gbPathShape
            // 
            this.gbPathShape.Location = new System.Drawing.Point(16, 96);
            this.gbPathShape.Name = "gbPathShape";
            this.gbPathShape.Size = new System.Drawing.Size(324, 80);
            this.gbPathShape.TabIndex = 5;
            this.gbPathShape.TabStop = false;
            this.gbPathShape.Text = "Shape";
            // 
            // gbPathColors
            // 
            this.gbPathColors.Location = new System.Drawing.Point(0, 0);
            this.gbPathColors.Name = "gbPathColors";
            this.gbPathColors.Size = new System.Drawing.Size(200, 100);
            this.gbPathColors.TabIndex = 6;
            this.gbPathColors.TabStop = false;
            // 
            // rbPathRectangle
            // 
            this.rbPathRectangle.Location = new System.Drawing.Point(0, 0);
            this.rbPathRectangle.Name = "rbPathRectangle";
            this.rbPathRectangle.Size = new System.Drawing.Size(104, 24);
            this.rbPathRectangle.TabIndex = 0;
            // 
            // cbxPathEdgeColor
            // 
            this.cbxPathEdgeColor.Color = System.Drawing.Color.Transparent;
            this.cbxPathEdgeColor.Location = new System.Drawing.Point(0, 0);
            this.cbxPathEdgeColor.Name = "cbxPathEdgeColor";
            this.cbxPathEdgeColor.Size = new System.Drawing.Size(150, 150);
            this.cbxPathEdgeColor.TabIndex = 0;
            // 
            // lblPathEdgeColor
            // 
            this.lblPathEdgeColor.AutoSize = true;
            this.lblPathEdgeColor.Location = new System.Drawing.Point(8, 48);
            this.lblPathEdgeColor.Name = "lblPathEdgeColor";
            this.lblPathEdgeColor.Size = new System.Drawing.Size(31, 13);
            this.lblPathEdgeColor.TabIndex = 2;
            this.lblPathEdgeColor.Text = "Edge";
            // 
            // lblPathCenterColor
            // 
            this.lblPathCenterColor.AutoSize = true;
            this.lblPathCenterColor.Location = new System.Drawing.Point(8, 24);
            this.lblPathCenterColor.Name = "lblPathCenterColor";
            this.lblPathCenterColor.Size = new System.Drawing.Size(40, 13);
            this.lblPathCenterColor.TabIndex = 2;
            this.lblPathCenterColor.Text = "Center";
            // 
            // gbGlassOptions
            // 
            this.gbGlassOptions.Location = new System.Drawing.Point(0, 0);
            this.gbGlassOptions.Name = "gbGlassOptions";
            this.gbGlassOptions.Size = new System.Drawing.Size(200, 100);
            this.gbGlassOptions.TabIndex = 0;
            this.gbGlassOptions.TabStop = false;
            // 
            // trbGlassBlend
            // 
            this.trbGlassBlend.Location = new System.Drawing.Point(0, 0);
            this.trbGlassBlend.Name = "trbGlassBlend";
            this.trbGlassBlend.Size = new System.Drawing.Size(104, 45);
            this.trbGlassBlend.TabIndex = 0;
            // 
            // cbxGlassColor
            // 
            this.cbxGlassColor.Color = System.Drawing.Color.Transparent;
            this.cbxGlassColor.Location = new System.Drawing.Point(0, 0);
            this.cbxGlassColor.Name = "cbxGlassColor";
            this.cbxGlassColor.Size = new System.Drawing.Size(150, 150);
            this.cbxGlassColor.TabIndex = 0;
            // 
            // lblGlassBlend
            // 
            this.lblGlassBlend.Location = new System.Drawing.Point(0, 0);
            this.lblGlassBlend.Name = "lblGlassBlend";
            this.lblGlassBlend.Size = new System.Drawing.Size(100, 23);
            this.lblGlassBlend.TabIndex = 0;
            // 
            // lblGlassColor
            // 
            this.lblGlassColor.Location = new System.Drawing.Point(0, 0);
            this.lblGlassColor.Name = "lblGlassColor";
            this.lblGlassColor.Size = new System.Drawing.Size(100, 23);
            this.lblGlassColor.TabIndex = 0;
            // 
            // cbGlassHatch
            // 
            this.cbGlassHatch.Location = new System.Drawing.Point(0, 0);
            this.cbGlassHatch.Name = "cbGlassHatch";
            this.cbGlassHatch.Size = new System.Drawing.Size(104, 24);
            this.cbGlassHatch.TabIndex = 0;
            // 
            // pnGlass
            // 
            this.pnGlass.Location = new System.Drawing.Point(0, 0);
            this.pnGlass.Name = "pnGlass";
            this.pnGlass.Size = new System.Drawing.Size(200, 100);
            this.pnGlass.TabIndex = 3;
            // 
            // alnezaPage3
            // 
            this.alnezaPage3.Controls.Add(this.alnezaLabel1);
            this.alnezaPage3.MinimumSize = new System.Drawing.Size(50, 50);
            this.alnezaPage3.Name = "alnezaPage3";
            this.alnezaPage3.Size = new System.Drawing.Size(361, 266);
            this.alnezaPage3.Text = "Отсутствует";
            this.alnezaPage3.ToolTipTitle = "";
            this.alnezaPage3.UniqueName = "932777C420BE40FF932777C420BE40FF";
            // 
            // alnezaLabel1
            // 
            this.alnezaLabel1.Location = new System.Drawing.Point(147, 124);
            this.alnezaLabel1.Name = "alnezaLabel1";
            this.alnezaLabel1.Size = new System.Drawing.Size(66, 13);
            this.alnezaLabel1.TabIndex = 0;
            this.alnezaLabel1.Text = "Отсутствует";
            // 
            // alnezaPage1
            // 
            this.alnezaPage1.Controls.Add(this.basePropertyGrid1);
            this.alnezaPage1.MinimumSize = new System.Drawing.Size(50, 50);
            this.alnezaPage1.Name = "alnezaPage1";
            this.alnezaPage1.Size = new System.Drawing.Size(361, 266);
            this.alnezaPage1.Text = "Ссылка на карточку";
            this.alnezaPage1.ToolTipTitle = "";
            this.alnezaPage1.UniqueName = "ED36D9A6F54E4F38ED36D9A6F54E4F38";
            // 
            // basePropertyGrid1
            // 
            this.basePropertyGrid1.BackColor = System.Drawing.Color.FromArgb(191, 219, 255);
            this.basePropertyGrid1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.basePropertyGrid1.HelpBackColor = System.Drawing.Color.FromArgb(191, 219, 255);
            this.basePropertyGrid1.Location = new System.Drawing.Point(0, 0);
            this.basePropertyGrid1.Name = "basePropertyGrid1";
            this.basePropertyGrid1.Renderer = toolStripSystemRenderer1;
            this.basePropertyGrid1.Size = new System.Drawing.Size(361, 266);
            this.basePropertyGrid1.SpliterSet = false;
            this.basePropertyGrid1.TabIndex = 0;
            // 
            // alnezaPage2
            // 
            this.alnezaPage2.Controls.Add(this.basePropertyGrid2);
            this.alnezaPage2.MinimumSize = new System.Drawing.Size(50, 50);
            this.alnezaPage2.Name = "alnezaPage2";
            this.alnezaPage2.Size = new System.Drawing.Size(361, 266);
            this.alnezaPage2.Text = "Ссылка на отчет";
            this.alnezaPage2.ToolTipTitle = "";
            this.alnezaPage2.UniqueName = "68999E541600483168999E5416004831";
            // 
            // basePropertyGrid2
            // 
            this.basePropertyGrid2.BackColor = System.Drawing.Color.FromArgb(191, 219, 255);
            this.basePropertyGrid2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.basePropertyGrid2.HelpBackColor = System.Drawing.Color.FromArgb(191, 219, 255);
            this.basePropertyGrid2.Location = new System.Drawing.Point(0, 0);
            this.basePropertyGrid2.Name = "basePropertyGrid2";
            this.basePropertyGrid2.Renderer = toolStripSystemRenderer2;
            this.basePropertyGrid2.Size = new System.Drawing.Size(361, 266);
            this.basePropertyGrid2.SpliterSet = false;
            this.basePropertyGrid2.TabIndex = 1;
            // 
            // alnezaPage4
            // 
            this.alnezaPage4.Controls.Add(this.basePropertyGrid3);
            this.alnezaPage4.MinimumSize = new System.Drawing.Size(50, 50);
            this.alnezaPage4.Name = "alnezaPage4";
            this.alnezaPage4.Size = new System.Drawing.Size(361, 266);
            this.alnezaPage4.Text = "Ссылка на подпись";
            this.alnezaPage4.ToolTipTitle = "";
            this.alnezaPage4.UniqueName = "";
            // 
            // basePropertyGrid3
            // 
            this.basePropertyGrid3.BackColor = System.Drawing.Color.FromArgb(191, 219, 255);
            this.basePropertyGrid3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.basePropertyGrid3.HelpBackColor = System.Drawing.Color.FromArgb(191, 219, 255);
            this.basePropertyGrid3.Location = new System.Drawing.Point(0, 0);
            this.basePropertyGrid3.Name = "basePropertyGrid3";
            this.basePropertyGrid3.Renderer = toolStripSystemRenderer3;
            this.basePropertyGrid3.Size = new System.Drawing.Size(361, 266);
            this.basePropertyGrid3.SpliterSet = false;
            this.basePropertyGrid3.TabIndex = 3;
            // 
            // ixsafenNavigator1
            // 
            this.ixsafenNavigator1.Dock = System.Windows.Forms.DockStyle.Top;
            this.ixsafenNavigator1.Location = new System.Drawing.Point(0, 0);
            this.ixsafenNavigator1.Name = "ixsafenNavigator1";
            this.ixsafenNavigator1.SelectedIndex = 0;
            this.ixsafenNavigator1.SelectedPage = this.alnezaPage3;
            this.ixsafenNavigator1.SelectedTabPage = this.alnezaPage3;
            this.ixsafenNavigator1.Size = new System.Drawing.Size(367, 294);
            this.ixsafenNavigator1.TabIndex = 5;
            this.ixsafenNavigator1.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            this.alnezaPage3,
            this.alnezaPage1,
            this.alnezaPage2,
            this.alnezaPage4});
            this.ixsafenNavigator1.SelectedPageChanged += new DevExpress.XtraTab.TabPageChangedEventHandler(this.ixsafenNavigator1_SelectedPageChanged);
            // 
            // ReferenceEditorForm
            // 
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(367, 334);
            this.Controls.Add(this.ixsafenNavigator1);
            this.Name = "ReferenceEditorForm";
            this.Text = "Редактор ссылок";
            this.Controls.SetChildIndex(this.ixsafenNavigator1, 0);
            this.pnPath.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.trbGlassBlend)).EndInit();
            this.alnezaPage3.ResumeLayout(false);
            this.alnezaPage3.PerformLayout();
            this.alnezaPage1.ResumeLayout(false);
            this.alnezaPage2.ResumeLayout(false);
            this.alnezaPage4.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenNavigator1)).EndInit();
            this.ixsafenNavigator1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private IxsafenTabPage alnezaPage3;
        private IxsafenLabel alnezaLabel1;
        private IxsafenTabPage alnezaPage1;
        /// <summary>
        /// basePropertyGrid1, 2 and 3 show the objects in FFills slots 1, 2 and 3.
        /// </summary>
        private BasePropertyGrid basePropertyGrid1;
        private IxsafenTabPage alnezaPage2;
        private BasePropertyGrid basePropertyGrid2;
        private IxsafenTabPage alnezaPage4;
        private BasePropertyGrid basePropertyGrid3;
        /// <summary>
        /// Its SelectedIndex is both what the handler reads and what UpdateControls writes.
        /// </summary>
        private IxsafenNavigator ixsafenNavigator1;
    }
}
