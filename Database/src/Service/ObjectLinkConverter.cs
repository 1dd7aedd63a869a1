using Service;

namespace Calculation.Database.Service
{
    /// <summary>
    /// Forwards to the converter registered under the name "ObjectLinkConverter".
    /// </summary>
    public class ObjectLinkConverter : UIHelperConverter
    {
        public ObjectLinkConverter()
        {
            Name = "ObjectLinkConverter";
        }
    }
}
