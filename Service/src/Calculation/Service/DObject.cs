using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Xml;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.IO;
using System.Dynamic;
using Service;

namespace Calculation.Service
{
   /// <summary>
   /// Summary description for DObject.
   /// The same class stands in Setup (GARVARENCommon.DObject); this is the copy that is built.
   /// </summary>
   [Guid("BF6C9FC5-A5E7-42CF-AA0F-CFEC4D1937F9")]
   [ComVisible(true)]
   [ClassInterface(ClassInterfaceType.None)]
   [Serializable]
   public class DObject : DynamicObject, ISerializable, IXmlSerializable
   {
      string id;
      [NonSerialized]
      DObject parent = null;
      List<DObject> childs = new List<DObject>();
      public List<DObject> AnalogsList = new List<DObject>();
      Dictionary<string, object> properties = new Dictionary<string, object>();
      [NonSerialized]
      public int ImageIndex = -1;
      [NonSerialized]
      Dictionary<string, object> tags = new Dictionary<string, object>();

      /// <summary>
      /// Расширение файлов экспорта
      /// </summary>
      public static string Extension = "dobj";

      public DObject()
      {
         Id = System.Guid.NewGuid().ToString();

      }
      /// <summary>
      /// Метод проверки объекта и задание его родительских объектов
      /// </summary>
      public void Check()
      {
         foreach (DObject child in Childs)
         {
            child.Parent = this;
            child.Check();
         }
      }
      /// <summary>
      /// Метод задания родительских элементов объекта
      /// </summary>
      public void SetParent()
      {
         SetParent(this);
      }
      private void SetParent(DObject obj)
      {
         foreach (DObject child in obj.Childs)
         {
            child.Parent = obj;
            SetParent(child);
         }
      }
      /// <summary>
      /// Метод поиска элемента по Id в текущем объекте и его потомках
      /// </summary>
      public DObject Find(string id)
      {
         List<DObject> list = GetAll(this);
         foreach (DObject d in list)
         {
            if (d.Id == id)
               return d;
         }
         return null;
      }

      public string Id
      {
         get
         {
            return id;
         }
         set
         {
            id = value;
         }
      }

      #region Перегрузка методов чтения записи из файла и потока
      public bool Save(string filename)
      {
         return SerializeHelper.Save(filename, typeof(DObject), this);
      }
      /// <summary>
      /// Метод сохранения объекта в поток
      /// </summary>
      public bool Save(Stream str)
      {
         return SerializeHelper.Save(str, this);
      }
      /// <summary>
      /// Метод сохранения объекта Dobject в байтовый массив
      /// </summary>
      /// <returns></returns>
      public byte[] SaveBuffer()
      {
         var m = new MemoryStream();
         Save(m);
         return m.ToArray();
      }
      /// <summary>
      /// Метод загрузки объекта из байтового массива
      /// </summary>
      public static DObject Load(byte[] buf)
      {
         var m = new MemoryStream(buf);
         var r = Load(m);
         m.Close();
         return r;
      }
      /// <summary>
      /// Метод загрузки объекта из потока
      /// </summary>
      public static DObject Load(Stream str)
      {
         return SerializeHelper.Load(str, typeof(DObject)) as DObject;
      }
      /// <summary>
      /// Метод загрузки объекта из файла
      /// </summary>
      public static DObject Load(string filename)
      {
         return SerializeHelper.Load(filename, typeof(DObject)) as DObject;
      }
      #endregion
      /// <summary>
      /// Список дочерних элементов
      /// </summary>
      public List<DObject> Childs
      {
         set
         {
            childs = value;
            SetParent();
         }
         get
         {
            return childs;
         }

      }

      /// <summary>
      /// Метод создания дочернего объекта
      /// </summary>
      public DObject AddChild()
      {
         return AddChild(new DObject());
      }
      /// <summary>
      /// Метод добавления дочернего объекта
      /// </summary>
      public DObject AddChild(DObject obj)
      {
         childs.Add(obj);
         obj.Parent = this;
         return obj;
      }
      /// <summary>
      /// Метод удаления дочернего объекта
      /// </summary>
      public void RemoveChild(DObject obj)
      {
         if (childs.Remove(obj))
            obj.Parent = null;
      }
      /// <summary>
      /// Метод клонирования объекта
      /// Параметр childs - true если клонировать дочерние объекты
      /// </summary>
      public DObject Clone(bool childs)
      {
         DObject obj = new DObject();
         foreach (KeyValuePair<string, object> pair in properties)
         {
            obj.properties[pair.Key] = pair.Value;
         }
         // клонируем дочерние объекты
         if (childs)
         {
            foreach (DObject child in Childs)
            {
               DObject childCloned = child.Clone(true);
               obj.AddChild(childCloned);
            }
         }
         return obj;
      }
      /// <summary>
      /// Метод выдает список из текущего и всех вложенных объектов
      /// </summary>
      public static List<DObject> GetAll(List<DObject> objs)
      {
         List<DObject> ret = new List<DObject>();
         foreach (DObject obj in objs)
            ret.AddRange(GetAll(obj));
         return ret;
      }
      /// <summary>
      /// Метод выдает список из текущего и всех вложенных объектов
      /// </summary>
      public static List<DObject> GetAll(DObject obj)
      {
         var l = new List<DObject>();
         l.Add(obj);
         foreach (DObject child in obj.Childs)
         {
            l.AddRange(GetAll(child));
         }
         return l;
      }
      /// <summary>
      /// Метод отбора элементов содержащих свойство name со значением value
      /// </summary>
      public static List<DObject> FindByValue(List<DObject> elems, string name, object value)
      {
         List<DObject> retvals = new List<DObject>();
         foreach (DObject elem in elems)
         {
            object o = elem.GetValue(name);
            if (o != null && o.Equals(value))
            {
               retvals.Add(elem);
            }
         }

         return retvals;
      }

