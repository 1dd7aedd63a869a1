using System;
using System.Windows.Forms;

namespace Calculation.Controls.CommonControls
{
    /// <summary>
    /// Редактор нового сообщения: текст сообщения - тело HTML-документа, открытого для правки.
    /// </summary>
    public class NewMessageControl : UserControl
    {
        private WebBrowser browser;
        // Mono's WebBrowser has no HTML engine (no document): there the message is edited as plain text.
        private TextBox textBox;
        private string messageText = "";
        private bool isDesignMode = false;

        public NewMessageControl()
        {
            if (Type.GetType("Mono.Runtime") != null)
            {
                textBox = new TextBox();
                textBox.Multiline = true;
                textBox.Dock = DockStyle.Fill;
                Controls.Add(textBox);
            }
            else
            {
                browser = new WebBrowser();
                browser.Dock = DockStyle.Fill;
                browser.IsWebBrowserContextMenuEnabled = false;
                browser.AllowWebBrowserDrop = false;
                Controls.Add(browser);
            }
        }

        /// <summary>
        /// Документ открыт для правки
        /// </summary>
        public bool IsDesignMode
        {
            get { return isDesignMode; }
            set { isDesignMode = value; }
        }

        public HtmlDocument HtmlDocument
        {
            get { return browser != null ? browser.Document : null; }
        }

        public string MessageText
        {
            get
            {
                if (textBox != null)
                    return textBox.Text;
                if (HtmlDocument != null && HtmlDocument.Body != null)
                    return HtmlDocument.Body.InnerHtml ?? "";
                return messageText;
            }
            set
            {
                messageText = value ?? "";
                if (textBox != null)
                    textBox.Text = messageText;
                else
                    browser.DocumentText = "<HTML><BODY" + (isDesignMode ? " contentEditable=\"true\"" : "") + ">" + messageText + "</BODY></HTML>";
            }
        }
    }
}
