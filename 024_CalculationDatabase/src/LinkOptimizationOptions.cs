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

		public void Write(SerializationWriter writer)
		{
			writer.Write(CustomTable);
			writer.Write(CustomTable1.HasValue);
			writer.Write(CustomTable1 ?? false);
			writer.Write(CheckExistance);
		}

		public void Read(SerializationReader reader)
		{
			CustomTable = reader.ReadBoolean();
			bool known = reader.ReadBoolean();
			bool value = reader.ReadBoolean();
			CustomTable1 = known ? (bool?)value : null;
			CheckExistance = reader.ReadBoolean();
		}

		int IRemotable.Version
		{
			get { return 1; }
		}

		int IRemotable.ReadVersion
		{
			get { return readVersion; }
			set { readVersion = (byte)value; }
		}
	}
}
