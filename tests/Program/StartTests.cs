using System.Reflection;
using System.Windows.Forms;
using InstrumentTests;
using Modulus.Tests.Controls;
using Xunit;
using Instr = Beltetro.Instrument.Instrument;

namespace Modulus.Tests.Program
{
	/// <summary>
	/// The program's start as App.Main does it, on the simulator that the flash-drive settings
	/// choose: the UIManager builds every screen, the Guide is the start page, and Instrument
	/// Control opens Form1 on its Read tab.
	/// </summary>
	[Collection("Instrument")]
	public class StartTests
	{
		[Fact]
		public void StartBuildsTheGuideAndInstrumentControlOpensForm1()
		{
			UIManager ui = Screens.Start();
			Guide guide = Assert.IsType<Guide>(ui.StartForm);
			try
			{
				guide.Show();
				Assert.False(ui.mainForm.Visible);
				typeof(Guide).GetMethod("cmdInstCtrl_Action", BindingFlags.NonPublic | BindingFlags.Instance)
					.Invoke(guide, new object[] { null, null });
				Assert.True(ui.mainForm.Visible);
				Assert.False(guide.Visible);
				Assert.True(Touch.Part<ReadTabPanel>(ui.mainForm, "readTabPanel").Visible);
				Assert.False(Touch.Part<ResultsTabPanel>(ui.mainForm, "resultsTabPanel").Visible);
			}
			finally
			{
				Screens.StatusTimer(false);
				ui.mainForm.Hide();
				guide.Hide();
			}
		}
	}
}
