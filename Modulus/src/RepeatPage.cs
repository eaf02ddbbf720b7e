/*
 * A two-step wizard page for repeated plate reads. Step 0 edits the number of readings (2–99) and
 * step 1 edits the period in minutes (1–120). Both number controls sit at the same location, and
 * DisplaySettings makes only one of them visible for the current step. The protocol stores the
 * period in seconds, so the value is multiplied by 60 on save and divided by 60 on display. While
 * the period is being typed, and when the period step is shown, the parent RunWizard's title
 * message shows the plate read time, the total run time and any period warning. SaveSetting
 * commits the current step to the protocol, and on success it hides the number pad and clears that
 * message.
 */
using System;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using UIControls;
using Modulus;

namespace Modulus
{
    public class RepeatPage : WizardComplexPage
    {
        private const int settingMessTop = 280;
        private const int settingMessLeft = 60;
        private const int settingMessWidth = 360;
        private const int settingMessHeight = 60;
        private const int settingLeft = 190;
        private const int settingTop = 10;

        private TouchLabel settingMessage;
        private NumberSettingControl cmdReadings;
        private NumberSettingControl cmdPeriod;
        
        public RepeatPage(Control parent, string title): base(parent, title)
        {
            settingMessage = new TouchLabel();
            settingMessage.Size = new Size(settingMessWidth, settingMessHeight);
            settingMessage.Location = new System.Drawing.Point(settingMessLeft, settingMessTop);
            settingMessage.Font = Guide.SmallFont;
            settingMessage.Text = Guide.Resources.GetString("readingsMessage");
            Controls.Add(settingMessage);
            settingMessage.BringToFront();

            // Both controls use this same point; only visibility separates them.
            Point loc = new Point(settingLeft, settingTop);
            cmdReadings = new NumberSettingControl(Guide.GuideNumPad, loc, "", "Readings");
            cmdReadings.MinValue = 2;
            cmdReadings.MaxValue = 99;
            cmdReadings.StepValue = 1;
            cmdReadings.UseBackColor = true;
            cmdReadings.BackColor = Guide.WizBackColor;
            cmdReadings.ClosePadOnEdit = false;
            cmdReadings.InActive = true;
            cmdReadings.EditedAction += new SettingControl.EditedEventHandler(cmdReadings_Action);
            Controls.Add(cmdReadings);
            cmdReadings.BringToFront();

            cmdPeriod = new NumberSettingControl(Guide.GuideNumPad, loc, "Period", "minutes");
            cmdPeriod.MinValue = 1;
            cmdPeriod.MaxValue = 120;
            cmdPeriod.StepValue = 1;
            cmdPeriod.UseBackColor = true;
            cmdPeriod.BackColor = Guide.WizBackColor;
            cmdPeriod.ClosePadOnEdit = false;
            cmdPeriod.InActive = true;
            cmdPeriod.EditedAction += new SettingControl.EditedEventHandler(cmdPeriod_Action);
            cmdPeriod.KeyAction += new SettingControl.KeyEventHandler(cmdPeriod_KeyAction);
            Controls.Add(cmdPeriod);
            cmdPeriod.BringToFront();
        }

        private void cmdPeriod_KeyAction(object sender, SettingControl.KeyEventArgs ke)
        {
            // The typed minutes are converted to seconds before timing, so typing 5 passes 300.
            UpdateTotalTimes((int)RunWizard.Protocol.GetCurrProtocolSerobj().RunCount, (float)ke.EditValue * 60);
            UpdateUnits(ke.EditValue);
        }

        public void UpdateTotalTimes(int readings, float period)
        {
            ReadTiming RT = new ReadTiming();
            int pTime = RT.PlateTime(RunWizard.Protocol, false);
            String sPlate = "Plate read time: " + RT.TimeString(pTime);
            // The period is passed by ref, so Warning may change it before TotalSeconds uses it.
            bool warn = RT.Warning(ref period, pTime);
            // The reading count used here comes from cmdReadings' current value.
            int sTime = RT.TotalSeconds((int)cmdReadings.CurrentValue, period, pTime);
            String sTotal = "Total run time:" + RT.TimeString(sTime);
            String warnMess = "";
            if (warn)
            {
                warnMess =  Guide.Resources.GetString("periodWarning");
            }
            (Parent as RunWizard).TitleMessage = String.Format("{0}\n{1}\n\n{2}", sPlate, sTotal, warnMess);
        }

        void cmdReadings_Action(object sender, SettingControl.LimitsEventArgs le)
        {
            UIManager SM = UIManager.Instance();
            SM.ReadingsLimit2Message(le);
        }

