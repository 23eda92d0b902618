/*
 * Hands the process to the service control manager, which runs one Service instance until it is
 * stopped.
 */
using System.ServiceProcess;

namespace RalneViaDCOMServer
{
    static class Program
    {
        /// <summary>
        /// アプリケーションのメイン エントリ ポイントです。
        /// </summary>
        static void Main()
        {
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[] { new Service() };
            ServiceBase.Run(ServicesToRun);
        }
    }
}
