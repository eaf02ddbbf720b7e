/*
 * Edits injector and reading settings for a run protocol through one NumberSettingControl that is
 * relabelled and given new limits for each sub-page. When injectors are enabled, sub-pages come in
 * groups of subItemCount per enabled injector: volume, delay, dispense speed, then integration
 * time when Integration is true. Dividing a sub-page index by subItemCount picks the injector, and
 * the remainder picks the setting. SetSubTitles fixes subPageCount, DisplaySettingLabels loads a
 * setting into the control, SaveSetting writes it back to the current protocol, and
 * cmdSetting_Action reports out-of-range edits. With no injectors, subPageCount is 0 and the page
 * edits only integration time.
 */
using System;
using System.Text;
using System.Windows.Forms;
using UIControls;
using Beltetro.Instrument;

namespace Modulus
{
    public partial class ReadingPage : WizardComplexPage
    {
        /// <summary>
        /// Layout in pixels: the setting control's top-left corner, followed by the message label's
        /// position and size.
        /// </summary>
        private const int settingLeft = 190;
        private const int settingTop = 10;
        private const int settingMessTop = 280;
        private const int settingMessLeft = 60;
        private const int settingMessWidth = 360;
        private const int settingMessHeight = 60;
        private NumberSettingControl cmdSetting;
        private TouchLabel settingMessage;
        /// <summary>
        /// Sub-item positions within one injector's group of pages, in the order of the case
        /// labels 2 (dispense speed) and 3 (integration time) used in the switches below.
        /// </summary>
        private enum settingType
        {
            volume,
            delay,
            speed,
            integration
        }
        /// <summary>
        /// Decides whether integration time is a sub-item of each injector group. The setter keeps
        /// subItemCount in step with this flag.
        /// </summary>
        bool integration = true;
        public bool Integration
        {
            get
            {
                return integration;
            }
            set
            {
                integration = value;
                if (integration)
                {
                    // Counts all four enum names: volume, delay, speed and integration.
                    subItemCount = Enum.GetNames(typeof(ReadingPage.settingType)).Length;
                }
                else
                {
                    // Dropping the last name (integration) gives 3 sub-items per injector. The
                    // remainder then never equals 3, so the integration-time cases are not reached
                    // from an injector group.
                    subItemCount = Enum.GetNames(typeof(ReadingPage.settingType)).Length - 1;
                }
            }
        }
        /// <summary>
        /// Defaults to 4 to match Integration's initial value of true. Every index split in this
        /// class divides by this value or takes the remainder by it.
        /// </summary>
        int subItemCount = Enum.GetNames(typeof(ReadingPage.settingType)).Length;
        public ReadingPage(Control parent, string title)
            : base(parent, title)
        {
        }
        protected override void CreateControls()
        {
            settingMessage = new TouchLabel();
            settingMessage.Size = new System.Drawing.Size(settingMessWidth, settingMessHeight);
            settingMessage.Location = new System.Drawing.Point(settingMessLeft, settingMessTop);
            settingMessage.Font = Guide.SmallFont;
            // DisplaySettingLabels overwrites this text with a resource message for each sub-page.
            settingMessage.Text = "ipso facto";

            System.Drawing.Point loc = new System.Drawing.Point(settingLeft, settingTop);
            cmdSetting = new NumberSettingControl(Guide.GuideNumPad, loc, "pre", "post");
            // These initial limits are the volume range, 25 to 200 in steps of 5.
            // DisplaySettingLabels sets new limits for each setting it shows.
            cmdSetting.MinValue = 25f;
            cmdSetting.MaxValue = 200f;
            cmdSetting.StepValue = 5f;
            cmdSetting.UseBackColor = true;
            cmdSetting.BackColor = Guide.WizBackColor;
            // ClosePadOnEdit is off, so the control does not close the number pad itself.
            // SaveSetting hides the pad once an edit completes.
            cmdSetting.ClosePadOnEdit = false;
            cmdSetting.InActive = true;
            // Edits are reported to cmdSetting_Action, which shows a dialog only when the control
            // flags the entry as out of limits.
            cmdSetting.EditedAction += new SettingControl.EditedEventHandler(cmdSetting_Action);
            Controls.Add(settingMessage);
            Controls.Add(cmdSetting);
            settingMessage.BringToFront();
            cmdSetting.BringToFront();
        }
        /// <summary>
        /// Writes the control's value for sub-page index into the protocol and returns whether the
        /// edit completed. The value is saved even when EditComplete returns false; only hiding the
        /// number pad depends on it.
        /// </summary>
        protected override bool SaveSetting(int index)
        {
            bool rv = true;
            if ((rv = cmdSetting.EditComplete()) == true)
                Guide.GuideNumPad.Visible = false;
            // With subPageCount 0 there are no injector groups, so the value is saved as
            // integration time for the injector given by index / subItemCount.
            if (subPageCount == 0)
                SaveReading((InjectorID)(index / subItemCount));
            else
            {
                // Example with both injectors and subItemCount 4: index 6 gives injector 6 / 4 = 1
                // and setting 6 % 4 = 2, which is the dispense speed of the second injector.
                InjectorID injectorID = (InjectorID)(index / subItemCount);
                // When the left injector is off, the group belongs to the right injector, so the
                // index-derived injector is overridden.
                if (RunWizard.Protocol.GetCurrProtocolSerobj().GetInject(InjectorID.Left) == false)
                    injectorID = InjectorID.Right;
                //Sub item order: volume, delay, dispense speed, integration time.
                switch (index % subItemCount)
                {
                    case ((int)ReadingPage.settingType.volume):
                        // Volume and dispense speed are truncated to int by the cast, while delay
                        // keeps its fraction, e.g. 2.5 s.
                        RunWizard.Protocol.GetCurrProtocolSerobj().SetVolume(injectorID,(int)cmdSetting.CurrentValue);
                        break;
                    case ((int)ReadingPage.settingType.delay):
                        RunWizard.Protocol.GetCurrProtocolSerobj().SetDelay(injectorID,(float)cmdSetting.CurrentValue);
                        break;
                    case 2: //dispense speed
                        RunWizard.Protocol.GetCurrProtocolSerobj().SetDispSpeed(injectorID,(int)cmdSetting.CurrentValue);
                        break;
                    // Reached only while Integration is true, because otherwise subItemCount is 3
                    // and no remainder equals 3.
                    case 3: //integration time
                        SaveReading(injectorID);
                        break;
                    default:
                        break;
                }
            }
            return rv;
        }
        /// <summary>
        /// User just changed a number selected, need to check max/min limits.
        /// </summary>
        private void cmdSetting_Action(object sender, SettingControl.LimitsEventArgs le)
        {
            // In-range edits show nothing. The dialog reports the entered EditValue and the
            // ReplaceValue the control substituted for it.
            if (le.OutOfLimits)
            {
                Dialog dialog = new Dialog("DialogLarge.png");
                dialog.SetParent(Parent.Parent);
                dialog.BringToFront();
                dialog.Modal = true;
                dialog.MessageIcon = MessageBoxIcon.Exclamation;
                
                // DisplaySettingLabels and DisplayReadingLabel set ButtonIndex to the settingType
                // being shown, so it selects the matching error text. Speed has no case here and
                // gets the generic message.
                switch ((settingType)((TouchButton)(SettingControl)sender).ButtonIndex)
                {   
                    case (settingType.volume):
                         dialog.Show("Injector Volume Error"
                                                ,String.Format("Changed {0} to {1}\r\n\r\nRange 25 µl - 200 µl in steps of 5 µl",le.EditValue,le.ReplaceValue)
                                                ,DialogButtons.OK
                                                ,null);
                        break;
                    case (settingType.delay):
                        // 0.5.ToString() and 0.1.ToString() format with the current culture, so
                        // the decimal separator in the message follows the system settings.
                        dialog.Show("Injector Delay Error"
                                                ,String.Format("Changed {0} to {1}\r\n\r\nRange " + 0.5.ToString() + "s-1000s in steps of " + 0.1.ToString() + "s",le.EditValue,le.ReplaceValue)
                                                ,DialogButtons.OK
                                                ,null);
                        break;
                    case (settingType.integration):
                        dialog.Show("Integration Time Error"
                                                ,String.Format("Changed {0} to {1}\r\n\r\nRange " + 0.1.ToString() + "s - 10s in steps of " + 0.1.ToString() + "s",le.EditValue,le.ReplaceValue)
                                                ,DialogButtons.OK
                                                ,null);
                        break;
                    default:
                        dialog.Show("Entry Error"
                                                , String.Format("Changed {0} to {1}\r\n\r\n", le.EditValue, le.ReplaceValue)
                                                , DialogButtons.OK
                                                , null);

                        break;

                }
            }
        }
        /// <summary>
        /// Saves the current setting as the injector's integration time in the run protocol.
        /// </summary>
        private void SaveReading(InjectorID injectorID)
        {
            // Used for the integration-only page and for remainder 3 within an injector group.
            RunWizard.Protocol.GetCurrProtocolSerobj().SetIntegrationTime(injectorID,cmdSetting.CurrentValue);
        }
        protected override void SubPageChanged()
        {
            // Labels and limits are reloaded only while the page is active, but result strings are
            // rebuilt either way.
            if (Active)
                DisplaySettingLabels();
            SetResultStrings();
        }

