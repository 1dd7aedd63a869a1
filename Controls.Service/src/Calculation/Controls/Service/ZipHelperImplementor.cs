using System.IO;
using System.Text;
using Ionic.Zip;

namespace Calculation.Controls.Service
{
    /// <summary>
    /// Класс работает с файлами вархивах
    /// </summary>
    public class ZipHelperImplementor: Calculation.Interfaces.IZipHelper
    {
        public ZipHelperImplementor()
        {
        }
        /// <summary>
        /// Архивирует файлы из папки в ZIP 
        /// </summary>
        public void ZipFolder(string source, string destination)
        {

            // The cp866 encoding is used for entry names. Reading an archive back with a different
            // encoding would change non-ASCII file names.
            using (ZipFile zipFile = new ZipFile(Encoding.GetEncoding("cp866")))
            {
                zipFile.AddDirectory(source);
                zipFile.Save(destination);
            }

        }
        public void ZipFolder(string source, Stream stream)
        {

            using (ZipFile zipFile = new ZipFile(Encoding.GetEncoding("cp866")))
            {
                zipFile.AddDirectory(source);
                zipFile.Save(stream);
            }

        }
        /// <summary>
        /// Кодирует файлы на входном потоке и записывает на выходной поток
        /// </summary>
        public void ZipStream(Stream input, Stream output)
        {
            using (ZipFile zipFile = new ZipFile(Encoding.GetEncoding("cp866")))
            {
                // The data is stored under the fixed entry name "stream", which UnZipStream looks
                // for when reading.
                zipFile.AddEntry("stream", input);
                zipFile.Save(output);
            }
        }
        /// <summary>
        /// Декодирует файлы на входном потоке и записывает на выходной поток
        /// </summary>
        public void UnZipStream(Stream input, Stream output)
        {
            using (ZipFile zip = ZipFile.Read(input))
            {
                foreach (ZipEntry e in zip)
                {
                    // Only the entry named "stream" is extracted. An archive without that entry
                    // leaves the output stream untouched.
                    if (e.FileName == "stream")
                        e.Extract(output);

                }
            }
        }
    }
}
