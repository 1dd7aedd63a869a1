/*
 * Row type for a mail message, built like the forum row but with its body stored as the binary
 * property "MailBody". The body is loaded from the connector on first read and cached, while
 * sender, recipient and subject live in the row fields that MailServerManager fills in. Binary
 * serialization and XML attributes carry the cached body with the base data.
 */
using System.Xml;
using Calculation.Database;
using Calculation.Interfaces;
using Calculation.Service;

namespace Mail.Plugin.Server
{
    public class MailRow : Row, IType, IUserSaveLoad
    {
        int IType.TypeId
        {
            get
            {
                return MailRow.TypeId;
            }
        }

        public static int TypeId
        {
            get { return 9502; }
        }

        public virtual string Body
        {
            get 
            {

                // Loads once: after the first read the field is non-null, and a missing property
                // becomes an empty string.
                if (body == null)
                {
                    BinaryProperty property = Connector.LoadProperty(this, "MailBody", ObjectType) as BinaryProperty;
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
               IsChanged = true;

            }
        }     

        public virtual void DBLoad(IDatabaseConnector connector)
        {
        }

        public virtual void DBSave(IDatabaseConnector connector)
        {
            // An empty body is not stored as a property at all.
            if (Body != null && Body.Length > 0)
            {
                BinaryProperty body = new BinaryProperty();
                body.Name = "MailBody";
                body.DataValue = TextConverter.FromString(Body);
                body.Parent = this;
                connector.SaveProperty(body);
            }
        }

        public override void Write(SerializationWriter writer)
        {
            base.Write(writer);
            // Uses the field, so a body that was never loaded is not fetched just to serialize it.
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
            Body = reader.GetAttribute("Body");
        }            

        string body = null;
    }
}
