/*
 * Orders DBObject instances by ascending Id using the Id's own CompareTo; a null argument throws.
 */
using System.Collections.Generic;
using Calculation.Database;

namespace CalculationServer {
    public class ObjectListSorter : IComparer<DBObject> {

        #region IComparer<Calculation.Database.DBObject> Members


        public int Compare(DBObject x, DBObject y) {
            return x.Id.CompareTo(y.Id);
        }

        #endregion
    }
}
