namespace Calculation.Database.Interfaces
{
	/// <summary>
	/// Chapter script told of value changes of its rows.
	/// </summary>
	public interface IChapterScript
	{
		void OnIsChangedRowValue(IsChanged_EventArgs e);
	}
}
