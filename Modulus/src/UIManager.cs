/*
 * Ties the instrument's state to the touch-screen forms and pads. The constructor builds the
 * shared pads and dialogs. Initialize then creates the forms, attaches the pads to the main form,
 * hooks the sleep and run-state events and starts a 500 ms UI timer. On each tick the timer drains
 * the instrument's reading queue into the results and raises status, flash-drive and run-state
 * events. The protocol methods keep CurrentInfo, the current protocol and the "UserInterface"
 * settings in step, and the help and limit-message methods choose what to show.
 */
using System;
using System.Windows.Forms;

namespace Modulus {
	/// <summary>
	/// One shared instance, reached through Instance(), owns the forms and pads. The constructor
	/// builds only the pads and dialogs, so Initialize must run before any method that touches the
	/// forms.
	/// </summary>
	public class UIManager {

		#region Members

        /// <summary>
        /// Created on the first call to Instance() and returned by every later call.
        /// </summary>
        private static UIManager instance;
		/// <summary>
		/// Null until Initialize assigns the guide form to it.
		/// </summary>
		private Form startForm;

		/// <summary>
		/// Null until Initialize creates it; the sleep, protocol and display methods all call into
		/// it.
		/// </summary>
		public Form1 mainForm;
		private Guide guideForm;
		private Beltetro.Instrument.Help helpForm;
        private Modulus.InjectorSetup.SetupWizardFrm setupForm;
        private TabSelector tabSelector;
		private Footer footer;
        private UIControls.EnumPad enumPad;
         /// <summary>
         /// Created when the field is initialized, unlike the other pads, and never passed to
         /// SetControlParents.
         /// </summary>
         private UIControls.PlateFormatSelectionPad formatSelectionPad = new UIControls.PlateFormatSelectionPad();
		private UIControls.NumPad numPad;
        private UIControls.PlatePad platePad;
        /// <summary>
        /// Created in Initialize, not in CreateUIControls, and before SetControlParents, which
        /// calls SetParent on it.
        /// </summary>
        private UIControls.PlatePadCurveFit platePadCurveFit;
		private ProtocolFilePad filePad;
        private ResultsFilePad resultsFilePad;
        private UIControls.Dialog dialog;
        private UIControls.EditDialog editDialog;
        private UIControls.EditDialog editExperimentNotesDialog;
        private SleepForm sleepScreen;
        /// <summary>
        /// Only stored and returned here; nothing in this class reads it.
        /// </summary>
        private bool isNewProtocolPageVisible = false;
        public bool IsNewProtocolPageVisible
        {
            get { return isNewProtocolPageVisible; }
            set { isNewProtocolPageVisible = value; }
        }

        private Update softwareUpdate;

	    #endregion

        #region Constructor

        /// <summary>
        /// Only the pads and dialogs are built here; the forms, timer and event hooks wait for
        /// Initialize.
        /// </summary>
        public UIManager()
        {
            CreateUIControls();
        }

	    #endregion

        #region Initial Set Up

        /// <summary>
        /// Must run once, after construction and before RestoreAllProtocols, because
        /// RestoreProtocol uses mainForm and platePadCurveFit. Each call adds the event
        /// subscriptions again and starts another status timer.
        /// </summary>
        public void Initialize()
        {
            platePadCurveFit = new UIControls.PlatePadCurveFit();
            Beltetro.LLC.Client.ConfigSettings.Application.Load();
            // The settings are loaded on the line above so this read sees the saved value; false
            // is the default when the key is absent.
            UIControls.Sounds.SoundsOff = (bool)Beltetro.LLC.Client.ConfigSettings.Application.GetValue("UserInterface", "SoundOff", false);  // Initialize Sounds here.  Check for sound setting in the Application.Config
            mainForm = new Form1();
            SetControlParents(mainForm);
           
            guideForm = new Guide();                // Guide form; user help
            startForm = guideForm ;
           
            helpForm = new Beltetro.Instrument.Help();         // Help form

            setupForm = new Modulus.InjectorSetup.SetupWizardFrm();           // Setup form

            softwareUpdate = new Update();                     //Software Update Form
            // Subscribed before the status timer starts, so the first flash-drive change the timer
            // sees reaches the update form.
            FlashStateChanged += new EventHandler(softwareUpdate.FlashStatusHandler);
           
            sleepScreen = new SleepForm();
            // The sleep timer's handlers call BeginInvoke on these forms from a pool thread, which
            // needs their handles; the forms may not have been shown, so the handles are made here.
            IntPtr handle = sleepScreen.Handle;
            handle = mainForm.Handle;
            // set the first operation type
            Beltetro.Instrument.Instrument.CurrentInfo.OperationType = Beltetro.Instrument.OperationType.Luminescence;

            // parameters if the protocols could not be restored... default protocols.
            // these need to be set because restorePrtotocol could set the current protocol to null.
            Beltetro.Instrument.Instrument.ProtocolFiles.SetDefault(Beltetro.Instrument.Instrument.CurrentInfo, Beltetro.Instrument.Instrument.CurrentProtocol);

            // Shows the guide and hides the main form, so the guide is the first screen.
            ShowGuide(true);    // Start guide form 
            Beltetro.Instrument.Instrument.InstrumentRunStateHandler += new EventHandler(InstrumentRunStateHandler);

            // Start a timer to update the form
            StartStatusTimer();
            // These handlers run on a timer thread, so they change the forms only through
            // BeginInvoke.
            UIControls.Sleep.InactivateEvent += new EventHandler(Sleep_Inactivate);

            UIControls.Sleep.ActivateEvent += new EventHandler(Sleep_ActivateEvent);
        }

