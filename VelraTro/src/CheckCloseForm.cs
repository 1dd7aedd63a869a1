using System.Drawing;
using System.Windows.Forms;

namespace CalculationServer
{
    /// <summary>
    /// Asks whether to close the server while clients are connected: Yes closes, No keeps it running.
    /// </summary>
    public class CheckCloseForm : Form
    {
        private Label label1;
        private Button bYes;
        private Button bNo;

        public CheckCloseForm()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.bYes = new Button();
            this.bNo = new Button();
            this.SuspendLayout();
            this.label1.Location = new Point(12, 12);
            this.label1.Size = new Size(300, 40);
            this.label1.Text = "К серверу подключены пользователи. Закрыть сервер?";
            this.bYes.DialogResult = DialogResult.Yes;
            this.bYes.Location = new Point(156, 60);
            this.bYes.Size = new Size(75, 23);
            this.bYes.Text = "Да";
            this.bNo.DialogResult = DialogResult.No;
            this.bNo.Location = new Point(237, 60);
            this.bNo.Size = new Size(75, 23);
            this.bNo.Text = "Нет";
            this.AcceptButton = this.bNo;
            this.CancelButton = this.bNo;
            this.ClientSize = new Size(324, 95);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.bYes);
            this.Controls.Add(this.bNo);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Сервер Alneza";
            this.ResumeLayout(false);
        }
    }
}
