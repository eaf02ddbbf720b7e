using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Beltetro.Instrument;
using Beltetro.LLC.Client;
using InstrumentStandIn;
using InstrumentTests;
using LLCTests;
using Modulus.Tests.Controls;
using UIControls;
using Xunit;
using log4net.Config;
using Instr = Beltetro.Instrument.Instrument;

namespace Modulus.Tests.Program
{
	/// <summary>
	/// The Tools tab's jobs, touched on Form1 as UIManager builds it: on the simulator, and for
	/// Information and Software Update on the reader's stand-in over the serial link.
	/// </summary>
	[Collection("Instrument")]
	public class ToolsTests
	{
		/// <summary>
		/// xUnit builds a new instance for every test, so this initializer runs Screens.Start
		/// before each one.
		/// </summary>
		UIManager ui = Screens.Start();

		public ToolsTests()
		{
			// Every test begins with the status timer off. Only the firmware and external-control
			// tests switch it on, and Leave switches it off again.
			Screens.StatusTimer(false);
		}

		/// <summary>
		/// Shows the main form on the Service tab and returns the panel that Part searches for
		/// named controls.
		/// </summary>
		ServiceTabPanel Tools()
		{
			ui.ShowMainForm(true);
			ui.ActivateTab(TabSelector.Tabs.Service);
			return ui.mainForm.serviceTabPanel;
		}

		/// <summary>
		/// Finds a child control of type T, by name, under the service panel.
		/// </summary>
		T Part<T>(string name)
		{
			return Touch.Part<T>(ui.mainForm.serviceTabPanel, name);
		}

		/// <summary>
		/// The status timer is stopped before the dialog is closed, and the Read tab is selected
		/// before the form is hidden, so the next test's Tools call finds a quiet form.
		/// </summary>
		void Leave()
		{
			Screens.StatusTimer(false);
			ui.Dialog.ForceClose();
			ui.ActivateTab(TabSelector.Tabs.Read);
			ui.mainForm.Hide();
		}

		/// <summary>
		/// Answers the dialog forms as they open, one label each, and keeps their messages. A timer
		/// does not tick again while its tick is in a dialog, so each answer has its own.
		/// </summary>
		static List<string> Answer(params string[] labels)
		{
			return Answer(new List<string>(), labels);
		}

		static List<string> Answer(List<string> messages, string[] labels)
		{
			// Each call makes its own timer, which polls every 100 ms for the last visible
			// DialogFrm. If that form has no button with the first label yet, the tick does
			// nothing and the timer keeps polling.
			Timer timer = new Timer();
			timer.Interval = 100;
			timer.Tick += delegate
			{
				DialogFrm frm = Application.OpenForms.OfType<DialogFrm>().LastOrDefault(d => d.Visible);
				PlainButton button = frm == null ? null : Touch.Button(frm, labels[0]);
				if (button == null) return;
				timer.Stop();
				messages.Add(frm.DialogControl.Message);
				// The timer for the next label starts before the tap, because the tap may not
				// return until the dialog that follows is closed. For example, Answer("OK", "OK")
				// answers "Update the firmware?" and then the restart instruction.
				if (labels.Length > 1)
					Answer(messages, labels.Skip(1).ToArray());
				Touch.Tap(button);
			};
			timer.Start();
			// The list is returned empty and fills as dialogs are answered, so callers assert on
			// it only after their tap returns.
			return messages;
		}

		/// <summary>
		/// Loads a fresh copy of ConfigSettings.xml from Rig.Root. This checks what was written to
		/// disk, not the settings held in memory.
		/// </summary>
		static string Saved(string section, string key)
		{
			ConfigSettings file = new ConfigSettings(Path.Combine(Rig.Root, "ConfigSettings.xml"));
			file.Load();
			return (string)file.GetValue(section, key, (Type)null);
		}