        /// <summary>
        /// Event Handler for Instrument Run State
        /// </summary>
        /// <param name="o"></param>
        /// <param name="e"></param>
        private void InstrumentRunStateHandler(object o, EventArgs e)
        {
            if (InstrumentRunStateChanged != null)
            {
                InstrumentRunStateChanged(this, null);
            }
        }

        //Sleep Screen event handler to activate the sleep screen.
        private void Sleep_ActivateEvent(object sender, EventArgs e)
        {
            if (Beltetro.Instrument.Instrument.SetSleepMode(false))
            {
                // Hides the sleep form on the UI thread, through the handle created in Initialize.
                this.sleepScreen.BeginInvoke(new EventHandler(this.HideSleepFrm));
                UIControls.Sleep.SleepMode = false;
                UIControls.Sounds sound = new UIControls.Sounds();
                sound.StartUp();  // beep once to indicate that we are waking up.

            }



        }

        // Sleep Screen handler to create the sleep screen
        private void Sleep_Inactivate(object sender, EventArgs e)
        {
            // if inactive for too long, turn off the heater, turn off the pmt
            if (!Beltetro.Instrument.Instrument.Status.IsRunningScript)
            {
                if (Beltetro.Instrument.Instrument.Status.HeaterState == Beltetro.Instrument.HeaterState.Activated)
                {
                    // The target temperature is set to 0 before the heater is deactivated.
                    Beltetro.Instrument.Instrument.SetTemperature(0f);
                    Beltetro.Instrument.Instrument.ChangeHeaterState(Beltetro.Instrument.HeaterState.Deactivated);

                    // The button refresh is queued onto the main form's UI thread, because this
                    // handler does not run on it.
                    this.mainForm.BeginInvoke(new EventHandler(this.UpdateHeaterButton));
                }

                if (Beltetro.Instrument.Instrument.Status.PMTState == Beltetro.Instrument.PMTState.Activated)
                {
                    Beltetro.Instrument.Instrument.ActivatePMT(false);

                    this.mainForm.BeginInvoke(new EventHandler(this.UpdateStartBtn));

                }
            }
            else
            {
                // A running script keeps the instrument awake, and the early return skips the
                // sleep request below.
                UIControls.Sleep.EndSleepMode();
                return;
            }

            // If the instrument refuses sleep mode, the PMT and heater stay off anyway, and the
            // sleep timer is restarted to try again.
            if (Beltetro.Instrument.Instrument.SetSleepMode(true))
            {
                this.sleepScreen.BeginInvoke(new EventHandler(this.ShowSleepFrm));
                UIControls.Sleep.SleepMode = true;
                UIControls.Sounds sound = new UIControls.Sounds();
                sound.Sleep();  // play sound to indicate that we are going to sleep.

            }


            else
            {
                // kick timer again ... sleep mode not available now...try again.
                UIControls.Sleep.StartTimer();
            }
        }

        /// <summary>
        /// Has the EventHandler signature so it can be queued with BeginInvoke from the sleep
        /// handlers.
        /// </summary>
        public void UpdateStartBtn(object sender, EventArgs args)
        {
            mainForm.UpdateStartButton();
        }

        public void UpdateHeaterButton(object sender, EventArgs args)
        {
            mainForm.UpdateHeaterRelatedControls();

        }

   
        /// <summary>
        /// Runs on the sleep form's UI thread, queued by Sleep_Inactivate; it shows the form and
        /// brings it to the front.
        /// </summary>
        public void ShowSleepFrm(object o, EventArgs e)
        {
            this.sleepScreen.Visible = true;
            this.sleepScreen.BringToFront();
        }

