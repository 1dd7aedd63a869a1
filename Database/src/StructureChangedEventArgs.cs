using System;

namespace Calculation.Database
{
    /// <summary>
    /// Класс, описывающий данные, передаваемые методу, обрабатывающему события "ObjectBecomeChanged" и "ObjectBecomeUnChanged".
    /// </summary>
    public class StructureChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Set only by the constructor; there is no setter, so the object cannot be swapped after
        /// the event is raised.
        /// </summary>
        private DBObject obj;
        /// <summary>
        /// Конструктор класса.
        /// </summary>
        /// <param name="obj">Объект, информация о котором будет передаваться.</param>
        public StructureChangedEventArgs(DBObject obj)
        {
            // The reference is kept as given, with no copy and no null check, so handlers see the
            // same instance the event was raised for.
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
