/*
 * Holds three import flags, of which only ImportAll defaults to true, and stores them as
 * attributes on the current XML element. Neither ReadXml nor WriteXml opens, closes or moves past
 * that element, so the caller handles its start and end.
 */
using System;
using System.ComponentModel;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Globalization;

namespace Calculation.Controls.Service
{
	public class ImportSettings : IXmlSerializable
	{
		private bool importAll = true;
		private bool importPermisions = false;
		private bool importComment = false;

		/// <summary>
		/// The DisplayName attributes give the captions a property grid shows for these flags.
		/// </summary>
		[DisplayName("Импортировать разделы полностью")]
		public bool ImportAll
		{
			get { return importAll; }
			set { importAll = value; }
		}

		[DisplayName("Импортировать разрешения раздела")]
		public bool ImportPermissions
		{
			get { return importPermisions; }
			set { importPermisions = value; }
		}

		[DisplayName("Импортировать описания свойств")]
		public bool ImportComment
		{
			get { return importComment; }
			set { importComment = value; }
		}

    public XmlSchema GetSchema()
    {
      return null;
    }
    public void ReadXml(XmlReader reader)
    {
      // All three attributes must be present: a missing one gives null, and Boolean.Parse throws
      // on null just as on text other than true or false in any letter case.
      ImportAll = Boolean.Parse(reader.GetAttribute("ImportAll"));
      ImportPermissions = Boolean.Parse(reader.GetAttribute("ImportPermissions"));
      ImportComment = Boolean.Parse(reader.GetAttribute("ImportComment"));
    }
    public void WriteXml(XmlWriter writer) 
    {
      writer.WriteAttributeString("ImportAll", ImportAll.ToString(CultureInfo.InvariantCulture));
      writer.WriteAttributeString("ImportPermissions", ImportPermissions.ToString(CultureInfo.InvariantCulture));
      writer.WriteAttributeString("ImportComment", ImportComment.ToString(CultureInfo.InvariantCulture));
    }
  }	
}
