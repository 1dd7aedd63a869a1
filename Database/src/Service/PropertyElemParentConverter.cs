using Service;

namespace Calculation.Database.Service
{
    /// <summary>
    /// Forwards to the converter registered under the name "PropertyElemParentConverter".
    /// </summary>
    public class PropertyElemParentConverter : UIHelperConverter
    {
        public PropertyElemParentConverter()
        {
            Name = "PropertyElemParentConverter";
        }
    }
}