      /// <summary>
      /// Метод поиска первого элемента среди текущего и вложенных со свойством name со значением value
      /// </summary>
      public DObject FindFirstByValue(string name, object value)
      {
         List<DObject> list = FindByValue(GetAll(this), name, value);
         return list.Count > 0 ? list[0] : null;
      }
      /// <summary>
      /// Метод поиска ближайшего из текущего объекта и его родителей, у которого есть свойство name
      /// </summary>
      public DObject FindValueInParents(string name)
      {
         for (DObject obj = this; obj != null; obj = obj.Parent)
         {
            if (obj.HasValue(name))
               return obj;
         }
         return null;
      }
      /// <summary>
      /// Метод поиска ближайшего родителя, у которого свойство name равно value
      /// </summary>
      public DObject FindValueInParents(string name, object value)
      {
         for (DObject obj = Parent; obj != null; obj = obj.Parent)
         {
            if (object.Equals(Convert.ToString(obj.GetValue(name)), Convert.ToString(value)))
               return obj;
         }
         return null;
      }
      /// <summary>
      /// Есть ли у объекта свойство с заданным именем
      /// </summary>
      public bool HasValue(string name)
      {
         return properties.ContainsKey(name);
      }
      /// <summary>
      /// Наименование объекта для вывода
      /// </summary>
      public string GetCaption()
      {
         return Convert.ToString(GetValue("Name"));
      }
      /// <summary>
      /// Метки объекта на время работы; не сохраняются
      /// </summary>
      public void SetTag(string name, object value)
      {
         tags[name] = value;
      }
      public object GetTag(string name)
      {
         object value;
         tags.TryGetValue(name, out value);
         return value;
      }
      public bool HasTag(string name)
      {
         return tags.ContainsKey(name);
      }
      /// <summary>
      /// Метод сохранения объекта в строку XML
      /// </summary>
      public string SaveToString()
      {
         return Encoding.UTF8.GetString(SaveBuffer());
      }
      /// <summary>
      /// Метод загрузки объекта из строки XML
      /// </summary>
      public static DObject LoadFromString(string text)
      {
         return Load(Encoding.UTF8.GetBytes(text));
      }

      /// <summary>
      /// A property's type is stored by its full name: one outside the core library is looked up
      /// in the loaded assemblies.
      /// </summary>
      static Type FindType(string name)
      {
         return Type.GetType(name) ?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(a => a != null);
      }

      /// <summary>
      /// Метод установки значения свойства объкта с заданным именем
      /// </summary>
      public void SetValue(string name, object value)
      {
         properties[name] = value;
      }
      /// <summary>
      /// Метод получения значения свойства объкта с заданным именем
      /// </summary>
      public object GetValue(string name)
      {
         if (properties.ContainsKey(name))
         {
            return properties[name];
         }
      
         return null;
      }

      /// <summary>
      /// The value of the property with the given name; an absent one reads as null.
      /// </summary>
      public object this[string name]
      {
         get { return GetValue(name); }
         set { SetValue(name, value); }
      }

      /// <summary>
      /// Ссылка на родительский объект
      /// </summary>
      public DObject Parent
      {
         set
         {
            parent = value;

         }
         get
         {
            return parent;
         }

      }
      /// <summary>
      /// Ссылка на корневой родительский объект
      /// </summary>
      public DObject TopParent
      {
         get
         {
            DObject ret = this;
            while (ret.Parent != null)
            {
               ret = ret.Parent;
            }

            return ret;
         }
      }
      /// <summary>
      /// Уровень вложенности
      /// </summary>
      public int Level
      {
         get
         {
            int ret = 0;
            DObject parent2 = Parent;
            while (parent2 != null)
            {
               parent2 = parent2.Parent;
               ret++;
            }

            return ret;
         }
      }

      public Dictionary<string, object> Properties
      {
         get
         {
            return properties;
         }
         set
         {
            properties = value;
         }
      }

      #region IXmlSerializable Members

      public System.Xml.Schema.XmlSchema GetSchema()
      {
         return null;
      }

