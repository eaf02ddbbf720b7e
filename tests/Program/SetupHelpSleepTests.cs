using System;
using System.Collections;
using System.Linq;
using System.Windows.Forms;
using Beltetro.Instrument;
using InstrumentStandIn;
using InstrumentTests;
using LLCTests;
using Modulus.InjectorSetup;
using Modulus.Tests.Controls;
using UIControls;
using Xunit;
using Help = Beltetro.Instrument.Help;
using Instr = Beltetro.Instrument.Instrument;

namespace Modulus.Tests.Program
{
	/// <summary>
	/// The injector setup wizard opened by Setup on the Dispense body, the help topics and the
	/// sleep screen, as UIManager builds them, with its status timer watching the pumps.
	/// </summary>
	[Collection("Instrument")]
	public class SetupHelpSleepTests
	{
		/// <summary>
		/// Starts the instrument with the status timer off, then clears the error the client before
		/// reports late for its aborted start: the timer would answer it by stopping the next action.
		/// </summary>
		static UIManager Start(Action start)
		{
			UIManager ui = Screens.Start();
			Screens.StatusTimer(false);
			start();
			Instr.ClearError();
			return ui;
		}

		static SetupWizard Open(UIManager ui)
		{
			Rig.Add(OperationType.Dispense);
			ui.mainForm.ScriptListChanged();
			ui.mainForm.Show();
			ui.ActivateTab(TabSelector.Tabs.Read);
			Screens.StatusTimer(true);
			Touch.Tap(Touch.Button(Touch.Part<ReadTabPanel>(ui.mainForm, "readTabPanel").dispensePanel, "Setup"));
			return Touch.Part<SetupWizard>(Touch.Part<SetupWizardFrm>(ui, "setupForm"), "setupWizard");
		}

		static RadioWizPage Page(SetupWizard wizard)
		{
			return Touch.Part<ArrayList>(wizard, "wizPages").Cast<RadioWizPage>().First(p => p.Active);
		}

		/// <summary>
		/// Passes the welcome page, then takes the radios of the action, injectors and (for a
		/// flush) sequence pages, and the tray page; the pump page's first stroke page is left.
		/// </summary>
		static PumpPage Choose(SetupWizard wizard, params int[] radios)
		{
			Touch.Tap(wizard.CmdNext);
			foreach (int radio in radios)
			{
				Touch.Tap((Control)Touch.Part<ArrayList>(Page(wizard), "radioBtns")[radio]);
				Touch.Tap(wizard.CmdNext);
			}
			PumpPage pump = Assert.IsType<PumpPage>(Page(wizard));
			if (SetupWizard.Actions != ActionOptions.purge)
				Touch.Tap(wizard.CmdNext);
			return pump;
		}

		/// <summary>
		/// Touches the pump button and waits until the wizard moves on.
		/// </summary>
		static void Pump(SetupWizard wizard, string label)
		{
			RadioWizPage page = Page(wizard);
			int sub = page.SubPageIndex;
			Touch.Tap(Touch.Button(page, label));
			Rig.WaitFor(() => Page(wizard) != page || page.SubPageIndex != sub);
		}

		static string Finish(UIManager ui, SetupWizard wizard)
		{
			try
			{
				RadioWizPage finish = Page(wizard);
				PlainButton cmdFinish = Touch.Part<PlainButton>(wizard, "cmdFinish");
				Assert.True(cmdFinish.Visible);
				Touch.Tap(cmdFinish);
				Assert.False(Touch.Part<SetupWizardFrm>(ui, "setupForm").Visible);
				return Touch.Part<TouchLabel>(finish, "bodyText").Text;
			}
			finally
			{
				Close(ui, wizard);
			}
		}

		/// <summary>
		/// Closes the wizard once the pump page has seen the pump's last state, as the next
		/// wizard's run will be told apart from it.
		/// </summary>
		static void Close(UIManager ui, SetupWizard wizard)
		{
			PumpPage pump = Touch.Part<ArrayList>(wizard, "wizPages").OfType<PumpPage>().First();
			Rig.WaitFor(() => Touch.Part<RunState>(pump, "lastPumpState") == Instr.Status.PumpState);
			Screens.StatusTimer(false);
			ui.ShowSetupWizard(false);
			ui.mainForm.Hide();
		}

