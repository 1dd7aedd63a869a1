/*
 * Coefficient chapter that can hold coefficient subchapters but cannot be deleted or create
 * chapters of its own. GetKoefficients builds a query, loads matching rows through the connector
 * and keeps only the newest row per product. The XML helpers save and load through the MainChapter
 * type.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Xml.Serialization;
using Service;

#endregion

namespace Calculation.Database
{
    public class MainKoefChapter : KoefChapter, IChapter, global::Calculation.Interfaces.IType
    {
        public MainKoefChapter()
        {
        }

        public MainKoefChapter(BaseChapter parent)
            : base(parent)
        {
        }

        public MainKoefChapter(BaseChapter parent, string type, string caption)
            : base(parent, type, caption)
        {
        }

        #region IType Members

        int global::Calculation.Interfaces.IType.TypeId
        {
            get { return 4004; }
        }

        #endregion

        [ReadOnly(true)]
        public override string Type
        {
            get { return base.Type; }
            set { base.Type = value; }
        }


        public CoefList GetKoefficients(System.DateTime? date)
        {
            // Filters by the configured part, by the type id of this chapter's data type, by a
            // zero ParentObjId and, when date is given, by creation time not after it; a null date
            // takes every stored version into account.
            var fieldCon = new List<FieldCondition>();
            fieldCon.Add(new FieldCondition(Fields.PartId, LogicalOperators.NONE, RelationalOperators.Equal, Config.Part.Id));
            fieldCon.Add(new FieldCondition(Fields.TypeId, LogicalOperators.AND, RelationalOperators.Equal, DataTypes.GetTypeId(GetDataType())));
            fieldCon.Add(new FieldCondition(Fields.ParentObjId, LogicalOperators.AND, RelationalOperators.Equal, 0));
            if (date != null)
                fieldCon.Add(new FieldCondition(Fields.CreationTime, LogicalOperators.AND, RelationalOperators.LessOrEqual, date));

            var propCon = new List<PropertyCondition>();

            var q = new Query(fieldCon.ToArray(), propCon.ToArray(), null, ObjectType.Normal);
            q.PartId = PartId;
            var obs = Connector.LoadRows(q);

            var coeffs = new Dictionary<Guid, ObjectBase>();

            // Keeps the newest row per ProductId, e.g. rows of one product created at 10:00 and
            // 11:00 leave only the 11:00 row; an equal time keeps the row seen first, and entries
            // that are not ObjectBase are skipped.
            foreach (var obj in obs)
            {
                var kObj = obj as ObjectBase;
                if (kObj != null)
                {
                    if (!coeffs.ContainsKey(kObj.ProductId))
                    {
                        coeffs[kObj.ProductId] = kObj;
                        continue;
                    }

                    ObjectBase coeff = coeffs[kObj.ProductId];
                    if (coeff.CreationTime < kObj.CreationTime)
                        coeffs[kObj.ProductId] = kObj;
                }
            }

            // The result follows dictionary enumeration and is not sorted by creation time.
            var list = new CoefList();

            foreach (var pair in coeffs)
            {
                list.Add(pair.Value);
            }

            return list;
        }

        #region IChapter Members

        public override bool Deletable
        {
            get { return false; }
        }

        public override BaseChapter CreateChapter()
        {
            return null;
        }

        public override BaseChapter CreateSubChapter()
        {
            return new KoefSubChapter();
        }

        public override bool CanCreateChapter()
        {
            return false;
        }

        public override bool CanCreateSubChapter()
        {
            return true;
        }

        #endregion

        [XmlIgnore]
        public override BaseChapter this[int i]
        {
            get { return Chapters[i]; }
            // Values that are not KoefChapter are ignored and the slot keeps its chapter.
            set
            {
                if (value is KoefChapter)
                    Chapters[i] = value as KoefChapter;
            }
        }

        public bool SaveToXml(string filename)
        {
            return SerializeHelper.Save(filename, typeof (MainChapter), this);
        }

        /// <summary>
        /// Returns null when the loaded object is not a MainChapter, because of the as cast.
        /// </summary>
        public object LoadFromXml(string filename)
        {
            return SerializeHelper.Load(filename, typeof (MainChapter)) as MainChapter;
        }

        public bool SaveToXml(Stream stream)
        {
            return SerializeHelper.Save(stream, this);
        }

        public object LoadFromXml(Stream stream)
        {
            return SerializeHelper.Load(stream, typeof (MainChapter)) as MainChapter;
        }
    }
}
