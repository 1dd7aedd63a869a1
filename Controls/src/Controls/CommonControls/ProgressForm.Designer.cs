using Calculation.BaseControls;

namespace Calculation.Controls.CommonControls
{
	partial class ProgressForm
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose ( bool disposing )
		{
			if ( disposing && ( components != null ) )
			{
				components.Dispose ();
			}
			base.Dispose ( disposing );
		}

		private void InitializeComponent ()
		{
			progressBar = new DevExpress.XtraEditors.ProgressBar ();
			labelStatus1 = new DevExpress.XtraWaitForm.ProgressPanel ();
			buttonCancel = new IxsafenButton ();
			( (System.ComponentModel.ISupportInitialize)( this.progressBar.Properties ) ).BeginInit ();
			this.SuspendLayout ();
			// 
			// progressBar
			// 
			this.progressBar.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left )
						| System.Windows.Forms.AnchorStyles.Right ) ) );
			this.progressBar.Location = new System.Drawing.Point ( 0, 68 );
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new System.Drawing.Size ( 412, 23 );
			this.progressBar.TabIndex = 1;
			// 
			// labelStatus1
			// 
			this.labelStatus1.Appearance.BackColor = System.Drawing.Color.Transparent;
			this.labelStatus1.Appearance.Options.UseBackColor = true;
			this.labelStatus1.AppearanceCaption.Font = new System.Drawing.Font ( "Microsoft Sans Serif", 12F );
			this.labelStatus1.AppearanceCaption.Options.UseFont = true;
			this.labelStatus1.AppearanceDescription.Font = new System.Drawing.Font ( "Microsoft Sans Serif", 8.25F );
			this.labelStatus1.AppearanceDescription.Options.UseFont = true;
			this.labelStatus1.Caption = "Пожалуйста подождите";
			this.labelStatus1.Description = "";
			this.labelStatus1.Dock = System.Windows.Forms.DockStyle.Top;
			this.labelStatus1.ImageHorzOffset = 2;
			this.labelStatus1.Location = new System.Drawing.Point ( 0, 0 );
			this.labelStatus1.Margin = new System.Windows.Forms.Padding ( 0 );
			this.labelStatus1.Name = "labelStatus1";
			this.labelStatus1.Size = new System.Drawing.Size ( 412, 65 );
			this.labelStatus1.TabIndex = 6;
			this.labelStatus1.Text = "progressPanel1";
			// 
			// buttonCancel
			// 
			this.buttonCancel.Location = new System.Drawing.Point ( 166, 97 );
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size ( 75, 23 );
			this.buttonCancel.TabIndex = 5;
			this.buttonCancel.Text = "Отмена";
			this.buttonCancel.Click += new System.EventHandler ( this.ixsafenButton1_Click );
			// 
			// ProgressForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF ( 6F, 13F );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size ( 412, 127 );
			this.ControlBox = false;
			this.Controls.Add ( this.labelStatus1 );
			this.Controls.Add ( this.buttonCancel );
			this.Controls.Add ( this.progressBar );
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "ProgressForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Выполняется операция";
			this.Load += new System.EventHandler ( this.ProgressForm_Load );
			( (System.ComponentModel.ISupportInitialize)( this.progressBar.Properties ) ).EndInit ();
			this.ResumeLayout ( false );

		}
		private DevExpress.XtraEditors.ProgressBar progressBar;
		private IxsafenButton buttonCancel;
		private DevExpress.XtraWaitForm.ProgressPanel labelStatus1;

	}
}
