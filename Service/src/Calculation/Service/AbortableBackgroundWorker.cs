/*
 * Extends BackgroundWorker so that running work can be stopped by aborting its thread, and adds a
 * context that runs posted callbacks on new threads. OnDoWork records the running thread. Abort
 * requests cancellation, raises BeforeAbort and then aborts that thread, and OnDoWork turns the
 * abort into a cancelled run.
 */
using System;
using System.Threading;
using System.ComponentModel;

namespace Calculation.Service
{
    /*
	 * A simple, reusable background worker that supports aborting the work it 
	 * does through thread abortion.
	 */
    public class AbortableBackgroundWorker : BackgroundWorker
    {
        /// <summary>
        /// Thread running OnDoWork; cleared when the work ends or by Abort, so a later Abort does not
        /// target it again.
        /// </summary>
        private Thread workerThread;
        Forms.Task task;

        public AbortableBackgroundWorker(Forms.Task task)
        {
            this.task = task;
        }


        protected override void OnProgressChanged(ProgressChangedEventArgs e)
        {
            base.OnProgressChanged(e);
        }


        protected override void OnDoWork(DoWorkEventArgs e)
        {
                // Recorded before the work starts so Abort can find the thread; the finally block
                // clears it when the work ends.
                workerThread = Thread.CurrentThread;
                try
                {
                    base.OnDoWork(e);
                }
                catch (ThreadAbortException)
                {
                    CancelAsync();
                    e.Cancel = true;
                    // Without ResetAbort the abort would be raised again at the end of this catch;
                    // resetting it lets OnDoWork return, so the run completes as cancelled.
                    Thread.ResetAbort();
                }
                catch (Exception)
                {
                    throw;
                }
                finally
                {
                    workerThread = null;
                }
        }

        protected override void OnRunWorkerCompleted(RunWorkerCompletedEventArgs e)
        {
            base.OnRunWorkerCompleted(e);          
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

        public void Abort()
        {
            CancelAsync();
            OnBeforeAbort(new EventArgs());
            // Copied to a local because the finally block in OnDoWork may clear the field at the
            // same time.
            Thread thread = workerThread;
            if (thread != null)
            {
                thread.Abort();
                workerThread = null;
            }            
        }
    }


    public class MySynchronizationContext : SynchronizationContext
    {
        public override void Post(SendOrPostCallback d, object state)
        {
            // Each posted callback gets its own new thread, so Post returns at once and posted
            // callbacks may run concurrently and in any order.
            Thread t = new Thread(new ParameterizedThreadStart(d.Invoke));
            t.SetApartmentState(ApartmentState.STA);
            t.Start(state);
        }
    }

}
