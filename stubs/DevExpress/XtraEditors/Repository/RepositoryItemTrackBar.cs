// Stands in for DevExpress.XtraEditors.Repository.RepositoryItemTrackBar: range, steps and orientation of a TrackBarControl.
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItemTrackBar : RepositoryItem
    {
        private int minimum;
        private int maximum = 10;
        private int smallChange = 1;
        private int largeChange = 5;
        private Orientation orientation = Orientation.Horizontal;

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

        public int SmallChange
        {
            get { return smallChange; }
            set { smallChange = value; OnPropertiesChanged(); }
        }

        public int LargeChange
        {
            get { return largeChange; }
            set { largeChange = value; OnPropertiesChanged(); }
        }

        public Orientation Orientation
        {
            get { return orientation; }
            set { orientation = value; OnPropertiesChanged(); }
        }

        public ScrollThumbStyle ScrollThumbStyle { get; set; }

        // Keeps a value inside Minimum..Maximum, as the track bar holds it.
        internal int CheckValue(int value)
        {
            if (IsLoading) return value;
            if (value < minimum) return minimum;
            if (value > maximum) return maximum;
            return value;
        }

        public int TickFrequency
        {
            get { return tickFrequency; }
            set { tickFrequency = value; OnPropertiesChanged(); }
        }

        private int tickFrequency = 1;

        public EditValueChangedFiringMode EditValueChangedFiringMode { get; set; }

        public int EditValueChangedDelay { get; set; }
    }
}
