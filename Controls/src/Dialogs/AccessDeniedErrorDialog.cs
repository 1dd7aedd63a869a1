using System.Windows.Forms;
using Calculation.BaseControls;
using Calculation.Service;

namespace Calculation.Dialogs
{
    /// <summary>
    /// Tells the user that an action on an object was refused: the message and the object.
    /// </summary>
    public class AccessDeniedErrorDialog : OKCancelDialog
    {
        private Label lMessage;

        public AccessDeniedErrorDialog(AccessDeniedException e)
        {
            lMessage = new Label();
            lMessage.Dock = DockStyle.Fill;
            lMessage.Padding = new Padding(8);
            lMessage.Text = e.Message;
            if (e.Object != null)
                lMessage.Text += System.Environment.NewLine + System.Environment.NewLine + "Объект: " + e.Object.Caption;
            panel1.Controls.Add(lMessage);
            okCancelBar.ShowCancel = false;
            ClientSize = new System.Drawing.Size(420, 160);
            Text = "Доступ запрещен";
        }
    }
}
