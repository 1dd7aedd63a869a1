/*
 * Fills process-wide registries at startup and tears down the code editor at shutdown. Init stores
 * converter and editor types in UIHelper's Converters and Editors tables, adds further editor
 * types through AddEditor, hangs settings objects as named branches on Options.Instance, and puts
 * one service instance per interface type into ServiceProvider. All of this state is static and
 * shared, and Init makes no check for earlier registration, so a second call adds every entry
 * again. Close is the counterpart of Init and only stops the code editor that Init started on
 * Windows.
 */
namespace Controls
{
    using Calculation.Interfaces;
    using Service;

    /// <summary>Регистратор контролов</summary>
    public class ControlsRegister
    {
        /// <summary>Инициализация контролов</summary>
        public static void Init()
        {
            // Зарегестрируем временные рисунки и конвертеры
            Calculation.Service.LogManager.Add ( "ControlsRegisterInit" + System.Environment.NewLine + System.Environment.StackTrace , false );

            // Each named registration stores a type, not an instance, under a string key in one of
            // UIHelper's two tables. Most concepts get a pair sharing a prefix, such as
            // ObjectChapterConverter with ObjectChapterEditor, while others like UserGroupEditor
            // or PartIdEditor have only an editor here.
            UIHelper.Converters.Add("ObjectChapterConverter", typeof(Calculation.Controls.Converters.ObjectChapterConverter));
            UIHelper.Editors.Add("ObjectChapterEditor", typeof(Calculation.Controls.Converters.ObjectChapterEditor));
            UIHelper.Editors.Add("UserGroupEditor", typeof(Calculation.Controls.Converters.UserGroupEditor));
            UIHelper.Editors.Add("PartIdEditor", typeof(Calculation.Controls.Converters.PartIdEditor));

            UIHelper.Converters.Add("ChapterConverter", typeof(Calculation.Controls.Converters.ChapterConverter));
            UIHelper.Editors.Add("ChapterEditor", typeof(Calculation.Controls.Converters.ChapterEditor));

            UIHelper.Editors.Add("ChapterFormNameEditor", typeof(Calculation.Controls.Converters.ChapterFormNameEditor));

            UIHelper.Converters.Add("LinkTemplateChapterConverter", typeof(Calculation.Controls.Converters.LinkTemplateChapterConverter));
            UIHelper.Editors.Add("LinkTemplateChapterEditor", typeof(Calculation.Controls.Converters.LinkTemplateChapterEditor));

            UIHelper.Converters.Add("ObjectLinkConverter", typeof(Calculation.Controls.Converters.ObjectLinkConverter));
            UIHelper.Editors.Add("ObjectLinkEditor", typeof(Calculation.Controls.Converters.ObjectLinkEditor));

            UIHelper.Editors.Add("EnumChapterFlagsEditor", typeof(Calculation.Controls.Converters.EnumChapterFlagsEditor));

            UIHelper.Converters.Add("PropertyTemplatesConverter", typeof(Calculation.Controls.Converters.PropertyTemplatesConverter));
            UIHelper.Editors.Add("PropertyTemplatesEditor", typeof(Calculation.Controls.Converters.PropertyTemplatesEditor));

            UIHelper.Converters.Add("FilterConverter", typeof(Calculation.Controls.Converters.FilterConverter));
            UIHelper.Editors.Add("FilterEditor", typeof(Calculation.Controls.Converters.FilterEditor));

            UIHelper.Editors.Add("PropertyEditor", typeof(Calculation.Controls.Converters.PropertyEditor));
            UIHelper.Editors.Add("FormulaEditor", typeof(Calculation.Controls.Converters.FormulaEditor));

            UIHelper.Converters.Add("SelectObjectConverter", typeof(Calculation.Controls.Converters.SelectObjectConverter));
            UIHelper.Editors.Add("SelectObjectEditor", typeof(Calculation.Controls.Converters.SelectObjectEditor));
            UIHelper.Editors.Add("NumberEditor", typeof(Calculation.Controls.Converters.NumberEditor));

            UIHelper.Converters.Add("ImageConverter", typeof(Calculation.Controls.Converters.ImageConverter));
            UIHelper.Editors.Add("ImageEditor", typeof(Calculation.Controls.Converters.ImageEditor));
            UIHelper.Editors.Add("PermissionUserEditor", typeof(Calculation.Controls.Converters.PermissionUserEditor));
            UIHelper.Converters.Add("DocumentConverter", typeof(Calculation.Controls.Converters.DocumentConverter));

            // From here editors are added by type alone, with no key given in this code; how
            // AddEditor files each type is left to UIHelper.
            UIHelper.AddEditor(typeof(Calculation.Controls.Converters.OwnerUserEditor));
            UIHelper.AddEditor(typeof(Calculation.Controls.Converters.EditUserEditor));
            UIHelper.AddEditor(typeof(Calculation.Controls.Converters.BaseUserEditor));
            UIHelper.AddEditor(typeof(Calculation.Controls.Converters.PropertyElemParentEditor));
            UIHelper.AddEditor(typeof(Calculation.Controls.Converters.LinkTemplateParentEditor));
            UIHelper.AddEditor(typeof(Calculation.Controls.Converters.ChapterContextEditor));
            UIHelper.AddEditor(typeof(Calculation.Controls.Converters.ChapterStatusEditor));
            UIHelper.AddEditor(typeof(Calculation.Controls.Converters.ScriptEditor));
            UIHelper.AddEditor(typeof(Calculation.Controls.Converters.PropertyTimeSpanEditor));
            UIHelper.AddEditor(typeof(Calculation.Controls.Converters.PropertyDateTimeEditor));
            UIHelper.AddEditor(typeof(Calculation.Controls.Converters.PropertyDateEditor));
            UIHelper.AddEditor(typeof(Calculation.Controls.Converters.CreationTimeEditor));
            UIHelper.AddEditor(typeof(Calculation.Controls.Converters.ChangedTimeEditor));
            UIHelper.AddEditor(typeof(Calculation.Controls.Converters.DefValuesEditor));
            // DocumentEditor goes through AddEditor while DocumentConverter was added by name
            // above, so this pair uses two different registration calls.
            UIHelper.AddEditor(typeof(Calculation.Controls.Converters.DocumentEditor));

            UIHelper.AddEditor(typeof(Calculation.Controls.Converters.ConsistedChaptersEditor));
            UIHelper.AddEditor(typeof(Calculation.Controls.Converters.CollectionEditor));
            UIHelper.AddEditor(typeof(Calculation.Controls.Converters.CoeffNameEditor));
            UIHelper.AddEditor(typeof(Calculation.Controls.Converters.ConfigInfoEditor));
            // Each branch name equals the class name of its settings object, and a new settings
            // object is created on every call to Init. These branches live on the same
            // Options.Instance that is later registered as IOptionsService.
            Calculation.Service.Options.Instance.AddBranch("ControlsOptions", new Calculation.Controls.Setting.ControlsOptions());
            Calculation.Service.Options.Instance.AddBranch("CommandsOptions", new Calculation.Controls.Setting.CommandsOptions());

            Calculation.Service.Options.Instance.AddBranch("BackUpOptions", new Calculation.Controls.Setting.BackUpOptions());
            Calculation.Service.Options.Instance.AddBranch("BarCodeOptions", new Calculation.Controls.Setting.BarCodeOptions());
            Calculation.Service.Options.Instance.AddBranch("ServerOptions", new Calculation.Controls.Setting.ServerOptions());
            
            // Services are keyed by the interface type, and the object created on this line is the
            // one stored for that key.
            ServiceProvider.AddService(typeof(IFormStorage), new Calculation.Controls.FormStorage());
            ServiceProvider.AddService(typeof(Calculation.Forms.ITasKStarter), new Calculation.Controls.CommonControls.TasKStarter());
            // The message provider is registered only when the UI is shown. In runs without UI
            // this method adds no IIxsafenMessageProvider, so code that looks it up must cope with
            // its absence.
            if (ApplicationOptions.ShowUI) ServiceProvider.AddService(typeof(IIxsafenMessageProvider), new Calculation.Controls.Service.IxsafenXtraMessageBox());
            // The services in this block are registered whether or not the UI is shown, unlike the
            // message provider just above.
            ServiceProvider.AddService(typeof(IImageLoader), new ImageHelper());
            ServiceProvider.AddService(typeof(Calculation.Database.Interfaces.IFormBuilder), new Calculation.Database.FormBuilder());
            // INetCoreFormBuilder is backed by NetFrameworkFormBuilder, while IFormBuilder gets
            // its own FormBuilder, so the two interfaces never share an object.
            ServiceProvider.AddService(typeof(Calculation.Database.Interfaces.INetCoreFormBuilder), new Calculation.Database.NetFrameworkFormBuilder());
            ServiceProvider.AddService(typeof(Calculation.Database.Interfaces.ILocalConnectorBuilder), new CalculationServer.LocalConnectorBuilder());
            ServiceProvider.AddService(typeof(Calculation.Database.Interfaces.IDBWrapperCreator), new Calculation.Database.DBWrapperCreator());
            ServiceProvider.AddService(typeof(IZipHelper), new Calculation.Controls.Service.ZipHelperImplementor());
            
            // The existing singleton is registered rather than a new Options, so anything that
            // reaches IOptionsService sees the branches added above.
            ServiceProvider.AddService(typeof(IOptionsService), Calculation.Service.Options.Instance);
            // The repository path is built by plain string concatenation, so
            // ApplicationOptions.TempPath must already end with a directory separator. For
            // example, a temp path of C:\Temp\ gives C:\Temp\MainControlRepository. The editor
            // starts last, after every converter, editor, settings branch and service above is
            // registered.
            // The code editor is a WPF control; WPF exists on Windows only.
            if (System.Environment.OSVersion.Platform == System.PlatformID.Win32NT)
                StartCodeEditor();
        }

        // Kept apart so that MainControl (WPF) is loaded only when it is started.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void StartCodeEditor()
        {
            // MainControl is reached only here and in StopCodeEditor, so on platforms other than
            // Windows neither method runs and the WPF assembly is never needed.
            Alneza.SdiCodeEditor.MainControl.Start(ApplicationOptions.TempPath + "MainControlRepository" );
        }

        /// <summary>
        /// NoInlining here has the same purpose as on StartCodeEditor: it keeps the reference to
        /// MainControl out of Close, so checking the platform there does not load WPF.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void StopCodeEditor()
        {
            Alneza.SdiCodeEditor.MainControl.Stop();
        }
        /// <summary> Закрытие контролов. </summary>
        public static void Close()
        {
            // The same platform test as in Init means the editor is stopped only on the platform
            // where it could have been started. On Windows, Close calls Stop even if Init never
            // ran, because no flag records whether Start happened.
            if (System.Environment.OSVersion.Platform == System.PlatformID.Win32NT)
                StopCodeEditor();
        }
    }
}
