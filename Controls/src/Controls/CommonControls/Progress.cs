/*
 * Runs a background Task behind a modal dialog that shows its progress and lets the user cancel
 * it. Execute builds the form and blocks in ShowDialog. The form's Load handler starts the task,
 * ProgressChanged updates the bar and caption, and BeforeCompleted stores the result and closes
 * the dialog. Execute then hands Result to the task and shows any error it recorded. OnClosed
 * detaches every task handler, so events raised after closing no longer reach the form.
 */
using System;
using System.Windows.Forms;
using Calculation.BaseControls;
using Calculation.Forms;
using Calculation.Service;
using System.ComponentModel;
using Task = Calculation.Forms.Task;

namespace Calculation.Controls.CommonControls
{
	public partial class ProgressForm : global::BaseControls.IxsafenForm
	{
		public DevExpress.XtraEditors.ProgressBar ProgressBar
		{
			get { return progressBar; }
		}

		Task task;

		public object Argument { get; set; }
		public RunWorkerCompletedEventArgs Result { get; private set; }

		internal Exception ResultException = null;

		public string CancellingText
		{
			get { return "Отмена операции..."; }
		}

		public string DefaultStatusText
		{
			get { return "Пожалуйста подождите..."; }
		}

		/// <summary>
		/// A null argument keeps whatever Argument the task already holds.
		/// </summary>
		static public void Execute ( Task task, object argument )
		{
			if ( argument != null )
				task.Argument = argument;
			var form = new ProgressForm ( task );
			form.ShowDialog ();
			form.Dispose ();
			// Result is the task's completion args, or the cancelled args set by the cancel button
			// if the task never completed.
			task.OnTaskCompleted ( form.Result );
			if ( form.ResultException != null )
			{
				form.ResultException.Show ( "Задача `" + task.Name + "` завершена с ошибкой" );
			}

			if ( form.Result != null )
			{
				form.Result = null;
			}
		}

		static public void Execute ( Task task )
		{
			Execute ( task, null );
		}

		public ProgressForm ( Task task )
		{
			InitializeComponent ();
			this.task = task;
			Text = "Выполняется операция: " + task.Name;
			task.DoWork += worker_DoWork;
			task.ProgressChanged += worker_ProgressChanged;
			task.TaskCompleted += worker_RunWorkerCompleted;
			task.BeforeAbort += task_BeforeAbort;
			task.BeforeCompleted += task_BeforeCompleted;
		}

		/// <summary>
		/// Maps the outcome to DialogResult: an error gives Abort, cancellation gives Cancel,
		/// otherwise OK. Result is overwritten by these args even after a cancel, and the error is
		/// kept for Execute to show.
		/// </summary>
		void task_BeforeCompleted ( object sender, EventArgs e )
		{
			var r = ( e as RunWorkerCompletedEventArgs );
			Result = r;

			if ( r.Error != null )
				DialogResult = DialogResult.Abort;
			else if ( r.Cancelled )
				DialogResult = DialogResult.Cancel;
			else
				DialogResult = DialogResult.OK;

			Close ();

			if ( r.Error != null )
			{
				ResultException = r.Error;
			}
		}

		void task_BeforeAbort ( object sender, EventArgs e )
		{

		}

		/// <summary>
		/// Only records the status. The record still matters: after SetProgress("A"), a call to
		/// SetProgress(10, "A") with lastPercent already 10 reports nothing.
		/// </summary>
		public void SetProgress ( string status )
		{
			if ( status != lastStatus )
			{
				lastStatus = status;
			}
		}

		int lastPercent;
		string lastStatus;


		/// <summary>
		/// Skips repeated percents and reports null state, so the status caption keeps its text.
		/// </summary>
		public void SetProgress ( int percent )
		{
			if ( percent == lastPercent )
				return;
			lastPercent = percent;
			task.ReportProgress ( percent, null );
		}


		/// <summary>
		/// Reports when either value changed since the last report.
		/// </summary>
		public void SetProgress ( int percent, string status )
		{
			if ( percent != lastPercent || status != lastStatus )
			{
				lastPercent = percent;
				lastStatus = status;
				task.ReportProgress ( percent, status );
			}
		}

		/// <summary>
		/// The task starts only here, once the dialog is loading, with the bar and status reset to
		/// their defaults.
		/// </summary>
		private void ProgressForm_Load ( object sender, EventArgs e )
		{
			Result = null;
			buttonCancel.Enabled = true;
			progressBar.EditValue = progressBar.Properties.Minimum;
			labelStatus1.Caption = Convert.ToString ( DefaultStatusText );
			lastStatus = DefaultStatusText;
			lastPercent = progressBar.Properties.Minimum;
			task.StartTask1 ( task.Argument );
		}

		private void buttonCancel_Click ( object sender, EventArgs e )
		{
			Result = new RunWorkerCompletedEventArgs ( null, new NotifyException ( "Отменено пользователем" ), true );
			task.Abort ();
			buttonCancel.Enabled = false;
			labelStatus1.Caption = CancellingText;
		}

		private void worker_DoWork ( object sender, DoWorkEventArgs e )
		{
		}

		/// <summary>
		/// Out-of-range values are ignored, not clamped: with a range of 0 to 100, a report of 150
		/// leaves the bar where it was.
		/// </summary>
		private void worker_ProgressChanged ( object sender, ProgressChangedEventArgs e )
		{
			if ( e.ProgressPercentage >= progressBar.Properties.Minimum && e.ProgressPercentage <= progressBar.Properties.Maximum )
				progressBar.EditValue = e.ProgressPercentage;

			if ( e.UserState != null )
				labelStatus1.Caption = Convert.ToString ( e.UserState.ToString () );
		}

		private void worker_RunWorkerCompleted ( object sender, RunWorkerCompletedEventArgs e )
		{
		}

		protected override void OnClosed ( EventArgs e )
		{
			task.DoWork -= worker_DoWork;
			task.ProgressChanged -= worker_ProgressChanged;
			task.TaskCompleted -= worker_RunWorkerCompleted;
			task.BeforeAbort -= task_BeforeAbort;
			task.BeforeCompleted -= task_BeforeCompleted;
			task = null;
			base.OnClosed ( e );
		}

		/// <summary>
		/// Handler for the cancel button. It records a cancelled result and asks the task to abort.
		/// The dialog closes at once only for an abortable task; otherwise it waits for
		/// BeforeCompleted.
		/// </summary>
		private void ixsafenButton1_Click ( object sender, EventArgs e )
		{
			Result = new RunWorkerCompletedEventArgs ( null, new NotifyException ( "Отменено пользователем" ), true );
			task.Abort ();
			buttonCancel.Enabled = false;
			labelStatus1.Caption = CancellingText;
			if ( task.Abortable )
			{
				Close ();
			}
		}
	}

	/// <summary>
	/// Routes every task start through the modal progress dialog.
	/// </summary>
	class TasKStarter : ITasKStarter
	{
		#region ITasKStarter Members

		void ITasKStarter.StartTask ( Task task, object argument )
		{
			ProgressForm.Execute ( task, argument );
		}

		#endregion
	}
}
