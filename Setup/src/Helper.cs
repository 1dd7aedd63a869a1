using System.IO;

namespace Setup
{
    static class Helper
    {
        /// <summary>
        /// Collapses the doubled separators of joined parts (a network path keeps its leading pair)
        /// and ends the path with a separator. An empty path stays as it is.
        /// </summary>
        public static string CheckPath(string path)
        {
            if (!HasPath(path))
                return path;
            path = path.Trim();
            string start = path.StartsWith("\\\\") ? "\\" : "";
            while (path.Contains("\\\\"))
                path = path.Replace("\\\\", "\\");
            path = start + path;
            if (!path.EndsWith("\\") && !path.EndsWith("/"))
                path += Path.DirectorySeparatorChar;
            return path;
        }

        public static bool HasPath(string path)
        {
            return !string.IsNullOrWhiteSpace(path);
        }
    }
}
