/*
 * Exposes database operations to remote clients through .NET Remoting, since the class derives
 * from MarshalByRefObject and implements IRemoteServer. Every call carries a connection Guid,
 * which is resolved through the ServerConnector singleton to the LocalConnector that does the
 * work. Most methods follow one pattern: turn a part id and chapter Guid into a BaseChapter,
 * forward the arguments, and unwrap the returned IRemoteObject. When the connector returns null,
 * an empty RemoteObject is sent back in its place. A client first calls Connect to get the Guid,
 * then uses it for all later calls until Disconnect.
 */
using System;
using Calculation.Database;
using Calculation.Service;
using System.Data;

namespace CalculationServer
{
    /// <summary>
    /// Удаленный сервер
    /// </summary>
    class RemoteServer : MarshalByRefObject, IRemoteServer
    {
        /// <summary>
        /// Shared ServerConnector singleton, set once in the constructor; it keeps the open
        /// connectors keyed by connection Guid, so all RemoteServer instances see the same
        /// connections.
        /// </summary>
        private ServerConnector server;
        private bool? connected;

        public RemoteServer()
        {
            server = ServerConnector.Instance;
        }

        /// <summary>
        /// Resolves a connection Guid to its LocalConnector and never returns null: a missing Guid,
        /// or a connector that is not a LocalConnector, raises NotFoundConnectionException. Callers
        /// can therefore chain calls onto the result without checks.
        /// </summary>
        private LocalConnector GetConnector(Guid connectionGuid)
        {
            LocalConnector conn = server.GetConnector(connectionGuid) as LocalConnector;
            if (conn != null)
                return conn;
            throw new NotFoundConnectionException("Нет подключения к базе данных");
        }

        /// <summary>
        /// Checks that a connection with this Guid is already open and hands the same Guid back. It
        /// looks the Guid up on the server directly, so any connector type passes here, even one
        /// GetConnector would reject. An unknown Guid raises a plain Exception, not
        /// NotFoundConnectionException.
        /// </summary>
        public Guid Connect(Guid connectionGuid)
        {
            var res = server.GetConnector(connectionGuid);
            if (res != null)
            {
                return connectionGuid;
            }
            throw new Exception("Не найдено открытое подключение");
        }

        /// <summary>
        /// Opens a new connection through the server; the returned Guid is the key that every other
        /// method on this class expects.
        /// </summary>
        public Guid Connect(ConnectData connectData)
        {
            return server.Connect(connectData);
        }

        /// <summary>
        /// Forwards to the server and returns its result; the Guid is not checked here, so an
        /// unknown Guid does not throw at this level.
        /// </summary>
        public bool Disconnect(Guid connectionGuid)
        {
            return server.Disconnect(connectionGuid);
        }

        /// <summary>
        /// row.Value is cast with "as", so a value that is not an ObjectBase reaches the connector
        /// as null instead of throwing here.
        /// </summary>
        public bool SaveRow(RemoteObject row, Guid connectionGuid)
        {
            return GetConnector(connectionGuid).SaveRow(row.Value as ObjectBase);
        }

        /// <summary>
        /// Returns an empty RemoteObject rather than null when the connector gives nothing back, so
        /// the client always receives an instance; the edit flag is passed through unchanged.
        /// </summary>
        public RemoteObject CreateRow(RemoteObject row, Guid connectionGuid, bool edit)
        {
            IRemoteObject ro = GetConnector(connectionGuid).CreateRow(row.Value as ObjectBase, edit);
            if (ro != null)
                return ro.RemoteObject;
            return new RemoteObject();
        }

        /// <summary>
        /// Same forward-and-unwrap pattern as CreateRow; createOptions goes to the connector as
        /// given.
        /// </summary>
        public RemoteObject CreateVersion(RemoteObject obj, ObjectCreateOptions createOptions, Guid connectionGuid)
        {
            IRemoteObject ro = GetConnector(connectionGuid).CreateVersion(obj.Value as ObjectBase, createOptions);
            if (ro != null)
                return ro.RemoteObject;
            return new RemoteObject();
        }

