using System;
using System.Runtime.Serialization;
using Calculation.Database;

namespace Calculation.Service
{
    /// <summary>
    /// An action on an object refused by its permissions or by the licence.
    /// </summary>
    [Serializable]
    public class AccessDeniedException : Exception
    {
        [NonSerialized]
        private DBObject obj;
        private AccessDeniedType type;

        public AccessDeniedException(DBObject obj, AccessDeniedType type, string message)
            : base(message)
        {
            this.obj = obj;
            this.type = type;
        }

        protected AccessDeniedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            type = (AccessDeniedType)info.GetInt32("AccessDeniedType");
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("AccessDeniedType", (int)type);
        }

        /// <summary>
        /// The object refused; null on the client side of a remote call.
        /// </summary>
        public DBObject Object
        {
            get { return obj; }
        }

        public AccessDeniedType Type
        {
            get { return type; }
        }
    }
}
