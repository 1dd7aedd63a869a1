/*
 * Resolves the top-level sections (chapters) of a configuration tree for one Part, builds the
 * standard sections and default property and link templates, and writes and reads the tree as XML.
 * Most section getters ask Part.FindChapter by a string key or a GuidHelper value, and several
 * keep the answer in a private field. Setting AllChapters swaps the root: it clears the Part's two
 * lookup dictionaries, registers the new root with Part.SetChapter and drops every cached section,
 * so the next reads look up afresh. CreateDefaultChapters adds a root and five child sections when
 * their lookups come back empty. LoadDefaults and LoadDefaultsProizv replace the root's
 * DefaultProps and DefaultLinks with templates whose scripts refer to each other by template name.
 * WriteXml stores the tree as one flat list, and ReadXml rebuilds the parent-child links from
 * ParentObjId.
 */
namespace Calculation.Database
{
    using System;
    using System.IO;
    using System.Xml;
    using System.Xml.Schema;
    using System.Xml.Serialization;
    using XmlSer = System.Xml.Serialization.XmlSerializer;

    using Calculation.Interfaces;
    using global::Service;

    /// <summary>
    /// Saving and loading by file name or by stream go through SerializeHelper, while the
    /// IXmlSerializable members define the element content that is written and read.
    /// </summary>
    public class Config : ISerialize, IXmlSerializable, IIxsafenSerializable
    {
        /// <summary>
        /// Cache for MainChapter. It is filled on the first read that finds the section and is set
        /// back to null by the AllChapters setter.
        /// </summary>
        private MainChapter chapters;
        /// <summary>
        /// Cache for DocumentsChapter. It is reset together with the other section caches when
        /// AllChapters is assigned.
        /// </summary>
        private MainDocumentsChapter docChapter;
        /// <summary>
        /// Cache for EventsChapter. A null lookup result is not kept, so the next read asks Part
        /// again.
        /// </summary>
        private EventsChapter eventsChapter;
        /// <summary>
        /// Cache for MainFormsChapter. It follows the same fill-on-read and reset-on-swap rule as
        /// the other caches.
        /// </summary>
        private MainFormsChapter mainFormsChapter;
        /// <summary>
        /// Root of the section tree. CreateDefaultChapters writes this field directly, so that path
        /// does not run the setter that clears and refills the Part dictionaries.
        /// </summary>
        private MainConfigChapter allChapters;
        /// <summary>
        /// Cache for KoefChapter, looked up by the string key "Koef".
        /// </summary>
        private MainKoefChapter koefChapter;

        private static Config currentConfig;
        /// <summary>
        /// Backing field for Part. Both constructors assign through the property, not this field,
        /// so the setter's propagation check runs at construction.
        /// </summary>
        private Part part = null;

        /// <summary>
        /// At construction the propagation in the Part setter never reaches the root. With a script
        /// connector the condition fails. Without one, AllChapters returns this instance's
        /// still-null field.
        /// </summary>
        public Config(Part part)
        {
            this.Part = part;
        }

        /// <summary>
        /// Binds to the globally active part. If Part.ActivePart is null, every section getter
        /// below throws, because each one calls Part.FindChapter.
        /// </summary>
        public Config()
        {
            this.Part = Part.ActivePart;
        }

        /// <summary>
        /// Looked up by the string key "Main" rather than a Guid. The direct cast throws
        /// InvalidCastException if a section of another type is found under that key, while
        /// EnumChapter and RegistrChapter use "as" and yield null.
        /// </summary>
        public MainChapter MainChapter
        {
            get
            {
                // Only a non-null result is kept, so while the section is missing each read
                // repeats the lookup. This is what lets CreateDefaultChapters test it for null.
                if (chapters == null)
                    chapters = (MainChapter)Part.FindChapter("Main");
                return chapters;
            }
        }
        /// <summary>
        /// Not cached: each read asks Part again, so it always reflects the current tree even after
        /// AllChapters is replaced.
        /// </summary>
        public MainEnumChapter EnumChapter
        {
            get
            {
                return Part.FindChapter("Enums") as MainEnumChapter;
            }
        }
        /// <summary>
        /// Also not cached. A found section of another type yields null through "as" instead of an
        /// exception.
        /// </summary>
        public MainRegistrChapter RegistrChapter
        {
            get
            {
                return Part.FindChapter("Registrs") as MainRegistrChapter;
            }
        }
        /// <summary>
        /// Cached after the first successful lookup by the Documents Guid, which is the same Guid
        /// CreateDefaultChapters gives the new section as its ProductId.
        /// </summary>
        public MainDocumentsChapter DocumentsChapter
        {
            get
            {
                if (docChapter == null)
                    docChapter = (MainDocumentsChapter)Part.FindChapter(GuidHelper.Documents);
                return docChapter;
            }
        }
        /// <summary>
        /// Returned as the base type with no cast. It is not cached, and CreateDefaultChapters
        /// relies on a null result to decide whether to add the Journals section.
        /// </summary>
        public BaseChapter JournalsChapter
        {
            get
            {
                return Part.FindChapter(GuidHelper.Journal);
            }
        }
        /// <summary>
        /// Lazy lookup by the Events Guid. A wrong section type under that Guid throws from the
        /// cast.
        /// </summary>
        public EventsChapter EventsChapter
        {
            get
            {
                if (eventsChapter == null)
                    eventsChapter = (EventsChapter)Part.FindChapter(GuidHelper.Events);
                return eventsChapter;
            }
        }
        /// <summary>
        /// Lazy lookup by the Forms Guid, cached like DocumentsChapter.
        /// </summary>
        public MainFormsChapter MainFormsChapter
        {
            get
            {
                if (mainFormsChapter == null)
                    mainFormsChapter = (MainFormsChapter)Part.FindChapter(GuidHelper.Forms);
                return mainFormsChapter;
            }
        }
        /// <summary>
        /// Looked up by the DocTemplates Guid on every access. It is not cached, so it never shares
        /// the docChapter field with DocumentsChapter. The section is a TemplateDocumentsChapter.
        /// </summary>
        public BaseChapter DocumentsTemplateChapter
        {
            get
            {
                return Part.FindChapter(GuidHelper.DocTemplates);
            }
        }

        /// <summary>
        /// The getter looks up the root only when the Part's connector is an
        /// IDatabaseScriptConnector. With any other connector it returns just what was stored by
        /// the setter or by CreateDefaultChapters, and null before that.
        /// </summary>
        public MainConfigChapter AllChapters
        {
            get
            {
                // The connector is checked only while the field is null. Once a root is stored,
                // the getter keeps returning it whatever the connector.
                if (allChapters == null && Part.Connector is IDatabaseScriptConnector)
                {
                    allChapters = Part.FindChapter(GuidHelper.AllChapter) as MainConfigChapter;
                }
                return allChapters;
            }
            set
            {
                // Order matters here. The field is stored first, then both Part dictionaries are
                // emptied before SetChapter, so no entry from the previous root can survive next
                // to the new one.
                allChapters = value;
                Part.dictGuid.Clear();
                Part.dictType.Clear();
                // Assigning null leaves the dictionaries empty and registers nothing, which is
                // what GenerateChaptersTree produces when no "AllCh" section is found.
                if (allChapters != null)
                {
                    Part.SetChapter(allChapters);
                }
                // Every cached section belongs to the old tree. Clearing the caches makes the next
                // getter call resolve against the new root. KoefChapter is included, although the
                // Part setter never resets these caches.
                chapters = null;
                docChapter = null;
                eventsChapter = null;
                mainFormsChapter = null;
                koefChapter = null;
            }
        }

