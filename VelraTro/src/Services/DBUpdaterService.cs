/*
 * Maintains the per-chapter database layout of the configuration. It can move object rows from the
 * shared Objects table into one dedicated table per chapter, and link rows from the shared Links
 * table into one table per link template. It also logs row counts, rebuilds indexes, replaces
 * empty values with NULL, and merges checked-out rows back. Bulk methods walk every Part in
 * DataSchema.Instance and each ChapterElement except KoefChapter. Each ChapterElement is passed to
 * a per-chapter method that builds SQL text and runs it through the shared Connector. Several
 * callers run the same chapter work first on Connector.Connection and then, if present, on
 * Connector.Connection1.
 */
using System;
using System.Data;
using System.Data.Common;
using Calculation.Interfaces;
using Calculation.Service;
using Calculation.Database;
using Calculation.Database.Interfaces;
using Calculation.Controls.Service;
using CalculationServer;
using CalculationServer.Services;

namespace CalculationServer.Services
{
	/// <summary>
    /// <copydoc cref="Calculation.Interfaces.IDBUpdaterService" />
	/// </summary>
	internal class DBUpdaterService : ServerService, Calculation.Interfaces.IDBUpdaterService
	{
		/// <summary>
		/// Shared by every method below, which read Connection, Connection1, LC and CurrentPart
		/// from it; it starts as null, so it must be assigned before any other member is called.
		/// </summary>
		LocalConnector connector = null;
        /// <summary>
        /// Plain get/set over the connector field with no checks, so assigning null here makes
        /// later calls fail at their first Connector access.
        /// </summary>
        public LocalConnector Connector
        {
            get
            {
                return connector;
            }
            set
            {
                connector = value;
            }
        }

		/// <copydoc cref="Calculation.Interfaces.IDBUpdaterService.LogAll" />
		public void LogAll()
		{
            // With no loaded schema the method returns without logging anything.
            if (DataSchema.Instance != null)
            {
                foreach (Part part in DataSchema.Instance.Parts)
                {                    
                    // Parts with no chapter configuration contribute nothing to the log.
                    if (part.Config.AllChapters == null)
                        continue;
                    BaseChapterList chapters = part.Config.AllChapters.GetAllChapters();
                    foreach (BaseChapter bc in chapters)
                    {                        
                        // Only element chapters carry rows; KoefChapter is excluded even though it
                        // passes the ChapterElement test.
                        if (!(bc is ChapterElement) || (bc is KoefChapter))
                            continue;
                        ChapterElement ce = bc as ChapterElement;
                        ObjectBaseList objects = ce.GetRows();
                        // One log line per chapter: the chapter Type text followed by the number
                        // of rows GetRows returned, e.g. a chapter with 12 rows logs its type and
                        // 12.
                        LogManager.Add(ce.Type + "кол. " + objects.Count.ToString(), false);
                    }
                }
            }
		}

		/// <copydoc cref="Calculation.Interfaces.IDBUpdaterService.SetAllOneTable" />
		public void SetAllOneTable(Part resPart)
		{
            // Only configuration flags are changed and saved here; no table is created or filled
            // by this method.
            if (DataSchema.Instance != null)
            {
                foreach (Part part in DataSchema.Instance.Parts)
                {
                    // A null resPart selects every part; otherwise only the part whose Id matches
                    // is processed.
                    if (resPart != null && resPart.Id != part.Id)
                        continue;
                    if (part.Config.AllChapters == null)
                        continue;

                    BaseChapterList chapters = part.Config.AllChapters.GetAllChapters();
                    foreach (BaseChapter bc in chapters)
                    {
                        if (!(bc is ChapterElement) || (bc is KoefChapter))
                            continue;
                        ChapterElement ce = bc as ChapterElement;
                        // The chapter and each of its link templates get CustomTable set in their
                        // optimization options, and the chapter is then saved once with all of
                        // those changes.
                        ce.OptimizationOptions.CustomTable = true;
                        foreach (LinkTemplate lt in ce.ConsistedChapters)
                        {
                            lt.OptimizationOptions.CustomTable = true;
                        }
                        ce.Save(true);
                    }
                }
            }
		}

        /// <copydoc cref="Calculation.Interfaces.IDBUpdaterService.UpdateConfiguration" />
        public void UpdateConfiguration(Part resPart)
        {
            // Same part and chapter filtering as SetAllOneTable, but this pass acts on the
            // databases through UpdateChapter instead of on the saved configuration.
            if (DataSchema.Instance != null)
            {
                foreach (Part part in DataSchema.Instance.Parts)
                {
                    if (resPart != null && resPart.Id != part.Id)
                        continue;
                    if (part.Config.AllChapters == null)
                        continue;

                    BaseChapterList chapters = part.Config.AllChapters.GetAllChapters();
                    foreach (BaseChapter bc in chapters)
                    {
                        if (!(bc is ChapterElement) || (bc is KoefChapter))
                            continue;

                        // The primary connection is always processed first; the second connection
                        // is handled only when the connector has one.
                        UpdateChapter(bc as ChapterElement, Connector.Connection);
                        if (Connector.Connection1 != null)
                            UpdateChapter(bc as ChapterElement, Connector.Connection1);
                    }
                }
            }
        }

