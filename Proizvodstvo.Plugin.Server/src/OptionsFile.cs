using System;
using System.IO;

namespace Proizvodstvo.Plugin.Server
{
    /// <summary>
    /// Settings of the server plugin: lines NAME=value in Proizvodstvo.Plugin.Server.options beside the plugin's assembly.
    /// </summary>
    public static class OptionsFile
    {
        public static string FileName
        {
            get { return Path.ChangeExtension(typeof(OptionsFile).Assembly.Location, ".options"); }
        }

        /// <summary>
        /// The value of the named setting, or an empty string when the file or the setting is missing.
        /// </summary>
        public static string GetProperty(string name)
        {
            if (!File.Exists(FileName))
                return "";
            foreach (string line in File.ReadAllLines(FileName))
            {
                int i = line.IndexOf('=');
                if (i > 0 && string.Equals(line.Substring(0, i).Trim(), name, StringComparison.OrdinalIgnoreCase))
                    return line.Substring(i + 1).Trim();
            }
            return "";
        }
    }
}
