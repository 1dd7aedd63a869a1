using System;
using System.Runtime.Serialization;

namespace Calculation.Service
{
    /// <summary>
    /// Ошибка, которая выводится без диалога
    /// </summary>
    [Serializable]
    public class SilentException : Exception
    {
        public SilentException()
        {
        }

        public SilentException(string message)
            : base(message)
        {
        }

        public SilentException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected SilentException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
