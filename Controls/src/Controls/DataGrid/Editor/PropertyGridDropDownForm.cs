/*
 * A borderless drop-down form filled by one panel and tied to a PropertyGridEditorControl. When
 * shown, it sets the owner's LockButton and subscribes to the global HookManager mouse-down event.
 * A press outside the form's rectangle unsubscribes, closes the form and starts the owner's Timer.
 * Closing by any route also unsubscribes and starts the Timer.
 */
namespace Calculation.Controls.DataGrid.Editor
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using System.ComponentModel;
    using Calculation.BaseControls;

    public class PropertyGridDropDownForm : Form
    {
        internal PropertyGridEditorControl TextBox;
        public Panel panel;
        IContainer components = null;

        public PropertyGridDropDownForm(PropertyGridEditorControl textBox)
        {
            this.InitializeComponent();
            TextBox = textBox;
            
        }

     

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            HookManager.MouseDown -= new System.Windows.Forms.MouseEventHandler(this.HookManager_MouseDown);
            TextBox.Timer.Start();

        }

        
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            TextBox.LockButton = true;
            // If subscribing throws, the error is ignored and the form stays open without closing
            // on outside clicks.
            try 
            {
                HookManager.MouseDown += new System.Windows.Forms.MouseEventHandler(this.HookManager_MouseDown); 
            }
            catch
            {                 
            }
         
        }

        private void HookManager_MouseDown(object sender, MouseEventArgs e)
        {
            // The rectangle is built from Left/Top and Size, so for a 284x262 form at (50,60) a
            // click at (400,100) falls outside and closes it.
            Point PT = new Point(this.Left, this.Top);
            Rectangle rc = new Rectangle(PT, this.Size);
            if (!rc.Contains(e.Location))
            {
                HookManager.MouseDown -= new System.Windows.Forms.MouseEventHandler(this.HookManager_MouseDown);
                this.Close();
                TextBox.Timer.Start();
            }

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-style layout: a fill-docked, single-bordered panel inside a 284x262 client
        /// area, with no title bar and no taskbar entry.
        /// </summary>
        private void InitializeComponent()
        {          
            this.panel = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            this.panel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel.Location = new System.Drawing.Point(0, 0);
            this.panel.Name = "panel";
            this.panel.Size = new System.Drawing.Size(284, 262);
            this.panel.TabIndex = 0;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 262);
            this.Controls.Add(this.panel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "DropDownForm";
            this.ShowInTaskbar = false;
            this.Text = "DropDownForm";
            this.ResumeLayout(false);

        }



     

    }
}
