using System;
using DevExpress.XtraBars;
using System.Drawing;
using System.Windows.Forms;
using Calculation.Dialogs;
using Calculation.Database;
using Calculation.BaseControls;
using Calculation.Forms;
using Calculation.Controls;
using Calculation.Controls.Dialogs;
using Calculation.Interfaces;

namespace Calculation
{
    public class Form2 : System.Windows.Forms.Form
    {
        #region Windows разработчика

        /// <summary>
        /// Обязательная переменная конструктора.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public Form2()
        {
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.DoubleBuffer, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.UserPaint, true);
            InitializeComponent();
        }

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
        /// Требуемый метод для поддержки конструктора - не изменяйте 
        /// содержимое этого метода с помощью редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // Form2
            // 
            this.ClientSize = new System.Drawing.Size(497, 399);
            this.Name = "Form2";
            this.ResumeLayout(false);
        }

        #endregion

        private void toolStripStatusLabel2_Click(object sender, EventArgs e)
        {

        }

        private void button1_Click(object sender, EventArgs e)
        {

        }
        #endregion
    }
}