        /// <copydoc cref="Calculation.Interfaces.IDBUpdaterService.UpdateChapter" />
        public void UpdateChapter(ChapterElement ce, DbConnection connection)
		{
            // The chapter is cast to ICustomTableChapter, so it must implement that interface;
            // table creation runs only when IsCustom is true, otherwise this call changes nothing.
            DBUpdater updater = new DBUpdater(Connector);
            string tablename = DatabaseHelper.GetTableName(ce);
            bool c = updater.FieldExist(connection, tablename, "ObjectId");
            if (((ICustomTableChapter)ce).IsCustom)
            {
                CreateOneTable(ce, connection);
            }
        }


        /// <summary>
        /// Looks the chapter up by part id and chapter id, then builds its tables on the primary
        /// connection and afterwards on Connection1 if it exists.
        /// </summary>
        public void CreateOneTable(int partid, Guid chapterId)
        {
            Part part = Part.FindPart(partid);
            ChapterElement ce = part.FindChapter(chapterId) as ChapterElement;
            CreateOneTable(ce, Connector.Connection);
            if (Connector.Connection1 != null)
                CreateOneTable(ce, Connector.Connection1);
        }

        /// <summary>
        /// Entry point of the table migration; its steps must run in the order written because
        /// later statements depend on rows and columns written by earlier ones.
        /// </summary>
        public void CreateOneTable(ChapterElement ce, DbConnection connection)
        {
            DBUpdater updater = new DBUpdater(Connector);
            string tablename = DatabaseHelper.GetTableName(ce);
            // True for any connection other than Connection1; when true, rows are copied from the
            // shared tables, and when false (Connection1) the dedicated tables are emptied
            // instead.
            bool c = connection != Connector.Connection1;

            LogManager.Add("CreateOneTable " + tablename, true);
            // When the chapter has no custom table, this block is skipped, but the link-template
            // loop below still runs.
            if (ce.IsCustomTable)
            {
                // A missing primary key index named "ID_" plus the table name means this table has
                // not been migrated yet; the key is added as the last step of this branch.
                bool b = updater.IndexExist(connection, tablename, "ID_" + tablename);
                if (!b)
                {

                    // Before the object rows change, each already-migrated link table (one that
                    // has its own ID_ index) loses its ParentObjIdFK1 foreign key if it has one.
                    foreach (LinkTemplate lt in ce.ConsistedChapters)
                    {
                        if (!lt.IsCustomTable())
                            continue;
                        string tablename2 = DatabaseHelper.GetTableName(lt);
                        bool b2 = updater.IndexExist(connection, tablename2, "ID_" + tablename2);
                        if (!b2)
                            continue;

                        string fk = "ParentObjIdFK1" + tablename2;
                        if (!updater.ForeignKeyExist(connection, tablename2, fk))
                            continue;

                        DbCommand command = Connector.LC.CreateCommand();
                        string commandd = string.Format("ALTER TABLE {0} DROP CONSTRAINT ParentObjIdFK1{0}",
                            tablename2);
                        command.Connection = connection;
                        command.CommandText = Connector.LC.SetCommandText(commandd);
                        command.ExecuteNonQuery1();
                    }


                    // Null parents in Objects are turned into 0 before copying, so the copied
                    // ParentObjId column holds 0 rather than NULL for those rows.
                    string commande = "UPDATE Objects SET ParentObjId = 0 WHERE ParentObjId IS NULL";
                    DbCommand command1 = Connector.LC.CreateCommand();
                    command1.Connection = connection;
                    command1.CommandText = Connector.LC.SetCommandText(DBUpdater.MySqlDialect(commande));
                    command1.ExecuteNonQuery1();

                    command1 = Connector.LC.CreateCommand();
                    if (c)
                    {
                        // Rows in the chapter table are matched by ParentObjId against Objects.Id
                        // and overwritten with every column of that Objects row. Example: a row
                        // whose ParentObjId is 42 receives Id 42 and the ParentObjId of Objects
                        // row 42, so afterwards ParentObjId no longer holds the Objects row id.
                        commande = string.Format("UPDATE {0} SET "
                        + "Id = t2.Id, "
                        + " MainProductId = t2.MainProductId, "
                        + "ObjectId = t2.ObjectId, "
                        + "ProductId = t2.ProductId, "
                        + "VersionId = t2.VersionId, "
                        + "TypeId = t2.TypeId, "
                        + " ObjectData = t2.ObjectData, "
                        + "ParentObjId = t2.ParentObjId, "
                        + "ChapterId = t2.ChapterId, "
                        + "ParentId = t2.ParentId, "
                        + " ObjectFlags = t2.ObjectFlags, "
                        + "PartId = t2.PartId, "
                        + "OwnerId = t2.OwnerId, "
                        + "UserId = t2.UserId, "
                        + "CreationTime = t2.CreationTime, "
                        + "ChangedTime = t2.ChangedTime, "
                        + "PrevId = t2.PrevId, "
                        + "NextId = t2.NextId, "
                        + "Version = t2.Version, "
                        + "Permission = t2.Permission, "
                        + "Deleted1 = t2.Deleted1, "
                        + " ReplacedId = t2.ReplacedId, "
                        + "ParentLinkId = t2.ParentLinkId, "
                        + "DocumentID = t2.DocumentID, "
                        + "DocumentType = t2.DocumentType"
                        + " FROM {0} t1 INNER JOIN Objects t2 on t1.ParentObjId = t2.Id ",
                                tablename);
                        command1.Connection = connection;
                        command1.CommandText = Connector.LC.SetCommandText(DBUpdater.MySqlDialect(commande));
                        // The number of rows affected is logged as the count moved from the shared
                        // table.
                        int res = command1.ExecuteNonQuery1();
                        LogManager.Add(string.Format("Перенесено {0} записей из таблицы {1} ", res, tablename), false);
                    }
                    
                    if (c)
                    {
                        // Rows with Id 0 are removed before the primary key on ID is added below;
                        // two such rows would give duplicate keys.
                        commande = string.Format("DELETE FROM {0} WHERE Id = 0", tablename);
                        command1 = Connector.LC.CreateCommand(commande, connection);
                        int res = command1.ExecuteNonQuery1();
                        LogManager.Add(string.Format("Удалено {0} записей из таблицы {1} ", res, tablename), false);
                    }
                    else
                    {
                        // On Connection1 the chapter table is emptied completely rather than
                        // filled from Objects.
                        commande = string.Format("DELETE FROM {0}", tablename);
                        command1 = Connector.LC.CreateCommand(commande, connection);
                        int res = command1.ExecuteNonQuery1();
                        LogManager.Add(string.Format("Удалено {0} записей из таблицы {1} ", res, tablename), false);
                    }

                    if (c)
                    {
                        // ExecuteScalar returns null when the join yields no rows, so the
                        // Properties update below runs only if at least one property row has
                        // ParentType 'Objects' and belongs to a row of this table.
                        commande = string.Format("SELECT * FROM {0} t1 "
                        + "INNER JOIN Properties t2 on t1.Id = t2.ParentObjId WHERE t2.ParentType = 'Objects'"
                        ,
                                tablename);
                        command1.Connection = connection;
                        command1.CommandText = Connector.LC.SetCommandText(DBUpdater.MySqlDialect(commande));
                        object o = command1.ExecuteScalar();
                        if (o != null)
                        {
                            command1 = Connector.LC.CreateCommand();
                            // Those property rows are re-tagged with the chapter table name as
                            // ParentType; matching on Id works because the copy above gave each
                            // row the Id of its Objects row.
                            commande = string.Format("UPDATE Properties SET Properties.ParentType = '{0}' " + 
                              " WHERE Properties.ParentType = 'Objects' AND Properties.ParentObjId IN (SELECT Id FROM {0})",
                                    tablename);
                            command1.Connection = connection;
                            command1.CommandText = Connector.LC.SetCommandText(DBUpdater.MySqlDialect(commande));
                            int res = command1.ExecuteNonQuery1();
                            LogManager.Add(string.Format("Перенесено {0} свойств из таблицы {1} ", res, tablename), false);
                        }
                    }

                    // The chapter itself is added to its sub-chapters, so Objects rows of both are
                    // deleted by ChapterId, which is compared with each chapter's ProductId.
                    BaseChapterList cl = ce.GetSubChapters();
                    cl.Add(ce);
                    foreach (BaseChapter bc in cl)
                    {
                        // These shared rows are removed only after the copy above has read them;
                        // on Connection1 they are removed without any copy.
                        commande = string.Format("DELETE"+
                        " FROM Objects WHERE ChapterId = @Id");
                        command1 = Connector.LC.CreateCommand(commande, connection);
                        command1.Parameters.Add(LocalConnectorHelper.CreateParam(DbType.Guid, "@Id", bc.ProductId));
                        int res = command1.ExecuteNonQuery1();
                        LogManager.Add(string.Format("Удалено {0} записей из раздела {1} ", res, bc.ToString()), false);
                    }

                    // Adding the primary key last also marks the table as migrated, so a later
                    // call takes the else branch below instead of copying again.
                    commande = string.Format("ALTER TABLE {0} ADD CONSTRAINT {1} PRIMARY KEY(ID)", tablename, "ID_" + tablename);
                    command1 = Connector.LC.CreateCommand(commande, connection);
                    int nn = command1.ExecuteNonQuery1();

                }
                else
                {
                    // An already-migrated table is left as it is on the primary connection.
                    if (c)
                    {
                    }
                    else
                    {
                        // On Connection1 an already-migrated table and the matching Objects rows
                        // are still cleared, the same way as in the first-time path.
                        DbCommand command = null;
                        string commande = "";
                        int res = 0;
                        commande = string.Format("DELETE FROM {0}", tablename);
                        command = Connector.LC.CreateCommand(commande, connection);
                        res = command.ExecuteNonQuery1();
                        LogManager.Add(string.Format("Удалено {0} записей из таблицы {1} ", res, tablename), false);

                        BaseChapterList cl = ce.GetSubChapters();
                        cl.Add(ce);
                        foreach (BaseChapter bc in cl)
                        {
                            commande = string.Format("DELETE" +
                            " FROM Objects WHERE ChapterId = @Id");
                            command = Connector.LC.CreateCommand(commande, connection);
                            command.Parameters.Add(LocalConnectorHelper.CreateParam(DbType.Guid, "@Id", bc.ProductId));
                            res = command.ExecuteNonQuery1();
                            LogManager.Add(string.Format("Удалено {0} записей из раздела {1} ", res, bc.ToString()), false);
                        }
                    }
                }
            }

            // Each link template with a custom table is migrated the same way, using its own ID_
            // index to tell whether this has already been done.
            foreach (LinkTemplate lt in ce.ConsistedChapters)
            {
                if (!lt.IsCustomTable())
                    continue;
                string tablename2 = DatabaseHelper.GetTableName(lt);
                bool b2 = updater.IndexExist(connection, tablename2, "ID_" + tablename2);
                if (!b2)
                {
                    DbCommand command = null;
                    string commande = "";
                    int res = 0;

                    // First pass on the primary connection: one row per Links entry of this parent
                    // and child chapter pair is inserted, with ParentObjId holding the Links.Id;
                    // entries whose id is already present are skipped, so repeating the insert
                    // adds no duplicates.
                    if (c)
                    {
                        command = Connector.LC.CreateCommand();
                        commande = string.Format("INSERT INTO {0} (ParentObjId) SELECT Id FROM Links WHERE Links.ParentChapterId = @ParentChapterId" +
                        " AND Links.ChildChapterId = @ChildChapterId" +
                        " AND Links.Id NOT IN " +
                        " (SELECT ParentObjId " +
                        " FROM {0})",
                            tablename2);
                        command.Connection = connection;
                        // The parent chapter is matched by ProductId and the child chapter by
                        // ChildChapterId, and both values are passed as Guid parameters.
                        command.Parameters.Add(LocalConnectorHelper.CreateParam(DbType.Guid, "@ParentChapterId",
                                                           lt.ParentChapter.ProductId));
                        command.Parameters.Add(LocalConnectorHelper.CreateParam(DbType.Guid, "@ChildChapterId", lt.ChildChapterId));
                        command.CommandText = Connector.LC.SetCommandText(DBUpdater.MySqlDialect(commande));
                        res = command.ExecuteNonQuery1();
                        LogManager.Add(string.Format("Создано {0} новых записей в таблице {1} ", res, tablename2), false);

                        command = Connector.LC.CreateCommand();
                        // Each inserted row is then filled from its Links row through the
                        // temporary ParentObjId. Example: a row with ParentObjId 7 gets Id 7 and
                        // the parent object id of link 7, so ParentObjId now holds the parent
                        // object rather than the link id.
                        commande = string.Format("UPDATE {0} SET "
                        + "Id = t2.Id, "
                        + " ObjectId = t2.ObjectId, "
                        + "TypeId = t2.TypeId, "
                        + "ReplacedId = t2.ReplacedId, "
                        + "SubstituteId = t2.SubstituteId, "
                        + "ParentObjId = t2.ParentObjId, "
                        + " ParentChapterId = t2.ParentChapterId, "
                        + "ChildObjId = t2.ChildObjId, "
                        + "ChildChapterId = t2.ChildChapterId, "
                        + "ObjectData = t2.ObjectData, "
                        + " ObjectFlags = t2.ObjectFlags, "
                        + "PartId = t2.PartId, "
                        + "CreationTime = t2.CreationTime, "
                        + "DocumentID = t2.DocumentID, "
                        + "DocumentType = t2.DocumentType, "
                        + "UserId = t2.UserId"
                        + " FROM {0} t1 INNER JOIN Links t2 on t1.ParentObjId = t2.Id",
                                tablename2);
                        command.Connection = connection;
                        command.CommandText = Connector.LC.SetCommandText(DBUpdater.MySqlDialect(commande));
                        res = command.ExecuteNonQuery1();
                        LogManager.Add(string.Format("Перенесено {0} записей из таблицы {1} ", res, tablename2), false);
                    }
                    if (c)
                    {
                        // Rows with Id 0 are dropped before the primary key is added.
                        commande = string.Format("DELETE FROM {0} WHERE Id = 0", tablename2);
                        command = Connector.LC.CreateCommand(commande, connection);
                        res = command.ExecuteNonQuery1();
                        LogManager.Add(string.Format("Удалено {0} записей из таблицы {1} ", res, tablename), false);

                        // Link rows whose parent object is not in the chapter table are deleted;
                        // this check relies on ParentObjId having been overwritten with the parent
                        // object id by the update above.
                        commande = string.Format("DELETE FROM {0} WHERE {0}.ParentObjId NOT IN " +
                                                    "(SELECT {1}.Id FROM {1}) ", tablename2, tablename);
                        command = Connector.LC.CreateCommand(commande, connection);
                        res = command.ExecuteNonQuery1();
                        LogManager.Add(string.Format("Удалено {0} записей у которых нет родителя из таблицы {1} ", res, tablename), false);
                    }
                    else
                    {
                        // On Connection1 the link table is emptied instead of filled.
                        commande = string.Format("DELETE FROM {0}", tablename2);
                        command = Connector.LC.CreateCommand(commande, connection);
                        res = command.ExecuteNonQuery1();
                        LogManager.Add(string.Format("Удалено {0} записей из таблицы {1} ", res, tablename), false);
                    }
                    // The primary key marks the link table as migrated for later calls.
                    commande = string.Format("ALTER TABLE {0} ADD CONSTRAINT {1} PRIMARY KEY(ID)", tablename2, "ID_" + tablename2);
                    command = Connector.LC.CreateCommand(commande, connection);
                    res = command.ExecuteNonQuery1();

                    // The shared Links rows for this chapter pair are deleted on both connections
                    // once the dedicated table has its key.
                    commande = "DELETE FROM Links WHERE ParentChapterId = @ParentChapterId" +
                    " AND ChildChapterId = @ChildChapterId";
                    command = Connector.LC.CreateCommand(commande, connection);
                    command.Parameters.Add(LocalConnectorHelper.CreateParam(DbType.Guid, "@ParentChapterId", lt.ParentChapter.ProductId));
                    command.Parameters.Add(LocalConnectorHelper.CreateParam(DbType.Guid, "@ChildChapterId", lt.ChildChapterId));
                    res = command.ExecuteNonQuery1();
                    LogManager.Add(string.Format("Удалено {0} записей из раздела связей {1} ", res, lt.ToString()), false);
                }
                else
                {
                    // An already-migrated link table is left unchanged on the primary connection.
                    if (c)
                    {
	                }
                    else
                    {
                        DbCommand command = null;
                        string commande = "";
                        int res = 0;

                        // On Connection1 an already-migrated link table is emptied, but its Links
                        // rows are not deleted on this path.
                        commande = string.Format("DELETE FROM {0}", tablename2);
                        command = Connector.LC.CreateCommand(commande, connection);
                        res = command.ExecuteNonQuery1();
                        LogManager.Add(string.Format("Удалено {0} записей из таблицы {1} ", res, tablename), false);
                    }
                }
            }
        }