        /// <summary>
        /// Each of the six blocks runs only when the matching lookup returns null. Whether a second
        /// call adds duplicates therefore depends on whether Part.FindChapter finds sections that
        /// were added to allChapters.Chapters.
        /// </summary>
        public void CreateDefaultChapters()
        {
            // Used as the resource-lookup type for the root, Main and Journals icons. The Koef,
            // Docs and DocTemps blocks pass tmp.GetType(), so their icon resources are resolved
            // against their own section types.
            Type myType = typeof(Config);
            // Главная страница
            if (allChapters == null)
            {
                allChapters = new MainConfigChapter();
                allChapters.InitNew();
                allChapters.Type = "AllCh";
                allChapters.Caption = "Главная";
                allChapters.Config = this;
                allChapters.ProductId = GuidHelper.AllChapter;
                allChapters.VersionId = Guid.NewGuid();
                allChapters.ObjectId = allChapters.VersionId;
                allChapters.Part = Part;
            }

            // Объекты - Изделия
            if (this.MainChapter == null)
            {
                MainChapter tmp = new MainChapter(allChapters, "Main", "Объекты");
                tmp.InitNew();
                tmp.ProductId = GuidHelper.Objects;
                tmp.VersionId = Guid.NewGuid();
                tmp.ObjectId = tmp.VersionId;
                tmp.ImageSource = ImageResourceLoader.LoadImage(myType, "Calculation.Database.Icons.Objects.png");
                allChapters.Chapters.Add(tmp);
             }

             //журналы
            if (JournalsChapter == null)
            {
                // This block runs when JournalsChapter, looked up by the Journal Guid, is null.
                // The new section gets that Guid as its ProductId, so the next lookup can match
                // it.
                ChapterElement TmpChapters = new ChapterElement(allChapters, "Journals", "Журналы");
                TmpChapters.InitNew();
                TmpChapters.ProductId = GuidHelper.Journal;
                TmpChapters.VersionId = Guid.NewGuid();
                TmpChapters.ObjectId = TmpChapters.VersionId;
                TmpChapters.ImageSource = ImageResourceLoader.LoadImage(myType, "Calculation.Database.Icons.document_certificate.png");
                // Journals is marked Abstract, like Koef below, while Main, Docs and DocTemps keep
                // whatever ChapterType InitNew leaves.
                TmpChapters.ChapterType = ChapterType.Abstract;
                allChapters.Chapters.Add(TmpChapters);
            }

            // Коэфиценты
            if (this.KoefChapter == null)
            {
                MainKoefChapter tmp = new MainKoefChapter(allChapters, "Koef", "Коэффициенты");
                tmp.InitNew();
                tmp.ProductId = GuidHelper.Koefs;
                tmp.VersionId = Guid.NewGuid();
                tmp.ObjectId = tmp.VersionId;
                tmp.ImageSource = ImageResourceLoader.LoadImage(tmp.GetType(), "Calculation.Database.Icons.Koef.png");
                tmp.ChapterType = ChapterType.Abstract;
                allChapters.Chapters.Add(tmp);
            }

            // Документы
            if (this.DocumentsChapter == null)
            {
                MainDocumentsChapter tmp = new MainDocumentsChapter(allChapters, "Docs", "Документы");
                tmp.InitNew();
                tmp.ProductId = GuidHelper.Documents;
                tmp.VersionId = Guid.NewGuid();
                tmp.ObjectId = tmp.VersionId;
                tmp.ImageSource = ImageResourceLoader.LoadImage(tmp.GetType(), "Calculation.Database.Icons.doc.png");
                allChapters.Chapters.Add(tmp);
            }

            // Шаблоны документов
            if(this.DocumentsTemplateChapter  == null)
            {
                TemplateDocumentsChapter tmp = new TemplateDocumentsChapter(allChapters, "DocTemps", "Шаблоны документов");
                tmp.InitNew();
                tmp.ProductId = GuidHelper.DocTemplates;
                tmp.VersionId = Guid.NewGuid();
                tmp.ObjectId = tmp.VersionId;
                tmp.ImageSource = ImageResourceLoader.LoadImage(tmp.GetType(), "Calculation.Database.Icons.docTemplate.png");
                allChapters.Chapters.Add(tmp);
            }
        }

        /// <summary>
        /// The stored part is read back through the property in the condition, so the connector
        /// checked is the new part's own.
        /// </summary>
        public Part Part
        {
            get { return part; }
            set
            {
                part = value;
                // The AllChapters getter runs here and may itself call FindChapter on the new
                // part. The root's Part is updated only when the connector is not a script
                // connector and a root already exists.
                if (part != null && AllChapters != null && !(Part.Connector is IDatabaseScriptConnector))
                    AllChapters.Part = part;
            }
        }

        /// <summary>
        /// Cached after the first successful lookup by the string key "Koef". The AllChapters
        /// setter resets it.
        /// </summary>
        public MainKoefChapter KoefChapter
        {
            get 
            {
                if (koefChapter == null)
                {
                    // An explicit cast, so a section of another type under "Koef" throws instead
                    // of returning null.
                    koefChapter = (MainKoefChapter)this.Part.FindChapter("Koef");
                }
                return koefChapter;
            }
        }

        #region ISerialize Members
        public bool SaveToXml()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public object LoadFromXml()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Returns whatever SerializeHelper reports for writing this instance to the named file,
        /// passing Config as the declared type.
        /// </summary>
        public bool SaveToXml(string filename)
        {
            return SerializeHelper.Save(filename, typeof(Config), this);
        }

        /// <summary>
        /// Builds a separate Config from the file. The current instance is not passed in, and "as"
        /// turns a result of any other type into null.
        /// </summary>
        public object LoadFromXml(string filename)
        {
            return SerializeHelper.Load(filename, typeof(Config)) as Config;
        }

        /// <summary>
        /// Unlike the file overload, no declared type is passed, only the instance.
        /// </summary>
        public bool SaveToXml(Stream stream)
        {
            return SerializeHelper.Save(stream, this);

        }

        /// <summary>
        /// Like the file overload, the caller gets a new object or null and must use the returned
        /// value.
        /// </summary>
        public object LoadFromXml(Stream stream)
        {
            return SerializeHelper.Load(stream, typeof(Config)) as Config;
        }

        #endregion

        /// <summary>
        /// Returns a new MainConfigChapter without calling InitNew, setting any of the fields that
        /// CreateDefaultChapters sets on its root, or attaching it to this Config.
        /// </summary>
        internal MainConfigChapter CreateChaptersProizv()
        {
            Type myType = typeof(Config);
            IDatabaseConnector dbConnect = DataSchema.Instance.Connector;
            return new MainConfigChapter();
        }

        /// <summary>
        /// Static and independent of any instance: the result follows
        /// DataSchema.Instance.ActivePart, and is that part's own Config rather than this one. It
        /// is hidden from property grids by Browsable(false).
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public static Config ActiveConfig
        {
            get
            {
                return DataSchema.Instance.ActivePart.Config;
            }
        }

