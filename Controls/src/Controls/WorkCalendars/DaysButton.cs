/*
 * Button that opens a modal DaysForm for its assigned work calendar on each click and disposes the
 * form once it closes. The calendar must be set before clicking, because DaysForm reads its
 * weekend days in the constructor.
 */
using System;
using System.Windows.Forms;

namespace Calculation.Controls.WorkCalendars
{
    public class DaysButton : Calculation.BaseControls.IxsafenButton
    {
        Calculation.Database.WorkCalendar calendar = null;

        public DaysButton()
        {
        }

        public Calculation.Database.WorkCalendar WorkCalendar
        {
            get { return calendar; }
            set { calendar = value; }
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);

            using (DaysForm form = new DaysForm(calendar))
            {
                form.ShowDialog();
            }
        }
    }
}
