/*
 * Exposes a read-only integer type id.
 */
namespace Calculation.Interfaces
{
	public interface IType
	{
		int TypeId { get; }
	}
}
