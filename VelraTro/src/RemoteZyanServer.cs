/*
 * Exposes database operations to remote clients over .NET Remoting by routing each call to a
 * connector held in the shared ServerConnector registry. A client first gets a connection Guid
 * from Connect(ConnectData) and then passes that Guid to every other method. Most methods resolve
 * the Guid through GetConnector, forward the call, and unwrap any IRemoteObject result into its
 * RemoteObject; a null result becomes an empty RemoteObject. Many overloads first turn a part id
 * and chapter Guid into a BaseChapter with Part.FindPart and FindChapter. Connected,
 * ConnectedDeleted and GetService query the registry directly and return false or fall back
 * instead of throwing.
 */
using Calculation.Database;
using Calculation.Service;
using System;
using System.Data;
using System.Windows.Forms;
using System.Runtime.Remoting;

namespace CalculationServer
{
    /// <summary>
    /// Because the class derives from MarshalByRefObject, remote clients hold a proxy and every
    /// call runs in the server process against the server's connector registry.
    /// </summary>
    internal class RemoteZyanServer : MarshalByRefObject, IRemoteServer
    {
        #region Поля и свойства
        /// <summary>
        /// The ServerConnector singleton, captured once in the constructor; every lookup by
        /// connection Guid goes through it, so all instances of this class see the same
        /// connections.
        /// </summary>
        ServerConnector server;
        bool? connected;
        #endregion Поля и свойства
        #region Конструкторы
        public RemoteZyanServer()
        {
            server = ServerConnector.Instance;
        }
        #endregion Конструкторы
        #region Методы
        /// <summary>
        /// Accepts only a LocalConnector. A Guid that is unknown, or that maps to another
        /// IDatabaseConnector type, throws NotFoundConnectionException. The forwarding methods rely
        /// on this, so they never call into a null connector.
        /// </summary>
        private LocalConnector GetConnector(Guid connectionGuid)
        {
            LocalConnector conn = server.GetConnector(connectionGuid) as LocalConnector;
            if (conn != null)
                return conn;
            else
                throw new NotFoundConnectionException("Нет подключения к базе данных");
        }

        /// <summary>
        /// Opens nothing and only checks that the Guid is registered, accepting any
        /// IDatabaseConnector type, and returns the same Guid. An unknown Guid throws a plain
        /// Exception, not NotFoundConnectionException. A Guid that passes here can still fail
        /// GetConnector if its connector is not a LocalConnector.
        /// </summary>
        public Guid Connect(Guid connectionGuid)
        {
            IDatabaseConnector con = server.GetConnector(connectionGuid);
            if (con != null)
            {
                return connectionGuid;
            }
            else
                throw new Exception("Не найдено открытое подключение");
        }

        public bool Disconnect(Guid connectionGuid)
        {
            // Skips GetConnector, so an unknown Guid does not throw here; the result comes from
            // ServerConnector.Disconnect.
            return server.Disconnect(connectionGuid);
        }

        public bool SaveRow(RemoteObject row, Guid connectionGuid)
        {
            // The `as ObjectBase` cast yields null when the wrapped value is another type, and
            // that null is passed on to the connector unchanged.
            return GetConnector(connectionGuid).SaveRow(row.Value as ObjectBase);
        }

        public RemoteObject CreateRow(RemoteObject row, Guid connectionGuid, bool edit)
        {
            // Same wrapping pattern as the other loaders: a null IRemoteObject becomes an empty
            // RemoteObject, so the client receives an empty wrapper rather than null.
            IRemoteObject r = GetConnector(connectionGuid).CreateRow(row.Value as ObjectBase, edit);
            if (r != null)
                return r.RemoteObject;
            return new RemoteObject();
        }

        public RemoteObject CreateVersion(RemoteObject obj, ObjectCreateOptions createOptions, Guid connectionGuid)
        {
            // The object is passed as ObjectBase and createOptions is forwarded untouched; the
            // connector decides how the version is built.
            IRemoteObject r = GetConnector(connectionGuid).CreateVersion((obj.Value as ObjectBase), createOptions);
            if (r != null)
                return r.RemoteObject;
            return new RemoteObject();
        }

        public RemoteObject UndoDelete(RemoteObject obj, ObjectCreateOptions createOptions, Guid connectionGuid)
        {
            // Two casts: the value must be a DBObject, so an ObjectBase that is not a DBObject, or
            // any other type, reaches the connector as null.
            IRemoteObject r = GetConnector(connectionGuid).UndoDelete((obj.Value as ObjectBase) as DBObject, createOptions);
            if (r != null)
                return r.RemoteObject;
            return new RemoteObject();
        }

