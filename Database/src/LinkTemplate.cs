/*
 * Describes a link from a parent chapter to a child chapter, with permissions, property templates,
 * form names, script hooks, sort settings and optimization options. An optional parent
 * LinkTemplate is found lazily from ParentLinkTemplateId through the parent chapter's config
 * DefaultLinks, and several getters fall back to it when no local value is set, so ParentChapter
 * must be assigned before these lookups can succeed. The template persists through XML
 * (attributes, then child elements), ISerializable (ids and properties only) and an IRemotable
 * stream whose later fields depend on version checks. ChapterLinkList is a link list that reports
 * itself as not searchable.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.Schema;
using Calculation.Interfaces;
using Calculation.Database;
using Service;
using System.Runtime.Serialization;
using System.ComponentModel;
using Calculation.Database.Service;

namespace Calculation.Database
{
    [Serializable]
    public class LinkTemplate : IXmlSerializable, IIxsafenSerializable, ISerializable, IRemotable
    {
        #region  Fields
        /// <summary>
        /// Cache of the parent template; stays null until the ParentLinkTemplate getter resolves it
        /// from parentLinkTemplateId, and is cleared when Inherit is turned off.
        /// </summary>
        LinkTemplate parentLinkTemplate = null;
        /// <summary>
        /// Owning chapter behind ParentChapter; it is not serialized, so the owner has to set it
        /// again after loading before the parent, child-chapter or script lookups can work.
        /// </summary>
        BaseChapter pChapter = null;
        /// <summary>
        /// Cache of the child chapter, filled lazily from chapterId by the ChildChapter getter.
        /// </summary>
        ChapterElement chapter = null;
        LinkPermissionsList permissions = null;
        /// <summary>
        /// Own sort name; it is read and written only while no parent template is resolved.
        /// </summary>
        string sortName = string.Empty;
        LinkOptimizationOptions optimizationOptions = new LinkOptimizationOptions();
        ListSortDirection direction = ListSortDirection.Ascending;
        bool inherit = true;
        Guid parentLinkTemplateId = Guid.Empty;
        PropertyTemplateList properties = null;
        Guid chapterId = Guid.Empty;
        /// <summary>
        /// Null means "follow the parent's form link name", which is why this field starts as null.
        /// </summary>
        string formLinkName = null;
        /// <summary>
        /// Unlike formLinkName, this starts as an empty string, so with a parent present the getter
        /// still returns this own empty value until the setter stores null.
        /// </summary>
        string formName = string.Empty;
        LinkTemplateType lttype = LinkTemplateType.ProductId;
        /// <summary>
        /// For the four script fields an empty string means "use the parent template's script".
        /// </summary>
        string beforeSave = string.Empty;
        string afterSave = string.Empty;
        string beforeDelete = string.Empty;
        string afterDelete = string.Empty;
        #endregion

        #region Constructors

        public LinkTemplate() { }
        /// <summary>
        /// ch must not be null, because the ChildChapter setter reads its ProductId.
        /// </summary>
        public LinkTemplate(ChapterElement ch) 
        {
            this.ChildChapter = ch;
        }

        /// <summary>
        /// Both ids receive the same Guid: parent templates are found by their child chapter id, so
        /// this template points at the same child chapter as the parent it inherits from.
        /// </summary>
        public LinkTemplate(Guid parentLinkGuid)
        {
            this.ParentLinkTemplateId = parentLinkGuid;
            this.ChildChapterId = parentLinkGuid;
        }
        #endregion

        #region Properties

        [Browsable(false)]
        public int Index
        {
            get
            {
                // Requires ParentChapter to be a ChapterElement; the position is this template's
                // place among that chapter's consisted chapters.
                return (ParentChapter as ChapterElement).ConsistedChapters.IndexOf(this);
            }
        }
        /// <summary>
        /// Название свойства для сортировки
        /// </summary>
        [DisplayName("Имя свойства")]
        [Category("Сортировка")]
        [Editor("Calculation.Controls.Converters.PropertyEditor, Controls, Version=4.12.0.0, Culture=neutral, PublicKeyToken=null", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        public string SortName
        {
            get
            {
                // The parent's value wins whenever a parent resolves, and the parent may itself
                // delegate, so the value comes from the top of the chain.
                if (this.ParentLinkTemplate == null)
                    return sortName;
                else
                    return this.ParentLinkTemplate.SortName;
            }
            set
            {
                // Assignments are silently dropped while a parent template resolves, so an
                // inherited sort name cannot be overridden locally.
                if (this.ParentLinkTemplate == null)
                    sortName = value;
            }
        }


        [Browsable(true)]
        [DisplayName("Оптимизация")]
        [Description("Настройки оптимизации работы с разделом")]
        [Category("Настройки")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public LinkOptimizationOptions OptimizationOptions
        {
            get { return optimizationOptions; }
            set { optimizationOptions = value; }
        }
        /// <summary>
        /// Направление сортировки
        /// </summary>
        [DisplayName("Направление сортировки")]
        [Category("Сортировка")]
        public ListSortDirection Direction
        {
            get 
            {
                // Same delegation as SortName: the top of the parent chain decides the direction.
                if (ParentLinkTemplate == null)
                    return direction;
                else
                    return ParentLinkTemplate.Direction;
            }
            set 
            {
                if (this.ParentLinkTemplate == null)
                    direction = value;
            }
        }


        /// <summary>
        /// Наследовать ли свойства родительского раздела?
        /// </summary>
        [Browsable(true)]
        [DisplayName("Наследовать")]
        [Description("Наследовать свойства от родителя")]
        [Category("Общие")]
        [TypeConverter(typeof(CustomBooleanConverter))]
        public bool Inherit
        {
            get
            {
                return inherit;
            }
            // Turning inheritance off clears the cached parent but keeps parentLinkTemplateId;
            // because the getter also checks Inherit, the parent is only looked up again after
            // Inherit is set back to true.
            set
            {
                inherit = value;
                if (!inherit)
                    parentLinkTemplate = null;
            }
        }

        /// <summary>
        /// Precedence: a non-null CustomTable1 decides alone, even when false; otherwise the
        /// CustomTable flag; otherwise the parent chapter or child chapter marking itself custom.
        /// E.g. CustomTable1 = false with a custom parent chapter still yields false.
        /// </summary>
        public bool IsCustomTable()
        {
            bool isCustom = false;

            if (OptimizationOptions.CustomTable1 != null)
                return (bool)OptimizationOptions.CustomTable1;
     
            else
                if (OptimizationOptions.CustomTable)
                    return true;
                else
                {
                    ICustomTableChapter test = ParentChapter as ICustomTableChapter;
                    if (test != null)
                    {
                        if (test.IsCustom)
                            return true;
                    }
                    test = ChildChapter;
                    if (test != null)
                    {
                        if (test.IsCustom)
                            return true;
                    }
                    return isCustom;
                }
        }
    

        /// <summary>
        /// Родительская связь
        /// </summary>
        [Browsable(true)]
        [DisplayName("Родитель")]
        [Description("Связь родитель")]
        [Category("Общие")]
        [TypeConverter(typeof(LinkTemplateParentConverter))]
        [Editor("Calculation.Controls.Converters.LinkTemplateParentEditor, Controls, Version=4.12.0.0, Culture=neutral, PublicKeyToken=null", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        public LinkTemplate ParentLinkTemplate
        {
            get
            {
                // Lookup happens only while nothing is cached, an id is set and inheritance is on;
                // a failed lookup leaves the cache null, so it is retried on the next access.
                if (parentLinkTemplate == null && parentLinkTemplateId != Guid.Empty && Inherit )
                {
                    if (ParentChapter != null && ParentChapter.Config != null && ParentChapter.Config.AllChapters!=null)
                        parentLinkTemplate = ParentChapter.Config.AllChapters.DefaultLinks.FindByChildChapterId(parentLinkTemplateId, false);
                }
                return parentLinkTemplate;
            }
            set
            {
                parentLinkTemplate = value;
                // The stored id is the parent's ChildChapterId, the key the getter searches
                // DefaultLinks by; the setter does not check Inherit.
                if (parentLinkTemplate != null)
                    ParentLinkTemplateId = parentLinkTemplate.ChildChapterId;
                else
                    ParentLinkTemplateId = Guid.Empty;
            }
        }

        /// <summary>
        /// Id родительской связи
        /// </summary>
        [Browsable(false)]
        public Guid ParentLinkTemplateId
        {
            get
            {
                return parentLinkTemplateId;
            }
            set
            {
                // Changing the id leaves an already cached parent in place; the id is only
                // consulted while the cache is empty.
                parentLinkTemplateId = value;
            }
        }

        /// <summary>
        /// Родительский раздел
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public BaseChapter ParentChapter
        {
            get
            {
                return pChapter;
            }
            set
            {
                pChapter = value;
            }
        }

        /// <summary>
        /// Разрешения объектов связи
        /// </summary>
        [DisplayName("Разрешения")]
        [Description("Разрешения для связи")]
        [Category("Разрешения")]
        [Browsable(true)]
        [TypeConverter(typeof(Service.CollectionConverter))]
        [Editor("Calculation.Controls.Converters.CollectionEditor, Controls, Version=4.12.0.0, Culture=neutral, PublicKeyToken=null", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        public virtual LinkPermissionsList Permissions
        {
            get 
            {
                // Created on first access, so the getter never returns null unless null was
                // assigned through the setter.
                if (permissions == null)
                    permissions = new LinkPermissionsList(this);
                return permissions;
            }
            set
            {
                permissions = value;
            }
        }


        [Browsable(false)]
        public virtual LinkPermissions Permission
        {
            get
            {
                // Needs ParentChapter and its connector, and evaluates permissions for that
                // connector's current user.
                return GetPermission(ParentChapter.Connector.CurrentUser);
            }
        }

        /// <summary>
        /// Получить набор разрешений для указанного пользователя или его группы, или группы 0 (Все)
        /// </summary>
        /// <param name="user">Пользователь</param>
        /// <returns></returns>
        [Browsable(false)]
        public LinkPermissions GetPermission(User user)
        {
            LinkPermissions res = null;
            // User id 1, or an admin while in debug mode, receives a freshly built permission
            // object instead of any stored entry.
            if (user.Id == 1 || (ApplicationOptions.DebugMode && user.IsAdmin))
            {
                return new LinkPermissions(this, user);
            }
            else
            {
                if (user == null)
                    throw new Exception("user");
                if (Permissions == null)
                    throw new Exception("Permissions");
                //если пользователь
                res = Permissions.FindPermissionsByUserId(user.Id);
                if (res == null)
                    res = Permissions.FindPermissionsByUserId(user.GroupId);
                if (res == null && user.Id != 1)
                {
                    res = Permissions.FindPermissionsByUserId(0);
                }
                // When no entry matches at all, a new permission object for this template and user
                // is returned, never null.
                if (res == null)
                    return new LinkPermissions(this, user);
                else
                    return res;
            }
        }



        /// <summary>
        /// Дочерний раздел
        /// </summary>
        [XmlIgnore]
        [DisplayName("Раздел")]
        [Description("Дочерний раздел")]
        [Category("Данные")]
        [TypeConverter(typeof(Calculation.Database.Service.LinkTemplateChapterConverter))]
        [Editor("Calculation.Controls.Converters.LinkTemplateChapterEditor, Controls, Version=4.12.0.0, Culture=neutral, PublicKeyToken=null", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        public ChapterElement ChildChapter
        {
            set
            {
                chapter = value;
                // The id is taken from the chapter's ProductId, so the chapter object and
                // ChildChapterId stay in step.
                ChildChapterId = value.ProductId;
            }
            get
            {
                // Resolved through ParentChapter.Part by chapterId; without a parent chapter this
                // stays null. Setting ChildChapterId later does not reset an already cached
                // chapter.
                if (chapter == null)
                {
                    if (ParentChapter != null)
                        chapter = (ChapterElement)ParentChapter.Part.FindChapter(chapterId);
                }
                return chapter;
            }
        }

        /// <summary>
        /// Идентификатор дочернего раздела
        /// </summary>
        [Browsable(false)]
        public Guid ChildChapterId
        {
            get
            {
                return chapterId;
            }
            set
            {
                chapterId = value;
            }
        }
        /// <summary>
        /// Шаблоны данных для свойств
        /// </summary>
        [Browsable(true)]
        [DisplayName("Свойства")]
        [Description("Свойства данных связи")]
        [Category("Данные")]
        [Editor("Calculation.Controls.Converters.PropertyTemplatesEditor, Controls, Version=4.12.0.0, Culture=neutral, PublicKeyToken=null", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        [TypeConverter(typeof(PropertyTemplatesConverter))]
        public PropertyTemplateList Properties
        {
            get 
            {
                // With a parent present, the parent's list is returned, so edits made through this
                // template change the parent's properties.
                if (ParentLinkTemplate != null)
                    return ParentLinkTemplate.Properties;
                else
                {
                    if (properties == null)
                        properties = new PropertyTemplateList();
                    // The back-reference is renewed on every read so the list always points at the
                    // template that returned it.
                    properties.LinkTemplate = this;
                    return properties;
                }
            }
            set
            {
                if (properties == null)
                    properties = new PropertyTemplateList();
                properties = value;
                // The own field is replaced even when a parent exists, but the getter keeps
                // returning the parent's list while one resolves.
                properties.LinkTemplate = this;
            }
        }

        /// <summary>
        /// Имя формы данных
        /// </summary>
        [Browsable(true)]
        [DisplayName("Форма данных связи")]
        [Description("Форма данных для собственно связи")]
        [Category("Формы")]
        public string FormLinkName
        {
            get
            {
                // A null own value falls back to the parent's form link name.
                if (ParentLinkTemplate == null || formLinkName!=null)
                    return formLinkName;
                else
                    return ParentLinkTemplate.FormLinkName;
            }
            set
            {
                // Setting the parent's current value stores null, so the template keeps following
                // the parent; e.g. parent "A", set "A", then parent changed to "B" makes this
                // return "B".
                if (ParentLinkTemplate == null || ParentLinkTemplate.FormLinkName != value)
                    formLinkName = value;
                else
                    formLinkName = null;
            }
        }

        [Browsable(true)]
        [DisplayName("Форма данных объекта")]
        [Description("Форма данных для связи и объекта")]
        [Category("Формы")]
        public string FormName
        {
            get
            {
                if (ParentLinkTemplate == null || formName != null)
                    return formName;
                else
                    return ParentLinkTemplate.FormName;
            }
            set
            {
                // Null is normalized to an empty string first, so only an empty or non-null name
                // is compared with the parent's.
                if (value == null)
                    value = string.Empty;
                if (ParentLinkTemplate == null || ParentLinkTemplate.FormName != value)
                    formName = value;
                else
                    formName = null;
            }
        }


        [Browsable(false)]
        public global::Interfaces.IScript2 LinkScript
        {
            get
            {
                global::Interfaces.IScript2 script = null;
                // Requires ParentChapter with a connector; a null script name yields a null
                // script.
                string scripName = ParentChapter.Connector.ConnectorData.ScriptManager.GetScriptName(this);
                if (scripName != null)
                {
                    script = ParentChapter.Connector.ConnectorData.ScriptManager.GetScriptByName(scripName, true) as global::Interfaces.IScript2;
                }
                return script;
            }
        }


        [Browsable(false)]
        public global::Interfaces.IScript2 LinkBaseScript
        {
            get
            {
                global::Interfaces.IScript2 script = null;
                string scripName = ParentChapter.Connector.ConnectorData.ScriptManager.GetScriptName(this);
                if (scripName != null)
                {
                    // Same lookup as LinkScript except for the false flag passed to
                    // GetScriptByName.
                    script = ParentChapter.Connector.ConnectorData.ScriptManager.GetScriptByName(scripName, false) as global::Interfaces.IScript2;
                }
                return script;
            }
        }

        /// <summary>
        /// Типы введенных линков
        /// </summary>
        [Browsable(true)]
        [DisplayName("Тип связи")]
        [Description("Тип связи")]
        [Category("Данные")]
        public LinkTemplateType LinkTemplateType
        {
            get
            {
                // Both branches yield lttype: the parent's type is returned only when it equals
                // lttype.
                if (ParentLinkTemplate == null || ParentLinkTemplate.LinkTemplateType != lttype)
                    return lttype;
                return ParentLinkTemplate.LinkTemplateType;
            }
            set
            {
                lttype = value;
            }
        }

        /// <summary>
        /// Метод выполняемый перед сохранением
        /// </summary>
        [Browsable(true)]
        [DisplayName("Перед сохранением связи")]
        [Description("Скрипт, выполняемый перед сохранением связи")]
        [Category("Скрипты")]
        [Editor("Calculation.Controls.Converters.FormulaEditor, Controls, Version=4.12.0.0, Culture=neutral, PublicKeyToken=null", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        public string BeforeSave
        {
            get
            {
                // Only the empty string triggers fallback; a null value, as produced by a missing
                // XML attribute, is returned as is.
                if (beforeSave != String.Empty)
                    return beforeSave;
                else if (this.ParentLinkTemplate != null)
                    return this.ParentLinkTemplate.BeforeSave;
                return beforeSave;
            }
            set
            {
                this.beforeSave = value;
            }
        }

        /// <summary>
        /// Метод выполняемый после сохранения
        /// </summary>
        [Browsable(true)]
        [DisplayName("После сохранения связи")]
        [Description("Скрипт, выполняемый после сохранения связи")]
        [Category("Скрипты")]
        [Editor("Calculation.Controls.Converters.FormulaEditor, Controls, Version=4.12.0.0, Culture=neutral, PublicKeyToken=null", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        public string AfterSave
        {
            get
            {
                // Same fallback rule as BeforeSave: empty means the parent's script, null is
                // returned unchanged.
                if (afterSave != String.Empty)
                    return afterSave;
                else if (this.ParentLinkTemplate != null)
                    return this.ParentLinkTemplate.AfterSave;
                return afterSave;
            }
            set
            {
                this.afterSave = value;
            }
        }

        /// <summary>
        /// Метод выполняемый перед удалением
        /// </summary>
        [Browsable(true)]
        [DisplayName("Перед удалением связи")]
        [Description("Скрипт, выполняемый перед удалением связи")]
        [Category("Скрипты")]
        [Editor("Calculation.Controls.Converters.FormulaEditor, Controls, Version=4.12.0.0, Culture=neutral, PublicKeyToken=null", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        public string BeforeDelete
        {
            get
            {
                // Same fallback rule as BeforeSave for the delete hook.
                if (beforeDelete != String.Empty)
                    return beforeDelete;
                else if (this.ParentLinkTemplate != null)
                    return this.ParentLinkTemplate.BeforeDelete;
                return beforeDelete;
            }
            set
            {
                this.beforeDelete = value;
            }
        }

        /// <summary>
        /// Метод выполняемый после удаления
        /// </summary>
        [Browsable(true)]
        [DisplayName("После удаления связи")]
        [Description("Скрипт, выполняемый после удаления связи")]
        [Category("Скрипты")]
        [Editor("Calculation.Controls.Converters.FormulaEditor, Controls, Version=4.12.0.0, Culture=neutral, PublicKeyToken=null", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        public string AfterDelete
        {
            get
            {
                // Same fallback rule as BeforeSave for the after-delete hook.
                if (afterDelete != String.Empty)
                    return afterDelete;
                else if (this.ParentLinkTemplate != null)
                    return this.ParentLinkTemplate.AfterDelete;
                return afterDelete;
            }
            set
            {
                this.afterDelete = value;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Resolution order: the link script if it has the method; then, when the link script's
        /// data form name ends with "." plus the script code, the base script; finally the parent
        /// chapter, which must be a ChapterElement. Returns null for a null or empty name.
        /// </summary>
        public object ExecuteScriptMethod(string name, params object[] parameters)
        {
            if (name == null || name == String.Empty)
            {
                return null;
            }
            else
            {
                global::Interfaces.IScript2 script = LinkScript;

                if (script != null && script.HasMethod(name))
                    return script.ExecuteMethod(name, parameters);
                else
                {
                    // When LinkScript is null this test fails and the call goes directly to the
                    // parent chapter.
                    if (script != null && (script as global::Interfaces.IScript).DataFormName.EndsWith("." + ApplicationOptions.ScriptCode))
                    {
                        script = LinkBaseScript;
                        if (script != null && script.HasMethod(name))
                        {
                            return script.ExecuteMethod(name, parameters);
                        }
                    }
                    return (ParentChapter as ChapterElement).ExecuteScriptMethod(name, parameters);
                }

            }
        }

        public override string ToString()
        {
            // ChildChapter resolves lazily, so this also shows the fixed text when ParentChapter
            // is not set yet.
            if (ChildChapter == null)
                return "Неверное свойство";
            else
                return ChildChapter.Caption;
        }
        #endregion

        #region Serialization

        #region IXmlSerializable Members

        public XmlSchema GetSchema()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void ReadXml(XmlReader reader)
        {
            // Attributes must be read first, because ReadStartElement in ReadElements moves the
            // reader past the element that carries them.
            this.ReadAttributes(reader);
            this.ReadElements(reader);
        }

        public void WriteXml(XmlWriter writer)
        {
            this.WriteAttributes(writer);
            this.WriteElements(writer);
        }

        public void ReadAttributes(XmlReader reader)
        {
            // Both id attributes are required; a missing one reaches the Guid constructor as null
            // and throws.
            ChildChapterId = new Guid(reader.GetAttribute("ChildChapterId"));
            // The parent id is read before the form names, so their setters can already compare
            // against a resolved parent.
            ParentLinkTemplateId = new Guid(reader.GetAttribute("ParentLinkTemplateId"));
            string tmp = reader.GetAttribute("FormLinkName");
            if (tmp != null)
                this.FormLinkName = tmp;
            tmp = reader.GetAttribute("FormName");
            if (tmp != null)
                this.FormName = tmp;
            tmp = reader.GetAttribute("LinkTemplateType");
            // The type is stored as its integer value, matching WriteAttributes.
            if (tmp != null)
                LinkTemplateType = (LinkTemplateType)(System.Int32.Parse(tmp));
            tmp = reader.GetAttribute("Inherit");
            if (tmp != null)
                this.Inherit = bool.Parse(tmp);
            // Missing script attributes store null, which the getters return instead of falling
            // back to the parent.
            this.BeforeSave = reader.GetAttribute("BeforeSave");
            this.AfterSave = reader.GetAttribute("AfterSave");
            this.BeforeDelete = reader.GetAttribute("BeforeDelete");
            this.AfterDelete = reader.GetAttribute("AfterDelete");

        }
        public void ReadElements(XmlReader reader)
        { 
            reader.ReadStartElement();
			// Each child element is dispatched to ReadElement; handlers are expected to consume
			// their own element.
			while (reader.NodeType == XmlNodeType.Element)
			{
				string nm = reader.LocalName;
				this.ReadElement(reader);
				// If the reader is still on the same empty element after its handler,
				// ReadStartElement steps past it so the loop moves on.
				if (reader.IsEmptyElement && reader.LocalName == nm)
					reader.ReadStartElement();
			}
            
            // Consumes the closing tag of the template element when one is present.
            if (reader.NodeType == XmlNodeType.EndElement)
                reader.ReadEndElement();
        }

        public void ReadElement(XmlReader reader)
        {
            switch (reader.LocalName)
            {
                case "Permissions":
                    LinkPermissionsList acl = new LinkPermissionsList();
                    acl.ReadXml(reader);
                    // Parent is set after reading, so the loaded list belongs to this template.
                    acl.Parent = this;
                    Permissions = acl;
                    break;
                case "LinkTemplateProperties":
                    ;
                    // Property templates are loaded only for templates without a parent id,
                    // matching WriteElements, which writes them only in that case.
                    if (ParentLinkTemplateId == Guid.Empty)
                    {
                        Properties = new PropertyTemplateList();
                        // Chapter is assigned before ReadXml so the list has its chapter while it
                        // is read.
                        Properties.Chapter = ParentChapter;
                        Properties.ReadXml(reader);
                    }
                    break;
            }
        }

        public void WriteAttributes(XmlWriter writer)
        {
            writer.WriteAttributeString("ChildChapterId", ChildChapterId.ToString());
            writer.WriteAttributeString("ParentLinkTemplateId", ParentLinkTemplateId.ToString());
            // Getters write resolved values, so inherited form names are written too; on reading,
            // a value equal to the parent's is stored as null again.
            if (FormLinkName != null)
                writer.WriteAttributeString("FormLinkName", FormLinkName);
            if (FormName != null)
                writer.WriteAttributeString("FormName", FormName);
            writer.WriteAttributeString("LinkTemplateType", ((int)LinkTemplateType).ToString());
            // bool.ToString gives "True" or "False", which bool.Parse in ReadAttributes accepts.
            writer.WriteAttributeString("Inherit", this.Inherit.ToString());
            // Inherited script texts are written as this template's own, so after a reload they no
            // longer follow later changes to the parent.
            writer.WriteAttributeString("BeforeSave", this.BeforeSave);
            writer.WriteAttributeString("AfterSave", this.AfterSave);
            writer.WriteAttributeString("BeforeDelete", this.BeforeDelete);
            writer.WriteAttributeString("AfterDelete", this.AfterDelete);
        }
        public void WriteElements(XmlWriter writer)
        {
            // Only templates without a parent id write their own properties; inheriting templates
            // take them from the parent.
            if (ParentLinkTemplateId == Guid.Empty)
            {
                writer.WriteStartElement("LinkTemplateProperties");
                Properties.WriteXml(writer);
                writer.WriteEndElement();
            }
            writer.WriteStartElement("Permissions");
            Permissions.WriteXml(writer);
            writer.WriteEndElement();
        }

        #endregion

        #region ISerializable Members

        protected LinkTemplate(SerializationInfo info, StreamingContext context)
        {
            SetObjectData(info, context);
        }
        /// <summary>
        /// Stores only the properties and the two ids; forms, scripts, permissions and sort
        /// settings are not part of this form.
        /// </summary>
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("LinkTemplateProperties", Properties);
            info.AddValue("ChildChapterId", ChildChapterId);
            info.AddValue("ParentLinkTemplateId", ParentLinkTemplateId);
        }


        public virtual void SetObjectData(SerializationInfo info, StreamingContext context)
        {
            ChildChapterId = (Guid)info.GetValue("ChildChapterId", typeof(Guid));
            ParentLinkTemplateId = (Guid)info.GetValue("ParentLinkTemplateId", typeof(Guid));
            Properties = (info.GetValue("LinkTemplateProperties", typeof(PropertyTemplateList))) as PropertyTemplateList;
            // Inside the deserialization constructor ParentChapter is still null, so the parent
            // lookup finds nothing and the own list gets a null chapter.
            Properties.Chapter = ParentChapter;
        }

        #endregion

        #region IRemotable Members

        /// <summary>
        /// Field order here must match Read exactly; SortName and Direction are written through
        /// their getters, so inherited values are written.
        /// </summary>
        public void Write(SerializationWriter writer)
        {
            writer.Write(ChildChapterId);
            writer.Write(ParentLinkTemplateId);
            writer.Write(FormLinkName);
            writer.Write(FormName);
            writer.Write((int)LinkTemplateType);
            writer.Write(Inherit);
            writer.Write(BeforeSave);
            writer.Write(AfterSave);
            writer.Write(BeforeDelete);
            writer.Write(AfterDelete);
            writer.Write(SortName);
            writer.Write((int)Direction);
            if (ParentLinkTemplateId == Guid.Empty)
            {
                writer.WriteRemotableObject(this.Properties);
            }
            writer.WriteRemotableObject(this.Permissions);
            writer.WriteRemotableObject(this.OptimizationOptions);
        }

        public void Read(SerializationReader reader)
        {
            ChildChapterId = reader.ReadGuid();
            ParentLinkTemplateId = reader.ReadGuid();
            // Setters apply while reading, so a form name equal to a resolved parent's is stored
            // as null.
            FormLinkName = reader.ReadString();
            FormName = reader.ReadString();
            LinkTemplateType = (LinkTemplateType)reader.ReadInt32();
            Inherit = reader.ReadBoolean();
            BeforeSave = reader.ReadString();
            AfterSave = reader.ReadString();
            BeforeDelete = reader.ReadString();
            AfterDelete = reader.ReadString();
            // Sort fields exist only in streams whose reader version is at least 4; older streams
            // keep the defaults.
            if (reader.Version >= 4)
            {
                // Ignored by the setter when a parent template resolves at this point.
                SortName = reader.ReadString();
                Direction = (ListSortDirection)reader.ReadInt32();
            }
            // Mirrors Write: properties are present in the stream only when there is no parent id.
            if (ParentLinkTemplateId == Guid.Empty)
            {
                Properties = new PropertyTemplateList();
                Properties.Chapter = ParentChapter;
                reader.ReadObject(Properties);
            }
            // readVersion, assigned through IRemotable.ReadVersion, gates the later fields:
            // permissions above 1, optimization options above 2.
            if ((this as IRemotable).ReadVersion > 1)
            {
                Permissions = new LinkPermissionsList();
                // Parent is assigned both before and after ReadObject, so the list points at this
                // template while and after it is read.
                Permissions.Parent = this;
                reader.ReadObject(Permissions);
                Permissions.Parent = this;
            }

            if ((this as IRemotable).ReadVersion > 2)
            {
                OptimizationOptions = new LinkOptimizationOptions();
                reader.ReadObject(OptimizationOptions);
            }
        }

        /// <summary>
        /// Reported as this type's IRemotable.Version.
        /// </summary>
        readonly int version = 3;
        /// <summary>
        /// Kept as a byte, so assigned values wrap past 255; e.g. 256 becomes 0.
        /// </summary>
        byte readVersion = 0;
        int IRemotable.Version
        {
            get { return version; }
        }


        int IRemotable.ReadVersion
        {
            get
            {
                return readVersion;
            }
            set
            {
                readVersion = (byte)value;
            }
        }

        #endregion

        #endregion
    }
    #region ChapterLinkList

    public class ChapterLinkList : LinkList
    {
        public override bool SearchableLinks
        {
            get
            {
 	             // Always false; the setter ignores assignments.
 	             return false;
            }
            set
            {
            }
        }
        /// <summary>
        /// Calls List&lt;DBObject&gt;.Add directly through the cast, which skips any extra logic in
        /// LinkList's Add.
        /// </summary>
        public override void Add(DBObject l)
        {
            ((List<DBObject>)this).Add(l);
        }
    }


    #endregion
}
