using System.ComponentModel;

namespace Proizvodstvo.Plugin.Client
{
    /// <summary>
    /// Shows a report option as the name of the report template it holds.
    /// </summary>
    public class ReportNameConverter : StringConverter
    {
    }
}
