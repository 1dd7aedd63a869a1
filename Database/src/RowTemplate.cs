/*
 * Holds a chapter's row property templates and serialises them three ways: as XML, through .NET
 * ISerializable, and through the SerializationWriter/SerializationReader stream. The rule it keeps
 * is that the PropertyTemplateList points at the same chapter as the template, so each setter and
 * each read path copies the chapter across. RowSaver reads and writes a row's own substitutes as
 * an XML element and hands them back to a row through SetValuesToChapter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Xml;
using System.Runtime.Serialization;
using Calculation.Interfaces;
using Calculation.Service;

namespace Calculation.Database
{
    [Serializable]
    public class RowTemplate : IXmlSerializable, IIxsafenSerializable, ISerializable, IRemotable
    {
        BaseChapter chapter;

        PropertyTemplateList properties = new PropertyTemplateList();

        public RowTemplate()
        {
        }

        public PropertyTemplateList Properties
        {
            get { return properties; }
            // Assigning a list rebinds it to this template's chapter; assigning null throws here.
            set
            {
                properties = value;
                properties.Chapter = this.Chapter;
            }
        }

        [Browsable(false)]
        public BaseChapter Chapter
        {
            get
            {
                return chapter;
            }
            // Keeps the property list's chapter in step with the template.
            set
            {
                chapter = value;
                this.Properties.Chapter = chapter;
            }
        }
                        
        public System.Xml.Schema.XmlSchema GetSchema()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void ReadXml(System.Xml.XmlReader reader)
        {
            ReadAttributes(reader);
            ReadElements(reader);
        }

        public void WriteXml(System.Xml.XmlWriter writer)
        {
            WriteAttributes(writer);
            WriteElements(writer);
        }

        public void ReadAttributes(System.Xml.XmlReader reader)
        {
         
        }


        /// <summary>
        /// Consumes the wrapper element and replaces the list with a fresh one bound to the chapter
        /// before reading into it. It then consumes the empty or end element that closes the
        /// wrapper if the reader is on it.
        /// </summary>
        public void ReadElements(System.Xml.XmlReader reader)
        {            
            reader.ReadStartElement();
            
            this.Properties = new PropertyTemplateList();
            this.Properties.Chapter = this.Chapter;
            this.Properties.ReadXml(reader);            
            if (reader.IsEmptyElement)
                reader.ReadStartElement();            
            if (reader.NodeType == XmlNodeType.EndElement)
                reader.ReadEndElement(); 
        }

        public void WriteAttributes(XmlWriter writer)
        {
        }

        /// <summary>
        /// Writes the list inside a RowTemplateProperties element, which ReadElements consumes as
        /// its wrapper.
        /// </summary>
        public void WriteElements(XmlWriter writer)
        {
            writer.WriteStartElement("RowTemplateProperties");
            this.Properties.WriteXml(writer);
            writer.WriteEndElement();
        }

        /// <summary>
        /// The chapter is not part of the serialised data, so during this constructor the list is
        /// bound to a null chapter until Chapter is assigned.
        /// </summary>
        protected RowTemplate(SerializationInfo info, StreamingContext context)
        {
            SetObjectData(info, context);
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("RowTemplateProperties", this.Properties);
        }

        public virtual void SetObjectData(SerializationInfo info, StreamingContext context)
        {
            this.Properties = info.GetValue("RowTemplateProperties", typeof(PropertyTemplateList)) as PropertyTemplateList;
            this.Properties.Chapter = this.Chapter;
        }

        public void ReadElement(System.Xml.XmlReader reader)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Only the property list goes into the stream; Read fills the existing list in place and
        /// then rebinds its chapter.
        /// </summary>
        public void Write(SerializationWriter writer)
        {
            writer.WriteRemotableObject(Properties);
        }

        #region IRemotable Members

        public void Read(SerializationReader reader)
        {
            reader.ReadObject(Properties);
            this.Properties.Chapter = this.Chapter;
        }

        /// <summary>
        /// ReadVersion is kept in a byte, so a value over 255 wraps: setting 256 stores 0.
        /// </summary>
        byte readVersion = 0;
        int IRemotable.Version
        {
            get { return 1; }
        }

        int IRemotable.ReadVersion
        {
            get
            {
                return readVersion;
            }
            set
            {
                readVersion = (byte)value;
            }
        }

        #endregion
    }

    #region RowSaver
    /// <summary>
    /// Serialises a row's own substitutes. Writing takes them straight from the row; reading stores
    /// them in the saver's Dictionary under Substitutes until SetValuesToChapter copies them to a
    /// row.
    /// </summary>
    public class RowSaver : BaseSaver, IXmlSerializable, IIxsafenSerializable
    {
        private Row row;

        public override DBObject Obj
        {
            get
            {
                return row;
            }
            set
            {
                // The cast throws InvalidCastException for any DBObject that is not a Row.
                row = (Calculation.Database.Row)value;
            }
        }
        public virtual void ReadAttributes(System.Xml.XmlReader reader)
        {
        }

        public virtual void ReadElements(System.Xml.XmlReader reader)
        {
            reader.ReadStartElement(); // Start element

            // Each child element is handed to ReadElement; if the reader is still on an empty
            // element with the same name, it is consumed here so the loop can move on.
            while (reader.NodeType == XmlNodeType.Element)
            {
                string nameStart = reader.LocalName;
                ReadElement(reader);                                
                if (reader.IsEmptyElement && reader.LocalName == nameStart)
                    reader.ReadStartElement();                                
            }
            if (reader.NodeType == XmlNodeType.EndElement)
                reader.ReadEndElement();
        }

        public virtual void ReadElement(XmlReader reader)
        {
            string element = reader.LocalName;
            // Only Substitutes is handled; any other element name is ignored here.
            switch (element)
            {
                case "Substitutes":                    
                    SubstitutesList substitutes;
                    substitutes = new SubstitutesList();   
                    substitutes.ReadXml(reader);
                    Dictionary.Add("Substitutes", substitutes);
                    return;
            }
        }

        public virtual void WriteAttributes(XmlWriter writer)
        {
        }

        /// <summary>
        /// The row must be set through Obj before writing, because its OwnSubstitutes is written
        /// directly.
        /// </summary>
        public virtual void WriteElements(XmlWriter writer)
        {            
            writer.WriteStartElement("Substitutes");
            row.OwnSubstitutes.WriteXml(writer);
            writer.WriteEndElement();
        }

        public System.Xml.Schema.XmlSchema GetSchema()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void ReadXml(System.Xml.XmlReader reader)
        {
            ReadAttributes(reader);
            ReadElements(reader);
        }

        public void WriteXml(System.Xml.XmlWriter writer)
        {
            WriteAttributes(writer);
            WriteElements(writer);
        }
        /// <summary>
        /// A row keeps its current substitutes when none were read.
        /// </summary>
        public virtual void SetValuesToChapter(Row row)
        {
            if (Dictionary.ContainsKey("Substitutes"))
                row.OwnSubstitutes = (SubstitutesList)Dictionary["Substitutes"];
        }
    }
    #endregion

}
