using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Beltetro.Instrument;
using Beltetro.LLC.Client;
using Beltetro.LLC.Structures;
using Modulus;
using UIControls;
using Xunit;
using Instr = Beltetro.Instrument.Instrument;

namespace InstrumentTests
{
	[CollectionDefinition("Instrument", DisableParallelization = true)]
	public class InstrumentCollection { }

	/// <summary>
	/// Starts the instrument as the program does: the flash-drive settings choose the simulator,
	/// and ticking Connection in its monitor window brings it up.
	/// </summary>
	static class Rig
	{
		public static string Root;

		public static void Prepare()
		{
			if (Root != null)
				return;
			Root = Path.Combine(Path.GetTempPath(), "instrument-" + Guid.NewGuid().ToString("N"));
			RegionalSettings.SetLoacleVariables(1033);
			if (ConfigSettings.ConfigPath == null)
				ConfigSettings.ConfigPath = Root;
			FlashDrive.Root = Path.Combine(Root, "flash");
			Directory.CreateDirectory(Path.Combine(FlashDrive.Root, "Modulus Microplate"));
			File.WriteAllText(Path.Combine(FlashDrive.Root, @"Modulus Microplate\ConfigSettings.xml"),
				"<ConfigSettings><Advanced><Simulator>true</Simulator></Advanced></ConfigSettings>");
			Instr.ProtocolFiles.DataPath = Path.Combine(Root, "data");
			Sounds.SoundsOff = true;
			Set("Pump", "PrimeVolume", 20);
			Set("Pump", "FlushVolume", 20);
			Set("Pump", "PurgeVolume", 20);
		}

		public static void Start(params string[] untick)
		{
			Prepare();
			Set("PlateCalibration", "EnablePlateCalibration", false);
			Form startForm = new Form();
			IntPtr handle = startForm.Handle;
			Instr.StartForm = startForm;
			Instr.Initialize();
			Instr.ClearError();
			Instr.ClearPumpError();
			Instr.ProtocolFiles.Script = new ArrayList();
			Instr.CurrentInfo.ProtocolIndex = 0;
			foreach (string box in untick)
				Tick(box, false);
			Tick("connectCheckBox", true);
			WaitFor(() => Instr.Config != null && Instr.Status.RunState == RunState.Ready && !Instr.Busy);
		}

		public static void Set(string section, string key, object value)
		{
			ConfigSettings.Application.SetValue(section, key, value);
		}

		/// <summary>
		/// Ticks a box in the simulator's monitor window.
		/// </summary>
		public static void Tick(string box, bool state)
		{
			Instr.ShowClientForm(true);
			Form monitor = null;
			foreach (Form form in Application.OpenForms)
				if (form.Name == "SimulatorForm")
					monitor = form;
			((CheckBox)monitor.Controls[box]).CheckState = state ? CheckState.Checked : CheckState.Unchecked;
		}

		public static void WaitFor(Func<bool> done)
		{
			DateTime end = DateTime.Now.AddSeconds(60);
			while (!done())
			{
				Assert.True(DateTime.Now < end, "timed out in " + Instr.Status.RunState);
				Application.DoEvents();
				Thread.Sleep(20);
			}
		}

		/// <summary>
		/// Adds a step to the script, reading the first wells of row A (one replicate group each).
		/// </summary>
		public static ProtocolSerializable Add(OperationType type, params string[] groups)
		{
			Protocol protocol = new Protocol();
			protocol.GetCurrProtocolSerobj().Type = type;
			Well[,] wells = new Well[12, 8];
			for (int i = 0; i < groups.Length; i++)
			{
				wells[i, 0].isSelected = true;
				wells[i, 0].selectState = SelectState.unknown;
				wells[i, 0].standardReplicateGroupId = groups[i];
			}
			protocol.AddWellParams(wells, 12, 8);
			int row = ((1 << groups.Length) - 1) << (12 - groups.Length);
			Instr.UpdateProtocolInfo(protocol, 8, 12, row.ToString("X3") + new string('0', 21), new string('0', 24));
			Instr.ProtocolFiles.Script.Add(protocol);
			return protocol.GetCurrProtocolSerobj();
		}

		/// <summary>
		/// Runs the script as the Start button does, feeding the readings to the results as the
		/// status timer does, and returns the results of the last step.
		/// </summary>
		public static ProtocolSerializable Run(int runError = 0, Action tick = null)
		{
			Instr.Results.CopyDataSet(Instr.CurrentProtocol);
			Instr.Results.Prefix = "Results";
			Assert.True(Instr.CheckConfiguration() && Instr.TestCorrectPlate() && Instr.CheckTotalDispenseVolume() &&
				Instr.CheckWellMap() && Instr.CheckTotalProtocolCount());
			using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer())
			{
				timer.Interval = 50;
				timer.Tick += delegate
				{
					Queue queue = Instr.GetQueue();
					for (int count = queue.Count; count > 0; count--)
					{
						RESULT reading;
						lock (queue.SyncRoot)
							reading = (RESULT)queue.Dequeue();
						Instr.Results.ResultsProtocol.AddDataPoint(Instr.Results.DataLimits(reading.r), 0, 0);
					}
					if (tick != null)
						tick();
				};
				timer.Start();
				Instr.ExecuteScript();
			}
			Assert.Equal(RunState.RunComplete, Instr.Status.RunState);
			Assert.Equal(runError, Instr.Status.RunError);
			return Instr.Results.ResultsProtocol.GetCurrProtocolSerobj();
		}

		/// <summary>
		/// Touches the button with the label in an open dialog, on the dialog's own thread.
		/// </summary>
		public static void Press(string label)
		{
			try
			{
				foreach (Form form in Application.OpenForms)
					foreach (Control dialog in form.Controls)
						foreach (Control button in dialog.Controls)
							if (button.Text == label && button.Visible && form.Visible && pressed.Add(form))
								form.BeginInvoke(new MethodInvoker(delegate
								{
									MouseEventArgs touch = new MouseEventArgs(MouseButtons.Left, 1, 2, 2, 0);
									foreach (string handler in new string[] { "OnMouseDown", "OnMouseUp" })
										typeof(Control).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(button, new object[] { touch });
								}));
			}
			catch (InvalidOperationException)
			{
				// The run's own thread changed a list while it was read; the next tick looks again.
			}
		}

		static HashSet<Form> pressed = new HashSet<Form>();

		/// <summary>
		/// The open forms; when the run's own thread opens one while the list is read, it is read again.
		/// </summary>
		public static Form[] Forms()
		{
			while (true)
				try
				{
					return Application.OpenForms.Cast<Form>().ToArray();
				}
				catch (InvalidOperationException)
				{
				}
		}

		public static void ActivatePMT()
		{
			Assert.True(Instr.ActivatePMT(true));
			WaitFor(() => Instr.Status.PMTState == PMTState.Activating);
			Instr.instrumentPMT.StartPMTActivationTimer();
			WaitFor(() => Instr.Status.PMTState == PMTState.Activated);
		}

		public static int PumpSequence(ActionOptions action)
		{
			int steps = 0;
			Instr.StartPumpSequence(InjectorOptions.injector1, action, 1, (step, count) => steps = count);
			WaitFor(() => Instr.Status.PumpState == RunState.RunComplete);
			Assert.Null(Instr.Status.PumpError);
			return steps;
		}
	}
}
