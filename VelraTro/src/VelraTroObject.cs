using System;
using System.Diagnostics;
using Calculation.Database;
using Calculation.Interfaces;
using Calculation.Service;
using CalculationServer.Properties;
using CalculationServer.Services;
using Service;
using Zyan.Communication;
using Zyan.Communication.Protocols.Tcp;

namespace CalculationServer
{
    /// <summary>
    /// The running server: its database session, the remoting host the clients reach, the
    /// process-wide services, the timers of the idle-connection check and of the backup, the
    /// server plugins and the pipe through which Setup closes it.
    /// </summary>
    public class VelraTroObject
    {
        private System.Threading.Timer checkTimer;
        private System.Threading.Timer backUpTimer;
        private AsyncPipeServer pipeServer;

        /// <summary>
        /// The server window, when the server runs with one.
        /// </summary>
        public CalculationServerForm Form { get; set; }

        /// <summary>
        /// Name of the pipe on which Setup asks this process to close.
        /// </summary>
        public static string PipeName
        {
            get { return "VelraTroClose_" + Process.GetCurrentProcess().Id; }
        }

        public void Init()
        {
            VelraTro.Connect(false);

            if (ServerServices.Host == null)
            {
                ServerServices.Host = new ZyanComponentHost("RemoteZyanServer", new TcpDuplexServerProtocolSetup(Settings.Default.Port + 101));
                ServerServices.Host.RegisterComponent<IRemoteServer, RemoteZyanServer>(ActivationType.Singleton);
            }
            ServerServices.AddServiceStatic<ILicenseService, LicenseService>(LicenseService.Instance);
            ServerServices.AddServiceStatic<IConfigChanged, ConfigChangedService>(new ConfigChangedService());
            ServerServices.AddServiceStatic<IUsersService, UsersService>(new UsersService());

            checkTimer = new System.Threading.Timer(CheckConnectors, null, 60000, 60000);
            backUpTimer = new System.Threading.Timer(BackUp, null, 60000, 3600000);

            // Clients connect once the plugins have set up their parts (ServerConnector.Connect waits for this lock).
            lock (ServerConnector.Instance)
                foreach (IServerPlugin plugin in CalculationServerForm.Plugins)
                    if (plugin is IServerPlugin1)
                        (plugin as IServerPlugin1).AfterLoadServer();

            pipeServer = new AsyncPipeServer();
            pipeServer.PipeMessage += PipeMessage;
            pipeServer.Answer = PipeAnswer;
            pipeServer.Listen(PipeName);
            LogManager.Add("Сервер запущен на порту " + (Settings.Default.Port + 101), false);
        }

        private void CheckConnectors(object state)
        {
            try
            {
                ServerConnector.Instance.CheckConnectors();
            }
            catch (Exception ex)
            {
                LogManager.Add(ex);
            }
        }

        private void BackUp(object state)
        {
            try
            {
                new BackUpService().BackUp(false, false, true);
            }
            catch (Exception ex)
            {
                LogManager.Add(ex);
            }
        }

        /// <summary>
        /// Setup's command 1 asks for the connected users (a DObject with a child per session,
        /// its Name the user's); command 2 is answered with 1, the server agreeing to close.
        /// </summary>
        private byte[] PipeAnswer(byte[] buffer)
        {
            if (buffer[0] == 2)
                return new byte[] { 1 };
            DObject users = new DObject();
            if (buffer[0] == 1)
            {
                foreach (ConnectorInfo info in ServerConnector.Instance.Connectors.Values)
                {
                    if (info.Connector != null && info.Connector.CurrentUser != null)
                        users.AddChild().SetValue("Name", info.Connector.CurrentUser.UserCaption);
                }
            }
            return users.SaveBuffer();
        }

        /// <summary>
        /// Command 2 from Setup closes the server.
        /// </summary>
        private void PipeMessage(byte[] buffer)
        {
            if (buffer == null || buffer.Length == 0 || buffer[0] != 2)
                return;
            LogManager.Add("Закрытие сервера по запросу установки", false);
            if (Form != null)
                Form.CloseServer();
            else
                System.Windows.Forms.Application.Exit();
        }

        public void Close()
        {
            if (checkTimer != null)
                checkTimer.Dispose();
            if (backUpTimer != null)
                backUpTimer.Dispose();
            foreach (IServerPlugin plugin in CalculationServerForm.Plugins)
            {
                if (plugin is IClosePlugin)
                    (plugin as IClosePlugin).ClosePlugin();
            }
            foreach (var guid in new System.Collections.Generic.List<Guid>(ServerConnector.Instance.Connectors.Keys))
                ServerConnector.Instance.Disconnect(guid);
            if (ServerServices.Host != null)
            {
                ServerServices.Host.Dispose();
                ServerServices.Host = null;
            }
            VelraTro.DisConnect();
        }
    }
}
