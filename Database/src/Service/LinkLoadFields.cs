/*
 * Holds on/off switches for the columns of a link table and builds a parameterized UPDATE from
 * them. Every switch defaults to true. A column is written only when its switch is on and the
 * caller's parameter map holds a parameter with the same name and an @ prefix. Callers can
 * therefore narrow an update either by clearing switches or by leaving parameters out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Calculation.Database.Service
{
    public class LinkLoadFields
    {
        /// <summary>
        /// Each switch turns the column of the same name on or off in GetUpdateStatement.
        /// </summary>
        public bool Id = true;
        public bool ObjectId = true;
        public bool TypeId = true;
        public bool ReplacedId = true;
        public bool SubstituteId = true;
        public bool ParentObjId = true;
        public bool ParentChapterId = true;
        public bool ChildObjId = true;
        public bool ChildChapterId = true;
        public bool ObjectData = true;
        public bool ObjectFlags = true;
        public bool PartId = true;
        public bool CreationTime = true;
        public bool DocumentID = true;
        public bool DocumentType = true;
        public bool UserId = true;
        /// <summary>
        /// Placed between backticks after UPDATE.
        /// </summary>
        public string TableName;

        public string InsertStatement;
        public string InsertStatementValues;


        public Dictionary<string, object> Fields = new Dictionary<string, object>();

        public string GetUpdateStatement(Dictionary<string, System.Data.Common.DbParameter> parameters)
        {
            StringBuilder su = new StringBuilder();
            su.Append(string.Format("UPDATE `{0}` SET ", TableName));

            if (Id && parameters.ContainsKey("@Id"))
            {
                su.Append("`Id` = @Id, ");
            }

            if (ObjectId && parameters.ContainsKey("@ObjectId"))
            {
                su.Append("`ObjectId` = @ObjectId, ");
            }

            if (TypeId && parameters.ContainsKey("@TypeId"))
            {
                su.Append("`TypeId` = @TypeId, ");
            }

            if (ReplacedId && parameters.ContainsKey("@ReplacedId"))
            {
                su.Append("`ReplacedId` = @ReplacedId, ");
            }

            if (SubstituteId && parameters.ContainsKey("@SubstituteId"))
            {
                su.Append("`SubstituteId` = @SubstituteId, ");
            }

            if (ObjectData && parameters.ContainsKey("@ObjectData"))
            {
                su.Append("`ObjectData` = @ObjectData, ");
            }

            if (ParentObjId && parameters.ContainsKey("@ParentObjId"))
            {
                su.Append("`ParentObjId` = @ParentObjId, ");
            }

            if (ParentChapterId && parameters.ContainsKey("@ParentChapterId"))
            {
                su.Append("`ParentChapterId` = @ParentChapterId, ");
            }

            if (ChildObjId && parameters.ContainsKey("@ChildObjId"))
            {
                su.Append("`ChildObjId` = @ChildObjId, ");
            }

            if (ChildChapterId && parameters.ContainsKey("@ChildChapterId"))
            {
                su.Append("`ChildChapterId` = @ChildChapterId, ");
            }

            if (ObjectFlags && parameters.ContainsKey("@ObjectFlags"))
            {
                su.Append("`ObjectFlags` = @ObjectFlags, ");
            }

            if (PartId && parameters.ContainsKey("@PartId"))
            {
                su.Append("`PartId` = @PartId, ");
            }

            if (CreationTime && parameters.ContainsKey("@CreationTime"))
            {
                su.Append("`CreationTime` = @CreationTime, ");
            }

            if (DocumentID && parameters.ContainsKey("@DocumentID"))
            {
                su.Append("`DocumentID` = @DocumentID, ");
            }

            if (DocumentType && parameters.ContainsKey("@DocumentType"))
            {
                su.Append("`DocumentType` = @DocumentType, ");
            }

            if (UserId && parameters.ContainsKey("@UserId"))
            {
                su.Append("`UserId` = @UserId, ");
            }



            return su.ToString().TrimEnd().TrimEnd(',');
        }
    }
}
