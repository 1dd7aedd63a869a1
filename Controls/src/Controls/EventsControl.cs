using System.Windows.Forms;
using Calculation.Interfaces;

namespace Calculation.Controls
{
    /// <summary>
    /// List of the events of an import placed on a form (the control form of EventsForm).
    /// </summary>
    public class EventsControl : UserControl
    {
        private ListBox lEvents;

        public EventsControl()
        {
            this.lEvents = new ListBox();
            this.lEvents.Dock = DockStyle.Fill;
            this.Controls.Add(this.lEvents);
        }

        public void CreateLogItem(ImportEvent item)
        {
            lEvents.Items.Add(item.Result + ": " + item.Text);
        }

        public void ClearEvents()
        {
            lEvents.Items.Clear();
        }
    }
}