        /// <summary>
        /// Passes the object and options to the connector's UndoDelete and, when the result is
        /// null, returns an empty RemoteObject.
        /// </summary>
        public RemoteObject UndoDelete(RemoteObject obj, ObjectCreateOptions createOptions, Guid connectionGuid)
        {
            IRemoteObject ro = GetConnector(connectionGuid).UndoDelete(obj.Value as ObjectBase, createOptions);
            if (ro != null)
                return ro.RemoteObject;
            return new RemoteObject();
        }

        /// <summary>
        /// Unlike CreateVersion and UndoDelete, passes obj.Value without a cast to ObjectBase,
        /// leaving type handling to the connector.
        /// </summary>
        public RemoteObject CreateClone(RemoteObject obj, ObjectCreateOptions createOptions, Guid connectionGuid)
        {
            IRemoteObject ro = GetConnector(connectionGuid).CreateClone(obj.Value, createOptions);
            if (ro != null)
                return ro.RemoteObject;
            return new RemoteObject();
        }

        /// <summary>
        /// Reads the connection string from the connector for this Guid; an unknown Guid throws
        /// through GetConnector.
        /// </summary>
        public string ConnectionString(Guid connectionGuid)
        {
            return GetConnector(connectionGuid).ConnectionString;
        }

        /// <summary>
        /// Same lookup as ConnectionString, but reads the connector's ConnectionStringDeleted
        /// value.
        /// </summary>
        public string ConnectionStringDeleted(Guid connectionGuid)
        {
            return GetConnector(connectionGuid).ConnectionStringDeleted;
        }

        /// <summary>
        /// Reports the database type of the connector for this Guid.
        /// </summary>
        public DBType DataBaseType(Guid connectionGuid)
        {
            return GetConnector(connectionGuid).DataBaseType;
        }

        /// <summary>
        /// LockRow and UnLockRow form a pair over the same ObjectBase cast; a non-ObjectBase value
        /// is passed on as null.
        /// </summary>
        public bool LockRow(RemoteObject row, Guid connectionGuid)
        {
            return GetConnector(connectionGuid).LockRow(row.Value as ObjectBase);
        }

        public bool UnLockRow(RemoteObject row, Guid connectionGuid)
        {
            return GetConnector(connectionGuid).UnLockRow(row.Value as ObjectBase);
        }

        /// <summary>
        /// Query-based load that returns a RemoteObject; LoadRowsData below runs the same kind of
        /// query but returns a DataTable.
        /// </summary>
        public RemoteObject LoadRows(Query query, Guid connectionGuid)
        {
            IRemoteObject ro = GetConnector(connectionGuid).LoadRows(query);
            if (ro != null)
                return ro.RemoteObject;
            return new RemoteObject();
        }

        /// <summary>
        /// Returns the DataTable as the connector gives it, with no empty-object substitution.
        /// </summary>
        public DataTable LoadRowsData(Query query, Guid connectionGuid)
        {
            return GetConnector(connectionGuid).LoadRowsData(query);
        }

        public RemoteObject LoadRows(Guid chapterId, int partId, int typeId, ObjectType objectType, DateTime? time, Guid connectionGuid)
        {
            return null;
        }

        /// <summary>
        /// Resolves the chapter before loading: Part.FindPart(partId) finds the part, and only if
        /// it exists is chapterId looked up in it. An unknown partId leaves chapter null, and that
        /// null is still forwarded to the connector rather than treated as an error.
        /// </summary>
        public RemoteObject LoadRows(Guid productId, Guid versionId, int partId, int typeId, ObjectType objectType, Guid chapterId, Guid connectionGuid)
        {
            BaseChapter chapter = null;

            Part part = Part.FindPart(partId);
            if (part != null)
                chapter = part.FindChapter(chapterId);

            IRemoteObject ro = GetConnector(connectionGuid).LoadRows(productId, versionId, partId, typeId, objectType, chapter);
            if (ro != null)
                return ro.RemoteObject;
            return new RemoteObject();
        }


