/*
 * Shows data from a digital signature in the item that owns the reference. GetReferenceValue picks
 * either the owner document's reference object or this reference's own object, maps the chosen
 * signature parameter to a SignDataType, and asks SignHelper for that data from the named
 * signature field. Refresh writes the result into the owner, as text for a text item or as a
 * bitmap for an image item. Execute only runs the BeforeExecute script. The field name and both
 * enum choices are saved as XML attributes and copied on clone.
 */
using System;
using System.Xml;
using System.ComponentModel;
using Calculation.Database;
using System.Xml.Serialization;
using QuadeDor.Types;

namespace QuadeDor.Items
{
    public class ReferenceToSign : ReferenceBase
    {
        #region Поля

        private string signGraphName;
        private ReferenceToSignDataType signDataType = ReferenceToSignDataType.SignImage;
        private ReferenceToSignedObjectType signedObjectType = ReferenceToSignedObjectType.Document;
        #endregion

        #region Свойства
        [DisplayName("Графа для подписи")]
        public string SignGraphName
        {
            get
            {
                return signGraphName;
            }
            set
            {
                signGraphName = value;
            }
        }
        [DisplayName("Параметр подписи")]
        public ReferenceToSignDataType RTSignDataType
        {
            get
            {
                return signDataType;
            }
            set
            {
                signDataType = value;
            }
        }
        [DisplayName("Подписанный объект")]
        public ReferenceToSignedObjectType SignedObjectType
        {
            get
            {
                return signedObjectType;
            }
            set
            {
                signedObjectType = value;
            }
        }
        #endregion

        #region Методы

        public override void WriteAttributes(XmlWriter writer)
        {
            base.WriteAttributes(writer);
            // All three attributes are always written, and the enums are stored as integers.
            writer.WriteAttributeString("SignGraphName", SignGraphName);
            writer.WriteAttributeString("SignDataType", ((int)signDataType).ToString());
            writer.WriteAttributeString("SignedObjectType", ((int)signedObjectType).ToString()); 
        }

        public override void ReadAttributes(XmlReader reader)
        {
            base.ReadAttributes(reader);
            string tmp = reader.GetAttribute("SignGraphName");
            // Assigned even when missing, which leaves the name null, while the enum fields keep
            // their values when their attributes are absent.
            SignGraphName = tmp;
            tmp = reader.GetAttribute("SignDataType");
            if (tmp != null) signDataType = (ReferenceToSignDataType)int.Parse(tmp);
            tmp = reader.GetAttribute("SignedObjectType");
            if (tmp != null) signedObjectType = (ReferenceToSignedObjectType)int.Parse(tmp);
        }

        #region IReferenceItem Members


        /// <summary>
        /// Returns null when neither source object is available, and otherwise whatever SignHelper
        /// returns for the object, field name and data kind.
        /// </summary>
        public override object GetReferenceValue()
        {
            object value = null;
            // By default the signature is read from the object of the owner document's own
            // reference.
            ObjectBase obj = Owner.Document.Reference.Object as ObjectBase;
            if (SignedObjectType == ReferenceToSignedObjectType.CurrentItem)
                obj = Object as ObjectBase;
            // A parameter value not matched below stays None.
            SignDataType sdt = SignDataType.None;

            switch (RTSignDataType)
            {
                case ReferenceToSignDataType.SignerName:
                    sdt = SignDataType.SignerName;
                    break;
                case ReferenceToSignDataType.SignerPosition:
                    sdt = SignDataType.SignerPosition;
                    break;
                case ReferenceToSignDataType.SignDataTime:
                    sdt = SignDataType.SignTime;
                    break;
                case ReferenceToSignDataType.SignImage:
                    sdt = SignDataType.SignImage;
                    break;
            }
            if (obj != null)
                value = SignHelper.Instance.GetSignData(obj, SignGraphName, sdt);
            return value;
        }

        /// <summary>
        /// Text owners get the value only when it is a string, otherwise an empty string; image
        /// owners get a 1x1 bitmap when no bitmap is returned. Owners of any other kind are left
        /// unchanged.
        /// </summary>
        public override void Refresh()
        {
            object tmp = GetReferenceValue();
            BaseTextItem bti = Owner as BaseTextItem;
             if (bti != null)
                 bti.Text = (tmp is string) ? tmp as string : "";
             else
             {
                 ImageItem imgi = Owner as ImageItem;
            	 if (imgi != null)
            	     imgi.DrawableImage = (tmp is System.Drawing.Bitmap) ? tmp as System.Drawing.Bitmap : new System.Drawing.Bitmap(1, 1); 
             }
       }


        #endregion

        public override string ToString()
        {
            return "Ссылка на подпись";
        }

        public override void Execute()
        {
            if (BeforeExecute != string.Empty)
            {
                Owner.Document.Report.ExecuteMethod(BeforeExecute, new object[] { this});
            }
        }

        /// <summary>
        /// Expects source to be a ReferenceToSign, which Clone ensures.
        /// </summary>
        protected override void CopyParams(ReferenceBase source)
        {
            SignGraphName = (source as ReferenceToSign).SignGraphName;
            RTSignDataType = (source as ReferenceToSign).RTSignDataType;
            SignedObjectType = (source as ReferenceToSign).SignedObjectType;
            base.CopyParams(source);
        }
        #endregion
    }
}