      public void ReadXml(System.Xml.XmlReader reader)
      {
         if (reader.IsEmptyElement)
            return;

         string Name = reader.LocalName;
         reader.ReadStartElement();
         bool WasEmpty;
         if (reader.NodeType == System.Xml.XmlNodeType.EndElement)
            return;
         if (reader.NodeType == System.Xml.XmlNodeType.Whitespace)
            reader.Read();
         while (reader.Name != string.Empty && reader.NodeType != System.Xml.XmlNodeType.EndElement)
         {
            WasEmpty = reader.IsEmptyElement;
            if (reader.Name == "DChildObject")
            {
               DObject child = new DObject();
               child.Parent = this;

               child.ReadXml(reader);
               Childs.Add(child);
            }
            else
                if (!WasEmpty)
            {
               Type t = FindType(reader.NamespaceURI);
               string key = reader.Name;
               string v = reader.ReadElementString();
               Object obj = System.ComponentModel.TypeDescriptor.GetConverter(t).ConvertFromInvariantString(v);
               SetValue(key, obj);

            }
            if (reader.NodeType == System.Xml.XmlNodeType.Whitespace)
               reader.Read();
            if (WasEmpty)
            {
               reader.ReadStartElement();
               if (reader.NodeType == System.Xml.XmlNodeType.Whitespace)
                  reader.Read();
            }
         }
         if (reader.NodeType == System.Xml.XmlNodeType.EndElement && reader.LocalName == Name)
            reader.ReadEndElement();

      }

      public void WriteXml(System.Xml.XmlWriter writer)
      {
         try
         {
            foreach (KeyValuePair<string, object> pair in Properties)
            {
               if (pair.Value != null)
               {
                  Object obj = pair.Value;

                  TypeConverter cnv = TypeDescriptor.GetConverter(obj.GetType());
                  string val = cnv.ConvertToInvariantString(obj);
                  if (obj is string)
                  {
                     var r = Regex.Replace(val, @"[\x00-\x08\x0B\x0C\x0E-\x1F\x7F-\x84\x86-\x9F\uFDD0-\uFDDF]|[\uD83F\uD87F\uD8BF\uD8FF\uD93F\uD97F\uD9BF\uD9FF\uDA3F\uDA7F\uDABF\uDAFF\uDB3F\uDB7F\uDBBF\uDBFF][\uDFFE\uDFFF]", "");
                     val = r;

                  }
                  if (cnv != null)
                     writer.WriteElementString(pair.Key, obj.GetType().FullName, val);

               }
               else
                  writer.WriteElementString(pair.Key, "NULL", "");

            }
            for (int i = 0; i < Childs.Count; i++)
            {
               DObject obj = Childs[i];
               writer.WriteStartElement("DChildObject", "0");

               obj.WriteXml(writer);
               writer.WriteEndElement();

            }
         }
         catch (Exception)
         {
            throw;
         }
      }

      #endregion
      #region ISerializable Members

      public void GetObjectData(SerializationInfo info, StreamingContext context)
      {
         info.AddValue("Properties.Count", Properties.Count);
         int i = 0;
         foreach (KeyValuePair<string, object> pair in Properties)
         {
            if (pair.Value != null)
            {
               info.AddValue("Properties.Type" + i, pair.Value.GetType().FullName);
               info.AddValue("Properties.Key" + i, pair.Key);
               info.AddValue("Properties.Value" + i, pair.Value);
            }
            else
               info.AddValue("Properties.Type" + i, "null");
            i++;
         }
         info.AddValue("Childs.Count", Childs.Count);
         i = 0;
         for (; i < Childs.Count; i++)
         {
            DObject obj = Childs[i];
            info.AddValue("Child" + i, obj);
         }

      }
      private DObject(SerializationInfo info, StreamingContext context)
      {
         int count = info.GetInt32("Properties.Count");
         for (int i = 0; i < count; i++)
         {
            string type = info.GetString("Properties.Type" + i);
            if (type != "null")
            {
               Type t = FindType(type);
               string key = info.GetString("Properties.Key" + i);
               object value = info.GetValue("Properties.Value" + i, t);
               Properties[key] = value;
            }
         }
         int count2 = info.GetInt32("Childs.Count");
         for (int j = 0; j < count2; j++)
         {
            DObject obj = info.GetValue("Child" + j, typeof(DObject)) as DObject;
            Childs.Add(obj);
         }



      }


      #endregion

      #region DynamicObject Members

      /// <summary>
      /// Dynamic members read and write the properties; an absent one reads as null.
      /// </summary>
      public override bool TryGetMember(GetMemberBinder binder, out object result)
      {
         result = GetValue(binder.Name);
         return true;
      }

      public override bool TrySetMember(SetMemberBinder binder, object value)
      {
         SetValue(binder.Name, value);
         return true;
      }

      public override IEnumerable<string> GetDynamicMemberNames()
      {
         return properties.Keys;
      }

      #endregion

      #region IDObject Members

      public int GetCount()
      {

         return Childs.Count;
      }

      #endregion

   }
}
