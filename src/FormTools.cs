/*
 * Opens the running game's process for memory reading and hands out 4-byte reads from it, while
 * holding the settings file that the overlay also uses. openProcess sets version by which
 * executable name is found. Its one checkbox drives the overlay's visibility: checking shows it,
 * and closeTurn unchecks it, which hides it again. Closing the window saves the overlay's settings
 * first.
 */
using Ini;
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace DiabloTools {
	/// <summary>
	/// Main window. It holds the settings file and the game's process, which FormTurn reads through
	/// it, and shows or hides the one FormTurn with checkBoxTurn.
	/// </summary>
	public class FormTools : Form {
		#region win32API
		[DllImport("kernel32.dll")]
		private static extern IntPtr OpenProcess( UInt32 dwDesiredAccess, bool bInheritHandle, int dwProcessId );
		[DllImport("kernel32.dll")]
		private static extern bool ReadProcessMemory( IntPtr hProcess, IntPtr lpBaseAddress, byte[] lpBuffer, IntPtr nSize, out IntPtr lpNumberOfBytesRead );

		/// <summary>
		/// Windows access right that allows reading the process's memory and nothing more.
		/// </summary>
		public const UInt32 PROCESS_VM_READ = 0x10;
		#endregion

		/// <summary>
		/// Lives beside the executable, the same path the tests delete before each test.
		/// </summary>
		public IniFile iniFile = new IniFile(Path.Combine(Application.StartupPath, "DiabloTools.ini"));
		public DiabloVersion version = DiabloVersion.Unknown;
		/// <summary>
		/// Stays IntPtr.Zero until an OpenProcess call succeeds, and readValue refuses to read
		/// while it is zero.
		/// </summary>
		private IntPtr processHandle;
		private FormTurn formTurn;

		public FormTools() {
			InitializeComponent();
			formTurn = new FormTurn(this);
		}
		/// <summary>
		/// Opens the running game for reading and sets version by its executable's name. With no
		/// game running, version stays Unknown.
		/// </summary>
		public void openProcess() {
			// The diablo012 name is tried first, so if both games run, version becomes V012.
			openProcess("diablo012", DiabloVersion.V012);
			if (version == DiabloVersion.Unknown) {
				openProcess("diablo013", DiabloVersion.V013);
			}
		}
		private void openProcess(string processName, DiabloVersion processVersion) {
			Process[] processes = Process.GetProcessesByName(processName);
			if (processes.Length > 0) {
				// Only the first process with that name is opened.
				processHandle = OpenProcess(PROCESS_VM_READ, false, processes[0].Id);
				// OpenProcess gives IntPtr.Zero on failure, so version stays as it was.
				if (processHandle != IntPtr.Zero) {
					version = processVersion;
				}
			}
		}
		/// <summary>
		/// The 4 bytes at address in the game's memory, as an int.
		/// </summary>
		public int readValue(IntPtr address) {
			byte[] buffer = new byte[4];
			IntPtr read;
			// The zero-handle check comes first so ReadProcessMemory is never called without a
			// handle, and a failed read throws instead of returning a half-filled buffer.
			if (processHandle == IntPtr.Zero || !ReadProcessMemory(processHandle, address, buffer, (IntPtr)buffer.Length, out read)) {
				throw new ReadValueException();
			}
			return BitConverter.ToInt32(buffer, 0);
		}
		public void closeTurn() {
			// Setting Checked raises CheckedChanged, which hides formTurn.
			checkBoxTurn.Checked = false;
		}
		private void checkBoxTurn_CheckedChanged(object sender, EventArgs e) {
			formTurn.Visible = checkBoxTurn.Checked;
		}
		private void FormTools_FormClosing(object sender, FormClosingEventArgs e) {
			// Runs before the window closes, so the overlay's settings reach the ini file for the
			// next start.
			formTurn.save();
		}
		protected override void Dispose(bool disposing) {
			if (disposing) {
				// formTurn was created by this form, so it is disposed here on an explicit
				// Dispose, not from a finalizer.
				formTurn.Dispose();
			}
			base.Dispose(disposing);
		}
		private CheckBox checkBoxTurn;
		private void InitializeComponent() {
			this.checkBoxTurn = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// checkBoxTurn
			// 
			this.checkBoxTurn.AutoSize = true;
			this.checkBoxTurn.Location = new System.Drawing.Point(12, 12);
			this.checkBoxTurn.Name = "checkBoxTurn";
			this.checkBoxTurn.Size = new System.Drawing.Size(96, 16);
			this.checkBoxTurn.TabIndex = 0;
			this.checkBoxTurn.Text = "ターン数を表示";
			this.checkBoxTurn.UseVisualStyleBackColor = true;
			this.checkBoxTurn.CheckedChanged += new System.EventHandler(this.checkBoxTurn_CheckedChanged);
			// 
			// FormTools
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(200, 40);
			this.Controls.Add(this.checkBoxTurn);
			this.Name = "FormTools";
			this.Text = "DiabloTools";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormTools_FormClosing);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
	}
}
