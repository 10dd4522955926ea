using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DiabloTools.Tests {
	/// <summary>
	/// Starts each test with no settings file, opens the forms as the program joins them and
	/// reaches their private members as their own handlers do.
	/// </summary>
	public abstract class FormTest {
		protected FormTest() {
			File.Delete(Path.Combine(Application.StartupPath, "DiabloTools.ini"));
		}
		protected static FormTools open() {
			FormTools tools = new FormTools();
			tools.Show();
			return tools;
		}
		/// <summary>
		/// Checks checkBoxTurn, as the user does, and gives back the overlay it shows.
		/// </summary>
		protected static FormTurn showTurn(FormTools tools) {
			((CheckBox)get(tools, "checkBoxTurn")).Checked = true;
			return (FormTurn)get(tools, "formTurn");
		}
		protected static void tick(FormTurn turn) {
			call(turn, "timerUpdate_Tick", null, EventArgs.Empty);
		}
		/// <summary>
		/// Starts the stand-in game from stubs/bin and waits until it has taken every command.
		/// </summary>
		protected static Process startGame(string name, params string[] commands) {
			string directory = AppDomain.CurrentDomain.BaseDirectory;
			while (!File.Exists(Path.Combine(directory, "stubs", "bin", name))) {
				directory = Path.GetDirectoryName(directory);
			}
			ProcessStartInfo info = new ProcessStartInfo(Path.Combine(directory, "stubs", "bin", name));
			info.UseShellExecute = false;
			info.RedirectStandardInput = true;
			info.RedirectStandardOutput = true;
			Process process = Process.Start(info);
			foreach (string command in commands) {
				process.StandardInput.WriteLine(command);
				process.StandardOutput.ReadLine();
			}
			return process;
		}
		protected static object get(object owner, string name) {
			return owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
		}
		protected static void call(object owner, string name, params object[] arguments) {
			owner.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(owner, arguments);
		}
	}
}