        public void HideSleepFrm(object o, EventArgs e)
        {
            this.sleepScreen.Visible = false;
            this.sleepScreen.SendToBack();
        }

		/// <summary>
		/// Reloads the settings, restores the last protocol, then sets the operation type from
		/// ReaderType again and saves the settings. This runs whether or not the open succeeded.
		/// </summary>
		public void RestoreAllProtocols()
		{
			Beltetro.LLC.Client.ConfigSettings.Application.Load();
			RestoreProtocol();
	
			Beltetro.Instrument.Instrument.CurrentInfo.OperationType = (Beltetro.Instrument.OperationType)Beltetro.LLC.Client.ConfigSettings.Application.GetValue("UserInterface", "ReaderType", (int)Beltetro.Instrument.OperationType.Luminescence);
			Beltetro.LLC.Client.ConfigSettings.Application.Save();
		}
		
		/// <summary>
		/// Rebuilds the last-used protocol from the "UserInterface" settings and opens it.
		/// CurrentInfo is only updated once the open and the main-form refresh have succeeded.
		/// </summary>
		private void RestoreProtocol()
		{
			Beltetro.Instrument.ProtocolInfo protocol = new Beltetro.Instrument.ProtocolInfo();
			
			string name = (string)Beltetro.LLC.Client.ConfigSettings.Application.GetValue("UserInterface", "LastProtocol", typeof(string));

			// The category and reader type are stored as ints and cast back to their enums; User
			// and Luminescence are the defaults.
			Beltetro.Instrument.ProtocolCat category = (Beltetro.Instrument.ProtocolCat)Beltetro.LLC.Client.ConfigSettings.Application.GetValue("UserInterface", "LastProtocolCategory", (int)Beltetro.Instrument.ProtocolCat.User);
			
			Beltetro.Instrument.OperationType type = (Beltetro.Instrument.OperationType)Beltetro.LLC.Client.ConfigSettings.Application.GetValue("UserInterface", "ReaderType", (int)Beltetro.Instrument.OperationType.Luminescence);

			// A missing or empty saved name falls back to the name "Protocol".
			if((name == null) || (name == ""))
			{
				name = "Protocol";
			}
						
			try
			{
				protocol.Name = name;
				protocol.Category = category;
				protocol.OperationType = type;
				Beltetro.Instrument.Instrument.ProtocolFiles.OpenProtocol(protocol);
				mainForm.ScriptListChanged();
				
				// The plate is refreshed only when the script has at least one protocol and the
				// first one is Absorbance, Luminescence or Fluorescence. The pad's own WellCount
				// is passed back to UpdatePlate.
				if(Beltetro.Instrument.Instrument.ProtocolFiles.Script.Count > 0)
				{
					switch(Beltetro.Instrument.Instrument.ProtocolFiles[0].GetCurrProtocolSerobj().Type)
					{
						// Use saved plate size for Read and Kinetic Protocols
						case Beltetro.Instrument.OperationType.Absorbance:
						case Beltetro.Instrument.OperationType.Luminescence:
						case Beltetro.Instrument.OperationType.Fluorescence:
							platePadCurveFit.UpdatePlate(platePadCurveFit.WellCount);
						break;
					}
				}
				
				Beltetro.Instrument.Instrument.CurrentInfo.OperationType = type;
				Beltetro.Instrument.Instrument.CurrentInfo.Name = name;
				Beltetro.Instrument.Instrument.CurrentInfo.Category = category;
			}
				// If the protocol doesn't exist, set to default protocol
			catch
			{
				Beltetro.Instrument.Instrument.CurrentInfo.OperationType = type;
				Beltetro.LLC.Client.ConfigSettings.Application.SetValue("UserInterface", "LastProtocol", Beltetro.Instrument.Instrument.CurrentInfo.Name);
			}
		}

		#endregion

        #region Status Event

		// Set up timer to display the current status
		public event EventHandler InstrumentStatus;
		/// <summary>
		/// 500 ms gives two status ticks a second.
		/// </summary>
		private int statusInterval = 500; // milliseconds
		private System.Windows.Forms.Timer statusTimer;

		/// <summary>
		/// A Windows Forms timer ticks on the UI thread, so statusTimer_Tick and every event it
		/// raises run there.
		/// </summary>
		private void StartStatusTimer()
		{
			statusTimer = new System.Windows.Forms.Timer();
			statusTimer.Interval = statusInterval;
			statusTimer.Tick += new EventHandler(statusTimer_Tick);
			statusTimer.Enabled = true;
		}

