/*
 * Shows a large modal dialog that asks whether to copy a results file to a USB flash drive, with
 * an extra label that holds the file name. The constructor creates and places that label once. The
 * Show overload refills it from the given protocol's current serialized object on each call, sets
 * the button captions, icon and message styling on the base dialog, and then passes the caller's
 * handler to the base Show with three buttons.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Modulus
{
	/// <summary>
	/// display a mesage as to where the file will be copied
	/// </summary>
	public class FlashCopyDlg:UIControls.Dialog
	{
		//Layout constants
		private const int labelHeight = 18;
		private const int prefixTop = 30;
		private const int protocolTop = 48;
		private const int dateTop = 66;
		private const int labelLeft = 75;
		public UIControls.TouchLabel filenameLabel;
		
		const int copyAllLeft = 20;
		
		private Font labelFont = new Font("Tahoma", 12, FontStyle.Bold);
		private Brush labelBrush = new SolidBrush(Color.Black);
				
		public FlashCopyDlg():base("DialogLarge.png")
		{
			filenameLabel = new UIControls.TouchLabel();
			filenameLabel.Location = new System.Drawing.Point(83, 74);
			filenameLabel.Size = new System.Drawing.Size(320, 45);
			filenameLabel.Font = new System.Drawing.Font("Tahoma", 12.0F, System.Drawing.FontStyle.Regular);
			filenameLabel.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(224)), ((System.Byte)(228)), ((System.Byte)(226)));
			Controls.Add(filenameLabel);
			filenameLabel.BringToFront();
		}

		public void Show(Beltetro.Instrument.Protocol resultProtocol, EventHandler dialogAction)
		{
			// The label is refilled on every call, so one dialog instance can be reused for
			// different protocols.
			filenameLabel.Text = resultProtocol.GetCurrProtocolSerobj().Filename;
			LongYes = true;
			YesLabel = "Copy All Files";
			NoLabel =  "OK";
			LeftBtnLeft = copyAllLeft;
			Modal = true;
			DialogIcon = "flashIcon.png";
			MessageFont = new System.Drawing.Font("Tahoma", 16.0F, System.Drawing.FontStyle.Regular);
			MessageLabel.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(224)), ((System.Byte)(228)), ((System.Byte)(226)));
			MessageLabel.ForeColor = System.Drawing.Color.Black;
			Show("Copy Results", "Copy this file to USB flash drive", 32, UIControls.DialogButtons.YesNoCancel, dialogAction);
		}
	}
}
