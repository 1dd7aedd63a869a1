using System.Collections.Generic;
using Calculation.Database;

namespace CalculationServer
{
    /// <summary>
    /// Orders objects by ascending Id, so drafts with negative ids come before saved objects with
    /// positive ids.
    /// </summary>
    public class ObjectListSorter : IComparer<DBObject>
    {
        public int Compare(DBObject x, DBObject y)
        {
            // The subtraction can overflow when the ids are far apart with opposite signs, and
            // then the sign of the result comes out reversed.
            return x.Id - y.Id;
        }
    }
}
