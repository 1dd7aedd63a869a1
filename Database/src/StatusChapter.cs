/*
 * Defines the status chapter and its rows. StatusChapter adds its property templates and a link
 * template to itself on InitNew, and GetStatusRow answers lookups by object id from a list of all
 * its rows loaded on first use. StatusRow exposes name, caption and color from those properties
 * and keeps an image as raw bytes, decoded lazily and falling back to the parent status's image.
 * The bytes are stored apart from the ordinary properties: as a binary property in the database, a
 * base64 element in XML and a base64 string in the remoting stream. SetCoord records a status's
 * position on a schema diagram.
 */
using System;
using System.ComponentModel;
using Calculation.Interfaces;
using Calculation.Service;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using Service;
using Calculation.Database.Service;

namespace Calculation.Database
{
    public class StatusChapter : ChapterElement, IType, IUpdatableChapter
    {        
        /// <summary>
        /// All rows of this chapter, loaded on the first lookup; while the list is empty, every
        /// lookup tries to load it again.
        /// </summary>
        private ObjectBaseList statuses = new ObjectBaseList();
        public StatusChapter() { }

        public override Type GetDataType()
        {
            return typeof(StatusRow);
        }
        //Получение статуса по объекту
        public StatusRow GetStatusRow(Guid objectId)
        {
            //Если независимый раздел не заполнен, то заполняем
            if (statuses.Count == 0)
            {
                // The count is checked again under the lock so that two threads arriving together
                // load the rows only once; the list is made searchable before it replaces the
                // empty one.
                lock (this)
                {
                    if (statuses.Count == 0)
                    {
                        ObjectBaseList rows = GetRows();
                        rows.Searchable = true;
                        statuses = rows;
                    }
                }
            }
            //Затем получем строку со статусом по ид объекта
            return statuses.FindByObjectId(objectId) as StatusRow;
        }

        /// <summary>
        /// Update runs after base.InitNew so the templates go into the initialised property list;
        /// edit mode, type, caption, icon and product id are set afterwards.
        /// </summary>
        public override void InitNew()
        {
            base.InitNew();
            Update();
            this.ChapterEditMode = EditMode.InBase;
            this.Type = "Status";
            this.Caption = "Состояние объекта";            
            ImageSource = global::Service.ImageResourceLoader.LoadImage(this.GetType(), "Calculation.Database.Icons.component_yellow.png");
            this.ProductId = GuidHelper.Status;
        }

        /// <summary>
        /// Adds each template only when it is missing, so calling it again on an existing chapter
        /// adds nothing and keeps the existing definitions.
        /// </summary>
        public void Update()
        {
            PropertyTemplate pt = Properties["Status_Name"];
            if (pt == null)
            {
                pt = new PropertyTemplate("Status_Name", "Наименование");
                pt.Type = PropertyType.String;
                Properties.Add(pt);
            }


            pt = Properties["Status_Caption"];
            if (pt == null)
            {
                pt = new PropertyTemplate("Status_Caption", "Заголовок");
                pt.Type = PropertyType.String;
                Properties.Add(pt);
            }

            pt = Properties["Status_Color"];
            if (pt == null)
            {
                pt = new PropertyTemplate("Status_Color", "Цвет");
                pt.Type = PropertyType.Integer;
                Properties.Add(pt);
            }

            // the status a status of a schema was made from (StatusRow.Parent; set by the schema's diagram)
            pt = Properties["ParentStatus"];
            if (pt == null)
            {
                pt = new PropertyTemplate("ParentStatus", "Исходный статус");
                pt.Type = PropertyType.Link;
                pt.PropChapterGuid = GuidHelper.Status + ";";
                Properties.Add(pt);
            }

            // the statuses a status may pass to (StatusSchemaRow.GetAvailableNewStatus), the arrows of the schema's diagram
            if (ConsistedChapters.FindByChildChapterId(GuidHelper.Status, true) == null)
            {
                LinkTemplate linkTempl = new LinkTemplate();
                linkTempl.ChildChapterId = GuidHelper.Status;
                ConsistedChapters.Add(linkTempl);
            }
        }

        #region IType Members
        int IType.TypeId
        {
            get
            {
                return 4029;
            }
        }
        #endregion
    }

    public class StatusRow : Row, IType, IUserSaveLoad
    {
        /// <summary>
        /// byteImage is the stored form of the image, the one that is saved and read; im caches its
        /// decoded form, so the bytes are decoded at most once until the setter replaces them.
        /// </summary>
        private byte[] byteImage;
        private object im = null;

        public StatusRow()
        {            
        }

        /// <summary>
        /// The ParentStatus property as a StatusRow; null when it is unset or holds anything else.
        /// </summary>
        private StatusRow Parent
        {
            get
            {
                return this["ParentStatus"] as StatusRow;
            }
        }
        #region IType Members
        int IType.TypeId
        {
            get
            {
                return TypeId;
            }
        }

