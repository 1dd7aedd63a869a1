/*
 * Turns objects into XML and back with XmlSerializer, through an XmlWriter or XmlReader, a Stream
 * or a file path. The element methods set the root element's name, while Save and Load use the
 * type's default root. The stream methods rewind to the start, so the stream must be seekable.
 * Caught failures are written to the console and rethrown, except that the three-argument stream
 * Load can return null instead.
 */
using Calculation.Interfaces;
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Serialization;

namespace Service
{
    public class SerializeHelper
    {
        /// <summary>
        /// Serializes by elem's runtime type, not its declared type, and names the root element
        /// after name. A null elem throws at GetType.
        /// </summary>
        public static void WriteElement(System.Xml.XmlWriter writer, object elem, string name)
        {
            Type type = elem.GetType();

            XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(type, new System.Xml.Serialization.XmlRootAttribute(name));
            serializer.Serialize(writer, elem);
        }

        /// <summary>
        /// The root element being read must be named name. The result is untyped, so the caller
        /// must cast it.
        /// </summary>
        public static object ReadElement(System.Xml.XmlReader reader, Type t, string name)
        {
            XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(t, new System.Xml.Serialization.XmlRootAttribute(name));

            return serializer.Deserialize(reader);
        }

        /// <summary>
        /// Saves the specified filename.
        /// </summary>
        /// <param name="filename">The filename.</param>
        /// <param name="type">The type.</param>
        /// <param name="obj">The obj.</param>
        /// <returns></returns>
        public static bool Save(string filename, Type type, object obj)
        {
            // FileMode.Create overwrites an existing file or creates a new one. The finally block
            // closes it whether or not serialization throws.
            System.IO.FileStream target = new FileStream(filename, FileMode.Create);

            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;

            XmlSerializer serializer = new XmlSerializer(type);

            try
            {
                serializer.Serialize(target, obj);
            }
            catch (SerializationException e)
            {
                Console.WriteLine("Failed to serialize. Reason: " + e.Message);
                throw;
            }
            finally
            {
                target.Close();
            }
            return true;
        }

        /// <summary>
        /// Serializes by obj's runtime type and leaves the writer open for the caller.
        /// </summary>
        public static bool Save(System.Xml.XmlWriter writer, Object obj)
        {
            XmlSerializer serializer = new XmlSerializer(obj.GetType());
            try
            {
                serializer.Serialize(writer, obj);
            }
            catch (System.Runtime.Serialization.SerializationException e)
            {
                Console.WriteLine("Failed to serialize. Reason: " + e.Message);
                throw;
            }
            finally
            {
            }
            return true;
        }

        public static bool Save(Stream stream, Object obj)
        {
            XmlSerializer serializer = new XmlSerializer(obj.GetType());
            try
            {
                serializer.Serialize(stream, obj);
                // Rewinding after writing leaves the stream at its start, ready for the caller to
                // read. The StreamReader is never disposed, so the stream itself stays open.
                stream.Position = 0;
                TextReader reader = new StreamReader(stream);
                var txt = reader.ReadToEnd();
                stream.Position = 0;
            }
            catch (System.Runtime.Serialization.SerializationException e)
            {
                Console.WriteLine("Failed to serialize. Reason: " + e.Message);
                throw;
            }
            finally
            {
            }
            return true;
        }

        public static Object Load(Stream stream, Type type, bool throwOnError)
        {
            XmlSerializer serializer = new XmlSerializer(type);
            object obj = null;
            try
            {
                // Deserialization always starts from position zero, whatever the caller's current
                // position was.
                stream.Position = 0;
                TextReader reader = new StreamReader(stream);
                var txt = reader.ReadToEnd();
                stream.Position = 0;
                obj = serializer.Deserialize(stream);
            }
            catch (Exception e)
            {
                stream.Position = 0;
                TextReader reader = new StreamReader(stream);
                var txt = reader.ReadToEnd();
                Console.WriteLine("Failed to serialize. Reason: " + e.Message);
                // With throwOnError false, any exception, not only serialization ones, becomes a
                // null return.
                if (throwOnError == true)
                    throw;
                return null;
            }
            finally
            {
            }

            return obj;
        }

        public static Object Load(Stream stream, Type type)
        {
            return Load(stream, type, true);
        }

        public static object LoadFromXml(object obj)
        {
            // Throws InvalidCastException if obj does not implement ISerialize.
            return ((ISerialize)obj).LoadFromXml();
        }

        public static Object Load(string filename, Type type)
        {
            FileInfo file = new FileInfo(filename);
            // A missing file yields null instead of an exception.
            if (!file.Exists)
                return null;

            // FileShare.ReadWrite lets other handles keep the file open for reading or writing
            // while it is being loaded.
            FileStream source = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 4096);
            XmlSerializer serializer = new XmlSerializer(type);
            object obj = null;
            try
            {
                obj = serializer.Deserialize(source);
            }
            catch (SerializationException e)
            {
                Console.WriteLine("Failed to serialize. Reason: " + e.Message);
                throw;
            }
            finally
            {
                source.Close();
            }

            return obj;
        }


    }
}
