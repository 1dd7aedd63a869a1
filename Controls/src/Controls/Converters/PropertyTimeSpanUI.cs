/*
 * Drop-down panel for editing a time span as whole hours and minutes, using two numeric boxes and
 * a close button. Value builds a TimeSpan from the boxes and splits one back into them. The close
 * button uses the editor service from the second constructor. Like the date panels, it hooks
 * FormClosing on a form that is its direct parent.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Calculation.BaseControls;

namespace Calculation.Controls.Converters
{
    public class PropertyTimeSpanUI : System.Windows.Forms.UserControl
    {
        private System.Windows.Forms.Design.IWindowsFormsEditorService edSvc;
        private IxsafenButton alnezaButton1;
        private IxsafenLabel alnezaLabel1;
        private IxsafenLabel alnezaLabel2;
        private NumericUpDown numericHours;
        private NumericUpDown numericMinites;
        private System.ComponentModel.IContainer components = null;
        private Form closingForm;

        public PropertyTimeSpanUI() : base()
        {
            InitializeComponent();
            this.ParentChanged += new EventHandler(ScriptUI_ParentChanged);
        }

        /// <summary>
        /// Unhooks any previous form before hooking a new one, so the handler is attached to at
        /// most one form at a time.
        /// </summary>
        private void ScriptUI_ParentChanged(object sender, EventArgs e)
        {
            if (closingForm != null)
            {
                closingForm.FormClosing -= new FormClosingEventHandler(ScriptUI_FormClosing);
                closingForm = null;
            }
            if (Parent is Form)
            {
                closingForm = Parent as Form;
                closingForm.FormClosing += new FormClosingEventHandler(ScriptUI_FormClosing);
            }
        }

        private void ScriptUI_FormClosing(object sender, FormClosingEventArgs e)
        {
        }

        public PropertyTimeSpanUI(System.Windows.Forms.Design.IWindowsFormsEditorService edSvc) : this()
        {
            this.edSvc = edSvc;
        }

        public System.TimeSpan Value
        {
            // Seconds are always zero and days are not carried. Setting 1 day 2 h 30 min 45 s and
            // reading back gives 2 h 30 min.
            get { return new TimeSpan((int)numericHours.Value, (int)numericMinites.Value, 0); }
            // Hours and Minutes are components, not totals, so for a non-negative span they fit
            // the boxes' maxima of 23 and 59.
            set { numericHours.Value = value.Hours; numericMinites.Value = value.Minutes; }
        }

        private void alnezaButton1_Click(object sender, System.EventArgs e)
        {
            edSvc.CloseDropDown();
        }

        protected override bool ProcessDialogKey(System.Windows.Forms.Keys keyData)
        {
            return base.ProcessDialogKey(keyData);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The hour box allows up to 23 and the minute box up to 59, matching the components that
        /// Value reads and writes.
        /// </summary>
        private void InitializeComponent()
        {
            this.alnezaButton1 = new Calculation.BaseControls.IxsafenButton();
            this.alnezaLabel1 = new Calculation.BaseControls.IxsafenLabel();
            this.alnezaLabel2 = new Calculation.BaseControls.IxsafenLabel();
            this.numericHours = new System.Windows.Forms.NumericUpDown();
            this.numericMinites = new System.Windows.Forms.NumericUpDown();
            ((System.ComponentModel.ISupportInitialize)(this.numericHours)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericMinites)).BeginInit();
            this.SuspendLayout();
            // 
            // alnezaButton1
            // 
            this.alnezaButton1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.alnezaButton1.Location = new System.Drawing.Point(66, 28);
            this.alnezaButton1.Name = "alnezaButton1";
            this.alnezaButton1.Size = new System.Drawing.Size(90, 25);
            this.alnezaButton1.TabIndex = 1;
            this.alnezaButton1.Values.Text = "Закрыть";
            this.alnezaButton1.Click += new System.EventHandler(this.alnezaButton1_Click);
            // 
            // alnezaLabel1
            // 
            this.alnezaLabel1.Location = new System.Drawing.Point(53, 5);
            this.alnezaLabel1.Name = "alnezaLabel1";
            this.alnezaLabel1.Size = new System.Drawing.Size(17, 20);
            this.alnezaLabel1.TabIndex = 2;
            this.alnezaLabel1.Values.Text = "ч";
            // 
            // alnezaLabel2
            // 
            this.alnezaLabel2.Location = new System.Drawing.Point(121, 5);
            this.alnezaLabel2.Name = "alnezaLabel2";
            this.alnezaLabel2.Size = new System.Drawing.Size(33, 20);
            this.alnezaLabel2.TabIndex = 3;
            this.alnezaLabel2.Values.Text = "мин";
            // 
            // numericHours
            // 
            this.numericHours.Location = new System.Drawing.Point(3, 5);
            this.numericHours.Maximum = new decimal(new int[] {
            23,
            0,
            0,
            0});
            this.numericHours.Name = "numericHours";
            this.numericHours.Size = new System.Drawing.Size(44, 20);
            this.numericHours.TabIndex = 4;
            // 
            // numericMinites
            // 
            this.numericMinites.Location = new System.Drawing.Point(71, 5);
            this.numericMinites.Maximum = new decimal(new int[] {
            59,
            0,
            0,
            0});
            this.numericMinites.Name = "numericMinites";
            this.numericMinites.Size = new System.Drawing.Size(44, 20);
            this.numericMinites.TabIndex = 4;
            // 
            // PropertyTimeSpanUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.numericMinites);
            this.Controls.Add(this.numericHours);
            this.Controls.Add(this.alnezaLabel2);
            this.Controls.Add(this.alnezaLabel1);
            this.Controls.Add(this.alnezaButton1);
            this.Name = "PropertyTimeSpanUI";
            this.Size = new System.Drawing.Size(159, 58);
            ((System.ComponentModel.ISupportInitialize)(this.numericHours)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericMinites)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
