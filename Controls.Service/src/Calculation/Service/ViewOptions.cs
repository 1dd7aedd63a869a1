/*
 * Holds the application's view and mode settings. Each property carries Description, DisplayName,
 * Category and converter attributes for display, and is stored as an element under
 * Options/ViewOptions in the settings XML. Save and Load write and read those elements. Clone
 * copies every property through its setter, and LoadDefault resets the visual style. Several
 * setters reach beyond the instance: TestMode and DebugMode write to ApplicationOptions, and
 * UseTime and CurrentTime drive IxsafenDateTime. So any load, clone or assignment can change state
 * for the whole process.
 */
using Service;
using System;
using System.ComponentModel;
using System.Xml;

namespace Calculation.Service
{
    /// <summary>
    /// Класс описывает настройки приложения
    /// </summary>
    public class ViewOptions : IOptions, ICloneable
    {
        public ViewOptions()
        {
            // Each construction increments the shared static counter and keeps its new value, so
            // the first instance in the process gets 1 and the second gets 2.
            id = id + 1;
            id1 = id;
        }

        private static int id;
        int id1 = 0;
        /// <summary>
        /// Values are saved as their integer position, from System = 0 up to Office2010Black = 7,
        /// so reordering or inserting members changes the meaning of existing files.
        /// </summary>
        [TypeConverter(typeof(EnumCustomConverter))]
        public enum PaletteModeManagerVisual
        {
            [Description("Стандартная")]
            System,

            [Description("Карамель")]
            Caramel,

            [Description("Office 2007 Голубая")]
            Office2007Blue,

            [Description("Office 2007 Серебряная")]
            Office2007Silver,

            [Description("Office 2007 Черная")]
            Office2007Black,

            [Description("Office 2010 Голубая")]
            Office2010Blue,

            [Description("Office 2010 Серебряная")]
            Office2010Silver,

            [Description("Office 2010 Черная")]
            Office2010Black,
        }
        /// <summary>
        /// A new instance starts at Office2010Blue (5), while LoadDefault switches to
        /// Office2007Silver (3).
        /// </summary>
        PaletteModeManagerVisual modeManagerV = PaletteModeManagerVisual.Office2010Blue;
        bool autoSizeCaptions = false;
        bool showCustomError = true;

        [Description("Внешний стиль приложения")]
        [DisplayName("Стиль")]
        [Category("Общие")]
        public PaletteModeManagerVisual ModeManagerVisual
        {
            get { return modeManagerV; }
            set { modeManagerV = value; }
        }

        #region IOptions Members

        /// <summary>
        /// Returns false, so Options reads and writes this section in its shared XmlDocument and
        /// never through the database path.
        /// </summary>
        bool IOptions.IsDBOptions
        {
            get { return false; }
        }

        #endregion

        bool showDeletedElements;
        [Description("Показывать удаленные элементы")]
        [DisplayName("Удаленные элементы")]
        [Category("Общие")]
        [TypeConverter(typeof(CustomBooleanConverter))]
        public bool ShowDeletedElements
        {
            get { return showDeletedElements; }
            set { showDeletedElements = value; }
        }

        [Description("Автоматический размер заголовков в формах данных")]
        [DisplayName("Автоматический размер заголовков")]
        [Category("Общие")]
        [TypeConverter(typeof(CustomBooleanConverter))]
        public bool AutoSizeCaptions
        {
            get { return autoSizeCaptions; }
            set { autoSizeCaptions = value; }
        }

        [Description("Показывать сообщение о необработанной ошибке")]
        [DisplayName("Показывать сообщение о необработанной ошибке")]
        [Category("Общие")]
        [TypeConverter(typeof(CustomBooleanConverter))]
        public bool ShowCustomError
        {
            get { return showCustomError; }
            set { showCustomError = value; }
        }
        bool showAllVersions = false;
        [Description("Показывать все версии/актуальную версию")]
        [DisplayName("Показывать все версии")]
        [Category("Общие")]
        [TypeConverter(typeof(CustomBooleanConverter))]
        public bool ShowAllVersions
        {
            get { return showAllVersions; }
            set { showAllVersions = value; }
        }

        bool testMode = false;
        [Description("Тестовый режим")]
        [DisplayName("Тестовый режим")]
        [Category("Общие")]
        [TypeConverter(typeof(CustomBooleanConverter))]
        public bool TestMode
        {
            get { return testMode; }
            set { testMode = value; ApplicationOptions.TestMode = testMode; }
        }

        bool debugMode = false;
        [Description("Режим отладки")]
        [DisplayName("Режим отладки")]
        [Category("Общие")]
        [TypeConverter(typeof(CustomBooleanConverter))]
        public bool DebugMode
        {
            get { return debugMode; }
            set { debugMode = value; ApplicationOptions.DebugMode = debugMode; }
        }

