/*
 * Wraps either a DBObjectList or a single object so it can pass through .NET ISerializable
 * serialization. GetObjectData stores the payload's assembly-qualified type name under "Type",
 * followed by the bytes SerializationWriter produces. The private constructor reads that name
 * back, creates an instance of the type, fills it through SerializationReader, and keeps it as
 * Values if it is a DBObjectList or as Object otherwise. Values and Value share one list field.
 * GetObject and SetObject give a separate XML route through RemoteSaveManager.
 */
using Service;
using System;
using System.Text;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace Calculation.Database
{
    [Serializable]
    //Описывает объект, перемещаемый между программным обеспечением
    public class RemoteObject : ISerializable
    {
        private DBObjectList values; //список объектов
        private object _obj = null;

        public RemoteObject(DBObjectList values)
        {
            Values = values;
        }

        public RemoteObject(DBObject value)
        {
            Value = value;
        }

        public RemoteObject()
        {
        }



        /// <summary>
        /// The constructor does nothing when "Type" is empty, when the named type cannot be found
        /// (GetType is called with throwOnError false), or when the type is not IRemotable. The
        /// type needs a public parameterless constructor for Activator.CreateInstance.
        /// </summary>
        private RemoteObject(SerializationInfo info, StreamingContext context)
        {

            string type = info.GetString("Type");
            try
            {
                if (type != string.Empty)
                {
                    Type t = Type.GetType(type, false);
                    if (t != null && typeof(IRemotable).IsAssignableFrom(t))
                    {
                        IRemotable obj = System.Activator.CreateInstance(t) as IRemotable;
                        // A BaseChapter type is read from an "Object" byte array through the XML
                        // route in SetObject, not from the binary payload.
                        if (obj is BaseChapter)
                        {
                            byte[] res = (byte[])info.GetValue("Object", typeof(byte[]));
                            if (res != null)
                            {
                                SetObject(res, t);
                            }
                        }
                        else
                        {
                            if (obj != null)
                            {
                                // The read is bracketed by LockChanged and UnlockChanged. If
                                // ReadObject throws, UnlockChanged is not reached.
                                if (obj is Calculation.Interfaces.ILockChanged) (obj as Calculation.Interfaces.ILockChanged).LockChanged();
                                using (SerializationReader m = SerializationReader.GetReader(info))
                                {
                                    m.ReadObject(obj);
                                }
                                if (obj is Calculation.Interfaces.ILockChanged) (obj as Calculation.Interfaces.ILockChanged).UnlockChanged();
                            }
                            if (obj is DBObjectList)
                                values = obj as DBObjectList;
                            else
                                Object = obj;
                        }
                    }

                }

            }
            finally
            {
            }
        }

        public object Object
        {
            get
            {
                return _obj;
            }
            set
            {
                _obj = value;
            }
        }

        public DBObjectList Values
        {
            get
            {
                return values;
            }
            set
            {
                values = value;
            }
        }

        /// <summary>
        /// The getter returns the first list element, or null when the list is null or empty. The
        /// setter replaces the whole list with a new one-element list, or with null, so it never
        /// appends.
        /// </summary>
        public DBObject Value
        {
            get
            {
                if (values != null && values.Count > 0)
                    return values[0];
                else return null;
            }
            set
            {
                if (value != null)
                {
                    values = new DBObjectList();
                    values.Add(value);
                }
                else values = null;
            }
        }

        /// <summary>
        /// Получает сохраненные объекты из результирующей коллекции
        /// </summary>
        /// <returns>результирующая коллекция</returns>
        public virtual byte[] GetObject()
        {
            // Only the list is serialized here; Object is ignored. The stream is XML written by
            // RemoteSaveManager, and all of it is copied out through a cast of its length to int.
            // The result is null when no list is set.
            if (values != null)
            {
                IxsafenStream st = new IxsafenStream();
                RemoteSaveManager.Instance.Save(st, values);
                byte[] result = new byte[st.Length];
                st.Position = 0;
                st.Read(result, 0, (int)st.Length);
                st.Position = 0;
                System.IO.StreamReader sr = new System.IO.StreamReader(st);
                st.Position = 0;
                return result;
            }
            else
                return null;
        }

        /// <summary>
        /// устанавливает список результирующих объектов. Загуржает из входного потока.
        /// </summary>
        public virtual void SetObject(byte[] obj, Type t)
        {
            // An empty array leaves the current list unchanged. The type t must be the one the XML
            // was written with. A result that is not a DBObjectList is discarded.
            IxsafenStream st = new IxsafenStream(obj);
            if (st.Length > 0)
            {
                object o = RemoteSaveManager.Instance.Load(st, t);
                if (o is DBObjectList)
                    values = (DBObjectList)o;
            }

        }

        #region ISerializable Members

        /// <summary>
        /// The list takes priority over Object. Writer version 100 makes WriteRemotableObject put
        /// each IRemotable's version before its data, which the reader expects once the header is
        /// 100 or more. When both are null, an empty "Type" tells the constructor to skip.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (values != null)
            {
                string s = values.GetType().AssemblyQualifiedName;
                info.AddValue("Type", s);
                using (SerializationWriter m = SerializationWriter.GetWriter(100))
                {
                    m.WriteRemotableObject(values);
                    m.AddToInfo(info);
                }
            }
            else
            {
                if (Object != null)
                {
                    string s = Object.GetType().AssemblyQualifiedName;
                    info.AddValue("Type", s);
                    using (SerializationWriter m = SerializationWriter.GetWriter(100))
                    {
                        m.WriteRemotableObject(Object);
                        m.AddToInfo(info);
                    }
                }
                else
                {
                    info.AddValue("Type", string.Empty);

                }
            }

        }
        #endregion
    }
}
