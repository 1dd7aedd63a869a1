using System;
using System.Runtime.Serialization;

namespace Calculation.Service
{
    /// <summary>
    /// Ошибка, о которой сообщается пользователю
    /// </summary>
    [Serializable]
    public class NotifyException : Exception
    {
        public NotifyException()
        {
        }

        public NotifyException(string message)
            : base(message)
        {
        }

        public NotifyException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected NotifyException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
