using System;
using System.Drawing;
using System.Windows.Forms;
using UIControls;

namespace Modulus
{
	/// <summary>
	/// Full screen shown while the instrument is under external PC control (the instrument
	/// reports "Control Disabled"). It blocks the touch screen until the user takes control back
	/// with its button; Form1 then enables the user interface again and re-initialises.
	/// </summary>
	public class ExternalDialog : System.Windows.Forms.Form
	{
		private const int messageTop = 150;
		private const int messageHeight = 80;
		private const int localBtnTop = 300;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private Bitmap bannerArt;
		private TouchLabel messageLabel;
		private PlainButton cmdLocal;

		public ExternalDialog()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			bannerArt = new Bitmap(Resource.ResourceImage("WizBanner.png"));

			messageLabel = new TouchLabel();
			messageLabel.Location = new Point(0, messageTop);
			messageLabel.Size = new Size(640, messageHeight);
			messageLabel.Font = Guide.MediumFont;
			messageLabel.TextAlign = ContentAlignment.TopCenter;
			messageLabel.BackColor = Guide.WizBackColor;
			messageLabel.Text = "The instrument is under external PC control.\r\nTouch Local Control to use the touch screen again.";
			Controls.Add(messageLabel);

			cmdLocal = new PlainButton(new Point((640 - 220) / 2, localBtnTop), "BodyBtnLongNormal.png", "BodyBtnLongDown.png", "Local Control", new EventHandler(cmdLocal_Action));
			Controls.Add(cmdLocal);
			cmdLocal.BringToFront();
		}

		/// <summary>
		/// Shows the screen and returns when the user takes control back.
		/// </summary>
		public void ShowScreen()
		{
			ShowDialog();
		}

		private void cmdLocal_Action(object sender, EventArgs e)
		{
			Close();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			e.Graphics.DrawImage(bannerArt, 0, 0);
			e.Graphics.DrawString("External PC Control", Guide.BannerFont, Guide.White, Guide.BannerTextLeft, Guide.BannerTextTop);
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
			this.SuspendLayout();
			//
			// ExternalDialog
			//
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.BackColor = System.Drawing.Color.FromArgb(192, 192, 192);
			this.ClientSize = new System.Drawing.Size(640, 480);
			this.ControlBox = false;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Location = new System.Drawing.Point(0, 0);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ExternalDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "ExternalDialog";
			this.ResumeLayout(false);

		}
		#endregion
	}
}
