using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Calculation.Controls;
using Calculation.Controls.FormsDesigner.Controls;
using Calculation.Database;
using Calculation.Forms;
using Service;
using Xunit;

/// <summary>
/// The administration menu's background tasks (the database form "TasksForm" the server ships) and the server's query log.
/// </summary>
[Collection("explorer")]
public class TaskManagerAndQueryLogTests : ExplorerTestBase
{
    public TaskManagerAndQueryLogTests(ExplorerCommandsFixture fixture)
        : base(fixture)
    {
        // as Program.Main sets it: forms are compiled against the assemblies of the program's folder
        ApplicationOptions.ProgramPath = ClientFixture.Folder.TrimEnd(System.IO.Path.DirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
    }

    [Fact]
    public void TaskManagerShowsTheTasksOfThePart()
    {
        // a task as its card saves it, in the part's chapter "Tasks"
        Row task = (Row)DataSchema.Instance.ActivePart.FindChapter(GuidHelper.Tasks).CreateObject();
        task["Task_Name"] = "Пересчет остатков";
        task.Create();

        Dialogs.Run(() => form.Execute(form.FindCommand("TaskManager")));
        TaskManagerForm manager = ServiceManager.Instance.AllDocumentWindows.OfType<TaskManagerForm>().Last();
        FormObjectGrid grid = Dialogs.All(manager).OfType<FormObjectGrid>().Single();
        Assert.Contains(grid.RowSource.Cast<TaskRow>(), t => t.Name == "Пересчет остатков");
        // the pane shows them in the columns of the chapter's fields
        DataGridView shown = Dialogs.All(grid.Tree).OfType<DataGridView>().Single();
        Assert.Equal(new[] { "Наименование", "Периодичность", "Настройки запуска", "Время запуска", "Скрипт выполнения" },
            shown.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible && c.HeaderText.Trim() != "").Select(c => c.HeaderText));
        Assert.Contains(shown.Rows.Cast<DataGridViewRow>(), r => (string)r.Cells["Task_Name"].FormattedValue == "Пересчет остатков");
        manager.Close();
    }

    [Fact]
    public void QueryLogShowsTheQueriesTheServerRan()
    {
        BaseChapter employees = DataSchema.Instance.ActivePart.FindChapter(GuidHelper.Sotrudnik);
        int count = QueryCommands.GetChapterRows(employees, false, false, false).Count;

        Dialogs.Run(() => form.Execute(form.FindCommand("QueryLog")));
        QueryLogForm log = ServiceManager.Instance.AllDocumentWindows.OfType<QueryLogForm>().Last();
        // the window shows the log's six columns
        var headers = Dialogs.All(log).OfType<System.Windows.Forms.DataGridView>().Single().Columns.Cast<System.Windows.Forms.DataGridViewColumn>();
        Assert.Subset(new System.Collections.Generic.HashSet<string>(headers.Select(c => c.HeaderText)), new System.Collections.Generic.HashSet<string>
            { "Текст запроса", "Пользователь", "Начало", "Конец", "Длительность", "Строк загружено" });
        var entries = Dialogs.All(log).OfType<IxsafenDataGridView>().Single().RowSource.Cast<object>().ToList();
        // the select of the query from its FROM on (the employees' own table), by the user who sent it, with the rows it read
        Assert.Contains(entries, e => ((string)Value(e, "QueryText")).StartsWith("FROM " + DatabaseHelper.GetTableName(employees.IChapter) + " ")
            && (string)Value(e, "User") == User.CurrentUser.ToString() && System.Convert.ToInt32(Value(e, "RowsCount")) == count);
        log.Close();
    }

    // a log closes from the close button at the right end of its tab: the window is closed, its tab gone and the tab
    // selected in its place shows its page
    [Fact]
    public void QueryLogClosesFromItsTab()
    {
        form.Show();
        try
        {
            Dialogs.Run(() => form.Execute(form.FindCommand("QueryLog")));
            Dialogs.Run(() => form.Execute(form.FindCommand("QueryLog")));
            var logs = ServiceManager.Instance.AllDocumentWindows.OfType<QueryLogForm>().ToList();
            QueryLogForm log = logs[logs.Count - 2];
            var tabs = form.documentManager.ContainerControl.Controls.OfType<TabControl>().Single();
            var page = tabs.TabPages.Cast<TabPage>().Single(p => Dialogs.All(p).Contains(log));
            // the press on the tab selects it
            tabs.SelectedTab = page;
            var tab = tabs.GetTabRect(tabs.TabPages.IndexOf(page));
            typeof(Control).GetMethod("OnMouseUp", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(tabs,
                new object[] { new MouseEventArgs(MouseButtons.Left, 1, tab.Right - 10, tab.Y + tab.Height / 2, 0) });
            Assert.True(log.IsDisposed);
            Assert.DoesNotContain(log, ServiceManager.Instance.AllDocumentWindows);
            Assert.DoesNotContain(page, tabs.TabPages.Cast<TabPage>());
            Assert.True(tabs.SelectedTab.Visible);
            logs.Last().Close();
        }
        finally
        {
            form.Hide();
        }
    }

    // a column of the log's row class, which the log window builds at run time
    private static object Value(object row, string name)
    {
        return row.GetType().GetProperty(name).GetValue(row);
    }
}