        /// <summary>
        /// Same chapter resolution as the overload above, but forwards to LoadRowsInternal and adds
        /// mainProductId as the first argument.
        /// </summary>
        public RemoteObject LoadRows(Guid mainProductId, Guid productId, Guid versionId, int partId, int typeId, ObjectType objectType, Guid chapterId, Guid connectionGuid)
        {
            BaseChapter chapter = null;

            Part part = Part.FindPart(partId);
            if (part != null)
                chapter = part.FindChapter(chapterId);

            IRemoteObject ro = GetConnector(connectionGuid).LoadRowsInternal(mainProductId, productId, versionId, partId, typeId, objectType, chapter);
            if (ro != null)
                return ro.RemoteObject;
            return new RemoteObject();
        }


        /// <summary>
        /// Selects rows by an int parent id; the overload with a Guid parent id below takes partId
        /// in a different position.
        /// </summary>
        public RemoteObject LoadRows(int parentObjId, int typeId, ObjectType objectType, int partId, Guid chapterId, Guid connectionGuid)
        {
            BaseChapter chapter = null;

            Part part = Part.FindPart(partId);
            if (part != null)
                chapter = part.FindChapter(chapterId);

            IRemoteObject ro = GetConnector(connectionGuid).LoadRows(parentObjId, typeId, objectType, chapter);
            if (ro != null)
                return ro.RemoteObject;
            return new RemoteObject();
        }

        /// <summary>
        /// Selects rows by a Guid parent id and passes partId to the connector as well as using it
        /// to find the chapter.
        /// </summary>
        public RemoteObject LoadRows(Guid parentId, int partId, int typeId, ObjectType objectType, Guid chapterId, Guid connectionGuid)
        {
            BaseChapter chapter = null;

            Part part = Part.FindPart(partId);
            if (part != null)
                chapter = part.FindChapter(chapterId);

            IRemoteObject ro = GetConnector(connectionGuid).LoadRows(parentId, partId, typeId, objectType, chapter);
            if (ro != null)
                return ro.RemoteObject;
            return new RemoteObject();
        }

        /// <summary>
        /// Differs from the Guid parent overload only by parameter order (typeId before partId); C#
        /// picks between them by argument positions, and this one calls the connector's LoadRows
        /// without partId.
        /// </summary>
        public RemoteObject LoadRows(Guid objectId, int typeId, ObjectType objectType, int partId, Guid chapterId, Guid connectionGuid)
        {
            BaseChapter chapter = null;

            Part part = Part.FindPart(partId);
            if (part != null)
                chapter = part.FindChapter(chapterId);

            IRemoteObject ro = GetConnector(connectionGuid).LoadRows(objectId, typeId, objectType, chapter);
            if (ro != null)
                return ro.RemoteObject;
            return new RemoteObject();
        }

        public RemoteObject LoadRows(string propertyName, string propertyValue, int partId, int typeId, Guid chapterId, ObjectType objectType, Guid connectionGuid)
        {
            return null;
        }

        /// <summary>
        /// Loads the list of parts from the connector, returning an empty RemoteObject when none
        /// come back.
        /// </summary>
        public RemoteObject LoadParts(Guid connectionGuid)
        {
            IRemoteObject ro = GetConnector(connectionGuid).LoadParts();
            if (ro != null)
                return ro.RemoteObject;
            return new RemoteObject();
        }

        /// <summary>
        /// part.Value is cast to Part with "as"; any other value is forwarded as null.
        /// </summary>
        public bool SavePart(RemoteObject part, Guid connectionGuid)
        {
            return GetConnector(connectionGuid).SavePart(part.Value as Part);
        }

        /// <summary>
        /// Loads links between an int parent and a Guid child within the resolved chapter; a
        /// missing part gives a null chapter.
        /// </summary>
        public RemoteObject LoadLinks(int parentId, Guid childId, int partId, Guid chapterId, int typeId, ObjectType objectType, Guid connectionGuid)
        {
            BaseChapter chapter = null;

            Part part = Part.FindPart(partId);
            if (part != null)
                chapter = part.FindChapter(chapterId);

            IRemoteObject ro = GetConnector(connectionGuid).LoadLinks(parentId, childId, chapter, typeId, objectType);
            if (ro != null)
                return ro.RemoteObject;
            return new RemoteObject();
        }

