/*
 * Keeps one schema field's settings as overrides on a parent template. The parent is looked up by
 * name among the default templates of the owning chapter's or link's config, then cached. Setters
 * store null when a value matches the parent. Getters fall back to the parent or to a fixed value.
 * AssignParent and DeleteParent switch between inheriting and standalone states. GetValue turns
 * stored text into typed values for defaults and choice lists. Scripts come through the chapter's
 * connector and rights from a permissions list. The override-only state is kept in XML,
 * SerializationInfo and a versioned binary stream that Clone reuses.
 */
using System;
using System.Xml.Serialization;
using System.Xml;
using System.Data;
using Service;
using System.ComponentModel;
using Calculation.Database.Service;
using System.Runtime.Serialization;
using Calculation.Service;

namespace Calculation.Database
{
	/// <summary>
	/// Describes one field of a schema. Most settings sit in nullable backing fields, where null
	/// means "inherit from Parent". Every setter stores null when the new value equals the parent's
	/// value, so only real overrides are kept and written out.
	/// </summary>
	[Serializable]
    public class PropertyTemplate :IXmlSerializable, global::Calculation.Interfaces.IIxsafenSerializable, ISerializable, IRemotable, ICloneable
    {
        public Config Config = null;
        /// <summary>
        /// chapter and lt are the two owners a template can have. Parent and Part try the chapter
        /// first and the link second. FullName describes whichever of them are set.
        /// </summary>
        BaseChapter chapter = null;
        LinkTemplate lt = null;
        /// <summary>
        /// Cache of the chapters resolved from PropChapterGuid. It stays null until Part can be
        /// resolved. AssignParent with reset sets it back to null, so the next read of
        /// PropertyChapters parses the ids again, this time from the parent's text.
        /// </summary>
        BaseChapterList propChapters = null;
        /// <summary>
        /// Used by the Part getter only when the template has neither a chapter nor a link owner.
        /// </summary>
        Part part = null;
        /// <summary>
        /// Compiled form of ScriptString, filled on demand by the Script getter. The ScriptString
        /// setter does not touch it, so a script compiled earlier keeps being returned after the
        /// text is changed.
        /// </summary>
        internal ScriptDotNet.Script script = null;
        string scriptString = null;


        /// <summary>
        /// Only the stored name. Assigning it neither resolves nor replaces a parent that is
        /// already cached. Overrides kept so far are not compared again with the parent the new
        /// name would give.
        /// </summary>
        [Browsable(false)]
        public string ParentName
        {
            get { return parentName; }
            set { parentName = value; }
        }

