using System;
using Calculation.Interfaces;
using Service;

namespace Calculation.Database
{
	/// <summary>
	/// System chapter of data collectors; InitNew defines the columns DataCollectorRow reads.
	/// </summary>
	public class DataCollectorChapter : ChapterElement, IType
	{
		public DataCollectorChapter()
		{
		}

		public override Type GetDataType()
		{
			return typeof(DataCollectorRow);
		}

		public override void InitNew()
		{
			base.InitNew();
			// the names its system editor (DataCollectorEditor) binds
			PropertyTemplate prop = new PropertyTemplate("Name", "Наименование");
			prop.Type = PropertyType.String;
			this.Properties.Add(prop);
			// Type of the chapter whose objects the collector gathers.
			prop = new PropertyTemplate("DataChapter", "Раздел");
			prop.Type = PropertyType.String;
			this.Properties.Add(prop);
			prop = new PropertyTemplate("Comment", "Комментарий");
			prop.Type = PropertyType.String;
			this.Properties.Add(prop);
			prop = new PropertyTemplate("AddOnCommit", "Добавлять при применении");
			prop.Type = PropertyType.Boolean;
			this.Properties.Add(prop);
			prop = new PropertyTemplate("AddManual", "Добавлять вручную");
			prop.Type = PropertyType.Boolean;
			this.Properties.Add(prop);
			// ObjectIds of the gathered objects, separated by ';'.
			prop = new PropertyTemplate("DataCollector_Objects", "Объекты");
			prop.Type = PropertyType.Text;
			prop.DigitsCount = 100000000;
			this.Properties.Add(prop);
			ChapterEditMode = EditMode.InBase;
			Type = "DataCollector";
			Caption = "Сборщики данных";
			ProductId = GuidHelper.DataCollector;
		}

		int IType.TypeId
		{
			get { return 4039; }
		}
	}
}