        /// <summary>
        /// Same as the overload above, with a date forwarded to the connector.
        /// </summary>
        public RemoteObject LoadLinks(int parentId, Guid childId, int partId, Guid chapterId, int typeId, ObjectType objectType, DateTime date, Guid connectionGuid)
        {
            BaseChapter chapter = null;

            Part part = Part.FindPart(partId);
            if (part != null)
                chapter = part.FindChapter(chapterId);

            IRemoteObject ro = GetConnector(connectionGuid).LoadLinks(parentId, childId, chapter, typeId, objectType, date);
            if (ro != null)
                return ro.RemoteObject;
            return new RemoteObject();
        }

        /// <summary>
        /// Only chapterId is resolved to a BaseChapter; childChapters goes to the connector as raw
        /// Guids.
        /// </summary>
        public RemoteObject LoadLinks(int parentId, int partId, Guid chapterId, Guid[] childChapters, int typeId, ObjectType objectType, DateTime date, Guid connectionGuid)
        {
            BaseChapter chapter = null;

            Part part = Part.FindPart(partId);
            if (part != null)
                chapter = part.FindChapter(chapterId);

            IRemoteObject ro = GetConnector(connectionGuid).LoadLinks(parentId, chapter, childChapters, typeId, objectType, date);
            if (ro != null)
                return ro.RemoteObject;
            return new RemoteObject();
        }

        /// <summary>
        /// Returns the connector's DataTable directly for the query and date.
        /// </summary>
        public DataTable LoadLinksData(Query q, DateTime date, Guid connectionGuid)
        {
            return GetConnector(connectionGuid).LoadLinksData(q, date);
        }

        /// <summary>
        /// Query-and-date variant that returns a RemoteObject, with an empty one in place of null.
        /// </summary>
        public RemoteObject LoadLinks(Query q, DateTime date, Guid connectionGuid)
        {
            IRemoteObject ro = GetConnector(connectionGuid).LoadLinks(q, date);
            if (ro != null)
                return ro.RemoteObject;
            return new RemoteObject();
        }

        /// <summary>
        /// Forwards link.Value cast to BaseLink; a value of another type reaches SaveLink as null.
        /// </summary>
        public bool SaveLink(RemoteObject link, Guid connectionGuid)
        {
            BaseLink bl = link.Value as BaseLink;
            Link l = link.Value as Link;

            var conn = GetConnector(connectionGuid);

            return conn.SaveLink(bl);
        }

        
        /// <summary>
        /// Asks the connector for a new integer id for the given string and object type.
        /// </summary>
        public int NewId(string str, ObjectType objType, Guid connectionGuid)
        {
            return GetConnector(connectionGuid).NewId(str, objType);
        }

        /// <summary>
        /// Forwards to the same connector LoadObject call as the LoadObject overload with the same
        /// parameter list further down.
        /// </summary>
        public RemoteObject LoadObject1(int id, Type type, bool loadData, ObjectType objectType, int partId, Guid chapterId, Guid connectionGuid)
        {
            BaseChapter chapter = null;

            Part part = Part.FindPart(partId);
            if (part != null)
                chapter = part.FindChapter(chapterId);

            IRemoteObject ro = GetConnector(connectionGuid).LoadObject(id, type, loadData, objectType, chapter);
            if (ro != null)
                return ro.RemoteObject;
            return new RemoteObject();
        }

        /// <summary>
        /// Loads an object by its Guid within the resolved chapter, passing objectType and the
        /// loadData flag through.
        /// </summary>
        public RemoteObject LoadObject(Guid objectId, Type type, bool loadData, ObjectType objectType, int partId, Guid chapterId, Guid connectionGuid)
        {
            BaseChapter chapter = null;

            Part part = Part.FindPart(partId);
            if (part != null)
                chapter = part.FindChapter(chapterId);

            IRemoteObject ro = GetConnector(connectionGuid).LoadObject(objectId, type, loadData, objectType, chapter);
            if (ro != null)
                return ro.RemoteObject;
            return new RemoteObject();
        }
        