        public RemoteObject CreateClone(RemoteObject obj, ObjectCreateOptions createOptions, Guid connectionGuid)
        {
            // Unlike CreateVersion, the raw wrapped value is passed with no cast.
            IRemoteObject r = GetConnector(connectionGuid).CreateClone(obj.Value, createOptions);
            if (r != null)
                return r.RemoteObject;
            return new RemoteObject();
        }

        public string ConnectionString(Guid connectionGuid)
        {
            return GetConnector(connectionGuid).ConnectionString;
        }

        /// <summary>
        /// Reports the connector's second connection string, the one paired with ConnectedDeleted
        /// below.
        /// </summary>
        public string ConnectionStringDeleted(Guid connectionGuid)
        {
            return GetConnector(connectionGuid).ConnectionStringDeleted;
        }

        public DBType DataBaseType(Guid connectionGuid)
        {
            return GetConnector(connectionGuid).DataBaseType;
        }

        public bool LockRow(RemoteObject row, Guid connectionGuid)
        {
            // The lock state is kept by the connector; this method only unwraps the row and
            // reports the connector's boolean.
            return GetConnector(connectionGuid).LockRow(row.Value as ObjectBase);
        }

        public bool UnLockRow(RemoteObject row, Guid connectionGuid)
        {
            return GetConnector(connectionGuid).UnLockRow(row.Value as ObjectBase);
        }

        public RemoteObject LoadRows(Query query, Guid connectionGuid)
        {
            IRemoteObject r = GetConnector(connectionGuid).LoadRows(query);
            if (r != null)
                return r.RemoteObject;
            return new RemoteObject();
        }

        public DataTable LoadRowsData(Query query, Guid connectionGuid)
        {
            // The DataTable is returned directly with no wrapping, so a null table from the
            // connector reaches the client as null.
            return GetConnector(connectionGuid).LoadRowsData(query);
        }

        public RemoteObject LoadRows(Guid chapterId, int partId, int typeId, ObjectType objectType, DateTime? time, Guid connectionGuid)
        {
            return null;
        }

        public RemoteObject LoadRows(Guid productId, Guid versionId, int partId, int typeId, ObjectType objectType, Guid chapterId, Guid connectionGuid)
        {
            // The chapter stays null when partId matches no Part; the connector then gets a null
            // chapter. For example, partId 7 with no registered part 7 sends chapter = null
            // whatever chapterId was.
            BaseChapter chapter = null;
            Part part =  Part.FindPart(partId);
            if (part != null)
                chapter = part.FindChapter(chapterId);
            // partId is forwarded as well as the resolved chapter.
            IRemoteObject r = GetConnector(connectionGuid).LoadRows(productId, versionId, partId, typeId, objectType, chapter);
            if (r != null)
                return r.RemoteObject;
            return new RemoteObject();
        }

        public RemoteObject LoadRows(Guid mainProductId, Guid productId, Guid versionId, int partId, int typeId, ObjectType objectType, Guid chapterId, Guid connectionGuid)
        {
            BaseChapter chapter = null;
            Part part = Part.FindPart(partId);
            if (part != null)
                chapter = part.FindChapter(chapterId);
            // This overload is the only one that calls LoadRowsInternal; it adds mainProductId to
            // the product and version arguments.
            IRemoteObject r = GetConnector(connectionGuid).LoadRowsInternal(mainProductId, productId, versionId, partId, typeId, objectType, chapter);
            if (r != null)
                return r.RemoteObject;
            return new RemoteObject();
        }

        public RemoteObject LoadRows(int parentObjId, int typeId, ObjectType objectType, int partId, Guid chapterId, Guid connectionGuid)
        {
            BaseChapter chapter = null;
            Part part = Part.FindPart(partId);
            if (part != null)
                chapter = part.FindChapter(chapterId);
            // Selects by an integer parent id, and partId is used only to resolve the chapter.
            IRemoteObject r = GetConnector(connectionGuid).LoadRows(parentObjId, typeId, objectType, chapter);
            if (r != null)
                return r.RemoteObject;
            return new RemoteObject();
        }

