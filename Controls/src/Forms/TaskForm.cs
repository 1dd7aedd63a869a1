using System;
using System.Windows.Forms;
using Service;

namespace Calculation.Forms
{
    /// <summary>
    /// Window with the program's tasks and their progress. It is the ITaskForm service: it creates
    /// the tasks, lists them until they complete and runs the background ones.
    /// </summary>
    public class TaskForm : Form, ITaskForm
    {
        private static TaskForm instance;
        private ListView lvTasks;

        public TaskForm()
        {
            lvTasks = new ListView();
            lvTasks.Dock = DockStyle.Fill;
            lvTasks.View = View.Details;
            lvTasks.FullRowSelect = true;
            lvTasks.Columns.Add("Задание", 300);
            lvTasks.Columns.Add("Выполнено", 200);
            Controls.Add(lvTasks);
            ClientSize = new System.Drawing.Size(520, 240);
            Text = "Задания";
        }

        /// <summary>
        /// The window of the program; created on first use and registered as the ITaskForm service.
        /// </summary>
        public static TaskForm Instance
        {
            get
            {
                if (instance == null || instance.IsDisposed)
                {
                    instance = new TaskForm();
                    ServiceProvider.AddService(typeof(ITaskForm), instance);
                }
                return instance;
            }
        }

        /// <summary>
        /// Adds a task that is not started yet (see Task.AddTask).
        /// </summary>
        public static Task AddTask(string taskName, bool background = false)
        {
            ITaskForm form = Instance;
            return Task.AddTask(taskName, background);
        }

        /// <summary>
        /// Lists a task made elsewhere.
        /// </summary>
        public static Task AddTask(Task task)
        {
            return ((ITaskForm)Instance).AddTask(task);
        }

        Task ITaskForm.CreateTask(bool background)
        {
            return new Task(background);
        }

        Task ITaskForm.AddTask(Task task)
        {
            ListViewItem item = new ListViewItem(new string[] { task.Name, "" });
            item.Tag = task;
            lvTasks.Items.Add(item);
            task.ProgressChanged += (sender, e) => InUIThread(() => item.SubItems[1].Text = task.Progress.ToString() + "% " + task.ProgressMessage);
            task.TaskCompleted += (sender, e) => InUIThread(() => lvTasks.Items.Remove(item));
            return task;
        }

        Task ITaskForm.AddTask(string taskName, bool background)
        {
            Task task = new Task(background);
            task.Name = taskName;
            return ((ITaskForm)this).AddTask(task);
        }

        void ITaskForm.StartTask(Task task, object argument)
        {
            task.StartTask1(argument);
        }

        // Progress and completion come from the worker's thread.
        private void InUIThread(Action action)
        {
            if (IsHandleCreated && InvokeRequired)
                BeginInvoke(action);
            else
                action();
        }
    }
}
