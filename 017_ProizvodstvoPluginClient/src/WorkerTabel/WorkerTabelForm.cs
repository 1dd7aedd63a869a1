using System.Windows.Forms;
using Calculation.Controls;

namespace Proizvodstvo.Plugin.Client.WorkerTabel
{
    /// <summary>
    /// The timesheet window ("Табель рабочего времени"): a dock window around the timesheet tree of work places and days.
    /// </summary>
    public class WorkerTabelForm : IxsafenToolWindow
    {
        private WorkerTabelTree tree;

        public WorkerTabelForm(BaseForm form)
            : base(form)
        {
            Text = "Табель рабочего времени";
            tree = new WorkerTabelTree();
            tree.form = this;
            tree.Dock = DockStyle.Fill;
            Controls.Add(tree);
            tree.RefreshData();
        }
    }
}
