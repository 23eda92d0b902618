/*
 * Install tools pick up this installer through RunInstaller(true). It registers the service to run
 * under the LocalSystem account and start automatically, and InitializeComponent builds that setup
 * in the constructor.
 */
using System.Configuration.Install;
using System.ComponentModel;
using System.ServiceProcess;


namespace ZenriTec
{
    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        #region member variables

        private IContainer components = null;

        private ServiceProcessInstaller serviceProcessInstaller1;
        private ServiceInstaller serviceInstaller1;

        #endregion

        #region constructor

        public ProjectInstaller()
        {
            InitializeComponent();
        }

        #endregion

        #region method
        
        /// <summary>
        /// Disposes the designer container if one was created, then lets the base installer release
        /// its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// デザイナ サポートに必要なメソッドです。 
        /// このメソッドの内容を 
        /// コード エディタで編集しないでください。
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
            this.serviceInstaller1.DisplayName = "Vendorco Monitoring";
            this.serviceInstaller1.ServiceName = "ZenriTec";
            this.serviceInstaller1.StartType = System.ServiceProcess.ServiceStartMode.Automatic;
            // 
            // ProjectInstaller
            // 
            this.Installers.AddRange(new System.Configuration.Install.Installer[] {
            this.serviceProcessInstaller1,
            this.serviceInstaller1});

        }

        #endregion

        #endregion
    }
}
