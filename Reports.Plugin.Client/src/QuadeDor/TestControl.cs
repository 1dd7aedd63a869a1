using Calculation.Controls;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace QuadeDor
{
    /// <summary>
    /// User control that hosts a single IxsafenPanel filling most of its area.
    /// </summary>
    public class TestControl : UserControl
    {
        private IxsafenPanel alnezaPanel1;
        private System.ComponentModel.IContainer components = null;
        public TestControl()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Disposes the designer component container only when called from Dispose, not from the
        /// finalizer.
        /// </summary>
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
            alnezaPanel1 = new IxsafenPanel();
            ((ISupportInitialize)alnezaPanel1).BeginInit();
            SuspendLayout();
            // 
            // alnezaPanel1
            // 
            alnezaPanel1.Location = new Point(14, 14);
            alnezaPanel1.Name = "alnezaPanel1";
            alnezaPanel1.Size = new Size(859, 654);
            alnezaPanel1.TabIndex = 0;
            // 
            // TestControl
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(alnezaPanel1);
            Name = "TestControl";
            Size = new Size(895, 690);
            ((ISupportInitialize)alnezaPanel1).EndInit();
            ResumeLayout(false);
        }
        #endregion
    }
}
