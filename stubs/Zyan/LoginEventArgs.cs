// Stand-in for Zyan.Communication.LoginEventArgs (Zyan library).
using System;

namespace Zyan.Communication
{
    /// <summary>
    /// Arguments of the log-on and log-off events of a component host.
    /// </summary>
    public class LoginEventArgs : EventArgs
    {
    }
}
