/*
 * Lets a property grid pick an image file through a modal open-file dialog, and paints the current
 * bitmap in the grid cell. EditValue creates the dialog on first use and keeps it in fileDialog.
 * Its filter comes from the virtual GetFileDialogDescription and GetExtensions. The chosen file is
 * decoded by the virtual LoadFromStream, so a subclass can change the label, the file types and
 * the decoding by overriding these three methods.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.IO;
using System.ComponentModel;

namespace Calculation.Controls.Converters
{
	public class ImageEditor : UITypeEditor
    {
        /// <summary>
        /// Set on the first EditValue call that finds an editor service, then reused, so the filter
        /// is built once per editor instance.
        /// </summary>
        internal FileDialog fileDialog;

        /// <summary>
        /// Joins the extensions as wildcard patterns with sep between them and none after the last.
        /// For example, {"bmp","gif"} with ";" gives "*.bmp;" from the loop and "*.bmp;*.gif" after
        /// the return. Null or empty input gives null.
        /// </summary>
        protected static string CreateExtensionsString(string[] extensions, string sep)
        {
            if (extensions == null || extensions.Length == 0)
            {
                return null;
            }

            string ext = null;
            for (int i = 0; i < extensions.Length - 1; i++)
            {
                ext = ext + "*." + extensions[i] + sep;
            }
            return ext + "*." + extensions[extensions.Length - 1];
        }

        /// <summary>
        /// Builds one entry in the "label|patterns" form that FileDialog.Filter expects, with
        /// commas in the visible part and semicolons after the bar. With the empty default label
        /// and bmp, gif it gives "(*.bmp,*.gif)|*.bmp;*.gif".
        /// </summary>
        protected static string CreateFilterEntry(ImageEditor e)
        {
            string description = e.GetFileDialogDescription();
            string extensions = CreateExtensionsString(e.GetExtensions(), ",");
            string extensionsFilter = CreateExtensionsString(e.GetExtensions(), ";");

            return description + "(" + extensions + ")|" + extensionsFilter;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            if (provider != null)
            {
                IWindowsFormsEditorService edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
                if (edSvc != null)
                {
                    if (fileDialog == null)
                    {
                        fileDialog = new OpenFileDialog();
                        string filter = CreateFilterEntry(this);
                        fileDialog.Filter = filter;
                    }

                    // Set on every call, so the dialog accepts names of missing files. Cancel
                    // leaves value unchanged, and OK with a file that does not exist sets it to
                    // null.
                    fileDialog.CheckFileExists = false;
                    fileDialog.CheckPathExists = false;
                    fileDialog.ValidateNames = false;

                    if (fileDialog.ShowDialog() == DialogResult.OK)
                    {
                        if (File.Exists(fileDialog.FileName))
                        {
                            FileStream fs = new FileStream(fileDialog.FileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                            // The result is cast to Bitmap, so a LoadFromStream override must
                            // return one.
                            value = (Bitmap)LoadFromStream(fs);
                        }
                        else
                        {
                            value = null;
                        }
                    }
                }
            }
            return value;
        }

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        protected virtual string[] GetExtensions()
        {
            return new string[] { "bmp", "gif", "jpg", "jpeg", "png", "ico" }; ;
        }

        protected virtual string GetFileDialogDescription()
        {
            return "";
        }

        public override bool GetPaintValueSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        protected virtual Image LoadFromStream(Stream stream)
        {
            return new Bitmap(stream);
        }

        public override void PaintValue(PaintValueEventArgs e)
        {
            // Only Bitmap values are painted; null or any other Image type leaves the cell empty.
            Image image = e.Value as Bitmap;
            if (image != null)
            {
                // The frame is one pixel narrower and shorter so its right and bottom lines stay
                // inside the cell; the image is then stretched over the full bounds.
                Rectangle rect = e.Bounds;
                rect.Width--;
                rect.Height--;
                e.Graphics.DrawRectangle(SystemPens.WindowFrame, rect);
                e.Graphics.DrawImage(image, e.Bounds);
            }
        }
    }

}