		/// <copydoc cref="Calculation.Interfaces.IDBUpdaterService.SetLinksAbstract" />
		public void SetLinksAbstract(LinkTemplate lt, DbConnection connection)
		{
            // The template type is changed and saved through the parent chapter before any data is
            // touched.
            lt.LinkTemplateType = Calculation.Database.LinkTemplateType.Abstract;
            lt.ParentChapter.Save(true);

            if (lt.LinkTemplateType == Calculation.Database.LinkTemplateType.Abstract)
            {
                string tablename = DatabaseHelper.GetTableName(lt.ChildChapter);
                string tablename2 = DatabaseHelper.GetTableName(lt);
                LogManager.Add("SetLinksAbstract " + tablename2, true);

                // ExecuteScalar returns null for an empty result, so the update below runs only
                // when the link table has at least one row.
                string commande = string.Format("SELECT * FROM {0}", tablename2);
                DbCommand command = Connector.LC.CreateCommand(commande, connection);
                object o = command.ExecuteScalar();
                if (o != null)
                {
                    command = Connector.LC.CreateCommand();
                    // Each row of the child chapter table whose ObjectId matches a link's
                    // ChildObjId gets that link's ParentObjId as ParentLinkId, so the parent is
                    // stored on the child row itself.
                    commande = string.Format("UPDATE {0} SET"
                            + " ParentLinkId = t2.ParentObjId"
                            + " FROM {0} t1 INNER JOIN {1} t2 on t1.ObjectId = t2.ChildObjId",
                                tablename, tablename2);
                    command.Connection = connection;
                    command.CommandText = Connector.LC.SetCommandText(DBUpdater.MySqlDialect(commande));
                    int res = command.ExecuteNonQuery1();
                }
            }
		}

