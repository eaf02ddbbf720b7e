using System;
using System.Drawing;
using System.Windows.Forms;
using UIControls;
using Beltetro.Instrument;

namespace Modulus
{
    /// <summary>
    /// A UI user control/panel for viewing and editing the incubation time and temperature.
    /// </summary>    
    public class IncubationPanel : Control
    {
        #region Constants
        private const int settingsLeft = 200;
        private const int incubateTimeTop = 35;
        private const int isHeatedBtnTop = 90;
        private const int incubateTempTop = 145;

        private const int panelWidth = 520;
        private const int panelHeight = 220;

        private const int controlGap = 5;
        #endregion

        #region Private member variables
        private NumberSettingControl cmdIncubateTime;
        private NumberSettingControl cmdIncubateTemp;
        /// <summary>
        /// Button for enabling or disabling the temperature controleld incubator.
        /// </summary>
        private TouchButton cmdIsHeated;
        #endregion        

        /// <summary>
        /// The constructor.
        /// </summary>
        /// <param name="parent">This user control's parent window.</param>
        /// <param name="left">The left offset from the parent.</param>
        /// <param name="top">The top offset from the parent.</param>
        public IncubationPanel(Control parent, int left, int top)
        {
            // The panel is added to its parent before its position and size are set, and the child
            // controls are created after that.
            parent.Controls.Add(this);
            Top = top;
            Left = left;
            Size = new Size(panelWidth, panelHeight);

            CreateControls();
            this.MouseDown += new MouseEventHandler(IncubatePanel_MouseDown);
        }

        #region Public members
        /// <summary>
        /// Write-only; it sets the same inactive state on all three child controls together.
        /// </summary>
        public bool InActive
        {
            set
            {
                cmdIncubateTime.InActive = value;
                cmdIncubateTemp.InActive = value;
                cmdIsHeated.InActive = value;
            }
        }
        #endregion

        #region Private Members
        /// <summary>
        /// Creates the incubation time, temperature and enable buttons.
        /// </summary>
        private void CreateControls()
        {
            // create a NumberSetting Button
            string preLabel = "Time";
            string suffixUnits = "min.";
            UIManager mainForm = UIManager.Instance();
            cmdIncubateTime = new NumberSettingControl(mainForm.NumPad,
                new Point(settingsLeft, incubateTimeTop), preLabel, suffixUnits);
            cmdIncubateTime.EditedAction += new SettingControl.EditedEventHandler(cmdIncubateTime_Action);
            cmdIncubateTime.MinValue = 0.1f;
            cmdIncubateTime.MaxValue = 120;
            cmdIncubateTime.StepValue = 0.1f;
            cmdIncubateTime.CurrentValue = 30;
            Controls.Add(cmdIncubateTime);
            cmdIncubateTime.BringToFront();

            // create a NumberSetting Button
            preLabel = "Temperature(°C)";
            suffixUnits = "";
            cmdIncubateTemp = new NumberSettingControl(mainForm.NumPad,
                new Point(settingsLeft, incubateTempTop), preLabel, suffixUnits);
            cmdIncubateTemp.EditedAction += new SettingControl.EditedEventHandler(cmdIncubateTemp_Action);
            cmdIncubateTemp.MinValue = 5;
            cmdIncubateTemp.MaxValue = 45;
            cmdIncubateTemp.StepValue = 0.1f;
            cmdIncubateTemp.CurrentValue = 25.5f;
            Controls.Add(cmdIncubateTemp);
            cmdIncubateTemp.BringToFront();

            // ON or OFF button for heated incubation temp
            cmdIsHeated = new PlainButton(new Point(settingsLeft, isHeatedBtnTop),
               "HeatNormal.png", "HeatDown.png", "",
               new EventHandler(cmdIsHeated_Action));
            // Momentary is false, so the button latches; its State carries the on/off setting that
            // is saved to the protocol.
            cmdIsHeated.Momentary = false;
            cmdIsHeated.Notify = true;
            cmdIsHeated.PreLabel = "Temperature Control";
            cmdIsHeated.UseBackColor = true;
            Controls.Add(cmdIsHeated);
            cmdIsHeated.BringToFront();
        }
        #endregion
        

