namespace QuadeDor.ToolStrip
{
    partial class AlignControl
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AlignControl));
			this.alnezaButton7 = new Calculation.BaseControls.IxsafenButton();
			this.alnezaButton8 = new Calculation.BaseControls.IxsafenButton();
			this.alnezaButton9 = new Calculation.BaseControls.IxsafenButton();
			this.alnezaButton4 = new Calculation.BaseControls.IxsafenButton();
			this.alnezaButton5 = new Calculation.BaseControls.IxsafenButton();
			this.alnezaButton6 = new Calculation.BaseControls.IxsafenButton();
			this.alnezaButton3 = new Calculation.BaseControls.IxsafenButton();
			this.alnezaButton2 = new Calculation.BaseControls.IxsafenButton();
			this.alnezaButton1 = new Calculation.BaseControls.IxsafenButton();
			this.SuspendLayout();
			// 
			// alnezaButton7
			// 
			this.alnezaButton7.Image = ((System.Drawing.Image)(resources.GetObject("alnezaButton7.Image")));
			this.alnezaButton7.Location = new System.Drawing.Point(50, 50);
			this.alnezaButton7.Name = "alnezaButton7";
			this.alnezaButton7.Size = new System.Drawing.Size(25, 25);
			this.alnezaButton7.TabIndex = 8;
			this.alnezaButton7.Tag = "SE";
			this.alnezaButton7.Click += new System.EventHandler(this.alnezaButton1_Click);
			// 
			// alnezaButton8
			// 
			this.alnezaButton8.Image = ((System.Drawing.Image)(resources.GetObject("alnezaButton8.Image")));
			this.alnezaButton8.Location = new System.Drawing.Point(25, 50);
			this.alnezaButton8.Name = "alnezaButton8";
			this.alnezaButton8.Size = new System.Drawing.Size(25, 25);
			this.alnezaButton8.TabIndex = 7;
			this.alnezaButton8.Tag = "S";
			this.alnezaButton8.Click += new System.EventHandler(this.alnezaButton1_Click);
			// 
			// alnezaButton9
			// 
			this.alnezaButton9.Image = ((System.Drawing.Image)(resources.GetObject("alnezaButton9.Image")));
			this.alnezaButton9.Location = new System.Drawing.Point(0, 50);
			this.alnezaButton9.Name = "alnezaButton9";
			this.alnezaButton9.Size = new System.Drawing.Size(25, 25);
			this.alnezaButton9.TabIndex = 6;
			this.alnezaButton9.Tag = "SW";
			this.alnezaButton9.Click += new System.EventHandler(this.alnezaButton1_Click);
			// 
			// alnezaButton4
			// 
			this.alnezaButton4.Image = ((System.Drawing.Image)(resources.GetObject("alnezaButton4.Image")));
			this.alnezaButton4.Location = new System.Drawing.Point(50, 25);
			this.alnezaButton4.Name = "alnezaButton4";
			this.alnezaButton4.Size = new System.Drawing.Size(25, 25);
			this.alnezaButton4.TabIndex = 5;
			this.alnezaButton4.Tag = "E";
			this.alnezaButton4.Click += new System.EventHandler(this.alnezaButton1_Click);
			// 
			// alnezaButton5
			// 
			this.alnezaButton5.Image = ((System.Drawing.Image)(resources.GetObject("alnezaButton5.Image")));
			this.alnezaButton5.Location = new System.Drawing.Point(25, 25);
			this.alnezaButton5.Name = "alnezaButton5";
			this.alnezaButton5.Size = new System.Drawing.Size(25, 25);
			this.alnezaButton5.TabIndex = 4;
			this.alnezaButton5.Tag = "C";
			this.alnezaButton5.Click += new System.EventHandler(this.alnezaButton1_Click);
			// 
			// alnezaButton6
			// 
			this.alnezaButton6.Image = ((System.Drawing.Image)(resources.GetObject("alnezaButton6.Image")));
			this.alnezaButton6.Location = new System.Drawing.Point(0, 25);
			this.alnezaButton6.Name = "alnezaButton6";
			this.alnezaButton6.Size = new System.Drawing.Size(25, 25);
			this.alnezaButton6.TabIndex = 3;
			this.alnezaButton6.Tag = "W";
			this.alnezaButton6.Click += new System.EventHandler(this.alnezaButton1_Click);
			// 
			// alnezaButton3
			// 
			this.alnezaButton3.Image = ((System.Drawing.Image)(resources.GetObject("alnezaButton3.Image")));
			this.alnezaButton3.Location = new System.Drawing.Point(50, 0);
			this.alnezaButton3.Name = "alnezaButton3";
			this.alnezaButton3.Size = new System.Drawing.Size(25, 25);
			this.alnezaButton3.TabIndex = 2;
			this.alnezaButton3.Tag = "NE";
			this.alnezaButton3.Click += new System.EventHandler(this.alnezaButton1_Click);
			// 
			// alnezaButton2
			// 
			this.alnezaButton2.Image = ((System.Drawing.Image)(resources.GetObject("alnezaButton2.Image")));
			this.alnezaButton2.Location = new System.Drawing.Point(25, 0);
			this.alnezaButton2.Name = "alnezaButton2";
			this.alnezaButton2.Size = new System.Drawing.Size(25, 25);
			this.alnezaButton2.TabIndex = 1;
			this.alnezaButton2.Tag = "N";
			this.alnezaButton2.Click += new System.EventHandler(this.alnezaButton1_Click);
			// 
			// alnezaButton1
			// 
			this.alnezaButton1.Image = ((System.Drawing.Image)(resources.GetObject("alnezaButton1.Image")));
			this.alnezaButton1.Location = new System.Drawing.Point(0, 0);
			this.alnezaButton1.Name = "alnezaButton1";
			this.alnezaButton1.Size = new System.Drawing.Size(25, 25);
			this.alnezaButton1.TabIndex = 0;
			this.alnezaButton1.Tag = "NW";
			this.alnezaButton1.Click += new System.EventHandler(this.alnezaButton1_Click);
			// 
			// AlignControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.alnezaButton7);
			this.Controls.Add(this.alnezaButton8);
			this.Controls.Add(this.alnezaButton9);
			this.Controls.Add(this.alnezaButton4);
			this.Controls.Add(this.alnezaButton5);
			this.Controls.Add(this.alnezaButton6);
			this.Controls.Add(this.alnezaButton3);
			this.Controls.Add(this.alnezaButton2);
			this.Controls.Add(this.alnezaButton1);
			this.Name = "AlignControl";
			this.Size = new System.Drawing.Size(75, 75);
			this.ResumeLayout(false);

		}

        #endregion

        private Calculation.BaseControls.IxsafenButton alnezaButton1;
        private Calculation.BaseControls.IxsafenButton alnezaButton2;
        private Calculation.BaseControls.IxsafenButton alnezaButton3;
        private Calculation.BaseControls.IxsafenButton alnezaButton4;
        private Calculation.BaseControls.IxsafenButton alnezaButton5;
        private Calculation.BaseControls.IxsafenButton alnezaButton6;
        private Calculation.BaseControls.IxsafenButton alnezaButton7;
        private Calculation.BaseControls.IxsafenButton alnezaButton8;
        private Calculation.BaseControls.IxsafenButton alnezaButton9;
	}
}
