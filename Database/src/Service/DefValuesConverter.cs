using Service;

namespace Calculation.Database.Service
{
    /// <summary>
    /// Forwards to the converter registered under the name "DefValuesConverter".
    /// </summary>
    public class DefValuesConverter : UIHelperConverter
    {
        public DefValuesConverter()
        {
            Name = "DefValuesConverter";
        }
    }
}
