/*
 * Models a stored link between a parent row and a child row, with identity, flag bits, check-out
 * state and several serialization forms. The parent row is held directly. The child row is
 * requested through the NeedObject event on each read, unless a child is already cached and there
 * is no parent row or the parent row carries the NotLoadAllTimes flag. Identity is lazy: the first
 * read of Id on a new, non-virtual link allocates a number from the connector, negative when the
 * parent row is checked out, and also records the current user. Setting persistent flags marks the
 * object changed, while temporary flags do not; binary writing stores both kinds, but XML carries
 * only the persistent ones.
 */
#region

using System.Xml;
using System.Xml.Serialization;
using Calculation.Database.Service;
using Calculation.Interfaces;
using Service;
using System.ComponentModel;
using System.Diagnostics;
using System;

#endregion

namespace Calculation.Database
{
    [Serializable]
    public class BaseLink : DBObject, IChapterType
    {
        /// <summary>
        /// Parent row; its Id is reported as RowId and its chapter is preferred by ParentChapter.
        /// </summary>
        protected ObjectBase row;
        /// <summary>
        /// Cached child row; ChildRowId is read from it, and the ChildRow getter bypasses it when a
        /// NeedObject handler supplies an object.
        /// </summary>
        protected ObjectBase childRow;
        private bool readOnly = false;
        public BaseLink()
        {
        }

        /// <summary>
        /// Base cleanup runs first, then both cached row references are cleared.
        /// </summary>
        protected override void Dispose()
        {
            base.Dispose();
            childRow = null;
            row = null;
        }

        #region ID

        public override int Id
        {
            get
            {
                // Allocates an id lazily only when dq is zero, the link is new and it is not
                // flagged Virtual; every other case returns the stored base value.
                if (dq == 0 && IsNew && !FlagExist(LinkFlags.Virtual))
                {
                    // A checked-out parent row gets a negated id, matching the sign used by
                    // SetCheckOut, and the current user is recorded as owner.
                    if (Row != null && Row.EditMode == EditMode.CheckOut)
                    {
                        Id = -Connector.NewId(DatabaseHelper.GetIdTableName(this), ObjectType);
                        UserId = Connector.CurrentUser.Id;
                    }
                    else
                    Id = Connector.NewId(DatabaseHelper.GetIdTableName(this), ObjectType);
                }

                return base.Id;
            }
            set
            {
                base.Id = value;
            }
        }

        #endregion

        #region Операторы

        /// <summary>
        /// Reference equality covers both-null and the same instance; a null on only one side fails
        /// the is check and yields false before Equals is called.
        /// </summary>
        public static bool operator ==(BaseLink a, BaseLink b)
        {
            if (ReferenceEquals(a, b))
                return true;

            if ((!(a is BaseLink)) || !(b is BaseLink))
                return false;

            return a.Equals(b);
        }

        /// <summary>
        /// Two links are equal when object id, parent row id and child row id all match, so
        /// distinct instances describing the same link compare equal; non-link arguments fall back
        /// to base equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            var o = obj as BaseLink;

            if (o != null)
                return ObjectId == o.ObjectId && RowId == o.RowId && ChildRowId == o.ChildRowId;

            return base.Equals(obj);
        }

        /// <summary>
        /// Combines the same three values that Equals compares, so equal links hash alike;
        /// multiplying by 23 before each addition makes field order matter, e.g. hash codes 1, 2
        /// and 3 give ((17*23+1)*23+2)*23+3 = 207417, wrapping silently on overflow in an unchecked
        /// context.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 17;

            hash = hash * 23 + ObjectId.GetHashCode();
            hash = hash * 23 + RowId.GetHashCode();
            hash = hash * 23 + ChildRowId.GetHashCode();

