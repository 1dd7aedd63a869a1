/*
 * Fixes the application name to "VelraTro" and the namespace to "CalculationServer" for the
 * inherited settings provider, and puts the settings under the program path.
 */
using Service;

namespace CalculationServer
{
    public class ServerSettingsProvider1 : IxsafenSettingsProvider
    {
        public override string ApplicationName
        {
            get
            {
                return "VelraTro";
            }
            // The setter does nothing, so the application name always stays "VelraTro".
            set { }
        }

        protected override string Namespace
        {
            get
            {
                return "CalculationServer";
            }
        }

        /// <summary>
        /// Settings are read from and written to ApplicationOptions.ProgramPath instead of a
        /// per-user location.
        /// </summary>
        public override string GetAppSettingsPath()
        {
            return ApplicationOptions.ProgramPath;
        }
    }
}
