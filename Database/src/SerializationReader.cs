/*
 * A BinaryReader that reads the format SerializationWriter produces. Every stream starts with a
 * 32-bit version, which decides whether IRemotable objects carry their own version number. The
 * factory methods wrap the "X" byte array of a SerializationInfo, a stream, base64 text or raw
 * bytes. Strings and boxed values are preceded by an ObjType tag byte. Arrays, lists and
 * dictionaries are preceded by an Int32 count, where a negative count means null.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Service;

namespace Calculation.Database
{
    public class SerializationReader : BinaryReader
    {
        /// <summary>
        /// The version is read at construction. GetReader(Stream) starts from the stream's current
        /// position, so that position must be at the header.
        /// </summary>
        private SerializationReader(Stream s) : base(s)
		{
            version = ReadInt32();
        }
        public static SerializationReader GetReader(SerializationInfo info)
        {
            byte[] actual = (byte[])info.GetValue("X", typeof(byte[]));
            IxsafenStream ms = new IxsafenStream(actual);
            ms.Position = 0;
            return new SerializationReader(ms);
        }

        public static SerializationReader GetReader(Stream ms)
        {
            return new SerializationReader(ms);
        }

        public static SerializationReader GetReader(string base64string)
        {
            byte[] byteArray = Convert.FromBase64String(base64string);

            return GetReader(byteArray);
        }

        public static SerializationReader GetReader(byte[] byteArray)
        {
            IxsafenStream ms = new IxsafenStream(byteArray);
            return new SerializationReader(ms);
        }

        int version = 0;

        public int Version
        {
            get
            {
                return version;
            }
            set
            {
                version = value;
            }
        }

        /// <summary>
        /// This must pair with the overridden Write(string). Any tag other than stringType,
        /// including the writer's 0 for null, gives null without reading further.
        /// </summary>
        public override string ReadString()
        {
            ObjType t = (ObjType)ReadByte();
            if (t == ObjType.stringType)
                return base.ReadString();
            return null;
        }

        /// <summary>
        /// A length of -1 means null, 0 gives an empty array, and a positive value reads that many
        /// bytes. ReadBytes may return fewer bytes at the end of the stream.
        /// </summary>
        public byte[] ReadByteArray()
        {
            Int32 len = ReadInt32();
            if (len > 0)
                return (base.ReadBytes(len));
            if (len < 0)
                return null;
            return new byte[0];
        }

        /// <summary>
        /// The length counts characters, not bytes, so the encoding decides how many bytes are
        /// consumed.
        /// </summary>
        public char[] ReadCharArray()
        {
            Int32 len = ReadInt32();
            if (len > 0)
                return (base.ReadChars(len));
            if (len < 0)
                return null;
            return new char[0];
        }

        /// <summary>
        /// Rebuilt from ticks only, so the result's Kind is always Unspecified.
        /// </summary>
        public DateTime ReadDateTime()
        {
            return new DateTime(ReadInt64());
        }

        public TimeSpan ReadTimeSpan()
        {
            return new TimeSpan(ReadInt64());
        }

        /// <summary>
        /// Expects the 16 bytes written by the writer's Write(Guid). A null array (length -1) makes
        /// the Guid constructor throw.
        /// </summary>
        public Guid ReadGuid()
        {
            return new Guid(ReadByteArray());
        }

        /// <summary>
        /// A negative count gives null. Each element is a tagged value, and the cast needs the
        /// boxed value's exact type, so an Int32 element cannot be read into a List&lt;long&gt;.
        /// </summary>
        public List<T> ReadList<T>()
        {
            Int32 count = ReadInt32();
            if (count < 0) return null;

            List<T> a = new List<T>();
            for (Int32 i = 0; i < count; i++)
                a.Add((T)ReadObject());
            return a;
        }

        /// <summary>
        /// Fills the given dictionary, reading each key before its value. A repeated key overwrites
        /// the earlier value. A negative count leaves the dictionary unchanged.
        /// </summary>
        public void ReadDictionary<T, U>(IDictionary<T, U> d)
        {
            Int32 count = ReadInt32();
            if (count < 0) return;
            Int32 i = 0;
            while (i < count)
            {
                try
                {
                    d[(T)ReadObject()] = (U)ReadObject();
                }
                catch
                { throw; }
                i++;
            }

        }

        /// <summary>
        /// With a header version of 100 or more, a per-object Int32 version is read first;
        /// otherwise the object's ReadVersion is set to 1. An object that is not IRemotable
        /// consumes nothing.
        /// </summary>
        public void ReadObject(object obj)
        {
            if (obj is IRemotable)
            {
                if (Version >= 100)
                {
                    Int32 rv = ReadInt32();
                    (obj as IRemotable).ReadVersion = rv;
                }
                else
                    (obj as IRemotable).ReadVersion = 1;
                (obj as IRemotable).Read(this);
            }
        }

        /// <summary>
        /// Any tag without a case, including the writer's 0 for null, returns null without reading
        /// more bytes.
        /// </summary>
        public object ReadObject()
        {
            ObjType type = (ObjType)ReadByte();

            switch (type)
            {
                case ObjType.guid:
                    return ReadGuid();
                case ObjType.boolType:
                    return ReadBoolean();
                case ObjType.byteType:
                    return ReadByte();
                case ObjType.uint16Type:
                    return ReadUInt16();
                case ObjType.uint32Type:
                    return ReadUInt32();
                case ObjType.uint64Type:
                    return ReadUInt64();
                case ObjType.sbyteType:
                    return ReadSByte();
                case ObjType.int16Type:
                    return ReadInt16();
                case ObjType.int32Type:
                    return ReadInt32();
                case ObjType.int64Type:
                    return ReadInt64();
                case ObjType.charType:
                    return ReadChar();
                case ObjType.stringType:
                    return base.ReadString();
                case ObjType.singleType:
                    return ReadSingle();
                case ObjType.doubleType:
                    return ReadDouble();
                case ObjType.decimalType:
                    return ReadDecimal();
                case ObjType.dateTimeType:
                    return ReadDateTime();
                case ObjType.byteArrayType:
                    return ReadByteArray();
                case ObjType.charArrayType:
                    return ReadCharArray();
                case ObjType.otherType:
                    // BinaryFormatter continues from the current position of the base stream.
                    BinaryFormatter bf = new BinaryFormatter();
                    return bf.Deserialize(BaseStream);
                default:
                    {
                        return null;
                    }
            }
        }
    }
}
