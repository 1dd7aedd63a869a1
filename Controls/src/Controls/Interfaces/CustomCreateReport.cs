/*
 * Follows the same pattern as the document variant but for reports: the name, caption and two
 * delegates given to the constructor are stored and exposed, Execute invokes the action and
 * CanExecute invokes the optional predicate.
 */
using Calculation.Database.Interfaces;

namespace Calculation.Controls.Interfaces
{
	public class CustomCreateReport : ICustomCreateReport
	{
		#region Конструктор

		public CustomCreateReport(string name, string caption, CustomCreateReportExecute execute, CanCustomCreateReportExecute canExecute)
		{
			this.name = name;
			this.caption = caption;
			this.execute = execute;
			this.canExecute = canExecute;
		}

		#endregion

		#region Делегаты

		public delegate void CustomCreateReportExecute();
		public delegate bool CanCustomCreateReportExecute();

		#endregion

		#region Поля

		private CanCustomCreateReportExecute canExecute;
		private CustomCreateReportExecute execute;

		#endregion

		#region Методы

		/// <summary>
		/// Returns true when no predicate was supplied.
		/// </summary>
		public bool CanExecute()
		{
			if (canExecute != null)
				return canExecute();
			else
				return true;
		}

		/// <summary>
		/// Requires a non-null action delegate; nothing guards the call.
		/// </summary>
		public void Execute()
		{
			execute();
		}

		#endregion

		#region Публичные свойства

		private string caption;
    public string Caption
		{
			get { return caption; }
		}

		private string name;
    public string Name
    {
      get { return name; }
    }
		#endregion
	}
}
