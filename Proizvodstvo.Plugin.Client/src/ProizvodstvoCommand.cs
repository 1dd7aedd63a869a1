/*
 * Holds a string command identifier constant for editing the calendar.
 */
using Calculation.Database;
using Calculation.BaseControls;

namespace Proizvodstvo.Plugin.Client
{
    class ProizvodstvoCommand
    {
        #region Календарь

        public const string EditCalendar = "EditCalendar";

        #endregion
    }
}
