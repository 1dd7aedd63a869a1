/*
 * Holds per-data-type optimisation switches that are shown in a property grid and persisted in a
 * versioned binary form. Each flag is a plain field behind a property, and LoadedChapters also
 * keeps a parsed, de-duplicated array in step with the raw string. Write always emits every value
 * in the current layout. Read consumes them in the same order and reads the later groups only when
 * ReadVersion is high enough, so ReadVersion must be set before Read is called. IsEmpty reports
 * whether every option still has its initial value.
 */
#define SERVER
#undef LIGHT
#define Xml

namespace Calculation.Database
{
	using System;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.Collections.Generic;
	using System.Xml;
	using System.Xml.Serialization;
    using global::Service;

    /// <summary>
    /// ExpandableObjectConverter lets a property grid show these options as an expandable nested
    /// object under their owner.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
	public class OptimizationOptions : IRemotable
	{
		bool cache = false; //Кешировать на сервере
		bool checkExistance = true; 
		bool customTable = true; //Отдельная таблица для сохранения объектов
		bool saveFlags = true;
		bool deleteVirtual = false;
		int cacheSize = 0;
		string loadedChaps   = ""; //Разделы для которых идет отдельная загрузка принадлежащих объектов
        /// <summary>
        /// Parsed form of loadedChaps, rebuilt only by the LoadedChapters setter; it starts empty
        /// to match the initial empty string.
        /// </summary>
        string[] loadedChaptersList = new string[0];
		bool checkInProperties = true;
		bool checkInLinks = true;
		bool checkInChildRows = true;
        bool createByDocuments = true;
        bool canLock = false;
        bool canSetParentObject = true;
        bool canSetPermissions = false;
        /// <summary>
        /// Layout version of the data about to be read. It is 0 by default, which makes Read take
        /// only the first five values.
        /// </summary>
        byte readVersion = 0;

		[Browsable(true)]
		[DisplayName("Кешировать на сервере")]
		[Description("Кешировать на сервере")]
		[Category("Оптимимизация")]
		[TypeConverter(typeof(CustomBooleanConverter))]
		public bool Cache 
		{
			get {return cache;}
			set {cache = value; }
		}

		[Browsable(true)]
		[DisplayName("Проверять существование объекта")]
		[Description("Проверять существование объекта (Разрешения для объекта не будут учитываться)")]
		[Category("Оптимимизация")]
		[TypeConverter(typeof(CustomBooleanConverter))]
		public bool CheckExistance
		{
			get {return checkExistance;}
			set {checkExistance = value; }
		}




		[Browsable(true)]
		[DisplayName("Отдельная таблица")]
		[Description("Отдельная таблица для сохранения объектов")]
		[Category("Оптимимизация")]
		[TypeConverter(typeof(CustomBooleanConverter))]
		public bool CustomTable 
		{
			get {return customTable;}
			set {customTable = value; }
		}



		[Browsable(true)]
		[DisplayName("Сохранять флаги")]
		[Description("Требуется ли сохранять флаги свойств")]
		[Category("Оптимимизация")]
		[TypeConverter(typeof(CustomBooleanConverter))]
		public bool SaveFlags 
		{
			get {return saveFlags;}
			set {saveFlags = value; }
		}






		[Browsable(true)]
		[DisplayName("Помечать на удаление")]
		[Description("Объект удаляется из БД или просто помечается как удаленный при удалении")]
		[Category("Оптимимизация")]
		[TypeConverter(typeof(CustomBooleanConverter))]
		public bool DeleteVirtual 
		{
			get {return deleteVirtual;}
			set {deleteVirtual = value; }
		}



		/// <summary>
		/// Carries no Browsable or display attributes, so a property grid shows it under its own
		/// name in the default category.
		/// </summary>
		public int CacheSize
		{
			get{return cacheSize;}
			set{cacheSize=value;}
		}

		[Browsable(true)]
		[DisplayName("Загружаемые разделы")]
		[Description("Разделы для которых идет отдельная загрузка принадлежащих объектов, для ускорения работы системы")]
		[Category("Оптимимизация")]
		public string LoadedChapters 
		{
			get {return loadedChaps;}
			// Splits the value on ';' and drops repeated and blank or whitespace-only entries,
			// keeping first-seen order; entries are not trimmed. For example, "A;B;;A; " yields
			// ["A","B"], while " A" stays distinct from "A". A null or empty value gives an empty
			// list, but the raw string keeps the value exactly as given.
			set 
			{
				loadedChaps = value; 
				if(loadedChaps!=null && loadedChaps!=String.Empty)
				{					
					List<string> tmp = new List<string>();
					string[] spl =LoadedChapters.Split(';');
					foreach(string s in spl)
					{
						if(!tmp.Contains(s) && !String.IsNullOrWhiteSpace(s))
						tmp.Add(s);
					}

					loadedChaptersList =tmp.ToArray();
				}
				else
				{
					loadedChaptersList = new string[0];
				}
			}
		}
		[Browsable(false)]
		public string[] LoadedChaptersList 
		{
			get 
			{
				return loadedChaptersList;
			}
		}

		[Browsable(true)]
		[DisplayName("Сохранять свойства")]
		[Description("Сохранять свойства при сдаче изменений")]
		[Category("Оптимимизация")]
		[TypeConverter(typeof(CustomBooleanConverter))]
		public bool CheckInProperties 
		{
			get {return checkInProperties;}
			set {checkInProperties = value; }
		}

