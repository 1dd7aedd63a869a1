/*
 * Places a page-editing control beside a horizontal ruler along the top and a vertical ruler down
 * the left, and keeps that control filling the rest of the client area. The page set on this
 * control is handed straight to the inner control. The rulers are internal, and
 * DocumentItemControl.Refresh repaints both when its parent is a Sheet.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using Ac.Sheets;
using QuadeDor.Items;

namespace QuadeDor.Designer
{
    public class Sheet : UserControl
    {
        PageItem page = null;
        internal Ruler vRuler;
        internal Ruler hRuler;
        internal SheetItemControl sheetItemControl;
        private System.ComponentModel.IContainer components = null;

        public Sheet()
        {
            // InitializeComponent creates sheetItemControl. The Page setter and OnSizeChanged both
            // use it, so it must run first.
            InitializeComponent();
        }

        internal PageItem Page
        {
            get { return page; }
            set
            {
                page = value;
                // The page is passed on to the inner control every time it is set.
                sheetItemControl.Page = page;


            }
        }
        private DesignerForm DesignerForm
        {
            get
            {
                // Returns the nearest DesignerForm among the ancestors, or null if there is none.
                for (Control control = this.Parent; control != null; control = control.Parent)
                {
                    if (control is DesignerForm) return control as DesignerForm;
                }
                return null;
            }
        }


        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // Leaves a 20-pixel strip at the top and left for the rulers, which are 20 pixels
            // thick.
            Rectangle rect = Rectangle.FromLTRB(20, 20, this.ClientSize.Width, this.ClientSize.Height);
            // Example: a 506x486 client gives bounds from (20,20) to (506,486), a 486x466 control,
            // which matches the designer sizes.
            sheetItemControl.Bounds = rect;
        }

        private void UpdateLayout()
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
            this.sheetItemControl = new SheetItemControl();
            this.hRuler = new Ruler();
            this.vRuler = new Ruler();
            this.SuspendLayout();
            // 
            // sheetItemControl
            // 
            this.sheetItemControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.sheetItemControl.CreationItem = null;
            this.sheetItemControl.Location = new System.Drawing.Point(20, 20);
            this.sheetItemControl.Name = "sheetItemControl";
            this.sheetItemControl.PageLocation = new System.Drawing.Point(0, 0);
            this.sheetItemControl.Size = new System.Drawing.Size(486, 466);
            this.sheetItemControl.TabIndex = 2;
            // 
            // hRuler
            // 
            this.hRuler.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.hRuler.Location = new System.Drawing.Point(20, 0);
            this.hRuler.Name = "hRuler";
            this.hRuler.Size = new System.Drawing.Size(486, 20);
            this.hRuler.TabIndex = 1;
            this.hRuler.Vertical = false;
            // 
            // vRuler
            // 
            this.vRuler.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            this.vRuler.Location = new System.Drawing.Point(0, 20);
            this.vRuler.Name = "vRuler";
            this.vRuler.Size = new System.Drawing.Size(20, 466);
            this.vRuler.TabIndex = 0;
            this.vRuler.Vertical = true;
            // 
            // Sheet
            // 
            this.Controls.Add(this.sheetItemControl);
            this.Controls.Add(this.hRuler);
            this.Controls.Add(this.vRuler);
            this.DoubleBuffered = true;
            this.Name = "Sheet";
            this.Size = new System.Drawing.Size(506, 486);
            this.ResumeLayout(false);
        }
    }
}
