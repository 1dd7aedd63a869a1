/*
 * Reports the server machine's clock as local time and as UTC, so a remote caller reads the
 * server's time rather than its own.
 */
using System;
using Calculation.Database.Service;
using System.Windows.Forms;
using Calculation.Interfaces;
using Calculation.Database.Interfaces;

namespace CalculationServer.Services
{
    internal class ServerTimeService : ServerService, IServerTimeService
    {
        #region IServerTimeService Members

        public DateTime GetServerTime()
        {
            return DateTime.Now;
        }

        public DateTime GetServerTimeUtc()
        {
            return DateTime.UtcNow;
        }

        #endregion
    }
}
