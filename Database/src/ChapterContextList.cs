/*
 * Keeps ChapterContext items whose Chapter follows the list's ParentChapter, and finds them by
 * exact, case-sensitive Name. It serializes them as repeated ChapterContext XML elements, or as a
 * binary count followed by each item.
 */
using System;
using System.Collections.Generic;

using Calculation.Interfaces;
using System.Xml;
using System.Xml.Serialization;
using Calculation.Database.Service;

namespace Calculation.Database
{
	/// <summary>
	/// Summary description for ChapterContextList.
	/// </summary>
	[Serializable]
	public class ChapterContextList : List<ChapterContext>,IXmlSerializable,IRemotable
	{
		public ChapterContext this[int index]
		{
			get{ return base[index]; }
			set{ base[index] = value; }
		}

		private MainConfigChapter pChapter;

		[XmlIgnore]
		public MainConfigChapter ParentChapter
		{
			get	{	return pChapter;	}
			// Updates existing items here. Items added later get the chapter in Add, AddOrReplace
			// or Read.
			set
			{
				pChapter=value;
				foreach(ChapterContext ch in this)
				{
					ch.Chapter=pChapter;
				}
			}

		}

		public ChapterContextList():base()
		{
		}

		public ChapterContextList(MainConfigChapter chapter):base()
		{
			ParentChapter=chapter;
		}

		/// <summary>
		/// Hides List.Add with new, so calls made through a List&lt;ChapterContext&gt; reference or
		/// AddRange skip the chapter assignment.
		/// </summary>
		public new void Add(ChapterContext lt)
		{
			if (ParentChapter!=null) lt.Chapter=this.ParentChapter;
			base.Add(lt);
		}

		/// <summary>
		/// Replaces the first item with the same Name, otherwise appends. With items A and B,
		/// adding another B replaces index 1 and Count stays 2.
		/// </summary>
		public void AddOrReplace(ChapterContext lt)
		{
			if (ParentChapter!=null)
				lt.Chapter=this.ParentChapter;
			int index=FindIndexByName(lt.Name);
			if (index==-1)
			{
				base.Add(lt);
			}else
				this[index]=lt;
		}

		/// <summary>
		/// Unlike the ParentChapter setter, only retargets existing items and leaves ParentChapter
		/// as it was, so later Adds still use the old value.
		/// </summary>
		public void SetParentChapter(MainConfigChapter chap)
		{
			for(int i=0;i<this.Count;i++)
			{
				this[i].Chapter=chap;
			}
		}

		public ChapterContextList(int capacity):base(capacity)
		{
		}

		public ChapterContext FindByName(string name)
		{
			for(int i=0;i<this.Count;i++)
			{
				if (this[i].Name==name) return this[i];
			}
			return null;
		}

		public int FindIndexByName(string name)
		{
			for(int i=0;i<this.Count;i++)
			{
				if (this[i].Name==name) return i;
			}
			return -1;
		}

		#region IXmlSerializable Members

		public System.Xml.Schema.XmlSchema GetSchema()
		{
			throw new Exception ("The method or operation is not implemented.");
		}

		public void ReadXml(System.Xml.XmlReader reader)
		{
			// An empty list element has no children and no end tag, so only the element
			// itself is consumed.
			if (!reader.IsEmptyElement)
			{
				string lname=reader.LocalName;
				reader.ReadStartElement();
				while(reader.Name=="ChapterContext")
				{
					// Captured before ReadXml because the reader has moved once the context is
					// read.
					bool isEmpty=reader.IsEmptyElement;
					ChapterContext context= new ChapterContext();
					context.Chapter=ParentChapter;
					context.ReadXml(reader);
					this.Add(context);
					if (isEmpty) reader.ReadStartElement();
				}
				if (reader.LocalName==lname) reader.ReadEndElement();
			}
			else reader.Read();
		}

		public void WriteXml(System.Xml.XmlWriter writer)
		{
			foreach(ChapterContext cc in this)
			{
				writer.WriteStartElement("ChapterContext");
				cc.WriteXml(writer);
				writer.WriteEndElement();
			}
		}

		#endregion

		#region IRemotable Members

	  public void Write(SerializationWriter writer)
	  {
		// The count is written first so Read knows how many items follow.
		writer.Write(this.Count);
		for(int i=0;i<this.Count;i++)
		{
		  ChapterContext cc=this[i];
		  writer.WriteRemotableObject(cc);
		}
	  }

	  public void Read(SerializationReader reader)
	  {
		// Read items are appended to whatever the list already holds; it is not cleared first.
		int count=reader.ReadInt32();
		for(int i=0;i<count;i++)
		{
		  ChapterContext cc=new ChapterContext();
		  // Chapter is set before ReadObject because ChapterContext.Read uses it as the Parent of
		  // its permission list.
		  cc.Chapter=this.ParentChapter;
		  reader.ReadObject(cc);
		  this.Add(cc);
		}
	  }

	  int IRemotable.Version
	  {
		get
		{
		  return 1;
		}
	  }

	  byte readVersion = 0;
	  int IRemotable.ReadVersion
	  {
		get{return readVersion;}
		set{readVersion=(byte)value;}
	  }

	  #endregion
	}
}