        public RemoteObject LoadRows(Guid parentId, int partId, int typeId, ObjectType objectType, Guid chapterId, Guid connectionGuid)
        {
            BaseChapter chapter = null;
            Part part = Part.FindPart(partId);
            if (part != null)
                chapter = part.FindChapter(chapterId);
            // Differs from the next overload only in parameter order (partId before typeId here);
            // C# picks the overload by that order, so callers must match it exactly.
            IRemoteObject r = GetConnector(connectionGuid).LoadRows(parentId, partId, typeId, objectType, chapter);
            if (r != null)
                return r.RemoteObject;
            return new RemoteObject();
        }

        public RemoteObject LoadRows(Guid objectId, int typeId, ObjectType objectType, int partId, Guid chapterId, Guid connectionGuid)
        {
            BaseChapter chapter = null;
            Part part = Part.FindPart(partId);
            if (part != null)
                chapter = part.FindChapter(chapterId);
            // The Guid here is passed as an object id, not a parent id, to a different connector
            // overload than the one above.
            IRemoteObject r = GetConnector(connectionGuid).LoadRows(objectId, typeId, objectType, chapter);
            if (r != null)
                return r.RemoteObject;
            return new RemoteObject();
        }

        public RemoteObject LoadRows(string propertyName, string propertyValue, int partId, int typeId, Guid chapterId, ObjectType objectType, Guid connectionGuid)
        {
            return null;
        }

        public RemoteObject LoadParts(Guid connectionGuid)
        {
            // Loads the list of parts through the connector. Part.FindPart, used throughout this
            // class, is a static lookup that does not go through any connector.
            IRemoteObject r = GetConnector(connectionGuid).LoadParts();
            if (r != null)
                return r.RemoteObject;
            return new RemoteObject();
        }

        public bool SavePart(RemoteObject part, Guid connectionGuid)
        {
            // A value that is not a Calculation.Database.Part is sent to the connector as null.
            return GetConnector(connectionGuid).SavePart(part.Value as Calculation.Database.Part);
        }

        public RemoteObject LoadLinks(int parentId, Guid childId, int partId, Guid chapterId, int typeId, ObjectType objectType, Guid connectionGuid)
        {
            BaseChapter chapter = null;
            Part part = Part.FindPart(partId);
            if (part != null)
                chapter = part.FindChapter(chapterId);
            // The parent is an integer id and the child a Guid; only the single chapter is
            // resolved here.
            IRemoteObject r = GetConnector(connectionGuid).LoadLinks(parentId, childId, chapter, typeId,objectType);
            if (r != null)
                return r.RemoteObject;
            return new RemoteObject();
        }

        public RemoteObject LoadLinks(int parentId, Guid childId, int partId, Guid chapterId, int typeId, ObjectType objectType, DateTime date, Guid connectionGuid)
        {
            BaseChapter chapter = null;
            Part part = Part.FindPart(partId);
            if (part != null)
                chapter = part.FindChapter(chapterId);
            // Same as the overload above but also forwards a date to the connector.
            IRemoteObject r = GetConnector(connectionGuid).LoadLinks(parentId, childId, chapter, typeId, objectType, date);
            if (r != null)
                return r.RemoteObject;
            return new RemoteObject();
        }

        public RemoteObject LoadLinks(int parentId, int partId, Guid chapterId, Guid[] childChapters, int typeId, ObjectType objectType, DateTime date, Guid connectionGuid)
        {
            BaseChapter chapter = null;
            Part part = Part.FindPart(partId);
            if (part != null)
                chapter = part.FindChapter(chapterId);
            // Only the parent chapter is resolved from the part; the childChapters Guids are
            // passed to the connector as raw ids.
            IRemoteObject r = GetConnector(connectionGuid).LoadLinks(parentId, chapter, childChapters, typeId, objectType, date);
            if (r != null)
                return r.RemoteObject;
            return new RemoteObject();
        }

        public DataTable LoadLinksData(Query q, DateTime date, Guid connectionGuid)
        {
            // A DataTable passthrough like LoadRowsData: no wrapping, so null is not replaced.
            return GetConnector(connectionGuid).LoadLinksData(q, date);
        }

        public RemoteObject LoadLinks(Query q, DateTime date, Guid connectionGuid)
        {
            // A query-based link load; a null result becomes an empty RemoteObject like the other
            // loaders.
            IRemoteObject r = GetConnector(connectionGuid).LoadLinks(q, date);
            if (r != null)
                return r.RemoteObject;
            else
                return new RemoteObject();
        }

