using System.Windows.Forms;

namespace Calculation.Controls.CommonControls
{
	partial class ContentFormGrid
	{
		private DevExpress.XtraBars.PopupMenu popupMenu;
		private DevExpress.XtraBars.BarCheckItem barCheckItem1;
		private DevExpress.XtraBars.BarButtonItem barButtonItem1;
		private DevExpress.XtraBars.BarManager barManager1;
		private DevExpress.XtraBars.BarDockControl barDockControl1;
		private DevExpress.XtraBars.BarDockControl barDockControl2;
		private DevExpress.XtraBars.BarDockControl barDockControl3;
		private DevExpress.XtraBars.BarDockControl barDockControl4;
		private System.ComponentModel.IContainer components;


		private void InitializeComponent ()
		{
			this.popupMenu = new DevExpress.XtraBars.PopupMenu ();
			this.barCheckItem1 = new DevExpress.XtraBars.BarCheckItem ();
			this.barButtonItem1 = new DevExpress.XtraBars.BarButtonItem ();
			this.barManager1 = new DevExpress.XtraBars.BarManager ();
			this.barDockControl1 = new DevExpress.XtraBars.BarDockControl ();
			this.barDockControl2 = new DevExpress.XtraBars.BarDockControl ();
			this.barDockControl3 = new DevExpress.XtraBars.BarDockControl ();
			this.barDockControl4 = new DevExpress.XtraBars.BarDockControl ();
			( (System.ComponentModel.ISupportInitialize)( this.panel1 ) ).BeginInit ();
			( (System.ComponentModel.ISupportInitialize)( this.contextMenu ) ).BeginInit ();
			( (System.ComponentModel.ISupportInitialize)( this.popupMenu ) ).BeginInit ();
			( (System.ComponentModel.ISupportInitialize)( this.barManager1 ) ).BeginInit ();
			( (System.ComponentModel.ISupportInitialize)( this ) ).BeginInit ();
			this.SuspendLayout ();
			// 
			// panel1
			// 
			this.panel1.Location = new System.Drawing.Point ( 0, 31 );
			this.panel1.Size = new System.Drawing.Size ( 546, 275 );
			// 
			// popupMenu
			// 
			this.popupMenu.LinksPersistInfo.AddRange ( new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.barCheckItem1),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItem1)} );
			this.popupMenu.Manager = this.barManager1;
			this.popupMenu.Name = "popupMenu";
			// 
			// barCheckItem1
			// 
			this.barCheckItem1.Caption = "34";
			this.barCheckItem1.Id = 0;
			this.barCheckItem1.Name = "barCheckItem1";
			// 
			// barButtonItem1
			// 
			this.barButtonItem1.Caption = "barButtonItem1";
			this.barButtonItem1.Id = 1;
			this.barButtonItem1.Name = "barButtonItem1";
			// 
			// barManager1
			// 
			this.barManager1.DockControls.Add ( this.barDockControl1 );
			this.barManager1.DockControls.Add ( this.barDockControl2 );
			this.barManager1.DockControls.Add ( this.barDockControl3 );
			this.barManager1.DockControls.Add ( this.barDockControl4 );
			this.barManager1.Form = this;
			this.barManager1.Items.AddRange ( new DevExpress.XtraBars.BarItem[] {
            this.barCheckItem1,
            this.barButtonItem1} );
			this.barManager1.MaxItemId = 2;
			// 
			// barDockControl1
			// 
			this.barDockControl1.CausesValidation = false;
			this.barDockControl1.Dock = System.Windows.Forms.DockStyle.Top;
			this.barDockControl1.Location = new System.Drawing.Point ( 0, 0 );
			this.barDockControl1.Size = new System.Drawing.Size ( 546, 0 );
			// 
			// barDockControl2
			// 
			this.barDockControl2.CausesValidation = false;
			this.barDockControl2.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.barDockControl2.Location = new System.Drawing.Point ( 0, 306 );
			this.barDockControl2.Size = new System.Drawing.Size ( 546, 0 );
			// 
			// barDockControl3
			// 
			this.barDockControl3.CausesValidation = false;
			this.barDockControl3.Dock = System.Windows.Forms.DockStyle.Left;
			this.barDockControl3.Location = new System.Drawing.Point ( 0, 0 );
			this.barDockControl3.Size = new System.Drawing.Size ( 0, 306 );
			// 
			// barDockControl4
			// 
			this.barDockControl4.CausesValidation = false;
			this.barDockControl4.Dock = System.Windows.Forms.DockStyle.Right;
			this.barDockControl4.Location = new System.Drawing.Point ( 546, 0 );
			this.barDockControl4.Size = new System.Drawing.Size ( 0, 306 );
			// 
			// ContentFormGrid
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF ( 6F, 13F );
			this.Controls.Add ( this.barDockControl3 );
			this.Controls.Add ( this.barDockControl4 );
			this.Controls.Add ( this.barDockControl2 );
			this.Controls.Add ( this.barDockControl1 );
			this.Name = "ContentFormGrid";
			this.barManager1.SetPopupContextMenu ( this, this.contextMenu );
			this.Controls.SetChildIndex ( this.barDockControl1, 0 );
			this.Controls.SetChildIndex ( this.barDockControl2, 0 );
			this.Controls.SetChildIndex ( this.barDockControl4, 0 );
			this.Controls.SetChildIndex ( this.barDockControl3, 0 );
			this.Controls.SetChildIndex ( this.panel1, 0 );
			( (System.ComponentModel.ISupportInitialize)( this.panel1 ) ).EndInit ();
			( (System.ComponentModel.ISupportInitialize)( this.contextMenu ) ).EndInit ();
			( (System.ComponentModel.ISupportInitialize)( this.popupMenu ) ).EndInit ();
			( (System.ComponentModel.ISupportInitialize)( this.barManager1 ) ).EndInit ();
			( (System.ComponentModel.ISupportInitialize)( this ) ).EndInit ();
			this.ResumeLayout ( false );
			this.PerformLayout ();

		}


		#region IView Members

		public void BeginLoadData ( System.Action cancelAction )
		{
			Grid.GridView.ShowLoadingPanel ();
		}

		public void EndLoadData ()
		{
			Grid.GridView.HideLoadingPanel ();
		}
		#endregion
	}
}
