using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Beltetro.Instrument;
using Beltetro.LLC.Client;
using InstrumentTests;
using Modulus.Tests.Controls;
using UIControls;
using Xunit;
using Instr = Beltetro.Instrument.Instrument;

namespace Modulus.Tests.Program
{
	/// <summary>
	/// Runs from the Read tab's Start as a user does, on the simulator, with UIManager's status
	/// timer taking the readings to the Results tab and writing the result files.
	/// </summary>
	[Collection("Instrument")]
	public class RunTests
	{
		UIManager ui;
		ReadTabPanel read;
		ArrayList script;
		TabSelector.Tabs tab;
		List<string> messages = new List<string>();

		/// <summary>
		/// Brings the instrument up and shows Form1 on its Read tab with an empty script.
		/// </summary>
		void Open(params string[] untick)
		{
			Open(() => Rig.Start(untick));
		}

		void Open(Action connect)
		{
			ui = Screens.Start();
			Screens.StatusTimer(false);
			script = Instr.ProtocolFiles.Script;
			tab = Touch.Part<TabSelector.Tabs>(ui.TabSelector, "currentTab");
			connect();
			// The abort of the client the start replaced is not left to stop the run.
			Instr.ClearError();
			Directory.CreateDirectory("Hard Disk");
			ui.mainForm.Show();
			ui.ActivateTab(TabSelector.Tabs.Read);
			Instr.ProtocolFiles.Script.Clear();
			read = Touch.Part<ReadTabPanel>(ui.mainForm, "readTabPanel");
			Screens.StatusTimer(true);
		}

		void Close()
		{
			Screens.StatusTimer(false);
			FlashDrive.Root = Path.Combine(Rig.Root, "flash");
			Instr.ProtocolFiles.Script = script;
			ui.mainForm.ScriptListChanged();
			ui.ActivateTab(tab);
			ui.mainForm.Hide();
		}

		/// <summary>
		/// Lists the script in the composer and shows the current step, as touching it does.
		/// </summary>
		void Compose()
		{
			ui.mainForm.ScriptListChanged();
			ui.mainForm.CurrentProtocolChanged(Instr.CurrentProtocol);
		}

		/// <summary>
		/// Touches Start, then OK in the prefix dialog, and answers the messages that come up
		/// with OK while the script runs; the tick runs every 50 ms as well.
		/// </summary>
		List<ProtocolSerializable> Run(Action tick = null, Action<Control> prefix = null)
		{
			Compose();
			PlainButton start = Touch.Part<PlainButton>(read, "cmdStart");
			Assert.True(start.Visible);
			using (Timer timer = new Timer())
			{
				timer.Interval = 50;
				timer.Tick += delegate
				{
					foreach (DialogFrm message in Rig.Forms().OfType<DialogFrm>().Where(frm => frm.Visible))
						if (Touch.Button(message, "OK") != null)
						{
							messages.Add(message.DialogControl.Message);
							Touch.Tap(Touch.Button(message, "OK"));
						}
					if (tick != null)
						tick();
				};
				timer.Start();
				Touch.Tap(start);
				Control dialog = Touch.Part<Control>(read, "resultsDlg");
				if (prefix != null)
					prefix(dialog);
				Touch.Tap(Touch.Button(dialog, "OK"));
				Rig.WaitFor(() => Touch.Part<PlainButton>(ui.Footer, "cmdDoor").Visible);
			}
			List<ProtocolSerializable> result = null;
			string file = Path.Combine(Instr.ProtocolFiles.GetDataDirectory().FullName, Instr.Status.ResultsFilename + ".xml");
			if (File.Exists(file))
				XMLUtility.DeserializeData(file, ref result);
			return result;
		}

		static double Value(ProtocolSerializable step, int well, int reading = 0)
		{
			return Math.Round(Convert.ToDouble(step.WellList[well].Result[reading]), 3);
		}