        void cmdPeriod_Action(object sender, SettingControl.LimitsEventArgs le)
        {
            UIManager SM = UIManager.Instance();
            SM.PeriodLimitMessage(le);
        }
       
        protected override bool SaveSetting(int index)
        {
            bool ok = true;
            // Index 0 is the readings step; any other index is treated as the period step.
            if (index == 0)
            {
                ok = cmdReadings.EditComplete();
                RunWizard.Protocol.GetCurrProtocolSerobj().RunCount = (int)cmdReadings.CurrentValue;
            }
            else
            {
                ok = cmdPeriod.EditComplete();
                // Minutes are truncated to an integer, then stored as seconds: 5 becomes 300.
                RunWizard.Protocol.GetCurrProtocolSerobj().RunPeriod = 60 * (int)cmdPeriod.CurrentValue;
                UpdateUnits(cmdPeriod.CurrentValue);
                // When the edit is rejected, the totals are redrawn from the protocol values so
                // the title message stays visible.
                if (!ok) UpdateTotalTimes((int)RunWizard.Protocol.GetCurrProtocolSerobj().RunCount, RunWizard.Protocol.GetCurrProtocolSerobj().RunPeriod);
            }
            if (ok)
            {
                // Only a successful edit hides the pad and clears the timing message.
                Guide.GuideNumPad.Visible = false;
                (Parent as RunWizard).TitleMessage = "";
            }
            return (ok);
        }

        protected override void SubPageChanged()
        {
            // The controls are repopulated only while the page is active, but the result strings
            // are rebuilt on every step change.
            if (Active) DisplaySettings();
            SetResultStrings();
        }

        private void DisplaySettings()
        {
            if (SubPageIndex == 0)
            {
                cmdPeriod.Visible = false;
                cmdReadings.Visible = true;
                settingMessage.Text = Guide.Resources.GetString("readingsMessage");
                cmdReadings.CurrentValue = (int)RunWizard.Protocol.GetCurrProtocolSerobj().RunCount;
                cmdReadings.Editing = true;
                cmdReadings.Invalidate();
            }
            else
            {
                // Shows the timing summary as soon as the period step opens, before anything is
                // typed.
                UpdateTotalTimes((int)RunWizard.Protocol.GetCurrProtocolSerobj().RunCount, RunWizard.Protocol.GetCurrProtocolSerobj().RunPeriod);
                cmdReadings.Visible = false;
                cmdPeriod.Visible = true;
                settingMessage.Text = Guide.Resources.GetString("periodMessage");
                // Converts the stored seconds back to minutes, for example 300 becomes 5.
                cmdPeriod.CurrentValue = RunWizard.Protocol.GetCurrProtocolSerobj().RunPeriod / 60;
                cmdPeriod.Editing = true;
                UpdateUnits(cmdPeriod.CurrentValue);
            }
        }

        private void UpdateUnits(float value)
        {
            // Exactly 1 gets the singular label; every other value gets "minutes".
            if (value == 1)
            {
                cmdPeriod.PostLabel = "minute ";
            }
            else
            {
                cmdPeriod.PostLabel = "minutes";
            }
            cmdPeriod.Invalidate();
        }

        protected override void SetSubTitles()
        {
            subTitles = new string[1];
            subTitles[0] = Guide.Resources.GetString("plate");
            // There is a single subtitle, but two sub-pages, so both steps appear under the one
            // plate heading.
            subPageCount = 2;  
        }

        public override string GetMainSubTitle()
        {
            return Guide.Resources.GetString("plate");
        }

        protected override void SetSubValues()
        {
            // One row holding two entries, readings then period, which SetResultStrings later adds
            // values to.
            subValues = new string[1][];
            subValues[0] = new string[2];
            subValues[0][0] = Guide.Resources.GetString("readings");
            subValues[0][1] = Guide.Resources.GetString("period");
        }

        private void SetResultStrings()
        {
            SetSubValues();
            // Once past step 0, the readings label shows the saved count, for example "readings
            // 10".
            if (SubPageIndex >= 1)
            {
                subValues[0][0] = subValues[0][0] + " " + (RunWizard.Protocol.GetCurrProtocolSerobj().RunCount).ToString();
            }
            // The period value is added only after leaving the page. It is shown in seconds with
            // an "s" suffix, so 5 minutes reads "period 300 s".
            if ((SubPageIndex >= 1) && (!Active))
            {
                subValues[0][1] = subValues[0][1] + " " + (RunWizard.Protocol.GetCurrProtocolSerobj().RunPeriod).ToString();
                subValues[0][1] = subValues[0][1] + " s";
            }
        }

        public override string[] GetSubTitles(bool preActive)
        {
            // The preActive flag does not change the result; the same subtitle array is always
            // returned.
            return subTitles;
        }
    }
}
