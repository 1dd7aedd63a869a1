/*
 * Checks whether the server (VelraTro) and client (Alneza) programs are running by scanning the
 * process list. It stops and starts their services, VelraTroService and AlnezaClientService,
 * through ServiceController. Restart calls Stop and then Start. Each step appends status lines and
 * any exception message and stack trace to the returned string instead of throwing, and exceptions
 * are also logged. The class is exposed remotely as IRestartService and is also used locally
 * through the static Instance.
 */
using System;
using Calculation.Interfaces;
using System.ServiceProcess;
using System.Threading;
using System.Diagnostics;
using Calculation.Service;
using System.Security.Principal;

namespace ServerRestarter
{
    class RestartService : MarshalByRefObject, IRestartService
    {
        static RestartService instance;

        public RestartService()
        { }

        /// <summary>
        /// Creates one object on first access. The public constructor still allows other instances
        /// to be made.
        /// </summary>
        public static RestartService Instance
        {
            get
            {
                if (instance == null)
                    instance = new RestartService();
                return instance;
            }
        }

        public bool ClientExist()
        {
            bool clientExist = false;

            // Returns at the first matching process, so the false result is reached only when no
            // process matches.
            Process[] processCollection = Process.GetProcesses();
            foreach (Process p in processCollection)
            {
                if (IsProgram(p, "Alneza"))
                    return true;

            }
            return clientExist;
        }

        /// <summary>
        /// Under Mono every program's process is named after the runtime (mono-sgen): the program's is
        /// the one whose command line runs its exe.
        /// </summary>
        static bool IsProgram(Process p, string name)
        {
            // On Windows, ProcessName carries no ".exe" extension, so a bare name such as "Alneza"
            // matches directly.
            if (p.ProcessName == name)
                return true;
            try
            {
                // /proc/<pid>/cmdline holds the arguments separated by NUL bytes. After splitting,
                // GetFileName drops the directory, so "/opt/app/Alneza.exe" matches "Alneza". A
                // process that has exited, or a system without /proc, yields an IOException and is
                // treated as not matching.
                return p.ProcessName.StartsWith("mono") && Array.Exists(System.IO.File.ReadAllText("/proc/" + p.Id + "/cmdline").Split('\0'), a => System.IO.Path.GetFileName(a) == name + ".exe");
            }
            catch (System.IO.IOException)
            {
                return false;
            }
        }

        public bool ServerExist()
        {
            bool serverExist = false;

            Process[] processCollection = Process.GetProcesses();
            foreach (Process p in processCollection)
            {
                if (IsProgram(p, "VelraTro"))
                    return true;

            }
            return serverExist;
        }

        /// <summary>
        /// Stop must come first. Start only starts a service whose status reads "Stopped", and
        /// Stop's 4-second pause gives a stopping service time to reach that state.
        /// </summary>
        public string Restart(bool client, bool server)
        {
            string ret = "";
            
            ret += Stop(client, server);
            ret += Start(client, server);
            return ret;
        }

