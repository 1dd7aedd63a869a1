using Service;

namespace Calculation.Database.Service
{
    /// <summary>
    /// Forwards to the converter registered under the name "ExpandConverter".
    /// </summary>
    public class ExpandConverter : UIHelperConverter
    {
        public ExpandConverter()
        {
            Name = "ExpandConverter";
        }
    }
}
