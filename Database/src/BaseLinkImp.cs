/*
 * Link between a parent row and a child row that keeps its own copies of identifiers and
 * serializes them. Each identifier is held in an object field where null means unset. Setting
 * Guid.Empty, or 0 for RowId, clears it, and while it is unset the getter falls back to a value
 * from the linked row, or to Guid.Empty. Replaced ties this link to another link it substitutes
 * and copies that link's identifiers. Write and Read store the extra identifiers ahead of the base
 * class data, behind a format byte.
 */
using System;
using System.Security.Cryptography;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Xml.Serialization;

using Service;
using Calculation.Service;
using Calculation.Interfaces;
using Calculation.Database.Interfaces;
using Interfaces;

namespace Calculation.Database
{
    public class BaseLinkImp : BaseLink
    {
        /// <summary>
        /// -1 means unset; partId then falls back to the parent Row's PartId, then to the
        /// ChildRow's.
        /// </summary>
        protected int _partId = -1;
        /// <summary>
        /// These values are boxed so that null marks an unset identifier apart from any stored Guid
        /// or int.
        /// </summary>
        object childChapterId = null;
        object parentChapterId = null;
        protected object childRowId = null;
        object rowId = null;
        object docId = null;
        object docType = null;

        DateTime creationTime = DateTime.MinValue;
        BaseLink replaced = null;
        object replacedId = null;
        object substituteId = null;


