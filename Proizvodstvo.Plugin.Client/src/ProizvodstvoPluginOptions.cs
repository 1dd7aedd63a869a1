/*
 * Holds the plugin's user settings (label report names, import and document flags, state colours,
 * two hatch styles and five current selections) and round-trips them through XML by hand. Each
 * selection is a pair: a Row property whose setter copies the row's ObjectId into a Guid field,
 * and that Guid, which alone is written and read back. A new instance starts from the field
 * initialisers and constructor defaults, then ReadXml overwrites only the values whose elements it
 * finds, matching them by element name in any order. WriteXml emits one flat child element per
 * persisted value and stores colours as signed ARGB integers, which ReadXml turns back into named
 * colours through GetColor. Property-grid attributes control how each setting is grouped and
 * edited, and Browsable(false) keeps the selection pairs out of the grid.
 */
using System;
using System.Collections.Generic;
using Service;
using Calculation.Database;
using GanttChart;
using System.Drawing;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Xml;
using System.Reflection;
using System.Linq;
using Calculation.Controls.Converters;
using System.Drawing.Design;
using Calculation.Controls;

namespace Proizvodstvo.Plugin.Client
{
    /// <summary>
    /// Plugin settings persisted through custom ReadXml/WriteXml; element names in both methods
    /// must match exactly or a value is silently dropped on load.
    /// </summary>
    public class ProizvodstvoPluginOptions : BasePluginOptions, IXmlSerializable
    {
        /// <summary>
        /// Hatch styles are set here rather than in the field initialisers, so a new instance
        /// starts with these defaults before ReadXml overwrites any saved ones.
        /// </summary>
        public ProizvodstvoPluginOptions()
        {
            RemontStyle = new ElementColor();
            // These three settings go through the RemontStyle getter, so they change the instance
            // assigned just above. If they ran before that assignment, they would land on the
            // initialiser's instance, which is then thrown away.
            RemontStyle.HatchStyle = System.Drawing.Drawing2D.HatchStyle.WideDownwardDiagonal;
            RemontStyle.Color = Color.DarkGray;
            RemontStyle.HatchColor = Color.Red;

            ProstoiStyle = new ElementColor();
            ProstoiStyle.HatchStyle = System.Drawing.Drawing2D.HatchStyle.DiagonalCross;
            ProstoiStyle.Color = Color.LightGray;
            ProstoiStyle.HatchColor = Color.Yellow;

        }

        #region props
        /// <summary>
        /// Only the Id is written to XML; the matching Row is not restored by ReadXml and stays
        /// null until something assigns it.
        /// </summary>
        private Guid currentUchastokId = Guid.Empty;
        /// <summary>
        /// Browsable(false) keeps the raw Guid out of the property grid. Setting this property
        /// directly changes only the Id and leaves currentUchastok as it was, so CurrentUchastok
        /// and CurrentUchastokId can name different rows until the Row setter runs again.
        /// </summary>
        [Browsable(false)]
        public Guid CurrentUchastokId
        {
            get { return currentUchastokId; }
            set { currentUchastokId = value; }
        }

        /// <summary>
        /// Not persisted. After a load this is null while currentUchastokId may hold a saved Id, so
        /// code that needs to know whether a selection was saved has to look at the Id, not at this
        /// Row.
        /// </summary>
        private Row currentUchastok = null;
        [Browsable(false)]
        public Row CurrentUchastok
        {
            get { return currentUchastok; }
            // Assigning the Row keeps the Id in step; null resets the Id to Guid.Empty so a stale
            // Id is never saved.
            set 
            { 
                currentUchastok = value;
                // WriteXml later saves whatever this assignment put in the Id field under the
                // CurrentUchastok element.
                if (value != null) currentUchastokId = value.ObjectId;
                else currentUchastokId = Guid.Empty;
            }
        }

        /// <summary>
        /// Same Id-and-Row pairing as the Uchastok pair. ReadXml fills this field from the
        /// CurrentWorker element, bypassing the property and leaving currentWorker untouched.
        /// </summary>
        private Guid currentWorkerId = Guid.Empty;
        [Browsable(false)]
        public Guid CurrentWorkerId
        {
            get { return currentWorkerId; }
            set { currentWorkerId = value; }
        }

