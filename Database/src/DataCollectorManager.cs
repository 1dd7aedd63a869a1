using System;

namespace Calculation.Database
{
	/// <summary>
	/// Puts rows into the data collectors that gather their chapter type.
	/// </summary>
	public class DataCollectorManager
	{
		public IDatabaseConnector Connector { get; set; }

		/// <summary>
		/// Adds row to every collector of its part whose chapter type is the row's; with save each
		/// collector that changed is saved at once.
		/// </summary>
		public void AddRowToData(Row row, bool save)
		{
			if (row == null || row is DataCollectorRow || row.Part == null || row.Chapter == null)
				return;
			BaseChapter collectors = row.Part.FindChapter(global::Service.GuidHelper.DataCollector);
			if (collectors == null)
				return;
			string type = row.Chapter.IChapter.Type;
			foreach (DBObject obj in collectors.GetRows())
			{
				DataCollectorRow collector = obj as DataCollectorRow;
				if (collector == null || collector.CollectedChapterType != type)
					continue;
				if (collector.AddObject(row) && save)
					(Connector ?? collector.Connector).SaveRow(collector);
			}
		}
	}
}
