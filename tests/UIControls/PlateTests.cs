/*
 * Taps wells, column headers and the corner of a PlatePad's plate and checks the hexadecimal well
 * map that results. For curve-fit plates it also checks the blank, unknown, sample and replicate
 * marks and what Cancel undoes. Open sets up a pad and shows it through a SettingControl, and
 * TapWell taps the centre of a well.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using UIControls;
using Xunit;

namespace Modulus.Tests.Controls
{
	[Collection("UIControls")]
	public class PlateTests
	{
		static void TapWell(Plate plate, int col, int row)
		{
			// Recomputes the well rectangles for the plate's current size before one is read.
			plate.PlateWells.ChangePlateSize(plate.Size, false);
			Rectangle r = plate.PlateWells.AllWells[col, row].rect;
			Touch.Tap(plate, r.X + r.Width / 2, row < 0 ? 2 : r.Y + r.Height / 2);
		}

		static T Open<T>(T pad, Form form, int wellCount) where T : PlatePad
		{
			// The well count and the reset map are set before the pad opens, so it opens on an
			// empty plate of that size.
			pad.SetParent(form);
			pad.WellCount = wellCount;
			pad.ResetWellMap = pad.EmptyMap;
			SettingControl setting = new SettingControl(pad, new Point(10, 10), "", "", "PlateBtnNormal.png", "PlateBtnDown.png");
			form.Controls.Add(setting);
			Touch.Tap(setting);
			return pad;
		}

		[Fact]
		public void PlatePadTouchSelectsWellsColumnsAndWholePlate()
		{
			using Form form = Touch.Host();
			PlatePad pad = Open(new PlatePad(), form, 12);
			Plate plate = pad.SelectionPlate;
			// OK stays inactive while no well is selected.
			Assert.True(pad.CmdOK.InActive);

			TapWell(plate, 1, 0);
			// One hex digit per row, with column 0 as the high bit. Well (1, 0) gives 4 in the
			// first digit.
			Assert.Equal("400", pad.WellMap);
			// A tap at y=2 over column 3 hits the header and adds bit 1 in every row: 400 becomes
			// 511.
			Touch.Tap(plate, plate.PlateWells.AllWells[3, 0].rect.X + 5, 2);
			Assert.Equal("511", pad.WellMap);
			// The corner clears a partly selected plate and fills an empty one.
			Touch.Tap(plate, 2, 2);
			Assert.Equal("000", pad.WellMap);
			Touch.Tap(plate, 2, 2);
			Assert.Equal("FFF", pad.WellMap);
			TapWell(plate, 1, 0);
			Assert.Equal("BFF", pad.WellMap);
			// A well a map selects is cleared by one tap.
			pad.WellMap = "FFF";
			TapWell(plate, 1, 0);
			Assert.Equal("BFF", pad.WellMap);

			Touch.Tap(pad.CmdOK);
			Assert.False(pad.Visible);
			// After this change the map no longer equals the default for 12 wells.
			Assert.False(pad.IsDefaultWellMap(12, pad.WellMap));
		}

		[Theory]
		[InlineData(6, "A", 2)]
		[InlineData(24, "A4", 4)]
		[InlineData(384, "F0A51C", 16)]
		public void WellMapReadsBackAsWritten(int wellCount, string row, int rows)
		{
			using Form form = Touch.Host();
			PlatePad pad = new PlatePad();
			pad.SetParent(form);
			pad.WellCount = wellCount;
			// The same row string is repeated for every row, so the whole map must read back
			// exactly as it was set.
			string map = string.Concat(Enumerable.Repeat(row, rows));

			pad.WellMap = map;

			Assert.Equal(map, pad.WellMap);
		}

		[Fact]
		public void CurveFitPadMarksBlankAndUnknownsAndCancelPutsThemBack()
		{
			using Form form = Touch.Host();
			PlatePadCurveFit pad = Open(new PlatePadCurveFit(), form, 12);
			Plate plate = pad.SelectionPlate;

			TapWell(plate, 0, 0);
			Touch.Tap(Touch.Part<PlainButton>(pad, "cmdBlank"));
			TapWell(plate, 1, 0);
			Touch.Tap(Touch.Part<PlainButton>(pad, "cmdUnknown"));
			TapWell(plate, 2, 0);
			Touch.Tap(Touch.Part<PlainButton>(pad, "cmdUnknown"));

			Well[,] wells = plate.PlateWells.AllWells;
			Assert.Equal(SelectState.reference, wells[0, 0].selectState);
			Assert.Equal("blank", wells[0, 0].standardReplicateGroupId);
			Assert.Equal(new[] { "U1", "U2" }, new[] { wells[1, 0].standardReplicateGroupId, wells[2, 0].standardReplicateGroupId });
			// Row 0 wells 0, 1 and 2 give 8 + 4 + 2, which is E.
			Assert.Equal("E00", pad.WellMap);

			Touch.Tap(Touch.Part<PlainButton>(pad, "cmdCancel"));
			// Cancel puts the map and the well marks back as they were when the pad opened.
			Assert.Equal("000", pad.WellMap);
			Assert.False(wells[1, 0].isAssigned);
			Assert.False(pad.Visible);
		}

		[Fact]
		public void CurveFitPadDoseResponseMarksSampleReplicatesAndChecksZeroDoses()
		{
			using Form form = Touch.Host();
			PlatePadCurveFit pad = Open(new PlatePadCurveFit(), form, 12);
			Plate plate = pad.SelectionPlate;
			CurveFitPad fits = Touch.Part<CurveFitPad>(pad, "curveFitPad");

			Touch.Tap(Touch.Part<SettingControl>(pad, "curveFitSetting"));
			Touch.Tap(fits.Controls.OfType<TouchButton>().Single(b => b.PostLabel == "Dose-Response"));
			// Choosing Dose-Response brings up a confirmation, which is answered OK before the
			// pad's OK is tapped.
			Touch.AnswerNextDialog("OK");
			Touch.Tap(fits.CmdOK);
			Assert.Equal("Dose-Response", plate.CurveFit);

			TapWell(plate, 0, 0);
			// Sample then Replicate on the same well gives group G1 and standard S1.
			Touch.Tap(Touch.Part<PlainButton>(pad, "cmdSample"));
			TapWell(plate, 0, 0);
			Touch.Tap(Touch.Part<PlainButton>(pad, "cmdReplicate"));

			Well well = plate.PlateWells.AllWells[0, 0];
			Assert.True(well.isSample && well.isAssigned);
			Assert.Equal("G1", well.sampleGroupId);
			Assert.Equal("S1", well.standardReplicateGroupId);

			// The new dose is still zero: declining to ignore that keeps the pad open.
			Touch.AnswerNextDialog("Cancel");
			Touch.Tap(pad.CmdOK);
			Assert.True(pad.Visible);
			// Cancel closes the pad that the refused OK left open.
			Touch.Tap(Touch.Part<PlainButton>(pad, "cmdCancel"));
		}
	}
}
