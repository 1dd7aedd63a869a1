/*
 * Holds a list of reference strings, each an assembly file name, some with a %ProgramPath% prefix
 * that this code leaves unexpanded. The list is stored as repeated References child elements in
 * XML, and as a count followed by the strings in the binary stream. Both read paths append to
 * whatever the list already holds rather than replacing it. Two static helpers return fixed
 * reference lists built fresh on every call, so callers may change them freely.
 */
using System.Xml;
using System.Collections.Generic;
using System.Xml.Schema;
using System.Xml.Serialization;
using Service;
namespace Calculation.Database
{
	public class FormOptions:IXmlSerializable, IRemotable
	{
	/// <summary>
	/// Starts empty. ReadXml and Read add to it, so reading into an object that already has entries
	/// keeps them and may create duplicates.
	/// </summary>
	private List<string> references = new List<string>();
    private int readVersion;
    /// <summary>
    /// isScript picks the shorter set of 7 entries. Otherwise 14 entries are returned, adding data,
    /// forms, drawing and further program assemblies. Entries with the %ProgramPath% prefix are
    /// returned verbatim for the caller to resolve; plain names carry no prefix.
    /// </summary>
    public static List<string> GetSystemReferences(bool isScript)
    {
        var result = new List<string>();
        if (isScript)
        {
            result.Add("System.dll");
            result.Add("System.Xml.dll");

            result.Add("%ProgramPath%Database.dll");
            result.Add("%ProgramPath%Interfaces.dll");
            result.Add("%ProgramPath%Service.dll");
            result.Add("System.Core.dll");
            result.Add("Microsoft.CSharp.dll");
        }
        else
        {
            result.Add("System.dll");
            result.Add("System.Data.dll");
            result.Add("System.Windows.Forms.dll");
            result.Add("System.Drawing.dll");
            result.Add("System.Xml.dll");

            result.Add("%ProgramPath%Controls.dll");
            result.Add("%ProgramPath%Controls.Service.dll");
            result.Add("%ProgramPath%Database.dll");
            result.Add("%ProgramPath%Interfaces.dll");
            result.Add("%ProgramPath%Service.dll");
            result.Add("%ProgramPath%BaseControls.dll");
            result.Add("System.Core.dll");
            result.Add("Microsoft.CSharp.dll");

            result.Add("%ProgramPath%DevExpress.dll");
        }
        return result;
    }
	/// <summary>
	/// The setter keeps the list instance passed in as the live list; later reads append to that
	/// same object.
	/// </summary>
	public List<string> References
	{
		get{return references;}
		set{references= value;}
	}
	
