/*
 * Shows the Diablo turn counter in a small borderless window. A timer reads the values through the
 * parent FormTools, chosen by its detected version, and the picture box paints them. Window
 * position, size, font size, transparency, always-on-top, the floor-turn toggle and the refresh
 * interval are read from the shared INI section when the form loads. They are written back only
 * when save is called after that load.
 */
using Ini;
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;

namespace DiabloTools {
	public class FormTurn : Form {
		/// <summary>
		/// All settings are stored under this INI section, with the key names below.
		/// </summary>
		private const string sectionIdentifier = "DiabloTurn";
		private const string keyWindowTop = "WindowTop";
		private const string keyWindowLeft = "WindowLeft";
		private const string keyWindowWidth = "WindowWidth";
		private const string keyWindowHeight = "WindowHeight";
		private const string keyFontSize = "FontSize";
		private const string keyTransparent = "Transparent";
		private const string keyTopMost = "TopMost";
		private const string keyShowFloorTurn = "ShowFloorTurn";
		private const string keyRefreshFrequency = "RefreshFrequency";

		#region win32API
		[DllImport("user32.dll", SetLastError = true)]
		private static extern UInt32 GetWindowLong( IntPtr hWnd, int nIndex );
		[DllImport("user32.dll")]
		private static extern int SetWindowLong( IntPtr hWnd, int nIndex, IntPtr dwNewLong );
		[DllImport("user32.dll")]
		private static extern bool SetLayeredWindowAttributes( IntPtr hwnd, UInt32 crKey, byte bAlpha, UInt32 dwFlags );

		/// <summary>
		/// Win32 constants for the extended window style index, the layered style and the two
		/// layered-attribute modes used by setTransparent.
		/// </summary>
		public const int WS_EX_LAYERED = 0x80000;
		public const int WS_EX_TRANSPARENT = 0x20;
		public const int GWL_EXSTYLE = (-20);
		public const int LWA_ALPHA = 0x2;
		public const int LWA_COLORKEY = 0x1;
		#endregion

		private FormTools parentForm;
		private Font font;
		private int fontSize;
		private bool transparent;
		private bool showFloorTurn;
		/// <summary>
		/// Last counter values read from the game; they are kept when a read fails, so the display
		/// shows stale values instead of blanking.
		/// </summary>
		private int totalTurn;
		private int floorTurn;
		/// <summary>
		/// Set at the end of Load so save cannot write unloaded defaults over the stored settings.
		/// </summary>
		private bool isLoaded;
		/// <summary>
		/// Cursor position inside the picture box at the left-button press, used as the drag
		/// anchor.
		/// </summary>
		private Point mousePoint;

