/*
 * Exchanges named data objects with 1C in both directions. Outgoing calls go through
 * ExecuteMethod, either directly or on a BackgroundWorker that hands the result to a callback, and
 * get their reply from a test file, a web service or a COM server object. Incoming calls
 * (CommonObjectMethod, CommonStringMethod, CommonMethod) run a handler registered with AddMethod,
 * or otherwise Import, which runs a chapter script as a TaskForm task. The COM object cached in
 * oExcel is shared: ExecuteMethod creates it and CommonMethod reads and writes exchange objects
 * through it, so CommonMethod needs a prior non-web ExecuteMethod call. Most requests and replies
 * are written both to a fixed file in DataPath, which holds only the latest, and to a time-stamped
 * copy under LogPath.
 */
using Calculation.Database;
using Calculation.Database.Interfaces;
using Calculation.Interfaces;
using Calculation.Service;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Calculation.Forms;
using ProxyServer;
using System.IO;
using Service;

namespace C1.Plugin
{
    public class C1Connector : IERPConnector
    {
        /// <summary>
        /// Handlers registered by AddMethod, keyed by exact method name. The three incoming entry
        /// points run the handler found here and fall back to Import when the name is absent.
        /// </summary>
        private Dictionary<string, MethodDelegate> dict = new Dictionary<string, MethodDelegate>();
        private IC8ProxyServer proxy = null;
        private bool needwait = false;
        private FileSystemWatcher fw;
        /// <summary>
        /// COM server object, created on the first ExecuteMethod call that takes the COM path and
        /// reused afterwards. CommonMethod calls into it without a null check, so it must exist
        /// before 1C calls back.
        /// </summary>
        object oExcel;
        public void AddMethod(string name, MethodDelegate meth)
        {
            // Indexer assignment replaces any handler already registered under the same name
            // instead of throwing on a duplicate.
            dict[name] = meth;
        }

        /// <summary>
        /// Returns at once. The synchronous overload runs on a new BackgroundWorker with wait true
        /// and visible false, and meth receives its result on completion; exceptions are shown as
        /// errors instead.
        /// </summary>
        public void ExecuteMethod(string name, DObject obj, MethodExecutedDelegate meth)
        {
            // A null callback becomes a no-op, so the completion handler can invoke it without
            // checking.
            if (meth == null) meth = new MethodExecutedDelegate(EmptyMeth);
            BackgroundWorker bw = new BackgroundWorker();
            bw.DoWork += new DoWorkEventHandler(bw_DoWork);
            bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bw_RunWorkerCompleted);
            // Arguments travel as an object array that bw_DoWork unpacks by position 0, 1 and 2,
            // so the order here must match.
            bw.RunWorkerAsync(new object[] { name, obj, meth });
        }

        private void EmptyMeth(DObject obj) { }

        private void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            (sender as BackgroundWorker).RunWorkerCompleted -= new RunWorkerCompletedEventHandler(bw_RunWorkerCompleted);
            (sender as BackgroundWorker).DoWork -= new DoWorkEventHandler(bw_DoWork);