        /// <summary>
        /// Holds the user-chosen date; it is only returned and only changed while UseTime is true.
        /// </summary>
        DateTime currentTime;
        [Description("Текущая дата в системе")]
        [DisplayName("Текущая дата")]
        [Category("Общие")]
        [TypeConverter(typeof(DateTimeConverter))]
        public DateTime CurrentTime
        {
            get
            {
                // With UseTime off, the live system clock is returned and the stored date is
                // hidden but kept.
                if (UseTime)
                    return currentTime;
                else
                    return DateTime.Now;
            }
            set
            {
                // With UseTime off, the assigned value is dropped entirely, so UseTime has to be
                // switched on before a custom date can be set.
                if (UseTime)
                {
                    currentTime = value;
                    IxsafenDateTime.SetCurrentTime(currentTime);
                }
                
            }
        }
        bool showGuids = false;
        [Description("Показывать идентификаторы удаленных ссылок в режиме отладки")]
        [DisplayName("Показывать идентификаторы ссылок")]
        [Category("Общие")]
        [TypeConverter(typeof(CustomBooleanConverter))]
        public bool ShowGuids
        {
            get { return showGuids; }
            set { showGuids = value; }
        }
        bool groupChapters = true;
        [Description("Группировать данные по типам объектов")]
        [DisplayName("Группировать по разделам")]
        [Category("Общие")]
        [TypeConverter(typeof(CustomBooleanConverter))]
        public bool GroupChapters
        {
            get { return groupChapters; }
            set { groupChapters = value; }
        }

        bool saveFormsValues = false;
        [Description("Сохранять значения введеные в формах данных")]
        [DisplayName("Сохранять значения в формах")]
        [Category("Общие")]
        [TypeConverter(typeof(CustomBooleanConverter))]
        public bool SaveFormsValues
        {
            get { return saveFormsValues; }
            set { saveFormsValues = value; }
        }

        bool useTime = false;
        [Description("Использовать свою дату(заданное в программе)")]
        [DisplayName("Использовать свою дату")]
        [Category("Общие")]
        [TypeConverter(typeof(CustomBooleanConverter))]
        public bool UseTime
        {
            get { return useTime; }
            // Turning UseTime on pushes the stored date to IxsafenDateTime, and turning it off
            // passes null to it.
            set { useTime = value; if (useTime) IxsafenDateTime.SetCurrentTime(currentTime); else IxsafenDateTime.SetCurrentTime(null); }
        }

        #region IOptions Members

        /// <summary>
        /// Only the visual style is reset; every other setting keeps its current value.
        /// </summary>
        public void LoadDefault()
        {
            modeManagerV = PaletteModeManagerVisual.Office2007Silver;

        }
        private void CopyParams(ViewOptions opts)
        {
            ModeManagerVisual = opts.ModeManagerVisual;
            ShowDeletedElements = opts.ShowDeletedElements;
            // UseTime is copied before CurrentTime because the CurrentTime setter ignores values
            // while UseTime is off. If the source has UseTime false, CurrentTime reads
            // DateTime.Now and the assignment is dropped, so the copy's stored date stays
            // default(DateTime).
            UseTime = opts.UseTime;
            CurrentTime = opts.CurrentTime;
            ShowAllVersions = opts.ShowAllVersions;
            ShowGuids = opts.ShowGuids;
            DebugMode = opts.DebugMode;
            TestMode = opts.TestMode;
            SaveFormsValues = opts.SaveFormsValues;
            GroupChapters = opts.GroupChapters;
            ShowCustomError = opts.ShowCustomError;
            AutoSizeCaptions = opts.AutoSizeCaptions; 
        }

        #region ICloneable Members

        /// <summary>
        /// The new instance goes through the property setters, so cloning also rewrites the global
        /// TestMode and DebugMode and the IxsafenDateTime state.
        /// </summary>
        public object Clone()
        {
            ViewOptions opts = new ViewOptions();
            opts.CopyParams(this);
            return opts;
        }

        #endregion


        #endregion

