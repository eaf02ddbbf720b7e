/*
 * Runs the injector prime, flush and purge steps of the setup wizard as one page split into
 * subpages chosen by SetupWizard.Actions and FlushType. CreateControls builds the door, pump and
 * cycles controls, and ConfigureSubPage shows the ones the current subpage needs. A pump button
 * starts Instrument.StartPumpSequence, and stroke callbacks update the shared progress dialog.
 * Instrument status events show that dialog while the pump runs; on RunComplete they close it,
 * record the step as done and advance the wizard. The completion flags set there drive the
 * "completed" texts, whether Next is visible and the result strings, and they stay set until Reset
 * clears them.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using UIControls;
using Keys = Beltetro.Instrument.Help.Keys;
using Beltetro;
using Beltetro.Instrument;

namespace Modulus.InjectorSetup
{
	public partial class PumpPage : WizardComplexPage
	{
		/// <summary>
		/// Pixel layout for the cycles control, its message label and the select-text label.
		/// </summary>
		const int settingLeft = 190;
		const int settingTop = 10;
		const int settingMessTop = 280;
		const int settingMessLeft = 60;
		const int settingMessWidth = 360;
		const int settingMessHeight = 60;
		const int selectTextLeft = 20;
		const int selectTextTop = 200;
		const int selectTextWidth = 420;
		const int selectTextHeight = 60;

		/// <summary>
		/// The long button sits further left (133 against 180) so its wider image stays centred;
		/// only the purge subpage shows it, and both buttons call cmdPump_Action.
		/// </summary>
		private Point actionBtnLoc = new Point(180,150);
		private Point longActionBtnLoc = new Point(133,150);
		// buttons and labels
		private PlainButton cmdPump;
		private PlainButton cmdLongPump;
		private PlainButton cmdDoor;
		private TouchLabel selectText;
		private UIControls.NumberSettingControl cmdCycles;
		System.Windows.Forms.Label cyclesSettingMessage;

		/// <summary>
		/// Completion flags are kept across subpage changes and cleared only by Reset;
		/// ConfigureSubPage reads them to decide PressText and whether Next is shown.
		/// </summary>
		private bool primeCompleted = false;
		private bool purgeCompleted = false;
		/// <summary>
		/// Standard flush subpages 1 to 4 (water, ethanol, water, air) map to entries 0 to 3, so
		/// ActionCompleted indexes it with SubPageIndex-1.
		/// </summary>
		private bool[] stdFlushCompleted = new bool[4];
		/// <summary>
		/// Counts each finished custom flush run, so repeating the run on the same subpage adds one
		/// each time.
		/// </summary>
		private int customFlushesCompleted = 0;

		//state change variables
		private RunState pumpState;
		/// <summary>
		/// The cast throws InvalidCastException if the parent is not a WizardBase.
		/// </summary>
		WizardBase mainWizard;
		/// <summary>
		/// Holds the last state handled, so repeated status events with an unchanged pump state are
		/// ignored.
		/// </summary>
		private RunState lastPumpState;

		/// <summary>
		/// Only selectText is built here; the other controls are built in CreateControls.
		/// </summary>
		public PumpPage(Control parent, string title) : base(parent,title)
		{
			// Get the Wizard Base class so we can manually advance the page
			// because the button state is dependent upon the installed tips
			mainWizard = (WizardBase)parent;

			// Instrument Status handled locally
			UIManager.Instance().InstrumentStatus +=new EventHandler(PumpPage_InstrumentStatus);

			// Create the minimal labels and buttons we need

			// Select text
			selectText = new TouchLabel();
			selectText.Location = new Point(selectTextLeft,selectTextTop);
			selectText.Size = new Size(selectTextWidth, selectTextHeight);
			selectText.Font = Guide.MediumFont;
			selectText.TextAlign = ContentAlignment.TopCenter;
			Controls.Add(selectText);
			selectText.BringToFront();

		}

		/// <summary>
		/// Called for every instrument status event and acts only when the pump state differs from
		/// the last one seen, so two Running events show the dialog once.
		/// </summary>
		private void PumpPage_InstrumentStatus(object sender, EventArgs e)
		{
			pumpState = Beltetro.Instrument.Instrument.Status.PumpState;	

			if(pumpState == lastPumpState)
				return;
			lastPumpState = pumpState;

			if(pumpState == RunState.Running)
			{
				DisplayPumpDialog();
			}
			else if(pumpState == RunState.RunComplete)
			{

				// The Ready report is made before the finished run is handled; lastPumpState still
				// holds RunComplete until a later event reports another state.
				Beltetro.Instrument.Instrument.PumpStatus(RunState.Ready);

				// A run is recorded as completed only if the progress dialog is still open; if it
				// has already closed, no flag is set and the page does not advance.
				if(SetupWizard.progressDialog.Visible)
				{
					SetupWizard.progressDialog.progressBar.Value = SetupWizard.progressDialog.progressBar.Minimum;
					SetupWizard.progressDialog.ForceClose();
					ActionCompleted();
				}
				// The error is read after the completion handling and cleared before it is shown;
				// "No Plate Detected" gets a plain tray message, and any other error gets the full
				// error dialog with its exception.
				Exception error = Beltetro.Instrument.Instrument.Status.PumpError;
				if(error != null)
				{
					Beltetro.Instrument.Instrument.ClearPumpError();
					if(error.Message == "No Plate Detected")
					{
						DialogFrm dlg = new DialogFrm();
						dlg.MessageIcon = MessageBoxIcon.Error;
						dlg.Show("Instrument Problem", "No tray in instrument");
					}
					else
					{
						ErrorDialog dlgErr = new ErrorDialog();
						dlgErr.Location = new System.Drawing.Point(158,145);
						dlgErr.SetParent(this.Parent);
						dlgErr.Show("Injector Error", error.Message, error);
					}
				}
			}
		}
		/// <summary>
		/// Example: a standard flush finishing on subpage 2 (ethanol) sets stdFlushCompleted[1],
		/// then the subpage is rebuilt so its completed text shows before the wizard moves on.
		/// </summary>
		private void ActionCompleted()
		{
			switch(SetupWizard.Actions)
			{
					// Display the next page which is Done...
				case ActionOptions.prime:
					primeCompleted = true;
					break;
				case ActionOptions.flush:
					if(SetupWizard.FlushType == FlushOptions.standard)
						stdFlushCompleted[SubPageIndex-1] = true;
					else
						customFlushesCompleted++;
					break;
				case ActionOptions.purge:
					purgeCompleted = true;
					break;
			}
			ConfigureSubPage();
			mainWizard.NextPage();  // This will exit the Pump screen
		}

		/// <summary>
		/// Picks the help topic from the current action; any other action falls back to the
		/// injector help.
		/// </summary>
		public override Keys HelpKey
		{
			get
			{
				switch(SetupWizard.Actions)
				{
					case ActionOptions.prime:
						return Keys.PumpPrime;
					case ActionOptions.flush:
						return Keys.PumpFlush;
					case ActionOptions.purge:
						return Keys.PumpPurge;
					default:
						return Keys.PressInjectors;
				}

			}
		}


		/// <summary>
		/// Builds the controls once; their visibility is set afterwards by ConfigureSubPage for
		/// each subpage.
		/// </summary>
		protected override void CreateControls()
		{
			// Flush cycles
			cyclesSettingMessage = new Label();
			cyclesSettingMessage.Size = new Size(settingMessWidth, settingMessHeight);
			cyclesSettingMessage.Location = new Point(settingMessLeft,settingMessTop);
			cyclesSettingMessage.Font = Guide.SmallFont;
			cyclesSettingMessage.Text = SetupWizard.GetResString("cyclesSettingMessage");

			Point location = new System.Drawing.Point(settingLeft, settingTop);
			string preLabel = SetupWizard.GetResString("cyclesPreLabel");
			// The control shares SetupWizard.SetupNumPad; with ClosePadOnEdit false the pad stays
			// open until SaveSetting hides it after a successful edit. Values are limited to 1 to
			// 9 in steps of 1.
			cmdCycles = new NumberSettingControl(SetupWizard.SetupNumPad, location, preLabel ,"");
			cmdCycles.MinValue = 1;
			cmdCycles.MaxValue = 9;
			cmdCycles.StepValue = 1;
			cmdCycles.UseBackColor = true;
			cmdCycles.BackColor = Guide.WizBackColor;
			cmdCycles.ClosePadOnEdit = false;
			cmdCycles.InActive = true; // set to active by page rather that base
			cmdCycles.EditedAction +=new UIControls.SettingControl.EditedEventHandler(cmdCycles_Action);

			Controls.Add(cyclesSettingMessage);
			Controls.Add(cmdCycles);
			cmdCycles.BringToFront();
			cyclesSettingMessage.BringToFront();

			// Buttons
			CreatePumpButton();
			CreateLongPumpButton();

			// Create the door button to start the page
			cmdDoor = SetupWizard.CreateDoorButton();
			Controls.Add(cmdDoor);
			cmdDoor.BringToFront();
		}

		private void CreatePumpButton()
		{
			// The "temp" caption is replaced by DisplayPumpButton before the button is shown.
			cmdPump = new PlainButton(actionBtnLoc, "BodyBtnNormal.png", "BodyBtnDown.png", "temp", new EventHandler(cmdPump_Action));
			Controls.Add(cmdPump);
			cmdPump.BringToFront();
		}

		private void CreateLongPumpButton()
		{
			cmdLongPump = new PlainButton(longActionBtnLoc, "BodyBtnLongNormal.png", "BodyBtnLongDown.png", "temp", new EventHandler(cmdPump_Action));
			Controls.Add(cmdLongPump);
			cmdLongPump.BringToFront();
		}

		/// <summary>
		/// Builds resource keys by joining an action prefix and an injector suffix, e.g. flush on
		/// injector 2 gives "flushingInjector2" with the title "injectorFlush"; an unknown action
		/// or injector falls back to the priming and Injector1 keys. The Visible check stops an
		/// open dialog from being reset, and the Cancel button goes to cmdPumpCancel_Action.
		/// </summary>
		private void DisplayPumpDialog()
		{
			if(!SetupWizard.progressDialog.Visible)
			{

				SetupWizard.progressDialog.DialogIcon = "pumpIcon.png";
				SetupWizard.progressDialog.Modal = true;
				string resPrefix;
				string titleRes;
				switch(SetupWizard.Actions)
				{
					case ActionOptions.prime:
						resPrefix = "priming";
						titleRes = "injectorPrime";
						break;
					case ActionOptions.flush:
						resPrefix = "flushing";
						titleRes = "injectorFlush";
						break;
					case ActionOptions.purge:
						resPrefix = "purging";
						titleRes = "injectorPurge";
						break;
					default:
						resPrefix = "priming";
						titleRes = "injectorPrime";
						break;
				}

				string msgString;
				switch(SetupWizard.Injectors)
				{
					case InjectorOptions.injector1:
						msgString = SetupWizard.GetResString(resPrefix+"Injector1");
						break;
					case InjectorOptions.injector2:
						msgString = SetupWizard.GetResString(resPrefix+"Injector2");
						break;
					case InjectorOptions.bothInjectors:
						msgString = SetupWizard.GetResString(resPrefix+"BothInjectors");
						break;
					default:
						msgString = SetupWizard.GetResString(resPrefix+"Injector1");
						break;
				}
				SetupWizard.progressDialog.progressBar.Value = SetupWizard.progressDialog.progressBar.Minimum;
				SetupWizard.progressDialog.Show(SetupWizard.GetResString(titleRes), msgString, DialogButtons.Cancel, new EventHandler(cmdPumpCancel_Action));
			}
		}
		private void cmdPump_Action(Object sender, EventArgs e)
		{
			StartPumpAction();
		}
		private void StartPumpAction()
		{
			// Standard steps pass 0 cycles; a custom flush with FlushCycles 3 passes 3.
			int numFlushes = 0;
			// a custom flush uses the chosen number of cycles
			if(SetupWizard.FlushType == FlushOptions.custom)
				numFlushes = SetupWizard.FlushCycles;

			Beltetro.Instrument.Instrument.StartPumpSequence(SetupWizard.Injectors, SetupWizard.Actions, numFlushes, new PumpCallback(PumpProgress));
	 	}
		/// <summary>
		/// Invoke runs UpdateProgressBar on the thread that owns this control, so the stroke
		/// callback can be raised from another thread.
		/// </summary>
		private void PumpProgress(int currentStroke, int totalStrokes)
		{
			this.Invoke(new PumpCallback(UpdateProgressBar),new object[]{currentStroke, totalStrokes});
		}
		private void UpdateProgressBar(int currentStroke, int totalStrokes)
		{
			// Maximum is set before Value so Value stays in range; stroke 3 of 10 sets Maximum 10,
			// then Value 3. Setting Value above the old Maximum first would throw
			// ArgumentOutOfRangeException.
			SetupWizard.progressDialog.progressBar.Maximum = totalStrokes;
			SetupWizard.progressDialog.progressBar.Value = currentStroke;
		}
		/// <summary>
		/// Stops the pump only when it is not Ready and the dialog was closed with Cancel; any
		/// other close does nothing.
		/// </summary>
		private void cmdPumpCancel_Action(Object sender, EventArgs e)
		{
			if(pumpState == RunState.Ready)
				return;
			DialogResult result = SetupWizard.progressDialog.DialogResult;
			if(result != DialogResult.Cancel)
				return;
			Beltetro.Instrument.Instrument.StopPumpSequence();
		}
		
		/// <summary>
		/// Only the active page is rebuilt, but the result strings are refreshed on every subpage
		/// change.
		/// </summary>
		protected override void SubPageChanged()
		{
			if(Active)
				ConfigureSubPage();
			SetResultStrings();
		}

		public override void Reset ()
		{
			primeCompleted = false;
			purgeCompleted = false;
			customFlushesCompleted = 0;
			// GetUpperBound(0) is 3 for the four-entry array, so the loop clears entries 0 to 3.
			for(int i=0; i<=stdFlushCompleted.GetUpperBound(0); i++)
				stdFlushCompleted[i] = false;
			base.Reset ();
		}

		private void DisplayPumpButton(string labelRes)
		{
			cmdPump.Text = SetupWizard.GetResString(labelRes);
			cmdPump.Visible = true;
			// The prompt repeats the button caption, e.g. "Select Flush to start." if the flush
			// resource reads Flush.
			selectText.Text = string.Format("Select {0} to start.",cmdPump.Text);
		}
		private void DisplayLongPumpButton(string labelRes)
		{
			cmdLongPump.Text = SetupWizard.GetResString(labelRes);
			cmdLongPump.Visible = true;
			selectText.Text = string.Format("Select {0} to start.",cmdLongPump.Text);
		}


		/// <summary>
		/// Hides every optional control, clears PressText and shows Next first, so each configure
		/// method only has to reveal what it needs. Prime subpage 1, custom flush subpage 2 and
		/// purge hide Next until their step has completed once.
		/// </summary>
		private void ConfigureSubPage()
		{
			// Hide all buttons
			cmdPump.Visible = false;
			cmdLongPump.Visible = false;
			cmdDoor.Visible = false;
			selectText.Text = "";
			// Hide specific controls
			cyclesSettingMessage.Visible = false;
			cmdCycles.Visible = false;
			PressText = "";
			WizardBase.NextButtonVisible = true;

			switch(SetupWizard.Actions)
			{
				case ActionOptions.prime:
					ConfigurePrimePage();
					return;
				case ActionOptions.flush:
					if(SetupWizard.FlushType == FlushOptions.standard)
						ConfigureStandardFlushPage();
					else
						ConfigureCustomFlushPage();
					return;
				case ActionOptions.purge:
					BodyText = SetupWizard.GetResString("purgeMessage");
					DisplayLongPumpButton("reversePurge");
					if(purgeCompleted)
						PressText = SetupWizard.GetResString("purgeCompleted");
					else
						WizardBase.NextButtonVisible = false;
					return;
			}
		}
		/// <summary>
		/// Subpage 0 asks for the tray with the door button, and subpage 1 offers the prime run.
		/// </summary>
		private void ConfigurePrimePage()
		{
			switch(SubPageIndex)
			{
				case 0:
					BodyText = SetupWizard.GetResString("trayMessage");
					PressText = SetupWizard.GetResString("continuePress");
					// display door button
					cmdDoor.Visible = true;
					break;
				case 1:
					BodyText = SetupWizard.GetResString("primeMessage");
					DisplayPumpButton("prime");
					if(primeCompleted)
						PressText = SetupWizard.GetResString("primeCompleted");
					else
						WizardBase.NextButtonVisible = false;
					break;
			}
		}
		/// <summary>
		/// Next is never hidden here, so any standard flush step can be passed without running it;
		/// StdFlushResult then reports that step as skipped.
		/// </summary>
		private void ConfigureStandardFlushPage()
		{
			switch(SubPageIndex)
			{
				case 0:
					BodyText = SetupWizard.GetResString("trayMessage");
					PressText = SetupWizard.GetResString("continuePress");
					// display door button
					cmdDoor.Visible = true;
					break;
				case 1:
					BodyText = SetupWizard.GetResString("waterMessage");
					if(stdFlushCompleted[0])
						PressText = SetupWizard.GetResString("waterCompleted");
					DisplayPumpButton("flush");
					break;
				case 2:
					BodyText = SetupWizard.GetResString("ethanolMessage");
					if(stdFlushCompleted[1])
						PressText = SetupWizard.GetResString("ethanolCompleted");
					DisplayPumpButton("flush");
					break;
				case 3:
					BodyText = SetupWizard.GetResString("waterMessage");
					if(stdFlushCompleted[2])
						PressText = SetupWizard.GetResString("waterCompleted");
					DisplayPumpButton("flush");
					break;
				case 4:
					BodyText = SetupWizard.GetResString("airMessage");
					if(stdFlushCompleted[3])
						PressText = SetupWizard.GetResString("airCompleted");
					DisplayPumpButton("flush");
					break;
			}
		}
		/// <summary>
		/// Subpage 1 loads the current FlushCycles into the cycles control and opens it for
		/// editing. Subpage 2 chooses singular or plural text, e.g. 1 gives "1 " plus
		/// flushCompleted and 3 gives "3 " plus flushesCompleted.
		/// </summary>
		private void ConfigureCustomFlushPage()
		{
			switch(SubPageIndex)
			{
				case 0:
					BodyText = SetupWizard.GetResString("trayMessage");
					PressText = SetupWizard.GetResString("continuePress");
					// display door button
					cmdDoor.Visible = true;
					break;
				case 1:
					BodyText = "";
					// display number control
					cyclesSettingMessage.Visible = true;
					cmdCycles.CurrentValue = SetupWizard.FlushCycles;
					cmdCycles.Visible = true;
					cmdCycles.Editing = true;
					break;
				case 2:
					BodyText = SetupWizard.GetResString("flushMessage");
					if(customFlushesCompleted > 0)
					{
						if(customFlushesCompleted == 1)
							PressText = String.Format("{0} {1}",customFlushesCompleted, SetupWizard.GetResString("flushCompleted"));
						else
							PressText = String.Format("{0} {1}",customFlushesCompleted, SetupWizard.GetResString("flushesCompleted"));
					}
					else
						WizardBase.NextButtonVisible = false;	
					DisplayPumpButton("flush");
					break;
			}
		}

		/// <summary>
		/// Acts only while the cycles control is shown; FlushCycles is stored even when
		/// EditComplete fails, and the number pad is hidden only on success. Returns the
		/// EditComplete result.
		/// </summary>
		protected override bool SaveSetting(int index)
		{
			bool success = true;
			if(cmdCycles.Visible)
			{
				success = cmdCycles.EditComplete();
				SetupWizard.FlushCycles = (int)cmdCycles.CurrentValue;
				if(success)
				{
					SetupWizard.SetupNumPad.Visible = false;
				}

			}
			return success;
		}

		/// <summary>
		/// Shows a warning with the entered value and the value that replaced it when the edit was
		/// out of the 1 to 9 range.
		/// </summary>
		private void cmdCycles_Action(Object sender, UIControls.SettingControl.LimitsEventArgs le)
		{
			if(le.OutOfLimits)
			{
				Dialog dialog = new Dialog("DialogLarge.png");
				dialog.SetParent(mainWizard);
				dialog.Modal = true;
				dialog.MessageIcon = MessageBoxIcon.Warning;
				dialog.Show("Flush Cycles Error", string.Format("Changed {0} to {1}\r\n\r\nRange 1 - 9 cycles",le.EditValue, le.ReplaceValue), DialogButtons.OK, null);
			}

		}

		/// <summary>
		/// subPageCount matches the cases in the configure methods: prime 2 (0 and 1), standard
		/// flush 5 (0 to 4) and custom flush 3 (0 to 2). Purge sets 0 and leaves subTitles
		/// unchanged.
		/// </summary>
		protected override void SetSubTitles()
		{
			switch(SetupWizard.Actions)
			{
				case ActionOptions.prime:
					subTitles = new string[1];
					subTitles[0] = SetupWizard.GetResString("prime");
					subPageCount = 2;
					break;
				case ActionOptions.flush:
					subTitles = new string[1];
					if(SetupWizard.FlushType == FlushOptions.standard)
					{
						subTitles[0] = SetupWizard.GetResString("standardFlush");
						subPageCount = 5;
					}
					else
					{
						subTitles[0] = SetupWizard.GetResString("customFlush");
						subPageCount = 3;
					}
					break;
				case ActionOptions.purge:
					subPageCount = 0;
					break;
			}
		}

		/// <summary>
		/// Purge and any other action return an empty subtitle.
		/// </summary>
		public override string GetMainSubTitle()
		{
			string result = string.Empty;
			switch(SetupWizard.Actions)
			{
				case ActionOptions.prime:
					result = SetupWizard.GetResString("prime");
					break;
				case ActionOptions.flush:
					if(SetupWizard.FlushType == FlushOptions.standard)
						result = SetupWizard.GetResString("standardFlush");
					else
						result = SetupWizard.GetResString("customFlush");
					break;
			}
			return result;
		}

		/// <summary>
		/// Gives one label per subpage, with the same counts as SetSubTitles; purge sets the labels
		/// to null.
		/// </summary>
		protected override void SetSubValues()
		{
			switch(SetupWizard.Actions)
			{
				case ActionOptions.prime:
					subValues = new string[1][];
					subValues[0] = new string[2];
					subValues[0][0] = SetupWizard.GetResString("tray");
					subValues[0][1] = SetupWizard.GetResString("prime");
					break;
				case ActionOptions.flush:
					subValues = new string[1][];
					if(SetupWizard.FlushType == FlushOptions.standard)
					{
						subValues[0] = new string[5];
						subValues[0][0] = SetupWizard.GetResString("tray");
						subValues[0][1] = SetupWizard.GetResString("water");
						subValues[0][2] = SetupWizard.GetResString("ethanol");
						subValues[0][3] = SetupWizard.GetResString("water");
						subValues[0][4] = SetupWizard.GetResString("air");
					}
					else
					{
						subValues[0] = new string[3];
						subValues[0][0] = SetupWizard.GetResString("tray");
						subValues[0][1] = SetupWizard.GetResString("cycles");
						subValues[0][2] = SetupWizard.GetResString("flush");
					}
					break;
				case ActionOptions.purge:
					subValues = null;
					break;
			}

		}

		/// <summary>
		/// With no runs it returns the literal "Skipped"; two runs give "2 " plus the completed
		/// resource.
		/// </summary>
		private string CustomFlushResult()
		{
			string result = string.Empty;
			if(customFlushesCompleted == 0)
				result = "Skipped";
			else
				result = String.Format("{0} {1}",customFlushesCompleted, SetupWizard.GetResString("completed"));
			return result;
		}
		/// <summary>
		/// The index 0 to 3 matches the stdFlushCompleted order of water, ethanol, water and air.
		/// </summary>
		private string StdFlushResult(int index)
		{
			string result = string.Empty;
			if(stdFlushCompleted[index] == false)
				result = SetupWizard.GetResString("skipped");
			else
				result = SetupWizard.GetResString("completed");
			return result;
		}

		/// <summary>
		/// Prime and flush return the titles built by SetSubTitles; purge first sets Result from
		/// purgeCompleted and then uses the base titles.
		/// </summary>
		public override string[] GetSubTitles(bool preActive)
		{
			
			switch(SetupWizard.Actions)
			{
				case ActionOptions.prime:
					return subTitles;
				case ActionOptions.flush:
					return subTitles;
				case ActionOptions.purge:
					if(purgeCompleted)
						this.Result = SetupWizard.GetResString("completed");
					else
						this.Result = SetupWizard.GetResString("skipped");
					return base.GetSubTitles (preActive);
				default:
					return base.GetSubTitles(preActive);
			}

		}


	}

}
