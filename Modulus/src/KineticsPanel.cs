/*
 * Lets the user edit a protocol's kinetic read settings (initial delay, interval between readings
 * and number of readings) and shows the resulting well and plate read times. The constructor
 * attaches the panel to its parent, sizes it, then builds the labels and numpads. Update(protocol)
 * loads the values and chooses which of the two interval numpads is visible. Each edit handler
 * writes one value back to Instrument.CurrentProtocol, refreshes the totals through ReadTiming,
 * and passes the limit event to a UIManager message. The two interval numpads both write the same
 * KineticIntTime field, so they act as two views of one setting.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using UIControls;
using Beltetro.Instrument;
using Help = Beltetro.Instrument.Help;
using Beltetro;

namespace Modulus
{
	/// <summary>
	/// Panel holding the kinetic read settings.
	/// </summary>
    public class KineticsPanel : Control
	{
        /// <summary>
        /// All three numpads share this Y position and sit in one row, placed only by their X
        /// offsets below.
        /// </summary>
        const int settingsTop = 5;              // Position of numpads
        const int controlGap = 5;

        /// <summary>
        /// Left to right the row is readings at 5, delay at 213 and interval at 387, within the
        /// 520-pixel panel width.
        /// </summary>
        const int initDelayLeft = 213;          // position of initial delay numpad
        const int kIntervalLeft = 387;          // kinetic interval
        const int readingsLeft = 5;             // Position of # readings numpad
        const int panelWidth = 520;
        const int panelHight = 120;

        private Label wellReadingTime;        
        private Label totalReadingTime;
        private NumberSettingControl cmdInitialDelay;
        private NumberSettingControl cmdKineticInterval;
        private NumberSettingControl cmdReadings;
        private NumberSettingControl cmdLumiKineticInterval;


        /// <summary>
        /// Size must be set before CreateControls, which places and sizes the two time labels from
        /// Width and Height.
        /// </summary>
        public KineticsPanel(Control parent, int left, int top)
		{
            parent.Controls.Add(this);
            Top = top;
            Left = left;
            Size = new Size(KineticsPanel.panelWidth, KineticsPanel.panelHight);
            CreateControls();
            this.MouseDown += new MouseEventHandler(KineticsPanel_MouseDown);
            this.Paint += new PaintEventHandler(KineticsPanel_Paint);
		}


        /// <summary>
        /// Draws a two-pixel etched rule along the top edge, inset 20 pixels at each end: a black
        /// line at y=0 with a white line under it at y=1.
        /// </summary>
        void KineticsPanel_Paint(object sender, PaintEventArgs e)
        {
            e.Graphics.DrawLine(new Pen(Color.Black), 20, 0, Width - 20, 0);
            e.Graphics.DrawLine(new Pen(Color.White), 20, 1, Width - 20, 1);
        }

        
        /// <summary>
        /// Write-only; it forwards to all four numpads, including the hidden interval numpad, so
        /// the state stays correct whichever one Update makes visible.
        /// </summary>
        public bool InActive
        {
            set
            {
                cmdInitialDelay.InActive = value;
                cmdKineticInterval.InActive = value;
                cmdReadings.InActive = value;      
                cmdLumiKineticInterval.InActive = value;
            }
        }
       

        /// <summary>
        /// With the 120-pixel panel height, the well time label lands at y=55 and the plate time
        /// label at y=70, each as wide as the panel.
        /// </summary>
        private void CreateControls()
        {
            wellReadingTime = new Label();
            wellReadingTime.Size = new Size(this.Width, 15);
            wellReadingTime.Location = new Point(10, this.Height - 65);
            wellReadingTime.Font = new System.Drawing.Font("Tahoma", 10F,
                System.Drawing.FontStyle.Regular);
            wellReadingTime.Text = "";

            totalReadingTime = new Label();
            totalReadingTime.Size = new Size(this.Width, 15);
            totalReadingTime.Location = new Point(10, this.Height - 50);
            totalReadingTime.Font = new System.Drawing.Font("Tahoma", 10F,
                System.Drawing.FontStyle.Regular);
            totalReadingTime.Text = "";


            string label = "Delay";
            string units = "min";
            UIManager uiManager = UIManager.Instance();

            // Point is a value type, so the constructor receives a copy; moving pos.X later does
            // not shift numpads already created.
            Point pos = new Point(KineticsPanel.initDelayLeft, settingsTop);
            cmdInitialDelay = new NumberSettingControl(uiManager.NumPad, pos, label, units);
            cmdInitialDelay.EditedAction += new SettingControl.EditedEventHandler(cmdInitialDelay_Action);
            cmdInitialDelay.MinValue = 0.0f;
            cmdInitialDelay.MaxValue = 60.0f;
            cmdInitialDelay.StepValue = 1.0f;

            label = "Interval";
            units = "sec";
            pos.X = KineticsPanel.kIntervalLeft;
            cmdKineticInterval = new NumberSettingControl(uiManager.NumPad, pos, label, units);
            cmdKineticInterval.EditedAction += new SettingControl.EditedEventHandler(cmdKineticInterval_Action);
            // The standard interval is limited to whole seconds from 1 to 60.
            cmdKineticInterval.MinValue = 1;
            cmdKineticInterval.MaxValue = 60;
            cmdKineticInterval.StepValue = 1;
            
            // option for luminescence kinetic readings
            cmdLumiKineticInterval = new NumberSettingControl(uiManager.NumPad, pos, label, units);
            cmdLumiKineticInterval.EditedAction += new SettingControl.EditedEventHandler(cmdLumiKineticInterval_Action);
            cmdLumiKineticInterval.MinValue = 0.1f;
            cmdLumiKineticInterval.MaxValue = 60;
            cmdLumiKineticInterval.StepValue = 0.1f;

            label = "";
            units = "Readings";
            pos.X = KineticsPanel.readingsLeft;
            cmdReadings = new NumberSettingControl(uiManager.NumPad, pos, label, units);
            cmdReadings.EditedAction += new SettingControl.EditedEventHandler(cmdReadings_Action);
            // A kinetic run needs between 2 and 250 readings.
            cmdReadings.MinValue = 2;
            cmdReadings.MaxValue = 250;
            cmdReadings.StepValue = 1;

            // Add the buttons so they process input
            Controls.Add(wellReadingTime);
            Controls.Add(totalReadingTime);
            Controls.Add(cmdInitialDelay);
            Controls.Add(cmdKineticInterval);
            Controls.Add(cmdLumiKineticInterval);
            Controls.Add(cmdReadings); 
        }


        /// <summary>
        /// Both interval numpads get the same KineticIntTime, so the value stays in place when the
        /// operation type changes and the other numpad appears. Totals are recomputed from
        /// Instrument.CurrentProtocol, not from the argument.
        /// </summary>
        public void Update(Protocol protocol)
        {
            // hide/unhide lum panel
            if (protocol.GetCurrProtocolSerobj().Type == OperationType.Luminescence)
            {
                cmdKineticInterval.Visible = false;
                cmdLumiKineticInterval.Visible = true;
            }
            else
            {
                cmdKineticInterval.Visible = true;
                cmdLumiKineticInterval.Visible = false;
            }

            // Protocol values are widened to float for the numpads; the handlers cast delay and
            // readings back with (int), which drops any fraction.
            cmdInitialDelay.CurrentValue = (float)protocol.GetCurrProtocolSerobj().PreRunDelay;
            cmdKineticInterval.CurrentValue = (float)protocol.GetCurrProtocolSerobj().KineticIntTime;
            cmdLumiKineticInterval.CurrentValue = (float)protocol.GetCurrProtocolSerobj().KineticIntTime;
            cmdReadings.CurrentValue = (float)protocol.GetCurrProtocolSerobj().KineticCount;
            UpdateTotals();
        }
        
        /// <summary>
        /// Stores the delay as whole minutes, then lets UIManager react to the limit information
        /// carried in the event args.
        /// </summary>
        private void cmdInitialDelay_Action(object sender, SettingControl.LimitsEventArgs le)
        {
            UIManager uiManager = UIManager.Instance();
            Protocol protocol = Instrument.CurrentProtocol;
            protocol.GetCurrProtocolSerobj().PreRunDelay = (int)cmdInitialDelay.CurrentValue;
            uiManager.InitDelayLimitMessage(le);
        }

        /// <summary>
        /// Calc and display new time totals
        /// </summary>
        public void UpdateTotals()
        {
            // Reads the instrument's current protocol. The well time is truncated to whole units
            // before formatting. The leading space in " Well:" makes it the same six characters as
            // "Plate:", so the two values line up.
            Protocol protocol = Instrument.CurrentProtocol;

            ReadTiming rtime = new ReadTiming();
            int wellTime = (int)rtime.WellTime(protocol);
            int platetime = rtime.KinPlateTime(protocol);
            wellReadingTime.Text = " Well:" + rtime.TimeString(wellTime);
            totalReadingTime.Text = "Plate:" + rtime.TimeString(platetime);
        }


        /// <summary>
        /// KineticIntTime takes the float directly, so fractional values survive here. Totals are
        /// refreshed before the limit message is raised.
        /// </summary>
        private void cmdKineticInterval_Action(object sender, SettingControl.LimitsEventArgs le)
        {
            UIManager uiManager = UIManager.Instance();
            Protocol protocol = Instrument.CurrentProtocol;
            protocol.GetCurrProtocolSerobj().KineticIntTime = cmdKineticInterval.CurrentValue;
            UpdateTotals();
            uiManager.kineticIntLimitMessage(le);
        }

        /// <summary>
        /// Same write as the standard interval handler, but raises the luminescence-specific limit
        /// message.
        /// </summary>
        private void cmdLumiKineticInterval_Action(object sender, SettingControl.LimitsEventArgs le)
        {
            UIManager uiManager = UIManager.Instance();
            Protocol protocol = Instrument.CurrentProtocol;
            protocol.GetCurrProtocolSerobj().KineticIntTime = cmdLumiKineticInterval.CurrentValue;
            UpdateTotals();
            uiManager.LumikineticIntLimitMessage(le);
        }

        /// <summary>
        /// The reading count is truncated to an int before it is stored. The plate time is then
        /// recomputed, since it depends on the count.
        /// </summary>
        private void cmdReadings_Action(object sender, SettingControl.LimitsEventArgs le)
        {
            UIManager uiManager = UIManager.Instance();
            Protocol protocol = Instrument.CurrentProtocol;
            protocol.GetCurrProtocolSerobj().KineticCount = (int)cmdReadings.CurrentValue;
            UpdateTotals();
            uiManager.KineticReadingsLimitMessage(le);
        }
        /// <summary>
        /// A press on the panel background first tries to leave sleep mode; when EndSleepMode
        /// returns false, the miss sound plays.
        /// </summary>
        protected void KineticsPanel_MouseDown(object sender, MouseEventArgs e)
        {
            if (!Sleep.EndSleepMode())
            {
                Sounds miss = new Sounds();
                miss.Miss();
            }
        }
    }
}
