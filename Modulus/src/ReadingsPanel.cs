/*
 * A WinForms control that lets the user set how many times a plate is read and the period between
 * readings, writes both values into the current protocol and shows the estimated time for one
 * plate and for the whole run. The constructor adds the panel to its parent, sizes it and builds
 * the child controls. Update loads RunPeriod and RunCount from a protocol into the two number
 * settings. Edits to either setting fire handlers that store the new value back into the current
 * protocol and pass the limit event on to UIManager. The readings handler may first ask the user
 * to disable injectors or scanning, then has the parent ReadTabPanel redisplay the protocol.
 */
namespace Modulus
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    using Beltetro.Instrument;
    using UIControls;

    /// <summary>
    /// Class defines a panel containing numer of readings controls
    /// for Modulus Reader.
    /// </summary>
    public class ReadingsPanel : System.Windows.Forms.Control
    {
        /// <summary>
        /// Pixel offsets for the two number settings, which share one row at settingsTop: Readings
        /// at readingsLeft and Period at periodLeft.
        /// </summary>
        private const int settingsTop = 5;
        private const int readingsLeft = 10;
        private const int periodLeft = 382;
        private const int controlGap = 5;

        /// <summary>
        /// The warning icon sits just left of the warning label placed at
        /// periodWarningLeft/periodWarningTop.
        /// </summary>
        private const int warnIconLeft = 322;
        private const int warnIconTop = 47;

        /// <summary>
        /// Panel size; CreateControls reads Width and Height to size the labels and to place the
        /// timing labels.
        /// </summary>
        private const int panelWidth = 520;
        private const int panelHeight = 80;
        private const int periodWarningLeft = 342;
        private const int periodWarningTop = 48;

        private Label periodWarning;
        private PictureBox warningIcon;

        private Label plateReadingTime;
        private Label totalReadingTime;

        private NumberSettingControl cmdPeriod;
        private NumberSettingControl cmdReadings;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="parent">Control to place the panel into.</param>
        /// <param name="left">Left position in the parent window.</param>
        /// <param name="top">Top position in the parent window.</param>
        public ReadingsPanel(Control parent, int left, int top)
        {
            parent.Controls.Add(this);

            this.Top = top;
            this.Left = left;
            // Size must be set before CreateControls, because the child label widths and the
            // Height-35 and Height-20 label positions are computed from it.
            this.Size = new Size(panelWidth, panelHeight);

            this.CreateControls();

            // A click on the panel background goes through the sleep-mode check in
            // ReadingsPanel_MouseDown.
            MouseDown += new MouseEventHandler(ReadingsPanel_MouseDown);
        }

        /// <summary>
        /// Property to set all elements of this panel to In Active state ie
        /// have a wash appearance.
        /// </summary>
        public bool InActive
        {
            // Setter only; it changes the two setting controls, and the labels and warning icon
            // keep their look.
            set
            {
                cmdPeriod.InActive = value;
                cmdReadings.InActive = value;
            }
        }

        private void CreateControls()
        {
            this.periodWarning = new Label();
            this.periodWarning.Size = new Size(this.Width, 20);
            this.periodWarning.Location = new Point(periodWarningLeft, periodWarningTop);
            this.periodWarning.Font = new Font("Tahoma",10,FontStyle.Regular);
            this.periodWarning.Text = "Interval may be longer";

            this.warningIcon = new PictureBox();	
            // The icon is sized to its own bitmap rather than to a fixed box.
            this.warningIcon.Image = new Bitmap(Resource.ResourceImage("SmallWarningLtGrey.png"));
            this.warningIcon.Size = this.warningIcon.Image.Size;
            this.warningIcon.Location = new Point(warnIconLeft, warnIconTop);
 
            this.plateReadingTime = new Label();
            this.plateReadingTime.Size = new Size(this.Width, 15);
            // With a height of 80, the plate time label sits at y=45 and the total time label at
            // y=60, each 15 pixels high, so they stack without overlap.
            this.plateReadingTime.Location = new Point(readingsLeft, this.Height - 35);
            this.plateReadingTime.Font = new Font("Tahoma",10,FontStyle.Regular);
            // Both timing texts stay empty until UpdateTotals fills them in.
            this.plateReadingTime.Text = "";

            this.totalReadingTime = new Label();
            this.totalReadingTime.Size = new Size(this.Width, 15);
            this.totalReadingTime.Location = new Point(readingsLeft, this.Height - 20);
            this.totalReadingTime.Font = new Font("Tahoma",10,FontStyle.Regular);
            this.totalReadingTime.Text = "";
        
            string postfix = "";
            string label = "Readings";
            UIManager uiManager = UIManager.Instance();

            Point point = new Point(readingsLeft, settingsTop);
            this.cmdReadings = new NumberSettingControl(uiManager.NumPad,
                point, postfix, label);
            this.cmdReadings.EditedAction += new SettingControl.EditedEventHandler(this.cmdReadings_Action);
            // Readings is limited to whole numbers from 1 to 99.
            this.cmdReadings.MinValue = (float)1.0;
            this.cmdReadings.MaxValue = (float)99.0;
            this.cmdReadings.StepValue = (float)1.0;

            label = "Period";
            postfix = "min";
            point.X = periodLeft;
            this.cmdPeriod = new NumberSettingControl(uiManager.NumPad,
                point, label, postfix);
            this.cmdPeriod.EditedAction += new SettingControl.EditedEventHandler(this.cmdPeriod_Action);
            // The period is edited in minutes, from 1 to 120, but the protocol stores RunPeriod in
            // seconds.
            this.cmdPeriod.MinValue = (float)1.0;
            this.cmdPeriod.MaxValue = (float)120.0;
            this.cmdPeriod.StepValue = (float)1.0;

            this.Controls.Add(this.periodWarning);
            this.Controls.Add(warningIcon);
            this.Controls.Add(this.plateReadingTime);
            this.Controls.Add(this.totalReadingTime);
            this.Controls.Add(this.cmdPeriod);
            this.Controls.Add(this.cmdReadings);

        }

        /// <summary>
        /// Update this panel
        /// </summary>
        /// <param name="protocol">Protocol object to find the parameters </param>
        /// <returns>None</returns>

        public void Update(Protocol protocol)
        {
            // Converts RunPeriod from seconds to the minutes shown in the control, e.g. 300
            // becomes 5.
            this.cmdPeriod.CurrentValue = protocol.GetCurrProtocolSerobj().RunPeriod / 60;
            this.cmdReadings.CurrentValue = protocol.GetCurrProtocolSerobj().RunCount;
            UpdateDisplay();
        }

        /// <summary>
        /// The warning label and icon are always shown or hidden together.
        /// </summary>
        private void ShowWarning(bool state)
        {
            
            this.periodWarning.Visible = state;
            this.warningIcon.Visible = state;
        }
        /// <summary>
        /// With exactly one reading, the period has no meaning, so the period setting, the timing
        /// labels and the warning are hidden and the label becomes singular. Otherwise the totals
        /// are recomputed.
        /// </summary>
        private void UpdateDisplay()
        {
            bool visible = true;
            if (this.cmdReadings.CurrentValue == 1.0)
            {
                visible = false;
                this.cmdReadings.PostLabel = "Reading";
                ShowWarning(false);
            }
            else
            {
                this.cmdReadings.PostLabel = "Readings";
                UpdateTotals();
            }

            this.cmdPeriod.Visible = visible;
 
            this.plateReadingTime.Visible = visible;
            this.totalReadingTime.Visible = visible;

            // Repaints both settings so the new PostLabel and visibility show at once.
            this.cmdReadings.Invalidate();
            this.cmdPeriod.Invalidate();
        }

        /// <summary>
        /// Works on Instrument.CurrentProtocol, not on a protocol passed in, so it shows the timing
        /// of whatever protocol is current.
        /// </summary>
        public void UpdateTotals()
        {
            ReadTiming readTiming = new ReadTiming();
            Protocol protocol = Instrument.CurrentProtocol;
            // Seconds needed to read one plate. The same value is later reused as input to the
            // total.
            int totalSeconds = readTiming.PlateTime(protocol,false);

            this.plateReadingTime.Text = "Plate:" + readTiming.TimeString(totalSeconds);

            // The minutes in the control are converted to seconds, e.g. 5 becomes 300.
            float period = this.cmdPeriod.CurrentValue * 60.0f;
            // Warning receives the period by ref, so it may change the period used for the total.
            // Its result decides whether the warning is shown.
            bool warn = readTiming.Warning(ref period,totalSeconds);

            // The total combines the reading count, the period that may have been adjusted and the
            // time for one plate.
            totalSeconds = readTiming.TotalSeconds((int)this.cmdReadings.CurrentValue,
                period, totalSeconds);

            this.totalReadingTime.Text = "Total:" + readTiming.TimeString(totalSeconds);

            // The warning is shown only when there is more than one reading.
            if (this.cmdReadings.CurrentValue > 1.0)
            {
                ShowWarning(warn);
            }
            else
            {
                ShowWarning(false);
            }

        }

        /// <summary>
        /// Stores the period in seconds, e.g. 15 minutes becomes 900. The int cast drops any
        /// fraction before the multiplication. It then refreshes the totals and reports any limit
        /// that was hit.
        /// </summary>
        private void cmdPeriod_Action(object sender, SettingControl.LimitsEventArgs le)
        {
            UIManager uiManager = UIManager.Instance();
            Protocol protocol = Instrument.CurrentProtocol;
            protocol.GetCurrProtocolSerobj().RunPeriod = 60 * (int)this.cmdPeriod.CurrentValue;
            UpdateTotals();
            uiManager.PeriodLimitMessage(le);
            
        }

        /// <summary>
        /// More than one reading cannot be combined with injectors (for Luminescence or
        /// Fluorescence) or with scanning. For each conflict an OK/Cancel prompt appears: OK turns
        /// off the conflicting option, and Cancel sets the readings back to 1.
        /// </summary>
        private void cmdReadings_Action(object sender, SettingControl.LimitsEventArgs le)
        {

            UIManager uiManager = UIManager.Instance();
            Protocol protocol = Instrument.CurrentProtocol;
            
            //
            // Check if second reading and injector checked
            // 
            
            if ((int)this.cmdReadings.CurrentValue > 1)
            {
                //
                // Ask if user wants to disable the injectors
                //

                                
                    if ((protocol.GetCurrProtocolSerobj().Type == OperationType.Luminescence ||
                        protocol.GetCurrProtocolSerobj().Type == OperationType.Fluorescence  )
                        && (protocol.GetCurrProtocolSerobj().GetInject(InjectorID.Left) ||
                        protocol.GetCurrProtocolSerobj().GetInject(InjectorID.Right)))
                    {
                        // The prompt only appears when one or both injectors are enabled.
                        Dialog dialog = new Dialog("Dialog.png");
                        DialogFrm dialogForm = new DialogFrm(dialog);
                        dialogForm.MessageIcon = MessageBoxIcon.Warning;
                        dialogForm.Show("Multiple Readings", "Injectors will be disabled",-1, DialogButtons.OKCancel, null);
                        if (dialogForm.DialogResult == DialogResult.OK)
                        {
                            protocol.GetCurrProtocolSerobj().SetInject(InjectorID.Left, false);
                            protocol.GetCurrProtocolSerobj().SetInject(InjectorID.Right, false);
                        }
                        else
                        {
                            // Setting the readings back to 1 also makes the scanning check below
                            // skip its prompt.
                            this.cmdReadings.CurrentValue = 1;
                        }
                    }   
                
            }

            //
            // Check if 2nd readings and scanning checked
           //

            if ((int)this.cmdReadings.CurrentValue > 1 && protocol.GetCurrProtocolSerobj().MultiReadsPerWell )
            {
                // This check uses the value left after the injector prompt.
                Dialog dialog = new Dialog("Dialog.png");
                DialogFrm dialogForm = new DialogFrm(dialog);
                dialogForm.MessageIcon = MessageBoxIcon.Warning;
                dialogForm.Show("Multiple Readings", "Scanning will be disabled",-1, DialogButtons.OKCancel, null);
                if (dialogForm.DialogResult == DialogResult.OK)
                {
                    protocol.GetCurrProtocolSerobj().MultiReadsPerWell = false;
                }
                else
                {
                    this.cmdReadings.CurrentValue = 1;
                }
            }

            
            // RunCount is stored after the prompts, so it includes any reset to 1.
            protocol.GetCurrProtocolSerobj().RunCount = (int)this.cmdReadings.CurrentValue;
            ((ReadTabPanel)this.Parent).DisplayProtocol(protocol);
            // The limit message is passed the event arguments from the edit, even if a prompt
            // reset the value.
            uiManager.ReadingsLimitMessage(le);
        }

        /// <summary>
        /// A click first tries to end sleep mode. When EndSleepMode returns false, the miss sound
        /// plays instead.
        /// </summary>
        protected void ReadingsPanel_MouseDown(object sender, MouseEventArgs e)
        {
            if (!UIControls.Sleep.EndSleepMode())
            {
                Sounds sounds = new Sounds();
                sounds.Miss();
            }
        }



    }
}
