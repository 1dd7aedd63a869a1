using Service;

namespace Calculation.Database.Service
{
    /// <summary>
    /// Forwards to the converter registered under the name "DocumentConverter".
    /// </summary>
    public class DocumentConverter : UIHelperConverter
    {
        public DocumentConverter()
        {
            Name = "DocumentConverter";
        }
    }
}