        /// <copydoc cref="Calculation.Interfaces.IDBUpdaterService.SetLinksNotAbstract" />
        public void SetLinksNotAbstract(int partid, string parentChapterType, string childChapterType)
        {
            // Finds the template by the parent chapter type and the child chapter type; only its
            // type is changed, and no table data is read or written.
            Part part = Part.FindPart(partid);
            ChapterElement parentChapter = part.FindChapter(parentChapterType) as ChapterElement;
            LinkTemplate lt = parentChapter.ConsistedChapters.FindByChildChapterType(childChapterType, true);
            LinkTemplateType lpt = lt.LinkTemplateType;

            // Only abstract templates are changed; their links are still in the link table.
            if (lt.LinkTemplateType == Calculation.Database.LinkTemplateType.Abstract)
            {
                lt.LinkTemplateType = Calculation.Database.LinkTemplateType.General;
                lt.ParentChapter.Save(true);
            }
        }

        /// <copydoc cref="Calculation.Interfaces.IDBUpdaterService.SetLinksAbstract" />
        public void SetLinksAbstract(int partid, string parentChapterType, string childChapterType)
        {
            // Finds the template the same way as SetLinksNotAbstract does.
            Part part = Part.FindPart(partid);
            ChapterElement parentChapter = part.FindChapter(parentChapterType) as ChapterElement;
            LinkTemplate lt = parentChapter.ConsistedChapters.FindByChildChapterType(childChapterType, true);
            LinkTemplateType lpt = lt.LinkTemplateType;

            // Only templates that are not abstract yet and have no properties are converted, and
            // only on the primary connection.
            if (lt.LinkTemplateType != Calculation.Database.LinkTemplateType.Abstract &&
                lt.Properties.Count == 0)
            {
                SetLinksAbstract(lt, Connector.Connection);
            }
        }


