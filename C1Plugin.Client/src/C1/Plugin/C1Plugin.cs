/*
 * Plugs the C1 connector into the host application and exposes its commands. `InitPlugin` stores
 * the instance in a static field, adds a menu of commands when the UI is shown, registers
 * `C1Connector` as the `IERPConnector` service and adds `C1Editor` for `Row`. `Execute` and
 * `Status` switch on command names, which must match the names passed to `AddCommand`. Options are
 * loaded lazily on first access, with a fresh object as the fallback. Connect and disconnect calls
 * go through the registered service when a project opens and when the plugin closes.
 */
using System;
using Calculation.Interfaces;
using Calculation.Controls;
using Service;
using System.Windows.Forms;
using Calculation.Service;
using Calculation.Database;
using Calculation;
using Calculation.Database.Interfaces;
using Calculation.BaseControls;
using System.IO;
using System.Data;

namespace C1.Plugin
{
    public class C1Plugin : IPlugin, IPlugin1, ICommandManager, IClosePlugin
    {
        /// <summary>
        /// Set by `InitPlugin`, so `Instance` is null until that has run.
        /// </summary>
        static C1Plugin inst;
        public static C1Plugin Instance
        {
            get { return inst; }
        }

        void IPlugin.InitPlugin()
        {
            inst = this;            
            string p = "C1.Plugin.Resources.";
            // Menu commands are added only when the UI is shown; the service and editor
            // registrations below run in either case.
            if (ApplicationOptions.ShowUI)
            {
                Command cE = ServiceManager.Instance.MainForm.FindCommand("Plugins");
                DevExpress.XtraBars.Bar t = ServiceManager.Instance.MainForm.FindToolStrip("QuickOptions");
                // Adds the plugin's submenu under the "Plugins" command; the entries that follow
                // use this command's button as their parent.
                Command c = ServiceManager.Instance.MainForm.AddCommand("1СPlugin", "Плагин 1С", ImageHelper.LoadImage(GetType(), p + "S1.png"), true, cE.GetMenuButton(), false, null, false, null, this);
                Command c1 = ServiceManager.Instance.MainForm.AddCommand("1C_TestImport", "Импорт из файла 1С", ImageHelper.LoadImage(GetType(), p + "S1.png"), true, c.GetMenuButton(), false, null, false, null, this);
                ServiceManager.Instance.MainForm.AddCommand("1C_Chapter", "Получение данных из 1С", ImageHelper.LoadImage(GetType(), p + "S1.png"), true, c.GetMenuButton(), false, null, false, null, this);
                ServiceManager.Instance.MainForm.AddCommand("1C_Refresh", "Обновление цен из 1С", ImageHelper.LoadImage(GetType(), p + "S1.png"), true, c.GetMenuButton(), false, null, false, null, this);
                ServiceManager.Instance.MainForm.AddCommand("1C_ImportForm", "Импорт из 1C", ImageHelper.LoadImage(GetType(), p + "S1.png"), true, c.GetMenuButton(), false, null, false, null, this);
                ServiceManager.Instance.MainForm.AddCommand("1CDisconnect", "Отключиться от 1С", ImageHelper.LoadImage(GetType(), p + "S1.png"), true, c.GetMenuButton(), false, null, false, null, this);
            }
            // Registers the connector as the `IERPConnector` service; `ImportFromFile`,
            // `ClosePlugin` and `AfterOpenProject` all look it up through this service.
            ServiceManager.Instance.AddService(typeof(IERPConnector), new C1Connector());            
            Calculation.Editors.EditorHelper.Instance.AddEditor(typeof(Row), typeof(C1Editor), new C1Editor());
        }

        /// <summary>
        /// Created on demand by `GetC1Connector`; `1CDisconnect` acts only on this instance.
        /// </summary>
        C1Server server = null;

        C1Options options;
        public C1Options Options
        {
            get
            {
                return OptionsObject as C1Options;
            }
        }

        /// <summary>
        /// Loads the options on first access through `BasePluginOptions.Load` and falls back to a
        /// new `C1Options` when that returns null. The owning plugin is attached in both cases, and
        /// later calls return the same object.
        /// </summary>
        public object OptionsObject
        {
            get
            {
                if (options == null)
                {
                    options = (C1Options)BasePluginOptions.Load(this);
                    if (options == null)
                        options = new C1Options();
                    options.Plugin = this;
                }
                return options;
            }
        }

        Type IPlugin.OptionsType
        {
            get { return typeof(C1Options); }
        }

        string IPlugin.PluginName
        {
            get { return "Плагин 1C"; }
        }

        bool ICommandManager.CanShowInContextMenu(ICommand sender)
        {
            return false;
        }

