/*
 * Bundles objects, links, properties and import settings as the content of one XML element.
 * WriteXml emits the children in a fixed order. ReadXml accepts them in any order, replaces a
 * member only when its element appears and skips unknown elements, so an absent element leaves
 * that member's default instance.
 */
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using Calculation.Database;
using Calculation.Database.Interfaces;

namespace Calculation.Controls.Service
{
	public class IEObject : IXmlSerializable
	{
		public DBObjectList Objects = new DBObjectList();
		public LinkList Links = new LinkList();
		public BasePropertyList Properties = new BasePropertyList();
		public ImportSettings ImportSettings = new ImportSettings();

		XmlSchema IXmlSerializable.GetSchema()
		{
		  return null;
		}

    public void ReadElement(XmlReader reader)
		{
      // Each known name discards the current instance and lets a fresh one read its own content
      // from the reader.
      switch (reader.LocalName)
      {
        case "Properties":
          Properties = new BasePropertyList();
          Properties.ReadXml(reader);
          break;
        case "Objects":
          Objects = new DBObjectList();
          Objects.ReadXml(reader);
          break;
        case "Links":
          Links = new LinkList();
		  Links.ReadXml(reader);
		  break;
        case "ImportSettings":
            ImportSettings = new ImportSettings();
            ImportSettings.ReadXml(reader);
            break;
      }              
		}

		private static bool IsKnownElement(string name)
		{
			return name == "Properties" || name == "Objects" || name == "Links" || name == "ImportSettings";
		}

		void IXmlSerializable.ReadXml(XmlReader reader)
		{
			// For an empty wrapper element nothing is read and all members keep their current
			// values.
			if (!reader.IsEmptyElement)
			{
				reader.ReadStartElement();
        while (reader.NodeType == XmlNodeType.Element)
        {
          if (!IsKnownElement(reader.LocalName))
          {
            reader.Skip();
            continue;
          }
          ReadElement(reader);
          // A child reader that only reads attributes, as ImportSettings does, leaves the reader
          // on its element; for a self-closing element this call moves past it so the loop does
          // not see it again.
          if (reader.IsEmptyElement) 
            reader.ReadStartElement();
        }
        if (reader.NodeType == XmlNodeType.EndElement) 
          reader.ReadEndElement();
			}			
		}
    
		void IXmlSerializable.WriteXml(XmlWriter writer) 
    {
		writer.WriteStartElement("Objects");
		Objects.WriteXml(writer);
		writer.WriteEndElement();
		writer.WriteStartElement("Links");
		Links.WriteXml(writer);
		writer.WriteEndElement();
		writer.WriteStartElement("Properties");
		Properties.WriteXml(writer);
		writer.WriteEndElement();

		// ImportSettings is optional on output: a null value writes no element, and reading such
		// XML keeps the default instance.
		if (ImportSettings != null)
		{
			writer.WriteStartElement("ImportSettings");
			ImportSettings.WriteXml(writer);
			writer.WriteEndElement();
		}

		}
	}
}
