/*
 * Keeps the extra data of an additional property, namely a property template and a link to a
 * prototype row, in a lazily created AdditionalPropertyData object. AdditionalPropertyDataToStream
 * and AdditionalPropertyDataFromStream turn that object into a byte array and back through
 * SerializationWriter and SerializationReader. Its Write and Read methods fix the field order, and
 * both sides must keep that order. Prototype stores only the row's object id and chapter id, and
 * it resolves the row again through the active part of DataSchema on every get.
 */
namespace Calculation.Database
{
    using System;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Доп. данные для доп. Свойства
    /// </summary>
    [Serializable]
    public class AdditionalProperty : CustomProperty, global::Calculation.Interfaces.IType
    {
        /// <summary>
        /// Holds the template and the prototype ids. It stays null until a setter or
        /// AdditionalPropertyDataFromStream fills it, and every getter treats null as nothing set.
        /// </summary>
        AdditionalPropertyData additionalPropData;

        public AdditionalProperty()
        {
        }

        #region IType Impl
        /// <summary>
        /// Explicit IType member that forwards to the static TypeId, so code holding the object
        /// through the interface and code using the class name get the same value.
        /// </summary>
        int Calculation.Interfaces.IType.TypeId
        {
            get { return AdditionalProperty.TypeId; }
        }

        // TypeName и GetType не переопределяются, т.к. это свойства настоящего типа объекта
        // а не метатипа, к тому же есть рассогласование между GetType этих классов

        public static new int TypeId
        {
            get { return 1024; }
        }
        #endregion

        #region IRemotableType impl

        /// <summary>
        /// Создает поток из объекта сложного класса
        /// </summary>
        /// <returns></returns>
        public byte[] AdditionalPropertyDataToStream()
        {
            // Without data there is nothing to write, so the method returns null rather than an
            // empty array.
            if (additionalPropData != null)
            {
                SerializationWriter writer = SerializationWriter.GetWriter(100);
                writer.WriteRemotableObject(this.additionalPropData);

                return writer.GetStream();
            }
            else
                return null;
        }

        /// <summary>
        /// Получает объект из потока
        /// </summary>
        /// <param name="obj"></param>
        public bool AdditionalPropertyDataFromStream(byte[] obj)
        {
            // Null or empty input returns false and leaves the current data as it was.
            if (obj != null &&
                obj.Length > 0)
            {
                // The data is read into a new object and assigned only after ReadObject returns,
                // so an exception while reading keeps the previous data.
                AdditionalPropertyData pData = new AdditionalPropertyData();
                SerializationReader reader = SerializationReader.GetReader(obj);
                reader.ReadObject(pData);

                this.additionalPropData = pData;
                return true;
            }
            else
                return false;
        }
        #endregion

        #region VirtualProperties
        public override PropertyTemplate PropertyTemplate
        {
            get
            {
                // In caption mode no template is reported, even when one is stored.
                if (this.CaptionMode)
                    return null;
                else if (additionalPropData == null)
                    return null;
                else
                    return additionalPropData.PropertyTemplate;
            }
            set
            {
                // Creates the data object on first use. Even assigning null creates it, and after
                // that AdditionalPropertyDataToStream no longer returns null.
                if (additionalPropData == null)
                    additionalPropData = new AdditionalPropertyData();
                additionalPropData.PropertyTemplate = value;
            }
        }

        public Row Prototype
        {
            get
            {
                if (additionalPropData != null)
                {
                    // Only the ids are stored, so the row is loaded again on every get. A missing
                    // chapter, a chapter whose IChapter is not a ChapterElement, or a loaded
                    // object that is not a Row each give null.
                    var chapter = DataSchema.Instance.ActivePart.FindChapter(additionalPropData.prototypeChapterId);
                    if (chapter != null)
                    {
                        var chap = chapter.IChapter as ChapterElement;
                        if (chap != null)
                        {
                            return chap.LoadObject(additionalPropData.prototypeId) as Row;
                        }
                    }
                }

                return null;
            }
            set
            {
                if (additionalPropData == null)
                    additionalPropData = new AdditionalPropertyData();
                // The value must not be null, because its ObjectId and ChapterId are read
                // directly. The row object itself is not kept.
                additionalPropData.prototypeId = value.ObjectId;
                additionalPropData.prototypeChapterId = value.ChapterId;
            }
        }
        #endregion
    }

    /// <summary>
    /// Доп. данные для дополнительного поля
    /// </summary>
    public class AdditionalPropertyData : IRemotable
    {
        PropertyTemplate propTemp;

        /// <summary>
        /// Both ids default to Guid.Empty, and that is what gets written when no prototype was ever
        /// set.
        /// </summary>
        internal Guid prototypeId = Guid.Empty;
        internal Guid prototypeChapterId = Guid.Empty;

        #region VirtualProperties
        public PropertyTemplate PropertyTemplate 
        {
            get
            {
                return propTemp;
            }
            set
            {
                propTemp = value;
            }
        }
        #endregion

        #region IRemotable Members
        public void Write(SerializationWriter writer)
        {
            // A null template is written as a new empty PropertyTemplate, so after a Write and
            // Read round trip the template is never null.
            if (this.PropertyTemplate != null)
            {
                // доп.свойство
                writer.WriteRemotableObject(this.PropertyTemplate);
            }
            else
                writer.WriteRemotableObject(new PropertyTemplate());
            // Read expects exactly this order: template, then prototype id, then chapter id.
            writer.Write(prototypeId);
            writer.Write(prototypeChapterId);
        }

        public void Read(SerializationReader reader)
        {
            PropertyTemplate proptemp = new PropertyTemplate();
            reader.ReadObject(proptemp);
            this.PropertyTemplate = proptemp;
            prototypeId = reader.ReadGuid();
            prototypeChapterId = reader.ReadGuid();
        }
        #endregion

        #region IRemotable impl (ReadVersion и Version)
        /// <summary>
        /// Version of this data layout, reported through IRemotable.
        /// </summary>
        int IRemotable.Version
        {
            get { return 1; }
        }

        #region field
        /// <summary>
        /// Чтение (Version)
        /// </summary>
        byte readVersion = 0;
        #endregion

        int IRemotable.ReadVersion
        {
            get
            {
                return readVersion;
            }
            set
            {
                // Only the low 8 bits are kept, so a value of 256 reads back as 0.
                readVersion = (byte)value;
            }
        }
        #endregion
    }
}
