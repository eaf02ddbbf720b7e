/*
 * Tests the model side of the program: protocols saved to and reopened from files, result file
 * names, every curve-fit model of Analysis, the unknowns' statistics, the measurement and OD260
 * calculations on a hand-built protocol, and the help window. Read builds that protocol without
 * any reading, by adding data points straight into it in well order. The tests share the
 * "Instrument" collection with the other Rig tests, so none of them run in parallel.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Beltetro.Instrument;
using CenterSpace.NMath.Core;
using UIControls;
using Xunit;
using Analysis = Modulus.Analysis;
using Help = Beltetro.Instrument.Help;
using Instr = Beltetro.Instrument.Instrument;

namespace InstrumentTests
{
	/// <summary>
	/// Protocol files, result names, curve fits, well statistics and help texts.
	/// </summary>
	[Collection("Instrument")]
	public class ModelTests
	{
		[Fact]
		public void ProtocolFileIsSavedListedAndOpened()
		{
			Rig.Prepare();
			ProtocolFileManager files = Instr.ProtocolFiles;
			ProtocolInfo info = new ProtocolInfo();
			info.Name = "Saved";
			Protocol protocol = new Protocol();
			protocol.GetCurrProtocolSerobj().RunCount = 2;
			protocol.GetCurrProtocolSerobj().R2Value.Add(0.99);
			// The saved file is named after info.Name with ".xml" and lies in the protocol
			// directory. Reopening it puts the protocol at index 0, with its run count and its
			// single R2 value intact.
			Assert.True(files.SaveNewProtocol(protocol, info));
			Assert.Contains(files.GetFiles(files.GetProtocolDirectory(info)), f => f.Name == "Saved.xml");
			files.OpenProtocol(info);
			Assert.Equal(2, files[0].GetCurrProtocolSerobj().RunCount);
			Assert.Single(files[0].GetCurrProtocolSerobj().R2Value);
		}

		[Fact]
		public void ResultFileNameIsPrefixLabelDateAndTime()
		{
			Rig.Prepare();
			Protocol protocol = new Protocol();
			protocol.GetCurrProtocolSerobj().Prefix = "Run";
			protocol.GetCurrProtocolSerobj().Label = "Assay";
			// Prefix, label, date and time joined by underscores, each date and time part a run of
			// digits split by hyphens. The optional AM/PM allows either clock style of the
			// machine's culture.
			Assert.Matches(@"^Run_Assay_\d+-\d+-\d+_\d+-\d+-\d+( [AP]M)?$", Instr.BuildResultFilename(protocol));
		}

		/// <summary>
		/// Each row's standards lie exactly on one curve, so the unknown's x can be worked by hand.
		/// Linear: y = 2x + 1, and 6 gives 2.5. Quadratic: y = x² + 1, and 5 gives 2. Cubic: y = x³
		/// + 1, and 28 gives 3. Two-parameter: y = 10x/(x + 2), and 5 gives 2. Four-parameter: y =
		/// 100x/(x + 10), and 50 gives 10. Splines: y = 10x, and 15 gives 1.5. A simple measurement
		/// returns the reading itself.
		/// </summary>
		[Theory]
		[InlineData(Analysis.FittingModels.SimpleMeasurement, new double[] { 1, 2 }, new double[] { 1, 2 }, 4, 4)]
		[InlineData(Analysis.FittingModels.LinearFit, new double[] { 1, 2, 3, 4 }, new double[] { 3, 5, 7, 9 }, 6, 2.5)]
		[InlineData(Analysis.FittingModels.QuadraticFit, new double[] { 0, 1, 2, 3 }, new double[] { 1, 2, 5, 10 }, 5, 2)]
		[InlineData(Analysis.FittingModels.CubicFit, new double[] { 0, 1, 2, 3, 4 }, new double[] { 1, 2, 9, 28, 65 }, 28, 3)]
		[InlineData(Analysis.FittingModels.TwoParameter, new double[] { 1, 2, 4, 8 }, new double[] { 10 / 3.0, 5, 20 / 3.0, 8 }, 5, 2)]
		[InlineData(Analysis.FittingModels.FourParameter, new double[] { 1, 3, 10, 30, 100 }, new double[] { 100 / 11.0, 300 / 13.0, 50, 75, 1000 / 11.0 }, 50, 10)]
		[InlineData(Analysis.FittingModels.LinearSpline, new double[] { 0, 1, 2 }, new double[] { 0, 10, 20 }, 15, 1.5)]
		[InlineData(Analysis.FittingModels.CubicSpline, new double[] { 0, 1, 2, 3 }, new double[] { 0, 10, 20, 30 }, 15, 1.5)]
		public void CurveFitGivesTheUnknownsConcentration(Analysis.FittingModels model, double[] x, double[] y, double unknown, double expected)
		{
			Analysis analysis = new Analysis(x, y);
			analysis.SelectedFittingModel = model;
			analysis.YUnknownData = new DoubleVector(unknown);
			analysis.Analyze();
			Assert.Equal(expected, analysis.XUnknownData[0], 2);
		}

		[Fact]
		public void UnknownOutsideTheCurveIsLeftOutOfMeanAndStandardDeviation()
		{
			Analysis analysis = new Analysis(new double[] { 1, 2, 4, 8 }, new double[] { 10 / 3.0, 5, 20 / 3.0, 8 });
			analysis.SelectedFittingModel = Analysis.FittingModels.TwoParameter;
			analysis.YUnknownData = new DoubleVector(new double[] { 5, 20 / 3.0, 9.5 });
			analysis.Analyze();
			// The standards lie on y = 10x/(x + 2). There 9.5 would need x = 38, far outside the
			// standards' 1 to 8, so the unknown is marked -999.
			Assert.Equal(-999, analysis.XUnknownData[2]);
			// Only 5 and 20/3 count; they give x = 2 and x = 4, so the mean is 3. Their deviation
			// is 1 with n or about 1.414 with n - 1, and the range accepts both.
			Assert.Equal(3, analysis.MeanValue, 3);
			Assert.InRange(analysis.StandardDeviationValue, 0.9, 1.5);
		}

		/// <summary>
		/// A protocol read well by well: A1 a blank, the others unknowns of the given groups.
		/// </summary>
		static Protocol Read(OperationType type, string curveFit, string extCoeff, string[] groups, params float[] points)
		{
			Rig.Prepare();
			Protocol protocol = new Protocol();
			ProtocolSerializable serobj = protocol.GetCurrProtocolSerobj();
			serobj.Type = type;
			serobj.CurveFit = curveFit;
			// Indexed [column, row] on a 12 x 8 plate; only the first row is used, one well per
			// group.
			Well[,] wells = new Well[12, 8];
			for (int i = 0; i < groups.Length; i++)
			{
				wells[i, 0].isSelected = true;
				wells[i, 0].selectState = groups[i] == null ? SelectState.reference : SelectState.unknown;
				wells[i, 0].standardReplicateGroupId = groups[i];
				wells[i, 0].extCoeff = extCoeff;
				wells[i, 0].volume = 1;
			}
			protocol.AddWellParams(wells, 12, 8);
			// One hex digit per 4 wells, 96 wells in all. With three groups, ((1 << 3) - 1) << 9 =
			// 0xE00, so the map is "E00" and then 21 zeros, marking the first three wells.
			serobj.WellMap = (((1 << groups.Length) - 1) << (12 - groups.Length)).ToString("X3") + new string('0', 21);
			if (type == OperationType.Absorbance)
				serobj.SetWavelengthCount(InjectorID.Left, 2);
			foreach (float point in points)
				protocol.AddDataPoint(point, 0, 0);
			return protocol;
		}

		[Fact]
		public void MeasurementStatisticsAverageEachReplicateGroup()
		{
			// Blank 2, and U1 read 10 and 14. Expected: analysed 10 - 2 = 8; mean concentration
			// 10, the mean of 8 and 12; mean raw reading 12, the mean of 10 and 14; signal to
			// blank ratio 10 / 2 = 5.
			Protocol protocol = Read(OperationType.Luminescence, "Measurement", null, new string[] { null, "U1", "U1" }, 2, 10, 14);
			Instr.CalculateMeasurementData(protocol, 0, 0);
			WellDetails well = protocol.GetCurrProtocolSerobj().WellList[1];
			Assert.Equal(8f, Convert.ToSingle(well.AnalyzedValue[0]));
			Assert.Equal(10f, well.AvgCalcConc);
			Assert.Equal(12f, well.AvgRawData);
			Assert.Equal(5f, well.SignalBlankRatio);
		}

		[Theory]
		[InlineData("dsDNA", 30)]
		[InlineData("Protein", 0.7)]
		public void OD260ConcentrationUsesTheReadingOfTheSampleType(string extCoeff, double concentration)
		{
			// References 1001 and 1, then OD 0.6 at 260 nm and 0.7 at 280 nm.
			Protocol protocol = Read(OperationType.Absorbance, "OD 260/280", extCoeff, new string[] { "U1" },
				1001, 1, 1001, 1, 1 + 1000 * (float)Math.Pow(10, -0.6), 1 + 1000 * (float)Math.Pow(10, -0.7));
			// A dsDNA sample gives 30, which is 50 times the OD of 0.6 at 260 nm. A protein sample
			// gives 0.7, the OD at 280 nm.
			Instr.CalculateOD260Data(protocol, 0, 0);
			Assert.Equal(concentration, Convert.ToDouble(protocol.GetCurrProtocolSerobj().WellList[0].AnalyzedValue[0]), 3);
		}

		[Fact]
		public void HelpShowsTheTopicOfTheKey()
		{
			string file = Path.Combine(Path.GetDirectoryName(typeof(Help).Assembly.Location), "gen_hlp.txt");
			// The program's help topics, copied beside the tests, are put back afterwards.
			string topics = File.ReadAllText(file);
			// Only the section whose KEY line names PMTact should show, with its header and its
			// body. The body is expected back with CRLF, though the file has bare newlines.
			File.WriteAllText(file, "preamble\n<HEADER> Intro\n<KEY>Home\nShort line\n<HEADER>Second\n<KEY>PMTact\ntext\n<END>\n<HEADER>Ignored\n");
			try
			{
				using (Help help = new Help())
				{
					help.ShowKeyHelp(Help.Keys.PMTact);
					Assert.Contains(help.Controls.Cast<Control>(), c => c.Text == "Second");
					Assert.Contains(help.Controls.Cast<Control>(), c => c.Text == "text\r\n");
				}
			}
			finally
			{
				File.WriteAllText(file, topics);
			}
		}
	}
}
