// Stands in for DevExpress.XtraEditors.Repository.RepositoryItemTimeSpanEdit: the settings of a TimeSpanEdit.
namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItemTimeSpanEdit : RepositoryItemTimeEdit
    {
        // A duration is shown as TimeSpan text, not in the time-of-day format of a TimeEdit.
        public RepositoryItemTimeSpanEdit()
        {
            DisplayFormat.FormatType = DevExpress.Utils.FormatType.None;
            DisplayFormat.FormatString = string.Empty;
            EditFormat.FormatType = DevExpress.Utils.FormatType.None;
            EditFormat.FormatString = string.Empty;
        }

        public bool AllowEditDays { get; set; } = true;

        public bool AllowEditHours { get; set; } = true;

        public bool AllowEditMinutes { get; set; } = true;

        public bool AllowEditSeconds { get; set; } = true;

        internal override BaseEdit CreateEditorControl()
        {
            return new TimeSpanEdit();
        }
    }
}
