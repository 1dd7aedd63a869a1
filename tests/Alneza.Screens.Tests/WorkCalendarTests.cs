using System;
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
/// A work calendar of the production part opened in its editor, a day changed and the calendar saved.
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
        // its button "Сохранить" (the main window is not shown here, so the button cannot be clicked)
        editor.Save();
        editor.Close();
        row.CheckIn(true);

        WorkCalendar.ClearCache();
        Assert.Equal(holiday, WorkCalendar.LoadWorkCalendar(row, false).GetItemByDate(day).Holiday);
    }
}
