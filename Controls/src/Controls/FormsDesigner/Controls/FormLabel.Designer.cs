namespace Calculation.Controls.FormsDesigner.Controls
{
    public partial class FormLabel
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
            if (disposing && components != null)
            {
                components.Dispose();
            }
            objects = null;
            obj = null;
            pd = null;
            base.Dispose(disposing);
        }

        #region Код, автоматически созданный конструктором компонентов

        /// <summary> 
        /// Обязательный метод для поддержки конструктора - не изменяйте 
        /// содержимое данного метода при помощи редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelCaption = new Calculation.BaseControls.IxsafenLabel();
            this.SuspendLayout();
            // 
            // labelCaption
            // 
            this.labelCaption.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
            this.labelCaption.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.labelCaption.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
            this.labelCaption.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelCaption.Location = new System.Drawing.Point(0, 0);
            this.labelCaption.Name = "labelCaption";
            this.labelCaption.Size = new System.Drawing.Size(201, 152);
            this.labelCaption.TabIndex = 0;
            this.labelCaption.Text = "Имя свойства не зада 345 345 345 345 но 345 345 345 34 534 5 34 534 5 34 5";
            this.labelCaption.Click += new System.EventHandler(this.labelCaption_Click);
            // 
            // FormLabel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.labelCaption);
            this.Name = "FormLabel";
            this.Size = new System.Drawing.Size(201, 152);
            this.ResumeLayout(false);

        }

        #endregion

        private Calculation.BaseControls.IxsafenLabel labelCaption;
    }
}
