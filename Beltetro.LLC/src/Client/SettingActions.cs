using System;
using System.Threading;
using Beltetro.LLC.Structures;

namespace Beltetro.LLC.Client
{
	/// <summary>
	/// Reads the non-volatile dictionary (value null) or writes it: NVD irw = 0 loads the record
	/// storage into NVD.s, irw = 1 stores NVD.s.
	/// </summary>
	internal class NonVolatileDictionaryAction : LLCAction
	{
		private NVD nvd = new NVD();

		public NonVolatileDictionaryAction(string value)
		{
			nvd.s = value;
		}

		public string Value
		{
			get { return nvd.s; }
		}

		protected override void Execute()
		{
			if (nvd.s != null)
			{
				nvd.irw = 1;
				CheckStatus(presentationClient.Command(nvd, "irw", "s"));
				return;
			}
			nvd.irw = 0;
			CheckStatus(presentationClient.Command(nvd, "irw"));
			while (CheckStatus(presentationClient.Query(nvd, "s")) > 0)
				Thread.Sleep(100);
		}
	}

	/// <summary>
	/// Sets both heater zones to a temperature in degrees Celsius (a setting below the room's
	/// leaves the heater off).
	/// </summary>
	internal class HeaterAction : LLCAction
	{
		private TCS tcs = new TCS();

		public HeaterAction(float temperature)
		{
			// Tenths of a degree Fahrenheit
			tcs.s0 = (short)Math.Round(18 * temperature + 320);
			tcs.s1 = tcs.s0;
		}

		protected override void Execute()
		{
			CheckStatus(presentationClient.Command(tcs, "s0", "s1"));
		}
	}

	/// <summary>
	/// Reads the chamber temperature in degrees Celsius: the mean of the two zones.
	/// </summary>
	internal class ReadTemperatureAction : LLCAction
	{
		private TCS tcs = new TCS();

		public float Temperature
		{
			get { return ((tcs.r0 + tcs.r1) / 2f - 320) / 18; }
		}

		protected override void Execute()
		{
			while (CheckStatus(presentationClient.Query(tcs, "r0", "r1")) > 0)
				Thread.Sleep(100);
		}
	}

	/// <summary>
	/// Turns the PMT mode bit of the controller's mode on or off.
	/// </summary>
	internal class PMTAction : LLCAction
	{
		private bool state;

		public PMTAction(bool state)
		{
			this.state = state;
		}

		protected override void Execute()
		{
			Beltetro.LLC.Structures.LLC controller = new Beltetro.LLC.Structures.LLC();
			while (CheckStatus(presentationClient.Query(controller, "mode")) > 0)
				Thread.Sleep(100);
			if (state)
				controller.mode |= (short)PMT.Activate;
			else
				controller.mode &= ~(short)PMT.Activate;
			CheckStatus(presentationClient.Command(controller, "mode"));
		}
	}

	/// <summary>
	/// Puts the instrument to sleep or wakes it.
	/// </summary>
	internal class SleepModeAction : LLCAction
	{
		private INSTRUM instrum = new INSTRUM();

		public SleepModeAction(bool state)
		{
			instrum.sleep = (short)(state ? 1 : 0);
		}

		protected override void Execute()
		{
			CheckStatus(presentationClient.Command(instrum, "sleep"));
		}
	}
}
