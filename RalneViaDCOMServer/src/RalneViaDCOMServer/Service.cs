/*
 * Runs a Windows service that hosts RalneVia as an out-of-process COM server. OnStart starts a
 * worker thread that registers the class for COM clients and then waits in a loop. OnStop or
 * OnShutdown clears the shared doLoop flag. The worker then leaves the loop and revokes the
 * registration with the cookie it saved, so registration and revocation happen on the same thread.
 */
using System.Threading;
using System.ServiceProcess;
using System.Runtime.InteropServices;
using System.IO;                        // File, FileStream
using System.Text;                      // ASCIIEncoding
using System.Configuration.Install;
using System.ComponentModel;
using System.IO.Pipes;
using RegistrationServices = ComRuntime.RegistrationServices;

namespace RalneViaDCOMServer
{
    public class Service : System.ServiceProcess.ServiceBase
    {
        private System.ComponentModel.IContainer components;

        // ============================================================
        // フィールド
        // ============================================================
        private RegistrationServices regServices;
        /// <summary>
        /// OnStop writes this flag and the worker thread reads it about once per second, so
        /// stopping can take up to a second to take effect.
        /// </summary>
        private bool doLoop = true;
        /// <summary>
        /// Token returned by RegisterTypeForComClients, which UnregisterTypeForComClients needs to
        /// revoke that registration.
        /// </summary>
        private int cookie;

        //----------------------------------------------------------
        // Dispose
        //----------------------------------------------------------
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        //----------------------------------------------------------
        // 初期化
        //----------------------------------------------------------
        private void InitializeComponent()
        {
            this.ServiceName = "RalneViaDCOMServer";
        }

        //----------------------------------------------------------
        // サービスのエントリポイント
        //----------------------------------------------------------
        public Service()
        {
            InitializeComponent();
        }

        //----------------------------------------------------------
        // サービスが開始されたときの処理
        //----------------------------------------------------------
        protected override void OnStart(string[] args)
        {
            //--- スレッド作成 ---
            Thread thread = new Thread(new ThreadStart(StartupThread));
            // OnStart returns right away while registration and the wait loop run on this thread.
            thread.Start();
        }

        void StartupThread()
        {
            regServices = new RegistrationServices();
            // LocalServer lets clients in other processes create RalneVia, and MultipleUse lets
            // the one registration serve several clients.
            cookie = regServices.RegisterTypeForComClients(
                typeof(RalneVia),
                RegistrationClassContext.LocalServer,
                RegistrationConnectionType.MultipleUse);

            while (doLoop)
            {
                //--- スレッド切り替え ---
                Thread.Sleep(1000);
            }

            // Runs only after doLoop is false, ending the registration made above so no new
            // clients reach this process.
            regServices.UnregisterTypeForComClients(cookie);
        }

        //----------------------------------------------------------
        // サービスが停止されたときの処理
        //----------------------------------------------------------
        protected override void OnStop()
        {
            doLoop = false;
        }

        //---------------------------------------------------------
        // PCのシャットダウン時に呼ばれます
        //---------------------------------------------------------
        protected override void OnShutdown()
        {
            // A system shutdown stops the service the same way a normal stop does.
            this.OnStop();
        }
    }
}
