/*
 * A run-wizard page with two sub pages for a kinetic read: sub page 0 edits the number of readings
 * and sub page 1 the interval in seconds. Both values are stored on the current protocol object of
 * RunWizard.Protocol. The two number controls share one spot, and DisplaySettings shows one at a
 * time, while SaveSetting commits the sub page it is given. While the interval is shown or edited,
 * UpdateTotalTimes puts estimated well and plate read times into the parent RunWizard's title.
 */
using System;
using System.Drawing;

using UIControls;
using Beltetro.Instrument;

namespace Modulus
{
	public class KineticPage : WizardComplexPage
	{
        /// <summary>
        /// Layout: the message label sits at (60, 280) and is 360 by 60; both number controls share
        /// the point (190, 10).
        /// </summary>
        private const int settingMessTop = 280;
        private const int settingMessLeft = 60;
        private const int settingMessWidth = 360;
        private const int settingMessHeight = 60;
        private const int settingLeft = 190;
        private const int settingTop = 10;
		
		private TouchLabel             settingMessage;
        private NumberSettingControl   cmdReadings;
        private NumberSettingControl   cmdInterval;

        public KineticPage(System.Windows.Forms.Control parent, string title)
            : base(parent, title)
        {
			// Setup raw text display
            settingMessage = new TouchLabel();
            settingMessage.Size = new Size(settingMessWidth, settingMessHeight);
            settingMessage.Location = new Point(settingMessLeft, settingMessTop);
            settingMessage.Font = Guide.SmallFont;
            settingMessage.Text = Guide.Resources.GetString("readingsMessage");
            Controls.Add(settingMessage);
            settingMessage.BringToFront();

			Point location = new Point(settingLeft, settingTop);

            cmdReadings = new NumberSettingControl(Guide.GuideNumPad, location, "", "Readings");
            cmdReadings.MinValue = 2;
            cmdReadings.MaxValue = 250;
            cmdReadings.StepValue = 1;
            cmdReadings.UseBackColor = true;
            cmdReadings.BackColor = Guide.WizBackColor;
            // The shared numpad stays open after an edit; SaveSetting hides it once an edit
            // completes.
            cmdReadings.ClosePadOnEdit = false;
            cmdReadings.InActive = true;
            cmdReadings.EditedAction += new UIControls.SettingControl.EditedEventHandler(this.cmdReadings_Action);
            Controls.Add(cmdReadings);
            cmdReadings.BringToFront();

			cmdInterval = new NumberSettingControl(Guide.GuideNumPad, location, "Interval", "Secs");
			// These limits hold until UpdateKineticInterval resets them for fluorescence or
			// luminescence protocols.
			cmdInterval.MinValue = 0.1F;
			cmdInterval.MaxValue = 60;
			cmdInterval.StepValue = 0.1F;
            cmdInterval.UseBackColor = true;
            cmdInterval.BackColor = Guide.WizBackColor;
            cmdInterval.ClosePadOnEdit = false;
            cmdInterval.InActive = true;
            cmdInterval.EditedAction += new UIControls.SettingControl.EditedEventHandler(this.cmdInterval_Action);
            cmdInterval.KeyAction += new UIControls.SettingControl.KeyEventHandler(cmdInterval_KeyAction);
            Controls.Add(cmdInterval);
            cmdInterval.BringToFront();
        }

        /// <summary>
        /// Refreshes the title totals while the interval is typed, using the typed value and the
        /// stored readings count, before anything is saved.
        /// </summary>
        void cmdInterval_KeyAction(object sender, UIControls.SettingControl.KeyEventArgs ke)
        {
            UpdateTotalTimes(RunWizard.Protocol.GetCurrProtocolSerobj().KineticCount, ke.EditValue);
        }

		/// <summary>
		/// Both totals are cut to whole seconds. For example, 5 readings at 0.5 s give a well time
		/// of 2 s; if WellMapTotal(0) returns 96, the plate time is 240 s, which TimeString shows
		/// as " 4m". Because the title is set through Parent, the page must be hosted in a
		/// RunWizard.
		/// </summary>
		public void UpdateTotalTimes(int readings, float interval)
		{
			ReadTiming readTime = new ReadTiming();
			int wellTotal = (int)(interval * readings);
			int plateTotal = (int)(RunWizard.Protocol.WellMapTotal(0) * interval * readings);

            string wellMessage = " Well read time: " + readTime.TimeString(wellTotal);
            string plateMessage = "Plate read time: " + readTime.TimeString(plateTotal);

        	((RunWizard)Parent).TitleMessage = String.Format("{0}\n{1}", wellMessage, plateMessage);
		}

        /// <summary>
        /// Limit events from either control are forwarded to a message method of the UIManager
        /// singleton.
        /// </summary>
        private void cmdReadings_Action(object sender, UIControls.SettingControl.LimitsEventArgs le)
        {
            UIManager uiManager = UIManager.Instance();
            uiManager.KineticReadingsLimitMessage(le);
        }

        private void cmdInterval_Action(object sender, UIControls.SettingControl.LimitsEventArgs le)
        {
            UIManager uiManager = UIManager.Instance();
		    uiManager.kineticIntLimitMessage(le);
        }

