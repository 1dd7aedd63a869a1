namespace Calculation.Database.Interfaces
{
	/// <summary>
	/// Chapter script that may forbid edits of a row and hears of new versions and clones.
	/// </summary>
	public interface IDBObjectScript
	{
		bool CanEdit(Row row);
		bool CanManualEdit(Row row);
		bool CanModify(Row row);
		bool CanDelete(Row row);
		bool CanCheckOut(Row row);
		void AfterCreateVersion(Row newRow, ObjectBase source);
		void AfterCreateClone(Row newRow, DBObject source);
	}
}