        /// <summary>
        /// The connector call takes partId before date, so the arguments are reordered here; partId
        /// is both forwarded and used to find the chapter.
        /// </summary>
        public RemoteObject LoadObject(Guid productId, DateTime date, bool loadData, ObjectType objectType, int partId, Guid chapterId, Guid connectionGuid)
        {
            BaseChapter chapter = null;

            Part part = Part.FindPart(partId);
            if (part != null)
                chapter = part.FindChapter(chapterId);

            IRemoteObject ro = GetConnector(connectionGuid).LoadObject(productId, partId, date, loadData, objectType, chapter);
            if (ro != null)
                return ro.RemoteObject;
            return new RemoteObject();
        }

        /// <summary>
        /// Same as the int-id overload above but without an ObjectType argument.
        /// </summary>
        public RemoteObject LoadObject(int id, Type type, bool loadData, int partId, Guid chapterId, Guid connectionGuid)
        {
            BaseChapter chapter = null;

            Part part = Part.FindPart(partId);
            if (part != null)
                chapter = part.FindChapter(chapterId);

            IRemoteObject ro = GetConnector(connectionGuid).LoadObject(id, type, loadData, chapter);
            if (ro != null)
                return ro.RemoteObject;
            return new RemoteObject();
        }

        /// <summary>
        /// Resolves two chapters, parent and child, from the same part. If the part is not found,
        /// both stay null and are forwarded as null.
        /// </summary>
        public RemoteObject LoadLink(Guid objectId, Type type, bool loadData, int partId, Guid parentChapter, Guid childChapter, Guid connectionGuid)
        {
            BaseChapter parentCh = null;
            BaseChapter childCh = null;


            Part part = Part.FindPart(partId);
            if (part != null)
            {
                parentCh = part.FindChapter(parentChapter);
                childCh = part.FindChapter(childChapter);
            }

            IRemoteObject ro = GetConnector(connectionGuid).LoadLink(objectId, type, loadData, parentCh, childCh);
            if (ro != null)
                return ro.RemoteObject;
            return new RemoteObject();
        }

        /// <summary>
        /// Loads an object by Guid without an ObjectType argument, using the same chapter
        /// resolution as the other overloads.
        /// </summary>
        public RemoteObject LoadObject(Guid objectId, Type type, bool loadData, int partId, Guid chapterId, Guid connectionGuid)
        {

            BaseChapter chapter = null;

            Part part = Part.FindPart(partId);
            if (part != null)
                chapter = part.FindChapter(chapterId);

            IRemoteObject ro = GetConnector(connectionGuid).LoadObject(objectId, type, loadData, chapter);
            if (ro != null)
                return ro.RemoteObject;
            return new RemoteObject();
        }
        /// <summary>
        /// Product-and-date load without ObjectType; partId again goes before date in the connector
        /// call.
        /// </summary>
        public RemoteObject LoadObject(Guid productId, DateTime date, bool loadData, int partId, Guid chapterId, Guid connectionGuid)
        {
            BaseChapter chapter = null;

            Part part = Part.FindPart(partId);
            if (part != null)
                chapter = part.FindChapter(chapterId);

            IRemoteObject ro = GetConnector(connectionGuid).LoadObject(productId, partId, date, loadData, chapter);
            if (ro != null)
                return ro.RemoteObject;
            return new RemoteObject();
        }


        /// <summary>
        /// Passes obj.Value uncast, so the connector decides which object types it can delete.
        /// </summary>
        public bool DeleteObject(RemoteObject obj, Guid connectionGuid)
        {
            return GetConnector(connectionGuid).DeleteObject(obj.Value);
        }

        /// <summary>
        /// createHistory is forwarded unchanged; the checked-in object comes back as a
        /// RemoteObject, or an empty one.
        /// </summary>
        public RemoteObject CheckIn(RemoteObject obj, bool createHistory, Guid connectionGuid)
        {
            IRemoteObject ro = GetConnector(connectionGuid).CheckIn(obj.Value as ObjectBase, createHistory);
            if (ro != null)
                return ro.RemoteObject;
            return new RemoteObject();
        }

