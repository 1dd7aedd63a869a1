/*
 * Wraps one AbortableBackgroundWorker in a task object that the application's task form can list,
 * start, cancel and abort. The static factories get an ITaskForm from ServiceProvider and let it
 * create or add the Task. They then register it in the shared static list and attach the work
 * delegate, and StartTask hands the Task to the form or to an ITasKStarter. On the worker thread,
 * bwTask_DoWork runs the DoWork subscribers, the work action and the work function in turn.
 * Completion or abort detaches the worker handlers, sets Completed for WaitExit and removes the
 * Task from the list; the Task is also the worker's ISite, so GetTask can map the worker back to
 * it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Calculation.Service;
using System.Threading;
using Service;
using Path = System.IO.Path;

namespace Calculation.Forms
{
    /// <summary>
    /// Implements ISite and IServiceProvider only so it can be assigned to the worker's Site; all
    /// their members return null, false or an empty string.
    /// </summary>
    public class Task : ISite, IServiceProvider, IDisposable
    {
        private object tag { get; set; }
        public object Tag { get => tag; set => tag = value; }

        /// <summary>
        /// Each factory overload fills one pair: workAction with completedAction, or workFunc with
        /// completedAction1.
        /// </summary>
        private Action<Task, DoWorkEventArgs> workAction;
        private Action<Task, RunWorkerCompletedEventArgs> completedAction;
        private Func<object, object> workFunc;
        private Action<object> completedAction1;

        private object argument;

        private object result;

        /// <summary>
        /// Combined delegates called from the worker callbacks; the lists below also hold each
        /// subscriber so Dispose can unsubscribe them one by one.
        /// </summary>
        private DoWorkEventHandler doWork;
        private ProgressChangedEventHandler progressChanged;
        private RunWorkerCompletedEventHandler taskCompleted;

        /// <summary>
        /// Holds every Task added by a factory and is shared across threads, so it is accessed
        /// under a lock on the list itself; entries leave it on completion or Abort.
        /// </summary>
        private static List<Task> tasks = new List<Task>();

        /// <summary>
        /// Managed id of the worker thread, set when the work starts; it stays -1 until then, so
        /// GetCurrentTask cannot match a Task that has not run.
        /// </summary>
        public int ThreadId = -1;

        /// <summary>
        /// When false, Abort only requests cancellation, and the work must stop itself by checking
        /// Cancel.
        /// </summary>
        private bool abortable = true;

        public bool Abortable
        {
            get { return abortable; }
            set { abortable = value; }
        }

        private bool completed = false;
        private bool backgroundTask = false;
        private bool hided = false;

        private List<DoWorkEventHandler> delegatesDoWork = new List<DoWorkEventHandler>();
        /// <summary>
        /// Null until Cancel is first set; after that, the explicit value overrides the worker's
        /// CancellationPending.
        /// </summary>
        private bool? cancel = null;
        private List<ProgressChangedEventHandler> delegatesProgressChanged = new List<ProgressChangedEventHandler>();
        private List<RunWorkerCompletedEventHandler> delegatesTaskCompleted = new List<RunWorkerCompletedEventHandler>();

        

        /// <summary>
        /// Finds the Task whose work runs on the calling thread by comparing ThreadId, returning
        /// the first match in list order, or null when called outside any registered task's work.
        /// </summary>
        public static Task GetCurrentTask()
        {
            lock (tasks)
            {
                foreach (Task task in tasks)
                {
                    if (task.ThreadId == Thread.CurrentThread.ManagedThreadId) return task;
                }
            }
            return null;
        }

        /// <summary>
        /// object.Equals tolerates nulls, so a null tag matches the first Task whose Tag is null.
        /// </summary>
        public static Task GetTaskByTag(Object tag)
        {
            lock (tasks)
            {
                foreach (Task task in tasks)
                {
                    if (object.Equals(task.Tag, tag)) return task;
                }
            }
            return null;
        }


        /// <summary>
        /// Works for the worker itself because Init sets the worker's Site to the Task; any other
        /// component yields its Site only if that is a Task, otherwise null.
        /// </summary>
        public static Task GetTask(object sender)
        {
            if (sender is Component) return ((Component)sender).Site as Task;
            else return null;
        }


        private AbortableBackgroundWorker bw;

        private string name = "";
        private int progress = 0;
        private string progressMessage = "";

        public Task()
        {
            Init();
        }

        public Task(bool background)
        {
            backgroundTask = background;
            Init();
        }

        /// <summary>
        /// Called by both constructors. The handlers attached here are detached on completion or
        /// abort, so running the worker again after that would call none of this Task's code.
        /// </summary>
        private void Init()
        {
            bw = new AbortableBackgroundWorker(this);
            bw.Site = this;
            bw.WorkerReportsProgress = true;
            bw.WorkerSupportsCancellation = true;
            bw.BeforeAbort += new EventHandler(bw_BeforeAbort);
            bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bwTask_RunWorkerCompleted);
            bw.ProgressChanged += new ProgressChangedEventHandler(bwTask_ProgressChanged);
            bw.DoWork += new DoWorkEventHandler(bwTask_DoWork);
        }


        /// <summary>
        /// Creates and registers the Task through AddTask(string, bool), then attaches the
        /// delegates; nothing runs until StartTask.
        /// </summary>
        public static Task AddTask(string taskName, Action<Task, DoWorkEventArgs> workAction, Action<Task, RunWorkerCompletedEventArgs> completedAction = null, bool backGround = false)
        {
            Task task = AddTask(taskName, backGround);
            task.workAction = workAction;
            task.completedAction = completedAction;
            return task;
        }

        public static Task AddTask(string taskName, Func<object, object> workFunc, Action<object> completedAction = null, bool backGround = false)
        {
            Task task = AddTask(taskName, backGround);
            task.workFunc = workFunc;
            task.completedAction1 = completedAction;
            return task;
        }


        public static Task AddHidedTask(Action<Task, DoWorkEventArgs> workAction, Action<Task, RunWorkerCompletedEventArgs> completedAction = null)
        {
            return AddHidedTask("", workAction, completedAction);

        }

        /// <summary>
        /// Добавить задание, которое выполнится в фоновой форме.Форма не отображается
        /// Задание необходимо запустить с помощью StartTask.
        /// </summary>
        /// <param name="workAction"> выполняемая работа, которое переопределено в простейшей форме в свойство Task.DoWork</param>
        /// <param name="completedAction">необязательный код, срабатывающий при полного выполнения Task</param>
        /// <returns></returns>
        public static Task AddHidedTask(string name, Action<Task, DoWorkEventArgs> workAction, Action<Task, RunWorkerCompletedEventArgs> completedAction = null)
        {
            ITaskForm form = ServiceProvider.GetService(typeof(ITaskForm)) as ITaskForm;
            Task task = form.CreateTask(true);
            task.Name = name;
            task.Hided = true;
            // The form's AddTask may return another instance than the one passed; the returned one
            // is registered and receives the delegates.
            task = form.AddTask(task);
            lock (tasks) Task.tasks.Add(task);
            task.workAction = workAction;
            task.completedAction = completedAction;
            return task;
        }

       
        public static Task AddHidedTask(Func<object, object> workFunc, Action<object> completedAction = null)
        {
            return AddHidedTask("", workFunc, completedAction);

        }

        /// <summary>
        /// Добавить задание, которое выполнится в фоновой форме.Форма не отображается
        /// Задание необходимо запустить с помощью StartTask.
        /// </summary>
        /// <param name="workFunc"> выполняемая работа, результат которой становится результатом Task</param>
        /// <param name="completedAction">необязательный код, срабатывающий при полного выполнения Task</param>
        /// <returns></returns>
        public static Task AddHidedTask(string name, Func<object, object> workFunc, Action<object> completedAction = null)
        {
            ITaskForm form = ServiceProvider.GetService(typeof(ITaskForm)) as ITaskForm;
            Task task = form.CreateTask(true);
            task.Name = name;
            task.Hided = true;
            task = form.AddTask(task);
            lock (tasks) Task.tasks.Add(task);
            task.workFunc = workFunc;
            task.completedAction1 = completedAction;
            return task;
        }


        /// <summary>
        /// Добавить и запустить задание, которое выполнится в фоновой форме.Форма не отображается
        /// </summary>
        /// <param name="workAction"> выполняемая работа, которое переопределено в простейшей форме в свойство Task.DoWork </param>
        /// <param name="completedAction">необязательный код, срабатывающий при полного выполнения Task</param>
        /// <param name="argument"> аргумент для работы</param>
        /// <returns></returns>
        public static Task StartHidedTask(Action<Task, DoWorkEventArgs> workAction, Action<Task, RunWorkerCompletedEventArgs> completedAction = null, object argument = null)
        {
            // Works like AddHidedTask with an empty name but starts at once with argument; the
            // delegates are attached before StartTask, so the work cannot begin without them.
            ITaskForm form = ServiceProvider.GetService(typeof(ITaskForm)) as ITaskForm;
            Task task = form.CreateTask(true);
            task.Name = "";
            task.Hided = true;
            task = form.AddTask(task);
            lock (tasks) Task.tasks.Add(task);
            task.workAction = workAction;
            task.completedAction = completedAction;
            task.StartTask(argument);
            return task;
        }

        public static Task StartHidedTask(Func<object, object> workFunc, Action<object> completedAction = null, object argument = null)
        {
            ITaskForm form = ServiceProvider.GetService(typeof(ITaskForm)) as ITaskForm;
            Task task = form.CreateTask(true);
            task.Name = "";
            task.Hided = true;
            task = form.AddTask(task);
            lock (tasks) Task.tasks.Add(task);
            task.workFunc = workFunc;
            task.completedAction1 = completedAction;
            task.StartTask(argument);
            return task;
        }


        /// <summary>
        /// Добавить задание, которое выполнится в фоновой или в несвязанной форме. Задания не стартует.
        /// Необходимо переопределить стандартные события Task.DoWork и Task.TaskCompleted.
        /// </summary>
        /// <param name="taskName">имя задания, отображается в задании</param>
        /// <param name="backGround">если указано true - запускает задание в фоновой форме</param>
        public static Task AddTask(string taskName, bool backGround = false)
        {
            // No work is attached here; callers subscribe to DoWork and TaskCompleted before
            // starting.
            ITaskForm form = ServiceProvider.GetService(typeof(ITaskForm)) as ITaskForm;
            Task task = form.AddTask(taskName, backGround);
            lock (tasks) Task.tasks.Add(task);
            return task;
        }
     


        /// <summary>
        /// Runs on the worker thread. Every source that is set runs, in this order, and workFunc's
        /// return value replaces any e.Result set by the earlier handlers.
        /// </summary>
        private void bwTask_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                ThreadId = Thread.CurrentThread.ManagedThreadId;
                if (doWork != null) doWork.Invoke(sender, e);
                if (workAction != null) workAction.Invoke(this, e);
                if (workFunc != null) e.Result = workFunc.Invoke(e.Argument);


                

            }
            catch (Exception ex)
            {
                Calculation.Service.LogManager.Add(ex);
                // Logs the error, then wraps it with the same message, so the worker reports an
                // Exception whose InnerException is the original.
                throw new Exception(ex.Message, ex);
            }
        }

        private void bwTask_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (progressChanged != null) progressChanged.Invoke(sender, e);
        }

        /// <summary>
        /// The handlers are detached first, so this Task reacts to no further events from the
        /// worker.
        /// </summary>
        private void bwTask_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e1)
        {
            bw.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(bwTask_RunWorkerCompleted);
            bw.ProgressChanged -= new ProgressChangedEventHandler(bwTask_ProgressChanged);
            bw.DoWork -= new DoWorkEventHandler(bwTask_DoWork);
            bw.BeforeAbort -= new EventHandler(bw_BeforeAbort);
            if (e1.Error == null)
            {
                // A Result assigned during the work takes precedence over e1.Result. e1.Result is
                // read only when there is no error, since reading it after an error rethrows that
                // error.
                if (Result == null) Result = e1.Result;
            }         
            // Set before the callbacks, so WaitExit returns even if a callback throws.
            Completed = true;


            if(BeforeCompleted!=null)
            {
                BeforeCompleted.Invoke(sender, e1);
            }

            // Only background tasks run the completion callbacks here; for other tasks this method
            // does not call OnTaskCompleted.
            if (BackgroundTask) OnTaskCompleted(e1);
            lock (tasks) tasks.Remove(this);

        }

        /// <summary>
        /// Blocks the caller, polling once a second, until completion or abort sets Completed;
        /// after an abort, Result is null.
        /// </summary>
        public object WaitExit()
        {
            while (!Completed)
            {
                Thread.Sleep(1000);
            }
            return Result;
        }

        /// <summary>
        /// Runs when the worker is aborted. It marks the Task completed with a null Result so
        /// WaitExit returns, and it detaches the handlers so bwTask_RunWorkerCompleted,
        /// BeforeCompleted and the completion callbacks do not run.
        /// </summary>
        private void bw_BeforeAbort(object sender, EventArgs e)
        {
            Result = null;
            Completed = true;
            bw.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(bwTask_RunWorkerCompleted);
            bw.ProgressChanged -= new ProgressChangedEventHandler(bwTask_ProgressChanged);
            bw.DoWork -= new DoWorkEventHandler(bwTask_DoWork);
            bw.BeforeAbort -= new EventHandler(bw_BeforeAbort);
        }


        public object Argument
        {
            get { return argument; }
            set { argument = value; }
        }

        public object Result
        {
            get { return result; }
            set { result = value; }
        }

        public bool Completed
        {
            get => completed;
            set => completed = value;
        }

        public bool BackgroundTask
        {
            get { return backgroundTask; }
        }

        /// <summary>
        /// Стартует Задание. Может вызывать из любого потока.
        /// </summary>
        /// <param name="argument">Аргумент задания</param>
        public void StartTask(object argument)
        {
            // Background tasks are started through the ITaskForm and others through the
            // ITasKStarter service; each receives this Task and the argument.
            if (BackgroundTask)
            {
                ITaskForm form = ServiceProvider.GetService(typeof(ITaskForm)) as ITaskForm;
                form.StartTask(this, argument);
            }
            else
            {
                ITasKStarter form = ServiceProvider.GetService(typeof(ITasKStarter)) as ITasKStarter;
                form.StartTask(this, argument);
            }
        }

        /// <summary>
        /// Starts the worker directly with the argument; BackgroundWorker throws
        /// InvalidOperationException if the worker is already running.
        /// </summary>
        public void StartTask1(object argument)
        {
            bw.RunWorkerAsync(argument);
        }

        /// <summary>
        /// Non-empty text is also logged. The percent and text go to the worker, which raises its
        /// ProgressChanged and so reaches the subscribed handlers.
        /// </summary>
        public void ReportProgress(int percent, string text)
        {
            if (!string.IsNullOrEmpty(text))
                Calculation.Service.LogManager.Add(text, false);
            bw.ReportProgress(percent, text);
        }

        /// <summary>
        /// Событие выполнения Task.Код задания указывается здесь.
        /// </summary>
        public event DoWorkEventHandler DoWork
        {
            // Each subscriber is recorded so Dispose can remove it.
            add
            {
                doWork += value;
                delegatesDoWork.Add(value);
            }
            remove
            {
                doWork -= value;
                delegatesDoWork.Remove(value);

            }
        }

        /// <summary>
        /// Это свойство устанавливается, если нужна остановка выполнения задания
        /// А также проверяется в коде выполняемого задания
        /// </summary>
        public bool Cancel
        {
            // Setting true calls CancelAsync, which only sets CancellationPending; the work stops
            // only if it checks this property. Setting false afterwards does not clear the
            // worker's pending cancellation, but the getter returns false from then on.
            get { if (cancel == null) return bw.CancellationPending; else return cancel.Value; }
            set
            {
                if (value) bw.CancelAsync();
                cancel = value;
            }
        }

        /// <summary>
        /// Событие вызываемоя при изменении прогресса выполнения задания. По умолчанию задание
        /// не вызывает такого события
        /// </summary>
        public event ProgressChangedEventHandler ProgressChanged
        {
            add
            {
                progressChanged += value;
                delegatesProgressChanged.Add(value);
            }
            remove
            {
                progressChanged -= value;
                delegatesProgressChanged.Remove(value);
            }

        }


        /// <summary>
        /// Raises the completion callbacks with the worker as sender: TaskCompleted subscribers
        /// first, then completedAction in any case, then completedAction1 only when there was no
        /// error, since it reads args.Result.
        /// </summary>
        public void OnTaskCompleted(RunWorkerCompletedEventArgs args)
        {
            // Resolves back to this Task through the worker's Site.
            Task task = GetTask(bw);
            LogManager.Add("OnTaskCompleted " +task.Name,false);
            if (taskCompleted != null) taskCompleted.Invoke(bw, args);
            if (completedAction != null)
            {
                LogManager.Add("OnTaskCompleted completedAction" + task.Name, false);
                completedAction.Invoke(this, args);
            }

            if (completedAction1 != null)
            {
                if (args.Error == null)
                {
                    LogManager.Add("OnTaskCompleted completedAction1" + task.Name, false);
                    completedAction1.Invoke(args.Result);
                }
            }
        }

        public event RunWorkerCompletedEventHandler TaskCompleted
        {
            add
            {
                taskCompleted += value;
                delegatesTaskCompleted.Add(value);
            }
            remove
            {
                taskCompleted -= value;
                delegatesTaskCompleted.Remove(value);
            }

        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }


        public int Progress
        {
            get { return progress; }
            set { progress = value; }
        }

        public string ProgressMessage
        {
            get { return progressMessage; }
            set { progressMessage = value; }
        }

        /// <summary>
        /// прерывает выполнение задания
        /// </summary>
        public void Abort()
        {
            // Both branches request cancellation and raise BeforeAbort. Only an abortable task
            // also aborts the worker thread, which raises the worker's BeforeAbort and so runs
            // bw_BeforeAbort.
            if (Abortable)    
            {
                Cancel = true;

                OnBeforeAbort(new EventArgs());
                bw.Abort();
            }
            else
            {
                Cancel = true;
                OnBeforeAbort(new EventArgs());
            }
            // Removed from the list in both cases, so GetCurrentTask and GetTaskByTag no longer
            // find it, even while non-abortable work is still running.
            lock (tasks) tasks.Remove(this);
        }

        private void OnBeforeAbort(EventArgs e)
        {
            if (BeforeAbort != null)
            {
                BeforeAbort(this, e);
            }
        }

        /// <summary>
        /// Событие, вызываемое перед прерыванием
        /// </summary>
        public event EventHandler BeforeAbort;

        /// <summary>
        /// Raised from bwTask_RunWorkerCompleted after Completed and Result are set and before the
        /// completion callbacks; it is not raised after an abort.
        /// </summary>
        public event EventHandler BeforeCompleted;

        #region ISite Members

        /// <summary>
        /// These members exist only so the Task can be the worker's Site; they expose no component,
        /// container or name.
        /// </summary>
        IComponent ISite.Component
        {
            get { return null; }
        }

        IContainer ISite.Container
        {
            get { return null; }
        }

        bool ISite.DesignMode
        {
            get { return false; }
        }

        string ISite.Name
        {
            get { return ""; }
            set {  }
        }

        #endregion

        #region IServiceProvider Members

        object IServiceProvider.GetService(Type serviceType)
        {
            return null;
        }

        #endregion

        public bool Hided
        {
            get => hided;
            set => hided = value;
        }

        /// <summary>
        /// Unsubscribes every handler added through the three events. ToArray is needed because
        /// each removal through the event accessor also edits the list being iterated. The worker
        /// and the static list are left as they are.
        /// </summary>
        public void Dispose()
        {
            LogManager.Add("DISPOSETASK " + Environment.StackTrace,false);
            foreach (var item in delegatesDoWork.ToArray())
            {
                DoWork -= item;
            }
            delegatesDoWork.Clear();

            foreach (var item in delegatesProgressChanged.ToArray())
            {
                ProgressChanged -= item;
            }
            delegatesProgressChanged.Clear();

            foreach (var item in delegatesTaskCompleted.ToArray())
            {
                TaskCompleted -= item;
            }
            delegatesTaskCompleted.Clear();
        }
    }
}
