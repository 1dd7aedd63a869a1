/*
 * After its feature, installs or keeps AlnezaClientService; with no domain, user or password,
 * InstallService passes no account options to installutil.
 */
using System;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.ComponentModel;
using Setup.Elements;

namespace Setup.Elements
{
    class ServerClientServiceAction : Action
    {
        public override void ExecuteAfter(Feature f, bool install, BackgroundWorker bw)
        {
            InstallService("AlnezaClientService", "AlnezaClientService", null, null, null, bw);

        }
    }
}
