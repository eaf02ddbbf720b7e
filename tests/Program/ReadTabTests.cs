/*
 * Each test drops palette buttons onto the composer, edits the steps through the pads that
 * UIManager owns, and then checks the Protocol objects in the shared script, the XML files in the
 * user protocol directory, or the settings. The constructor captures the script, protocol name,
 * index, category and form visibility. Dispose closes the pads and dialogs, restores those values,
 * refreshes the screen, and deletes the user directory's rt*.xml files, so every name saved here
 * starts with rt. The typing helpers tap at fixed pixel offsets, so they follow the pad layouts.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Beltetro.Instrument;
using Beltetro.LLC.Client;
using Modulus.Tests.Controls;
using UIControls;
using Xunit;
using Instr = Beltetro.Instrument.Instrument;

namespace Modulus.Tests.Program
{
	/// <summary>
	/// Form1's Read tab as UIManager builds it: steps dragged from the palette into the composer,
	/// their bodies edited through their pads, and protocol files kept through the header.
	/// </summary>
	[Collection("Instrument")]
	public class ReadTabTests : IDisposable
	{
		/// <summary>
		/// The index of a character here is its key's place on the keypad: ten keys to a row, each
		/// 50 wide and 45 high. For example, 'q' is index 10, column 0 of row 1, tapped at (34,
		/// 76).
		/// </summary>
		const string keys = "1234567890qwertyuiopasdfghjkl_zxcvbnm";
		readonly UIManager ui = Screens.Start();
		readonly ReadTabPanel read;
		readonly ArrayList script = Instr.ProtocolFiles.Script;
		readonly string name = Instr.CurrentInfo.Name;
		readonly int index = Instr.CurrentInfo.ProtocolIndex;
		readonly ProtocolCat category = Instr.CurrentInfo.Category;
		readonly bool shown;
		/// <summary>
		/// Dispose deletes only rt*.xml files in this directory.
		/// </summary>
		readonly DirectoryInfo user = Instr.ProtocolFiles.GetProtocolDirectory(new ProtocolInfo { Category = ProtocolCat.User });

		public ReadTabTests()
		{
			// The panel is found by name inside the main form.
			read = Touch.Part<ReadTabPanel>(ui.mainForm, "readTabPanel");
			shown = ui.mainForm.Visible;
			ui.mainForm.Show();
			Instr.ProtocolFiles.Script = new ArrayList();
			Instr.CurrentInfo.ProtocolIndex = 0;
		}

		public void Dispose()
		{
			// The dialogs are closed first, so none is still open when the script and screen are
			// restored under it.
			ui.EditExperimentNotesDialog.ForceClose();
			ui.EditDialog.ForceClose();
			ui.Dialog.ForceClose();
			ui.FilePad.Close();
			Instr.ProtocolFiles.Script = script;
			Instr.CurrentInfo.ProtocolIndex = index;
			Instr.CurrentInfo.Name = name;
			Instr.CurrentInfo.Category = category;
			ui.mainForm.ScriptListChanged();
			ui.DisplayCurrentProtocol();
			ui.mainForm.Visible = shown;
			foreach (FileInfo file in user.GetFiles("rt*.xml"))
				file.Delete();
		}

		static void Mouse(Control c, string handler, int x, int y)
		{
			// The mouse handlers are protected, so reflection calls them directly with the given
			// point.
			typeof(Control).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(c, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
		}

		/// <summary>
		/// Drags a palette button and lets it go over the composer list.
		/// </summary>
		void Drop(params string[] buttons)
		{
			foreach (string button in buttons)
			{
				Control b = Touch.Part<Control>(read, button);
				// The offsets are relative to the button. Subtracting its position puts the
				// release 30 right and 100 below the composer's corner.
				Touch.Tap(b, read.ScriptingPanel.Left + 30 - b.Left, read.ScriptingPanel.Top + 100 - b.Top);
			}
		}

		Control Step(int index)
		{
			Control step = read.ScriptingPanel.Controls[index];
			// A tap near the step's corner selects it for editing.
			Touch.Tap(step, 5, 5);
			return step;
		}

		T Part<T>(params string[] path)
		{
			object o = read;
			// Each name is looked up inside the part found by the previous one.
			foreach (string name in path)
				o = Touch.Part<object>(o, name);
			return (T)o;
		}

		static void Type(KeyPad pad, string text)
		{
			foreach (int i in text.Select(c => keys.IndexOf(c)))
				Touch.Tap(Touch.Skin(pad), 9 + (i % 10) * 50 + 25, 9 + (i / 10) * 45 + 22);
			Touch.Tap(Touch.Skin(pad), 549, 120);
		}

		void Number(SettingControl setting, string digits)
		{
			Touch.Tap(setting);
			// The numpad has three keys to a row, 55 wide and 50 high. For example, '2' is index
			// 7, column 1 of row 2, tapped at (91, 134).
			foreach (int i in digits.Select(c => "7894561230".IndexOf(c)))
				Touch.Tap(Touch.Skin(ui.NumPad), 9 + (i % 3) * 55 + 27, 9 + (i / 3) * 50 + 25);
			Touch.Tap(ui.NumPad.CmdOK);
		}

		static void Choose(RadioBtnPad pad, string label)
		{
			// The first button whose label starts with the text is chosen, so a short label such
			// as "6" must not also begin an earlier button's label.
			Touch.Tap(pad.Controls.OfType<TouchButton>().First(b => b.PostLabel.StartsWith(label)));
			Touch.Tap(pad.CmdOK);
		}

		/// <summary>
		/// Touches the protocol button, answers Save and types the name into Save Protocol As.
		/// </summary>
		void SaveAs(string text)
		{
			Touch.Tap(Part<SettingControl>("readHeader", "cmdProtocol"));
			// The protocol button asks what to do first, and Save opens the name editor.
			Touch.Tap(Touch.Button(ui.Dialog, "Save"));
			Touch.Tap(Touch.Part<Control>(ui.EditDialog, "cmdEditText"));
			Type(Touch.Part<KeyPad>(ui.EditDialog, "keyPad"), text);
			Touch.Tap(Touch.Button(ui.EditDialog, "Save"));
		}

		bool Saved(string protocol)
		{
			return File.Exists(Path.Combine(user.FullName, protocol + ".xml"));
		}

		[Fact]
		public void FourStepProtocolIsComposedAndItsSettingsReadBack()
		{
			ui.ActivateTab(TabSelector.Tabs.Read);
			Drop("cmdAbs", "cmdShake", "cmdLumi", "cmdFluo");
			// Each drop adds one step control.
			Assert.Equal(4, read.ScriptingPanel.Controls.Count);

			Control abs = Step(0);
			// A move that reaches the step after the list was rebuilt under it is not a drag.
			Mouse(abs, "OnMouseMove", 5, 60);
			Touch.Tap(Part<Control>("readAbsBody", "cmdLeftWavelength"));
			Touch.Tap(Touch.Skin(ui.EnumPad).Controls.OfType<TouchButton>().Single(b => b.Text == "600"), 5, 5);
			Step(1);
			Touch.Tap(Part<Control>("shakingPanel", "shakingIntensitySetting"));
			Choose(Part<RadioBtnPad>("shakingPanel", "shakingIntensityPad"), "High");
			Step(2);
			Number(Part<SettingControl>("readLumBody", "cmdLeftIntegration"), "2");
			// The loop count belongs to the whole script: every step is checked for 3 at the end.
			Number(Part<SettingControl>("cmdLoop"), "3");
			Step(3);
			// Selecting the fourth step shows the fluorescence body.
			Assert.True(Part<Control>("readFluorBody").Visible);
			Touch.Tap(Part<Control>("readFluorBody", "filterSetting"));
			Choose(Part<RadioBtnPad>("readFluorBody", "filterPad"), "Green");

			ProtocolSerializable[] steps = Instr.ProtocolFiles.Script.Cast<Protocol>().Select(p => p.GetCurrProtocolSerobj()).ToArray();
			Assert.Equal(new[] { OperationType.Absorbance, OperationType.Shaking, OperationType.Luminescence, OperationType.Fluorescence }, steps.Select(s => s.Type).ToArray());
			Assert.Equal("600", steps[0].GetWavelength1(InjectorID.Left));
			Assert.Equal(ShakeIntensities.High, steps[1].ShakeIntensity);
			Assert.Equal(2f, steps[2].GetIntegrationTime(InjectorID.Left));
			Assert.Equal(FluorometerFP.Green, steps[3].FluoroFilter);
			Assert.All(steps, s => Assert.Equal(3, s.LoopCount));
		}

		[Fact]
		public void StepDraggedDownTheListStaysTheOneBeingEdited()
		{
			Drop("cmdAbs", "cmdShake", "cmdLumi");
			Control abs = read.ScriptingPanel.Controls[0];

			Mouse(abs, "OnMouseDown", 5, 5);
			// Releasing 80 below the press moves Absorbance to the third place. The current
			// protocol must follow the moved object, not stay at its old index.
			Mouse(abs, "OnMouseUp", 5, 85);

			Assert.Same(Instr.ProtocolFiles.Script[2], Instr.CurrentProtocol);
			Assert.Equal(OperationType.Absorbance, Instr.CurrentProtocol.GetCurrProtocolSerobj().Type);
		}

		[Fact]
		public void ProtocolIsSavedSavedAsRenamedOpenedAndDeleted()
		{
			ProtocolFilePad pad = ui.FilePad;
			Drop("cmdAbs", "cmdShake");
			SaveAs("rtone");
			// After the first Save As, the file pad is shown and OK closes it.
			Assert.True(pad.Visible);
			Touch.Tap(pad.CmdOK);
			SaveAs("rttwo");
			Assert.True(Saved("rtone") && Saved("rttwo"));

			pad.ShowCurrentFile("rtone");
			Touch.Tap(Touch.Part<Control>(pad, "cmdRename"));
			Type(Touch.Part<KeyPad>(Touch.Part<EditDialog>(pad, "renameDialog"), "keyPad"), "rtnew");
			Touch.Tap(Touch.Button(Touch.Part<EditDialog>(pad, "renameDialog"), "OK"));
			// Rename moves the file rather than copying it.
			Assert.False(Saved("rtone"));

			pad.ShowCurrentFile("rtnew");
			Touch.Tap(pad.CmdOK);
			Assert.Equal(new[] { OperationType.Absorbance, OperationType.Shaking },
				Instr.ProtocolFiles.Script.Cast<Protocol>().Select(p => p.GetCurrProtocolSerobj().Type).ToArray());
			Assert.Equal("rtnew", Part<SettingControl>("readHeader", "cmdProtocol").Text);
			// Opening a file records it as the last protocol in the settings.
			Assert.Equal("rtnew", (string)ConfigSettings.Application.GetValue("UserInterface", "LastProtocol", typeof(string)));
			// Save offers the name it opened under and writes that file alone.
			Touch.Tap(Part<SettingControl>("readHeader", "cmdProtocol"));
			Touch.Tap(Touch.Button(ui.Dialog, "Save"));
			Touch.Tap(Touch.Button(ui.EditDialog, "Save"));
			Assert.True(Saved("rtnew") && !Saved("rtone"));

			pad.ShowCurrentFile("rtnew");
			Touch.Tap(Touch.Part<Control>(pad, "cmdDelete"));
			Touch.Tap(Touch.Button(Touch.Part<Dialog>(pad, "confirmDlg"), "OK"));
			Assert.False(Saved("rtnew"));
			// Deleting one file leaves the other in place.
			Assert.True(Saved("rttwo"));
			Touch.Tap(pad.CmdOK);
			Assert.False(pad.Visible);
		}

		[Fact]
		public void NotesAreSavedWithTheProtocol()
		{
			Drop("cmdAbs", "cmdLumi");
			Touch.Tap(Part<SettingControl>("readHeader", "cmdExperimentNotes"));
			Touch.Tap(Touch.Part<Control>(ui.EditExperimentNotesDialog, "cmdEditText"));
			Type(Touch.Part<KeyPad>(ui.EditExperimentNotesDialog, "keyPad"), "ph7");
			Touch.Tap(Touch.Button(ui.EditExperimentNotesDialog, "Save"));
			SaveAs("rtnotes");
			// The script is emptied, so the notes checked below can only come from the file that
			// OK opens.
			Instr.ProtocolFiles.Script.Clear();

			Touch.Tap(ui.FilePad.CmdOK);

			Assert.Equal("ph7", ((Protocol)Instr.ProtocolFiles.Script[0]).GetCurrProtocolSerobj().ExperimentNotes);
		}

		[Fact]
		public void PlateSelectionWithBlankStandardUnknownAndFitIsStoredInTheProtocol()
		{
			Drop("cmdAbs");
			Step(0);
			Touch.Tap(Part<Control>("readAbsBody", "plateSelectionPanel", "pFormatSetting"));
			Choose(ui.FormatSelectionPad, "6");
			Touch.Tap(Touch.Button(ui.Dialog, "Continue"));
			PlatePadCurveFit pad = ui.PlatePadCurveFit;
			Plate plate = pad.SelectionPlate;
			// Lays the wells out at the plate's own size, so their rectangles give points to tap.
			plate.PlateWells.ChangePlateSize(plate.Size, false);
			Action<int, string> mark = (col, button) =>
			{
				System.Drawing.Rectangle r = plate.PlateWells.AllWells[col, 0].rect;
				Touch.Tap(plate, r.X + r.Width / 2, r.Y + r.Height / 2);
				// The tap at the well's centre selects it, and the button gives it its role.
				Touch.Tap(Touch.Part<Control>(pad, button));
			};

			Touch.Tap(Part<Control>("readAbsBody", "plateSelectionPanel", "cmdPlate"));
			mark(0, "cmdUnknown");
			// Changing the fit clears the plate, whatever its format.
			Touch.Tap(Touch.Part<Control>(pad, "curveFitSetting"));
			// Changing the fit raises a confirmation, which is answered OK ahead of time.
			Touch.AnswerNextDialog("OK");
			Choose(Touch.Part<CurveFitPad>(pad, "curveFitPad"), "Linear");
			// The wells marked earlier are gone after the fit changes.
			Assert.Equal("00", pad.WellMap);
			mark(0, "cmdBlank");
			mark(1, "cmdStandard");
			mark(2, "cmdUnknown");
			Touch.AnswerNextDialog("OK");
			Touch.Tap(pad.CmdOK);

			ProtocolSerializable step = Instr.CurrentProtocol.GetCurrProtocolSerobj();
			Assert.Equal("E0", step.WellMap);
			Assert.Equal("Linear Fit", step.CurveFit);
			// Blank is stored as the reference state, in column order.
			Assert.Equal(new[] { SelectState.reference, SelectState.standard, SelectState.unknown },
				step.WellList.Cast<WellDetails>().Select(w => w.SelectState).ToArray());
		}

		[Fact]
		public void EmptyProtocolNameIsRefused()
		{
			Drop("cmdAbs");
			Instr.CurrentInfo.Name = "";
			Touch.Tap(Part<SettingControl>("readHeader", "cmdProtocol"));
			Touch.Tap(Touch.Button(ui.Dialog, "Save"));
			// Saving with no name shows a warning, which is answered OK ahead of time.
			Touch.AnswerNextDialog("OK");

			Touch.Tap(Touch.Button(ui.EditDialog, "Save"));

			Assert.Equal("Please type a protocol name.", Touch.Answered);
			Assert.False(Saved(""));
			// A refused save does not go on to show the file pad.
			Assert.False(ui.FilePad.Visible);
		}

		[Fact]
		public void AbsorbanceWavelengthOnAReaderWithTwoFiltersShowsTheClosestOfThem()
		{
			ConfigSettings.Application.SetValue("AbsorbanceHead", "Filters", "450,560");
			try
			{
				ReadAbsBody body = new ReadAbsBody(new Panel(), 0, 0);
				// With only 450 and 560 fitted, 600 is nearest to 560 at index 1.
				Assert.Equal(1, body.FilterIndex(new Protocol(), "600"));
			}
			finally
			{
				// Puts back the four-filter list so the tests that follow see it.
				ConfigSettings.Application.SetValue("AbsorbanceHead", "Filters", "450,560,600,750");
			}
		}
	}
}
