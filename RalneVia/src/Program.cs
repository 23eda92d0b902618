/*
 * Hosts one Service instance under the Windows service control manager.
 */
using System.ServiceProcess;

namespace RalneVia {
	static class Program {
		static void Main() {
			ServiceBase[] ServicesToRun = new ServiceBase[] { new Service() };
			ServiceBase.Run(ServicesToRun);
		}
	}
}
