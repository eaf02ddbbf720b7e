/*
 * Runs the instrument's jobs over a real serial link to a Reader on a pseudo-terminal, so that
 * Instrument, LLCClient and the command framing are all exercised. Port gives each test a new port
 * path. Connect writes that port into the settings, then starts Instrument with the Simulator flag
 * off, and resets errors and the script. Start chains the Reader, Connect and WaitReady, and tests
 * change a Reader's heads or plate before or after that.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Beltetro.Instrument;
using Beltetro.LLC.Client;
using Beltetro.LLC.Structures;
using InstrumentStandIn;
using InstrumentTests;
using Xunit;
using Instr = Beltetro.Instrument.Instrument;

namespace LLCTests
{
	/// <summary>
	/// The instrument's jobs through Instrument, LLCClient and the serial link to the reader's
	/// stand-in on a pseudo-terminal, with the port named in ConfigSettings as the program finds it.
	/// </summary>
	[Collection("Instrument")]
	public class LLCClientTests
	{
		/// <summary>
		/// Counts the ports handed out, so that each test gets its own path: reader1, reader2, and
		/// so on.
		/// </summary>
		static int ports;

		static string Port()
		{
			Rig.Prepare();
			return Path.Combine(Rig.Root, "reader" + ++ports);
		}

		/// <summary>
		/// Starts the program's instrument on the port, with the flash drive not choosing the
		/// simulator.
		/// </summary>
		static void Connect(string port)
		{
			Rig.Set("PlateCalibration", "EnablePlateCalibration", false);
			Rig.Set("Communications", "SerialPort", port);
			ConfigSettings.Application.Save();
			FlashSettings.Advanced.Load();
			// Simulator is off only while Initialize runs; it is switched back on straight after.
			FlashSettings.Advanced.SetValue("Advanced", "Simulator", false);
			Form startForm = new Form();
			// Reading Handle creates the window handle before Instrument is given the form.
			IntPtr handle = startForm.Handle;
			Instr.StartForm = startForm;
			Instr.Initialize();
			FlashSettings.Advanced.SetValue("Advanced", "Simulator", true);
			Instr.ClearError();
			Instr.ClearPumpError();
			Instr.ProtocolFiles.Script = new ArrayList();
			Instr.CurrentInfo.ProtocolIndex = 0;
		}

		static void WaitReady()
		{
			// Ready means the configuration has been read, RunState is Ready and no job is
			// running.
			Rig.WaitFor(() => Instr.Config != null && Instr.Status.RunState == RunState.Ready && !Instr.Busy);
		}

		internal static Reader Start(Reader reader = null)
		{
			reader = reader ?? new Reader();
			reader.Start(Port());
			Connect(reader.Line.ProgramPort);
			WaitReady();
			return reader;
		}

		[Fact]
		public void InitializeDetectsSerialsFirmwareHeadsAndPumps()
		{
			Reader reader = new Reader();
			reader.Heads[2] = "NONE";
			Start(reader);
			InstrumentConfig config = Instr.Config;
			// Expected values are the Reader's defaults. Only the third head was set to "NONE", so
			// HeadTypes ends in null and no absorbance head is available.
			Assert.Equal(("L0412077", "3.17", "MR0412077", "loader v1.20"),
				(config.Controller.sn, config.Controller.fw_rev, config.Instrument.sn, config.LoaderVersion));
			Assert.Equal(new string[] { "HD_LPMT", "HD_FLUO", null }, config.HeadTypes);
			Assert.Equal("KB0107", config.currentActiveFilter);
			InstrumentStatus status = Instr.Status;
			Assert.True(status.LumoAvailable && status.FluoroAvailable && !status.AbsAvailable);
			Assert.True(status.Injector1Available && status.Injector2Available && status.HeaterAvailable);
			Assert.True(status.DoorClosed && status.Plate);
		}

		[Fact]
		public void DoorOpensAndClosesOnWhatIsOnTheCarrier()
		{
			Reader reader = Start();
			Instr.CloseDoor(false);
			Rig.WaitFor(() => !Instr.Busy && !Instr.Status.DoorClosed);
			Assert.Equal(Instr.DoorState.OpenPlate, Instr.DoorClosedSensor());
			// The plate is taken off before the door closes, so the closed door then reports no
			// plate.
			reader.PlateLoaded = false;
			Instr.CloseDoor(true);
			Rig.WaitFor(() => !Instr.Busy && Instr.Status.DoorClosed);
			Assert.Equal(Instr.DoorState.Closed, Instr.DoorClosedSensor());
			Assert.False(Instr.Status.Plate);
		}

		[Theory]
		[InlineData(OperationType.Absorbance)]
		[InlineData(OperationType.Fluorescence)]
		[InlineData(OperationType.Luminescence)]
		public void ReadRunsToCompleteWithTheReadersValues(OperationType type)
		{
			Reader reader = Start();
			if (type == OperationType.Luminescence)
				Rig.ActivatePMT();
			Rig.Add(type, "U1", "U2", "U3");
			List<WellDetails> wells = Rig.Run().WellList;
			for (int i = 0; i < 3; i++)
			{
				// The reader gives OD 0.05 per well number through the first filter
				if (type == OperationType.Absorbance)
					Assert.Equal(0.05 * (i + 1), Convert.ToDouble(wells[i].OD[0]), 3);
				else
					Assert.Equal(reader.Readings[i], Convert.ToSingle(wells[i].Result[0]));
			}
		}

		[Fact]
		public void ShakeStepShakesThenMovesThePlateHome()
		{
			Reader reader = Start();
			Rig.Add(OperationType.Shaking).ShakeTime = 1;
			Rig.Run();
			Assert.True(reader.ShakeCycles > 0);
			// After shaking, the plate is moved back to Home.
			Assert.Equal(PlateTargets.Home, reader.Position);
		}

		[Fact]
		public void HeaterIsSetAndReadBack()
		{
			Start();
			Instr.SetTemperature(37f);
			Rig.WaitFor(() => Instr.GetTemperature() > 36.9f);
			Instr.SetTemperature(0f);
			// Heating is waited for up to 36.9 and cooling down to 22.1.
			Rig.WaitFor(() => Instr.GetTemperature() < 22.1f);
		}

		[Fact]
		public void PumpStrokesRunAfterInitializingThePumps()
		{
			Start();
			Assert.Equal(4, Rig.PumpSequence(ActionOptions.purge));
			Assert.True(Instr.PumpsInitialized);
		}

		[Fact]
		public void NonVolatileDictionaryIsKeptByTheReader()
		{
			Reader reader = Start();
			Instr.WriteDataToNonVolatileDictionary("KB0107", "3,2");
			// Connecting again to the same Reader makes the entry come back in the configuration
			// in the form "key:value;".
			Connect(reader.Line.ProgramPort);
			WaitReady();
			Assert.Equal("KB0107:3,2;", Instr.Config.NVDValue);
			Assert.Equal("3,2", Instr.ReadDataFromNonVolatileDictionary("KB0107"));
		}

		[Fact]
		public void FirmwareUpdateSendsTheLinesInLoadOrder()
		{
			Reader reader = Start();
			DirectoryInfo dir = Directory.CreateDirectory(Path.Combine(Rig.Root, "ldf"));
			File.WriteAllText(Path.Combine(dir.FullName, "AF.LDF"), "send 3 4\n");
			File.WriteAllText(Path.Combine(dir.FullName, "FC.LDF"), "; config\nsend 1 256 2\n");
			Instr.SendFiles(dir.GetFiles());
			Rig.WaitFor(() => Instr.Status.RunState == RunState.UpdateComplete);
			// FC.LDF is sent before AF.LDF, though AF sorts first. The line starting with ";" is
			// not sent, and the 256 arrives as 0.
			Assert.Equal(new string[] { "1 0 2", "3 4" }, reader.Line.Loader.Firmware.Select(line => string.Join(" ", line)));
		}

		[Fact]
		public void InstrumentErrorReachesTheCallerAndIsCleared()
		{
			Reader reader = new Reader();
			reader.Heads[0] = "NONE";
			Start(reader);
			// With the first head set to "NONE", asking for that head's parameters raises the
			// instrument's head-invalid error code.
			InstrumentErrorException error = Assert.Throws<InstrumentErrorException>(() => Instr.GetLPMTParams());
			Assert.Equal((int)LLC_ERROR.ERROR_HEAD_INVALID, error.ErrorCode);
			// The next call succeeds, so the error was cleared and does not block later commands.
			Assert.Equal("AB0555", Instr.GetABSBParams().sn);
		}

		[Theory]
		[InlineData(false, 2)]
		[InlineData(true, 7)]
		public void PortThatDoesNotAnswerIsTriedAgainUntilTheReaderAnswers(bool silentLine, int seconds)
		{
			string port = Port();
			// In the silent case a line is opened on the port, but nothing on it ever answers.
			if (silentLine)
				new SerialLine(port);
			Connect(port);
			Thread.Sleep(seconds * 1000);
			// While nothing answers, there is no configuration and no error is reported. A Reader
			// started later on the same port is still found, so Instrument keeps trying the port.
			Assert.True(Instr.Config == null && Instr.Status.Error == null);
			new Reader().Start(port);
			WaitReady();
		}
	}
}