		// Get the data from the status queue and update the instrument status indicators
		public event EventHandler FlashStateChanged;
		public event EventHandler InstrumentRunStateChanged;
        private bool lastFlashState;
        private Beltetro.Instrument.RunState lastRunState;
        private bool lastIsReadingState;
		
		/// <summary>
		/// On each tick the queued readings are stored first, then InstrumentStatus is raised.
		/// After that, FlashStateChanged and InstrumentRunStateChanged are raised only when their
		/// values differ from those recorded at the last notification.
		/// </summary>
		private void statusTimer_Tick(object sender, EventArgs e)
		{
			bool currentFlashState = Beltetro.Instrument.FlashDrive.Detected;
			Beltetro.Instrument.RunState currentRunState = Beltetro.Instrument.Instrument.Status.RunState;
			bool currentIsReadingState = Beltetro.Instrument.Instrument.Status.IsReading;

			// Only used to check whether anything is waiting; DequeueData fetches the queue again
			// itself.
			System.Collections.Queue q = Beltetro.Instrument.Instrument.GetQueue(); 

			if(q.Count > 0)
			{
				DequeueData();
			}

			if(InstrumentStatus != null)
				InstrumentStatus(this, null);
			
			// lastFlashState starts false, so a drive that is present on the first tick raises
			// FlashStateChanged once.
			if(currentFlashState != lastFlashState)
			{
				lastFlashState = currentFlashState;

				if(FlashStateChanged != null)
					FlashStateChanged(this, null);
			}
			
			// A change in either the run state or the reading flag raises a single notification.
			if((currentRunState != lastRunState) || (currentIsReadingState != lastIsReadingState))
			{
                // A completed run with a valid result while serialization is suspended is not
                // recorded, so lastRunState and lastIsReadingState keep their old values and the
                // change is seen again on the next tick once that condition clears; listeners are
                // only notified after it clears.
                if (!(Beltetro.Instrument.Instrument.Status.RunState == Beltetro.Instrument.RunState.RunComplete && Beltetro.Instrument.Instrument.Status.IsValidResult && Beltetro.Instrument.Instrument.SuspendSerialization))
                {
                    lastRunState = currentRunState;
                    lastIsReadingState = currentIsReadingState;
                    if (InstrumentRunStateChanged != null)
                        InstrumentRunStateChanged(this, null);
                }
			}
		}

		/// <summary>
		/// Moves the readings waiting in the instrument queue into the results protocol. Each
		/// reading's r value goes through DataLimits and is added with 0 and 0 as the other two
		/// arguments.
		/// </summary>
		private void DequeueData()
		{
			System.Collections.Queue q = Beltetro.Instrument.Instrument.GetQueue(); 
			// The count is taken once, so readings added while the loop runs wait for the next
			// tick. For example, with 3 queued, exactly 3 are dequeued even if a fourth arrives.
			int count = q.Count;

			for(int i = 0; i < count; i++)
			{
				Beltetro.LLC.Structures.RESULT reading;

				// Each Dequeue takes the queue's SyncRoot lock, and the lock is held only for that
				// one call.
				lock (q.SyncRoot)
					reading = (Beltetro.LLC.Structures.RESULT)q.Dequeue();

				Beltetro.Instrument.Instrument.Results.ResultsProtocol.AddDataPoint(Beltetro.Instrument.Instrument.Results.DataLimits(reading.r), 0, 0);			
			}
		}

        #endregion 

        #region UI Controls

        /// <summary>
        /// Builds the pads and dialogs that Instance() gives out, before Initialize runs.
        /// </summary>
        void CreateUIControls()
        {
            enumPad = new UIControls.EnumPad();
			
			//Check if Comma or Period is used to create a numpad suitable for the system
			if (RegionalSettings.IsCommaSeperator)
			{
                numPad = new UIControls.NumPad("NumPadNormalRegional.png", "NumPadDownRegional.png", true);
			}
			else
			{
                numPad = new UIControls.NumPad("NumPadNormal.png", "NumPadDown.png", true);
			}

            platePad = new UIControls.PlatePad();
			filePad = new ProtocolFilePad();
			resultsFilePad = new ResultsFilePad();
			// The results pad gets the data directory once, here; later changes to it do not reach
			// the pad.
			resultsFilePad.Directory = Beltetro.Instrument.Instrument.ProtocolFiles.GetDataDirectory();
            dialog = new UIControls.Dialog("DialogLarge.png");
            editDialog = new UIControls.EditDialog();
            editExperimentNotesDialog = new UIControls.EditDialog("DialogExtraLarge.png", "DialogSettingNormalLarge.png", "DialogSettingDownLarge.png");
            
            // Fixed at (2,2) on its parent, which is set in SetControlParents.
            editExperimentNotesDialog.Location = new System.Drawing.Point(2, 2);
        }

