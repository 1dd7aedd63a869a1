/*
 * Holds on/off switches for the columns of an object table and turns them into UPDATE and INSERT
 * text. GetFieldFlags pairs each column name with its switch in one fixed order, and both builders
 * walk that sequence, so they list columns in the same order. Update parameters carry a numeric
 * suffix, so parameters for several objects can sit in one map without clashing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Calculation.Database.Service
{
    public class ObjectLoadFields
    {
        public bool Id = true;
        public bool MainProductId = true;
        public bool ObjectId = true;
        public bool ProductId = true;
        public bool VersionId = true;
        public bool TypeId = true;
        public bool ObjectData = true;
        public bool ParentObjId = true;
        public bool ChapterId = true;
        public bool ParentId = true;
        public bool ObjectFlags = true;
        public bool PartId = true;
        public bool OwnerId = true;
        public bool UserId = true;
        public bool CreationTime = true;
        public bool ChangedTime = true;
        public bool PrevId = true;
        public bool NextId = true;
        public bool Version = true;
        public bool Permission = true;
        public bool Deleted1 = true;
        public bool ReplacedId = true;
        public bool DocumentID = true;
        public bool DocumentType = true;
        public bool ParentLinkId = true;
        public string TableName;

        public string InsertStatement;
        public string InsertStatementValues;


        public Dictionary<string, object> Fields = new Dictionary<string, object>();

        /// <summary>
        /// Yields every switch field with its column name. The names must match the parameter names
        /// callers create, since GetUpdateStatement looks them up as "@" + name + suffix.
        /// </summary>
        private IEnumerable<KeyValuePair<string, bool>> GetFieldFlags()
        {
            yield return new KeyValuePair<string, bool>("Id", Id);
            yield return new KeyValuePair<string, bool>("MainProductId", MainProductId);
            yield return new KeyValuePair<string, bool>("ObjectId", ObjectId);
            yield return new KeyValuePair<string, bool>("ProductId", ProductId);
            yield return new KeyValuePair<string, bool>("VersionId", VersionId);
            yield return new KeyValuePair<string, bool>("TypeId", TypeId);
            yield return new KeyValuePair<string, bool>("ObjectData", ObjectData);
            yield return new KeyValuePair<string, bool>("ParentObjId", ParentObjId);
            yield return new KeyValuePair<string, bool>("ChapterId", ChapterId);
            yield return new KeyValuePair<string, bool>("ParentId", ParentId);
            yield return new KeyValuePair<string, bool>("ObjectFlags", ObjectFlags);
            yield return new KeyValuePair<string, bool>("PartId", PartId);
            yield return new KeyValuePair<string, bool>("OwnerId", OwnerId);
            yield return new KeyValuePair<string, bool>("UserId", UserId);
            yield return new KeyValuePair<string, bool>("CreationTime", CreationTime);
            yield return new KeyValuePair<string, bool>("ChangedTime", ChangedTime);
            yield return new KeyValuePair<string, bool>("PrevId", PrevId);
            yield return new KeyValuePair<string, bool>("NextId", NextId);
            yield return new KeyValuePair<string, bool>("Version", Version);
            yield return new KeyValuePair<string, bool>("Permission", Permission);
            yield return new KeyValuePair<string, bool>("Deleted1", Deleted1);
            yield return new KeyValuePair<string, bool>("ReplacedId", ReplacedId);
            yield return new KeyValuePair<string, bool>("ParentLinkId", ParentLinkId);
            yield return new KeyValuePair<string, bool>("DocumentID", DocumentID);
            yield return new KeyValuePair<string, bool>("DocumentType", DocumentType);
        }

        public string GetUpdateStatement(int idAbs, Dictionary<string, System.Data.Common.DbParameter> parameters)
        {
            StringBuilder su = new StringBuilder();
            su.Append(string.Format("UPDATE `{0}` SET ", TableName));

            string suffix = idAbs.ToString();
            foreach (var field in GetFieldFlags())
            {
                if (field.Value && parameters.ContainsKey("@" + field.Key + suffix))
                {
                    su.Append(string.Format("`{0}` = @{0}{1}, ", field.Key, idAbs));
                }
            }

            return su.ToString().TrimEnd().TrimEnd(',');
        }

        public List<string> GetInsertStatement(Dictionary<string, System.Data.Common.DbParameter> parameters)
        {
            List<string> res = new List<string>();
            StringBuilder columns = new StringBuilder();
            StringBuilder values = new StringBuilder();

            columns.Append(string.Format("INSERT INTO `{0}` ( ", TableName));
            values.Append("VALUES (");

            foreach (var field in GetFieldFlags())
            {
                if (field.Value)
                {
                    columns.Append("`" + field.Key + "`, ");
                    // The {idAbs} text is appended literally because this string is not
                    // interpolated.
                    values.Append("@" + field.Key + "{idAbs}, ");
                }
            }

            res.Add(columns.ToString().TrimEnd().TrimEnd(','));
            res.Add(values.ToString().TrimEnd().TrimEnd(','));
            return res;
        }
    }
}
