/*
 * Dockable tool window shell whose constructor only creates a component container, sets font-based
 * scaling and sets its title; Dispose releases that container.
 */
namespace Reports.Plugin.ReportEditor
{
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using Calculation.Controls;

    public class QuadeDorTemplateEditor:IxsafenToolWindow
    {
		private System.ComponentModel.IContainer components = null;

		public QuadeDorTemplateEditor()
        {
            InitializeComponent();
		}


		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
            // The base class is disposed last, for both values of disposing.
            base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		    this.Text = "QuadeDorTemplateEditor";
        }

    }
}
