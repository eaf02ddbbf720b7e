using System;
using System.Windows.Forms;
using UIControls;
using Beltetro.Instrument;

namespace Modulus
{
	/// <summary>
	/// Asks for a USB flash drive and waits for it: once the drive is detected the dialog closes
	/// and the operation given to ShowDialog runs. Cancel, or no drive within the wait time, closes
	/// it without running the operation and raises WaitCancelled.
	/// </summary>
	public class WaitForFlash : DialogFrm
	{
		public delegate void Operation();

		private const int pollInterval = 500;		// milliseconds
		private const int maxWait = 60000;			// milliseconds
		private const string defaultMessage = "Insert a USB flash drive";

		private string title;
		private string message;
		private Timer flashTimer = new Timer();
		private int waited;
		private bool detected;

		public event EventHandler WaitCancelled;

		public WaitForFlash(string title, string message)
		{
			this.title = title;
			// Callers pass an empty message for the standard request.
			this.message = (message == null || message == "") ? defaultMessage : message;
			flashTimer.Interval = pollInterval;
			flashTimer.Tick += new EventHandler(flashTimer_Tick);
		}

		/// <summary>
		/// Blocks until the drive is detected, the user cancels or the wait runs out.
		/// </summary>
		public void ShowDialog(Operation operation)
		{
			waited = 0;
			detected = false;
			dialogControl.DialogIcon = "flashIcon.png";
			flashTimer.Enabled = true;
			Show(title, message, (int)Beltetro.Instrument.Help.Keys.USBPort, DialogButtons.Cancel, null);
			flashTimer.Enabled = false;

			if (detected)
			{
				operation();
			}
			else if (WaitCancelled != null)
			{
				WaitCancelled(this, null);
			}
		}

		private void flashTimer_Tick(object sender, EventArgs e)
		{
			waited += pollInterval;
			if (FlashDrive.Detected)
			{
				detected = true;
			}
			if (detected || waited >= maxWait)
			{
				flashTimer.Enabled = false;
				dialogControl.ForceClose();
			}
		}
	}
}