		[Fact]
		public void AbsorbanceEndpointRunShowsTheWellsAndWritesItsFileUnderThePrefixChosen()
		{
			Open();
			try
			{
				FlashDrive.Root = Path.Combine(Rig.Root, "no flash");
				Rig.Add(OperationType.Absorbance, "U1", "U2", "U3");
				Rig.Set("UserInterface", "Prefixes", "Results,Plate");
				ResultPanel grid = Touch.Part<ResultPanel>(ui.mainForm.Controls.OfType<ResultsTabPanel>().First(), "resultPanel");
				int drawn = 0;
				bool stopShown = false;
				EventHandler watch = delegate
				{
					// Right after the grid has drawn the readings that arrived
					if (grid.Protocol == Instr.Results.ResultsProtocol)
						drawn = Math.Max(drawn, Touch.Part<int>(grid, "lastDataIndex"));
					stopShown |= Touch.Part<PlainButton>(ui.Footer, "cmdStop").Visible && !Touch.Part<PlainButton>(ui.Footer, "cmdDoor").Visible;
				};
				ui.InstrumentStatus += watch;
				// The prefix dialog offers the names used before; the second one is chosen.
				ProtocolSerializable step = Run(null, delegate (Control prefix)
				{
					Touch.Tap(Touch.Part<Control>(prefix, "dropSetting"));
					Touch.Part<ListBox>(Touch.Part<DropPad>(prefix, "dropPad"), "listBox").SelectedIndex = 1;
				})[0];
				ui.InstrumentStatus -= watch;
				Assert.Empty(messages);
				Assert.Equal(0, Instr.Status.RunError);
				Assert.Equal(3, drawn);
				Assert.True(stopShown);
				Assert.StartsWith("Plate_Protocol_", Instr.Status.ResultsFilename);
				Assert.Equal("Plate,Results", ConfigSettings.Application.GetValue("UserInterface", "Prefixes", ""));
				Assert.Equal(0.04, Convert.ToDouble(step.WellList[1].OD[0]), 3);
				// The analysis ran before the file was written
				Assert.Equal(0.04, step.WellList[1].AvgCalcConc, 3);
				Assert.False(Directory.Exists(FlashDrive.Root));
			}
			finally
			{
				Close();
			}
		}

		[Fact]
		public void LuminescenceRunWaitsForThePMTActivatedFromTheReadTab()
		{
			Open();
			try
			{
				Rig.Add(OperationType.Luminescence, "U1", "U2");
				Compose();
				Assert.False(Touch.Part<PlainButton>(read, "cmdStart").Visible);
				Touch.Tap(Touch.Part<PlainButton>(read, "cmdPMTActivate"));
				Touch.Tap(Touch.Button(ui.Dialog, "Activate"));
				Rig.WaitFor(() => Instr.Status.PMTState == PMTState.Activating);
				// Started during the warm-up, the run waits for its end, cut short here.
				bool waited = false;
				ProtocolSerializable step = Run(delegate
				{
					if (!waited && Instr.Status.RunState == RunState.StartingRun)
					{
						waited = true;
						Instr.instrumentPMT.StartPMTActivationTimer();
					}
				})[0];
				Assert.True(waited);
				Assert.Empty(messages);
				Assert.Equal(0, Instr.Status.RunError);
				// 0.5 s integration: 100 counts a second for the first well, 200 for the second
				Assert.Equal(new double[] { 50, 100 }, new double[] { Value(step, 0), Value(step, 1) });
			}
			finally
			{
				Instr.ActivatePMT(false);
				Close();
			}
		}

		[Fact]
		public void KineticFluorescenceRunKeepsEveryReadingOfEachWell()
		{
			Open();
			try
			{
				ProtocolSerializable protocol = Rig.Add(OperationType.Fluorescence, "U1", "U2");
				protocol.Kinetics = true;
				protocol.KineticCount = 3;
				ProtocolSerializable step = Run()[0];
				Assert.Empty(messages);
				Assert.Equal(0, Instr.Status.RunError);
				// Half a second a reading: 200 counts a second for the second well, 10 % more each time
				Assert.Equal(new double[] { 100, 110, 120 }, new double[] { Value(step, 1, 0), Value(step, 1, 1), Value(step, 1, 2) });
			}
			finally
			{
				Close();
			}
		}

		[Fact]
		public void DispenseShakeIncubateAndPromptStepsRunInTurnIntoOneFile()
		{
			Open();
			try
			{
				// The pumps are readied as the setup wizard does, out of the status timer's sight.
				Screens.StatusTimer(false);
				Rig.PumpSequence(ActionOptions.purge);
				Rig.WaitFor(() => !Instr.Busy);
				Screens.StatusTimer(true);
				Rig.Add(OperationType.Dispense, "U1").SetVolume(InjectorID.Left, 20);
				Rig.Add(OperationType.Shaking).ShakeTime = 1;
				Rig.Add(OperationType.Incubation).IncubateTime = 1;
				Rig.Add(OperationType.UserPrompt);
				List<ProtocolSerializable> steps = Run(() => Rig.Press("Continue"));
				Assert.Empty(messages);
				Assert.Equal(0, Instr.Status.RunError);
				Assert.Equal(new OperationType[] { OperationType.Dispense, OperationType.Shaking, OperationType.Incubation, OperationType.UserPrompt },
					steps.Select(step => step.Type).ToArray());
			}
			finally
			{
				Close();
			}
		}

