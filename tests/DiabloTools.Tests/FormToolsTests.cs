/*
 * Drives FormTools and its overlay through their own controls and handlers, checking startup,
 * showing and hiding, saved settings, menu items and dragging.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace DiabloTools.Tests {
	public class FormToolsTests : FormTest {
		[Fact]
		public void mainOpensFormTools() {
			Form opened = null;
			// Idle fires once the message loop is running; closing the newest open form ends
			// Application.Run so Main returns.
			EventHandler idle = (sender, e) => {
				opened = Application.OpenForms[Application.OpenForms.Count - 1];
				opened.Close();
			};
			Application.Idle += idle;
			try {
				// Runs the program's Main through the assembly entry point, with no arguments.
				typeof(FormTools).Assembly.EntryPoint.Invoke(null, null);
			} finally {
				Application.Idle -= idle;
			}
			Assert.IsType<FormTools>(opened);
		}
		[Fact]
		public void checkBoxTurnShowsAndHidesTheOverlayAndCloseUnchecksIt() {
			FormTools tools = open();
			FormTurn turn = showTurn(tools);
			Assert.True(turn.Visible);
			CheckBox checkBoxTurn = (CheckBox)get(tools, "checkBoxTurn");
			checkBoxTurn.Checked = false;
			Assert.False(turn.Visible);
			checkBoxTurn.Checked = true;
			((ToolStripMenuItem)get(turn, "toolStripMenuItemClose")).PerformClick();
			Assert.False(turn.Visible);
			Assert.False(checkBoxTurn.Checked);
		}
		[Fact]
		public void closingFormToolsSavesTheOverlaySettingsForTheNextStart() {
			FormTools tools = open();
			FormTurn turn = showTurn(tools);
			((ToolStripMenuItem)get(turn, "toolStripMenuItemShowFloorTurn")).PerformClick();
			turn.Location = new Point(123, 45);
			// Close raises FormClosing, which saves the overlay's location and menu states to the
			// ini file.
			tools.Close();
			// The new FormTools reads the same ini file, which is only deleted when each test
			// starts.
			turn = showTurn(open());
			Assert.Equal(new Point(123, 45), turn.Location);
			Assert.True(((ToolStripMenuItem)get(turn, "toolStripMenuItemShowFloorTurn")).Checked);
		}
		[Fact]
		public void menuItemsAndDraggingWorkOnTheShownOverlay() {
			FormTurn turn = showTurn(open());
			// Each item is clicked once; afterwards the two flags are expected on and TopMost off.
			foreach (string name in new[] { "toolStripMenuItemShowFloorTurn", "toolStripMenuItemTransparent", "toolStripMenuItemTopMost" }) {
				((ToolStripMenuItem)get(turn, name)).PerformClick();
			}
			Assert.True((bool)get(turn, "showFloorTurn"));
			Assert.True((bool)get(turn, "transparent"));
			Assert.False(turn.TopMost);
			PictureBox pictureBoxTurn = (PictureBox)get(turn, "pictureBoxTurn");
			// Drawing to a bitmap runs the picture box's painting.
			pictureBoxTurn.DrawToBitmap(new Bitmap(pictureBoxTurn.Width, pictureBoxTurn.Height), pictureBoxTurn.ClientRectangle);
			Point start = turn.Location;
			// Pressing at (5, 5) and moving to (25, 15) is a (20, 10) offset, so the overlay
			// should move by that amount.
			call(turn, "pictureBoxTurn_MouseDown", null, new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
			call(turn, "pictureBoxTurn_MouseMove", null, new MouseEventArgs(MouseButtons.Left, 0, 25, 15, 0));
			Assert.Equal(new Point(start.X + 20, start.Y + 10), turn.Location);
		}
	}
}
