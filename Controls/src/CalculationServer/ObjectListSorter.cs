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
            // The ids are compared directly rather than subtracted, so ids far apart with
            // opposite signs still keep their order.
            return x.Id.CompareTo(y.Id);
        }
    }
}