		[Fact]
		public void InformationShowsWhatTheReaderReported()
		{
			LLCClientTests.Start();
			Tools();
			try
			{
				SerialNoPad pad = Part<SerialNoPad>("detailsPad");
				// cmdDetails toggles the pad: this tap shows it and the later tap hides it.
				Touch.Tap(Part<TouchButton>("cmdDetails"));
				Assert.True(pad.Visible);
				// The order is Modulus, UI, FW, FPGA, NVRAM, Lum, Fluo, Filter, Abs.
				Assert.Equal(new[] { "SN:MR0412077", "3.1.3 (Rev 11073)", "MMRFW (Rev 3.17)  loader v1.20", "2.4", "1.6",
					"SN:LP0981", "SN:FL0733", "SN:KB0107 BLUE", "SN:AB0555" }, new[] { pad.ModulusValue, pad.UIValue, pad.FWValue,
					pad.FPGAValue, pad.NVRAMValue, pad.LumValue, pad.FluoValue, pad.FilterValue, pad.AbsValue }.Select(l => l.Text));
				Touch.Tap(Part<TouchButton>("cmdDetails"));
				Assert.False(pad.Visible);
			}
			finally
			{
				Leave();
			}
		}

		[Fact]
		public void HeaterHeatsToTheTargetTypedOnTheNumberPad()
		{
			Rig.Start();
			Tools();
			try
			{
				// Tapping the target-temperature setting opens the shared NumPad.
				Touch.Tap(Part<NumberSettingControl>("cmdTargetTemp"));
				NumPad pad = (NumPad)ui.NumPad;
				foreach (char key in "37")
				{
					// Keys are read three to a row from the layout string: column i % 3, row i /
					// 3, on a 55 by 50 pitch from a 9-pixel margin, tapped at the key centre. For
					// example, '3' is index 8, so column 2, row 2, which gives (146, 134); '7' is
					// index 0, which gives (36, 34).
					int i = "7894561230.".IndexOf(key);
					Touch.Tap(Touch.Skin(pad), 9 + (i % 3) * 55 + 27, 9 + (i / 3) * 50 + 25);
				}
				Touch.Tap(pad.CmdOK);
				TouchButton heater = Part<TouchButton>("cmdHeater");
				Touch.Tap(heater);
				// A single heater tap both activates the heater and applies the typed 37 as its
				// target.
				Assert.Equal((HeaterState.Activated, 37f), (Instr.Status.HeaterState, Instr.TargetTemp));
				// The status display shows this reading beside the heater icon.
				Rig.WaitFor(() => Math.Abs(Instr.GetTemperature() - 37f) < 0.1f);
				// The second tap on the same button switches the heater off.
				Touch.Tap(heater);
				Assert.Equal(HeaterState.Deactivated, Instr.Status.HeaterState);
			}
			finally
			{
				Leave();
			}
		}

		static string Logs()
		{
			// CodeBase is a URI, so it is turned into a local path before the Logs folder beside
			// that assembly is found.
			return Path.Combine(Path.GetDirectoryName(new Uri(typeof(UIManager).Assembly.CodeBase).LocalPath), "Logs");
		}

		[Fact]
		public void CopyEventLogPutsTheLogsAndTheSettingsOnTheFlashDrive()
		{
			// As App.Main configures the log, from the settings file shipped beside the program.
			XmlConfigurator.Configure(new FileInfo(Path.Combine(Path.GetDirectoryName(Logs()), AppConstants.Log4NetConfigFileName)));
			Rig.Start();
			// Saving first makes sure ConfigSettings.xml exists to be copied.
			ConfigSettings.Application.Save();
			Tools();
			try
			{
				// The timer must be running before the tap, since the "copied" dialog opens inside
				// the tap.
				List<string> said = Answer("OK");
				Touch.Tap(Part<TouchButton>("cmdCopyLog"));
				Assert.Equal(new[] { "Log file(s) copied to flash drive" }, said);
				// EventLog.txt on the drive must hold the Configuration line logged through the
				// log4net setup above.
				Assert.Contains("INFO  Beltetro.Instrument.Instrument - Configuration: ABS: True; FLUO: True; LUMI: True",
					File.ReadAllText(Path.Combine(FlashDrive.Root, "EventLog.txt")));
				Assert.True(File.Exists(Path.Combine(FlashDrive.Root, "ConfigSettings.xml")));
			}
			finally
			{
				// The logging configuration is reset before the Logs folder is deleted, so the log
				// files are closed first.
				log4net.LogManager.ResetConfiguration();
				Directory.Delete(Logs(), true);
				Leave();
			}
		}

