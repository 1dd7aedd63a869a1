/*
 * Runs stored task rows and registered background tasks from a timer, starting at most one task
 * per tick. Init loads the task rows once and starts a 10-second timer. Each tick first leaves if
 * any task is still running, then starts the first task that is due. Only a tick that neither
 * finds a running task nor starts one switches the interval to 60 seconds and reloads the rows.
 * Stored rows are considered only in the server process, while added background tasks are checked
 * in every process.
 */
using System.Collections.Generic;
using System.Timers;

using Calculation.Database;
using Service;
using Calculation.Interfaces;

namespace Calculation.Database
{
    public class TaskManager
    {
        /// <summary>
        /// Backing field for Instance, created the first time Instance is read. The public
        /// constructor means separate instances can still be made.
        /// </summary>
        static TaskManager instance;
        public TaskManager()
        {
        }

        Timer t;
        /// <summary>
        /// Set while a tick is being handled, so that an Elapsed call arriving meanwhile, for
        /// example on another thread-pool thread, returns at once.
        /// </summary>
        bool checkNow = false;
        List<BackgroundTaskBase> customTasks = new List<BackgroundTaskBase>();
        /// <summary>
        /// LoadRows replaces this list as a whole instead of changing it, so a loop holding the old
        /// list keeps walking it unchanged.
        /// </summary>
        List<TaskRow> tasks = new List<TaskRow>();

        public bool CheckTasks
        {
            get
            {
                return ApplicationOptions.ServerProcess;
            }
        }

        /// <summary>
        /// Does nothing once the timer exists, so calling Init again neither reloads rows nor adds
        /// a second handler.
        /// </summary>
        public void Init()
        {
            if (t == null)
            {
                LoadRows();
                t = new Timer();
                t.Interval = 10000;
                t.Elapsed += new ElapsedEventHandler(T_Elapsed);
                t.Start();
            }
        }

        void T_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (checkNow)
                return;
            checkNow = true;
            try
            {
                #region
                // First pass: if any task is still running, the tick ends here without starting or
                // reloading anything.
                if (CheckTasks)
                {
                    foreach (TaskRow item in tasks)
                    {
                        if (item.ExecuteNow)
                        {
                            Calculation.Service.LogManager.Add(string.Format("Выполняется задача  '{0}' выходим", item.Name), true);
                            return;
                        }
                    }
                }
                foreach (BackgroundTaskBase item in customTasks)
                {
                    if (item.ExecuteNow)
                    {
                        return;
                    }
                }
                #endregion

                #region
                if (CheckTasks)
                {
                    //проверка запуска всех задач
                    Calculation.Service.LogManager.Add("Проверка задач " + IxsafenDateTime.CurrentTime.ToString(), true);
                    // Starts only the first due task in list order and ends the tick, so other due
                    // tasks wait for later ticks; the interval stays at 10 seconds until an idle
                    // tick.
                    foreach (TaskRow item in tasks)
                    {
                        if (!item.ExecuteNow && item.NeedExecute(IxsafenDateTime.CurrentTime))
                        {
                            item.Execute();
                            return; //на один заход выполняем одну задачу
                        }
                    }
                }
                foreach (BackgroundTaskBase item in customTasks) 
                {
                    if (!item.ExecuteNow && item.NeedExecute(IxsafenDateTime.CurrentTime))
                    {
                        item.Execute();
                        return; //на один заход выполняем одну задачу
                    }
                }
                #endregion

                #region
                // Checks running state again, so a task that became busy during this tick still
                // prevents the interval change and the reload.
                if (CheckTasks)
                {
                    foreach (TaskRow item in tasks) //проверка запуска всех задач
                    {
                        if (item.ExecuteNow)
                        {
                            return;
                        }
                    }
                }
                foreach (BackgroundTaskBase item in customTasks)
                {
                    if (item.ExecuteNow)
                    {
                        return;
                    }
                }
                #endregion

                // Reached only on an idle tick. The interval grows to 60 seconds and nothing here
                // sets it back, and rows are reloaded so that changes in the chapter are picked
                // up.
                t.Interval = 60000;
                LoadRows();
            }
            finally
            {
                checkNow = false;
            }
        }

        #region Instance
        public static TaskManager Instance
        {
            get
            {
                if (instance == null)
                    instance = new TaskManager();
                return instance;
            }
        }
        #endregion

        #region API
        public void AddTask(BackgroundTaskBase task)
        {
            customTasks.Add(task);
        }

        /// <summary>
        /// Loads rows if none are cached, then searches stored tasks before added ones. The first
        /// exact Name match wins, and null is returned when nothing matches.
        /// </summary>
        public IBackgroundTaskBase FindTask(string name)
        {
            if (tasks.Count == 0)
                LoadRows();
            // Takes a local copy of the reference so that a LoadRows swap during the search does
            // not affect this loop.
            List<TaskRow> current = tasks;
            foreach (TaskRow item in current)
            {
                if (item.Name == name)
                    return item;
            }
            foreach (BackgroundTaskBase item in customTasks)
            {
                if (item.Name == name)
                    return item;
            }
            return null;
        }
        #endregion

        /// <summary>
        /// Skips the reload while any cached row is running or has unsaved changes, so in-memory
        /// ExecuteNow flags and edits are not lost by replacing the objects.
        /// </summary>
        private void LoadRows()
        {
            foreach (TaskRow item in tasks)
            {
                if (item.ExecuteNow)
                {
                    Calculation.Service.LogManager.Add("LoadRows item.ExecuteNow " + item.Caption,false);
                    return;
                }
                if(item.IsChanged)
                {
                    Calculation.Service.LogManager.Add("LoadRows item.IsChanged " + item.Caption,false);
                    return;
                }
            }
            List<TaskRow> loaded = new List<TaskRow>();
            // With no active part or no Tasks chapter, the cache becomes an empty list.
            if (Part.ActivePart != null && Part.ActivePart.FindChapter(GuidHelper.Tasks) != null)
            {
                ObjectBaseList rows = Part.ActivePart.FindChapter(GuidHelper.Tasks).GetRows();
                foreach (DBObject item in rows)
                {
                    loaded.Add(item as TaskRow);
                }
            }
            tasks = loaded;
        }
    }
}
