using Service;

namespace Calculation.Database.Service
{
    /// <summary>
    /// Forwards to the converter registered under the name "CollectionConverter".
    /// </summary>
    public class CollectionConverter : UIHelperConverter
    {
        public CollectionConverter()
        {
            Name = "CollectionConverter";
        }
    }
}
