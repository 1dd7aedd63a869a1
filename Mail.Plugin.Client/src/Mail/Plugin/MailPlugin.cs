using System;
using Calculation.Controls;
using Calculation.Controls.CommonControls;
using Calculation.Database;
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
            DataSchema.Instance.ActivePartChanged += new EventHandler(Instance_ActivePartChanged);
        }

        /// <summary>
        /// Gives the active part the chapters "Mails" and "Forum" under its objects when it lacks them, with the
        /// properties the mail code reads. Their row classes come with the server's next start.
        /// </summary>
        void Instance_ActivePartChanged(object sender, EventArgs e)
        {
            Part part = DataSchema.Instance.ActivePart;
            ChapterElement users = part != null ? part.FindChapter("Users") as ChapterElement : null;
            if (users == null || part.FindChapter("Main") == null)
                return;
            if (part.FindChapter("Mails") == null)
                AddChapter(part, new MailChapter(part.FindChapter("Main"), "Mails", "Почта"),
                    new PropertyTemplate("FromUser", "От кого") { Type = PropertyType.Link, PropertyChapter = users },
                    new PropertyTemplate("ToUser", "Кому") { Type = PropertyType.Link, PropertyChapter = users },
                    new PropertyTemplate("MailSubject", "Тема") { Type = PropertyType.String });
            if (part.FindChapter("Forum") == null)
                AddChapter(part, new ForumChapter(part.FindChapter("Main"), "Forum", "Обсуждения"),
                    new PropertyTemplate("ForumObjectId", "Объект") { Type = PropertyType.Link });
        }

        private void AddChapter(Part part, ChapterElement chapter, params PropertyTemplate[] properties)
        {
            chapter.Connector = DatabaseHelper.Connector;
            chapter.InitNew();
            chapter.Part = part;
            chapter.ProductId = Guid.NewGuid();
            chapter.VersionId = Guid.NewGuid();
            chapter.ObjectId = chapter.VersionId;
            chapter.ChapterType = ChapterType.Element;
            foreach (PropertyTemplate property in properties)
                chapter.Properties.Add(property);
            chapter.ParentChapter.Chapters.Add(chapter);
            DatabaseHelper.Connector.CreateRow(chapter, false);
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
