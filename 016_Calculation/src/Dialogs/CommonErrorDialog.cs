using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Calculation.Service;

namespace Calculation.Dialogs
{
    /// <summary>
    /// Error dialog of the program. Its report (the error with the program's log) can be saved.
    /// </summary>
    public class CommonErrorDialog : Form
    {
        private Exception exception;
        private string additionalText;

        public CommonErrorDialog(Exception e, string additionalText)
        {
            this.exception = e;
            this.additionalText = additionalText;
        }

        /// <summary>
        /// The messages of an error and its inner errors with their stack traces.
        /// </summary>
        public static string GetErrorText(Exception e)
        {
            return e.GetErrorText(true);
        }

        /// <summary>
        /// Writes the report in UTF-8: the additional text, the error (if any) and the program's log.
        /// </summary>
        public void Save(Stream stream)
        {
            StringBuilder sb = new StringBuilder();
            if (!string.IsNullOrEmpty(additionalText))
                sb.AppendLine(additionalText);
            if (exception != null)
                sb.AppendLine(GetErrorText(exception));
            string log = LogManager.Instance.FullPath;
            if (File.Exists(log))
            {
                using (FileStream fs = new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (StreamReader reader = new StreamReader(fs))
                    sb.Append(reader.ReadToEnd());
            }
            byte[] bytes = Encoding.UTF8.GetBytes(sb.ToString());
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
