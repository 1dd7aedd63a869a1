/*
 * The BinaryWriter counterpart of SerializationReader. It writes into an in-memory IxsafenStream,
 * and AddToInfo or GetStream return its contents as a byte array. The constructor writes the
 * version as the stream's first Int32. A version of 100 or more makes WriteRemotableObject put
 * each IRemotable's own version first. Strings and values written through WriteObject get an
 * ObjType tag byte, with 0 for null. Arrays, collections and dictionaries get an Int32 count, with
 * -1 for null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Service;

namespace Calculation.Database
{
	public class SerializationWriter : BinaryWriter
	{
		private SerializationWriter(Stream s) : this(s, 0)
		{
		}

		private int version = 0;

		private SerializationWriter(Stream s, int version) : base(s)
		{
			// The header must come before anything else, since the reader's constructor consumes
			// it immediately.
			Write(version);
			Version = version;
		}

		public int Version
		{
			get { return version; }
			set { version = value; }
		}

		public static SerializationWriter GetWriter()
		{
			IxsafenStream ms = new IxsafenStream();
			return new SerializationWriter(ms);
		}

		public static SerializationWriter GetWriter(int version)
		{
			IxsafenStream ms = new IxsafenStream();
			return new SerializationWriter(ms, version);
		}

		/// <summary>
		/// A null is written as a single 0 byte, and any other string as the stringType tag
		/// followed by the length-prefixed text.
		/// </summary>
		public override void Write(string str)
		{
			if (str == null)
			{
				Write((byte) 0);
			}
			else
			{
				Write((byte) ObjType.stringType);
				base.Write(str);
			}
		}

		/// <summary>
		/// -1 marks null and 0 an empty array; no data bytes follow either of them.
		/// </summary>
		public void Write(byte[] b)
		{
			if (b == null)
			{
				Write(-1);
			}
			else
			{
				Int32 len = b.Length;
				Write(len);
				if (len > 0)
					base.Write(b);
			}
		}

		/// <summary>
		/// The count is in characters, while base.Write encodes them in the writer's encoding, so
		/// the byte length can differ from the count.
		/// </summary>
		public void Write(char[] c)
		{
			if (c == null)
			{
				Write(-1);
			}
			else
			{
				Int32 len = c.Length;
				Write(len);
				if (len > 0)
					base.Write(c);
			}
		}

		public void Write(DateTime dt)
		{
			Write(dt.Ticks);
		}

		public void Write(TimeSpan ts)
		{
			Write(ts.Ticks);
		}

		public void Write(Guid guid)
		{
			byte[] buf = guid.ToByteArray();
			Write(buf);
		}

		/// <summary>
		/// The reader counterpart is ReadList. Each item is written through WriteObject, so it
		/// carries its own tag.
		/// </summary>
		public void WriteCollection<T>(ICollection<T> c)
		{
			if (c == null)
			{
				Write(-1);
			}
			else
			{
				Write(c.Count);
				foreach (T item in c)
					WriteObject(item);
			}
		}

		public void Write<T, U>(IDictionary<T, U> d)
		{
			if (d == null)
			{
				Write(-1);
			}
			else
			{
				Write(d.Count);
				foreach (KeyValuePair<T, U> kp in d)
				{
					WriteObject(kp.Key);
					WriteObject(kp.Value);
				}
			}
		}

		public void WriteRemotableObject(object obj)
		{
			if (obj is IRemotable)
			{
				if (Version >= 100)
					Write((obj as IRemotable).Version);
				(obj as IRemotable).Write(this);
			}
		}

		/// <summary>
		/// Dispatch uses the runtime type's short Name. For example, a boxed Int32 of 7 is written
		/// as the int32Type tag followed by four bytes.
		/// </summary>
		public void WriteObject(object obj)
		{
			if (obj == null)
			{
				Write((byte) 0);
				return;
			}

			switch (obj.GetType().Name)
			{
				case "Boolean":
					Write((byte) ObjType.boolType);
					Write((Boolean) obj);
					break;
				case "Guid":
					Write((byte) ObjType.guid);
					Write((Guid) obj);
					break;
				case "Byte":
					Write((byte) ObjType.byteType);
					Write((byte) obj);
					break;
				case "UInt16":
					Write((byte) ObjType.uint16Type);
					Write((UInt16) obj);
					break;
				case "UInt32":
					Write((byte) ObjType.uint32Type);
					Write((UInt32) obj);
					break;
				case "UInt64":
					Write((byte) ObjType.uint64Type);
					Write((UInt64) obj);
					break;
				case "SByte":
					Write((byte) ObjType.sbyteType);
					Write((sbyte) obj);
					break;
				case "Int16":
					Write((byte) ObjType.int16Type);
					Write((Int16) obj);
					break;
				case "Int32":
					Write((byte) ObjType.int32Type);
					Write((Int32) obj);
					break;
				case "Int64":
					Write((byte) ObjType.int64Type);
					Write((Int64) obj);
					break;
				case "Char":
					Write((byte) ObjType.charType);
					Write((Char) obj);
					break;
				case "String":
					Write((byte) ObjType.stringType);
					base.Write((String) obj);
					break;
				case "Single":
					Write((byte) ObjType.singleType);
					Write((Single) obj);
					break;
				case "Double":
					Write((byte) ObjType.doubleType);
					Write((Double) obj);
					break;
				case "Decimal":
					Write((byte) ObjType.decimalType);
					Write((Decimal) obj);
					break;
				case "DateTime":
					Write((byte) ObjType.dateTimeType);
					Write((DateTime) obj);
					break;
				case "Byte[]":
					Write((byte) ObjType.byteArrayType);
					Write((byte[]) obj);
					break;
				case "Char[]":
					Write((byte) ObjType.charArrayType);
					Write((char[]) obj);
					break;
				default:
					// An IRemotable gets the remotable tag and then its own Write output. Anything
					// else is appended by BinaryFormatter to the same stream.
					if (obj is IRemotable)
					{
						Write((byte) ObjType.remotable);
						WriteRemotableObject(obj);
					}
					else
					{
						Write((byte) ObjType.otherType);
						BinaryFormatter bf = new BinaryFormatter();
						bf.Serialize(BaseStream, obj);
					}
					break;
			}
		}

		public void AddToInfo(SerializationInfo info)
		{
			// The whole buffer, version header included, is stored under "X", which is the key
			// SerializationReader.GetReader(SerializationInfo) reads. The cast relies on the
			// factories always creating an IxsafenStream.
			byte[] buf = ((IxsafenStream) BaseStream).ToArray();
			info.AddValue("X", buf, typeof (byte[]));
		}

		public byte[] GetStream()
		{
			return ((IxsafenStream) BaseStream).ToArray();
		}
	}
}
