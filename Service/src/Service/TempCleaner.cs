using System.IO;

namespace Service
{
    /// <summary>
    /// Очистка временной папки
    /// </summary>
    public static class TempCleaner
    {
        public static void Clean()
        {
            if (!string.IsNullOrEmpty(ApplicationOptions.TempPath))
                Clean(ApplicationOptions.TempPath);
        }

        /// <summary>
        /// Deletes the files and folders inside dir; those still in use are left.
        /// </summary>
        public static void Clean(string dir)
        {
            DirectoryInfo info = new DirectoryInfo(dir);
            if (!info.Exists) return;
            foreach (FileInfo file in info.GetFiles())
            {
                try { file.Delete(); }
                catch (IOException) { }
                catch (System.UnauthorizedAccessException) { }
            }
            foreach (DirectoryInfo sub in info.GetDirectories())
            {
                try { sub.Delete(true); }
                catch (IOException) { }
                catch (System.UnauthorizedAccessException) { }
            }
        }
    }
}
