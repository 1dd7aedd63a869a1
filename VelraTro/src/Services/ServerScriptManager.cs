/*
 * Script manager for the remote server. Both lookups get a script from the shared
 * ScriptManager.Instance and, when it is an IDatabaseScript, set its Connector to this manager's
 * connector before returning it.
 */
using Calculation.Database.Service;
using Calculation.Database;
using Calculation.Database.Interfaces;
using Calculation.Controls.Service;
using Calculation.Interfaces;

namespace CalculationServer.Services
{
    internal class ServerScriptManager: ScriptManager
    {
        public ServerScriptManager(RemoteServerConnector connector)
        {
           Connector = connector;
        }

        override public Interfaces.IScript GetNewInstanceByName(string name, bool overrided = true)
        {
            Interfaces.IScript script = ScriptManager.Instance.GetNewInstanceByName(name, overrided);
            IDatabaseScript ids = script as IDatabaseScript;
            // Only a script that is an IDatabaseScript is bound to the connector.
            if (ids != null)
            {
                ids.Connector = this.Connector;
            }
            return script;
        }
        
        override public Interfaces.IScript GetScriptByName(string name, bool overrided = true)
        {
            // This makes the same GetNewInstanceByName call as the method above, so the two
            // lookups behave alike.
            Interfaces.IScript script = ScriptManager.Instance.GetNewInstanceByName(name, overrided);
            IDatabaseScript ids = script as IDatabaseScript;
            if (ids != null)
            {
                ids.Connector = this.Connector;
            }
            return script;
        }
    }
}
