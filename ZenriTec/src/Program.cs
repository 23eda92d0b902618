/*
 * Entry point that hands a single Service instance to the Windows service control manager.
 */
using System.ServiceProcess; 
using ValbetiaSettingFileLibrary;
using LanguageXML;

namespace ZenriTec
{
    static class Program
    {
        static void Main()
        {
            ServiceBase[] servicesToRun = new ServiceBase[] 
			{ 
				new Service()
			};

            ServiceBase.Run(servicesToRun);
        }
    }
}
