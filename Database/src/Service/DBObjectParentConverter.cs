using Service;

namespace Calculation.Database.Service
{
    /// <summary>
    /// Forwards to the converter registered under the name "DBObjectParentConverter".
    /// </summary>
    public class DBObjectParentConverter : UIHelperConverter
    {
        public DBObjectParentConverter()
        {
            Name = "DBObjectParentConverter";
        }
    }
}