		[Fact]
		public void WithoutAFlashDriveCopyEventLogWaitsForOneToBeInserted()
		{
			Rig.Start();
			ConfigSettings.Application.Save();
			// A Logs folder left by an earlier test is removed. Only the settings file is checked
			// on the drive afterwards.
			if (Directory.Exists(Logs()))
				Directory.Delete(Logs(), true);
			Tools();
			string flash = FlashDrive.Root;
			// Points the flash root at a folder that does not exist yet, so the program finds no
			// drive.
			FlashDrive.Root = Path.Combine(Rig.Root, "inserted later");
			try
			{
				List<string> said = Answer("OK");
				// Plays the user. When the WaitForFlash form shows, the timer records its message
				// and creates the folder, which stands for inserting the drive; the Answer timer
				// then taps OK on the "copied" dialog.
				Timer insert = new Timer();
				insert.Interval = 100;
				insert.Tick += delegate
				{
					WaitForFlash wait = Application.OpenForms.OfType<WaitForFlash>().FirstOrDefault(w => w.Visible);
					if (wait == null) return;
					insert.Stop();
					said.Add(wait.DialogControl.Message);
					Directory.CreateDirectory(FlashDrive.Root);
				};
				insert.Start();
				Touch.Tap(Part<TouchButton>("cmdCopyLog"));
				// The order in the list shows that the wait came before the copy.
				Assert.Equal(new[] { "Insert a USB flash drive", "Log file(s) copied to flash drive" }, said);
				Assert.True(File.Exists(Path.Combine(FlashDrive.Root, "ConfigSettings.xml")));
			}
			finally
			{
				// The flash root is static, so it is put back for later tests.
				FlashDrive.Root = flash;
				Leave();
			}
		}

		[Fact]
		public void DeleteArchiveCopiesItToTheFlashDriveThenDeletesIt()
		{
			Rig.Start();
			// The tab looks for the archive where the program keeps it, in the current folder.
			string data = Instr.ProtocolFiles.DataPath;
			Instr.ProtocolFiles.DataPath = null;
			// With DataPath null, the archive directory is resolved under the current folder.
			string archive = Instr.ProtocolFiles.GetArchiveDirectory().FullName;
			// One serialized protocol in the archive is what makes the prompt say "All 1 archived
			// files".
			XMLUtility.SerializeData(Path.Combine(archive, "Old.xml"), new List<ProtocolSerializable> { new Protocol().GetCurrProtocolSerobj() });
			Tools();
			try
			{
				// Answering Yes to the transfer question copies the files to the flash archive
				// before they are deleted.
				List<string> said = Answer("Yes");
				Touch.Tap(Part<TouchButton>("cmdDelete"));
				Assert.Equal(new[] { " All 1 archived files will be PERMANENTLY deleted. Do you want to transfer the files to USB Flash Drive first?" }, said);
				Assert.Equal("Archived results deleted.", ui.Dialog.Message);
				Assert.Empty(Directory.GetFiles(archive));
				Assert.True(File.Exists(Path.Combine(Instr.ProtocolFiles.GetFlashArchiveDirectory().FullName, "Old.xml")));
				Assert.Single(ui.mainForm.Controls.OfType<ResultsTabPanel>());
			}
			finally
			{
				// DataPath is static and is restored for the other tests.
				Instr.ProtocolFiles.DataPath = data;
				Leave();
			}
		}

		[Fact]
		public void SoundOffIsKeptInConfigSettings()
		{
			Tools();
			try
			{
				TouchButton sound = Part<TouchButton>("cmdSound");
				// Brings the button to State false first, so the next tap always makes the same
				// change, whatever an earlier test left.
				if (sound.State)
					Touch.Tap(sound);
				Touch.Tap(sound);
				Assert.True(Sounds.SoundsOff);
				Assert.Equal("True", Saved("UserInterface", "SoundOff"));
			}
			finally
			{
				Leave();
			}
		}

