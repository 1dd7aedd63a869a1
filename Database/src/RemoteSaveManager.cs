/*
 * Holds two shared, lazily created helpers. RemoteSaveManager writes objects to streams as XML and
 * reads them back with XmlSerializer. It caches one serializer per type and locks on itself, so
 * Save and Load never touch the cache at the same time. CalculateHelper drives recalculation. It
 * builds a map from chapter type to script instances created from the formula-forms chapter, runs
 * their Calculate method for a row, and passes a wrap-around pass number to each
 * ICalculatable.Recalculate.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using Service;

namespace Calculation.Database
{
    public class RemoteSaveManager
    {
        private static RemoteSaveManager instance;

        public static RemoteSaveManager Instance   //свойство доступа
        {
            get
            {
                if (instance == null)    //если объект еще не создан
                    instance = new RemoteSaveManager();  //создать новый объект
                return instance;     //вернуть ссылку на объект
            }
        }

        Dictionary<Type, XmlSerializer> serializers = new Dictionary<Type, XmlSerializer>();

        /// <summary>
        /// obj must not be null, because its runtime type selects the serializer, so Load must
        /// later be given that same type. The method returns true whenever no exception occurs. A
        /// SerializationException is written to the console and then rethrown.
        /// </summary>
        public bool Save(Stream stream, object obj)
        {
            lock (this)
            {
                XmlSerializer ser = null;
                Type t = obj.GetType();
                if (serializers.ContainsKey(t))
                    ser = serializers[t];
                else
                {
                    ser = new XmlSerializer(t);
                    serializers[t] = ser;
                }

                try
                {
                    ser.Serialize(stream, obj);
                }
                catch (System.Runtime.Serialization.SerializationException ex)
                {
                    Console.WriteLine("Failed to serialize. Reason: " + ex.Message);
                    throw;
                }
                finally { }


                return true;
            }
        }


        /// <summary>
        /// Shares the serializer cache with Save. The caller must cast the result, and it gets back
        /// whatever type the stream's XML describes for the given type.
        /// </summary>
        public object Load(Stream stream, Type type)
        {
            lock (this)
            {
                XmlSerializer ser = null;
                Type t = type;
                if (serializers.ContainsKey(t))
                    ser = serializers[t];
                else
                {
                    ser = new XmlSerializer(type);
                    serializers[t] = ser;
                }

                object res = null;
                try
                {
                    res = ser.Deserialize(stream);
                }
                catch (System.Runtime.Serialization.SerializationException ex)
                {
                    Console.WriteLine("Failed to serialize. Reason: " + ex.Message);
                    throw;
                }
                finally { }
                return res;
            }
        }
    }

    public class CalculateHelper
    {
        private static CalculateHelper instance;   //свойство доступа
        /// <summary>
        /// Set to true only while RecalculateScripts is running, and reset even when a script
        /// throws.
        /// </summary>
        internal bool CalculateScriptExecute = false;
        /// <summary>
        /// Null means not built yet. ClearScripts sets it back to null, so the next GetScripts call
        /// rebuilds every script.
        /// </summary>
        private Dictionary<string, List<global::Interfaces.IScript>> scripts = null;
        /// <summary>
        /// A pass number that cycles from 0 to 250; both Recalculate overloads advance it.
        /// </summary>
        private int id = 0;
        private DBObject activeObject=null;
        public CalculateHelper()
        {
        }
        public void ClearScripts()
        {
            scripts = null;
        }

        /// <summary>
        /// Runs Calculate on each script registered for the row's chapter type that exposes it
        /// through IScript2. Scripts without that method are skipped, and return values are
        /// ignored.
        /// </summary>
        internal void RecalculateScripts(Row r)
        {
            CalculateScriptExecute = true;
            try
            {
                List<global::Interfaces.IScript> scrs = GetScripts(r.ChapterElement);
                foreach (global::Interfaces.IScript s in scrs)
                {
                    global::Interfaces.IScript2 s2 = s as global::Interfaces.IScript2;
                    if (s2 != null && s2.HasMethod("Calculate"))
                    {
                        var result = s2.ExecuteMethod("Calculate", r);
                    }
                }
            }
            finally
            {
                CalculateScriptExecute = false;
            }
        }

        /// <summary>
        /// Builds the cache only when none exists and Part.ActivePart is set; otherwise an uncached
        /// call returns an empty list. The cache is filled from the first caller's part and
        /// connector and keyed by FormulaForm.ChapterType. Later calls reuse it whatever part ce
        /// belongs to. The returned list is the cached one.
        /// </summary>
        public List<global::Interfaces.IScript> GetScripts(ChapterElement ce)
        {

            if (scripts == null &&Part.ActivePart!=null)
            {
                //загрузка формул
                scripts = new Dictionary<string, List<global::Interfaces.IScript>>();
                BaseChapter ch = ce.Part.FindChapter(global::Service.GuidHelper.CalcFormulaForms);
                if (ch != null)
                {
                    ObjectBaseList cs = ch.GetRows();
                    // Each row of that chapter is cast to FormulaForm, so any other row type
                    // throws InvalidCastException.
                    foreach (FormulaForm cf in cs)
                    {
                        global::Interfaces.IScript scr = null;
                        Type type = null;
                        if (cf != null)
                        {
                            string name;
                            // The type is first built with false. The catch below rebuilds it with
                            // true only if creating an instance failed.
                            type = cf.CreateFormType(out name,false);
                        }
                        if (type != null)
                        {
                            try
                            {
                                // If the retry's CreateInstance also throws, the exception leaves
                                // GetScripts and the cache stays partly filled.
                                scr = Activator.CreateInstance(type) as global::Interfaces.IScript;
                            }
                            catch (Exception ex)
                            {
                                Calculation.Service.LogManager.Add(ex);
                                Calculation.Service.LogManager.Add("Вторая попытка создать экземпляр скрипта расчета " + cf.Name, true);
                                string name;
                                type = cf.CreateFormType(out name, true);
                                if (type != null)
                                {
                                    scr = Activator.CreateInstance(type) as global::Interfaces.IScript;
                                }
                                Calculation.Service.LogManager.Add("Скрипт создан " + cf.Name, true);
                            }
                            if (scr != null)
                            {
                                scr.DataFormName = cf.Name;
                                (scr as Calculation.Database.Interfaces.IDatabaseScript).Connector = ce.Connector;
                                if (!scripts.ContainsKey(cf.ChapterType))
                                {
                                    scripts[cf.ChapterType] = new List<global::Interfaces.IScript>();
                                }
                                scripts[cf.ChapterType].Add(scr);
                            }
                        }
                    }
                }
            }

            if (scripts != null && scripts.ContainsKey(ce.Type))
                return scripts[ce.Type];
            else
                return new List<global::Interfaces.IScript>();

        }


        public static CalculateHelper Instance   //свойство доступа
        {
            get
            {
                if (instance == null)    //если объект еще не создан
                    instance = new CalculateHelper();  //создать новый объект
                return instance;     //вернуть ссылку на объект
            }
        }

        public int Id { get{return id; }set { id = value; } }

        /// <summary>
        /// Example of the pass number: from 249 it becomes 250 and is kept; from 250 it becomes 251
        /// and is reset to 0. A Row gets its chapter's BeforeCalculate and AfterCalculate script
        /// methods around the recalculation, and ActiveObject reports activeObj meanwhile.
        /// </summary>
        public void Recalculate(DBObject activeObj,Calculation.Interfaces.ICalculatable obj)
        {
            if (obj == null)
                return;
            Id++;
            if (Id > 250)
                Id = 0;
            activeObject = activeObj;
            if (obj is Row)
            {
                (obj as Row).ChapterElement.ExecuteScriptMethod( (obj as Row).ChapterElement.BeforeCalculate, obj,activeObj);
            }
            obj.Recalculate(Id);
            if (obj is Row)
            {
                (obj as Row).ChapterElement.ExecuteScriptMethod((obj as Row).ChapterElement.AfterCalculate, obj, activeObj);
            }
            activeObject = null;
        }

        /// <summary>
        /// When no single-object Recalculate is in progress, this falls back to
        /// DataSchema.Instance.ActivePart.
        /// </summary>
        public DBObject ActiveObject{get{if (activeObject != null) return activeObject; return DataSchema.Instance.ActivePart;}}

        /// <summary>
        /// Every object in the list gets the same pass number. Objects that are not ICalculatable
        /// are skipped. No Before or After scripts run, and ActiveObject is not set.
        /// </summary>
        public void Recalculate(DBObjectList objects)
        {
            if (objects == null)
                return;
            Id++;
            if (Id > 250)
                Id = 0;
            foreach (DBObject obj in objects)
            {
                if (obj is Calculation.Interfaces.ICalculatable)
                    (obj as Calculation.Interfaces.ICalculatable).Recalculate(Id);
            }
        }
    }
}
