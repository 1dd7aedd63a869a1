using System.Collections.Generic;
using System.Windows.Forms;

namespace Setup
{
    /// <summary>
    /// Lists the users connected to the running server and asks whether to close it anyway: Yes
    /// closes, No keeps it running.
    /// </summary>
    public class UsersForm : Form
    {
        private ListBox listUsers;

        public UsersForm()
        {
            Text = "Подключенные пользователи";
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(360, 260);
            Label label = new Label { Text = "К серверу подключены пользователи. Закрыть сервер?", Dock = DockStyle.Top, Height = 30 };
            listUsers = new ListBox { Dock = DockStyle.Fill };
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft };
            Button bNo = new Button { Text = "Нет", DialogResult = DialogResult.No };
            Button bYes = new Button { Text = "Да", DialogResult = DialogResult.Yes };
            buttons.Controls.Add(bNo);
            buttons.Controls.Add(bYes);
            Controls.Add(listUsers);
            Controls.Add(label);
            Controls.Add(buttons);
            AcceptButton = bYes;
            CancelButton = bNo;
        }

        public List<string> Users
        {
            get
            {
                List<string> users = new List<string>();
                foreach (object o in listUsers.Items)
                    users.Add((string)o);
                return users;
            }
            set
            {
                listUsers.Items.Clear();
                foreach (string user in value)
                    listUsers.Items.Add(user);
            }
        }
    }
}
