/*
 * Defines a plain user control whose background is a bitmap from the project resources. Dispose
 * releases the designer component container only when it is non-null.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Calculation.Controls
{
    public class TestControl : UserControl
    {
        private System.ComponentModel.IContainer components = null;

        public TestControl()
        {
            InitializeComponent();
        }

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
            this.SuspendLayout();
            // 
            // TestControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = Properties.Resources.bAdd_Values_Image;
            this.Name = "TestControl";
            this.ResumeLayout(false);
        }
    }
}
