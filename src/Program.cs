/*
 * Runs the tabbed browser as the main form on a single-threaded apartment thread, which ActiveX
 * controls require.
 */
using System;
using System.Windows.Forms;

namespace swiftbrowser
{

	static class Program
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(new SwiftBrowser());
		}
	}
}
