using System;
using Calculation.Controls;
using Calculation.Controls.CommonControls;
using Calculation.Interfaces;
using Mail.Plugin.Server;
using Service;

namespace Mail.Plugin
{
    /// <summary>
    /// Клиентская часть почты: вкладка "Обсуждение" в карточке объекта и список почтовых папок
    /// раздела "Mails".
    /// </summary>
    public class MailPlugin : IPlugin
    {
        static MailPlugin inst;
        public static MailPlugin Instance
        {
            get { return inst; }
        }

        public void InitPlugin()
        {
            inst = this;
            // The chapters and rows of mail and discussion are the server half's classes, and so is the
            // mail service that events run in the client send through.
            new MailServerPlugin().InitPlugin();
            ViewsManager.AddType("Mails", typeof(AllMailGrid));
            Card.GetViewsStatic += new GetViews_EventHandler(Card_GetViewsStatic);
        }

        private void Card_GetViewsStatic(Card sender, GetViews_EventArgs e)
        {
            e.ViewsTypes.Add(typeof(ForumCardView));
        }

        MailPluginOptions options;
        public MailPluginOptions Options
        {
            get
            {
                return OptionsObject as MailPluginOptions;
            }
        }

        public string PluginName
        {
            get { return "Плагин почты и обсуждений"; }
        }

        public object OptionsObject
        {
            get
            {
                if (options == null)
                {
                    options = (MailPluginOptions)BasePluginOptions.Load(this);
                    if (options == null)
                        options = new MailPluginOptions();
                    options.Plugin = this;
                }
                return options;
            }
        }

        public Type OptionsType
        {
            get { return typeof(MailPluginOptions); }
        }

        public override string ToString()
        {
            return PluginName;
        }
    }
}
