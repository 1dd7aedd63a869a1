namespace Calculation.Controls.Forms
{
	partial class CardViewForm
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CardViewForm));
			this.ixsafenGroupControl = new global::Calculation.BaseControls.IxsafenGroupControl();
			this.card = new Card();
			((System.ComponentModel.ISupportInitialize)(this.ixsafenGroupControl)).BeginInit();
			this.ixsafenGroupControl.SuspendLayout();
			this.SuspendLayout();
			// 
			// ixsafenGroupControl
			// 
			this.ixsafenGroupControl.Appearance.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.ixsafenGroupControl.Appearance.Options.UseFont = true;
			this.ixsafenGroupControl.CaptionImage = ((System.Drawing.Image)(resources.GetObject("ixsafenGroupControl.CaptionImage")));
			this.ixsafenGroupControl.ShowCaption = false;
			this.ixsafenGroupControl.CaptionImagePadding = new System.Windows.Forms.Padding(0, 4, 4, 4);
			this.ixsafenGroupControl.CaptionLocation = DevExpress.Utils.Locations.Right;
			this.ixsafenGroupControl.Controls.Add(this.card);
			this.ixsafenGroupControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ixsafenGroupControl.Location = new System.Drawing.Point(0, 0);
			this.ixsafenGroupControl.Name = "ixsafenGroupControl";
			this.ixsafenGroupControl.Size = new System.Drawing.Size(609, 514);
			this.ixsafenGroupControl.TabIndex = 3;
			this.ixsafenGroupControl.Text = "ixsafenGroupControl1";
			this.ixsafenGroupControl.MouseClick += new System.Windows.Forms.MouseEventHandler(this.ixsafenGroupControl_MouseDoubleClick);
			// 
			// card
			// 
			this.card.Dock = System.Windows.Forms.DockStyle.Fill;
			this.card.Location = new System.Drawing.Point(2, 32);
			this.card.LockMessages = false;
			this.card.Name = "Card";
			this.card.Size = new System.Drawing.Size(605, 480);
			this.card.TabIndex = 2;
			this.card.UseCachedObject = false;
			this.card.CurrentViewChanged += new System.EventHandler(this.Card_CurrentViewChanged);
			// 
			// CardViewForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(609, 514);
			this.Controls.Add(this.ixsafenGroupControl);
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.Name = "CardViewForm";
			this.Text = "CardViewForm";
			((System.ComponentModel.ISupportInitialize)(this.ixsafenGroupControl)).EndInit();
			this.ixsafenGroupControl.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion
	}
}
