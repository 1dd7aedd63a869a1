/*
 * Lets a property grid pick a barcode template by name in a modal dialog. EditValue loads the
 * report documents of the active part's document-template chapter, keeps those whose Doc_Name
 * starts with "BarCode.", and passes them to API.SelectObject.
 */
using System.Drawing.Design;
using System;
using Calculation.Database;
using Service;
using System.Windows.Forms;

namespace Proizvodstvo.Plugin.Client
{
    class SelectBarCodeEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
        {
            // Modal makes the property grid show an ellipsis button that opens EditValue.
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            var reportManager = ServiceProvider.GetService(typeof(IReportManager)) as IReportManager;
            ObjectBaseList objList = reportManager.GetReports(Part.ActivePart.FindChapter(GuidHelper.DocTemplates));
            ObjectBaseList templates = new ObjectBaseList();
            foreach (Document doc in objList)
            {
                // Doc_Name is looked up at run time through dynamic, and the prefix match is
                // case-sensitive, so a name like "barcode.Label" is left out.
                if (((dynamic)doc).Doc_Name.StartsWith("BarCode."))
                {
                    templates.Add(doc);
                }
            }
            ObjectBase res = API.SelectObject(templates, "");
            // A null selection returns the incoming value, so dismissing the dialog leaves the
            // property as it was.
            if (res != null)
            {
                object BarCode_Template = ((dynamic)res).Doc_Name;
                // The property receives the template's name, not the document object.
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
