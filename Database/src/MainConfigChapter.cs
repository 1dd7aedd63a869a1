/*
 * Holds configuration-wide settings on a chapter: a version, help text, default property
 * templates, default link templates, default contexts and optimization options keyed by chapter
 * Guid. GetObject appends these after the base chapter's bytes. SetObject reads them back in the
 * same order, reads the newer blocks only when the versions allow, and falls back to an older
 * saver format on any failure. The XML and ISerializable overrides each carry part of the same
 * data, and GetProperties1 limits the property grid to three entries.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using System.Xml.Serialization;
using System.Xml;
using System.Xml.Schema;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

using Calculation.Database.Service;
using Calculation.Interfaces;
using Calculation.Service;
using Service;

namespace Calculation.Database
{
	[Serializable()]
	public class MainConfigChapter : BaseChapter, IType, IRemotable
	{
		PropertyTemplateList defaultProps = null;
		System.Version configVersion = new Version(1,0,0,0);
        string info = "";
        LinkTemplateList defaultLinks = null;
        ChapterContextList defaultContexts = new ChapterContextList();

        public MainConfigChapter() : base()
		{
		}

		public PropertyTemplateList DefaultProps
		{
			get
			{
				if (defaultProps == null)
					defaultProps = new PropertyTemplateList();
				return defaultProps;
			}
			// Needs a non-null list, since it sets the list's Chapter right after storing it.
			set
			{
				defaultProps = value;
				defaultProps.Chapter = this;
			}
		}

		#region Свойства ChapterParams
		[Category("Общие")]
		[DisplayName("Версия")]
		[Description("Версия конфигурации")]
		[Browsable(false)]
		public System.Version ConfigVersion
		{
			get
			{
				return configVersion;
			}
			set
			{
				configVersion = value;
			}
		}

        [Category("Общие")]
        [DisplayName("Текст справки")]
        [Editor("Calculation.Controls.Converters.ConfigInfoEditor, Controls, Version=4.12.0.0, Culture=neutral, PublicKeyToken=null", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        [TypeConverter(typeof(Calculation.Database.Service.ConfigInfoConverter))]
        public string ConfigInfo
        {
            get
            {
                return info;
            }
            set
            {
                info = value;
            }
        }

        /// <summary>
        /// String form shown in the grid in place of the hidden ConfigVersion; the setter parses
        /// through Version(string), so "1.2" gives version 1.2 and a malformed string throws.
        /// </summary>
        [Category("Общие")]
		[DisplayName("Версия")]
		[Description("Версия конфигурации")]
		public string ConfigVersionVisual
		{
			get
			{
				return ConfigVersion.ToString();
			}
			set
			{
				ConfigVersion = new System.Version(value);
			}
		}

		public LinkTemplateList DefaultLinks
		{
			get
			{
				if (defaultLinks == null)
					defaultLinks = new LinkTemplateList();
				return defaultLinks;
			}
			// Unlike the other two list setters this one does not link the list to the chapter, so
			// SetObject and ReadElement set ParentChapter themselves.
			set
			{
				defaultLinks = value;
			}
		}

        public ChapterContextList DefaultContexts
        {
            get
            {
                return defaultContexts;
            }
            set
            {
                defaultContexts = value;
                if (defaultContexts != null)
                {
                    defaultContexts.ParentChapter = this;
                }
            }
        }
		#endregion

		#region Overrides for PropertyGridEx
		/// <summary>
		/// Replaces the whole property set with ConfigVersionVisual, ConfigInfo and
		/// OptimizationOptionsDict, each wrapped in a CustomPropDescriptor; they become read-only
		/// only when both CanEdit() and AllowEditing are false.
		/// </summary>
		protected override PropertyDescriptorCollection GetProperties1(params Attribute[] attributes)
		{
			PropertyDescriptorCollection col = System.ComponentModel.TypeDescriptor.GetProperties(GetType(), attributes);
			PropertyDescriptor[] nativeDescs = null;
			// Набор объектовых свойств
			List<PropertyDescriptor> descs = new List<PropertyDescriptor>();
			bool editable = CanEdit();

			for (int i = 0; i < col.Count; i++)
			{
				string name = col[i].Name;
				if (col[i].Name == "ConfigVersionVisual" || name == "ConfigInfo" || name == "OptimizationOptionsDict")
				{
					CustomPropDescriptor cpd = new CustomPropDescriptor(col[i], this);
					descs.Add(cpd);
					if (!editable && !this.AllowEditing)
						cpd.SetReadOnly(true);
				}
			}
			nativeDescs = new PropertyDescriptor[descs.Count];
			descs.CopyTo(nativeDescs);
			col = new PropertyDescriptorCollection(nativeDescs);
			return col;
		}


		#endregion


		#region Реализация абстрактных методов DBObject

		/// <summary>
		/// Получить представление объекта
		/// </summary>
		public override byte[] GetObject()
		{
			// SetObject compares reader.Version against 101 and 102 to decide whether the contexts
			// and options blocks that follow the lists are read.
			SerializationWriter writer = SerializationWriter.GetWriter(102);
			byte[] bin = base.GetObject();
			writer.Write(bin);
			writer.Write(ConfigVersion.ToString());
			writer.Write(ConfigInfo);
			writer.WriteRemotableObject(DefaultProps);
            writer.WriteRemotableObject(this.DefaultLinks);
            writer.WriteRemotableObject(this.DefaultContexts);
            // Goes over the dictionary twice, because the count has to come before the entries and
            // empty options are left out; three entries with one empty write 2 and then two
            // key/value pairs.
            IEnumerator<KeyValuePair<Guid, OptimizationOptions>> iter = OptimizationOptionsDict.GetEnumerator();
            int count = 0;
            while (iter.MoveNext())
            {
                if (!iter.Current.Value.IsEmpty())
                {
                    count++;
                }
            }
            writer.Write(count);
            iter = OptimizationOptionsDict.GetEnumerator();
            while (iter.MoveNext())
            {
                if (!iter.Current.Value.IsEmpty())
                {
                    writer.Write(iter.Current.Key);
                    writer.WriteRemotableObject(iter.Current.Value);
                }
            }

            return writer.GetStream();
		}

		/// <summary>
		/// Восстановить объект из байтового потока
		/// </summary>
		public override void SetObject(byte[] obj)
		{
			try
			{
				// Fields are read in exactly the order GetObject writes them, so changing the
				// order on either side shifts every later field.
				SerializationReader reader = SerializationReader.GetReader(obj);
				byte[] bin = reader.ReadByteArray();
				base.SetObject(bin);
				ConfigVersion = new Version(reader.ReadString());
				ConfigInfo = reader.ReadString();

				DefaultProps = new PropertyTemplateList();
				reader.ReadObject(DefaultProps);
				// Templates are re-sorted after each load, here and in the XML and ISerializable
				// readers.
				DefaultProps.Sort(new PropertyTemplateComparer());

                DefaultLinks = new LinkTemplateList();
                DefaultLinks.ParentChapter = this;
                reader.ReadObject(DefaultLinks);

                DefaultContexts = new ChapterContextList();
                DefaultContexts.ParentChapter = this;
                // Both ReadVersion and the reader's version have to allow a block; data without
                // the block leaves DefaultContexts empty and OptimizationOptionsDict untouched.
                if (((IRemotable)this).ReadVersion > 1 && reader.Version >= 101)
                {
                    reader.ReadObject(DefaultContexts);
                }
                if (((IRemotable)this).ReadVersion > 1 && reader.Version >= 102)
                {
                    int cnt = reader.ReadInt32();
                    int i = 0;
                    while (i < cnt)
                    {
                        // A failed option entry is passed on to the outer handler, since the
                        // reader would be out of step for the entries after it.
                        try
                        {
                            Guid key = reader.ReadGuid();
                            OptimizationOptions obj1 = new OptimizationOptions();
                            reader.ReadObject(obj1);
                            // Entries are merged into the existing dictionary: a matching key is
                            // overwritten, and keys that are absent from the data stay.
                            OptimizationOptionsDict[key] = obj1;
                        }
                        catch 
                        {
                            throw;
                        }
                        i++;
                    }
                }
            }
			catch
			{
                // Any failure above, including a rethrown option entry, makes the whole buffer be
                // read again in the older format, and MainConfigChapterSaver fills this chapter;
                // fields the failed attempt already set keep their values unless the saver
                // overwrites them.
                IxsafenStream stream = new IxsafenStream(obj); // для старого формата Service.IxsafenStream
                MainConfigChapterSaver saver = (MainConfigChapterSaver)SerializeHelper.Load(stream, typeof(MainConfigChapterSaver));
				saver.SetValuesToChapter(this);
			}
		}


        /// <summary>
        /// Настройки оптимизации
        /// Ключ (Guid) глав
        /// </summary>
        [Browsable(true)]
        public Dictionary<Guid, OptimizationOptions> OptimizationOptionsDict
        {
            get { return optimizationOptionsDict; }
            set { optimizationOptionsDict = value; }
        }
        Dictionary<Guid, OptimizationOptions> optimizationOptionsDict = new Dictionary<Guid, OptimizationOptions>();

        /// <summary>
        /// The extra fields travel only through GetObject and SetObject; this override and Read
        /// pass straight to the base.
        /// </summary>
        public override void Write(SerializationWriter writer)
        {
            base.Write(writer);
        }

        public override void Read(SerializationReader reader)
        {
            base.Read(reader);
        }

        #endregion

        #region Overrides for xml

        public override void WriteAttributes(XmlWriter writer)
        {
            base.WriteAttributes(writer);
            writer.WriteAttributeString("ConfigVersion", ConfigVersion.ToString());
            writer.WriteAttributeString("Info", ConfigInfo.ToString());
        }
        /// <summary>
        /// An attribute that is absent leaves the current version or help text unchanged.
        /// </summary>
        public override void ReadAttributes(XmlReader reader)
        {
            base.ReadAttributes(reader);
            string str = reader.GetAttribute("ConfigVersion");
            if (str != null) ConfigVersion = new Version(str);
            str = reader.GetAttribute("Info");
            if (str != null) ConfigInfo = str;
        }

        /// <summary>
        /// Writes the three template lists as named wrapper elements before the base elements;
        /// OptimizationOptionsDict is not written.
        /// </summary>
        public override void WriteElements(XmlWriter writer)
        {
            writer.WriteStartElement("DefaultProps");
            DefaultProps.WriteXml(writer);
            writer.WriteEndElement();
            writer.WriteStartElement("DefaultLinks");
            DefaultLinks.WriteXml(writer);
            writer.WriteEndElement();
            writer.WriteStartElement("DefaultContexts");
            DefaultContexts.WriteXml(writer);
            writer.WriteEndElement();
            base.WriteElements(writer);
        }

        /// <summary>
        /// Dispatches on the element name, so the lists may appear in any order; each list is
        /// linked to this chapter before it reads its items.
        /// </summary>
        public override void ReadElement(XmlReader reader)
        {
            switch (reader.LocalName)
            {
                case "DefaultProps":
                    DefaultProps = new PropertyTemplateList();
                    DefaultProps.ReadXml(reader);
                    DefaultProps.Sort(new PropertyTemplateComparer());
                    break;
                case "DefaultLinks":
                    DefaultLinks = new LinkTemplateList();
                    DefaultLinks.ParentChapter = this;
                    DefaultLinks.ReadXml(reader);
                    break;
                case "DefaultContexts":
                    DefaultContexts = new ChapterContextList();
                    DefaultContexts.ParentChapter = this;
                    DefaultContexts.ReadXml(reader);
                    break;
                default:
                    base.ReadElement(reader);
                    break;
            }
        }
        #endregion

        #region Реализация ISerialized
        protected MainConfigChapter(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {

        }
        /// <summary>
        /// Adds only DefaultProps and DefaultLinks ahead of the base data.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("DefaultProps", DefaultProps);
            info.AddValue("DefaultLinks", DefaultLinks);
            base.GetObjectData(info, context);
        }
        public override void SetObjectData(SerializationInfo info, StreamingContext context)
        {
            DefaultProps = info.GetValue("DefaultProps", typeof(PropertyTemplateList)) as PropertyTemplateList;
            DefaultProps.Sort(new PropertyTemplateComparer());
            DefaultLinks = info.GetValue("DefaultLinks", typeof(LinkTemplateList)) as LinkTemplateList;
            base.SetObjectData(info, context);
        }

        #endregion

        /// <summary>
        /// The number BaseChapterList stores to recreate this type.
        /// </summary>
        int IType.TypeId
        {
            get
            {
                return 4000;
            }
        }
    }
}
