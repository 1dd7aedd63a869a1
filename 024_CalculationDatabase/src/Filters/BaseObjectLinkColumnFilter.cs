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
				BaseObjectLinkColumnFilter filter = DefaultFilter.Clone() as BaseObjectLinkColumnFilter;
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

		public virtual object Clone()
		{
			BaseObjectLinkColumnFilter clone = Activator.CreateInstance(GetType()) as BaseObjectLinkColumnFilter;
			foreach (Prop prop in VisibleFields)
				clone.VisibleFields.Add(new Prop(prop.Name, prop.Caption, prop.LinkProp) { IsGroup = prop.IsGroup, GroupIndex = prop.GroupIndex });
			clone.ColumnsWidths = new Dictionary<string, double>(ColumnsWidths);
			clone.DefaultFilter = DefaultFilter;
			return clone;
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
				double width;
				if (columnsWidths.TryGetValue(prop.ToString(), out width))
					writer.WriteAttributeString("Width", width.ToString(CultureInfo.InvariantCulture));
				writer.WriteEndElement();
			}
		}
	}
}
