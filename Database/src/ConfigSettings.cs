/*
 * Holds named settings and converts them to and from XML. Each entry is written as an element with
 * the prefix "Object", the key as its local name and the value's full type name as its namespace.
 * Reading turns that namespace back into a type, creates an instance and lets it read its own
 * content.
 */
namespace Calculation.Database
{
	using System;
	using System.Collections.Generic;
	using System.Data.OleDb;
	using System.Data.Odbc;
	using System.Xml;
	using System.Xml.Serialization;

	#region ConfigSettings
	///<summary>
	/// コンフィグの設定内容を保持。
	///</summary>
	internal class ConfigSettings : Dictionary<string, object>, IXmlSerializable
	{
		#region Methods

		#region IXmlSerializable
		System.Xml.Schema.XmlSchema IXmlSerializable.GetSchema()
		{
			throw new Exception("The method or operation is not implemented.");
		}

		void IXmlSerializable.ReadXml(XmlReader reader)
		{
			if (!reader.IsEmptyElement)
			{
				string startName = reader.LocalName;
				reader.ReadStartElement();
				Type type = this.GetType();
				if (reader.NodeType == XmlNodeType.EndElement)
				{
					reader.ReadEndElement();
					return;
				}
				// The loop stops at the first node that is not an Object-prefixed element, and a
				// duplicate key makes Add throw.
				while (reader.NodeType == XmlNodeType.Element && reader.Prefix == "Object")
				{
					bool isEmptyElement = reader.IsEmptyElement;
					object item = Activator.CreateInstance(ResolveItemType(reader.NamespaceURI));
					string key = reader.LocalName;
					(item as IXmlSerializable).ReadXml(reader);
					Add(key, item);
					if (isEmptyElement)
					{
						// An empty item element is consumed here, after the item's own ReadXml has
						// run.
						reader.ReadStartElement();
					}
				}
				if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName == startName)
				{
					reader.ReadEndElement();
				}
			}
			else
			{
				// An empty root element holds no settings, so the reader just moves past it.
				reader.Read();
			}
		}

		void IXmlSerializable.WriteXml(XmlWriter writer)
		{
			foreach (string key in this.Keys)
			{
				object item = this[key];

				writer.WriteStartElement("Object", key, item.GetType().FullName);
				(item as IXmlSerializable).WriteXml(writer);
				writer.WriteEndElement();
			}
		}

		private static Type ResolveItemType(string typeName)
		{
			Type itemType = string.IsNullOrEmpty(typeName) ? null : Type.GetType(typeName);
			// Only a concrete IXmlSerializable type whose full name matches the written name is
			// accepted.
			if (itemType == null
				|| itemType.FullName != typeName
				|| itemType.IsAbstract
				|| !typeof(IXmlSerializable).IsAssignableFrom(itemType))
			{
				throw new XmlException("Unsupported setting type: " + typeName);
			}
			return itemType;
		}
		#endregion // IXmlSerializable

		#endregion
	}
	#endregion // ConfigSettings
}