        /// <summary>
        /// Fills the root passed in, which shadows the allChapters field, with a smaller template
        /// set than LoadDefaults. Its link templates do not set ParentChapter.
        /// </summary>
        internal void LoadDefaultsProizv(MainConfigChapter allChapters)
        {
            // Scripts below refer to other templates by their names, so renaming a template means
            // updating every script string and every FindPropertyTemplate call that uses the name.
            PropertyTemplateList defprops = new PropertyTemplateList();
            PropertyTemplate prop = new DefaultPropertyTemplate("Name", "Наименование");

            prop = new DefaultPropertyTemplate("Name", "Наименование");
            prop.Type = PropertyType.String;
            prop.DefaultValue = "Наеменование";
            prop.Calculated = false;
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("Description", "Обозначение");
            prop.Type = PropertyType.String;
            prop.DefaultValue = "";
            prop.Calculated = false;
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("Caption", "Заголовок");
            prop.Type = PropertyType.String;
            prop.DefaultValue = "";
            prop.Calculated = true;
            prop.Saveble = false;
            prop.AutoCalculate = true;
            // Joins Code, Description and Name with " - " separators, so Code A1, Description D
            // and Name N give "A1 - D - N".
            prop.ScriptString = ScriptHelper.FromEditor("res = Code + ' - ' + Description + ' - ' + Name; ");
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("LinkName", "Наименование");
            prop.Type = PropertyType.String;
            prop.DefaultValue = "";
            prop.Calculated = true;
            prop.Saveble = false;
            prop.AutoCalculate = true;
            // Both link-name templates use the #('...') form with a single property name, Name
            // here and Description in the next one.
            prop.ScriptString = ScriptHelper.FromEditor("res = #('Name');");
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("LinkDescription", "Обозначение");
            prop.Type = PropertyType.String;
            prop.DefaultValue = "";
            prop.Calculated = true;
            prop.Saveble = false;
            prop.AutoCalculate = true;
            prop.ScriptString = ScriptHelper.FromEditor("res = #('Description');");
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("Comment", "Комментарий");
            prop.Type = PropertyType.String;
            prop.DefaultValue = "";
            prop.Calculated = false;
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("Ed_Izm", "Единицы измерения");
            prop.Type = PropertyType.String;
            prop.DefaultValue = "";
            prop.Calculated = false;
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("AutoUpdate", "Импортировать данные");
            prop.Category = "Импорт";
            prop.Type = PropertyType.String;
            // DefaultValues is one string with CRLF separators listing the allowed choices, and
            // DefaultValue must be one of them, here the first.
            prop.DefaultValues = "Да\r\nНет\r\nСпросить";
            prop.DefaultValue = "Да";
            prop.Calculated = false;
            defprops.Add(prop);

            // A second template named Code, with another caption and no category, is added further
            // down. Which one FindPropertyTemplate returns for that name is decided by
            // PropertyTemplateList.
            prop = new DefaultPropertyTemplate("Code", "Код 1С");
            prop.Category = "Данные 1С";
            prop.Type = PropertyType.String;
            prop.DefaultValue = "";
            prop.Calculated = false;
            defprops.Add(prop);

            // Stored as C1Ostatok here, while LoadDefaults names the matching template Ostatok.
            prop = new DefaultPropertyTemplate("C1Ostatok", "Остаток");
            prop.Category = "Данные 1С";
            prop.Type = PropertyType.Double;
            prop.DefaultValue = "0";
            prop.Calculated = false;
            prop.Saveble = false;
            defprops.Add(prop);

            // Integer with default 0. Both Izdelie and AllPocup link templates below take it.
            prop = new DefaultPropertyTemplate("C1Prioretet", "Приоритет аналога");
            prop.Category = "Данные 1С";
            prop.Type = PropertyType.Integer;
            prop.DefaultValue = "0";
            prop.Calculated = false;
            defprops.Add(prop);

            // Default 1. Every link template built below includes Kolvo.
            prop = new DefaultPropertyTemplate("Kolvo", "Количество");
            prop.Type = PropertyType.Double;
            prop.DefaultValue = "1";
            prop.Calculated = false;
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("Razryd", "Разряд");
            prop.Type = PropertyType.Integer;
            prop.DefaultValue = "1";
            // The choice list runs 1 to 7, the same range that WorkerRazryd uses.
            prop.DefaultValues = "1\r\n2\r\n3\r\n4\r\n5\r\n6\r\n7";
            prop.Calculated = false;
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("NomerOper", "Номер операции");
            prop.Type = PropertyType.String;
            prop.DefaultValue = "";
            prop.Calculated = false;
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("Trud", "Трудоемкость");
            prop.Type = PropertyType.Double;
            prop.DefaultValue = "0";
            prop.Calculated = true;
            prop.Saveble = false;
            prop.ScriptString = ScriptHelper.FromEditor("res = (TSh + TPz / @('KolIzd')) * $('Tech_Koef');");
            // When KolIzd is 0 the division is skipped. With TSh 2, TPz 10 and KolIzd 5 the result
            // is 2 + 10 / 5 = 4, and with KolIzd 0 it is 12.
            prop.ScriptString = ScriptHelper.FromEditor("if (@('KolIzd') == 0)res = TSh + TPz; else res = TSh + TPz / @('KolIzd');");
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("TPz", "Т. пз.");
            prop.Type = PropertyType.Double;
            prop.DefaultValue = "0";
            prop.Calculated = false;
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("TSh", "Т. шт.");
            prop.Type = PropertyType.Double;
            prop.DefaultValue = "0";
            prop.Calculated = false;
            defprops.Add(prop);

            // Hidden and not saveable with default 1, so unless something sets it, Trud reduces to
            // TSh + TPz.
            prop = new DefaultPropertyTemplate("KolIzd", "Количество в изделии");
            prop.Type = PropertyType.Double;
            prop.Browsable = false;
            prop.Saveble = false;
            prop.DefaultValue = "1";
            prop.Calculated = false;
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("WorkerRazryd", "Разряд");
            prop.Type = PropertyType.Integer;
            prop.DefaultValue = "1";
            prop.DefaultValues = "1\r\n2\r\n3\r\n4\r\n5\r\n6\r\n7";
            prop.Calculated = false;
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("FIO", "ФИО");
            prop.Type = PropertyType.String;
            prop.Calculated = false;
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("TabelNomer", "Табельный номер");
            prop.Type = PropertyType.String;
            prop.Calculated = false;
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("NarydOper", "Операция");
            prop.Type = PropertyType.String;
            prop.Calculated = false;
            defprops.Add(prop);

            // Link typed, pointing at the Workers section by the string form of its Guid.
            prop = new DefaultPropertyTemplate("Worker", "Рабочий");
            prop.Type = PropertyType.Link;
            prop.PropChapterGuid = GuidHelper.Workers.ToString();
            prop.Calculated = false;
            defprops.Add(prop);

            // Second template under the name Code. See the note on the first one.
            prop = new DefaultPropertyTemplate("Code", "Код");
            prop.Type = PropertyType.String;
            prop.Calculated = false;
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("NarydDate", "Дата");
            prop.Type = PropertyType.DateTime;
            prop.Calculated = false;
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("InvNomer", "Инвентарный номер");
            prop.Type = PropertyType.String;
            prop.Calculated = false;
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("ModelStanok", "Модель станка");
            prop.Type = PropertyType.String;
            prop.Calculated = false;
            defprops.Add(prop);
            
            // Replaces the root's whole default property list, so anything added earlier by other
            // code is dropped.
            allChapters.DefaultProps = defprops;

            // Ссылки по умолчанию
            LinkTemplateList defLinks = new LinkTemplateList();
            LinkTemplate defLink = new LinkTemplate();

            // The template is added to defLinks before its properties are filled in.
            defLink.ChildChapterId = GuidHelper.Izdelie;
            defLinks.Add(defLink);
            prop = new PropertyTemplate(defprops.FindPropertyTemplate("LinkName"));
            defLink.Properties.Add(prop);
            prop = new PropertyTemplate(defprops.FindPropertyTemplate("LinkDescription"));
            defLink.Properties.Add(prop);
            prop = new PropertyTemplate(defprops.FindPropertyTemplate("Comment"));
            defLink.Properties.Add(prop);
            prop = new PropertyTemplate(defprops.FindPropertyTemplate("Kolvo"));
            defLink.Properties.Add(prop);
            prop = new PropertyTemplate(defprops.FindPropertyTemplate("C1Prioretet"));
            defLink.Properties.Add(prop);

            defLink = new LinkTemplate();
            defLink.ChildChapterId = GuidHelper.AllPocup;
            defLinks.Add(defLink);
            prop = new PropertyTemplate(defprops.FindPropertyTemplate("LinkName"));
            defLink.Properties.Add(prop);
            prop = new PropertyTemplate(defprops.FindPropertyTemplate("Comment"));
            defLink.Properties.Add(prop);
            prop = new PropertyTemplate(defprops.FindPropertyTemplate("Kolvo"));
            defLink.Properties.Add(prop);
            prop = new PropertyTemplate(defprops.FindPropertyTemplate("C1Prioretet"));
            defLink.Properties.Add(prop);

            defLink = new LinkTemplate();

            // For the Storon link the LinkName script is replaced with #('StoronTypeName'), so
            // that link's name comes from another property than the default Name.
            defLink.ChildChapterId = GuidHelper.Storon;
            defLinks.Add(defLink);
            prop = new PropertyTemplate(defprops.FindPropertyTemplate("LinkName"));
            prop.ScriptString = ScriptHelper.FromEditor("res = #('StoronTypeName');");
            defLink.Properties.Add(prop);
            prop = new PropertyTemplate(defprops.FindPropertyTemplate("Comment"));
            defLink.Properties.Add(prop);
            prop = new PropertyTemplate(defprops.FindPropertyTemplate("NomerOper"));
            defLink.Properties.Add(prop);
            prop = new PropertyTemplate(defprops.FindPropertyTemplate("Kolvo"));
            defLink.Properties.Add(prop);

            // The Oper link is added with no properties. The defLink variable is reassigned at
            // once, so the properties that follow go to the Othodi link.
            defLink = new LinkTemplate();
            defLink.ChildChapterId = GuidHelper.Oper;
            defLinks.Add(defLink);
            defLink = new LinkTemplate();
            defLink.ChildChapterId = GuidHelper.Othodi;
            defLinks.Add(defLink);
            prop = new PropertyTemplate(defprops.FindPropertyTemplate("LinkName"));
            defLink.Properties.Add(prop);
            prop = new PropertyTemplate(defprops.FindPropertyTemplate("Comment"));
            defLink.Properties.Add(prop);
            prop = new PropertyTemplate(defprops.FindPropertyTemplate("Kolvo"));
            defLink.Properties.Add(prop);

            // Replaces the root's default link list, just as DefaultProps was replaced above.
            allChapters.DefaultLinks = defLinks;
        }

