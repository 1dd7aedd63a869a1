namespace QuadeDor.Forms
{
    partial class MoveForm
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
        private void InitializeComponent()
        {
            this.ixsafenLabel1 = new Calculation.BaseControls.IxsafenLabel();
            this.tbX = new FloatTextBox();
            this.ixsafenLabel2 = new Calculation.BaseControls.IxsafenLabel();
            this.tbY = new FloatTextBox();
            this.ixsafenGroupControl1 = new Calculation.BaseControls.IxsafenGroupControl();
            this.tbOffLeft = new FloatTextBox();
            this.ixsafenLabel3 = new Calculation.BaseControls.IxsafenLabel();
            this.ixsafenLabel4 = new Calculation.BaseControls.IxsafenLabel();
            this.tbOffRight = new FloatTextBox();
            this.ixsafenGroupControl2 = new Calculation.BaseControls.IxsafenGroupControl();
            this.tbOffTop = new FloatTextBox();
            this.ixsafenLabel5 = new Calculation.BaseControls.IxsafenLabel();
            this.ixsafenLabel6 = new Calculation.BaseControls.IxsafenLabel();
            this.tbOffBottom = new FloatTextBox();
            this.ixsafenGroupControl3 = new Calculation.BaseControls.IxsafenGroupControl();
            this.tbWidth = new FloatTextBox();
            this.ixsafenLabel7 = new Calculation.BaseControls.IxsafenLabel();
            this.ixsafenLabel8 = new Calculation.BaseControls.IxsafenLabel();
            this.tbHeight = new FloatTextBox();
            ((System.ComponentModel.ISupportInitialize)(this.tbX.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbY.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenGroupControl1)).BeginInit();
            this.ixsafenGroupControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tbOffLeft.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbOffRight.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenGroupControl2)).BeginInit();
            this.ixsafenGroupControl2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tbOffTop.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbOffBottom.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenGroupControl3)).BeginInit();
            this.ixsafenGroupControl3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tbWidth.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbHeight.Properties)).BeginInit();
            this.SuspendLayout();
            //
            // ixsafenLabel1
            //
            this.ixsafenLabel1.Location = new System.Drawing.Point(11, 42);
            this.ixsafenLabel1.Name = "ixsafenLabel1";
            this.ixsafenLabel1.Size = new System.Drawing.Size(80, 13);
            this.ixsafenLabel1.TabIndex = 1;
            this.ixsafenLabel1.Text = "По горизонтали";
            //
            // tbX
            //
            this.tbX.EditValue = "0";
            this.tbX.Location = new System.Drawing.Point(103, 36);
            this.tbX.Name = "tbX";
            this.tbX.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.tbX.Properties.Appearance.Options.UseFont = true;
            this.tbX.Size = new System.Drawing.Size(130, 20);
            this.tbX.TabIndex = 2;
            this.tbX.Value = 0F;
            this.tbX.ValueChanged = true;
            //
            // ixsafenLabel2
            //
            this.ixsafenLabel2.Location = new System.Drawing.Point(11, 68);
            this.ixsafenLabel2.Name = "ixsafenLabel2";
            this.ixsafenLabel2.Size = new System.Drawing.Size(70, 13);
            this.ixsafenLabel2.TabIndex = 3;
            this.ixsafenLabel2.Text = "По вертикали";
            //
            // tbY
            //
            this.tbY.EditValue = "0";
            this.tbY.Location = new System.Drawing.Point(103, 62);
            this.tbY.Name = "tbY";
            this.tbY.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.tbY.Properties.Appearance.Options.UseFont = true;
            this.tbY.Size = new System.Drawing.Size(130, 20);
            this.tbY.TabIndex = 4;
            this.tbY.Value = 0F;
            this.tbY.ValueChanged = true;
            //
            // ixsafenGroupControl1
            //
            this.ixsafenGroupControl1.Controls.Add(this.tbX);
            this.ixsafenGroupControl1.Controls.Add(this.ixsafenLabel2);
            this.ixsafenGroupControl1.Controls.Add(this.ixsafenLabel1);
            this.ixsafenGroupControl1.Controls.Add(this.tbY);
            this.ixsafenGroupControl1.Location = new System.Drawing.Point(12, 12);
            this.ixsafenGroupControl1.Name = "ixsafenGroupControl1";
            this.ixsafenGroupControl1.Size = new System.Drawing.Size(245, 100);
            this.ixsafenGroupControl1.TabIndex = 5;
            this.ixsafenGroupControl1.Text = "Смещения";
            //
            // tbOffLeft
            //
            this.tbOffLeft.EditValue = "0";
            this.tbOffLeft.Location = new System.Drawing.Point(103, 36);
            this.tbOffLeft.Name = "tbOffLeft";
            this.tbOffLeft.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.tbOffLeft.Properties.Appearance.Options.UseFont = true;
            this.tbOffLeft.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton() });
            this.tbOffLeft.Properties.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.tb_Properties_ButtonClick);
            this.tbOffLeft.Size = new System.Drawing.Size(130, 20);
            this.tbOffLeft.TabIndex = 2;
            this.tbOffLeft.Value = 0F;
            this.tbOffLeft.ValueChanged = true;
            //
            // ixsafenLabel3
            //
            this.ixsafenLabel3.Location = new System.Drawing.Point(11, 68);
            this.ixsafenLabel3.Name = "ixsafenLabel3";
            this.ixsafenLabel3.Size = new System.Drawing.Size(37, 13);
            this.ixsafenLabel3.TabIndex = 3;
            this.ixsafenLabel3.Text = "Справа";
            //
            // ixsafenLabel4
            //
            this.ixsafenLabel4.Location = new System.Drawing.Point(11, 42);
            this.ixsafenLabel4.Name = "ixsafenLabel4";
            this.ixsafenLabel4.Size = new System.Drawing.Size(31, 13);
            this.ixsafenLabel4.TabIndex = 1;
            this.ixsafenLabel4.Text = "Слева";
            //
            // tbOffRight
            //
            this.tbOffRight.EditValue = "0";
            this.tbOffRight.Location = new System.Drawing.Point(103, 62);
            this.tbOffRight.Name = "tbOffRight";
            this.tbOffRight.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.tbOffRight.Properties.Appearance.Options.UseFont = true;
            this.tbOffRight.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton() });
            this.tbOffRight.Properties.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.tb_Properties_ButtonClick);
            this.tbOffRight.Size = new System.Drawing.Size(130, 20);
            this.tbOffRight.TabIndex = 4;
            this.tbOffRight.Value = 0F;
            this.tbOffRight.ValueChanged = true;
            //
            // ixsafenGroupControl2
            //
            this.ixsafenGroupControl2.Controls.Add(this.tbOffTop);
            this.ixsafenGroupControl2.Controls.Add(this.ixsafenLabel5);
            this.ixsafenGroupControl2.Controls.Add(this.ixsafenLabel6);
            this.ixsafenGroupControl2.Controls.Add(this.tbOffBottom);
            this.ixsafenGroupControl2.Controls.Add(this.tbOffLeft);
            this.ixsafenGroupControl2.Controls.Add(this.ixsafenLabel3);
            this.ixsafenGroupControl2.Controls.Add(this.ixsafenLabel4);
            this.ixsafenGroupControl2.Controls.Add(this.tbOffRight);
            this.ixsafenGroupControl2.Location = new System.Drawing.Point(12, 118);
            this.ixsafenGroupControl2.Name = "ixsafenGroupControl2";
            this.ixsafenGroupControl2.Size = new System.Drawing.Size(245, 148);
            this.ixsafenGroupControl2.TabIndex = 6;
            this.ixsafenGroupControl2.Text = "Отступы";
            //
            // tbOffTop
            //
            this.tbOffTop.EditValue = "0";
            this.tbOffTop.Location = new System.Drawing.Point(103, 88);
            this.tbOffTop.Name = "tbOffTop";
            this.tbOffTop.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.tbOffTop.Properties.Appearance.Options.UseFont = true;
            this.tbOffTop.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton() });
            this.tbOffTop.Properties.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.tb_Properties_ButtonClick);
            this.tbOffTop.Size = new System.Drawing.Size(130, 20);
            this.tbOffTop.TabIndex = 6;
            this.tbOffTop.Value = 0F;
            this.tbOffTop.ValueChanged = true;
            //
            // ixsafenLabel5
            //
            this.ixsafenLabel5.Location = new System.Drawing.Point(11, 120);
            this.ixsafenLabel5.Name = "ixsafenLabel5";
            this.ixsafenLabel5.Size = new System.Drawing.Size(30, 13);
            this.ixsafenLabel5.TabIndex = 7;
            this.ixsafenLabel5.Text = "Снизу";
            //
            // ixsafenLabel6
            //
            this.ixsafenLabel6.Location = new System.Drawing.Point(11, 94);
            this.ixsafenLabel6.Name = "ixsafenLabel6";
            this.ixsafenLabel6.Size = new System.Drawing.Size(37, 13);
            this.ixsafenLabel6.TabIndex = 5;
            this.ixsafenLabel6.Text = "Сверху";
            //
            // tbOffBottom
            //
            this.tbOffBottom.EditValue = "0";
            this.tbOffBottom.Location = new System.Drawing.Point(103, 114);
            this.tbOffBottom.Name = "tbOffBottom";
            this.tbOffBottom.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.tbOffBottom.Properties.Appearance.Options.UseFont = true;
            this.tbOffBottom.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton() });
            this.tbOffBottom.Properties.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.tb_Properties_ButtonClick);
            this.tbOffBottom.Size = new System.Drawing.Size(130, 20);
            this.tbOffBottom.TabIndex = 8;
            this.tbOffBottom.Value = 0F;
            this.tbOffBottom.ValueChanged = true;
            //
            // ixsafenGroupControl3
            //
            this.ixsafenGroupControl3.Controls.Add(this.tbWidth);
            this.ixsafenGroupControl3.Controls.Add(this.ixsafenLabel7);
            this.ixsafenGroupControl3.Controls.Add(this.ixsafenLabel8);
            this.ixsafenGroupControl3.Controls.Add(this.tbHeight);
            this.ixsafenGroupControl3.Location = new System.Drawing.Point(12, 272);
            this.ixsafenGroupControl3.Name = "ixsafenGroupControl3";
            this.ixsafenGroupControl3.Size = new System.Drawing.Size(245, 100);
            this.ixsafenGroupControl3.TabIndex = 7;
            this.ixsafenGroupControl3.Text = "Размеры";
            //
            // tbWidth
            //
            this.tbWidth.EditValue = "0";
            this.tbWidth.Location = new System.Drawing.Point(103, 36);
            this.tbWidth.Name = "tbWidth";
            this.tbWidth.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.tbWidth.Properties.Appearance.Options.UseFont = true;
            this.tbWidth.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton() });
            this.tbWidth.Properties.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.tb_Properties_ButtonClick);
            this.tbWidth.Size = new System.Drawing.Size(130, 20);
            this.tbWidth.TabIndex = 2;
            this.tbWidth.Value = 0F;
            this.tbWidth.ValueChanged = true;
            //
            // ixsafenLabel7
            //
            this.ixsafenLabel7.Location = new System.Drawing.Point(11, 68);
            this.ixsafenLabel7.Name = "ixsafenLabel7";
            this.ixsafenLabel7.Size = new System.Drawing.Size(37, 13);
            this.ixsafenLabel7.TabIndex = 3;
            this.ixsafenLabel7.Text = "Высота";
            //
            // ixsafenLabel8
            //
            this.ixsafenLabel8.Location = new System.Drawing.Point(11, 42);
            this.ixsafenLabel8.Name = "ixsafenLabel8";
            this.ixsafenLabel8.Size = new System.Drawing.Size(40, 13);
            this.ixsafenLabel8.TabIndex = 1;
            this.ixsafenLabel8.Text = "Ширина";
            //
            // tbHeight
            //
            this.tbHeight.EditValue = "0";
            this.tbHeight.Location = new System.Drawing.Point(103, 62);
            this.tbHeight.Name = "tbHeight";
            this.tbHeight.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.tbHeight.Properties.Appearance.Options.UseFont = true;
            this.tbHeight.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton() });
            this.tbHeight.Properties.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.tb_Properties_ButtonClick);
            this.tbHeight.Size = new System.Drawing.Size(130, 20);
            this.tbHeight.TabIndex = 4;
            this.tbHeight.Value = 0F;
            this.tbHeight.ValueChanged = true;
            //
            // MoveForm
            //
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(269, 428);
            this.Controls.Add(this.ixsafenGroupControl3);
            this.Controls.Add(this.ixsafenGroupControl2);
            this.Controls.Add(this.ixsafenGroupControl1);
            this.Name = "MoveForm";
            this.Text = "Размеры и расположение";
            this.Controls.SetChildIndex(this.ixsafenGroupControl1, 0);
            this.Controls.SetChildIndex(this.ixsafenGroupControl2, 0);
            this.Controls.SetChildIndex(this.ixsafenGroupControl3, 0);
            ((System.ComponentModel.ISupportInitialize)(this.tbX.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbY.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenGroupControl1)).EndInit();
            this.ixsafenGroupControl1.ResumeLayout(false);
            this.ixsafenGroupControl1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tbOffLeft.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbOffRight.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenGroupControl2)).EndInit();
            this.ixsafenGroupControl2.ResumeLayout(false);
            this.ixsafenGroupControl2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tbOffTop.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbOffBottom.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenGroupControl3)).EndInit();
            this.ixsafenGroupControl3.ResumeLayout(false);
            this.ixsafenGroupControl3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tbWidth.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbHeight.Properties)).EndInit();
            this.ResumeLayout(false);
        }

        private Calculation.BaseControls.IxsafenLabel ixsafenLabel1;
        private FloatTextBox tbX;
        private Calculation.BaseControls.IxsafenLabel ixsafenLabel2;
        private FloatTextBox tbY;
        private Calculation.BaseControls.IxsafenGroupControl ixsafenGroupControl1;
        private FloatTextBox tbOffLeft;
        private Calculation.BaseControls.IxsafenLabel ixsafenLabel3;
        private Calculation.BaseControls.IxsafenLabel ixsafenLabel4;
        private FloatTextBox tbOffRight;
        private Calculation.BaseControls.IxsafenGroupControl ixsafenGroupControl2;
        private FloatTextBox tbOffTop;
        private Calculation.BaseControls.IxsafenLabel ixsafenLabel5;
        private Calculation.BaseControls.IxsafenLabel ixsafenLabel6;
        private FloatTextBox tbOffBottom;
        private Calculation.BaseControls.IxsafenGroupControl ixsafenGroupControl3;
        private FloatTextBox tbWidth;
        private Calculation.BaseControls.IxsafenLabel ixsafenLabel7;
        private Calculation.BaseControls.IxsafenLabel ixsafenLabel8;
        private FloatTextBox tbHeight;
    }
}
