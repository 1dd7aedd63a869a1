namespace Calculation.Controls.Converters
{
	partial class PropTemplateCommonControl
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.Windows.Forms.ToolStripSystemRenderer toolStripSystemRenderer1 = new System.Windows.Forms.ToolStripSystemRenderer();
			this.alnezaNavigator1 = new IxsafenNavigator();
			this.alnezaPage1 = new IxsafenTabPage();
			this.propTemplateControl = new PropTemplateControl();
			this.alnezaPage2 = new IxsafenTabPage();
			this.basePropertyGrid = new Calculation.BaseControls.BasePropertyGrid();
			((System.ComponentModel.ISupportInitialize)(this.alnezaNavigator1)).BeginInit();
			this.alnezaNavigator1.SuspendLayout();
			this.SuspendLayout();
			// 
			// alnezaNavigator1
			// 
			this.alnezaNavigator1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.alnezaNavigator1.Location = new System.Drawing.Point(0, 0);
			this.alnezaNavigator1.Name = "alnezaNavigator1";
			this.alnezaNavigator1.SelectedIndex = 0;
			this.alnezaNavigator1.SelectedPage = this.alnezaPage1;
			this.alnezaNavigator1.SelectedTabPage = this.alnezaPage1;
			this.alnezaNavigator1.Size = new System.Drawing.Size(525, 658);
			this.alnezaNavigator1.TabIndex = 4;
			this.alnezaNavigator1.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            this.alnezaPage1,
            this.alnezaPage2});
			this.alnezaNavigator1.Paint += new System.Windows.Forms.PaintEventHandler(this.alnezaNavigator1_Paint);
			// 
			// alnezaPage1
			// 
			this.alnezaPage1.Controls.Add(this.propTemplateControl);
			this.alnezaPage1.MinimumSize = new System.Drawing.Size(50, 50);
			this.alnezaPage1.Name = "alnezaPage1";
			this.alnezaPage1.Size = new System.Drawing.Size(519, 630);
			this.alnezaPage1.Text = "Форма";
			this.alnezaPage1.ToolTipTitle = "";
			this.alnezaPage1.UniqueName = "04706277C4C6401E04706277C4C6401E";
			this.alnezaPage1.Paint += new System.Windows.Forms.PaintEventHandler(this.alnezaPage1_Paint);
			// 
			// propTemplateControl
			// 
			this.propTemplateControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.propTemplateControl.Enabled = false;
			this.propTemplateControl.Location = new System.Drawing.Point(0, 0);
			this.propTemplateControl.Name = "propTemplateControl";
			this.propTemplateControl.Size = new System.Drawing.Size(519, 630);
			this.propTemplateControl.TabIndex = 4;
			this.propTemplateControl.Changed += new System.EventHandler(this.propTemplateControl_Changed);
			// 
			// alnezaPage2
			// 
			this.alnezaPage2.Controls.Add(this.basePropertyGrid);
			this.alnezaPage2.MinimumSize = new System.Drawing.Size(50, 50);
			this.alnezaPage2.Name = "alnezaPage2";
			this.alnezaPage2.Size = new System.Drawing.Size(519, 630);
			this.alnezaPage2.Text = "Свойства";
			this.alnezaPage2.ToolTipTitle = "";
			this.alnezaPage2.UniqueName = "F2E0876F6DD6402AF2E0876F6DD6402A";
			// 
			// basePropertyGrid
			// 
			this.basePropertyGrid.BackColor = System.Drawing.Color.FromArgb(191, 219, 255);
			this.basePropertyGrid.Dock = System.Windows.Forms.DockStyle.Fill;
			this.basePropertyGrid.HelpBackColor = System.Drawing.Color.FromArgb(191, 219, 255);
			this.basePropertyGrid.Location = new System.Drawing.Point(0, 0);
			this.basePropertyGrid.Name = "basePropertyGrid";
			this.basePropertyGrid.Renderer = toolStripSystemRenderer1;
			this.basePropertyGrid.Size = new System.Drawing.Size(519, 630);
			this.basePropertyGrid.SpliterSet = false;
			this.basePropertyGrid.TabIndex = 0;
			this.basePropertyGrid.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.basePropertyGrid_PropertyValueChanged);
			// 
			// PropTemplateCommonControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.alnezaNavigator1);
			this.Name = "PropTemplateCommonControl";
			this.Size = new System.Drawing.Size(525, 658);
			((System.ComponentModel.ISupportInitialize)(this.alnezaNavigator1)).EndInit();
			this.alnezaNavigator1.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		private IxsafenNavigator alnezaNavigator1;
		private IxsafenTabPage alnezaPage1;
		private PropTemplateControl propTemplateControl;
		private IxsafenTabPage alnezaPage2;
		private Calculation.BaseControls.BasePropertyGrid basePropertyGrid;
	}
}