        /// <copydoc cref="Calculation.Interfaces.IDBUpdaterService.ShrinkDatabase" />
        public void ShrinkDatabase()
        {
            // Only the primary connection is processed; Connection1 is never rebuilt by this
            // method.
            if (DataSchema.Instance != null)
            {
                foreach (Part part in DataSchema.Instance.Parts)
                {                    
                    if (part.Config.AllChapters == null)
                        continue;
                    BaseChapterList chapters = part.Config.AllChapters.GetAllChapters();
                    foreach (BaseChapter bc in chapters)
                    {                        
                        if (!(bc is ChapterElement) || (bc is KoefChapter))
                            continue;
                        ShrinkChapter(bc as ChapterElement, this.Connector.Connection);
                    }
                }
            }
        }

        /// <copydoc cref="Calculation.Interfaces.IDBUpdaterService.ShrinkChapter" />
        public void ShrinkChapter(ChapterElement ce, DbConnection connection)
        {
            // Rebuilds the chapter table's ID_ index, then the ID_ index of each non-abstract link
            // table, and logs once at the end.
            string tablename = DatabaseHelper.GetTableName(ce);

            DbCommand command = Connector.LC.CreateCommand();
            string commande = string.Format("ALTER INDEX {0} ON {1} REBUILD",
           "ID_" + tablename, tablename
            );
            command.Connection = connection;
            command.CommandText = this.Connector.LC.SetCommandText(DBUpdater.MySqlDialect(commande));
            int res = command.ExecuteNonQuery1();

            foreach (LinkTemplate lt in ce.ConsistedChapters)
            {
                string tablename2 = DatabaseHelper.GetTableName(lt);
                // Abstract templates are skipped, matching SetLinksAbstract, which stores their
                // parent on the child table.
                if (lt.LinkTemplateType != Calculation.Database.LinkTemplateType.Abstract)
                {
                    command = Connector.LC.CreateCommand();
                    commande = string.Format("ALTER INDEX {0} ON {1} REBUILD",
                   "ID_" + tablename2, tablename2
                    );
                    command.Connection = connection;
                    command.CommandText = Connector.LC.SetCommandText(DBUpdater.MySqlDialect(commande));
                    res = command.ExecuteNonQuery1();
                }
            }
            LogManager.Add("Shrink " + ce.TableName, true);
        }

