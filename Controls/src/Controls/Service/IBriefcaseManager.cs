/*
 * Contract for adding one database object or a list of them.
 */
using Calculation.Database;
using Calculation;

namespace Calculation.Controls.Service
{
    public interface IBriefcaseManager
    {
        void Add(DBObjectList list);
        void Add(DBObject obj);
    }
}
