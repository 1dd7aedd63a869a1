/*
 * Reads and writes a section's settings as XML attributes and child elements. ReadXml must run on
 * a new saver first, so that the values land in the inherited Dictionary, and SetValuesToChapter
 * then copies them onto a section. WriteXml has no buffer: it writes straight from the section
 * assigned through Obj, so Obj must be set before writing. MainConfigChapterSaver adds the version
 * and help-text attributes and the DefaultProps and DefaultLinks lists. Its overrides call the
 * base members, so base and extra values share the same Dictionary and go through the same calls.
 */
using System;

using System.Collections.Generic;

using Service;
using System.Xml;
using Calculation.Interfaces;
using Calculation.Service;
using System.Xml.Serialization;
using System.ComponentModel;

namespace Calculation.Database
{
	#region Общий родитель савера
	/// <summary>
	/// Loader for the old format. Values read from the attributes and elements are kept in
	/// Dictionary and applied to a section later by SetValuesToChapter.
	/// </summary>
	public class ChapterSaver : BaseSaver, IIxsafenSerializable, IXmlSerializable
	{
		/// <summary>
		/// Section that the write methods read from. It stays null until Obj is assigned, and
		/// writing before that throws NullReferenceException.
		/// </summary>
		private BaseChapter chap;

		public override DBObject Obj
		{
			get
			{
				return chap;
			}
			set
			{
				// The cast throws InvalidCastException for any DBObject that is not a BaseChapter.
				chap = (BaseChapter)value;
			}
		}

		public virtual void ReadAttributes(XmlReader reader)
		{
			// Add throws if the key is already there, so one saver instance can read only once.
			Dictionary.Add("Caption",	reader.GetAttribute("Caption"));
			// Caption and Type are stored even when the attribute is absent, with GetAttribute
			// returning null, so SetValuesToChapter finds both keys and sets them to null.
			Dictionary.Add("Type",	reader.GetAttribute("Type"));
			if (reader.GetAttribute("SortIndex") != null)
				Dictionary.Add("SortIndex",	Int32.Parse(reader.GetAttribute("SortIndex")));
			string saveValue = reader.GetAttribute("ChapterEditMode");
			if (saveValue != null)
				Dictionary["ChapterEditMode"] = (EditMode)Int32.Parse(saveValue);
			saveValue = reader.GetAttribute("ChapterType");
			if (saveValue != null)
				Dictionary["ChapterType"] = (ChapterType)Int32.Parse(saveValue);
			saveValue = reader.GetAttribute("BaseChapterFlags");
			if (saveValue != null)
				Dictionary["BaseChapterFlags"] = (BaseChapterFlagsEnum)Int32.Parse(saveValue);
			saveValue = reader.GetAttribute("Direction");
			if (saveValue != null)
				Dictionary["Direction"] = (ListSortDirection)Int32.Parse(saveValue);
			saveValue = reader.GetAttribute("KeyFields");
			if (saveValue != null)
				Dictionary["KeyFields"] = saveValue;
			saveValue = reader.GetAttribute("KeyChapter");
			if (saveValue != null)
				Dictionary["KeyChapter"] = saveValue;
			saveValue = reader.GetAttribute("GroupCode");
			if (saveValue != null)
				Dictionary["GroupCode"] = saveValue;
			saveValue = reader.GetAttribute("Filter");
			if (saveValue != null)
				Dictionary["Filter"] = saveValue;
            saveValue = reader.GetAttribute("FilterLinks");
            if (saveValue != null)
                Dictionary["FilterLinks"] = saveValue;
			saveValue = reader.GetAttribute("Keys");
			if (saveValue != null)
				Dictionary["Keys"] = saveValue;
			saveValue = reader.GetAttribute("Overrides");
			if (saveValue != null)
				Dictionary["Overrides"] = (BaseChapterOverrides)Int32.Parse(saveValue);
            
			
// Нельзя используя Convert.ToDouble и Parse конвертировать 
// в нужном формате строки типа "0а", получается мусор -
// все становится ==0.
			Dictionary["SortName"] =
				reader.GetAttribute("SortName");
		}


		public virtual void ReadElements(XmlReader reader)
		{
			reader.ReadStartElement();

			while (reader.NodeType == XmlNodeType.Element)
			{
				string str = reader.LocalName;
				ReadElement(reader);
				// Steps past an empty element that ReadElement did not read, so the loop cannot
				// get stuck on it.
				if (reader.IsEmptyElement && reader.LocalName == str)
					reader.ReadStartElement();
			}
			if (reader.NodeType == XmlNodeType.EndElement)
				reader.ReadEndElement();
		}

