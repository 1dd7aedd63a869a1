/*
 * Defines the common base for report item references. A reference points at a database object by
 * id and chapter type, carries an optional script name run before execution, and holds a free-form
 * map of string attributes. The object is loaded on first access to Object and kept, while setting
 * Object keeps ObjectId and ObjectType in step. Persistence goes through the SaveableItem
 * overrides: id, type and script become XML attributes, and the attribute map becomes one child
 * element. Subclasses extend Execute, GetReferenceValue, Refresh and CopyParams, and Clone relies
 * on CopyParams to duplicate every setting except Owner.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using Calculation.Database;
using QuadeDor.Types;

namespace QuadeDor.Items
{
	public class ReferenceBase : SaveableItem
	{
		#region Поля

		private Guid objectId;
		private string objectType;
		private string beforeExecute = String.Empty;
		private DBObject obj;
		/// <summary>
		/// Stays null until SetAttribute or a read AdditionalAttrs element creates it, so readers
		/// must allow for null.
		/// </summary>
		private Dictionary<string, string> additionalAttrs = null;
		private BaseItem owner;

		#endregion

		#region Свойства

		/// <summary>
		/// Id объекта на который ссылается ссылка
		/// </summary>
		[Browsable(false)]
		public Guid ObjectId
		{
			get
			{
				return objectId;
			}
			set
			{
				objectId = value;
			}
		}

		/// <summary>
		/// Наименование дочернего справочника (таблицы) где хранится объект(например, Service, Contract и т.д.)
		/// </summary>
		[Browsable(false)]
		public string ObjectType 
		{
			get
			{
				return objectType;
			}
			set
			{
				objectType = value;
			}
		}

		/// <summary>
		/// Выполняет копирование свойств объекта ссылки на источник
		/// </summary>
		public virtual void Copy(Reports.Plugin.Reference refer)
		{
			this.Object = refer.Object;
			this.additionalAttrs = refer.additionalAttrs;
		}

		/// <summary>
		/// Группа, которой принадлежит ссылка
		/// </summary>
		[Browsable(false)]
		public BaseItem Owner
		{
			get
			{
				return this.owner;
			}
			set
			{
				this.owner = value;
			}
		}

		[Browsable(false)]
		public DBObject Object 
		{
            get
            {
                // Loads only when nothing is cached and an id is set: it looks up the chapter
                // named by ObjectType and keeps the loaded object for later calls.
                if ((this.obj == null) && (ObjectId != Guid.Empty))
                {
                    Calculation.Database.BaseChapter chapter = Part.GetChapter(ObjectType);
                    this.obj = chapter.LoadObject(ObjectId);
                }
                return this.obj;
            }
            set
            {
                obj = value;
                // Assigning null clears the id and type, so a later get does not reload the old
                // object.
                if (obj != null)
                {
                    this.ObjectId = obj.ObjectId;
                    this.ObjectType = (obj as ObjectBase).Chapter.IChapter.Type;
                }
                else
                {
                    this.ObjectId = Guid.Empty;
                    this.ObjectType = null;
                }
            } 
		}

		public virtual object GetReferenceValue()
		{
			return null;
		}


		public virtual void Refresh()
		{
		}

		[DisplayName("Скрипт"), Description("Скрипт выполняемый перед вызовом ссылки")]
		public string BeforeExecute
		{
			get
			{
				return this.beforeExecute;
			}
			set
			{
				this.beforeExecute = value;
			}
		}
		#endregion


		/// <summary>
		/// Returns null both when no map exists and when the key is absent.
		/// </summary>
		public string GetAttribute(string name)
		{
			if ((additionalAttrs != null)&&(additionalAttrs.ContainsKey(name)))
				return additionalAttrs[name];
			else
				return null;
		}

		public void SetAttribute(string name, string value)
		{
			// The map is created on first write, and a repeated name overwrites the earlier value.
			if(this.additionalAttrs==null)
				this.additionalAttrs = new Dictionary<string,string>();
			this.additionalAttrs[name] = value;
		}

		#region Методы
		public override void WriteAttributes(XmlWriter writer)
		{
			base.WriteAttributes(writer);
			// An empty id and a null type are left out of the XML, so reading them back keeps the
			// defaults.
			if (ObjectId != Guid.Empty)
				writer.WriteAttributeString("ObjectId", ObjectId.ToString());
			if (ObjectType != null)
				writer.WriteAttributeString("ObjectType", ObjectType);
            writer.WriteAttributeString("BeforeExecute", BeforeExecute);
		}

		public override void ReadAttributes(XmlReader reader)
		{
			base.ReadAttributes(reader);
			string tmp = reader.GetAttribute("ObjectId");
			if (tmp != null) ObjectId = new Guid(tmp);
			tmp = reader.GetAttribute("ObjectType");
			if (tmp != null) ObjectType = tmp;
            // Assigned even when the attribute is missing, so the field's empty-string default is
            // replaced.
            BeforeExecute = reader.GetAttribute("BeforeExecute");
		}

		public override void ReadElement(XmlReader reader)
		{
			switch(reader.LocalName)
			{
				case "AdditionalAttrs":
					// Replaces any earlier map, and each attribute of the element becomes one
					// entry.
					additionalAttrs = new Dictionary<string, string>();
					for(int i = 0;i < reader.AttributeCount;i++)
					{
						reader.MoveToAttribute(i);
						additionalAttrs[reader.Name] = reader.Value;
					}
					// Returns the reader from the last attribute to the element node before the
					// caller continues.
					reader.MoveToElement();
					break;
				default:
					base.ReadElement(reader);
					break;
			}
		}

		public override void WriteElements(XmlWriter writer)
		{
			base.WriteElements(writer);
			if (additionalAttrs != null)
			{
				// Mirrors ReadElement: every key becomes an attribute name of one AdditionalAttrs
				// element.
				writer.WriteStartElement("AdditionalAttrs");
				foreach(KeyValuePair<string, string> item in additionalAttrs)
				{
					writer.WriteAttributeString(item.Key, item.Value);
				}
				writer.WriteEndElement();
			}
		}
		/// <summary>
		/// Метод вызывается для выполнения определённого действия ссылки в обработчике
		/// </summary>
		public virtual void Execute()
		{
		}


        /// <summary>
        /// Возвращает дубликат ссылки, которая может быть использована независимо, т.к. будут заполнены все её поля, кроме владельца
        /// </summary>
        public ReferenceBase Clone()
        {
            // Needs a parameterless constructor on the runtime type, and CopyParams then copies
            // each subclass's own settings.
            ReferenceBase res = Activator.CreateInstance(this.GetType()) as ReferenceBase;
            res.CopyParams(this);
            return res;
        }


        /// <summary>
        /// Копирует параметры ссылки источника в данную ссылку
        /// </summary>
        /// <param name="source"> ссылка, содержащая параметры для копирования</param>
        protected virtual void CopyParams(ReferenceBase source)
        {
            // Reading source.Object may trigger its load, and assigning it also sets ObjectType
            // here.
            this.Object = source.Object;
            this.ObjectId = source.ObjectId;
            this.BeforeExecute = source.BeforeExecute;
            // Copies the map into a new dictionary, so the clone and the source do not share
            // attribute edits.
            this.additionalAttrs = source.additionalAttrs == null ? null : new Dictionary<string, string>(source.additionalAttrs);
        }


		#endregion
	}
}
