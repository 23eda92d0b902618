/*
 * Runs as a Windows service that registers the type aliased as ValbetiaTranslation for COM clients
 * as a local server, and keeps that registration until the service stops or the machine shuts
 * down. OnStart hands the work to a background thread. OnStop and OnShutdown only clear doLoop;
 * the thread sees this within a second and unregisters with the saved cookie.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Threading;
using RegistrationServices = ComRuntime.RegistrationServices;
using ValbetiaTranslation = IxmeRel.BufTranslation;


namespace IxmeRel
{
    public class Service : ServiceBase
    {
        private bool doLoop = true;
        private RegistrationServices regServices;
        /// <summary>
        /// The registration call returns this value, and unregistering needs it.
        /// </summary>
        private int cookie;
        private System.ComponentModel.IContainer components;

        public Service()
        {
            InitializeComponent();
        }

        protected override void OnStart(string[] args)
        {
            // Registering on a separate thread lets OnStart return to the service control manager
            // at once.
            System.Threading.Thread _startupThread =
                new System.Threading.Thread(new ThreadStart(StartupThread));
            _startupThread.Start();
        }

        private void StartupThread()
        {
            regServices = new RegistrationServices();
            //Server オブジェクトを登録する
            cookie = regServices.RegisterTypeForComClients(
                typeof(ValbetiaTranslation),
                RegistrationClassContext.LocalServer,
                RegistrationConnectionType.MultipleUse);

            // The thread only idles here to keep the registration open, so unregistering happens
            // up to a second after OnStop.
            while (doLoop)
            {
                System.Threading.Thread.Sleep(1000);
            }

            //登録解除する
            regServices.UnregisterTypeForComClients(cookie);
        }


        protected override void OnStop()
        {
            doLoop = false;
        }

        protected override void OnShutdown()
        {
            // Called at system shutdown because InitializeComponent sets CanShutdown; it takes the
            // same path as a normal stop.
            OnStop();
        }

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region コンポーネント デザイナで生成されたコード

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.CanShutdown = true;
            this.ServiceName = "IxmeRel";
        }

        #endregion

    }
}
