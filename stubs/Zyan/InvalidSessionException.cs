// Stand-in for Zyan.Communication.InvalidSessionException (Zyan library).
using System;
using System.Runtime.Serialization;

namespace Zyan.Communication
{
    /// <summary>
    /// Raised when a call comes with a session the server does not know.
    /// </summary>
    [Serializable]
    public class InvalidSessionException : Exception
    {
        public InvalidSessionException()
        {
        }

        public InvalidSessionException(string message)
            : base(message)
        {
        }

        protected InvalidSessionException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
