namespace Calculation.Database.Interfaces
{
	/// <summary>
	/// A report a view can build by itself.
	/// </summary>
	public interface ICustomCreateReport
	{
		string Name { get; }
		string Caption { get; }
		bool CanExecute();
		void Execute();
	}
}
