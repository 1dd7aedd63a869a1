using System;

namespace Calculation.Controls.Converters
{
    partial class DocumentUI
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.bLoad = new Calculation.BaseControls.IxsafenButton();
            this.bSave = new Calculation.BaseControls.IxsafenButton();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.SuspendLayout();
            // 
            // bLoad
            // 
            this.bLoad.Location = new System.Drawing.Point(99, 3);
            this.bLoad.Name = "bLoad";
            this.bLoad.Size = new System.Drawing.Size(90, 25);
            this.bLoad.TabIndex = 1;
            this.bLoad.Text = "Загрузить";
            this.bLoad.Values.ExtraText = "";
            this.bLoad.Values.Image = null;
            this.bLoad.Values.Text = "Загрузить";
            this.bLoad.Click += new System.EventHandler(this.bLoad_Click);
            // 
            // bSave
            // 
            this.bSave.Location = new System.Drawing.Point(3, 3);
            this.bSave.Name = "bSave";
            this.bSave.Size = new System.Drawing.Size(90, 25);
            this.bSave.TabIndex = 1;
            this.bSave.Text = "Сохранить";
            this.bSave.Values.ExtraText = "";
            this.bSave.Values.Image = null;
            this.bSave.Values.Text = "Сохранить";
            this.bSave.Click += new System.EventHandler(this.bSave_Click);
            // 
            // openFileDialog
            // 
            this.openFileDialog.FileName = "openFileDialog1";
            this.openFileDialog.Filter = "Все файлы | *.*";
            // 
            // saveFileDialog
            // 
            this.saveFileDialog.Filter = "Все файлы | *.*";
            // 
            // DocumentUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.bSave);
            this.Controls.Add(this.bLoad);
            this.Name = "DocumentUI";
            this.Size = new System.Drawing.Size(193, 32);
            this.ResumeLayout(false);

        }

        #endregion


        

        private void bSave_Click(object sender, EventArgs e)
        {
            saveFileDialog.FileName = doc.DocName;
            if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                System.IO.FileStream stream = new System.IO.FileStream(saveFileDialog.FileName, System.IO.FileMode.Create);
                try
                {
                    doc.CopyToStream(stream);
                }
                finally
                {
                    stream.Close();
                }
            }
            edSvc.CloseDropDown();
        }

        private void bLoad_Click(object sender, EventArgs e)
        {
            openFileDialog.FileName = doc.DocName;
            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                Value = openFileDialog.SafeFileName;
                System.IO.FileStream stream = new System.IO.FileStream(openFileDialog.FileName, System.IO.FileMode.Open);
                try
                {
                    doc.CopyFromStream(stream);
                }
                finally
                {
                    stream.Close();
                }
            }
            edSvc.CloseDropDown();
        }



        private BaseControls.IxsafenButton bLoad;

        private BaseControls.IxsafenButton bSave;

        private System.Windows.Forms.OpenFileDialog openFileDialog;

        private System.Windows.Forms.SaveFileDialog saveFileDialog;


    }
}