		[Fact]
		public void FirmwareFromTheFlashDriveIsSentToTheReaderAtTheNextStart()
		{
			Reader reader = LLCClientTests.Start();
			// Three hundred identical "send 3 4" lines. The reader's loader is later checked for
			// exactly that many.
			File.WriteAllText(Path.Combine(FlashDrive.Root, "af.ldf"), string.Concat(Enumerable.Repeat("send 3 4\n", 300)));
			Tools();
			// The program keeps its settings, and so the firmware, in the folder it starts in.
			string config = ConfigSettings.ConfigPath;
			ConfigSettings.ConfigPath = "";
			List<string> seen = new List<string>();
			// Logs each run-state change, with the dialog message when one is showing. For
			// example: "UpdateComplete: Firmware update complete, turn instrument off then on".
			EventHandler watch = (s, e) => seen.Add(Instr.Status.RunState + (ui.Dialog.Visible ? ": " + ui.Dialog.Message : ""));
			ui.InstrumentRunStateChanged += watch;
			// Switched on here so that run-state changes reach the watch.
			Screens.StatusTimer(true);
			try
			{
				// Two dialogs come in turn: the confirmation, then the instruction to restart.
				List<string> said = Answer("OK", "OK");
				Touch.Tap(Part<TouchButton>("cmdUpdate"));
				Assert.Equal(new[] { "Update the firmware?", "To start the firmware update, turn the instrument off, " +
					"remove USB memory stick, then turn the instrument on." }, said);
				// The saved LDFUpdate flag is what the next start reads.
				Assert.Equal("True", Saved("UserInterface", "LDFUpdate"));
				// The next start finds the update required and, after a wait, sends the copied file
				// to the loader; completion is told only at the end.
				FlashSettings.Advanced.SetValue("Advanced", "Simulator", false);
				Instr.Initialize();
				FlashSettings.Advanced.SetValue("Advanced", "Simulator", true);
				Rig.WaitFor(() => ui.Dialog.Visible && ui.Dialog.Message == "Preparing to update firmware");
				Rig.WaitFor(() => seen.Contains("UpdateComplete: Firmware update complete, turn instrument off then on"));
				Assert.Contains("Updating", seen);
				// Each loader line arrives as words; "3 4" after joining means every written line
				// reached the loader once.
				Assert.Equal(300, reader.Line.Loader.Firmware.Count(line => string.Join(" ", line) == "3 4"));
				// The flag is cleared once the update has been sent.
				Assert.Equal("False", Saved("UserInterface", "LDFUpdate"));
			}
			finally
			{
				ui.InstrumentRunStateChanged -= watch;
				File.Delete(Path.Combine(FlashDrive.Root, "af.ldf"));
				// Also deletes the copy made in the current folder, where it lands because
				// ConfigPath was "".
				File.Delete("af.ldf");
				ConfigSettings.ConfigPath = config;
				Leave();
			}
		}

		[Fact]
		public void ExternalPCControlIsGivenAndTakenBack()
		{
			Rig.Start();
			Tools();
			Screens.StatusTimer(true);
			try
			{
				string enabled = null;
				// While the external-control dialog is open, the timer reads the saved Enabled
				// value and then taps Local Control to take control back.
				Timer local = new Timer();
				local.Interval = 100;
				local.Tick += delegate
				{
					ExternalDialog external = Application.OpenForms.OfType<ExternalDialog>().FirstOrDefault(d => d.Visible);
					if (external == null) return;
					local.Stop();
					enabled = Saved("UserInterface", "Enabled");
					Touch.Tap(Touch.Button(external, "Local Control"));
				};
				local.Start();
				Touch.Tap(Part<TouchButton>("cmdExternal"));
				// Waits until the timer has run and Enabled has been saved as True again.
				Rig.WaitFor(() => enabled != null && Saved("UserInterface", "Enabled") == "True");
				// While control was external, Enabled was saved as False.
				Assert.Equal("False", enabled);
				// Connects the rig again and waits until the instrument reports Ready.
				Rig.Tick("connectCheckBox", true);
				Rig.WaitFor(() => Instr.Status.RunState == RunState.Ready);
			}
			finally
			{
				Leave();
			}
		}

