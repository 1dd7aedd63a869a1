using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Calculation;
using Calculation.Controls;
using Calculation.Controls.WorkCalendars;
using Calculation.Database;
using Calculation.Editors;
using Service;
using Xunit;

/// <summary>
/// A work calendar of the production part opened in its editor, a day and its first shift changed and the calendar saved.
/// </summary>
[Collection("screens")]
public class WorkCalendarTests
{
    private readonly MainForm form;

    public WorkCalendarTests(ScreensFixture fixture)
    {
        form = fixture.Opened();
    }

    [Fact]
    public void DayChangedInTheEditorIsSaved()
    {
        Row row = (Row)DataSchema.Instance.ActivePart.FindChapter(GuidHelper.WorkCalendar).CreateObject();
        row["Name"] = "Календарь цеха";
        row.Create();
        // taken for editing, as the explorer does before the editor may change it
        Assert.True(row.CheckOut(), "checkout " + row.UserId);
        EditorHelper.Instance.GetEditor(row.GetType(), row).Edit(row);
        WorkCalendarEditorForm editor = ServiceManager.Instance.AllDocumentWindows.OfType<WorkCalendarEditorForm>().Last();

        // the selected day (today) made the other of working day and day off
        DateTime day = DateTime.Today;
        bool holiday = !editor.Controls.OfType<WorkCalendarEditorControl>().Single().WorkCalendar1.GetItemByDate(day).Holiday;
        Dialogs.All(editor).OfType<DevExpress.XtraEditors.CheckEdit>().Single(c => c.Name == "cbHoliday").Checked = holiday;
        // the start of its first shift typed in its field, which shows its hours and minutes beside its buttons
        DevExpress.XtraEditors.TimeEdit start = Dialogs.All(editor).OfType<DevExpress.XtraEditors.TimeEdit>().Single(t => t.Name == "t11SmenaStart");
        start.Text = "07:30";
        TextBox box = Dialogs.All(start).OfType<TextBox>().Single();
        Assert.StartsWith("07:30", box.Text);
        Assert.True(TextRenderer.MeasureText("07:30", box.Font, Size.Empty, TextFormatFlags.NoPadding).Width <= box.ClientSize.Width, box.ClientSize.Width + " px");
        // its button "Сохранить" (the main window is not shown here, so the button cannot be clicked)
        editor.Save();
        editor.Close();
        row.CheckIn(true);

        WorkCalendar.ClearCache();
        WorkCalendarItem saved = WorkCalendar.LoadWorkCalendar(row, false).GetItemByDate(day);
        Assert.Equal(holiday, saved.Holiday);
        Assert.Equal(new TimeSpan(7, 30, 0), saved.GetPeriod(WorkPeriodType.First, false).Start);
    }
}