        protected BaseLinkImp(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public BaseLinkImp()
        {

        }

        protected override int partId
        {
            get
            {
                if (_partId == -1 && Row != null)
                {
                    return Row.PartId;
                }
                if (_partId == -1 && ChildRow != null)
                {
                    return ChildRow.PartId;
                }
                return _partId;
            }
            set { _partId = value; }
        }

        /// <summary>
        /// An explicit value wins. Otherwise the ProductId of the child row's chapter is used, and
        /// Guid.Empty when there is no child row or chapter.
        /// </summary>
        [Browsable(false)]
        public override Guid ChildChapterId
        {
            get
            {
                if (childChapterId is Guid) return (Guid)childChapterId;
                if (childRow != null)
                {
                    if (childRow.Chapter != null) return childRow.Chapter.IChapter.ProductId;
                }
                return Guid.Empty;
            }
            set
            {
                if (value != Guid.Empty) childChapterId = value;
                else childChapterId = null;
            }
        }

        /// <summary>
        /// Same rule as ChildChapterId, applied to the parent row and its chapter.
        /// </summary>
        [Browsable(false)]
        public override Guid ParentChapterId
        {
            get
            {
                if (parentChapterId is Guid) return (Guid)parentChapterId;
                if (row != null)
                {
                    if (row.Chapter != null) return row.Chapter.IChapter.ProductId;
                }
                return Guid.Empty;
            }
            set
            {
                if (value != Guid.Empty) parentChapterId = value;
                else parentChapterId = null;
            }
        }

        /// <summary>
        /// Falls back to the child row's ObjectId when no value has been set.
        /// </summary>
        [Browsable(false)]
        public override Guid ChildRowId
        {
            get
            {
                if (childRowId is Guid) return (Guid)childRowId;
                if (childRow != null) return childRow.ObjectId;
                return Guid.Empty;
            }
            set
            {
                if (value != Guid.Empty) childRowId = value;
                else childRowId = null;
            }
        }

        /// <summary>
        /// Stored as an int; 0 clears it, and while it is unset the parent row's Id is returned.
        /// </summary>
        [Browsable(false)]
        public override int RowId
        {
            get
            {
                if (rowId != null) return (int)rowId;
                if (row != null) return row.Id;
                return 0;
            }
            set
            {
                if (value != 0) rowId = value;
                else rowId = null;
            }
        }

        [DisplayName("Идентификатор изделия")]
        [Description("Идентификатор изделия общий для всех версий изделия")]
        [Category("Разное")]
        [ReadOnly(true)]
        public override Guid DocumentID
        {
            // Unlike the chapter and row identifiers, DocumentID and DocumentType have no fallback
            // and return Guid.Empty while unset.
            get
            {
                if (docId is Guid) return (Guid)docId;
                return Guid.Empty;
            }
            set
            {
                if (value != Guid.Empty) docId = value;
                else docId = null;
            }
        }

        [DisplayName("Тип документа")]
        [Description("Тип документа")]
        [Category("Разное")]
        [ReadOnly(true)]
        [Browsable(false)]
        public override Guid DocumentType
        {
            get
            {
                if (docType is Guid) return (Guid)docType;
                return Guid.Empty;
            }
            set
            {
                if (value != Guid.Empty) docType = value;
                else docType = null;
            }
        }

        [DisplayName("Время создания")]
        [Description("Дата и время создания объекта")]
        [Category("Разное")]
        [Browsable(false)]
        [TypeConverter(typeof(Calculation.Database.Service.CreationTimeConverter))]
        [EditorAttribute("Calculation.Controls.Converters.CreationTimeEditor, Controls, Version=4.12.0.0, Culture=neutral, PublicKeyToken=null",
            "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        public override DateTime CreationTime
        {
            get { return creationTime; }
            set { creationTime = value; }
        }

        [DisplayName("Заменяемый объект")]
        [Description("Объект который заменяется данным")]
        [Category("Объекты")]
        [Browsable(true)]
        [ReadOnly(true)]
        [TypeConverter(typeof(Calculation.Database.Service.DBObjectParentConverter))]
        public override BaseLink Replaced
        {
            get { return replaced; }
            // Assigning a link copies its ObjectId into ReplacedId and its SubstituteId into
            // SubstituteId. Assigning null clears ReplacedId only and keeps the previous
            // SubstituteId. Write stores only these identifiers, not the reference.
            set
            {
                replaced = value;
                if (replaced != null)
                {
                    ReplacedId = replaced.ObjectId;
                    SubstituteId = replaced.SubstituteId;
                }
                else ReplacedId = Guid.Empty;
            }
        }

        [Browsable(false)]
        public override Guid ReplacedId
        {
            get
            {
                if (replacedId is Guid) return (Guid)replacedId;
                return Guid.Empty;
            }
            set
            {
                if (value != Guid.Empty) replacedId = value;
                else replacedId = null;
            }
        }

        [Browsable(false)]
        public override Guid SubstituteId
        {
            get
            {
                if (substituteId is Guid) return (Guid)substituteId;
                return Guid.Empty;
            }
            set
            {
                if (value != Guid.Empty) substituteId = value;
                else substituteId = null;
            }
        }

        /// <summary>
        /// Kept only in memory: XmlIgnore keeps it out of XML, and Write does not store it.
        /// </summary>
        ObjectBase realRow = null;

        [XmlIgnore]
        [Browsable(false)]
        public override ObjectBase RealRow
        {
            get
            {
                return realRow;
            }
            set
            {
                realRow = value;
            }
        }

        /// <summary>
        /// Writes format byte 1, then the four identifiers in a fixed order, then the base data,
        /// and Read must take them back in the same order. The getters are what gets written, so a
        /// fallback value such as a chapter ProductId is stored and comes back as an explicit value
        /// after Read.
        /// </summary>
        public override void Write(SerializationWriter writer)
        {
            byte version2 = 1;
            writer.Write(version2);
            writer.Write(ReplacedId);
            writer.Write(SubstituteId);
            writer.Write(ChildChapterId);
            writer.Write(ParentChapterId);
            base.Write(writer);
        }



        public override void Read(SerializationReader reader)
        {

            byte version2 = 0;
            // The format byte is present only when readVersion is above 9; older data starts
            // directly with the identifiers.
            if (readVersion > 9)
            {
                version2 = reader.ReadByte();
            }
            ReplacedId = reader.ReadGuid();
            SubstituteId = reader.ReadGuid();
            ChildChapterId = reader.ReadGuid();
            ParentChapterId = reader.ReadGuid();
            base.Read(reader);
        }
    }
}
