using System.IO;
using Calculation.Interfaces;
using Service;

namespace Calculation.Service
{
    /// <summary>
    /// Упаковка данных через IZipHelper, зарегистрированный в ServiceProvider
    /// </summary>
    public static class ZipHelper
    {
        private static IZipHelper Helper
        {
            get
            {
                IZipHelper helper = ServiceProvider.GetService<IZipHelper>();
                if (helper == null)
                    throw new System.InvalidOperationException("IZipHelper не зарегистрирован");
                return helper;
            }
        }

        public static void ZipStream(Stream input, Stream output)
        {
            Helper.ZipStream(input, output);
        }

        public static void UnZipStream(Stream input, Stream output)
        {
            Helper.UnZipStream(input, output);
        }

        public static void ZipFolder(string source, Stream stream)
        {
            Helper.ZipFolder(source, stream);
        }
    }
}
