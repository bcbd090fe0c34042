/*
 * Runs one main window on the UI thread, handing it the command-line arguments.
 */
using System;
using System.Windows.Forms;

namespace Drarevia.DigiTaser {
	internal static class Program
	{
		[STAThread]
		private static void Main(string[] args) {
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			// A first argument, if present, is loaded as the image.
			Application.Run(new Form1(args));
		}
	}
}
