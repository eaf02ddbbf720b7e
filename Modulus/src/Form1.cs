/*
 * Main window of an instrument touch-screen program. It builds three tab panels (read, results,
 * service), a footer and a tab selector on a fixed 640x480 screen, and hands the footer and tab
 * selector to the UIManager singleton. Run-state and status events from UIManager drive several
 * things: the stop button, an automatic switch to the Results tab, saving finished results as XML
 * (and as XML plus CSV on a flash drive), and error dialogs. A firmware update chains two timers:
 * a 10 second wait before the LDF files are sent, then a one second progress ticker that runs
 * until the UpdateComplete run state closes the dialog. On quit under Windows CE, it lists running
 * processes through toolhelp and starts Explorer if it is not already running.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Xml.Serialization;
using Beltetro.Instrument;
using Help = Beltetro.Instrument.Help;
using UIControls;

namespace Modulus
{
	public class Form1 : System.Windows.Forms.Form
	{
	    // Screen dims.
	    private const int screenHeight = 480;
	    private const int screenWidth = 640;	
	    // Tab selector.
	    private const int tabSelectorLeftX = 0;
	    private const int tabSelectorTopY = 0;
	    // Tab Panels.
        private const int tabPanelLeftX = 0;
        private const int tabPanelTopY = 46;
        // Footer
        private const int FooterLeftX = 0;
        /// <summary>
        /// The footer starts at y=406 because the tab panels start at y=46 and are 360 pixels high
        /// (46 + 360 = 406), so it sits directly under them.
        /// </summary>
        private const int FooterTopY = 406;

        private Button cmdQuit;
        private TabSelector tabSelector;
	    private Footer footer;
	    private ResultsTabPanel resultsTabPanel;
	    private ReadTabPanel readTabPanel;
        public ServiceTabPanel serviceTabPanel;      
        private Button mouseCursorButton;
        private Button cmdSimulator;
        private CheckBox chkSimulator;
        private Panel advancedPanel;
        private CheckBox chkPMTActive;
        private PMTDoorMonitor pmtDoorMonitor;
        /// <summary>
        /// A new timer is created on each UpdateLDF call that finds files. It is disposed either by
        /// its single tick or by the Cancel callback.
        /// </summary>
        private System.Windows.Forms.Timer startUpdateTimer;
        private System.Windows.Forms.Timer progressTimer;
        /// <summary>
        /// Stays null until the first update tick creates it, which is why the error and
        /// UpdateComplete paths test it before calling ForceClose.
        /// </summary>
        private ProgressDialog downloadDialog;
        
        /// <summary>
        /// Flag passed to CreateToolhelp32Snapshot so that the snapshot holds the process list.
        /// </summary>
        private const uint TH32CS_SNAPPROCESS = 0x00000002;

        /// <summary>
        /// Marshalling copies these fields by position into the native process entry, so their
        /// order and sizes must stay as declared. szExeFile is a fixed 260-character buffer inside
        /// the structure.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct PROCESSENTRY32
        {
            public uint dwSize;
            public uint cntUsage;
            public uint th32ProcessID;
            public IntPtr th32DefaultHeapID;
            public uint th32ModuleID;
            public uint cntThreads;
            public uint th32ParentProcessID;
            public Int32 pcPriClassBase;
            public uint dwFlags;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szExeFile;
            public uint th32MemoryBase;
            public uint th32AccessKey;
        }

        /// <summary>
        /// These toolhelp.dll imports are reached only through GetProcessNames, which Close_Click
        /// calls only when the platform is Windows CE.
        /// </summary>
        [DllImport("toolhelp.dll")]
        static extern IntPtr CreateToolhelp32Snapshot(uint flags, uint processid);

        [DllImport("toolhelp.dll")]
        static extern int CloseToolhelp32Snapshot(IntPtr hSnapshot);

        [DllImport("toolhelp.dll")]
        static extern bool Process32First(IntPtr hSnapshot, ref PROCESSENTRY32 lppe);

        [DllImport("toolhelp.dll")]
        static extern bool Process32Next(IntPtr hSnapshot, ref PROCESSENTRY32 lppe);

        public bool SelectingFilter
	    {
	        get
	        {
	            return readTabPanel.SelectingFilter;
	        }
	    }

	    public Beltetro.Instrument.Help.Keys ResultTabKey
	    {
	        get
	        {
	            return resultsTabPanel.HelpKey;
	        }
	    }

	    public ResultsTabPanel ResultsTab
	    {
	        get
	        {
	            return resultsTabPanel;
	        }
	    }
	    
	    /// <summary>
	    /// True until the Read tab is first displayed. That first visit restores and redisplays the
	    /// protocols, and every later visit skips that work.
	    /// </summary>
	    private bool readPanelActivated = true;
        /// <summary>
        /// Appended to Instrument.Status.ResultsFilename when result XML files are written on run
        /// completion.
        /// </summary>
        private string fileExtension = ".xml";
	    
        public Form1()
		{
		    // InitializeComponent must run first, because the checkboxes and advanced panel it
		    // creates are used further down. It also sets a 634x472 client size, which the
		    // assignment below replaces with 640x480.
		    InitializeComponent();
		    
		    // show cursor while troubleshooting?
		    UIControls.MouseCursor.Visible =
		        (bool)Beltetro.LLC.Client.ConfigSettings.Application.GetValue("UserInterface", "ShowMouseCursor", false);
		    
		    UIManager uiManager = UIManager.Instance();

		    // Form properties.
            this.ClientSize = new Size(screenWidth,screenHeight);
            int yOffset = 24;
            int yAdjustment = 1;
            // The window is placed at (-1, -24), so its top 24 pixels and its leftmost pixel lie
            // off the screen.
            Location = new Point(-yAdjustment, -yOffset);
            
            // dummy panel for placing tabs.           
            resultsTabPanel = new ResultsTabPanel(this);
            // All three panels receive the same location and size from InitializePanel and
            // overlap. Which one shows depends only on the visibility that DisplayTab sets.
            readTabPanel = new ReadTabPanel(this);
            serviceTabPanel = new ServiceTabPanel(this);
            
            // initialize panels.
            InitializePanel(readTabPanel);
            InitializePanel(resultsTabPanel);
            InitializePanel(serviceTabPanel);
            
            // Add panels.
            this.Controls.Add(resultsTabPanel);
            this.Controls.Add(readTabPanel);
            this.Controls.Add(serviceTabPanel);
            
            // The door monitor is polled through TestDoorState on every status event that carries
            // no error.
            pmtDoorMonitor = new PMTDoorMonitor(this);

            // Add footer.
            footer = new Footer(this,FooterLeftX,FooterTopY);
            uiManager.Footer = footer;

		    // Add tab selector and pass it to UIManager.
		    tabSelector = new TabSelector(this,tabSelectorLeftX,tabSelectorTopY);
		    uiManager.TabSelector = tabSelector;
            
            // These subscriptions route all instrument run-state and status notifications into
            // this form's handlers.
            uiManager.InstrumentRunStateChanged += new EventHandler(InstrumentRunStateChangedHandler);
            uiManager.InstrumentStatus += new EventHandler(InstrumentStatusHandler);

            // The checkboxes are loaded from settings before their CheckStateChanged handlers are
            // attached. Otherwise, setting them here would reinitialize the instrument or start
            // PMT activation during construction.
            UpdateAdvancedPanel();
            chkSimulator.CheckStateChanged += new EventHandler(chkSimulator_CheckStateChanged);
            chkPMTActive.CheckStateChanged += new EventHandler(chkPMTActive_CheckStateChanged);
            
            // KeyPreview lets the form see F1 before whichever child control has focus.
            KeyPreview = true;
            this.KeyDown += new KeyEventHandler(Form1_KeyDown);
            
            // On startup the results panel is told to display its first file, passing false,
            // before any tab is shown.
            resultsTabPanel.DisplayFirstFile(false);
		}
	    
	    /// <summary>
	    /// Checking the box starts the PMT activation timer, and unchecking it sends a deactivation
	    /// at once. Both then refresh the start button. ShowAdvancedPanel assigns Checked after
	    /// this handler is attached, so syncing the box to a different PMT state also runs this
	    /// code.
	    /// </summary>
	    private void chkPMTActive_CheckStateChanged(object sender, EventArgs e)
	    {
	        if (chkPMTActive.Checked)
	        {
	            // activate timer and send PMT activate DIO message
	            // when timer expires.  While the
	            // timer is active you cannot use the control switch.	            	           
	            Instrument.instrumentPMT.StartPMTActivationTimer();
	        }
	        else
	        {
	            // send deactivate PMT message via DIO.
	            Instrument.ActivatePMT(false);
	        }
            // Show the amount of time left in start button
            UpdateStartButton();
	    }
	    
	   private void Form1_KeyDown(object sender, KeyEventArgs e)
	   {
	        // Marking F1 as handled stops it from reaching the focused control. Help is then shown
	        // for whatever tab the selector reports as current.
	        if (e.KeyCode == System.Windows.Forms.Keys.F1)
	        {
	            e.Handled = true;
	            UIManager uiManager = UIManager.Instance();
	            uiManager.DisplayTabHelp(tabSelector.currentTab);
	        }
	   }

	    private void Form1_Load(object sender, EventArgs e)
	    {
		    
		}
	    
	    /// <summary>
	    /// Every tab panel gets the same rectangle: x=0, y=46, 640 wide and 360 high, on a silver
	    /// background.
	    /// </summary>
	    private void InitializePanel(Panel thePanel)
	    {
	        thePanel.Location = new System.Drawing.Point(tabPanelLeftX, tabPanelTopY);
	        thePanel.Size = new Size(screenWidth, 360);    
	        thePanel.BackColor = Color.Silver;
	    }
	        
		protected override void Dispose( bool disposing )
		{
			base.Dispose(disposing);
		}
		
		/// <summary>
		/// The advanced panel is created hidden and becomes visible only through ShowAdvancedPanel.
		/// The quit button's Name is "button1", but its handler is Close_Click.
		/// </summary>
		private void InitializeComponent()
		{
            this.advancedPanel = new System.Windows.Forms.Panel();
            this.chkPMTActive = new System.Windows.Forms.CheckBox();
            this.chkSimulator = new System.Windows.Forms.CheckBox();
            this.mouseCursorButton = new System.Windows.Forms.Button();
            this.cmdSimulator = new System.Windows.Forms.Button();
            this.cmdQuit = new System.Windows.Forms.Button();
            this.advancedPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // advancedPanel
            // 
            this.advancedPanel.BackColor = System.Drawing.Color.LightGray;
            this.advancedPanel.Controls.Add(this.chkPMTActive);
            this.advancedPanel.Controls.Add(this.chkSimulator);
            this.advancedPanel.Controls.Add(this.mouseCursorButton);
            this.advancedPanel.Controls.Add(this.cmdSimulator);
            this.advancedPanel.Controls.Add(this.cmdQuit);
            this.advancedPanel.Location = new System.Drawing.Point(340, 115);
            this.advancedPanel.Name = "advancedPanel";
            this.advancedPanel.Size = new System.Drawing.Size(250, 260);
            this.advancedPanel.TabIndex = 0;
            this.advancedPanel.Visible = false;
            // 
            // chkPMTActive
            // 
            this.chkPMTActive.Location = new System.Drawing.Point(28, 156);
            this.chkPMTActive.Name = "chkPMTActive";
            this.chkPMTActive.Size = new System.Drawing.Size(83, 28);
            this.chkPMTActive.TabIndex = 0;
            this.chkPMTActive.Text = "PMT Active";
            // 
            // chkSimulator
            // 
            this.chkSimulator.Location = new System.Drawing.Point(28, 39);
            this.chkSimulator.Name = "chkSimulator";
            this.chkSimulator.Size = new System.Drawing.Size(83, 28);
            this.chkSimulator.TabIndex = 0;
            this.chkSimulator.Text = "Simulator";
            // 
            // mouseCursorButton
            // 
            this.mouseCursorButton.Location = new System.Drawing.Point(29, 100);
            this.mouseCursorButton.Name = "mouseCursorButton";
            this.mouseCursorButton.Size = new System.Drawing.Size(159, 40);
            this.mouseCursorButton.TabIndex = 1;
            this.mouseCursorButton.Text = "Hide Mouse Cursor";
            this.mouseCursorButton.Click += new System.EventHandler(this.mouseCursorButton_Click);
            // 
            // cmdSimulator
            // 
            this.cmdSimulator.Location = new System.Drawing.Point(130, 37);
            this.cmdSimulator.Name = "cmdSimulator";
            this.cmdSimulator.Size = new System.Drawing.Size(76, 31);
            this.cmdSimulator.TabIndex = 2;
            this.cmdSimulator.Text = "Monitor";
            this.cmdSimulator.Click += new System.EventHandler(this.cmdSimulator_Click);
            // 
            // cmdQuit
            // 
            this.cmdQuit.Location = new System.Drawing.Point(104, 200);
            this.cmdQuit.Name = "button1";
            this.cmdQuit.Size = new System.Drawing.Size(75, 23);
            this.cmdQuit.TabIndex = 3;
            this.cmdQuit.Text = "Quit";
            this.cmdQuit.Click += new System.EventHandler(this.Close_Click);
            // 
            // Form1
            // 
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(634, 472);
            this.Controls.Add(this.advancedPanel);
            this.Name = "Form1";
            this.Text = "Form1";
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Form1_MouseDown);
            this.Load += new System.EventHandler(this.Form1_Load);
            this.advancedPanel.ResumeLayout(false);
            this.ResumeLayout(false);

		}

        /// <summary>
        /// Walks a toolhelp process snapshot and returns each entry's executable name; the result
        /// may contain duplicates. A handle whose integer value is zero or negative is treated as
        /// failure and gives an empty array.
        /// </summary>
        private string[] GetProcessNames()
        {
            ArrayList list = new ArrayList();
            IntPtr hSnapshot = CreateToolhelp32Snapshot(TH32CS_SNAPPROCESS, 0);
            if (hSnapshot.ToInt32() > 0)
            {
                try
                {
                    PROCESSENTRY32 processEntry = new PROCESSENTRY32();
                    // dwSize must hold the structure size before Process32First is called.
                    processEntry.dwSize = (uint)Marshal.SizeOf(typeof(PROCESSENTRY32));
                    if (Process32First(hSnapshot, ref processEntry))
                    {
                        do
                        {
                            list.Add(processEntry.szExeFile);
                        } while (Process32Next(hSnapshot, ref processEntry));
                    }
                }
                finally
                {
                    // The finally block closes the snapshot handle even if reading an entry
                    // throws.
                    CloseToolhelp32Snapshot(hSnapshot);
                }
            }
            return (string[])list.ToArray(typeof(string));
        }

        /// <summary>
        /// Starts the system shell (for Windows CE)
        /// </summary>
        private void LaunchSystemShell()
        {
            string appName = "Explorer.exe";
            foreach (string processName in GetProcessNames())
            {
                // The comparison ignores case, so "explorer.exe" in the process list also counts
                // as already running.
                if (string.Compare(appName, processName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return; // already running
                }
            }
            
            // start the process
            System.Diagnostics.Process.Start(appName, string.Empty);
        }
       
        private void Close_Click(object sender, EventArgs e)
		{
            // The instrument is disposed before the shell check and Application.Exit, so it is
            // released on every quit path.
            Instrument.Dispose();
            if (Environment.OSVersion.Platform == PlatformID.WinCE)
            {
                LaunchSystemShell();
            }
            Application.Exit();
		}
		
		// Switch to selected tab.
		public void DisplayTab(TabSelector.Tabs tabIndex) 
		{
		    // Each case hides the other panels. The service panel is shown and hidden through its
		    // own DisplayTab method rather than Visible. Of these three, only the Results tab
		    // shows the footer's complete status.
		    switch (tabIndex) 
		    {
		        case TabSelector.Tabs.Read:
                    resultsTabPanel.Visible = false;
                    serviceTabPanel.DisplayTab(false);
                    readTabPanel.Visible = true;
                    if (readPanelActivated)
                    {
                        UIManager uiManager = UIManager.Instance();
                        // The flag is cleared whether or not the restore ran. A first visit made
                        // while the new-protocol page is visible therefore never restores
                        // protocols.
                        if (!uiManager.IsNewProtocolPageVisible)
                        {
                            uiManager.RestoreAllProtocols();
                            uiManager.DisplayCurrentProtocol();
                        }                        
                        readPanelActivated = false;
                    }
		            footer.HideCompleteStatus = true;
		            break;
		        case TabSelector.Tabs.Results:
                    readTabPanel.Visible = false;
                    serviceTabPanel.DisplayTab(false);
                    resultsTabPanel.Visible = true;
                    // Result files are loaded only when no run is starting or running, so the live
                    // data being shown during a run is not replaced.
                    if (ResultLazyLoadCondition())
                    {
                        int selectedFileIndex = resultsTabPanel.ResultsFileIndex;

                        // don't read the file if already open unless first file loaded on startup.
                        if (resultsTabPanel.LastOpenedResultsFileIndex != selectedFileIndex)
                        {
                            // An index of -1 means no file is selected, so the first-file display
                            // is used. If the selected index equals the last opened index (for
                            // example 2 and 2), nothing is read.
                            if (selectedFileIndex == -1)
                            {
                                // just latest list and no file names
                                resultsTabPanel.DisplayFirstFile(true);
                            }
                            else
                            {
                                resultsTabPanel.ReadDataFile(selectedFileIndex);
                            }
                        }
                    }
                    footer.HideCompleteStatus = false;
		            break;
		        case TabSelector.Tabs.Service:
                    readTabPanel.Visible = false;
                    resultsTabPanel.Visible = false;
                    serviceTabPanel.DisplayTab(true);
		            footer.HideCompleteStatus = true;
		            break;
		        case TabSelector.Tabs.None:
		            break;
		    }
		}
	    
	    /// <summary>
	    /// Returns false only for StartingRun and Running, and true for every other run state.
	    /// </summary>
	    private bool ResultLazyLoadCondition()
	    {
	        bool result = true;
            switch (Instrument.Status.RunState)
            {
                case RunState.StartingRun:
                case RunState.Running:
                    result = false;
                    break;
            }
            return result;
	    }
	    
	    // UIManager Handlers.
		public void CurrentProtocolChanged(Protocol protocol)
		{
		    readTabPanel.DisplayProtocol(protocol);
		}
		
		public void ScriptListChanged()
		{
		    readTabPanel.UpdateScriptingList();
		}

        /// <summary>
        /// The branches handle starting, running, firmware update completion and all other states.
        /// After the branch runs, each of the three panels receives the new status, whatever the
        /// state.
        /// </summary>
        private void InstrumentRunStateChangedHandler(object sender, System.EventArgs e)
        {
            InstrumentStatus status = Instrument.Status;
            if (status.RunState == RunState.StartingRun)
            {
                footer.ShowStopButton(true);
            }
            else if (status.RunState == RunState.Running)
            {
                UIManager uiManager = UIManager.Instance();
                footer.ShowStopButton(true);						// show stop button and finish status field	

                //if the TestResultFileIndex.XML greater than the Max files limit  remove the file
                Instrument.ProtocolFiles.TestResultFileLimit(uiManager.ResultsFilePad.GetDateSortedFiles());

                resultsTabPanel.RunningProtocol = Instrument.Results.ResultsProtocol;
                // Builds a string of '0' characters as long as the well map. For example, a
                // 4-character map gives "0000".
                string zeroWells = new string('0', resultsTabPanel.RunningProtocol.GetCurrProtocolSerobj().WellMap.Length);
                // Switches to the Results tab unless the well map is all zeros and the instrument
                // is neither incubating, shaking nor prompting the user. For example, "0000" with
                // nothing else active stays on the current tab, while "0100" switches.
                if (resultsTabPanel.RunningProtocol.GetCurrProtocolSerobj().WellMap != zeroWells || status.IsIncubating || status.IsShaking || status.IsUserPrompt)
                {
                    uiManager.ActivateTab(TabSelector.Tabs.Results);
                }
            }
            else if (status.RunState == RunState.UpdateComplete)
            {
                UIManager uiManager = UIManager.Instance();
                // Every open dialog is closed, and a buttonless message asks for a power cycle.
                // The footer's stop button is left unchanged in this branch.
                uiManager.Dialog.ForceClose();
                if (downloadDialog != null)
                {
                    downloadDialog.ForceClose();
                }
                uiManager.Dialog.Show("Update", "Firmware update complete, turn instrument off then on", UIControls.DialogButtons.None, null);
            }
            else
            {
                if (status.RunState == RunState.RunComplete)
                {
                    if (Instrument.Status.IsValidResult)
                    {
                        if (!Instrument.SuspendSerialization)
                        {
                            // Results are saved only for a valid result when serialization is not
                            // suspended. The path is the data directory, a backslash, the results
                            // file name and ".xml"; for example, "Run1" becomes "<data
                            // dir>\Run1.xml".
                            XMLUtility.SerializeData(Instrument.ProtocolFiles.GetDataDirectory() + "\\" + Instrument.Status.ResultsFilename + fileExtension, Instrument.PList);
                            if (FlashDrive.Detected)
                            {
                                // copy to flash drive as well
                                try
                                {
                                    // A flash-drive failure is reported in a message box and
                                    // otherwise swallowed, so the run-complete reset below still
                                    // happens.
                                    DirectoryInfo flashFolder = Instrument.ProtocolFiles.GetFlashDataDirectory();
                                    XMLUtility.SerializeData(flashFolder + "\\" + Instrument.Status.ResultsFilename + fileExtension, Instrument.PList);
                                    resultsTabPanel.SaveToCSVFile(Instrument.PList, flashFolder.FullName, Instrument.Status.ResultsFilename);
                                }
                                catch (DirectoryNotFoundException)
                                {
                                    // flash drive may be in read only mode or not plugged in
                                    // don't stop protocol. just inform user and continue
                                    Instrument.MsgBox.MessageDialog("Saving Failed", "USB flash drive not found. Make sure the drive is plugged in." , MessageBoxIcon.Stop);
                                }
                                catch (Exception)
                                {
                                    Instrument.MsgBox.MessageDialog("Saving Failed", "Error saving data in USB flash drive", MessageBoxIcon.Stop);
                                }
                            }
                            // Runs after the internal save and any flash copy attempt, but only
                            // when the data was actually serialized.
                            resultsTabPanel.RunComplete();			// set all data members to the class back to inital state
                        }
                    }
                }

                // Every state other than Busy, Executing and UpdateComplete hides the stop button,
                // including Complete with no valid result.
                footer.ShowStopButton(false);
            }
            
            readTabPanel.InstrumentRunStateChanged(status);
            resultsTabPanel.InstrumentRunStateChanged(status);
            serviceTabPanel.InstrumentRunStateChanged(status);
        }

        /// <summary>
        /// Results data is refreshed on every status event. An error is cleared and the current
        /// action stopped and interrupted before it is classified, so the rest of the method works
        /// on a halted instrument.
        /// </summary>
        private void InstrumentStatusHandler(object sender, System.EventArgs e)
        {
            resultsTabPanel.DataUpdate();
            
            Exception status = Instrument.Status.Error;
            if (status != null)
            {
                Instrument.ClearError();
                Instrument.StopAction();
                Instrument.InterruptAction(true);
                UIManager uiManager = UIManager.Instance();
                
                // Type tests use exact GetType equality, so subclasses of these exceptions fall
                // through to the message switch and then the general error dialog.
                if (status.GetType() == typeof(Beltetro.LLC.Client.InstrumentAbortException))
                {
                    // ignore, not really an unexpected error.
                    return;
                }
                else if (status.GetType() == typeof(Beltetro.LLC.Client.InstrumentErrorException))
                {
                    Instrument.MsgBox.MessageDialog("Instrument Problem", (status as Beltetro.LLC.Client.InstrumentErrorException).Message , MessageBoxIcon.Hand);
                    UpdateStartButton();
                    return;
                }
                else
                {
                    // Messages are matched as exact strings. Any message not listed here goes on
                    // to the generic error dialog below.
                    switch (status.Message)
                    {
                        case "No port selected":
                            return;
                        case "Control Disabled":
                            // show external hardware form
                            ShowExternalControl();
                            return;
                        case "No plate detected":
                            // The panels receive the current status before the message appears, so
                            // their controls reflect the failed start.
                            readTabPanel.InstrumentRunStateChanged(Instrument.Status);
                            resultsTabPanel.InstrumentRunStateChanged(Instrument.Status);
                            Instrument.MsgBox.MessageDialog("Start Problem", "No plate in instrument", MessageBoxIcon.Hand);
                            return;
                        case "Instrument Busy":
                            Instrument.MsgBox.MessageDialog("Start Problem", "Instrument Busy", MessageBoxIcon.Hand);
                            return;
                        case "Update Required":
                            UpdateLDF();
                            return;
                    }
                }

                // Open dialogs, including a firmware download dialog if one exists, are closed so
                // that the error dialog is not hidden behind them.
                uiManager.Dialog.ForceClose();
                if (downloadDialog != null)
                {
                    downloadDialog.ForceClose();
                }
                Instrument.MsgBox.ErrorDialog("Instrument Problem", status.Message, status);
                return;
            }

            // The door state is tested only when the status carries no error.
            pmtDoorMonitor.TestDoorState();
        }
        
        public void UpdateStartButton()
        {
            readTabPanel.UpdateStartButton();
        }
        
        /// <summary>
        /// The heater state appears in two places, so both the read tab's incubation panel and the
        /// service tab's heater button are refreshed.
        /// </summary>
        public void UpdateHeaterRelatedControls()
        {
            readTabPanel.incubationPanel.UpdateDisplay();
            serviceTabPanel.UpdateHeaterButton();
        }

        public void CopySelectedFiles()
        {
            resultsTabPanel.CopyResults();
        }
        
        /// <summary>
        /// Shows the external control dialog, then saves UserInterface/Enabled as true before the
        /// instrument is reinitialized.
        /// </summary>
        private void ShowExternalControl()
        {
            ExternalDialog extDialog = new ExternalDialog();
            extDialog.ShowScreen();
            Beltetro.LLC.Client.ConfigSettings.Application.SetValue("UserInterface","Enabled", true);
            Beltetro.LLC.Client.ConfigSettings.Application.Save();
            Instrument.Initialize();
        }
        
        private void UpdateLDF()
        {
            // check to see if LDF files are present
            // if so send them and set the config option to ignore
            DialogFrm updateDialog = new DialogFrm();
            Update updater = new Update();
            // Only a null result counts as "no files". An empty array takes the timer path and is
            // fetched and sent again when the timer fires.
            System.IO.FileInfo[] ldfFiles = updater.GetLDFFiles();
            
            // show Update dialog indicating that an updates is required but no files found
            if (ldfFiles == null)
            {
                updateDialog.Show("Update", "No LDF files found to update", -1, UIControls.DialogButtons.OK, null);
                // With no files, LDFUpdate is switched off and saved before reinitializing, so the
                // update path is not requested again through that setting.
                Beltetro.LLC.Client.ConfigSettings.Application.SetValue("UserInterface","LDFUpdate", false);
                Beltetro.LLC.Client.ConfigSettings.Application.Save();
                Instrument.Initialize();
                return;
            }

            // now show Dialogue form
            UIManager uiManager = UIManager.Instance();
            uiManager.ShowMainForm(true);
            uiManager.Dialog.Modal = true;
            // The modal "Preparing" dialog's Cancel button is wired to cmdCancel_Action, which can
            // stop the pending timer.
            uiManager.Dialog.Show("Update","Preparing to update firmware",UIControls.DialogButtons.Cancel, cmdCancel_Action);

            // wait 10 seconds for firmware to get turned on and then update
            startUpdateTimer = new System.Windows.Forms.Timer();
            // 10000 ms gives the 10 second wait before the files are sent.
            startUpdateTimer.Interval = 10000;
            startUpdateTimer.Tick += new EventHandler(startUpdateTimer_Tick);
            startUpdateTimer.Enabled = true;
        }

        /// <summary>
        /// Acts only while the start timer is still enabled. After the timer has ticked it is
        /// disabled, so Cancel then does nothing.
        /// </summary>
        private void cmdCancel_Action(System.Object sender, EventArgs e)
        {
            if (startUpdateTimer != null && startUpdateTimer.Enabled)
            {
                startUpdateTimer.Dispose();
                Beltetro.LLC.Client.ConfigSettings.Application.SetValue("UserInterface", "LDFUpdate", false);
                Beltetro.LLC.Client.ConfigSettings.Application.Save();
                Instrument.Initialize();
            }
        }
        
        private void startUpdateTimer_Tick(object sender, EventArgs e)
        {
            // Disabling and disposing the timer first makes this handler run only once per update.
            startUpdateTimer.Enabled = false;
            startUpdateTimer.Dispose();

            // change dialog to show progress
            UIManager uiManager = UIManager.Instance();
            uiManager.Dialog.ForceClose();
            
            // since the download happens in a thread, need to start the
            // progress dialog in a timer or it will freeze
            progressTimer = new System.Windows.Forms.Timer();
            progressTimer.Interval = 1000;
            progressTimer.Tick += new EventHandler(progressTimer_Tick);
            progressTimer.Enabled = true;
            downloadDialog = new ProgressDialog();
            downloadDialog.SetParent(this);
            downloadDialog.Modal = true;
            // The bar is driven by the one second progress timer, so it fills after 80 ticks,
            // about 80 seconds, and then holds at 80 until the dialog closes.
            downloadDialog.progressBar.Maximum = 80;
            downloadDialog.progressBar.Value = 0;
            downloadDialog.Show("Update", "Firmware update in progress",UIControls.DialogButtons.None, cmdComplete_Action);

            Update updater = new Update();
            // The LDF file list is fetched again here rather than reused from UpdateLDF.
            System.IO.FileInfo[] ldfFiles = updater.GetLDFFiles();
            // Sending the files starts the download; completion is reported as the UpdateComplete
            // run state, whose handler closes this dialog.
            Instrument.SendFiles(ldfFiles);
        }

        /// <summary>
        /// Advances the bar by one and stops at the maximum. For example, 79 becomes 80, and at 80
        /// the next value of 81 is rejected, so the bar stays full while the timer keeps ticking.
        /// </summary>
        private void progressTimer_Tick(object sender, EventArgs e)
        {
            int progress = downloadDialog.progressBar.Value + 1;
            if (progress <= downloadDialog.progressBar.Maximum)
            {
                downloadDialog.progressBar.Value = progress;
            }
        }
        
        /// <summary>
        /// Callback given to the progress dialog. It disposes the progress timer, which otherwise
        /// keeps ticking.
        /// </summary>
        private void cmdComplete_Action(System.Object sender, EventArgs e)
        {
            progressTimer.Dispose();
        }

        private void Form1_MouseDown(object sender, MouseEventArgs e)
        {
            // grrr windows insists on passing on input key beeps to the screen so manually bypass 
            Sounds sound = new Sounds();
            // Runs on every mouse press that lands on the form itself rather than on a child
            // control.
            sound.Miss();
        }
     
        private void mouseCursorButton_Click(object sender, EventArgs e)
        {
            try
            {
                // Any exception from toggling the cursor is shown in a warning box with the
                // exception type name as the caption.
                MouseCursor.Visible = !MouseCursor.Visible;
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, ex.GetType().Name, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
        }
        
        private void UpdateAdvancedPanel()
        {
            // Settings are reloaded before reading, and a missing Simulator key reads as false.
            // The PMT box is checked only when the PMT state is Activated.
            FlashSettings.Advanced.Load();
            bool simulator = (bool)FlashSettings.Advanced.GetValue("Advanced", "Simulator", false);
            chkSimulator.Checked = simulator;
            chkPMTActive.Checked = (Instrument.Status.PMTState == PMTState.Activated) ? true : false;
        }

        public void ShowAdvancedPanel(bool state)
        {
            // sync checkbox status with PMT state when panel is opened.
            if (state)
            {
                chkPMTActive.Checked = (Instrument.Status.PMTState == PMTState.Activated) ? true : false;
                // The PMT checkbox is enabled only when LumoAvailable is true. Hiding the panel
                // leaves both checkboxes as they were.
                chkPMTActive.Enabled = (Instrument.Status.LumoAvailable == false) ? false : true;
            }
            advancedPanel.Visible = state;
        }

        private void cmdSimulator_Click(object sender, EventArgs e)
        {
            // hide the Microplate CE window and open the simulator client
            Instrument.ShowClientForm(true);
        }

        /// <summary>
        /// Each change is written to the advanced settings and saved before the instrument is
        /// reinitialized, so every toggle triggers a full reinitialization.
        /// </summary>
        private void chkSimulator_CheckStateChanged(object sender, EventArgs e)
        {
            // set the simulator parameter
            FlashSettings.Advanced.Load();
            FlashSettings.Advanced.SetValue("Advanced", "Simulator", chkSimulator.Checked);
            FlashSettings.Advanced.Save();
            
            // reinitialize the instrument
            Instrument.Initialize();
        }


	}
}
