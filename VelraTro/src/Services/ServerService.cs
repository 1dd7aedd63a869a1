/*
 * Base class for remotely exposed services; returning a null lease keeps each instance alive while
 * the process runs.
 */
using System;

namespace CalculationServer.Services
{
    public class ServerService : System.MarshalByRefObject
    {
        #region не удалять иначе все развалится

        public override object InitializeLifetimeService()
        {
            // null - время жизни объекта не ограничено
            return null;
        }
        #endregion
    }
}
