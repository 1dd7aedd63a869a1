// Stands in for DevExpress.XtraEditors.Repository.RepositoryItemProgressBar: the range and step of a ProgressBarControl.
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItemProgressBar : RepositoryItem
    {
        private int minimum;
        private int maximum = 100;
        private int step = 10;
        private bool showTitle;

        public int Minimum
        {
            get { return minimum; }
            set { minimum = value; OnPropertiesChanged(); }
        }

        public int Maximum
        {
            get { return maximum; }
            set { maximum = value; OnPropertiesChanged(); }
        }

        public int Step
        {
            get { return step; }
            set { step = value; OnPropertiesChanged(); }
        }

        public bool ShowTitle
        {
            get { return showTitle; }
            set { showTitle = value; OnPropertiesChanged(); }
        }

        public bool PercentView { get; set; } = true;

        public ProgressViewStyle ProgressViewStyle { get; set; }
    }
}