            return hash;
        }

        public static bool operator !=(BaseLink a, BaseLink b)
        {
            return !(a == b);
        }

        #endregion

        /// <summary>
        /// Negative ids mark the checked-out copy; taking Math.Abs first makes repeated calls
        /// harmless, e.g. Id 42 becomes -42 and stays -42 on a second call. Ownership goes to
        /// User.CurrentUser rather than the connector's user.
        /// </summary>
        public void SetCheckOut()
        {
            RowId = -Math.Abs(RowId);
            Id = -Math.Abs(Id);
            UserId = User.CurrentUser.Id;
        }

        /// <summary>
        /// Reverses SetCheckOut by restoring positive values, e.g. -42 becomes 42 while 42 stays
        /// 42, and clears the owner by setting UserId to zero.
        /// </summary>
        public void SetCheckIn()
        {
            RowId = Math.Abs(RowId);
            Id = Math.Abs(Id);
            UserId = 0;
        }

        #region DBObject Members

        [DisplayName("Время создания")]
        [Description("Дата и время создания объекта")]

        [Category("Разное")]
        [Browsable(false)]
        [TypeConverter(typeof(CreationTimeConverter))]
        [Editor("Calculation.Controls.Converters.CreationTimeEditor, Controls, Version=4.12.0.0, Culture=neutral, PublicKeyToken=null", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        public virtual DateTime CreationTime
        {
            // Derived from the child row and falls back to IxsafenDateTime.MinValue; the setter
            // discards values, so the assignment in InitNewCore has no effect here.
            get
            {
                    if (ChildRow != null)
                        return ChildRow.CreationTime;

                return IxsafenDateTime.MinValue;
            }
            set
            {
                
            }
        }

        [DisplayName("Пользователь")]
        [Description("Пользователь редактирующий(редактировавший) объект")]

        [Category("Разное")]
        [Browsable(true)]
        [TypeConverter(typeof(UserConverter))]
        [Editor("Calculation.Controls.Converters.EditUserEditor, Controls, Version=4.12.0.0, Culture=neutral, PublicKeyToken=null", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        public override int UserId
        {
            get
            {
                // Reading Id first forces lazy id allocation, which on a new link under a
                // checked-out row also assigns UserId, so the returned value already reflects it.
                var id = Id;
                return base.UserId;
            }
            set
            {
                base.UserId = value;
            }
        }

        #endregion

        [DisplayName("Идентификатор изделия")]
        [Description("Идентификатор изделия общий для всех версий изделия")]

        [Category("Разное")]
        [ReadOnly(true)]
        public virtual Guid DocumentID
        {
            get { return Guid.Empty; }
            set { }
        }

        [Browsable(false)]
        public override bool Deleted
        {
            // Deletion is stored as the Deleted bit in LinkFlags; setting it always marks the
            // object changed, while clearing it does so only when the bit was present.
            get { return FlagExist(LinkFlags.Deleted); }
            set
            {
                if (value)
                    SetFlag(LinkFlags.Deleted);
                else
                   ResetFlag(LinkFlags.Deleted);
            }
        }


        [DisplayName("Тип документа")]
        [Description("Тип документа")]

        [Category("Разное")]
        [ReadOnly(true)]
        [Browsable(false)]
        public virtual Guid DocumentType
        {
            get { return Guid.Empty; }
            set { }
        }

        [DisplayName("Заменяемый объект")]
        [Description("Объект который заменяется данным")]

        [Category("Объекты")]
        [Browsable(true)]
        [ReadOnly(true)]
        [TypeConverter(typeof(DBObjectParentConverter))]
        public virtual BaseLink Replaced
        {
            get { return null; }
            set { }
        }

        [Browsable(false)]
        public virtual Guid ReplacedId
        {
            get { return Guid.Empty; }
            set { }
        }
        [Browsable(false)]
        public virtual Guid SubstituteId
        {
            get { return Guid.Empty; }
            set { }
        }
        /// <summary>
        /// Если установлен то объект нельзя редактировать
        /// Применяется для объектво частей, которые не хранятся в базе
        /// </summary>
        [Browsable(false)]
        public bool ReadOnly
        {
            get { return readOnly; }
            set { readOnly = value; }
        }
        /// <summary>
        /// Этот метод возвращает объект даже если объект просто замещен сам объект не возвращается только замещующий объект
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public virtual ObjectBase RealRow
        {
            get { return null; }
            set { }
        }
        /// <summary>
        /// True when the substitute group found on the real row, or else on Row, names this link's
        /// SubstituteObjectId as its active link; false without a substitute id, a Row-typed parent
        /// or a matching group.
        /// </summary>
        [Browsable(false)]
        public bool IsActiveSubstitute
        {
            get
            {
                // The as cast yields null for parent objects that are not Row instances, which
                // makes the property false.
                Row rw = RealRow != null ? RealRow as Row : Row as Row;
                if (SubstituteId != Guid.Empty && rw != null)
                {
                    SubstitutesGroup grp = rw.Substitutes.FindById(SubstituteId);
                    if (grp != null)
                    {
                        if (grp.ActiveLink == this.SubstituteObjectId)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// Same lookup as IsActiveSubstitute, but compared with the group's main link.
        /// </summary>
        [Browsable(false)]
        public bool IsMainSubstitute
        {
            get
            {
                Row rw = RealRow != null ? RealRow as Row : Row as Row;
                if (SubstituteId != Guid.Empty && rw != null)
                {
                    SubstitutesGroup grp = rw.Substitutes.FindById(SubstituteId);
                    if (grp != null)
                    {
                        if (grp.MainLink == this.SubstituteObjectId)
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
        }
        /// <summary>
        /// A replacing link is identified in substitute groups by the object id of the link it
        /// replaces; without one, its own ObjectId is used.
        /// </summary>
        [Browsable(false)]
        public Guid SubstituteObjectId
        {
            get
            {
                if (Replaced == null)
                {
                    return ObjectId;
                }

                return Replaced.ObjectId;
            }
        }

        /// <summary>
        /// Tests that every bit of flag is set, so a combined flag counts only when all its bits
        /// are present.
        /// </summary>
        public virtual bool FlagExist(LinkFlags flag)
        {
            return (LinkFlags & flag) == flag;
        }

        public virtual void SetFlag(LinkFlags flag)
        {
            LinkFlags |= flag;
            SetChanged();
        }

        /// <summary>
        /// The check before XOR keeps the toggle from setting a bit that was clear; for a combined
        /// flag with only some bits set nothing changes, since FlagExist needs all of them.
        /// </summary>
        public virtual void ResetFlag(LinkFlags flag)

        {
            if (FlagExist(flag))
            {
                LinkFlags ^= flag;
                SetChanged();
            }
        }

        public virtual bool FlagExist(LinkFlagsTemp flag)
        {
            return (LinkFlagsTemp & flag) == flag;
        }

        /// <summary>
        /// Temporary flags are not reported through SetChanged, so changing them alone does not
        /// make Save store an existing link.
        /// </summary>
        public virtual void SetFlag(LinkFlagsTemp flag)

        {
            LinkFlagsTemp |= flag;
        }

        public virtual void ResetFlag(LinkFlagsTemp flag)

        {
            if (FlagExist(flag))
            {
                LinkFlagsTemp ^= flag;
            }
        }
        LinkFlags linkFlags = LinkFlags.Normal;
        [Browsable(false)]
        public LinkFlags LinkFlags
        {
            get { return linkFlags; }
            // Values whose int form is negative are ignored silently and the previous flags stay;
            // LinkFlagsTemp follows the same rule.
            set { if ((int)value >= 0) linkFlags = value; }
        }


        #region IDatabaseConnectable Members

        /// <summary>
        /// A new connector is pushed to both cached rows so they share it; the fields are used
        /// rather than the properties, so no child load is triggered.
        /// </summary>
        public override IDatabaseConnector Connector
        {
            get
            {
                return base.Connector;
            }
            set
            {
                base.Connector = value;
                if(childRow != null)
                             childRow.Connector = Connector;
                           if (row != null)
                               row.Connector = Connector;
            }
        }

        #endregion


        LinkFlagsTemp linkFlagsTemp = LinkFlagsTemp.Normal;
        [Browsable(false)]
        public LinkFlagsTemp LinkFlagsTemp
        {
            get { return linkFlagsTemp; }
            set { if ((int)value >= 0) linkFlagsTemp = value; }
        }

        [XmlIgnore]
        [Browsable(false)]
        public virtual ObjectBase Row
        {
            get { return row; }
            set
            {
                // Assigning the same row again does nothing; a different row resets RowId and
                // ParentChapterId to their empty values.
                if (row != value)
                {
                    row = value;
                    RowId = 0;
                    ParentChapterId = Guid.Empty;
                }
            }
        }

        [Browsable(false)]
        public virtual int RowId
        {
            get
            {
                if (row != null)
                    return row.Id;
                else
                    return 0;
            }
            set { }
        }

        [XmlIgnore]
        [Browsable(false)]
        public virtual ObjectBase ChildRow
        {
            get
            {
                NeedObjectEventArgs e = null;

                // Raises NeedObject when nothing is cached, or when a parent row exists without
                // the NotLoadAllTimes flag, so in that case the child is requested on every read;
                // with no parent row and a cached child, the cache is returned directly.
                if(childRow == null || (childRow != null && Row != null && !Row.FlagExist(ObjectFlagsTemp.NotLoadAllTimes)))
                {
                    var idtype = IdType.ProductId;
                    BaseChapter ch = null;
                    // Only Link instances supply a target chapter and may switch the lookup to
                    // object ids; other links ask by product id with no chapter.
                    if (this is Link)
                    {
                        ch = (this as Link).LinkTemplate.ChildChapter;
                        if ((this as Link).LinkTemplate.LinkTemplateType == LinkTemplateType.ObjectId)
                        {
                            idtype = IdType.ObjectId;
                        }
                    }
                // With this class's ChildRowId, a link with no cached child passes Guid.Empty.
                e = new NeedObjectEventArgs(this, ChildRowId, idtype, "ChildRow", ch);
                    OnNeedObject(e);
                }

                // A handled request returns the supplied object without storing it in childRow; an
                // unhandled one falls back to the cache, which may be null.
                if (e != null && e.Handled)
                    return e.ReturnedObject as ObjectBase;
                else
                    return childRow;
            }
            // ChildRowId is cleared for any value, while ChildChapterId is reset only when a real
            // child is assigned, so assigning null keeps the chapter id.
            set
            {
                childRow = value;
                ChildRowId = Guid.Empty;
                if (value != null)
                    ChildChapterId = Guid.Empty;
            }
        }

        [Browsable(false)]
        public virtual Guid ChildRowId
        {
            get
            {
                if (childRow != null)
                    return childRow.ObjectId;
                
                return Guid.Empty;
            }
            set { }
        }


        /// <summary>
        /// A script connector resolves the chapter itself; otherwise the part's chapter tree is
        /// searched by ChildChapterId.
        /// </summary>
        [Browsable(false)]
        public BaseChapter ChildChapter
        {
            get
            {
                if (Connector != null && Connector is IDatabaseScriptConnector)
                    return (Connector as IDatabaseScriptConnector).GetChapter(Part, ChildChapterId);

                return Part.FindChapter(ChildChapterId);
            }
        }

        /// <summary>
        /// The parent row's chapter wins when a row is attached; only without one is
        /// ParentChapterId resolved, through a script connector or the part.
        /// </summary>
        [Browsable(false)]
        public BaseChapter ParentChapter 
        {
            get
            {
                if (Row != null)
                    return Row.Chapter;
                else if (Connector != null && Connector is IDatabaseScriptConnector)
                    return (Connector as IDatabaseScriptConnector).GetChapter(Part, ParentChapterId);
                else 
                return Part.FindChapter(ParentChapterId);
            }
        }


        [Browsable(false)]
        public virtual Guid ChildChapterId
        {
            get
            {
                return Guid.Empty;
            }
            set
            {
            }
        }
        [Browsable(false)]
        public virtual Guid ParentChapterId
        {
            get
            {
                return Guid.Empty;
            }
            set
            {
              
            }
        }
        [TypeConverter(typeof(System.ComponentModel.GuidConverter))]
        public override Guid ObjectId
        {
            get
            {
                return base.ObjectId;
            }
            set
            {
                base.ObjectId = value;
            }
        }

        #region Save Members

        /// <summary>
        /// New links are always sent to the connector; existing ones only when changed, otherwise
        /// false is returned without a database call.
        /// </summary>
        public override bool Save(bool force = false)
        {
            if (IsNew)
                return Connector.SaveLink(this);

            return IsChanged && Connector.SaveLink(this);
        }

        #endregion

        public override bool CanModify()
        {
            // Requires Row to be set. Editing needs the parent row checked out by the connector's
            // current user, neither link nor row deleted, and edit permission on the row.
            return Row.UserId == Connector.CurrentUser.Id  && !Deleted && !Row.Deleted && Row.Permission.Edit;
        }

    

        protected internal override void InitNewCore()
        {
            base.InitNewCore();

            // Every new link gets a fresh ObjectId after base initialization.
            ObjectId = Guid.NewGuid();
            CreationTime = IxsafenDateTime.CurrentTime;
        }
        /// <summary>
        /// Копировать только данные самого объекта
        /// Ссылок и прочего не копируем
        /// </summary>
        public override void CopyDataFields(DBObject source, CopyFieldsMode mode=CopyFieldsMode.Copy)
        {
            // source must be a BaseLink, since each as cast is dereferenced directly and any other
            // type throws NullReferenceException; link values are copied before the base fields.
            ReplacedId = (source as BaseLink).ReplacedId;
            SubstituteId = (source as BaseLink).SubstituteId;
            LinkFlags = (source as BaseLink).LinkFlags;
            RowId = (source as BaseLink).RowId;
            ChildRowId = (source as BaseLink).ChildRowId;
            ChildChapterId = (source as BaseLink).ChildChapterId;
            ParentChapterId = (source as BaseLink).ParentChapterId;


            base.CopyDataFields(source, mode);
        }

        /// <summary>
        /// Копировать все ссылки объекта
        /// </summary>
        public override void CopyDataReferences(DBObject source)
        {
            // Base references are copied first; Row and ChildRow then go through their setters,
            // which reset RowId, ParentChapterId, ChildRowId and, for a non-null child,
            // ChildChapterId. Reading the source's ChildRow may raise NeedObject on the source.
            base.CopyDataReferences(source);
            Row = (source as BaseLink).Row;
            ChildRow = (source as BaseLink).ChildRow;
            Replaced = (source as BaseLink).Replaced;


        }

        /// <summary>
        /// With a debugger attached the base text is shown; otherwise the text is the child row's
        /// Id, read through ChildRow and so possibly raising NeedObject.
        /// </summary>
        public override string ToString()
        {
            if (Debugger.IsAttached)
                return base.ToString();

            return ChildRow.Id.ToString();
        }

        #region IDBObject Members

        /// <summary>
        /// ReplacedId and SubstituteId are written only when non-empty and the flags only when
        /// non-zero, so ReadAttributes treats these three as optional; the flags go under the
        /// ObjectFlags attribute name.
        /// </summary>
        public override void WriteAttributes(XmlWriter writer)
        {
            base.WriteAttributes(writer);
            if (ReplacedId != Guid.Empty)
                writer.WriteAttributeString("ReplacedId", ReplacedId.ToString());
            if (SubstituteId != Guid.Empty)
                writer.WriteAttributeString("SubstituteId", SubstituteId.ToString());

            writer.WriteAttributeString("RowId", RowId.ToString());
            writer.WriteAttributeString("ChildRowId", ChildRowId.ToString());

            if ((int) LinkFlags != 0)
                writer.WriteAttributeString("ObjectFlags", ((int) LinkFlags).ToString());
            writer.WriteAttributeString("ChildChapterId", ChildChapterId.ToString());
            writer.WriteAttributeString("ParentChapterId", ParentChapterId.ToString());
        }

        public override void ReadAttributes(XmlReader reader)
        {
            // ChildRowId, ChildChapterId, ParentChapterId and RowId attributes must be present,
            // since new Guid and int.Parse throw on null; only the three optional attributes are
            // checked first.
            base.ReadAttributes(reader);
            string val = reader.GetAttribute("ReplacedId");
            if (val != null)
                ReplacedId = new Guid(val);
            val = reader.GetAttribute("SubstituteId");
            if (val != null)
                SubstituteId = new Guid(val);
            ChildRowId = new Guid(reader.GetAttribute("ChildRowId"));

            val = reader.GetAttribute("ObjectFlags");
            if (val != null)
                LinkFlags = (LinkFlags)int.Parse(val);

            ChildChapterId = new Guid(reader.GetAttribute("ChildChapterId"));
            ParentChapterId = new Guid(reader.GetAttribute("ParentChapterId"));

            RowId = int.Parse(reader.GetAttribute("RowId"));
        }

        #endregion
        #region Serialization block

        protected BaseLink(System.Runtime.Serialization.SerializationInfo info,
                                   System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
            
        }

        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info,
                   System.Runtime.Serialization.StreamingContext context)
        {
            base.GetObjectData(info, context);
        }


        public override void SetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            base.SetObjectData(info, context);
        }


        public override void Write(SerializationWriter writer)
        {
            // Layout is version byte, RowId, ChildRowId, LinkFlags, LinkFlagsTemp, then base data;
            // Read must consume them in exactly this order, and version 2 signals that
            // LinkFlagsTemp is present.
            byte ver = 2;

            writer.Write(ver);
            writer.Write(RowId);
            writer.Write(ChildRowId);
            writer.Write((int)LinkFlags);
            writer.Write((int)LinkFlagsTemp);
            base.Write(writer);
        }

        public override void Read(SerializationReader reader)
        {
            byte ver = 0;
            // Data with readVersion of 9 or less has no version byte, so ver stays 0 and the
            // temporary flags are not read; with readVersion 10 the byte is read, and a value of 2
            // makes the temporary flags follow.
            if (readVersion > 9)
            {
                ver = reader.ReadByte();
            }

            RowId = reader.ReadInt32();
            ChildRowId = reader.ReadGuid();
            LinkFlags = (LinkFlags)reader.ReadInt32();
            if(ver > 1)
                LinkFlagsTemp = (LinkFlagsTemp)reader.ReadInt32();

            base.Read(reader);
        }
        #endregion
        #region IDBObject Members

        public override string TableName
        {
            get { return "Links"; }
        }

        public override string IDCounter
        {
            get { return "ObjectsAndLinks"; }
        }

        #endregion

        #region IChapterType Members

        /// <summary>
        /// Текстовой идентификатор раздела объекта, если объект привязан к нескольким разделам
        /// используется перечисление через символ '_'
        /// </summary>
        string IChapterType.ChapterType
        {
            // Builds the parent chapter id and child chapter id joined by an underscore, e.g.
            // chapters 3 and 7 give "3_7"; null when either row or its chapter is missing, and
            // reading ChildRow may raise NeedObject.
            get
            {
                string id = "";
                if (this.Row != null && this.Row != null && Row.Chapter != null)
                    id = Row.Chapter.Id.ToString();
                else
                    return null;

                if (ChildRow != null && ChildRow.Chapter != null)
                    id = id + "_" + ChildRow.Chapter.Id.ToString();
                else
                    return null;

                return id;
            }
        }

        #endregion
    }
}
