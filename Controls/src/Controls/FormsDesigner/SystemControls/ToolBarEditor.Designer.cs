using Calculation.Controls.FormsDesigner.Controls;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Calculation.Controls.FormsDesigner.SystemControls
{
    partial class ToolBarEditor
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
            this.formTextBox3 = new FormTextBox();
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
            this.formTextBox1.PropName = "ToolBar_Name";
            this.formTextBox1.Size = new System.Drawing.Size(345, 40);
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
            this.formTextBox2.PropName = "ToolBar_ToolBarBefore";
            this.formTextBox2.Size = new System.Drawing.Size(345, 40);
            this.formTextBox2.TabIndex = 1;
            // 
            // formTextBox3
            // 
            this.formTextBox3.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
            this.formTextBox3.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(219)))), ((int)(((byte)(255)))));
            this.formTextBox3.Index = 0;
            this.formTextBox3.LabelPosition = LabelPositionEnum.Top;
            this.formTextBox3.Location = new System.Drawing.Point(14, 147);
            this.formTextBox3.Name = "formTextBox3";
            this.formTextBox3.PropName = "ToolBar_Y";
            this.formTextBox3.Size = new System.Drawing.Size(345, 40);
            this.formTextBox3.TabIndex = 2;
            // 
            // ToolBarEditor
            // 
            this.Controls.Add(this.formTextBox3);
            this.Controls.Add(this.formTextBox2);
            this.Controls.Add(this.formTextBox1);
            this.Name = "ToolBarEditor";
            this.Size = new System.Drawing.Size(400, 250);
            this.ResumeLayout(false);

        }

        #endregion
        private FormTextBox formTextBox1;
        private FormTextBox formTextBox2;
        private FormTextBox formTextBox3;
    }
}