	/// <summary>
	/// Builds a fixed list of %ProgramPath%-prefixed file names: one leading entry, then four runs
	/// of the same file-name pattern that differ only in the version part of the name. Nothing here
	/// checks these files or compares them with References.
	/// </summary>
	public static List<string> GetRemovedReferences()
	{
		var list = new List<string>();
		
		list.Add("%ProgramPath%WeifenLuo.WinFormsUI.Docking.dll");
		list.Add("%ProgramPath%DevExpress.Charts.v11.1.Core.dll");
		list.Add("%ProgramPath%DevExpress.Data.v11.1.dll");
		list.Add("%ProgramPath%DevExpress.Design.v11.1.dll");
		list.Add("%ProgramPath%DevExpress.Printing.v11.1.Core.dll");
		list.Add("%ProgramPath%DevExpress.RichEdit.v11.1.Core.dll");
		list.Add("%ProgramPath%DevExpress.Utils.v11.1.dll");
		list.Add("%ProgramPath%DevExpress.XtraBars.v11.1.Design.dll");
		list.Add("%ProgramPath%DevExpress.XtraBars.v11.1.dll");
		list.Add("%ProgramPath%DevExpress.XtraCharts.v11.1.Design.dll");
		list.Add("%ProgramPath%DevExpress.XtraCharts.v11.1.dll");
		list.Add("%ProgramPath%DevExpress.XtraCharts.v11.1.Extensions.dll");
		list.Add("%ProgramPath%DevExpress.XtraCharts.v11.1.UI.dll");
		list.Add("%ProgramPath%DevExpress.XtraEditors.v11.1.Design.dll");
		list.Add("%ProgramPath%DevExpress.XtraEditors.v11.1.dll");
		list.Add("%ProgramPath%DevExpress.XtraGrid.v11.1.Design.dll");
		list.Add("%ProgramPath%DevExpress.XtraGrid.v11.1.dll");
		list.Add("%ProgramPath%DevExpress.XtraLayout.v11.1.Design.dll");
		list.Add("%ProgramPath%DevExpress.XtraLayout.v11.1.dll");
		list.Add("%ProgramPath%DevExpress.XtraNavBar.v11.1.Design.dll");
		list.Add("%ProgramPath%DevExpress.XtraNavBar.v11.1.dll");
		list.Add("%ProgramPath%DevExpress.XtraRichEdit.v11.1.Design.dll");
		list.Add("%ProgramPath%DevExpress.XtraRichEdit.v11.1.dll");
		list.Add("%ProgramPath%DevExpress.XtraRichEdit.v11.1.Extensions.dll");
		list.Add("%ProgramPath%DevExpress.XtraRichEdit.v11.1.Printing.dll");
		list.Add("%ProgramPath%DevExpress.XtraTreeList.v11.1.Design.dll");
		list.Add("%ProgramPath%DevExpress.XtraTreeList.v11.1.dll");
		
		list.Add("%ProgramPath%DevExpress.Charts.v11.2.Core.dll");
		list.Add("%ProgramPath%DevExpress.Data.v11.2.dll");
		list.Add("%ProgramPath%DevExpress.Design.v11.2.dll");
		list.Add("%ProgramPath%DevExpress.Printing.v11.2.Core.dll");
		list.Add("%ProgramPath%DevExpress.XtraPrinting.v11.2.dll");
		list.Add("%ProgramPath%DevExpress.RichEdit.v11.2.Core.dll");
		list.Add("%ProgramPath%DevExpress.Utils.v11.2.dll");
		list.Add("%ProgramPath%DevExpress.XtraBars.v11.2.Design.dll");
		list.Add("%ProgramPath%DevExpress.XtraBars.v11.2.dll");
		list.Add("%ProgramPath%DevExpress.XtraCharts.v11.2.Design.dll");
		list.Add("%ProgramPath%DevExpress.XtraCharts.v11.2.dll");
		list.Add("%ProgramPath%DevExpress.XtraCharts.v11.2.Extensions.dll");
		list.Add("%ProgramPath%DevExpress.XtraCharts.v11.2.UI.dll");
		list.Add("%ProgramPath%DevExpress.XtraEditors.v11.2.Design.dll");
		list.Add("%ProgramPath%DevExpress.XtraEditors.v11.2.dll");
		list.Add("%ProgramPath%DevExpress.XtraGrid.v11.2.Design.dll");
		list.Add("%ProgramPath%DevExpress.XtraGrid.v11.2.dll");
		list.Add("%ProgramPath%DevExpress.XtraLayout.v11.2.Design.dll");
		list.Add("%ProgramPath%DevExpress.XtraLayout.v11.2.dll");
		list.Add("%ProgramPath%DevExpress.XtraNavBar.v11.2.Design.dll");
		list.Add("%ProgramPath%DevExpress.XtraNavBar.v11.2.dll");
		list.Add("%ProgramPath%DevExpress.XtraRichEdit.v11.2.Design.dll");
		list.Add("%ProgramPath%DevExpress.XtraRichEdit.v11.2.dll");
		list.Add("%ProgramPath%DevExpress.XtraRichEdit.v11.2.Extensions.dll");
		list.Add("%ProgramPath%DevExpress.XtraRichEdit.v11.2.Printing.dll");
		list.Add("%ProgramPath%DevExpress.XtraTreeList.v11.2.Design.dll");
		list.Add("%ProgramPath%DevExpress.XtraTreeList.v11.2.dll");
		
		list.Add("%ProgramPath%DevExpress.Charts.v15.1.Core.dll");
		list.Add("%ProgramPath%DevExpress.Data.v15.1.dll");
		list.Add("%ProgramPath%DevExpress.Design.v15.1.dll");
		list.Add("%ProgramPath%DevExpress.Printing.v15.1.Core.dll");
		list.Add("%ProgramPath%DevExpress.XtraPrinting.v15.1.dll");
		list.Add("%ProgramPath%DevExpress.RichEdit.v15.1.Core.dll");
		list.Add("%ProgramPath%DevExpress.Utils.v15.1.dll");
		list.Add("%ProgramPath%DevExpress.XtraBars.v15.1.Design.dll");
		list.Add("%ProgramPath%DevExpress.XtraBars.v15.1.dll");
		list.Add("%ProgramPath%DevExpress.XtraCharts.v15.1.Design.dll");
		list.Add("%ProgramPath%DevExpress.XtraCharts.v15.1.dll");
		list.Add("%ProgramPath%DevExpress.XtraCharts.v15.1.Extensions.dll");
		list.Add("%ProgramPath%DevExpress.XtraCharts.v15.1.UI.dll");
		list.Add("%ProgramPath%DevExpress.XtraEditors.v15.1.Design.dll");
		list.Add("%ProgramPath%DevExpress.XtraEditors.v15.1.dll");
		list.Add("%ProgramPath%DevExpress.XtraGrid.v15.1.Design.dll");
		list.Add("%ProgramPath%DevExpress.XtraGrid.v15.1.dll");
		list.Add("%ProgramPath%DevExpress.XtraLayout.v15.1.Design.dll");
		list.Add("%ProgramPath%DevExpress.XtraLayout.v15.1.dll");
		list.Add("%ProgramPath%DevExpress.XtraNavBar.v15.1.Design.dll");
		list.Add("%ProgramPath%DevExpress.XtraNavBar.v15.1.dll");
		list.Add("%ProgramPath%DevExpress.XtraRichEdit.v15.1.Design.dll");
		list.Add("%ProgramPath%DevExpress.XtraRichEdit.v15.1.dll");
		list.Add("%ProgramPath%DevExpress.XtraRichEdit.v15.1.Extensions.dll");
		list.Add("%ProgramPath%DevExpress.XtraTreeList.v15.1.Design.dll");
		list.Add("%ProgramPath%DevExpress.XtraTreeList.v15.1.dll");
		list.Add("%ProgramPath%DevExpress.Charts.v15.2.Core.dll");
		list.Add("%ProgramPath%DevExpress.Data.v15.2.dll");
		list.Add("%ProgramPath%DevExpress.Design.v15.2.dll");
		list.Add("%ProgramPath%DevExpress.Printing.v15.2.Core.dll");
		list.Add("%ProgramPath%DevExpress.XtraPrinting.v15.2.dll");
		list.Add("%ProgramPath%DevExpress.RichEdit.v15.2.Core.dll");
		list.Add("%ProgramPath%DevExpress.Utils.v15.2.dll");
		list.Add("%ProgramPath%DevExpress.XtraBars.v15.2.Design.dll");
		list.Add("%ProgramPath%DevExpress.XtraBars.v15.2.dll");
		list.Add("%ProgramPath%DevExpress.XtraCharts.v15.2.Design.dll");
		list.Add("%ProgramPath%DevExpress.XtraCharts.v15.2.dll");
		list.Add("%ProgramPath%DevExpress.XtraCharts.v15.2.Extensions.dll");
		list.Add("%ProgramPath%DevExpress.XtraCharts.v15.2.UI.dll");
		list.Add("%ProgramPath%DevExpress.XtraEditors.v15.2.Design.dll");
		list.Add("%ProgramPath%DevExpress.XtraEditors.v15.2.dll");
		list.Add("%ProgramPath%DevExpress.XtraGrid.v15.2.Design.dll");
		list.Add("%ProgramPath%DevExpress.XtraGrid.v15.2.dll");
		list.Add("%ProgramPath%DevExpress.XtraLayout.v15.2.Design.dll");
		list.Add("%ProgramPath%DevExpress.XtraLayout.v15.2.dll");
		list.Add("%ProgramPath%DevExpress.XtraNavBar.v15.2.Design.dll");
		list.Add("%ProgramPath%DevExpress.XtraNavBar.v15.2.dll");
		list.Add("%ProgramPath%DevExpress.XtraRichEdit.v15.2.Design.dll");
		list.Add("%ProgramPath%DevExpress.XtraRichEdit.v15.2.dll");
		list.Add("%ProgramPath%DevExpress.XtraRichEdit.v15.2.Extensions.dll");
		list.Add("%ProgramPath%DevExpress.XtraTreeList.v15.2.Design.dll");
		list.Add("%ProgramPath%DevExpress.XtraTreeList.v15.2.dll");
		
		return list;
	}
	
