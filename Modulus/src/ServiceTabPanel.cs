/*
 * Builds and runs the service tab of the instrument's touch-screen UI. The tab has two columns of
 * buttons: an information column on the left and a settings column on the right. Buttons are
 * stacked by NextButtonLoc, so the order of the Create calls sets the layout. Button handlers talk
 * to the static Instrument class, to config settings, to the flash drive and to the results tab.
 * Instrument run-state changes show, hide or deactivate the controls that must not be used during
 * a run. Flash-drive events can add an Advanced button later and trigger a calibration check.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Drawing;
using UIControls;
using Beltetro.Instrument;
using Beltetro.LLC.Client;
using Beltetro.LLC.Structures;

namespace Modulus
{
	/// <summary>
	/// Panel for the service tab; it paints two copies of the sub-panel art and places its controls
	/// over them.
	/// </summary>
	public class ServiceTabPanel : Panel
	{
		/// <summary>
		/// Selects which column NextButtonLoc advances: info is the left column and setting is the
		/// right.
		/// </summary>
		enum BtnClass {info, setting}

		ServiceHeader serviceHeader;
		Bitmap subPanelArt;
		/// <summary>
		/// Horizontal gap from the left edge to the first sub-panel image in OnPaintBackground.
		/// </summary>
		const int panelGap = 10;
		/// <summary>
		/// Vertical position at which both sub-panel images are drawn.
		/// </summary>
		const int panelTop = 56;
		const int buttonsTop = 75;
		/// <summary>
		/// Vertical step between stacked buttons, added before each position is handed out.
		/// </summary>
		const int vertBtnSpace = 55;
		const int buttonsLeft = 30;
		const int rightButtonsLeft = 347;
		/// <summary>
		/// Running position of the left column; each NextButtonLoc call adds vertBtnSpace to Y
		/// first, so the first info button lands at Y 75 (20 + 55), matching buttonsTop.
		/// </summary>
		Point infoBtnsLoc = new Point(buttonsLeft,20);
		/// <summary>
		/// Running position of the right column, advanced the same way as infoBtnsLoc.
		/// </summary>
		Point settingBtnsLoc = new Point(rightButtonsLeft, 20);

		/// <summary>
		/// Shared grey used behind buttons and labels so they blend with the sub-panel art.
		/// </summary>
		Color subPanelBackColor = Color.FromArgb(210, 210, 210); 
		TouchButton cmdSound;
		PlainButton cmdAlign;
		PlainButton cmdAdvanced;
		TouchButton cmdExternal;
		TouchButton cmdDetails;
		TouchButton cmdCopyLog;
		ComboBox portComboBox;
		ComboBox localeSelectorComboBox;
		Label portLabel;
		Label localeLabel;
		TouchButton cmdUpdate;
		TouchButton cmdDelete;
		TouchButton cmdHeater;
		NumberSettingControl cmdTargetTemp;
		/// <summary>
		/// Created with the panel itself, so CreateDetailsButton can configure it before any button
		/// exists.
		/// </summary>
		SerialNoPad detailsPad = new SerialNoPad();
		TouchButton cmdAdjust;


		public ServiceTabPanel(Control parent)
		{
			// Parent is set first because later steps (detailsPad.SetParent, the casts to Form1)
			// read it.
			Parent = parent;

			MouseDown += new MouseEventHandler(ServiceTabPanel_MouseDown);

			// Static instrument event; its handler writes cmdHeater, which is assigned later in
			// CreateControls.
			Beltetro.Instrument.Instrument.HeaterActivationChange += new Beltetro.Instrument.Instrument.HeaterActivationChangeHandler(Instrument_HeaterActivationChange);
			AdvancedMonitor();

			// version panel
			serviceHeader = new ServiceHeader(this, 0, 0);

			// load boiler
			subPanelArt = new Bitmap(Resource.ResourceImage("ServiceSubPanel.png"));

			// Creation order decides the vertical slots; see NextButtonLoc.
			CreateControls();
		}

		/// <summary>
		/// Only turns the heater toggle off when the instrument reports it deactivated; it never
		/// turns it on.
		/// </summary>
		private void Instrument_HeaterActivationChange()
		{
			 if(Beltetro.Instrument.Instrument.Status.HeaterState == HeaterState.Deactivated)
			 {
				cmdHeater.State = false;
			 }
		}

		/// <summary>
		/// Subscribes to flash-drive state changes so Advanced and Update features can appear when
		/// a drive is inserted.
		/// </summary>
		private void AdvancedMonitor() 
		{
			UIManager ui = UIManager.Instance();
			ui.FlashStateChanged +=new EventHandler(FlashStatusHandler);

		}

		/// <summary>
		/// Runs on every flash state change; both null checks keep each button from being created
		/// twice.
		/// </summary>
		private void FlashStatusHandler(object sender, EventArgs e) 
		{
			// CreateAdvancedButton reads the Advanced/Enabled setting from the drive itself, so
			// with the setting off cmdAdvanced stays null and the check repeats on the next event.
			if( (cmdAdvanced == null) && FlashDrive.Detected) 
			{
				CreateAdvancedButton();
			}
			if((cmdUpdate == null) &&  FlashDrive.Detected) 
			{
				FlashSettings.Advanced.Load();
				if((bool)FlashSettings.Advanced.GetValue("Advanced", "Enabled", false)) 
				{
					CreateUpdateButton();
					// Applies the current run state right away so visibility of the new button
					// matches a run already in progress.
					InstrumentRunStateChanged(Beltetro.Instrument.Instrument.Status);
				}
			}

			// Whenever a drive is present after a state change, the instrument's calibration is
			// checked.
			if(FlashDrive.Detected)
				Beltetro.Instrument.Instrument.CheckCalibration();
		}

		/// <summary>
		/// Left column gets Details, CopyLog, Delete, Heater at Y 75, 130, 185, 240; right column
		/// gets Sound, Locale, Adjust, Update, External at 75, 130, 185, 240, 295 before their own
		/// offsets. CreateTargetTempButton takes no slot but needs cmdHeater to exist.
		/// </summary>
		private void CreateControls()
		{
			CreateDetailsButton();
			CreateCopyLogButton();
			CreateDeleteButton();
			CreateHeaterButton();
			CreateTargetTempButton();
			CreateSoundButton();
			CreateLocaleSelector();
			CreateAdjustButton();
			CreateUpdateButton();
			CreateExternalButton();
		}

		private void CreateUpdateButton()
		{
			cmdUpdate = CreateSubPanelButton(NextButtonLoc(BtnClass.setting), "UpdateBtnNormal.png", "UpdateBtnDown.png", "Software Update", new EventHandler(cmdUpdate_Action));
			// Starts hidden; InstrumentRunStateChanged makes it visible when no run is active.
			cmdUpdate.Visible = false;
			Controls.Add(cmdUpdate);
		}

		private void cmdUpdate_Action(object sender, EventArgs e)
		{
			Update upd = new Update();
			upd.ConfirmUpdate(true);
		}

		private void CreateAdjustButton()
		{
			cmdAdjust = CreateSubPanelButton(NextButtonLoc(BtnClass.setting), "CalendarBtnNormal.png", "CalendarBtnDown.png", "Set Time & Date", new EventHandler(cmdAdjust_Action));
			// Notify is set to true here, unlike the default of false that CreateSubPanelButton
			// applies.
			cmdAdjust.Notify = true;
			Controls.Add(cmdAdjust);
		}

		private void cmdAdjust_Action(object sender, EventArgs e)
		{
			DateTimeDialog dlg = new DateTimeDialog();
			dlg.SetParent(Parent);
			// changed_Action runs when the dialog reports a change, so the header clock is
			// refreshed.
			dlg.Show(new System.EventHandler(changed_Action));
		}

		private void changed_Action(object sender, EventArgs e)
		{
			// Refresh service header
			serviceHeader.UpdateDateTimeLabel();
		}

		private void CreateCopyLogButton()
		{
			cmdCopyLog = CreateSubPanelButton(NextButtonLoc(BtnClass.info), "FlashBtnNormal.png", "FlashBtnDown.png", "Copy Event Log", new EventHandler(cmdCopyLog_Action));
			
			Controls.Add(cmdCopyLog);
		}

		private void CreateHeaterButton()
		{
			cmdHeater = CreateSubPanelButton(NextButtonLoc(BtnClass.info), "HeatNormal.png", "HeatDown.png", "Activate Heater", new EventHandler(cmdHeater_Action));
			// Non-momentary so the button works as an on/off toggle whose State drives
			// cmdHeater_Action.
			cmdHeater.Momentary = false;
			cmdHeater.Notify = true;
			Controls.Add(cmdHeater);
		}

		/// <summary>
		/// Sends the setpoint and heater state to the instrument based on the toggle position, and
		/// reverts the toggle if the instrument refuses.
		/// </summary>
		private void cmdHeater_Action(object sender, EventArgs e)
		{
			if(Beltetro.Instrument.Instrument.CheckConnected()) 
			{
				try 
				{
					if(cmdHeater.State)
					{
						// Setpoint comes from the target-temperature control's text, e.g. "20"
						// becomes 20.0F, before the heater is activated.
						Beltetro.Instrument.Instrument.SetTemperature(Convert.ToSingle(cmdTargetTemp.Text));
						Beltetro.Instrument.Instrument.HeaterStatus(HeaterState.Activated);
						Beltetro.Instrument.Instrument.TargetTemp = Convert.ToSingle(cmdTargetTemp.Text);
					}
					else
					{
						// Switching off sends a zero setpoint as well as the deactivate command.
						Beltetro.Instrument.Instrument.SetTemperature(0.0F);
						Beltetro.Instrument.Instrument.HeaterStatus(HeaterState.Deactivated);
					}
				}
				catch(InvalidOperationException)
				{
					// An InvalidOperationException is shown as "Instrument Busy" and the toggle is
					// flipped back to match the instrument.
					cmdHeater.State = !cmdHeater.State;
					Beltetro.Instrument.Instrument.MsgBox.MessageDialog("Instrument Error", "Instrument Busy", MessageBoxIcon.Error );
				}
			}
			// Even without a connection, the toggle is forced off when no instrument is detected.
			if(Beltetro.Instrument.Instrument.Status.RunState == RunState.NotDetected && cmdHeater.State)
			{
				cmdHeater.State = false;
			}
			Parent.Refresh();
		}

		private void CreateTargetTempButton()
		{
			UIManager ui = UIManager.Instance();
			// Positioned 180 pixels right of the heater button on the same row, so cmdHeater must
			// already exist.
			cmdTargetTemp = new NumberSettingControl((EditPad)ui.NumPad, 
				new Point(cmdHeater.Left + 180,cmdHeater.Top),"","°C");
			cmdTargetTemp.EditedAction += new SettingControl.EditedEventHandler(cmdTargetTemp_Action);
			// Range 5–45 °C in 0.1 steps with 20 as the start value; the warning text in
			// cmdTargetTemp_Action repeats these limits.
			cmdTargetTemp.MinValue = 5f;
			cmdTargetTemp.MaxValue = 45f;
			cmdTargetTemp.StepValue = 0.1f;
			cmdTargetTemp.Text = "20";
			Controls.Add(cmdTargetTemp);
		}

		/// <summary>
		/// Runs after an edit; out-of-range input has already been replaced, and the replacement is
		/// reported.
		/// </summary>
		private void cmdTargetTemp_Action(object sender, SettingControl.LimitsEventArgs le )
		{
			if (le.OutOfLimits)
			{
				Beltetro.Instrument.Instrument.MsgBox.MessageDialog("Temperature Error", string.Format("Changed {0} to {1} \r\n\r\nRange 5-45 °C, in steps of " +
					0.1.ToString() + " °C", le.EditValue, le.ReplaceValue), MessageBoxIcon.Warning); 
			}
			// A new setpoint is only sent while the heater toggle is on and the instrument is
			// connected.
			if(cmdHeater.State && Beltetro.Instrument.Instrument.CheckConnected()) 
			{
				Beltetro.Instrument.Instrument.SetTemperature(Convert.ToSingle(cmdTargetTemp.Text));
				Beltetro.Instrument.Instrument.TargetTemp = Convert.ToSingle(cmdTargetTemp.Text);
			}
		}

		/// <summary>
		/// Write-only; it affects just the Details and Adjust buttons.
		/// </summary>
		public bool InActive
		{
			set
			{
				cmdDetails.InActive = value;
				cmdAdjust.InActive = value;
			}
		}

		private void CreateDeleteButton()
		{
			cmdDelete = CreateSubPanelButton(NextButtonLoc(BtnClass.info), "DeleteBtnNormal.png", "DeleteBtnDown.png", "Delete Archive", new EventHandler(cmdDelete_Action));
			Controls.Add(cmdDelete);
		}

		/// <summary>
		/// Offers to copy archived results to USB before deleting them, then deletes after
		/// confirmation.
		/// </summary>
		private void cmdDelete_Action(object sender, EventArgs e)
		{
			ProtocolFileManager dataFilePad = new ProtocolFileManager();
			FileInfo[] dataFiles = dataFilePad.GetArchiveFiles();
			DialogFrm dialogFrm = new DialogFrm();
			// The file count is shown in the prompt, e.g. "All 12 archived files..." for twelve
			// archive files; the result is read right after Show returns.
			dialogFrm.Show( "Delete Archive", " All " + dataFiles.Length + " archived files will be PERMANENTLY deleted. Do you want to transfer the files to USB Flash Drive first?", -1, DialogButtons.YesNoCancel, new EventHandler(SaveResults));

			
			if(dialogFrm.DialogResult == DialogResult.Yes)
			{
				// Yes routes the copy through the results tab, flagging it so it knows the request
				// came from the service tab.
				ResultsTabPanel resultsTab = ((Form1)Parent).ResultsTab;
				resultsTab.deleteOnServiceTab = true;
				resultsTab.copyAll = true;
				UIManager ui = UIManager.Instance();
				resultsTab.dataFiles = ui.ResultsFilePad.GetDateSortedFiles();
				resultsTab.CopyResults();
				
				// Deletion only follows if the flag is still set once CopyResults has returned.
				if(resultsTab.deleteOnServiceTab)
				{
					DeleteArchiveFiles();
					ShowDeleteComplete();
				}
				resultsTab.deleteOnServiceTab = false;
			}
			else 
			{
				// Any answer other than Yes, Cancel included, leads to a second OK/Cancel
				// confirmation.
				dialogFrm.Show( "Delete Archive", "Permanently delete all Archived Results Files", -1, DialogButtons.OKCancel, new EventHandler(SaveResults));

				if(dialogFrm.DialogResult == DialogResult.OK)
				{
					DeleteArchiveFiles();
					ShowDeleteComplete();
				}
			}
		}

		/// <summary>
		/// Fetches the archive list again instead of reusing the one shown in the prompt.
		/// </summary>
		private void DeleteArchiveFiles()
		{
			ProtocolFileManager dataFilePad = new ProtocolFileManager();
			FileInfo[] dataFiles = dataFilePad.GetArchiveFiles();

			UIManager ui = UIManager.Instance();
			Dialog dialog = ui.Dialog;
			dialog.Modal = true;
			dialog.Show("Delete Archive", "Deleting all archived files", DialogButtons.None, null);
			// Lets the button-less progress dialog paint before the blocking delete loop runs on
			// the UI thread.
			Application.DoEvents();
			
			for (int i = 0; i < dataFiles.Length; i++)
			{
				dataFiles[i].Delete();
			}
		}

		private void ShowDeleteComplete()
		{
			UIManager ui = UIManager.Instance();
			Dialog dialog = ui.Dialog;
			dialog.Modal = true;
			dialog.Show("Delete Results", "Archived results deleted.", DialogButtons.OK, null);
		}

		private void SaveResults( object sender, EventArgs e)
		{;}


		/// <summary>
		/// Shared factory for the sub-panel buttons: press-activated, momentary, Tahoma 14, grey
		/// back colour, and Notify off. Callers change these settings afterwards where needed.
		/// </summary>
		private TouchButton CreateSubPanelButton(Point location, string normalArt, string downArt, string label, EventHandler action)
		{
			TouchButton cmdButton = new TouchButton();
			cmdButton.SettingLocation = location;
			cmdButton.Art = new TouchButtonArt(normalArt, downArt, "");
			cmdButton.Activation = TouchButton.ActivationState.OnPress;
			cmdButton.Momentary = true;
			cmdButton.SetFont(new Font("Tahoma", 14, FontStyle.Regular));
			cmdButton.DownTextColor = Color.Black;
			cmdButton.PostLabel = label;
			cmdButton.UseBackColor = true;
			cmdButton.BackColor = subPanelBackColor;
			cmdButton.Notify = false;
			cmdButton.Action += action;
			return cmdButton;
		}

		/// <summary>
		/// With no drive present, WaitForFlash is given CopyLogs as the operation to run.
		/// </summary>
		private void cmdCopyLog_Action(object sender, EventArgs e)
		{
			if(FlashDrive.Detected)
			{
				CopyLogs();
			}
			else
			{
				WaitForFlash wait = new WaitForFlash("Copy Log File", "");
				wait.ShowDialog(new WaitForFlash.Operation(CopyLogs));
			}
		}

		/// <summary>
		/// Copies event logs, serial logs and ConfigSettings.xml to the flash drive root,
		/// overwriting existing files of the same name, and reports the outcome in a message box.
		/// </summary>
		private void CopyLogs()
		{

			DirectoryInfo flash_root = new DirectoryInfo(FlashDrive.Root);

			// The executable's location is taken from the assembly CodeBase URI and turned into a
			// local path.
			Uri exe = new Uri(Assembly.GetExecutingAssembly().GetName().CodeBase);
			// get directory of .exe assembly
			string dir = Path.GetDirectoryName(exe.LocalPath);
			// the logs folder only exists once log4net has written to it; without it there are no logs to copy
			DirectoryInfo soft_root = Directory.CreateDirectory(dir + AppConstants.LogsPath);
			// Only files whose names start with "EventLog" are taken as event logs.
			FileInfo[] logArray = soft_root.GetFiles("EventLog*");

			FileInfo configSettings = new FileInfo(Path.Combine(Beltetro.LLC.Client.ConfigSettings.ConfigPath, "ConfigSettings.xml"));

			// serial logs are copied too if present
			FileInfo[] serialLogArray = soft_root.GetFiles("*SerialLog*");

			UIManager ui = UIManager.Instance();

			try
			{
				// Wait cursor is shown during the copy; every exit path below restores it.
				MouseCursor.Visible = true;
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
				for (int i = 0; i < logArray.Length; i++)
				{
					string destination_path = flash_root.FullName + @"\" + logArray[i].Name;
					logArray[i].CopyTo(destination_path, true);
				}
				for (int j = 0; j < serialLogArray.Length; j++)
				{
					string destination_path = flash_root.FullName + @"\" + serialLogArray[j].Name;
					serialLogArray[j].CopyTo(destination_path, true);
				}
				if(configSettings.Exists)
				{
					configSettings.CopyTo(flash_root.FullName + @"\" + configSettings.Name, true);
				}
				MouseCursor.Visible = false;
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
				Beltetro.Instrument.Instrument.MsgBox.MessageDialog("Copy Log File", "Log file(s) copied to flash drive", MessageBoxIcon.Information);
			}
			catch(DirectoryNotFoundException)
			{
				MouseCursor.Visible = false;
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
				Beltetro.Instrument.Instrument.MsgBox.MessageDialog("Copy Log File Failed", "USB flash drive not found. Make sure the drive is plugged in.", MessageBoxIcon.Error);
			}
			catch(Exception ex)
			{
				MouseCursor.Visible = false;
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
				Beltetro.Instrument.Instrument.MsgBox.ErrorDialog("Copy Log File Failed", "Error during file copy.", ex);
				log4net.ILog logger = log4net.LogManager.GetLogger(typeof(ServiceTabPanel));
				if (logger.IsErrorEnabled) 
				{
					logger.Error("USB Copy Log Error", ex);
				}
			}
		}

		//===============================================
		// Builds version string from current build
		private string BuildVersionString()
		{
			string sPlatform = "";
			// Platform version comes from the registry, with an empty string as the default when
			// the value is absent.
			sPlatform =(string)Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\OEMInfo", "Version", "");
			// Without a platform value only the application version is returned; otherwise both
			// are shown.
			if(sPlatform == "")
				return string.Format("{0}", "3.1.3 (Rev 11073)");
			else
				return string.Format("{0}    Platform: {1}", "3.1.3 (Rev 11073)", sPlatform);
		}


		private void CreateSoundButton()
		{
			Point p = NextButtonLoc(BtnClass.setting);
			// Nudged 3 pixels down within its slot, e.g. Y 78 instead of 75.
			p.Y+=3;
			cmdSound = CreateSubPanelButton(p, "SoundBtnNormal.png", "SoundBtnDown.png", "Sound On/Off", new EventHandler(cmdSound_Action));
			cmdSound.Momentary = false;
			cmdSound.Notify = true;

			Controls.Add(cmdSound);
			// Toggle State mirrors Sounds.SoundsOff, so pressed means sound is off.
			cmdSound.State = Sounds.SoundsOff;
		}

		private void cmdSound_Action(object sender, EventArgs e)
		{
			// The new toggle state is applied and then persisted under UserInterface/SoundOff.
			Sounds.SoundsOff = ((TouchButton)sender).State;

			// Save state to config settings
			Beltetro.LLC.Client.ConfigSettings.Application.Load();
			Beltetro.LLC.Client.ConfigSettings.Application.SetValue("UserInterface", "SoundOff", Sounds.SoundsOff);
			Beltetro.LLC.Client.ConfigSettings.Application.Save();
		}

		private void CreateAlignButton()
		{
			cmdAlign = new PlainButton(NextButtonLoc(BtnClass.setting), "BodyBtnNormal.png", "BodyBtnDown.png", "Calibrate", new EventHandler(cmdAlign_Action));
			Controls.Add(cmdAlign);
		}
		private void cmdAlign_Action(object sender, EventArgs e)
		{
			try
			{
				TouchScreen.Calibrate();
			}
			catch(Exception ex) // don't crash
			{
				MessageBox.Show(ex.Message,ex.GetType().Name, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
			}
		}

		/// <summary>
		/// Added only if the flash drive's Advanced/Enabled setting is true; it takes the next
		/// left-column slot.
		/// </summary>
		private void CreateAdvancedButton()
		{
			FlashSettings.Advanced.Load();
			if((bool)FlashSettings.Advanced.GetValue("Advanced", "Enabled", false)) 
			{
				cmdAdvanced = new PlainButton(NextButtonLoc(BtnClass.info), "BodyBtnNormal.png", "BodyBtnDown.png", "Advanced", new EventHandler(cmdAdvanced_Action));
				// Toggle, so its State decides whether the advanced panel is shown or hidden.
				cmdAdvanced.Momentary = false;
				Controls.Add(cmdAdvanced);
			}
		}

		private void cmdAdvanced_Action(object sender, EventArgs e)
		{
			ShowPanel(((TouchButton)sender).State);
		}

		private void CreateExternalButton()
		{
			cmdExternal = CreateSubPanelButton(NextButtonLoc(BtnClass.setting), "PCBtnNormal.png", "PCBtnDown.png", "External PC Control", new EventHandler(cmdExternal_Action));
			Controls.Add(cmdExternal);
		}

		/// <summary>
		/// Turns off the UserInterface/Enabled setting, saves it and reinitialises the instrument
		/// connection.
		/// </summary>
		private void cmdExternal_Action(object sender, EventArgs e)
		{
			Beltetro.LLC.Client.ConfigSettings.Application.SetValue("UserInterface", "Enabled", false);
			Beltetro.LLC.Client.ConfigSettings.Application.Save();
			Beltetro.Instrument.Instrument.Initialize();
		}

		private void ShowPanel(bool state)
		{
			((Form1)Parent).ShowAdvancedPanel(state);
		}

		private void CreateDetailsButton()
		{
			// The pad is attached to the parent form, not this panel, and opens at a fixed
			// position.
			detailsPad.SetParent(Parent);
			detailsPad.Location = new Point(110, 95);
			detailsPad.ClosedAction += new EventHandler(detailsPad_ClosedAction);

			Point p = NextButtonLoc(BtnClass.info);
			cmdDetails = CreateSubPanelButton(p, "InfoBtnNormal.png", "InfoBtnDown.png", "Information", new EventHandler(cmdDetails_Action));
			cmdDetails.Momentary = false;
			cmdDetails.DownTextColor = Color.Black;
			Controls.Add(cmdDetails);
		}
		
		/// <summary>
		/// When the pad closes, modal mode is released and the Information toggle is reset.
		/// </summary>
		private void detailsPad_ClosedAction(object sender, EventArgs e)
		{
			ButtonManager.ModalControl(detailsPad, false);
			cmdDetails.State = false;
		}

		/// <summary>
		/// Toggles the details pad: closes it if visible, otherwise fills it, makes it modal and
		/// shows it.
		/// </summary>
		private void cmdDetails_Action(object sender, EventArgs e)
		{
			if(detailsPad.Visible)
			{
				detailsPad.Close();
			}
			else
			{
				SetValues();
				ButtonManager.ModalControl(detailsPad, true);
				detailsPad.ShowPad();
			}
		}
		
		/// <summary>
		/// Clears the pad and fills it with version and serial-number details. Only the version is
		/// set when no instrument config exists.
		/// </summary>
		private void SetValues()
		{
			detailsPad.ClearAll();
			detailsPad.UIValue.Text = BuildVersionString();
			InstrumentConfig conf = Beltetro.Instrument.Instrument.Config;
			if( conf != null)
			{
				string snFormat = "SN:{0}";
				detailsPad.ModulusValue.Text = string.Format(snFormat, conf.Instrument.sn);
				detailsPad.LLCValue.Text = "";

				detailsPad.FWValue.Text = string.Format("{0} (Rev {1})  {2}", 
					conf.Controller.fw_id, conf.Controller.fw_rev, conf.LoaderVersion);

				detailsPad.FPGAValue.Text = string.Format("{0}", 
					conf.Controller.fp_rev);
				detailsPad.NVRAMValue.Text = string.Format("{0}", 
					conf.Controller.nv_rev);
		
				try
				{
					if(Beltetro.Instrument.Instrument.Status.FluoroAvailable) // Fluo available on startup
					{
						HD_FLUO fluo = Beltetro.Instrument.Instrument.GetFluoParams();
						detailsPad.FluoValue.Text = string.Format(snFormat, fluo.hsn);
						// The filter line is left empty when the module reports "NOFILTER".
						if(fluo.fsg != "NOFILTER") 
						{
							// Output looks like "SN:<filter serial> <filter value>".
							detailsPad.FilterValue.Text = string.Format(snFormat+" {1}",fluo.fsn, fluo.fsg);
						}
					}
					if(Beltetro.Instrument.Instrument.Status.LumoAvailable)
					{
						HD_LPMT lumo_hd = Beltetro.Instrument.Instrument.GetLPMTParams();
						detailsPad.LumValue.Text = string.Format(snFormat, lumo_hd.sn);
					}
					if(Beltetro.Instrument.Instrument.Status.AbsAvailable)
					{
						HD_ABSB abs_hd = Beltetro.Instrument.Instrument.GetABSBParams();
						detailsPad.AbsValue.Text = string.Format(snFormat, abs_hd.sn);
					}
				}
				catch
				{
					detailsPad.FilterValue.Text = "Not available,instrument busy";
				}

			}
		}

		/// <summary>
		/// Saves the chosen serial port and reinitialises the instrument so the new port takes
		/// effect.
		/// </summary>
		private void portComboBox_SelectedValueChanged(object sender, EventArgs e)
		{
			// Save state to config settings
			Beltetro.LLC.Client.ConfigSettings.Application.Load();
			Beltetro.LLC.Client.ConfigSettings.Application.SetValue("Communications", "SerialPort", portComboBox.Text);
			Beltetro.LLC.Client.ConfigSettings.Application.Save();

			Beltetro.Instrument.Instrument.Initialize();
		}

		private void CreatePortLabel()
		{
			portLabel = new Label();
			portLabel.Font = new Font("Tahoma", 14, FontStyle.Regular);
			portLabel.BackColor = subPanelBackColor;
			portLabel.Size = new Size(156,23);
			// Label sits directly right of the port combo box, so the combo box must exist first.
			portLabel.Location = new Point(portComboBox.Right, portComboBox.Top);
			portLabel.Text = "Instrument Port";
			portLabel.TextAlign = ContentAlignment.TopRight;
			Controls.Add(portLabel);
		}

		/// <summary>
		/// Lists every app locale, selects the current one and places the box in the next
		/// right-column slot, 8 pixels lower.
		/// </summary>
		private void CreateLocaleSelector()
		{
			localeSelectorComboBox = new ComboBox();
			localeSelectorComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			
			localeSelectorComboBox.Items.Clear();
			foreach (string locale in RegionalSettings.AppLocales.Values)
			{
				localeSelectorComboBox.Items.Add(locale);
			}
			
			Point p = NextButtonLoc(BtnClass.setting);
			p.Y += 8;
			localeSelectorComboBox.Location = p;
			localeSelectorComboBox.Size = new Size(115,21);
			// Initial selection is set before the change handler is attached, so it raises no
			// prompt.
			localeSelectorComboBox.SelectedIndex = localeSelectorComboBox.Items.IndexOf(RegionalSettings.AppLocales[RegionalSettings.ApplicationCurrentLocaleLCID]);
			localeSelectorComboBox.SelectedValueChanged +=new EventHandler(localeSelectorComboBox_SelectedValueChanged);
			Controls.Add(localeSelectorComboBox);
			CreateLocaleLabel();
		}

		private void CreateLocaleLabel()
		{
			localeLabel = new Label();
			localeLabel.Font = new Font("Tahoma", 14, FontStyle.Regular);
			localeLabel.BackColor = subPanelBackColor;
			localeLabel.Size = new Size(156,23);
			localeLabel.Location = new Point(localeSelectorComboBox.Right, localeSelectorComboBox.Top);
			localeLabel.Text = "Set Locale";
			localeLabel.TextAlign = ContentAlignment.TopCenter;
			Controls.Add(localeLabel);
		}

		/// <summary>
		/// Prompts only when the selection differs from the current locale; this also makes the
		/// reset in the No branch raise no prompt.
		/// </summary>
		private void localeSelectorComboBox_SelectedValueChanged(object sender, EventArgs e)
		{
			if (localeSelectorComboBox.SelectedIndex != localeSelectorComboBox.Items.IndexOf(RegionalSettings.AppLocales[RegionalSettings.ApplicationCurrentLocaleLCID]))
			{
				string dialogMessage = string.Empty;
				Dialog dialog = UIManager.Instance().Dialog;
				dialog.MessageIcon = MessageBoxIcon.Question;
				dialog.MessageFont = new Font("Tahoma", 16f, FontStyle.Regular);
				dialog.MessageLabel.BackColor = Color.FromArgb(224, 228, 226);
				dialog.MessageLabel.ForeColor = Color.Black;
				dialog.Modal = true;
				// Tool buttons are disabled while the restart question is open.
				this.SetToolControlsState(false);
				dialogMessage = (localeSelectorComboBox.Text + AppConstants.RestartWarningCE);
				dialog.Show(AppConstants.LocaleChangeDialogHeader, dialogMessage, DialogButtons.YesNoCancel, new EventHandler(localeSelectorComboBox_Action));
			}
		}

		/// <summary>
		/// No restores the current locale and re-enables the buttons; Yes applies the new locale.
		/// Cancel matches no case, so neither branch runs.
		/// </summary>
		private void localeSelectorComboBox_Action(object sender, EventArgs e)
		{
			Dialog dialog = UIManager.Instance().Dialog;

			switch (dialog.DialogResult)
			{
				case DialogResult.No:
					localeSelectorComboBox.SelectedIndex = localeSelectorComboBox.Items.IndexOf(RegionalSettings.AppLocales[RegionalSettings.ApplicationCurrentLocaleLCID]);
					dialog.Modal = false;
					SetToolControlsState(true);
					break;

				case DialogResult.Yes:
					// GetKey maps the shown locale name back to its key before it becomes the
					// system default.
					RegionalSettings.SetSystemDefaultLCID(RegionalSettings.GetKey(localeSelectorComboBox.SelectedItem.ToString()));
					// notify the system of the changed default locale and go to standby immediately
					RegionalSettings.SetSystemPowerState(null, 0x00800000, 0x00001000);
					break;
			}
		}

		/// <summary>
		/// Null checks are needed because the Advanced and Calibrate buttons may never be created.
		/// </summary>
		private void SetToolControlsState(bool state)
		{
			if (cmdAdvanced != null) { cmdAdvanced.Enabled = state; }
			if (cmdDetails != null) { cmdDetails.Enabled = state; }
			if (cmdHeater != null) { cmdHeater.Enabled = state; }
			if (cmdDelete != null) { cmdDelete.Enabled = state; }
			if (cmdUpdate != null) { cmdUpdate.Enabled = state; }
			if (cmdCopyLog != null) { cmdCopyLog.Enabled = state; }
			if (cmdExternal != null) { cmdExternal.Enabled = state; }
			if (cmdAlign != null) { cmdAlign.Enabled = state; }
			if (cmdSound != null) { cmdSound.Enabled = state; }
		}

		/// <summary>
		/// During Running or StartingRun, configuration controls are hidden and action buttons made
		/// inactive; any other run state restores them. Each control is null-checked because some
		/// may not exist.
		/// </summary>
		public void InstrumentRunStateChanged(InstrumentStatus newStatus)
		{
			if(newStatus.RunState == RunState.Running || newStatus.RunState == RunState.StartingRun)
			{
				if(cmdExternal != null)
					cmdExternal.Visible = false;
				if(cmdUpdate != null)
					cmdUpdate.Visible = false;
				if(portComboBox != null)
					portComboBox.Visible = false;
				if(portLabel != null)
					portLabel.Visible = false;
				if(cmdHeater != null)
					cmdHeater.InActive = true;
				if(cmdTargetTemp != null)
					cmdTargetTemp.InActive = true;
				if(localeSelectorComboBox != null)
					localeSelectorComboBox.Visible = false;
				if(localeLabel != null)
					localeLabel.Visible = false; 
				if(cmdCopyLog != null)
					cmdCopyLog.InActive = true;
				if(cmdDelete != null)
					cmdDelete.InActive = true;
			}
			else
			{
				if(cmdExternal != null)
					cmdExternal.Visible = true;
				if(cmdUpdate != null)
					cmdUpdate.Visible = true;
				if(portComboBox != null)
					portComboBox.Visible = true;
				if(portLabel != null)
					portLabel.Visible = true;
				if(cmdHeater != null)
					cmdHeater.InActive = false;
				if(cmdTargetTemp != null)
					cmdTargetTemp.InActive = false;
				if(localeSelectorComboBox != null)
					localeSelectorComboBox.Visible = true;
				if(localeLabel != null)
					localeLabel.Visible = true;
				if(cmdCopyLog != null)
					cmdCopyLog.InActive = false;
				if(cmdDelete != null)
					cmdDelete.InActive = false;
			}
		}

		public void DisplayTab(bool state)
		{
			// Hiding the tab also closes the advanced panel and releases its toggle.
			if((state == false) && (cmdAdvanced != null))
			{
				ShowPanel(false);
				cmdAdvanced.State = false;
			}

			serviceHeader.Display(state);
			Visible = state;
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			base.OnPaintBackground (e);

			e.Graphics.DrawImage(subPanelArt, panelGap , panelTop);
			// Second copy is right-aligned so its right edge sits at x 630; e.g. a 300-pixel-wide
			// image is drawn at x 330.
			e.Graphics.DrawImage(subPanelArt, 630 - subPanelArt.Width , panelTop);
		}

		private void ServiceTabPanel_MouseDown(object sender, MouseEventArgs e)
		{
			// When EndSleepMode returns false, a miss sound is played.
			if(!Sleep.EndSleepMode())
			{
				Sounds s = new Sounds();
				s.Miss();
			}
		}

		/// <summary>
		/// Shows the heater controls only if the instrument has a heater, then syncs the toggle
		/// with the reported heater state.
		/// </summary>
		public void UpdateHeaterButton()
		{
			if(Beltetro.Instrument.Instrument.Status.HeaterAvailable)
			{
				cmdHeater.Visible = true;
				cmdTargetTemp.Visible = true;
				Instrument_HeaterActivationChange();
			}
			else 
			{
				cmdHeater.Visible = false;
				cmdTargetTemp.Visible = false;
			}
		}

		/// <summary>
		/// Advances the chosen column by vertBtnSpace and returns the new position. Point is a
		/// struct, so callers get a copy and can shift it, as CreateSoundButton does, without
		/// moving the column.
		/// </summary>
		private Point NextButtonLoc(BtnClass btnClass)
		{
			if(btnClass == BtnClass.info)
			{
				infoBtnsLoc.Y+= vertBtnSpace;
				return infoBtnsLoc;
			}
			else
			{
				settingBtnsLoc.Y+= vertBtnSpace;
				return settingBtnsLoc;
			}
		}
	}
}