            // Errors in the worker are shown to the user; the callback runs only on success.
            if (e.Error == null)
            {
                // e.Result is the two-element array built in bw_DoWork: index 0 holds the reply
                // object and index 1 holds the callback.
                DObject obj = (DObject)(e.Result as Array).GetValue(0);
                // The synchronous overload returns null when the COM server cannot be created, so
                // the callback gets an empty object instead.
                if (obj == null) obj = new DObject();
                API.PrintOutput("ERP"+obj.Childs.Count.ToString());
                MethodExecutedDelegate meth = (MethodExecutedDelegate)(e.Result as Array).GetValue(1);
                meth(obj);
            }
            else
                API.PrintError(e.Error.GetErrorText(false), "Обмен с 1С", null);
        }

        private List<Process> GetAll1C()
        {
            // Snapshot of running processes named 1cv8. ExecuteMethod compares two snapshots by
            // process Id to find the 1C processes started by its own launch.
            Process[] ps = Process.GetProcessesByName("1cv8");
            return new List<Process>(ps);
        }

        private void bw_DoWork(object sender, DoWorkEventArgs e)
        {
            string name = (string)(e.Argument as Array).GetValue(0);
            DObject obj = (DObject)(e.Argument as Array).GetValue(1);
            MethodExecutedDelegate meth = (MethodExecutedDelegate)(e.Argument as Array).GetValue(2);

            // BackgroundWorker runs on a thread-pool thread, which is a background thread, so in
            // test mode the overload reads test.dobj instead of opening dialogs.
            DObject res = ExecuteMethod(name, obj, true, false);

            // Packaged as [reply, callback] for bw_RunWorkerCompleted.
            e.Result = new object[] { res, meth };
        }

        public string LogPath
        {
            get
            {
                // The folder is created on first access, so callers can write into it straight
                // away. The returned path ends with a backslash, and file names are appended
                // directly.
                string Path = Service.ApplicationOptions.DataPath + @"\1CLog\";
                if (!Directory.Exists(Path)) Directory.CreateDirectory(Path);
                return Path;
            }
        }

        /// <summary>
        /// Masks every occurrence of the password. Example: text Srvr="S";Pwd="p1"; with password
        /// p1 gives Srvr="S";Pwd="***";. An empty text or an empty password returns the text
        /// unchanged.
        /// </summary>
        private static string HidePassword(string text, string password)
        {
            if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(password)) return text;
            return text.Replace(password, "***");
        }

        /// <summary>
        /// Performs one outgoing exchange and returns the reply. The source is a file in test mode,
        /// otherwise the web service or the COM server, chosen per method or by the global
        /// ConnectType. When a 1C session is started here, visible shows it and keeps it from being
        /// closed.
        /// </summary>
        public DObject ExecuteMethod(string name, DObject obj, bool wait, bool visible = false)
        {
            // Connect and Disconnect only manage the COM session and carry no payload. They skip
            // snapshots and test mode, and they take the COM path even when ConnectType is None or
            // Web.
            bool isConnection = name == "Connect" || name == "Disconnect";
            try
            {
                // Write errors on either snapshot are swallowed, so a failed write never stops the
                // exchange. The log copy is named after the method plus a tick-resolution time
                // stamp, for example to1c.Orders_<stamp>.dobj.
                if (!isConnection)
                {
                    obj.Save(Service.ApplicationOptions.DataPath + @"\to1c.dobj");
                    obj.Save(LogPath + string.Format("to1c.{0}_{1}.dobj", name, Service.IxsafenDateTime.CurrentTime.ToDateTimeStringWithTicks()).ReplaceInvalidPathSymbols());
                }
            }
            catch { }

            if (obj != null) obj.SetValue("MethodName", name);
            // In test mode, on an interactive thread of a non-server process, the user may replace
            // the outgoing object with one loaded from a file. The loaded object keeps whatever
            // MethodName the file holds, because the stamp above went to the original.
            if (C1Plugin.Instance.Options.TestMode && !isConnection && !Service.ApplicationOptions.ServerProcess)
            {
                if (!System.Threading.Thread.CurrentThread.IsBackground)
                {
                    OpenFileDialog form = new OpenFileDialog();
                    form.Title = "Выберите файл для импорта в 1С";
                    form.DefaultExt = "dobj";
                    form.Filter = "Файлы обмена с 1С (*.dobj)|*.dobj";

                    if (form.ShowDialog() == DialogResult.OK)
                    {
                        obj = DObject.Load(form.FileName);
                    }
                }
            }
            // test true means the request really goes to 1C. It turns false when the user answers
            // No or, on a background thread, when test.dobj exists in DataPath; the reply then
            // comes from a file.
            bool test = true;
            if (C1Plugin.Instance.Options.TestMode && !isConnection && !Service.ApplicationOptions.ServerProcess)
            {
                if (!System.Threading.Thread.CurrentThread.IsBackground)
                {
                    if (IxsafenMessage.ShowQuestion("Передать данные в 1С?") == MessageResult.No)
                    {
                        test = false;
                    }
                }
                else
                {
                    API.PrintOutput(Service.ApplicationOptions.DataPath + "test.dobj");
                    if (File.Exists(Service.ApplicationOptions.DataPath + "test.dobj"))
                    {
                        test = false;
                    }
                }
            }

            DObject result = new DObject();
            // Offline reply: on an interactive thread the user picks a file, and cancelling leaves
            // an empty object. On a background thread test.dobj is loaded.
            if (!test)
            {
                if (!System.Threading.Thread.CurrentThread.IsBackground)
                {
                    OpenFileDialog form = new OpenFileDialog();
                    form.Title = "Выберите файл для экспорта из 1С";
                    form.DefaultExt = "dobj";
                    form.Filter = "Файлы обмена с 1С (*.dobj)|*.dobj";

                    if (form.ShowDialog() == DialogResult.OK)
                    {
                        result = DObject.Load(form.FileName);
                    }
                }
                else
                {
                    if (File.Exists(Service.ApplicationOptions.DataPath + "test.dobj"))
                    {
                        try
                        {
                            result = DObject.Load(Service.ApplicationOptions.DataPath + "test.dobj");
                        }
                        catch (Exception e)
                        {
                            // A load failure is rethrown as DObjectFileException with the raw file
                            // text attached for inspection.
                            throw new DObjectFileException(e.Message, File.ReadAllText(Service.ApplicationOptions.DataPath + "test.dobj"));
                        }
                    }
                }
            }
            else
            {
                // A C1MethodConnects entry set to Web or Ole forces that transport for this name;
                // Common keeps the global ConnectType. Example: global Ole with the entry
                // {Name=Orders, Web} sends Orders through the web service.
                C1ConnectType type = C1Plugin.Instance.Options.ConnectType;
                C1MethodConnect cc =
                    C1Plugin.Instance.Options.C1MethodConnects.Find(
                        delegate (C1MethodConnect x) { return x.Name == name; });
                if (cc != null)
                {
                    if (cc.ConnectType == C1MethodConnectType.Web)
                        type = C1ConnectType.Web;
                    if (cc.ConnectType == C1MethodConnectType.Ole)
                        type = C1ConnectType.Ole;
                }
                else
                {
                    // An unknown name is registered as Common, so every method called at least
                    // once appears in the options and can later be switched on its own.
                    C1Plugin.Instance.Options.C1MethodConnects.Add(
                        new C1MethodConnect() { Name = name, ConnectType = C1MethodConnectType.Common });
                    C1Plugin.Instance.Options.Save();
                }
                C1Plugin.Instance.Options.Save();
                // res receives the binary reply from the COM ExecuteCommand path and is parsed
                // after the transport branches. Text replies set result directly.
                byte[] res = null;

                LogManager.Add("ConnectType" + type, false);

                if (type == C1ConnectType.None && !isConnection)
                {
                    throw new NotifyException("Не настроена связь с 1С");
                }
                else if (type == C1ConnectType.Web && !isConnection)
                {
                    // The web transport is refused for the Trial and Trial2 licence statuses; any
                    // other status proceeds.
                    ILicenseService service = Calculation.Database.DatabaseHelper.Connector.GetService<ILicenseService>();
                    var status = service.GetLicenseStatus();

                    if (status == LicenseStatus.Trial)
                    {
                        throw new NotifyException("Не активирована лицензия. Запрещена работа с Вебсервисом 1С в деморежиме");
                    }
                    if (status == LicenseStatus.Trial2)
                    {
                        throw new NotifyException("Лицензия недействительна. Запрещена работа с Вебсервисом 1С в деморежиме");
                    }

                    // The request and the raw reply are both written to disk before parsing, so
                    // the reply text survives even when parsing fails.
                    string text = obj.SaveToString();
                    C1WebConnector connector = new C1WebConnector();
                    System.IO.File.WriteAllText(Service.ApplicationOptions.DataPath + @"to1cweb.dobj", text);

                    System.IO.File.WriteAllText(LogPath + string.Format("to1cweb.{0}_{1}.dobj", name, Service.IxsafenDateTime.CurrentTime.ToDateTimeStringWithTicks()).ReplaceInvalidPathSymbols(), text);
                    API.PrintOutput(name);
                    string restext = connector.SendData(name, text);
                    System.IO.File.WriteAllText(Service.ApplicationOptions.DataPath + @"from1cweb.dobj", restext);

                    System.IO.File.WriteAllText(LogPath + string.Format("from1cweb.{0}_{1}.dobj", name, Service.IxsafenDateTime.CurrentTime.ToDateTimeStringWithTicks()).ReplaceInvalidPathSymbols(), restext);
                    try
                    {
                        // A blank reply is raised as an exception so that it gets the same
                        // DObjectFileException wrapping as a parse error.
                        if (string.IsNullOrWhiteSpace(restext))
                            throw new Exception("Вебсервис вернул пустую строку");
                        result = DObject.LoadFromString(restext);
                    }
                    catch (Exception e)
                    {
                        throw new DObjectFileException(e.Message, restext);
                    }
                }
                else
                {
                    // The COM object is created from its ProgID only while oExcel is null. If the
                    // ProgID is not registered, oExcel stays null, and creation errors are only
                    // logged.
                    if (oExcel == null)
                    {
                        try
                        {
                            string comserver = "Alneza1CCOMServer.Alneza1CServerObject";
                            Type xlAppType = Type.GetTypeFromProgID(comserver);
                            if (xlAppType != null)
                                oExcel = Activator.CreateInstance(xlAppType);
                        }
                        catch (Exception e)
                        {
                            LogManager.Add("ОШИБКА Подключения к Alneza1CCOMServer " + e.Message, false);
                        }
                    }

                    // Without the COM server this returns null instead of throwing. The
                    // asynchronous caller replaces null with an empty object.
                    if (oExcel == null)
                    {
                        LogManager.Add("ОШИБКА AlnezaComServer не обнаружен", false);
                        return null;
                    }

                    // Connect passes this connector to StartAlneza and Disconnect calls
                    // CloseAlneza. Neither sends data, so result stays an empty object.
                    if (name == "Connect")
                    {
                        ((dynamic)oExcel).StartAlneza(this);
                        LogManager.Add("Подключились к AlnezaComServer", true);
                    }
                    else
                    if (name == "Disconnect")
                    {
                        ((dynamic)oExcel).CloseAlneza();
                        API.PrintOutputDebug("Отключились от AlnezaComServer");
                    }
                    else
                    {
                        LogManager.Add("Выполняем метод " + name, true);

                        // If the server reports a live session, a probe with an empty object under
                        // the name Test checks it. Any exception from the probe sets connected to
                        // false, so a new session is started below.
                        bool connected = ((dynamic)oExcel).C1Connected();

                        // These are declared outside the try so that the finally block can close
                        // the form, end a 1C instance started here and kill the processes that
                        // instance spawned.
                        dynamic myForm = null;
                        Type t1C = null;
                        dynamic instance = null;
                        List<Process> all01 = null;

                        bool error = false;
                        try
                        {
                            if (connected)
                            {
                                try
                                {
                                    DObject d = new DObject();
                                    if (C1Plugin.Instance.Options.StringType)
                                    {
                                        var text = d.SaveToString();
                                        var res1 = (string)oExcel.GetType().InvokeMember("ExecuteStringCommand",
                                             System.Reflection.BindingFlags.InvokeMethod, null, oExcel, new object[] { text, "Test" });
                                    }
                                    else
                                        res = (byte[])oExcel.GetType().InvokeMember("ExecuteCommand",
                                         System.Reflection.BindingFlags.InvokeMethod, null, oExcel, new object[] { d.SaveBuffer(), "Test" });
                                }
                                catch (Exception e)
                                {
                                    LogManager.Add("1C отсутствует подключение " + name + Environment.NewLine + e.GetErrorText(true), false);
                                    connected = false;
                                }
                            }

                            ILicenseService service = Calculation.Database.DatabaseHelper.Connector.GetService<ILicenseService>();
                            var status = service.GetLicenseStatus();
                            LogManager.Add("Получили лицензию Alneza " + status.ToString(), true);

                            // Start 1C through COM automation. all01 snapshots the running 1C
                            // processes before launch, so the processes created by this launch can
                            // be found later.
                            if (!connected)
                            {
                                all01 = GetAll1C();

                                if (status == LicenseStatus.Trial)
                                {
                                    throw new NotifyException("Не активирована лицензия. Запрещен скрытый запуск 1С в деморежиме");
                                }
                                if (status == LicenseStatus.Trial2)
                                {
                                    throw new NotifyException("Лицензия недействительна. Запрещен скрытый запуск 1С в деморежиме");
                                }

                                string UserName = C1Plugin.Instance.Options.UserName;
                                string UserPassword = C1Plugin.Instance.Options.UserPassword;
                                string DatabaseName = C1Plugin.Instance.Options.DatabaseName;
                                // Without ServerName the parameter is File='B';Usr='U';pwd='P';.
                                // With server S it becomes Srvr="S";Ref="B"; plus Usr and Pwd only
                                // when non-empty; for example user U with an empty password gives
                                // Srvr="S";Ref="B";Usr="U";.
                                if (!string.IsNullOrWhiteSpace(DatabaseName))
                                {
                                    string ServerName = C1Plugin.Instance.Options.ServerName;

                                    // Version1C supplies the ProgID of the 1C COM connector to
                                    // instantiate; a null type means it is not registered.
                                    t1C = Type.GetTypeFromProgID(C1Plugin.Instance.Options.Version1C);
                                    if (t1C == null)
                                        throw new Exception("1С не обнаружен для типа " + C1Plugin.Instance.Options.Version1C);

                                    instance = Activator.CreateInstance(t1C);
                                    object[] parameters = new object[] { "File='" + DatabaseName + "';Usr='" + UserName + "';pwd='" + UserPassword + "';" };
                                    if (!string.IsNullOrWhiteSpace(ServerName))
                                    {
                                        string connectString = "Srvr=\"" + ServerName + "\";Ref=\"" + DatabaseName + "\";";
                                        if (UserName != "")
                                            connectString = connectString + "Usr=\"" + UserName + "\";";
                                        if (UserPassword != "")
                                            connectString = connectString + "Pwd=\"" + UserPassword + "\";";
                                        parameters = new object[] { connectString };
                                        LogManager.Add("connectString " + HidePassword(connectString, UserPassword), true);
                                    }

                                    try
                                    {
                                        // A failed Connect prints the connection parameters with
                                        // the password masked and rethrows the exception
                                        // unchanged.
                                        object oleApi = t1C.InvokeMember("Connect",
                                             System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.InvokeMethod, null, instance, parameters);
                                    }
                                    catch (Exception e)
                                    {
                                        if (parameters.Length > 0)
                                            API.PrintOutput("Параметры подключения к 1С " + HidePassword(Convert.ToString(parameters[0]), UserPassword));
                                        throw;
                                    }

                                    // First opens the form of a data processor built into the
                                    // database configuration. If any step throws, it falls back to
                                    // loading the external processing file through
                                    // ВнешниеОбработки.
                                    try
                                    {
                                        API.PrintOutput("Получаем встроенную обработку1");
                                        dynamic oDataProcessors = t1C.InvokeMember("Обработки",
                                             System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.GetProperty, null, instance, null);

                                        myForm = oDataProcessors.AlnezaComponent1.ПолучитьФорму();

                                        myForm.Открыть();
                                        API.PrintOutput("Используем встроенную обработку1");
                                    }
                                    catch (Exception e)
                                    {
                                        API.PrintOutput(e);
                                        API.PrintOutput("Получаем внешнюю обработку");
                                        dynamic oDataProcessors = t1C.InvokeMember("ВнешниеОбработки",
                                             System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.GetProperty, null, instance, null);

                                        string name2 = @"AlnezaComponent1.epf";
                                        string path = @"Y:\Calculation2\Dll\1C\" + name2;
                                        // Search order is the fixed folder, then PluginsPath, then
                                        // DataPath. The first file found wins, and absence from
                                        // all three throws.
                                        if (!File.Exists(path))
                                        {
                                            if (File.Exists(ApplicationOptions.PluginsPath + name2))
                                            {
                                                path = ApplicationOptions.PluginsPath + name2;
                                            }
                                            else if (File.Exists(ApplicationOptions.DataPath + name2))
                                            {
                                                path = ApplicationOptions.DataPath + name2;
                                            }
                                            else throw new Exception("Не найдена обработка на диске");
                                        }
                                        myForm = oDataProcessors.ПолучитьФорму(path);

                                        myForm.Открыть();

                                        API.PrintOutput("Используем внешнюю обработку");
                                    }
                                    if (visible)
                                    {
                                        t1C.InvokeMember("Visible",
                                            System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.SetProperty, null, instance, new object[] { true });
                                    }
                                }
                                else throw new Exception("Не задан путь к БД 1С");

                                // Only logs the 1C processes whose Id is missing from the
                                // pre-launch snapshot. Errors while reading a process are ignored
                                // here.
                                var all02 = GetAll1C();
                                foreach (Process process in all02)
                                {
                                    try
                                    {
                                        if (all01.Find(delegate (Process x) { return x.Id == process.Id; }) == null)
                                        {
                                            LogManager.Add("Новый процесс 1С " + process.Id, true);
                                        }
                                    }
                                    catch
                                    {

                                    }
                                }

                            }
                            // A Trial or Trial2 status gets here only when an existing session was
                            // used, because the launch branch throws for both. The call then goes
                            // ahead after the notice.
                            if (status == LicenseStatus.Trial)
                            {
                                IxsafenMessage.ShowInformation("Не активирована лицензия. Запуск 1С в деморежиме");
                            }
                            else if (status == LicenseStatus.Trial2)
                            {
                                IxsafenMessage.ShowInformation("Лицензия недействительна. Запуск 1С в деморежиме");
                            }

                            LogManager.Add("Вызываем метод 1С " + name, false);
                            // With StringType the object goes as text through ExecuteStringCommand
                            // and the reply is parsed at once. Otherwise it goes as a binary
                            // buffer through ExecuteCommand and res is parsed later.
                            if (C1Plugin.Instance.Options.StringType)
                            {
                                var text = obj.SaveToString();
                                var res1 = (string)oExcel.GetType().InvokeMember("ExecuteStringCommand",
                                     System.Reflection.BindingFlags.InvokeMethod, null, oExcel, new object[] { text, name });
                                result = DObject.LoadFromString(res1);
                            }
                            else
                                res = (byte[])oExcel.GetType().InvokeMember("ExecuteCommand",
                                 System.Reflection.BindingFlags.InvokeMethod, null, oExcel, new object[] { obj.SaveBuffer(), name });
                            LogManager.Add("Метод 1С вернул данные " + name, false);
                        }
                        catch (Exception e)
                        {
                            // The failure is logged in full and marked in error so that the
                            // finally block tears the session down, then rethrown.
                            LogManager.Add("1C ОШИБКА вызова метода " + name + Environment.NewLine + e.GetErrorText(true), false);
                            error = true;
                            throw;
                        }
                        finally
                        {
                            try
                            {
                                LogManager.Add("connected == " + connected, false);
                                LogManager.Add("e1 == null" + (myForm == null).ToString());

                                // Close the form and end 1C when the call failed and 1C is not
                                // visible, or when a session opened here is not visible and
                                // OneInstance is off. With OneInstance on and a successful call,
                                // the launched 1C keeps running; with visible true nothing is
                                // closed here.
                                if ((error && !visible) || (!C1Plugin.Instance.Options.OneInstance && !connected && !visible && myForm != null))
                                {
                                    if (myForm != null)
                                    {
                                        myForm.Закрыть();
                                        myForm = null;
                                    }

                                    if (instance != null)
                                    {
                                        // Terminate(false) ends the automation instance. The
                                        // pause, ReleaseComObject and repeated collections let the
                                        // runtime drop the remaining COM wrappers so that the
                                        // process can exit.
                                        t1C.InvokeMember("Terminate",
                                      System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.InvokeMethod, null, instance, new object[] { false });
                                        System.Threading.Thread.Sleep(1000);
                                        LogManager.Add("Закрыли 1С", false);

                                        Marshal.ReleaseComObject(instance);
                                        instance = null;
                                        GC.Collect();
                                        GC.GetTotalMemory(true);
                                        GC.WaitForPendingFinalizers();
                                        GC.Collect();
                                        GC.WaitForFullGCComplete();
                                    }


                                    // Any 1C process missing from the pre-launch snapshot is
                                    // killed, which covers one that outlives Terminate. all01 is
                                    // null when an existing session was used, and then nothing is
                                    // killed.
                                    if (all01 != null)
                                    {
                                        var all02 = GetAll1C();
                                        foreach (Process process in all02)
                                        {
                                            try
                                            {
                                                if (all01.Find(delegate (Process x) { return x.Id == process.Id; }) == null)
                                                {
                                                    LogManager.Add("Убиваем процесс 1С " + process.Id, true);
                                                    process.Kill();
                                                }
                                            }
                                            catch (Exception e)
                                            {
                                                LogManager.Add(e);
                                            }
                                        }
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                // Teardown errors are only logged, so they never replace an
                                // exception already being rethrown from the call.
                                LogManager.Add("1C ОШИБКА при закрытии " + name + Environment.NewLine + e.GetErrorText(true), false);
                            }
                        }
                    }
                }

                // Binary replies from either ExecuteCommand call are parsed here; a text reply has
                // already set result.
                if (res != null) result = DObject.Load(res);
            }
            // Set on every object returned at the end, including the empty ones from Connect,
            // Disconnect or a cancelled dialog.
            result.SetValue("FileType", "1C");
            try
            {
                // The reply snapshot follows the same scheme as the request and also ignores write
                // errors.
                if (!isConnection)
                {
                    result.Save(Service.ApplicationOptions.DataPath + @"\from1c.dobj");
                    result.Save(LogPath + string.Format("from1c.{0}_{1}.dobj", name, Service.IxsafenDateTime.CurrentTime.ToDateTimeStringWithTicks()).ReplaceInvalidPathSymbols());
                }
            }
            catch { }
            return result;
        }

        /// <summary>
        /// Entry point for an object pushed from 1C. FileType is always stamped 1C, and the
        /// fallback passes wait true to Import, so the call blocks until the chapter script
        /// finishes.
        /// </summary>
        public DObject CommonObjectMethod(string name, DObject obj)
        {
            API.PrintOutput("Вызван метод " + name);
            if (dict.ContainsKey(name))
            {
                obj.SetValue("FileType", "1C");
                try
                {
                    return dict[name](obj);
                }
                finally
                {
                }
            }
            else
            {
                obj.SetValue("FileType", "1C");
                try
                {
                    return Import(obj, name, true);
                }
                finally
                {
                }
            }
        }

        public string CommonStringMethod(string name, string value, bool wait)
        {
            // The raw text is written before parsing, so malformed input is on disk even if
            // LoadFromString throws.
            System.IO.File.WriteAllText(Service.ApplicationOptions.DataPath + @"\importfrom1cstring.dobj", value);

            System.IO.File.WriteAllText(LogPath + string.Format("importfrom1cfile.{0}_{1}.dobj", name, Service.IxsafenDateTime.CurrentTime.ToDateTimeStringWithTicks()).ReplaceInvalidPathSymbols(), value);

            DObject obj = DObject.LoadFromString(value);
            if (obj != null) obj.SetValue("MethodName", name);
            if (dict.ContainsKey(name))
            {
                // For a handler, FileType is kept when it is already set and does not contain 1C;
                // otherwise it is set to 1C. The fallback branch always sets 1C.
                string f = Convert.ToString(obj.GetValue("FileType"));
                if (string.IsNullOrEmpty(f) || f.Contains("1C"))
                {
                    obj.SetValue("FileType", "1C");
                }
                obj.Save(Service.ApplicationOptions.DataPath + @"\importfrom1c.dobj");
                obj.Save(LogPath + string.Format("importfrom1c.{0}_{1}.dobj", name, Service.IxsafenDateTime.CurrentTime.ToDateTimeStringWithTicks()).ReplaceInvalidPathSymbols());
                try
                {
                    DObject res = dict[name](obj);
                    return res.SaveToString();
                }
                finally
                {
                }
            }
            else
            {
                obj.SetValue("FileType", "1C");
                obj.Save(Service.ApplicationOptions.DataPath + @"\importfrom1c.dobj");
                obj.Save(LogPath + string.Format("importfrom1c.{0}_{1}.dobj", name, Service.IxsafenDateTime.CurrentTime.ToDateTimeStringWithTicks()).ReplaceInvalidPathSymbols());
                try
                {
                    // With wait false, Import returns a new empty object at once, so the caller
                    // receives the text of an empty object while the task keeps running.
                    DObject res = Import(obj, name, wait);
                    return res.SaveToString();
                }
                finally
                {
                }
            }
        }

        /// <summary>
        /// Binary variant with no payload argument. It pulls the current object from the COM server
        /// with GetObject, processes it, and stores the reply back through NewObject1 and
        /// SetObject.
        /// </summary>
        public void CommonMethod(string name)
        {
            API.PrintOutput("Вызван метод " + name);
            if (dict.ContainsKey(name))
            {
                dynamic item = ((dynamic)oExcel).GetObject();
                byte[] data = item.SaveBuffer();
                System.IO.File.WriteAllBytes(Service.ApplicationOptions.DataPath + @"\importfrom1cbytes.dobj", data);

                System.IO.File.WriteAllBytes(LogPath + string.Format("importfrom1cbytes.{0}_{1}.dobj", name, Service.IxsafenDateTime.CurrentTime.ToDateTimeStringWithTicks()).ReplaceInvalidPathSymbols(), data);
                DObject obj = DObject.Load(data);
                obj.SetValue("MethodName", name);
                obj.SetValue("FileType", "1C");
                obj.Save(Service.ApplicationOptions.DataPath + @"\importfrom1c.dobj");
                obj.Save(LogPath + string.Format("importfrom1c.{0}_{1}.dobj", name, Service.IxsafenDateTime.CurrentTime.ToDateTimeStringWithTicks()).ReplaceInvalidPathSymbols());
                try
                {
                    DObject res = dict[name](obj);
                    data = res.SaveBuffer();
                    // Imported runs in finally, so the server is signalled even when the handler
                    // or Import throws; in that case no reply object is set.
                    item = ((dynamic)oExcel).NewObject1(data);
                    ((dynamic)oExcel).SetObject(item);
                }
                finally
                {
                    ((dynamic)oExcel).Imported();
                }
            }
            else
            {

                dynamic item = ((dynamic)oExcel).GetObject();
                byte[] data = item.SaveBuffer();
                System.IO.File.WriteAllBytes(Service.ApplicationOptions.DataPath + @"\importfrom1cbytes.dobj", data);

                System.IO.File.WriteAllBytes(LogPath + string.Format("importfrom1cbytes.{0}_{1}.dobj", name, Service.IxsafenDateTime.CurrentTime.ToDateTimeStringWithTicks()).ReplaceInvalidPathSymbols(), data);

                DObject obj = DObject.Load(data);
                obj.SetValue("MethodName", name);
                obj.SetValue("FileType", "1C");
                obj.Save(Service.ApplicationOptions.DataPath + @"\importfrom1c.dobj");
                obj.Save(LogPath + string.Format("importfrom1c.{0}_{1}.dobj", name, Service.IxsafenDateTime.CurrentTime.ToDateTimeStringWithTicks()).ReplaceInvalidPathSymbols());
                try
                {
                    DObject res = Import(obj, name, true);
                    data = res.SaveBuffer();
                    item = ((dynamic)oExcel).NewObject1(data);
                    ((dynamic)oExcel).SetObject(item);
                }
                finally
                {
                    ((dynamic)oExcel).Imported();
                }
            }
        }

        /// <summary>
        /// Queues a TaskForm task that runs task_DoWorkStatic on [obj, name]. With wait it blocks
        /// on WaitExit, and any non-DObject result becomes an empty object. Without wait it returns
        /// an empty object at once and the task's result is not returned.
        /// </summary>
        internal DObject Import(DObject obj, string name, bool wait)
        {
            Task task = TaskForm.AddTask("Обновление данных из 1С", false);
            task.DoWork += new DoWorkEventHandler(task_DoWorkStatic);
            task.TaskCompleted += new RunWorkerCompletedEventHandler(task_TaskCompletedStatic);
            task.StartTask(new object[] { obj, name });
            DObject res = new DObject();

            if (wait)
            {
                res = task.WaitExit() as DObject;
                if (res == null) res = new DObject();
            }
            return res;
        }

        private void task_DoWorkStatic(object sender, DoWorkEventArgs e)
        {
            try
            {
                DObject obj = (e.Argument as Array).GetValue(0) as DObject;
                string name = (e.Argument as Array).GetValue(1) as string;

                API.PrintOutput("Обновление данных из 1С " + name);
                Task task = Task.GetTask(sender);
                // The name is split on dots: the first part picks the chapter and the second, if
                // present, the script. Example: Orders.Refresh runs Refresh in chapter Orders,
                // plain Orders runs From1C, and parts after the second are ignored.
                string[] array = name.Split('.');
                string chapter = array[0];
                string script = "From1C";//обновление из 1с
                if (array.Length > 1)
                    script = array[1];

                dynamic part = Part.GetChapter(chapter);
                // When no chapter matches, e.Result stays unset.
                if (part != null)
                    e.Result = part.ExecuteScriptMethod(script, obj);
            }
            catch (Exception ex)
            {

                // Errors are shown to the user and not rethrown, so the waiting caller receives an
                // object carrying the error text.
                API.PrintOutput(ex);
                API.PrintError(ex.GetErrorText(false), "Импорт из 1С", null);
                DObject res = new DObject();
                ((dynamic)res).Error = ex.GetErrorText(false);
                e.Result = res;
            }
        }

        /// <summary>
        /// Removes the handlers that Import attached, once the task has completed.
        /// </summary>
        private void task_TaskCompletedStatic(object sender, RunWorkerCompletedEventArgs e)
        {
            Task task = Task.GetTask(sender);
            task.DoWork -= new DoWorkEventHandler(task_DoWorkStatic);
            task.TaskCompleted -= new RunWorkerCompletedEventHandler(task_TaskCompletedStatic);
        }

        private static IC8ProxyServer GetMyService()
        {
            return Activator.GetObject(typeof(IC8ProxyServer),
                        string.Format("tcp://{0}:{1}/IC8ProxyServer",
                        C1Plugin.Instance.Options.Address, C1Plugin.Instance.Options.Port)) as IC8ProxyServer;
        }

        /// <summary>
        /// Only the global ConnectType is checked and name and obj are ignored. A method with a Web
        /// or Ole override is still refused while the global setting is None.
        /// </summary>
        public bool CanExecuteMethod(string name, DObject obj)
        {
            if (C1Plugin.Instance.Options.ConnectType == C1ConnectType.None)
            {
                return false;
            }
            else
                return true;
        }
    }
}
