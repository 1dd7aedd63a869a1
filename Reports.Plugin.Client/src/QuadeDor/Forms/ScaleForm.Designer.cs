using Calculation.BaseControls;

namespace QuadeDor.Forms
{
    partial class ScaleForm
    {
        /// <summary>
        /// Обязательная переменная конструктора.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Освободить все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Код, автоматически созданный конструктором форм Windows

        /// <summary>
        /// Требуемый метод для поддержки конструктора — не изменяйте 
        /// содержимое этого метода с помощью редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            this.ixsafenLabel1 = new Calculation.BaseControls.IxsafenLabel();
            this.tbX = new QuadeDor.Forms.FloatTextBox();
            this.ixsafenLabel2 = new Calculation.BaseControls.IxsafenLabel();
            this.tbY = new QuadeDor.Forms.FloatTextBox();
            this.cbProcent = new Calculation.BaseControls.IxsafenCheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.cbProcent.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // ixsafenLabel1
            // 
            this.ixsafenLabel1.Location = new System.Drawing.Point(12, 12);
            this.ixsafenLabel1.Name = "ixsafenLabel1";
            this.ixsafenLabel1.Size = new System.Drawing.Size(117, 13);
            this.ixsafenLabel1.TabIndex = 1;
            this.ixsafenLabel1.Text = "Размер по горизонтали";
            // 
            // tbX
            // 
            this.tbX.Location = new System.Drawing.Point(194, 8);
            this.tbX.Name = "tbX";
            this.tbX.Size = new System.Drawing.Size(100, 20);
            this.tbX.TabIndex = 2;
            this.tbX.Text = "0";
            this.tbX.Value = 0F;
            // 
            // ixsafenLabel2
            // 
            this.ixsafenLabel2.Location = new System.Drawing.Point(12, 38);
            this.ixsafenLabel2.Name = "ixsafenLabel2";
            this.ixsafenLabel2.Size = new System.Drawing.Size(107, 13);
            this.ixsafenLabel2.TabIndex = 3;
            this.ixsafenLabel2.Text = "Размер по вертикали";
            // 
            // tbY
            // 
            this.tbY.Location = new System.Drawing.Point(194, 34);
            this.tbY.Name = "tbY";
            this.tbY.Size = new System.Drawing.Size(100, 20);
            this.tbY.TabIndex = 4;
            this.tbY.Text = "0";
            this.tbY.Value = 0F;
            // 
            // cbProcent
            // 
            this.cbProcent.Location = new System.Drawing.Point(12, 60);
            this.cbProcent.Name = "cbProcent";
            this.cbProcent.Properties.Caption = "Проценты";
            this.cbProcent.Size = new System.Drawing.Size(281, 19);
            this.cbProcent.TabIndex = 5;
            // 
            // ScaleForm
            // 
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(306, 149);
            this.Controls.Add(this.cbProcent);
            this.Controls.Add(this.ixsafenLabel2);
            this.Controls.Add(this.tbY);
            this.Controls.Add(this.ixsafenLabel1);
            this.Controls.Add(this.tbX);
            this.Name = "ScaleForm";
            this.Text = "Масштабирование объектов";
            this.Controls.SetChildIndex(this.tbX, 0);
            this.Controls.SetChildIndex(this.ixsafenLabel1, 0);
            this.Controls.SetChildIndex(this.tbY, 0);
            this.Controls.SetChildIndex(this.ixsafenLabel2, 0);
            this.Controls.SetChildIndex(this.cbProcent, 0);
            ((System.ComponentModel.ISupportInitialize)(this.cbProcent.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private IxsafenLabel ixsafenLabel1;
        private FloatTextBox tbX;
        private IxsafenLabel ixsafenLabel2;
        private FloatTextBox tbY;
        private Calculation.BaseControls.IxsafenCheckBox cbProcent;
    }
}
