/*
 * Holds one sort key for a query: either a Fields value or a property name, together with the sort
 * order and an optional table name.
 */
using System;

namespace Calculation.Database
{
    /// <summary>
    /// Warunki sortowania
    /// </summary>
    [Serializable]
    public class SortCondition
    {
        /// <summary>
        /// Tworzy warunek sortowania
        /// </summary>
        /// <param name="field">Wybrane pole</param>
        /// <param name="so">Typ sortowania</param>
        public SortCondition(Fields field, SortOrders so)
        {
            this.field = field;
            this.so = so;
        }

        /// <summary>
        /// Sorts by a named property; Field then keeps the default Fields value.
        /// </summary>
        public SortCondition(string propertyName, SortOrders so)
        {
            this.propertyName = propertyName;
            this.so = so;
        }

        /// <summary>
        /// Null unless a caller sets it; neither constructor assigns it.
        /// </summary>
        private string tableName = null;
        public string TableName
        {
            get { return tableName; }
            set { tableName = value; }
        }

        private Fields field;
        /// <summary>
        /// Wybrane pole
        /// </summary>
        public Fields Field
        {
            get { return this.field; }
        }

        /// <summary>
        /// Field and SortOrder have only getters, so they are fixed once the object is constructed;
        /// PropertyName stays settable.
        /// </summary>
        private SortOrders so;
        /// <summary>
        /// Typ sortowania
        /// </summary>
        public SortOrders SortOrder
        {
            get { return so; }
        }

        private string propertyName = null;
        public string PropertyName
        {
            get => propertyName;
            set => propertyName = value;
        }
    }
}
