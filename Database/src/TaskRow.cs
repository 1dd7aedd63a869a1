/*
 * Represents one stored scheduled task. It reads its settings and run history from named fields of
 * the row, works out when it is next due, and runs its script as a hidden background task.
 * NeedExecute gets the due moment from GetTimeToExecute, which uses the last finish time, the
 * period and the time option. Execute marks the row as running and starts a task. The task's work
 * handler saves the start time and runs the script named by ScriptName; its completion handler
 * records the finish time and error text, saves the row and clears the running flag. TaskManager
 * reads ExecuteNow so that it does not start another task while this one runs.
 */
using System;
using Calculation.Interfaces;
using Calculation.Forms;
using Calculation.Service;
using System.ComponentModel;
using Service;
using Interfaces;

namespace Calculation.Database
{
    /// <summary>
    /// Класс, представляющий в памяти запись в базе данных
    /// Поддерживает как типизированный, так и нетипизированный доступ к записи через свойство Row
    /// </summary>

    public class TaskRow : Row, IType, IBackgroundTaskBase
    {
        protected TaskRow() { }

        /// <summary>
        /// Kept only in memory, not in a row field; the work handler uses it to restore LastStart
        /// when a run fails.
        /// </summary>
        DateTime prevStart = new DateTime();
        bool executeNow = false;
        public bool ExecuteNow
        {
            get { return executeNow; }
            set { executeNow = value; }
        }

        /// <summary>
        /// Periods other than Day, Hour and Minute keep IxsafenDateTime.MaxTime as the due moment.
        /// </summary>
        public DateTime GetTimeToExecute()
        {
            DateTime timeExecute = IxsafenDateTime.MaxTime;
            DateTime startTime = LastEnd;
            if (Period == TaskPeriod.Day)
            {
                TimeSpan ts = TimeSpan.Zero;
                if (!TimeSpan.TryParse(TimeOptions, out ts)) ts = new TimeSpan();
                // Day: the calendar day after LastEnd plus the parsed time of day, with midnight
                // when the text does not parse; a LastEnd of 14:20 with "03:00" gives 03:00 on the
                // following day.
                timeExecute = LastEnd.Date.AddDays(1) + ts;
            }
            if (Period == TaskPeriod.Hour)
            {
                int min = 0;
                if (!int.TryParse(TimeOptions, out min)) min = 0;
                // Hour: LastEnd cut down to the minute plus TimeOptions minutes; LastEnd 10:17:40
                // with "30" gives 10:47:00.
                timeExecute = new DateTime(startTime.Year, startTime.Month, startTime.Day, startTime.Hour, startTime.Minute, 0);
                timeExecute = timeExecute.AddMinutes(min);
            }
            if (Period == TaskPeriod.Minute)
            {
                int sec = 0;
                if (!int.TryParse(TimeOptions, out sec)) sec = 0;
                // Minute: seconds are set within the minute LastEnd fell in, or the next minute
                // when that moment is not later; a value above 59 throws, which NeedExecute
                // turns into false.
                timeExecute = new DateTime(startTime.Year, startTime.Month, startTime.Day, startTime.Hour, startTime.Minute, sec);
                // Example: LastEnd 10:17:40 with "20" first gives 10:17:20, which is not later
                // than LastEnd, so the result is 10:18:20.
                if (timeExecute <= startTime) timeExecute = timeExecute.AddMinutes(1);
            }
            return timeExecute;
        }