        /// <summary>
        /// CheckOut and UndoCheckOut use the same ObjectBase cast and empty-object fallback as
        /// CheckIn.
        /// </summary>
        public RemoteObject CheckOut(RemoteObject obj, Guid connectionGuid)
        {
            IRemoteObject ro = GetConnector(connectionGuid).CheckOut(obj.Value as ObjectBase);
            if (ro != null)
                return ro.RemoteObject;
            return new RemoteObject();
        }

        public RemoteObject UndoCheckOut(RemoteObject obj, Guid connectionGuid)
        {
            IRemoteObject ro = GetConnector(connectionGuid).UndoCheckOut(obj.Value as ObjectBase);
            if (ro != null)
                return ro.RemoteObject;
            return new RemoteObject();
        }

        /// <summary>
        /// Loads the properties of parent.Value filtered by typeId and objectType.
        /// </summary>
        public RemoteObject LoadProperties(RemoteObject parent, int typeId, ObjectType objectType, Guid connectionGuid)
        {
            IRemoteObject ro = GetConnector(connectionGuid).LoadProperties(parent.Value, typeId, objectType);
            if (ro != null)
                return ro.RemoteObject;
            return new RemoteObject();
        }

        /// <summary>
        /// Loads a single property of parent.Value by name.
        /// </summary>
        public RemoteObject LoadProperty(RemoteObject parent, string name, ObjectType objectType, Guid connectionGuid)
        {
            IRemoteObject ro = GetConnector(connectionGuid).LoadProperty(parent.Value, name, objectType);
            if (ro != null)
                return ro.RemoteObject;
            return new RemoteObject();
        }

        /// <summary>
        /// Reads RemoteObject.Object rather than Value and casts it to BaseProperty, as does
        /// DeleteProperty.
        /// </summary>
        public bool SaveProperty(RemoteObject prop, Guid connectionGuid)
        {
            return GetConnector(connectionGuid).SaveProperty(prop.Object as BaseProperty);
        }

        public bool DeleteProperty(RemoteObject prop, Guid connectionGuid)
        {
            return GetConnector(connectionGuid).DeleteProperty(prop.Object as BaseProperty);
        }

        /// <summary>
        /// Returns a transaction Guid; Commit and Rollback need both that Guid and the connection
        /// Guid it was opened on.
        /// </summary>
        public Guid BeginTransaction(Guid connectionGuid)
        {
            return GetConnector(connectionGuid).BeginTransaction();
        }

        public void Commit(Guid connectionGuid, Guid trans)
        {
            GetConnector(connectionGuid).Commit(trans);
        }

        public void Rollback(Guid connectionGuid, Guid trans)
        {
            GetConnector(connectionGuid).Rollback(trans);
        }

        /// <summary>
        /// Reads the connector's CurrentUser property and returns an empty RemoteObject when it is
        /// null.
        /// </summary>
        public RemoteObject CurrentUser(Guid connectionGuid)
        {
            var conn = GetConnector(connectionGuid);
            IRemoteObject ro = conn.CurrentUser;
            if (ro != null)
                return ro.RemoteObject;
            return new RemoteObject();
        }

        /// <summary>
        /// Unlike most methods, does not throw for an unknown Guid. It logs the Guid through
        /// LogManager and returns false, so clients can poll connection state safely.
        /// </summary>
        public bool Connected(Guid connectionGuid)
        {
            LocalConnector conn = server.GetConnector(connectionGuid) as LocalConnector;
            if (conn != null)
            {
                return conn.Connected;
            }
            else
            {
                LogManager.Add("connectionGuid not found " + connectionGuid, true);
                return false;

            }
        }

        /// <summary>
        /// Same lookup as Connected, but returns false for an unknown Guid without logging.
        /// </summary>
        public bool ConnectedDeleted(Guid connectionGuid)
        {
            LocalConnector conn = server.GetConnector(connectionGuid) as LocalConnector;
            if (conn != null)
                return conn.ConnectedDeleted;
            return false;
        }

