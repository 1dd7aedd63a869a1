#if !DNXCORE50
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Service;

namespace Controls.Filters
{
	/// <summary>
	/// Описывает фильтр списка объектов
	/// </summary>
	public class ColumnFilter : IXmlSerializable
	{
		List<string> inVisibleFields = new List<string>();

		/// <summary>
		/// Невидимые поля
		/// </summary>
		public List<string> InVisibleFields
		{
			get { return inVisibleFields; }
			set { inVisibleFields = value; }
		}

		#region Методы обработки строк

		public virtual string GetString()
		{
			MemoryStream ms = new MemoryStream();
			SerializeHelper.Save(ms, this);

			byte[] b = new byte[ms.Length];
			ms.Position = 0;
			ms.Read(b, 0, (int)ms.Length);
			return Convert.ToBase64String(b);
		}

		public virtual ColumnFilter GetObject(string s)
		{
			MemoryStream ms = new MemoryStream(Convert.FromBase64String(s));
			ColumnFilter pFilter = (ColumnFilter)SerializeHelper.Load(ms, typeof(ColumnFilter));

			return (pFilter);
		}




		#endregion

		public ColumnFilter Clone()
		{
			ColumnFilter retVal = new ColumnFilter();
			retVal.InVisibleFields.AddRange(InVisibleFields);

			return retVal;
		}


		#region IXmlSerializable Members

		public System.Xml.Schema.XmlSchema GetSchema()
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public void ReadXml(XmlReader reader)
		{
			reader.ReadStartElement();
			while (reader.NodeType == XmlNodeType.Element)
				ReadElement(reader);

			if (reader.NodeType == XmlNodeType.EndElement)
				reader.ReadEndElement();
		}

		public virtual void ReadElement(XmlReader reader)
		{
			if (reader.LocalName.StartsWith("InVisibleFields"))
			{
				string field = reader.ReadElementString();

				InVisibleFields.Add(field);
			}
		}

		public void WriteXml(XmlWriter writer)
		{
			for (int i = 0; i < InVisibleFields.Count; i++)
			{
				writer.WriteElementString("InVisibleFields", InVisibleFields[i]);
			}
		}


		#endregion
	}
}
#endif
