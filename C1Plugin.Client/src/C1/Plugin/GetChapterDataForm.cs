/*
 * A small dialog for choosing which 1C catalog and group to fetch. The user picks a catalog from a
 * fixed list and may type a group name that overrides the group stored with that entry. They can
 * also tick a structure-only flag. Clicking the button passes the catalog name, the effective
 * group, the flag and a constant true to C1ImportHelper.GetAll1CObjects, then closes the form.
 */
using System;
using System.Windows.Forms;

namespace C1.Plugin
{
    public class GetChapterDataForm :
        BaseControls.IxsafenForm
    {
        private Calculation.Controls.IxsafenPanel ixsafenPanel1;
        private Calculation.BaseControls.IxsafenButton bGet;
        private Calculation.BaseControls.IxsafenTextBox tbGroup;
        private Calculation.BaseControls.IxsafenLabel ixsafenLabel2;
        private Calculation.BaseControls.IxsafenLabel ixsafenLabel1;
        private Calculation.BaseControls.IxsafenComboBox cbChapter;
        private Calculation.BaseControls.IxsafenCheckBox cbStructure;
        private System.ComponentModel.IContainer components = null;

        public GetChapterDataForm()
        {
            InitializeComponent();

            // The first entry has an empty group, which per C1Chapter.Group means every object of
            // the catalog is requested.
            this.cbChapter.Properties.Items.Add(new C1Chapter("Материалы", "Материалы", ""));
            this.cbChapter.Properties.Items.Add(new C1Chapter("Материалы", "Основные материалы", "01"));

            // Preselecting index 0 gives bGet_Click a non-null SelectedItem to cast, provided the
            // user does not clear the selection.
            this.cbChapter.SelectedIndex = 0;
        }

        private void bGet_Click(object sender, EventArgs e)
        {
            C1ImportHelper import = new C1ImportHelper();
            
            import.GetAll1CObjects(
                (this.cbChapter.SelectedItem as C1Chapter).Name,
                this.tbGroup.Text != "" ? this.tbGroup.Text : (this.cbChapter.SelectedItem as C1Chapter).Group,
                this.cbStructure.Checked, true);

            this.Close();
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
            this.tbGroup = new Calculation.BaseControls.IxsafenTextBox();
            this.ixsafenLabel2 = new Calculation.BaseControls.IxsafenLabel();
            this.ixsafenLabel1 = new Calculation.BaseControls.IxsafenLabel();
            this.cbChapter = new Calculation.BaseControls.IxsafenComboBox();
            this.bGet = new Calculation.BaseControls.IxsafenButton();
            this.cbStructure = new Calculation.BaseControls.IxsafenCheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel1)).BeginInit();
            this.ixsafenPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // ixsafenPanel1
            // 
            this.ixsafenPanel1.Controls.Add(this.cbStructure);
            this.ixsafenPanel1.Controls.Add(this.tbGroup);
            this.ixsafenPanel1.Controls.Add(this.ixsafenLabel2);
            this.ixsafenPanel1.Controls.Add(this.ixsafenLabel1);
            this.ixsafenPanel1.Controls.Add(this.cbChapter);
            this.ixsafenPanel1.Controls.Add(this.bGet);
            this.ixsafenPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ixsafenPanel1.Location = new System.Drawing.Point(0, 0);
            this.ixsafenPanel1.Name = "ixsafenPanel1";
            this.ixsafenPanel1.Size = new System.Drawing.Size(238, 180);
            this.ixsafenPanel1.TabIndex = 0;
            // 
            // tbGroup
            // 
            this.tbGroup.Location = new System.Drawing.Point(12, 88);
            this.tbGroup.Name = "tbGroup";
            this.tbGroup.Size = new System.Drawing.Size(214, 20);
            this.tbGroup.TabIndex = 6;
            // 
            // ixsafenLabel2
            // 
            this.ixsafenLabel2.Location = new System.Drawing.Point(12, 62);
            this.ixsafenLabel2.Name = "ixsafenLabel2";
            this.ixsafenLabel2.Size = new System.Drawing.Size(140, 20);
            this.ixsafenLabel2.TabIndex = 5;
            this.ixsafenLabel2.Values.Text = "Наименование группы";
            // 
            // ixsafenLabel1
            // 
            this.ixsafenLabel1.Location = new System.Drawing.Point(12, 9);
            this.ixsafenLabel1.Name = "ixsafenLabel1";
            this.ixsafenLabel1.Size = new System.Drawing.Size(173, 20);
            this.ixsafenLabel1.TabIndex = 4;
            this.ixsafenLabel1.Values.Text = "Наименование справочника";
            // 
            // cbChapter
            // 
            this.cbChapter.Location = new System.Drawing.Point(12, 35);
            this.cbChapter.Name = "cbChapter";
            this.cbChapter.Size = new System.Drawing.Size(214, 21);
            this.cbChapter.TabIndex = 3;
            this.cbChapter.Text = "ixsafenComboBox1";
            // 
            // bGet
            // 
            this.bGet.Location = new System.Drawing.Point(108, 143);
            this.bGet.Name = "bGet";
            this.bGet.Size = new System.Drawing.Size(118, 25);
            this.bGet.TabIndex = 2;
            this.bGet.Values.Text = "Получить данные";
            this.bGet.Click += new System.EventHandler(this.bGet_Click);
            // 
            // cbStructure
            // 
            this.cbStructure.Location = new System.Drawing.Point(12, 117);
            this.cbStructure.Name = "cbStructure";
            this.cbStructure.Size = new System.Drawing.Size(122, 20);
            this.cbStructure.TabIndex = 7;
            this.cbStructure.Values.Text = "Только структура";
            // 
            // GetChapterDataForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(238, 180);
            this.Controls.Add(this.ixsafenPanel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "GetChapterDataForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Получение данных";
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel1)).EndInit();
            this.ixsafenPanel1.ResumeLayout(false);
            this.ixsafenPanel1.PerformLayout();
            this.ResumeLayout(false);
        }
    }

    /// <summary>
    /// Pairs a 1C catalog name and group with the caption the combo box shows for them.
    /// </summary>
    class C1Chapter
    {
        private string group;
        /// <summary>
        /// Группа из 1С, из которой будут получены данные. Если ""- то получены все объекты из 1С.
        /// </summary>
        public string Group
        {
            get { return group; }
            set { group = value; }
        }

        private string name;
        /// <summary>
        /// Справочник из 1С, из которого будут получены данные.
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        private string caption;
        /// <summary>
        /// Отобразимое имя группы.
        /// </summary>
        public string Caption
        {
            get { return caption; }
            set { caption = value; }
        }

        public C1Chapter(string name, string caption, string group)
        {
            this.Name = name;
            this.Caption =caption;
            this.Group = group;
        }

        /// <summary>
        /// The combo box calls ToString to draw its items, so this is what makes Caption visible
        /// instead of the type name.
        /// </summary>
        public override string ToString()
        {
            return this.caption;
        }
    }
}