        #region Public Methods
        /// <summary>
        /// Update the displayed values in this control.
        /// </summary>
        /// <param name="protocol">The current protocol.</param>
        public void Update(Protocol protocol)
        {
            // Showing the panel and loading values both happen here, so after a protocol change
            // this must be called rather than UpdateDisplay alone.
            Visible = true;
            // IncubateTime is held in seconds and shown in minutes; the F suffix makes this a
            // float division, so 90 s shows as 1.5 min, not 1.
            cmdIncubateTime.CurrentValue = protocol.GetCurrProtocolSerobj().IncubateTime / 60F;
            cmdIncubateTemp.CurrentValue = (float)protocol.GetCurrProtocolSerobj().IncubateTemp;
            cmdIsHeated.State = protocol.GetCurrProtocolSerobj().IsHeatedIncubation;
            // The temperature setting is only editable while heated incubation is switched on, so
            // its enabled state always follows the heater button.
            cmdIncubateTemp.Enabled = cmdIsHeated.State;
        	
            UpdateDisplay();
        }

        public void UpdateDisplay()
        {
            // these controls are always available
            cmdIncubateTime.Visible = true;

            // these controls are visible if the heater is available
            if (Beltetro.Instrument.Instrument.Status.HeaterAvailable)
            {
                cmdIncubateTemp.Visible = true;
                cmdIsHeated.Visible = true;
            }
            else
            {
                cmdIncubateTemp.Visible = false;
                cmdIsHeated.Visible = false;
            }
        }

        /// <summary>
        /// Updates the protocol with the incubation time.
        /// </summary>
        private void cmdIncubateTime_Action(object sender, SettingControl.LimitsEventArgs le)
        {
            UIManager mainForm = UIManager.Instance();
            Protocol currentProtocol = Instrument.CurrentProtocol;
            // The protocol stores the time in whole seconds while the control shows minutes, so
            // 1.5 min is saved as 90. Convert.ToInt16 rounds to the nearest value (banker's
            // rounding on a tie), so the 120 min maximum gives 7200, well inside the Int16 range.
            currentProtocol.GetCurrProtocolSerobj().IncubateTime = (int)Convert.ToInt16(cmdIncubateTime.CurrentValue * 60);
            mainForm.TimeLimitMessage(le);
        }
       

        /// <summary>
        /// Updates the protocol with the heated incubation setting.
        /// </summary>
        private void cmdIsHeated_Action(object sender, EventArgs e)
        {
            UIManager mainForm = UIManager.Instance();
            Protocol currentProtocol = Instrument.CurrentProtocol;
            currentProtocol.GetCurrProtocolSerobj().IsHeatedIncubation = ((TouchButton)sender).State;
            cmdIncubateTemp.Enabled = ((TouchButton)sender).State;
        }

        /// <summary>
        /// Updates the protocol with the incubation temperature.
        /// </summary>
        private void cmdIncubateTemp_Action(object sender, SettingControl.LimitsEventArgs le)
        {
            Protocol currentProtocol = Instrument.CurrentProtocol;
            // The edited value is saved to the protocol before any warning, so the user only sees
            // what was changed; the message does not undo it.
            currentProtocol.GetCurrProtocolSerobj().IncubateTemp = cmdIncubateTemp.CurrentValue;

            if (le.OutOfLimits)
            {
                Instrument.MsgBox.MessageDialog(
                    "Temperature Error",
                    String.Format("Changed {0} to {1} \r\n\r\nRange 5-45 °C, in steps of " + 0.1.ToString() + " °C",
                                  le.EditValue,
                                  le.ReplaceValue),
                    MessageBoxIcon.Exclamation);
            }
        }

        /// <summary>
        /// Since this control is within the panel above, occasionally,
        /// the mouse down event will pass through from the control to the parent.
        /// This function is to capture it and make the sound.
        /// </summary>			

        protected void IncubatePanel_MouseDown(Object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // purely to catch the mouse click
            if (Sleep.EndSleepMode() == false)
            {
                Sounds g = new Sounds();
                g.Miss();
            }
        }
        #endregion
    }
}