		[Browsable(true)]
		[DisplayName("Сохранять связи")]
		[Description("Сохранять связи при сдаче изменений")]
		[Category("Оптимимизация")]
		[TypeConverter(typeof(CustomBooleanConverter))]
		public bool CheckInLinks 
		{
			get {return checkInLinks;}
			set {checkInLinks = value; }
		}

		[Browsable(true)]
		[DisplayName("Сохранять дочерние объекты")]
		[Description("Сохранять дочерние объекты при сдаче изменений")]
		[Category("Оптимимизация")]
		[TypeConverter(typeof(CustomBooleanConverter))]
		public bool CheckInChildRows 
		{
			get {return checkInChildRows;}
			set {checkInChildRows = value; }
		}
		
		/// <summary>
		/// True only when every stored option equals its field initializer. loadedChaps must be
		/// exactly "", so a null string counts as non-empty. ReadVersion and the parsed list are
		/// not compared.
		/// </summary>
		public bool IsEmpty()
		{
			return cacheSize==0 && !cache && loadedChaps=="" && customTable && saveFlags && checkExistance && 
				 checkInChildRows && checkInLinks && checkInProperties && !deleteVirtual && createByDocuments && !canLock && canSetParentObject && !canSetPermissions;
		}
		



        [Browsable(true)]
        [DisplayName("Создавать документами")]
        [Description("Может ли данный объект создаваться на основе документа")]
        [Category("Оптимимизация")]
        [TypeConverter(typeof(CustomBooleanConverter))]
        public bool CreateByDocuments
        {
            get { return createByDocuments; }
            set { createByDocuments = value; }
        }

        [Browsable(true)]
        [DisplayName("Разрешить блокировку")]
        [Description("Разрешить блокировку объектов")]
        [Category("Оптимимизация")]
        [TypeConverter(typeof(CustomBooleanConverter))]
        public bool CanLock
        {
            get { return canLock; }
            set { canLock = value; }
        }


        [Browsable(true)]
        [DisplayName("Разрешить установку владельца")]
        [Description("Разрешить установку владельца")]
        [Category("Оптимимизация")]
        [TypeConverter(typeof(CustomBooleanConverter))]
        public bool CanSetParentObject
        {
            get { return canSetParentObject; }
            set { canSetParentObject = value; }
        }

        

        [Browsable(true)]
        [DisplayName("Разрешить установку разрешений")]
        [Description("Разрешить установку разрешений для объектов типа данных")]
        [Category("Оптимимизация")]
        [TypeConverter(typeof(CustomBooleanConverter))]
        public bool CanSetPermissions
        {
            get { return canSetPermissions; }
            set { canSetPermissions = value; }
        }
		 
		/// <summary>
		/// Always writes all fourteen values in the order Read takes them at ReadVersion 6 or
		/// above, whatever ReadVersion currently holds.
		/// </summary>
		public void Write(SerializationWriter writer)
		{
			writer.Write(Cache);
			writer.Write(CacheSize);
			writer.Write(LoadedChapters);
			writer.Write(CustomTable);
			writer.Write(SaveFlags);
			writer.Write(CheckExistance);
			writer.Write(CheckInProperties);
			writer.Write(CheckInLinks);
			writer.Write(CheckInChildRows);

			writer.Write(DeleteVirtual);
            writer.Write(CreateByDocuments);
            writer.Write(CanLock);
            writer.Write(CanSetParentObject);
            writer.Write(CanSetPermissions);
		}
		/// <summary>
		/// Values go through the property setters, so LoadedChapters rebuilds its parsed list.
		/// Options missing from an older layout keep whatever the object already holds.
		/// </summary>
		public void Read(SerializationReader reader)
		{
			Cache = reader.ReadBoolean();
			CacheSize = reader.ReadInt32();
			LoadedChapters = reader.ReadString();
			CustomTable = reader.ReadBoolean();
			SaveFlags = reader.ReadBoolean();
			// ReadVersion 3 adds CheckExistance, 4 adds the three check-in flags, 5 adds
			// DeleteVirtual and 6 adds the last four flags. For example, with ReadVersion 4 the
			// reader takes nine values, and DeleteVirtual, CreateByDocuments, CanLock,
			// CanSetParentObject and CanSetPermissions are left unchanged.
			if(this.ReadVersion>2)
			{
				CheckExistance = reader.ReadBoolean();
			}

			if(this.ReadVersion>3)
			{
				CheckInProperties = reader.ReadBoolean();
				CheckInLinks = reader.ReadBoolean();
				CheckInChildRows = reader.ReadBoolean();
			}

			
			if(this.ReadVersion>4)
			{
				DeleteVirtual = reader.ReadBoolean();
			}

            if (this.ReadVersion > 5)
            {
                CreateByDocuments = reader.ReadBoolean();
                CanLock = reader.ReadBoolean();
                CanSetParentObject = reader.ReadBoolean();
                CanSetPermissions = reader.ReadBoolean();
            }
            
        }

		
		/// <summary>
		/// Layout version produced by Write; it equals the threshold at which Read takes every
		/// group.
		/// </summary>
		[Browsable(false)]
		public int Version
		{
			get{return 6;}
		}
		
		[Browsable(false)]
		public int ReadVersion
		{
			get
			{
				return readVersion;
			}
			// The cast to byte keeps only the low eight bits, so only values from 0 to 255 are
			// stored unchanged.
			set
			{
				readVersion = (byte)value;
			}
		}
		
	}
}
