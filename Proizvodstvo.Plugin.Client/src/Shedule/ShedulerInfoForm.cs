/*
 * A placeholder Windows form whose setup only creates the component container, sets font-based
 * autoscaling and a caption, and disposes that container.
 */
using System.Windows.Forms;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraTreeList;

namespace Proizvodstvo.Plugin.Client.Shedule
{
    public class ShedulerInfoForm : Form
    {
        private System.ComponentModel.IContainer components = null;

        public ShedulerInfoForm()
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
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Text = "ShedulerInfoForm";
        }
    }
}
