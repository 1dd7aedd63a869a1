/*
 * Shows modal message boxes of four kinds through whatever IIxsafenMessageProvider the
 * ServiceProvider returns. The one-argument overloads supply default buttons: OK for warnings and
 * errors, YesNo for questions.
 */
using Service;
using System.Windows.Forms;

namespace Calculation.Controls
{
    /// <summary>
    /// Static facade over IIxsafenMessageProvider; each helper fixes the caption and icon and
    /// forwards to Show, so one registered provider decides how dialogs appear.
    /// </summary>
    public class IxsafenMessageOld
    {
        private static bool waitVisible;

        public static DialogResult ShowWarning(string text)
        {
            return ShowWarning(text, MessageBoxButtons.OK);
        }
        public static DialogResult ShowWarning(string text, MessageBoxButtons buttons)
        {
            return Show(text, "Внимание", buttons, MessageBoxIcon.Warning);
        }
        public static DialogResult ShowError(string text)
        {
            return ShowError(text, MessageBoxButtons.OK);
        }
        public static DialogResult ShowError(string text, MessageBoxButtons buttons)
        {
            return Show(text, "Ошибка", buttons, MessageBoxIcon.Error);
        }
        /// <summary>
        /// Information has no buttons overload and always uses OK.
        /// </summary>
        public static DialogResult ShowInformation(string text)
        {
            return Show(text, "Информация", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
        /// <summary>
        /// Defaults to Yes and No buttons, so callers compare the result with DialogResult.Yes.
        /// </summary>
        public static DialogResult ShowQuestion(string text)
        {
            return ShowQuestion(text, MessageBoxButtons.YesNo);
        }
        public static DialogResult ShowQuestion(string text, MessageBoxButtons buttons)
        {
            return Show(text, "Подтверждение", buttons, MessageBoxIcon.Question);
        }
        /// <summary>
        /// The provider is resolved on every call rather than cached, and its DialogResult is
        /// returned unchanged.
        /// </summary>
        private static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            IIxsafenMessageProvider provider = ServiceProvider.GetService<IIxsafenMessageProvider>();
            return provider.Show(text, caption, buttons, icon);
        }
    }
}
