/*
 * Lets the property grid pick the Uchastok row linked to a section item. The Editor attribute on
 * UchastokDiagramItem.Uchastok points here, and the Modal style makes the grid call EditValue.
 * EditValue shows a LinkDialog over the Uchastok chapter and returns the chosen entry, null, or
 * the incoming value.
 */
using System;
using Calculation.Database;
using System.Drawing.Design;
using System.ComponentModel;
using Calculation.Controls.Dialogs;
using System.Windows.Forms;
using Service;

namespace Proizvodstvo.Plugin.Client.Diagram
{
    /// <summary>
    /// Modal single-row picker over the Uchastok chapter.
    /// </summary>
    class UchastokObjectLinkEditor : UITypeEditor
    {
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            BaseChapter chapter = Part.GetChapter("Uchastok");
            // With no Uchastok chapter, no dialog is shown and the incoming value is returned
            // unchanged.
            if (chapter != null)
            {
                LinkDialog dialog = new LinkDialog(chapter, IxsafenDateTime.MaxTime);
                // Single selection matches the one Row the Uchastok property holds.
                dialog.MultiSelect = false;
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    // OK with nothing selected clears the link to null. Cancel keeps the current
                    // value.
                    if (dialog.SelectedRows.Count > 0)
                        value = dialog.SelectedRows[0];
                    else
                        value = null;
                }
                // The selection is read before this point, so disposing the dialog here does not
                // affect the result.
                dialog.Dispose();
            }
            return value;
        }

        /// <summary>
        /// Modal style gives the property grid a button that opens EditValue.
        /// </summary>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        /// <summary>
        /// Asks the property grid to call PaintValue for the value box; this class does not
        /// override PaintValue.
        /// </summary>
        public override bool GetPaintValueSupported(ITypeDescriptorContext context)
        {
            return true;
        }
    }
}
