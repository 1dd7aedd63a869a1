using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Calculation.Interfaces;

namespace Calculation.Forms
{
    /// <summary>
    /// List of the events of an import (errors, warnings, messages); one window for the whole program, the service IEventsService.
    /// </summary>
    public class EventsForm : Form, IEventsService
    {
        private static EventsForm instance;
        private ListBox lEvents;

        public EventsForm()
        {
            this.lEvents = new ListBox();
            this.lEvents.Dock = DockStyle.Fill;
            this.lEvents.MouseDoubleClick += (sender, e) => OnMouseDoubleClick(new DevExpress.Utils.MouseEventExtArgs(e.Button, e.Clicks, e.X, e.Y, e.Delta));
            this.Controls.Add(this.lEvents);
            this.ClientSize = new Size(600, 300);
            this.Text = "События";
        }

        public static EventsForm Instance
        {
            get
            {
                if (instance == null || instance.IsDisposed)
                    instance = new EventsForm();
                return instance;
            }
        }

        /// <summary>
        /// The event selected in the list, or null.
        /// </summary>
        public ImportEvent SelectedImportEvent
        {
            get { return lEvents.SelectedItem is EventItem ? (lEvents.SelectedItem as EventItem).Event : null; }
        }

        /// <summary>
        /// Adds an event to the list; with show the window is brought up.
        /// </summary>
        public static void CreateLogItem(ImportEvent item, bool show)
        {
            // events of background tasks (the schedule's calculation) are added on the window's thread
            if (Instance.InvokeRequired)
            {
                Instance.BeginInvoke(new Action(() => CreateLogItem(item, show)));
                return;
            }
            Instance.lEvents.Items.Add(new EventItem(item));
            if (show && !Instance.Visible)
                Instance.Show();
        }

        void IEventsService.CreateLogItem(ImportEvent item, bool showForm)
        {
            CreateLogItem(item, showForm);
        }

        void IEventsService.Clear(string group)
        {
            foreach (EventItem e in Instance.lEvents.Items.OfType<EventItem>().Where(i => i.Event.Group == group).ToArray())
                Instance.lEvents.Items.Remove(e);
        }

        private class EventItem
        {
            public ImportEvent Event;

            public EventItem(ImportEvent e)
            {
                Event = e;
            }

            public override string ToString()
            {
                return Event.Result + ": " + Event.Text;
            }
        }
    }
}