        /// <summary>
        /// Full costing template set. Calculated scripts form a chain from link prices through
        /// material, labour and overhead totals to Sebestoim, and on to profit, wholesale price and
        /// the single payment, with F_ variants alongside. The list order is not the dependency
        /// order: Summa, for example, uses LinkCena, which is added after it.
        /// </summary>
        internal void LoadDefaults(MainConfigChapter allChapters)
        {
            PropertyTemplateList defprops = new PropertyTemplateList();
            PropertyTemplate prop = new DefaultPropertyTemplate("Name", "Наименование");

            // The first DefaultPropertyTemplate built in the declaration is never added, because
            // prop is reassigned here before defprops.Add.
            prop = new DefaultPropertyTemplate("Name", "Наименование");
            prop.Type = PropertyType.String;
            prop.DefaultValue = "Наеменование";
            prop.Calculated = false;
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("Description", "Обозначение");
            prop.Type = PropertyType.String;
            prop.DefaultValue = "";
            prop.Calculated = false;
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("Caption", "Заголовок");
            prop.Type = PropertyType.String;
            prop.DefaultValue = "";
            prop.Calculated = true;
            prop.Saveble = false;
            prop.AutoCalculate = true;
            prop.ScriptString = ScriptHelper.FromEditor("res = Code + ' - ' + Description + ' - ' + Name; ");
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("LinkName", "Наименование");
            prop.Type = PropertyType.String;
            prop.DefaultValue = "";
            prop.Calculated = true;
            prop.Saveble = false;
            prop.AutoCalculate = true;
            prop.ScriptString = ScriptHelper.FromEditor("res = #('Name');");
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("LinkDescription", "Обозначение");
            prop.Type = PropertyType.String;
            prop.DefaultValue = "";
            prop.Calculated = true;
            prop.Saveble = false;
            prop.AutoCalculate = true;
            prop.ScriptString = ScriptHelper.FromEditor("res = #('Description');");
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("Comment", "Комментарий");
            prop.Type = PropertyType.String;
            prop.DefaultValue = "";
            prop.Calculated = false;
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("Ed_Izm", "Единицы измерения");
            prop.Type = PropertyType.String;
            prop.DefaultValue = "";
            prop.Calculated = false;
            defprops.Add(prop);

            // Choices are BYR, USD and EUR, with BYR as default. LinkCena branches on these exact
            // strings.
            prop = new DefaultPropertyTemplate("Money_Type", "Тип денежных средств");
            prop.Type = PropertyType.String;
            prop.DefaultValues = "BYR\r\nUSD\r\nEUR";
            prop.DefaultValue = "BYR";
            prop.Calculated = false;
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("AutoUpdate", "Импортировать данные");
            prop.Category = "Импорт";
            prop.Type = PropertyType.String;
            prop.DefaultValues = "Да\r\nНет\r\nСпросить";
            prop.DefaultValue = "Да";
            prop.Calculated = false;
            defprops.Add(prop);

            // Boolean, default "0". When set, Pribil, F_Pribil, both percent templates, both
            // wholesale prices, both single payments and F_Cena switch to branches that start from
            // the entered Cena.
            prop = new DefaultPropertyTemplate("Fix_Cena", "Фиксированная цена");
            prop.Type = PropertyType.Boolean;
            prop.Category = "Цены";
            prop.DefaultValue = "0";
            prop.Calculated = false;
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("Code", "Код 1С");
            prop.Category = "Данные 1С";
            prop.Type = PropertyType.String;
            prop.DefaultValue = "";
            prop.Calculated = false;
            defprops.Add(prop);

            // Boolean templates use "1" and "0" as default text, the same as Fix_Cena.
            prop = new DefaultPropertyTemplate("C1Cena", "Цена 1С");
            prop.Category = "Данные 1С";
            prop.Type = PropertyType.Boolean;
            prop.DefaultValue = "1";
            prop.Calculated = false;
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("C1SetAnalog", "Устанавливать аналог");
            prop.Category = "Данные 1С";
            prop.Type = PropertyType.Boolean;
            prop.DefaultValue = "1";
            prop.Calculated = false;
            defprops.Add(prop);


            // Cena is an entered value, not calculated. LinkCena reads it through #('Cena'), and
            // the fixed-price branches read it directly.
            prop = new DefaultPropertyTemplate("Cena", "Цена");
            prop.Type = PropertyType.Double;
            prop.Category = "Цены";
            prop.DefaultValue = "0";
            prop.Calculated = false;

            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("Ostatok", "Остаток");
            prop.Category = "Данные 1С";
            prop.Type = PropertyType.Double;
            prop.DefaultValue = "0";
            prop.Calculated = false;
            prop.Saveble = false;
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("C1Prioretet", "Приоритет аналога");
            prop.Category = "Данные 1С";
            prop.Type = PropertyType.Integer;
            prop.DefaultValue = "0";
            prop.Calculated = false;
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("Kolvo", "Количество");
            prop.Type = PropertyType.Double;
            prop.DefaultValue = "1";
            prop.Calculated = false;
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("Summa", "Сумма");
            prop.Type = PropertyType.Double;
            prop.Category = "Цены";
            prop.DefaultValue = "0";
            prop.Calculated = true;
            prop.Saveble = false;
            // LinkCena × Kolvo inside ^(...). With LinkCena 2.5 and Kolvo 4 the product is 10
            // before ^ applies.
            prop.ScriptString = ScriptHelper.FromEditor("res = ^(LinkCena * Kolvo);");
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("LinkCena", "Цена");
            prop.Type = PropertyType.Double;
            prop.Category = "Цены";
            prop.DefaultValue = "0";
            prop.Calculated = true;
            prop.Saveble = false;
            // Three separate ifs with no else. BYR takes Cena as is, while EUR and USD multiply by
            // $('EUR') or $('USD'). Cena 10 with USD and $('USD') of 3 gives 30 before ^. A
            // Money_Type outside the three choices matches no branch, so no branch assigns res.
            prop.ScriptString = ScriptHelper.FromEditor("if (#('Money_Type') == 'BYR')res = #('Cena');if (#('Money_Type') == 'EUR')res = ^(#('Cena') * $('EUR'));if (#('Money_Type') == 'USD')res = ^(#('Cena') * $('USD'));");
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("F_Summa", "(Ф)Сумма");
            prop.Type = PropertyType.Double;
            prop.Category = "Франко назначение";
            prop.DefaultValue = "0";
            prop.Calculated = true;
            prop.Saveble = false;
            prop.ScriptString = ScriptHelper.FromEditor("res = ^(LinkF_Cena * Kolvo);");
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("LinkF_Cena", "(Ф)Цена");
            prop.Type = PropertyType.Double;
            prop.Category = "Франко назначение";
            prop.DefaultValue = "0";
            prop.Calculated = true;
            prop.Saveble = false;
            // The franco price of a link is the linked object's Sebestoim, read with the same #()
            // form used for Name.
            prop.ScriptString = ScriptHelper.FromEditor("res = #('Sebestoim');");
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("Itogo_Storon", "Цена сторонних");
            prop.Type = PropertyType.Double;
            prop.Category = "Стоимость";
            prop.DefaultValue = "0";
            prop.Calculated = true;
            prop.Saveble = false;
            // One of two templates in this method with a Formula name, the other being OperCena.
            // It also keeps a script that totals LinkCena over 'Storon'.
            prop.Formula = "GetItogo_Storon";
            prop.ScriptString = ScriptHelper.FromEditor("res = !('Storon','LinkCena');");
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("Itogo_Pocup", "Цена покупных изделий");
            prop.Type = PropertyType.Double;
            prop.Category = "Стоимость";
            prop.DefaultValue = "0";
            prop.Calculated = true;
            prop.Saveble = false;
            // The !('group','property') totals all use the same two-argument form. The material,
            // purchase and waste totals take Summa, and Storon takes LinkCena.
            prop.ScriptString = ScriptHelper.FromEditor("res = !('Pocup','Summa');");
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("Itogo_MaterOsn", "Цена основных материалов");
            prop.Type = PropertyType.Double;
            prop.Category = "Стоимость";
            prop.DefaultValue = "0";
            prop.Calculated = true;
            prop.Saveble = false;
            prop.ScriptString = ScriptHelper.FromEditor("res = !('MaterOsn','Summa');");
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("Itogo_MaterVs", "Цена вспомогательных материалов");
            prop.Type = PropertyType.Double;
            prop.Category = "Стоимость";
            prop.DefaultValue = "0";
            prop.Calculated = true;
            prop.Saveble = false;
            prop.ScriptString = ScriptHelper.FromEditor("res = !('MaterVs','Summa');");
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("Itogo_Mater", "Цена материалов");
            prop.Type = PropertyType.Double;
            prop.Category = "Стоимость";
            prop.DefaultValue = "0";
            prop.Calculated = true;
            prop.Saveble = false;
            // Adds the two material totals: 70 basic and 30 auxiliary give 100.
            prop.ScriptString = ScriptHelper.FromEditor("res = Itogo_MaterOsn + Itogo_MaterVs;");
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("Itogo_MaterOsn_Kolvo", "Итого норма расхода основных материалов");
            prop.Type = PropertyType.Double;
            prop.Category = "Стоимость";
            prop.DefaultValue = "0";
            prop.Calculated = true;
            prop.Saveble = false;
            prop.ScriptString = ScriptHelper.FromEditor("res = !('MaterOsn','Kolvo');");
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("Itogo_MaterVs_Kolvo", "Итого норма расхода вспомогательных материалов");
            prop.Type = PropertyType.Double;
            prop.Category = "Стоимость";
            prop.DefaultValue = "0";
            prop.Calculated = true;
            prop.Saveble = false;
            prop.ScriptString = ScriptHelper.FromEditor("res = !('MaterVs','Kolvo');");
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("Itogo_Mater_Kolvo", "Итого норма расхода материалов");
            prop.Type = PropertyType.Double;
            prop.Category = "Стоимость";
            prop.DefaultValue = "0";
            prop.Calculated = true;
            prop.Saveble = false;
            prop.ScriptString = ScriptHelper.FromEditor("res = Itogo_MaterVs_Kolvo + Itogo_MaterOsn_Kolvo;");
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("Itogo_Othodi", "Цена возвратных материалов");
            prop.Type = PropertyType.Double;
            prop.Category = "Стоимость";
            prop.DefaultValue = "0";
            prop.Calculated = true;
            prop.Saveble = false;
            prop.ScriptString = ScriptHelper.FromEditor("res = !('Othodi','Summa');");
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("Itogo_All_Mater", "Цена материалов с отходами");
            prop.Type = PropertyType.Double;
            prop.Category = "Стоимость";
            prop.DefaultValue = "0";
            prop.Calculated = true;
            prop.Saveble = false;
            // Subtracts waste from materials: Itogo_Mater 100 with Itogo_Othodi 15 gives 85.
            // Itogo_All_Priobret then adds Itogo_Pocup, so 85 + 40 = 125.
            prop.ScriptString = ScriptHelper.FromEditor("res = Itogo_Mater - Itogo_Othodi;");
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("Itogo_All_Priobret", "Цена приобретаемых с отходами");
            prop.Type = PropertyType.Double;
            prop.Category = "Стоимость";
            prop.DefaultValue = "0";
            prop.Calculated = true;
            prop.Saveble = false;
            prop.ScriptString = ScriptHelper.FromEditor("res = Itogo_All_Mater + Itogo_Pocup;");
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("Itogo_All_Mater_Kolvo", "Итого общая норма расхода");
            prop.Type = PropertyType.Double;
            prop.Category = "Стоимость";
            prop.DefaultValue = "0";
            prop.Calculated = true;
            prop.Saveble = false;
            // This total takes Kolvo from the 'Mater' and 'Othodi' groups directly, not from the
            // two Kolvo totals defined above.
            prop.ScriptString = ScriptHelper.FromEditor("res = !('Mater','Kolvo') - !('Othodi','Kolvo');");
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("Itogo_Sb", "Цена сборок");
            prop.Type = PropertyType.Double;
            prop.Category = "Стоимость";
            prop.DefaultValue = "0";
            prop.Calculated = true;
            prop.Saveble = false;
            prop.ScriptString = ScriptHelper.FromEditor("res = !('Sb','Summa');");
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("Itogo_Det", "Цена деталей");
            prop.Type = PropertyType.Double;
            prop.Category = "Стоимость";
            prop.DefaultValue = "0";
            prop.Calculated = true;
            prop.Saveble = false;
            prop.ScriptString = ScriptHelper.FromEditor("res = !('Det','Summa');");
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("Itogo_F_Sb", "(Ф)Цена сборок");
            prop.Type = PropertyType.Double;
            prop.Category = "Франко назначение";
            prop.DefaultValue = "0";
            prop.Calculated = true;
            prop.Saveble = false;
            // The F_ section totals take F_Summa from 'Sb' and 'Det', in parallel with Itogo_Sb
            // and Itogo_Det, which take Summa.
            prop.ScriptString = ScriptHelper.FromEditor("res = !('Sb','F_Summa');");
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("Itogo_F_Det", "(Ф)Цена деталей");
            prop.Type = PropertyType.Double;
            prop.Category = "Франко назначение";
            prop.DefaultValue = "0";
            prop.Calculated = true;
            prop.Saveble = false;
            prop.ScriptString = ScriptHelper.FromEditor("res = !('Det','F_Summa');");
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("Itogo_Trud", "Суммарная трудоемкость");
            prop.Type = PropertyType.Double;
            prop.Category = "Стоимость";
            prop.DefaultValue = "0";
            prop.Calculated = true;
            prop.Saveble = false;
            // Total labour: Trud from every 'Oper' entry. Nalog_Energia multiplies it further
            // down.
            prop.ScriptString = ScriptHelper.FromEditor("res = !('Oper','Trud');");
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("Itogo_Oper1", "Цена операций");
            prop.Type = PropertyType.Double;
            prop.Category = "Стоимость";
            prop.DefaultValue = "0";
            prop.Calculated = true;
            prop.Saveble = false;
            // Itogo_Oper1 and Itogo_Oper2 total the two per-operation sums, OperSumma1 and
            // OperSumma2. Premia and Osn_Zarplata use the first, and Proch_Viplati uses the
            // second.
            prop.ScriptString = ScriptHelper.FromEditor("res = !('Oper','OperSumma1');");
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("Itogo_Oper2", "Цена операций на предприятии");
            prop.Type = PropertyType.Double;
            prop.Category = "Стоимость";
            prop.DefaultValue = "0";
            prop.Calculated = true;
            prop.Saveble = false;
            prop.ScriptString = ScriptHelper.FromEditor("res = !('Oper','OperSumma2');");
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("Oper", "Операция");
            // ProductLink to the AllOper section, given as the string form of its Guid, with an
            // empty script.
            prop.Type = PropertyType.ProductLink;
            prop.PropChapterGuid = GuidHelper.AllOper.ToString();
            prop.Calculated = false;
            prop.ScriptString ="";
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("OperCena", "Цена операции");
            prop.Type = PropertyType.ProductLink;
            prop.PropChapterGuid = GuidHelper.OperCena.ToString();
            // ProductLink to the OperCena section, with the Formula name GetOperCena. The AllOper
            // link's LinkCena reads 'Cena' through this property with %('OperCena','Cena').
            prop.Formula = "GetOperCena";
            prop.Calculated = false;
            prop.ScriptString = "";
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("Izdelie", "Изделие");
            prop.Type = PropertyType.ProductLink;
            prop.PropChapterGuid = GuidHelper.Izdelie.ToString();
            prop.Calculated = false;
            prop.ScriptString = "";
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("Razryd", "Разряд");
            prop.Type = PropertyType.Integer;
            prop.DefaultValue = "1";
            prop.DefaultValues = "1\r\n2\r\n3\r\n4\r\n5\r\n6\r\n7";
            prop.Calculated = false;
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("IsStoron", "Сторонняя операция");
            prop.Type = PropertyType.Boolean;
            prop.DefaultValue = "0";
            prop.Calculated = false;
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("RazrydCoef", "Коэффициент разряда");
            prop.Type = PropertyType.Double;
            prop.Calculated = true;
            prop.Saveble = false;
            prop.DefaultValue = "1";
            // res starts at 5, and each of the seven ifs replaces it with $('RazrydN') for a
            // matching Razryd. Razryd 3 gives $('Razryd3'), and a Razryd outside 1 to 7 keeps 5.
            prop.ScriptString = ScriptHelper.FromEditor("res = 5; if (Razryd == 1) res = $('Razryd1'); if (Razryd == 2) res = $('Razryd2'); if (Razryd == 3) res = $('Razryd3'); if (Razryd == 4) res = $('Razryd4'); if (Razryd == 5) res = $('Razryd5'); if (Razryd == 6) res = $('Razryd6'); if (Razryd == 7) res = $('Razryd7');");
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("NomerOper", "Номер операции");
            prop.Type = PropertyType.String;
            prop.DefaultValue = "";
            prop.Calculated = false;
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("Trud", "Трудоемкость");
            prop.Type = PropertyType.Double;
            prop.DefaultValue = "0";
            prop.Calculated = true;
            prop.Saveble = false;
            prop.ScriptString = ScriptHelper.FromEditor("res = (TSh + TPz / @('KolIzd')) * $('Tech_Koef');");
            // Divides TPz by KolIzd × Partia. TSh 2, TPz 10, KolIzd 1 and Partia 5 give 2 + 10 / 5
            // = 4, and a KolIzd of 0 gives TSh + TPz = 12.
            prop.ScriptString = ScriptHelper.FromEditor("if (@('KolIzd') == 0)res = TSh + TPz; else res = TSh + TPz / (@('KolIzd') * @('Partia'));");
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("TPz", "Т. пз.");
            prop.Type = PropertyType.Double;
            prop.DefaultValue = "0";
            prop.Calculated = false;
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("TSh", "Т. шт.");
            prop.Type = PropertyType.Double;
            prop.DefaultValue = "0";
            prop.Calculated = false;
            defprops.Add(prop);

            // Batch size, default 1, so by default Trud matches the LoadDefaultsProizv result.
            prop = new DefaultPropertyTemplate("Partia", "Партия");
            prop.Type = PropertyType.Double;
            prop.DefaultValue = "1";
            prop.Calculated = false;
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("KolIzd", "Количество в изделии");
            prop.Type = PropertyType.Double;
            prop.Browsable = false;
            prop.Saveble = false;
            prop.DefaultValue = "1";
            prop.Calculated = false;
            defprops.Add(prop);

            // Hidden, default 1.1. Both hourly-rate scripts multiply by #('Coef').
            prop = new DefaultPropertyTemplate("Coef", "Технологический коэффициент");
            prop.Type = PropertyType.Double;
            prop.Browsable = false;
            prop.DefaultValue = "1.1";
            prop.Calculated = false;
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("OperCena1", "Час.Тар.ставка");
            prop.Type = PropertyType.Integer;
            prop.Category = "Цены";
            prop.DefaultValue = "0";
            prop.Calculated = true;
            prop.Saveble = false;
            // Integer typed, built from the inside out with ^ at each step. Budget 1000 ×
            // Otrasl_koef 1.2 = 1200, × RazrydCoef 1.5 = 1800, ÷ Norm_rab 180 = 10, and × Coef 1.1
            // = 11.
            prop.ScriptString = ScriptHelper.FromEditor("res = ^(#('Coef') * ^(^(^($('Budget')*$('Otrasl_koef'))*RazrydCoef)/$('Norm_rab')));");
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("OperSumma1", "Всего, руб");
            prop.Type = PropertyType.Integer;
            prop.Category = "Цены";
            prop.DefaultValue = "0";
            prop.Calculated = true;
            prop.Saveble = false;
            // Trud times the hourly rate: Trud 4 at OperCena1 11 gives 44 before ^.
            prop.ScriptString = ScriptHelper.FromEditor("res = ^(Trud * OperCena1);");
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("OperCena2", "Час.Тар.ставка на предпр.");
            prop.Type = PropertyType.Integer;
            prop.Category = "Цены";
            prop.DefaultValue = "0";
            prop.Calculated = true;
            prop.Saveble = false;
            // Same shape as OperCena1, but it starts from $('ChTS'): ChTS 1200 × RazrydCoef 1.5 ÷
            // Norm_rab 180 = 10, and × Coef 1.1 = 11.
            prop.ScriptString = ScriptHelper.FromEditor("res = ^(#('Coef') * ^($('ChTS')*RazrydCoef/$('Norm_rab')));");
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("OperSumma2", "Всего, руб на предпр.");
            prop.Type = PropertyType.Integer;
            prop.Category = "Цены";
            prop.DefaultValue = "0";
            prop.Calculated = true;
            prop.Saveble = false;
            prop.ScriptString = ScriptHelper.FromEditor("res = ^(Trud * OperCena2);");
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("Nalog_Energia", "Энергия на технологические цели");
            prop.Type = PropertyType.Double;
            prop.Category = "Выплаты";
            prop.DefaultValue = "0";
            prop.Calculated = true;
            prop.Saveble = false;
            // Itogo_Trud × $('Stoim_KVTCH') × $('Ud_Norm_ElectroEnerg'), so it depends on the
            // total labour of all operations.
            prop.ScriptString = ScriptHelper.FromEditor("res = ^(Itogo_Trud*$('Stoim_KVTCH')*$('Ud_Norm_ElectroEnerg'));");
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("Nalog_Osn_Zarplata", "Основная заработная плата");
            prop.Type = PropertyType.Double;
            prop.Category = "Выплаты";
            prop.DefaultValue = "0";
            prop.Calculated = true;
            prop.Saveble = false;
            // Sum of three parts. Itogo_Oper1 100 with Prem_koef 0.2 gives Premia 20, and
            // Itogo_Oper2 50 with Nadbavka 0.1 gives Proch_Viplati 5, so the result is 125.
            prop.ScriptString = ScriptHelper.FromEditor("res = Itogo_Oper1+Nalog_Premia+Nalog_Proch_Viplati;");
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("Nalog_Dop_Zarplata", "Дополнительная  заработная плата");
            prop.Type = PropertyType.Double;
            prop.Category = "Выплаты";
            prop.DefaultValue = "0";
            prop.Calculated = true;
            prop.Saveble = false;
            // From the example above, 125 × Dop_Zarplata_koef 0.1 = 12.5. Nalog_Nachisl then
            // applies $('Nalog_Zarplata') to 125 + 12.5.
            prop.ScriptString = ScriptHelper.FromEditor("res = ^(Nalog_Osn_Zarplata*$('Dop_Zarplata_koef'));");
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("Nalog_Nachisl", "Начисления  на заработную плату");
            prop.Type = PropertyType.Double;
            prop.Category = "Выплаты";
            prop.DefaultValue = "0";
            prop.Calculated = true;
            prop.Saveble = false;
            prop.ScriptString = ScriptHelper.FromEditor("res = ^((Nalog_Dop_Zarplata+Nalog_Osn_Zarplata)*$('Nalog_Zarplata'));");
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("Nalog_Naklad_Rashod", "Общепроизводственные расходы");
            prop.Type = PropertyType.Double;
            prop.Category = "Выплаты";
            prop.DefaultValue = "0";
            prop.Calculated = true;
            prop.Saveble = false;
            // Both overhead templates are shares of Nalog_Osn_Zarplata only, with no share of the
            // additional pay.
            prop.ScriptString = ScriptHelper.FromEditor("res =  ^(Nalog_Osn_Zarplata*$('Naklad_rashodi'));");
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("Nalog_ObHoz_Rashod", "Общехозяйственные расходы");
            prop.Type = PropertyType.Double;
            prop.Category = "Выплаты";
            prop.DefaultValue = "0";
            prop.Calculated = true;
            prop.Saveble = false;
            prop.ScriptString = ScriptHelper.FromEditor("res =  ^(Nalog_Osn_Zarplata*$('ObHoz_rashodi'));");
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("Nalog_Proch_Viplati", "Прочие выплаты");
            prop.Type = PropertyType.Double;
            prop.Category = "Выплаты";
            prop.DefaultValue = "0";
            prop.Calculated = true;
            prop.Saveble = false;
            prop.ScriptString = ScriptHelper.FromEditor("res = ^(Itogo_Oper2*$('Nadbavka'));");
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("Nalog_Premia", "Премия");
            prop.Type = PropertyType.Double;
            prop.Category = "Выплаты";
            prop.DefaultValue = "0";
            prop.Calculated = true;
            prop.Saveble = false;
            prop.ScriptString = ScriptHelper.FromEditor("res = ^(Itogo_Oper1*$('Prem_koef'));");
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("Nalog_Kommerch_rashodi", "Коммерческие расходы");
            prop.Type = PropertyType.Double;
            prop.Category = "Выплаты";
            prop.DefaultValue = "0";
            prop.Calculated = true;
            prop.Saveble = false;
            // Depends on Sebestoim and is used in this method only by F_Poln_Sebestoim.
            prop.ScriptString = ScriptHelper.FromEditor("res = ^(Sebestoim*$('Kommerch_rashodi'));");
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("Sebestoim", "Производственная себестоимость");
            prop.Type = PropertyType.Double;
            prop.Category = "Цены";
            prop.DefaultValue = "0";
            prop.Calculated = true;
            prop.Saveble = false;
            // Adds eleven terms. Nalog_Kommerch_rashodi is not one of them, and adding it would
            // make Sebestoim depend on itself, because that template is computed from Sebestoim.
            prop.ScriptString = ScriptHelper.FromEditor("res = Itogo_All_Mater + Itogo_Pocup+Itogo_Storon+Itogo_Det+Itogo_Sb+Nalog_Energia+Nalog_Osn_Zarplata+Nalog_Dop_Zarplata+Nalog_Nachisl+Nalog_Naklad_Rashod+Nalog_ObHoz_Rashod;");
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("Poln_Sebestoim", "Полная себестоимость");
            prop.Type = PropertyType.Double;
            prop.Category = "Цены";
            prop.DefaultValue = "0";
            prop.Calculated = true;
            prop.Saveble = false;
            // Equal to Sebestoim, while the franco variant also adds Nalog_Kommerch_rashodi.
            prop.ScriptString = ScriptHelper.FromEditor("res = Sebestoim;");
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("F_Poln_Sebestoim", "(Ф)Полная себестоимость");
            prop.Type = PropertyType.Double;
            prop.Category = "Франко назначение";
            prop.DefaultValue = "0";
            prop.Calculated = true;
            prop.Saveble = false;
            prop.ScriptString = ScriptHelper.FromEditor("res = Sebestoim + Nalog_Kommerch_rashodi;");
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("Pribil", "Прибыль");
            prop.Type = PropertyType.Double;
            prop.Category = "Цены";
            prop.DefaultValue = "0";
            prop.Calculated = true;
            prop.Saveble = false;
            // Fixed price: Cena 120 with Ed_Platej 0.05 gives Nalog_Edplatej 6 and Opt_Cena 114,
            // so a Poln_Sebestoim of 100 leaves Pribil 14. Otherwise Pribil_koef 0.2 on 100 gives
            // 20.
            prop.ScriptString = ScriptHelper.FromEditor("if (Fix_Cena)res = Opt_Cena-Poln_Sebestoim;else res = ^(Poln_Sebestoim*$('Pribil_koef'));");
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("F_Pribil", "(Ф)Прибыль");
            prop.Type = PropertyType.Double;
            prop.Category = "Франко назначение";
            prop.DefaultValue = "0";
            prop.Calculated = true;
            prop.Saveble = false;
            prop.ScriptString = ScriptHelper.FromEditor("if (Fix_Cena)res = F_Opt_Cena-F_Poln_Sebestoim;else res = ^(F_Poln_Sebestoim*$('Pribil_koef'));");
            defprops.Add(prop);

                       
            prop = new DefaultPropertyTemplate("Pribil_Proc", "Прибыль %");
            prop.Type = PropertyType.Double;
            prop.Category = "Цены";
            prop.DefaultValue = "0";
            prop.DigitsCount = 8;
            prop.Calculated = true;
            prop.Saveble = false;
            // Only this template sets DigitsCount. With the numbers above, a fixed price gives 14
            // / 100 × 100 = 14, and otherwise the result is Pribil_koef × 100 = 20.
            prop.ScriptString = ScriptHelper.FromEditor("if (Fix_Cena)res = Pribil/Poln_Sebestoim * 100;else res = $('Pribil_koef') * 100;");
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("F_Pribil_Proc", "(Ф)Прибыль %");
            prop.Type = PropertyType.Double;
            prop.Category = "Франко назначение";
            prop.DefaultValue = "0";
            prop.Calculated = true;
            prop.Saveble = false;
            // Percent form, as in Pribil_Proc. For example, 30 on 200 gives 15.
            prop.ScriptString = ScriptHelper.FromEditor("if (Fix_Cena)res = F_Pribil/F_Poln_Sebestoim * 100;else res = $('Pribil_koef') * 100;");
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("Opt_Cena", "Оптовая цена");
            prop.Type = PropertyType.Double;
            prop.Category = "Цены";
            prop.DefaultValue = "0";
            prop.Calculated = true;
            prop.Saveble = false;
            // The two branches reference each other in opposite directions, and only one branch is
            // evaluated. Fixed: Opt_Cena comes from Cena and Nalog_Edplatej. Otherwise: Opt_Cena
            // comes from Pribil and Poln_Sebestoim, and Nalog_Edplatej then comes from Opt_Cena.
            prop.ScriptString = ScriptHelper.FromEditor("if (Fix_Cena)res = Cena-Nalog_Edplatej;else res = Pribil+Poln_Sebestoim;");
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("F_Opt_Cena", "(Ф)Оптовая цена");
            prop.Type = PropertyType.Double;
            prop.Category = "Франко назначение";
            prop.DefaultValue = "0";
            prop.Calculated = true;
            prop.Saveble = false;
            prop.ScriptString = ScriptHelper.FromEditor("if (Fix_Cena)res = F_Cena-F_Nalog_Edplatej;else res = F_Pribil+F_Poln_Sebestoim;");
            defprops.Add(prop);


            prop = new DefaultPropertyTemplate("Nalog_Edplatej", "Ед. платеж");
            prop.Type = PropertyType.Double;
            prop.Category = "Выплаты";
            prop.DefaultValue = "0";
            prop.Calculated = true;
            prop.Saveble = false;
            // The non-fixed branch makes the payment the Ed_Platej share of price plus payment:
            // Opt_Cena 120 at 0.05 gives 120 × 0.05 / 0.95 ≈ 6.32, and 6.32 is 5% of 126.32.
            prop.ScriptString = ScriptHelper.FromEditor("if (Fix_Cena)res = ^(Cena*$('Ed_Platej'));else res = ^(Opt_Cena*$('Ed_Platej')/(1-$('Ed_Platej')));");
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("F_Nalog_Edplatej", "(Ф)Ед. платеж");
            prop.Type = PropertyType.Double;
            prop.Category = "Выплаты";
            prop.DefaultValue = "0";
            prop.Calculated = true;
            prop.Saveble = false;
            prop.ScriptString = ScriptHelper.FromEditor("if (Fix_Cena)res = ^(F_Cena*$('Ed_Platej'));else res = ^(F_Opt_Cena*$('Ed_Platej')/(1-$('Ed_Platej')));");
            defprops.Add(prop);
            
            prop = new DefaultPropertyTemplate("F_Cena", "(Ф)Цена");
            prop.Type = PropertyType.Double;
            prop.Category = "Франко назначение";
            prop.DefaultValue = "0";
            prop.Calculated = true;
            prop.Saveble = false;
            // With a fixed price the franco price is the entered Cena. Otherwise it is F_Opt_Cena
            // plus its single payment.
            prop.ScriptString = ScriptHelper.FromEditor("if (Fix_Cena)res = Cena;else res = F_Opt_Cena + F_Nalog_Edplatej;");
            defprops.Add(prop); 

            prop = new DefaultPropertyTemplate("Subst_From", "Заменяемый");
            prop.Type = PropertyType.ProductLink;
            // Both substitution links point at the Objects section, the one CreateDefaultChapters
            // gives the Objects Guid as ProductId.
            prop.PropChapterGuid = GuidHelper.Objects.ToString();
            prop.Calculated = false;
            prop.ScriptString = "";
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("Subst_To", "Заменяющий");
            prop.Type = PropertyType.ProductLink;
            prop.PropChapterGuid = GuidHelper.Objects.ToString();
            prop.Calculated = false;
            prop.ScriptString = "";
            defprops.Add(prop);

            prop = new DefaultPropertyTemplate("Applyed", "Изменения приняты");
            prop.Type = PropertyType.Boolean;
            prop.Calculated = false;
            prop.ScriptString = "";
            defprops.Add(prop);

            
            // Replaces DefaultProps on the root passed in. Link templates built next look up their
            // templates by name in this same list.
            allChapters.DefaultProps = defprops;

            // Ссылки по умолчанию
            LinkTemplateList defLinks = new LinkTemplateList();
            LinkTemplate defLink = new LinkTemplate();

            // Unlike LoadDefaultsProizv, each link template here gets ParentChapter set to the
            // root passed in.
            defLink.ChildChapterId = GuidHelper.Izdelie;
            defLink.ParentChapter = allChapters;
            defLinks.Add(defLink);
            prop = new PropertyTemplate(defprops.FindPropertyTemplate("LinkName"));
            defLink.Properties.Add(prop);
            prop = new PropertyTemplate(defprops.FindPropertyTemplate("LinkDescription"));
            defLink.Properties.Add(prop);
            prop = new PropertyTemplate(defprops.FindPropertyTemplate("Comment"));
            defLink.Properties.Add(prop);
            prop = new PropertyTemplate(defprops.FindPropertyTemplate("Kolvo"));
            defLink.Properties.Add(prop);
            prop = new PropertyTemplate(defprops.FindPropertyTemplate("C1Prioretet"));
            defLink.Properties.Add(prop);
            prop = new PropertyTemplate(defprops.FindPropertyTemplate("LinkCena"));
            // For the Izdelie link, LinkCena is replaced with #('Sebestoim'), the same script as
            // LinkF_Cena, so both link prices follow the linked item's cost and Money_Type plays
            // no part.
            prop.ScriptString = ScriptHelper.FromEditor("res = #('Sebestoim');");
            defLink.Properties.Add(prop);
            prop = new PropertyTemplate(defprops.FindPropertyTemplate("Summa"));
            defLink.Properties.Add(prop);
            prop = new PropertyTemplate(defprops.FindPropertyTemplate("LinkF_Cena"));
            defLink.Properties.Add(prop);
            prop = new PropertyTemplate(defprops.FindPropertyTemplate("F_Summa"));
            defLink.Properties.Add(prop);

            defLink = new LinkTemplate();
            defLink.ParentChapter = allChapters;
            // Purchased items keep the Money_Type-based LinkCena, and Summa multiplies it by
            // Kolvo.
            defLink.ChildChapterId = GuidHelper.AllPocup;
            defLinks.Add(defLink);
            prop = new PropertyTemplate(defprops.FindPropertyTemplate("LinkName"));
            defLink.Properties.Add(prop);
            prop = new PropertyTemplate(defprops.FindPropertyTemplate("Comment"));
            defLink.Properties.Add(prop);
            prop = new PropertyTemplate(defprops.FindPropertyTemplate("Kolvo"));
            defLink.Properties.Add(prop);
            prop = new PropertyTemplate(defprops.FindPropertyTemplate("C1Prioretet"));
            defLink.Properties.Add(prop);
            prop = new PropertyTemplate(defprops.FindPropertyTemplate("LinkCena"));
            defLink.Properties.Add(prop);
            prop = new PropertyTemplate(defprops.FindPropertyTemplate("Summa"));
            defLink.Properties.Add(prop);

            defLink = new LinkTemplate();
            defLink.ParentChapter = allChapters;
            defLink.ChildChapterId = GuidHelper.AllOper;
            // The hook and form are given only as name strings, so renaming their targets means
            // changing these values too.
            defLink.BeforeSave = "Link_AllOper_BeforeCreate";
            defLink.FormLinkName = "LinkOperForm";
            
            defLinks.Add(defLink);
            prop = new PropertyTemplate(defprops.FindPropertyTemplate("LinkName"));
            defLink.Properties.Add(prop);
            prop = new PropertyTemplate(defprops.FindPropertyTemplate("Comment"));
            defLink.Properties.Add(prop);
            prop = new PropertyTemplate(defprops.FindPropertyTemplate("Razryd"));
            defLink.Properties.Add(prop);
            prop = new PropertyTemplate(defprops.FindPropertyTemplate("RazrydCoef"));
            defLink.Properties.Add(prop);
            prop = new PropertyTemplate(defprops.FindPropertyTemplate("NomerOper"));
            defLink.Properties.Add(prop);
            prop = new PropertyTemplate(defprops.FindPropertyTemplate("IsStoron"));
            defLink.Properties.Add(prop);
            prop = new PropertyTemplate(defprops.FindPropertyTemplate("Kolvo"));
            defLink.Properties.Add(prop);
            prop = new PropertyTemplate(defprops.FindPropertyTemplate("OperCena"));
            defLink.Properties.Add(prop);
            prop = new PropertyTemplate(defprops.FindPropertyTemplate("LinkCena"));
            // AutoCalculate is set here, although the LinkCena template in defprops does not set
            // it.
            prop.Calculated = true;
            prop.Saveble = false;
            prop.AutoCalculate = true;
            prop.ScriptString = ScriptHelper.FromEditor("res = Kolvo * %('OperCena','Cena');");
            // With Kolvo 3 and an operation price of 40 the result is 120. A Kolvo of 0 takes the
            // price once, giving 40, instead of 0.
            prop.ScriptString = ScriptHelper.FromEditor("if (Kolvo == 0)res = %('OperCena','Cena'); else res = Kolvo * %('OperCena','Cena');");
            defLink.Properties.Add(prop);
            prop = new PropertyTemplate(defprops.FindPropertyTemplate("Trud"));
            defLink.Properties.Add(prop);
            prop = new PropertyTemplate(defprops.FindPropertyTemplate("TPz"));
            defLink.Properties.Add(prop);
            prop = new PropertyTemplate(defprops.FindPropertyTemplate("TSh"));
            defLink.Properties.Add(prop);
            prop = new PropertyTemplate(defprops.FindPropertyTemplate("OperCena1"));
            defLink.Properties.Add(prop);
            prop = new PropertyTemplate(defprops.FindPropertyTemplate("OperSumma1"));
            defLink.Properties.Add(prop);
            prop = new PropertyTemplate(defprops.FindPropertyTemplate("OperCena2"));
            defLink.Properties.Add(prop);
            prop = new PropertyTemplate(defprops.FindPropertyTemplate("OperSumma2"));
            defLink.Properties.Add(prop);


            defLink = new LinkTemplate();
            defLink.ParentChapter = allChapters;
            // Waste links use the Money_Type-based LinkCena and Summa, which Itogo_Othodi totals.
            defLink.ChildChapterId = GuidHelper.Othodi;
            defLinks.Add(defLink);
            prop = new PropertyTemplate(defprops.FindPropertyTemplate("LinkName"));
            defLink.Properties.Add(prop);
            prop = new PropertyTemplate(defprops.FindPropertyTemplate("Comment"));
            defLink.Properties.Add(prop);
            prop = new PropertyTemplate(defprops.FindPropertyTemplate("Kolvo"));
            defLink.Properties.Add(prop);
            prop = new PropertyTemplate(defprops.FindPropertyTemplate("LinkCena"));
            defLink.Properties.Add(prop);
            prop = new PropertyTemplate(defprops.FindPropertyTemplate("Summa"));
            defLink.Properties.Add(prop);

            // Replaces DefaultLinks on the root, just as DefaultProps was replaced above.
            allChapters.DefaultLinks = defLinks;
        }

