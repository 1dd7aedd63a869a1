using System.Windows.Forms;
using Calculation.Service;

namespace Service
{
    /// <summary>
    /// Сообщения пользователю через IIxsafenMessageProvider, зарегистрированный в ServiceProvider
    /// </summary>
    public static class IxsafenMessage
    {
        public static MessageResult ShowWarning(string text)
        {
            return Show(text, "Внимание", MessageButtons.OK, MessageBoxIcon.Warning);
        }

        public static MessageResult ShowError(string text)
        {
            return Show(text, "Ошибка", MessageButtons.OK, MessageBoxIcon.Error);
        }

        public static MessageResult ShowInformation(string text)
        {
            return Show(text, "Информация", MessageButtons.OK, MessageBoxIcon.Information);
        }

        public static MessageResult ShowQuestion(string text)
        {
            return ShowQuestion(text, MessageButtons.YesNo);
        }

        public static MessageResult ShowQuestion(string text, MessageButtons buttons)
        {
            return Show(text, "Подтверждение", buttons, MessageBoxIcon.Question);
        }

        /// <summary>
        /// Without a provider (no UI) the text goes to the log and the answer is None.
        /// </summary>
        private static MessageResult Show(string text, string caption, MessageButtons buttons, MessageBoxIcon icon)
        {
            IIxsafenMessageProvider provider = ServiceProvider.GetService<IIxsafenMessageProvider>();
            if (provider == null)
            {
                LogManager.Add(caption + ": " + text);
                return MessageResult.None;
            }
            DialogResult result = provider.Show(text, caption, (MessageBoxButtons)buttons, icon);
            return result == DialogResult.OK ? MessageResult.OK : (MessageResult)result;
        }
    }
}
