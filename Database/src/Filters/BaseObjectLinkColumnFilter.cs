using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Service;

namespace Calculation.Database.Filters
{
	/// <summary>
	/// The visible columns of an object or link grid and their relative widths. Stored as Base64 of
	/// its XML form.
	/// </summary>
	public class BaseObjectLinkColumnFilter : IXmlSerializable, ICloneable
	{
		private List<Prop> visibleFields = new List<Prop>();
		private Dictionary<string, double> columnsWidths = new Dictionary<string, double>();
		private BaseObjectLinkColumnFilter defaultFilter;

		public List<Prop> VisibleFields
		{
			get { return visibleFields; }
			set { visibleFields = value; }
		}

		/// <summary>
		/// Width share of each column, keyed by Prop.ToString().
		/// </summary>
		public Dictionary<string, double> ColumnsWidths
		{
			get { return columnsWidths; }
			set { columnsWidths = value; }
		}

		/// <summary>
		/// Filter LoadDefaults takes its columns from; not stored.
		/// </summary>
		public BaseObjectLinkColumnFilter DefaultFilter
		{
			get { return defaultFilter; }
			set { defaultFilter = value; }
		}

		/// <summary>
		/// Fills the columns for obj: the default filter's when it has any, else the caption alone.
		/// </summary>
		public virtual void LoadDefaults(DBObject obj)
		{
			if (DefaultFilter != null && DefaultFilter.VisibleFields.Count > 0)
			{
				BaseObjectLinkColumnFilter filter = DefaultFilter.Clone();
				VisibleFields = filter.VisibleFields;
				ColumnsWidths = filter.ColumnsWidths;
				return;
			}
			VisibleFields = new List<Prop>();
			ColumnsWidths = new Dictionary<string, double>();
			Prop prop = new Prop("Caption", false);
			VisibleFields.Add(prop);
			ColumnsWidths[prop.ToString()] = 1.0;
		}

		public virtual string GetString()
		{
			IxsafenStream stream = new IxsafenStream();
			SerializeHelper.Save(stream, this);
			return Convert.ToBase64String(stream.ToArray());
		}

		public virtual BaseObjectLinkColumnFilter GetObject(string s)
		{
			IxsafenStream stream = new IxsafenStream(Convert.FromBase64String(s));
			return SerializeHelper.Load(stream, GetType()) as BaseObjectLinkColumnFilter;
		}

		/// <summary>
		/// The columns are grouped into bands.
		/// </summary>
		public bool HasGroups
		{
			get { return visibleFields.Exists(p => p.IsGroup); }
		}

		/// <summary>
		/// The number of lines the bands show their columns in.
		/// </summary>
		public int LevelsCount
		{
			get
			{
				int count = 0;
				foreach (Prop prop in visibleFields)
					if (prop.Level + 1 > count)
						count = prop.Level + 1;
				return count;
			}
		}

		public virtual BaseObjectLinkColumnFilter Clone()
		{
			BaseObjectLinkColumnFilter clone = Activator.CreateInstance(GetType()) as BaseObjectLinkColumnFilter;
			foreach (Prop prop in VisibleFields)
				clone.VisibleFields.Add(prop.Copy());
			clone.ColumnsWidths = new Dictionary<string, double>(ColumnsWidths);
			clone.DefaultFilter = DefaultFilter;
			return clone;
		}

		object ICloneable.Clone()
		{
			return Clone();
		}

		public XmlSchema GetSchema()
		{
			return null;
		}

