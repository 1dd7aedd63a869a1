/*
 * Holds the state and services shared through one database connector: the current user and part,
 * the script, form, dialog and report managers, the query builder and the log. Only the
 * ScriptManager is created in the constructor; every other member stays null until a caller
 * assigns it. CommandRow reaches the ScriptManager through Chapter.Connector.ConnectorData to find
 * command scripts by name.
 */
using Calculation.Database.Service;
using Interfaces;
using Calculation.Service;

namespace Calculation.Database
{
    public class DatabaseConnectorData
    {
        private User currentUser;
        private Part currentPart;
        private ScriptManager scriptManager;
        private IFormManager formManager;
        private IDialogManager dialogManager;
        private IReportManager reportManager;

        private QueryBuilder queryBuilder;

        private LogManager log;

        public DatabaseConnectorData()
        {
            // Created at construction, so ScriptManager stays non-null unless its setter is given
            // null.
            scriptManager  = new ScriptManager();
        }

        #region Properties
        public User CurrentUser
        {
            get { return currentUser; }
            set { currentUser = value; }
        }

        public Part CurrentPart
        {
            get { return currentPart; }
            set { currentPart = value; }
        }

        public ScriptManager ScriptManager
        {
            get { return scriptManager; }
            set { scriptManager = value; }
        }

        public IFormManager FormManager
        {
            get { return formManager; }
            set { formManager = value; }
        }

        public IDialogManager DialogManager
        {
            get { return dialogManager; }
            set { dialogManager = value; }
        }

        public IReportManager ReportManager
        {
            get { return reportManager; }
            set { reportManager = value; }
        }

        public QueryBuilder QueryBuilder
        {
            get { return queryBuilder; }
            set { queryBuilder = value; }
        }

        public LogManager Log
        {
            get { return log; }
            set { log = value; }
        }
        #endregion
    }
}