		[Fact]
		public void PrimeOfBothInjectorsSendsItsStrokesToTheReader()
		{
			Reader reader = null;
			UIManager ui = Start(() => reader = LLCClientTests.Start());
			SetupWizard wizard = Open(ui);
			PumpPage pump = Choose(wizard, 0, 3);
			Pump(wizard, "Prime");
			Assert.Equal("3 I 0,3 A 20,3 D 20,3 A 25,3 D 25,3 A 25,3 D 25,3 A 25,3 D 25,3 A 25,3 D 25,3 A 20,3 D 20",
				string.Join(",", reader.Strokes));
			Assert.Equal(13, SetupWizard.progressDialog.progressBar.Maximum);
			Assert.Equal("Prime Completed", pump.GetSubValues(0)[1]);
			Assert.Equal("Priming completed.", Finish(ui, wizard));
		}

		[Fact]
		public void StandardFlushOfInjector1FlushesWaterAndSkipsTheRest()
		{
			UIManager ui = Start(() => Rig.Start());
			SetupWizard wizard = Open(ui);
			PumpPage pump = Choose(wizard, 1, 1, 0);
			Pump(wizard, "Flush");
			for (int step = 2; step <= 4; step++)
				Touch.Tap(wizard.CmdNext);
			Assert.Equal(new[] { "Tray", "Water Completed", "Ethanol Skipped", "Water Skipped", "Air Skipped" }, pump.GetSubValues(0));
			Assert.Equal("Standard flush completed. Remove the priming tray.", Finish(ui, wizard));
		}

		[Fact]
		public void ReversePurgeRunsBeforeNextIsOffered()
		{
			UIManager ui = Start(() => Rig.Start());
			SetupWizard wizard = Open(ui);
			PumpPage pump = Choose(wizard, 2, 2);
			Assert.False(wizard.CmdNext.Visible);
			Pump(wizard, "Reverse Purge");
			Assert.Equal("Completed", pump.GetSubTitles(true)[0]);
			Assert.Equal("Reverse purge completed.", Finish(ui, wizard));
		}

		[Fact]
		public void PrimeWithNoTrayIsRefused()
		{
			UIManager ui = Start(() => Rig.Start("plateCheckBox"));
			SetupWizard wizard = Open(ui);
			try
			{
				PumpPage pump = Choose(wizard, 0, 1);
				Touch.Answered = null;
				Touch.AnswerNextDialog("OK");
				Touch.Tap(Touch.Button(pump, "Prime"));
				Rig.WaitFor(() => Touch.Answered != null);
				Assert.Equal("No tray in instrument", Touch.Answered);
				Assert.Same(pump, Page(wizard));
				Assert.False(wizard.CmdNext.Visible);
				Assert.Null(Instr.Status.PumpError);
			}
			finally
			{
				Close(ui, wizard);
			}
		}

		[Fact]
		public void HelpOnTheReadTabOpensItsTopic()
		{
			UIManager ui = Start(() => Rig.Start());
			Rig.Add(OperationType.Absorbance);
			Help help = Touch.Part<Help>(ui, "helpForm");
			ui.mainForm.ScriptListChanged();
			ui.mainForm.Show();
			ui.ActivateTab(TabSelector.Tabs.Read);
			try
			{
				Touch.Tap(Touch.Part<PlainButton>(ui.TabSelector, "cmdHelp"));
				Assert.True(help.Visible);
				Assert.Equal("Read Tab", Touch.Part<TouchLabel>(help, "topicTitle").Text);
			}
			finally
			{
				help.Hide();
				ui.mainForm.Hide();
			}
		}

		[Fact]
		public void SleepTurnsHeaterAndPMTOffUntilATouch()
		{
			UIManager ui = Start(() => Rig.Start());
			Rig.ActivatePMT();
			Instr.SetTemperature(37f);
			Instr.HeaterStatus(HeaterState.Activated);
			SleepForm sleep = Touch.Part<SleepForm>(ui, "sleepScreen");
			try
			{
				Sleep.StartTimer(TimeSpan.FromSeconds(1));
				Rig.WaitFor(() => sleep.Visible);
				Assert.True(Sleep.SleepMode);
				Assert.Equal((HeaterState.Deactivated, PMTState.Deactivated), (Instr.Status.HeaterState, Instr.Status.PMTState));
				Touch.Tap(sleep);
				Rig.WaitFor(() => !sleep.Visible);
				Assert.False(Sleep.SleepMode);
			}
			finally
			{
				Sleep.StartTimer(TimeSpan.FromMinutes(120));
			}
		}
	}
}
