/*
 * Compression helpers that zip a folder to a destination path or to a stream, and zip or unzip
 * from one stream to another.
 */
using System.IO;

namespace Calculation.Interfaces
{
	public interface IZipHelper
	{
		void ZipFolder(string source, string destination);
		void ZipFolder(string source, Stream stream);
		void ZipStream(Stream input, Stream output);

		void UnZipStream(Stream input, Stream output);
	}
}
