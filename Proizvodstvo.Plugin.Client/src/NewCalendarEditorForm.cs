/*
 * Defines a tool window captioned "Календарь" that has no child controls yet. Both constructors
 * run InitializeComponent to set its size and caption. The constructor that takes a BaseForm also
 * hands it to the base window and first turns on owner-drawn, double-buffered painting.
 */
using System.Windows.Forms;
using Service;
using Calculation.Controls;

namespace Proizvodstvo.Plugin.Client
{
    public class NewCalendarEditorForm : IxsafenToolWindow
    {
        private System.ComponentModel.IContainer components = null;

        public NewCalendarEditorForm()
        {
            InitializeComponent();
        }

        public NewCalendarEditorForm(BaseForm form)
            : base(form)
        {
            // These styles are set before InitializeComponent so that all painting happens in
            // WM_PAINT into an off-screen buffer; the parameterless constructor skips them.
            SetStyle(System.Windows.Forms.ControlStyles.UserPaint, true);
            SetStyle(System.Windows.Forms.ControlStyles.DoubleBuffer, true);
            SetStyle(System.Windows.Forms.ControlStyles.AllPaintingInWmPaint, true);
            InitializeComponent();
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
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(559, 471);
            this.Name = "CalendarEditorForm";
            this.TabText = "Календарь";
            this.Text = "Календарь";
            this.ResumeLayout(false);
        }
    }
}
