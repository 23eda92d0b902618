/*
 * Application entry point that stops with a localized error from TeraSync.xml if another process
 * with the same name is running or the user is not in the Administrator role. Otherwise it runs
 * the main settings dialog over a new TeraSyncCore until that dialog closes.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.Security.Principal;
using System.Threading;
using LanguageXML;
using TeraSync;

namespace TeraSync
{
	/// <summary>
	/// Description of TeraSync.
	/// </summary>
	static class TeraSync
	{
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			
			AppDomain domain = Thread.GetDomain();
			// Without the WindowsPrincipal policy, Thread.CurrentPrincipal would not be a
			// WindowsPrincipal and the cast below would fail.
			domain.SetPrincipalPolicy(PrincipalPolicy.WindowsPrincipal);
			WindowsPrincipal principal = (WindowsPrincipal) Thread.CurrentPrincipal;

			if (PrevInstance())
			{
				CLanguage lang = new CLanguage();
				lang.Open("TeraSync.xml");
				MessageBox.Show(lang.GetLangText("Msg_Error_CannotRun"),"Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
				lang.Close();
				return;
			}

			if(!principal.IsInRole(WindowsBuiltInRole.Administrator))
			{
				CLanguage lang = new CLanguage();
				lang.Open("TeraSync.xml");
				MessageBox.Show(lang.GetLangText("Msg_Error_NeedAdminPrivilege"));
				lang.Close();
				return;
			}
		
			//display dialog
			Application.Run(new DlgMainSetting(new TeraSyncCore()));
		}
		
		public static bool PrevInstance()
		{
			
			string myProcess = Process.GetCurrentProcess().ProcessName;  
			Process[] myProcesses = Process.GetProcessesByName(myProcess);  
			// The returned list includes this process itself, so a count above one means another
			// copy is already running.
			if (myProcesses.Length > 1)
				return true;
			else
				return false;
		}
		
	}
}
