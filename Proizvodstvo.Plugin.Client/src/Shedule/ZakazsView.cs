/*
 * A user control that shows a single ZakazsTree docked to fill it, built by the constructor.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Calculation.Database;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList;

namespace Proizvodstvo.Plugin.Client.Shedule
{
	public class ZakazsView : UserControl
	{
		public ZakazsTree ZakazsTree;
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// BeginInit/EndInit and SuspendLayout/ResumeLayout bracket the setup, so the tree and
		/// layout take the settings in one pass after all of them are set.
		/// </summary>
		private void InitializeComponent()
		{
			this.ZakazsTree = new ZakazsTree();
			((System.ComponentModel.ISupportInitialize)(this.ZakazsTree)).BeginInit();
			this.SuspendLayout();
			// 
			// ZakazsTree
			// 
			this.ZakazsTree.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ZakazsTree.Location = new System.Drawing.Point(0, 0);
			this.ZakazsTree.Name = "ZakazsTree";
			this.ZakazsTree.Size = new System.Drawing.Size(729, 430);
			this.ZakazsTree.TabIndex = 0;
			// 
			// ZakazsView
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.ZakazsTree);
			this.Name = "ZakazsView";
			this.Size = new System.Drawing.Size(729, 430);
			((System.ComponentModel.ISupportInitialize)(this.ZakazsTree)).EndInit();
			this.ResumeLayout(false);

		}
		public ZakazsView()
		{
			InitializeComponent();
		}
	}
}
