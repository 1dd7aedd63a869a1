/*
 * A test form that sends a file-based request to 1C through the registered ERP connector and saves
 * the reply. The command name typed in the text box is restored from the current user's
 * "C1Test.ImportCode" property when the form opens. Import asks for a .dobj file and loads it as
 * the request. It calls the connector's CommonObjectMethod with the command name and writes the
 * result to importfrom1ctest.dobj under the application data path.
 */
using System;
using System.Windows.Forms;
using Calculation.Service;
using Calculation.Database;
using Service;

namespace C1.Plugin
{
    public class TestImportFrom1C : BaseControls.IxsafenForm
    {
        private Calculation.Controls.IxsafenPanel ixsafenPanel1;
        private Calculation.BaseControls.IxsafenButton bGet;
        private DevExpress.XtraEditors.LabelControl labelControl1;
        private DevExpress.XtraEditors.TextEdit tbIzdelie;
        private System.ComponentModel.IContainer components = null;

        public TestImportFrom1C()
        {
            InitializeComponent();
            // Restores the command name used last time by this user.
            this.ImportCode = Calculation.Database.User.CurrentUser.GetProperty("C1Test.ImportCode");
        }

        /// <summary>
        /// Has no backing field; reading or writing it goes straight to the text box, so it always
        /// reflects what is on screen.
        /// </summary>
        public string ImportCode
        {
            get
            {
                return this.tbIzdelie.Text;
            }
            set
            {
                this.tbIzdelie.Text = value;
            }
        }

        private void bGet_Click(object sender, EventArgs e)
        {
            Import();
        }

        public void Import()
        {
            // The `as` cast gives null when the registered IERPConnector is not a C1Connector, and
            // Import then returns without showing anything.
            C1Connector connector = ServiceProvider.GetService(typeof(Calculation.Database.Interfaces.IERPConnector)) as C1Connector;
            if (connector != null)
            {
                OpenFileDialog open = new OpenFileDialog();
                open.Title = "Выберите файл для импорта из 1С";
                open.DefaultExt = "dobj";
                open.Filter = "Файлы обмена с 1С (*.dobj)|*.dobj";

                if (open.ShowDialog() == DialogResult.OK)
                {
                    DObject dRequest = DObject.Load(open.FileName);
                    DObject dResult = connector.CommonObjectMethod(this.ImportCode, dRequest);
                    // The output path is fixed, so each run overwrites the previous result.
                    dResult.Save(ApplicationOptions.DataPath + @"\importfrom1ctest.dobj");
                    // Saved only after the call and the save return, so a command that throws is
                    // not remembered.
                    User.CurrentUser.SetProperty("C1Test.ImportCode", this.ImportCode);
                }

            }
        }

        private void ixsafenPanel1_Click(object sender, EventArgs e)
        {

        }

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
            this.ixsafenPanel1 = new Calculation.Controls.IxsafenPanel();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.tbIzdelie = new DevExpress.XtraEditors.TextEdit();
            this.bGet = new Calculation.BaseControls.IxsafenButton();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel1)).BeginInit();
            this.ixsafenPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tbIzdelie.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // ixsafenPanel1
            // 
            this.ixsafenPanel1.Controls.Add(this.labelControl1);
            this.ixsafenPanel1.Controls.Add(this.tbIzdelie);
            this.ixsafenPanel1.Controls.Add(this.bGet);
            this.ixsafenPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ixsafenPanel1.Location = new System.Drawing.Point(0, 0);
            this.ixsafenPanel1.Name = "ixsafenPanel1";
            this.ixsafenPanel1.Size = new System.Drawing.Size(275, 81);
            this.ixsafenPanel1.TabIndex = 0;
            this.ixsafenPanel1.Click += new System.EventHandler(this.ixsafenPanel1_Click);
            // 
            // labelControl1
            // 
            this.labelControl1.Location = new System.Drawing.Point(17, 21);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size(67, 13);
            this.labelControl1.TabIndex = 6;
            this.labelControl1.Text = "Имя команды";
            // 
            // tbIzdelie
            // 
            this.tbIzdelie.Location = new System.Drawing.Point(90, 18);
            this.tbIzdelie.Name = "tbIzdelie";
            this.tbIzdelie.Size = new System.Drawing.Size(172, 20);
            this.tbIzdelie.TabIndex = 5;
            // 
            // bGet
            // 
            this.bGet.Location = new System.Drawing.Point(142, 44);
            this.bGet.Name = "bGet";
            this.bGet.Size = new System.Drawing.Size(118, 25);
            this.bGet.TabIndex = 2;
            this.bGet.Text = "Получить данные";
            this.bGet.Click += new System.EventHandler(this.bGet_Click);
            // 
            // TestImportFrom1C
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(275, 81);
            this.Controls.Add(this.ixsafenPanel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "TestImportFrom1C";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Импорт из 1С";
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel1)).EndInit();
            this.ixsafenPanel1.ResumeLayout(false);
            this.ixsafenPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tbIzdelie.Properties)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
