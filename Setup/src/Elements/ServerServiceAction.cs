/*
 * After its feature, installs VelraTroService and then AlnezaRestartService, each with service and
 * file name alike and no account options.
 */
using System;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.ComponentModel;
using Setup.Elements;



namespace Setup.Elements
{
    class ServerServiceAction : Action
    {
       
        public override void ExecuteAfter(Feature f, bool install, BackgroundWorker bw)
        {
      
            InstallService("VelraTroService", "VelraTroService",null, null, null, bw);
            // A first service that does not appear after installing is reported, not thrown, so
            // this second install still runs.
            InstallService("AlnezaRestartService", "AlnezaRestartService", null, null, null, bw);
          
        }

    }
}
