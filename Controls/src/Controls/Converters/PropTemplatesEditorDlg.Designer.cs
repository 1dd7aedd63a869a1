using Calculation.BaseControls;

namespace Calculation.Controls.Converters
{
	partial class PropTemplatesEditorDlg
	{
		private System.ComponentModel.IContainer components = null;
		private PropTemplatesControl propTemplatesControl;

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
            components = new System.ComponentModel.Container ();
            propTemplatesControl = new PropTemplatesControl();
            ( (System.ComponentModel.ISupportInitialize)( panel1 ) ).BeginInit ();
            this.panel1.SuspendLayout ();
            this.SuspendLayout ();
            // 
            // panel1
            // 
            this.panel1.Controls.Add ( this.propTemplatesControl );
            this.panel1.Size = new System.Drawing.Size ( 948, 658 );
            // 
            // okCancelBar
            // 
            this.okCancelBar.Location = new System.Drawing.Point ( 0, 658 );
            this.okCancelBar.SetDefaultButtons = false;
            this.okCancelBar.Size = new System.Drawing.Size ( 948, 49 );
            // 
            // propTemplatesControl
            // 
            this.propTemplatesControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.propTemplatesControl.ItemType = null;
            this.propTemplatesControl.List = null;
            this.propTemplatesControl.Location = new System.Drawing.Point ( 0, 0 );
            this.propTemplatesControl.MinimumSize = new System.Drawing.Size ( 401, 0 );
            this.propTemplatesControl.Name = "propTemplatesControl";
            this.propTemplatesControl.Size = new System.Drawing.Size ( 948, 658 );
            this.propTemplatesControl.TabIndex = 0;
            // 
            // PropTemplatesEditorDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF ( 6F, 13F );
            this.ClientSize = new System.Drawing.Size ( 948, 730 );
            this.MinimumSize = new System.Drawing.Size ( 401, 377 );
            this.Name = "PropTemplatesEditorDlg";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Коллекция";
            this.Controls.SetChildIndex ( this.okCancelBar, 0 );
            this.Controls.SetChildIndex ( this.panel1, 0 );
            ( (System.ComponentModel.ISupportInitialize)( panel1 ) ).EndInit ();
            this.panel1.ResumeLayout ( false );
            this.ResumeLayout ( false );
            this.PerformLayout ();

		}
	}
}