        /// <summary>
        /// Runs ClearChapter over the element chapters of every part, on both databases.
        /// </summary>
        public void ClearDatabase()
        {
            if (DataSchema.Instance != null)
            {
                foreach (Part part in DataSchema.Instance.Parts)
                {
                    if (part.Config.AllChapters == null)
                        continue;
                    BaseChapterList chapters = part.Config.AllChapters.GetAllChapters();
                    foreach (BaseChapter bc in chapters)
                    {
                        if (!(bc is ChapterElement) || (bc is KoefChapter))
                            continue;
                        ClearChapter(bc as ChapterElement, this.Connector.Connection);
                        if (Connector.Connection1 != null)
                            ClearChapter(bc as ChapterElement, Connector.Connection1);
                    }
                }
            }
        }

        /// <copydoc cref="Calculation.Interfaces.IDBUpdaterService.ClearChapter" />
        public void ClearChapter(ChapterElement ce, DbConnection connection)
        {
            // Reuses one command, text and result variable for all statements in this method; each
            // statement gets a new command from Connector.LC.
            string tablename = DatabaseHelper.GetTableName(ce);
            DbCommand command = null;
            string commande = "";
            int res = 0;

            foreach (PropertyTemplate pt in ce.Properties)
            {
                // Only saveable properties have a flag column named after the property with the
                // suffix _F; when the chapter has SaveFlags, that column on the chapter table
                // becomes a nullable tinyint.
                if (pt.Saveble)
                {
                    if (((ICustomTableChapter)ce).SaveFlags)
                    {
                        command = Connector.LC.CreateCommand();
                        commande = string.Format("ALTER TABLE {0} ALTER COLUMN {1} tinyint NULL",
                        tablename, pt.Name + "_F");
                        command.Connection = connection;
                        command.CommandText = Connector.LC.SetCommandText(DBUpdater.MySqlDialect(commande));
                        res = command.ExecuteNonQuery1();
                    }
                }
            }

            foreach (LinkTemplate lt in ce.ConsistedChapters)
            {
                string tablename2 = DatabaseHelper.GetTableName(lt);
                // Abstract link templates are skipped, so only link tables of the other types have
                // their columns cleared.
                if (lt.LinkTemplateType != Calculation.Database.LinkTemplateType.Abstract)
                {
                    command = Connector.LC.CreateCommand();
                    // The SQL text is made by formatting the values returned by
                    // LocalConnectorHelper.CreateParam into the statement, not by adding command
                    // parameters; here an empty Guid in ReplacedId becomes the DBNull value.
                    commande = string.Format("UPDATE {0} SET ReplacedId = {1} WHERE ReplacedId = {2}",
                    tablename2, LocalConnectorHelper.CreateParam(DbType.Guid, DBNull.Value), LocalConnectorHelper.CreateParam(DbType.Guid, Guid.Empty));
                    command.Connection = connection;
                    command.CommandText = Connector.LC.SetCommandText(DBUpdater.MySqlDialect(commande));
                    res = command.ExecuteNonQuery1();

                    command = Connector.LC.CreateCommand();
                    // The same replacement is applied to SubstituteId.
                    commande = string.Format("UPDATE {0} SET SubstituteId = {1} WHERE SubstituteId = {2}",
                    tablename2, LocalConnectorHelper.CreateParam(DbType.Guid, DBNull.Value), LocalConnectorHelper.CreateParam(DbType.Guid, Guid.Empty));
                    command.Connection = connection;
                    command.CommandText = Connector.LC.SetCommandText(DBUpdater.MySqlDialect(commande));
                    res = command.ExecuteNonQuery1();

                    command = Connector.LC.CreateCommand();
                    // ObjectFlags uses the Int32 value 0 as the value to replace with NULL.
                    commande = string.Format("UPDATE {0} SET ObjectFlags = {1} WHERE ObjectFlags = {2}",
                    tablename2, LocalConnectorHelper.CreateParam(DbType.Guid, DBNull.Value), LocalConnectorHelper.CreateParam(DbType.Int32, 0));
                    command.Connection = connection;
                    command.CommandText = Connector.LC.SetCommandText(DBUpdater.MySqlDialect(commande));
                    res = command.ExecuteNonQuery1();

                    command = Connector.LC.CreateCommand();
                    // DocumentID and, in the next statement, DocumentType get the empty Guid to
                    // NULL replacement.
                    commande = string.Format("UPDATE {0} SET DocumentID = {1} WHERE DocumentID = {2}",
                    tablename2, LocalConnectorHelper.CreateParam(DbType.Guid, DBNull.Value), LocalConnectorHelper.CreateParam(DbType.Guid, Guid.Empty));
                    command.Connection = connection;
                    command.CommandText = Connector.LC.SetCommandText(DBUpdater.MySqlDialect(commande));
                    res = command.ExecuteNonQuery1();

                    command = Connector.LC.CreateCommand();
                    commande = string.Format("UPDATE {0} SET DocumentType = {1} WHERE DocumentType = {2}",
                    tablename2, LocalConnectorHelper.CreateParam(DbType.Guid, DBNull.Value), LocalConnectorHelper.CreateParam(DbType.Guid, Guid.Empty));
                    command.Connection = connection;
                    command.CommandText = Connector.LC.SetCommandText(DBUpdater.MySqlDialect(commande));
                    res = command.ExecuteNonQuery1();

                    foreach (PropertyTemplate pt in lt.Properties)
                    {
                        if (pt.Saveble)
                        {
                            // Only nested property columns hold Guids, so only they have the empty
                            // Guid replaced with NULL.
                            if (pt.Type == PropertyType.Nested || pt.Type == PropertyType.NestedBaseObject)
                            {
                                command = Connector.LC.CreateCommand();
                                object o = pt.DefaultPropertyValue;
                                object o2 = Guid.Empty;
                                commande = string.Format("UPDATE {0} SET {1} = {2} WHERE {1} = {3}",
                                tablename2, pt.Name, LocalConnectorHelper.CreateParam(DbType.Guid, DBNull.Value), LocalConnectorHelper.CreateParam(o2));
                                command.Connection = connection;
                                command.CommandText = Connector.LC.SetCommandText(DBUpdater.MySqlDialect(commande));
                                res = command.ExecuteNonQuery1();
                            }

                            // Flag columns of link-table properties are set from 0 to NULL, then
                            // changed to nullable tinyint, matching the chapter-table step above.
                            if (((ICustomTableChapter)ce).SaveFlags)
                            {
                                command = Connector.LC.CreateCommand();
                                commande = string.Format("UPDATE {0} SET {1} = {2} WHERE {1} = {3}",
                                tablename2, pt.Name + "_F", LocalConnectorHelper.CreateParam(DbType.Guid, DBNull.Value), LocalConnectorHelper.CreateParam(DbType.Int32, 0));
                                command.Connection = connection;
                                command.CommandText = Connector.LC.SetCommandText(DBUpdater.MySqlDialect(commande));
                                res = command.ExecuteNonQuery1();

                                command = Connector.LC.CreateCommand();
                                commande = string.Format("ALTER TABLE {0} ALTER COLUMN {1} tinyint NULL",
                                tablename2, pt.Name + "_F");
                                command.Connection = connection;
                                command.CommandText = Connector.LC.SetCommandText(DBUpdater.MySqlDialect(commande));
                                res = command.ExecuteNonQuery1();
                            }
                        }
                    }
                }
            }
        }

