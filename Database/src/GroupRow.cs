/*
 * Row subtype carrying its own replaceable list of grouped rows, exposed through GroupRows.
 */
using Service;
using Calculation.Interfaces;

namespace Calculation.Database
{
    class GroupRow : Row
    {
        ObjectBaseList groupRows = new ObjectBaseList();
        public ObjectBaseList GroupRows
        {
            get { return groupRows; }
            set { groupRows = value; }
        }
    }
}
