namespace Mail.Plugin
{
    partial class ForumCardView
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

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ForumCardView));
            this.ixsafenPanel1 = new Calculation.Controls.IxsafenPanel();
            this.newMessageControl = new Calculation.Controls.CommonControls.NewMessageControl();
            this.ixsafenPanel2 = new Calculation.Controls.IxsafenPanel();
            this.bCancel = new Calculation.BaseControls.IxsafenButton();
            this.bSend = new Calculation.BaseControls.IxsafenButton();
            this.ixsafenWebBrowser = new Calculation.Controls.CommonControls.IxsafenWebBrowser();
            this.collapsibleSplitter1 = new Calculation.Controls.CollapsibleSplitter();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenu)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel1)).BeginInit();
            this.ixsafenPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel2)).BeginInit();
            this.ixsafenPanel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // ixsafenPanel1
            // 
            this.ixsafenPanel1.Controls.Add(this.newMessageControl);
            this.ixsafenPanel1.Controls.Add(this.ixsafenPanel2);
            this.ixsafenPanel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.ixsafenPanel1.Location = new System.Drawing.Point(0, 268);
            this.ixsafenPanel1.Name = "ixsafenPanel1";
            this.ixsafenPanel1.Size = new System.Drawing.Size(583, 200);
            this.ixsafenPanel1.TabIndex = 1;
            // 
            // newMessageControl
            // 
            this.newMessageControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.newMessageControl.IsDesignMode = true;
            this.newMessageControl.Location = new System.Drawing.Point(0, 0);
            this.newMessageControl.MessageText = resources.GetString("newMessageControl.MessageText");
            this.newMessageControl.Name = "newMessageControl";
            this.newMessageControl.Size = new System.Drawing.Size(583, 169);
            this.newMessageControl.TabIndex = 1;
            // 
            // ixsafenPanel2
            // 
            this.ixsafenPanel2.Controls.Add(this.bCancel);
            this.ixsafenPanel2.Controls.Add(this.bSend);
            this.ixsafenPanel2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.ixsafenPanel2.Location = new System.Drawing.Point(0, 169);
            this.ixsafenPanel2.Name = "ixsafenPanel2";
            this.ixsafenPanel2.Size = new System.Drawing.Size(583, 31);
            this.ixsafenPanel2.TabIndex = 0;
            // 
            // bCancel
            // 
            this.bCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.bCancel.Location = new System.Drawing.Point(490, 3);
            this.bCancel.Name = "bCancel";
            this.bCancel.Size = new System.Drawing.Size(90, 25);
            this.bCancel.TabIndex = 0;
            this.bCancel.Text = "Отменить";
            this.bCancel.Click += new System.EventHandler(this.bCancel_Click);
            // 
            // bSend
            // 
            this.bSend.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.bSend.Location = new System.Drawing.Point(394, 3);
            this.bSend.Name = "bSend";
            this.bSend.Size = new System.Drawing.Size(90, 25);
            this.bSend.TabIndex = 0;
            this.bSend.Text = "Отправить";
            this.bSend.Click += new System.EventHandler(this.bSend_Click);
            // 
            // ixsafenWebBrowser
            // 
            this.ixsafenWebBrowser.AllowWebBrowserDrop = false;
            this.ixsafenWebBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ixsafenWebBrowser.IsWebBrowserContextMenuEnabled = false;
            this.ixsafenWebBrowser.Location = new System.Drawing.Point(0, 0);
            this.ixsafenWebBrowser.MinimumSize = new System.Drawing.Size(20, 20);
            this.ixsafenWebBrowser.Name = "ixsafenWebBrowser";
            this.ixsafenWebBrowser.Size = new System.Drawing.Size(583, 260);
            this.ixsafenWebBrowser.TabIndex = 2;
            this.ixsafenWebBrowser.Navigating += new System.Windows.Forms.WebBrowserNavigatingEventHandler(this.ixsafenWebBrowser_Navigating);
            // 
            // collapsibleSplitter1
            // 
            this.collapsibleSplitter1.AnimationDelay = 20;
            this.collapsibleSplitter1.AnimationStep = 20;
            this.collapsibleSplitter1.BorderStyle3D = System.Windows.Forms.Border3DStyle.Flat;
            this.collapsibleSplitter1.ControlToHide = this.newMessageControl;
            this.collapsibleSplitter1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.collapsibleSplitter1.ExpandParentForm = false;
            this.collapsibleSplitter1.Location = new System.Drawing.Point(0, 260);
            this.collapsibleSplitter1.Name = "collapsibleSplitter1";
            this.collapsibleSplitter1.TabIndex = 3;
            this.collapsibleSplitter1.TabStop = false;
            this.collapsibleSplitter1.UseAnimations = false;
            this.collapsibleSplitter1.VisualStyle = Calculation.Controls.VisualStyles.Mozilla;
            // 
            // ForumCardView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ixsafenWebBrowser);
            this.Controls.Add(this.collapsibleSplitter1);
            this.Controls.Add(this.ixsafenPanel1);
            this.Name = "ForumCardView";
            this.barManagerBase.SetPopupContextMenu(this, this.popupMenu);
            this.Controls.SetChildIndex(this.ixsafenPanel1, 0);
            this.Controls.SetChildIndex(this.collapsibleSplitter1, 0);
            this.Controls.SetChildIndex(this.ixsafenWebBrowser, 0);
            ((System.ComponentModel.ISupportInitialize)(this.popupMenu)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel1)).EndInit();
            this.ixsafenPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel2)).EndInit();
            this.ixsafenPanel2.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private Calculation.Controls.IxsafenPanel ixsafenPanel1;
        private Calculation.Controls.CommonControls.IxsafenWebBrowser ixsafenWebBrowser;
        private Calculation.Controls.CommonControls.NewMessageControl newMessageControl;
        private Calculation.Controls.IxsafenPanel ixsafenPanel2;
        private Calculation.BaseControls.IxsafenButton bCancel;
        private Calculation.BaseControls.IxsafenButton bSend;
        private Calculation.Controls.CollapsibleSplitter collapsibleSplitter1;
    }
}
