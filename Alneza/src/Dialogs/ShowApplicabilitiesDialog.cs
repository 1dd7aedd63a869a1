using System.Windows.Forms;
using Calculation.BaseControls;
using Calculation.Controls;
using Calculation.Database;

namespace Calculation.Dialogs
{
    /// <summary>
    /// Lists the objects and links that refer to a row (ShowApplicabilitiesDialogControl) above OK/Cancel:
    /// Objects holds the referring objects (column Object), Links the links (the Link in Tag).
    /// </summary>
    public class ShowApplicabilitiesDialog : OKCancelDialog
    {
        private readonly ShowApplicabilitiesDialogControl control;

        public ShowApplicabilitiesDialog(Row row)
        {
            control = new ShowApplicabilitiesDialogControl();
            control.Dock = DockStyle.Fill;
            control.RowObject = row;
            panel1.Controls.Add(control);
            Width = 700;
            Height = 500;
            FormBorderStyle = FormBorderStyle.Sizable;
            control.Fill();
        }

        public ObjectBaseList Objects
        {
            get { return control.GridObjects.RowSource as ObjectBaseList; }
        }

        public ObjectBaseList Links
        {
            get { return control.GridLinks.RowSource as ObjectBaseList; }
        }
    }
}
