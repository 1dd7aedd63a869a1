using System;
using System.Runtime.Serialization;

namespace Calculation.Service
{
    /// <summary>
    /// Соединение не найдено
    /// </summary>
    [Serializable]
    public class NotFoundConnectionException : Exception
    {
        public NotFoundConnectionException()
        {
        }

        public NotFoundConnectionException(string message)
            : base(message)
        {
        }

        public NotFoundConnectionException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected NotFoundConnectionException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
