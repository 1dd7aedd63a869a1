using Service;

namespace Calculation.Database.Service
{
    /// <summary>
    /// Forwards to the converter registered under the name "ScriptConverter".
    /// </summary>
    public class ScriptConverter : UIHelperConverter
    {
        public ScriptConverter()
        {
            Name = "ScriptConverter";
        }
    }
}