        /// <copydoc cref="Calculation.Interfaces.IDBUpdaterService.CheckInAll" />
        public void CheckInAll(int partid, Guid chapterId)
        {
            // The chapter is looked up in Connector.CurrentPart by its id; if it is not found or
            // is not a ChapterElement, nothing happens.
            ChapterElement ce = Connector.CurrentPart.FindChapter(chapterId) as ChapterElement;
            if (ce != null)
            {
                CheckInAll(ce, Connector.Connection);
                if (Connector.Connection1 != null)
                    CheckInAll(ce, Connector.Connection1);
            }
        }

        /// <copydoc cref="Calculation.Interfaces.IDBUpdaterService.CheckInAll" />
        public void CheckInAll(ChapterElement ce, DbConnection connection)
        {
            // Rows with a positive Id and a nonzero UserId are deleted, then every negative-Id row
            // is negated and its UserId reset.
            string tablename = DatabaseHelper.GetTableName(ce);

            DbCommand command = Connector.LC.CreateCommand();
            // The delete must come first. Example: a row with Id -5 and UserId 3 becomes Id 5 with
            // UserId 0; if a row with Id 5 and UserId 3 were still present, the table would then
            // hold two rows with Id 5.
            string commande = string.Format("DELETE FROM {0} WHERE UserId <> 0 AND Id > 0", tablename);
            command.Connection = connection;
            command.CommandText = Connector.LC.SetCommandText(DBUpdater.MySqlDialect(commande));
            int res = command.ExecuteNonQuery1();

            command = Connector.LC.CreateCommand();
            commande = string.Format("UPDATE {0} SET Id = -Id, UserId = 0 WHERE Id < 0", tablename);
            command.Connection = connection;
            command.CommandText = Connector.LC.SetCommandText(DBUpdater.MySqlDialect(commande));
            res = command.ExecuteNonQuery1();
        }
    }
}