        /// <summary>
        /// Assigning null here also clears currentWorkerId, so a cleared worker is saved as
        /// Guid.Empty rather than as the previous Id.
        /// </summary>
        private Row currentWorker = null;
        [Browsable(false)]
        public Row CurrentWorker
        {
            get { return currentWorker; }
            set
            {
                currentWorker = value;
                if (value != null) currentWorkerId = value.ObjectId;
                else currentWorkerId = Guid.Empty;
            }
        }
        /// <summary>
        /// Restored from the CurrentMaster element. The element name differs from the property
        /// name, so renaming the property has to leave the element strings in ReadXml and WriteXml
        /// unchanged.
        /// </summary>
        private Guid currentMasterId = Guid.Empty;
        [Browsable(false)]
        public Guid CurrentMasterId
        {
            get { return currentMasterId; }
            set { currentMasterId = value; }
        }

        private Row currentMaster = null;
        [Browsable(false)]
        public Row CurrentMaster
        {
            get { return currentMaster; }
            set
            {
                currentMaster = value;
                if (value != null) currentMasterId = value.ObjectId;
                else currentMasterId = Guid.Empty;
            }
        }
        /// <summary>
        /// Read from and written to the CurrentSklad element. WriteXml writes it after
        /// CurrentRabMesto, but ReadXml accepts the elements in either order.
        /// </summary>
        private Guid currentSkladId = Guid.Empty;
        [Browsable(false)]
        public Guid CurrentSkladId
        {
            get { return currentSkladId; }
            set { currentSkladId = value; }
        }

        private Row currentSklad = null;
        [Browsable(false)]
        public Row CurrentSklad
        {
            get { return currentSklad; }
            set
            {
                currentSklad = value;
                if (value != null) currentSkladId = value.ObjectId;
                else currentSkladId = Guid.Empty;
            }
        }

        /// <summary>
        /// ReadXml sets this field straight from the CurrentRabMesto element, the same way it sets
        /// the other four Id fields.
        /// </summary>
        private Guid currentRabMestoId = Guid.Empty;
        [Browsable(false)]
        public Guid CurrentRabMestoId
        {
            get { return currentRabMestoId; }
            set { currentRabMestoId = value; }
        }

        private Row currentRabMesto = null;
        [Browsable(false)]
        public Row CurrentRabMesto
        {
            get { return currentRabMesto; }
            set
            {
                currentRabMesto = value;
                if (value != null) currentRabMestoId = value.ObjectId;
                else currentRabMestoId = Guid.Empty;
            }
        }
        #endregion

        #region options