        internal void CreateCoefficients()
        {
           
        }

        #region IXmlSerializable Members

        public System.Xml.Schema.XmlSchema GetSchema()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Attributes first, then elements. ReadAttributes reads nothing, so all state comes from
        /// child elements.
        /// </summary>
        public void ReadXml(System.Xml.XmlReader reader)
        {
            ReadAttributes(reader);
            ReadElements(reader);
        }

        public void WriteXml(System.Xml.XmlWriter writer)
        {
            // Mirrors ReadXml. Since no attributes are written, the content is only the single
            // "Chapters" element.
            WriteAttributes(writer);
            WriteElements(writer);
        }

        /// <summary>
        /// No attributes are read from the Config element.
        /// </summary>
        public void ReadAttributes(XmlReader reader)
        {
        }

        public void ReadElements(XmlReader reader)
        {
            // Records the outer element's name so that the closing tag is consumed only if the
            // reader stops on the matching end element.
            string tagName = reader.Name;
            reader.ReadStartElement();
            // The loop continues only while the reader sits on an element node, so a text or
            // comment node between children also ends it.
            while (reader.NodeType == XmlNodeType.Element)
            {
                string s = reader.LocalName;
                ReadElement(reader);
                // If ReadElement left the reader on the same empty element, it is consumed here.
                // Otherwise the loop would see that element again and never advance.
                if (reader.IsEmptyElement && reader.LocalName == s)
                    reader.ReadStartElement();
            }
            if (reader.NodeType == XmlNodeType.EndElement && tagName == reader.Name)
                reader.ReadEndElement();
        }