        /// <summary>
        /// Two LoadUser overloads pick the user by int id or by caption, each with a password; a
        /// null result becomes an empty RemoteObject.
        /// </summary>
        public RemoteObject LoadUser(int userId, string password, Guid connectionGuid)
        {
            IRemoteObject ro = GetConnector(connectionGuid).LoadUser(userId, password);
            if (ro != null)
                return ro.RemoteObject;
            return new RemoteObject();
        }

        public RemoteObject LoadUser(string caption, string password, Guid connectionGuid)
        {
            IRemoteObject ro = GetConnector(connectionGuid).LoadUser(caption, password);
            if (ro != null)
                return ro.RemoteObject;
            return new RemoteObject();
        }

        /// <summary>
        /// Loads all users through the connector, returning an empty RemoteObject when the
        /// connector gives back null.
        /// </summary>
        public RemoteObject LoadUsers(Guid connectionGuid)
        {
            IRemoteObject ro = GetConnector(connectionGuid).LoadUsers();
            if (ro != null)
                return ro.RemoteObject;
            return new RemoteObject();
        }

        /// <summary>
        /// user.Value is cast to User with "as"; any other value is forwarded as null.
        /// </summary>
        public bool SaveUser(RemoteObject user, Guid connectionGuid)
        {
            return GetConnector(connectionGuid).SaveUser(user.Value as User);
        }

        /// <summary>
        /// Маршализация удаленного сервера
        /// </summary>
        /// <typeparam name="T">Интерфейс сервера IRemoteServer</typeparam>
        /// <returns>Экземпляр объекта IRemoteServer</returns>
        public T GetService<T>(Guid connectionGuid)
        {
            // When a connector exists for the Guid, the service comes from that connector, and the
            // global provider is not consulted.
            var conn = server.GetConnector(connectionGuid);
            if (conn != null)
            {
                return conn.GetService<T>();
            }
            // Without a connector, falls back to the global ServiceProvider; only a
            // MarshalByRefObject result can be handed to a remote client.
            MarshalByRefObject objProgressController = global::Service.ServiceProvider.GetService<T>() as MarshalByRefObject;
            if (objProgressController != null)
            {
                // A null object URI means the object has not been published yet, so it is
                // marshaled exactly once, under typeof(T); later calls reuse the existing
                // registration.
                if (System.Runtime.Remoting.RemotingServices.GetObjectUri(objProgressController) == null)
                    System.Runtime.Remoting.RemotingServices.Marshal(objProgressController, null, typeof(T));
                return (T)((object)objProgressController);
            }
            // Reached when the provider returns nothing or an object that is not a
            // MarshalByRefObject; for an interface type T this is null.
            return default(T);
        }

        public RemoteObject LoadObject(int id, Type type, bool loadData, ObjectType objectType, int partId, Guid chapterId, Guid connectionGuid)
        {
            BaseChapter chapter = null;

            Part part = Part.FindPart(partId);
            if (part != null)
                chapter = part.FindChapter(chapterId);

            IRemoteObject ro = GetConnector(connectionGuid).LoadObject(id, type, loadData, objectType, chapter);
            if (ro != null)
                return ro.RemoteObject;
            return new RemoteObject();
        }

        /// <summary>
        /// Returns -1 when the connector has no current part; otherwise it returns that part's Id,
        /// e.g. 3 for a current part with Id 3.
        /// </summary>
        public int GetCurrentPartId(Guid connectionGuid)
        {
            var conn = GetConnector(connectionGuid);
            int res = -1;
            if (conn.CurrentPart != null)
                res = conn.CurrentPart.Id;
            return res;
        }

        /// <summary>
        /// FindPart's result is assigned as is, so an unknown partId sets CurrentPart to null, and
        /// GetCurrentPartId will then report -1.
        /// </summary>
        public bool SetCurrentPartId(int partId, Guid connectionGuid)
        {
            var conn = GetConnector(connectionGuid);

            Part part = Part.FindPart(partId);
            conn.CurrentPart = part;
            return true;
        }
    }
}