		public FormTurn(FormTools parentForm) {
			InitializeComponent();
			this.parentForm = parentForm;
		}
		private void FormTurn_Load(object sender, EventArgs e) {
			IniFile cfg = parentForm.iniFile;
			// The current location is the fallback, so a missing key leaves the window where the
			// designer put it.
			int ptX = cfg.readInt(sectionIdentifier, keyWindowLeft, this.Location.X);
			int ptY = cfg.readInt(sectionIdentifier, keyWindowTop, this.Location.Y);
			Location = new Point(ptX, ptY);
			// Defaults when keys are absent: font size 18, window 160 by 26, refresh every 1000
			// ms.
			fontSize = cfg.readInt(sectionIdentifier, keyFontSize, 18);
			font = new Font("MS UI Gothic", fontSize);
			int width = cfg.readInt(sectionIdentifier, keyWindowWidth, 160);
			int height = cfg.readInt(sectionIdentifier, keyWindowHeight, 26);
			this.Size = new Size(width, height);
			// setTransparent uses this.Handle, so the window handle exists by this point in Load.
			this.setTransparent(cfg.readBoolean(sectionIdentifier, keyTransparent, false));
			toolStripMenuItemTransparent.Checked = transparent;
			TopMost = cfg.readBoolean(sectionIdentifier, keyTopMost, true);
			toolStripMenuItemTopMost.Checked = TopMost;
			showFloorTurn = cfg.readBoolean(sectionIdentifier, keyShowFloorTurn, false);
			toolStripMenuItemShowFloorTurn.Checked = showFloorTurn;
			this.timerUpdate.Interval = cfg.readInt(sectionIdentifier, keyRefreshFrequency, 1000);
			isLoaded = true;
		}
		public void save() {
			// Does nothing until Load has finished, so an early save cannot overwrite the stored
			// settings.
			if (isLoaded) {
				parentForm.iniFile.IniWriteValue(sectionIdentifier, keyWindowLeft, Location.X.ToString());
				parentForm.iniFile.IniWriteValue(sectionIdentifier, keyWindowTop, Location.Y.ToString());
				parentForm.iniFile.IniWriteValue(sectionIdentifier, keyFontSize, this.fontSize.ToString());
				parentForm.iniFile.IniWriteValue(sectionIdentifier, keyWindowWidth, Size.Width.ToString());
				parentForm.iniFile.IniWriteValue(sectionIdentifier, keyWindowHeight, Size.Height.ToString());
				parentForm.iniFile.IniWriteValue(sectionIdentifier, keyTransparent, transparent.ToString());
				parentForm.iniFile.IniWriteValue(sectionIdentifier, keyTopMost, this.TopMost.ToString());
				parentForm.iniFile.IniWriteValue(sectionIdentifier, keyShowFloorTurn, showFloorTurn.ToString());
				parentForm.iniFile.IniWriteValue(sectionIdentifier, keyRefreshFrequency, this.timerUpdate.Interval.ToString());
			}
		}
		/// <summary>
		/// The finalizer disposes the font created in Load, since the Dispose override only
		/// releases components.
		/// </summary>
		~FormTurn() {
			if (this.font != null) {
				this.font.Dispose();
			}
		}
		private void setTransparent(bool transparent) {
			this.transparent = transparent;
			// Both branches set WS_EX_LAYERED; only the layered attribute mode differs.
			if(transparent) {
				SetWindowLong(this.Handle, GWL_EXSTYLE, (IntPtr)(GetWindowLong(this.Handle, GWL_EXSTYLE) | WS_EX_LAYERED));
				// With LWA_COLORKEY and key 0, pure black pixels become see-through, so the black
				// background painted in Paint vanishes and only the text shows.
				SetLayeredWindowAttributes(this.Handle, 0, 255, LWA_COLORKEY);
			} else {
				SetWindowLong(this.Handle, GWL_EXSTYLE, (IntPtr)(GetWindowLong(this.Handle, GWL_EXSTYLE) | WS_EX_LAYERED));
				// LWA_ALPHA with alpha 255 makes the window fully opaque, so the black background
				// is visible.
				SetLayeredWindowAttributes(this.Handle, 0, 255, LWA_ALPHA);
			}
			// Repaint so the outline drawn only in transparent mode appears or disappears.
			this.pictureBoxTurn.Invalidate();
		}
		private void timerUpdate_Tick(object sender, EventArgs e) {
			// Hidden windows skip memory reads entirely.
			if(!this.Visible) {
				return;
			}
			// Works on local copies so the fields change only after both reads succeed.
			int totalTurn = this.totalTurn;
			int floorTurn = this.floorTurn;
			try {
				if(parentForm.version == DiabloVersion.V012) {
					int pointer = parentForm.readValue((IntPtr)0x424170);
					pointer = parentForm.readValue((IntPtr)(pointer + 44));
					// 総ターン数
					IntPtr totalTurnAddress = (IntPtr)parentForm.readValue((IntPtr)(pointer + 327 * 48 + 28));
					totalTurn = parentForm.readValue(totalTurnAddress);
					// フロア内ターン数
					IntPtr floorTurnAddress = (IntPtr)parentForm.readValue((IntPtr)(pointer + 103 * 48 + 28));
					floorTurn = parentForm.readValue(floorTurnAddress);
				} else if(parentForm.version == DiabloVersion.V013) {
					int pointer = parentForm.readValue((IntPtr)0x42416C);
					pointer = parentForm.readValue((IntPtr)(pointer + 44));
					// 総ターン数
					IntPtr totalTurnAddress = (IntPtr)parentForm.readValue((IntPtr)(pointer + 338 * 48 + 28));
					totalTurn = parentForm.readValue(totalTurnAddress);
					// フロア内ターン数
					IntPtr floorTurnAddress = (IntPtr)parentForm.readValue((IntPtr)(pointer + 112 * 48 + 28));
					floorTurn = parentForm.readValue(floorTurnAddress);
				} else {
					// With no known version, no read is tried; openProcess is called and this tick
					// ends, so a later tick can read once a version is set.
					parentForm.openProcess();
					return;
				}
				// Repaint only when a value changed, to avoid redrawing every tick.
				if(totalTurn != this.totalTurn || floorTurn != this.floorTurn) {
					this.totalTurn = totalTurn;
					this.floorTurn = floorTurn;
					this.pictureBoxTurn.Invalidate();
				}
			} catch (ReadValueException) {
				// 読み込めない時は古い値を表示するので、何もしない
			}
		}
		private void pictureBoxTurn_Paint(object sender, PaintEventArgs e) {
			string s;
			if(this.showFloorTurn) {
				// Right-aligned columns: floorTurn 12 and totalTurn 345 give "  12   345".
				s = String.Format("{0, 4} {1, 5}", floorTurn, totalTurn);
			} else {
				s = String.Format("{0, 5}", totalTurn);
			}
			Graphics g = e.Graphics;
			// The background is black, which doubles as the transparency color key.
			g.FillRectangle(Brushes.Black, new Rectangle(0, 0, pictureBoxTurn.Width, pictureBoxTurn.Height));
			if (transparent) {
				// Color (1,1,1) is nearly black but not the key, so the text drawn at the 8
				// one-pixel offsets stays visible as a dark outline in transparent mode.
				Brush brush = new SolidBrush(Color.FromArgb(1, 1, 1));
				for (int y = -1; y <= 1; ++y) {
					for (int x = -1; x <= 1; ++x) {
						if (x == 0 && y == 0) {
							continue;
						}
						g.DrawString(s, font, brush, x, y);
					}
				}
				brush.Dispose();
			}
			g.DrawString(s, font, Brushes.White, 0, 0);
		}
		private void toolStripMenuItemShowFloorTurn_Click(object sender, EventArgs e) {
			showFloorTurn = toolStripMenuItemShowFloorTurn.Checked;
			// Zeroing floorTurn means the next tick sees a change and repaints whenever the floor
			// count read is non-zero.
			floorTurn = 0;
		}
		private void toolStripMenuItemTransparent_Click(object sender, EventArgs e) {
			setTransparent(toolStripMenuItemTransparent.Checked);
		}
		private void toolStripMenuItemTopMost_Click(object sender, EventArgs e) {
			TopMost = toolStripMenuItemTopMost.Checked;
		}
		private void toolStripMenuItemClose_Click(object sender, EventArgs e) {
			// Hides rather than closes the form, then lets the parent react.
			Visible = false;
			parentForm.closeTurn();
		}
		private void pictureBoxTurn_MouseDown(object sender, MouseEventArgs e) {
			if ((e.Button & MouseButtons.Left) == MouseButtons.Left) {
				this.mousePoint = new Point(e.X, e.Y);
			} else if ((e.Button & MouseButtons.Right) == MouseButtons.Right) {
				// Right click opens the context menu at a fixed point (10, 20) on the form.
				contextMenuStripTurn.Show(this, 10, 20);
			}
		}
		private void pictureBoxTurn_MouseMove(object sender, MouseEventArgs e) {
			if ((e.Button & MouseButtons.Left) == MouseButtons.Left) {
				// The picture box moves with the form, so the cursor offset from the anchor is the
				// drag distance: pressed at (10,5), moved to (14,5) gives Left += 4.
				this.Left += e.X - this.mousePoint.X;
				this.Top += e.Y - this.mousePoint.Y;
			}
		}
		protected override void Dispose(bool disposing) {

			if(disposing&&(components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		private System.ComponentModel.IContainer components;
		private ContextMenuStrip contextMenuStripTurn;
		private ToolStripMenuItem toolStripMenuItemShowFloorTurn;
		private ToolStripMenuItem toolStripMenuItemTransparent;
		private ToolStripMenuItem toolStripMenuItemTopMost;
		private ToolStripSeparator toolStripSeparator1;
		private ToolStripMenuItem toolStripMenuItemClose;
		private PictureBox pictureBoxTurn;
		private Timer timerUpdate;
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.contextMenuStripTurn = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.toolStripMenuItemShowFloorTurn = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItemTransparent = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItemTopMost = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripMenuItemClose = new System.Windows.Forms.ToolStripMenuItem();
			this.pictureBoxTurn = new System.Windows.Forms.PictureBox();
			this.timerUpdate = new System.Windows.Forms.Timer(this.components);
			this.contextMenuStripTurn.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxTurn)).BeginInit();
			this.SuspendLayout();
			// 
			// contextMenuStripTurn
			// 
			this.contextMenuStripTurn.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemShowFloorTurn,
            this.toolStripMenuItemTransparent,
            this.toolStripMenuItemTopMost,
            this.toolStripSeparator1,
            this.toolStripMenuItemClose});
			this.contextMenuStripTurn.Name = "contextMenuStripTurn";
			this.contextMenuStripTurn.Size = new System.Drawing.Size(209, 98);
			// 
			// toolStripMenuItemShowFloorTurn
			// 
			this.toolStripMenuItemShowFloorTurn.CheckOnClick = true;
			this.toolStripMenuItemShowFloorTurn.Name = "toolStripMenuItemShowFloorTurn";
			this.toolStripMenuItemShowFloorTurn.Size = new System.Drawing.Size(208, 22);
			this.toolStripMenuItemShowFloorTurn.Text = "フロア内ターン数を表示";
			this.toolStripMenuItemShowFloorTurn.Click += new System.EventHandler(this.toolStripMenuItemShowFloorTurn_Click);
			// 
			// toolStripMenuItemTransparent
			// 
			this.toolStripMenuItemTransparent.CheckOnClick = true;
			this.toolStripMenuItemTransparent.Name = "toolStripMenuItemTransparent";
			this.toolStripMenuItemTransparent.Size = new System.Drawing.Size(208, 22);
			this.toolStripMenuItemTransparent.Text = "透過";
			this.toolStripMenuItemTransparent.Click += new System.EventHandler(this.toolStripMenuItemTransparent_Click);
			// 
			// toolStripMenuItemTopMost
			// 
			this.toolStripMenuItemTopMost.CheckOnClick = true;
			this.toolStripMenuItemTopMost.Name = "toolStripMenuItemTopMost";
			this.toolStripMenuItemTopMost.Size = new System.Drawing.Size(208, 22);
			this.toolStripMenuItemTopMost.Text = "最前面へ";
			this.toolStripMenuItemTopMost.Click += new System.EventHandler(this.toolStripMenuItemTopMost_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(205, 6);
			// 
			// toolStripMenuItemClose
			// 
			this.toolStripMenuItemClose.Name = "toolStripMenuItemClose";
			this.toolStripMenuItemClose.Size = new System.Drawing.Size(208, 22);
			this.toolStripMenuItemClose.Text = "閉じる";
			this.toolStripMenuItemClose.Click += new System.EventHandler(this.toolStripMenuItemClose_Click);
			// 
			// pictureBoxTurn
			// 
			this.pictureBoxTurn.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
			this.pictureBoxTurn.Location = new System.Drawing.Point(0, 0);
			this.pictureBoxTurn.Margin = new System.Windows.Forms.Padding(0);
			this.pictureBoxTurn.Name = "pictureBoxTurn";
			this.pictureBoxTurn.Size = new System.Drawing.Size(300, 300);
			this.pictureBoxTurn.TabIndex = 1;
			this.pictureBoxTurn.TabStop = false;
			this.pictureBoxTurn.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pictureBoxTurn_MouseMove);
			this.pictureBoxTurn.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBoxTurn_MouseDown);
			this.pictureBoxTurn.Paint += new System.Windows.Forms.PaintEventHandler(this.pictureBoxTurn_Paint);
			// 
			// timerUpdate
			// 
			this.timerUpdate.Enabled = true;
			this.timerUpdate.Interval = 1000;
			this.timerUpdate.Tick += new System.EventHandler(this.timerUpdate_Tick);
			// 
			// FormTurn
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(284, 262);
			this.ControlBox = false;
			this.Controls.Add(this.pictureBoxTurn);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "FormTurn";
			this.ShowInTaskbar = false;
			this.Load += new System.EventHandler(this.FormTurn_Load);
			this.contextMenuStripTurn.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxTurn)).EndInit();
			this.ResumeLayout(false);

		}
	}
}
