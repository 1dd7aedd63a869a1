/*
 * A status schema is a row whose statuses are its own links into the Status chapter.
 * GetSchemaStatuses collects them once and keeps the list. GetAvailableNewStatus offers a status's
 * own links as the next statuses, or every status of the schema when the current status has none.
 * The row adds nothing of its own to database save and load.
 */
using System.Xml.Serialization;
using System.Xml.Schema;
using Calculation.Service;
using Service;
using Calculation.Database;
using Calculation.Interfaces;



namespace Calculation.Database
{
    public class StatusSchemaRow : Row, IType, IUserSaveLoad
    {
        /// <summary>
        /// Cached result of GetSchemaStatuses; an empty list means not yet loaded, so a schema with
        /// no status links is searched again on every call.
        /// </summary>
        private LinkList schemaRows = new LinkList();

        public StatusSchemaRow()
        {
        }

        public override string Caption
        {
            get
            {
                return (string)this["Schema_Caption"];
            }
        }
        
        public LinkList GetSchemaStatuses()
        {
            if (schemaRows.Count == 0)
            {
                schemaRows = this.OwnLinks.FindChapterLinks("Status");
                // A schema loaded alone (no content) gets its statuses through a cache of its own, which
                // hands one copy of a status to every link that leads to it.
                if (ContentObjectRow == null && schemaRows.Count > 0)
                {
                    ContentObjectRow cache = ContentObjectRow.CreateCache(this);
                    foreach (BaseLink link in schemaRows)
                        link.ChildRow = cache.GetForObjectID(link.ChildRowId, link.ChildChapter, true);
                }
            }
            return schemaRows;             
        }

        /// <summary>
        /// For a null status, or one with no links of its own, the result is the full schema list;
        /// a status with two outgoing links yields just those two. The list returned is the
        /// status's own or the cached one, not a copy.
        /// </summary>
        public LinkList GetAvailableNewStatus(StatusRow currentStatus)
        {
            LinkList result = new LinkList();
            if (currentStatus != null)
                result = currentStatus.OwnLinks;
            if (result.Count == 0)
                result = GetSchemaStatuses();
            return result;
        }

        #region IType Members

        int IType.TypeId
        {
            get
            {
                return TypeId;
            }
        }

        public static new int TypeId
        {
            get
            {
                return 1022;
            }
        }
        #endregion


        #region IUserSaveLoad Members

        /// <summary>
        /// Both hooks are empty: a schema row stores nothing beyond its ordinary properties and
        /// links.
        /// </summary>
        void IUserSaveLoad.DBSave(IDatabaseConnector connector)
        {
        }

        void IUserSaveLoad.DBLoad(IDatabaseConnector connector)
        {
        }

        #endregion
    }
}
