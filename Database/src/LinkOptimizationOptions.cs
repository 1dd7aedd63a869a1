using System;
using System.ComponentModel;
using Service;

namespace Calculation.Database
{
	/// <summary>
	/// Storage options of a link template: own table, and whether the linked objects are checked
	/// for existence on save.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class LinkOptimizationOptions : IRemotable
	{
		bool customTable = false;
		bool? customTable1 = null;
		bool checkExistance = true;
		bool canReplace = true;
		bool canSubstitute = true;
		bool createByDocuments = true;
		bool saveFlags = true;
		private byte readVersion = 0;

		[Browsable(true)]
		[DisplayName("Отдельная таблица")]
		[Description("Отдельная таблица для сохранения связей")]
		[Category("Оптимимизация")]
		[TypeConverter(typeof(CustomBooleanConverter))]
		public bool CustomTable
		{
			get { return customTable; }
			set { customTable = value; }
		}

		/// <summary>
		/// Whether the links already are in a table of their own; null when not known yet.
		/// </summary>
		[Browsable(false)]
		public bool? CustomTable1
		{
			get { return customTable1; }
			set { customTable1 = value; }
		}

		[Browsable(true)]
		[DisplayName("Проверять существование")]
		[Description("Проверять существование объектов связи при сохранении")]
		[Category("Оптимимизация")]
		[TypeConverter(typeof(CustomBooleanConverter))]
		public bool CheckExistance
		{
			get { return checkExistance; }
			set { checkExistance = value; }
		}

		[Browsable(true)]
		[DisplayName("Разрешить замещение")]
		[Description("Разрешить замещение объектов связи")]
		[Category("Оптимимизация")]
		[TypeConverter(typeof(CustomBooleanConverter))]
		public bool CanReplace
		{
			get { return canReplace; }
			set { canReplace = value; }
		}

		[Browsable(true)]
		[DisplayName("Разрешить подстановку")]
		[Description("Разрешить подстановку объектов связи")]
		[Category("Оптимимизация")]
		[TypeConverter(typeof(CustomBooleanConverter))]
		public bool CanSubstitute
		{
			get { return canSubstitute; }
			set { canSubstitute = value; }
		}

		[Browsable(true)]
		[DisplayName("Создавать документами")]
		[Description("Может ли связь создаваться на основе документа")]
		[Category("Оптимимизация")]
		[TypeConverter(typeof(CustomBooleanConverter))]
		public bool CreateByDocuments
		{
			get { return createByDocuments; }
			set { createByDocuments = value; }
		}

		[Browsable(true)]
		[DisplayName("Сохранять флаги")]
		[Description("Сохранять флаги свойств связи")]
		[Category("Оптимимизация")]
		[TypeConverter(typeof(CustomBooleanConverter))]
		public bool SaveFlags
		{
			get { return saveFlags; }
			set { saveFlags = value; }
		}

		public void Write(SerializationWriter writer)
		{
			writer.Write(CustomTable);
			writer.Write(CustomTable1.HasValue);
			writer.Write(CustomTable1 ?? false);
			writer.Write(CheckExistance);
			writer.Write(CanReplace);
			writer.Write(CanSubstitute);
			writer.Write(CreateByDocuments);
			writer.Write(SaveFlags);
		}

		public void Read(SerializationReader reader)
		{
			CustomTable = reader.ReadBoolean();
			bool known = reader.ReadBoolean();
			bool value = reader.ReadBoolean();
			CustomTable1 = known ? (bool?)value : null;
			CheckExistance = reader.ReadBoolean();
			// Version 2 and up carry the replace, substitute, documents and flags options.
			if (readVersion > 1)
			{
				CanReplace = reader.ReadBoolean();
				CanSubstitute = reader.ReadBoolean();
				CreateByDocuments = reader.ReadBoolean();
				SaveFlags = reader.ReadBoolean();
			}
		}

		int IRemotable.Version
		{
			get { return 2; }
		}

		int IRemotable.ReadVersion
		{
			get { return readVersion; }
			set { readVersion = (byte)value; }
		}
	}
}
