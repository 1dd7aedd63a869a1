/*
 * Shows an ObjectCreateOptions as a date-time picker and two checkboxes, then reads them back as a
 * new ObjectCreateOptions. The constructor copies the incoming time and flags into the controls
 * and may hide the parent checkbox for some rows. The caller reads the ObjectCreateOptions
 * property once the dialog has closed.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;


using Calculation;
using Calculation.Database;
using Calculation.BaseControls;
using DevExpress.XtraEditors;
using DevExpress.XtraBars;

namespace Calculation.Dialogs
{
    public class CreateVersionDialog : OKCancelDialog
    {
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
        private IxsafenCheckBox ixsafenCheckBox1;
        private IxsafenLabel alnezaLabel1;
        private System.Windows.Forms.DateTimePicker dateTimePicker1;
        private IxsafenCheckBox ixsafenCheckBox2;

        private System.ComponentModel.IContainer components = null;

        public CreateVersionDialog(ObjectCreateOptions ObjectCreateOptions, ObjectBase obj)
        {
            // This must run first, because the control fields stay null until it creates them.
            InitializeComponent();

            // DateTimePicker throws ArgumentOutOfRangeException if the time lies outside its
            // MinDate to MaxDate range.
            dateTimePicker1.Value = ObjectCreateOptions.Time;
            ixsafenCheckBox1.Checked = ObjectCreateOptions.SetAsParent;
            ixsafenCheckBox2.Checked = ObjectCreateOptions.CreateLinks;

            // Hiding the parent checkbox does not clear it. The getter still returns the
            // SetAsParent value that was passed in.
            if (obj is Row && ((obj as Row).ChapterElement.BaseChapterFlags).HasFlag(BaseChapterFlagsEnum.ParentChapterElement))
            {
                ixsafenCheckBox1.Visible = false;
            }
        }

        public ObjectCreateOptions ObjectCreateOptions
        {
            // Each read builds a new ObjectCreateOptions from the controls. Any property not
            // copied here keeps its default, not the constructor's value.
            get
            {
                ObjectCreateOptions ObjectCreateOptions = new ObjectCreateOptions();

                ObjectCreateOptions.Time = dateTimePicker1.Value;
                ObjectCreateOptions.SetAsParent = ixsafenCheckBox1.Checked;
                // One checkbox drives both CreateObjects and CreateLinks. On input, only
                // CreateLinks sets the box, so an incoming CreateObjects value is never read.
                ObjectCreateOptions.CreateObjects = ixsafenCheckBox2.Checked;
                ObjectCreateOptions.CreateLinks = ixsafenCheckBox2.Checked;

                return ObjectCreateOptions;
            }
        }



        /// <summary>
        /// Disposes the components container only on an explicit dispose, then lets the base dialog
        /// release panel1, okCancelBar and its child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Here panel1 and okCancelBar come from OKCancelDialog. The BeginInit and SuspendLayout
        /// calls pair with the EndInit and ResumeLayout calls at the end, so all these settings are
        /// applied in one layout pass. The picker's custom format shows the day, the full month
        /// name, the year and the 24-hour time.
        /// </summary>
        private void InitializeComponent()
        {
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.dateTimePicker1 = new System.Windows.Forms.DateTimePicker();
            this.alnezaLabel1 = new IxsafenLabel();
            this.ixsafenCheckBox1 = new IxsafenCheckBox();
            this.ixsafenCheckBox2 = new IxsafenCheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.panel1)).BeginInit();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenCheckBox1.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenCheckBox2.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.ixsafenCheckBox2);
            this.panel1.Controls.Add(this.ixsafenCheckBox1);
            this.panel1.Controls.Add(this.alnezaLabel1);
            this.panel1.Controls.Add(this.dateTimePicker1);
            this.panel1.Size = new System.Drawing.Size(334, 163);
            // 
            // okCancelBar
            // 
            this.okCancelBar.Location = new System.Drawing.Point(0, 163);
            this.okCancelBar.Size = new System.Drawing.Size(334, 49);
            // 
            // dateTimePicker1
            // 
            // Mono draws no days in a calendar of the picker's own font; it draws them in a drop-down's (menu) font.
            this.dateTimePicker1.CalendarFont = System.Drawing.SystemFonts.MenuFont;
            this.dateTimePicker1.CustomFormat = "dd\' \'MMMM\' \'yyyy \',\'HH\':\'mm";
            this.dateTimePicker1.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dateTimePicker1.Location = new System.Drawing.Point(24, 35);
            this.dateTimePicker1.Name = "dateTimePicker1";
            this.dateTimePicker1.Size = new System.Drawing.Size(200, 21);
            this.dateTimePicker1.TabIndex = 0;
            // 
            // alnezaLabel1
            // 
            this.alnezaLabel1.Location = new System.Drawing.Point(24, 13);
            this.alnezaLabel1.Name = "alnezaLabel1";
            this.alnezaLabel1.Size = new System.Drawing.Size(80, 13);
            this.alnezaLabel1.TabIndex = 1;
            this.alnezaLabel1.Text = "Время создания";
            // 
            // ixsafenCheckBox1
            // 
            this.ixsafenCheckBox1.Location = new System.Drawing.Point(24, 62);
            this.ixsafenCheckBox1.Name = "ixsafenCheckBox1";
            this.ixsafenCheckBox1.Properties.Caption = "Использовать исходную версию как родителя";
            this.ixsafenCheckBox1.Size = new System.Drawing.Size(286, 19);
            this.ixsafenCheckBox1.TabIndex = 2;
            // 
            // ixsafenCheckBox2
            // 
            this.ixsafenCheckBox2.Location = new System.Drawing.Point(25, 86);
            this.ixsafenCheckBox2.Name = "ixsafenCheckBox2";
            this.ixsafenCheckBox2.Properties.Caption = "Использовать исходную версию как прототип";
            this.ixsafenCheckBox2.Size = new System.Drawing.Size(287, 19);
            this.ixsafenCheckBox2.TabIndex = 3;
            // 
            // CreateVersionDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(334, 212);
            this.Name = "CreateVersionDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Создание новой версии";
            ((System.ComponentModel.ISupportInitialize)(this.panel1)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenCheckBox1.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenCheckBox2.Properties)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