		public virtual void ReadXml(XmlReader reader)
		{
			visibleFields = new List<Prop>();
			columnsWidths = new Dictionary<string, double>();
			if (reader.IsEmptyElement)
			{
				reader.Read();
				return;
			}
			reader.ReadStartElement();
			while (reader.NodeType == XmlNodeType.Element)
			{
				if (reader.LocalName == "Prop")
				{
					Prop prop = new Prop(reader.GetAttribute("Name"), reader.GetAttribute("Caption"), reader.GetAttribute("LinkProp") == "true");
					prop.IsGroup = reader.GetAttribute("IsGroup") == "true";
					prop.Field = reader.GetAttribute("Field") == "true";
					prop.Visible = reader.GetAttribute("Visible") != "false";
					string value = reader.GetAttribute("GroupIndex");
					if (value != null)
						prop.GroupIndex = int.Parse(value, CultureInfo.InvariantCulture);
					value = reader.GetAttribute("Frozen");
					if (value != null)
						prop.Frozen = (FrozenType)Enum.Parse(typeof(FrozenType), value);
					value = reader.GetAttribute("Bold");
					if (value != null)
						prop.Bold = value == "true";
					value = reader.GetAttribute("EnableEdit");
					if (value != null)
						prop.EnableEdit = value == "true";
					value = reader.GetAttribute("Index");
					if (value != null)
						prop.Index = int.Parse(value, CultureInfo.InvariantCulture);
					value = reader.GetAttribute("Level");
					if (value != null)
						prop.Level = int.Parse(value, CultureInfo.InvariantCulture);
					value = reader.GetAttribute("SumType");
					if (value != null)
						prop.SumType = (SumType)Enum.Parse(typeof(SumType), value);
					value = reader.GetAttribute("SummaryItemType");
					if (value != null)
						prop.SummaryItemType = (SummaryFunction)Enum.Parse(typeof(SummaryFunction), value);
					value = reader.GetAttribute("SummaryDisplayFormat");
					if (value != null)
						prop.SummaryDisplayFormat = value;
					string width = reader.GetAttribute("Width");
					if (width != null)
						columnsWidths[prop.ToString()] = double.Parse(width, CultureInfo.InvariantCulture);
					visibleFields.Add(prop);
				}
				reader.Skip();
			}
			reader.ReadEndElement();
		}

		public virtual void WriteXml(XmlWriter writer)
		{
			foreach (Prop prop in visibleFields)
			{
				writer.WriteStartElement("Prop");
				writer.WriteAttributeString("Name", prop.Name);
				writer.WriteAttributeString("Caption", prop.Caption ?? "");
				if (prop.LinkProp)
					writer.WriteAttributeString("LinkProp", "true");
				if (prop.IsGroup)
					writer.WriteAttributeString("IsGroup", "true");
				if (prop.Field)
					writer.WriteAttributeString("Field", "true");
				if (!prop.Visible)
					writer.WriteAttributeString("Visible", "false");
				if (prop.GroupIndex >= 0)
					writer.WriteAttributeString("GroupIndex", prop.GroupIndex.ToString(CultureInfo.InvariantCulture));
				if (prop.Frozen != FrozenType.None)
					writer.WriteAttributeString("Frozen", prop.Frozen.ToString());
				if (prop.Bold.HasValue)
					writer.WriteAttributeString("Bold", prop.Bold.Value ? "true" : "false");
				if (prop.EnableEdit.HasValue)
					writer.WriteAttributeString("EnableEdit", prop.EnableEdit.Value ? "true" : "false");
				if (prop.Index != 0)
					writer.WriteAttributeString("Index", prop.Index.ToString(CultureInfo.InvariantCulture));
				if (prop.Level != 0)
					writer.WriteAttributeString("Level", prop.Level.ToString(CultureInfo.InvariantCulture));
				if (prop.SumType != SumType.None)
				{
					writer.WriteAttributeString("SumType", prop.SumType.ToString());
					writer.WriteAttributeString("SummaryItemType", prop.SummaryItemType.ToString());
					writer.WriteAttributeString("SummaryDisplayFormat", prop.SummaryDisplayFormat);
				}
				double width;
				if (columnsWidths.TryGetValue(prop.ToString(), out width))
					writer.WriteAttributeString("Width", width.ToString(CultureInfo.InvariantCulture));
				writer.WriteEndElement();
			}
		}
	}
}