        private void DisplaySettingLabels()
        {
            // subPageCount 0 means no injectors are enabled, so only integration time is offered.
            cmdSetting.Visible = true;
            if (subPageCount == 0)
            {
                //No injector selected, integration only
                DisplayReadingLabel();
                return;
            }
            // Uses the same remainder rule as SaveSetting, so each case loads the setting that
            // SaveSetting later stores for that index.
            switch (SubPageIndex % subItemCount)
            {
                case (int)ReadingPage.settingType.volume:
                    settingMessage.Text = Guide.Resources.GetString("readingVolumeMessage");
                    cmdSetting.PreLabel = Guide.Resources.GetString("volume");
                    cmdSetting.PostLabel = Guide.Resources.GetString("microliter");

                    // Tags the control with its settingType so cmdSetting_Action can choose the
                    // matching error message.
                    cmdSetting.ButtonIndex = (int)ReadingPage.settingType.volume;
                    cmdSetting.MinValue = 25f;
                    cmdSetting.MaxValue = 200f;
                    cmdSetting.StepValue = 5f;
                    cmdSetting.Editing = true;
                    // The current value is loaded from the injector the sub-page belongs to.
                    cmdSetting.CurrentValue = (float)RunWizard.Protocol.GetCurrProtocolSerobj().GetVolume(DisplayedInjector());
                    break;
                
                case (int)ReadingPage.settingType.delay:
                    settingMessage.Text = Guide.Resources.GetString("readingDelayMessage");
                    cmdSetting.PreLabel = Guide.Resources.GetString("delay");
                    cmdSetting.PostLabel = Guide.Resources.GetString("seconds");

                    cmdSetting.ButtonIndex = (int)ReadingPage.settingType.delay;
                    // The delay range is 0.5 s to 1000 s in 0.1 s steps, matching the text in
                    // cmdSetting_Action.
                    cmdSetting.MinValue = 0.5f;
                    cmdSetting.MaxValue = 1000f;
                    cmdSetting.StepValue = 0.1f;
                    cmdSetting.Editing = true;
                    cmdSetting.CurrentValue = RunWizard.Protocol.GetCurrProtocolSerobj().GetDelay(DisplayedInjector());
                    break;
                case 2: //dispense speed
                    settingMessage.Text = Guide.Resources.GetString("readingSpeedMessage");
                    cmdSetting.PreLabel = Guide.Resources.GetString("speed");
                    cmdSetting.PostLabel = Guide.Resources.GetString("microL/sec");
                    cmdSetting.ButtonIndex = (int)ReadingPage.settingType.speed;
                    // The speed range is 15 to 500 in steps of 1. cmdSetting_Action has no
                    // speed-specific message for it.
                    cmdSetting.MinValue = 15f;
                    cmdSetting.MaxValue = 500f;
                    cmdSetting.StepValue = 1f;
                    cmdSetting.Editing = true;
                    cmdSetting.CurrentValue = (float)RunWizard.Protocol.GetCurrProtocolSerobj().GetDispSpeed(DisplayedInjector());
                    break;
                case 3: //integration time
                    DisplayReadingLabel();
                    break;
                default:
                    break;
            }
            // Requests a repaint so the new labels and value are drawn.
            cmdSetting.Invalidate();
        }
        /// <summary>
        /// Set label as "Read" settings.
        /// </summary>
        private void DisplayReadingLabel()
        {
            settingMessage.Text = Guide.Resources.GetString("readingTimeMessage");
            cmdSetting.PreLabel = Guide.Resources.GetString("integration");
            cmdSetting.PostLabel = Guide.Resources.GetString("seconds");

            cmdSetting.ButtonIndex = (int)ReadingPage.settingType.integration;
            // The integration range is 0.1 s to 10 s in 0.1 s steps, matching the integration
            // error text.
            cmdSetting.MinValue = 0.1f;
            cmdSetting.MaxValue = 10f;
            cmdSetting.StepValue = 0.1f;
            cmdSetting.Editing = true;
            cmdSetting.CurrentValue = RunWizard.Protocol.GetCurrProtocolSerobj().GetIntegrationTime(DisplayedInjector());
        }
        /// <summary>
        /// Maps SubPageIndex to the injector whose values are shown, using the same rule as
        /// SaveSetting. It takes the quotient by subItemCount and switches to Right when injectors
        /// are in use and the left one is off. Example: SubPageIndex 5 with subItemCount 4 and both
        /// injectors gives injector 1.
        /// </summary>
        private InjectorID DisplayedInjector()
        {
            InjectorID injectorID = (InjectorID)(SubPageIndex / subItemCount);
            if (subPageCount != 0 && RunWizard.Protocol.GetCurrProtocolSerobj().GetInject(InjectorID.Left) == false)
                injectorID = InjectorID.Right;
            return injectorID;
        }
        /// <summary>
        /// Builds the sub-page layout from the protocol's injector flags. With no injectors, Result
        /// is set to the integration label plus the control's current value in seconds,
        /// subPageCount becomes 0 and subTitles is left unchanged. With both injectors there are
        /// two titles and subItemCount x 2 sub-pages, e.g. 8. With one injector there is a single
        /// title naming whichever injector is on, and subItemCount sub-pages.
        /// </summary>
        protected override void SetSubTitles()
        {
            bool inject1 = RunWizard.Protocol.GetCurrProtocolSerobj().GetInject(InjectorID.Left);
            bool inject2 = RunWizard.Protocol.GetCurrProtocolSerobj().GetInject(InjectorID.Right);
            if (!inject1 && !inject2)
            {
                Result = Guide.Resources.GetString("integration");
                Result = Result + " " + cmdSetting.CurrentValue.ToString()+ " s";
                subPageCount = 0;
                return;
            }
            if (inject1 && inject2)
            {
                subTitles = new string[2]; //for 2 injectors
                subTitles[(int)InjectorID.Left] = Guide.Resources.GetString("injector1");
                subTitles[(int)InjectorID.Right] = Guide.Resources.GetString("injector2");
                subPageCount = subItemCount * 2;
            }
            else
            {
                subTitles = new string[1]; //only 1 injector.
                subTitles[0] = inject1 ? Guide.Resources.GetString("injector1") : Guide.Resources.GetString("injector2"); //either inject1 or inject2 is on
                subPageCount = subItemCount;
            }
        }