		// Move controls onto the parent form
		public void SetControlParents(Form parent)
		{
            enumPad.SetParent(parent);
            numPad.SetParent(parent);
            platePad.SetParent(parent);
            platePadCurveFit.SetParent(parent);
			filePad.SetParent(parent);
			resultsFilePad.SetParent(parent);
            dialog.SetParent(parent);
            editDialog.SetParent(parent);
            editExperimentNotesDialog.SetParent(parent);
		}
        #endregion 

        #region Properties

		/// <summary>
		/// Creates the manager on the first call, which only runs CreateUIControls; it does not
		/// call Initialize.
		/// </summary>
		public static UIManager Instance()
		{
			if(instance == null)
				instance = new UIManager();
				
			return instance;
		}
		
		public Form StartForm
		{
			get { return startForm; }
		}
     
		/// <summary>
		/// Set by outside code; ActivateTab uses it and it stays null until set.
		/// </summary>
		public TabSelector TabSelector
		{
			get { return tabSelector; }
			set{ tabSelector = value;}
		}
		
		public Footer Footer
		{
			get { return footer; }
			set { footer = value; }
		}

        public UIControls.EnumPad EnumPad
		{
			get { return enumPad;}
		}

        public UIControls.NumPad NumPad
		{
			get{ return numPad; }
		}
		
        public UIControls.PlatePad PlatePad
        {
            get { return platePad; }
            set { platePad = value; }
			}
		
        public UIControls.PlatePadCurveFit PlatePadCurveFit
        {
            get { return platePadCurveFit; }
            set { platePadCurveFit = value; }
        }

        public UIControls.PlateFormatSelectionPad FormatSelectionPad
        {
            get { return formatSelectionPad; }
            set { formatSelectionPad = value; }
            }

		public ProtocolFilePad FilePad
		{
			get { return filePad; }
		}

		public ResultsFilePad ResultsFilePad
		{
			get { return resultsFilePad; }
		}

        public UIControls.Dialog Dialog
        {
            get { return dialog; }
        }

        public UIControls.EditDialog EditDialog
        {
            get { return editDialog; }
        }

        public UIControls.EditDialog EditExperimentNotesDialog
        {
            get { return editExperimentNotesDialog; }
        }
        #endregion 

        #region Update Protocol Info

        /// <summary>
        /// Applies the plate size and well maps to every protocol in the script of type
        /// Fluorescence, Luminescence, Absorbance or Dispense; protocols of other types are left
        /// unchanged.
        /// </summary>
        public void UpdateProtocolsInfo(int plateRow, int plateCol, string wellMap, string refWellMap)
		{
            foreach (Beltetro.Instrument.Protocol p in Beltetro.Instrument.Instrument.ProtocolFiles.Script)
            {
                Beltetro.Instrument.OperationType type = p.GetCurrProtocolSerobj().Type;
                if (type == Beltetro.Instrument.OperationType.Fluorescence
                    || type == Beltetro.Instrument.OperationType.Luminescence
                    || type == Beltetro.Instrument.OperationType.Absorbance
                    || type == Beltetro.Instrument.OperationType.Dispense)
                {
                    Beltetro.Instrument.Instrument.UpdateProtocolInfo(p, plateRow, plateCol, wellMap, refWellMap);
                }
			}
		}

        /// <summary>
        /// Changes only the current protocol, whatever its type.
        /// </summary>
        public void UpdateProtocolInfo(int plateRow, int plateCol, string wellMap, string refWellMap)
        {
            Beltetro.Instrument.Instrument.UpdateProtocolInfo(Beltetro.Instrument.Instrument.CurrentProtocol, plateRow, plateCol, wellMap, refWellMap);
        }

		public void ActivateTab(TabSelector.Tabs tabIndex)
		{
			tabSelector.ActivateTab(tabIndex);
		}

