using System;
using System.Collections.Generic;
using Calculation.Database;
using Service;
using Proizvodstvo.ObjectTypes;

namespace Proizvodstvo.Plugin.Client
{
	public partial class PrHelper
	{
		// A copy of the operation row (the Oper chapter's clone).
		public Row CloneOper(Row oper, bool isNew, bool withChildRows)
		{
			Row clone = new TPHelper().CreateOper(oper);
			if (!withChildRows)
				clone.ChildRows.Clear();
			return clone;
		}

		/// <summary>
		/// Forms the order: every item of it gets its batch (IzdPartia) with copies of the item's own
		/// operations. Items that have batches keep them unless the settings ask to recreate them
		/// (RecreatePartias) or to set their quantity anew (RecreatePartiasKolvo).
		/// </summary>
		public void ConfigureZakaz(ContentObjectRow zakaz, ConfigureZakazSettings settings)
		{
			// the order's items as the schedule reads them: through the links of the order
			ObjectBaseList izdelia = new ObjectBaseList();
			new WrapperWorker().GetAllIzdelia(izdelia, new Dictionary<Row, LinkList>(), zakaz.BaseRow as Row);
			foreach (Row izdelie in izdelia)
			{
				ObjectBaseList partias = izdelie.OwnLinks.FindChapterLinks("IzdPartia").ToObjectsList();
				int kolvo = settings.OnePartiaZakaz && settings.Kolvo > 0 ? settings.Kolvo : ((dynamic)izdelie).Kolvo;
				if (partias.Count > 0 && !settings.RecreatePartias)
				{
					if (settings.RecreatePartiasKolvo)
						foreach (Row p in partias)
							((dynamic)p).Kolvo = kolvo;
					continue;
				}
				foreach (Row p in partias)
				{
					izdelie.RemoveLink(p);
					p.Delete();
				}
				// the batch and its operations lie under the order, linked item -> batch -> operation
				Row partia = Part.ActivePart.FindChapter("IzdPartia").CreateObject() as Row;
				partia.ParentObjId = zakaz.BaseRow.Id;
				((dynamic)partia).Izdelie = izdelie;
				((dynamic)partia).Kolvo = kolvo;
				izdelie.AddLink(partia);
				foreach (Row oper in izdelie.OwnLinks.FindChapterLinks("Oper").ToObjectsList())
					if (((dynamic)oper).IzdPartia == null)
					{
						Row clone = CloneOperToPartia(oper, partia, true);
						clone.ParentObjId = partia.ParentObjId;
						partia.AddLink(clone);
					}
			}
			// the batches' operations numbered (LevelOper), by which the schedule makes each wait for the one before it
			zakaz.SetLevel();
			if (ShowMessages)
				IxsafenMessage.ShowInformation("Заказ " + zakaz.BaseRow.Caption + " сформирован");
		}

		static List<Row> ChildRowsOf(Row row, string chapter)
		{
			List<Row> rows = new List<Row>();
			foreach (DBObject child in row.ChildRows)
			{
				Row r = child as Row;
				if (r != null && !r.Deleted && r.ChapterElement.Type == chapter)
					rows.Add(r);
			}
			return rows;
		}

		/// <summary>
		/// The order's date entries (its ZakazOptions rows) by section or department, then by
		/// operation type (Guid.Empty: every type).
		/// </summary>
		public static Dictionary<Guid, Dictionary<Guid, ZakazOptions>> LoadZakazOptions(Row zakaz)
		{
			var result = new Dictionary<Guid, Dictionary<Guid, ZakazOptions>>();
			foreach (Row r in ChildRowsOf(zakaz, "ZakazOptions"))
			{
				dynamic option = r;
				Row place = (option.Uchastok as Row) ?? (option.Podrazd as Row);
				GetPlaceOptions(result, place)[KeyOf(option.OperType as Row)] = (ZakazOptions)r;
			}
			return result;
		}

		// The entry of a section or department and an operation type; made under the order when it has none.
		public static ZakazOptions GetZakazOptions(Row zakaz, Dictionary<Guid, Dictionary<Guid, ZakazOptions>> options, Row place, Row operType)
		{
			Dictionary<Guid, ZakazOptions> dict = GetPlaceOptions(options, place);
			ZakazOptions option;
			if (!dict.TryGetValue(KeyOf(operType), out option))
			{
				option = (ZakazOptions)Part.ActivePart.FindChapter("ZakazOptions").CreateObject();
				dynamic d = option;
				if (place != null && place.ChapterElement.Type == "Podrazd")
					d.Podrazd = place;
				else
					d.Uchastok = place;
				d.OperType = operType;
				zakaz.AddChildRow(option);
				dict[KeyOf(operType)] = option;
			}
			return option;
		}

		// Saves the date entries of the order that changed since they were worked out.
		public static void UpdateZakazOptions(Row zakaz)
		{
			foreach (Row option in ChildRowsOf(zakaz, "ZakazOptions"))
				if (option.IsChanged)
					option.Save(false);
		}

		static Dictionary<Guid, ZakazOptions> GetPlaceOptions(Dictionary<Guid, Dictionary<Guid, ZakazOptions>> options, Row place)
		{
			Dictionary<Guid, ZakazOptions> dict;
			if (!options.TryGetValue(KeyOf(place), out dict))
				options[KeyOf(place)] = dict = new Dictionary<Guid, ZakazOptions>();
			return dict;
		}

		static Guid KeyOf(Row row)
		{
			return row == null ? Guid.Empty : row.ObjectId;
		}
	}
}