        /// <summary>
        /// Returns the displayed subtitles.
        /// </summary>
        public override string GetMainSubTitle()
        {
            // With both injectors, sub-page indices from subItemCount upward belong to the second
            // injector. With only the right injector, its name is used throughout. With none, the
            // result is an empty string.
            bool inject1 = RunWizard.Protocol.GetCurrProtocolSerobj().GetInject(InjectorID.Left);
            bool inject2 = RunWizard.Protocol.GetCurrProtocolSerobj().GetInject(InjectorID.Right);
            string injectorName = Guide.Resources.GetString("injector1");
            if (inject1 && inject2)
            {
                //both injectors present in protocol, set title for each
                if (SubPageIndex >= subItemCount)
                    injectorName = Guide.Resources.GetString("injector2");
            }
            else if (inject2)
                injectorName = Guide.Resources.GetString("injector2");

            if (!inject1 && !inject2)
                injectorName = "";

            return injectorName;
        }
        private bool NoInjectors()
        {
            bool inject1 = RunWizard.Protocol.GetCurrProtocolSerobj().GetInject(InjectorID.Left);
            bool inject2 = RunWizard.Protocol.GetCurrProtocolSerobj().GetInject(InjectorID.Right);

            return (!inject1 && !inject2);
        }
        /// <summary>
        /// Builds a two-row table of setting names, one row per injector, even when only one
        /// injector is on. With Integration false, the integration slot is skipped because each row
        /// holds only subItemCount entries.
        /// </summary>
        protected override void SetSubValues()
        {
            if (NoInjectors()) //both are off
            {
                subValues = null;
                return;
            }
            subValues = new string[2][];
            subValues[(int)InjectorID.Left] = new string[subItemCount];
            subValues[(int)InjectorID.Right] = new string[subItemCount];

            for (int i = 0; i < 2; i++)
            {
                subValues[i][(int)ReadingPage.settingType.volume] = Guide.Resources.GetString("volume");
                subValues[i][(int)ReadingPage.settingType.delay] = Guide.Resources.GetString("delay");
                subValues[i][(int)ReadingPage.settingType.speed] = Guide.Resources.GetString("speed");
                if (integration)
                    subValues[i][(int)ReadingPage.settingType.integration] = Guide.Resources.GetString("integration");
            }
        }
        /// <summary>
        /// With no injectors, Result is refreshed from the current integration value. Otherwise
        /// SetInjectorResults runs for the left group once SubPageIndex is above 0. It runs for the
        /// right group, with the index shifted down by subItemCount, once SubPageIndex exceeds
        /// subItemCount. For example, index 6 with subItemCount 4 gives calls with 6 and 2.
        /// </summary>
        private void SetResultStrings()
        {
            if (NoInjectors()) //both are off
            {
                Result = Guide.Resources.GetString("integration");
                Result = Result + " " + cmdSetting.CurrentValue.ToString() + " s";
            }
            SetSubValues();
            if (subValues != null)
            {
                if (SubPageIndex > 0)
                {
                    SetInjectorResults(SubPageIndex, InjectorID.Left);
                }
                if (SubPageIndex > (subItemCount))
                {
                    SetInjectorResults(SubPageIndex - (subItemCount), InjectorID.Right);
                }
            }
        }

        /// <summary>
        /// Without injectors the base page's titles are returned, since SetSubTitles returns before
        /// building subTitles in that case.
        /// </summary>
        public override string[] GetSubTitles(bool preActive)
        {
            if (NoInjectors()) //both are off
                return base.GetSubTitles(preActive);
            return subTitles;
        }
        
    }
}
