/*
 * Keeps an ordered list of DBObjects that can also be looked up by Id and ObjectId through an
 * optional index, and moves the list in three formats: XML, ISerializable, and the
 * SerializationWriter/SerializationReader stream. Add, AddRange, Remove and Clear keep the
 * DBObjectListCache in step when Searchable is on, pass the list's Connector to each added row,
 * and raise StructureChanged unless the lock counter is above zero. DBObjectListDataCache travels
 * with the list in the stream format as a separate ObjectId-keyed set of objects. Write and Read
 * must keep the same field order, and ReadXml expects the prefix and namespace that WriteXml
 * emits.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.ComponentModel;
using System.Collections.Generic;
using Calculation.Interfaces;
using Calculation.Service;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Xml;
using System.Data;
using Service;
using System.Runtime.InteropServices;
using System.Linq;
using Zyan.Communication;
using System.Collections;

namespace Calculation.Database
{
	[Serializable]
	[ComVisible(true)]
	public class DBObjectList:List<DBObject>,IDBObjectList,IXmlSerializable,IRemoteObject, IRemotable, ITypedList
	{
		/// <summary>
		/// The setter grows the list with null entries when the index is past the end, so the slot
		/// always exists. For Count 3 and index 5, n is 3, three nulls are appended (Count becomes
		/// 6), and then slot 5 is set. Reading past the end still throws, as it does in List.
		/// </summary>
		public new DBObject this[int index]
		{
			get { return base[index]; }
			set
			{
				if (index >= Count) // Проверяем
				{
					// Сколько вам нужно элементов в списке, чтобы
					// элемент с указанным  индексом вошел в список
					int n = index - Count + 1;
					// Добавить нужное количество элементов
					AddRange(new DBObject[n]);
				}
				// The padding goes through this class's AddRange, which raises StructureChanged
				// itself, so growing the list raises the event twice. The assigned row is written
				// straight into the slot and is not put into the Id indexes or given the
				// Connector.
				base[index] = value;
                OnStructureChanged(new EventArgs());
			}
		}

		/// <summary>
		/// Lets a single DBObject be passed wherever a DBObjectList is expected, by wrapping it in
		/// a new one-item list.
		/// </summary>
		public static implicit operator DBObjectList(DBObject obj)
		{
			return new DBObjectList(new DBObject[]{obj});
		}

        private IDatabaseConnector connector=null;
        private EventHandler structureChanged;
        /// <summary>
        /// Nesting depth of LockStructureChanged calls; any value above zero suppresses
        /// StructureChanged.
        /// </summary>
        private byte lockStructureChanged = 0;
        /// <summary>
        /// Extra objects sent along with the list in the stream format; it is null unless it is set
        /// through DataCache or read from a stream.
        /// </summary>
        protected internal DBObjectListDataCache datacache = null;
        /// <summary>
        /// Id and ObjectId index; null means the list is not Searchable, and lookups then scan the
        /// list linearly.
        /// </summary>
        protected internal DBObjectListCache cache = null;




        public DBObjectList(IEnumerable<DBObject> list)
			:base()
		{
			AddRange(list);
		}
		/// <summary>
		/// Разбивает список на несколько списков по заданному количеству элементов
		/// </summary>
		/// <param name="partCount"></param>
		/// <returns></returns>
		public List<DBObjectList> PartsBy(int partCount)
		{
			// Chunks are taken in order, and only the last one can be shorter: for 7 rows and
			// partCount 3 the result is rows 0-2, 3-5 and 6. An empty list gives no parts. The new
			// parts have no Connector and no index.
			List<DBObjectList> parts = new List<DBObjectList>();
			for (int i = 0; i < Count; i += partCount)
			{
				DBObjectList part = new DBObjectList();
				parts.Add(part);
				for (int j = i; j < i + partCount; j++)
				{
					if (j < Count)
						part.Add(this[j]);
				}
			}
			return parts;
		}

        public DBObject First
        {
            get
            {
                if (Count > 0)
                    return this[0];
                else
                    return null;
            }
        }
        public DBObject Last
        {
            get
            {
                if (Count > 0)
                    return this[Count - 1];
                else
                    return null;
            }
        }


		public DBObjectList() : base()
		{
		}
		public DBObjectList(DBObject[] objects)
		{
			AddRange(objects);

		}
		public DBObjectList(DBObject obj)
		{
			Add(obj);
		}
		public DBObjectList(ObjectBaseList list)
		{
			AddRange(list);
		}
		[Browsable(false)]
		public RemoteObject RemoteObject
		{
			get
			{
				return new RemoteObject(this);
			}
		}
		public virtual IDatabaseConnector Connector
		{
			get {return connector;}
			set
			{
				// Setting the connector also pushes it to every row already in the list; rows
				// added later get it in AddInternal.
				connector=value;
				foreach (DBObject row in this)
				{
					row.Connector=value;
				}
			}
		}

		/// <summary>
		/// Clears the entire list
		/// </summary>
		public virtual new void Clear()
		{
			// Uses the same lock on the list instance as Add and Remove. It empties the list and
			// both indexes, then raises StructureChanged even when the list was already empty.
			lock(this)
			{
				base.Clear();
				if (cache != null)
					cache.Clear();
				OnStructureChanged(new EventArgs());
			}
		}

		/// <summary>
		/// Добавляет объект, ассоциируя его с этим списком
		/// </summary>
		/// <param name="row"></param>
		public virtual new void Add(DBObject row)
		{
			lock(this)
			{
                // Null rows are stored in the list, but AddInternal neither indexes nor connects
                // them.
                base.Add(row);
                AddInternal(row);
				OnStructureChanged(new EventArgs());
			}
		}

		/// <summary>
		/// Indexes a row by Id and ObjectId when Searchable, and hands it the list's Connector. A
		/// later row with the same Id or ObjectId overwrites the index entry, so lookups then
		/// return the later row while both rows stay in the list.
		/// </summary>
		protected virtual void AddInternal(DBObject row)
		{
			if(row!=null)
			{
				if(Searchable)
				{
					cache.IdDict[row.Id]=row;
					cache.IdObjDict[row.ObjectId]=row;

				}
				if(Connector!=null)
					row.Connector=Connector;
			}
		}
		public virtual void AddRange(IEnumerable<DBObject> rows)
		{
			lock(this)
			{
                // The rows sequence is enumerated twice, once for the base insert and once for
                // indexing, and StructureChanged is raised only once for the whole batch.
                base.AddRange(rows);
				foreach (DBObject row in rows)
				{
					AddInternal(row);
				}
				OnStructureChanged(new EventArgs());
			}
		}


		public int CountWithoutDeleted
		{
			get
			{
				// Counts rows whose Deleted flag is false, scanning the whole list on every call.
				int count = 0;
				foreach (DBObject row in this)
				{
					if (!row.Deleted)
                        count++;

				}
				return count;
			}
		}
		public virtual bool Remove(DBObject row)
		{
			bool result = false;
			lock (this)
			{

                // Both the ObjectId and the Id index entries are dropped.
                result = base.Remove(row);
                // Index entries are dropped whenever Searchable is on, even if the row was not in
                // the list. StructureChanged fires only when the base removal succeeded.
                if (row != null)
                {
                    if (Searchable)
                    {
                        cache.IdObjDict.Remove(row.ObjectId);
                        cache.IdDict.Remove(row.Id);
                    }

                }

                if (result)
                    OnStructureChanged(new EventArgs());
			}
			return result;
		}

		public DBObjectList(int capacity) : base(capacity)
		{
		}

		public event EventHandler StructureChanged
		{
			//Добавляет обработку событий через делегаты
			add
			{
				structureChanged += value;
			}
			//Удаляет обработку событий
			remove
			{
				structureChanged -= value;
			}
		}
		public virtual bool LockedStructureChanged
		{
			get { return lockStructureChanged > 0; }
		}
		/// <summary>
		/// Calls nest, and each LockStructureChanged needs its own UnLockStructureChanged before
		/// events resume. After two locks and one unlock the counter is 1, so events stay
		/// suppressed.
		/// </summary>
		public void LockStructureChanged()
		{
			lockStructureChanged++;
		}

		public void UnLockStructureChanged()
		{
			// Extra unlocks are ignored, so the counter never goes below zero.
			if (lockStructureChanged>0)
				lockStructureChanged--;
		}
		protected virtual void OnStructureChanged(EventArgs e)
		{
            // Changes made while locked are not replayed: no event is raised when the counter
            // returns to zero.
            if (LockedStructureChanged)
                return;
            if (structureChanged != null)
                structureChanged(this, e);//Вызываем обработчик события

        }
		public DBObject FindByObjectId(Guid id)
		{
			// With the index this is a dictionary lookup that returns the row last indexed under
			// that ObjectId. Without it, a linear scan returns the first match. Both paths return
			// null when nothing matches.
			if (Searchable)
			{
				DBObject row = null; 
				if(!cache.IdObjDict.TryGetValue(id,out row))
				{
					return null;
				}
				else
					return row;


			}
			else
			{
				for (int i = 0; i < Count; i++)
				{
					if (this[i].ObjectId == id)
						return this[i];
				}
				return null;
			}
		}
		public DBObjectListDataCache DataCache
		{
			get { return datacache; }
			set { datacache=value; }
		}






		/// <summary>
		/// Virtual so that derived lists can supply their own cache; Searchable calls it when the
		/// index is turned on.
		/// </summary>
		protected virtual void CreateCache()
		{
			cache = new DBObjectListCache();
		}
		public virtual bool Searchable
		{
			get { return cache!=null; }
			set 
			{
				// Turning the index on builds a fresh cache and indexes every non-null row already
				// present, with later rows winning duplicate keys. Turning it off discards the
				// index. Setting the current value does nothing, so an existing index is never
				// rebuilt this way.
				if (Searchable == value)
					return;
				if (value )
					CreateCache();
				else
                    cache = null;
				if (Searchable)
				{
					for (int i = 0; i < Count; i++)
					{
						DBObject row = this[i];
						if(row!=null)
						{
							cache.IdDict[row.Id]=row;
							cache.IdObjDict[row.ObjectId]=row;
						}
					}
				}


			}
		}
        /// <summary>
        /// With check not set, both the indexed and the linear path also try the negated id.
        /// </summary>
        public DBObject FindById(int id, bool check)
		{
			// The indexed path tries the exact id first and only then -id. With check false and
			// rows 5 and -5 both present, FindById(5) returns row 5 here, while the linear path
			// returns whichever of the two comes first in the list.
			if(Searchable)
			{
				if (cache.IdDict.ContainsKey(id))
					return cache.IdDict[id];
				else
				{
					if (!check)
					{
						if (cache.IdDict.ContainsKey(-id))
							return cache.IdDict[-id];
					}
					return null;

				}
			}
			else
			{
				for (int i = 0; i < Count; i++)
				{
					if (this[i].Id == id || (!check && this[i].Id == -id))
						return this[i];
				}
				return null;
			}
		}
		public int FindIndexById(int id, bool check)
		{
			// Always scans linearly, even when Searchable, and returns -1 when no row matches; the
			// check flag works as it does in FindById.
			for (int i = 0; i < Count; i++)
			{
				if (this[i].Id == id || (!check && this[i].Id == -id))
					return i;
			}
			return -1;
		}
		public DBObjectList FindByTypeId(int id)
		{
			DBObjectList rows = new DBObjectList();
			// The foreach casts every element to IType, so an element that is not an IType throws
			// InvalidCastException. Null rows are skipped, and the result is a new unindexed list.
			foreach (IType row in this)
			{
				if (row != null && row.TypeId == id)
				{
					rows.Add(row as DBObject);
				}
			}
			return rows;
		}
		public DBObject FindById(int id)
		{
			return FindById(id, false);
		}

		#region IXmlSerializable Members

		public XmlSchema GetSchema()
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public void ReadXml(XmlReader reader)
		{
			// Reads the layout WriteXml produces: one DBObject element per row, whose namespace
			// URI holds the numeric type id and whose prefix, when present, holds the type name.
			// The prefix is preferred over the id when choosing the class. Each row reads its own
			// content with change notifications locked and is added through Add, so it is indexed
			// and connected.
			if (reader.IsEmptyElement)
				return; // Exit if this is an empty element tag.

			string rootName = reader.LocalName; // Save root tag Name
			reader.ReadStartElement(); // Read past root tag start.
			System.Type t = this.GetType(); // For faster processing later in loop.

			if (reader.NodeType == XmlNodeType.EndElement)
				return; // Stop if there is no data in the root tag.

			// Retrieve each child of root tags as XmlNodes.
			while (reader.LocalName == "DBObject")
			{
				bool emptyItem = reader.IsEmptyElement;
				// int.Parse throws when the namespace is not a number.
				int typeId = int.Parse(reader.NamespaceURI);
				string prefix=reader.Prefix;
				Type type;
				if(prefix==string.Empty || prefix==null)
					type=DataTypes.GetType(typeId);
				else
				{
					type=DataTypes.GetPartType(prefix);
				}

				if(type!=null)
				{
					DBObject row = type.NewInstance() as DBObject;
                    ((ILockChanged)row).LockChanged();
					row.ReadXml(reader);
					this.Add(row);

                    ((ILockChanged)row).UnlockChanged();
				}
				else
				{
					// An element whose type cannot be resolved is skipped by moving to the next
					// DBObject sibling, so that row is left out of the list.
					reader.ReadToNextSibling("DBObject");
					emptyItem=false;
				}
				if (emptyItem)
					reader.ReadStartElement();
			}


			// Read past end element tag.
			if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName == rootName)
				reader.ReadEndElement();
		}

		public void WriteXml(XmlWriter writer)
		{
			for (int i = 0; i < Count; i++)
			{
				DBObject row = this[i];

                // The row's type name is used as the prefix and its TypeId as the namespace, the
                // pair that ReadXml decodes. A null type name is written as an empty prefix, so
                // ReadXml falls back to the type id.
                writer.WriteStartElement(
                    row.GetTypeName() != null ? row.GetTypeName() : "",
                    "DBObject",
                    (row as IType).TypeId.ToString());
				row.WriteXml(writer);
				writer.WriteEndElement();
			}
		}

		#endregion
		/// <summary>
		/// Deserialization constructor; it rebuilds the list through SetObjectData, so every row
		/// goes through Add.
		/// </summary>
		protected DBObjectList(SerializationInfo info, StreamingContext context)
		{
			SetObjectData(info, context);
		}
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// Keys are built per index: for two rows they are ListCount, Type0, Object0, Type1 and
			// Object1, each TypeN holding the row's TypeId.
			info.AddValue("ListCount", Count);
			for (int i = 0; i < Count; i++)
			{
				DBObject row = this[i];
				info.AddValue("Type" + i.ToString(), (row as IType).TypeId);
				info.AddValue("Object" + i.ToString(), row);
			}
		}


		public virtual void SetObjectData(SerializationInfo info, StreamingContext context)
		{
			int listCount = info.GetInt32("ListCount");
			for (int i = 0; i < listCount; i++)
			{
				int typeId = info.GetInt32("Type" + i.ToString());
				Type type = DataTypes.GetType(typeId);
				// Rows whose type id does not resolve are skipped, so the restored list can be
				// shorter than ListCount.
				if (type != null)
				{
					DBObject row = info.GetValue("Object" + i.ToString(), type) as DBObject;
					
					Add(row);
				}
			}
		}

		#region IRemotable Members

		public virtual void Write(SerializationWriter writer)
		{
			// Stream layout: the row count first. Then, for each row, its TypeId, its type name,
			// and either a byte array from GetObject (when the row is an IRemotableType with
			// SaveAsXml) or the row written as an IRemotable. Last comes a flag, followed by the
			// DataCache when the flag is true. Read must consume the same fields in this order.
			writer.Write(Count);

            for (int i = 0; i < Count; i++)
			{
                DBObject row = this[i];
				IType type = row as IType;
				// A null row also fails this check, because the as cast yields null.
				if (type == null)
				{
					throw new Exception("Запрещено записывать объект в список объектов");
				}
                bool autoLoad = row.AutoLoad;
                try
                {
                    // AutoLoad is turned off while the row is written and restored in finally,
                    // even if writing throws.
                    row.AutoLoad = false;
                    writer.Write(type.TypeId);
                    writer.Write(row.GetTypeName());

                    if (row is IRemotableType &&
						(row as IRemotableType).SaveAsXml)
					{
						byte[] bin = GetObject(row);
						writer.Write(bin);
					}
					else
					{
						IRemotable remObj = this[i];
						writer.WriteRemotableObject(remObj);
					}
				}
				finally
                {
                    row.AutoLoad = autoLoad;
                }
            }
            // Read looks for this trailing flag only when ReadVersion is above 1.
            writer.Write(DataCache != null);
            if (DataCache != null)
            {

                writer.WriteRemotableObject(DataCache);
            }
        }
		public virtual byte[] GetObject(DBObject obj)
		{
			// Serializes one object with RemoteSaveManager into an IxsafenStream and copies all
			// Length bytes into a new array; a null object gives null instead of an array.
			if(obj!=null)
			{
				IxsafenStream Manager=new IxsafenStream();
				RemoteSaveManager.Instance.Save(Manager,obj);
				byte[] result=new byte[Manager.Length];
				Manager.Position=0;
				Manager.Read(result,0,(int)Manager.Length);
				Manager.Position=0;
				return result;

			}
			else
				return null;
		}

		public virtual DBObject SetObject(byte[] obj, Type t)
		{
			// Inverse of GetObject: wraps the bytes in a stream and loads an object of type t. It
			// returns null for an empty array or when the result is not a DBObject.
			IxsafenStream Manager = new IxsafenStream(obj);

			if (Manager.Length > 0)
			{
				object result = RemoteSaveManager.Instance.Load(Manager, t);
				return result as DBObject;
            }
            else
				return null;
		}
		/// <summary>
		/// Stored through IRemotable.ReadVersion; Read uses it to decide whether a DataCache flag
		/// follows the rows.
		/// </summary>
		int readVersion = 0;
		public virtual void Read(SerializationReader reader)
		{
			int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
			{
				int typeId = reader.ReadInt32();
				string type_name = reader.ReadString();
				Type type;
				// Mirrors Write: a non-empty type name picks the class through
				// DataTypes.GetPartType, otherwise the type id is used. Each new instance is
				// filled with change notifications locked and AutoLoad off. The finally block then
				// unlocks notifications and sets AutoLoad to true, whatever it was when the row
				// was written.
				if (type_name == string.Empty || type_name == null)
					type = DataTypes.GetType(typeId);
				else
					type = DataTypes.GetPartType(type_name);


				if (type != null)
				{
					IRemotable remObj = type.NewInstance() as IRemotable;

                    (remObj as ILockChanged).LockChanged();
					(remObj as DBObject).AutoLoad=false;

					try
					{
                        IRemotableType am = remObj as IRemotableType;
						if (am != null && am.SaveAsXml)
						{
							// For SaveAsXml types the new instance is replaced by the object
							// loaded from the byte array, and that loaded object is the one added.
							remObj = SetObject(reader.ReadByteArray(), type);
						}
						else
						{
							reader.ReadObject(remObj);
						}



						Add(remObj as DBObject);


					}
					finally
					{
						if(remObj is ILockChanged)
						{
							(remObj as ILockChanged).UnlockChanged();
						}
						(remObj as DBObject).AutoLoad= true;
					}

				}
			}

			if (readVersion > 1)
			{
				// True means Write found a DataCache, so a new cache is created and filled from
				// the stream.
				bool IsNull=reader.ReadBoolean();
				if(IsNull)
				{
					datacache = new DBObjectListDataCache();
					reader.ReadObject(DataCache);
				}
			}

		}

        /// <summary>
        /// Возвращает версию, используемую для записи объекта в поток
        /// </summary>
        int IRemotable.Version
        {
            get
            {
                // The number written as this object's stream version; Read checks readVersion > 1
                // before reading the DataCache flag.
                return 2;
            }
        }

		int IRemotable.ReadVersion
		{
			get	{return readVersion;	}
			// The value is narrowed to byte before it is stored, so only 0 to 255 are kept
			// unchanged.
			set	{readVersion=(byte)value;}
		}


		#endregion

		#region ITypedList Members

		PropertyDescriptorCollection ITypedList.GetItemProperties(PropertyDescriptor[] listAccessors)
		{
			return null;
		}

		string ITypedList.GetListName(PropertyDescriptor[] listAccessors)
		{
                return "";
		}

		#endregion
	}
    /// <summary>
    /// Holds extra objects keyed by ObjectId that travel with a DBObjectList in the stream format.
    /// Each entry is written and read with the same per-row layout as the list itself, but with no
    /// trailing flag.
    /// </summary>
    public class DBObjectListDataCache : IRemotable
    {


        public virtual void Clear()
        {
            IdObjDict.Clear();
        }


        #region IRemotable Members

        public void Write(SerializationWriter writer)
        {
            // Null values are left out before the count is written, so the count always matches
            // the entries that follow.
            var newList = IdObjDict.Values.Where(x => x != null).ToList();
            writer.Write(newList.Count);
            foreach (var row in newList)
            {

                IType type = row as IType;
                if (type == null)
                {
                    throw new Exception("Запрещено записывать объект в список объектов");
                }
                bool autoLoad = row.AutoLoad;
                try
                {
                    row.AutoLoad = false;
                    writer.Write(type.TypeId);
                    writer.Write(row.GetTypeName());

                    if (row is IRemotableType &&
                        (row as IRemotableType).SaveAsXml)
                    {
                        byte[] bin = GetObject(row);
                        writer.Write(bin);
                    }
                    else
                    {
                        IRemotable remObj = row;
                        writer.WriteRemotableObject(remObj);
                    }
                    
                }
                finally
                {
                    row.AutoLoad = autoLoad;
                }
            }
        }

        public void Read(SerializationReader reader)
        {
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                int typeId = reader.ReadInt32();
                string type_name = reader.ReadString();
                Type type;
                if (type_name == string.Empty || type_name == null)
                    type = DataTypes.GetType(typeId);
                else
                    type = DataTypes.GetPartType(type_name);


                if (type != null)
                {
                    IRemotable remObj = type.NewInstance() as IRemotable;

                    (remObj as ILockChanged).LockChanged();
                    (remObj as DBObject).AutoLoad = false;

                    try
                    {
                        IRemotableType am = remObj as IRemotableType;
                        if (am != null && am.SaveAsXml)
                        {
                            remObj = SetObject(reader.ReadByteArray(), type);
                        }
                        else
                        {
                            reader.ReadObject(remObj);
                        }



                        // Entries are stored by ObjectId, so a repeated ObjectId keeps the last
                        // one read; entries whose type does not resolve are not stored at all.
                        IdObjDict[(remObj as DBObject).ObjectId] = remObj as DBObject;


                    }
                    finally
                    {
                        if (remObj is ILockChanged)
                        {
                            (remObj as ILockChanged).UnlockChanged();
                        }
                        (remObj as DBObject).AutoLoad = true;
                    }

                }
            }


        }
        #endregion
        /// <summary>
        /// Performs the same byte conversion as DBObjectList.GetObject, and SetObject below matches
        /// DBObjectList.SetObject.
        /// </summary>
        public virtual byte[] GetObject(DBObject obj)
        {
            if (obj != null)
            {
                IxsafenStream Manager = new IxsafenStream();
                RemoteSaveManager.Instance.Save(Manager, obj);
                byte[] result = new byte[Manager.Length];
                Manager.Position = 0;
                Manager.Read(result, 0, (int)Manager.Length);
                Manager.Position = 0;
                return result;

            }
            else
                return null;
        }

        public virtual DBObject SetObject(byte[] obj, Type t)
        {
            IxsafenStream Manager = new IxsafenStream(obj);

            if (Manager.Length > 0)
            {
                object result = RemoteSaveManager.Instance.Load(Manager, t);
                return result as DBObject;
            }
            else
                return null;
        }

        private Dictionary<Guid, DBObject> idobjDict = new Dictionary<Guid, DBObject>();
        public Dictionary<Guid, DBObject> IdObjDict
        {
            get => idobjDict;
            set => idobjDict = value;
        }

        

        #region IRemotable Members

        public int Version
        {
            get { return 1; }

        }
        int readVersion = 0;
        public int ReadVersion
        {
            get { return readVersion; }
            set
            {
                readVersion = value;
            }
        }

        #endregion
    }
    /// <summary>
    /// The Id and ObjectId index behind a Searchable DBObjectList; AddInternal, Remove, Clear and
    /// Searchable keep it up to date.
    /// </summary>
    public class DBObjectListCache : IRemotable
    {

        
        public virtual void Clear()
        {
            IdDict.Clear();
            IdObjDict.Clear();
        }
        

        #region IRemotable Members

        public void Write(SerializationWriter writer)
        {
            // Only the ObjectId-keyed values are written, so after Read only IdObjDict is filled
            // and IdDict stays empty.
            writer.WriteCollection(idobjDict.Values.ToList());
        }

        public void Read(SerializationReader reader)
        {
            var list=reader.ReadList<DBObject>();
            foreach (var item in list)
            {
                idobjDict[item.ObjectId] = item;
            }
        }

        #endregion

        private Dictionary<int, DBObject> idDict = new Dictionary<int, DBObject>();
        public Dictionary<int, DBObject> IdDict
        {
            get => idDict;
            set => idDict = value;
        }

        private Dictionary<Guid, DBObject> idobjDict = new Dictionary<Guid, DBObject>();
        public Dictionary<Guid, DBObject> IdObjDict
        {
            get => idobjDict;
            set => idobjDict = value;
        }

        

        #region IRemotable Members

        public int Version
        {
            get { return 1; }

        }
        int readVersion = 0;
        public int ReadVersion
        {
            get { return readVersion; }
            set
            {
                readVersion = value;
            }
        }

        #endregion
    }
}
