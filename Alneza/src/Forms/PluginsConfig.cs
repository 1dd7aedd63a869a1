/*
 * Dialog that lists every plugin in MainForm.Plugins by name and shows the selected plugin's
 * options object in a property grid beside the list. The property grid works directly on each
 * plugin's OptionsObject. When the dialog closes with OK, every options object that is a
 * BasePluginOptions is saved.
 */
using System;
using System.Windows.Forms;
using Calculation.BaseControls;
using Service;
using Calculation.Interfaces;
using Calculation.Database;

namespace Calculation.Forms
{
	public class PluginsConfig : OKCancelDialog
	{
		private Calculation.BaseControls.BasePropertyGrid pGrid;
		private DevExpress.XtraEditors.SplitterControl splitterControl1;
		private DevExpress.XtraEditors.ListBoxControl listBox;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public PluginsConfig()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            foreach (IPlugin plugin in MainForm.Plugins)
            {
                // Each list item carries the plugin itself, so the selection handler can reach its
                // options without a lookup.
                IxsafenListBoxItem item = new IxsafenListBoxItem(plugin.PluginName, plugin);
                listBox.Items.Add(item);
            }

		}

        private void listBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Assumes every list item is an IxsafenListBoxItem wrapping an IPlugin, which the
            // constructor guarantees.
            pGrid.SelectedObject = (((listBox.SelectedItem) as IxsafenListBoxItem).Object as IPlugin).OptionsObject;
        }
        protected override void OnFormClosed(System.Windows.Forms.FormClosedEventArgs e)
        {
            // Any other result skips saving entirely, and options objects that are not
            // BasePluginOptions are never saved here.
            if(DialogResult == DialogResult.OK)
            {
                foreach (IPlugin plugin in MainForm.Plugins)
                {
                    if (plugin.OptionsObject is BasePluginOptions)
                        (plugin.OptionsObject as BasePluginOptions).Save();
                }

            }
            // The base handler runs after saving, so the saving above happens before the dialog's
            // own close handling.
            base.OnFormClosed(e);
        }
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The components container exists only if the designer added components, hence the
			// null check.
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.Windows.Forms.ToolStripSystemRenderer toolStripSystemRenderer1 = new System.Windows.Forms.ToolStripSystemRenderer();
            this.pGrid = new Calculation.BaseControls.BasePropertyGrid();
            this.listBox = new DevExpress.XtraEditors.ListBoxControl();
            this.splitterControl1 = new DevExpress.XtraEditors.SplitterControl();
            ((System.ComponentModel.ISupportInitialize)(this.panel1)).BeginInit();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.listBox)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.pGrid);
            this.panel1.Controls.Add(this.splitterControl1);
            this.panel1.Controls.Add(this.listBox);
            this.panel1.Size = new System.Drawing.Size(551, 384);
            // 
            // okCancelBar
            // 
            this.okCancelBar.Location = new System.Drawing.Point(0, 384);
            this.okCancelBar.Size = new System.Drawing.Size(551, 49);
            // 
            // pGrid
            // 
            this.pGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pGrid.Location = new System.Drawing.Point(191, 0);
            this.pGrid.Name = "pGrid";
            this.pGrid.Renderer = toolStripSystemRenderer1;
            this.pGrid.Size = new System.Drawing.Size(360, 384);
            this.pGrid.SpliterSet = false;
            this.pGrid.TabIndex = 3;
            // 
            // listBox
            // 
            this.listBox.Dock = System.Windows.Forms.DockStyle.Left;
            this.listBox.Location = new System.Drawing.Point(0, 0);
            this.listBox.Name = "listBox";
            this.listBox.Size = new System.Drawing.Size(186, 384);
            this.listBox.TabIndex = 4;
            this.listBox.SelectedIndexChanged += new System.EventHandler(this.listBox_SelectedIndexChanged);
            // 
            // splitterControl1
            // 
            this.splitterControl1.Location = new System.Drawing.Point(186, 0);
            this.splitterControl1.Name = "splitterControl1";
            this.splitterControl1.Size = new System.Drawing.Size(5, 384);
            this.splitterControl1.TabIndex = 5;
            this.splitterControl1.TabStop = false;
            // 
            // PluginsConfig
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(551, 433);
            this.Name = "PluginsConfig";
            this.Text = "Настройка плагинов";
            ((System.ComponentModel.ISupportInitialize)(this.panel1)).EndInit();
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.listBox)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion
	}
}
