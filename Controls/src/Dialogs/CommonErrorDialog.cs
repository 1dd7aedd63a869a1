using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Calculation.BaseControls;
using Calculation.Service;

namespace Calculation.Dialogs
{
    /// <summary>
    /// Error dialog of the program: the error's message and details, and OK that closes it. Its report (the error
    /// with the program's log) can be saved.
    /// </summary>
    public class CommonErrorDialog : OKCancelDialog
    {
        private Exception exception;
        private string additionalText;
        private byte[] screenshot;
        private TextBox tbError;

        public CommonErrorDialog(Exception e, string additionalText)
        {
            this.exception = e;
            this.additionalText = additionalText;
            tbError = new TextBox();
            tbError.Dock = DockStyle.Fill;
            tbError.Multiline = true;
            tbError.ReadOnly = true;
            tbError.ScrollBars = ScrollBars.Both;
            tbError.WordWrap = false;
            if (!string.IsNullOrEmpty(additionalText))
                tbError.Text = additionalText + Environment.NewLine;
            if (e != null)
                tbError.Text += e.Message + Environment.NewLine + Environment.NewLine + GetErrorText(e);
            panel1.Controls.Add(tbError);
            okCancelBar.ShowCancel = false;
            ClientSize = new Size(600, 400);
            Text = "Ошибка";
        }

        /// <summary>
        /// The messages of an error and its inner errors with their stack traces.
        /// </summary>
        public static string GetErrorText(Exception e)
        {
            return e.GetErrorText(true);
        }

        /// <summary>
        /// Takes a picture of the primary screen for the report.
        /// </summary>
        public void CreateScreenshot()
        {
            Rectangle bounds = Screen.PrimaryScreen.Bounds;
            using (Bitmap bitmap = new Bitmap(bounds.Width, bounds.Height))
            using (MemoryStream ms = new MemoryStream())
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                    g.CopyFromScreen(bounds.Location, Point.Empty, bounds.Size);
                bitmap.Save(ms, ImageFormat.Png);
                screenshot = ms.ToArray();
            }
        }

        /// <summary>
        /// Writes the report in UTF-8: the additional text, the error (if any), the program's log and the
        /// screenshot, if one was taken, as a Base64 PNG line.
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
            if (screenshot != null)
                sb.AppendLine().Append("Screenshot: ").AppendLine(Convert.ToBase64String(screenshot));
            byte[] bytes = Encoding.UTF8.GetBytes(sb.ToString());
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
