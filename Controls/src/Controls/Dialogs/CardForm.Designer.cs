namespace Calculation.Controls.Dialogs
{
    partial class CardForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CardForm));
            Calculation.Controls.ControlCommandList controlCommandList1 = new Calculation.Controls.ControlCommandList();
            this.ixsafenGroupControl = new Calculation.BaseControls.IxsafenGroupControl();
            this.Card = new Calculation.Controls.Card();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenGroupControl)).BeginInit();
            this.ixsafenGroupControl.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.ixsafenGroupControl);
            this.panel1.Size = new System.Drawing.Size(848, 448);
            // 
            // ixsafenGroupControl
            // 
            this.ixsafenGroupControl.Appearance.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.ixsafenGroupControl.Appearance.Options.UseFont = true;
            this.ixsafenGroupControl.CaptionImage = ImageLoader.LoadImage("Card.png");
            this.ixsafenGroupControl.CaptionImagePadding = new System.Windows.Forms.Padding(0, 4, 4, 4);
            this.ixsafenGroupControl.CaptionLocation = DevExpress.Utils.Locations.Top;
            this.ixsafenGroupControl.Controls.Add(this.Card);
            this.ixsafenGroupControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ixsafenGroupControl.Location = new System.Drawing.Point(0, 0);
            this.ixsafenGroupControl.Name = "ixsafenGroupControl";
            this.ixsafenGroupControl.Size = new System.Drawing.Size(848, 448);
            this.ixsafenGroupControl.TabIndex = 2;
            this.ixsafenGroupControl.Text = "ixsafenGroupControl1";
            this.ixsafenGroupControl.MouseClick += new System.Windows.Forms.MouseEventHandler(this.ixsafenGroupControl_MouseClick);
            // 
            // Card
            // 
            this.Card.Commands = controlCommandList1;
            this.Card.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Card.Location = new System.Drawing.Point(2, 31);
            this.Card.LockMessages = false;
            this.Card.Name = "Card";
            this.Card.Size = new System.Drawing.Size(844, 415);
            this.Card.TabIndex = 2;
            this.Card.UseCachedObject = false;
            // 
            // CardForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(848, 495);
            this.Name = "CardForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Карточка";
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenGroupControl)).EndInit();
            this.ixsafenGroupControl.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private Calculation.BaseControls.IxsafenGroupControl ixsafenGroupControl;
        public Calculation.Controls.Card Card;
    }
}
