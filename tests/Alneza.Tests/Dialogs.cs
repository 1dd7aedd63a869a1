using System;
using System.Linq;
using System.Windows.Forms;

/// <summary>
/// Answers the next modal window of a kind the way a user would: fills it and closes it with a result.
/// </summary>
public static class Dialogs
{
    public static Timer Answer<T>(DialogResult result, Action<T> fill = null) where T : Form
    {
        return Answer(f => f is T, result, f => fill?.Invoke((T)f));
    }

    // MessageBox's window under Mono is a private form type.
    public static Timer AnswerMessage(DialogResult result)
    {
        return Answer(f => f.GetType().Name == "MessageBoxForm", result, null);
    }

    private static Timer Answer(Func<Form, bool> match, DialogResult result, Action<Form> fill)
    {
        var timer = new Timer { Interval = 100 };
        timer.Tick += (s, e) =>
        {
            Form open = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.Modal && match(f));
            if (open == null)
                return;
            timer.Stop();
            fill?.Invoke(open);
            open.DialogResult = result;
        };
        timer.Start();
        return timer;
    }
}
