/*
 * Lays out the footer bar: a status display, a skin panel, a Home button on the left and a Door or
 * Stop button in the right-hand slot. The skin panel must exist before any button is made, because
 * buttons take their height from it and the Door and Stop buttons are placed from its width. Door
 * and Stop share one spot, and ShowStopButton keeps exactly one of them visible. Door toggles the
 * instrument door. Stop asks for confirmation on UIManager's shared dialog, and that dialog's
 * result decides whether the running action is stopped.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using UIControls;
using Beltetro.Instrument;

namespace Modulus
{
    /// <summary>"Footer is the bar at the bottom of the screens"</summary>
    public class Footer
    {
        /// <summary>
        /// The status display uses this fixed x whatever left is passed to the constructor; only
        /// its top follows the top argument.
        /// </summary>
        private const int           StatusLeft	    = 136;
        /// <summary>
        /// Width of the Home button; Door and Stop also sit this far in from the panel's right
        /// edge.
        /// </summary>
        private const int           buttonWidth	    =  82;
        private const int           guideBtnLeftX   =   0;
        private const int           doorBtnLeftX    = 555;

        private UIControls.SkinPanel skinPanel;
        private StatusDisplay        statusDisplay;		
		private Control             parent;

		private UIControls.TouchButton  cmdGuide;
		private UIControls.PlainButton  cmdDoor;
		private UIControls.PlainButton  cmdStop;
		#region Constructor

        public Footer(Control parent, int left, int top)
		{
			this.parent      = parent;
            statusDisplay    = new StatusDisplay(parent, "Status.png", "Status.png");
			statusDisplay.Location   = new Point(StatusLeft, top);
            // Created before the buttons, since CreateButton reads skinPanel.Height and the Door
            // and Stop locations read skinPanel.Width.
            skinPanel        = new SkinPanel(parent, "FooterNormal.png", "FooterDown.png");
			skinPanel.Location   = new Point(left, top);
			
			cmdGuide               = CreateButton("Home", buttonWidth);
            cmdGuide.Location      = new Point(guideBtnLeftX, 0);
            cmdGuide.Action += new EventHandler(cmdGuide_Action);
            CreateDoorButton();
            CreateStopButton();
            // Door and Stop overlap, so this leaves Door showing at start.
            ShowStopButton(false);
		}

        /// <summary>
        /// Write-only; the value goes straight to the status display.
        /// </summary>
        public bool HideCompleteStatus
        {
            set
            {
                statusDisplay.HideComplete = value;
            }
        }
        #endregion

        /// <summary>Create a button of standard size with standard font and formatting shown as "Normal"</summary>
		private TouchButton CreateButton(string label, int width)
		{
			UIControls.TouchButton button    = new TouchButton();
            // The action fires when the touch is released, and the momentary setting below stops
            // the button from latching.
            button.Activation = TouchButton.ActivationState.OnRelease;

            button.Momentary                 = true;
			// Height matches the skin panel, so the button fills the bar vertically.
			button.Size                      = new Size(width, skinPanel.Height);
			button.Text                      = label;
			button.SetFont(new Font("Tahoma", 12, FontStyle.Bold)); 
			button.CenterLabelHoriz          = true;
			button.CenterLabelVert           = false;
			// Label starts 53 px from the top and is centred across the width, the same as the
			// Door and Stop labels.
			button.LabelLocation             = new Point(0, 53);
			button.NormalTextColor           = Color.White;
			button.DownTextColor             = Color.Black;
			// Painting is handed to the skin panel's draw handler, so the button takes its look
			// from the panel's skin.
			button.Draw                     += skinPanel.TouchButton_Draw; 
            this.skinPanel.Controls.Add(button);
            
			return (button);
		}

        private void CreateDoorButton()
		{
			// Right-aligned at x = panel width - 82; CreateStopButton uses the same point.
			Point location = new Point(skinPanel.Width - buttonWidth, 0);
            cmdDoor = new UIControls.PlainButton(location, "DoorBtnNormal.png", "DoorBtnDown.png", "Door", new EventHandler(cmdDoor_Action));

            cmdDoor.DownTextColor = Color.Black;
            cmdDoor.SetFont(new Font("Tahoma", 12, FontStyle.Bold));
            cmdDoor.CenterLabelHoriz   = true;
            cmdDoor.CenterLabelVert    = false;
			cmdDoor.NormalTextColor    = Color.White;
			cmdDoor.DownTextColor      = Color.Black;
			cmdDoor.LabelLocation      = new Point(0, 53);
            this.skinPanel.Controls.Add(cmdDoor);
            cmdDoor.BringToFront();
        }

        private void CreateStopButton()
        {
            Point location = new Point(skinPanel.Width - buttonWidth, 0);
            cmdStop = new UIControls.PlainButton(location, "StopBtnNormal.png", "StopBtnDown.png", "Stop", new EventHandler(cmdStop_Action));

            cmdStop.DownTextColor = Color.Black;
            cmdStop.SetFont(new Font("Tahoma", 12, FontStyle.Bold));
            cmdStop.CenterLabelHoriz = true;
            cmdStop.CenterLabelVert = false;
            cmdStop.LabelLocation = new Point(0, 53);
            this.skinPanel.Controls.Add(cmdStop);
            cmdStop.BringToFront();
        }
        /// <summary>
        /// Exactly one of Stop and Door is visible after each call.
        /// </summary>
        public void ShowStopButton(bool showStop)
        {
            cmdStop.Visible = showStop;
            cmdDoor.Visible = !showStop;
        }

		private void cmdGuide_Action(object sender, System.EventArgs e)
		{
            UIManager ui = UIManager.Instance();
            ui.ShowGuide(true);
		}
 
		private void cmdDoor_Action(object sender, System.EventArgs e)
		{
			// Nothing happens when the instrument is not connected; otherwise the door toggles,
			// with closed giving CloseDoor(false) and open giving CloseDoor(true).
			if (Beltetro.Instrument.Instrument.CheckConnected())
			{
				if (Beltetro.Instrument.Instrument.Status.DoorClosed)
				{
					Beltetro.Instrument.Instrument.CloseDoor(false);
				}
				else
				{
					Beltetro.Instrument.Instrument.CloseDoor(true);
				}
			}
        }

        private void cmdStop_Action(object sender, EventArgs ea)
		{
            UIManager ui = UIManager.Instance();
			// During calibration a message is shown and no confirmation dialog appears.
			if (Beltetro.Instrument.Instrument.CurrentStatus.IsCalibrating)
			{
				Beltetro.Instrument.Instrument.MsgBox.MessageDialog("Instrument Busy", "Please wait. Application can not be stopped during calibration.", MessageBoxIcon.Hand);
				return;
			}
            UIControls.Dialog dialog = ui.Dialog;
			// The dialog is one shared instance from UIManager, so anything already on it is
			// force-closed before it is reconfigured for this question.
			if (dialog.Visible) 
            {
                dialog.ForceClose();
            }
            dialog.Modal = true;
            dialog.MessageIcon = MessageBoxIcon.Asterisk;
            dialog.MessageFont = new Font("Tahoma", 16, FontStyle.Regular);
            dialog.MessageLabel.BackColor = Color.FromArgb(224, 228, 226);
            dialog.MessageLabel.ForeColor = Color.Black;
            // The answer is handled in cmdConfirmStop_Action, which reads the result back from
            // this same shared dialog.
            dialog.Show("Abort", "Stop the operation in progress?", DialogButtons.OKCancel, new System.EventHandler(cmdConfirmStop_Action));
        }

        private void cmdConfirmStop_Action(object sender, System.EventArgs e)
		{
            UIManager ui = UIManager.Instance();
            UIControls.Dialog dialog = ui.Dialog;

			// Only OK acts: StopAction runs first, then InterruptAction(true). Cancel does
			// nothing.
			if (dialog.DialogResult == DialogResult.OK)
			{
				Beltetro.Instrument.Instrument.StopAction();
                Beltetro.Instrument.Instrument.InterruptAction(true);
			}
        }
	}
}
