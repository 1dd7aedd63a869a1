using System;

namespace Proizvodstvo.Plugin.Client.Import
{
    /// <summary>
    /// Public fields, not properties; ObjectId defaults to Guid.Empty until assigned.
    /// </summary>
    public class GARVARENData
    {
        /// <summary>
        /// Код
        /// </summary>
        public string Code;
        /// <summary>
        /// идентификатор связанного объекта
        /// </summary>
        public Guid ObjectId;
    }
}
