using Calculation.Database;

namespace Calculation.Controls.Converters
{
    /// <summary>
    /// Script editor of a property template; the server only converts a stored script to the editor's form.
    /// </summary>
    public class ScriptUI
    {
        #region Классовые методы для версионного обмена
        public static string ToEditor(string s)
        {
            return ScriptHelper.ToEditor(s);
        }
        #endregion
    }
}