	#region IXmlSerializable Members

		/// <summary>
		/// No schema is supplied.
		/// </summary>
		public virtual XmlSchema GetSchema()
		{
			return null;
		}

		/// <summary>
		/// No attributes are read, so this amounts to the element loop in ReadElements appending
		/// each References entry.
		/// </summary>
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
	
		/// <summary>
		/// Empty virtual hook, since FormOptions itself carries no attributes; WriteAttributes
		/// mirrors it.
		/// </summary>
		public virtual void ReadAttributes(XmlReader reader)
		{
		}
	
		/// <summary>
		/// Shared element loop. An empty wrapper element is stepped over. Each child is handed to
		/// ReadElement. If a child was not consumed (still positioned on the same empty element),
		/// it is stepped over so the loop cannot spin on it. The wrapper's end tag is consumed only
		/// if the reader stands on it.
		/// </summary>
		public void ReadElements(XmlReader reader)
		{
			if(!reader.IsEmptyElement)
			{
				reader.ReadStartElement();
				// The loop ends at the wrapper's end tag or at any non-element node, such as text,
				// which then stays unread.
				while(reader.NodeType == XmlNodeType.Element)
				{
					string name = reader.LocalName;
					ReadElement(reader);
					if(reader.IsEmptyElement && reader.LocalName == name)
						reader.ReadStartElement();
				}
				if (reader.NodeType == XmlNodeType.EndElement)
					reader.ReadEndElement();
			}
			else
				reader.Skip();
		}