        /// <summary>
        /// Due when the computed moment is after LastEnd and before the given time. A row with
        /// CanUse false is never due, and any exception, such as a bad seconds value or a failed
        /// field conversion, gives false.
        /// </summary>
        public bool NeedExecute(DateTime time)
        {
            try
            {
                if (!CanUse) return false;
                DateTime timeExecute = GetTimeToExecute();
                if (LastEnd < timeExecute && time > timeExecute)
                {
                    LogManager.Add(string.Format("Требуется запуск задачи '{0}'  LastEnd = {1}  t = {2} time = {3}", Name, LastEnd.ToString(),timeExecute.ToString(),time.ToString()), true);
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
            return false;
        }

        public void Execute()
        {
            Execute(null);
        }

        /// <summary>
        /// Nothing starts unless an ITaskForm service is found; the service is only checked for
        /// presence. ExecuteNow is set before the task starts and is cleared here only if starting
        /// throws; otherwise the completion handler clears it.
        /// </summary>
        public void Execute(object arg = null)
        {
            try
            {
                Calculation.Forms.ITaskForm tf = ServiceProvider.GetService(typeof(Calculation.Forms.ITaskForm)) as ITaskForm ;
                if (tf != null)
                {
                    ExecuteNow = true;
                        API.PrintOutput(string.Format("Запущена задача '{0}'",Name));
                        LogManager.Add(string.Format("Запущена задача '{0}'", Name),true);

                    Task task = Task.AddHidedTask(Name, task_DoWorkStatic, task_TaskCompletedStatic);
                    task.StartTask(arg);
                }
            }
            catch (Exception ex)
            {
                LogManager.Add(ex);
                ExecuteNow = false;
            }
        }

        /// <summary>
        /// Sets LastEnd on success and on error alike, so a failed run still counts as finished for
        /// scheduling. On error it stores the full text and the innermost exception's message; on
        /// success it empties both fields.
        /// </summary>
        void task_TaskCompletedStatic(Task task, RunWorkerCompletedEventArgs e)
        {
            try
            {
                LastEnd = IxsafenDateTime.CurrentTime;
                if (e.Error == null)
                {
                    ErrorFullMessage = "";
                    ErrorMessage = "";
                    LogManager.Add(string.Format("Время завершения задачи '{0}'   {1} без ошибок", Name,LastEnd.ToString()), true);
                }
                else
                {
                    ErrorFullMessage = e.Error.GetErrorText(true);
                    ErrorMessage = e.Error.GetBaseException().Message;
                    LogManager.Add(e.Error);
                }

                bool res = Save(false);
                if (!res)
                    LogManager.Add(string.Format("Задача не сохранена '{0}'", Name), true);
                
                ExecuteNow = false;
                        API.PrintOutput(string.Format("Завершена задача '{0}'", Name));
            }
            catch (Exception ex)
            {
                ExecuteNow = false;
                LogManager.Add("ОШИБКА при завершении задачи ", false);
                LogManager.Add(ex);
                throw;
            }
        }

        /// <summary>
        /// Saves LastStart before the script runs, so the start is recorded even while the script
        /// is still running. If anything throws, LastStart is rolled back to the previous value and
        /// saved, and the exception is rethrown.
        /// </summary>
        void task_DoWorkStatic(Task task, DoWorkEventArgs e)
        {
            try
            {
                PrevStart = LastStart;
                LastStart = IxsafenDateTime.CurrentTime;
                bool res = Save(false);
                if (!res)
                    LogManager.Add(string.Format("Задача не сохранена при старте '{0}'", Name), true);
                IScript script = Connector.ConnectorData.ScriptManager.GetScriptByName(ScriptName, true);
                LogManager.Add(ScriptName + " script == null " + (script == null).ToString(), false);
                if (script != null)
                {
                    // The script receives the running task, the work argument and this row, in
                    // that order.
                    script.Execute(new object[]{task,e.Argument, this});
                }
                LogManager.Add(string.Format("Завершаем задачу '{0}'", Name), false);
            }
            catch (Exception ex)
            {
                LastStart = PrevStart;
                Save(false);
                API.PrintOutput(ex);
                LogManager.Add("ОШИБКА при выполнении задачи ", false);
                LogManager.Add(ex);
                throw;
            }
        }

        int IType.TypeId
        {
            get { return TypeId; }
        }

        public static int TypeId
        {
            get { return 1019; }
        }

        public override void InitNew()
        {
            base.InitNew();
        }

        public override void Create(bool edit)
        {
            base.Create(edit);
        }

        public override string DebugCaption
        {
            get { return Caption; }
        }

        public override string Caption
        {
            get
            {
                return Name; 
            }
        }

        /// <summary>
        /// A null field converts to false, so a row without a CanUse value is never due.
        /// </summary>
        public bool CanUse
        {
            get { return Convert.ToBoolean(this["CanUse"]); }
        }
        #region Задача

        public string Name
        {
            get
            {
                return Convert.ToString(this["Task_Name"]);
            }
        }

        public string ScriptName
        {
            get { return Convert.ToString(this["Task_ScriptName"]); }
        }

        [DisplayName("Настройки выполнения")]
        public string TimeOptions
        {
            get { return Convert.ToString(this["Task_Time"]); }
            set { this["Task_Time"] = value; }
        }

        [Browsable(false)]
        public DateTime PrevStart
        {
            get { return prevStart; }
            set { prevStart = value; }
        }

        [Browsable(false)]
        public DateTime LastStart
        {
            get { return Convert.ToDateTime(this["Task_LastStart"]); }
            set { this["Task_LastStart"] = value; }
        }

        [Browsable(false)]
        public DateTime LastEnd
        {
            // A null field converts to DateTime.MinValue, so for a daily task that has never run
            // the due moment lies far in the past and it is due at once.
            get { return Convert.ToDateTime(this["Task_LastEnd"]); }
            set { this["Task_LastEnd"] = value; }
        }

        [Browsable(false)]
        public string ErrorMessage
        {
            get { return Convert.ToString(this["Task_Error"]); }
            set { this["Task_Error"] = value; }
        }

        [Browsable(false)]
        public string ErrorFullMessage
        {
            get { return Convert.ToString(this["Task_ErrorTextFull"]); }
            set { this["Task_ErrorTextFull"] = value; }
        }

        [Browsable(false)]
        public TaskPeriod Period
        {
            // A stored number that TaskPeriod does not define is still cast, and GetTimeToExecute
            // then keeps its default due moment.
            get { return (TaskPeriod)Convert.ToInt32(this["Task_Period"]); }
        }
        #endregion
    }
}
