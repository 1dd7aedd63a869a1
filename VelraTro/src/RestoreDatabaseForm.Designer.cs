namespace CalculationServer
{
    partial class RestoreDatabaseForm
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
            // Only managed resources owned by the designer container are released here, and only
            // when called from Dispose rather than a finalizer.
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
            this.ixsafenLabel1 = new Calculation.BaseControls.IxsafenLabel();
            this.ixsafenLabel2 = new Calculation.BaseControls.IxsafenLabel();
            this.ixsafenLabel3 = new Calculation.BaseControls.IxsafenLabel();
            this.ixsafenLabel4 = new Calculation.BaseControls.IxsafenLabel();
            this.ptbDBFIle = new Calculation.BaseControls.IxsafenTextBox();
            this.ptbRecycleFile = new Calculation.BaseControls.IxsafenTextBox();
            this.pcbDBLogFile = new Calculation.BaseControls.IxsafenComboBox();
            this.pcbRecycleLogFile = new Calculation.BaseControls.IxsafenComboBox();
            this.pbRestore = new Calculation.BaseControls.IxsafenButton();
            ((System.ComponentModel.ISupportInitialize)(this.ptbDBFIle.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ptbRecycleFile.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pcbDBLogFile.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pcbRecycleLogFile.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // ixsafenLabel1
            // 
            this.ixsafenLabel1.Location = new System.Drawing.Point(12, 24);
            this.ixsafenLabel1.Name = "ixsafenLabel1";
            this.ixsafenLabel1.Size = new System.Drawing.Size(43, 13);
            this.ixsafenLabel1.TabIndex = 0;
            this.ixsafenLabel1.Text = "Файл БД";
            // 
            // ixsafenLabel2
            // 
            this.ixsafenLabel2.Location = new System.Drawing.Point(12, 55);
            this.ixsafenLabel2.Name = "ixsafenLabel2";
            this.ixsafenLabel2.Size = new System.Drawing.Size(69, 13);
            this.ixsafenLabel2.TabIndex = 1;
            this.ixsafenLabel2.Text = "Файл лога БД";
            // 
            // ixsafenLabel3
            // 
            this.ixsafenLabel3.Location = new System.Drawing.Point(12, 86);
            this.ixsafenLabel3.Name = "ixsafenLabel3";
            this.ixsafenLabel3.Size = new System.Drawing.Size(72, 13);
            this.ixsafenLabel3.TabIndex = 2;
            this.ixsafenLabel3.Text = "Файл корзины";
            // 
            // ixsafenLabel4
            // 
            this.ixsafenLabel4.Location = new System.Drawing.Point(12, 117);
            this.ixsafenLabel4.Name = "ixsafenLabel4";
            this.ixsafenLabel4.Size = new System.Drawing.Size(98, 13);
            this.ixsafenLabel4.TabIndex = 3;
            this.ixsafenLabel4.Text = "Файл лога корзины";
            // 
            // ptbDBFIle
            // 
            this.ptbDBFIle.Location = new System.Drawing.Point(131, 17);
            this.ptbDBFIle.Name = "ptbDBFIle";
            this.ptbDBFIle.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.ptbDBFIle.Size = new System.Drawing.Size(459, 20);
            this.ptbDBFIle.TabIndex = 4;
            this.ptbDBFIle.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.ptbDBFIle_ButtonClick);
            // 
            // ptbRecycleFile
            // 
            this.ptbRecycleFile.Location = new System.Drawing.Point(131, 79);
            this.ptbRecycleFile.Name = "ptbRecycleFile";
            this.ptbRecycleFile.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.ptbRecycleFile.Size = new System.Drawing.Size(459, 20);
            this.ptbRecycleFile.TabIndex = 6;
            this.ptbRecycleFile.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.ptbRecycleFile_ButtonClick);
            // 
            // pcbDBLogFile
            // 
            this.pcbDBLogFile.Location = new System.Drawing.Point(131, 48);
            this.pcbDBLogFile.Name = "pcbDBLogFile";
            this.pcbDBLogFile.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
            this.pcbDBLogFile.Size = new System.Drawing.Size(459, 20);
            this.pcbDBLogFile.TabIndex = 5;
            // 
            // pcbRecycleLogFile
            // 
            this.pcbRecycleLogFile.Location = new System.Drawing.Point(131, 110);
            this.pcbRecycleLogFile.Name = "pcbRecycleLogFile";
            this.pcbRecycleLogFile.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
            this.pcbRecycleLogFile.Size = new System.Drawing.Size(459, 20);
            this.pcbRecycleLogFile.TabIndex = 8;
            // 
            // pbRestore
            // 
            this.pbRestore.Location = new System.Drawing.Point(442, 158);
            this.pbRestore.Name = "pbRestore";
            this.pbRestore.Size = new System.Drawing.Size(148, 23);
            this.pbRestore.TabIndex = 9;
            this.pbRestore.Text = "Восстановить";
            this.pbRestore.DialogResult = System.Windows.Forms.DialogResult.OK;
            // 
            // RestoreDatabaseForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(604, 193);
            this.Controls.Add(this.pbRestore);
            this.Controls.Add(this.pcbRecycleLogFile);
            this.Controls.Add(this.pcbDBLogFile);
            this.Controls.Add(this.ptbRecycleFile);
            this.Controls.Add(this.ptbDBFIle);
            this.Controls.Add(this.ixsafenLabel4);
            this.Controls.Add(this.ixsafenLabel3);
            this.Controls.Add(this.ixsafenLabel2);
            this.Controls.Add(this.ixsafenLabel1);
            this.Name = "RestoreDatabaseForm";
            this.Text = "Восстановление базы данных";
            ((System.ComponentModel.ISupportInitialize)(this.ptbDBFIle.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ptbRecycleFile.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pcbDBLogFile.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pcbRecycleLogFile.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        /// <summary>
        /// Handlers in the form code reach these fields by name, so renaming them in the designer
        /// also means renaming them there.
        /// </summary>
        private Calculation.BaseControls.IxsafenLabel ixsafenLabel1;
        private Calculation.BaseControls.IxsafenLabel ixsafenLabel2;
        private Calculation.BaseControls.IxsafenLabel ixsafenLabel3;
        private Calculation.BaseControls.IxsafenLabel ixsafenLabel4;
        /// <summary>
        /// The log-file combos below are filled from this box's file choice, and their tab indexes
        /// sit between the two file boxes.
        /// </summary>
        private Calculation.BaseControls.IxsafenTextBox ptbDBFIle;
        private Calculation.BaseControls.IxsafenTextBox ptbRecycleFile;
        private Calculation.BaseControls.IxsafenComboBox pcbDBLogFile;
        private Calculation.BaseControls.IxsafenComboBox pcbRecycleLogFile;
        private Calculation.BaseControls.IxsafenButton pbRestore;
    }
}