        /// <summary>
        /// Returns the same fixed caption for every instance, whatever its settings.
        /// </summary>
        public override string ToString()
        {
            return "Внешний вид";
        }
        /// <summary>
        /// doc must already have an Options root element, or root is null and the call throws. Each
        /// child element is found or created and its text overwritten, so other elements under
        /// ViewOptions survive. Booleans are written as "True" or "False". UseTime and CurrentTime
        /// have no element, so they live only in memory and in clones.
        /// </summary>
        public void Save(XmlDocument doc)
        {
            XmlNode root = doc.SelectSingleNode("Options");
            XmlNode accountOption = root.SelectSingleNode("ViewOptions");
            if (accountOption == null)
            {
                accountOption = doc.CreateElement("ViewOptions");
                root.AppendChild(accountOption);
            }
            // The element name is ShowDeletedElement while the property is ShowDeletedElements;
            // Load uses the same element name, and both must change together for saved files to
            // keep loading.
            XmlNode childNode = accountOption.SelectSingleNode("ShowDeletedElement");
            if (childNode == null)
            {
                childNode = doc.CreateElement("ShowDeletedElement");
                accountOption.AppendChild(childNode);
            }
            childNode.InnerText = ShowDeletedElements.ToString();
            childNode = accountOption.SelectSingleNode("ModeManagerVisual");
            if (childNode == null)
            {
                childNode = doc.CreateElement("ModeManagerVisual");
                accountOption.AppendChild(childNode);
            }
            // For example, Office2010Blue is written as "5".
            childNode.InnerText = ((int)ModeManagerVisual).ToString();
            childNode = accountOption.SelectSingleNode("DebugMode");
            if (childNode == null)
            {
                childNode = doc.CreateElement("DebugMode");
                accountOption.AppendChild(childNode);
            }
            childNode.InnerText = DebugMode.ToString();
            childNode = accountOption.SelectSingleNode("TestMode");
            if (childNode == null)
            {
                childNode = doc.CreateElement("TestMode");
                accountOption.AppendChild(childNode);
            }
            childNode.InnerText = TestMode.ToString();
            childNode = accountOption.SelectSingleNode("SaveFormsValues");
            if (childNode == null)
            {
                childNode = doc.CreateElement("SaveFormsValues");
                accountOption.AppendChild(childNode);
            }
            childNode.InnerText = SaveFormsValues.ToString();
            childNode = accountOption.SelectSingleNode("GroupChapters");
            if (childNode == null)
            {
                childNode = doc.CreateElement("GroupChapters");
                accountOption.AppendChild(childNode);
            }
            childNode.InnerText = GroupChapters.ToString();
            childNode = accountOption.SelectSingleNode("ShowGuids");
            if (childNode == null)
            {
                childNode = doc.CreateElement("ShowGuids");
                accountOption.AppendChild(childNode);
            }
            childNode.InnerText = ShowGuids.ToString();
            childNode = accountOption.SelectSingleNode("ShowCustomError");
            if (childNode == null)
            {
                childNode = doc.CreateElement("ShowCustomError");
                accountOption.AppendChild(childNode);
            }
            childNode.InnerText = ShowCustomError.ToString();
            childNode = accountOption.SelectSingleNode("AutoSizeCaptions");
            if (childNode == null)
            {
                childNode = doc.CreateElement("AutoSizeCaptions");
                accountOption.AppendChild(childNode);
            }
            childNode.InnerText = AutoSizeCaptions.ToString();
        }


        /// <summary>
        /// A missing ViewOptions section changes nothing, and each missing element leaves its
        /// property as it is. Malformed text makes bool.Parse or int.Parse throw, and properties
        /// already read before that point keep their new values.
        /// </summary>
        public void Load(XmlDocument doc)
        {
            XmlNode root = doc.SelectSingleNode("Options/ViewOptions");
            if (root == null)
                return;
            XmlNode childNode = root.SelectSingleNode("ShowDeletedElement");
            if (childNode != null)
            {
                ShowDeletedElements = bool.Parse(childNode.InnerText);
            }
            childNode = root.SelectSingleNode("ModeManagerVisual");
            if (childNode != null)
            {
                // The integer is cast without a range check, so a stored 99 gives an enum value
                // that matches no member.
                ModeManagerVisual = (PaletteModeManagerVisual)int.Parse(childNode.InnerText);
            }
            childNode = root.SelectSingleNode("DebugMode");
            if (childNode != null)
            {
                // Going through the setters, so loading also updates ApplicationOptions.DebugMode
                // and ApplicationOptions.TestMode just below.
                DebugMode = bool.Parse(childNode.InnerText);
            }
            childNode = root.SelectSingleNode("TestMode");
            if (childNode != null)
            {
                TestMode = bool.Parse(childNode.InnerText);
            }
            childNode = root.SelectSingleNode("SaveFormsValues");
            if (childNode != null)
            {
                SaveFormsValues = bool.Parse(childNode.InnerText);
            }
            childNode = root.SelectSingleNode("GroupChapters");
            if (childNode != null)
            {
                GroupChapters = bool.Parse(childNode.InnerText);
            }
            childNode = root.SelectSingleNode("ShowGuids");
            if (childNode != null)
            {
                ShowGuids = bool.Parse(childNode.InnerText);
            }
            childNode = root.SelectSingleNode("ShowCustomError");
            if (childNode != null)
            {
                ShowCustomError = bool.Parse(childNode.InnerText);
            }
            childNode = root.SelectSingleNode("AutoSizeCaptions");
            if (childNode != null)
            {
                AutoSizeCaptions = bool.Parse(childNode.InnerText);
            }

        }
    }

}