		/// <summary>
		/// Index 0 commits the readings and any other index commits the interval. The control's
		/// value is written to the protocol whether or not EditComplete reports done. While the
		/// interval is not done, the title totals are refreshed; once done, the numpad is hidden
		/// and the title cleared.
		/// </summary>
		protected override bool SaveSetting(int index)
		{
			bool done = true;

			if(index == 0)
			{
				done = cmdReadings.EditComplete();
                RunWizard.Protocol.GetCurrProtocolSerobj().KineticCount = (int)cmdReadings.CurrentValue;
			}
			else
			{
				done = cmdInterval.EditComplete();
                RunWizard.Protocol.GetCurrProtocolSerobj().KineticIntTime = cmdInterval.CurrentValue;
			
				if(!done)
				{
                    UpdateTotalTimes(RunWizard.Protocol.GetCurrProtocolSerobj().KineticCount,
                        RunWizard.Protocol.GetCurrProtocolSerobj().KineticIntTime);
				}
			}

			if (done)
            {
				Guide.GuideNumPad.Visible = false;
				((RunWizard)Parent).TitleMessage = "";
			}
			return done;
		}

        /// <summary>
        /// Controls are refreshed only while the page is active, but the summary strings are
        /// rebuilt on every sub page change.
        /// </summary>
        protected override void SubPageChanged()
        {
            if (Active) DisplaySettings();
            SetResultStrings();
        }

		private void DisplaySettings() 
		{
			if(SubPageIndex == 0)
			{
				cmdInterval.Visible = false;
				cmdReadings.Visible = true;

				settingMessage.Text = Guide.Resources.GetString("kinReadingsMessage");
                cmdReadings.CurrentValue = RunWizard.Protocol.GetCurrProtocolSerobj().KineticCount;
                cmdReadings.Editing = true;
                cmdReadings.Invalidate();
			}
			else
			{
                UpdateTotalTimes(RunWizard.Protocol.GetCurrProtocolSerobj().KineticCount,
                    RunWizard.Protocol.GetCurrProtocolSerobj().KineticIntTime);
				// The interval limits are set for the protocol type before the stored interval is
				// loaded into the control.
				UpdateKineticInterval();

				cmdReadings.Visible = false;
                cmdInterval.Visible = true;

				settingMessage.Text = Guide.Resources.GetString("kinIntervalMessage");
				cmdInterval.CurrentValue = RunWizard.Protocol.GetCurrProtocolSerobj().KineticIntTime;
                cmdInterval.Editing = true;
                cmdInterval.Invalidate();
			}	
		}

        public void UpdateKineticInterval()
        {
            // Protocol types other than fluorescence and luminescence keep whatever limits the
            // control last had.
            if (RunWizard.Protocol.GetCurrProtocolSerobj().Type == OperationType.Fluorescence)
            {
                cmdInterval.MinValue = 1F;
                cmdInterval.MaxValue = 60;
                cmdInterval.StepValue = 1;
            }
            else if (RunWizard.Protocol.GetCurrProtocolSerobj().Type == OperationType.Luminescence)
            {
                cmdInterval.MinValue = 0.1F;
                cmdInterval.MaxValue = 60;
                cmdInterval.StepValue = 0.1F;
            }
        }

        /// <summary>
        /// There is one subtitle but two sub pages: readings and interval both appear as values
        /// under the single well subtitle.
        /// </summary>
        protected override void SetSubTitles()
        {
            subTitles = new string[1];
            subTitles[0] = Guide.Resources.GetString("well");
            subPageCount = 2;
        }

        public override string GetMainSubTitle()
        {
            return Guide.Resources.GetString("well");
        } 

        protected override void SetSubValues()
        {
					subValues = new string[1][];
          subValues[0] = new string[2];

          subValues[0][0] = Guide.Resources.GetString("readings");
          subValues[0][1] = Guide.Resources.GetString("interval");
        }

        /// <summary>
        /// Set the settings values for the wizard page/setting
        /// NOTE: this needs to be called each time new values are set
        /// </summary>
        private void SetResultStrings()
        {
            // SetSubValues allocates fresh strings from resources, so the appends below never pile
            // up across calls.
            SetSubValues();

            // The readings count appears once past sub page 0. The interval value appears only
            // when the page is also inactive, so 10 readings at 1.5 s give lines ending "10" and
            // "1.5 s".
            if (SubPageIndex >= 1)
            {
                subValues[0][0] += " " + RunWizard.Protocol.GetCurrProtocolSerobj().KineticCount.ToString();
            }

            if (SubPageIndex >= 1 && !Active)
            {
                subValues[0][1] += " " + RunWizard.Protocol.GetCurrProtocolSerobj().KineticIntTime.ToString();
                subValues[0][1] += " s";
            }
        }
        
        /// <summary>
        /// preActive is ignored; the array built by SetSubTitles is returned.
        /// </summary>
        public override string[] GetSubTitles(bool preActive)
        {
          return subTitles;
        }
    }
}
