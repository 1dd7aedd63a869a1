/*
 * Recalculation contract in which the caller passes an id to Recalculate and the object also
 * exposes a read-write RecalcId.
 */
namespace Calculation.Interfaces
{
	public interface ICalculatable
	{
		void Recalculate(int recalcId);
		// idентификатор внутр. вычисл.
		int RecalcId { get; set; }
	}
}
