using Service;

namespace Calculation.Database.Service
{
    /// <summary>
    /// Forwards to the converter registered under the name "PermissionUserConverter".
    /// </summary>
    public class PermissionUserConverter : UIHelperConverter
    {
        public PermissionUserConverter()
        {
            Name = "PermissionUserConverter";
        }
    }
}
