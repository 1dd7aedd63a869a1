namespace Calculation.Database.Interfaces
{
	/// <summary>
	/// Chapter or form script that builds a report for objects.
	/// </summary>
	public interface ICreateReport
	{
		Document CreateReport(ReportNameStruct name, ObjectBaseList objects);
	}
}
