/*
 * Row type for a forum entry whose text body is kept outside the row's regular fields, as a binary
 * property named "ForumBody". The Body getter loads it through the connector on first read and
 * caches it, and DBSave writes it back only when it is non-empty. Binary serialization and XML
 * attributes carry the cached body alongside the base row data.
 */
using System.Xml;
using Calculation.Database;
using Calculation.Interfaces;
using Calculation.Service;

namespace Mail.Plugin.Server
{
    public class ForumRow : Row, IType, IUserSaveLoad
    {
        int IType.TypeId
        {
            get
            {
                return ForumRow.TypeId;
            }
        }

        public static int TypeId
        {
            get { return 9504; }
        }

        public string Message
        {
            get { return Body; }
        }

        public virtual string Body
        {
            get 
            {
                // A null field means not yet loaded; a missing property caches an empty string, so
                // later reads don't query the connector again.
                if (body == null)
                {
                    BinaryProperty property = Connector.LoadProperty(this, "ForumBody",ObjectType) as BinaryProperty;
                    if (property != null)
                        body = TextConverter.ToString(property.DataValue);
                    else
                        body = string.Empty;
                }

                return body; 
            }
            set 
            {
               body = value;
               // Only the setter flags the row as changed; the lazy load in the getter never does.
               IsChanged = true;
            }
        }

        public virtual void DBLoad(IDatabaseConnector connector)
        {
        }

        public virtual void DBSave(IDatabaseConnector connector)
        {
            // Reading Body here triggers the lazy load if needed; an empty body saves no property
            // at all.
            if (Body != null && Body.Length > 0)
            {
                BinaryProperty body = new BinaryProperty();
                body.Name = "ForumBody";
                body.DataValue = TextConverter.FromString(Body);
                body.Parent = this;
                connector.SaveProperty(body);   
            } 
        }
        
        public override void Write(SerializationWriter writer)
        {
            base.Write(writer);
            // Writes the raw field rather than Body, so serializing an unloaded row triggers no
            // database read.
            writer.Write(body);
         }

        public override void Read(SerializationReader reader)
        {
            base.Read(reader);
            body = reader.ReadString();
        }

        public override void WriteAttributes(XmlWriter writer)
        {
            base.WriteAttributes(writer);
            writer.WriteAttributeString("Body", Body);
        }

        public override void ReadAttributes(XmlReader reader)
        {
            base.ReadAttributes(reader);
            // Goes through the setter, so reading XML marks the row changed; a missing attribute
            // gives null, which the getter later treats as not loaded.
            Body = reader.GetAttribute("Body");
        }
        
        string body = null;
    }
}
