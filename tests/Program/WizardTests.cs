using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Beltetro.Instrument;
using Modulus.Tests.Controls;
using UIControls;
using Xunit;
using Instr = Beltetro.Instrument.Instrument;

namespace Modulus.Tests.Program
{
	/// <summary>
	/// The Guide's wizards as UIManager builds them: Prepare makes a protocol page by page and
	/// Select opens a stored one; both end on Form1's Read tab with that protocol open.
	/// </summary>
	[Collection("Instrument")]
	public class WizardTests
	{
		UIManager ui = Screens.Start();
		Guide guide;
		WizardBase wizard;

		WizardPage Page
		{
			get { return Touch.Part<ArrayList>(wizard, "wizPages").Cast<WizardPage>().Single(p => p.Active); }
		}

		string Titles
		{
			get { return string.Join(",", Touch.Part<ArrayList>(wizard, "wizPages").Cast<WizardPage>().Select(p => p.Title)); }
		}

		/// <summary>
		/// Runs the test from the start page through the Guide button, then leaves the screens as
		/// the other tests expect them: the wizard and both forms hidden, Form1 on the tab it had
		/// and with the protocol it had open, the file the test made gone.
		/// </summary>
		void Run(string button, string file, Action test)
		{
			ArrayList script = new ArrayList(Instr.ProtocolFiles.Script);
			ProtocolInfo info = Instr.CurrentInfo;
			string name = info.Name;
			ProtocolCat category = info.Category;
			OperationType type = info.OperationType;
			TabSelector.Tabs tab = Touch.Part<TabSelector.Tabs>(ui.TabSelector, "currentTab");
			guide = (Guide)ui.StartForm;
			ui.ShowGuide(true);
			wizard = Touch.Part<WizardBase>(guide, button == "cmdPrepare" ? "runWizard" : "selectWizard");
			try
			{
				Touch.Tap(Touch.Part<GuideSelector>(guide, button));
				Assert.True(wizard.Visible);
				test();
			}
			finally
			{
				File.Delete(file);
				if (wizard.Visible)
					Touch.Tap(wizard.CmdCancel);
				Instr.ProtocolFiles.Script = script;
				info.Name = name;
				info.Category = category;
				info.OperationType = type;
				ui.mainForm.ScriptListChanged();
				ui.ActivateTab(tab);
				ui.mainForm.Hide();
				guide.Hide();
			}
		}

		/// <summary>
		/// Next, answering the plate adapter prompt that the plate wells page may show.
		/// </summary>
		void Next()
		{
			Answering("Continue", () => Touch.Tap(wizard.CmdNext));
		}

		void Radio(int index)
		{
			Touch.Tap((Control)Touch.Part<ArrayList>(Page, "radioBtns")[index]);
		}

		/// <summary>
		/// Types on a number pad (keys as on PadTests' NumPad) into the setting being edited.
		/// </summary>
		static void Number(NumPad pad, string keys)
		{
			foreach (char key in keys)
			{
				int i = "7894561230.".IndexOf(key);
				Touch.Tap(Touch.Skin(pad), 9 + (i % 3) * 55 + 27, 9 + (i / 3) * 50 + 25);
			}
		}

		static void Choose(string value)
		{
			Touch.Tap(Touch.Skin(Guide.GuideEnumPad).Controls.OfType<TouchButton>().First(b => b.Text == value), 5, 5);
		}

		/// <summary>
		/// Names the protocol on the Finish page's key pad (keys as on PadTests' KeyPad), Back
		/// clearing the name first when it is to be left empty.
		/// </summary>
		void Name(string name)
		{
			Touch.Tap(Touch.Part<KeySettingControl>(Page, "cmdNameSetting"));
			Control skin = Touch.Skin(Guide.GuideKeyPad);
			for (int back = 0; name == "" && back < 20; back++)
				Touch.Tap(skin, 549, 30);
			foreach (char key in name.ToUpper())
			{
				int i = "1234567890QWERTYUIOPASDFGHJKL_ZXCVBNM,.#".IndexOf(key);
				Touch.Tap(skin, 9 + (i % 10) * 50 + 25, 9 + (i / 10) * 45 + 22);
			}
			Touch.Tap(skin, 549, 120);
		}

