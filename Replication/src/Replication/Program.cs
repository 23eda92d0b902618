using System.ServiceProcess;

namespace Replication
{
    static class Program
    {
        ///<summary>
        /// サービスのメイン エントリ ポイント<br/>
        /// Service Control Manager に Service1 を渡し、停止するまで戻りません
        ///</summary>
        static void Main()
        {
            ServiceBase[] ServicesToRun = new ServiceBase[] { new Service1() };
            ServiceBase.Run(ServicesToRun);
        }
    }
}
