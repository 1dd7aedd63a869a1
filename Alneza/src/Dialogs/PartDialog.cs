/*
 * Edits a Part in a property grid inside an OK/Cancel dialog. Setting Current shows the part in
 * the grid. When the dialog closes with OK, the caption and category must both be non-empty.
 * Otherwise an error message is shown and closing is cancelled.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

using Calculation.Database;
using Calculation.BaseControls;

using Calculation.Controls;
using Calculation.Service;

namespace Calculation.Dialogs
{
	public class PartDialog : Calculation.BaseControls.OKCancelDialog
	{
        private Part current;
        public Part Current
        {
            get { return current; }
            set
            {
                current = value;
                // The grid edits the assigned part directly, so OnClosing checks the values typed
                // into the grid.
                pgProps.SelectedObject = value;
            }
        }

		private IxsafenPropertyGrid pgProps;

		private System.ComponentModel.IContainer components = null;

		public PartDialog()
		{
			InitializeComponent();
        }

        public PartDialog(Part part)
		{
			InitializeComponent();
            Current = part;
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Only an OK close is checked, and base.OnClosing runs only when both checks pass;
            // other results skip the base call.
            if (this.DialogResult == DialogResult.OK)
                try
                {
                    // Each failed check throws, so the catch shows its message and sets e.Cancel,
                    // keeping the dialog open; null and empty strings both fail.
                    if ((Current.Caption == null) || (Current.Caption == ""))
                        throw new Exception("Не задан заголовок");
                    if ((Current.Category == null) || (Current.Category == ""))
                        throw new Exception("Не задана категория");
                    base.OnClosing(e);
                }
                catch (Exception e1)
                {
                    global::Service.IxsafenMessage.ShowError(e1.Message);
                    e.Cancel = true;
                }
        }

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
            }
            base.Dispose(disposing);
        }

		#region Component Designer generated code
		
        private void InitializeComponent()
		{
			System.Windows.Forms.ToolStripSystemRenderer toolStripSystemRenderer1 = new System.Windows.Forms.ToolStripSystemRenderer();
			this.pgProps = new Calculation.Controls.IxsafenPropertyGrid();
			((System.ComponentModel.ISupportInitialize)(this.panel1)).BeginInit();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.pgProps);
			this.panel1.Size = new System.Drawing.Size(268, 217);
			// 
			// okCancelBar
			// 
			this.okCancelBar.Size = new System.Drawing.Size(268, 49);
			// 
			// pgProps
			// 
			this.pgProps.BackColor = System.Drawing.SystemColors.Control;
			this.pgProps.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pgProps.Location = new System.Drawing.Point(0, 0);
			this.pgProps.Margin = new System.Windows.Forms.Padding(0);
			this.pgProps.Name = "pgProps";
			this.pgProps.PropertySort = System.Windows.Forms.PropertySort.Categorized;
			this.pgProps.Renderer = toolStripSystemRenderer1;
			this.pgProps.Size = new System.Drawing.Size(268, 217);
			this.pgProps.SpliterSet = true;
			this.pgProps.TabIndex = 1;
			// 
			// PartDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.ClientSize = new System.Drawing.Size(268, 266);
			this.Name = "PartDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Редактирование папки";
			((System.ComponentModel.ISupportInitialize)(this.panel1)).EndInit();
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
