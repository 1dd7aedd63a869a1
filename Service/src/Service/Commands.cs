namespace Service
{
	/// <summary>
	/// Summary description for Commands.
	/// </summary>
	public class Commands
	{
        /// <summary>
        /// These are command identifiers matched by string value, so a changed value breaks any
        /// code that compares against the old text.
        /// </summary>
        public const string StartUpdateStatus = "StartUpdateStatus";
        public const string EndUpdateStatus = "EndUpdateStatus";
        //base

        public const string Config_ImportConfig = "ImportConfig";
        public const string Config_ExportConfig = "ExportConfig";
        public const string Config_Default = "Config_Default";
        public const string Config_AddProperty = "AddProperty";
        public const string Config_DeleteProperty = "DeleteProperty";

        public const string Config_ToBriefcase = "Config_ToBriefcase";
        public const string Config_CopyIcon = "Config_CopyIcon";
        public const string Config_Settings = "Config_Settings";
		
        //methods
        public const string AddElementWithParent = "AddElementWithParent";
		public const string RemoveParent = "RemoveParent";
		//frmMainFolders
		public const string Folders_AddFolder="Folders_AddFolder";
		public const string Folders_RemoveFolder="Folders_RemoveFolder";
		public const string Folders_OpenFolder="Folders_OpenFolder";
		public const string Folders_CloseFolder="Folders_CloseFolder";
		public const string Folders_ReloadFolders="Folders_ReloadFolders";
		public const string Folders_EditFolder="Folders_EditFolder";
		//frmMainZakaz
		public const string Zakaz_Add="Zakaz_Add";
		public const string Zakaz_Remove="Zakaz_Remove";
		public const string Zakaz_Open="Zakaz_Open";
		public const string Zakaz_Close="Zakaz_Close";
		public const string Zakaz_Reload="Zakaz_Reload";
		public const string Zakaz_Edit="Zakaz_Edit";
		//frmMainOrder
		public const string Order_AddLink="Order_AddLink";
		public const string Order_RemoveLink="Order_RemoveLink";
		public const string Order_UndoRemove="Order_UndoRemove";
		//frmMainPart
		public const string Part_Add="Part_Add";
		public const string Part_Remove="Part_Remove";
		public const string Part_Open="Part_Open";
		public const string Part_Close="Part_Close";
		public const string Part_Reload="Part_Reload";
		public const string Part_Edit="Part_Edit";
		public const string Part_ToBriefcase="Part_ToBriefcase";

		public const string Options_ShowAllVersions="Options_ShowAllVersions";
        public const string Options_ShowDeleted = "Options_ShowDeleted";
		public const string Options_ShowDialog="Options_ShowDialog";
        public const string Options_Users = "Options_Users";

        public const string UserCommands = "UserCommands";

		//MainContent
        public const string MainContent_Admin = "MainContent_Admin";
        public const string MainContent_Programmer = "MainContent_Programmer";
        public const string MainContent_ParentMenu = "MainContent_ParentMenu";
        public const string MainContent_ReplaceMenu = "MainContent_ReplaceMenu";
        public const string MainContent_UndoRemove = "MainContent_UndoRemove";
        public const string MainContent_Card = "MainContent_Card";
        public const string MainContent_OpenInWindow = "MainContent_OpenInWindow";
        public const string MainContent_History = "MainContent_History";
        public const string MainContent_NewVersion = "MainContent_NewVersion";
        public const string MainContent_Replace = "MainContent_Replace";
        public const string MainContent_ReplaceView = "MainContent_ReplaceView";
        public const string MainContent_ParentView = "MainContent_ParentView";
        public const string MainContent_Edit = "MainContent_Edit";
        public const string MainContent_View = "MainContent_View";
        public const string MainContent_CreateCopy = "MainContent_CreateCopy";
        public const string MainContent_ToBriefcase = "MainContent_ToBriefcase";
        public const string MainContent_ToDataCollector = "MainContent_ToDataCollector";

        public const string MainContent_ReSave = "MainContent_ReSave";
        public const string MainContent_ReSaveCards = "MainContent_ReSaveCards";
        public const string MainContent_ReSaveForms = "MainContent_ReSaveForms";

        public const string MainContent_FindTextForms = "MainContent_FindTextForms";
        public const string MainContent_FindPropertyForms = "MainContent_FindPropertyForms";
         
        public const string MainContent_CheckForms = "MainContent_CheckForms";
        public const string MainContent_SaveMetadata = "MainContent_SaveMetadata";
        public const string MainContent_SaveAllMetadata = "MainContent_SaveAllMetadata";
        public const string MainContent_ExecuteScript = "MainContent_ExecuteScript";
        public const string MainContent_Test = "MainContent_Test";
        public const string MainContent_MobileOptions = "MainContent_MobileOptions";
        public const string MainContent_CounterOptions = "MainContent_CounterOptions";
        public const string MainContent_RestartServer = "MainContent_RestartServer";
        public const string MainContent_RestartServerClient = "MainContent_RestartServerClient";
        public const string MainContent_CreateScripts = "MainContent_CreateScripts";
        public const string MainContent_OpenScript = "MainContent_OpenScript";
        public const string MainContent_OpenForm = "MainContent_OpenForm";

      
        
        /// <summary>
        /// Selection commands cover both the selection itself and its members.
        /// </summary>
        public const string MainContent_CreateSelection = "MainContent_CreateSelection";
        public const string MainContent_EditSelection = "MainContent_EditSelection";
        public const string MainContent_DeleteSelection = "MainContent_DeleteSelection";
        
        public const string MainContent_AddToSelection = "MainContent_AddToSelection";
        public const string MainContent_DeleteFromSelection = "MainContent_DeleteFromSelection";

        public const string Integrators = "Integrators";
        public const string MainContent_AddDeleteCustomCommandsToolbar = "MainContent_AddDeleteCustomCommandsToolbar";
        public const string MainContent_DeleteFromToolbar = "MainContent_DeleteFromToolbar";
		//CommonFile
        public const string App_CommonPart = "App_CommonPart";
		
        public const string App_CheckIn = "App_CheckIn";
		public const string App_CheckOut = "App_CheckOut";
		public const string App_UndoCheckOut = "App_UndoCheckOut";
		public const string App_Lock = "App_Lock";
		public const string App_Unlock = "App_Unlock";
		public const string App_Hide = "App_Hide";
		public const string App_Show = "App_Show";
		public const string App_Commit = "App_Commit";
		public const string App_Rollback = "App_Rollback";

		public const string App_Export = "App_Export";
		public const string App_Import = "App_Import";
        public const string App_ImportExcel = "App_ImportExcel";
        public const string App_ImportExcelObject = "App_ImportExcelObject";

		public const string App_CreateReport = "App_CreateReport";
        public const string App_CustomAction = "App_CustomAction";
        public const string App_CreateDocument = "App_CreateDocument";

        public const string App_ReplaceObject = "App_ReplaceObject";

		//RootFrame
        public const string Undo = "Undo";
		public const string Redo = "Redo";
		public const string Edit = "Edit";
		public const string Copy = "Copy";
		public const string Delete = "Delete";
		public const string Cut = "Cut";
		public const string Refresh = "Refresh";
		public const string Paste = "Paste";
		public const string Open = "Open";
		public const string Save = "Save";

        public const string Find = "Find";
        public const string Replace = "Replace";
		
        public const string SaveAs = "SaveAs";
		public const string Print = "Print";
		public const string Preview = "Preview";

		public const string Help = "Help";
		public const string ShowHelp = "ShowHelp";
		public const string About = "About";

        public const string AboutPart = "AboutPart";

		//Main menu
		public const string Applications = "Applications";
		public const string Applications_Briefcase="Applications_Briefcase";
        public const string Applications_TaskManager = "Applications_TaskManager";
        public const string Applications_Recycler = "Applications_Recycler";

		public const string Admin_CreateBackUp="Admin_CreateBackUp";
		public const string Admin_ResetOptions="Admin_ResetOptions";
		public const string Admin_GetServerStatus="Admin_GetServerStatus";
		public const string Admin_CheckInAll="Admin_CheckInAll";
		public const string Admin_MakeServerLogDisk="Admin_MakeServerLogDisk";
		public const string Admin_TakeQueryLog="Admin_TakeQueryLog";

		//Editor
		public const string Editor="Editor";
		public const string Editor_Save="Editor_Save";

		public const string Editor_Links="Editor_Links";
		public const string Editor_AddLink="Editor_AddLink";
		public const string Editor_RemoveLink="Editor_RemoveLink";

		public const string Editor_Card="Editor_Card";
		public const string Editor_AddReplacer="Editor_AddReplacer";
		public const string Editor_RemoveReplacer="Editor_RemoveReplacer";
		public const string Editor_FilterGrid="Editor_FilterGrid";
		public const string Editor_Recalculate="Editor_Recalculate";

		public const string Editor_Documents="Editor_Documents";
		public const string Editor_AddDoc="Editor_AddDoc";
		public const string Editor_RemoveDoc="Editor_RemoveDoc";
		public const string Editor_EditDoc="Editor_EditDoc";
		public const string Editor_SaveDoc="Editor_SaveDoc";

		public const string Links_Add="Links_Add";
		public const string Links_AddFromCommon="Links_AddFromCommon";
		public const string Links_New="Links_New";
		public const string Links_Remove="Links_Remove";
		public const string Links_Replace="Links_Replace";
		public const string Links_ReplaceRemove="Links_ReplaceRemove";
		public const string Links_ViewHide="Links_ViewHide";
		public const string Links_ShowHidden="Links_ShowHidden";
        public const string Links_UndoDelete = "Links_UndoDelete";
        public const string Links_CreateSubGroup="Links_CreateSubGroup";

        public const string Links_ShowSubs="Links_ShowSubs";

		public const string Docs_NewDoc="Docs_NewDoc";
		public const string Docs_EditDoc="Docs_EditDoc";
		public const string Docs_SignDoc="Docs_SignDoc";

		public const string Docs_AddDoc="Docs_AddDoc";
		public const string Docs_RemoveDoc="Docs_RemoveDoc";

        public const string Docs_AddExternalDoc = "Docs_AddExternalDoc";
        public const string Docs_RemoveExternalDoc = "Docs_RemoveExternalDoc";

		public const string Docs_ViewDoc="Docs_ViewDoc";
		public const string Docs_ViewExDoc = "Docs_ViewExDoc";

		public const string Docs_CheckIn="Docs_CheckIn";
		public const string Docs_CheckOut="Docs_CheckOut";
		public const string Docs_UndoCheckOut="Docs_UndoCheckOut";

		public const string SubstituteGroup_Add="SubstituteGroup_Add";
		public const string SubstituteGroup_Remove="SubstituteGroup_Remove";


		public const string Substitute_LinkAdd="Substitute_LinkAdd";
		public const string Substitute_LinkNew="Substitute_LinkNew";
		public const string Substitute_LinkRemove="Substitute_LinkRemove";

        public const string Substitute_SetActiveLink = "Substitute_SetActiveLink";
        public const string Substitute_SetMainLink = "Substitute_SetMainLink";
		
        public const string Substitute_ResetActiveLink="Substitute_ResetActiveLink";

		//Work calendar
		public const string WorkCalendar_Save="WorkCalendar_Save";
		public const string WorkCalendar_Cancel="WorkCalendar_Cancel";
		public const string WorkCalendar_OpenCommon="WorkCalendar_OpenCommon";
        
        //users
		public const string Users_AddGroup="Users_AddGroup";
		public const string Users_RemoveGroup="Users_RemoveGroup";		
		public const string Users_AddUser="Users_AddUser";
		public const string Users_RemoveUser="Users_RemoveUser";
		public const string Permission_Add="Permission_Add";
		public const string Permission_Remove="Permission_Remove";
        
        //FORMS DESIGNER
        public const string FormsDesigner = "FormsDesigner";
        public const string FormsDesigner_Align = "FormsDesigner_Align";
        public const string FormsDesigner_Align_Left = "FormsDesigner_Align_Left";
        public const string FormsDesigner_Align_Center = "FormsDesigner_Align_Center";
        /// <summary>
        /// The misspellings in "Rigth", "Heigth" and "Widht" belong to the values themselves; a
        /// corrected spelling would no longer match.
        /// </summary>
        public const string FormsDesigner_Align_Rigth = "FormsDesigner_Align_Rigth";
        public const string FormsDesigner_Align_Top = "FormsDesigner_Align_Top";
        public const string FormsDesigner_Align_Middle = "FormsDesigner_Align_Middle";
        public const string FormsDesigner_Align_Bottom = "FormsDesigner_Align_Bottom";

        public const string FormsDesigner_Size = "FormsDesigner_Size";
        public const string FormsDesigner_Size_Heigth = "FormsDesigner_Size_Heigth";
        public const string FormsDesigner_Size_Widht = "FormsDesigner_Size_Widht";

        public const string FormsDesigner_Format = "FormsDesigner_Format";

        public const string FormsDesigner_Comment = "FormsDesigner_Comment";
        public const string FormsDesigner_Uncomment = "FormsDesigner_Uncomment";

        public const string FormsDesigner_References = "FormsDesigner_References";
        public const string FormsDesigner_Build1 = "FormsDesigner_Build1";
        public const string FormsDesigner_Run = "FormsDesigner_Run";
        public const string FormsDesigner_Usings = "FormsDesigner_Usings";

        public const string FormsDesigner_Designer_Forward = "FormsDesigner_Designer_Forward";
        public const string FormsDesigner_Designer_Backward = "FormsDesigner_Designer_Backward";
        public const string FormsDesigner_Parse= "FormsDesigner_Parse";
        
    }
}
