/*
 * Extends ChapterSaver with ChapterElement settings: form name, the Before/After event attributes,
 * flags, CreateClone and Cache, plus RowTemplate and ConsistedChapters as child elements. Writing
 * reads straight from the element set through Obj, so Obj must be assigned first. Reading does not
 * touch a chapter; it collects values in the inherited Dictionary. SetValuesToChapter later copies
 * those values onto a chapter, so the XML read has to finish before that call.
 */
using System;
using Calculation.Interfaces;
using System.Xml;
using System.Xml.Serialization;

namespace Calculation.Database
{
	public class ChapterElementSaver : ChapterSaver,IXmlSerializable,IIxsafenSerializable
	{
		private ChapterElement chap;

		public ChapterElementSaver():base()
		{

		}

		public override DBObject Obj
		{
			get
			{
				return chap;
			}
			set
			{
				// The base keeps the value as well. Anything that is not a ChapterElement makes
				// the cast throw InvalidCastException.
				base.Obj=value;
				chap=(ChapterElement)value;
			}
		}

		#region IXmlSerializable Members

		public override void ReadElement(System.Xml.XmlReader reader)
		{
			switch(reader.LocalName)
			{
				case "RowTemplate":
				RowTemplate rt=new RowTemplate();
				rt.Chapter=chap;
				rt.ReadXml(reader);
				// The read template is only parked in Dictionary; it reaches the chapter in
				// SetValuesToChapter.
				this.Dictionary.Add("RowTemplate",rt);
				break;
				case "ConsistedChapters":
				LinkTemplateList ltl=new LinkTemplateList();
				ltl.ParentChapter=chap;
				ltl.ReadXml(reader);
				this.Dictionary.Add("ConsistedChapters",ltl);
				break;
				default:
				base.ReadElement (reader);
				break;
			}
		}

		public override void WriteElements(XmlWriter writer)
		{
			// The base content comes first, then the two children, each wrapped in the element
			// name ReadElement matches on.
			base.WriteElements (writer);
	
			writer.WriteStartElement("RowTemplate");
			chap.RowTemplate.WriteXml(writer);
			writer.WriteEndElement();
	
			writer.WriteStartElement("ConsistedChapters");
			chap.ConsistedChapters.WriteXml(writer);
			writer.WriteEndElement();
		}

		public override void WriteAttributes(XmlWriter writer)
		{
			base.WriteAttributes (writer);

			writer.WriteAttributeString("FormName",chap.FormName);
			writer.WriteAttributeString("BeforeCreate",chap.BeforeCreate);
			writer.WriteAttributeString("AfterCreate",chap.AfterCreate);
			writer.WriteAttributeString("BeforeDelete",chap.BeforeDelete);
			writer.WriteAttributeString("AfterDelete",chap.AfterDelete);
			writer.WriteAttributeString("BeforeCheckIn",chap.BeforeCheckIn);
			writer.WriteAttributeString("AfterCheckIn",chap.AfterCheckIn);
			writer.WriteAttributeString("BeforeSave",chap.BeforeSave);
			writer.WriteAttributeString("AfterSave",chap.AfterSave);
			writer.WriteAttributeString("BeforeCalculate",chap.BeforeCalculate);
			writer.WriteAttributeString("AfterCalculate",chap.AfterCalculate);
			writer.WriteAttributeString("EditProp",chap.EditProp);
			// bool.ToString gives True or False, which Boolean.Parse in ReadAttributes accepts.
			writer.WriteAttributeString("CreateClone",chap.CreateClone.ToString());
			writer.WriteAttributeString("Cache",chap.Cache.ToString());
			writer.WriteAttributeString("LoadedChapters",chap.LoadedChapters);
			// The flags are stored as their integer value, for example 3 is written as "3", and
			// ReadAttributes turns it back with Int32.Parse and a cast.
			writer.WriteAttributeString("ChapterElementFlags",((int)chap.ChapterElementFlags).ToString());
		}

