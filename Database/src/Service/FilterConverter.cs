/*
 * Property converter that only sets its Name to its class name.
 */
using Service;

namespace Calculation.Database.Service
{
    public class FilterConverter : UIHelperConverter
    {
        public FilterConverter() : base()
        {
            Name = "FilterConverter";
        }

    }
}
