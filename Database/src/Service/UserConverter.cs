using Service;

namespace Calculation.Database.Service
{
    /// <summary>
    /// Forwards to the converter registered under the name "UserConverter".
    /// </summary>
    public class UserConverter : UIHelperConverter
    {
        public UserConverter()
        {
            Name = "UserConverter";
        }
    }
}