		public virtual void ReadElement(XmlReader reader)
		{
			string sourceString;
			string str = reader.LocalName;
			switch (str)
			{
				// The element holds base64 text, which is decoded into the bytes later given to
				// ImageSource.
				case "Image":
					sourceString = reader.ReadElementString();
					byte[] bin = null;
                    if (sourceString != null) bin = Convert.FromBase64String(sourceString);
					Dictionary.Add("Image",	bin);
					break;
				default:
					// Skip moves past the whole element and its children, so unknown elements are
					// ignored instead of stopping the loop.
					reader.Skip();
					break;
			}
		}

		public virtual void WriteAttributes(XmlWriter writer)
		{								 
			writer.WriteAttributeString("Caption", chap.Caption);
			writer.WriteAttributeString("Type", chap.Type);
			// SortIndex is always written, so files written here always give ReadAttributes a
			// SortIndex to parse.
			writer.WriteAttributeString("SortIndex", chap.SortIndex.ToString());
			writer.WriteAttributeString("ChapterEditMode", ((int)chap.ChapterEditMode).ToString());
			writer.WriteAttributeString("ChapterType", ((int)chap.ChapterType).ToString());
			writer.WriteAttributeString("BaseChapterFlags", ((int)chap.BaseChapterFlags).ToString());
			writer.WriteAttributeString("Direction", ((int)chap.Direction).ToString());
			writer.WriteAttributeString("KeyFields", chap.KeyFields);
			writer.WriteAttributeString("KeyChapter", chap.KeyChapter);
			writer.WriteAttributeString("GroupCode", chap.GroupCode);
			writer.WriteAttributeString("Filter", chap.filter);
			writer.WriteAttributeString("FilterLinks", chap.filterLinks);
			writer.WriteAttributeString("SortName", chap.SortName);
			// Keys and Overrides are written here, read back by ReadAttributes and
			// applied by SetValuesToChapter.
			writer.WriteAttributeString("Keys", chap.Keys.SaveToString());
            writer.WriteAttributeString("Overrides", ((int)chap.Overrides).ToString());
			
		}

		public virtual void WriteElements(XmlWriter writer)
		{
			// No Image element is written for a null image; on reading, the key is then missing
			// and SetValuesToChapter leaves the section's image unchanged.
			if (chap.ImageSource != null)
			{
				byte[] bin = chap.ImageSource;
				writer.WriteElementString("Image", Convert.ToBase64String(bin));
			}
		}

		#region IXmlSerializable Members

		public System.Xml.Schema.XmlSchema GetSchema()
		{
			throw new Exception("The method or operation is not implemented.");
		}

		/// <summary>
		/// Attributes must be read first, because ReadElements calls ReadStartElement, which moves
		/// the reader off the element whose attributes GetAttribute reads.
		/// </summary>
		public void ReadXml(XmlReader reader)
		{
			ReadAttributes(reader);
			ReadElements(reader);
		}

		/// <summary>
		/// Attributes must come before any child element, since an XmlWriter cannot add attributes
		/// to an element after its content has started.
		/// </summary>
		public void WriteXml(XmlWriter writer)
		{
			WriteAttributes(writer);
			WriteElements(writer);
		}

		#endregion
	


		/// <summary>
		/// Copies the values gathered by ReadXml onto the given section; optional keys that were
		/// not read leave the section's current values in place.
		/// </summary>
		public virtual void SetValuesToChapter(BaseChapter chapter)
		{
			// Caption and Type are read unconditionally; a missing key throws
			// KeyNotFoundException.
			chapter.Caption = (string)Dictionary["Caption"];
			chapter.Type = (string)Dictionary["Type"];
			if (Dictionary.ContainsKey("Image"))
				chapter.ImageSource = (byte[])Dictionary["Image"];
			if (Dictionary.ContainsKey("SortIndex"))
				chapter.SortIndex = (int)Dictionary["SortIndex"];
			if (Dictionary.ContainsKey("ChapterEditMode"))
				chapter.ChapterEditMode = (EditMode)Dictionary["ChapterEditMode"];
			if (Dictionary.ContainsKey("ChapterType"))
				chapter.ChapterType = (ChapterType)Dictionary["ChapterType"];
			if (Dictionary.ContainsKey("BaseChapterFlags"))
				chapter.BaseChapterFlags = (Calculation.Database.BaseChapterFlagsEnum)Dictionary["BaseChapterFlags"];
			if (Dictionary.ContainsKey("Direction"))
				chapter.Direction = (ListSortDirection)Dictionary["Direction"];
			if (Dictionary.ContainsKey("KeyFields"))
				chapter.KeyFields = (string)Dictionary["KeyFields"];
			if (Dictionary.ContainsKey("KeyChapter"))
				chapter.KeyChapter = (string)Dictionary["KeyChapter"];
			if (Dictionary.ContainsKey("GroupCode"))
				chapter.GroupCode = (string)Dictionary["GroupCode"];

			if (Dictionary.ContainsKey("Keys"))
			{
				string save = (string)Dictionary["Keys"];
				// Keys are loaded into the section's existing Keys object instead of replacing it.
				chapter.Keys.LoadFromString(save);
			}

			if (Dictionary.ContainsKey("Filter"))
				chapter.filter = (string)Dictionary["Filter"];
			if (Dictionary.ContainsKey("FilterLinks"))
				chapter.filterLinks = (string)Dictionary["FilterLinks"];

			if (Dictionary.ContainsKey("SortName"))
				chapter.SortName = Convert.ToString(Dictionary["SortName"]);

            if (Dictionary.ContainsKey("Overrides"))
                chapter.Overrides = (BaseChapterOverrides)Dictionary["Overrides"];
		}

	}
	#endregion