        /// <summary>
        /// ProtocolIndex is reset to 0 before the open, so it stays 0 even if the open fails. After
        /// a successful open, CurrentInfo takes the current protocol's type, label and category,
        /// and ProtocolChanged saves them and refreshes the main form.
        /// </summary>
        public void OpenProtocol(Beltetro.Instrument.ProtocolInfo newInfo)
        {
            try
            {
                Beltetro.Instrument.Instrument.CurrentInfo.ProtocolIndex = 0;
                Beltetro.Instrument.Instrument.ProtocolFiles.OpenProtocol(newInfo);

                mainForm.ScriptListChanged();

                Beltetro.Instrument.Instrument.CurrentInfo.OperationType = Beltetro.Instrument.Instrument.CurrentProtocol.GetCurrProtocolSerobj().Type;
                Beltetro.Instrument.Instrument.CurrentInfo.Name = Beltetro.Instrument.Instrument.CurrentProtocol.GetCurrProtocolSerobj().Label;
                Beltetro.Instrument.Instrument.CurrentInfo.Category = Beltetro.Instrument.Instrument.CurrentProtocol.GetCurrProtocolSerobj().Category;
                ProtocolChanged(Beltetro.Instrument.Instrument.CurrentInfo.OperationType);
            }
            catch (Exception e)
            {
                // Any exception from the open, the refresh or ProtocolChanged ends in one error
                // dialog naming the requested protocol.
                Beltetro.Instrument.Instrument.MsgBox.ErrorDialog("Protocol Load Error", String.Format("Could not load \"{0}\"", newInfo.Name), e);
            }
        }

        /// <summary>
        /// Refreshes the main form from CurrentInfo without writing any settings.
        /// </summary>
        public void DisplayCurrentProtocol()
        {
           mainForm.CurrentProtocolChanged(Beltetro.Instrument.Instrument.ProtocolFiles.GetProtocol(Beltetro.Instrument.Instrument.CurrentInfo));
        }

        // This function must be called when the operation type of the current protocol changes
        public void ProtocolChanged(Beltetro.Instrument.OperationType protocolType)
        {
            Beltetro.Instrument.Instrument.CurrentInfo.OperationType = protocolType;
            Beltetro.Instrument.Instrument.CurrentProtocol.GetCurrProtocolSerobj().Type = protocolType;


            // Save name and type of the selected protocol to application.config
            Beltetro.LLC.Client.ConfigSettings.Application.SetValue("UserInterface", "LastProtocol", Beltetro.Instrument.Instrument.CurrentInfo.Name);
            Beltetro.LLC.Client.ConfigSettings.Application.SetValue("UserInterface", "ReaderType", (int)Beltetro.Instrument.Instrument.CurrentInfo.OperationType);
            Beltetro.LLC.Client.ConfigSettings.Application.SetValue("UserInterface", "LastProtocolCategory", (int)Beltetro.Instrument.Instrument.CurrentInfo.Category);
            Beltetro.LLC.Client.ConfigSettings.Application.Save();

            mainForm.CurrentProtocolChanged(Beltetro.Instrument.Instrument.ProtocolFiles.GetProtocol(Beltetro.Instrument.Instrument.CurrentInfo));
        }
        #endregion 

        #region Display Screens

		/// <summary>
		/// With true, the guide starts and then the main form is hidden. With false, the main form
		/// is shown first and the guide is hidden after it.
		/// </summary>
		public void ShowGuide(bool show)
		{
			if(show)
			{
				guideForm.StartHelp();
				ShowMainForm( false );
			}
			else
			{
                ShowMainForm(true);
                guideForm.Visible = false;			
			}
		}

        /// <summary>
        /// The main form is brought to the front only when it is being shown.
        /// </summary>
        public void ShowMainForm(bool show)
        {
            mainForm.Visible = show;
            if (show)
            {
                mainForm.BringToFront();
            }
        }

        /// <summary>
        /// With true, the Main help page is shown; with false, the help form is hidden.
        /// </summary>
        public void ShowHelp(bool state)
        {
            if (state)
            {
                helpForm.ShowKeyHelp(Beltetro.Instrument.Help.Keys.Main);
            }
            else
            {
                helpForm.Visible = false;
            }
        }

		public void ShowKeyHelp(Beltetro.Instrument.Help.Keys key)
		{
			helpForm.ShowKeyHelp(key);
		}

        /// <summary>
        /// The wizard form is made visible first, then started, then brought to the front; with
        /// false it is only hidden.
        /// </summary>
        public void ShowSetupWizard(bool show)
        {
            setupForm.Visible = show;
            if (show)
            {
                setupForm.StartWizard();
                setupForm.BringToFront();
            }
        }

		/// <summary>
		/// Each limit message below does nothing unless OutOfLimits is set. In the text, {0} is the
		/// value entered and {1} is the value that replaced it.
		/// </summary>
		public void IntegrationLimitMessage(UIControls.SettingControl.LimitsEventArgs le)
		{
			if(le.OutOfLimits)
			{			
				// The numbers joined into the text use the current culture, so 0.1 shows as "0,1"
				// where the comma is the decimal separator.
				Beltetro.Instrument.Instrument.MsgBox.MessageDialog("Integration Time Error", String.Format("Changed {0} to {1}\r\n\r\nRange " + 0.1 + "s - 10s in steps of " + 0.1 + "s", le.EditValue, le.ReplaceValue), MessageBoxIcon.Warning);
			}
		}

