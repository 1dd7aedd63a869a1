using System.Windows.Forms;
using Service;
using Xunit;

namespace Service.Tests
{
    public class AnsweringMessageProvider : IIxsafenMessageProvider
    {
        public MessageBoxButtons Buttons;
        public DialogResult Answer;

        public DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            Buttons = buttons;
            return Answer;
        }
    }

    public class IxsafenMessageTests
    {
        [Fact]
        public void ShowQuestion_AsksYesNo_AndOkCountsAsYes()
        {
            AnsweringMessageProvider provider = new AnsweringMessageProvider { Answer = DialogResult.OK };
            ServiceProvider.AddService<IIxsafenMessageProvider>(provider);
            try
            {
                Assert.Equal(MessageResult.Yes, IxsafenMessage.ShowQuestion("Удалить выбранные элементы?"));
                Assert.Equal(MessageBoxButtons.YesNo, provider.Buttons);
            }
            finally
            {
                ServiceProvider.AddService<IIxsafenMessageProvider>(null);
            }
        }

        [Fact]
        public void ShowQuestion_WithoutProvider_AnswersNone()
        {
            Assert.Equal(MessageResult.None, IxsafenMessage.ShowQuestion("Сохранить изменения?", MessageButtons.YesNoCancel));
        }
    }
}