        public bool SaveLink(RemoteObject link, Guid connectionGuid)
        {
            
            // Only the BaseLink cast is sent to the connector; a value that is not a BaseLink is
            // saved as null.
            BaseLink bLink = link.Value as BaseLink;
            Link l = link.Value as Link;
            // The LocalConnector is held as IDatabaseConnector, so SaveLink is called through the
            // interface.
            IDatabaseConnector con = GetConnector(connectionGuid);
            return con.SaveLink(bLink);
        }

        public int NewId(string str, ObjectType objType, Guid connectionGuid)
        {
            // The connector generates the id from the string and object type; this method adds no
            // range or uniqueness check.
            return GetConnector(connectionGuid).NewId(str,objType);
        }

        public RemoteObject LoadObject1(int id, Type type, bool loadData, ObjectType objectType, int partId, Guid chapterId, Guid connectionGuid)
        {
            BaseChapter chapter = null;
            Part part = Part.FindPart(partId);
            if (part != null)
                chapter = part.FindChapter(chapterId);
            // Forwards exactly as the LoadObject overload with the same parameter list further
            // down.
            IRemoteObject r = GetConnector(connectionGuid).LoadObject(id, type, loadData, objectType, chapter);
            if (r != null)
                return r.RemoteObject;
            return new RemoteObject();
        }

        public RemoteObject LoadObject(Guid objectId, Type type, bool loadData, ObjectType objectType, int partId, Guid chapterId, Guid connectionGuid)
        {
            BaseChapter chapter = null;
            Part part = Part.FindPart(partId);
            if (part != null)
                chapter = part.FindChapter(chapterId);
            // Loads by object Guid with an explicit ObjectType; the overload without objectType is
            // below.
            IRemoteObject r = GetConnector(connectionGuid).LoadObject(objectId, type, loadData, objectType, chapter);
            if (r != null)
                return r.RemoteObject;
            return new RemoteObject();
        }

        public RemoteObject LoadObject(Guid productId, DateTime date, bool loadData, ObjectType objectType, int partId, Guid chapterId, Guid connectionGuid)
        {
            BaseChapter chapter = null;
            Part part = Part.FindPart(partId);
            if (part != null)
                chapter = part.FindChapter(chapterId);
            // The argument order changes when forwarding: productId, partId, date. partId goes to
            // the connector as well as being used to resolve the chapter.
            IRemoteObject r = GetConnector(connectionGuid).LoadObject(productId, partId, date, loadData, objectType,

                chapter);
            if (r != null)
                return r.RemoteObject;
            return new RemoteObject();
        }

        public RemoteObject LoadObject(int id, Type type, bool loadData, int partId, Guid chapterId, Guid connectionGuid)
        {
            BaseChapter chapter = null;
            Part part = Part.FindPart(partId);
            if (part != null)
                chapter = part.FindChapter(chapterId);
            // Has no ObjectType argument, so a different connector overload is used than for the
            // id-plus-objectType form.
            IRemoteObject r = GetConnector(connectionGuid).LoadObject(id, type, loadData, chapter);
            if (r != null)
                return r.RemoteObject;
            return new RemoteObject();
        }

        public RemoteObject LoadLink(Guid objectId, Type type, bool loadData, int partId, Guid parentChapter, Guid childChapter, Guid connectionGuid)
        {
            // Both chapters are resolved from the same part. If partId is unknown, both stay null,
            // and each FindChapter is resolved separately.
            BaseChapter parent = null;
            BaseChapter child = null;
            Part part = Part.FindPart(partId);
            if (part != null)
            {
                parent = part.FindChapter(parentChapter);
                child = part.FindChapter(childChapter);
            }
            IRemoteObject r = GetConnector(connectionGuid).LoadLink(objectId, type, loadData, parent, child);
            if (r != null)
                return r.RemoteObject;
            return new RemoteObject();
        }

        public RemoteObject LoadObject(Guid objectId, Type type, bool loadData, int partId, Guid chapterId, Guid connectionGuid)
        {
            BaseChapter chapter = null;
            Part part = Part.FindPart(partId);
            if (part != null)
                chapter = part.FindChapter(chapterId);
            // Loads by object Guid without ObjectType; chapter resolution follows the same
            // part-then-chapter pattern.
            IRemoteObject r = GetConnector(connectionGuid).LoadObject(objectId, type, loadData, chapter);
            if (r != null)
                return r.RemoteObject;
            return new RemoteObject();
        }

