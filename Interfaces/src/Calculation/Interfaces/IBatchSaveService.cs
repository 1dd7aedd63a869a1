/*
 * Begin and End calls, each keyed by a type string and returning a bool, for batched row saving
 * and batched object deletion.
 */
namespace Calculation.Interfaces
{
	public interface IBatchSaveService
	{
		bool BeginBatchSaveRow(string type);
		bool EndBatchSaveRow(string type);

		bool BeginBatchDeleteObject(string type);
		bool EndBatchDeleteObject(string type);
	}
}