        /// <summary>
        /// Default report names are used whenever the XML lacks the element; a null value would
        /// make WriteXml throw on ToString.
        /// </summary>
        private string barCodeReport = "BarCode.EAN13Split";
        /// <summary>
        /// Category, DisplayName and Description only shape the property grid. The XML element is
        /// always the literal BarCodeReport in ReadXml and WriteXml, whatever name the grid
        /// displays.
        /// </summary>
        [Category("Отчеты")]
        [DisplayName("Этикетка штрихкода")]
        [Description("Вид этикетки штрихкода")]
        [Editor(typeof(SelectBarCodeEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(ReportNameConverter))]
        public string BarCodeReport
        {
            get { return barCodeReport; }
            set { barCodeReport = value; }
        }
        /// <summary>
        /// Starts with the same report name as BarCodeReport but is stored under its own
        /// BarCodeReport1 element, so the two can be set independently.
        /// </summary>
        private string barCodeReport1 = "BarCode.EAN13Split";
        [Category("Отчеты")]
        [DisplayName("Этикетка штрихкода1")]
        [Description("Вид этикетки штрихкода")]
        [Editor(typeof(SelectBarCodeEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(ReportNameConverter))]
        public string BarCodeReport1
        {
            get { return barCodeReport1; }
            set { barCodeReport1 = value; }
        }

        /// <summary>
        /// An empty QRCodeReport element in the file sets this to an empty string, not back to the
        /// default, because ReadXml assigns the element text as it is.
        /// </summary>
        private string qrCodeReport = "QRCode.Split";
        [Category("Отчеты")]
        [DisplayName("Этикетка QR кода")]
        [Description("Вид этикетки QR кода")]
        [Editor(typeof(SelectQRCodeEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(ReportNameConverter))]
        public string QRCodeReport
        {
            get { return qrCodeReport; }
            set { qrCodeReport = value; }
        }
        /// <summary>
        /// The OTK variants are kept apart from the general barcode and QR reports, each with its
        /// own default and its own element name.
        /// </summary>
        private string barCodeReportOTK = "BarCode.OTK";
        [Category("Отчеты")]
        [DisplayName("Этикетка штрихкода ОТК")]
        [Description("Вид этикетки штрихкода для ОТК")]
        [Editor(typeof(SelectBarCodeEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(ReportNameConverter))]
        public string BarCodeReportOTK
        {
            get { return barCodeReportOTK; }
            set { barCodeReportOTK = value; }
        }

        private string qrCodeReportOTK = "QRCode.OTK";
        [Category("Отчеты")]
        [DisplayName("Этикетка QR кода ОТК")]
        [Description("Вид этикетки QR кода для ОТК")]
        [Editor(typeof(SelectQRCodeEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(ReportNameConverter))]
        public string QRCodeReportOTK
        {
            get { return qrCodeReportOTK; }
            set { qrCodeReportOTK = value; }
        }

        /// <summary>
        /// CustomBooleanConverter only governs how the grid shows and edits the flag. In XML the
        /// value is the plain bool text.
        /// </summary>
        private bool importInOneFile = true;
        [Description("Импорт планов работы в один файл")]
        [DisplayName("Импорт планов работы в один файл")]
        [Category("Общие")]
        [TypeConverter(typeof(CustomBooleanConverter))]
        public bool ImportInOneFile
        {
            get { return importInOneFile; }
            set { importInOneFile = value; }
        }

        /// <summary>
        /// Off by default, unlike the other flags in its category. A file without a
        /// ParallelZakazLoad element keeps it off.
        /// </summary>
        private bool parallelZakazLoad = false;
        [Description("Многопоточная загрузка заказа")]
        [DisplayName("Многопоточная загрузка")]
        [Category("Общие")]
        [TypeConverter(typeof(CustomBooleanConverter))]
        public bool ParallelZakazLoad
        {
            get { return parallelZakazLoad; }
            set { parallelZakazLoad = value; }
        }

        private bool showImportWindow = true;
        [Description("Показывать окно импорта")]
        [DisplayName("Показывать окно импорта")]
        [Category("Общие")]
        [TypeConverter(typeof(CustomBooleanConverter))]
        public bool ShowImportWindow
        {
            get { return showImportWindow; }
            set { showImportWindow = value; }
        }

        private bool configureZakaz = true;
        [Description("Конфигурировать заказ после импорта")]
        [DisplayName("Конфигурировать заказ после импорта")]
        [Category("Общие")]
        [TypeConverter(typeof(CustomBooleanConverter))]
        public bool ConfigureZakaz
        {
            get { return configureZakaz; }
            set { configureZakaz = value; }
        }

        /// <summary>
        /// Hidden from the property grid but still read and written to XML, so its value persists.
        /// </summary>
        private bool configureZakazAfterAddIzdelie = true;
        [Description("Конфигурировать заказ после добавления изделий")]
        [DisplayName("Конфигурировать заказ после добавления изделий")]
        [Category("Общие")]
        [TypeConverter(typeof(CustomBooleanConverter))]
        [Browsable(false)]
        public bool ConfigureZakazAfterAddIzdelie
        {
            get { return configureZakazAfterAddIzdelie; }
            set { configureZakazAfterAddIzdelie = value; }
        }

        private bool autoReload = true;
        [Description("Автоматически перечитывать данные для расписания")]
        [DisplayName("Автоматически подгружать данные")]
        [Category("Данные")]
        [TypeConverter(typeof(CustomBooleanConverter))]
        public bool AutoReload
        {
            // The getter always returns false whatever was set, so WriteXml always saves false and
            // the stored field has no effect on reads.
            get { return false; }
            set { autoReload = value; }
        }

        private bool createNewDocPlane = true;
        [Description("Создавать новое сменное задание, при добавлении строк в задание")]
        [DisplayName("Новое сменное задание")]
        [Category("Документы")]
        [TypeConverter(typeof(CustomBooleanConverter))]
        public bool CreateNewDocPlane
        {
            get { return createNewDocPlane; }
            set { createNewDocPlane = value; }
        }

        /// <summary>
        /// Defaults to false and, like every flag here, is replaced only when a CreateDocDayPlane
        /// element is present.
        /// </summary>
        private bool createDocDayPlane = false;
        [Description("Создавать сменное задание на весь участок либо по рабочим местам")]
        [DisplayName("Сменное задание на участок")]
        [Category("Документы")]
        [TypeConverter(typeof(CustomBooleanConverter))]
        public bool CreateDocDayPlane
        {
            get { return createDocDayPlane; }
            set { createDocDayPlane = value; }
        }

        /// <summary>
        /// The property name and its XML element name in ReadXml and WriteXml share the same first
        /// character, which is not the Latin C. A name typed with a Latin C would compile as a
        /// different identifier and would not match the stored element.
        /// </summary>
        private Color completedColor = Color.LightGreen;
        [Description("Цвет выполненной операции")]
        [DisplayName("Цвет выполненной операции")]
        [Category("Внешний вид")]
        public Color СompletedColor
        {
            get { return completedColor; }
            set { completedColor = value; }
        }
        /// <summary>
        /// StartedIzdelieColor and CompletedIzdelieColor start with the same colours as
        /// StartedColor and СompletedColor but are stored and edited separately.
        /// </summary>
        private Color startedIzdelieColor = Color.Yellow;
        [Description("Цвет стартовавшего изделия")]
        [DisplayName("Цвет стартовавшего изделия")]
        [Category("Внешний вид")]
        public Color StartedIzdelieColor
        {
            get { return startedIzdelieColor; }
            set { startedIzdelieColor = value; }
        }
        private Color completedIzdelieColor = Color.LightGreen;
        [Description("Цвет выполненного изделия")]
        [DisplayName("Цвет выполненного изделия")]
        [Category("Внешний вид")]
        public Color CompletedIzdelieColor
        {
            get { return completedIzdelieColor; }
            set { completedIzdelieColor = value; }
        }
        private Color notcheckedColor = Color.SkyBlue;
        [Description("Цвет непроверенной операции")]
        [DisplayName("Цвет непроверенной операции")]
        [Category("Внешний вид")]
        public Color NotCheckedColor
        {
            get { return notcheckedColor; }
            set { notcheckedColor = value; }
        }

        private Color calculatedColor = Color.SandyBrown;
        [Description("Цвет расчитанной операции")]
        [DisplayName("Цвет расчитанной операции")]
        [Category("Внешний вид")]
        public Color CalculatedColor
        {
            get { return calculatedColor; }
            set { calculatedColor = value; }
        }

        private Color settedColor = Color.Cornsilk;

        [Description("Цвет выданной операции")]
        [DisplayName("Цвет выданной операции")]
        [Category("Внешний вид")]
        public Color SettedColor
        {
            get { return settedColor; }
            set { settedColor = value; }
        }

        private Color tPzColor = Color.Blue;
        [Description("Цвет операции, которая настраивается")]
        [DisplayName("Цвет операции, которая настраивается")]
        [Category("Внешний вид")]
        public Color TPzColor
        {
            get { return tPzColor; }
            set { tPzColor = value; }
        }
        private Color startedColor = Color.Yellow;
        [Description("Цвет стартовавшей операции")]
        [DisplayName("Цвет стартовавшей операции")]
        [Category("Внешний вид")]
        public Color StartedColor
        {
            get { return startedColor; }
            set { startedColor = value; }
        }
        private Color errorColor = Color.Red;
        [Description("Цвет просроченной операции")]
        [DisplayName("Цвет просроченной операции")]
        [Category("Внешний вид")]
        public Color ErrorColor
        {
            get { return errorColor; }
            set { errorColor = value; }
        }
        private Color notResourceColor = Color.Aqua;
        [Description("Цвет операции на которую не хватает материалов")]
        [DisplayName("Цвет операции без материалов")]
        [Category("Внешний вид")]
        public Color NotResourceColor
        {
            get { return notResourceColor; }
            set { notResourceColor = value; }
        }

        private Color hasResourceColor = Color.Orange;
        [Description("Цвет операции на которую выданы материалы")]
        [DisplayName("Цвет операции c материалами")]
        [Category("Внешний вид")]
        public Color HasResourceColor
        {
            get { return hasResourceColor; }
            set { hasResourceColor = value; }
        }
        /// <summary>
        /// Both style fields get an initialiser and are then replaced in the constructor, so the
        /// constructor's hatch values are what callers see.
        /// </summary>
        private ElementColor prostoiStyle = new ElementColor();
        /// <summary>
        /// ExpandableObjectConverter lets the property grid expand the ElementColor and edit its
        /// members in place instead of showing it as one opaque value.
        /// </summary>
        [TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
        [Description("Стиль простоя")]
        [DisplayName("Стиль простоя")]
        [Category("Внешний вид")]
        public ElementColor ProstoiStyle
        {
            get { return prostoiStyle; }
            set { prostoiStyle = value; }
        }

        private ElementColor remontStyle = new ElementColor();
        [TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
        [Description("Стиль ремонта")]
        [DisplayName("Стиль ремонта")]
        [Category("Внешний вид")]
        public ElementColor RemontStyle
        {
            get { return remontStyle; }
            set { remontStyle = value; }
        }






        #endregion



        #region Члены IXmlSerializable

        /// <summary>
        /// Returning null is the usual answer for IXmlSerializable. No schema takes part in reading
        /// or writing these settings.
        /// </summary>
        public System.Xml.Schema.XmlSchema GetSchema()
        {
            return null;
        }
        /// <summary>
        /// Maps a colour read back as raw ARGB to the matching named Color, so the property grid
        /// shows e.g. LightGreen instead of a bare number. The first static Color property with
        /// equal ARGB wins; with no match the input colour is returned unchanged.
        /// </summary>
        private static Color GetColor(Color color)
        {
            // Enumerates every public static property of Color, which covers the named colours and
            // Transparent, and keeps those whose ARGB equals the input's. Example: a stored
            // -7278960 (0xFF90EE90) matches LightGreen.
            IEnumerable<PropertyInfo> rColors = typeof(Color).GetProperties(BindingFlags.Static | BindingFlags.Public).Where(p => ((Color)p.GetValue(null, null)).ToArgb() == color.ToArgb());
            // Reads each matching property a second time to yield the Color itself. Under Color
            // equality a named colour is unequal to a FromArgb colour with the same ARGB, so
            // returning the named one keeps loaded values equal to the defaults.
            IEnumerable<Color> colors = rColors.Select(p => (Color)p.GetValue(null, null));
            // Both queries are lazy, so Any and First each run the reflection scan from the start.
            if (colors.Any()) return colors.First();
            // Example: a half-transparent red, stored as -2130771968 (0x80FF0000), matches no
            // named colour and comes back as that plain ARGB colour.
            return color;
        }
        /// <summary>
        /// An empty element leaves all defaults in place. Unknown element names are consumed by
        /// ReadElementString and ignored, so old or newer files still load.
        /// </summary>
        public void ReadXml(System.Xml.XmlReader reader)
        {
            // For a self-closing wrapper element nothing is read, not even the element itself, and
            // every setting keeps its default.
            if (!reader.IsEmptyElement)
            {
                // Consumes the wrapper's start tag. The loop below runs only while the reader sits
                // on an element node, so any other node type, text or whitespace included, ends
                // the loop.
                reader.ReadStartElement();
                while (reader.NodeType == XmlNodeType.Element)
                {
                    // Taken before ReadElementString, which advances past the element and leaves
                    // LocalName describing the next node.
                    string n = reader.LocalName;
                    // Read before the switch, so each element is consumed whether or not it is
                    // recognised. Malformed numbers, booleans or Guids throw out of Int32.Parse,
                    // Boolean.Parse or new Guid and abort the whole load.
                    string v = reader.ReadElementString();
                    switch (n)
                    {
                        case "СompletedColor":
                            // The value is the signed Int32 from ToArgb, e.g. opaque white is -1,
                            // so it must be parsed as Int32, not unsigned.
                            СompletedColor = GetColor(Color.FromArgb(Int32.Parse(v)));
                            break;
                        case "NotCheckedColor":
                            // Element order does not matter for these cases, since each one sets
                            // only its own property. NotCheckedColor loads the same even though
                            // WriteXml writes it after the report names.
                            NotCheckedColor = GetColor(Color.FromArgb(Int32.Parse(v)));
                            break;
                        case "StartedColor":
                            StartedColor = GetColor(Color.FromArgb(Int32.Parse(v)));
                            break;
                        case "CompletedIzdelieColor":
                            CompletedIzdelieColor = GetColor(Color.FromArgb(Int32.Parse(v)));
                            break;
                        case "StartedIzdelieColor":
                            StartedIzdelieColor = GetColor(Color.FromArgb(Int32.Parse(v)));
                            break;
                        case "TPzColor":
                            TPzColor = GetColor(Color.FromArgb(Int32.Parse(v)));
                            break;
                        case "CalculatedColor":
                            CalculatedColor = GetColor(Color.FromArgb(Int32.Parse(v)));
                            break;
                        case "ErrorColor":
                            ErrorColor = GetColor(Color.FromArgb(Int32.Parse(v)));
                            break;
                        case "NotResourceColor":
                            NotResourceColor = GetColor(Color.FromArgb(Int32.Parse(v)));
                            break;
                        case "HasResourceColor":
                            HasResourceColor = GetColor(Color.FromArgb(Int32.Parse(v)));
                            break;
                        case "SettedColor":
                            SettedColor = GetColor(Color.FromArgb(Int32.Parse(v)));
                            break;
                        // Boolean.Parse accepts true or false in any letter case, with surrounding
                        // white space, which covers the True/False text WriteXml produces.
                        case "ImportInOneFile":
                            ImportInOneFile = Boolean.Parse(v);
                            break;
                        // ReadElementString has already moved past this element, so
                        // ElementColor.ReadXml starts on whatever node follows. WriteXml never
                        // writes RemontStyle, and ProstoiStyle has no case at all.
                        case "RemontStyle":
                            RemontStyle = new ElementColor();
                            RemontStyle.ReadXml(reader);
                            break;
                        // Only the backing Id is set; the Row is left as is, because going through
                        // the Row setter would need a Row to assign.
                        case "CurrentUchastok":
                            // new Guid accepts the hyphenated form that Guid.ToString produces. An
                            // empty element gives an empty v and throws.
                            currentUchastokId = new Guid(v);
                            break;
                        case "CurrentRabMesto":
                            currentRabMestoId = new Guid(v);
                            break;
                        case "CurrentSklad":
                            currentSkladId = new Guid(v);
                            break;
                        case "CurrentWorker":
                            currentWorkerId = new Guid(v);
                            break;
                        case "CurrentMaster":
                            currentMasterId = new Guid(v);
                            break;
                        case "CreateNewDocPlane":
                            CreateNewDocPlane = Boolean.Parse(v);
                            break;
                        case "AutoReload":
                            AutoReload = Boolean.Parse(v);
                            break;
                        case "CreateDocDayPlane":
                            CreateDocDayPlane = Boolean.Parse(v);
                            break;
                        case "BarCodeReport":
                            // Assigned verbatim. The TypeConverter on the property plays no part
                            // here.
                            BarCodeReport = v;
                            break;
                        case "BarCodeReport1":
                            BarCodeReport1 = v;
                            break;
                        case "QRCodeReport":
                            QRCodeReport = v;
                            break;
                        case "BarCodeReportOTK":
                            BarCodeReportOTK = v;
                            break;
                        case "QRCodeReportOTK":
                            QRCodeReportOTK = v;
                            break;
                        case "ConfigureZakaz":
                            ConfigureZakaz = Boolean.Parse(v);
                            break;
                        case "ConfigureZakazAfterAddIzdelie":
                            ConfigureZakazAfterAddIzdelie = Boolean.Parse(v);
                            break;
                        case "ParallelZakazLoad":
                            ParallelZakazLoad = Boolean.Parse(v);
                            break;
                        case "ShowImportWindow":
                            ShowImportWindow = Boolean.Parse(v);
                            break;

                    }
                    // Skips a leftover empty element with the name just handled so the loop does
                    // not stall on it.
                    if (reader.IsEmptyElement && (reader.LocalName == n)) reader.ReadStartElement();
                }
                // Consumes the wrapper's closing tag so the caller's reader is left positioned
                // after this element.
                if (reader.NodeType == XmlNodeType.EndElement) reader.ReadEndElement();
            }

        }


        /// <summary>
        /// Writes child elements only; the wrapper element is written by the caller. ProstoiStyle
        /// and RemontStyle are not written, so they always come back from the constructor defaults.
        /// </summary>
        public void WriteXml(System.Xml.XmlWriter writer)
        {
            // Each colour is saved as its signed ToArgb integer, which drops the colour's name.
            // ReadXml's GetColor recovers a name when one matches.
            writer.WriteElementString("СompletedColor", СompletedColor.ToArgb().ToString());
            writer.WriteElementString("CompletedIzdelieColor", CompletedIzdelieColor.ToArgb().ToString());
            writer.WriteElementString("StartedColor", StartedColor.ToArgb().ToString());
            writer.WriteElementString("StartedIzdelieColor", StartedIzdelieColor.ToArgb().ToString());
            writer.WriteElementString("TPzColor", TPzColor.ToArgb().ToString());
            writer.WriteElementString("CalculatedColor", CalculatedColor.ToArgb().ToString());
            writer.WriteElementString("ErrorColor", ErrorColor.ToArgb().ToString());
            writer.WriteElementString("NotResourceColor", NotResourceColor.ToArgb().ToString());
            writer.WriteElementString("HasResourceColor", HasResourceColor.ToArgb().ToString());
            writer.WriteElementString("SettedColor", SettedColor.ToArgb().ToString());
            // bool.ToString gives "True"/"False", which Boolean.Parse in ReadXml accepts.
            writer.WriteElementString("ImportInOneFile", ImportInOneFile.ToString());
            // Guid.Empty is written as all zeros when nothing is selected and is read back the
            // same way.
            writer.WriteElementString("CurrentUchastok", CurrentUchastokId.ToString());
            // Each Id is written from its Id property, never from the Row, so a selection restored
            // by ReadXml without a Row still saves its Id unchanged.
            writer.WriteElementString("CurrentWorker", CurrentWorkerId.ToString());
            writer.WriteElementString("CurrentMaster", CurrentMasterId.ToString());
            writer.WriteElementString("CurrentRabMesto", CurrentRabMestoId.ToString());
            writer.WriteElementString("CurrentSklad", CurrentSkladId.ToString());
            writer.WriteElementString("CreateNewDocPlane", CreateNewDocPlane.ToString());
            writer.WriteElementString("AutoReload", AutoReload.ToString());
            writer.WriteElementString("CreateDocDayPlane", CreateDocDayPlane.ToString());
            // Report names are written as element text. XmlWriter escapes characters such as < and
            // &, so they read back unchanged.
            writer.WriteElementString("BarCodeReport", BarCodeReport.ToString());
            writer.WriteElementString("BarCodeReport1", BarCodeReport1.ToString());
            writer.WriteElementString("QRCodeReport", QRCodeReport.ToString());
            writer.WriteElementString("BarCodeReportOTK", BarCodeReportOTK.ToString());
            writer.WriteElementString("QRCodeReportOTK", QRCodeReportOTK.ToString());
            // Written apart from the other colours. Its position has no effect on loading.
            writer.WriteElementString("NotCheckedColor", NotCheckedColor.ToArgb().ToString());
            writer.WriteElementString("ConfigureZakaz", ConfigureZakaz.ToString());
            writer.WriteElementString("ConfigureZakazAfterAddIzdelie", ConfigureZakazAfterAddIzdelie.ToString());
            // ParallelZakazLoad and ShowImportWindow are the last two elements. A new setting
            // needs a matching line here and a case in ReadXml with the same element name.
            writer.WriteElementString("ParallelZakazLoad",ParallelZakazLoad.ToString());
            writer.WriteElementString("ShowImportWindow", ShowImportWindow.ToString());

        }



        #endregion

    }
}