        public RemoteObject LoadObject(Guid productId, DateTime date, bool loadData, int partId, Guid chapterId, Guid connectionGuid)
        {
            BaseChapter chapter = null;
            Part part = Part.FindPart(partId);
            if (part != null)
                chapter = part.FindChapter(chapterId);
            // Like the ObjectType variant above, partId and date go to the connector in that
            // order.
            IRemoteObject r = GetConnector(connectionGuid).LoadObject(productId, partId, date, loadData, chapter);
            if (r != null)
                return r.RemoteObject;
            return new RemoteObject();
        }

        public bool DeleteObject(RemoteObject obj, Guid connectionGuid)
        {
            // The raw wrapped value is passed with no cast; the connector's boolean is the result.
            return GetConnector(connectionGuid).DeleteObject(obj.Value);
        }

        public RemoteObject CheckIn(RemoteObject obj, bool createHistory, Guid connectionGuid)
        {
            // createHistory is forwarded as given; the checked-in object comes back wrapped, or an
            // empty RemoteObject if the connector returns null.
            IRemoteObject r = GetConnector(connectionGuid).CheckIn(obj.Value as ObjectBase, createHistory);
            if (r != null)
                return r.RemoteObject;
            return new RemoteObject();
        }

        public RemoteObject CheckOut(RemoteObject obj, Guid connectionGuid)
        {
            // CheckOut and UndoCheckOut pass the object as ObjectBase and wrap the result in the
            // same way.
            IRemoteObject r = GetConnector(connectionGuid).CheckOut(obj.Value as ObjectBase);
            if (r != null)
                return r.RemoteObject;
            return new RemoteObject();
        }

        public RemoteObject UndoCheckOut(RemoteObject obj, Guid connectionGuid)
        {
            IRemoteObject r = GetConnector(connectionGuid).UndoCheckOut(obj.Value as ObjectBase);
            if (r != null)
                return r.RemoteObject;
            return new RemoteObject();
        }

        public RemoteObject LoadProperties(RemoteObject parent, int typeId, ObjectType objectType, Guid connectionGuid)
        {
            // The parent's raw value is passed with no cast, together with the type id and object
            // type.
            IRemoteObject r = GetConnector(connectionGuid).LoadProperties(parent.Value, typeId,objectType);
            if (r != null)
                return r.RemoteObject;
            return new RemoteObject();
        }

        public RemoteObject LoadProperty(RemoteObject parent, string name, ObjectType objectType, Guid connectionGuid)
        {
            // Looks up a single property of the parent by name, unlike LoadProperties, which loads
            // by type id.
            IRemoteObject r = GetConnector(connectionGuid).LoadProperty(parent.Value, name, objectType);
            if (r != null)
                return r.RemoteObject;
            return new RemoteObject();
        }

        public bool SaveProperty(RemoteObject prop, Guid connectionGuid)
        {
            // Reads the wrapper's Object member rather than Value, which the other methods use,
            // and casts it to BaseProperty; any other type becomes null.
            return GetConnector(connectionGuid).SaveProperty(prop.Object as BaseProperty);
        }

        public bool DeleteProperty(RemoteObject prop, Guid connectionGuid)
        {
            // Reads Object and casts it in the same way as SaveProperty.
            return GetConnector(connectionGuid).DeleteProperty(prop.Object as BaseProperty);
        }

