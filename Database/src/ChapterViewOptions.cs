/*
 * Holds a view's filter and display settings and carries them in three forms. These are a
 * versioned binary stream through IRemotable, XML attributes, and a Base64 string of
 * SerializeHelper output. At version 2 the stream also carries CheckedFilterList, which Read takes
 * only when ReadVersion is above 1. ReadVersion must therefore hold the incoming data's version
 * before Read runs. There is no child XML content: WriteElements writes nothing and ReadElement
 * ignores its input.
 */
using System;
using Calculation.Interfaces;
using System.Xml;
using System.Xml.Serialization;

namespace Calculation.Database
{
	/// <summary>
	/// Summary description for ChapterViewOptions.
	/// </summary>
	public class ChapterViewOptions : IRemotable,IXmlSerializable,IIxsafenSerializable
	{
		public virtual string GetString()
		{			
			System.IO.MemoryStream stream=new System.IO.MemoryStream();
			global::Service.SerializeHelper.Save(stream,this);
			byte[] buffer=new byte[stream.Length];
			// Rewound before copying because reading starts at the current position. The whole
			// stream is then converted to Base64.
			stream.Position=0;
			stream.Read(buffer,0,(int)stream.Length);
			return Convert.ToBase64String(buffer);
		}
		
		public static ChapterViewOptions GetObject(string s)
		{
			// FromBase64String throws FormatException on text that is not valid Base64.
			System.IO.MemoryStream stream=new System.IO.MemoryStream(Convert.FromBase64String(s));
			return (ChapterViewOptions)global::Service.SerializeHelper.Load(stream,typeof(ChapterViewOptions));
		}

		private string filterName="";

		public string FilterName
		{
			get
			{
				return filterName;
			}
			set
			{
				filterName=value;
			}
		}

		private int readVersion=0;

		private string filterOptions="";
		/// <summary>
		/// The default is the enum member's name as text, not its number.
		/// </summary>
		private string versionsSelector=VersionsSelectorEnum.ShowBaseVersions.ToString();

		public string FilterOptions
		{
			get
			{
				return filterOptions;
			}
			set
			{
				filterOptions=value;
			}
		}

		public string VersionsSelector
		{
			get{return versionsSelector;}
			set{versionsSelector=value;}
		}

		private bool showWithParent=false;
	
		public bool ShowWithParent
		{
			get{return showWithParent;}
			set{showWithParent=value;}
		}

		private string strUncheckedStatusList="";

		// Не одобренные статусы
		public string UncheckedStatusList
		{
			get
			{
				return strUncheckedStatusList;
			}
			set
			{
				strUncheckedStatusList=value;
			}
		}

		private string checkedFilterList="";

		public string CheckedFilterList
		{ 
			get
			{
				return checkedFilterList;
			}
			set
			{
				// Null becomes an empty string, so a missing XML attribute leaves "" here and
				// WriteAttributes can call ToString on it.
				if (value==null) value = "";
				checkedFilterList = value;
			}
		}

		#region IRemotable Members

		public int Version
		{
			get
			{
				return 2;
			}
		}

		public int ReadVersion
		{
			get{return readVersion;}
			set{	readVersion=value;}
		}
		
		public void Write(SerializationWriter writer)
		{
			writer.Write(FilterName);
			writer.Write(FilterOptions);
			writer.Write(VersionsSelector);
			writer.Write(ShowWithParent);
			writer.Write(UncheckedStatusList);
			writer.Write(CheckedFilterList);
		}

		public void Read(SerializationReader reader)
		{
			// Fields are read in the order Write puts them. A version 1 stream ends after
			// UncheckedStatusList, so CheckedFilterList keeps its current value.
			FilterName	= reader.ReadString();
			FilterOptions	= reader.ReadString();
			VersionsSelector=reader.ReadString();
			ShowWithParent=reader.ReadBoolean();
			UncheckedStatusList=reader.ReadString();
			if (ReadVersion>1) CheckedFilterList=reader.ReadString();
		}

		#endregion

		#region IXmlSerializable Members

		public System.Xml.Schema.XmlSchema GetSchema()
		{
			return null;
		}

		public void ReadXml(XmlReader reader)
		{
			ReadAttributes(reader);
			ReadElements(reader);
		}

		public void WriteXml(XmlWriter writer)
		{
			WriteAttributes(writer);
			WriteElements(writer);
		}

		public void ReadAttributes(XmlReader reader)
		{
				FilterName=reader.GetAttribute("FilterName");
				FilterOptions=reader.GetAttribute("FilterOptions");
				VersionsSelector=reader.GetAttribute("VersionsSelector");
                // bool.Parse throws if the attribute is missing. The other string attributes
                // become null when missing.
                ShowWithParent = bool.Parse(reader.GetAttribute("ShowWithParent"));
				UncheckedStatusList=reader.GetAttribute("UncheckedStatusList");
				CheckedFilterList=reader.GetAttribute("CheckedFilterList");
		}

		public void ReadElements(XmlReader reader)
		{
			// An element written by WriteXml has no content, so usually only the else branch runs
			// and Read moves past the empty element.
			if (!reader.IsEmptyElement)
			{
				reader.ReadStartElement();
				while(reader.NodeType==XmlNodeType.Element)
				{
					string lname=reader.LocalName;
					this.ReadElement(reader);
					if (reader.IsEmptyElement && reader.LocalName==lname)reader.ReadStartElement();
				}
				if (reader.NodeType==XmlNodeType.EndElement) reader.ReadEndElement();
			}
			else reader.Read();
		}

		public void WriteAttributes(XmlWriter writer)
		{
			// FilterName and the others can be null after ReadAttributes; they are then
			// written as empty attributes.
			writer.WriteAttributeString("FilterName", FilterName);
			writer.WriteAttributeString("FilterOptions", FilterOptions);
			writer.WriteAttributeString("VersionsSelector", VersionsSelector);
			writer.WriteAttributeString("ShowWithParent", ShowWithParent.ToString());
			writer.WriteAttributeString("UncheckedStatusList", UncheckedStatusList);
			writer.WriteAttributeString("CheckedFilterList", CheckedFilterList.ToString());
		}

		public void WriteElements(XmlWriter writer)
		{
		}

		public void ReadElement(XmlReader reader)
		{
		}

		#endregion
	}
}