	[Serializable]
	public class MainConfigChapterSaver : ChapterSaver, IXmlSerializable
	{
		/// <summary>
		/// A separate field with the derived type, so the overrides can use MainConfigChapter
		/// members without casting.
		/// </summary>
		private MainConfigChapter chap;

		public override DBObject Obj
		{
			get
			{
				return chap;
			}
			set
			{
				// Sets the base field too, so the base WriteAttributes and WriteElements can reach
				// the same section.
				base.Obj = value;
				// If value is not a MainConfigChapter, this cast throws after base.Obj has already
				// been set.
				chap = (MainConfigChapter)value;
			}
		}

		public override void ReadElement(XmlReader reader)
		{
			switch (reader.LocalName)
				{
					case "DefaultProps":
						PropertyTemplateList props = new PropertyTemplateList();
						// chap is null unless Obj was assigned before reading.
						props.Chapter = chap;
						props.ReadXml(reader);
						// Add throws on a second DefaultProps element, as on any repeated key.
						Dictionary.Add("DefaultProps", props);
						break;
                    case "DefaultLinks":
                        // The list gets no parent here; SetValuesToChapter sets ParentChapter
                        // after assigning the list to the section.
                        LinkTemplateList links = new LinkTemplateList();
                        links.ReadXml(reader);
                        Dictionary.Add("DefaultLinks", links);
                        break;
                    default:
						base.ReadElement (reader);
						break;
				}
		}

		/// <summary>
		/// The base Image element comes first, then both lists. The lists are written even when
		/// empty, so files written here always contain DefaultProps.
		/// </summary>
		public override void WriteElements(XmlWriter writer)
		{
			base.WriteElements(writer);
			writer.WriteStartElement("DefaultProps");
			chap.DefaultProps.WriteXml(writer);
			writer.WriteEndElement();
			writer.WriteStartElement("DefaultLinks");
			chap.DefaultLinks.WriteXml(writer);
			writer.WriteEndElement();
		}

		public override void WriteAttributes(XmlWriter writer)
		{
			base.WriteAttributes(writer);
			writer.WriteAttributeString("ConfigVersion", chap.ConfigVersion.ToString());
			// ConfigInfo.ToString throws NullReferenceException if the help text is null.
			writer.WriteAttributeString("Info", chap.ConfigInfo.ToString());
		}

		public override void ReadAttributes(XmlReader reader)
		{
			base.ReadAttributes (reader);
			string str = reader.GetAttribute("ConfigVersion");
			// new Version throws on text with fewer than two parts, such as "1", or on non-numeric
			// parts.
			if (str != null) Dictionary.Add("ConfigVersion", new Version(str));
			str = reader.GetAttribute("Info");
			if (str != null)
				Dictionary.Add("Info", str);
		}

		public override void SetValuesToChapter(BaseChapter chapter)
		{
			// Base values are applied first, so the section's common settings are in place before
			// the lists are attached.
			base.SetValuesToChapter (chapter);

			(chapter as MainConfigChapter).DefaultProps = (PropertyTemplateList)Dictionary["DefaultProps"];
            if (Dictionary.ContainsKey("DefaultLinks"))
            {
			    (chapter as MainConfigChapter).DefaultLinks = (LinkTemplateList)Dictionary["DefaultLinks"];
                (chapter as MainConfigChapter).DefaultLinks.ParentChapter = chapter;
            }
            
			// Version and help text are optional; when missing, the section keeps its current
			// values.
			if (Dictionary.ContainsKey("ConfigVersion"))
				(chapter as MainConfigChapter).ConfigVersion = (Version)Dictionary["ConfigVersion"];
			if (Dictionary.ContainsKey("Info"))
				(chapter as MainConfigChapter).ConfigInfo = (string)Dictionary["Info"];
		}

	}
}
