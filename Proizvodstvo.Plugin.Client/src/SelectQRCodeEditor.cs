/*
 * Lets a property grid pick a QR code template by name in a modal dialog. EditValue loads the
 * report documents of the active part's document-template chapter, keeps those whose Doc_Name
 * starts with "QRCode.", and lets the user choose one.
 */
using System.Drawing.Design;
using System;
using Calculation.Database;
using Service;
using System.Windows.Forms;

namespace Proizvodstvo.Plugin.Client
{
    class SelectQRCodeEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
        {
            // Modal gives the property an ellipsis button that calls EditValue.
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            var reportManager = ServiceProvider.GetService(typeof(IReportManager)) as IReportManager;
            ObjectBaseList objList = reportManager.GetReports(Part.ActivePart.FindChapter(GuidHelper.DocTemplates));
            ObjectBaseList templates = new ObjectBaseList();
            foreach (Document doc in objList)
            {
                // The dynamic Doc_Name lookup happens at run time, and only an exact-case
                // "QRCode." prefix passes, so "QRCode.Small" is kept but "qrcode.Small" is not.
                if (((dynamic)doc).Doc_Name.StartsWith("QRCode."))
                {
                    templates.Add(doc);
                }
            }
            ObjectBase res = API.SelectObject(templates, "");
            // When nothing is chosen, the original value is returned unchanged.
            if (res != null)
            {
                object BarCode_Template = ((dynamic)res).Doc_Name;
                // Only the chosen document's Doc_Name is stored in the property.
                return BarCode_Template;
            }
            else
                return value;
        }

        public override bool GetPaintValueSupported(System.ComponentModel.ITypeDescriptorContext context)
        {
            return true;
        }
    }
}
