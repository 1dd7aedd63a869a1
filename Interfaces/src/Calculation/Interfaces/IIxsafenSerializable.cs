/*
 * Hand-written XML serialization split into attribute and element passes over an XmlReader or
 * XmlWriter, plus ReadElement for a single element.
 */
using System.Xml;

namespace Calculation.Interfaces
{
	public interface IIxsafenSerializable
	{
		/// <summary>
		/// XmlReader is forward-only and attributes sit on the start tag, so attributes must be
		/// read before moving into the elements; XmlWriter likewise accepts attributes only before
		/// any child content.
		/// </summary>
		void ReadAttributes(XmlReader reader);
		void ReadElements(XmlReader reader);
		void WriteAttributes(XmlWriter writer);
		void WriteElements(XmlWriter writer);
		void ReadElement(XmlReader reader);
	}
}
