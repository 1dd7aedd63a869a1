/*
 * Reads the server's port from VelraTro.exe.config in the program directory and hosts
 * IRestartService over a Zyan TCP duplex channel on that port plus 102. It then starts a
 * background watchdog. Once a minute the watchdog checks for the server and client processes and
 * restarts the service of whichever is missing through RestartService.Instance. When the
 * application exits, the host is disposed.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Calculation.Service;
using Calculation.Interfaces;
using Zyan.Communication;
using Zyan.Communication.Protocols.Tcp;
using System.Threading;

namespace ServerRestarter
{
	/// <summary>
	/// Упраление приложением (создание приложения, журнала, канала подключения и пр.)
	/// </summary>
	public class ProgramApplicationContext : ApplicationContext
	{
        /// <summary>
        /// Хост компонента-сервера
        /// </summary>
        ZyanComponentHost host;

        /// <summary>
        /// Конструктор класса
        /// </summary>
        public ProgramApplicationContext() 
            : base()
		{
            // Subscribed before Init so that the exit handler is in place even when Init fails;
            // Exit copes with a host that was never created.
            Application.ApplicationExit += new EventHandler(ApplicationExitHandler);
            Init();
		}

        public void Init()
        {
            // Any exception here is only logged. Because Start is inside the try, a bad config or
            // a failed host setup leaves the program running with neither a remote host nor a
            // watchdog.
            try
            {
                LogManager.Instance.FileName = "serverrestarter.log";
                string directory = AppDomain.CurrentDomain.BaseDirectory + @"\";
                LogManager.Instance.Directory = directory;

                XmlDocument docServer = new XmlDocument();
                docServer.Load(directory + @"VelraTro.exe.config");

                string serverPort = IxsafenSettingProviderHelper.FindValueInXML(docServer, "CalculationServer", "Port");
                // For example, a configured Port of 5000 gives a restart port of 5102.
                int restartPort = Convert.ToInt32(serverPort) + 102;

                LogManager.Add("port" + restartPort.ToString(), false);

                var tcpSetup = new TcpDuplexServerProtocolSetup(restartPort);
                host = new ZyanComponentHost("RemoteRestarterService", tcpSetup);
                // Singleton activation means all remote callers share one RestartService object
                // inside the host.
                host.RegisterComponent<IRestartService, RestartService>(ActivationType.Singleton); 
                Start();

            }
            catch (Exception exp)
            {
                LogManager.Add(exp);
            }
        }

        public void Start()
        {
            LogManager.Add("Start", false);
            // A background thread does not keep the process alive once the application's message
            // loop ends.
            Thread thread = new Thread(TimerProc);
            thread.IsBackground = true;
            thread.Start();
        }

        private void TimerProc()
        {
            LogManager.Add("Start1", false);
            while (true)
            {
                // The first check happens a full minute after startup, not immediately.
                Thread.Sleep(60000);

                bool serverExist = RestartService.Instance.ServerExist();
                if (!serverExist)
                {
                    LogManager.Add("!serverExist", false);

                    string ret = RestartService.Instance.Restart(false, true);
                    // Waits 20 seconds after restarting the server before the client check runs.
                    Thread.Sleep(20000);
                }

                bool clientExist = RestartService.Instance.ClientExist();
                if (!clientExist)
                {
                    LogManager.Add("!clientExist", false);

                    // Flags (true, false) stop and start only the client service.
                    RestartService.Instance.Restart(true, false);
                }
            }
        }

        public void Exit()
        {
            // The null check and reset make Exit a no-op on a second call.
            if (host != null)
            {
                host.Dispose();
                host = null;
            }
        }

        private void ApplicationExitHandler(object sender, EventArgs e)
        {
            Exit();
        }

	}
}