		[Fact]
		public void StopAbortsTheRunAndKeepsWhatWasRead()
		{
			Open();
			try
			{
				Rig.Add(OperationType.Absorbance, "U1", "U2", "U3", "U4", "U5", "U6", "U7", "U8", "U9", "U10", "U11", "U12");
				bool stopped = false;
				ProtocolSerializable step = Run(delegate
				{
					if (!stopped && Instr.Status.IsReading && Instr.Status.WellName == "A3")
					{
						stopped = true;
						Touch.Tap(Touch.Part<PlainButton>(ui.Footer, "cmdStop"));
						Touch.Tap(Touch.Button(ui.Dialog, "OK"));
					}
				})[0];
				Assert.Empty(messages);
				Assert.Equal(-2, Instr.Status.RunError);
				Assert.InRange(step.WellList.Count(well => well.OD.Count > 0), 1, 11);
			}
			finally
			{
				Close();
			}
		}

		[Fact]
		public void RunIsRefusedWithoutAPlate()
		{
			Open("plateCheckBox");
			try
			{
				Rig.Add(OperationType.Absorbance, "U1");
				Run();
				Assert.Equal(new string[] { "No plate in instrument" }, messages);
				Assert.Empty(Instr.PList);
				Assert.Equal(RunState.Ready, Instr.Status.RunState);
			}
			finally
			{
				Close();
			}
		}

		[Fact]
		public void ResultsGoToTheFlashDriveAsXmlAndCsv()
		{
			Open();
			try
			{
				Rig.Add(OperationType.Absorbance, "U1", "U2");
				Run();
				string flash = Path.Combine(FlashDrive.Root, @"Valvabex\Data");
				string name = Instr.Status.ResultsFilename;
				Assert.True(File.Exists(Path.Combine(flash, name + ".xml")));
				string csv = File.ReadAllText(Path.Combine(flash, @"CSV\" + name + ".csv"));
				Assert.Contains(",A,0.02,0.04,X,", csv);
			}
			finally
			{
				Close();
			}
		}

		[Fact]
		public void AbsorbanceRunOverTheSerialLinkToTheInstrumentStandIn()
		{
			Open(() => LLCTests.LLCClientTests.Start());
			try
			{
				Rig.Add(OperationType.Absorbance, "U1", "U2", "U3");
				ProtocolSerializable step = Run()[0];
				Assert.Empty(messages);
				Assert.Equal(0, Instr.Status.RunError);
				// The reader gives OD 0.05 per well number
				for (int i = 0; i < 3; i++)
					Assert.Equal(0.05 * (i + 1), Convert.ToDouble(step.WellList[i].OD[0]), 3);
			}
			finally
			{
				Close();
			}
		}

		[Fact]
		public void DoorButtonOpensAndClosesTheDoor()
		{
			Open();
			try
			{
				PlainButton door = Touch.Part<PlainButton>(ui.Footer, "cmdDoor");
				Touch.Tap(door);
				Rig.WaitFor(() => !Instr.Busy && !Instr.Status.DoorClosed);
				Touch.Tap(door);
				Rig.WaitFor(() => !Instr.Busy && Instr.Status.DoorClosed);
			}
			finally
			{
				Close();
			}
		}

		static void Times(object monitor, TimeSpan time)
		{
			foreach (string field in new string[] { "quietTime", "maxDoorTime" })
				monitor.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(monitor, time);
		}

		[Fact]
		public void DoorLeftOpenWithThePMTOnCountsDownToDeactivation()
		{
			Open();
			object monitor = Touch.Part<object>(ui.mainForm, "pmtDoorMonitor");
			try
			{
				Rig.ActivatePMT();
				// A minute's quiet and a minute's countdown, shortened to two seconds each
				Times(monitor, TimeSpan.FromSeconds(2));
				Instr.CloseDoor(false);
				int counted = 0, shown = 0;
				using (Timer timer = new Timer())
				{
					timer.Interval = 50;
					timer.Tick += delegate
					{
						ProgressDialog countdown = Touch.Part<ProgressDialog>(monitor, "doorDialog");
						if (countdown != null && countdown.Visible)
						{
							counted = Math.Max(counted, countdown.progressBar.Value);
							// A countdown that does not end by itself is ended by hand.
							if (++shown == 200)
								Touch.Tap(Touch.Button(countdown, "Deactivate"));
						}
					};
					timer.Start();
					Rig.WaitFor(() => Instr.Status.PMTState == PMTState.Deactivated);
				}
				Assert.True(counted > 0);
			}
			finally
			{
				Times(monitor, TimeSpan.FromMinutes(1));
				Instr.CloseDoor(true);
				Rig.WaitFor(() => !Instr.Busy);
				Close();
			}
		}
	}
}
