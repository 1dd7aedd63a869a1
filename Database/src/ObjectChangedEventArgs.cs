using System;

namespace Calculation.Database
{
    /// <summary>
    /// Класс, описывающий данные, передаваемые методу, обрабатывающему событие "ObjectChanged".
    /// </summary>
    public class ObjectChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Only the constructor assigns this field, so the args stay bound to one object.
        /// </summary>
        private DBObject obj;
        /// <summary>
        /// Конструктор класса.
        /// </summary>
        /// <param name="obj">Объект, информация о котором будет передаваться.</param>
        public ObjectChangedEventArgs(DBObject obj)
        {
            // Stored as passed; a null argument is accepted and later returned by Object
            // unchanged.
            this.obj = obj;
        }

        /// <summary>
        /// Данное свойство возвращает объект, информация о котором будет передаваться.
        /// </summary>
        public DBObject Object
        {
            get
            {
                return this.obj;
            }
        }
    }
}
