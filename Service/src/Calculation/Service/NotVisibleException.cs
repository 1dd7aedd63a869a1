using System;
using System.Runtime.Serialization;

namespace Calculation.Service
{
    /// <summary>
    /// Ошибка, которая не попадает в события
    /// </summary>
    [Serializable]
    public class NotVisibleException : SilentException
    {
        public NotVisibleException()
        {
        }

        public NotVisibleException(string message)
            : base(message)
        {
        }

        public NotVisibleException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected NotVisibleException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
