using System.Configuration;

namespace Setup
{
    /// <summary>
    /// The setup's settings with their defaults. Props.txt and the program's arguments (Name=Value)
    /// override them; the steps of the install set the folders they compute through the indexer.
    /// </summary>
    internal sealed class SettingsFile : ApplicationSettingsBase
    {
        private static SettingsFile defaultInstance = (SettingsFile)Synchronized(new SettingsFile());

        public static SettingsFile Default
        {
            get { return defaultInstance; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool ClientInstall
        {
            get { return (bool)this["ClientInstall"]; }
            set { this["ClientInstall"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool INSTALL_NEW
        {
            get { return (bool)this["INSTALL_NEW"]; }
            set { this["INSTALL_NEW"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool AutomaticUpdate
        {
            get { return (bool)this["AutomaticUpdate"]; }
            set { this["AutomaticUpdate"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool DX
        {
            get { return (bool)this["DX"]; }
            set { this["DX"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool TabletMode
        {
            get { return (bool)this["TabletMode"]; }
            set { this["TabletMode"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool SimpleMode
        {
            get { return (bool)this["SimpleMode"]; }
            set { this["SimpleMode"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool ShortcutInProgramMenu
        {
            get { return (bool)this["ShortcutInProgramMenu"]; }
            set { this["ShortcutInProgramMenu"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool ShortcutOnDesctop
        {
            get { return (bool)this["ShortcutOnDesctop"]; }
            set { this["ShortcutOnDesctop"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool UpdateMetaData
        {
            get { return (bool)this["UpdateMetaData"]; }
            set { this["UpdateMetaData"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool UpdateData
        {
            get { return (bool)this["UpdateData"]; }
            set { this["UpdateData"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool InstallAutoUpdateService
        {
            get { return (bool)this["InstallAutoUpdateService"]; }
            set { this["InstallAutoUpdateService"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool ForceUpdate
        {
            get { return (bool)this["ForceUpdate"]; }
            set { this["ForceUpdate"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool Installed
        {
            get { return (bool)this["Installed"]; }
            set { this["Installed"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool OverrideDB
        {
            get { return (bool)this["OverrideDB"]; }
            set { this["OverrideDB"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool INSTALL_PROIZVODSTVO
        {
            get { return (bool)this["INSTALL_PROIZVODSTVO"]; }
            set { this["INSTALL_PROIZVODSTVO"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool INSTALL_GARVAREN
        {
            get { return (bool)this["INSTALL_GARVAREN"]; }
            set { this["INSTALL_GARVAREN"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool INSTALL_EKONOMISTPLUGIN
        {
            get { return (bool)this["INSTALL_EKONOMISTPLUGIN"]; }
            set { this["INSTALL_EKONOMISTPLUGIN"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool INSTALL_1C
        {
            get { return (bool)this["INSTALL_1C"]; }
            set { this["INSTALL_1C"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool DB
        {
            get { return (bool)this["DB"]; }
            set { this["DB"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string INSTALLLOCATION
        {
            get { return (string)this["INSTALLLOCATION"]; }
            set { this["INSTALLLOCATION"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string SourceDir
        {
            get { return (string)this["SourceDir"]; }
            set { this["SourceDir"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string AutoUpdateUser
        {
            get { return (string)this["AutoUpdateUser"]; }
            set { this["AutoUpdateUser"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string AutoUpdatePath
        {
            get { return (string)this["AutoUpdatePath"]; }
            set { this["AutoUpdatePath"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string AutoUpdateDomain
        {
            get { return (string)this["AutoUpdateDomain"]; }
            set { this["AutoUpdateDomain"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string INSTALLFOLDER
        {
            get { return (string)this["INSTALLFOLDER"]; }
            set { this["INSTALLFOLDER"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("Alneza")]
        public string ProductName
        {
            get { return (string)this["ProductName"]; }
            set { this["ProductName"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string InstanceName
        {
            get { return (string)this["InstanceName"]; }
            set { this["InstanceName"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string SetupFolder
        {
            get { return (string)this["SetupFolder"]; }
            set { this["SetupFolder"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string SetupFolderServer
        {
            get { return (string)this["SetupFolderServer"]; }
            set { this["SetupFolderServer"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string SetupDataFolder
        {
            get { return (string)this["SetupDataFolder"]; }
            set { this["SetupDataFolder"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string SetupTempFolder
        {
            get { return (string)this["SetupTempFolder"]; }
            set { this["SetupTempFolder"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string BackUpFolder
        {
            get { return (string)this["BackUpFolder"]; }
            set { this["BackUpFolder"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string AutoUpdatePassword
        {
            get { return (string)this["AutoUpdatePassword"]; }
            set { this["AutoUpdatePassword"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string INSTALL_DBSERVER
        {
            get { return (string)this["INSTALL_DBSERVER"]; }
            set { this["INSTALL_DBSERVER"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("33000")]
        public string VelraTroPort
        {
            get { return (string)this["VelraTroPort"]; }
            set { this["VelraTroPort"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string DBUser
        {
            get { return (string)this["DBUser"]; }
            set { this["DBUser"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string VelraTro
        {
            get { return (string)this["VelraTro"]; }
            set { this["VelraTro"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string INSTALL_DBBASERECYCLERNAME
        {
            get { return (string)this["INSTALL_DBBASERECYCLERNAME"]; }
            set { this["INSTALL_DBBASERECYCLERNAME"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string INSTALL_DBBASENAME
        {
            get { return (string)this["INSTALL_DBBASENAME"]; }
            set { this["INSTALL_DBBASENAME"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string ProductType
        {
            get { return (string)this["ProductType"]; }
            set { this["ProductType"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string DBPassword
        {
            get { return (string)this["DBPassword"]; }
            set { this["DBPassword"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("Alneza")]
        public string Manufacturer
        {
            get { return (string)this["Manufacturer"]; }
            set { this["Manufacturer"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("MSSQL")]
        public string INSTALL_DBTYPE
        {
            get { return (string)this["INSTALL_DBTYPE"]; }
            set { this["INSTALL_DBTYPE"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string DefaultUser
        {
            get { return (string)this["DefaultUser"]; }
            set { this["DefaultUser"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string DefaultPassword
        {
            get { return (string)this["DefaultPassword"]; }
            set { this["DefaultPassword"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string SourceDB
        {
            get { return (string)this["SourceDB"]; }
            set { this["SourceDB"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string RecyclerSourceDB
        {
            get { return (string)this["RecyclerSourceDB"]; }
            set { this["RecyclerSourceDB"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string ProjectPath
        {
            get { return (string)this["ProjectPath"]; }
            set { this["ProjectPath"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string DataFolder
        {
            get { return (string)this["DataFolder"]; }
            set { this["DataFolder"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("Pr")]
        public string ConfigName
        {
            get { return (string)this["ConfigName"]; }
            set { this["ConfigName"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string C1DirDll
        {
            get { return (string)this["C1DirDll"]; }
            set { this["C1DirDll"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string C1Dir
        {
            get { return (string)this["C1Dir"]; }
            set { this["C1Dir"] = value; }
        }
    }
}