        /// <summary>
        /// Hides Row's TypeId; the explicit IType member above returns this value.
        /// </summary>
        public static new int TypeId
        {
            get
            {
                return 1021;
            }
        }
        #endregion
                
        public override string Caption
        {
            get
            {
                return (string)this["Status_Caption"];
            }
        }
        /// <summary>
        /// The clone shares this row's image byte array and decoded image object.
        /// </summary>
        public override object Clone(bool initNew = false, bool setchanged = false)
        {
            StatusRow strow = base.Clone(initNew, setchanged) as StatusRow;
            strow.byteImage = byteImage;
            strow.im = im;
            return strow;
        }
        public string Name
        {
            get
            {
                return (string)this["Status_Name"];
            }
        }
        /// <summary>
        /// The value is unboxed directly, so Status_Color must hold an int; null or another type
        /// throws.
        /// </summary>
        public int Color
        {
            get
            {
                return (int)this["Status_Color"];
            }
        }

        [Editor("Calculation.Controls.Converters.ImageEditor, Controls, Version=4.12.0.0, Culture=neutral, PublicKeyToken=null", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        [Browsable(true)]
        [DisplayName("Изображение")]
        public object StatusImage
        {
            get
            {
                // An empty byte array counts as no image.
                if (im == null)
                {
                    if (byteImage != null && byteImage.Length > 0)
                        im = global::Service.ImageResourceLoader.GetImage(byteImage);
                }
                // A status without an image of its own shows its parent's, following ParentStatus
                // up the chain until one has an image.
                if (im == null && Parent != null)
                    return Parent.StatusImage;
                return im;
            }
            set
            {
                im = value;

                // The bytes are re-encoded from the new image, or cleared along with it, so later
                // saves write what is shown; the row is marked changed either way.
                if (im != null)
                {
                    byteImage = global::Service.ImageResourceLoader.SetImage(value);                    
                }
                else
                {
                    byteImage = null;
                }

                this.IsChanged = true;
            }
        }

        public override string ToString()
        {
            return base.ToString();
        }

        #region IUserSaveLoad Members

        void IUserSaveLoad.DBSave(IDatabaseConnector connector)
        {
            BinaryProperty b = new BinaryProperty();
            b.Name = "Status_Image";
            b.DataValue = byteImage;
            b.Parent = this;
            connector.SaveProperty(b);
        }

        /// <summary>
        /// A missing Status_Image property leaves an empty array rather than null, so the image
        /// reads as absent but Write and WriteElements still emit an empty value.
        /// </summary>
        void IUserSaveLoad.DBLoad(IDatabaseConnector connector)
        {
            BinaryProperty p = this.Connector.LoadProperty(this, "Status_Image",this.ObjectType) as BinaryProperty;

            if (p != null)
                byteImage = p.DataValue;
            else
                byteImage = new byte[0];
        }

        #endregion

        public override void WriteElements(XmlWriter writer)
        {
            base.WriteElements(writer);
            // A null image writes no element, while an empty array writes an empty one.
            if (byteImage != null)
                writer.WriteElementString("Status_Image", Convert.ToBase64String(byteImage));
        }

        public override void ReadElement(XmlReader reader)
        {
            switch (reader.LocalName)
            {
                case "Status_Image":
                    string s = reader.ReadElementString();
                    byteImage = Convert.FromBase64String(s);
                    break;
                default:
                    base.ReadElement(reader);
                    break;
            }
        }

        /// <summary>
        /// A null image is written as an empty string, which Read decodes into an empty array, so
        /// null comes back as empty after a round trip.
        /// </summary>
        public override void Write(SerializationWriter writer)
        {
            base.Write(writer);
            string s = "";
            if(byteImage != null)
                s = Convert.ToBase64String(byteImage);
            writer.Write(s);
        }
        public override void Read(SerializationReader reader)
        {
            base.Read(reader);
            string ss = reader.ReadString();
            byteImage = Convert.FromBase64String(ss);
        }


        /// <summary>
        /// Устанавливает координаты объекта на схеме. Координаты также помечают объект, 
        ///  как принадлежащий определенной схеме статусов
        /// </summary>
        /// <param name="x">Горизонтальная координата</param>
        /// <param name="y">Вертикальная координата</param>
        public void SetCoord(float x,float y)
        {
            // Only a status whose parent object is a StatusSchemaRow gets coordinates; for any
            // other status the call does nothing. Both values are stored as additional properties
            // in one group, created if absent.
            if (ParentObject is StatusSchemaRow)
            {                               
                this.RowPropertyHelper.SetAdditionalPropertyValueWithCreate("cX", "Схема", x);
                this.RowPropertyHelper.SetAdditionalPropertyValueWithCreate("cY", "Схема", y);
            }
        }
    }

                
}
