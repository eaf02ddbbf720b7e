/*
 * Drives the UIControls touch pads through the setting controls that open them, each hosted on a
 * form by Touch.Host. A tap on the setting opens its pad, and taps at computed points on the pad's
 * skin press keys. The NumKey and Key helpers turn a key into a point on the pad's key grid. The
 * asserts then check the value the setting takes, the edit event it raises, and that the pad
 * closes.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using UIControls;
using Xunit;

namespace Modulus.Tests.Controls
{
	/// <summary>
	/// Tests in the same xUnit collection never run in parallel with each other.
	/// </summary>
	[Collection("UIControls")]
	public class PadTests
	{
		/// <summary>
		/// NumPad keys row by row, three to a row. NumKey drops the space before indexing, so '0'
		/// lands at index 9, the first column of the fourth row.
		/// </summary>
		const string numKeys = "789456123 0.<";
		/// <summary>
		/// KeyPad character keys, ten to a row in four rows. Back, '-', Enter, Caps and Space sit
		/// outside this grid, and Key taps them at fixed points.
		/// </summary>
		const string keyRows = "1234567890QWERTYUIOPASDFGHJKL_ZXCVBNM,.#";

		static void NumKey(NumPad pad, char key)
		{
			int i = numKeys.Replace(" ", "").IndexOf(key);
			// Index i sits in column i % 3 and row i / 3 of 55 by 50 pixel cells, offset 9 pixels:
			// '.' at index 10 is tapped at (91, 184).
			Touch.Tap(Touch.Skin(pad), 9 + (i % 3) * 55 + 27, 9 + (i / 3) * 50 + 25);
		}

		static void Key(KeyPad pad, string key)
		{
			// IndexOf gives -1 for the named keys, whose points never use it.
			int i = keyRows.IndexOf(key);
			// Character keys use 50 by 45 pixel cells: 'Q' at index 10 is column 0, row 1, tapped
			// at (34, 76).
			Point p = key == "Back" ? new Point(549, 30) : key == "Enter" ? new Point(549, 120)
				: key == "Caps" ? new Point(549, 165) : key == "-" ? new Point(549, 75) : key == "Space" ? new Point(260, 210)
				: new Point(9 + (i % 10) * 50 + 25, 9 + (i / 10) * 45 + 22);
			Touch.Tap(Touch.Skin(pad), p.X, p.Y);
		}

		[Fact]
		public void NumPadTypesNumberGreysOutKeysAndOkAppliesLimits()
		{
			NumPad pad = new NumPad("NumPadNormal.png", "NumPadDown.png", true);
			NumberSettingControl setting = new NumberSettingControl(pad, new Point(100, 20), "Volume", "ul");
			setting.MaxValue = 100;
			setting.StepValue = 0.5f;
			using Form form = Touch.Host(setting);
			pad.SetParent(form);
			SettingControl.LimitsEventArgs edited = null;
			setting.EditedAction += (s, le) => edited = le;

			Touch.Tap(setting);
			Assert.True(pad.Visible);
			foreach (char key in "12.7.3")
			{
				NumKey(pad, key);
			}
			// A second separator and a digit past the one decimal place are not taken.
			Assert.Equal("12.7", setting.Text);
			// With a 0.5 step, OK turns 12.7 into 12.5, and the edit event reports the entry as
			// out of limits.
			Touch.Tap(pad.CmdOK);

			Assert.Equal(12.5f, setting.CurrentValue);
			Assert.True(edited.OutOfLimits);
			Assert.False(pad.Visible);

			// A quarter step takes two decimal places and keeps 0.75.
			setting.StepValue = 0.25f;
			Touch.Tap(setting);
			foreach (char key in "0.75")
			{
				NumKey(pad, key);
			}
			Touch.Tap(pad.CmdOK);
			Assert.Equal(0.75f, setting.CurrentValue);
		}

		[Fact]
		public void KeyPadTypesWithCapsAndBackAndEnterCompletes()
		{
			KeyPad pad = new KeyPad();
			KeySettingControl setting = new KeySettingControl(pad, new Point(20, 20), "", "");
			using Form form = Touch.Host(setting);
			pad.SetParent(form);
			bool edited = false;
			setting.EditedAction += (s, le) => edited = true;

			Touch.Tap(setting);
			// Letters type in lower case until Caps, so A gives 'a' and B gives 'B'. Back removes
			// the '-' just typed, and Enter ends the edit.
			foreach (string key in new[] { "A", "Caps", "B", "Space", "1", "_", "-", "Back", "Enter" })
			{
				Key(pad, key);
			}

			Assert.Equal("aB 1_", setting.CurrentValue);
			Assert.True(edited);
			Assert.False(pad.Visible);
		}

		[Fact]
		public void EnumPadButtonChoosesValue()
		{
			EnumPad pad = new EnumPad();
			EnumSettingControl setting = new EnumSettingControl(pad, new Point(20, 20), "Wavelength", "nm");
			setting.ValueArray = new[] { "405", "450", "490", "630" };
			using Form form = Touch.Host(setting);
			pad.SetParent(form);

			Touch.Tap(setting);
			// (5, 5) falls inside the button's own area.
			Touch.Tap(Touch.Skin(pad).Controls.OfType<TouchButton>().Single(b => b.Text == "490"), 5, 5);

			Assert.Equal("490", setting.CurrentValue);
			Assert.False(pad.Visible);

			// Opened again, the pad holds one button a value.
			Touch.Tap(setting);
			Touch.Tap(Touch.Skin(pad).Controls.OfType<TouchButton>().Single(b => b.Text == "630"), 5, 5);
			Assert.Equal("630", setting.CurrentValue);
		}

		[Fact]
		public void DropPadChoiceCompletesEdit()
		{
			DropPad pad = new DropPad();
			pad.Entries = new[] { "Plate", "Run" };
			DropSettingControl setting = new DropSettingControl(pad, new Point(20, 20));
			using Form form = Touch.Host(setting);
			pad.SetParent(form);
			bool edited = false;
			setting.EditedAction += (s, le) => edited = true;

			Touch.Tap(setting);
			// Setting the list's index alone completes the edit; no tap on the pad follows.
			pad.Controls.OfType<ListBox>().Single().SelectedIndex = 1;

			Assert.Equal("Run", pad.Selection);
			Assert.True(edited);
			Assert.False(pad.Visible);
		}

		[Fact]
		public void FilePadListsFilesOfItsKindAndSelectsTheCurrentOne()
		{
			// A random directory name keeps the listing to the three files made here.
			DirectoryInfo dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "filepad-" + Path.GetRandomFileName()));
			foreach (string name in new[] { "Kinetic.xml", "Endpoint.xml", "Export.csv" })
			{
				File.WriteAllText(Path.Combine(dir.FullName, name), "");
			}
			FilePad pad = new FilePad();
			pad.Initialize("FilePadNormal.png", "FilePadDown.png", true);
			pad.Directory = dir;
			SettingControl setting = new SettingControl(pad, new Point(20, 20), "", "", "ProtocolBtnNormal.png", "ProtocolBtnDown.png");
			setting.Text = "Kinetic";
			using Form form = Touch.Host(setting);
			pad.SetParent(form);

			Touch.Tap(setting);
			// Only the .xml files are listed, by name without extension.
			Assert.Equal(new[] { "Endpoint", "Kinetic" }, pad.fileListBox.ItemsList.Cast<string>().OrderBy(n => n));
			Assert.Equal("Kinetic", pad.SelectedProtocol);

			pad.CSVformat = true;
			// With CSVformat set, rebuilding the list shows only the .csv file.
			pad.CreateFileList(-1);
			Assert.Equal(new[] { "Export" }, pad.fileListBox.ItemsList.Cast<string>());
			Touch.Tap(pad.CmdOK);
		}

		[Fact]
		public void SerialNoPadOkClosesAndTellsTheScreen()
		{
			SerialNoPad pad = new SerialNoPad();
			using Form form = Touch.Host();
			pad.SetParent(form);
			bool closed = false;
			pad.ClosedAction += (s, e) => closed = true;
			pad.FWValue.Text = "1.2";

			// The pad is shown without a setting control; OK alone closes it and raises
			// ClosedAction.
			pad.ShowPad();
			Touch.Tap(pad.CmdOK);

			Assert.True(closed);
			Assert.False(pad.Visible);
		}
	}
}
