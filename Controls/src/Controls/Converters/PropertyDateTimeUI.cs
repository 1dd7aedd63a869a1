/*
 * Drop-down panel for editing a date and time with a DateTimePicker and a button that closes the
 * drop-down. Value maps straight to the picker. The button calls CloseDropDown on the service
 * given to the second constructor; the parameterless one leaves it unset. The panel follows its
 * parent to keep a FormClosing subscription on a hosting form, and drops that subscription on
 * disposal.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Calculation.BaseControls;

namespace Calculation.Controls.Converters
{
    public class PropertyDateTimeUI : System.Windows.Forms.UserControl
    {
        private System.Windows.Forms.Design.IWindowsFormsEditorService edSvc;
        private IxsafenButton alnezaButton1;
        private System.Windows.Forms.DateTimePicker dateTimePicker;
        private System.ComponentModel.IContainer components = null;
        private Form subscribedForm;

        public PropertyDateTimeUI() : base()
        {
            InitializeComponent();
            this.ParentChanged += new EventHandler(ScriptUI_ParentChanged);
        }

        /// <summary>
        /// Subscribes to FormClosing only when the direct parent is a form; the subscription to a
        /// previous parent form is removed when the parent changes.
        /// </summary>
        private void ScriptUI_ParentChanged(object sender, EventArgs e)
        {
            if (subscribedForm != null)
            {
                // Removing with a new delegate works because delegates for the same method and
                // target compare equal.
                subscribedForm.FormClosing -= new FormClosingEventHandler(ScriptUI_FormClosing);
                subscribedForm = null;
            }
            if (Parent is Form)
            {
                subscribedForm = Parent as Form;
                subscribedForm.FormClosing += new FormClosingEventHandler(ScriptUI_FormClosing);
            }
        }

        private void ScriptUI_FormClosing(object sender, FormClosingEventArgs e)
        {
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so the child controls exist and
        /// ParentChanged is hooked before the service is stored.
        /// </summary>
        public PropertyDateTimeUI(System.Windows.Forms.Design.IWindowsFormsEditorService edSvc) : this()
        {
            this.edSvc = edSvc;
        }

        /// <summary>
        /// Both directions go straight to the picker, so setting a date outside its MinDate–MaxDate
        /// range throws as the picker does.
        /// </summary>
        public System.DateTime Value
        {
            get { return dateTimePicker.Value; }
            set { dateTimePicker.Value = value; }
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
            // Unhooking here stops the form's FormClosing list from still referencing this
            // disposed panel.
            if (disposing && subscribedForm != null)
            {
                subscribedForm.FormClosing -= new FormClosingEventHandler(ScriptUI_FormClosing);
                subscribedForm = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The button is anchored bottom-right and the picker stretches with the width. The custom
        /// format shows day, full month name and year, then hour and minute on a 24-hour clock.
        /// </summary>
        private void InitializeComponent()
        {
            this.alnezaButton1 = new Calculation.BaseControls.IxsafenButton();
            this.dateTimePicker = new System.Windows.Forms.DateTimePicker();
            this.SuspendLayout();
            // 
            // alnezaButton1
            // 
            this.alnezaButton1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.alnezaButton1.Location = new System.Drawing.Point(82, 29);
            this.alnezaButton1.Name = "alnezaButton1";
            this.alnezaButton1.Size = new System.Drawing.Size(90, 25);
            this.alnezaButton1.TabIndex = 1;
            this.alnezaButton1.Values.Text = "Закрыть";
            this.alnezaButton1.Click += new System.EventHandler(this.alnezaButton1_Click);
            // 
            // dateTimePicker
            // 
            this.dateTimePicker.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            // Mono draws no days in a calendar of the picker's own font; it draws them in a drop-down's (menu) font.
            this.dateTimePicker.CalendarFont = System.Drawing.SystemFonts.MenuFont;
            this.dateTimePicker.CustomFormat = "dd\' \'MMMM\' \'yyyy \',\'HH\':\'mm";
            this.dateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dateTimePicker.Location = new System.Drawing.Point(3, 3);
            this.dateTimePicker.Name = "dateTimePicker";
            this.dateTimePicker.Size = new System.Drawing.Size(169, 20);
            this.dateTimePicker.TabIndex = 2;
            // 
            // PropertyDateTimeUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.dateTimePicker);
            this.Controls.Add(this.alnezaButton1);
            this.Name = "PropertyDateTimeUI";
            this.Size = new System.Drawing.Size(175, 59);
            this.ResumeLayout(false);
        }
    }
}