		public void DelayLimitMessage(UIControls.SettingControl.LimitsEventArgs le)
		{
			if(le.OutOfLimits)
			{			
				Beltetro.Instrument.Instrument.MsgBox.MessageDialog("Injector Delay Error", String.Format("Changed {0} to {1}\r\n\r\nRange " + 0.5 + "s-1000s in steps of " + 0.1 + "s", le.EditValue, le.ReplaceValue), MessageBoxIcon.Warning); 
			}
		}

		public void SpeedLimitMessage(UIControls.SettingControl.LimitsEventArgs le)
		{
			if(le.OutOfLimits)
			{			
				Beltetro.Instrument.Instrument.MsgBox.MessageDialog("Injector Speed Error", String.Format("Changed {0} to {1}\r\nRange 15 µl/sec-500 µl/sec in steps of " + 0.1 + " µl/sec", le.EditValue, le.ReplaceValue), MessageBoxIcon.Warning);
			}
		}
		
		public void VolumeLimitMessage(UIControls.SettingControl.LimitsEventArgs le)
		{
			if(le.OutOfLimits)
			{			
				Beltetro.Instrument.Instrument.MsgBox.MessageDialog("Injector Volume Error", String.Format("Changed {0} to {1}\r\n\r\nRange 25 µl - 200 µl in steps of 5 µl", le.EditValue, le.ReplaceValue), MessageBoxIcon.Warning);
			}
		}
		
		public void DispenseVolumeLimitMessage(UIControls.SettingControl.LimitsEventArgs le)
		{
			if(le.OutOfLimits)
			{			
				Beltetro.Instrument.Instrument.MsgBox.MessageDialog("Dispense Volume Error", String.Format("Changed {0} to {1}\r\n\r\nRange 25 µl - 200 µl in steps of 1 µl", le.EditValue, le.ReplaceValue), MessageBoxIcon.Warning);
			}
		}

		public void InitDelayLimitMessage(UIControls.SettingControl.LimitsEventArgs le)
		{
			if(le.OutOfLimits)
			{			
				Beltetro.Instrument.Instrument.MsgBox.MessageDialog("Initial Delay Error", String.Format("Changed {0} to {1}\r\n\r\nRange 0-60 minutes in steps of 1", le.EditValue, le.ReplaceValue), MessageBoxIcon.Warning);
			}
		}

		public void kineticIntLimitMessage(UIControls.SettingControl.LimitsEventArgs le)
		{
			if(le.OutOfLimits)
			{			
				Beltetro.Instrument.Instrument.MsgBox.MessageDialog("Kinetic Interval Error", String.Format("Changed {0} to {1}\r\n\r\nRange 1s-60s in steps of 1s", le.EditValue, le.ReplaceValue), MessageBoxIcon.Warning);
			}
		}
        /// <summary>
        /// Same check as kineticIntLimitMessage, but the text states a 0.1 s lower limit and 0.1 s
        /// steps instead of 1 s.
        /// </summary>
        public void LumikineticIntLimitMessage(UIControls.SettingControl.LimitsEventArgs le)
        {
            if (le.OutOfLimits)
            {
                Beltetro.Instrument.Instrument.MsgBox.MessageDialog("Kinetic Interval Error", String.Format("Changed {0} to {1}\r\n\r\nRange " + 0.1 + "s-60s in steps of " + 0.1 + "s", le.EditValue, le.ReplaceValue), MessageBoxIcon.Warning);
            }
        }
		public void KineticReadingsLimitMessage(UIControls.SettingControl.LimitsEventArgs le)
		{
			if(le.OutOfLimits)
			{			
				Beltetro.Instrument.Instrument.MsgBox.MessageDialog("Readings Error", String.Format("Changed {0} to {1}\r\n\r\nRange 2-250 in steps of 1", le.EditValue, le.ReplaceValue), MessageBoxIcon.Warning);
			}
		}
		
		public void ReadingsLimitMessage(UIControls.SettingControl.LimitsEventArgs le)
		{
			if(le.OutOfLimits)
			{			
				Beltetro.Instrument.Instrument.MsgBox.MessageDialog("Readings Error", String.Format("Changed {0} to {1}\r\n\r\nRange 1-99 in steps of 1", le.EditValue, le.ReplaceValue), MessageBoxIcon.Warning);
			}
		}

