using System;
using System.Windows.Forms;
using Calculation.Dialogs;
using Calculation.Service;

namespace CalculationServer
{
    /// <summary>
    /// How the server window reports an error of one of its actions: logged, and shown in a message box.
    /// </summary>
    internal static class ExceptionExtensions
    {
        public static void Show(this Exception e, string additionalText)
        {
            LogManager.Add("COMMONEXCEPTION " + additionalText + " " + CommonErrorDialog.GetErrorText(e), true);
            MessageBox.Show(additionalText + e.Message, "Сервер Alneza", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
