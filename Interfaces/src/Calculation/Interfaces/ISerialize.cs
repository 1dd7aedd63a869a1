/*
 * XML save and load in three forms, with no argument, with a file name and with a Stream; each
 * save returns a bool and each load returns the loaded object.
 */
using System.IO;

namespace Calculation.Interfaces
{
	public interface ISerialize
	{
		bool SaveToXml();
		object LoadFromXml();

		bool SaveToXml(string filename);
		object LoadFromXml(string filename);

		bool SaveToXml(Stream stream);
		object LoadFromXml(Stream stream);
	}
}