		public override void ReadAttributes(XmlReader reader)
		{
			base.ReadAttributes (reader);

			string s=reader.GetAttribute("FormName");
			// FormName, CreateClone and Cache are stored only when present, so SetValuesToChapter
			// leaves those properties unchanged when the attribute is absent. The event and other
			// string attributes below are always stored, as null when missing.
			if (s!=null)
			{
				this.Dictionary.Add("FormName",reader.GetAttribute("FormName"));
			}
			s=reader.GetAttribute("CreateClone");
			if (s!=null)
			{
				this.Dictionary.Add("CreateClone",Boolean.Parse(reader.GetAttribute("CreateClone")));
			}
			s=reader.GetAttribute("Cache");
			if (s!=null)
			{
				this.Dictionary.Add("Cache",Boolean.Parse(reader.GetAttribute("Cache")));
			}
			this.Dictionary["BeforeCreate"]=reader.GetAttribute("BeforeCreate");
			this.Dictionary["AfterCreate"]=reader.GetAttribute("AfterCreate");
			this.Dictionary["BeforeDelete"]=reader.GetAttribute("BeforeDelete");
			this.Dictionary["AfterDelete"]=reader.GetAttribute("AfterDelete");
			this.Dictionary["BeforeCheckIn"]=reader.GetAttribute("BeforeCheckIn");
			this.Dictionary["AfterCheckIn"]=reader.GetAttribute("AfterCheckIn");
			this.Dictionary["BeforeSave"]=reader.GetAttribute("BeforeSave");
			this.Dictionary["AfterSave"]=reader.GetAttribute("AfterSave");
			this.Dictionary["BeforeCalculate"]=reader.GetAttribute("BeforeCalculate");
			this.Dictionary["AfterCalculate"]=reader.GetAttribute("AfterCalculate");
			this.Dictionary["EditProp"]=Convert.ToString(reader.GetAttribute("EditProp"));
			this.Dictionary["LoadedChapters"]=reader.GetAttribute("LoadedChapters");
			s=reader.GetAttribute("ChapterElementFlags");
			// Int32.Parse throws FormatException on non-numeric text. An absent attribute leaves
			// the key out and keeps the chapter's current flags.
			if (s!=null) this.Dictionary["ChapterElementFlags"]=(ChapterElementFlagsEnum)Int32.Parse(s);
		}
		#endregion

		public override void SetValuesToChapter(BaseChapter chapter)
		{
			base.SetValuesToChapter (chapter);

			// The chapter must be a ChapterElement; otherwise ce is null and the first assignment
			// reached throws NullReferenceException.
			ChapterElement ce=chapter as ChapterElement;
			if (Dictionary.ContainsKey("FormName")) ce.FormName=(string)this.Dictionary["FormName"];
			if (Dictionary.ContainsKey("ChapterElementFlags")) ce.ChapterElementFlags=(ChapterElementFlagsEnum)this.Dictionary["ChapterElementFlags"];
			// Unlike its neighbours, RowTemplate is taken without a ContainsKey check.
			ce.RowTemplate=(RowTemplate)this.Dictionary["RowTemplate"];
			if (Dictionary.ContainsKey("ConsistedChapters")) ce.ConsistedChapters=(LinkTemplateList)this.Dictionary["ConsistedChapters"];
			// Convert.ToString turns a null value into an empty string, so a missing event
			// attribute clears the chapter's property instead of keeping it.
			ce.BeforeCreate=Convert.ToString(this.Dictionary["BeforeCreate"]);
			ce.AfterCreate=Convert.ToString(this.Dictionary["AfterCreate"]);
			ce.BeforeDelete=Convert.ToString(this.Dictionary["BeforeDelete"]);
			ce.AfterDelete=Convert.ToString(this.Dictionary["AfterDelete"]);
			ce.BeforeCheckIn=Convert.ToString(this.Dictionary["BeforeCheckIn"]);
			ce.AfterCheckIn=Convert.ToString(this.Dictionary["AfterCheckIn"]);
			ce.BeforeCalculate=Convert.ToString(this.Dictionary["BeforeCalculate"]);
			ce.AfterCalculate=Convert.ToString(this.Dictionary["AfterCalculate"]);
			ce.EditProp=Convert.ToString(this.Dictionary["EditProp"]);
			if (Dictionary.ContainsKey("CreateClone")) ce.CreateClone=(bool)this.Dictionary["CreateClone"];
			if (Dictionary.ContainsKey("Cache")) ce.Cache=(bool)this.Dictionary["Cache"];
			ce.BeforeSave=Convert.ToString(this.Dictionary["BeforeSave"]);
			ce.AfterSave=Convert.ToString(this.Dictionary["AfterSave"]);
			ce.LoadedChapters=Convert.ToString(this.Dictionary["LoadedChapters"]);
		}
	}
}
