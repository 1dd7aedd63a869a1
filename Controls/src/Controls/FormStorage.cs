/*
 * Saves and restores a control's position and size as string user properties of the current user,
 * keyed by the control's runtime type and name. Save writes the normal-state bounds, and Load
 * reads the same keys back with simple sanity limits. For a form whose border is not resizable,
 * only the location is stored and applied. Any failure is swallowed, so both calls are best effort
 * and never throw.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using Calculation.Database;
using Calculation.Interfaces;

namespace Calculation.Controls
{
    public class FormStorage : IFormStorage
    {
        /// <summary>
        /// A non-Control argument reaches the static method as null; the resulting exception is
        /// caught there, so nothing is stored.
        /// </summary>
        void IFormStorage.Save(object control)
        {
            Save(control as Control);
        }

        void IFormStorage.Load(object control)
        {
            Load(control as Control);
        }

        public static void Save(Control control)
        {
            try
            {
                // The key includes the full type name and the control name, so two controls of one
                // type need distinct names. For example, a form of type Calculation.MainForm named
                // MainForm uses FS_Calculation.MainForm_MainForm_Location.
                string n = "FS_" + control.GetType().ToString() + "_" + control.Name + "_";
                Rectangle bounds = control.Bounds;
                // A maximized or minimized form reports its normal-state rectangle through
                // RestoreBounds, so reopening in Normal state gets a usable size and position.
                if (control is Form && ((Form)control).WindowState != FormWindowState.Normal) bounds = ((Form)control).RestoreBounds;
                User.CurrentUser.SetProperty(n + "Location", (string)TypeDescriptor.GetConverter(typeof(Point)).ConvertTo(bounds.Location, typeof(string)));
                // Any control that is not a Form counts as resizable; a form only counts if its
                // border style is Sizable or SizableToolWindow.
                bool s = true;
                if (control is Form)
                {
                    Form form = control as Form;
                    if (form.FormBorderStyle != FormBorderStyle.Sizable && form.FormBorderStyle != FormBorderStyle.SizableToolWindow)
                    {
                        s = false;
                    }
                }

                if (s) User.CurrentUser.SetProperty(n + "Size", (string)TypeDescriptor.GetConverter(typeof(Size)).ConvertTo(bounds.Size, typeof(string)));
            }
            catch { }
        }

        public static void Load(Control control)
        {
            try
            {
                string n = "FS_" + control.GetType().ToString() + "_" + control.Name + "_";
                string Location = User.CurrentUser.GetProperty(n + "Location");
                if (Location != null)
                {
                    Point p = (Point)TypeDescriptor.GetConverter(typeof(Point)).ConvertFrom(Location);
                    // Negative coordinates are pulled back to zero so the control does not open
                    // above or left of the origin.
                    if (p.X < 0) p.X = 0;
                    if (p.Y < 0) p.Y = 0;
                    control.Location = p;
                }

                bool s = true;
                if (control is Form)
                {
                    Form form = control as Form;
                    if (form.FormBorderStyle != FormBorderStyle.Sizable && form.FormBorderStyle != FormBorderStyle.SizableToolWindow)
                    {
                        s = false;
                    }
                }

                if (s)
                {
                    string Size = User.CurrentUser.GetProperty(n + "Size");
                    if (Size != null)
                    {
                        Size z = (Size)TypeDescriptor.GetConverter(typeof(Size)).ConvertFrom(Size);
                        // A stored size is applied only when both dimensions are positive.
                        if (z.Width > 0 && z.Height > 0) control.Size = z;
                    }
                }
            }
            catch { }
        }
    }
}
