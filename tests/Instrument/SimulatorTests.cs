/*
 * Runs each of the instrument's jobs on the simulated instrument through the same Instrument calls
 * the program makes. Rig starts the instrument, adds protocol steps, runs them and waits on
 * conditions. The expected numbers are the readings the simulator returns. Passing names to
 * Rig.Start changes which parts are fitted; "absCheckBox" and "pumpCheckBox2" leave out the
 * absorbance head and the second injector.
 */
using System;
using System.Collections.Generic;
using Beltetro.Instrument;
using Xunit;
using Instr = Beltetro.Instrument.Instrument;

namespace InstrumentTests
{
	/// <summary>
	/// The instrument's jobs on the simulated instrument, through Instrument as the program calls it.
	/// </summary>
	[Collection("Instrument")]
	public class SimulatorTests
	{
		[Fact]
		public void InitializeDetectsHeadsPumpsHeaterDoorAndPlate()
		{
			Rig.Start("absCheckBox", "pumpCheckBox2");
			InstrumentStatus status = Instr.Status;
			Assert.True(status.LumoAvailable && status.FluoroAvailable && status.Injector1Available);
			Assert.False(status.AbsAvailable || status.Injector2Available);
			Assert.True(status.HeaterAvailable && status.DoorClosed && status.Plate);
		}

		[Fact]
		public void DoorOpensAndCloses()
		{
			Rig.Start();
			Instr.CloseDoor(false);
			// CloseDoor(false) opens the door. Because a plate is on the carrier, the sensor then
			// reports OpenPlate, not a plain open door.
			Rig.WaitFor(() => !Instr.Busy && !Instr.Status.DoorClosed);
			Assert.Equal(Instr.DoorState.OpenPlate, Instr.DoorClosedSensor());
			Instr.CloseDoor(true);
			Rig.WaitFor(() => !Instr.Busy && Instr.Status.DoorClosed);
			Assert.Equal(Instr.DoorState.Closed, Instr.DoorClosedSensor());
		}

		[Fact]
		public void AbsorbanceReadGivesEachWellItsOD()
		{
			Rig.Start();
			Rig.Add(OperationType.Absorbance, "U1", "U2", "U3");
			List<WellDetails> wells = Rig.Run().WellList;
			for (int i = 0; i < 3; i++)
				Assert.Equal(0.02 * (i + 1), Convert.ToDouble(wells[i].OD[0]), 3);
			Assert.Single(Instr.PList);
		}

		[Fact]
		public void RepeatedDualWavelengthReadPairsTheReadingsOfEachRun()
		{
			Rig.Start();
			ProtocolSerializable step = Rig.Add(OperationType.Absorbance, "U1");
			step.SetWavelengthCount(InjectorID.Left, 2);
			step.SetWavelength2(InjectorID.Left, "560");
			step.RunCount = 3;
			step.RunPeriod = 1;
			WellDetails well = Rig.Run().WellList[0];
			// OD 0.02 at 450 nm and 0.04 at 560 nm in every run; the analysis gives Read1 / Read2.
			Assert.Equal(6, well.OD.Count);
			for (int run = 0; run < 3; run++)
				Assert.Equal(0.5, Convert.ToDouble(well.AnalyzedValue[run]), 3);
		}

		[Fact]
		public void KineticLuminescenceReadGivesEveryReading()
		{
			Rig.Start();
			Rig.ActivatePMT();
			ProtocolSerializable step = Rig.Add(OperationType.Luminescence, "U1", "U2");
			step.Kinetics = true;
			step.KineticCount = 3;
			step.KineticIntTime = 0.1f;
			List<WellDetails> wells = Rig.Run().WellList;
			for (int k = 0; k < 3; k++)
				Assert.Equal(20.0 * (1 + 0.1 * k), Convert.ToDouble(wells[1].Result[k]), 3);
		}

		[Fact]
		public void FluorescenceReadWithTheProtocolsKit()
		{
			Rig.Start();
			Rig.Add(OperationType.Fluorescence, "U1");
			Assert.Equal(50.0, Convert.ToDouble(Rig.Run().WellList[0].Result[0]), 3);
		}

		[Fact]
		public void DispenseShakeIncubateAndPromptStepsRunInTurn()
		{
			Rig.Start();
			Rig.PumpSequence(ActionOptions.purge);
			Rig.Add(OperationType.Dispense, "U1").SetVolume(InjectorID.Left, 20);
			Rig.Add(OperationType.Shaking).ShakeTime = 1;
			Rig.Add(OperationType.Incubation).IncubateTime = 1;
			Rig.Add(OperationType.UserPrompt);
			// The action answers the user prompt, so that all four steps finish and each leaves an
			// entry in PList.
			Rig.Run(0, () => Rig.Press("Continue"));
			Assert.Equal(4, Instr.PList.Count);
		}

		[Fact]
		public void StopEndsTheReadAsAborted()
		{
			Rig.Start();
			Rig.Add(OperationType.Absorbance, "U1", "U2", "U3", "U4", "U5", "U6");
			// Stop is requested only once the read is under way, so it lands in the middle of the
			// six wells.
			Rig.Run(-2, () => { if (Instr.Status.IsReading) Instr.StopAction(); });
		}

		[Fact]
		public void PMTIsActivatedAfterItsWarmUpAndSwitchedOff()
		{
			Rig.Start();
			Rig.ActivatePMT();
			Assert.True(Instr.ActivatePMT(false));
			Assert.Equal(PMTState.Deactivated, Instr.Status.PMTState);
		}

		[Fact]
		public void HeaterBringsTheChamberToItsSetting()
		{
			Rig.Start();
			Instr.SetTemperature(37f);
			// The cooling is waited for only down to 25.5, not to the setting of 0.
			Rig.WaitFor(() => Instr.GetTemperature() > 36.5f);
			Instr.SetTemperature(0f);
			Rig.WaitFor(() => Instr.GetTemperature() < 25.5f);
		}

		[Theory]
		[InlineData(ActionOptions.prime, 13)]
		[InlineData(ActionOptions.flush, 3)]
		[InlineData(ActionOptions.purge, 4)]
		public void PumpSequenceRunsItsStrokesAfterInitializingThePumps(ActionOptions action, int steps)
		{
			Rig.Start();
			// Expected stroke counts as returned by Rig.PumpSequence: 13 to prime, 3 to flush, 4
			// to purge.
			Assert.Equal(steps, Rig.PumpSequence(action));
			Assert.True(Instr.PumpsInitialized);
		}

		[Fact]
		public void SleepModeIsRefusedWhileTheInstrumentReportsAnError()
		{
			Rig.Start();
			Assert.True(Instr.SetSleepMode(true));
			// Ticking the error box makes the simulator report an error, and from then on the
			// sleep mode call is refused.
			Rig.Tick("errorCheckBox", true);
			Assert.False(Instr.SetSleepMode(false));
		}

		[Fact]
		public void StoredCalibrationOffsetsGoToTheInstrumentsMemory()
		{
			Rig.Start();
			string serial = Instr.GetABSBParams().sn;
			Rig.Set("PlateCalibration", "EnablePlateCalibration", true);
			// The offsets are stored under the absorbance head's serial. Calibrating copies them
			// into the instrument's non-volatile dictionary under the same key.
			Rig.Set("PlateCalibration", serial, "12,-6");
			Instr.CalibrateAbsHead();
			Assert.Equal("12,-6", Instr.ReadDataFromNonVolatileDictionary(serial));
		}
	}
}
