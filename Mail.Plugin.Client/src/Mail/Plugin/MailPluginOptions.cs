using System.ComponentModel;
using System.Drawing;
using System.Xml.Serialization;
using Service;

namespace Mail.Plugin
{
    /// <summary>
    /// Настройки плагина почты: как открывать объект по ссылке и цвета обсуждения.
    /// </summary>
    public class MailPluginOptions : BasePluginOptions
    {
        [DisplayName("Открывать карточку")]
        [Description("Ссылка на объект открывает его карточку (иначе - документ с объектом)")]
        public bool OpenCard { get; set; } = true;

        [DisplayName("Фон сообщения")]
        [XmlIgnore]
        public Color ForumMessageBkColor { get; set; } = Color.White;

        [DisplayName("Фон заголовка")]
        [XmlIgnore]
        public Color ForumCaptionBkColor { get; set; } = Color.LightSteelBlue;

        [DisplayName("Цвет заголовка")]
        [XmlIgnore]
        public Color ForumCaptionColor { get; set; } = Color.Black;

        [DisplayName("Цвет сообщения")]
        [XmlIgnore]
        public Color ForumMessageColor { get; set; } = Color.Black;

        // XmlSerializer keeps no Color: the file holds the colours as HTML names.
        [Browsable(false)]
        public string ForumMessageBk { get { return ColorTranslator.ToHtml(ForumMessageBkColor); } set { ForumMessageBkColor = ColorTranslator.FromHtml(value); } }
        [Browsable(false)]
        public string ForumCaptionBk { get { return ColorTranslator.ToHtml(ForumCaptionBkColor); } set { ForumCaptionBkColor = ColorTranslator.FromHtml(value); } }
        [Browsable(false)]
        public string ForumCaption { get { return ColorTranslator.ToHtml(ForumCaptionColor); } set { ForumCaptionColor = ColorTranslator.FromHtml(value); } }
        [Browsable(false)]
        public string ForumMessage { get { return ColorTranslator.ToHtml(ForumMessageColor); } set { ForumMessageColor = ColorTranslator.FromHtml(value); } }
    }
}