        /// <summary>
        /// Lets the user pick a `.dobj` file and replays it through the connector. The method name
        /// comes from the file name unless the object has a "MethodName" value; for example,
        /// "GetPrices.dobj" without that value calls "GetPrices". Nothing happens when the service
        /// is not a `C1Connector`.
        /// </summary>
        public void ImportFromFile()
        {
            C1Connector h = ServiceProvider.GetService(typeof(IERPConnector)) as C1Connector;
            if (h != null)
            {
                OpenFileDialog open = new OpenFileDialog();
                open.Title = "Выберите файл для импорта из 1С";
                open.DefaultExt = "dobj";
                open.Filter = "Файлы обмена с 1С (*.dobj)|*.dobj";
                if (open.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    DObject obj = DObject.Load(open.FileName);
                    string metodName = Path.GetFileNameWithoutExtension(open.FileName);
                    if (obj.HasValue("MethodName"))
                        metodName = (string)obj.GetValue("MethodName");
                    // Copies the loaded object to a fixed file in the data folder, overwriting the
                    // previous copy.
                    obj.Save(ApplicationOptions.DataPath + @"\importfrom1cfile.dobj");
                    // Also saves a log copy whose name holds the method name and a tick-level
                    // timestamp, with invalid path characters replaced, so each import leaves its
                    // own file.
                    obj.Save(h.LogPath + string.Format("importfrom1cfile.{0}_{1}.dobj", metodName, IxsafenDateTime.CurrentTime.ToDateTimeStringWithTicks()).ReplaceInvalidPathSymbols());
                    // The loaded object is passed as the argument to the named connector method.
                    DObject res = h.CommonObjectMethod(metodName, obj);
                }
            }
        }

        /// <summary>
        /// Returns true for the five command names this plugin adds and false for any other
        /// command, which leaves that command unhandled here.
        /// </summary>
        bool ICommandManager.Execute(ICommand sender)
        {
            switch (sender.CommandName)
            {
                case ("1C_Refresh"):
                    using (C1SelectDateDialog f1 = new C1SelectDateDialog())
                        f1.ShowDialog();
                    return true;
                case ("1C_TestImport"):
                    ImportFromFile();
                    return true;
                case ("1C_Chapter"):
                    using (GetChapterDataForm f2 = new GetChapterDataForm())
                        f2.ShowDialog();
                    return true;
                case ("1C_ImportForm"):
                    C1ImportForm.Execute(null, false);
                    return true;
                case ("1CDisconnect"):
                    if (server != null)
                        server.Disconnect();
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Creates the server once and returns the same instance afterwards.
        /// </summary>
        public C1Server GetC1Connector()
        {
            if (server == null)
            {
                server = new C1Server();                
            }
            return server;
        }

        /// <summary>
        /// Sets `Enabled` for this plugin's commands and returns true; it returns false for other
        /// commands. Most commands need an active part in the data schema. Disconnect is always
        /// enabled.
        /// </summary>
        bool ICommandManager.Status(ICommand sender)
        {
            switch (sender.CommandName)
            {
                case ("1C_Refresh"):
                    sender.Enabled = ((DataSchema.Instance != null) && (DataSchema.Instance.ActivePart != null));
                    return true;
                case ("1C_TestImport"):
                    // File import also needs `TestMode` or the application's debug mode; reading
                    // `Options` here loads the options if they are not loaded yet.
                    sender.Enabled = ((DataSchema.Instance != null) && (DataSchema.Instance.ActivePart != null) && (Options.TestMode || ApplicationOptions.DebugMode));
                    return true;
                case ("1C_Chapter"):
                    sender.Enabled = ((DataSchema.Instance != null) && (DataSchema.Instance.ActivePart != null));
                    return true;
                case ("1C_ImportForm"):
                    sender.Enabled = ((DataSchema.Instance != null) && (DataSchema.Instance.ActivePart != null));
                    return true;
                case ("1CDisconnect"):
                    sender.Enabled = true;
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Asks the registered connector to run "Disconnect". The lookup result is used without a
        /// null check, so it relies on `InitPlugin` having registered the service.
        /// </summary>
        void IClosePlugin.ClosePlugin()
        {
            IERPConnector ierp = ServiceProvider.GetService(typeof(IERPConnector)) as IERPConnector;
            ierp.ExecuteMethod("Disconnect", (DObject)null, true, false);
        }

        /// <summary>
        /// Asks the registered connector to run "Connect" after a project opens, under the same
        /// reliance on the service registration.
        /// </summary>
        public void AfterOpenProject()
        {
            IERPConnector ierp = ServiceProvider.GetService(typeof(IERPConnector)) as IERPConnector;
            ierp.ExecuteMethod("Connect", (DObject)null, true, false);
        }
    }

    
    /// <summary>
    /// Shows the given name in a message box; `Name` returns a fixed string.
    /// </summary>
    public class C1Connector1
    {
        public void CommonMethod(string name)
        {
            System.Windows.Forms.MessageBox.Show(name);
        }

        public string Name()
        {
            return "QWER";
        }
    }
}
