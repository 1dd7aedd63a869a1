using System.ComponentModel;

namespace Calculation.Controls
{
    /// <summary>
    /// Each member has its own display description.
    /// </summary>
    public enum CompareChaptersEnum
    {
        [Description("По умолчанию")]
        Default,
        [Description("Да")]
        Yes,
        [Description("Нет")]
        No,
        None,
    }
}