        [Browsable(true)]
        [DisplayName("Родитель")]
        [Description("Свойство родитель")]
        [Category("Общие")]
        [TypeConverter(typeof(Calculation.Database.Service.PropertyElemParentConverter))]
        [Editor("Calculation.Controls.Converters.PropertyElemParentEditor, Controls, Version=4.12.0.0, Culture=neutral, PublicKeyToken=null", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        public virtual PropertyTemplate Parent
        {
            // There is no setter. A parent is attached either through AssignParent or by setting
            // ParentName, after which the first read looks it up. While the lookup keeps failing,
            // each read searches again. Every inheriting getter reads Parent, so the search can
            // run several times for one setting.
            get
            {
                // The parent is found lazily by ParentName, first through the owning chapter's
                // config. Once found it is cached in the parent field, so a later change to
                // ParentName alone does not re-resolve it.
                if (parent == null
                    &&
                     ParentName != null
                     && Chapter != null
                     && Chapter.Config != null
                     && Chapter.Config.AllChapters != null)
                {
                    // For example, with ParentName set and the chapter's config loaded, the
                    // default templates are searched for that name. If the chapter has no config
                    // yet, parent stays null here and the link route below gets its turn.
                    parent = Chapter.Config.AllChapters.DefaultProps.FindPropertyTemplate(ParentName);
                }

                // This is the fallback for templates that belong to a link rather than a chapter.
                // It is tried only when the chapter route found nothing.
                if (parent == null
                    &&
                     ParentName != null
                     && LinkTemplate != null
                     && LinkTemplate.ParentChapter != null
                     && LinkTemplate.ParentChapter.Config != null
                     && LinkTemplate.ParentChapter.Config.AllChapters != null)
                {
                    parent = LinkTemplate.ParentChapter.Config.AllChapters.DefaultProps.FindPropertyTemplate(ParentName);
                }
                
                // Null means there is nothing to inherit from: ParentName is null, neither owner
                // reaches a config, or no default template has that name. Every getter then
                // answers from its own field or its fixed fallback.
                return parent;
            }
        }

        /// <summary>
        /// Attaches this template to a parent. With reset, the listed overrides are cleared so
        /// those settings come from the parent. Fields not listed here, such as autoSave, autoLoad,
        /// saveCaption, saveFlags, createFormula, flags and registrType, keep their own values. A
        /// null parent detaches instead.
        /// </summary>
        public void AssignParent(PropertyTemplate parent, bool reset)
        {
            // Default templates are the roots that parents are looked up in, so they never take a
            // parent themselves.
            if (this is DefaultPropertyTemplate)
                return;

            // A null parent is handled by DeleteParent, so the values inherited so far are copied
            // into own fields rather than lost.
            if (parent == null)
            {
                DeleteParent();
            }
            else
            {
                // The parent object is set together with its name, so the lazy lookup in Parent is
                // not needed for it.
                this.parent = parent;
                // parent.Name is read through the parent's own getter, so a name the parent itself
                // inherits gives its resolved value here.
                this.parentName = parent.Name;
                // Without reset the own fields stay as they are, even ones equal to the new
                // parent's values, and they keep being written out as overrides. For example, a
                // child with caption "Price" attached to a parent whose caption is also "Price"
                // keeps "Price" in its field. With reset the field becomes null, and later changes
                // to the parent's caption show through.
                if (reset)
                {
                    this.multiValue = null;
                    this.caption = null;
                    this.name = null;
                    this.name1 = null;
                    this.type = null;
                    this.digitsCount = null;
                    this.defaultValue = null;
                    this.defaultValues = null;
                    this.description = null;
                    this.calculated = null;
                    this.browsable = null;
                    this.savble = null;
                    this.calculateValue = null;
                    this.autoCalculate = null;
                    this.category = null;
                    this.formula = null;
                    this.readOnly = null;
                    this.optimizationType = null;
                    this.scriptString = null;
                    // Clearing both the id text and the resolved list makes PropertyChapters
                    // rebuild from the parent's PropChapterGuid the next time it is read with a
                    // known Part.
                    this.propChapterGuid = null;
                    this.propChapters = null;
                }
            }
        }

        /// <summary>
        /// Turns every inherited setting into an own value, then drops the parent. The property
        /// getters still resolve through the parent at this point. Moving the two lines that clear
        /// parent above the copies would lose the inherited values.
        /// </summary>
        public void DeleteParent()
        {
            // Worked case: parent caption "Price", own caption null, own type null. After the
            // copies, caption holds "Price" and type holds the parent's type, and both are written
            // as attributes from then on. With no parent, most fields keep their own values. Null
            // fields take their getter fallbacks: a null type becomes String, a null digitsCount
            // becomes 0 and a null bool becomes false. A null caption stays null.
            this.caption = Caption;
            this.name = Name;
            this.name1 = Name1;
            this.type = Type;
            this.digitsCount = DigitsCount;
            this.defaultValue = DefaultValue;
            this.defaultValues = DefaultValues;
            this.autoSave = AutoSave;
            this.autoLoad = AutoLoad;
            this.saveCaption = SaveLinkCaptions;
            this.saveFlags = SaveFlags;
            // The CreateFormula getter turns an empty text into null, so an own empty formula is
            // stored as null by this copy.
            this.createFormula = CreateFormula;
            this.flags = Flags;
            this.calculated = Calculated;
            this.browsable = Browsable;
            this.savble = Saveble;
            this.description = Description;
            this.category = Category;
            this.calculateValue = CalculateValue;
            this.autoCalculate = AutoCalculate;
            this.formula = Formula;
            this.propChapterGuid = PropChapterGuid;
            this.readOnly = ReadOnly;            
            // Reading through the properties here, rather than copying the fields, is what fills
            // in values that are null and inherited.
            this.optimizationType = this.OptimizationType;
            this.scriptString= ScriptString;
            this.multiValue = this.MultiValue;
            this.registrType = RegistrType;
            // parentName must be cleared as well. Otherwise the Parent getter would look the
            // parent up again by name.
            parent = null;
            parentName = null;
        }

        

        /// <summary>
        /// These initial values only describe a template built from scratch. The readers set absent
        /// settings to null, and with no parent the getters then use their own fallbacks, which can
        /// differ. category starts as the general category text, yet a null category reads as null.
        /// savble, browsable, autoSave, calculateValue and saveFlags start true, yet null reads as
        /// false.
        /// </summary>
        string caption = "";
        string description = "";
        string category = "Общие";
        internal string name = "";
        internal string name1 = "";
        string formula = null;
        string createFormula = null;
        PropertyType? type = PropertyType.String;
        /// <summary>
        /// A new template therefore rounds Double input to 3 digits, so a parsed 1.23456 becomes
        /// 1.235. A template read from XML without a DigitsCount attribute and without a parent has
        /// null here. It reads 0 and leaves the same input unrounded.
        /// </summary>
        int? digitsCount = 3;
        string defaultValue = "";
        bool? calculated = false;
        bool? autoCalculate = false;
        bool? calculateValue = true;
        bool? savble = true;
        bool? browsable = true;
        bool? autoSave = true;
        bool? autoLoad = false;
        bool? readOnly = false;
        bool? saveCaption = false;
        bool? saveFlags = true;
        bool? multiValue = false;
        /// <summary>
        /// Cache of the resolved parent. It is filled by the Parent getter or by AssignParent and
        /// cleared only by DeleteParent.
        /// </summary>
        PropertyTemplate parent = null;
        internal string parentName = null;
        /// <summary>
        /// Null here means no list. The Permissions getter creates an empty one on demand, and its
        /// setter turns an empty list back into null.
        /// </summary>
        PropertyPermissionsList permissions = null;
        /// <summary>
        /// DBNull.Value marks "not computed yet". Null cannot serve as that marker because GetValue
        /// can legitimately return null.
        /// </summary>
        object defaultPropertyValue = DBNull.Value;
        /// <summary>
        /// Starts as an empty string, which the PropChapterGuid getter treats like null. A new
        /// template that is later given a parent therefore inherits the parent's ids.
        /// </summary>
        string propChapterGuid = string.Empty;
        /// <summary>
        /// Starts at 1 and is never inherited. XML without an Index attribute, and binary data
        /// older than format 13, leave this value as it is.
        /// </summary>
        int index = 1;


        /// <summary>
        /// Caches the captions built by GetDefaultValues. Nothing shown here resets it, so it is
        /// built once per instance.
        /// </summary>
        string defVal = null;

        /// <summary>
        /// Choice list text, one entry per line. GetDefaultValues returns it unless the template is
        /// a String template linked to a chapter and running on the client.
        /// </summary>
        string defaultValues = null;

        /// <summary>
        /// These three enum settings fall back to Normal, Dimension and Write when null with no
        /// parent, the same as their initial values. Clearing them changes what is read only when a
        /// parent exists.
        /// </summary>
        PropertyTemplateFlags? flags = PropertyTemplateFlags.Normal;
        RegistrType? registrType = RegistrType.Dimension;
        OptimizationType? optimizationType = OptimizationType.Write;

        /// <summary>
        /// Format version of the binary data being read. It is set through IRemotable.ReadVersion
        /// before Read runs, and it decides which trailing fields are present.
        /// </summary>
        byte readVersion = 0;

        /// <summary>
        /// Stored and serialized as a plain value. It takes no part in inheritance, and
        /// AssignParent leaves it alone.
        /// </summary>
        PropertyTemplateOverrides overrides = PropertyTemplateOverrides.None;

        /// <summary>
        /// Clone creates its copy through this constructor. The field initializers above are the
        /// only setup it does.
        /// </summary>
        public PropertyTemplate() { }

        /// <summary>
        /// Computed on first access and cached. Later changes to DefaultValue or Type do not
        /// refresh the cached value.
        /// </summary>
        public object DefaultPropertyValue
        {
            get
            {
                if (defaultPropertyValue != DBNull.Value)
                    return defaultPropertyValue;
                // useDefault is true here, so unparsable text still yields a typed zero: with Type
                // Integer and DefaultValue "", the cached value is 0. Link types give null, which
                // is also cached, since only DBNull.Value triggers a new computation.
                defaultPropertyValue = GetValue(DefaultValue, true);
                return defaultPropertyValue;
            }
        }

        /// <summary>
        /// На основе строки в формате шаблона вернуть объект свойства
        /// </summary>
        public object GetValue(string value, bool useDefault = false)
        {
            // A null input returns null before the type switch, so even useDefault does not turn
            // it into a zero. DefaultValue never returns null, so the cached default never takes
            // this path.
            if (value == null)
                return null;

            object o = null;

            // Type is read once per call and resolves through the parent chain. Enum may also read
            // PropertyChapter, and Double reads DigitsCount.
            switch (Type)
            {
                case PropertyType.String:
                    // String input is returned unchanged, an empty text included, with no check
                    // against the choice list.
                    o = value;
                    break;
                case PropertyType.Integer:
                    int ival;
                    // int.TryParse parses in the current culture. "12" gives 12, while "1.5" or
                    // "99999999999" fails and gives 0 with useDefault or null without it.
                    bool iResult = int.TryParse(value, out ival);
                    if (iResult)
                        return ival;
                    if (useDefault)
                        return 0;
                    return null;
                case PropertyType.Long:
                    long lval;
                    // The zero fallback is written as 0L so the boxed result stays a long,
                    // matching what GetTypeOfProperty reports for this type.
                    bool lResult = long.TryParse(value, out lval);
                    if (lResult)
                        return lval;
                    if (useDefault)
                        return 0L;
                    return null;
                // Enum values are stored as bytes. The input is tried as a number first, then as a
                // name looked up in the linked enum chapter. -1 from that lookup means no match.
                case PropertyType.Enum:
                    byte bval;
                    // Example: "3" gives (byte)3. "300" does not fit a byte, so it falls through
                    // to the name lookup below. A name that the chapter knows is converted from
                    // its number.
                    bool bResult = byte.TryParse(value, out bval);
                    if (bResult)
                        return bval;
                    EnumChapter ch = PropertyChapter as EnumChapter;
                    if (ch != null)
                    {
                        // Convert.ToByte throws OverflowException when the chapter maps the name
                        // to a number outside 0 to 255.
                        int iValue = ch.GetValue(value);
                        if (iValue != -1)
                            return Convert.ToByte(iValue);
                    }
                    if (useDefault)
                        return (byte)0;
                    return null;
                // Only "1" or the converter's true string give true. Any other text, including an
                // empty string, gives false rather than null.
                case PropertyType.Boolean:
                    // A new converter is created on each call. TrueString is that converter's own
                    // text for true.
                    CustomBooleanConverter ct = new CustomBooleanConverter();
                    if (value == "1" || value == ct.TrueString)
                        o = true;
                    else
                        o = false;
                    break;
                case PropertyType.Double:
                    double dval;
                    // Parsing goes through IxsafenDoubleConverter rather than double.TryParse, so
                    // the accepted number format is that converter's.
                    bool dResult = IxsafenDoubleConverter.TryParse(value, out dval);
                    // A parsed number is returned. When DigitsCount is above zero it is
                    // rounded to that many digits. For example, "2.71828" with DigitsCount 3 gives
                    // 2.718.
                    if (dResult)
                    {
                        // Math.Round accepts at most 15 digits, so a DigitsCount above 15 makes
                        // this call throw ArgumentOutOfRangeException.
                        if (DigitsCount > 0)
                            dval = Math.Round((double)dval, DigitsCount);
                        return dval;
                    }
                    if (useDefault)
                        return 0d;
                    return null;
                // Link types have no string form here. Without useDefault they fall through and
                // return null.
                case PropertyType.Link:
                case PropertyType.ProductLink:
                    if (useDefault)
                        return null;
                    break;
                // Date and time types are returned as parsed values only when useDefault is set.
                // Otherwise null is returned.
                case PropertyType.DateTime:
                case PropertyType.Date:
                    // The text itself is never parsed for date and time types. With useDefault the
                    // result is IxsafenDateTime.MinValue or TimeSpan.Zero, whatever the input
                    // says.
                    if (useDefault)
                        return IxsafenDateTime.MinValue;
                    break;
                case PropertyType.TimeSpan:
                    if (useDefault)
                        return TimeSpan.Zero;
                    break;
            }

            // Only String and Boolean reach this line with a value. Every other case has returned
            // already or leaves o null.
            return o;
        }

       

        /// <summary>
        /// Maps Type to the CLR type of a stored value. Link types are stored as Guid but shown as
        /// Row when visibleType is set. Types not listed give null.
        /// </summary>
        public System.Type GetTypeOfProperty(bool visibleType)
        {
            // Enum is not listed, so for an Enum template this returns null, even though GetValue
            // yields a byte for it.
            switch (Type)
            {
                case PropertyType.String:
                    return typeof(string);
                case PropertyType.Integer:
                    return typeof(int);
                case PropertyType.Long:
                    return typeof(long);
                case PropertyType.Boolean:
                    return typeof(bool);
                case PropertyType.Double:
                    return typeof(double);
                case PropertyType.Link:
                case PropertyType.ProductLink:
                    // With visibleType the row type is returned. Otherwise the stored key type
                    // Guid is returned.
                    if (visibleType)
                        return typeof(Database.Row);
                    return typeof(Guid);
                case PropertyType.DateTime:
                case PropertyType.Date:
                    return typeof(System.DateTime);
                case PropertyType.TimeSpan:
                    return typeof(System.TimeSpan);
            }
            return null;
        }

        #region Построители

        /// <summary>
        /// Inherits everything from the given parent, with any preset overrides cleared.
        /// </summary>
        public PropertyTemplate(PropertyTemplate parent)
        {
            // Field initializers run first. The settings AssignParent does not clear, such as
            // autoSave true and flags Normal, therefore stay as own values of the new template. A
            // null parent goes to DeleteParent, which fixes the initial values as own values.
            AssignParent(parent, true);
        }

        public PropertyTemplate(string name, string caption)
        {
            // The fields are assigned directly, bypassing the setters. With no parent, the setters
            // would store the same values anyway.
            this.name = name;
            this.caption = caption;
        }

        #endregion

        #region Свойства для не сериализуемых объектов

        [Browsable(false)]
        public BaseChapter Chapter
        {
            get { return chapter; }
            // Changing the owner clears neither the cached parent nor the cached chapter list, so
            // both keep the values found through the previous owner.
            set
            {
                chapter = value;
            }
        }

        [Browsable(false)]
        public LinkTemplate LinkTemplate
        {
            get { return lt; }
            set
            {
                lt = value;
            }
        }

        [Browsable(false)]
        public BaseChapter PropertyChapter
        {
            get
            {
                // Only the first chapter of the list is returned. Reading it can trigger the id
                // parsing done by PropertyChapters.
                if (PropertyChapters != null && PropertyChapters.Count > 0)
                    return PropertyChapters[0];
                return null;
            }
            set
            {                
                BaseChapterList chapterList = new BaseChapterList();
                // A null value still produces an empty list. That sets PropChapterGuid to an empty
                // string, and because the list is non-null, PropertyChapters does not parse the
                // ids again.
                if (value != null)
                    chapterList.Add(value);
                PropertyChapters = chapterList;
            }
        }

        /// <summary>
        /// Resolves the owning chapter's Part first, then the link's parent chapter's Part. The
        /// explicitly set part is only used when the template has neither owner.
        /// </summary>
        public Part Part
        {
            get
            {
                // LinkTemplate.ParentChapter is read without a null check, so a link owner needs a
                // parent chapter for this getter to work.
                if (Chapter != null)
                    return Chapter.Part;
                else if (LinkTemplate != null)
                    return LinkTemplate.ParentChapter.Part;
                return part;
            }
            set { part = value; }
        }

        #endregion

        #region Свойства для табличных частей

        [Browsable(true)]
        [DisplayName("Разделы")]
        [Description("Разделы для свойства, используется для объектов типа ссылка")]
        [Category("Тип данных")]
        [TypeConverter(typeof(Calculation.Database.Service.ChapterConverter))]
        [Editor("Calculation.Controls.Converters.ChapterEditor, Controls, Version=4.12.0.0, Culture=neutral, PublicKeyToken=null", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        public BaseChapterList PropertyChapters
        {
            get
            {
                // With no Part the list stays null and is returned as null. The next read tries
                // again once an owner with a Part is set.
                if (propChapters == null)
                {
                    if (Part != null)
                    {
                        propChapters = new BaseChapterList();
                        // The stored form is a list of chapter ids separated by semicolons. Outer
                        // semicolons are trimmed and empty entries skipped. For example, ";a;b;"
                        // gives the entries a and b. A malformed id makes new Guid throw.
                        string[] guids = PropChapterGuid.Trim((new char[] { ';' })).Split((new char[] { ';' }));
                        foreach (string g in guids)
                        {
                            if (g != string.Empty)
                            {

                                // If new Guid throws, propChapters has already been assigned. The
                                // chapters added before the bad entry stay cached, and later reads
                                // return that partial list.
                                Guid gu = new Guid(g);
                                BaseChapter c = Part.FindChapter(gu);

                                // Ids whose chapter cannot be found in the Part are silently left
                                // out.
                                if (c != null)
                                    propChapters.Add(c);
                            }
                        }
                    }
                }
                if (propChapters != null)
                {
                    // This is diagnostic only. It logs when the list contains a null chapter, and
                    // it does not change the result.
                    if (LogManager.Instance.TraceMode)
                    {
                        foreach (BaseChapter c in propChapters)
                        {
                            if (c == null)
                            {
                                LogManager.AddTrace("propChapters " + propChapters.Count);
                                LogManager.AddTrace("PropChapterGuid " + PropChapterGuid);

                            }
                        }
                    }
                    
                }
                return propChapters;
            }
            // Keeps PropChapterGuid in step with the list, each id followed by ';'. For example,
            // two chapters give "id1;id2;". Setting null clears the ids.
            set 
            {
                // The list instance passed in is stored as it is. Chapters added to it later
                // change PropertyChapters but not PropChapterGuid.
                propChapters = value;               
                if (propChapters != null)
                {
                    string s = "";
                    foreach (BaseChapter c in propChapters)
                    {
                        // Each id is the chapter's ProductId, written as the text the getter later
                        // parses back into a Guid for Part.FindChapter.
                        s += c.ProductId + ";";
                    }
                    PropChapterGuid = s;

                    // With exactly one chapter, an empty Name and Caption are filled from it.
                    // Values already set are kept.
                    if (propChapters.Count == 1)
                    {
                        if (string.IsNullOrWhiteSpace(Name))
                        {
                            // Name and Caption go through their setters. If a parent's values
                            // match, the fields stay null and keep inheriting.
                            Name = propChapters[0].Type;
                        }
                        if (string.IsNullOrWhiteSpace(Caption))
                        {
                            Caption = propChapters[0].Caption;
                        }
                    }
                }
                else
                    PropChapterGuid = string.Empty;
            }
        }

        /// <summary>
        /// An empty string counts as "not set" here, so an empty own value still inherits from the
        /// parent. This differs from the other text settings, where only null inherits.
        /// </summary>
        public string PropChapterGuid
        {
            get
            {
                // Example with parent ids "a;": an own value "b;" returns "b;", and an own value
                // of null or "" returns "a;". With no parent, a null field reads as "".
                if (Parent == null || !string.IsNullOrEmpty(propChapterGuid))
                {
                    if (propChapterGuid != null)
                        return propChapterGuid;
                    return string.Empty;
                }
                else
                    return Parent.PropChapterGuid;
            }
            set
            {
                // Setting the parent's exact text stores null. Setting "" while the parent has ids
                // stores "", and the getter still answers that with the parent's ids.
                if (Parent == null || Parent.PropChapterGuid != value)
                    propChapterGuid = value;
                else
                    propChapterGuid = null;
            }
        }

        public Guid? OPropChapterGuid1
        {
            // Always null. It has no backing field.
            get { return null; }             
        }

        #endregion

        #region Общие свойства

        /// <summary>
        /// Caption, like the other string settings, inherits only when its field is null. An empty
        /// string set on a child is kept as an override.
        /// </summary>
        [Browsable(true)]
        [DisplayName("Заголовок")]
        [Description("Заголовок свойства")]
        [Category("Общие")]
        public string Caption
        {
            get
            {
                // Example with parent caption "Price": an own null returns "Price" and an own ""
                // returns "". With no parent, a null caption returns null rather than an empty
                // text.
                if (Parent == null || caption != null)
                    return caption;
                else
                    return Parent.Caption;
            }
            set
            {
                // Setting the parent's current caption stores null, so if the parent's caption
                // later becomes "Cost", this template shows "Cost" too. Any other text is kept,
                // even after the parent changes to match it.
                if (Parent == null || Parent.Caption != value)
                    caption = value;
                else
                    caption = null;
            }
        }

        [Browsable(true)]
        [DisplayName("Категория")]
        [Description("Категория в которую помещено свойство")]
        [Category("Общие")]
        public string Category
        {
            get
            {
                // A null category with no parent returns null, not the general category text the
                // field starts with.
                if (Parent == null || category != null)
                    return category;
                else
                    return Parent.Category;
            }
            set
            {
                if (Parent == null || Parent.Category != value)
                    category = value;
                else
                    category = null;
            }
        }


        /// <summary>
        /// The bool settings all follow one shape. Null inherits from the parent, and with no
        /// parent a null field reads as false.
        /// </summary>
        [Browsable(true)]
        [DisplayName("Сохранять заголовки")]
        [Description("Требуется ли сохранять заголовки свойств")]
        [Category("Общие")]
        [TypeConverter(typeof(CustomBooleanConverter))]
        public bool SaveLinkCaptions
        {
            get
            {
                if (Parent == null || saveCaption != null)
                {
                    if (saveCaption.HasValue)
                        return saveCaption.Value;
                    return false;
                }
                else
                    return Parent.SaveLinkCaptions;
            }
            set
            {
                // The comparison uses the parent's resolved value. If the parent reads true,
                // setting true stores null and setting false stores false. With no parent, the
                // value is stored even when it equals the fallback.
                if (Parent == null || Parent.SaveLinkCaptions != value)
                    saveCaption = value;
                else
                    saveCaption = null;
            }
        }

        [Browsable(true)]
        [DisplayName("Сохранять флаги")]
        [Description("Требуется ли флаги для свойства")]
        [Category("Общие")]
        [TypeConverter(typeof(CustomBooleanConverter))]
        public bool SaveFlags
        {
            get
            {
                if (Parent == null || saveFlags != null)
                {
                    if (saveFlags.HasValue)
                        return saveFlags.Value;
                    return false;
                }
                else
                    return Parent.SaveFlags;
            }
            set
            {
                if (Parent == null || Parent.SaveFlags != value)
                    saveFlags = value;
                else
                    saveFlags = null;
            }
        }

        [Browsable(true)]
        [DisplayName("Сохраняемый")]
        [Description("Сохраняется ли значение в базе")]
        [Category("Общие")]
        [TypeConverter(typeof(CustomBooleanConverter))]
        public bool Saveble
        {
            get
            {
                // The XML and binary readers both use the spelling Saveble for this setting. The
                // attribute and key name must stay as they are for existing data to load.
                if (Parent == null || savble != null)
                {
                    if (savble.HasValue)
                        return savble.Value;
                    return false;
                }
                else
                    return Parent.Saveble;
            }
            set
            {
                if (Parent == null || Parent.Saveble != value)
                    savble = value;
                else
                    savble = null;
            }
        }

        [Browsable(true)]
        [DisplayName("Видимый")]
        [Description("Является ли свойство видимым")]
        [Category("Общие")]
        [TypeConverter(typeof(CustomBooleanConverter))]
        public bool Browsable
        {
            get
            {
                // Written as bool.ToString(), that is "True" or "False", which bool.Parse in
                // ReadAttributes accepts back.
                if (Parent == null || browsable != null)
                {
                    if (browsable.HasValue)
                        return browsable.Value;
                    return false;
                }
                else
                    return Parent.Browsable;
            }
            set
            {
                if (Parent == null || Parent.Browsable != value)
                    browsable = value;
                else
                    browsable = null;
            }
        }

        /// <summary>
        /// Автоматически сохранять свойство ссылку
        /// </summary>
        [Browsable(true)]
        [DisplayName("Автосохранение")]
        [Description("Автоматически сохранять свойство ссылку")]
        [Category("Общие")]
        [TypeConverter(typeof(CustomBooleanConverter))]
        public bool AutoSave
        {
            get
            {
                // AssignParent with reset leaves autoSave as it is. A template built with the
                // parent constructor therefore keeps its initial true as an own value and does not
                // follow the parent's AutoSave.
                if (Parent == null || autoSave != null)
                {
                    if (autoSave.HasValue)
                        return autoSave.Value;
                    return false;
                }
                else
                    return Parent.AutoSave;
            }
            set
            {
                if (Parent == null || Parent.AutoSave != value)
                    autoSave = value;
                else
                    autoSave = null;
            }
        }

        /// <summary>
        /// Автоматически загружать свойство ссылку
        /// </summary>
        [Browsable(true)]
        [DisplayName("Автозагрузка")]
        [Description("Автоматически загружать свойство ссылку")]
        [Category("Общие")]
        [TypeConverter(typeof(CustomBooleanConverter))]
        public bool AutoLoad
        {
            get
            {
                // Read from binary data only when its format is above 2. Older data leaves the
                // value that was set before Read ran.
                if (Parent == null || autoLoad != null)
                {
                    if (autoLoad.HasValue)
                        return autoLoad.Value;
                    return false;
                }
                else
                    return Parent.AutoLoad;
            }
            set
            {
                if (Parent == null || Parent.AutoLoad != value)
                    autoLoad = value;
                else
                    autoLoad = null;
            }
        }

        [Browsable(true)]
        [DisplayName("Только чтение")]
        [Description("Только для чтения")]
        [Category("Общие")]
        [TypeConverter(typeof(CustomBooleanConverter))]
        public bool ReadOnly
        {
            get
            {
                if (Parent == null || readOnly != null)
                {
                    if (readOnly.HasValue)
                        return readOnly.Value;
                    return false;
                }
                else
                    return Parent.ReadOnly;
            }
            set
            {
                if (Parent == null || Parent.ReadOnly != value)
                    readOnly = value;
                else
                    readOnly = null;
            }
        }

        [Browsable(true)]
        [DisplayName("Описание")]
        [Description("Описание свойства")]
        [Category("Общие")]
        public string Description
        {
            get
            {
                // As with Caption, an own empty description overrides a parent's text. Only null
                // inherits.
                if (Parent == null || description != null)
                    return description;
                else
                    return Parent.Description;
            }
            set
            {
                if (Parent == null || Parent.Description != value)
                    description = value;
                else
                    description = null;
            }
        }

        /// <summary>
        /// Index is not inherited and is never cleared by AssignParent. It is written and read as a
        /// plain value.
        /// </summary>
        public int Index
        {
            get { return index; }
            set { index = value; }
        }

        #endregion

        #region Имена

        [Browsable(true)]
        [DisplayName("Имя")]
        [Description("Имя свойства")]
        [Category("Общие")]
        public string Name
        {
            get
            {
                // The PropertyChapters setter fills an empty Name from a single chapter's Type.
                // ToString and FullName show this value.
                if (Parent == null || name != null)
                    return name;
                else
                    return Parent.Name;
            }
            set
            {
                if (Parent == null || Parent.Name != value)
                    name = value;
                else
                    name = null;
            }
        }

        [Browsable(true)]
        [DisplayName("Имя дополнительное")]
        [Description("Имя свойства дополнительное")]
        [Category("Общие")]
        public string Name1
        {
            get
            {
                // In binary data this field comes only with formats above 11. It is written near
                // the end of the stream, after Overrides.
                if (Parent == null || name1 != null)
                    return name1;
                else
                    return Parent.Name1;
            }
            set
            {
                if (Parent == null || Parent.Name1 != value)
                    name1 = value;
                else
                    name1 = null;
            }
        }

        #endregion

        #region Свойства расчетов

        /// <summary>
        /// Свойство является вычисляемым или заполняется пользователем.
        /// Задание значений в столбце таблицы
        /// </summary>
        [Browsable(true)]
        [DisplayName("Вычисляемый")]
        [Description("Свойство является вычисляемым или задается пользователем")]
        [Category("Расчеты")]
        [TypeConverter(typeof(CustomBooleanConverter))]
        public bool Calculated
        {
            get
            {
                if (Parent == null || calculated != null)
                {
                    if (calculated.HasValue)
                        return calculated.Value;
                    return false;
                }
                else
                    return Parent.Calculated;
            }
            set
            {
                if (Parent == null || Parent.Calculated != value)
                    calculated = value;
                else
                    calculated = null;
            }
        }

        /// <summary>
        /// Требуется ли пересчитывать объект-ссылку
        /// </summary>
        [Browsable(true)]
        [DisplayName("Вычислять значение")]
        [Description("Требуется ли пересчитывать объект свойства - ссылки")]
        [Category("Расчеты")]
        [TypeConverter(typeof(CustomBooleanConverter))]
        public bool CalculateValue
        {
            get
            {
                // In the flagged binary layout this setting is read only from format 6 on. Earlier
                // formats leave the field unchanged.
                if (Parent == null || calculateValue != null)
                {
                    if (calculateValue.HasValue)
                        return calculateValue.Value;
                    return false;
                }
                else
                    return Parent.CalculateValue;
            }
            set
            {
                if (Parent == null || Parent.CalculateValue != value)
                    calculateValue = value;
                else
                    calculateValue = null;
            }
        }

        [Browsable(true)]
        [DisplayName("Автовычисляемый")]
        [Description("Значение свойства вычисляется автоматически")]
        [Category("Расчеты")]
        [TypeConverter(typeof(CustomBooleanConverter))]
        public bool AutoCalculate
        {
            get
            {
                if (Parent == null || autoCalculate != null)
                {
                    if (autoCalculate.HasValue)
                        return autoCalculate.Value;
                    return false;
                }
                else
                    return Parent.AutoCalculate;
            }
            set
            {
                if (Parent == null || Parent.AutoCalculate != value)
                    autoCalculate = value;
                else
                    autoCalculate = null;
            }
        }

        public object GetDefaultValue()
        {
            // Unlike DefaultPropertyValue, this is not cached and passes useDefault false. An
            // Integer template with DefaultValue "" gives null here but 0 there.
            return GetValue(DefaultValue, false);
        }

        [Browsable(true)]
        [DisplayName("Значение по умолчанию")]
        [Description("Значение по умолчанию")]
        [Category("Тип данных")]
        [TypeConverter(typeof(Calculation.Database.Service.DefaultValuesConverter))]
        public string DefaultValue
        {
            // Never returns null: an unset value without a parent reads as "".
            get
            {
                // Example with parent "5": an own null gives "5" and an own "" gives "". An own
                // value always wins, even when empty.
                if (Parent == null || defaultValue != null)
                {
                    if (defaultValue == null)
                        return "";
                    return defaultValue;
                }
                else
                    return Parent.DefaultValue;
            }
            set
            {
                if (Parent == null || Parent.DefaultValue != value)
                    defaultValue = value;
                else
                    defaultValue = null;
            }
        }

        /// <summary>
        /// For string properties that link to a chapter, this builds the choice list from that
        /// chapter's row captions, one per line. It does so only on the client. It stops after 101
        /// rows (indices 0 to 100). In all other cases it returns the DefaultValues setting.
        /// </summary>
        public string GetDefaultValues()
        {
            // All three conditions must hold: a linked chapter, a process that is not the server,
            // and Type String. Reading PropertyChapter here may parse the stored ids on first use.
            if (this.PropertyChapter != null && !DataSchema.Instance.Server && this.Type == PropertyType.String)
            {
              
                    if (defVal == null)
                    {
                        // Rows are fetched only on the first call. The built text is reused after
                        // that.
                        ObjectBaseList rows = this.PropertyChapter.GetRows();
                        defVal = "";
                        if (rows != null)
                        {
                            // With 150 rows, indices 0 to 100 are used, giving 101 captions joined
                            // by 100 line breaks.
                            for (int i = 0; i < rows.Count; i++)
                            {
                                if (i > 100)
                                {
                                    break;
                                }
                                // Captions are joined with Environment.NewLine, which is the
                                // separator GetDefaultValuesList splits on.
                                if (i != 0)
                                    defVal += Environment.NewLine;
                                defVal += rows[i].Caption;
                            }
                        }
                    }
                    
                    // When GetRows returns null, defVal is left as "" and that empty text is
                    // cached, so a later call does not fetch rows again.
                    return defVal;
            }
            else

            return DefaultValues;
        }

        /// <summary>
        /// Splits the choice list by line and parses each entry with GetValue. Unparsable entries
        /// become null, except booleans, which become false.
        /// </summary>
        public object[] GetDefaultValuesList()
        {
            string sval = GetDefaultValues();
            // A null choice list gives an empty array. An empty text is not null, so it splits
            // into one empty entry and the array has length 1.
            if (sval == null)
                return new object[0];
            string[] strList = sval.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
            object[] oo = new object[strList.Length];
            for(int i = 0; i < strList.Length; i++)
            {
                // useDefault is false. For an Integer template the entry "abc" becomes null, while
                // for a String template it stays "abc".
                oo[i] = GetValue(strList[i]);
            }
            return oo;
        }

        /// <summary>
        /// Returns the position of the first entry equal to value, or -1 when there is none.
        /// </summary>
        public int GetDefaultValueIndex(object value)
        {
            object[] oo = GetDefaultValuesList();
            for (int i = 0; i < oo.Length ; i++)
            {
                // object.Equals compares the boxed values together with their types. For a Long
                // template the int 5 is not found, while 5L is.
                if (object.Equals(oo[i], value))
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Значения по умолчанию для редакторов с выпадающими списками
        /// </summary>
        [Browsable(true)]
        [DisplayName("Значения по умолчанию")]
        [Description("Значения по умолчанию в выпадающем меню")]
        [Category("Общие")]
        [TypeConverter(typeof(Calculation.Database.Service.DefValuesConverter))]
        [Editor("Calculation.Controls.Converters.DefValuesEditor, Controls, Version=4.12.0.0, Culture=neutral, PublicKeyToken=null", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        public string DefaultValues
        {
            get
            {
                // WriteAttributes and Write take this setting from the field rather than from this
                // getter, so only an own list is saved.
                if (Parent == null || defaultValues != null)
                    return defaultValues;
                else
                    return Parent.DefaultValues;
            }
            set
            {
                if (Parent == null || Parent.DefaultValues != value)
                    defaultValues = value;
                else
                    defaultValues = null;
            }
        }

        [Browsable(true)]
        [DisplayName("Тип данных")]
        [Description("Тип отображаемых данных")]
        [Category("Тип данных")]
        public PropertyType Type
        {
            // With no own value and no parent this falls back to String, matching the field's
            // initial value.
            get
            {
                // Numbers read from XML or binary data are cast to PropertyType as they are. A
                // number with no named member is kept and falls to the default paths of GetValue
                // and GetTypeOfProperty.
                if (Parent == null || type != null)
                    if(type != null)
                        return (PropertyType)type;
                    else
                        return PropertyType.String;
                else
                    return Parent.Type;
            }
            set
            {
                if (Parent == null || Parent.Type != value)
                    type = value;
                else
                    type = null;
            }
        }

        [Browsable(true)]
        [DisplayName("Флаги")]
        [Description("Флаги свойства")]
        [Category("Тип данных")]
        public PropertyTemplateFlags Flags
        {
            get
            {
                // Written and read as an int. With no own value and no parent it reads Normal.
                if (Parent == null || flags != null)
                    if (flags != null)
                        return (PropertyTemplateFlags)flags;
                    else
                        return PropertyTemplateFlags.Normal;
                else
                    return Parent.Flags;
            }
            set
            {
                if (Parent == null || Parent.Flags != value)
                    flags = value;
                else
                    flags = null;
            }
        }

        [Browsable(true)]
        [DisplayName("Оптимизация регистра")]
        [Description("Оптимизация регистра")]
        [Category("Тип данных")]
        public RegistrType RegistrType
        {
            get
            {
                if (Parent == null || registrType != null)
                    if (registrType != null)
                        return (RegistrType)registrType;
                    else
                        return RegistrType.Dimension;
                else
                    return Parent.RegistrType;
            }
            set
            {
                if (Parent == null || Parent.RegistrType != value)
                    registrType = value;
                else
                    registrType = null;
            }
        }

        [Browsable(true)]
        [DisplayName("Оптимизация свойства")]
        [Description("Оптимизация свойства")]
        [Category("Тип данных")]
        public OptimizationType OptimizationType
        {
            get
            {
                if (Parent == null || optimizationType != null)
                    if (optimizationType != null)
                        return (OptimizationType)optimizationType;
                    else
                        return OptimizationType.Write;
                else
                    return Parent.OptimizationType;
            }
            set
            {
                if (Parent == null || Parent.OptimizationType != value)
                    optimizationType = value;
                else
                    optimizationType = null;
            }
        }

        [Browsable(true)]
        [DisplayName("Знаки после запятой")]
        [Description("Количество отображаемых знаков после запятой(для дробных чисел)")]
        [Category("Тип данных")]
        public int DigitsCount
        {
            // An unset value without a parent reads as 0, which makes GetValue leave Double
            // input unrounded.
            get
            {
                if (Parent == null || digitsCount != null)
                    if (digitsCount != null)
                        return digitsCount.Value;
                    else
                        return 0;
                else
                    return Parent.DigitsCount;
            }
            set
            {
                // The comparison uses the parent's resolved count. A parent reading 0 and a child
                // set to 0 leaves digitsCount null.
                if (Parent == null || Parent.DigitsCount != value)
                    digitsCount = value;
                else
                    digitsCount = null;
            }
        }

        [Browsable(true)]
        [DisplayName("Многозначное свойство")]
        [Description("Свойство может содержать множество значений")]
        [Category("Тип данных")]
        public bool MultiValue
        {
            get
            {
                // Binary data carries this setting only from format 7 on. Older data leaves the
                // field as it was before Read.
                if (Parent == null || multiValue != null)
                    if (multiValue != null)
                        return (bool)multiValue;
                    else
                        return false;
                else
                    return Parent.MultiValue;
            }
            set
            {
                if (Parent == null || Parent.MultiValue != value)
                    multiValue = value;
                else
                    multiValue = null;
            }
        }        

        #endregion

        #region Формула

        [XmlIgnore]
        [Browsable(false)]
        public ScriptDotNet.Script Script
        {
            // Compiles lazily. On failure a message is printed and script stays null, so
            // compilation is tried again on every access.
            get
            {
                // An empty or null ScriptString gives a null script without any compile attempt.
                // ScriptString resolves through the parent, so a child can compile the parent's
                // text.
                if (script == null && ScriptString != null && ScriptString != string.Empty)
                {
                    try
                    {
                        // Any exception from Compile is caught and reported through
                        // Database.API.PrintOutput with the script text, and the getter returns
                        // null.
                        this.script = ScriptDotNet.Script.Compile(ScriptString);
                    }
                    catch
                    {
                        Database.API.PrintOutput(" Не удалось откомпилировать скрипт " + ScriptString);
                    }
                }
                return script;
            }
        }

        [Browsable(true)]
        [DisplayName("Формула")]
        [Description("Формула для расчета значения свойства")]
        [Category("Расчеты")]
        [TypeConverter(typeof(Calculation.Database.Service.ScriptConverter))]
        [Editor("Calculation.Controls.Converters.ScriptEditor, Controls, Version=4.12.0.0, Culture=neutral, PublicKeyToken=null", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        public string ScriptString
        {
            get
            {
                // AssignParent with reset clears the own text so that the parent's script text is
                // used. The cached compiled script is not cleared there.
                if (Parent == null || scriptString != null)
                    return scriptString;
                else
                    return Parent.ScriptString;
            }
            set
            {
                if (Parent == null || Parent.ScriptString != value)
                    scriptString = value;
                else
                    scriptString = null;
            }
        }

        [Browsable(true)]
        [DisplayName("Внешняя формула")]
        [Description("Внешняя формула для расчета значения свойства")]
        [Category("Расчеты")]
        [Editor("Calculation.Controls.Converters.FormulaEditor, Controls, Version=4.12.0.0, Culture=neutral, PublicKeyToken=null", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        public string Formula
        {
            get
            {
                // Unlike CreateFormula, an empty own formula is returned as "" rather than null.
                if (Parent == null || formula != null)
                    return formula;
                else
                    return Parent.Formula;
            }
            set
            {
                if (Parent == null || Parent.Formula != value)
                    formula = value;
                else
                    formula = null;
            }
        }

        [Browsable(true)]
        [DisplayName("Внешняя формула создания")]
        [Description("Внешняя формула для создания свойства из Таблицы или Элемента свойства объекта")]
        [Category("Расчеты")]
        [Editor("Calculation.Controls.Converters.FormulaEditor, Controls, Version=4.12.0.0, Culture=neutral, PublicKeyToken=null", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        public string CreateFormula
        {
            get
            {
                string str = null;
                // Example with parent "make()": an own "" makes str "", which then becomes null,
                // so an own empty text switches the parent's formula off. An own null returns
                // "make()" instead.
                if (Parent == null || createFormula != null)
                    str= createFormula;
                else
                    str= Parent.CreateFormula;
                // An empty formula is reported as null, so callers only need to check for null.
                if (str == string.Empty)
                    str = null;
                return str;
            }
            set
            {
                // The comparison uses the parent's mapped value. If the parent's own text is "",
                // setting "" compares "" with null and stores "".
                if (Parent == null || Parent.CreateFormula != value)
                    createFormula = value;
                else
                    createFormula = null;
            }
        }
        

        /// <summary>
        /// Looks up the chapter script assigned to this property. If the name is known but the
        /// script is missing, it throws, unless ScriptManager.Lock is set or a debugger is
        /// attached. In those cases it returns null.
        /// </summary>
        [Browsable(false)]
        public global::Interfaces.IScript2 PropertyScript
        {
            get
            {
                global::Interfaces.IScript2 o = null;                
                // Chapter is dereferenced without a check, so these script getters need a template
                // that has a Chapter.
                string scName = Chapter.Connector.ConnectorData.ScriptManager.GetScriptName(this);
                // An empty or null name means no script is assigned, and null is returned without
                // looking anything up.
                if (scName != null && scName != string.Empty)
                {
                    o = Chapter.Connector.ConnectorData.ScriptManager.GetScriptByName(scName) as global::Interfaces.IScript2;                    
                    // When ScriptManager.Lock is set, a missing script simply gives null.
                    if (o == null && !ScriptManager.Lock)
                    {
                        if (!System.Diagnostics.Debugger.IsAttached)
                        {
                            throw new Exception("Не удалось получить скрипт " + scName + "у раздела "+ Chapter.Type);
                        }
                        return null;
                    }
                }
                return o;
            }
        }

        /// <summary>
        /// Same as PropertyScript, but it calls GetScriptByName with false as the second argument.
        /// </summary>
        [Browsable(false)]
        public global::Interfaces.IScript2 PropertyBaseScript
        {
            get
            {
                global::Interfaces.IScript2 o = null;
                string scName = Chapter.Connector.ConnectorData.ScriptManager.GetScriptName(this);
                if (scName != null && scName != string.Empty)
                {
                    o = Chapter.Connector.ConnectorData.ScriptManager.GetScriptByName(scName, false) as global::Interfaces.IScript2;
                    if (o == null && !ScriptManager.Lock)
                    {
                        if (!System.Diagnostics.Debugger.IsAttached)
                        {
                            throw new Exception("Не удалось получить скрипт " + scName + "у раздела " + Chapter.Type);
                        }
                        return null;
                    }
                }
                return o;
            }
        }

        /// <summary>
        /// Looks up the script by form name instead of script name. Unlike the two above, it throws
        /// whether or not a debugger is attached.
        /// </summary>
        [Browsable(false)]
        public global::Interfaces.IScript2 PropertyScript1
        {
            get
            {
                global::Interfaces.IScript2 o = null;                
                string scName = Chapter.Connector.ConnectorData.ScriptManager.GetFormName(this);
                // Only null is checked here, so an empty form name is still passed to
                // GetScriptByName.
                if (scName != null)
                {
                    o = Chapter.Connector.ConnectorData.ScriptManager.GetScriptByName(scName) as global::Interfaces.IScript2;
                    if (o == null && !ScriptManager.Lock)
                        throw new Exception("Не удалось получить скрипт " + scName);
                }
                return o;
            }
        }

        [Browsable(false)]
        public global::Interfaces.IScript2 PropertyBaseScript1
        {
            get
            {
                global::Interfaces.IScript2 o = null;
                string scName = Chapter.Connector.ConnectorData.ScriptManager.GetFormName(this);
                if (scName != null)
                {
                    o = Chapter.Connector.ConnectorData.ScriptManager.GetScriptByName(scName, false) as global::Interfaces.IScript2;
                    if (o == null && !ScriptManager.Lock)
                        throw new Exception("Не удалось получить скрипт " + scName);
                }
                return o;
            }
        }

        /// <summary>
        /// Calls a named method from the property's scripts. The order is: the property script;
        /// then the base script when the script's form name ends in the script-code suffix; then,
        /// on Windows platforms only, the form script. When nothing is found it throws unless
        /// ScriptManager.Lock is set. An empty name returns null without any lookup.
        /// </summary>
        public object ExecuteScriptMethod(string name, params object[] parameters)
        {
            if (name == null || name == string.Empty)
            {
                return null;
            }

            // Property calculation is refused in the system session.
            if (Chapter.Connector.IsSystem)
                throw new Exception("Запрещен расчет свойств в системной сессии");

            // PropertyScript can throw on its own when a named script is missing. This check sees
            // null when no script name is assigned, when a debugger is attached, or when
            // ScriptManager.Lock is set.
            global::Interfaces.IScript2 s = PropertyScript;

            if (s == null && !ScriptManager.Lock)
            {
                if (!System.Diagnostics.Debugger.IsAttached)
                {
                    throw new Exception(string.Format("Скрипт {0} у раздела {1} не найден. Метод {2} вызвать не удалось",
                        Chapter.Connector.ConnectorData.ScriptManager.GetScriptName(this),
                        Chapter.Type,
                        name));
                }
                return null;
            }
            else if (s != null && s.HasMethod(name))
            {
                // A method found in the property script wins, and later sources are not consulted.
                return s.ExecuteMethod(name, parameters);
            }
            else
            {
                // The base script is tried only when the first script's data form name ends with a
                // dot followed by ApplicationOptions.ScriptCode. For example, if the form name
                // ends that way and the property script lacks the method, PropertyBaseScript is
                // searched next.
                if (s != null && (s as global::Interfaces.IScript).DataFormName.EndsWith("."+ApplicationOptions.ScriptCode))
                {
                    s = PropertyBaseScript;
                    if (s != null && s.HasMethod(name))
                    {
                        return s.ExecuteMethod(name, parameters);
                    }
                }
                // On platforms without the Win flag, the form script step is skipped and the call
                // goes straight to the final error.
                if (ApplicationOptions.Platform.HasFlag(Platform.Win))
                {
                    s = PropertyScript1;
                    if (s == null && !ScriptManager.Lock)
                        throw new Exception(
                            string.Format("Скрипт {0} у раздела {1} не найден",
                            Chapter.Connector.ConnectorData.ScriptManager.GetFormName(this),
                        Chapter.Type));

                    // Here the form script method is called without a HasMethod check, unlike the
                    // steps before.
                    if (s != null)
                        return s.ExecuteMethod(name, parameters);
                }
                // Reached when no source ran the method. It throws unless ScriptManager.Lock is
                // set, in which case null is returned.
                if (!ScriptManager.Lock)
                    throw new Exception(
                        string.Format("Метод {0} у раздела {1} не найден. Метод {2} вызвать не удалось",
                        name,
                        Chapter.Type,
                            name
                            ));
                return null;
            }
        }

        #endregion

        #region Преобразования

        
        /// <summary>
        /// Shown as "Caption - Name" when either of them is non-empty.
        /// </summary>
        public override string ToString()
        {
            // Caption and Name are joined as they are. A null caption with Name "cost" gives " -
            // cost", and caption "Price" with an empty name gives "Price - ".
            if (Caption != null && Caption != "" || (Name != null && Name != ""))
                return Caption + " - " + Name;
            else
                return "Новое свойство";
        }

        [Browsable(false)]
        public string FullName
        {
            get
            {
                // The owner parts are appended right after ToString's text, link first and then
                // chapter, so a template with both owners lists both.
                string fullname = this.ToString();
                if (LinkTemplate != null)
                    fullname += string.Format("Раздел {0}({1}).{2}({3})", LinkTemplate.ParentChapter.Type,
                        LinkTemplate.ParentChapter.Caption, LinkTemplate.ChildChapter.Type, LinkTemplate.ChildChapter.Caption);
                if (Chapter != null)
                    fullname += string.Format("Раздел {0}({1})", Chapter.Type,
                        Chapter.Caption);
                return fullname;
            }
        }

        public void ReadXml(XmlReader reader)
        {
            // Attributes are read first, while the reader is still on the template's start
            // element. ReadElements then moves into and past its children.
            ReadAttributes(reader);
            ReadElements(reader);
        }

        public void WriteXml(XmlWriter writer)
        {
            // The same order holds for writing: attributes must be written before any child
            // element of the current element.
            WriteAttributes(writer);
            WriteElements(writer);
        }

        /// <summary>
        /// Reads each XML attribute. A missing attribute sets the field to null, meaning "inherit".
        /// Values go through the setters, so each one is compared with the current Parent if a
        /// parent is already known. ParentName is read after the other settings.
        /// </summary>
        public void ReadAttributes(XmlReader reader)
        {
            // Each setter compares with Parent. That works here only if ParentName was set and an
            // owner with a config was attached before ReadXml is called.
            string s = reader.GetAttribute("Name");
            if (s != null)
                Name = s;
            else
                name = null;

            // bool.Parse accepts "True" or "False" in any letter case, which matches what
            // WriteAttributes writes. It throws FormatException for any other text.
            s = reader.GetAttribute("Calculated");
            if (s != null)
                Calculated = bool.Parse(s);
            else
                calculated = null;


            s = reader.GetAttribute("AutoCalculate");
            if (s != null)
                AutoCalculate = bool.Parse(s);
            else
                autoCalculate = null;

            s = reader.GetAttribute("CalculateValue");
            if (s != null)
                CalculateValue = bool.Parse(s);
            else
                calculateValue = null;

            s = reader.GetAttribute("AutoSave");
            if (s != null)
                AutoSave = bool.Parse(s);
            else
                autoSave = null;

            s = reader.GetAttribute("SaveLinkCaptions");
            if (s != null)
                SaveLinkCaptions = bool.Parse(s);
            else
                saveCaption = null;

            s = reader.GetAttribute("SaveFlags");
            if (s != null)
                SaveFlags = bool.Parse(s);
            else
                saveFlags = null;


            s = reader.GetAttribute("AutoLoad");
            if (s != null)
                AutoLoad = bool.Parse(s);
            else
                autoLoad = null;

            s = reader.GetAttribute("Caption");
            if (s != null)
                Caption = s;
            else
                caption = null;

            s = reader.GetAttribute("DefaultValue");
            if (s != null)
                DefaultValue = s;
            else
                defaultValue = null;

            s = reader.GetAttribute("DigitsCount");
            // int.Parse throws on non-numeric text. The same holds for the enum attributes below,
            // which are stored as their int values.
            if (s != null)
                DigitsCount = int.Parse(s);
            else
                digitsCount = null;

            s = reader.GetAttribute("ScriptString");
            if (s != null)
                ScriptString = s;
            else
                scriptString = null;

            s = reader.GetAttribute("Formula");
            if (s != null)
                Formula = s;
            else
                formula = null;

            s = reader.GetAttribute("CreateFormula");
            // Unlike the other absent attributes, this one goes through the setter. The stored
            // field still ends up null in both branches of the setter.
            if (s != null)
                CreateFormula = s;
            else
                CreateFormula = null;

            s = reader.GetAttribute("Type");
            // The int is cast without a range check, so an unknown number is kept as it is.
            if (s != null)
                Type = (PropertyType)int.Parse(s);
            else
                type = null;

            s = reader.GetAttribute("OptimizationType");
            if (s != null)
                OptimizationType = (OptimizationType)int.Parse(s);
            else
                optimizationType = null;

            s = reader.GetAttribute("Description");
            if (s != null)
                Description = s;
            else
                description = null;

            s = reader.GetAttribute("DefaultValues");
            if (s != null)
                DefaultValues = s;
            else
                defaultValues = null;

            s = reader.GetAttribute("Category");
            if (s != null)
                Category = s;
            else
                category = null;

            s = reader.GetAttribute("Browsable");
            if (s != null)
                Browsable = bool.Parse(s);
            else
                browsable = null;

            s = reader.GetAttribute("MultiValue");
            if (s != null)
                MultiValue = bool.Parse(s);
            else
                multiValue = null;

            s = reader.GetAttribute("RegistrType");
            if (s != null)
                RegistrType = (RegistrType)int.Parse(s);
            else
                registrType = null;

            s = reader.GetAttribute("Flags");
            if (s != null)
                Flags = (PropertyTemplateFlags)int.Parse(s);
            else
                flags = null;

            s = reader.GetAttribute("ReadOnly");
            if (s != null)
                ReadOnly = bool.Parse(s);
            else
                readOnly = null;

            s = reader.GetAttribute("Saveble");
            if (s != null)
                Saveble = bool.Parse(s);
            else
                savble = null;

            s = reader.GetAttribute("PropChapterGuid");
            if (s != null)
                PropChapterGuid = s;
            else
                propChapterGuid = null;

            // Without a ParentName attribute the current name is kept. The settings above, by
            // contrast, are cleared to null when their attribute is absent.
            s = reader.GetAttribute("ParentName");
            if (s != null)
            {
                ParentName = s;
            }

            // A missing Overrides or Index attribute leaves the current value unchanged instead of
            // clearing it.
            s = reader.GetAttribute("Overrides");
            if (s != null)
                Overrides = (PropertyTemplateOverrides)int.Parse(s);

            s = reader.GetAttribute("Name1");
            if (s != null)
                Name1 = s;
            else
                name1 = null;

            s = reader.GetAttribute("Index");
            if (s != null)
                Index = int.Parse(s);
        }

        /// <summary>
        /// Reads the child elements until the closing tag. The extra ReadStartElement step is for
        /// when the reader is still on the empty element it just handled.
        /// </summary>
        public void ReadElements(XmlReader reader)
        {
            if (!reader.IsEmptyElement)
            {

                // Moves the reader from the template's start tag to its first child.
                reader.ReadStartElement();

                // Each pass hands one child element to ReadElement.
                while (reader.NodeType == XmlNodeType.Element)
                {
                    string tmpName = reader.LocalName;
                    ReadElement(reader);
                    if (reader.IsEmptyElement && reader.LocalName == tmpName)
                        reader.ReadStartElement();
                }
                // Consumes the template's closing tag, so the caller's reader continues after it.
                if (reader.NodeType == XmlNodeType.EndElement)
                    reader.ReadEndElement();

            }
        }

        /// <summary>
        /// Writes an attribute only for settings this template overrides, so inherited settings
        /// stay inherited on reload. Overrides and Index are always written.
        /// </summary>
        public void WriteAttributes(XmlWriter writer)
        {
            // Each check uses the backing field, while the value comes through the getter. For a
            // non-null field the getter returns that same value, except CreateFormula, whose
            // getter maps "" to null.
            if (name != null)
                writer.WriteAttributeString("Name", Name);
            if (parentName != null)
                writer.WriteAttributeString("ParentName", ParentName);
            if (calculated != null)
                writer.WriteAttributeString("Calculated", Calculated.ToString());
            if (autoCalculate != null)
                writer.WriteAttributeString("AutoCalculate", AutoCalculate.ToString());
            if (calculateValue != null)
                writer.WriteAttributeString("CalculateValue", CalculateValue.ToString());
            if (autoSave != null)
                writer.WriteAttributeString("AutoSave", AutoSave.ToString());
            if (autoLoad != null)
                writer.WriteAttributeString("AutoLoad", AutoLoad.ToString());
            if (saveCaption != null)
                writer.WriteAttributeString("SaveLinkCaptions", SaveLinkCaptions.ToString());
            if (saveFlags != null)
                writer.WriteAttributeString("SaveFlags", SaveFlags.ToString());
            if (caption != null)
                writer.WriteAttributeString("Caption", Caption);
            if (defaultValue != null)
                writer.WriteAttributeString("DefaultValue", DefaultValue);
            if (digitsCount != null)
                writer.WriteAttributeString("DigitsCount", DigitsCount.ToString());
            if (scriptString != null)
                writer.WriteAttributeString("ScriptString", ScriptString);
            if (formula != null)
                writer.WriteAttributeString("Formula", Formula);
            if (createFormula != null)
                writer.WriteAttributeString("CreateFormula", CreateFormula);
            if (type != null)
                writer.WriteAttributeString("Type", ((int)Type).ToString());
            if (optimizationType != null)
                writer.WriteAttributeString("OptimizationType", ((int)OptimizationType).ToString());
            if (description != null)
                writer.WriteAttributeString("Description", Description);
            if (category != null)
                writer.WriteAttributeString("Category", Category);
            if (defaultValues != null)
                writer.WriteAttributeString("DefaultValues", defaultValues);
            if (browsable != null)
                writer.WriteAttributeString("Browsable", Browsable.ToString());
            if (multiValue != null)
                writer.WriteAttributeString("MultiValue", MultiValue.ToString());
            if(registrType != null)
                writer.WriteAttributeString("RegistrType", ((int)RegistrType).ToString());
            if (flags != null)
                writer.WriteAttributeString("Flags", ((int)Flags).ToString());
            if (readOnly != null)
                writer.WriteAttributeString("ReadOnly", ReadOnly.ToString());
            if (savble != null)
                writer.WriteAttributeString("Saveble", Saveble.ToString());
            if (propChapterGuid != null)
                writer.WriteAttributeString("PropChapterGuid", PropChapterGuid.ToString());
            // Written even when it is None, so every saved template carries it.
            writer.WriteAttributeString("Overrides", ((int)Overrides).ToString());
            if (name1 != null)
                writer.WriteAttributeString("Name1", Name1);
            writer.WriteAttributeString("Index", Index.ToString());

        }

        /// <summary>
        /// Binary serialization constructor. Settings are restored through SetObjectData.
        /// </summary>
        protected PropertyTemplate(SerializationInfo info, StreamingContext context)
        {
            // This runs before any owner is attached, so Parent cannot be resolved, and every
            // present value is stored as an own value.
            SetObjectData(info, context);
        }

        /// <summary>
        /// Adds null entries for settings that are not overridden, so SetObjectData can tell
        /// inherited settings from set ones. calculateValue, autoSave, autoLoad, formula and
        /// several others are not part of this form.
        /// </summary>
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Null entries are added rather than left out, because SetObjectData reads every key
            // and would fail on a missing one.
            if (name != null)
                info.AddValue("Name", Name);
            else
                info.AddValue("Name", null);

            if (parentName != null)
                info.AddValue("ParentName", ParentName);
            else
                info.AddValue("ParentName", null);

            if (calculated != null)
                info.AddValue("Calculated", Calculated);
            else
                info.AddValue("Calculated", null);

            if (autoCalculate != null)
                info.AddValue("AutoCalculate", AutoCalculate);
            else
                info.AddValue("AutoCalculate", null);

            if (caption != null)
                info.AddValue("Caption", Caption);
            else
                info.AddValue("Caption", null);

            if (defaultValue != null)
                info.AddValue("DefaultValue", DefaultValue);
            else
                info.AddValue("DefaultValue", null);

            if (digitsCount != null)
                info.AddValue("DigitsCount", DigitsCount);
            else
                info.AddValue("DigitsCount", null);

            if (scriptString != null)
                info.AddValue("ScriptString", ScriptString);
            else
                info.AddValue("ScriptString", null);

            // Type is added as the enum itself, while RegistrType and Flags below are added as
            // ints. SetObjectData reads each back in the matching form.
            if (type != null)
                info.AddValue("Type", Type);
            else
                info.AddValue("Type", null);

            if (description != null)
                info.AddValue("Description", Description);
            else
                info.AddValue("Description", null);

            if (category != null)
                info.AddValue("Category", Category);
            else
                info.AddValue("Category", null);

            if (defaultValues != null)
                info.AddValue("DefaultValues", DefaultValues);
            else
                info.AddValue("DefaultValues", null);

            if (browsable != null)
                info.AddValue("Browsable", Browsable);
            else
                info.AddValue("Browsable", null);

            if (multiValue != null)
                info.AddValue("MultiValue", MultiValue);
            else
                info.AddValue("MultiValue", null);

            if (registrType != null)
                info.AddValue("RegistrType", (int)RegistrType);
            else
                info.AddValue("RegistrType", null);

            if (flags != null)
                info.AddValue("Flags", (int)Flags);
            else
                info.AddValue("Flags", null);

            if (readOnly != null)
                info.AddValue("ReadOnly", ReadOnly);
            else
                info.AddValue("ReadOnly", null);

            if (savble != null)
                info.AddValue("Saveble", Saveble);
            else
                info.AddValue("Saveble", null);

            if (propChapterGuid != null)
                info.AddValue("PropChapterGuid", PropChapterGuid);
            else
                info.AddValue("PropChapterGuid", null);


            // Overrides has no null case and is always added as an int.
            info.AddValue("Overrides", (int)Overrides);

        }

        public virtual void SetObjectData(SerializationInfo info, StreamingContext context)
        {
            object o = null;

            // info.GetValue throws SerializationException for a missing key. The data must
            // therefore contain every key that GetObjectData adds, null or not.
            o = info.GetValue("Name", typeof(string));
            if (o != null)
                Name = Convert.ToString(o);
            else
                name = null;

            // ParentName is restored second, so the setters after it can compare with the parent
            // if one can be resolved at this point.
            o = info.GetValue("ParentName", typeof(string));
            if (o != null)
                ParentName = Convert.ToString(o);
            else
                parentName = null;

            o = info.GetValue("Calculated", typeof(Boolean));
            if (o != null)
                Calculated = Convert.ToBoolean(o);
            else
                calculated = null;

            o = info.GetValue("AutoCalculate", typeof(Boolean));
            if (o != null)
                AutoCalculate = Convert.ToBoolean(o);
            else
                autoCalculate = null;

            o = info.GetValue("Caption", typeof(string));
            if (o != null)
                Caption = Convert.ToString(o);
            else
                caption = null;

            o = info.GetValue("DefaultValue", typeof(string));
            if (o != null)
                DefaultValue = Convert.ToString(o);
            else
                defaultValue = null;

            o = info.GetValue("DigitsCount", typeof(int));
            if (o != null)
                DigitsCount = Convert.ToInt32(o);
            else
                digitsCount = null;

            o = info.GetValue("ScriptString", typeof(string));
            if (o != null)
                ScriptString = Convert.ToString(o);
            else
                scriptString = null;

            o = info.GetValue("Type", typeof(PropertyType));
            // The entry was stored as a PropertyType, so it unboxes straight to that enum.
            if (o != null)
                Type = (PropertyType)o;
            else
                type = null;

            o = info.GetValue("Description", typeof(string));
            if (o != null)
                Description = Convert.ToString(o);
            else
                description = null;

            o = info.GetValue("Category", typeof(string));
            if (o != null)
                Category = Convert.ToString(o);
            else
                category = null;

            o = info.GetValue("DefaultValues", typeof(string));
            if (o != null)
                DefaultValues = Convert.ToString(o);
            else
                defaultValues = null;

            o = info.GetValue("Browsable", typeof(bool));
            if (o != null)
                Browsable = Convert.ToBoolean(o);
            else
                browsable = null;

            o = info.GetValue("MultiValue", typeof(bool));
            if (o != null)
                MultiValue = Convert.ToBoolean(o);
            else
                multiValue = null;

            o = info.GetValue("RegistrType", typeof(int));
            if (o != null)
                RegistrType = (RegistrType)Convert.ToInt32(o);
            else
                registrType = null;

            o = info.GetValue("Flags", typeof(int));
            if (o != null)
                Flags = (PropertyTemplateFlags)Convert.ToInt32(o);
            else
                flags = null;

            o = info.GetValue("ReadOnly", typeof(bool));
            if (o != null)
                ReadOnly = Convert.ToBoolean(o);
            else
                readOnly = null;

            o = info.GetValue("Saveble", typeof(bool));
            if (o != null)
                Saveble = Convert.ToBoolean(o);
            else
                savble = null;

            // The stored chapter ids are restored in their text form.
            o = info.GetValue("PropChapterGuid", typeof(string));
            if (o != null)
                PropChapterGuid = Convert.ToString(o);
            else
                propChapterGuid = null;

            o = info.GetValue("Overrides", typeof(int));
            if (o != null)
                Overrides = (PropertyTemplateOverrides)o;

        }

        /// <summary>
        /// Permissions are always written. The getter creates an empty list when none exists.
        /// </summary>
        public void WriteElements(XmlWriter writer)
        {
            // Even an empty list is written as a Permissions element. ReadElement reads it back
            // and then discards it.
            writer.WriteStartElement("Permissions");
            Permissions.WriteXml(writer);
            writer.WriteEndElement();
        }

        public System.Xml.Schema.XmlSchema GetSchema()
        {
            // Any caller that asks for an XML schema gets an exception.
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Only the Permissions element is recognised. A list that reads back empty is not
        /// assigned, which leaves Permissions unset.
        /// </summary>
        public void ReadElement(XmlReader reader)
        {
            switch (reader.LocalName)
            {
                case "Permissions":
                    // Parent is set after ReadXml, so the list has no owner while its entries are
                    // read.
                    PropertyPermissionsList pl = new PropertyPermissionsList();
                    pl.ReadXml(reader);
                    pl.Parent = this;
                    if (pl.Count > 0)
                        Permissions = pl;
                    break;
            }
        }

        /// <summary>
        /// Binary form. For versions above 1 each setting is a presence flag followed by its value
        /// when present. The order here has to match Read exactly, because the reader has no field
        /// names to go by.
        /// </summary>
        public void Write(SerializationWriter writer)
        {
            if (writer.Version > 1)
            {
                // Example: a template that overrides only Name and Caption writes true and then
                // the name. Next come false for ParentName, Calculated, AutoCalculate and
                // CalculateValue, then true and the caption, then false for each later setting up
                // to SaveFlags.
                writer.Write(name != null);
                if (name != null)
                    writer.Write(Name);
                writer.Write(parentName != null);
                if (parentName != null)
                    writer.Write(ParentName);
                writer.Write(calculated != null);
                if (calculated != null)
                    writer.Write(Calculated);
                writer.Write(autoCalculate != null);
                if (autoCalculate != null)
                    writer.Write(AutoCalculate);
                writer.Write(calculateValue != null);
                if (calculateValue != null)
                    writer.Write(CalculateValue);
                writer.Write(caption != null);
                if (caption != null)
                    writer.Write(Caption);
                writer.Write(defaultValue != null);
                if (defaultValue != null)
                    writer.Write(DefaultValue);
                writer.Write(digitsCount != null);
                if (digitsCount != null)
                    writer.Write(DigitsCount);
                writer.Write(scriptString != null);
                if (scriptString != null)
                    writer.Write(ScriptString);
                writer.Write(formula != null);
                if (formula != null)
                    writer.Write(Formula);
                writer.Write(createFormula != null);
                if (createFormula != null)
                    writer.Write(CreateFormula);
                writer.Write(type != null);
                if (type != null)
                    writer.Write((Int32)Type);
                writer.Write(optimizationType != null);
                if (optimizationType != null)
                    writer.Write((Int32)OptimizationType);
                writer.Write(description != null);
                if (description != null)
                    writer.Write(Description);
                writer.Write(category != null);
                if (category != null)
                    writer.Write(Category);
                writer.Write(defaultValues != null);
                if (defaultValues != null)
                    writer.Write(defaultValues);
                writer.Write(browsable != null);
                if (browsable != null)
                    writer.Write(Browsable);
                writer.Write(readOnly != null);
                if (readOnly != null)
                    writer.Write(ReadOnly);
                writer.Write(savble != null);
                if (savble != null)
                    writer.Write(Saveble);
                writer.Write(propChapterGuid != null);
                if (propChapterGuid != null)
                    writer.Write(PropChapterGuid);
                writer.Write(autoSave != null);
                if (autoSave != null)
                    writer.Write(AutoSave);
                writer.Write(autoLoad != null);
                if (autoLoad != null)
                    writer.Write(AutoLoad);
                writer.Write(saveCaption != null);
                if (saveCaption != null)
                    writer.Write(SaveLinkCaptions);
                writer.Write(multiValue != null);
                if (multiValue != null)
                    writer.Write(MultiValue);
                writer.Write(registrType != null);
                if (registrType != null)
                    writer.Write((int)RegistrType);
                writer.Write(flags != null);
                if (flags != null)
                    writer.Write((int)Flags);
                writer.Write(saveFlags != null);
                if (saveFlags != null)
                    writer.Write(SaveFlags);
                // Permissions goes through its getter, which never returns null, so an empty list
                // object is written when the template has none.
                writer.WriteRemotableObject(Permissions);
                writer.Write((int)Overrides);
                writer.Write(name1 != null);
                if (name1 != null)
                    writer.Write(Name1);
                writer.Write(Index);
            }
            else
            {
                // The old layout writes resolved values through the getters, inherited ones
                // included, and carries no presence flags. Read's matching branch strips the
                // values that equal the parent afterwards.
                writer.Write(Name);
                writer.Write(ParentName);
                writer.Write(Calculated);
                writer.Write(AutoCalculate);
                writer.Write(Caption);
                writer.Write(DefaultValue);
                writer.Write(DigitsCount);
                writer.Write(ScriptString);
                writer.Write(Formula);
                writer.Write(CreateFormula);
                writer.Write((int)Type);
                writer.Write((int)OptimizationType);
                writer.Write(Description);
                writer.Write(Category);
                writer.Write(DefaultValues);
                writer.Write(Browsable);
                writer.Write(ReadOnly);
                writer.Write(Saveble);
                writer.Write(PropChapterGuid);
            }
        }

        /// <summary>
        /// Reads the binary form. Fields added in later formats are read only when readVersion is
        /// high enough. For example, CalculateValue needs more than 5, and Index needs more than
        /// 12.
        /// </summary>
        public void Read(SerializationReader reader)
        {
            // Two versions are used here. reader.Version picks between the flagged and the old
            // layout, while readVersion, set through IRemotable.ReadVersion, decides which fields
            // exist.
            if (reader.Version > 1)
            {
                if (reader.ReadBoolean())
                    Name = reader.ReadString();
                else
                    name = null;
                // ParentName comes second, so the setters that follow can compare with the parent
                // if an owner is already attached.
                if (reader.ReadBoolean())
                    ParentName = reader.ReadString();
                else
                    parentName = null;
                if (reader.ReadBoolean())
                    Calculated = reader.ReadBoolean();
                else
                    calculated = null;
                if (reader.ReadBoolean())
                    AutoCalculate = reader.ReadBoolean();
                else
                    autoCalculate = null;
                // Format 6 and later carry CalculateValue at this position. Earlier flagged data
                // goes straight on to Caption.
                if (readVersion > 5)
                {
                    if (reader.ReadBoolean())
                        CalculateValue = reader.ReadBoolean();
                    else
                        calculateValue = null;
                }
                if (reader.ReadBoolean())
                    Caption = reader.ReadString();
                else
                    caption = null;
                if (reader.ReadBoolean())
                    DefaultValue = reader.ReadString();
                else
                    defaultValue = null;
                if (reader.ReadBoolean())
                    DigitsCount = reader.ReadInt32();
                else
                    digitsCount = null;
                if (reader.ReadBoolean())
                    ScriptString = reader.ReadString();
                else
                    scriptString = null;
                if (reader.ReadBoolean())
                    Formula = reader.ReadString();
                else
                    formula = null;
                if (reader.ReadBoolean())
                    CreateFormula = reader.ReadString();
                else
                    createFormula = null;
                if (reader.ReadBoolean())
                    Type = (PropertyType)reader.ReadInt32();
                else
                    type = null;
                if (reader.ReadBoolean())
                    OptimizationType = (OptimizationType)reader.ReadInt32();
                else
                    optimizationType = null;
                if (reader.ReadBoolean())
                    Description = reader.ReadString();
                else
                    description = null;
                if (reader.ReadBoolean())
                    Category = reader.ReadString();
                else
                    category = null;
                if (reader.ReadBoolean())
                    DefaultValues = reader.ReadString();
                else
                    defaultValues = null;
                if (reader.ReadBoolean())
                    Browsable = reader.ReadBoolean();
                else
                    browsable = null;
                if (reader.ReadBoolean())
                    ReadOnly = reader.ReadBoolean();
                else
                    readOnly = null;
                if (reader.ReadBoolean())
                    Saveble = reader.ReadBoolean();
                else
                    savble = null;
                if (reader.ReadBoolean())
                {
                    // Formats up to 4 stored a single Guid here. It is converted to the text form,
                    // without the trailing ';'.
                    if (readVersion > 4)
                        PropChapterGuid = reader.ReadString();
                    else
                        PropChapterGuid = reader.ReadGuid().ToString();
                }
                else
                    propChapterGuid = null;
            }
            else
            {
                // Every field arrives as a resolved value and goes through its setter.
                Name = reader.ReadString();
                ParentName = reader.ReadString();
                Calculated = reader.ReadBoolean();
                AutoCalculate = reader.ReadBoolean();
                Caption = reader.ReadString();
                DefaultValue = reader.ReadString();
                DigitsCount = reader.ReadInt32();
                ScriptString = reader.ReadString();
                Formula = reader.ReadString();
                CreateFormula = reader.ReadString();
                Type = (PropertyType)reader.ReadInt32();
                OptimizationType = (OptimizationType)reader.ReadInt32();
                Description = reader.ReadString();
                Category = reader.ReadString();
                DefaultValues = reader.ReadString();
                Browsable = reader.ReadBoolean();
                ReadOnly = reader.ReadBoolean();
                Saveble = reader.ReadBoolean();
                if (readVersion > 4)
                    PropChapterGuid = reader.ReadString();
                else
                    PropChapterGuid = reader.ReadGuid().ToString();
                // The old format stored effective values. Those that match the parent are set back
                // to null, so they inherit again.
                if(Parent != null)
                {
                    if (Parent.Name == name)
                        name = null;
                    if (Parent.ParentName == parentName)
                        parentName = null;
                    if (Parent.Calculated == calculated)
                        calculated = null;
                    if (Parent.AutoCalculate == autoCalculate)
                        autoCalculate = null;
                    if (Parent.Caption == caption)
                        caption = null;
                    if (Parent.DefaultValue == defaultValue)
                        defaultValue = null;
                    if (Parent.DigitsCount == digitsCount)
                        digitsCount = null;
                    if (Parent.ScriptString == scriptString)
                        scriptString = null;
                    if (Parent.Formula == formula)
                        formula = null;
                    if (Parent.CreateFormula== createFormula)
                        createFormula = null;
                    if (Parent.OptimizationType == optimizationType)
                        optimizationType = null;
                    if (Parent.Description == description)
                        description = null;
                    if (Parent.Category == category)
                        category = null;
                    if (Parent.DefaultValues == defaultValues)
                        defaultValues = null;
                    if (Parent.Browsable == browsable)
                        browsable = null;
                    if (Parent.ReadOnly == readOnly)
                        readOnly = null;
                    if (Parent.Saveble == savble)
                        savble = null;
                    if (Parent.PropChapterGuid == propChapterGuid)
                        propChapterGuid = null;
                }
            }
                    
            // These trailing fields follow both layouts, and each one is gated by readVersion.
            if (readVersion > 1)
            {
                // This tail reads, in the same order, what the flagged Write emits after
                // PropChapterGuid: AutoSave, AutoLoad, SaveLinkCaptions, MultiValue, RegistrType
                // and Flags, SaveFlags, Permissions, Overrides, Name1 and Index. For example, data
                // of format 9 stops after SaveFlags and leaves the rest as it was.
                if (reader.ReadBoolean())
                    AutoSave = reader.ReadBoolean();
                else
                    autoSave = null;
            }
            if (readVersion > 2)
            {
                if (reader.ReadBoolean())
                    AutoLoad = reader.ReadBoolean();
                else
                    autoLoad = null;
            }
            if (readVersion > 3)
            {
                if (reader.ReadBoolean())
                    SaveLinkCaptions = reader.ReadBoolean();
                else
                    saveCaption = null;
            }
            if (readVersion > 6)
            {
                if (reader.ReadBoolean())
                    MultiValue = reader.ReadBoolean();
                else
                    multiValue = null;
            }
            if (readVersion > 7)
            {
                if (reader.ReadBoolean())
                    RegistrType = (RegistrType)reader.ReadInt32();
                else
                    registrType = null;
                if (reader.ReadBoolean())
                    Flags = (PropertyTemplateFlags)reader.ReadInt32();
                else
                    flags = null;
            }
            if (readVersion > 8)
            {
                if (reader.ReadBoolean())
                    SaveFlags = reader.ReadBoolean();
                else
                    saveFlags = null;
            }
            if (readVersion > 9)
            {
                // The list gets this template as Parent before its entries are read. An empty
                // result leaves Permissions as it was.
                PropertyPermissionsList val = new PropertyPermissionsList();
                val.Parent = this;
                reader.ReadObject(val);
                if (val.Count > 0)
                {
                    val.Parent = this;
                    Permissions = val;
                }
            }
            if (readVersion > 10)
            {
                // Overrides has no presence flag. From format 11 on it is always present.
                Overrides = (PropertyTemplateOverrides)reader.ReadInt32();
            }
            if (readVersion > 11)
            {
                if (reader.ReadBoolean())
                    Name1 = reader.ReadString();
                else
                    name1 = null;
            }
            // Index is the last value in the stream. Data older than format 13 leaves the value
            // set before Read ran, which is 1 for a new instance.
            if (readVersion > 12)
                Index = reader.ReadInt32();
        }
        #endregion

        #region IRemotable Members

        /// <summary>
        /// Written by Write and expected by Read. Raising it means adding a matching readVersion
        /// guard in Read.
        /// </summary>
        int IRemotable.Version
        {
            get
            {
                // With readVersion 13 every guard in Read passes, so all fields that the flagged
                // Write emits are read back.
                return 13;
            }
        }

        int IRemotable.ReadVersion
        {
            get
            {
                return readVersion;
            }
            set
            {
                // The value is truncated to a byte, so versions above 255 would wrap.
                readVersion = (byte)value;
            }
        }

        #endregion

        #region PropertyPermissions

        /// <summary>
        /// Список прав доступа к свойству
        /// </summary>
        [Browsable(false)]
        public virtual PropertyPermissions Permission
        {
            get
            {                
                    // This needs a Chapter whose connector supplies the current user.
                    return GetPermission(Chapter.Connector.CurrentUser);
            }
        }

        /// <summary>
        /// User id 1, and admins in debug mode, get a fresh permissions object without any lookup.
        /// Otherwise the lookup goes: the user's own entry, then the user's group, then the entry
        /// with id 0. If none of these exists, a fresh default object is returned.
        /// </summary>
        public virtual PropertyPermissions GetPermission(User user)
        {
            PropertyPermissions pp = null;
            // user.Id is read here before the null check below, so a null user fails on this line.
            if (user.Id == 1 || (ApplicationOptions.DebugMode && user.IsAdmin))
                return new PropertyPermissions(this, user);
            
            if (user == null)
                throw new Exception("user");
            if (Permissions == null)
                throw new Exception("Permissions");
            // Example for a user with id 7 in group 3: an entry for 7 wins. Failing that, the
            // entry for 3 is used, and failing that, the entry for 0.
            pp = Permissions.FindPermissionsByUserId(user.Id);
            if (pp == null)
                pp = Permissions.FindPermissionsByUserId(user.GroupId);

            if (pp == null&& user.Id != 1)
            {
                pp = Permissions.FindPermissionsByUserId(0);
            }

            // The fresh object is not added to the list, so each call without a match creates a
            // new one.
            if (pp == null)
                return new PropertyPermissions(this, user);


            return pp;

        }

        //Действующий список прав доступа к свойству
        [Browsable(false)]
        public virtual PropertyPermissionsList Permissions
        {
            // Never returns null. An empty list is created on demand and bound to this template.
            get
            {
                // The list is created with this template as its owner.
                if (permissions == null)
                    permissions = new PropertyPermissionsList(this);
                return permissions;
            }
            set
            {
                // An assigned empty list is stored as null, so "no permissions" has a single
                // stored form.
                if (value != null && value.Count == 0)
                    permissions = null;
                else
                    permissions = value;
            }
        }
       
        #endregion

        public PropertyTemplateOverrides Overrides
        {
            get => overrides;
            set => overrides = value;
        }

		/// <summary>
		/// Clones by writing to the binary form and reading it back. Chapter, LinkTemplate, Config,
		/// Part and cached values are not carried over. Settings that were inherited stay null in
		/// the copy, which has no Parent until one is resolved.
		/// </summary>
		public object Clone()
		{
			// The copy is always a plain PropertyTemplate, so a derived template is copied into
			// the base type.
			var writer = SerializationWriter.GetWriter(100);
			writer.WriteRemotableObject(this);

			var reader = SerializationReader.GetReader(writer.GetStream());
			PropertyTemplate o = new PropertyTemplate();
			// The copy has no owner while it is filled, so its Parent cannot resolve and any value
			// read in stays an own value.
			reader.ReadObject(o);
			
			return o;
		}		
		
	}
}
