/*
 * Configures installation of an automatically starting Windows service that runs as LocalSystem,
 * so no username or password is set.
 */
using System.Collections.Generic;
using System.ServiceProcess;

namespace WinServiceProject
{
	/// <summary>
	/// Picked up by installutil so the service account and service entry are registered together.
	/// </summary>
	[System.ComponentModel.RunInstaller(true)]
	public class ProjectInstaller : System.Configuration.Install.Installer
	{

		private System.ServiceProcess.ServiceInstaller serviceInstaller;
		private System.ServiceProcess.ServiceProcessInstaller serviceProcessInstaller;
		public ProjectInstaller()
		{
			
			InitializeComponent();   
		}

		/// <summary>
		/// The process installer is added before the service installer, so installation runs them
		/// in that order.
		/// </summary>
		private void InitializeComponent()
		{
			serviceInstaller = new System.ServiceProcess.ServiceInstaller();
			serviceProcessInstaller = new System.ServiceProcess.ServiceProcessInstaller();
           
			serviceInstaller.Description = "Сервис клиента Alneza";
			serviceInstaller.DisplayName = "Сервис клиента Alneza";
			serviceInstaller.ServiceName = "AlnezaClientService";
			serviceInstaller.StartType = System.ServiceProcess.ServiceStartMode.Automatic;

			
			serviceProcessInstaller.Account = System.ServiceProcess.ServiceAccount.LocalSystem;
			serviceProcessInstaller.Password = null;
			serviceProcessInstaller.Username = null;

			
			Installers.AddRange(new System.Configuration.Install.Installer[] {
				this.serviceProcessInstaller,
				this.serviceInstaller});
		}
	}
}
