/*
 * Runs a borderless pop-up form tied to a FormTextBox and closes it when the user clicks the close
 * button or clicks outside it. When shown, it focuses the panel's first control, sets the text
 * box's LockButton and subscribes to HookManager.MouseDown. A mouse-down outside the form, or on
 * the text box, runs the same close path as the button: remove the handler, close, then start the
 * text box's Timer. OnClosing also removes the handler and starts the timer when it is not
 * running, so any other way of closing ends in the same state.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Calculation.Controls.FormsDesigner.Controls
{
    public class DropDownForm : Form
    {
        /// <summary>
        /// Owning text box; this form sets its LockButton and starts its Timer on every close path.
        /// </summary>
        internal FormTextBox TextBox;
        public Panel panel;
        private IxsafenPanel ixsafenPanel1;
        private Calculation.BaseControls.IxsafenButton ixsafenButton1;
        private System.ComponentModel.IContainer components = null;

        [DllImport("user32.dll")]
        public static extern int MsgWaitForMultipleObjectsEx(int nCount, IntPtr pHandles, int dwMilliseconds, int dwWakeMask, int dwFlags);

        [DllImport("user32.dll")]
        public static extern bool ShowWindow(System.Runtime.InteropServices.HandleRef hWnd, int nCmdShow);

        public DropDownForm(FormTextBox textBox)
        {
            InitializeComponent();
            this.TextBox = textBox;
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
            if (!e.Cancel)
                Calculation.BaseControls.HookManager.MouseDown -= new MouseEventHandler(HookManager_MouseDown);
            // Covers closes that bypass the two handlers below; the Enabled check leaves a timer
            // that is already running alone.
            if (!TextBox.Timer.Enabled)
                TextBox.Timer.Start();
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Requires the panel to hold at least one control by the time the form is shown;
            // otherwise indexing Controls[0] throws.
            panel.Controls[0].Focus();
            TextBox.LockButton = true;
            // Subscribed only once the form is visible; each close path must remove it again so a
            // closed form stops receiving hook events.
            BaseControls.HookManager.MouseDown += new MouseEventHandler(HookManager_MouseDown);
        }

        protected override void OnDeactivate(EventArgs e)
        {
            base.OnDeactivate(e);
        }

        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            base.WndProc(ref m);
        }

        protected override void OnLeave(EventArgs e)
        {
            base.OnLeave(e);
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
        }

        void HookManager_MouseDown(object sender, MouseEventArgs e)
        {
            Point location = new Point(Left, Top);
            Rectangle formRectangle = new Rectangle(location, Size);
            // This first test compares a screen point with the form's Left and Top; the text box
            // rectangle below is built from Parent.PointToScreen.
            if (!formRectangle.Contains(e.Location) && TextBox.Parent != null)
            {
                Point scrLoc1 = TextBox.Parent.PointToScreen(TextBox.Location);
                Point scrLocBR1 = TextBox.Parent.PointToScreen(new Point(TextBox.Right, TextBox.Bottom));
                Rectangle rectangle1 = Rectangle.FromLTRB(scrLoc1.X, scrLoc1.Y, scrLocBR1.X, scrLocBR1.Y);

                Point scrLoc = this.Location;
                Point scrLocBR = new Point(this.Right, this.Bottom);
                Rectangle rectangle = Rectangle.FromLTRB(scrLoc.X, scrLoc.Y, scrLocBR.X, scrLocBR.Y);

                // Reached only for points outside formRectangle; a click inside the text box's
                // screen bounds also closes. For a form at (100,200) sized 284x262, a click at
                // (50,50) is outside and closes the form.
                if (rectangle1.Contains(e.Location) || !rectangle.Contains(e.Location))
                {
                    // A newly created delegate still matches the subscribed one because removal
                    // compares target and method.
                    Calculation.BaseControls.HookManager.MouseDown -= new MouseEventHandler(HookManager_MouseDown);
                    Close();
                    TextBox.Timer.Start();
                }
            }
        }

        private void ixsafenButton1_Click(object sender, EventArgs e)
        {
            Calculation.BaseControls.HookManager.MouseDown -= new MouseEventHandler(HookManager_MouseDown);
            Close();
            TextBox.Timer.Start();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.panel = new System.Windows.Forms.Panel();
            this.ixsafenPanel1 = new IxsafenPanel();
            this.ixsafenButton1 = new Calculation.BaseControls.IxsafenButton();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel1)).BeginInit();
            this.ixsafenPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel
            // 
            this.panel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel.Location = new System.Drawing.Point(0, 0);
            this.panel.Name = "panel";
            this.panel.Size = new System.Drawing.Size(284, 240);
            this.panel.TabIndex = 0;
            // 
            // ixsafenPanel1
            // 
            this.ixsafenPanel1.Controls.Add(this.ixsafenButton1);
            this.ixsafenPanel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.ixsafenPanel1.Location = new System.Drawing.Point(0, 240);
            this.ixsafenPanel1.Name = "ixsafenPanel1";
            this.ixsafenPanel1.Size = new System.Drawing.Size(284, 22);
            this.ixsafenPanel1.TabIndex = 1;
            // 
            // ixsafenButton1
            // 
            this.ixsafenButton1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ixsafenButton1.Location = new System.Drawing.Point(0, 0);
            this.ixsafenButton1.Name = "ixsafenButton1";
            this.ixsafenButton1.Size = new System.Drawing.Size(284, 22);
            this.ixsafenButton1.TabIndex = 0;
            this.ixsafenButton1.Text = "Закрыть";
            this.ixsafenButton1.Click += new System.EventHandler(this.ixsafenButton1_Click);
            // 
            // DropDownForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 262);
            this.Controls.Add(this.panel);
            this.Controls.Add(this.ixsafenPanel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "DropDownForm";
            this.ShowInTaskbar = false;
            this.Text = "DropDownForm";
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel1)).EndInit();
            this.ixsafenPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
