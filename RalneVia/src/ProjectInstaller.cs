using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace RalneVia {
	/// <summary>
	/// Lets installutil find this class and register the service.
	/// </summary>
	[RunInstaller(true)]
	public class ProjectInstaller : Installer {
		private System.ServiceProcess.ServiceProcessInstaller serviceProcessInstaller1;
		private System.ServiceProcess.ServiceInstaller serviceInstaller1;

		/// <summary>
		/// Registers the service as RalneVia under LocalSystem with automatic start; the name must
		/// match ServiceName in Service.
		/// </summary>
		public ProjectInstaller(){
			InitializeComponent();
		}

		protected override void Dispose(bool disposing){
			if(disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() 
		{
			this.serviceProcessInstaller1 = new System.ServiceProcess.ServiceProcessInstaller();
			this.serviceInstaller1 = new System.ServiceProcess.ServiceInstaller();
			// 
			// serviceProcessInstaller1
			// 
			this.serviceProcessInstaller1.Account = System.ServiceProcess.ServiceAccount.LocalSystem;
			this.serviceProcessInstaller1.Password = null;
			this.serviceProcessInstaller1.Username = null;
			// 
			// serviceInstaller1
			// 
			this.serviceInstaller1.DisplayName = "Vendor Controller";
			this.serviceInstaller1.ServiceName = "RalneVia";
			this.serviceInstaller1.StartType = System.ServiceProcess.ServiceStartMode.Automatic;
			// 
			// ProjectInstaller
			// 
			this.Installers.AddRange(new System.Configuration.Install.Installer[] {
																					this.serviceProcessInstaller1,
																					this.serviceInstaller1});

		}
		#endregion
		private System.ComponentModel.IContainer components = null;
	}
}
