
/*
 * Builds the whole installer description as one Fragment, adding directories, features, components
 * and files in a fixed order to a single shared object through AddElement. Later entries find
 * earlier ones by Id with GetElement and an as cast, so each directory, feature and component has
 * to be added before anything that names it. A File points at a target Directory, a source folder
 * and an owning Component, and each Component points at a Feature. The plugin features also point
 * at FeaturePlugins. Switches read from SettingsFile.Default decide the Setup conditions of
 * features, the overwrite flags of the database component, and whether the conditional file groups
 * are added at all.
 */
namespace Setup.Elements
{
    /// <summary>
    /// Класс для описания установки
    /// </summary>
    class SetupData
    {
        /// <summary>
        /// Creates a fresh fragment, fills it and returns it. Apart from one loop over a fixed list
        /// of names, the body is a straight run of AddElement calls, so the result depends only on
        /// the SettingsFile.Default values read while it runs. Calling it twice builds two separate
        /// Fragment objects, and the second one takes the place of the first in Fragment.instance.
        /// Element objects such as the Action instances are created inside each call, so no element
        /// object is shared between two builds.
        /// </summary>
        public static Fragment GetData()
        {
            // The static slot is given a new Fragment before anything is added, so elements from
            // an earlier call do not end up in this build. Code that still holds a reference to
            // the previous fragment keeps that older object, because only the static slot is
            // replaced.
            Fragment.instance = new Fragment();

            // Dx is the object that every element below is added to, and its GetElement resolves
            // every Id lookup in this method. Directory and Feature entries also receive it
            // through their Fragment property, and the method returns this same reference at the
            // end.
            var Dx = Fragment.Instance;
            {
                #region Корневая папка проги

                // INSTALLLOCATION is the root of the directory tree. It is the only Directory here
                // without a Parent, and its destination comes from a setting instead of a relative
                // folder name. Every other directory hangs off it, either directly or through
                // Setup, so it must stay the first element added; a sub-folder that looked it up
                // before this call would not find it.
                Dx.AddElement(new Directory()
                {
                    Id = "INSTALLLOCATION",
                    DestnationDir = SettingsFile.Default.INSTALLLOCATION,
                    SourceDir = SettingsFile.Default.SourceDir,
                    Fragment = Dx
                });

                #endregion

                #region Подпапки корня проги

                // Sub-folder source paths are joined by plain string concatenation with no
                // separator added. SourceDir must therefore already end with a backslash: a
                // SourceDir of C:\build\ gives C:\build\DataBase, but C:\build would give
                // C:\buildDataBase. The as Directory cast yields null if the element found under
                // INSTALLLOCATION were not a Directory, so the Id and the expected type must
                // match.
                Dx.AddElement(new Directory()
                {
                    Id = "DataBase",
                    DestnationDir = "DataBase",
                    SourceDir = SettingsFile.Default.SourceDir + "DataBase",
                    Parent = Dx.GetElement("INSTALLLOCATION") as Directory,
                    Fragment = Dx
                });


                // Plugins is the target folder for the shared plugin files of SystemPlugins and
                // for every optional plugin region further down, including Scrum, economist, 1C,
                // GARVAREN and production. Each of those regions looks this directory up again by
                // the Id Plugins, so renaming the Id means changing every one of those lookups as
                // well.
                Dx.AddElement(new Directory()
                {
                    Id = "Plugins",
                    DestnationDir = "Plugins",
                    SourceDir = SettingsFile.Default.SourceDir + "Plugins",
                    Parent = Dx.GetElement("INSTALLLOCATION") as Directory,
                    Fragment = Dx
                });

                Dx.AddElement(new Directory()
                {
                    Id = "Temp",
                    DestnationDir = "Temp",
                    SourceDir = SettingsFile.Default.SourceDir + "Temp",
                    Parent = Dx.GetElement("INSTALLLOCATION") as Directory,
                    Fragment = Dx
                });

                // Project is the target for the help file and for the RemovedFile named help.exe
                // in the Project region. Both of those entries resolve it by this Id. Its source
                // path follows the same concatenation rule as the other sub-folders: SourceDir
                // plus the literal folder name.
                Dx.AddElement(new Directory()
                {
                    Id = "Project",
                    DestnationDir = "Project",
                    SourceDir = SettingsFile.Default.SourceDir + "Project",
                    Parent = Dx.GetElement("INSTALLLOCATION") as Directory,
                    Fragment = Dx
                });

                // Help is the only Directory in this method that is given a Shortcut. Its desktop
                // and program-menu flags come from the same two settings that drive the shortcuts
                // of the main executables, so switching those settings affects this folder
                // shortcut too. Russian and English captions are set separately, and both
                // description strings are left empty.
                Dx.AddElement(
                    new Directory()
                    {
                        Id = "Help",
                        DestnationDir = "Help",
                        SourceDir = SettingsFile.Default.SourceDir + "Help",
                        Parent = Dx.GetElement("INSTALLLOCATION") as Directory,
                        Fragment = Dx,
                        Shortcut = new ShortCut()
                        {
                            Desctop = SettingsFile.Default.ShortcutOnDesctop,
                            ProgramMenu = SettingsFile.Default.ShortcutInProgramMenu,
                            Caption = "Справка",
                            CaptionEN = "Help",
                            Description = "",
                            DescriptionEN = "",
                        }
                    });

                // BackUp follows the same pattern as the other root sub-folders. Adding another
                // folder means repeating this block with its own Id, because the file regions find
                // their target folders only by Id and never by destination name.
                Dx.AddElement(new Directory()
                {
                    Id = "BackUp",
                    DestnationDir = "BackUp",
                    SourceDir = SettingsFile.Default.SourceDir + "BackUp",
                    Parent = Dx.GetElement("INSTALLLOCATION") as Directory,
                    Fragment = Dx
                });

                #endregion

                #region Setup

                // Setup is a child of INSTALLLOCATION and becomes the Parent of Setup.Files, which
                // gives a two-level chain. Setup therefore has to be added before the Setup.Files
                // entry looks it up. Despite the region name, the ru directory added next is not
                // placed under Setup.
                Dx.AddElement(new Directory()
                {
                    Id = "Setup",
                    DestnationDir = "Setup",
                    SourceDir = SettingsFile.Default.SourceDir + "Setup",
                    Parent = Dx.GetElement("INSTALLLOCATION") as Directory,
                    Fragment = Dx
                });

                // ru sits directly under INSTALLLOCATION, not under Setup, even though it is
                // declared in this region. The RemovedFile entries for resource assemblies in the
                // language section point at this directory. That section builds its source path
                // SourceDir + ru again as its own string instead of reading it from this object,
                // so the two strings must be kept identical.
                Dx.AddElement(new Directory()
                {
                    Id = "ru",
                    DestnationDir = "ru",
                    SourceDir = SettingsFile.Default.SourceDir + "ru",
                    Parent = Dx.GetElement("INSTALLLOCATION") as Directory,
                    Fragment = Dx
                });

                // The Id Setup.Files differs from the destination name Files, so any lookup has to
                // use the dotted Id. The source literal contains an escaped backslash, so a
                // SourceDir of C:\build\ becomes C:\build\Setup\Files, which mirrors the Setup to
                // Files parent chain of the destination.
                Dx.AddElement(new Directory()
                {
                    Id = "Setup.Files",
                    DestnationDir = "Files",
                    SourceDir = SettingsFile.Default.SourceDir + "Setup\\Files",
                    Parent = Dx.GetElement("Setup") as Directory,
                    Fragment = Dx
                });

                #endregion


                #region Feature

                // FeatureMain and FeatureClient are the only features with AllowCheck = false, and
                // both have a constant true Setup condition; every later feature has AllowCheck =
                // true. ComponentMain, ComponentMainFiles and ComponentMainProject point at
                // FeatureMain. Through ComponentMain and ComponentMainFiles it carries the root
                // assemblies, the ru removals, the Project help files, the templates and the
                // client configuration file.
                Dx.AddElement(new FeatureMain()
                {
                    Id = "FeatureMain",
                    Description = "Системные файлы",
                    Title = "Системные файлы",
                    AllowCheck = false,
                    Setup = new Condition(true),
                    Fragment = Dx
                });

                // FeatureClient owns ComponentClient and SystemPlugins. The shared report, mail
                // and office plugin files of SystemPlugins therefore follow this feature and not
                // FeaturePlugins, even though they are installed into the Plugins folder.
                Dx.AddElement(new FeatureClient()
                {
                    Id = "FeatureClient",
                    Description = "Клиент приложения",
                    Title = "Клиент приложения",
                    AllowCheck = false,
                    Setup = new Condition(true),
                    Fragment = Dx
                });

                // All three server-side features take their Setup condition from the negated
                // ClientInstall switch. With ClientInstall = true the argument is false and the
                // result is Condition(false); with ClientInstall = false it is Condition(true).
                // ComponentMainServerFiles, ComponentServer and ComponentDB belong to this
                // feature, so the server executable, the server configuration and the database
                // files follow it.
                Dx.AddElement(new FeatureServer()
                {
                    Id = "FeatureServer",
                    Description = "Сервер приложения",
                    Title = "Сервер приложения",
                    AllowCheck = true,
                    Setup = new Condition(!SettingsFile.Default.ClientInstall),
                    Fragment = Dx
                });

                // FeatureServerService is the first feature given an Action. The action object is
                // created here, once per GetData call, and stays attached to this feature only.
                // ComponentRestartService and ComponentServerService both point at this feature,
                // so the restart tools and the service executable are grouped with this action
                // under the ClientInstall condition.
                Dx.AddElement(new FeatureServerService()
                {
                    Id = "FeatureServerService",
                    Description = "Сервис сервера приложения. Запускает серверную часть в виде сервиса",
                    Title = "Сервис сервера приложения",
                    AllowCheck = true,
                    Setup = new Condition(!SettingsFile.Default.ClientInstall),
                    Fragment = Dx,
                    Action = new ServerServiceAction()
                });

                // This entry is built from the FeatureServer type rather than from its own class,
                // but it has its own Id, its own texts and a ServerClientServiceAction.
                // ComponentServerClientService finds it only through the Id
                // FeatureServerClientService and the as Feature cast. It shares the negated
                // ClientInstall condition with the other two server features.
                Dx.AddElement(new FeatureServer()
                {
                    Id = "FeatureServerClientService",
                    Description = "Сервис клиента приложения. Запускает клиентскую часть на сервере для выполнения серверных задач",
                    Title = "Сервис клиента приложения",
                    AllowCheck = true,
                    Setup = new Condition(!SettingsFile.Default.ClientInstall),
                    Fragment = Dx,
                    Action = new ServerClientServiceAction()
                });

                // FeaturePlugins is the ParentFeature of the Scrum, economist, 1C, GARVAREN and
                // production features below. It is added before them so that their ParentFeature
                // lookups can find it. Its Setup is constant true, while each child feature
                // carries its own condition.
                Dx.AddElement(new FeaturePlugins()
                {
                    Id = "FeaturePlugins",
                    Description = "Плагины",
                    Title = "Плагины",
                    AllowCheck = true,
                    Setup = new Condition(true),
                    Fragment = Dx
                });


                // Setup is a constant Condition(false) here, unlike the other plugin features,
                // whose conditions come from settings. No setting feeds this value, so changing it
                // means editing this line. The Scrum file region below is tied to this feature
                // through ComponentScrum.
                Dx.AddElement(new FeatureScrum()
                {
                    Id = "FeatureScrum",
                    Description = "Плагин Scrum",
                    Title = "Плагин Scrum",
                    AllowCheck = true,
                    ParentFeature = Dx.GetElement("FeaturePlugins") as Feature,
                    Setup = new Condition(false),
                    Fragment = Dx
                });

                // INSTALL_EKONOMISTPLUGIN is passed through unchanged, so a true setting gives
                // Condition(true) and a false setting gives Condition(false). The 1C, GARVAREN and
                // production features below follow the same pattern with INSTALL_1C,
                // INSTALL_GARVAREN and INSTALL_PROIZVODSTVO.
                Dx.AddElement(new FeatureEk()
                {
                    Id = "FeatureEk",
                    Description = "Плагин АРМ Экономиста",
                    Title = "Плагин АРМ Экономиста",
                    AllowCheck = true,
                    ParentFeature = Dx.GetElement("FeaturePlugins") as Feature,
                    Setup = new Condition(SettingsFile.Default.INSTALL_EKONOMISTPLUGIN),
                    Fragment = Dx
                });

                // Feature1C is the only plugin feature that owns two components, ComponentC and
                // ComponentCConnector, and it carries C1Action. The connector component takes its
                // file sources from the C1Dir and C1DirDll settings instead of SourceDir, so this
                // feature draws files from more than one source tree.
                Dx.AddElement(new Feature1C()
                {
                    Id = "Feature1C",
                    Description = "Плагин 1C",
                    Title = "Плагин 1C",
                    AllowCheck = true,
                    ParentFeature = Dx.GetElement("FeaturePlugins") as Feature,
                    Setup = new Condition(SettingsFile.Default.INSTALL_1C),
                    Fragment = Dx,
                    Action = new C1Action()
                });

                // The GARVAREN plugin is controlled by INSTALL_GARVAREN. It runs GARVARENAction.
                Dx.AddElement(new FeatureGARVAREN()
                {
                    Id = "FeatureGARVAREN",
                    Description = "Плагин GARVAREN",
                    Title = "Плагин GARVAREN",
                    AllowCheck = true,
                    ParentFeature = Dx.GetElement("FeaturePlugins") as Feature,
                    Setup = new Condition(SettingsFile.Default.INSTALL_GARVAREN),
                    Action = new GARVARENAction(),
                    Fragment = Dx
                });

                // FeaturePr is the last plugin feature. Its component ComponentPr holds the
                // production plugin libraries, one RemovedFile and GanttChart.dll, and all of them
                // depend on INSTALL_PROIZVODSTVO through this feature.
                Dx.AddElement(new FeaturePr()
                {
                    Id = "FeaturePr",
                    Description = "Плагин Производство",
                    Title = "Плагин Производство",
                    AllowCheck = true,
                    ParentFeature = Dx.GetElement("FeaturePlugins") as Feature,
                    Setup = new Condition(SettingsFile.Default.INSTALL_PROIZVODSTVO),
                    Fragment = Dx
                });
                #endregion

                #region Components

                // ComponentMain is used by three separate regions: the root assemblies, the ru
                // resource removals and the Project help entries. All of them share its
                // NeverOverwrite(false) and DeleteOnUninstall(true) values and belong to
                // FeatureMain. Unlike the Directory and Feature entries, the components here are
                // not given a Fragment value.
                Dx.AddElement(new Component()
                {
                    Id = "ComponentMain",
                    NeverOverwrite = new Condition(false),
                    DeleteOnUninstall = new Condition(true),
                    Feature = Dx.GetElement("FeatureMain") as Feature
                });

                // ComponentMainFiles differs from ComponentMain only in having NeverOverwrite =
                // true. The form, dialog and script templates and the client configuration file
                // are assigned to it in the Files region, so they carry that flag while the root
                // libraries do not.
                Dx.AddElement(new Component()
                {
                    Id = "ComponentMainFiles",
                    NeverOverwrite = new Condition(true),
                    DeleteOnUninstall = new Condition(true),
                    Feature = Dx.GetElement("FeatureMain") as Feature
                });

                Dx.AddElement(new Component()
                {
                    Id = "ComponentMainProject",
                    NeverOverwrite = new Condition(false),
                    DeleteOnUninstall = new Condition(true),
                    Feature = Dx.GetElement("FeatureMain") as Feature
                });

                // ComponentClient collects the client executable and its symbols, the two
                // auto-update programs, the log collector and the media and player wrapper
                // libraries from the Client region. It is tied to FeatureClient, which has
                // AllowCheck = false and a constant true Setup.
                Dx.AddElement(new Component()
                {
                    Id = "ComponentClient",
                    NeverOverwrite = new Condition(false),
                    DeleteOnUninstall = new Condition(true),
                    Feature = Dx.GetElement("FeatureClient") as Feature
                });

                // SystemPlugins owns the shared plugin files in the Plugins region. Those files
                // are installed into the Plugins directory but belong to FeatureClient, so they do
                // not depend on FeaturePlugins or on any of its child features.
                Dx.AddElement(new Component()
                {
                    Id = "SystemPlugins",
                    NeverOverwrite = new Condition(false),
                    DeleteOnUninstall = new Condition(true),
                    Feature = Dx.GetElement("FeatureClient") as Feature
                });

                // The server configuration file is the only file assigned to this component. It is
                // therefore the only server-side file with NeverOverwrite = true, which matches
                // how ComponentMainFiles treats the client configuration under FeatureMain.
                Dx.AddElement(new Component()
                {
                    Id = "ComponentMainServerFiles",
                    NeverOverwrite = new Condition(true),
                    DeleteOnUninstall = new Condition(true),
                    Feature = Dx.GetElement("FeatureServer") as Feature
                });


                // ComponentServer holds the server executable with its shortcut, that executable's
                // symbols and the .apk file, all of which are installed into the root folder.
                Dx.AddElement(new Component()
                {
                    Id = "ComponentServer",
                    NeverOverwrite = new Condition(false),
                    DeleteOnUninstall = new Condition(true),
                    Feature = Dx.GetElement("FeatureServer") as Feature
                });

                // ComponentDB is the only component with DeleteOnUninstall = false. Its
                // NeverOverwrite follows the negated OverrideDB switch: OverrideDB = false gives
                // NeverOverwrite(true), and OverrideDB = true gives NeverOverwrite(false). Its two
                // .accdb files are added only when the DB switch is true, so with DB false this
                // component exists but has no files.
                Dx.AddElement(new Component()
                {
                    Id = "ComponentDB",
                    NeverOverwrite = new Condition(!SettingsFile.Default.OverrideDB),
                    DeleteOnUninstall = new Condition(false),
                    Feature = Dx.GetElement("FeatureServer") as Feature
                });

                // ComponentRestartService holds the two restart programs. It and
                // ComponentServerService both point at FeatureServerService, so the restart tools
                // share that feature's condition and its ServerServiceAction.
                Dx.AddElement(new Component()
                {
                    Id = "ComponentRestartService",
                    NeverOverwrite = new Condition(false),
                    DeleteOnUninstall = new Condition(true),
                    Feature = Dx.GetElement("FeatureServerService") as Feature
                });

                Dx.AddElement(new Component()
                {
                    Id = "ComponentServerService",
                    NeverOverwrite = new Condition(false),
                    DeleteOnUninstall = new Condition(true),
                    Feature = Dx.GetElement("FeatureServerService") as Feature
                });

                // The client-service executable is the only file of this component. This component
                // is the only link between that executable and the feature that carries
                // ServerClientServiceAction.
                Dx.AddElement(new Component()
                {
                    Id = "ComponentServerClientService",
                    NeverOverwrite = new Condition(false),
                    DeleteOnUninstall = new Condition(true),
                    Feature = Dx.GetElement("FeatureServerClientService") as Feature
                });


                // Every plugin feature gets exactly one component here except Feature1C, which
                // gets two. ComponentScrum ties the single Scrum plugin file to a feature whose
                // Setup is the constant Condition(false).
                Dx.AddElement(new Component()
                {
                    Id = "ComponentScrum",
                    NeverOverwrite = new Condition(false),
                    DeleteOnUninstall = new Condition(true),
                    Feature = Dx.GetElement("FeatureScrum") as Feature
                });

                Dx.AddElement(new Component()
                {
                    Id = "ComponentEkonomist",
                    NeverOverwrite = new Condition(false),
                    DeleteOnUninstall = new Condition(true),
                    Feature = Dx.GetElement("FeatureEk") as Feature
                });

                // ComponentC receives the 1C client plugin library, its symbols and
                // C8Connector.exe, all read from SourceDir + Plugins.
                Dx.AddElement(new Component()
                {
                    Id = "ComponentC",
                    NeverOverwrite = new Condition(false),
                    DeleteOnUninstall = new Condition(true),
                    Feature = Dx.GetElement("Feature1C") as Feature
                });

                // ComponentCConnector receives the COM server installer, uninstaller and server
                // executable, which come from C1Dir, and the .epf file, which comes from C1DirDll.
                // Both sources are settings that are not joined to SourceDir.
                Dx.AddElement(new Component()
                {
                    Id = "ComponentCConnector",
                    NeverOverwrite = new Condition(false),
                    DeleteOnUninstall = new Condition(true),
                    Feature = Dx.GetElement("Feature1C") as Feature
                });

                // ComponentGARVARENComServer holds both GARVAREN executables and links them to
                // FeatureGARVAREN and its INSTALL_GARVAREN condition.
                Dx.AddElement(new Component()
                {
                    Id = "ComponentGARVARENComServer",
                    NeverOverwrite = new Condition(false),
                    DeleteOnUninstall = new Condition(true),
                    Feature = Dx.GetElement("FeatureGARVAREN") as Feature
                });

                Dx.AddElement(new Component()
                {
                    Id = "ComponentPr",
                    NeverOverwrite = new Condition(false),
                    DeleteOnUninstall = new Condition(true),
                    Feature = Dx.GetElement("FeaturePr") as Feature
                });

                #endregion



                #region Setup

                // These three locals are resolved once and reused by every entry in the root
                // section. Each new File stores the same Directory and Component references, so
                // changing the Id or the component looked up here moves the whole block at once.
                Directory dirSetup = Dx.GetElement("INSTALLLOCATION") as Directory;
                // Root assemblies are read directly from SourceDir with no sub-folder appended, so
                // the top level of the source tree maps onto the install root.
                string AssSetup = SettingsFile.Default.SourceDir;
                Component CompSetup = Dx.GetElement("ComponentMain") as Component;

                // The Id carries a trailing 1 while the Name is Zyan.Communication.dll. The plain
                // Id Zyan.Communication.dll is used by the RemovedFile entry in the
                // production-plugin region, so the two entries for the same file name have
                // different keys in the fragment.
                Dx.AddElement(new File()
                {
                    Id = "Zyan.Communication1.dll",
                    Name = "Zyan.Communication.dll",
                    Directory = dirSetup,
                    SourceDirectory = AssSetup,
                    Component = CompSetup
                });



                // From here on, the root library entries use the same string for Id and Name,
                // which is the pattern most File entries follow. Only a few entries, such as
                // help.chm and the Zyan entry above, use a different Id.
                Dx.AddElement(new File()
                {
                    Id = "CodeEditor.dll",
                    Name = "CodeEditor.dll",
                    Directory = dirSetup,
                    SourceDirectory = AssSetup,
                    Component = CompSetup
                });

                Dx.AddElement(new File()
                {
                    Id = "BaseControls.dll",
                    Name = "BaseControls.dll",
                    Directory = dirSetup,
                    SourceDirectory = AssSetup,
                    Component = CompSetup
                });

                Dx.AddElement(new File()
                {
                    Id = "Controls.dll",
                    Name = "Controls.dll",
                    Directory = dirSetup,
                    SourceDirectory = AssSetup,
                    Component = CompSetup
                });

                // Database.dll goes to the root install folder, not to the DataBase sub-folder.
                // That sub-folder receives only the two .accdb files in the DB region, and those
                // are conditional.
                Dx.AddElement(new File()
                {
                    Id = "Database.dll",
                    Name = "Database.dll",
                    Directory = dirSetup,
                    SourceDirectory = AssSetup,
                    Component = CompSetup
                });

                Dx.AddElement(new File()
                {
                    Id = "Interfaces.dll",
                    Name = "Interfaces.dll",
                    Directory = dirSetup,
                    SourceDirectory = AssSetup,
                    Component = CompSetup
                });

                // Debug symbol files are listed as ordinary File entries next to their libraries
                // and in the same component, so they are installed and removed together with those
                // libraries.
                Dx.AddElement(new File()
                {
                    Id = "BaseControls.pdb",
                    Name = "BaseControls.pdb",
                    Directory = dirSetup,
                    SourceDirectory = AssSetup,
                    Component = CompSetup
                });
                Dx.AddElement(new File()
                {
                    Id = "Controls.pdb",
                    Name = "Controls.pdb",
                    Directory = dirSetup,
                    SourceDirectory = AssSetup,
                    Component = CompSetup
                });
                Dx.AddElement(new File()
                {
                    Id = "Database.pdb",
                    Name = "Database.pdb",
                    Directory = dirSetup,
                    SourceDirectory = AssSetup,
                    Component = CompSetup
                });
                Dx.AddElement(new File()
                {
                    Id = "Interfaces.pdb",
                    Name = "Interfaces.pdb",
                    Directory = dirSetup,
                    SourceDirectory = AssSetup,
                    Component = CompSetup
                });

                // Every DX block in this method tests the same setting. When DX is not true, none
                // of them adds anything, and the root folder gets only the unconditional
                // libraries. This first block lists the v15.1 root files as RemovedFile entries
                // under ComponentMain.
                if (SettingsFile.Default.DX == true)
                {
                    // RemovedFile is given the same Id, Name, Directory, SourceDirectory and
                    // Component properties as File. An entry can therefore be moved between the
                    // install list and the removal list by changing only the type in the new
                    // expression.
                    Dx.AddElement(new RemovedFile()
                    {
                        Id = "DevExpress.Charts.v15.1.Core.dll",
                        Name = "DevExpress.Charts.v15.1.Core.dll",
                        Directory = dirSetup,
                        SourceDirectory = AssSetup,
                        Component = CompSetup
                    });

                    Dx.AddElement(new RemovedFile()
                    {
                        Id = "DevExpress.Data.v15.1.dll",
                        Name = "DevExpress.Data.v15.1.dll",
                        Directory = dirSetup,
                        SourceDirectory = AssSetup,
                        Component = CompSetup
                    });

                    // Each .xml companion file gets its own entry next to its .dll. Every name to
                    // be removed is written out explicitly, so a file left out of this list gets
                    // no removal entry.
                    Dx.AddElement(new RemovedFile()
                    {
                        Id = "DevExpress.Data.v15.1.xml",
                        Name = "DevExpress.Data.v15.1.xml",
                        Directory = dirSetup,
                        SourceDirectory = AssSetup,
                        Component = CompSetup
                    });

                    Dx.AddElement(new RemovedFile()
                    {
                        Id = "DevExpress.Design.v15.1.dll",
                        Name = "DevExpress.Design.v15.1.dll",
                        Directory = dirSetup,
                        SourceDirectory = AssSetup,
                        Component = CompSetup
                    });

                    Dx.AddElement(new RemovedFile()
                    {
                        Id = "DevExpress.Office.v15.1.Core.dll",
                        Name = "DevExpress.Office.v15.1.Core.dll",
                        Directory = dirSetup,
                        SourceDirectory = AssSetup,
                        Component = CompSetup
                    });

                    Dx.AddElement(new RemovedFile()
                    {
                        Id = "DevExpress.Office.v15.1.Core.xml",
                        Name = "DevExpress.Office.v15.1.Core.xml",
                        Directory = dirSetup,
                        SourceDirectory = AssSetup,
                        Component = CompSetup
                    });

                    Dx.AddElement(new RemovedFile()
                    {
                        Id = "DevExpress.Printing.v15.1.Core.dll",
                        Name = "DevExpress.Printing.v15.1.Core.dll",
                        Directory = dirSetup,
                        SourceDirectory = AssSetup,
                        Component = CompSetup
                    });

                    Dx.AddElement(new RemovedFile()
                    {
                        Id = "DevExpress.Printing.v15.1.Core.xml",
                        Name = "DevExpress.Printing.v15.1.Core.xml",
                        Directory = dirSetup,
                        SourceDirectory = AssSetup,
                        Component = CompSetup
                    });

                    Dx.AddElement(new RemovedFile()
                    {
                        Id = "DevExpress.RichEdit.v15.1.Core.dll",
                        Name = "DevExpress.RichEdit.v15.1.Core.dll",
                        Directory = dirSetup,
                        SourceDirectory = AssSetup,
                        Component = CompSetup
                    });
                    Dx.AddElement(new RemovedFile()
                    {
                        Id = "DevExpress.RichEdit.v15.1.Core.xml",
                        Name = "DevExpress.RichEdit.v15.1.Core.xml",
                        Directory = dirSetup,
                        SourceDirectory = AssSetup,
                        Component = CompSetup
                    });

                    Dx.AddElement(new RemovedFile()
                    {
                        Id = "DevExpress.Utils.v15.1.dll",
                        Name = "DevExpress.Utils.v15.1.dll",
                        Directory = dirSetup,
                        SourceDirectory = AssSetup,
                        Component = CompSetup
                    });

                    Dx.AddElement(new RemovedFile()
                    {
                        Id = "DevExpress.Utils.v15.1.xml",
                        Name = "DevExpress.Utils.v15.1.xml",
                        Directory = dirSetup,
                        SourceDirectory = AssSetup,
                        Component = CompSetup
                    });

                    Dx.AddElement(new RemovedFile()
                    {
                        Id = "DevExpress.XtraBars.v15.1.Design.dll",
                        Name = "DevExpress.XtraBars.v15.1.Design.dll",
                        Directory = dirSetup,
                        SourceDirectory = AssSetup,
                        Component = CompSetup
                    });

                    Dx.AddElement(new RemovedFile()
                    {
                        Id = "DevExpress.XtraBars.v15.1.dll",
                        Name = "DevExpress.XtraBars.v15.1.dll",
                        Directory = dirSetup,
                        SourceDirectory = AssSetup,
                        Component = CompSetup
                    });

                    Dx.AddElement(new RemovedFile()
                    {
                        Id = "DevExpress.XtraBars.v15.1.xml",
                        Name = "DevExpress.XtraBars.v15.1.xml",
                        Directory = dirSetup,
                        SourceDirectory = AssSetup,
                        Component = CompSetup
                    });

                    Dx.AddElement(new RemovedFile()
                    {
                        Id = "DevExpress.XtraCharts.v15.1.Design.dll",
                        Name = "DevExpress.XtraCharts.v15.1.Design.dll",
                        Directory = dirSetup,
                        SourceDirectory = AssSetup,
                        Component = CompSetup
                    });

                    Dx.AddElement(new RemovedFile()
                    {
                        Id = "DevExpress.XtraCharts.v15.1.dll",
                        Name = "DevExpress.XtraCharts.v15.1.dll",
                        Directory = dirSetup,
                        SourceDirectory = AssSetup,
                        Component = CompSetup
                    });
                    Dx.AddElement(new RemovedFile()
                    {
                        Id = "DevExpress.XtraCharts.v15.1.Extensions.dll",
                        Name = "DevExpress.XtraCharts.v15.1.Extensions.dll",
                        Directory = dirSetup,
                        SourceDirectory = AssSetup,
                        Component = CompSetup
                    });

                    Dx.AddElement(new RemovedFile()
                    {
                        Id = "DevExpress.XtraCharts.v15.1.UI.dll",
                        Name = "DevExpress.XtraCharts.v15.1.UI.dll",
                        Directory = dirSetup,
                        SourceDirectory = AssSetup,
                        Component = CompSetup
                    });

                    Dx.AddElement(new RemovedFile()
                    {
                        Id = "DevExpress.XtraCharts.v15.1.UI.xml",
                        Name = "DevExpress.XtraCharts.v15.1.UI.xml",
                        Directory = dirSetup,
                        SourceDirectory = AssSetup,
                        Component = CompSetup
                    });

                    Dx.AddElement(new RemovedFile()
                    {
                        Id = "DevExpress.XtraCharts.v15.1.Wizard.dll",
                        Name = "DevExpress.XtraCharts.v15.1.Wizard.dll",
                        Directory = dirSetup,
                        SourceDirectory = AssSetup,
                        Component = CompSetup
                    });
                    Dx.AddElement(new RemovedFile()
                    {
                        Id = "DevExpress.XtraCharts.v15.1.Wizard.xml",
                        Name = "DevExpress.XtraCharts.v15.1.Wizard.xml",
                        Directory = dirSetup,
                        SourceDirectory = AssSetup,
                        Component = CompSetup
                    });

                    Dx.AddElement(new RemovedFile()
                    {
                        Id = "DevExpress.XtraCharts.v15.1.xml",
                        Name = "DevExpress.XtraCharts.v15.1.xml",
                        Directory = dirSetup,
                        SourceDirectory = AssSetup,
                        Component = CompSetup
                    });

                    Dx.AddElement(new RemovedFile()
                    {
                        Id = "DevExpress.XtraEditors.v15.1.Design.dll",
                        Name = "DevExpress.XtraEditors.v15.1.Design.dll",
                        Directory = dirSetup,
                        SourceDirectory = AssSetup,
                        Component = CompSetup
                    });
                    Dx.AddElement(new RemovedFile()
                    {
                        Id = "DevExpress.XtraEditors.v15.1.dll",
                        Name = "DevExpress.XtraEditors.v15.1.dll",
                        Directory = dirSetup,
                        SourceDirectory = AssSetup,
                        Component = CompSetup
                    });

                    Dx.AddElement(new RemovedFile()
                    {
                        Id = "DevExpress.XtraEditors.v15.1.xml",
                        Name = "DevExpress.XtraEditors.v15.1.xml",
                        Directory = dirSetup,
                        SourceDirectory = AssSetup,
                        Component = CompSetup
                    });

                    Dx.AddElement(new RemovedFile()
                    {
                        Id = "DevExpress.XtraGrid.v15.1.Design.dll",
                        Name = "DevExpress.XtraGrid.v15.1.Design.dll",
                        Directory = dirSetup,
                        SourceDirectory = AssSetup,
                        Component = CompSetup
                    });


                    Dx.AddElement(new RemovedFile()
                    {
                        Id = "DevExpress.XtraGrid.v15.1.dll",
                        Name = "DevExpress.XtraGrid.v15.1.dll",
                        Directory = dirSetup,
                        SourceDirectory = AssSetup,
                        Component = CompSetup
                    });
                    Dx.AddElement(new RemovedFile()
                    {
                        Id = "DevExpress.XtraGrid.v15.1.xml",
                        Name = "DevExpress.XtraGrid.v15.1.xml",
                        Directory = dirSetup,
                        SourceDirectory = AssSetup,
                        Component = CompSetup
                    });

                    Dx.AddElement(new RemovedFile()
                    {
                        Id = "DevExpress.XtraLayout.v15.1.Design.dll",
                        Name = "DevExpress.XtraLayout.v15.1.Design.dll",
                        Directory = dirSetup,
                        SourceDirectory = AssSetup,
                        Component = CompSetup
                    });
                    Dx.AddElement(new RemovedFile()
                    {
                        Id = "DevExpress.XtraLayout.v15.1.dll",
                        Name = "DevExpress.XtraLayout.v15.1.dll",
                        Directory = dirSetup,
                        SourceDirectory = AssSetup,
                        Component = CompSetup
                    });

                    Dx.AddElement(new RemovedFile()
                    {
                        Id = "DevExpress.XtraLayout.v15.1.xml",
                        Name = "DevExpress.XtraLayout.v15.1.xml",
                        Directory = dirSetup,
                        SourceDirectory = AssSetup,
                        Component = CompSetup
                    });
                    Dx.AddElement(new RemovedFile()
                    {
                        Id = "DevExpress.XtraNavBar.v15.1.Design.dll",
                        Name = "DevExpress.XtraNavBar.v15.1.Design.dll",
                        Directory = dirSetup,
                        SourceDirectory = AssSetup,
                        Component = CompSetup
                    });

                    Dx.AddElement(new RemovedFile()
                    {
                        Id = "DevExpress.XtraNavBar.v15.1.dll",
                        Name = "DevExpress.XtraNavBar.v15.1.dll",
                        Directory = dirSetup,
                        SourceDirectory = AssSetup,
                        Component = CompSetup
                    });

                    Dx.AddElement(new RemovedFile()
                    {
                        Id = "DevExpress.XtraNavBar.v15.1.xml",
                        Name = "DevExpress.XtraNavBar.v15.1.xml",
                        Directory = dirSetup,
                        SourceDirectory = AssSetup,
                        Component = CompSetup
                    });
                    Dx.AddElement(new RemovedFile()
                    {
                        Id = "DevExpress.XtraPrinting.v15.1.Design.dll",
                        Name = "DevExpress.XtraPrinting.v15.1.Design.dll",
                        Directory = dirSetup,
                        SourceDirectory = AssSetup,
                        Component = CompSetup
                    });

                    Dx.AddElement(new RemovedFile()
                    {
                        Id = "DevExpress.XtraPrinting.v15.1.dll",
                        Name = "DevExpress.XtraPrinting.v15.1.dll",
                        Directory = dirSetup,
                        SourceDirectory = AssSetup,
                        Component = CompSetup
                    });
                    Dx.AddElement(new RemovedFile()
                    {
                        Id = "DevExpress.XtraPrinting.v15.1.xml",
                        Name = "DevExpress.XtraPrinting.v15.1.xml",
                        Directory = dirSetup,
                        SourceDirectory = AssSetup,
                        Component = CompSetup
                    });

                    Dx.AddElement(new RemovedFile()
                    {
                        Id = "DevExpress.XtraRichEdit.v15.1.Design.dll",
                        Name = "DevExpress.XtraRichEdit.v15.1.Design.dll",
                        Directory = dirSetup,
                        SourceDirectory = AssSetup,
                        Component = CompSetup
                    });
                    Dx.AddElement(new RemovedFile()
                    {
                        Id = "DevExpress.XtraRichEdit.v15.1.dll",
                        Name = "DevExpress.XtraRichEdit.v15.1.dll",
                        Directory = dirSetup,
                        SourceDirectory = AssSetup,
                        Component = CompSetup
                    });

                    Dx.AddElement(new RemovedFile()
                    {
                        Id = "DevExpress.XtraRichEdit.v15.1.Extensions.dll",
                        Name = "DevExpress.XtraRichEdit.v15.1.Extensions.dll",
                        Directory = dirSetup,
                        SourceDirectory = AssSetup,
                        Component = CompSetup
                    });

                    Dx.AddElement(new RemovedFile()
                    {
                        Id = "DevExpress.XtraRichEdit.v15.1.Extensions.xml",
                        Name = "DevExpress.XtraRichEdit.v15.1.Extensions.xml",
                        Directory = dirSetup,
                        SourceDirectory = AssSetup,
                        Component = CompSetup
                    });
                    Dx.AddElement(new RemovedFile()
                    {
                        Id = "DevExpress.XtraRichEdit.v15.1.xml",
                        Name = "DevExpress.XtraRichEdit.v15.1.xml",
                        Directory = dirSetup,
                        SourceDirectory = AssSetup,
                        Component = CompSetup
                    });

                    Dx.AddElement(new RemovedFile()
                    {
                        Id = "DevExpress.XtraTreeList.v15.1.Design.dll",
                        Name = "DevExpress.XtraTreeList.v15.1.Design.dll",
                        Directory = dirSetup,
                        SourceDirectory = AssSetup,
                        Component = CompSetup
                    });

                    Dx.AddElement(new RemovedFile()
                    {
                        Id = "DevExpress.XtraTreeList.v15.1.dll",
                        Name = "DevExpress.XtraTreeList.v15.1.dll",
                        Directory = dirSetup,
                        SourceDirectory = AssSetup,
                        Component = CompSetup
                    });

                    Dx.AddElement(new RemovedFile()
                    {
                        Id = "DevExpress.XtraTreeList.v15.1.xml",
                        Name = "DevExpress.XtraTreeList.v15.1.xml",
                        Directory = dirSetup,
                        SourceDirectory = AssSetup,
                        Component = CompSetup
                    });
                }



                // This block repeats the same DX test for one more root removal. Elements are
                // added in source order, so this entry sits after the v15.1 set in the fragment.
                if (SettingsFile.Default.DX == true)
                {
                    Dx.AddElement(new RemovedFile()
                    {
                        Id = "DevExpress.Patch.Common.dll",
                        Name = "DevExpress.Patch.Common.dll",
                        Directory = dirSetup,
                        SourceDirectory = AssSetup,
                        Component = CompSetup
                    });

                }




                // This block pairs a v15.1 skins library with a v15.2 images library under one DX
                // test, so it mixes the two versions that the surrounding blocks keep apart.
                if (SettingsFile.Default.DX == true)
                {
                    Dx.AddElement(new RemovedFile()
                    {
                        Id = "DevExpress.BonusSkins.v15.1.dll",
                        Name = "DevExpress.BonusSkins.v15.1.dll",
                        Directory = dirSetup,
                        SourceDirectory = AssSetup,
                        Component = CompSetup
                    });

                    Dx.AddElement(new RemovedFile()
                    {
                        Id = "DevExpress.Images.v15.2.dll",
                        Name = "DevExpress.Images.v15.2.dll",
                        Directory = dirSetup,
                        SourceDirectory = AssSetup,
                        Component = CompSetup
                    });
                }

                // When DX is set, the build's DevExpress.dll (stand-in for the suite) is installed and
                // the v15.2 assemblies, with their .xml files, are removed like the v15.1 set.
                // With DX off, neither the new set is added nor the old set removed.
                if (SettingsFile.Default.DX == true)
                {
                    // This is the only File, rather than RemovedFile, inside this DX block. It
                    // targets the root folder under ComponentMain, like the removals that follow
                    // it.
                    Dx.AddElement(new File()
                    {
                        Id = "DevExpress.dll",
                        Name = "DevExpress.dll",
                        Directory = dirSetup,
                        SourceDirectory = AssSetup,
                        Component = CompSetup
                    });

                    {
                        // The nested braces only group statements and declare no locals, so the
                        // v15.2 removals inside them run in the same DX branch as the File above
                        // and change nothing at runtime.
                        Dx.AddElement(new RemovedFile()
                        {
                            Id = "DevExpress.Charts.v15.2.Core.dll",
                            Name = "DevExpress.Charts.v15.2.Core.dll",
                            Directory = dirSetup,
                            SourceDirectory = AssSetup,
                            Component = CompSetup
                        });

                        Dx.AddElement(new RemovedFile()
                        {
                            Id = "DevExpress.Data.v15.2.dll",
                            Name = "DevExpress.Data.v15.2.dll",
                            Directory = dirSetup,
                            SourceDirectory = AssSetup,
                            Component = CompSetup
                        });

                        Dx.AddElement(new RemovedFile()
                        {
                            Id = "DevExpress.Data.v15.2.xml",
                            Name = "DevExpress.Data.v15.2.xml",
                            Directory = dirSetup,
                            SourceDirectory = AssSetup,
                            Component = CompSetup
                        });

                        Dx.AddElement(new RemovedFile()
                        {
                            Id = "DevExpress.Design.v15.2.dll",
                            Name = "DevExpress.Design.v15.2.dll",
                            Directory = dirSetup,
                            SourceDirectory = AssSetup,
                            Component = CompSetup
                        });

                        Dx.AddElement(new RemovedFile()
                        {
                            Id = "DevExpress.Office.v15.2.Core.dll",
                            Name = "DevExpress.Office.v15.2.Core.dll",
                            Directory = dirSetup,
                            SourceDirectory = AssSetup,
                            Component = CompSetup
                        });

                        Dx.AddElement(new RemovedFile()
                        {
                            Id = "DevExpress.Office.v15.2.Core.xml",
                            Name = "DevExpress.Office.v15.2.Core.xml",
                            Directory = dirSetup,
                            SourceDirectory = AssSetup,
                            Component = CompSetup
                        });

                        Dx.AddElement(new RemovedFile()
                        {
                            Id = "DevExpress.Printing.v15.2.Core.dll",
                            Name = "DevExpress.Printing.v15.2.Core.dll",
                            Directory = dirSetup,
                            SourceDirectory = AssSetup,
                            Component = CompSetup
                        });

                        Dx.AddElement(new RemovedFile()
                        {
                            Id = "DevExpress.Printing.v15.2.Core.xml",
                            Name = "DevExpress.Printing.v15.2.Core.xml",
                            Directory = dirSetup,
                            SourceDirectory = AssSetup,
                            Component = CompSetup
                        });

                        Dx.AddElement(new RemovedFile()
                        {
                            Id = "DevExpress.RichEdit.v15.2.Core.dll",
                            Name = "DevExpress.RichEdit.v15.2.Core.dll",
                            Directory = dirSetup,
                            SourceDirectory = AssSetup,
                            Component = CompSetup
                        });
                        Dx.AddElement(new RemovedFile()
                        {
                            Id = "DevExpress.RichEdit.v15.2.Core.xml",
                            Name = "DevExpress.RichEdit.v15.2.Core.xml",
                            Directory = dirSetup,
                            SourceDirectory = AssSetup,
                            Component = CompSetup
                        });

                        Dx.AddElement(new RemovedFile()
                        {
                            Id = "DevExpress.Utils.v15.2.dll",
                            Name = "DevExpress.Utils.v15.2.dll",
                            Directory = dirSetup,
                            SourceDirectory = AssSetup,
                            Component = CompSetup
                        });

                        Dx.AddElement(new RemovedFile()
                        {
                            Id = "DevExpress.Utils.v15.2.xml",
                            Name = "DevExpress.Utils.v15.2.xml",
                            Directory = dirSetup,
                            SourceDirectory = AssSetup,
                            Component = CompSetup
                        });

                        Dx.AddElement(new RemovedFile()
                        {
                            Id = "DevExpress.XtraBars.v15.2.Design.dll",
                            Name = "DevExpress.XtraBars.v15.2.Design.dll",
                            Directory = dirSetup,
                            SourceDirectory = AssSetup,
                            Component = CompSetup
                        });

                        Dx.AddElement(new RemovedFile()
                        {
                            Id = "DevExpress.XtraBars.v15.2.dll",
                            Name = "DevExpress.XtraBars.v15.2.dll",
                            Directory = dirSetup,
                            SourceDirectory = AssSetup,
                            Component = CompSetup
                        });

                        Dx.AddElement(new RemovedFile()
                        {
                            Id = "DevExpress.XtraBars.v15.2.xml",
                            Name = "DevExpress.XtraBars.v15.2.xml",
                            Directory = dirSetup,
                            SourceDirectory = AssSetup,
                            Component = CompSetup
                        });

                        Dx.AddElement(new RemovedFile()
                        {
                            Id = "DevExpress.XtraCharts.v15.2.Design.dll",
                            Name = "DevExpress.XtraCharts.v15.2.Design.dll",
                            Directory = dirSetup,
                            SourceDirectory = AssSetup,
                            Component = CompSetup
                        });

                        Dx.AddElement(new RemovedFile()
                        {
                            Id = "DevExpress.XtraCharts.v15.2.dll",
                            Name = "DevExpress.XtraCharts.v15.2.dll",
                            Directory = dirSetup,
                            SourceDirectory = AssSetup,
                            Component = CompSetup
                        });
                        Dx.AddElement(new RemovedFile()
                        {
                            Id = "DevExpress.XtraCharts.v15.2.Extensions.dll",
                            Name = "DevExpress.XtraCharts.v15.2.Extensions.dll",
                            Directory = dirSetup,
                            SourceDirectory = AssSetup,
                            Component = CompSetup
                        });

                        Dx.AddElement(new RemovedFile()
                        {
                            Id = "DevExpress.XtraCharts.v15.2.UI.dll",
                            Name = "DevExpress.XtraCharts.v15.2.UI.dll",
                            Directory = dirSetup,
                            SourceDirectory = AssSetup,
                            Component = CompSetup
                        });

                        Dx.AddElement(new RemovedFile()
                        {
                            Id = "DevExpress.XtraCharts.v15.2.UI.xml",
                            Name = "DevExpress.XtraCharts.v15.2.UI.xml",
                            Directory = dirSetup,
                            SourceDirectory = AssSetup,
                            Component = CompSetup
                        });

                        Dx.AddElement(new RemovedFile()
                        {
                            Id = "DevExpress.XtraCharts.v15.2.Wizard.dll",
                            Name = "DevExpress.XtraCharts.v15.2.Wizard.dll",
                            Directory = dirSetup,
                            SourceDirectory = AssSetup,
                            Component = CompSetup
                        });
                        Dx.AddElement(new RemovedFile()
                        {
                            Id = "DevExpress.XtraCharts.v15.2.Wizard.xml",
                            Name = "DevExpress.XtraCharts.v15.2.Wizard.xml",
                            Directory = dirSetup,
                            SourceDirectory = AssSetup,
                            Component = CompSetup
                        });

                        Dx.AddElement(new RemovedFile()
                        {
                            Id = "DevExpress.XtraCharts.v15.2.xml",
                            Name = "DevExpress.XtraCharts.v15.2.xml",
                            Directory = dirSetup,
                            SourceDirectory = AssSetup,
                            Component = CompSetup
                        });

                        Dx.AddElement(new RemovedFile()
                        {
                            Id = "DevExpress.XtraEditors.v15.2.Design.dll",
                            Name = "DevExpress.XtraEditors.v15.2.Design.dll",
                            Directory = dirSetup,
                            SourceDirectory = AssSetup,
                            Component = CompSetup
                        });
                        Dx.AddElement(new RemovedFile()
                        {
                            Id = "DevExpress.XtraEditors.v15.2.dll",
                            Name = "DevExpress.XtraEditors.v15.2.dll",
                            Directory = dirSetup,
                            SourceDirectory = AssSetup,
                            Component = CompSetup
                        });

                        Dx.AddElement(new RemovedFile()
                        {
                            Id = "DevExpress.XtraEditors.v15.2.xml",
                            Name = "DevExpress.XtraEditors.v15.2.xml",
                            Directory = dirSetup,
                            SourceDirectory = AssSetup,
                            Component = CompSetup
                        });

                        Dx.AddElement(new RemovedFile()
                        {
                            Id = "DevExpress.XtraGrid.v15.2.Design.dll",
                            Name = "DevExpress.XtraGrid.v15.2.Design.dll",
                            Directory = dirSetup,
                            SourceDirectory = AssSetup,
                            Component = CompSetup
                        });


                        Dx.AddElement(new RemovedFile()
                        {
                            Id = "DevExpress.XtraGrid.v15.2.dll",
                            Name = "DevExpress.XtraGrid.v15.2.dll",
                            Directory = dirSetup,
                            SourceDirectory = AssSetup,
                            Component = CompSetup
                        });
                        Dx.AddElement(new RemovedFile()
                        {
                            Id = "DevExpress.XtraGrid.v15.2.xml",
                            Name = "DevExpress.XtraGrid.v15.2.xml",
                            Directory = dirSetup,
                            SourceDirectory = AssSetup,
                            Component = CompSetup
                        });

                        Dx.AddElement(new RemovedFile()
                        {
                            Id = "DevExpress.XtraLayout.v15.2.Design.dll",
                            Name = "DevExpress.XtraLayout.v15.2.Design.dll",
                            Directory = dirSetup,
                            SourceDirectory = AssSetup,
                            Component = CompSetup
                        });
                        Dx.AddElement(new RemovedFile()
                        {
                            Id = "DevExpress.XtraLayout.v15.2.dll",
                            Name = "DevExpress.XtraLayout.v15.2.dll",
                            Directory = dirSetup,
                            SourceDirectory = AssSetup,
                            Component = CompSetup
                        });

                        Dx.AddElement(new RemovedFile()
                        {
                            Id = "DevExpress.XtraLayout.v15.2.xml",
                            Name = "DevExpress.XtraLayout.v15.2.xml",
                            Directory = dirSetup,
                            SourceDirectory = AssSetup,
                            Component = CompSetup
                        });
                        Dx.AddElement(new RemovedFile()
                        {
                            Id = "DevExpress.XtraNavBar.v15.2.Design.dll",
                            Name = "DevExpress.XtraNavBar.v15.2.Design.dll",
                            Directory = dirSetup,
                            SourceDirectory = AssSetup,
                            Component = CompSetup
                        });

                        Dx.AddElement(new RemovedFile()
                        {
                            Id = "DevExpress.XtraNavBar.v15.2.dll",
                            Name = "DevExpress.XtraNavBar.v15.2.dll",
                            Directory = dirSetup,
                            SourceDirectory = AssSetup,
                            Component = CompSetup
                        });

                        Dx.AddElement(new RemovedFile()
                        {
                            Id = "DevExpress.XtraNavBar.v15.2.xml",
                            Name = "DevExpress.XtraNavBar.v15.2.xml",
                            Directory = dirSetup,
                            SourceDirectory = AssSetup,
                            Component = CompSetup
                        });
                        Dx.AddElement(new RemovedFile()
                        {
                            Id = "DevExpress.XtraPrinting.v15.2.Design.dll",
                            Name = "DevExpress.XtraPrinting.v15.2.Design.dll",
                            Directory = dirSetup,
                            SourceDirectory = AssSetup,
                            Component = CompSetup
                        });

                        Dx.AddElement(new RemovedFile()
                        {
                            Id = "DevExpress.XtraPrinting.v15.2.dll",
                            Name = "DevExpress.XtraPrinting.v15.2.dll",
                            Directory = dirSetup,
                            SourceDirectory = AssSetup,
                            Component = CompSetup
                        });
                        Dx.AddElement(new RemovedFile()
                        {
                            Id = "DevExpress.XtraPrinting.v15.2.xml",
                            Name = "DevExpress.XtraPrinting.v15.2.xml",
                            Directory = dirSetup,
                            SourceDirectory = AssSetup,
                            Component = CompSetup
                        });

                        Dx.AddElement(new RemovedFile()
                        {
                            Id = "DevExpress.XtraRichEdit.v15.2.Design.dll",
                            Name = "DevExpress.XtraRichEdit.v15.2.Design.dll",
                            Directory = dirSetup,
                            SourceDirectory = AssSetup,
                            Component = CompSetup
                        });
                        Dx.AddElement(new RemovedFile()
                        {
                            Id = "DevExpress.XtraRichEdit.v15.2.dll",
                            Name = "DevExpress.XtraRichEdit.v15.2.dll",
                            Directory = dirSetup,
                            SourceDirectory = AssSetup,
                            Component = CompSetup
                        });

                        Dx.AddElement(new RemovedFile()
                        {
                            Id = "DevExpress.XtraRichEdit.v15.2.Extensions.dll",
                            Name = "DevExpress.XtraRichEdit.v15.2.Extensions.dll",
                            Directory = dirSetup,
                            SourceDirectory = AssSetup,
                            Component = CompSetup
                        });

                        Dx.AddElement(new RemovedFile()
                        {
                            Id = "DevExpress.XtraRichEdit.v15.2.Extensions.xml",
                            Name = "DevExpress.XtraRichEdit.v15.2.Extensions.xml",
                            Directory = dirSetup,
                            SourceDirectory = AssSetup,
                            Component = CompSetup
                        });
                        Dx.AddElement(new RemovedFile()
                        {
                            Id = "DevExpress.XtraRichEdit.v15.2.xml",
                            Name = "DevExpress.XtraRichEdit.v15.2.xml",
                            Directory = dirSetup,
                            SourceDirectory = AssSetup,
                            Component = CompSetup
                        });

                        Dx.AddElement(new RemovedFile()
                        {
                            Id = "DevExpress.XtraTreeList.v15.2.Design.dll",
                            Name = "DevExpress.XtraTreeList.v15.2.Design.dll",
                            Directory = dirSetup,
                            SourceDirectory = AssSetup,
                            Component = CompSetup
                        });

                        Dx.AddElement(new RemovedFile()
                        {
                            Id = "DevExpress.XtraTreeList.v15.2.dll",
                            Name = "DevExpress.XtraTreeList.v15.2.dll",
                            Directory = dirSetup,
                            SourceDirectory = AssSetup,
                            Component = CompSetup
                        });

                        Dx.AddElement(new RemovedFile()
                        {
                            Id = "DevExpress.XtraTreeList.v15.2.xml",
                            Name = "DevExpress.XtraTreeList.v15.2.xml",
                            Directory = dirSetup,
                            SourceDirectory = AssSetup,
                            Component = CompSetup
                        });
                    }


                    {
                        // A second brace group holds two more v15.2 removals, a skins library and
                        // a sparkline library, that are not in the main group. They are still
                        // inside the same DX test.
                        Dx.AddElement(new RemovedFile()
                        {
                            Id = "DevExpress.BonusSkins.v15.2.dll",
                            Name = "DevExpress.BonusSkins.v15.2.dll",
                            Directory = dirSetup,
                            SourceDirectory = AssSetup,
                            Component = CompSetup
                        });
                        Dx.AddElement(new RemovedFile()
                        {
                            Id = "DevExpress.Sparkline.v15.2.Core.dll",
                            Name = "DevExpress.Sparkline.v15.2.Core.dll",
                            Directory = dirSetup,
                            SourceDirectory = AssSetup,
                            Component = CompSetup
                        });
                    }

                }

                // These files are added whatever DX is set to.
                // The build's other stand-ins and the packages the programs (and the setup's copies in Setup) load.
                foreach (string name in new[] { "QLicense.dll", "Tools.dll", "SampleDesignerHost.dll", "CoolPrintPreview.dll", "Microsoft.Office.Interop.dll", "zxing.dll",
                    "MySqlConnector.dll", "Microsoft.Bcl.AsyncInterfaces.dll", "Microsoft.Extensions.DependencyInjection.Abstractions.dll", "Microsoft.Extensions.Logging.Abstractions.dll",
                    "System.Buffers.dll", "System.Diagnostics.DiagnosticSource.dll", "System.Memory.dll", "System.Numerics.Vectors.dll", "System.Resources.Extensions.dll",
                    "System.Runtime.CompilerServices.Unsafe.dll", "System.Threading.Tasks.Extensions.dll", "Microsoft.Deployment.Compression.Cab.dll", "Interop.IWshRuntimeLibrary.dll" })
                    Dx.AddElement(new File() { Id = name, Name = name, Directory = dirSetup, SourceDirectory = AssSetup, Component = CompSetup });
                // These individual entries continue the unconditional root set begun by the loop
                // above. They use the same three locals, so they go to the root folder under
                // ComponentMain.
                Dx.AddElement(new File()
                {
                    Id = "DotNetZip.dll",
                    Name = "DotNetZip.dll",
                    Directory = dirSetup,
                    SourceDirectory = AssSetup,
                    Component = CompSetup
                });
                Dx.AddElement(new File()
                {
                    Id = "ScriptDotNet.dll",
                    Name = "ScriptDotNet.dll",
                    Directory = dirSetup,
                    SourceDirectory = AssSetup,
                    Component = CompSetup
                });
                // The service and control-service libraries and their symbols belong to
                // ComponentMain, not to a server component, so they are installed with FeatureMain
                // whatever ClientInstall holds.
                Dx.AddElement(new File()
                {
                    Id = "Service.dll",
                    Name = "Service.dll",
                    Directory = dirSetup,
                    SourceDirectory = AssSetup,
                    Component = CompSetup
                });
                Dx.AddElement(new File()
                {
                    Id = "Service.pdb",
                    Name = "Service.pdb",
                    Directory = dirSetup,
                    SourceDirectory = AssSetup,
                    Component = CompSetup
                });
                Dx.AddElement(new File()
                {
                    Id = "Controls.Service.dll",
                    Name = "Controls.Service.dll",
                    Directory = dirSetup,
                    SourceDirectory = AssSetup,
                    Component = CompSetup
                });
                Dx.AddElement(new File()
                {
                    Id = "Controls.Service.pdb",
                    Name = "Controls.Service.pdb",
                    Directory = dirSetup,
                    SourceDirectory = AssSetup,
                    Component = CompSetup
                });


                // This DX block adds files instead of removing them. The WPF editor and docking
                // libraries and System.Windows.Forms.DataVisualization.dll are installed only when
                // DX is true, into the root folder under ComponentMain.
                if (SettingsFile.Default.DX == true)
                {


                    {
                        Dx.AddElement(new File()
                        {
                            Id = "ActiproSoftware.Docking.Wpfdll",
                            Name = "ActiproSoftware.Docking.Wpf.dll",
                            Directory = dirSetup,
                            SourceDirectory = AssSetup,
                            Component = CompSetup
                        });

                        Dx.AddElement(new File()
                        {
                            Id = "ActiproSoftware.Shared.Wpf.dll",
                            Name = "ActiproSoftware.Shared.Wpf.dll",
                            Directory = dirSetup,
                            SourceDirectory = AssSetup,
                            Component = CompSetup
                        });

                        Dx.AddElement(new File()
                        {
                            Id = "ActiproSoftware.SyntaxEditor.Addons.DotNet.Wpf.dll",
                            Name = "ActiproSoftware.SyntaxEditor.Addons.DotNet.Wpf.dll",
                            Directory = dirSetup,
                            SourceDirectory = AssSetup,
                            Component = CompSetup
                        });

                        Dx.AddElement(new File()
                        {
                            Id = "ActiproSoftware.SyntaxEditor.Wpf.dll",
                            Name = "ActiproSoftware.SyntaxEditor.Wpf.dll",
                            Directory = dirSetup,
                            SourceDirectory = AssSetup,
                            Component = CompSetup
                        });

                        Dx.AddElement(new File()
                        {
                            Id = "ActiproSoftware.Text.Addons.DotNet.Wpf.dll",
                            Name = "ActiproSoftware.Text.Addons.DotNet.Wpf.dll",
                            Directory = dirSetup,
                            SourceDirectory = AssSetup,
                            Component = CompSetup
                        });
                        Dx.AddElement(new File()
                        {
                            Id = "ActiproSoftware.Text.LLParser.Wpf.dll",
                            Name = "ActiproSoftware.Text.LLParser.Wpf.dll",
                            Directory = dirSetup,
                            SourceDirectory = AssSetup,
                            Component = CompSetup
                        });
                        Dx.AddElement(new File()
                        {
                            Id = "ActiproSoftware.Text.Wpf.dll",
                            Name = "ActiproSoftware.Text.Wpf.dll",
                            Directory = dirSetup,
                            SourceDirectory = AssSetup,
                            Component = CompSetup
                        });

                        // System.Windows.Forms.DataVisualization.dll shares the DX condition of
                        // the WPF libraries above, so turning DX off drops this library as well.
                        Dx.AddElement(new File()
                        {
                            Id = "System.Windows.Forms.DataVisualization.dll",
                            Name = "System.Windows.Forms.DataVisualization.dll",
                            Directory = dirSetup,
                            SourceDirectory = AssSetup,
                            Component = CompSetup
                        });
                    }
                }

                // This entry comes after the DX block and outside it, so the library is installed
                // whether DX is true or not.
                Dx.AddElement(new File()
                {
                    Id = "System.Data.SqlServerCe.dll",
                    Name = "System.Data.SqlServerCe.dll",
                    Directory = dirSetup,
                    SourceDirectory = AssSetup,
                    Component = CompSetup
                });


                #endregion

                #region Прочие файлы для setup

                // The language section targets the ru directory but still uses ComponentMain, so
                // these removals belong to FeatureMain, the same feature as the root assemblies.
                Directory dirSetupLang = Dx.GetElement("ru") as Directory;
                // The source path is built again by concatenation instead of being read from the
                // ru Directory. With a SourceDir of C:\build\ it gives C:\build\ru, the same value
                // that was given to that directory.
                string AssSetupLang = SettingsFile.Default.SourceDir + "ru";
                Component CompSetupLang = Dx.GetElement("ComponentMain") as Component;

                // The v15.1 resource assemblies are removed from ru only under DX, in the same way
                // as the v15.1 root removals.
                if (SettingsFile.Default.DX == true)
                {
                    // Each name here is the matching root assembly name with .resources inserted
                    // before .dll. For example, Data.v15.1.dll in the root pairs with
                    // Data.v15.1.resources.dll in ru.
                    Dx.AddElement(new RemovedFile()
                    {
                        Id = "DevExpress.Data.v15.1.resources.dll",
                        Name = "DevExpress.Data.v15.1.resources.dll",
                        Directory = dirSetupLang,
                        SourceDirectory = AssSetupLang,
                        Component = CompSetupLang
                    });

                    Dx.AddElement(new RemovedFile()
                    {
                        Id = "DevExpress.Office.v15.1.Core.resources.dll",
                        Name = "DevExpress.Office.v15.1.Core.resources.dll",
                        Directory = dirSetupLang,
                        SourceDirectory = AssSetupLang,
                        Component = CompSetupLang
                    });

                    Dx.AddElement(new RemovedFile()
                    {
                        Id = "DevExpress.Printing.v15.1.Core.resources.dll",
                        Name = "DevExpress.Printing.v15.1.Core.resources.dll",
                        Directory = dirSetupLang,
                        SourceDirectory = AssSetupLang,
                        Component = CompSetupLang
                    });

                    Dx.AddElement(new RemovedFile()
                    {
                        Id = "DevExpress.RichEdit.v15.1.Core.resources.dll",
                        Name = "DevExpress.RichEdit.v15.1.Core.resources.dll",
                        Directory = dirSetupLang,
                        SourceDirectory = AssSetupLang,
                        Component = CompSetupLang
                    });

                    Dx.AddElement(new RemovedFile()
                    {
                        Id = "DevExpress.Utils.v15.1.resources.dll",
                        Name = "DevExpress.Utils.v15.1.resources.dll",
                        Directory = dirSetupLang,
                        SourceDirectory = AssSetupLang,
                        Component = CompSetupLang
                    });

                    Dx.AddElement(new RemovedFile()
                    {
                        Id = "DevExpress.XtraBars.v15.1.resources.dll",
                        Name = "DevExpress.XtraBars.v15.1.resources.dll",
                        Directory = dirSetupLang,
                        SourceDirectory = AssSetupLang,
                        Component = CompSetupLang
                    });

                    Dx.AddElement(new RemovedFile()
                    {
                        Id = "DevExpress.XtraCharts.v15.1.resources.dll",
                        Name = "DevExpress.XtraCharts.v15.1.resources.dll",
                        Directory = dirSetupLang,
                        SourceDirectory = AssSetupLang,
                        Component = CompSetupLang
                    });

                    Dx.AddElement(new RemovedFile()
                    {
                        Id = "DevExpress.XtraCharts.v15.1.Wizard.resources.dll",
                        Name = "DevExpress.XtraCharts.v15.1.Wizard.resources.dll",
                        Directory = dirSetupLang,
                        SourceDirectory = AssSetupLang,
                        Component = CompSetupLang
                    });

                    Dx.AddElement(new RemovedFile()
                    {
                        Id = "DevExpress.XtraEditors.v15.1.resources.dll",
                        Name = "DevExpress.XtraEditors.v15.1.resources.dll",
                        Directory = dirSetupLang,
                        SourceDirectory = AssSetupLang,
                        Component = CompSetupLang
                    });

                    Dx.AddElement(new RemovedFile()
                    {
                        Id = "DevExpress.XtraGrid.v15.1.resources.dll",
                        Name = "DevExpress.XtraGrid.v15.1.resources.dll",
                        Directory = dirSetupLang,
                        SourceDirectory = AssSetupLang,
                        Component = CompSetupLang
                    });

                    Dx.AddElement(new RemovedFile()
                    {
                        Id = "DevExpress.XtraLayout.v15.1.resources.dll",
                        Name = "DevExpress.XtraLayout.v15.1.resources.dll",
                        Directory = dirSetupLang,
                        SourceDirectory = AssSetupLang,
                        Component = CompSetupLang
                    });

                    Dx.AddElement(new RemovedFile()
                    {
                        Id = "DevExpress.XtraNavBar.v15.1.resources.dll",
                        Name = "DevExpress.XtraNavBar.v15.1.resources.dll",
                        Directory = dirSetupLang,
                        SourceDirectory = AssSetupLang,
                        Component = CompSetupLang
                    });

                    Dx.AddElement(new RemovedFile()
                    {
                        Id = "DevExpress.XtraPrinting.v15.1.resources.dll",
                        Name = "DevExpress.XtraPrinting.v15.1.resources.dll",
                        Directory = dirSetupLang,
                        SourceDirectory = AssSetupLang,
                        Component = CompSetupLang
                    });

                    Dx.AddElement(new RemovedFile()
                    {
                        Id = "DevExpress.XtraRichEdit.v15.1.Extensions.resources.dll",
                        Name = "DevExpress.XtraRichEdit.v15.1.Extensions.resources.dll",
                        Directory = dirSetupLang,
                        SourceDirectory = AssSetupLang,
                        Component = CompSetupLang
                    });

                    Dx.AddElement(new RemovedFile()
                    {
                        Id = "DevExpress.XtraRichEdit.v15.1.resources.dll",
                        Name = "DevExpress.XtraRichEdit.v15.1.resources.dll",
                        Directory = dirSetupLang,
                        SourceDirectory = AssSetupLang,
                        Component = CompSetupLang
                    });

                    Dx.AddElement(new RemovedFile()
                    {
                        Id = "DevExpress.XtraTreeList.v15.1.resources.dll",
                        Name = "DevExpress.XtraTreeList.v15.1.resources.dll",
                        Directory = dirSetupLang,
                        SourceDirectory = AssSetupLang,
                        Component = CompSetupLang
                    });
                }


                // The matching v15.2 resource assemblies are removed under the same DX condition
                // as the v15.2 assemblies, so the two sets come and go together.
                if (SettingsFile.Default.DX == true)
                {

                    {
                        // Only some of the v15.2 root libraries have resource entries here. The
                        // Charts.Core library and the Design libraries have none, so the two lists
                        // do not correspond one to one.
                        Dx.AddElement(new RemovedFile()
                        {
                            Id = "DevExpress.Data.v15.2.resources.dll",
                            Name = "DevExpress.Data.v15.2.resources.dll",
                            Directory = dirSetupLang,
                            SourceDirectory = AssSetupLang,
                            Component = CompSetupLang
                        });

                        Dx.AddElement(new RemovedFile()
                        {
                            Id = "DevExpress.Office.v15.2.Core.resources.dll",
                            Name = "DevExpress.Office.v15.2.Core.resources.dll",
                            Directory = dirSetupLang,
                            SourceDirectory = AssSetupLang,
                            Component = CompSetupLang
                        });

                        Dx.AddElement(new RemovedFile()
                        {
                            Id = "DevExpress.Printing.v15.2.Core.resources.dll",
                            Name = "DevExpress.Printing.v15.2.Core.resources.dll",
                            Directory = dirSetupLang,
                            SourceDirectory = AssSetupLang,
                            Component = CompSetupLang
                        });

                        Dx.AddElement(new RemovedFile()
                        {
                            Id = "DevExpress.RichEdit.v15.2.Core.resources.dll",
                            Name = "DevExpress.RichEdit.v15.2.Core.resources.dll",
                            Directory = dirSetupLang,
                            SourceDirectory = AssSetupLang,
                            Component = CompSetupLang
                        });

                        Dx.AddElement(new RemovedFile()
                        {
                            Id = "DevExpress.Utils.v15.2.resources.dll",
                            Name = "DevExpress.Utils.v15.2.resources.dll",
                            Directory = dirSetupLang,
                            SourceDirectory = AssSetupLang,
                            Component = CompSetupLang
                        });

                        Dx.AddElement(new RemovedFile()
                        {
                            Id = "DevExpress.XtraBars.v15.2.resources.dll",
                            Name = "DevExpress.XtraBars.v15.2.resources.dll",
                            Directory = dirSetupLang,
                            SourceDirectory = AssSetupLang,
                            Component = CompSetupLang
                        });

                        Dx.AddElement(new RemovedFile()
                        {
                            Id = "DevExpress.XtraCharts.v15.2.resources.dll",
                            Name = "DevExpress.XtraCharts.v15.2.resources.dll",
                            Directory = dirSetupLang,
                            SourceDirectory = AssSetupLang,
                            Component = CompSetupLang
                        });

                        Dx.AddElement(new RemovedFile()
                        {
                            Id = "DevExpress.XtraCharts.v15.2.Wizard.resources.dll",
                            Name = "DevExpress.XtraCharts.v15.2.Wizard.resources.dll",
                            Directory = dirSetupLang,
                            SourceDirectory = AssSetupLang,
                            Component = CompSetupLang
                        });

                        Dx.AddElement(new RemovedFile()
                        {
                            Id = "DevExpress.XtraEditors.v15.2.resources.dll",
                            Name = "DevExpress.XtraEditors.v15.2.resources.dll",
                            Directory = dirSetupLang,
                            SourceDirectory = AssSetupLang,
                            Component = CompSetupLang
                        });

                        Dx.AddElement(new RemovedFile()
                        {
                            Id = "DevExpress.XtraGrid.v15.2.resources.dll",
                            Name = "DevExpress.XtraGrid.v15.2.resources.dll",
                            Directory = dirSetupLang,
                            SourceDirectory = AssSetupLang,
                            Component = CompSetupLang
                        });

                        Dx.AddElement(new RemovedFile()
                        {
                            Id = "DevExpress.XtraLayout.v15.2.resources.dll",
                            Name = "DevExpress.XtraLayout.v15.2.resources.dll",
                            Directory = dirSetupLang,
                            SourceDirectory = AssSetupLang,
                            Component = CompSetupLang
                        });

                        Dx.AddElement(new RemovedFile()
                        {
                            Id = "DevExpress.XtraNavBar.v15.2.resources.dll",
                            Name = "DevExpress.XtraNavBar.v15.2.resources.dll",
                            Directory = dirSetupLang,
                            SourceDirectory = AssSetupLang,
                            Component = CompSetupLang
                        });

                        Dx.AddElement(new RemovedFile()
                        {
                            Id = "DevExpress.XtraPrinting.v15.2.resources.dll",
                            Name = "DevExpress.XtraPrinting.v15.2.resources.dll",
                            Directory = dirSetupLang,
                            SourceDirectory = AssSetupLang,
                            Component = CompSetupLang
                        });

                        Dx.AddElement(new RemovedFile()
                        {
                            Id = "DevExpress.XtraRichEdit.v15.2.Extensions.resources.dll",
                            Name = "DevExpress.XtraRichEdit.v15.2.Extensions.resources.dll",
                            Directory = dirSetupLang,
                            SourceDirectory = AssSetupLang,
                            Component = CompSetupLang
                        });

                        Dx.AddElement(new RemovedFile()
                        {
                            Id = "DevExpress.XtraRichEdit.v15.2.resources.dll",
                            Name = "DevExpress.XtraRichEdit.v15.2.resources.dll",
                            Directory = dirSetupLang,
                            SourceDirectory = AssSetupLang,
                            Component = CompSetupLang
                        });

                        Dx.AddElement(new RemovedFile()
                        {
                            Id = "DevExpress.XtraTreeList.v15.2.resources.dll",
                            Name = "DevExpress.XtraTreeList.v15.2.resources.dll",
                            Directory = dirSetupLang,
                            SourceDirectory = AssSetupLang,
                            Component = CompSetupLang
                        });

                        // This sparkline resource matches the sparkline removal in the second
                        // v15.2 root group, so the root copy and the ru copy are both listed under
                        // the same DX test.
                        Dx.AddElement(new RemovedFile()
                        {
                            Id = "DevExpress.Sparkline.v15.2.Core.resources.dll",
                            Name = "DevExpress.Sparkline.v15.2.Core.resources.dll",
                            Directory = dirSetupLang,
                            SourceDirectory = AssSetupLang,
                            Component = CompSetupLang
                        });
                    }


                }


                #endregion

                #region Files

                // The Files region reuses the root directory and SourceDir but switches to
                // ComponentMainFiles. The templates and the client configuration added here
                // therefore carry NeverOverwrite(true) instead of the false value of
                // ComponentMain.
                Directory dir = Dx.GetElement("INSTALLLOCATION") as Directory;
                string Ass = SettingsFile.Default.SourceDir;
                Component Comp = Dx.GetElement("ComponentMainFiles") as Component;

                {
                    // Each template is added in its own brace group. The braces declare no locals
                    // and only separate the entries visually.
                    Dx.AddElement(new File()
                    {
                        Id = "FormTemplate.txt",
                        Name = "FormTemplate.txt",
                        Directory = dir,
                        SourceDirectory = Ass,
                        Component = Comp
                    });
                }

                {
                    Dx.AddElement(new File()
                    {
                        Id = "DialogTemplate.txt",
                        Name = "DialogTemplate.txt",
                        Directory = dir,
                        SourceDirectory = Ass,
                        Component = Comp
                    });
                }

                {
                    // Three templates share one brace group. Grouping does not affect what is
                    // added or the order in which it is added.
                    Dx.AddElement(new File()
                    {
                        Id = "ScriptTemplate.txt",
                        Name = "ScriptTemplate.txt",
                        Directory = dir,
                        SourceDirectory = Ass,
                        Component = Comp
                    });

                    Dx.AddElement(new File()
                    {
                        Id = "BaseScriptTemplate.txt",
                        Name = "BaseScriptTemplate.txt",
                        Directory = dir,
                        SourceDirectory = Ass,
                        Component = Comp
                    });

                    Dx.AddElement(new File()
                    {
                        Id = "CalculateFormulaTemplate.txt",
                        Name = "CalculateFormulaTemplate.txt",
                        Directory = dir,
                        SourceDirectory = Ass,
                        Component = Comp
                    });
                }

                // Файл настроек клиента
                {
                    // The file is taken from SourceFile ("Alneza.exe.Etalon.config") and installed
                    // under Name ("Alneza.exe.config"). The etalon copy is only the starting
                    // content for a fresh install.
                    Dx.AddElement(new File()
                    {
                        Id = "Alneza.exe.config",
                        Name = "Alneza.exe.config",
                        Directory = dir,
                        SourceDirectory = Ass,
                        SourceFile = "Alneza.exe.Etalon.config",
                        Component = Comp
                    });

                }

                #endregion

                #region Files 1

                // This second set of root locals resolves ComponentMainServerFiles. Ass1 holds the
                // same SourceDir value as Ass, so only the component distinguishes this region
                // from the one above.
                Directory dir1 = Dx.GetElement("INSTALLLOCATION") as Directory;
                string Ass1 = SettingsFile.Default.SourceDir;
                Component Comp1 = Dx.GetElement("ComponentMainServerFiles") as Component;



                // Файл настроек сервера
                {
                    // Same pattern as the client config: the source file is the etalon copy, and
                    // the installed name is VelraTro.exe.config.
                    Dx.AddElement(new File()
                    {
                        Id = "VelraTro.exe.config",
                        Name = "VelraTro.exe.config",
                        Directory = dir1,
                        SourceDirectory = Ass1,
                        SourceFile = "VelraTro.exe.Etalon.config",
                        Component = Comp1
                    });

                }

                #endregion

                #region Server

                // The server locals resolve ComponentServer. Every file in this region goes to the
                // root folder, so the server executables and the client executables share one
                // directory.
                Directory dirServer = Dx.GetElement("INSTALLLOCATION") as Directory;
                string AssServer = SettingsFile.Default.SourceDir;
                Component CompServer = Dx.GetElement("ComponentServer") as Component;

                // The server executable carries a shortcut whose desktop and program-menu flags
                // both come from settings, with the same caption and description text in both
                // languages.
                Dx.AddElement(new File()
                {
                    Id = "VelraTro.exe",
                    Name = "VelraTro.exe",
                    Directory = dirServer,
                    SourceDirectory = AssServer,
                    Shortcut = new ShortCut()
                    {
                        Desctop = SettingsFile.Default.ShortcutOnDesctop,
                        ProgramMenu = SettingsFile.Default.ShortcutInProgramMenu,
                        Caption = "VelraTro",
                        Description = "VelraTro",
                        CaptionEN = "VelraTro",
                        DescriptionEN = "VelraTro",
                    },
                    Component = CompServer
                });
                Dx.AddElement(new File()
                {
                    Id = "VelraTro.pdb",
                    Name = "VelraTro.pdb",
                    Directory = dirServer,
                    SourceDirectory = AssServer,
                    Component = CompServer
                });


                // The .apk file sits with the server files in the root folder and is installed
                // only with FeatureServer, through ComponentServer.
                Dx.AddElement(new File()
                {
                    Id = "AlnezaAndroid.AlnezaAndroid.apk",
                    Name = "AlnezaAndroid.AlnezaAndroid.apk",
                    Directory = dirServer,
                    SourceDirectory = AssServer,
                    Component = CompServer
                });

                // The restart tools use ComponentRestartService, so they come with
                // FeatureServerService rather than FeatureServer, although both features share the
                // negated ClientInstall condition.
                Directory dirRestartCS = Dx.GetElement("INSTALLLOCATION") as Directory;
                string AssRestartCS = SettingsFile.Default.SourceDir;
                Component CompRestartCS = Dx.GetElement("ComponentRestartService") as Component;

                Dx.AddElement(new File()
                {
                    Id = "AlnezaRestartService.exe",
                    Name = "AlnezaRestartService.exe",
                    Directory = dirRestartCS,
                    SourceDirectory = AssRestartCS,
                    Component = CompRestartCS
                });
                Dx.AddElement(new File()
                {
                    Id = "ServerRestarter.exe",
                    Name = "ServerRestarter.exe",
                    Directory = dirRestartCS,
                    SourceDirectory = AssRestartCS,
                    Component = CompRestartCS
                });

                // The service executable is resolved through ComponentServerService and shares the
                // root folder with the server executable.
                Directory dirServerService = Dx.GetElement("INSTALLLOCATION") as Directory;
                string AssServerService = SettingsFile.Default.SourceDir;
                Component CompServerService = Dx.GetElement("ComponentServerService") as Component;

                Dx.AddElement(new File()
                {
                    Id = "VelraTroService.exe",
                    Name = "VelraTroService.exe",
                    Directory = dirServerService,
                    SourceDirectory = AssServerService,
                    Component = CompServerService
                });

                // ComponentServerClientService links this executable to the feature built from the
                // FeatureServer type that carries ServerClientServiceAction.
                Directory dirServerClientService = Dx.GetElement("INSTALLLOCATION") as Directory;
                string AssServerClientService = SettingsFile.Default.SourceDir;
                Component CompServerClientService = Dx.GetElement("ComponentServerClientService") as Component;

                Dx.AddElement(new File()
                {
                    Id = "AlnezaClientService.exe",
                    Name = "AlnezaClientService.exe",
                    Directory = dirServerClientService,
                    SourceDirectory = AssServerClientService,
                    Component = CompServerClientService
                });

                #endregion

                #region Client

                // The client locals resolve ComponentClient. Its files also go to the root folder
                // and follow FeatureClient's constant true Setup.
                Directory dirClient = Dx.GetElement("INSTALLLOCATION") as Directory;
                string AssClient = SettingsFile.Default.SourceDir;
                Component CompClient = Dx.GetElement("ComponentClient") as Component;

                // The client executable's shortcut takes both flags from the same settings as the
                // server executable's shortcut, so a single setting change affects both.
                Dx.AddElement(new File()
                {
                    Id = "Alneza.exe",
                    Name = "Alneza.exe",
                    Directory = dirClient,
                    SourceDirectory = AssClient,
                    Shortcut = new ShortCut()
                    {
                        Desctop = SettingsFile.Default.ShortcutOnDesctop,
                        ProgramMenu = SettingsFile.Default.ShortcutInProgramMenu,
                        Caption = "Alneza",
                        Description = "Alneza",
                        CaptionEN = "Alneza",
                        DescriptionEN = "Alneza",
                    },
                    Component = CompClient
                });
                Dx.AddElement(new File()
                {
                    Id = "Alneza.pdb",
                    Name = "Alneza.pdb",
                    Directory = dirClient,
                    SourceDirectory = AssClient,
                    Component = CompClient
                });


                // The update service executable has no shortcut, unlike the updater entry that
                // follows it.
                Dx.AddElement(new File()
                {
                    Id = "AlnezaAutoUpdateService.exe",
                    Name = "AlnezaAutoUpdateService.exe",
                    Directory = dirClient,
                    SourceDirectory = AssClient,
                    Component = CompClient
                });

                // The updater's desktop flag is fixed at false, so only its program-menu flag
                // follows settings. With ShortcutInProgramMenu = false, both of its flags are
                // false.
                Dx.AddElement(new File()
                {
                    Id = "AlnezaAutoUpdater.exe",
                    Name = "AlnezaAutoUpdater.exe",
                    Directory = dirClient,
                    SourceDirectory = AssClient,
                    Shortcut = new ShortCut()
                    {
                        Desctop = false, 
                        ProgramMenu = SettingsFile.Default.ShortcutInProgramMenu,
                        Caption = "Автообновление Alneza",
                        CaptionEN = "Autoupdate Alneza",
                        Description = "Автообновление Alneza",
                        DescriptionEN = "Autoupdate Alneza",
                    },
                    Component = CompClient
                });

                // Добавим программку для сборки логов
                {
                    // The log collector uses the same shortcut pattern as the updater: the desktop
                    // flag is always false and the program-menu flag comes from settings.
                    Dx.AddElement(new File()
                    {
                        Id = "Logger.exe",
                        Name = "Logger.exe",
                        Directory = dirClient,
                        SourceDirectory = AssClient,
                        Shortcut = new ShortCut()
                        {
                            Desctop = false,
                            ProgramMenu = SettingsFile.Default.ShortcutInProgramMenu,
                            Caption = "Собрать лог работы",
                            CaptionEN = "Create worklog",
                            Description = "Собрать лог работы Alneza",
                            DescriptionEN = "Create worklog",
                        },
                        Component = CompClient
                    });
                }

                {
                    // The media interop and player wrapper libraries are listed only in
                    // ComponentClient, not in the shared root set, so they follow FeatureClient.
                    Dx.AddElement(new File()
                    {
                        Id = "Interop.WMPLib.dll",
                        Name = "Interop.WMPLib.dll",
                        Directory = dirClient,
                        SourceDirectory = AssClient,
                        Component = CompClient
                    });
                }
                {
                    Dx.AddElement(new File()
                    {
                        Id = "AxInterop.WMPLib.dll",
                        Name = "AxInterop.WMPLib.dll",
                        Directory = dirClient,
                        SourceDirectory = AssClient,
                        Component = CompClient
                    });
                }

                {
                    Dx.AddElement(new File()
                    {
                        Id = "Vlc.DotNet.Core.dll",
                        Name = "Vlc.DotNet.Core.dll",
                        Directory = dirClient,
                        SourceDirectory = AssClient,
                        Component = CompClient
                    });
                }


                {
                    Dx.AddElement(new File()
                    {
                        Id = "Vlc.DotNet.Core.Interops.dll",
                        Name = "Vlc.DotNet.Core.Interops.dll",
                        Directory = dirClient,
                        SourceDirectory = AssClient,
                        Component = CompClient
                    });
                }

                {
                    Dx.AddElement(new File()
                    {
                        Id = "Vlc.DotNet.Forms.dll",
                        Name = "Vlc.DotNet.Forms.dll",
                        Directory = dirClient,
                        SourceDirectory = AssClient,
                        Component = CompClient
                    });
                }
                #endregion

                #region DB

                // The DB files target the DataBase directory and read from SourceDir + DataBase,
                // while the name of the file actually taken as the source comes from a setting.
                Directory dirDB = Dx.GetElement("DataBase") as Directory;
                string AssDB = SettingsFile.Default.SourceDir + "DataBase";
                Component CompDB = Dx.GetElement("ComponentDB") as Component;

                // With DB not true, neither database file is added, although the DataBase
                // directory and ComponentDB are still in the fragment.
                if (SettingsFile.Default.DB == true)
                {
                    // SourceFile is set from SourceDB, in the same way the configuration entries
                    // take their content from a file name different from Name. The installed name
                    // stays Base.accdb.
                    Dx.AddElement(new File()
                    {
                        Id = "Base.accdb",
                        Name = "Base.accdb",
                        Directory = dirDB,
                        SourceDirectory = AssDB,
                        SourceFile = SettingsFile.Default.SourceDB,
                        Component = CompDB
                    });


                    // The second database file takes its source name from RecyclerSourceDB, and it
                    // shares ComponentDB's overwrite and uninstall flags with Base.accdb.
                    Dx.AddElement(new File()
                    {
                        Id = "Recycler.accdb",
                        Name = "Recycler.accdb",
                        Directory = dirDB,
                        SourceDirectory = AssDB,
                        SourceFile = SettingsFile.Default.RecyclerSourceDB,
                        Component = CompDB
                    });

                }


                #endregion

                #region Project

                // The Project entries use ComponentMain, so they follow FeatureMain together with
                // the root assemblies.
                Directory dirProject = Dx.GetElement("Project") as Directory;
                string AssProject = SettingsFile.Default.SourceDir + "Project";
                Component CompProject = Dx.GetElement("ComponentMain") as Component;


                // help.exe is listed as a RemovedFile in Project, with the same source path as the
                // help file that is added next.
                Dx.AddElement(new RemovedFile()
                {
                    Id = "help.exe",
                    Name = "help.exe",
                    Directory = dirProject,
                    SourceDirectory = AssProject,
                    Component = CompProject
                });


                // The Id Whelp.chm and the Name help.chm differ. The Id is the key that GetElement
                // would search for, while the Name is the installed file name.
                Dx.AddElement(new File()
                {
                    Id = "Whelp.chm",
                    Name = "help.chm",
                    Directory = dirProject,
                    SourceDirectory = AssProject,
                    Component = CompProject
                });


                #endregion

                #region Plugins


                {
                    // These locals are declared inside a brace block, so their names end at its
                    // closing brace. Later regions declare their own locals, such as dirScrum,
                    // although they resolve the same Plugins directory.
                    Directory dirPlugins = Dx.GetElement("Plugins") as Directory;
                    string AssPlugins = SettingsFile.Default.SourceDir + "Plugins";
                    Component CompPlugins = Dx.GetElement("SystemPlugins") as Component;

                    Dx.AddElement(new File()
                    {
                        Id = "Reports.Plugin.Server.dll",
                        Name = "Reports.Plugin.Server.dll",
                        Directory = dirPlugins,
                        SourceDirectory = AssPlugins,
                        Component = CompPlugins
                    });

                    Dx.AddElement(new File()
                    {
                        Id = "Reports.Plugin.Client.dll",
                        Name = "Reports.Plugin.Client.dll",
                        Directory = dirPlugins,
                        SourceDirectory = AssPlugins,
                        Component = CompPlugins
                    });

                    Dx.AddElement(new File()
                    {
                        Id = "Reports.Plugin.Server.pdb",
                        Name = "Reports.Plugin.Server.pdb",
                        Directory = dirPlugins,
                        SourceDirectory = AssPlugins,
                        Component = CompPlugins
                    });
                    Dx.AddElement(new File()
                    {
                        Id = "Reports.Plugin.Client.pdb",
                        Name = "Reports.Plugin.Client.pdb",
                        Directory = dirPlugins,
                        SourceDirectory = AssPlugins,
                        Component = CompPlugins
                    });

                    // The report template is installed into Plugins with the report plugin files
                    // and belongs to SystemPlugins, which has NeverOverwrite(false), unlike the
                    // root templates under ComponentMainFiles.
                    Dx.AddElement(new File()
                    {
                        Id = "ReportTemplate.txt",
                        Name = "ReportTemplate.txt",
                        Directory = dirPlugins,
                        SourceDirectory = AssPlugins,
                        Component = CompPlugins
                    });

                    // Libraries listed here share SystemPlugins with the plugin files, so they are
                    // installed under FeatureClient along with them.
                    Dx.AddElement(new File()
                    {
                        Id = "EPPlus.dll",
                        Name = "EPPlus.dll",
                        Directory = dirPlugins,
                        SourceDirectory = AssPlugins,
                        Component = CompPlugins
                    });

                    // RegAsm.exe is deployed into Plugins from the plugin source folder like any
                    // other file in SystemPlugins.
                    Dx.AddElement(new File()
                    {
                        Id = "RegAsm.exe",
                        Name = "RegAsm.exe",
                        Directory = dirPlugins,
                        SourceDirectory = AssPlugins,
                        Component = CompPlugins
                    });

                    Dx.AddElement(new File()
                    {
                        Id = "Mail.Plugin.Server.dll",
                        Name = "Mail.Plugin.Server.dll",
                        Directory = dirPlugins,
                        SourceDirectory = AssPlugins,
                        Component = CompPlugins
                    });

                    Dx.AddElement(new File()
                    {
                        Id = "Mail.Plugin.Client.dll",
                        Name = "Mail.Plugin.Client.dll",
                        Directory = dirPlugins,
                        SourceDirectory = AssPlugins,
                        Component = CompPlugins
                    });

                    Dx.AddElement(new File()
                    {
                        Id = "Mail.Plugin.Server.pdb",
                        Name = "Mail.Plugin.Server.pdb",
                        Directory = dirPlugins,
                        SourceDirectory = AssPlugins,
                        Component = CompPlugins
                    });
                    Dx.AddElement(new File()
                    {
                        Id = "Mail.Plugin.Client.pdb",
                        Name = "Mail.Plugin.Client.pdb",
                        Directory = dirPlugins,
                        SourceDirectory = AssPlugins,
                        Component = CompPlugins
                    });


                    Dx.AddElement(new File()
                    {
                        Id = "Excel.Plugin.Client.dll",
                        Name = "Excel.Plugin.Client.dll",
                        Directory = dirPlugins,
                        SourceDirectory = AssPlugins,
                        Component = CompPlugins
                    });

                    Dx.AddElement(new File()
                    {
                        Id = "Word.Plugin.Client.dll",
                        Name = "Word.Plugin.Client.dll",
                        Directory = dirPlugins,
                        SourceDirectory = AssPlugins,
                        Component = CompPlugins
                    });

                    Dx.AddElement(new File()
                    {
                        Id = "Pdf.Plugin.Client.dll",
                        Name = "Pdf.Plugin.Client.dll",
                        Directory = dirPlugins,
                        SourceDirectory = AssPlugins,
                        Component = CompPlugins
                    });

                    // The license library and the PDF library after it are both in SystemPlugins.
                    // The PDF library sits in its own brace group, which changes nothing.
                    Dx.AddElement(new File()
                    {
                        Id = "Spire.License.dll",
                        Name = "Spire.License.dll",
                        Directory = dirPlugins,
                        SourceDirectory = AssPlugins,
                        Component = CompPlugins
                    });





                    {
                        Dx.AddElement(new File()
                        {
                            Id = "Spire.Pdf.dll",
                            Name = "Spire.Pdf.dll",
                            Directory = dirPlugins,
                            SourceDirectory = AssPlugins,
                            Component = CompPlugins
                        });
                    }
                }


                #endregion

                #region Scrum


                {
                    // The Scrum plugin file goes into Plugins but belongs to ComponentScrum, so it
                    // follows FeatureScrum and its constant Condition(false).
                    Directory dirScrum = Dx.GetElement("Plugins") as Directory;
                    string AssScrum = SettingsFile.Default.SourceDir + "Plugins";
                    Component CompScrum = Dx.GetElement("ComponentScrum") as Component;

                    Dx.AddElement(new File()
                    {
                        Id = "ScrumPlugin.Client.dll",
                        Name = "ScrumPlugin.Client.dll",
                        Directory = dirScrum,
                        SourceDirectory = AssScrum,
                        Component = CompScrum
                    });

                }


                #endregion

                #region Ekonomist


                {
                    // Both economist plugin libraries come from SourceDir + Plugins and follow
                    // FeatureEk through ComponentEkonomist.
                    Directory dirEkonomist = Dx.GetElement("Plugins") as Directory;
                    string AssEkonomist = SettingsFile.Default.SourceDir + "Plugins";
                    Component CompEkonomist = Dx.GetElement("ComponentEkonomist") as Component;

                    Dx.AddElement(new File()
                    {
                        Id = "Ekonomist.Plugin.Server.dll",
                        Name = "Ekonomist.Plugin.Server.dll",
                        Directory = dirEkonomist,
                        SourceDirectory = AssEkonomist,
                        Component = CompEkonomist
                    });


                    Dx.AddElement(new File()
                    {
                        Id = "Ekonomist.Plugin.Client.dll",
                        Name = "Ekonomist.Plugin.Client.dll",
                        Directory = dirEkonomist,
                        SourceDirectory = AssEkonomist,
                        Component = CompEkonomist
                    });

                }


                #endregion

                #region 1C


                {
                    // The first 1C locals read from SourceDir + Plugins. The connector locals
                    // after this group switch to a different source setting.
                    Directory dir1C = Dx.GetElement("Plugins") as Directory;
                    string Ass1C = SettingsFile.Default.SourceDir + "Plugins";
                    Component Comp1C = Dx.GetElement("ComponentC") as Component;




                    {
                        Dx.AddElement(new File()
                        {
                            Id = "C1Plugin.Client.dll",
                            Name = "C1Plugin.Client.dll",
                            Directory = dir1C,
                            SourceDirectory = Ass1C,
                            Component = Comp1C
                        });
                        Dx.AddElement(new File()
                        {
                            Id = "C1Plugin.Client.pdb",
                            Name = "C1Plugin.Client.pdb",
                            Directory = dir1C,
                            SourceDirectory = Ass1C,
                            Component = Comp1C
                        });
                        // C8Connector.exe belongs to ComponentC and is read from SourceDir +
                        // Plugins. The connector component and its separate sources begin with the
                        // next set of locals.
                        Dx.AddElement(new File()
                        {
                            Id = "C8Connector.exe",
                            Name = "C8Connector.exe",
                            Directory = dir1C,
                            SourceDirectory = Ass1C,
                            Component = Comp1C
                        });
                    }

                    Directory dir1CConnector = Dx.GetElement("Plugins") as Directory;
                    // The connector source is the C1Dir setting itself, not joined to SourceDir,
                    // while the target directory is still Plugins.
                    string Ass1CConnector = SettingsFile.Default.C1Dir;
                    Component Comp1CConnector = Dx.GetElement("ComponentCConnector") as Component;

                    {
                        Dx.AddElement(new File()
                        {
                            Id = "InstallerC1ComServer.exe",
                            Name = "InstallerC1ComServer.exe",
                            Directory = dir1CConnector,
                            SourceDirectory = Ass1CConnector,
                            Component = Comp1CConnector
                        });

                        Dx.AddElement(new File()
                        {
                            Id = "UninstallerC1ComServer.exe",
                            Name = "UninstallerC1ComServer.exe",
                            Directory = dir1CConnector,
                            SourceDirectory = Ass1CConnector,
                            Component = Comp1CConnector
                        });

                        Dx.AddElement(new File()
                        {
                            Id = "Alneza1CCOMServer.exe",
                            Name = "Alneza1CCOMServer.exe",
                            Directory = dir1CConnector,
                            SourceDirectory = Ass1CConnector,
                            Component = Comp1CConnector
                        });

                        // Reassigning this local affects only the entries created after it. The
                        // three executables above already received the C1Dir value when their
                        // initializers ran, so only the .epf file below gets C1DirDll.
                        Ass1CConnector = SettingsFile.Default.C1DirDll;

                        // The .epf file is read from C1DirDll but is installed into Plugins under
                        // the same connector component as the executables above.
                        Dx.AddElement(new File()
                        {
                            Id = "AlnezaComponent1.epf",
                            Name = "AlnezaComponent1.epf",
                            Directory = dir1CConnector,
                            SourceDirectory = Ass1CConnector,
                            Component = Comp1CConnector
                        });
                    }
                }


                #endregion

                #region GARVAREN


                {
                    // The GARVAREN files follow FeatureGARVAREN and are installed together with GARVARENAction.
                    Directory dirGARVAREN = Dx.GetElement("Plugins") as Directory;
                    // Both GARVAREN executables are read from SourceDir + Plugins and installed
                    // into Plugins under ComponentGARVARENComServer.
                    string AssGARVAREN = SettingsFile.Default.SourceDir + "Plugins";
                    Component CompGARVAREN = Dx.GetElement("ComponentGARVARENComServer") as Component;
                	
                    
                    Dx.AddElement(new File()
                    {
                        Id = "ObriRex.exe",
                        Name = "ObriRex.exe",
                        Directory = dirGARVAREN,
                        SourceDirectory = AssGARVAREN,
                        Component = CompGARVAREN
                    });

                    Dx.AddElement(new File()
                    {
                        Id = "GARVARENComVelraTro.exe",
                        Name = "GARVARENComVelraTro.exe",
                        Directory = dirGARVAREN,
                        SourceDirectory = AssGARVAREN,
                        Component = CompGARVAREN
                    });
                }


                #endregion



                #region Производство


                {
                    Directory dirIPr = Dx.GetElement("Plugins") as Directory;
                    string AssPr = SettingsFile.Default.SourceDir + "Plugins";
                    // The production locals resolve Plugins and ComponentPr, so every entry in
                    // this region follows FeaturePr and INSTALL_PROIZVODSTVO.
                    Component CompPr = Dx.GetElement("ComponentPr") as Component;

                    Dx.AddElement(new File()
                    {
                        Id = "Proizvodstvo.Plugin.Server.dll",
                        Name = "Proizvodstvo.Plugin.Server.dll",
                        Directory = dirIPr,
                        SourceDirectory = AssPr,
                        Component = CompPr
                    });

                    Dx.AddElement(new File()
                    {
                        Id = "Proizvodstvo.Plugin.Client.dll",
                        Name = "Proizvodstvo.Plugin.Client.dll",
                        Directory = dirIPr,
                        SourceDirectory = AssPr,
                        Component = CompPr
                    });

                    Dx.AddElement(new File()
                    {
                        Id = "Proizvodstvo.Plugin.Server.pdb",
                        Name = "Proizvodstvo.Plugin.Server.pdb",
                        Directory = dirIPr,
                        SourceDirectory = AssPr,
                        Component = CompPr
                    });

                    Dx.AddElement(new File()
                    {
                        Id = "Proizvodstvo.Plugin.Client.pdb",
                        Name = "Proizvodstvo.Plugin.Client.pdb",
                        Directory = dirIPr,
                        SourceDirectory = AssPr,
                        Component = CompPr
                    });



                    // The mobile-server interfaces library is installed with the production plugin
                    // into Plugins, as part of ComponentPr.
                    Dx.AddElement(new File()
                    {
                        Id = "Proizvodstvo.MobileServer.Interfaces.dll",
                        Name = "Proizvodstvo.MobileServer.Interfaces.dll",
                        Directory = dirIPr,
                        SourceDirectory = AssPr,
                        Component = CompPr
                    });

                    // This removal targets Plugins, while the root section installs the same file
                    // name into the root folder under the Id Zyan.Communication1.dll. The two
                    // entries differ in both Id and directory.
                    Dx.AddElement(new RemovedFile()
                    {
                        Id = "Zyan.Communication.dll",
                        Name = "Zyan.Communication.dll",
                        Directory = dirIPr,
                        SourceDirectory = AssPr,
                        Component = CompPr
                    });





                    {
                        // GanttChart.dll is installed into Plugins under ComponentPr, so it
                        // follows FeaturePr and INSTALL_PROIZVODSTVO like the rest of this region.
                        Dx.AddElement(new File()
                        {
                            Id = "GanttChart.dll",
                            Name = "GanttChart.dll",
                            Directory = dirIPr,
                            // The control library is built beside the programs, not into Plugins.
                            SourceDirectory = SettingsFile.Default.SourceDir,
                            Component = CompPr
                        });
                    }
                }


                #endregion


            }
            // The returned object is the same one held in Fragment.instance, now holding every
            // directory, feature, component and file added above.
            return Dx;
        }

    }
}
