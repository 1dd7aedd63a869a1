namespace Proizvodstvo.Plugin.Client.Import
{
    partial class GetObjectsDataForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GetObjectsDataForm));
            this.ixsafenPanel1 = new Calculation.Controls.IxsafenPanel();
            this.cbSostav = new DevExpress.XtraEditors.CheckEdit();
            this.cbUpdateKZ = new DevExpress.XtraEditors.CheckEdit();
            this.bSelectAll = new DevExpress.XtraEditors.SimpleButton();
            this.bSelect = new DevExpress.XtraEditors.SimpleButton();
            this.bClear = new DevExpress.XtraEditors.SimpleButton();
            this.bRefresh = new DevExpress.XtraEditors.SimpleButton();
            this.lbItems = new DevExpress.XtraEditors.CheckedListBoxControl();
            this.tbIzdelie = new DevExpress.XtraEditors.TextEdit();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.bGet = new Calculation.BaseControls.IxsafenButton();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel1)).BeginInit();
            this.ixsafenPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cbSostav.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbUpdateKZ.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lbItems)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbIzdelie.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // ixsafenPanel1
            // 
            this.ixsafenPanel1.Controls.Add(this.cbSostav);
            this.ixsafenPanel1.Controls.Add(this.cbUpdateKZ);
            this.ixsafenPanel1.Controls.Add(this.bSelectAll);
            this.ixsafenPanel1.Controls.Add(this.bSelect);
            this.ixsafenPanel1.Controls.Add(this.bClear);
            this.ixsafenPanel1.Controls.Add(this.bRefresh);
            this.ixsafenPanel1.Controls.Add(this.lbItems);
            this.ixsafenPanel1.Controls.Add(this.tbIzdelie);
            this.ixsafenPanel1.Controls.Add(this.labelControl1);
            this.ixsafenPanel1.Controls.Add(this.bGet);
            this.ixsafenPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ixsafenPanel1.Location = new System.Drawing.Point(0, 0);
            this.ixsafenPanel1.Name = "ixsafenPanel1";
            this.ixsafenPanel1.Size = new System.Drawing.Size(353, 483);
            this.ixsafenPanel1.TabIndex = 0;
            // 
            // cbSostav
            // 
            this.cbSostav.EditValue = true;
            this.cbSostav.Location = new System.Drawing.Point(10, 409);
            this.cbSostav.Name = "cbSostav";
            this.cbSostav.Properties.Caption = "Обновить состав";
            this.cbSostav.Size = new System.Drawing.Size(170, 19);
            this.cbSostav.TabIndex = 13;
            // 
            // cbUpdateKZ
            // 
            this.cbUpdateKZ.Location = new System.Drawing.Point(10, 384);
            this.cbUpdateKZ.Name = "cbUpdateKZ";
            this.cbUpdateKZ.Properties.Caption = "Обновить карты замены";
            this.cbUpdateKZ.Size = new System.Drawing.Size(170, 19);
            this.cbUpdateKZ.TabIndex = 12;
            // 
            // bSelectAll
            // 
            this.bSelectAll.Image = ((System.Drawing.Image)(resources.GetObject("bSelectAll.Image")));
            this.bSelectAll.Location = new System.Drawing.Point(301, 49);
            this.bSelectAll.Name = "bSelectAll";
            this.bSelectAll.Size = new System.Drawing.Size(40, 40);
            this.bSelectAll.TabIndex = 11;
            this.bSelectAll.ToolTip = "Выделить все";
            this.bSelectAll.Click += new System.EventHandler(this.bSelectAll_Click);
            // 
            // bSelect
            // 
            this.bSelect.Image = ((System.Drawing.Image)(resources.GetObject("bSelect.Image")));
            this.bSelect.Location = new System.Drawing.Point(301, 95);
            this.bSelect.Name = "bSelect";
            this.bSelect.Size = new System.Drawing.Size(40, 40);
            this.bSelect.TabIndex = 11;
            this.bSelect.ToolTip = "Выделить от первого выделенного";
            this.bSelect.Click += new System.EventHandler(this.bSelect_Click);
            // 
            // bClear
            // 
            this.bClear.Image = ((System.Drawing.Image)(resources.GetObject("bClear.Image")));
            this.bClear.Location = new System.Drawing.Point(301, 141);
            this.bClear.Name = "bClear";
            this.bClear.Size = new System.Drawing.Size(40, 40);
            this.bClear.TabIndex = 11;
            this.bClear.ToolTip = "Очистить выделение";
            this.bClear.Click += new System.EventHandler(this.bClear_Click);
            // 
            // bRefresh
            // 
            this.bRefresh.Image = ((System.Drawing.Image)(resources.GetObject("bRefresh.Image")));
            this.bRefresh.Location = new System.Drawing.Point(301, 3);
            this.bRefresh.Name = "bRefresh";
            this.bRefresh.Size = new System.Drawing.Size(40, 40);
            this.bRefresh.TabIndex = 11;
            this.bRefresh.ToolTip = "Обновить из 1С";
            this.bRefresh.Click += new System.EventHandler(this.bRefresh_Click);
            // 
            // lbItems
            // 
            this.lbItems.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lbItems.Location = new System.Drawing.Point(12, 3);
            this.lbItems.Name = "lbItems";
            this.lbItems.Size = new System.Drawing.Size(283, 350);
            this.lbItems.TabIndex = 10;
            // 
            // tbIzdelie
            // 
            this.tbIzdelie.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbIzdelie.Location = new System.Drawing.Point(88, 359);
            this.tbIzdelie.Name = "tbIzdelie";
            this.tbIzdelie.Size = new System.Drawing.Size(253, 20);
            this.tbIzdelie.TabIndex = 9;
            // 
            // labelControl1
            // 
            this.labelControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelControl1.Location = new System.Drawing.Point(12, 362);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size(57, 13);
            this.labelControl1.TabIndex = 8;
            this.labelControl1.Text = "Код заказа";
            // 
            // bGet
            // 
            this.bGet.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.bGet.Location = new System.Drawing.Point(223, 446);
            this.bGet.Name = "bGet";
            this.bGet.Size = new System.Drawing.Size(118, 25);
            this.bGet.TabIndex = 2;
            this.bGet.Text = "Получить данные";
            this.bGet.Click += new System.EventHandler(this.bGet_Click);
            // 
            // GetObjectsDataForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(353, 483);
            this.Controls.Add(this.ixsafenPanel1);
            this.MinimumSize = new System.Drawing.Size(359, 507);
            this.Name = "GetObjectsDataForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Получение данных";
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel1)).EndInit();
            this.ixsafenPanel1.ResumeLayout(false);
            this.ixsafenPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cbSostav.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbUpdateKZ.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lbItems)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbIzdelie.Properties)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private Calculation.Controls.IxsafenPanel ixsafenPanel1;
        private Calculation.BaseControls.IxsafenButton bGet;
        private DevExpress.XtraEditors.SimpleButton bRefresh;
        private DevExpress.XtraEditors.CheckedListBoxControl lbItems;
        private DevExpress.XtraEditors.TextEdit tbIzdelie;
        private DevExpress.XtraEditors.LabelControl labelControl1;
        private DevExpress.XtraEditors.SimpleButton bSelectAll;
        private DevExpress.XtraEditors.SimpleButton bSelect;
        private DevExpress.XtraEditors.SimpleButton bClear;
        private DevExpress.XtraEditors.CheckEdit cbSostav;
        private DevExpress.XtraEditors.CheckEdit cbUpdateKZ;
        
    }
}
