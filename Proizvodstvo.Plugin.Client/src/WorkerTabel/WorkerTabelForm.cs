using System;
using System.Windows.Forms;
using Calculation;
using Calculation.Controls;
using Calculation.Database;
using Calculation.Interfaces;

namespace Proizvodstvo.Plugin.Client.WorkerTabel
{
    /// <summary>
    /// The timesheet window ("Табель рабочего времени"): a dock window around the timesheet tree of work places and days.
    /// A worker is put on a shift of the focused day cell and the sheet is saved by the window's commands.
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
            AddCommand1("WorkerTabel.Smena1", "Рабочий смены 1", null, false, null, true, null, false, null, this);
            AddCommand1("WorkerTabel.Smena2", "Рабочий смены 2", null, false, null, true, null, false, null, this);
            AddCommand1("WorkerTabel.Smena3", "Рабочий смены 3", null, false, null, true, null, false, null, this);
            AddCommand1("WorkerTabel.Save", "Сохранить табель", null, false, null, true, null, false, null, this);
            tree.LoadData(DateTime.Today);
        }

        public WorkerTabelTree Tree
        {
            get { return tree; }
        }

        // the day row of the focused cell; none while no cell is focused
        private Row FocusedDay
        {
            get { return tree.FocusedNode != null && tree.FocusedColumn != null ? tree.CurrentCellValue as Row : null; }
        }

        public override bool Execute(ICommand sender)
        {
            switch (sender.CommandName)
            {
                case "WorkerTabel.Smena1":
                case "WorkerTabel.Smena2":
                case "WorkerTabel.Smena3":
                    Row tabelRow = FocusedDay;
                    if (tabelRow == null)
                        return true;
                    Row worker = API.SelectObject(Part.GetChapter("Worker")) as Row;
                    if (worker == null)
                        return true;
                    tabelRow["Smena" + sender.CommandName.Substring(sender.CommandName.Length - 1) + "Worker"] = worker;
                    tabelRow.IsChanged = true;
                    tree.Invalidate();
                    return true;
                case "WorkerTabel.Save":
                    tree.Save();
                    tree.LoadData(tree.Date);
                    return true;
            }
            return false;
        }

        // the window's context menu offers its commands
        public override bool CanShowInContextMenu(ICommand sender)
        {
            return sender.CommandName.StartsWith("WorkerTabel.");
        }

        public override bool Status(ICommand sender)
        {
            if (sender.CommandName.StartsWith("WorkerTabel."))
            {
                sender.Visible = true;
                sender.Enabled = sender.CommandName == "WorkerTabel.Save" || FocusedDay != null;
                return true;
            }
            return false;
        }
    }
}
