using System;
using System.Collections.Generic;
using Calculation.Database;

namespace Database.Tests
{
	/// <summary>
	/// Row with the fields a chapter's generated row class keeps: a string, a number, a date, a
	/// flag, a guid, binary data and a link, stored and written the way DBWrapperCreator writes them.
	/// </summary>
	public class TestRow : Row
	{
		string name; double price; double qty; double total; DateTime date; bool active; Guid code; byte[] data; Guid owner;
		readonly Dictionary<string, int> recalcIds = new Dictionary<string, int>();

		protected override object GetProperty(string n)
		{
			switch (n)
			{
				case "Name": return name;
				case "Price": return price;
				case "Qty": return qty;
				case "Total": return total;
				case "Date": return date;
				case "Active": return active;
				case "Code": return code;
				case "Data": return data;
				case "Owner": return owner;
			}
			return null;
		}

		protected override void SetProperty(string n, object v)
		{
			switch (n)
			{
				case "Name": name = (string)v; break;
				case "Price": price = Convert.ToDouble(v); break;
				case "Qty": qty = Convert.ToDouble(v); break;
				case "Total": total = Convert.ToDouble(v); break;
				case "Date": date = (DateTime)v; break;
				case "Active": active = (bool)v; break;
				case "Code": code = (Guid)v; break;
				case "Data": data = (byte[])v; break;
				case "Owner": owner = (Guid)v; break;
			}
		}

		protected override Dictionary<string, object> GetProperties()
		{
			Dictionary<string, object> res = new Dictionary<string, object>();
			foreach (string n in new[] { "Name", "Price", "Qty", "Total", "Date", "Active", "Code", "Data" })
				res[n] = GetProperty(n);
			return res;
		}

		public override Guid GetLinkValue(string n)
		{
			return n == "Owner" ? owner : Guid.Empty;
		}

		protected override int GetRecalcId(string n)
		{
			int id;
			return recalcIds.TryGetValue(n, out id) ? id : -1;
		}

		protected override void SetRecalcId(string n, int recalcId)
		{
			recalcIds[n] = recalcId;
		}

		public override void Write(SerializationWriter writer)
		{
			writer.Write((int)Version);
			writer.Write(ParentObjId);
			writer.Write(CreationTime);
			writer.Write(ChangedTime);
			writer.Write((int)ObjectFlags);
			base.Write(writer);
			writer.Write(name);
			writer.Write(price);
			writer.Write(date);
			writer.Write(active);
			writer.Write(code);
			writer.Write(data);
			writer.Write(owner);
		}

		public override void Read(SerializationReader reader)
		{
			Version = (VersionType)reader.ReadInt32();
			ParentObjId = reader.ReadInt32();
			CreationTime = reader.ReadDateTime();
			ChangedTime = reader.ReadDateTime();
			ObjectFlags = (ObjectFlags)reader.ReadInt32();
			base.Read(reader);
			name = reader.ReadString();
			price = reader.ReadDouble();
			date = reader.ReadDateTime();
			active = reader.ReadBoolean();
			code = reader.ReadGuid();
			data = reader.ReadByteArray();
			owner = reader.ReadGuid();
		}
	}
}
