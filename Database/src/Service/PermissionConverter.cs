using Service;

namespace Calculation.Database.Service
{
    /// <summary>
    /// Forwards to the converter registered under the name "PermissionConverter".
    /// </summary>
    public class PermissionConverter : UIHelperConverter
    {
        public PermissionConverter()
        {
            Name = "PermissionConverter";
        }
    }
}
