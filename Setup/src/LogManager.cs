using System;
using System.IO;

namespace Setup
{
    /// <summary>
    /// The setup's own log: lines are appended to Setup.log beside the running executable.
    /// </summary>
    static class LogManager
    {
        static readonly object sync = new object();

        public static string FileName
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Setup.log"); }
        }

        public static void AddLine(string text)
        {
            lock (sync)
            {
                try
                {
                    File.AppendAllText(FileName, string.Format("{0:yyyy-MM-dd HH:mm:ss} {1}{2}", DateTime.Now, text, Environment.NewLine));
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
        }

        public static void AddLine(Exception ex)
        {
            AddLine(ex.Message + Environment.NewLine + ex.StackTrace);
        }
    }
}