        /// <summary>
        /// Virtual, so subclasses can handle more element names. Unknown elements advance by a
        /// single Read, so the children of an unknown element are met by the loop in ReadElements.
        /// </summary>
        public virtual void ReadElement(XmlReader reader)
        {
            switch (reader.LocalName)
            {
                case "Chapters":
                    // Sections arrive as one flat list, and the tree is rebuilt from their
                    // ParentObjId values.
                    BaseChapterList chapters = new BaseChapterList();
                    chapters.ReadXml(reader);
                    GenerateChaptersTree(chapters);
                    break;
                default:
                    reader.Read();
                    break;
            }
        }

        /// <summary>
        /// The root is the section whose Type is "AllCh". Assigning it through the AllChapters
        /// setter clears the Part dictionaries and calls SetChapter before any children are
        /// attached. If no such section exists, AllChapters becomes null and nothing is linked.
        /// </summary>
        public void GenerateChaptersTree(BaseChapterList chapters)
        {
            BaseChapter chapter = chapters.FindByType("AllCh");
            AllChapters = chapter as MainConfigChapter;
            if (AllChapters != null)
            {
                GenerateChaptersTree(AllChapters, chapters);
            }
        }

        /// <summary>
        /// Depth-first: for each section it scans the whole list for entries whose ParentObjId
        /// equals that section's Id, adds them in list order and then descends into them. A section
        /// whose ParentObjId matches no Id is never attached, and the data must not contain a
        /// parent cycle, or the recursion never ends.
        /// </summary>
        private void GenerateChaptersTree(BaseChapter chapter, BaseChapterList chapters)
        {
            foreach (BaseChapter ch in chapters)
            {
                if (ch.ParentObjId == chapter.Id)
                {
                    chapter.Chapters.Add(ch);
                    GenerateChaptersTree(ch, chapters);
                }
            }
        }

        /// <summary>
        /// No attributes are written. ReadAttributes expects none.
        /// </summary>
        public void WriteAttributes(XmlWriter writer)
        {
        }

        /// <summary>
        /// The tree is written flat from GetAllChapters inside one "Chapters" element, not as
        /// nested elements. On reading, a section with Type "AllCh" must be in that list for
        /// GenerateChaptersTree to find a root. With a null AllChapters this throws before the
        /// element is closed.
        /// </summary>
        public void WriteElements(XmlWriter writer)
        {
            writer.WriteStartElement("Chapters");
            BaseChapterList ss;
            ss = AllChapters.GetAllChapters();

            ss.WriteXml(writer);
            writer.WriteEndElement();
        }

        #endregion
    }
}
