/*
 * A 520 by 220 panel holding one multi-line text setting of up to five lines for a protocol's
 * prompt text, typed on a KeyPad attached to the panel's grandparent. Completed edits go into the
 * current instrument protocol, while Update loads the text from the protocol passed in.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Beltetro.LLC.Client;

using UIControls;
using Beltetro.Instrument;

namespace Modulus
{
	public class UserPromptPanel : System.Windows.Forms.Control
	{
        const int MAX_LINES = 5;

		const int panelWidth = 520;
		const int panelHeight = 220;
				
		const int textBtnLeft   = 10;
		const int textBtnTop    = 10;

		KeyPad  keyPad;
        KeySettingControl cmdUserPromptSetting;

		/// <summary>
		/// The panel joins parent before CreateControls runs because the keypad is parented to
		/// Parent.Parent, so parent must already have a parent of its own.
		/// </summary>
		public UserPromptPanel(Control parent, int left, int top)
		{
			parent.Controls.Add(this);
			Top = top;
			Left = left;
			Size = new Size(panelWidth, panelHeight);
			CreateControls();
            this.MouseDown += new MouseEventHandler(UserPromptPanel_MouseDown);
		}

        private void CreateControls()
        {
            keyPad = new KeyPad();
            keyPad.SetParent(Parent.Parent);
            CreateInputTextBox(); 
        }
        
        public bool InActive
        {
            set
            {
                cmdUserPromptSetting.InActive = value;
            }
        }

        private void CreateInputTextBox()
        {
            cmdUserPromptSetting = new KeySettingControl(keyPad,new Point(textBtnLeft, textBtnTop), "", "", "DialogSettingMultiLineNormal.png", "DialogSettingMultiLineDown.png", true);
            cmdUserPromptSetting.Text = "Enter Message";
            cmdUserPromptSetting.ClosePadOnEdit = true;
            cmdUserPromptSetting.Notify = false;
            cmdUserPromptSetting.MultiLine = true;
            cmdUserPromptSetting.MaxLines = MAX_LINES;
            Controls.Add(cmdUserPromptSetting);
            cmdUserPromptSetting.EditedAction += new SettingControl.EditedEventHandler(cmdUserPromptSetting_Action);
            cmdUserPromptSetting.BringToFront();
        }

        /// <summary>
        /// Writes to Instrument.CurrentProtocol rather than to the protocol last given to Update.
        /// </summary>
        private void cmdUserPromptSetting_Action(object sender, System.EventArgs e)
        {
            Instrument.CurrentProtocol.GetCurrProtocolSerobj().PromptText = cmdUserPromptSetting.Text;
        }

        public void Update(Protocol protocol)
        {
          cmdUserPromptSetting.Text = protocol.GetCurrProtocolSerobj().PromptText;
        }

        /// <summary>
        /// A press on the panel plays the miss sound when Sleep.EndSleepMode() returns false.
        /// </summary>
        protected void UserPromptPanel_MouseDown(object sender, MouseEventArgs e)
        {         
          if (!Sleep.EndSleepMode())
          {
              Sounds playSound = new Sounds();
              playSound.Miss();
          }
        }
      }
}
