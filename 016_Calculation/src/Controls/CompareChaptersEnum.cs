using System.ComponentModel;

namespace Calculation.Controls
{
    /// <summary>
    /// All three members share the same display description.
    /// </summary>
    public enum CompareChaptersEnum
    {
        [Description("По умолчанию")]
        Default,
        [Description("По умолчанию")]
        Yes,
        [Description("По умолчанию")]
        No,
        None,
    }
}
