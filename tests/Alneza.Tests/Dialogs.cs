using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

/// <summary>
/// Answers the modal windows a command shows the way a user would: each expected one is filled and closed with a result.
/// A modal window nobody expects is closed with Cancel after a while, and the command's run fails on it, as it does on an
/// expected window that never came.
/// </summary>
public static class Dialogs
{
    private class Expected
    {
        public string Name;
        public Func<Form, bool> Match;
        public DialogResult Result;
        public Action<Form> Fill;
    }

    private static readonly List<Expected> expected = new List<Expected>();
    private static readonly List<string> unexpected = new List<string>();
    private static readonly Dictionary<Form, DateTime> seen = new Dictionary<Form, DateTime>();

    public static void Answer<T>(DialogResult result, Action<T> fill = null) where T : Form
    {
        Expect(typeof(T).Name, f => f is T, result, f => fill?.Invoke((T)f));
    }

    // MessageBox's window under Mono is a private form type; its text is handed to read when asked for.
    public static void AnswerMessage(DialogResult result, Action<string> read = null)
    {
        Expect("message box", f => f.GetType().Name == "MessageBoxForm", result,
            f => read?.Invoke((string)f.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(f)));
    }

    // The file dialog's window under Mono is CommonDialog's private form: the name is typed and Save/Open pressed.
    public static void AnswerFile(string file)
    {
        Expect("file dialog", f => f.GetType().Name == "DialogForm", DialogResult.OK, f =>
        {
            All(f).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = file;
            ((Button)f.AcceptButton).PerformClick();
        });
    }

    public static IEnumerable<Control> All(Control parent)
    {
        return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
    }

    // The text typed into the row of the property grid with the label and taken with Enter, as a user types it.
    public static void Type(PropertyGrid grid, string label, string text)
    {
        Select(grid, label);
        TextBox box = All(grid).OfType<TextBox>().Single(t => t.Visible);
        box.Text = text;
        Message enter = Message.Create(box.Handle, 0x100, (IntPtr)Keys.Enter, IntPtr.Zero);
        box.PreProcessMessage(ref enter);
    }

    // The grid's row of that label (in any category) selected, as a click on it does.
    public static void Select(PropertyGrid grid, string label)
    {
        GridItem root = grid.SelectedGridItem;
        while (root.Parent != null)
            root = root.Parent;
        root.GridItems.Cast<GridItem>().SelectMany(c => c.GridItems.Cast<GridItem>()).Single(i => i.Label == label).Select();
    }

    // The key pressed on the control, as its window gets it.
    public static void Press(Control control, Keys key)
    {
        Message down = Message.Create(control.Handle, 0x100, (IntPtr)key, IntPtr.Zero);
        control.WindowTarget.OnMessage(ref down);
    }

    // A click as the X server hands it to Mono's message queue: the modal loop of the window takes it as it takes a user's.
    public static void Click(Control control, System.Drawing.Point at)
    {
        MethodInfo post = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUI").GetMethods(BindingFlags.NonPublic | BindingFlags.Static).Single(m => m.Name == "PostMessage" && m.GetParameters().Length == 4);
        foreach (int message in new[] { 0x201, 0x202 })
            post.Invoke(null, new object[] { control.Handle, Enum.ToObject(post.GetParameters()[1].ParameterType, message), (IntPtr)(message == 0x201 ? 1 : 0), (IntPtr)(at.Y << 16 | at.X) });
    }

    private static void Expect(string name, Func<Form, bool> match, DialogResult result, Action<Form> fill)
    {
        expected.Add(new Expected { Name = name, Match = match, Result = result, Fill = fill });
    }

    /// <summary>
    /// Runs a command of the program on this thread, answering the windows expected before it.
    /// </summary>
    public static void Run(Action command)
    {
        using (var timer = new Timer { Interval = 100 })
        {
            timer.Tick += (s, e) => Tick();
            timer.Start();
            try
            {
                command();
            }
            finally
            {
                timer.Stop();
            }
        }
        string missed = string.Join(", ", expected.Select(x => x.Name));
        string other = string.Join(", ", unexpected);
        expected.Clear();
        unexpected.Clear();
        seen.Clear();
        Assert.True(missed == "" && other == "", "not shown: " + missed + "; not expected: " + other);
    }

    // Only the top window waits for the user; the ones under it wait for it. It is answered once its modal loop runs,
    // on a tick after the one that first saw it.
    private static void Tick()
    {
        Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f.Modal);
        if (top == null)
            return;
        if (!seen.ContainsKey(top))
            seen[top] = DateTime.Now;
        TimeSpan waited = DateTime.Now - seen[top];
        Expected next = expected.FirstOrDefault(x => x.Match(top));
        if (next != null && waited > TimeSpan.FromMilliseconds(300))
        {
            expected.Remove(next);
            seen.Remove(top);
            Later(() =>
            {
                next.Fill?.Invoke(top);
                top.DialogResult = next.Result;
            });
        }
        else if (waited > TimeSpan.FromSeconds(20))
        {
            unexpected.Add(top.GetType().Name + " \"" + top.Text + "\"");
            seen.Remove(top);
            Later(() => top.DialogResult = DialogResult.Cancel);
        }
    }

    // On a timer of its own: a tick does not come again while it runs, and a window the answer opens must be answered too.
    private static void Later(Action answer)
    {
        var once = new Timer { Interval = 1 };
        once.Tick += (s, e) =>
        {
            once.Dispose();
            answer();
        };
        once.Start();
    }
}
