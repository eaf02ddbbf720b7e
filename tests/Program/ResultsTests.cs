/*
 * Tests the Results tab against result files written by runs on the simulator. The constructor
 * stops the status timer, reaches Form1's private results panel and the TabSelector's current tab
 * by reflection, and starts the rig. Each test adds steps with Rig.Add, then calls Save, which
 * runs the script, calls Form1's private run-state handler in the timer's place and opens the
 * Results tab on the newest file; the test then taps buttons and checks the panel or the file.
 * Dispose undoes what a test may change: the result mode, the file pad, the culture and locale,
 * the flash root and the tab.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Beltetro.Instrument;
using InstrumentTests;
using Modulus.Tests.Controls;
using UIControls;
using Xunit;
using Instr = Beltetro.Instrument.Instrument;

namespace Modulus.Tests.Program
{
	/// <summary>
	/// The Results tab on result files the program wrote: a run on the simulator, ended by Form1
	/// as its status timer does (the file written, the newest file shown), then the tab's buttons.
	/// </summary>
	[Collection("Instrument")]
	public class ResultsTests : IDisposable
	{
		readonly UIManager ui = Screens.Start();
		/// <summary>
		/// The tab shown before the test, which Dispose brings back.
		/// </summary>
		readonly TabSelector.Tabs tab;
		/// <summary>
		/// Saved because CopyWithoutAFlashDriveWaitsForOne points FlashDrive.Root at another
		/// directory.
		/// </summary>
		readonly string flash = FlashDrive.Root;
		/// <summary>
		/// Saved because the flash-copy test switches the thread to de-DE.
		/// </summary>
		readonly CultureInfo culture = Thread.CurrentThread.CurrentCulture;
		ResultsTabPanel results;
		ResultPanel grid;
		ResultsHeader header;

		public ResultsTests()
		{
			// With the timer stopped, Save calls the handler itself, so every run ends at a known
			// point.
			Screens.StatusTimer(false);
			// Private fields are read by name, so a renamed field makes GetField return null and
			// the constructor throw.
			tab = (TabSelector.Tabs)typeof(TabSelector).GetField("currentTab", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ui.TabSelector);
			results = (ResultsTabPanel)typeof(Form1).GetField("resultsTabPanel", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ui.mainForm);
			grid = Touch.Part<ResultPanel>(results, "resultPanel");
			header = Touch.Part<ResultsHeader>(results, "resultsHeader");
			Rig.Start();
		}

		public void Dispose()
		{
			// A test that tapped Analysis leaves the mode there, so it is set back to Raw for the
			// next test.
			if (Instr.CurrentStatus.ResultMode != ResultMode.Raw)
				results.UpdateResultMode(ResultMode.Raw, grid.Protocol);
			if (ui.ResultsFilePad.Visible)
				ui.ResultsFilePad.Close();
			Thread.CurrentThread.CurrentCulture = culture;
			// 1033 (en-US) is the counterpart of the 1031 set alongside de-DE in the flash-copy
			// test.
			RegionalSettings.SetLoacleVariables(1033);
			FlashDrive.Root = flash;
			ui.ActivateTab(tab);
			ui.mainForm.Hide();
		}

		[Fact]
		public void AbsorbanceResultShowsEachWellsOD()
		{
			Rig.Add(OperationType.Absorbance, "U1", "U2", "U3");
			string name = Save();
			Assert.EndsWith(name + ".xml", results.CurrentOpenedResultFile);
			List<WellDetails> wells = grid.Protocol.GetProtocolStep(grid.RunIndex).WellList;
			// The simulator reads 0.02 for each well number, so U1, U2 and U3 give 0.02, 0.04 and
			// 0.06, checked to three places.
			for (int i = 0; i < 3; i++)
				Assert.Equal(0.02 * (i + 1), Convert.ToDouble(wells[i].OD[0]), 3);
		}

		/// <summary>
		/// Standards in A1 on (concentration > 0) and the unknown in A3, read as luminescence: Calc
		/// gives the unknown's concentration, Graph the fit through the standards, Statistics the
		/// coefficients and R2.
		/// </summary>
		[Theory]
		[InlineData("Linear Fit", new float[] { 1, 2, 0, 4, 5 }, 3, "A: 50.000")]
		[InlineData("4 Parameters", new float[] { 10f / 7, 10f / 3, 0, 10, 50f / 3, 30, 70 }, 6, "EC50: 10.000")]
		public void StandardCurveGivesConcentrationsGraphAndCoefficients(string fit, float[] conc, double unknown, string coefficient)
		{
			// A luminescence step reads only once the PMT has been activated.
			Rig.ActivatePMT();
			Plate(fit, conc);
			Save();
			// The first tap puts the tab in Analysis mode; the tap at the next step moves on to
			// the graph.
			Touch.Tap(header.cmdAnalysis);
			Assert.Equal(ResultMode.Analysis, Instr.CurrentStatus.ResultMode);
			// Well index 2 is A3, whose 0 made it the unknown; in the linear row the standards 1,
			// 2, 4 and 5 place it at 3.
			Assert.Equal(unknown, Instr.getWellConc(grid.Protocol, 2, 0), 3);

			Touch.Tap(header.cmdAnalysis);
			Assert.True(results.cfGraphPanel.Visible && !grid.Visible);
			double[,] x = Touch.Part<double[,]>(results.cfGraphPanel.CFGraph, "xValues");
			double[,] y = Touch.Part<double[,]>(results.cfGraphPanel.CFGraph, "yValues");
			// The point checked pairs the fourth well's concentration (4 in the linear row, 10 in
			// the four-parameter row) with a reading of 200.
			Assert.Equal(conc[3], x[1, 2], 3);
			Assert.Equal(200, y[1, 2], 3);
			Touch.Tap(Touch.Part<PlainButton>(results, "cmdLogX"));
			Assert.Equal(Mooseworks.GI.AxisType.Logarithmic, results.cfGraphPanel.CFGraph.XAxis.AxisType);
			// Tapped a second time so the axis is toggled back before Statistics.
			Touch.Tap(Touch.Part<PlainButton>(results, "cmdLogX"));

			string[] labels = Coefficients();
			Assert.Contains(coefficient, labels);
			Assert.Contains("R2: 1.0000", labels);
		}

		[Fact]
		public void OutlierDraggedToTheBinIsLeftOutOfTheFit()
		{
			Rig.ActivatePMT();
			// A5 is given 10 where the line through 1, 2 and 4 would put 5, which makes it the
			// outlier.
			Plate("Linear Fit", 1, 2, 0, 4, 10);
			string name = Save();
			// The panel is painted first so the grid's position and column width are current when
			// the drag points are worked out.
			results.Refresh();
			Application.DoEvents();
			// Answers the dialog that dropping a well on the bin brings up.
			Touch.AnswerNextDialog("Yes");
			// gridLeft + 4 column widths + 5 falls inside the fifth column, A5; the bin's point,
			// given in the results panel's coordinates, is moved into the grid's by subtracting
			// the grid's Left and Top.
			Drag(grid, grid.gridLeft + 4 * grid.ColWidth + 5, grid.gridTop + 5,
				results.recyclyBinImgLeft + 10 - grid.Left, results.recycleBinImgTop + 10 - grid.Top);
			Assert.True(Read(name)[0].WellList[4].IsOutlier);

			Touch.Tap(header.cmdAnalysis);
			// With A5 left out, the standards 1, 2 and 4 lie on one line, so A3 reads 3 and R2 is
			// exactly 1.
			Assert.Equal(3, Instr.getWellConc(grid.Protocol, 2, 0), 3);
			Assert.Equal(1, Instr.CFAnalysis.R2, 6);
		}

		[Fact]
		public void DoseResponseOfAMiddleStepTakesEachCVFromItsOwnWells()
		{
			Rig.Add(OperationType.Absorbance, "U1");
			ProtocolSerializable step = Rig.Add(OperationType.Absorbance, "S1", "S1", "S2", "S2", "S3", "S3", "S4", "S4");
			step.CurveFit = "Dose-Response";
			for (int i = 0; i < 8; i++)
			{
				step.WellList[i].IsSample = true;
				step.WellList[i].SampleGroupId = "G1";
				// 1 << (i / 2) gives each pair one concentration: wells 0 and 1 get 1, 2 and 3 get
				// 2, 4 and 5 get 4, 6 and 7 get 8.
				step.WellList[i].ConcDil = 1 << (i / 2);
			}
			// A step after it keeps the dose-response step in the middle of the run list.
			Rig.Add(OperationType.Absorbance, "U1");
			Save();
			Touch.Tap(Touch.Part<PlainButton>(Touch.Part<Control>(results, "runpanel"), "cmdNextRun"));
			Instr.PerformCurveFitAnalysis(grid.Protocol, grid.RunIndex);

			// Index 2 is the first of the S2 pair; its CV must come from the spread of S2's own
			// two readings, which is not zero.
			WellDetails well = grid.Protocol.GetMultiplexProtocol(1).WellList[2];
			Assert.NotEqual(0, well.StDev);
			Assert.Equal(well.StDev / well.AvgRawData, well.CVValue, 5);
		}

		[Fact]
		public void PreviousAndNextStepThroughResultsAndRuns()
		{
			Rig.Add(OperationType.Absorbance, "U1");
			string first = Save();
			// A new script start makes the second Save write a separate, newer file.
			Rig.Start();
			Rig.Add(OperationType.Absorbance, "U1", "U2");
			Rig.Add(OperationType.Fluorescence, "U1");
			string second = Save();
			Assert.EndsWith(second + ".xml", results.CurrentOpenedResultFile);

			Control runs = Touch.Part<Control>(results, "runpanel");
			Assert.True(runs.Visible);
			Touch.Tap(Touch.Part<PlainButton>(runs, "cmdNextRun"));
			Assert.Equal(OperationType.Fluorescence, grid.Protocol.GetMultiplexProtocol(grid.RunIndex).Type);
			// The run label counts from 1, so run index 1 shows "2".
			Assert.Equal("2", Touch.Part<Label>(runs, "runLabel").Text);
			Touch.Tap(Touch.Part<PlainButton>(runs, "cmdPrevRun"));
			Assert.Equal(0, grid.RunIndex);

			// Next goes from the newest file to the one written before it; Previous returns.
			Touch.Tap(Touch.Part<PlainButton>(header, "cmdNextResults"));
			Assert.EndsWith(first + ".xml", results.CurrentOpenedResultFile);
			Touch.Tap(Touch.Part<PlainButton>(header, "cmdPrevResults"));
			Assert.EndsWith(second + ".xml", results.CurrentOpenedResultFile);
		}

		[Fact]
		public void NotesEditedOnAResultAreKeptInItsFile()
		{
			Rig.Add(OperationType.Absorbance, "U1");
			string name = Save();
			Touch.Tap(header.cmdExperimentNotes);
			EditDialog notes = ui.EditExperimentNotesDialog;
			Assert.True(notes.Visible);
			notes.EditText = "Plate 7, lot 42";
			Touch.Tap(Touch.Button(notes, "Save"));
			Assert.Equal("Plate 7, lot 42", Read(name)[0].ExperimentNotes);
		}

		[Fact]
		public void FilePadCopiesSelectedResultsAndDeletesOne()
		{
			Rig.Add(OperationType.Absorbance, "U1");
			string first = Save();
			Rig.Start();
			Rig.Add(OperationType.Absorbance, "U1");
			string second = Save();
			ResultsFilePad pad = ui.ResultsFilePad;
			Touch.Tap(Touch.Part<SettingControl>(header, "cmdListResults"));
			Assert.True(pad.Visible);

			pad.CmdMultiMode.Pressed = true;
			Touch.Tap(pad.CmdMultiMode);
			Touch.Tap(Touch.Button(Touch.Part<Dialog>(pad, "multiModeDlg"), "OK"));
			Assert.True(pad.fileListBox.MultiSelectMode);
			// Exactly the two files written here are selected.
			foreach (ListViewItem item in pad.fileListBox.Items)
				item.Selected = item.Text == first || item.Text == second;
			Touch.Tap(Touch.Part<PlainButton>(pad, "cmdFlashCopy"));
			// Closes the dialog the copy leaves open.
			ui.Dialog.ForceClose();
			string copies = Instr.ProtocolFiles.GetFlashDataDirectory().FullName;
			// A selected result is copied both as XML and as CSV in the CSV subfolder.
			Assert.True(File.Exists(Path.Combine(copies, first + ".xml")) && File.Exists(Path.Combine(copies, "CSV", second + ".csv")));

			pad.fileListBox.Items.Cast<ListViewItem>().First(i => i.Text == first).Selected = true;
			Touch.Tap(Touch.Part<PlainButton>(pad, "cmdDelete"));
			Touch.Tap(Touch.Button(Touch.Part<Dialog>(pad, "confirmDlg"), "OK"));
			Assert.False(File.Exists(Path.Combine(Instr.ProtocolFiles.GetDataDirectory().FullName, first + ".xml")));
			Assert.DoesNotContain(first, pad.fileListBox.ItemsList.Cast<string>());
		}

		[Fact]
		public void FlashCopyWritesThisFileOrAllAsXmlAndCsvWithTheLocalesSeparators()
		{
			Rig.Add(OperationType.Absorbance, "U1", "U2");
			Rig.Add(OperationType.Fluorescence, "U1");
			string name = Save();
			// With the German culture and locale, the CSV uses ';' between fields and ',' as the
			// decimal mark, as in the row checked below.
			Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
			RegionalSettings.SetLoacleVariables(1031);
			DirectoryInfo copies = Instr.ProtocolFiles.GetFlashDataDirectory();
			// Emptying the flash data directory makes the count after Copy All reflect only this
			// test's copies.
			copies.Delete(true);

			FlashCopy("OK");
			Assert.True(File.Exists(Path.Combine(copies.FullName, name + ".xml")));
			string[] csv = File.ReadAllLines(Path.Combine(copies.FullName, "CSV", name + ".csv"));
			Assert.Contains(";A;0,02;0,04;X;X;X;X;X;X;X;X;X;X", csv);
			Assert.Contains("Step 2;Fluorescence;Blue, 1 repeat, 96 well plate", csv);

			FlashCopy("Copy All Files");
			Assert.Equal(Instr.ProtocolFiles.GetDataFiles().Length, copies.GetFiles("*.xml").Length);
		}

		[Fact]
		public void CopyWithoutAFlashDriveWaitsForOne()
		{
			Rig.Add(OperationType.Absorbance, "U1");
			string name = Save();
			// The root points at a directory that does not exist yet, so the copy has no drive to
			// write to.
			FlashDrive.Root = Path.Combine(Rig.Root, "later");
			System.Windows.Forms.Timer insert = new System.Windows.Forms.Timer();
			insert.Interval = 100;
			// Creating the directory only once the waiting form is visible stands in for a drive
			// inserted while the program waits; the timer stops first so this happens once.
			insert.Tick += delegate
			{
				if (Application.OpenForms.OfType<WaitForFlash>().Any(f => f.Visible))
				{
					insert.Stop();
					Directory.CreateDirectory(FlashDrive.Root);
				}
			};
			insert.Start();
			FlashCopy("OK");
			Assert.True(File.Exists(Path.Combine(FlashDrive.Root, @"Valvabex\Data", name + ".xml")));
		}

		/// <summary>
		/// Runs the script on the simulator and ends the run as Form1 does on the status timer's
		/// RunComplete: the result file is written and the Results tab shows the newest file.
		/// Returns the file's name.
		/// </summary>
		string Save()
		{
			Rig.Run();
			// Both arguments are null because the handler is called directly rather than from the
			// status timer.
			typeof(Form1).GetMethod("InstrumentRunStateChangedHandler", BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(ui.mainForm, new object[] { null, null });
			ui.mainForm.Show();
			ui.ActivateTab(TabSelector.Tabs.Results);
			// The name has no extension; callers add ".xml".
			return Instr.Status.ResultsFilename;
		}

		/// <summary>
		/// A luminescence step on wells A1 on: a standard of each concentration given, an unknown for 0.
		/// </summary>
		static void Plate(string fit, params float[] conc)
		{
			// Wells are named G0, G1 and so on, one for each concentration.
			ProtocolSerializable step = Rig.Add(OperationType.Luminescence, conc.Select((c, i) => "G" + i).ToArray());
			step.CurveFit = fit;
			for (int i = 0; i < conc.Length; i++)
			{
				step.WellList[i].SelectState = conc[i] > 0 ? SelectState.standard : SelectState.unknown;
				step.WellList[i].ConcDil = conc[i];
			}
		}

		/// <summary>
		/// Loads the steps of a saved result file from the data directory.
		/// </summary>
		static List<ProtocolSerializable> Read(string name)
		{
			List<ProtocolSerializable> steps = null;
			XMLUtility.DeserializeData(Path.Combine(Instr.ProtocolFiles.GetDataDirectory().FullName, name + ".xml"), ref steps);
			return steps;
		}

		/// <summary>
		/// The header's flash button, answered with the labelled button of its dialog.
		/// </summary>
		void FlashCopy(string answer)
		{
			Touch.Tap(header.cmdFlashCopy);
			FlashCopyDlg dialog = Touch.Part<FlashCopyDlg>(results, "flashCopyDlg");
			Assert.True(dialog.Visible);
			Touch.Tap(Touch.Button(dialog, answer));
			// Closes the dialog the copy leaves open.
			ui.Dialog.ForceClose();
		}

		/// <summary>
		/// Statistics: the labels of the coefficients form, which is then closed.
		/// </summary>
		string[] Coefficients()
		{
			string[] labels = null;
			// The form is read from a timer because the tap returns only after the form has
			// closed; each tick looks for it, copies every control's Text and closes it; if no
			// form ever shows, the result stays null.
			System.Windows.Forms.Timer read = new System.Windows.Forms.Timer();
			read.Interval = 100;
			read.Tick += delegate
			{
				CoefficientValues form = Application.OpenForms.OfType<CoefficientValues>().FirstOrDefault(f => f.Visible);
				if (form == null) return;
				read.Stop();
				labels = form.Controls.Cast<Control>().Select(c => c.Text).ToArray();
				form.Close();
			};
			read.Start();
			Touch.Tap(Touch.Part<PlainButton>(results, "cmdR2Value"));
			return labels;
		}

		/// <summary>
		/// A press at the start point and a release at the end point, with no moves in between.
		/// </summary>
		static void Drag(Control c, int x1, int y1, int x2, int y2)
		{
			Raise(c, "OnMouseDown", x1, y1);
			Raise(c, "OnMouseUp", x2, y2);
		}

		/// <summary>
		/// Calls a protected mouse handler of Control with the left button, one click and no wheel
		/// delta.
		/// </summary>
		static void Raise(Control c, string name, int x, int y)
		{
			typeof(Control).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(c, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
		}
	}
}
