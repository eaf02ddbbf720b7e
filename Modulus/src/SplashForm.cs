using System;
using System.Drawing;
using System.Windows.Forms;

namespace Modulus
{
	/// <summary>
	/// Start-up screen shown on its own thread while the instrument and the screens are set up.
	/// A row of dots grows every update interval so the screen is seen to be alive; App.CloseSplash
	/// posts KillMe to close it.
	/// </summary>
	public class SplashForm : System.Windows.Forms.Form
	{
		private const int dotsMax = 10;
		private const int messageTop = 220;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Timer updateTimer;
		private Bitmap bannerArt;
		// Own fonts and brushes: the Guide's are used on the main thread at the same time.
		private Font bannerFont = new Font("Tahoma", 18, FontStyle.Regular);
		private Font messageFont = new Font("Tahoma", 14, FontStyle.Regular);
		private Brush white = new SolidBrush(Color.White);
		private Brush black = new SolidBrush(Color.Black);
		private int dots = 0;

		public SplashForm(int updateInterval)
		{
			InitializeComponent();
			bannerArt = new Bitmap(UIControls.Resource.ResourceImage("WizBanner.png"));
			updateTimer.Interval = updateInterval;
			updateTimer.Enabled = true;
		}

		/// <summary>
		/// Closes the splash; runs on the splash thread through BeginInvoke.
		/// </summary>
		public void KillMe(object o, EventArgs e)
		{
			updateTimer.Enabled = false;
			Close();
		}

		private void updateTimer_Tick(object sender, EventArgs e)
		{
			dots = (dots + 1) % (dotsMax + 1);
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			e.Graphics.DrawImage(bannerArt, 0, 0);
			e.Graphics.DrawString(UIControls.Resource.stringResMan.GetString("banner"), bannerFont, white, Guide.BannerTextLeft, Guide.BannerTextTop);

			string message = "Starting" + new string('.', dots);
			SizeF size = e.Graphics.MeasureString("Starting" + new string('.', dotsMax), messageFont);
			e.Graphics.DrawString(message, messageFont, black, (ClientSize.Width - size.Width) / 2, messageTop);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.updateTimer = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			//
			// updateTimer
			//
			this.updateTimer.Tick += new System.EventHandler(this.updateTimer_Tick);
			//
			// SplashForm
			//
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.BackColor = System.Drawing.Color.FromArgb(192, 192, 192);
			this.ClientSize = new System.Drawing.Size(640, 480);
			this.ControlBox = false;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Location = new System.Drawing.Point(0, 0);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SplashForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "SplashForm";
			this.ResumeLayout(false);

		}
		#endregion
	}
}
