using System.Windows.Forms;

namespace Service
{
    /// <summary>
    /// Shows message dialogs; registered in ServiceProvider by the client.
    /// </summary>
    public interface IIxsafenMessageProvider
    {
        DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon);
    }
}
