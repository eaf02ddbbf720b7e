using System.Reflection;
using System.Windows.Forms;
using InstrumentTests;
using Instr = Beltetro.Instrument.Instrument;

namespace Modulus.Tests.Program
{
	/// <summary>
	/// The program's screens, built once per test run as App.Main builds them (UIManager is a
	/// single instance), on the simulator that the flash-drive settings choose.
	/// </summary>
	static class Screens
	{
		static UIManager ui;

		public static UIManager Start()
		{
			if (ui == null)
			{
				Rig.Prepare();
				Instr.Initialize();
				ui = UIManager.Instance();
				ui.Initialize();
				Instr.StartForm = ui.StartForm;
			}
			return ui;
		}

		/// <summary>
		/// Turns UIManager's status timer on or off. Left running, it drains the readings that
		/// the instrument tests' own timer feeds to the results.
		/// </summary>
		public static void StatusTimer(bool on)
		{
			((Timer)typeof(UIManager).GetField("statusTimer", BindingFlags.NonPublic | BindingFlags.Instance)
				.GetValue(Start())).Enabled = on;
		}
	}
}