		/// <summary>
		/// Finish, pressing the labelled button of the dialog it may open; returns that dialog's
		/// message, or null when none opened.
		/// </summary>
		string Finish(string answer = null)
		{
			return Answering(answer, () => Touch.Tap(Touch.Part<PlainButton>(wizard, "cmdFinish")));
		}

		static string Answering(string label, Action action)
		{
			string message = null;
			using (Timer timer = new Timer())
			{
				timer.Interval = 100;
				timer.Tick += delegate
				{
					DialogFrm frm = Application.OpenForms.OfType<DialogFrm>().FirstOrDefault(d => d.Visible);
					if (frm == null)
						return;
					message = frm.DialogControl.MessageLabel.Text;
					Touch.Tap(Touch.Button(frm, label));
				};
				timer.Start();
				action();
			}
			return message;
		}

		ProtocolSerializable OnReadTab(string name)
		{
			Assert.False(guide.Visible);
			Assert.True(ui.mainForm.Visible);
			Assert.True(Touch.Part<ReadTabPanel>(ui.mainForm, "readTabPanel").Visible);
			Assert.Equal(name, Instr.CurrentInfo.Name);
			return Instr.CurrentProtocol.GetCurrProtocolSerobj();
		}

		static string StoredFile(string name, ProtocolCat category = ProtocolCat.User)
		{
			ProtocolInfo info = new ProtocolInfo();
			info.Category = category;
			return Path.Combine(Instr.ProtocolFiles.GetProtocolDirectory(info).FullName, name + ".xml");
		}

		/// <summary>
		/// Stores a one-step protocol as the instrument does, as a Preset or User protocol.
		/// </summary>
		static void Store(string name, ProtocolCat category, OperationType type)
		{
			Protocol protocol = new Protocol();
			protocol.GetCurrProtocolSerobj().Label = name;
			protocol.GetCurrProtocolSerobj().Type = type;
			protocol.GetCurrProtocolSerobj().Category = category;
			ProtocolInfo info = new ProtocolInfo();
			info.Name = name;
			info.Category = category;
			Assert.True(Instr.ProtocolFiles.SaveNewProtocol(protocol, info));
		}

		[Fact]
		public void PrepareMakesADualWavelengthAbsorbanceEndpointOnSomeWellsOfA96WellPlate()
		{
			Run("cmdPrepare", StoredFile("abs1"), () =>
			{
				Next();
				Radio(2);
				Next();
				Next();
				Radio(1);
				Next();
				Choose("560");
				Next();
				Choose("A");
				Touch.Tap(Touch.Part<NumberSettingControl>(Page, "wavelengthA"));
				Number(Guide.GuideNumPadWithOk, "500");
				Touch.Tap(Guide.GuideNumPadWithOk.CmdOK);
				Next();
				Radio(0);
				Next();
				// The header of row A drops that row.
				Plate plate = Guide.GuidePlatePad.SelectionPlate;
				Touch.Tap(plate, 2, plate.Height / 8);
				Next();
				Assert.Equal("Welcome,Measurement,Multiple Reads,Wavelength,Reading,Plate Format,Plate Wells,Finish", Titles);
				Name("abs1");
				Assert.Null(Finish());

				ProtocolSerializable p = OnReadTab("abs1");
				Assert.True(File.Exists(StoredFile("abs1")));
				Assert.Equal(OperationType.Absorbance, p.Type);
				Assert.Equal(ProtocolCat.User, p.Category);
				Assert.Equal(new object[] { 2, "560", "A", "500" }, new object[] { p.GetWavelengthCount(InjectorID.Left), p.WaveLength1[0], p.WaveLength2[0], p.WaveLength2[1] });
				Assert.Equal(1, p.RunCount);
				Assert.Equal("000" + new string('F', 21), p.WellMap);
				Assert.Equal(84, p.WellList.Count);
			});
		}