		public void ReadingsLimit2Message(UIControls.SettingControl.LimitsEventArgs le)
		{
			if(le.OutOfLimits)
			{			
				Beltetro.Instrument.Instrument.MsgBox.MessageDialog("Readings Error", String.Format("Changed {0} to {1}\r\n\r\nRange 2-99 in steps of 1", le.EditValue, le.ReplaceValue), MessageBoxIcon.Warning);
			}
		}
		
		public void PeriodLimitMessage(UIControls.SettingControl.LimitsEventArgs le)
		{
			if(le.OutOfLimits)
			{			
				Beltetro.Instrument.Instrument.MsgBox.MessageDialog("Period Error", String.Format("Changed {0} to {1}\r\n\r\nRange 1-120 in steps of 1", le.EditValue, le.ReplaceValue), MessageBoxIcon.Warning);
			}
		}
	    public void TimeLimitMessage(UIControls.SettingControl.LimitsEventArgs le)
        {
            if (le.OutOfLimits)
            {
                // Shares the "Period Error" title with PeriodLimitMessage, but the range is given
                // in minutes with 0.1 steps.
                Beltetro.Instrument.Instrument.MsgBox.MessageDialog("Period Error", String.Format("Changed {0} to {1}\r\n\r\nRange " + 0.1 + "m-120m in steps of " + 0.1 + "m", le.EditValue, le.ReplaceValue), MessageBoxIcon.Warning);
            }
        }
		
		public void wavelengthLimitMessage(UIControls.SettingControl.LimitsEventArgs le)
		{
			if(le.OutOfLimits)
			{			
				Beltetro.Instrument.Instrument.MsgBox.MessageDialog("Wavelength Error", String.Format("Changed {0} to {1}\r\nRange 200nm-1100nm in steps of 1nm", le.EditValue, le.ReplaceValue), MessageBoxIcon.Warning);
			}
		}

		/// <summary>
		/// Chooses one help page and shows it. A visible dialog with a HelpKey of 0 or more wins.
		/// Otherwise the page depends on the tab and on which pad is visible, and it falls back to
		/// Main for tabs not listed.
		/// </summary>
		public void DisplayTabHelp(TabSelector.Tabs currentTab)
		{
			Beltetro.Instrument.Help.Keys key = Beltetro.Instrument.Help.Keys.Main;

			//First display sub-screen help depending on what is displayed
			if(dialog.Visible && (dialog.HelpKey >= 0))
			{
				key = (Beltetro.Instrument.Help.Keys)dialog.HelpKey; 
			}
			else
			{
				//Check which tab is currently displayed
				switch(currentTab)
				{
					// Checked in order, so the first visible pad decides. A kinetics protocol
					// gives StaticRead3D before the enum pad and the file pad are looked at.
					case TabSelector.Tabs.Read: //Read
						if(PlatePad.Visible)
						{
							key = Beltetro.Instrument.Help.Keys.WellSelection;
						}
                        else if (PlatePadCurveFit.Visible)
                        {
                            key = Beltetro.Instrument.Help.Keys.WellSelection;
                        }
                        else if (FormatSelectionPad.Visible)
                        {
                            key = Beltetro.Instrument.Help.Keys.WellFormatSelection;
                        }
                        else if (Beltetro.Instrument.Instrument.CurrentProtocol.GetCurrProtocolSerobj().Kinetics)
                        {
                            key = Beltetro.Instrument.Help.Keys.StaticRead3D;
                        }
                        else if (enumPad.Visible)
                        {
                            key = Beltetro.Instrument.Help.Keys.StaticRead3C;
                        }
                        else if (filePad.Visible)
                        {
                            // A file pad in factory mode shows the factory load help instead of
                            // the user load help.
                            if (filePad.Factory)
                            {
                                key = Beltetro.Instrument.Help.Keys.LoadProtocolFactory;
                            }
                            else
                            {
                                key = Beltetro.Instrument.Help.Keys.LoadProtocol;
                            }
                        }
                        else
                        {
                            key = Beltetro.Instrument.Help.Keys.ReadProtocol;
                        }
                        
						break;
					case Modulus.TabSelector.Tabs.Results: //Results
						if(ResultsFilePad.Visible)
						{
							key = Beltetro.Instrument.Help.Keys.LoadResults;
						}
                        else
                        {
                            // Without the results file pad, the main form decides which results
                            // help page fits.
                            key = mainForm.ResultTabKey;
                        }
						break;
					case Modulus.TabSelector.Tabs.Service: //Diagnostics
						key = Beltetro.Instrument.Help.Keys.About;
						break;
				}
			}

			ShowKeyHelp(key);
		}

        #endregion 

	}
}
