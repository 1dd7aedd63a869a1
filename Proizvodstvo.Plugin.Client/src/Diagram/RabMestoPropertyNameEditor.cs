/*
 * Modal property-grid editor that picks which workplace property the label shows. It opens a
 * property selection dialog for the RabMesto chapter and returns the name of the chosen property.
 * If the dialog is cancelled or the chapter is missing, the original value is returned unchanged.
 * The using block disposes the dialog when it closes.
 */
using System;
using Calculation.Database;
using System.Drawing.Design;
using System.ComponentModel;
using Controls.Dialogs;
using System.Windows.Forms;

namespace Proizvodstvo.Plugin.Client.Diagram
{
    class RabMestoPropertyNameEditor : UITypeEditor
    {
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            BaseChapter chapter = Part.GetChapter("RabMesto");
            if (chapter != null)
            {
                using (SelectPropertyDialog dialog = new SelectPropertyDialog(chapter.Part, chapter as ChapterElement))
                {
                    if (dialog.ShowDialog() == DialogResult.OK)
                    {
                        value = dialog.Selected.Name;
                    }
                }
            }
            return value;
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override bool GetPaintValueSupported(ITypeDescriptorContext context)
        {
            return true;
        }
    }
}