		[Fact]
		public void SimulatorIsSwitchedOnFromTheAdvancedPanelAndItsMonitorShown()
		{
			Rig.Start();
			FlashSettings.Advanced.SetValue("Advanced", "Enabled", true);
			ServiceTabPanel tools = Tools();
			// Calls the private FlashStatusHandler with null sender and arguments, so the panel
			// handles a flash-status change right after Advanced was enabled.
			typeof(ServiceTabPanel).GetMethod("FlashStatusHandler", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(tools, new object[] { null, null });
			try
			{
				Touch.Tap(Touch.Button(tools, "Advanced"));
				CheckBox simulator = Touch.Part<CheckBox>(ui.mainForm, "chkSimulator");
				Assert.True(simulator.Visible && simulator.Checked);
				// Unchecking is written to the advanced settings at once, with no other action
				// needed.
				simulator.CheckState = CheckState.Unchecked;
				Assert.Equal("False", (string)FlashSettings.Advanced.GetValue("Advanced", "Simulator", (Type)null));
				// Rechecked before the monitor is opened, so the simulator stays on for the steps
				// that follow.
				simulator.CheckState = CheckState.Checked;
				Touch.Part<Button>(ui.mainForm, "cmdSimulator").PerformClick();
				Form monitor = Application.OpenForms.Cast<Form>().Single(f => f.Name == "SimulatorForm");
				Assert.True(monitor.Visible);
				((CheckBox)monitor.Controls["connectCheckBox"]).Checked = true;
				Rig.WaitFor(() => Instr.Status.RunState == RunState.Ready);
				// The Simulator value must also reach the ConfigSettings.xml kept on the flash
				// drive.
				ConfigSettings flash = new ConfigSettings(Path.Combine(FlashDrive.Root, "Modulus Microplate", "ConfigSettings.xml"));
				flash.Load();
				Assert.Equal("True", (string)flash.GetValue("Advanced", "Simulator", (Type)null));
				monitor.Hide();
			}
			finally
			{
				// A second tap on Advanced closes the panel that the first tap opened.
				Touch.Tap(Touch.Button(tools, "Advanced"));
				Leave();
			}
		}

		[Fact]
		public void PMTActiveTickedDuringTheWarmUpActivatesThePMTAtOnce()
		{
			Rig.Start();
			Tools();
			try
			{
				// Starts activation and waits until the PMT is in the Activating (warm-up) state.
				Assert.True(Instr.ActivatePMT(true));
				Rig.WaitFor(() => Instr.Status.PMTState == PMTState.Activating);
				ui.mainForm.ShowAdvancedPanel(true);
				CheckBox pmt = Touch.Part<CheckBox>(ui.mainForm, "chkPMTActive");
				Assert.True(pmt.Enabled);
				// Ticking the box during the warm-up must reach Activated without waiting the
				// warm-up out.
				pmt.CheckState = CheckState.Checked;
				Rig.WaitFor(() => Instr.Status.PMTState == PMTState.Activated);
			}
			finally
			{
				// Deactivated here so the PMT state does not carry into other tests.
				Instr.ActivatePMT(false);
				ui.mainForm.ShowAdvancedPanel(false);
				Leave();
			}
		}

		[Fact]
		public void QuitReleasesTheInstrumentAndEndsTheProgram()
		{
			Rig.Start();
			Tools();
			ui.mainForm.ShowAdvancedPanel(true);
			bool exiting = false;
			// Cancels every close so the test process survives. It records whether any close came
			// from Application.Exit.
			FormClosingEventHandler stay = (s, e) => { exiting |= e.CloseReason == CloseReason.ApplicationExitCall; e.Cancel = true; };
			// Takes a snapshot, because the open-forms collection can change while handlers are
			// added and removed.
			List<Form> forms = Application.OpenForms.Cast<Form>().ToList();
			forms.ForEach(f => f.FormClosing += stay);
			try
			{
				Touch.Part<Button>(ui.mainForm, "cmdQuit").PerformClick();
				Assert.True(exiting);
				// Reads the private static instrumentClient through reflection to check that Quit
				// released it.
				object client = typeof(Instr).GetField("instrumentClient", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
				Assert.False(((InstrumentClient)client).Initialized);
			}
			finally
			{
				forms.ForEach(f => f.FormClosing -= stay);
				ui.mainForm.ShowAdvancedPanel(false);
				Leave();
			}
		}
	}
}
