/*
 * Resolves form names to compiled control types and builds user-control instances from them,
 * keeping the results in shared caches. A name is first mapped through the script override lookup.
 * It is then looked up in the registered system types and in the lock-guarded compiled-type cache.
 * Only on a miss is the form record fetched from the database and compiled into a type.
 * GetFormByName instantiates that type and, if creation fails, retries once with updateExisted
 * set, which bypasses the compiled cache. The cached form names are saved per user next to the
 * script manager's used scripts, and a background task reads them back and re-resolves them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Calculation.Database;
using Calculation.Service;
using Calculation.Service;
using System.Windows.Forms;
using System.Threading;
using Calculation.Forms;
using Calculation.Database;
using Service;
using Calculation.Database;
using Calculation.Database.Service;
using Calculation.Controls.FormsDesigner.Controls;

namespace Calculation.Controls
{
    /// <summary>
    /// One shared instance is reached through Instance; the IFormManager interface is served by
    /// delegating to GetFormByName.
    /// </summary>
    public class FormManager : global::Interfaces.IFormManager
    {
        static FormManager instance;

        /// <summary>
        /// Created on first access and reused afterwards, so every caller shares the same caches
        /// and connector.
        /// </summary>
        public static FormManager Instance
        {
            get
            {
                if (instance == null) instance = new FormManager();
                return instance;
            }
        }

        /// <summary>
        /// Stores two ';'-joined lists as user properties: script names from the script manager
        /// under UsedScripts, and the keys of the compiled-form cache under UsedForms. For example,
        /// the names A and B become "A;B". Nothing is stored while User.CurrentUser is null.
        /// </summary>
        public void SaveUsedScripts()
        {
            if (User.CurrentUser == null) return;

            List<string> lstscripts = ScriptManager.Instance.GetUsedScripts();
            string val = string.Join(";", lstscripts);
            User.CurrentUser.SetProperty("UsedScripts", val);

            List<string> lstforms = GetUsedScripts();
            val = string.Join(";", lstforms);
            User.CurrentUser.SetProperty("UsedForms", val);
        }

        public void LoadUsedScripts()
        {
            // Reloading is handed to Task.StartHidedTask with LoadUsedScriptsTask as its callback;
            // in simple mode it is skipped entirely.
            if (!ApplicationOptions.SimpleMode) Calculation.Forms.Task.StartHidedTask(LoadUsedScriptsTask, null, null);
        }

        /// <summary>
        /// Restores remembered scripts first and then forms; returns null because the task callback
        /// has to return an object.
        /// </summary>
        object LoadUsedScriptsTask(object param)
        {
            Load1();
            Load2();

            API.PrintOutputDebug("LoadUsedScriptsTask end");
            
            return null;
        }

        /// <summary>
        /// Looks each saved script name up through the script manager without keeping the result. A
        /// name that throws is logged so the remaining names still load. An empty stored value
        /// splits into a single empty name, which goes through the same lookup.
        /// </summary>
        void Load1()
        {
            string scriptIDs = User.CurrentUser.GetProperty("UsedScripts");
            if (scriptIDs != null)
            {
                List<string> list = new List<string>(scriptIDs.Split(';'));
                foreach (string item in list)
                {
                    try
                    {
                        var script = ScriptManager.Instance.GetScriptByName(item);
                    }
                    catch (Exception ex)
                    {
                        LogManager.Add(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Resolves each saved form name to a type and builds a control for it with invoke set, so
        /// when this runs off the main form's thread construction is marshalled onto it. Failures
        /// are logged per name and the loop continues.
        /// </summary>
        void Load2()
        {
            string formIDs = User.CurrentUser.GetProperty("UsedForms");
            if (formIDs != null)
            {
                List<string> list = new List<string>(formIDs.Split(';'));
                foreach (string item in list)
                {
                    try
                    {
                        var t = GetFormTypeByName(item);
                        if (t != null) CreateControl(item, t, true);
                    }
                    catch (Exception ex)
                    {
                        LogManager.Add(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Copies the keys under the cache lock, so the caller gets a snapshot it can iterate while
        /// other threads add entries or clear the cache.
        /// </summary>
        public List<string> GetUsedScripts()
        {
            List<string> lst = new List<string>();
            lock (dictNamesLock)
            {
                foreach (string item in dictNames.Keys)
                {
                    if (!lst.Contains(item))
                    {
                        lst.Add(item);
                    }
                }
            }
            return lst;
        }

        /// <summary>
        /// Compiled form types keyed by the resolved form name, filled by both lookup methods and
        /// cleared by ResetForms; this class touches it only under dictNamesLock. An entry can hold
        /// null when compilation produced no type, and such an entry makes the next lookup query
        /// the database again.
        /// </summary>
        internal Dictionary<string, Type> dictNames = new Dictionary<string, Type>();
        internal readonly object dictNamesLock = new object();

        /// <summary>
        /// Used by the failure paths to see whether another thread cached the type while this
        /// thread's compile attempt was failing.
        /// </summary>
        private bool TryGetCachedType(string name, out Type t)
        {
            lock (dictNamesLock) return dictNames.TryGetValue(name, out t);
        }
        /// <summary>
        /// Types registered through AddForm. They are checked first, but a compiled entry under the
        /// same name overrides them. ResetForms leaves them in place.
        /// </summary>
        internal Dictionary<string, Type> dictSysNames = new Dictionary<string, Type>();
        /// <summary>
        /// Prebuilt controls from CreateDictControl; CreateControl hands out each one once, removes
        /// it, and reads this only on the main form's thread.
        /// </summary>
        internal Dictionary<string, Controls.FormsDesigner.Controls.FormUserControl> dictControls = new Dictionary<string, Controls.FormsDesigner.Controls.FormUserControl>();


        public global::Interfaces.IScript MainFormScript
        {
            get
            {
                return ScriptManager.Instance.GetScriptByName("MainFormScript");
            }
        }

        IDatabaseConnector connector = null;
        /// <summary>
        /// Falls back to DatabaseHelper.Connector while no connector is set, and assigning null
        /// restores that fallback. Each new control receives the value read at its creation.
        /// </summary>
        public IDatabaseConnector Connector
        {
            get
            {
                if (connector == null) return DatabaseHelper.Connector;
                return connector;
            }
            set
            {
                connector = value;
            }
        }

        /// <summary>
        /// Clears form caches here and in the dialog and script managers, plus custom actions,
        /// calculation scripts and the report manager obtained from ServiceProvider.
        /// </summary>
        public void ResetAll()
        {
            Instance.ResetForms();
            DialogManager.Instance.ResetForms();
            CustomActionsManager.Clear();
            ScriptManager.Instance.ResetForms();

            CalculateHelper.Instance.ClearScripts();
            IReportManager reporter = ServiceProvider.GetService(typeof(IReportManager)) as IReportManager;
            reporter.ClearAll();
        }
        /// <summary>
        /// Clears only the compiled-type cache; registered system types and prebuilt controls
        /// remain.
        /// </summary>
        public void ResetForms()
        {
            lock (dictNamesLock) dictNames.Clear();
        }
        public void AddForm(string name, Type type)
        {
            dictSysNames[name] = type;
        }

        /// <summary>
        /// With findOverride the name is first replaced by its override name. The record is then
        /// found by its FormName property within the active part, or within the empty part when
        /// none is active.
        /// </summary>
        public DataForm GetDataFormByName(string name, bool findOverride = true)
        {
            if (findOverride) name = Calculation.Database.Service.ScriptManager.GetScriptOverrideName(name);
            return QueryCommands.GetObjectByCustomProperty("FormName", name, PropertyType.String, Part.ActivePart != null ? Part.ActivePart.Id : SystemConsts.EmptyPart, null) as DataForm;
        }

        /// <summary>
        /// Returns the type without instantiating it. The result is null for a null name, or when
        /// nothing is cached and no form record exists.
        /// </summary>
        public Type GetFormTypeByName(string name)
        {
            Type t = null;
            if (name != null)
            {
                // Проверяем, есть ли скрипт для переопределения, и получаем его имя
                name = Calculation.Database.Service.ScriptManager.GetScriptOverrideName(name);
                // A name present in both the registered types and the compiled cache resolves to
                // the cached type, because the second check overwrites t.
                if (dictSysNames.ContainsKey(name)) t = dictSysNames[name];
                lock (dictNamesLock) { if (dictNames.ContainsKey(name)) t = dictNames[name]; }
                if (t == null)
                {
                    try
                    {
                        var dataform = QueryCommands.GetObjectByCustomProperty("FormName", name, PropertyType.String, Part.ActivePart != null ? Part.ActivePart.Id : SystemConsts.EmptyPart, null) as DataForm;
                        if (dataform != null)
                        {
                            string pathType;
                            // If compiling with the flag false yields no type, compilation is
                            // repeated with it true; whatever comes back, null included, is
                            // cached.
                            t = dataform.CreateFormType(out pathType, false);
                            if (t == null) t = dataform.CreateFormType(out pathType, true);
                            lock (dictNamesLock) dictNames[name] = t;
                        }
                    }
                    catch
                    {
                        // After a failure the thread waits 100 ms and returns a type that another
                        // thread has cached meanwhile. Otherwise throw; rethrows the original
                        // exception with its stack.
                        Thread.Sleep(100);
                        if (!(TryGetCachedType(name, out t)))
                        {
                            throw;
                        }
                        else
                        {
                            return t;
                        }
                    }
                }

                return t;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Typed delegate so Control.Invoke can return the control that was built on the main
        /// form's thread.
        /// </summary>
        private delegate FormUserControl ReturnValueDelegate();
        
        /// <summary>
        /// On the main form's thread, a prebuilt control for the name is taken if one exists.
        /// Otherwise a new instance of t is created with its name, connector and a normal cursor
        /// set. With invoke true and a call from another thread, the whole method reruns on the
        /// main form's thread through a blocking Invoke. With invoke false, the instance is built
        /// on the calling thread.
        /// </summary>
        Controls.FormsDesigner.Controls.FormUserControl CreateControl(string name, Type t, bool invoke)
        {
            Controls.FormsDesigner.Controls.FormUserControl control = null;
            if (!ServiceManager.Instance.MainForm.InvokeRequired && dictControls.ContainsKey(name))
            {
                control = dictControls[name];
                dictControls.Remove(name);
            }
            else
            {
                if (ServiceManager.Instance.MainForm.InvokeRequired & invoke)
                {
                    var uc = ServiceManager.Instance.MainForm.Invoke(new ReturnValueDelegate(() => { return CreateControl(name, t, invoke); }));
                    return uc as Controls.FormsDesigner.Controls.FormUserControl;
                }
                else
                {
                    FormUserControl uc = Activator.CreateInstance(t) as FormUserControl;
                    uc.DataFormName = name;
                    uc.UseWaitCursor = false;
                    uc.Connector = this.Connector;
                    control = uc;
                }
            }
            return control;
        }

        /// <summary>
        /// Off the main form's thread this queues itself with BeginInvoke and returns at once, so
        /// the control may not be in dictControls yet when the call returns.
        /// </summary>
        void CreateDictControl(string name, Type t)
        {
            if (ServiceManager.Instance.MainForm.InvokeRequired)
            {
                ServiceManager.Instance.MainForm.BeginInvoke(new MethodInvoker(() => { CreateDictControl(name, t); } ));
            }
            else
            {
                FormUserControl uc = Activator.CreateInstance(t) as FormUserControl;
                uc.DataFormName = name;
                uc.UseWaitCursor = false;
                uc.Connector = this.Connector;
                dictControls[name] = uc;
            }
        }

        public FormUserControl GetFormByName(string name)
        {
            return GetFormByName(name, false);
        }

        /// <summary>
        /// updateExisted true skips the compiled cache but not the registered types, and passes
        /// true to CreateFormType.
        /// </summary>
        public FormUserControl GetFormByName(string name, bool updateExisted)
        {
            Type t = null;
            if (name != null)
            {
                // Проверяем, есть ли скрипт для переопределения, и получаем его имя
                name = Calculation.Database.Service.ScriptManager.GetScriptOverrideName(name);
                if (dictSysNames.ContainsKey(name)) t = dictSysNames[name];
                lock (dictNamesLock) { if (dictNames.ContainsKey(name) && !updateExisted) t = dictNames[name]; }
                if (t == null)
                {
                    try
                    {
                        var dataform = QueryCommands.GetObjectByCustomProperty("FormName", name, PropertyType.String, Part.ActivePart != null ? Part.ActivePart.Id : SystemConsts.EmptyPart, null) as DataForm;
                        if (dataform != null)
                        {
                            string pathType;
                            t = dataform.CreateFormType(out pathType, updateExisted);
                            lock (dictNamesLock) dictNames[name] = t;
                        }
                    }
                    catch
                    {
                        // Polls ten times at 100 ms, about one second in all, for another thread
                        // to cache the type; if none appears, the original exception is rethrown.
                        for (int zz = 0; zz < 10; zz++)
                        {
                            Thread.Sleep(100);
                            if (TryGetCachedType(name, out t))
                            {
                                break;
                            }
                        }
                        if (!(TryGetCachedType(name, out t)))
                        {
                            throw;
                        }
                    }
                }
                
                if (t != null)
                {
                    FormUserControl control = null;

                    try
                    {
                        // invoke is false, so the control is built on whichever thread called this
                        // method.
                        control = CreateControl(name, t, false);
                    }
                    catch (Exception ex)
                    {
                        LogManager.Add("Была попытка загрузки по пути " + t.Assembly.Location, false);
                        // The first failure logs and retries once with updateExisted true. Because
                        // that call throws instead of retrying, recursion stops at one level. The
                        // second failure is wrapped in a message naming the temporary folder.
                        if (!updateExisted)
                        {
                            LogManager.Add(ex);
                            LogManager.Add("Вторая попытка создать экземпляр формы " + name, true);
                            var ret = GetFormByName(name, true);
                            LogManager.Add("Форма создана " + name, true);
                            return ret;
                        }
                        else
                        {
                            throw new Exception("Ошибка создания формы, очистите папку " + ApplicationOptions.TempPath, ex);
                        }
                    }
                    return control;
                }
            }
            return null;
        }

        /// <summary>
        /// Forms that cannot be modified are left alone. A form with a body is opened in the
        /// designer and saved when it has no design script body yet, or always in debug mode. The
        /// designer window is disposed afterwards.
        /// </summary>
        public static void CheckCompiled(DataForm form)
        {
            if (!form.CanModify()) return;
            
            if (form.Body != null && form.Body.Length != 0
                && (form.DesignScriptBody == null || form.DesignScriptBody.Length == 0 || Options.Instance.ViewOptions.DebugMode))
            {
                using (var dff = new SampleDesignerApplication.DesignerMainForm(ServiceManager.Instance.MainForm))
                {
                    dff.LoadFormDesigner(form, false, false);
                    dff.SaveForm();
                }
            }
        }


        #region Interfaces.IFormManager Members

        /// <summary>
        /// Same as GetFormByName(name), so the compiled cache is used and no rebuild is forced.
        /// </summary>
        global::Interfaces.IFormControl global::Interfaces.IFormManager.GetFormByName(string name)
        {
            return GetFormByName(name);            
        }

        #endregion

    }
}
