using System;
using System.Windows.Forms;

namespace DiabloTools {
	static class Program {
		/// <summary>
		/// Runs the main window, FormTools, until it is closed.
		/// </summary>
		[STAThread]
		static void Main() {
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(new FormTools());
		}
	}
}
