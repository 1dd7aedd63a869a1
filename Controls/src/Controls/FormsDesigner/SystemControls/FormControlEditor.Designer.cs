using Calculation.Controls.FormsDesigner.Controls;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Calculation.Controls.FormsDesigner.SystemControls
{
    partial class FormControlEditor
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

        #region Код, автоматически созданный конструктором компонентов

        /// <summary> 
        /// Требуемый метод для поддержки конструктора — не изменяйте 
        /// содержимое этого метода с помощью редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            this.formTextBox1 = new FormTextBox();
            this.formTextBox2 = new FormTextBox();
            this.SuspendLayout();
            // 
            // formTextBox1
            // 
            this.formTextBox1.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
            this.formTextBox1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(219)))), ((int)(((byte)(255)))));
            this.formTextBox1.Index = 0;
            this.formTextBox1.LabelPosition = LabelPositionEnum.Top;
            this.formTextBox1.Location = new System.Drawing.Point(14, 14);
            this.formTextBox1.Name = "formTextBox1";
            this.formTextBox1.PropName = "FormCaption";
            this.formTextBox1.Size = new System.Drawing.Size(517, 40);
            this.formTextBox1.TabIndex = 0;
            // 
            // formTextBox2
            // 
            this.formTextBox2.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
            this.formTextBox2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(219)))), ((int)(((byte)(255)))));
            this.formTextBox2.Index = 0;
            this.formTextBox2.LabelPosition = LabelPositionEnum.Top;
            this.formTextBox2.Location = new System.Drawing.Point(14, 78);
            this.formTextBox2.Name = "formTextBox2";
            this.formTextBox2.PropName = "Name";
            this.formTextBox2.Size = new System.Drawing.Size(517, 40);
            this.formTextBox2.TabIndex = 1;
            // 
            // FormControlEditor
            // 
            this.Controls.Add(this.formTextBox2);
            this.Controls.Add(this.formTextBox1);
            this.Name = "FormControlEditor";
            this.Size = new System.Drawing.Size(572, 242);
            this.ResumeLayout(false);

        }

        #endregion
        private FormTextBox formTextBox1;
        private FormTextBox formTextBox2;
    }
}