		[Fact]
		public void PrepareMakesAKineticLuminescenceProtocolWithOneInjector()
		{
			Run("cmdPrepare", StoredFile("lum1"), () =>
			{
				Next();
				Radio(0);
				Next();
				Radio(2);
				Next();
				// Wait, then injector 1's volume, delay and speed, then readings and interval.
				foreach (string value in new[] { "5", "", "50", "2", "100", "", "", "20", "5" })
				{
					if (Page is InjectorsPage)
						Radio(1);
					Number(Guide.GuideNumPad, value);
					Next();
				}
				Assert.Equal("Welcome,Measurement,Multiple Reads,Dark Adapt,Injectors,Reading,Plate Format,Plate Wells,Kinetic,Finish", Titles);
				Name("lum1");
				Finish();

				ProtocolSerializable p = OnReadTab("lum1");
				Assert.Equal(OperationType.Luminescence, p.Type);
				Assert.True(p.Kinetics);
				Assert.Equal(5, p.PreRunDelay);
				Assert.Equal(new object[] { true, false, 50, 2f, 100 }, new object[] { p.GetInject(InjectorID.Left), p.GetInject(InjectorID.Right), p.GetVolume(InjectorID.Left), p.GetDelay(InjectorID.Left), p.GetDispSpeed(InjectorID.Left) });
				Assert.Equal(20, p.KineticCount);
				Assert.Equal(5f, p.KineticIntTime);
			});
		}

		[Fact]
		public void PrepareMakesARepeatedFluorescenceProtocolWithAFilter()
		{
			Run("cmdPrepare", StoredFile("flu1"), () =>
			{
				Next();
				Radio(1);
				Next();
				Radio(1);
				Next();
				Radio(2);
				Next();
				Radio(2);
				Next();
				Next();
				Number(Guide.GuideNumPad, "5");
				Next();
				Number(Guide.GuideNumPad, "2");
				Next();
				Assert.Equal("Welcome,Measurement,Multiple Reads,Reading,Plate Format,Plate Wells,Repeat,Finish", Titles);
				Name("flu1");
				Finish();

				ProtocolSerializable p = OnReadTab("flu1");
				Assert.Equal(OperationType.Fluorescence, p.Type);
				Assert.Equal(FluorometerFP.Green, p.FluoroFilter);
				Assert.False(p.Kinetics);
				Assert.Equal(new[] { 5, 120 }, new[] { p.RunCount, p.RunPeriod });
				Assert.Equal(new[] { 4, 6 }, new[] { p.PlateRows, p.PlateColumns });
			});
		}

		[Theory]
		[InlineData(ProtocolCat.Factory)]
		[InlineData(ProtocolCat.User)]
		public void SelectOpensAPresetOrUserProtocol(ProtocolCat category)
		{
			Store("sel1", category, OperationType.Fluorescence);
			Run("cmdSelect", StoredFile("sel1", category), () =>
			{
				Next();
				ProtocolFilePad pad = Guide.GuideProtocolPad;
				if (category == ProtocolCat.User)
					Touch.Tap(Touch.Part<TouchButton>(pad, "cmdUser"));
				pad.fileListBox.Items.Cast<ListViewItem>().Single(i => i.Text == "sel1").Selected = true;
				Next();
				Finish();

				ProtocolSerializable p = OnReadTab("sel1");
				Assert.Equal(category, Instr.CurrentInfo.Category);
				Assert.Equal(OperationType.Fluorescence, p.Type);
			});
		}

		/// <summary>
		/// An empty name is refused with a message; a name already taken asks to overwrite, and
		/// No keeps the stored protocol. Either way the wizard stays on its Finish page.
		/// </summary>
		[Theory]
		[InlineData("", "OK", "Please type a protocol name.")]
		[InlineData("taken", "No", "Protocol named taken already exists. Overwrite?")]
		public void FinishRefusesAnEmptyOrTakenNameAsTheCodeSays(string name, string answer, string message)
		{
			Store("taken", ProtocolCat.User, OperationType.Fluorescence);
			Run("cmdPrepare", StoredFile("taken"), () =>
			{
				for (int page = 0; page < 7; page++)
					Next();
				Name(name);

				Assert.Equal(message, Finish(answer));
				Assert.True(wizard.Visible);
				Assert.Equal("Finish", Page.Title);
				Assert.False(File.Exists(StoredFile("")));
				Assert.Contains("<Type>Fluorescence</Type>", File.ReadAllText(StoredFile("taken")));
			});
		}
	}
}
