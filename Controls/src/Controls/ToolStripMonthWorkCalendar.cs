/*
 * Hosts a DateTimePicker on a tool strip and exposes the hosted control through a typed property.
 */
using System.Windows.Forms;

namespace Calculation.Controls
{
    public class ToolStripMonthWorkCalendar : ToolStripControlHost
    {
        public ToolStripMonthWorkCalendar()
            : base(new DateTimePicker())
        { }

        public DateTimePicker DateTimePicker
        {
            get
            {
                return Control as DateTimePicker;
            }
        }
    }
}