        public string Start(bool client, bool server)
        {
            string ret = "";

            bool serviceExist = false;
            if (server)
            {
                // The lookup runs before the status is read, because reading Status of a service
                // that is not installed throws. An uninstalled service is simply skipped without a
                // message.
                foreach (ServiceController s in GetServices(ref ret))
                { 
                    if (s.ServiceName == "VelraTroService")
                    {   
                        serviceExist = true;
                        break;
                    }   
                }
                if (serviceExist)
                {
                    try
                    {
                        ServiceController service = new ServiceController();
                        service.ServiceName = "VelraTroService";
                        string serviceStatus = service.Status.ToString();
                        // Comparing the enum's name is equivalent to checking
                        // ServiceControllerStatus.Stopped. A service still in StopPending is
                        // reported as not stopped and is left alone.
                        if (serviceStatus == "Stopped")
                        {
                            // ServiceController.Start only requests the start and returns without
                            // waiting for the Running state.
                            service.Start();
                            ret += Environment.NewLine + "Запущен сервис сервера";
                        }
                        else
                        {
                            ret += Environment.NewLine + "Сервис сервера не был остановлен";
                        }
                    }
                    catch (Exception ex)
                    {
                        ret += Environment.NewLine + ex.Message + Environment.NewLine + ex.StackTrace;
                        LogManager.Add(ex.Message + Environment.NewLine + ex.StackTrace, false);
                    }
                }
            }
            if (client)
            {
                // Reset so that the client lookup does not inherit the result of the server
                // lookup.
                serviceExist = false;
                foreach (ServiceController s in GetServices(ref ret))
                {
                    if (s.ServiceName == "AlnezaClientService")
                    {
                        serviceExist = true;
                        break;
                    }
                }
                if (serviceExist)
                {
                    try
                    {
                        ServiceController service = new ServiceController();
                        service.ServiceName = "AlnezaClientService";
                        string serviceStatus = service.Status.ToString();
                        if (serviceStatus == "Stopped")
                        {
                            service.Start();
                            ret += Environment.NewLine + "Запущен сервис клиента";
                        }
                        else
                        {
                            ret += Environment.NewLine + "Сервис клиента не был остановлен";
                        }
                    }
                    catch (Exception ex)
                    {
                        ret += Environment.NewLine + ex.Message + Environment.NewLine + ex.StackTrace;
                        LogManager.Add(ex.Message + Environment.NewLine + ex.StackTrace, false);
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// The installed services; where there is no service manager (Mono) the error is reported like the others.
        /// </summary>
        ServiceController[] GetServices(ref string ret)
        {
            try
            {
                return ServiceController.GetServices();
            }
            catch (Exception ex)
            {
                ret += Environment.NewLine + ex.Message + Environment.NewLine + ex.StackTrace;
                LogManager.Add(ex.Message + Environment.NewLine + ex.StackTrace, false);
                // An empty array makes the lookup loops in Start find nothing, so the services are
                // skipped as if they were not installed.
                return new ServiceController[0];
            }
        }

        /// <summary>
        /// Stops the client before the server. Unlike Start, this method does not check that the
        /// service exists, so the exception for a missing service ends up in the returned text.
        /// </summary>
        public string Stop(bool client, bool server)
        {
            string ret = "";
            if (client)
            {
                try
                {
                    ServiceController service = new ServiceController();
                    service.ServiceName = "AlnezaClientService";
                    string serviceStatus = service.Status.ToString();
                    if (serviceStatus == "Running")
                    {
                        // Stop returns without waiting for the service to reach Stopped, which is
                        // why the pause at the end is needed.
                        service.Stop();
                        ret += Environment.NewLine + "Закрыли сервис клиента";
                        LogManager.Add("Закрыли сервис клиента", false);
                    }
                    else
                        ret += Environment.NewLine + "Не запущен сервис клиента";
                }
                catch (Exception ex)
                {
                    ret += Environment.NewLine + ex.Message + Environment.NewLine + ex.StackTrace;
                    LogManager.Add(ex.Message + Environment.NewLine + ex.StackTrace, false);
                }
            }
            if (server)
            {
                try
                {
                    ServiceController service = new ServiceController();
                    service.ServiceName = "VelraTroService";
                    string serviceStatus = service.Status.ToString();
                    if (serviceStatus == "Running")
                    {
                        service.Stop();
                        ret += Environment.NewLine + "Закрыли сервис сервера";
                        LogManager.Add("Закрыли сервис сервера", false);
                    }
                    else
                        ret += Environment.NewLine + "Не запущен сервис сервера";
                }
                catch (Exception ex)
                {
                    ret += Environment.NewLine + ex.Message + Environment.NewLine + ex.StackTrace;
                    LogManager.Add(ex.Message + Environment.NewLine + ex.StackTrace, false);
                }
            }
            // The 4-second pause happens on every call, even when nothing was stopped or both
            // flags are false.
            Thread.Sleep(4000);
            return ret;
        }
    }
}
