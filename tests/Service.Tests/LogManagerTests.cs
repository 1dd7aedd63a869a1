using System;
using System.IO;
using Calculation.Service;
using Service;
using Xunit;

namespace Service.Tests
{
    public class LogManagerTests
    {
        private static string UseNewLogFile()
        {
            string dir = Path.Combine(Path.GetTempPath(), "svc-log-" + Guid.NewGuid().ToString("N"));
            LogManager.Instance.Directory = dir;
            LogManager.Instance.FileName = "test.log";
            return Path.Combine(dir, "test.log");
        }

        [Fact]
        public void Add_WritesLineThatIsReadBackFromTheLogFile()
        {
            string file = UseNewLogFile();

            LogManager.Add("Запись журнала 1");

            Assert.Contains("Запись журнала 1", File.ReadAllText(file));
        }

        [Fact]
        public void Add_NotForced_IsWrittenOnlyInDebugMode()
        {
            string file = UseNewLogFile();
            try
            {
                ApplicationOptions.DebugMode = false;
                LogManager.Add("hidden line", false);
                ApplicationOptions.DebugMode = true;
                LogManager.Add("debug line", false);
            }
            finally
            {
                ApplicationOptions.DebugMode = false;
            }

            string text = File.ReadAllText(file);
            Assert.DoesNotContain("hidden line", text);
            Assert.Contains("debug line", text);
        }
    }
}
