using System.Threading;

namespace Calculation.Forms
{
	/// <summary>
	/// A sample task for the task window: counts its progress up to 100 percent.
	/// </summary>
	public class SampleTask
	{
		public void AddTask()
		{
			Task task = Task.AddTask("Пример задания", (t, e) =>
			{
				for (int i = 1; i <= 100; i++)
				{
					Thread.Sleep(50);
					t.ReportProgress(i, i + "%");
				}
			});
			task.StartTask(null);
		}
	}
}
