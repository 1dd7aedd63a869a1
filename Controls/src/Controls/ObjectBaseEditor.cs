/*
 * Property-grid editor that lets a user pick one ObjectBase in a modal link dialog. Subclasses
 * supply the chapters and time passed to the dialog; by default no chapters and the configured
 * current time are used.
 */
using System;
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using Calculation.Database;
using Calculation.Controls.Dialogs;

namespace Calculation.Controls
{
    public class ObjectBaseEditor : System.Drawing.Design.UITypeEditor
    {
        protected virtual BaseChapterList GetChapters(ObjectBase obj)
        {
            return null;
        }

        protected virtual DateTime GetTime(ObjectBase obj)
        {
            return Calculation.Service.Options.Instance.ViewOptions.CurrentTime;
        }

        /// <summary>
        /// Keeps the original value when the dialog is cancelled or nothing is selected. Otherwise
        /// it returns the first selected row, cast with as, so a row that is not an ObjectBase
        /// yields null.
        /// </summary>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            ObjectBase val = (ObjectBase)value;

            LinkDialog dlg = new LinkDialog(GetChapters(val), GetTime(val));
            dlg.MultiSelect = false;
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                if (dlg.SelectedRows != null)
                {
                    if (dlg.SelectedRows.Count > 0)
                    {
                        value = dlg.SelectedRows[0] as ObjectBase;
                    }
                }
            }
            dlg.Dispose();
            return value;
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override bool GetPaintValueSupported(ITypeDescriptorContext context)
        {
            return false;
        }

        /// <summary>
        /// Draws only a frame inset by one pixel; property grids skip it because
        /// GetPaintValueSupported returns false.
        /// </summary>
        public override void PaintValue(PaintValueEventArgs e)
        {
            Rectangle r = e.Bounds;
            r.Width--;
            r.Height--;
            e.Graphics.DrawRectangle(SystemPens.WindowFrame, r);
        }
    }
}
