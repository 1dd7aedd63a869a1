/*
 * An OK/Cancel dialog with one text box; Code reads and writes that box directly, so it always
 * returns the current text, including edits made while the dialog is open.
 */
using System.Windows.Forms;
using Calculation.BaseControls;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;

namespace Calculation.Forms
{
	//!	Form for Script's source code display
	public class SelectScriptCodeForm : OKCancelDialog
	{
        private IxsafenTextBox ixsafenTextBox1;
		private System.ComponentModel.IContainer components = null;

        public SelectScriptCodeForm()
        {
            InitializeComponent();
        }

		/// <summary>
		/// Has no backing field, so it needs ixsafenTextBox1, which the constructor creates.
		/// </summary>
		public string Code
		{
			get
			{
                return ixsafenTextBox1.Text;
			}

			set
			{
                ixsafenTextBox1.Text = value;
            }
		}

		#region Component Designer generated code
        private void InitializeComponent()
        {
            this.ixsafenTextBox1 = new Calculation.BaseControls.IxsafenTextBox();
            ((System.ComponentModel.ISupportInitialize)(this.panel1)).BeginInit();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenTextBox1.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.ixsafenTextBox1);
            this.panel1.Size = new System.Drawing.Size(270, 48);
            // 
            // okCancelBar
            // 
            this.okCancelBar.Location = new System.Drawing.Point(0, 48);
            this.okCancelBar.Size = new System.Drawing.Size(270, 49);
            // 
            // ixsafenTextBox1
            // 
            this.ixsafenTextBox1.Location = new System.Drawing.Point(13, 13);
            this.ixsafenTextBox1.Name = "ixsafenTextBox1";
            this.ixsafenTextBox1.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.ixsafenTextBox1.Size = new System.Drawing.Size(245, 20);
            this.ixsafenTextBox1.TabIndex = 0;
            // 
            // SelectScriptCodeForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(270, 97);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "SelectScriptCodeForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Код скриптов";
            ((System.ComponentModel.ISupportInitialize)(this.panel1)).EndInit();
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenTextBox1.Properties)).EndInit();
            this.ResumeLayout(false);

        }
		#endregion

		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}
	}
}