		public virtual void WriteAttributes(XmlWriter writer)
		{
			
		}

		/// <summary>
		/// Writes one References element per entry, in list order, so ReadElement restores the same
		/// order. An empty list writes no child elements at all.
		/// </summary>
		public virtual void WriteElements( XmlWriter writer)
		{
			foreach(string reference in References)
			{
				writer.WriteElementString("References", reference);
			}
		}

		public virtual void ReadElement(XmlReader reader)
		{
			string temp;
			// Element names that are not recognised are skipped here, together with their content.
			switch(temp = reader.LocalName)
			{
				// ReadElementString returns the text and moves past the end tag, leaving the
				// reader on the next sibling for the loop in ReadElements.
				case "References":
					References.Add(reader.ReadElementString());
					break;
				default:
					reader.Skip();
					break;
			}
		
		}

		#endregion
			
			#region IRemotable Members

			/// <summary>
			/// Layout: an Int32 count, then each string in list order; Read relies on this exact
			/// sequence.
			/// </summary>
			public void Write(SerializationWriter writer)
			{
				writer.Write(References.Count);
				for (int i = 0; i < References.Count; i++)
				{
					writer.Write( References[i] );
				}
			}

			/// <summary>
			/// Appends count strings, and a count of 0 or less reads nothing more.
			/// </summary>
			public void Read(SerializationReader reader)
			{
				int count = reader.ReadInt32();
				for (int i = 0; i < count; i++)
				{
					string value1 = reader.ReadString();
					References.Add(value1);
				}
			}

			/// <summary>
			/// The binary layout has a single version, 1.
			/// </summary>
			public int Version
			{
				get { return 1; }
			}
			public int ReadVersion
			{
				get{return readVersion;}
				set{readVersion=value;}
			}
			#endregion
	}
	
}
