/*
 * Gets and sets an object's content as a byte array.
 */
namespace Calculation.Interfaces
{
	public interface IObject
	{
		// Methods (2) 

		byte[] GetObject();
		
		void SetObject(byte[] obj);
	}
}
