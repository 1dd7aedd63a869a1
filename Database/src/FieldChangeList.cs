using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Xml;

namespace Calculation.Database
{
	/// <summary>
	/// List of field name changes with old and new values written as attributes of FieldChange
	/// elements.
	/// </summary>
	public class FieldChangeList:List<FieldChange>,IXmlSerializable
	{
		#region IXmlSerializable Members

		public XmlSchema GetSchema()
		{
			return null;
		}

		public void ReadXml(XmlReader reader)
		{
			if (reader.IsEmptyElement)
				return; // Exit if this is an empty element tag.

			string rootName = reader.LocalName; // Save root tag Name
			reader.ReadStartElement(); // Read past root tag start.
			System.Type t = this.GetType(); // For faster processing later in loop.

			if (reader.NodeType == XmlNodeType.EndElement)
				return; // Stop if there is no data in the root tag.

			// Retrieve each child of root tags as XmlNodes.
			while (reader.Name == "FieldChange")
			{
				bool emptyItem = reader.IsEmptyElement;
				FieldChange fc = new FieldChange();
				fc.Name = reader.GetAttribute("Name");
				fc.OldValue = reader.GetAttribute("OldValue");
				fc.NewValue = reader.GetAttribute("NewValue");
				Add(fc);
				if (emptyItem)
					reader.ReadStartElement();
			}

			// Read past end element tag.
			if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName == rootName)
				reader.ReadEndElement();

		}

		public void WriteXml(XmlWriter writer)
		{
			foreach (FieldChange fc in this)
			{
				// The namespace holds the class full name; ReadXml checks only the element name.
				writer.WriteStartElement("FieldChange", fc.GetType().FullName);
				writer.WriteAttributeString("Name", fc.Name);
				writer.WriteAttributeString("OldValue", fc.OldValue);
				writer.WriteAttributeString("NewValue", fc.NewValue);

				writer.WriteEndElement();
			}
				
		}

		#endregion
	}
}
