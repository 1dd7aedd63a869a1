/*
 * Runs as a Windows service that, once started, launches Alneza.exe from its own folder on a
 * background worker, with login arguments built from a config file beside it. The password comes
 * from a UserPassword setting in VelraTro.exe.config, with a fixed default when none is found. The
 * started Process is kept in a field so OnStop can kill it and then every process of that name.
 * Each step is appended to a text log in the service folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.ServiceProcess;
using System.Threading;
using System.Xml;

namespace WinServiceProject
{
	class WinService : System.ServiceProcess.ServiceBase
	{
		public WinService()
		{
			InitializeComponent();
		}
		private System.ComponentModel.BackgroundWorker bw;
		/// <summary>
		/// ServiceBase.Run hands control to the service control manager, which then calls OnStart
		/// and OnStop.
		/// </summary>
		private static void Main() {
			System.ServiceProcess.ServiceBase[] ServicesToRun;

			ServicesToRun = new System.ServiceProcess.ServiceBase[] { new WinService() };
			System.ServiceProcess.ServiceBase.Run(ServicesToRun);
		}

		private void InitializeComponent()
		{
			this.ServiceName = "AlnezaClientService";
		}

		protected override void OnStart(string[] args)
		{
			AddToLog("WindowsService: Service Started");
			// The launch runs on a BackgroundWorker so OnStart returns at once instead of blocking
			// through the delay and process start; the service start arguments arrive as
			// e.Argument.
			bw = new System.ComponentModel.BackgroundWorker();
			bw.DoWork += new System.ComponentModel.DoWorkEventHandler(Bw_DoWork);
			bw.RunWorkerAsync(args);
		}
		/// <summary>
		/// The log file is reopened on each call and the stream seeks to its end, so every entry is
		/// appended; OpenOrCreate creates the file on the first entry.
		/// </summary>
		private void AddToLog(string str) {
			FileStream fs = new FileStream(
			AppDomain.CurrentDomain.BaseDirectory + @"\dimirclientservice.txt",
			FileMode.OpenOrCreate,
			FileAccess.Write);
			StreamWriter m_streamWriter = new StreamWriter(fs);
			m_streamWriter.BaseStream.Seek(0, SeekOrigin.End);
			m_streamWriter.WriteLine(str + " " + DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString() + "\n");
			m_streamWriter.Flush();
			m_streamWriter.Close();
		}
		Process p;
		void Bw_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
		{
			try {
				var arg = (string[])e.Argument;
			
				AddToLog("start process");
				AddToLog(AppDomain.CurrentDomain.BaseDirectory + "\\");
				// Waits ten seconds on the worker thread before launching.
				Thread.Sleep(10000);
				ProcessStartInfo ps = new ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Alneza.exe"));
				string args = "";
				foreach (var item in arg) {
					args = args + item + " ";
				}
				AddToLog("arg");

				XmlDocument conf = new XmlDocument();
				conf.Load(AppDomain.CurrentDomain.BaseDirectory + "\\VelraTro.exe.config");
				AddToLog(AppDomain.CurrentDomain.BaseDirectory + "\\VelraTro.exe.config");
				var confstart = conf.DocumentElement.SelectSingleNode("startup");
				var confuserSettings = conf.DocumentElement.SelectSingleNode("userSettings");
                var confapplicationSettings = conf.DocumentElement.SelectSingleNode("applicationSettings");
                XmlNode confsetting = null;
				// applicationSettings is checked before userSettings, so its settings section wins
				// when both exist.
				if (confsetting == null)
					if (confapplicationSettings != null) confsetting = confapplicationSettings.SelectSingleNode("CalculationServer.Properties.Settings");
				if (confsetting == null)
					if (confuserSettings != null) confsetting = confuserSettings.SelectSingleNode("CalculationServer.Properties.Settings");
				XmlNode confsettingpass = null;
				if (confsetting != null) confsettingpass = confsetting.SelectSingleNode("setting[@name=\"UserPassword\"]");
				var pass = "mk";
				var md5 = "false";
				// A non-blank value sets md5 to true; a missing setting or blank value keeps the
				// default password with md5 false.
				if (confsettingpass != null) {
					var val = confsettingpass.ChildNodes[0];
					if (!string.IsNullOrWhiteSpace(val.InnerText)) {
						pass = val.InnerText;
						md5 = "true";
					}
				}
				ps.Arguments = string.Format("/showui=false /username=Admin /password={0} /md5={1} /partid=2 /serverprocess=true", pass, md5);

				// The password text is replaced with asterisks so it does not reach the log.
				AddToLog("Arguments " + ps.Arguments.Replace(pass, "***"));
				p = Process.Start(ps);
				AddToLog(p.ProcessName);
				AddToLog(p.Id.ToString());
			}
			catch (Exception er) {
				// A failure while reading the config or starting the process is only logged, and
				// the service keeps running without the child process.
				AddToLog(er.Message + Environment.NewLine + er.StackTrace);
			}
			
		}
		protected override void OnStop()
		{
			AddToLog("WindowsService: Service Stopped");
			try {
                if (p != null) {
					AddToLog(p.ProcessName);
					AddToLog(p.Id.ToString());
				
					// Kill or ProcessName can throw if the process has already exited; the catch
					// logs it and the name-based sweep below still runs.
					p.Kill();
					
				}
			}
			catch (Exception ex) {
				AddToLog(ex.Message);
			}
			// Also stops every other process named Alneza, not only the one this service started.
			var ps = Process.GetProcessesByName("Alneza");
			foreach (var next in ps) {
				try {
					AddToLog(next.ProcessName);
					AddToLog(next.Id.ToString());
					if (next != null) {

						next.Kill();

					}
				}
				catch (Exception ex) {
					AddToLog(ex.Message);
				}
			}
		}
	}

		
		
}
