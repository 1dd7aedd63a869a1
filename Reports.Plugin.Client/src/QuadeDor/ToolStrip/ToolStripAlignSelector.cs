/*
 * A drop-down that hosts one AlignControl, exposed as Selector so callers can subscribe to its
 * Selected event. It closes after any pick, matches the grid's background to the renderer's
 * drop-down color when opening, and focuses the grid once shown.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace QuadeDor.ToolStrip
{
    class ToolStripAlignSelector : ToolStripDropDown
    {
        private AlignControl control = new AlignControl();

        public ToolStripAlignSelector()
        {
            Items.Add(new ToolStripControlHost(control));
            control.Selected += new TableSizeSelectedEventHandler(control_Selected);

        }

        /// <summary>
        /// Subscribed in the constructor, so it closes the drop-down before handlers that callers
        /// later attach through Selector run.
        /// </summary>
        void control_Selected(object sender, TableSizeEventArgs e)
        {
            Close();
        }

        public AlignControl Selector
        {
            get { return control; }
        }

        protected override void OnOpening(CancelEventArgs e)
        {
            base.OnOpening(e);

            // Only a ToolStripProfessionalRenderer has this color table; with any other renderer
            // the control keeps its current background.
            ToolStripProfessionalRenderer cr = Renderer as ToolStripProfessionalRenderer;
            if (cr != null)
                control.BackColor = cr.ColorTable.ToolStripDropDownBackground;
        }

        protected override void OnOpened(EventArgs e)
        {
            base.OnOpened(e);
            control.Focus();
        }
    }
}
