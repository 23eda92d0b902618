/*
 * Hosts one Service instance under the Windows service control manager; ServiceBase.Run blocks
 * until the service ends.
 */
using System.ServiceProcess;

namespace IxmeRel
{
    static class Program
    {
        /// <summary>
        /// アプリケーションのメイン エントリ ポイントです。
        /// </summary>
        static void Main()
        {
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[] 
			{ 
				new Service() 
			};
            ServiceBase.Run(ServicesToRun);
        }
    }
}
