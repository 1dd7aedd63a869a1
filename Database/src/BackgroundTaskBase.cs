/*
 * Base for scheduled tasks that run on a BackgroundWorker. NeedExecute tells, for a given time,
 * whether the slot set by Period and TimeOptions has passed since LastStart. Execute records a new
 * LastStart and runs ExecuteTask off the calling thread. ExecuteNow stays true from Execute until
 * the worker completes, whether or not ExecuteTask threw.
 */
using System;
using System.ComponentModel;
using Calculation.Service;

namespace Calculation.Database
{
    public class BackgroundTaskBase : IBackgroundTaskBase
    {
        private bool executeNow = false;
        public bool ExecuteNow
        {
            get { return executeNow; }
            set { executeNow = value; }
        }

        string name;
        private string timeOptions = "";
        /// <summary>
        /// Starts at construction time, so a slot that passed before the task was created does not
        /// make it due.
        /// </summary>
        private DateTime lastStart = DateTime.Now;
        TaskPeriod period;

        /// <summary>
        /// TimeOptions is read according to Period: a time of day such as "08:30" for Day, a minute
        /// such as "15" (due at hh:15) for Hour, and a second for Minute; unparsable text counts as
        /// 0. The task is due when LastStart is before the slot and time is after it: LastStart
        /// 07:00, slot 08:30 and time 08:31 give true, and once Execute moves LastStart past 08:30
        /// the result is false until the next day. Any exception, such as a minute above 59 in the
        /// DateTime constructor, makes it return false.
        /// </summary>
        public virtual bool NeedExecute(DateTime time)
        {
            try 
            { 
                if (!CanUse) return false;

                if (Period == TaskPeriod.Day)
                {
                    TimeSpan ts = TimeSpan.Zero;
                    if (!TimeSpan.TryParse(TimeOptions, out ts))
                    {
                        ts = TimeSpan.Zero;
                    }
                    DateTime exTime = time.Date + ts;

                    if (LastStart < exTime && time > exTime) return true;
                }

                if (Period == TaskPeriod.Hour)
                {
                    int min = 0;
                    if (!int.TryParse(TimeOptions, out min))
                    {
                        min = 0;
                    }
                    DateTime exTime = new DateTime(time.Year, time.Month, time.Day, time.Hour, min, 0);

                    if (LastStart < exTime && time > exTime) return true;
                }

                if (Period == TaskPeriod.Minute)
                {
                    int sec = 0;
                    if (!int.TryParse(TimeOptions, out sec))
                    {
                        sec = 0;
                    }
                    DateTime exTime = new DateTime(time.Year, time.Month, time.Day, time.Hour, time.Minute, sec);

                    if (LastStart < exTime && time > exTime) return true;
                }
            }
            catch { return false; }

            return false;
        }

        public void Execute()
        {
            Execute(null);
        }

        public void Execute(object arg)
        {
            ExecuteNow = true;
            // Set before the worker starts, so NeedExecute stops reporting the same slot as due
            // even while the task is still running.
            lastStart = global::Service.IxsafenDateTime.CurrentTime;
            System.ComponentModel.BackgroundWorker worker = new System.ComponentModel.BackgroundWorker();
            worker.DoWork += new System.ComponentModel.DoWorkEventHandler(Bw_DoWork);
            worker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(Bw_RunWorkerCompleted);
            worker.RunWorkerAsync(arg);
        }

        void Bw_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            ExecuteNow = false;
        }

        /// <summary>
        /// Errors are sent to the output and the log, then rethrown; BackgroundWorker hands the
        /// rethrown exception to RunWorkerCompleted through e.Error, and the completion handler
        /// here only clears ExecuteNow.
        /// </summary>
        void Bw_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            try
            {
                ExecuteTask();
            }
            catch (Exception ex)
            {
                API.PrintOutput(ex);
                Calculation.Service.LogManager.Add("ОШИБКА при выполнении задачи ");
                string res = ExceptionHelper.GetErrorText(ex, true);
                Calculation.Service.LogManager.Add(res, true);
                throw;
            }
        }

        /// <summary>
        /// Override point for the actual work; the base does nothing.
        /// </summary>
        public virtual void ExecuteTask() {}

        public bool CanUse
        {
            get
            {
                return true;
            }
        }

        public virtual string Name
        {
            get { return name; }
        }

        [DisplayName("Настройки выполнения")]
        public string TimeOptions
        {
            get { return timeOptions; }
            set { timeOptions = value; }
        }

        [Browsable(false)]
        public DateTime LastStart
        {
            get { return lastStart; }
        }

        [Browsable(false)]
        public TaskPeriod Period
        {
            get { return period; }
            set { period = value; }
        }

    }
}