        public Guid BeginTransaction(Guid connectionGuid)
        {
            // Returns a transaction Guid. Commit and Rollback need that Guid together with the
            // same connection Guid, because each is resolved on that connection's connector.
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
        /// Возвращает объект User соответствующий подключению.
        /// </summary>
        public RemoteObject CurrentUser(Guid connectionGuid)
        {
            // CurrentUser is a connector property rather than a call; a null user becomes an empty
            // RemoteObject.
            IRemoteObject r = GetConnector(connectionGuid).CurrentUser;
            if (r != null)
                return r.RemoteObject;
            return new RemoteObject();
        }
        /// <summary>
        /// Возвращает текущее состояние подключения.
        /// </summary>
        /// <returns>True, если подключение установлено.</returns>
        public bool Connected(Guid connectionGuid)
        {
            // An empty Guid is rejected before any lookup. This method never throws for an unknown
            // connection: an unknown Guid or a connector that is not a LocalConnector gives false.
            if (connectionGuid == Guid.Empty)
                return false;
            LocalConnector conn = server.GetConnector(connectionGuid) as LocalConnector;
            if (conn != null)
                return conn.Connected;
            return false;
        }

        public bool ConnectedDeleted(Guid connectionGuid)
        {
            // No empty-Guid check, but a failed lookup still gives false rather than an exception.
            LocalConnector conn = server.GetConnector(connectionGuid) as LocalConnector;
            if (conn != null)
                return conn.ConnectedDeleted;
            return false;
        }

        public RemoteObject LoadUser(int userId, string password, Guid connectionGuid)
        {
            // The id and password are passed to the connector unchanged; an unmatched login yields
            // an empty RemoteObject if the connector returns null.
            IRemoteObject r = GetConnector(connectionGuid).LoadUser(userId, password);
            if (r != null)
                return r.RemoteObject;
            return new RemoteObject();
        }

        public RemoteObject LoadUser(string caption, string password, Guid connectionGuid)
        {
            // Same as above but looks the user up by caption.
            IRemoteObject r = GetConnector(connectionGuid).LoadUser(caption, password);
            if (r != null)
                return r.RemoteObject;
            return new RemoteObject();
        }

        public RemoteObject LoadUsers(Guid connectionGuid)
        {
            IRemoteObject r = GetConnector(connectionGuid).LoadUsers();
            if (r != null)
                return r.RemoteObject;
            return new RemoteObject();
        }

        public bool SaveUser(RemoteObject user, Guid connectionGuid)
        {
            // A value that is not a User is saved as null.
            return GetConnector(connectionGuid).SaveUser(user.Value as User);
        }

        public T GetService<T>(Guid connectionGuid)
        {
            // A registered connection of any IDatabaseConnector type supplies the service itself;
            // the LocalConnector restriction of GetConnector does not apply here.
            IDatabaseConnector con = server.GetConnector(connectionGuid);
            if (con != null)
            {
                return con.GetService<T>();
            }
            else
            {
                // With no connector for the Guid, the global ServiceProvider is used instead. Only
                // a MarshalByRefObject service can be handed to a remote client, so any other
                // service gives default(T).
                MarshalByRefObject service = global::Service.ServiceProvider.GetService<T>() as MarshalByRefObject;
                if (service != null)
                {
                    // Marshalling happens only when the service has no URI yet, so repeated calls
                    // do not publish the same instance twice. A null URI lets Remoting generate
                    // one, and the object is published as type T.
                    if (RemotingServices.GetObjectUri(service) == null)
                        RemotingServices.Marshal(service, null, typeof(T));
                    // The cast goes through object because C# does not allow a direct cast from
                    // MarshalByRefObject to an unconstrained T; if the service does not implement
                    // T, this throws InvalidCastException.
                    return (T)(object)service;
                }
                return default(T);
            }
        }

        public RemoteObject LoadObject(int id, Type type, bool loadData, ObjectType objectType, int partId, Guid chapterId, Guid connectionGuid)
        {
            BaseChapter chapter = null;
            Part part = Part.FindPart(partId);
            if (part != null)
                chapter = part.FindChapter(chapterId);
            // Same signature and forwarding as LoadObject1 above.
            IRemoteObject r = GetConnector(connectionGuid).LoadObject(id, type, loadData, objectType, chapter);
            if (r != null)
                return r.RemoteObject;
            return new RemoteObject();
        }

        public int GetCurrentPartId(Guid connectionGuid)
        {
            // GetConnector throws for an unknown connection before the part is read.
            LocalConnector con = GetConnector(connectionGuid);
            // -1 means the connection has no current part.
            int partId = -1;
            if (con.CurrentPart != null)
                partId = con.CurrentPart.Id;
            return partId;
        }

        public bool SetCurrentPartId(int partId, Guid connectionGuid)
        {
            LocalConnector con = GetConnector(connectionGuid);
            // An unknown partId makes FindPart return null, and the null is stored. The method
            // still returns true, and GetCurrentPartId then reports -1; for example,
            // SetCurrentPartId(99) with no part 99 gives true and then -1.
            Part part = Part.FindPart(partId);
            con.CurrentPart = part;
            return true;
        }

        
            /// <summary>
            /// The entry point that creates a connection through ServerConnector; the returned Guid
            /// is the key every other method of this class expects.
            /// </summary>
            public Guid Connect(ConnectData connectData)
            {
                return server.Connect(connectData);
            }
        
    }
        #endregion Методы

}
