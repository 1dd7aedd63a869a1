/*
 * User control that wraps a single DevExpress progress bar docked to fill it, exposing the bar's
 * position and an IShowElement hidden flag. Position passes straight through to the inner bar and
 * is hidden from designer serialization, so a value set at design time is not written to the
 * form's code. Hidded only stores the flag; nothing in this class reads it.
 */
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors;


namespace Calculation.Controls.FormsDesigner.Controls
{
    public class FormProgressBar : System.Windows.Forms.UserControl, IShowElement
    {
		#region .  Fields  .
        private string text = "";
        private bool hidded = false;

        private System.ComponentModel.IContainer components = null;
        private ProgressBarControl progressBarControl1;

		#endregion

		#region .  ctor  .

        public FormProgressBar()
		{
			InitializeComponent();
		}

		#endregion

		#region .  Properties  .

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int Position 
		{
			get { return progressBarControl1.Position; }
            set
            {
                progressBarControl1.Position = value;

            }
		}

        #endregion
      

        #region Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// EditValue starts at 15 with ShowTitle on, so that value shows until Position is first
        /// assigned.
        /// </summary>
        private void InitializeComponent()
        {
            this.progressBarControl1 = new DevExpress.XtraEditors.ProgressBarControl();
            ((System.ComponentModel.ISupportInitialize)(this.progressBarControl1.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // progressBarControl1
            // 
            this.progressBarControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.progressBarControl1.EditValue = 15;
            this.progressBarControl1.Location = new System.Drawing.Point(0, 0);
            this.progressBarControl1.Name = "progressBarControl1";
            this.progressBarControl1.Properties.ProgressViewStyle = DevExpress.XtraEditors.Controls.ProgressViewStyle.Solid;
            this.progressBarControl1.Properties.ShowTitle = true;
            this.progressBarControl1.Size = new System.Drawing.Size(292, 38);
            this.progressBarControl1.TabIndex = 0;
            this.progressBarControl1.CustomDisplayText += new DevExpress.XtraEditors.Controls.CustomDisplayTextEventHandler(this.progressBarControl1_CustomDisplayText);
            // 
            // FormProgressBar
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.progressBarControl1);
            this.Name = "FormProgressBar";
            this.Size = new System.Drawing.Size(292, 38);
            ((System.ComponentModel.ISupportInitialize)(this.progressBarControl1.Properties)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
         

        #region IShowElement Members

        public bool Hidded
        {
            get
            {
                return hidded;
            }
            set
            {
                hidded = value;
            }
        }
        #endregion

        private void progressBarControl1_CustomDisplayText(object sender, CustomDisplayTextEventArgs e)
        {

        }
    }
}
