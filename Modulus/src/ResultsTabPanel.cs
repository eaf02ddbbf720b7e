/*
 * Shows plate-reader results in a WinForms panel, either for the protocol being run or for a
 * stored result file picked from a newest-first list. It lets the user scroll the plate, switch
 * display modes, change the curve fit, ratio and absorbance method, re-include outlier wells, and
 * copy results to a USB flash drive with a CSV beside each file. ReadDataFile and
 * DisplayRunningProtocol both end in DisplayProtocol, which sets displayProtocol and then
 * refreshes the dependent controls; those Update methods read displayProtocol and
 * resultPanel.RunIndex. resultsFileIndex is shared state: -1 means the running protocol, otherwise
 * a position in dataFiles. Copies go CopyResults, StartCopyToFlash, one copy method, then
 * SaveToCSVFile and the export methods.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.Serialization;
using UIControls;
using Beltetro.Instrument;
using log4net;
using Help = Beltetro.Instrument.Help;
using Beltetro.LLC.Client;

namespace Modulus
{
    //=========================================================================
    /// <summary>
    /// This class implements the Results panel/screen.
    /// </summary>
    public class ResultsTabPanel : Panel
    {
        /// <summary>
        /// Fixed pixel positions, in this panel's coordinates, for the bottom row of controls and
        /// the graph panel. scrollBtnTop is shared by most bottom controls and also fixes the
        /// recycle bin's top. btnGap is reused as the left margin and first top of the statistics
        /// labels.
        /// </summary>
        private const int ratioBtnLeft = 48;
        private const int fullBtnLeft = 286;
        private const int absCalcBtnLeft = 190;
        private const int colLeftBtnLeft = 252;
        private const int colRightBtnLeft = 336;
        private const int scrollBtnTop = 306;
        private const int btnGap = 10;
        private const int rowScrollBtnLeft = 297;
        private const int rowUpBtnTop = 262;
        private const int rowDownBtnTop = 334;
        private const int graphPanelLeft = 15;
        private const int graphPanelTop = 45;
        /// <summary>
        /// Plate position of the last mouse release, computed in ResultsTabPanel_MouseUp from the
        /// click point plus any scroll offset. Both are zero-based column and row indices into the
        /// plate grid.
        /// </summary>
        private int clickedWellColIndex;
        private int clickedWellRowIndex;
        /// <summary>
        /// Set on each mouse press to whether it landed on the recycle bin image, and read on the
        /// following release. A press on the bin followed by a release on an outlier well is the
        /// gesture that offers to include that well again.
        /// </summary>
        private bool includeOutlier;

        /// <summary>
        /// Public bin position used by OnPaint to draw the image and by ResultsTabPanel_MouseDown
        /// to hit-test it, so changing these two values moves the drawing and the hit area
        /// together.
        /// </summary>
        public int recyclyBinImgLeft = 10;
        public int recycleBinImgTop = scrollBtnTop;
        /// <summary>
        /// Left edge of the run panel, which CreateControls places at this X with a fixed top of
        /// 291.
        /// </summary>
        private int runPanelLeft = 540;

        private ResultsHeader resultsHeader;            // This is a header control consists of all result-related buttons
        private ResultPanel resultPanel;                // This control displays OD or results (OD 405 or final)
        public CFGraphPanel cfGraphPanel;              // This control displays the absorbance or result's curve

        
        /// <summary>
        /// Scroll arrows for partial view. UpdateFullBtn shows them only when FullPlate is false,
        /// and UpdateColBtns and UpdateRowBtns grey them out at the grid edges.
        /// </summary>
        private PlainButton cmdResultColLeft;
        private PlainButton cmdResultColRight;
        private PlainButton cmdResultRowUp;
        private PlainButton cmdResultRowDown;
        private PlainButton cmdFull;
        /// <summary>
        /// Replaced with a freshly loaded bitmap on every paint. It stays null until the first
        /// OnPaint, and the mouse handler uses that null to ignore earlier presses.
        /// </summary>
        public System.Drawing.Image recycleBinImage;
        /// <summary>
        /// Created with the field so it exists before CreateControls, which gives it this panel as
        /// parent and wraps it in ratioDisplaySetting.
        /// </summary>
        private RatioDisplayPad ratioDisplayPad = new RatioDisplayPad();
        private SettingControl ratioDisplaySetting;
        private SettingControl curveFitSetting; // Multiplex setting for CurveFitting
        private CurveFitPad curveFitPad; // Multiplex setting for CurveFitting
        private PlainButton cmdR2Value;
        private PlainButton cmdLogX;
        private PlainButton cmdLogY;

        /// <summary>
        /// Run selector shown only when the displayed protocol has more than one run or more than
        /// one protocol, as decided in UpdateRunPanel.
        /// </summary>
        private RunPanel runpanel;

        /// <summary>
        /// Cycles through absStrings. Its current index is cast straight to AbsCalc in
        /// cmdAbsCalc_Action, so the array order must line up with the AbsCalc values, with index 0
        /// pairing with AbsCalc.AB.
        /// </summary>
        private CycleSettingControl cmdAbsCalc;
        private string[] absStrings = new string[3] { "OD", "%T", "%A" };
        private string[] odString = new string[1] { "OD" };
        /// <summary>
        /// Which item is on screen: -1 for the running protocol, otherwise an index into dataFiles.
        /// It drives previous and next navigation. It also decides whether a single copy takes the
        /// running protocol or a file, and whether an outlier change is saved.
        /// </summary>
        private int resultsFileIndex;
        /// <summary>
        /// Result files, newest first, as returned by ResultsFilePad.GetDateSortedFiles.
        /// DisplayFirstFile, DisplayResult and CopySelectedToFlash reload it. DisplayProtocol reads
        /// its length, so it must be loaded before any protocol is displayed.
        /// </summary>
        public System.IO.FileInfo[] dataFiles;
        /// <summary>
        /// Full path of the result file last read by ReadDataFile, set even when the read reported
        /// an error. The outlier handler writes the protocol list back to this path.
        /// </summary>
        private string currentOpenedResultFile = "";
        /// <summary>
        /// Set at the start of every ReadDataFile call, before the read can fail, so it records the
        /// last index attempted rather than the last one loaded.
        /// </summary>
        private int lastOpenedResultsFileIndex = -1;
        /// <summary>
        /// Extension added to the results name when the running protocol is serialized straight to
        /// the flash drive.
        /// </summary>
        private string fileExtension = ".xml";

        private FlashCopyDlg flashCopyDlg;
        /// <summary>
        /// Chosen in the flash copy dialog: Yes sets it before CopyResults, No clears it, and
        /// CopyAllToFlash clears it when done. Each Copy All request therefore covers one copy
        /// only.
        /// </summary>
        public bool copyAll;
        /// <summary>
        /// Public flag checked by CopyResults. When it is true and no drive is detected, an error
        /// is shown at once instead of waiting for a drive. The copy methods clear it on each
        /// failure or skipped file.
        /// </summary>
        public bool deleteOnServiceTab = false;

        /// <summary>
        /// Help topic for the current state of this screen. It switches to the flash topic while
        /// the copy dialog is open, and goes back to the results topic when the copy ends, fails or
        /// is cancelled.
        /// </summary>
        public Help.Keys HelpKey = Help.Keys.SWResults;

        /// <summary>
        /// Protocol being read right now. It is null before one is set and after RunComplete. It is
        /// what index -1 displays and what the running-protocol copy path writes.
        /// </summary>
        private Protocol runningProtocol;

        /// <summary>
        /// Setting this shows the new protocol at once through DisplayRunningProtocol, which
        /// dereferences it. A null value can only be stored directly in the field, as RunComplete
        /// does.
        /// </summary>
        public Protocol RunningProtocol
        {
            get { return runningProtocol; }
            set { runningProtocol = value; DisplayRunningProtocol();}
        }
        

        /// <summary>
        /// Shows the running protocol with ratio display off and the ratio control back at its
        /// default text. For a protocol with repeated runs it then moves the result panel to a run
        /// taken from the instrument's repeat index.
        /// </summary>
        private void DisplayRunningProtocol()
        {
            // Index -1 marks the running protocol as the item shown, ahead of stored file 0.
            resultsFileIndex = -1;
            resultPanel.DisplayRatio = false;
            ratioDisplaySetting.Text = "Both Readings";

            // Display the protocol
            DisplayProtocol(runningProtocol, false);

            // DisplayProtocol has already updated the run panel, but RunIndex changes here
            // afterwards, so UpdateRunPanel is called again to show the new run.
            if (runningProtocol.GetCurrProtocolSerobj().RunCount > 1)
            {
                resultPanel.RunIndex = Instrument.GetRepeatRunIndex - 2;
                UpdateRunPanel();
            }
        }

        /// <summary>
        /// Makes protocol the displayed one and brings every dependent control into line.
        /// displayProtocol is assigned first because UpdateFullBtn, UpdateRatioBtn,
        /// UpdateAbsMethod, UpdateRunPanel and UpdateCFSettingControl all read it. Stored files
        /// pass true for useAbsWellRef and the running protocol passes false; the flag is written
        /// into the protocol object itself.
        /// </summary>
        private void DisplayProtocol(Protocol protocol, bool useAbsWellRef)
        {
            displayProtocol = protocol;
            resultsHeader.Protocol = protocol;
            protocol.GetCurrProtocolSerobj().AbsWellRef = useAbsWellRef;

            resultPanel.Protocol = protocol;
            // dataFiles is read here, so it must be non-null before any protocol is shown. The
            // header gets the current index and the file count.
            resultsHeader.ActivateButtons(resultsFileIndex, dataFiles.Length);

            // Plates with 3, 4, 6 or 8 columns always show in full view; only other sizes get the
            // grid recalculated for scrolling.
            if (protocol.GetCurrProtocolSerobj().PlateColumns == 3 ||
                protocol.GetCurrProtocolSerobj().PlateColumns == 4 ||
                protocol.GetCurrProtocolSerobj().PlateColumns == 6 ||
                protocol.GetCurrProtocolSerobj().PlateColumns == 8)
            {
                resultPanel.FullPlate = true;
            }
            else
            {
                // Updates the numbered header row, lettered side column and the grid lines.
                resultPanel.CalcGrid();
            }
            // UpdateFullBtn runs after FullPlate may have been set above, so it shows the right
            // toggle text and scroll arrows.
            UpdateFullBtn();
            UpdateRatioBtn();
            UpdateAbsMethod();
            UpdateRunPanel();
            UpdateCFSettingControl();
            // Every newly displayed protocol starts in Raw mode, whatever mode was active for the
            // previous one.
            UpdateResultMode(ResultMode.Raw, protocol); // This modifies the Header Display also
            Refresh();
        }

        /// <summary>
        /// Stores the mode in the shared instrument status, which OnPaint, UpdateFullBtn and the
        /// mouse handler read later, then adjusts the bottom controls. Only the Raw branch shows
        /// resultPanel and hides the graph. The Analysis and Graph branches change only which
        /// buttons are visible.
        /// </summary>
        public void UpdateResultMode(ResultMode resultMode, Protocol protocol)
        {
            Instrument.CurrentStatus.ResultMode = resultMode;

            if (resultMode == ResultMode.Raw)
            {
                resultsHeader.cmdAnalysis.Art = new TouchButtonArt("RawBtnNormal.png", "RawBtnDown.png");
                resultPanel.Show();
                cfGraphPanel.Hide();
                // In Raw mode the ratio control appears only for two readings per well on a step
                // that is not Dispense. This branch never hides it; hiding is left to
                // UpdateRatioBtn and the other modes.
                if ((resultPanel.getValuesPerWell() == 2) && (protocol.GetMultiplexProtocol(resultPanel.RunIndex).Type != OperationType.Dispense))
                {
                    ratioDisplaySetting.Visible = true;
                }
                cmdR2Value.Visible = false;
                cmdLogX.Visible = false;
                cmdLogY.Visible = false;
            }
            else if (resultMode == ResultMode.Analysis)
            {
                cmdR2Value.Visible = false;
                cmdLogX.Visible = false;
                cmdLogY.Visible = false;
                ratioDisplaySetting.Visible = false;
            }
            else if (resultMode == ResultMode.Graph)
            {
                // The statistics and log-axis buttons are shown only in Graph mode; the other two
                // modes hide them.
                cmdR2Value.Visible = true;
                cmdLogX.Visible = true;
                cmdLogY.Visible = true;
                cmdAbsCalc.Visible = false;
                ratioDisplaySetting.Visible = false;
            }

            // cmdAnalysis is invalidated so it redraws with any new art set above.
            resultsHeader.cmdAnalysis.Invalidate();
        }

        /// <summary>
        /// Paints the recycle bin beneath the child controls. The grey rectangle is 10 pixels wider
        /// and taller than the image, so it clears the whole bin area before the image is drawn.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            resultsHeader.Refresh();

            Graphics g = e.Graphics;
            // A new bitmap is loaded on every paint. The grey rectangle always covers the bin
            // area, so leaving OD mode blanks the bin.
            recycleBinImage = new Bitmap(Resource.ResourceImage("RecycleBin.png"));
            g.FillRectangle(new SolidBrush(System.Drawing.Color.FromArgb(192, 192, 192)), recyclyBinImgLeft, recycleBinImgTop, (recycleBinImage.Width + 10), (recycleBinImage.Height + 10));
            if (Instrument.CurrentStatus.ResultMode == ResultMode.Raw)
            {
                g.DrawImage(recycleBinImage, recyclyBinImgLeft, recycleBinImgTop);
            }
        }


        /// <summary>
        /// Shows the ratio control only for two readings per well on a step that is not Dispense.
        /// The readings count comes from the protocol itself when it has no multiplex entries.
        /// Otherwise it comes from the entry at resultPanel.RunIndex, which must then be a valid
        /// index. Both branches place cmdAbsCalc at the same point.
        /// </summary>
        public void UpdateRatioBtn()
        {
            int valuesPerWell;
            if (displayProtocol.GetCurrProtocolSerobj().MultiplexProtocolList.Count == 0)
            {
                valuesPerWell = displayProtocol.ValuesPerWell;
            }
            else
            {
                // The cast requires each entry of MultiplexProtocolList to be a MultiplexProtocol.
                valuesPerWell = ((MultiplexProtocol)displayProtocol.GetCurrProtocolSerobj().MultiplexProtocolList[resultPanel.RunIndex]).valuesPerWell;
            }

            // Hide Ratio btn if this was a single wavelength assay
            if ((valuesPerWell == 2) && (displayProtocol.GetMultiplexProtocol(resultPanel.RunIndex).Type != OperationType.Dispense))
            {
                ratioDisplaySetting.Visible = true;
                cmdAbsCalc.SettingLocation = new Point(absCalcBtnLeft, scrollBtnTop);
            }
            else
            {
                ratioDisplaySetting.Visible = false;
                cmdAbsCalc.SettingLocation = new Point(absCalcBtnLeft, scrollBtnTop);
            }
        }

        /// <summary>
        /// Readings per well are inspected only for an Absorbance step. Two readings force OD and
        /// lock the control; any other count unlocks it. Both branches end with cmdAbsCalc hidden,
        /// so this method never shows it.
        /// </summary>
        public void UpdateAbsMethod()
        {
            if (displayProtocol.getMultiplexOperationType(resultPanel.RunIndex) == OperationType.Absorbance)
            {
                int valuesPerWell;

                if (displayProtocol.GetCurrProtocolSerobj().MultiplexProtocolList.Count == 0)
                {
                    valuesPerWell = displayProtocol.ValuesPerWell;
                }
                else
                {
                    valuesPerWell = ((MultiplexProtocol)displayProtocol.GetCurrProtocolSerobj().MultiplexProtocolList[resultPanel.RunIndex]).valuesPerWell;
                }
                if (valuesPerWell == 2)
                {
                    // Two readings per well can only be shown as OD, so the method is reset to OD
                    // and the control locked.
                    cmdAbsCalc.CurrentValueIndex = 0;
                    cmdAbsCalc.InActive = true;
                    // The result panel is set to AbsCalc.AB alongside index 0, keeping the panel's
                    // method and the control's selection in step.
                    resultPanel.AbsCalcMethod = AbsCalc.AB;
                }
                else
                {
                    cmdAbsCalc.InActive = false;
                }
                cmdAbsCalc.Visible = false;
            }
            else
            {
                cmdAbsCalc.Visible = false;
            }

        }

        //---------------------------------------------------------------------
        public void UpdateFullBtn()
        {
            // Kinetic data, the small plate sizes and Slope mode force full view and hide the
            // Full/Partial toggle.
            int numberCols = 12;
            numberCols = resultPanel.PlateColumns(resultPanel.RunIndex);

            // The null checks keep the Home tab from failing when the closed arm is pressed.
            if ((displayProtocol != null && displayProtocol.getMultiplexKinetics(resultPanel.RunIndex)) ||
                (displayProtocol != null && (numberCols == 3)) ||
                (displayProtocol != null && (numberCols == 4)) ||
                (displayProtocol != null && (numberCols == 6)) ||
                (displayProtocol != null && (numberCols == 8)) ||
                Instrument.CurrentStatus.ResultMode == ResultMode.Graph)
            {
                resultPanel.FullPlate = true;
                cmdFull.Visible = false;
            }
            else
            {
                cmdFull.Visible = true;
            }

            // The toggle names the view it switches to. In full view it reads Partial and the four
            // scroll arrows are hidden; in partial view it reads Full and they are shown.
            if (resultPanel.FullPlate)
            {
                cmdResultColLeft.Visible = false;
                cmdResultColRight.Visible = false;
                cmdResultRowUp.Visible = false;
                cmdResultRowDown.Visible = false;
                cmdFull.Text = "Partial";
                cmdFull.TextFont = new System.Drawing.Font("Tahoma", 8, FontStyle.Bold);
            }
            else
            {
                cmdResultColLeft.Visible = true;
                cmdResultColRight.Visible = true;
                cmdResultRowUp.Visible = true;
                cmdResultRowDown.Visible = true;
                cmdFull.Text = "Full";
                cmdFull.TextFont = new System.Drawing.Font("Tahoma", 8, FontStyle.Bold);

            }
            // The arrow limits are refreshed last because the view may have just changed.
            cmdFull.Invalidate();
            UpdateColBtns();
            UpdateRowBtns();
        }

        //=====================================================================
        /// <summary>
        /// This class constructor.
        /// </summary>
        /// <param name="parent">Parent control.</param>
        public ResultsTabPanel(Control parent)
        {
            Parent = parent;
            MouseDown += new MouseEventHandler(ResultsTabPanel_MouseDown);
            MouseUp += new MouseEventHandler(ResultsTabPanel_MouseUp);
            // displayProtocol is still null during CreateControls, so the UpdateFullBtn call
            // inside it relies on that method's null checks.
            CreateControls();
            flashCopyDlg = new FlashCopyDlg();
            flashCopyDlg.SetParent(parent);
        }

        //---------------------------------------------------------------------
        public void DisplayFirstFile(bool isAppStarted)
        {
            HelpKey = Help.Keys.SWResults;
            UIManager ui = UIManager.Instance();

            // Update the resultsFilePad on the results tab
            dataFiles = ui.ResultsFilePad.GetDateSortedFiles();

            // Update the Instrument.CurrentStatus.AddProtocolFileName
            if(dataFiles.Length > 0) 
            {
                // The last four characters are dropped, which removes a ".xml" extension to give
                // the protocol name.
                Instrument.CurrentStatus.AddProtocolFileName = dataFiles[0].Name.Substring(0, dataFiles[0].Name.Length - 4);
            }

            if (isAppStarted == true)
            {
                ReadDataFile(0);
            }
        }

        //---------------------------------------------------------------------
        public void DataUpdate()
        {
            resultPanel.DataUpdate();
        }

        //---------------------------------------------------------------------
        public void RunComplete()
        {
            runningProtocol = null;
            DisplayFirstFile(true);
        }


        //---------------------------------------------------------------------
        private void CreateControls()
        {
            resultPanel = new ResultPanel(this, Instrument.CurrentProtocol);
            resultsHeader = new ResultsHeader(this, 0, 0, resultPanel);
            cfGraphPanel = new CFGraphPanel(this, graphPanelLeft, graphPanelTop);

            Point location = new Point(colLeftBtnLeft, scrollBtnTop);
            cmdResultColLeft = CreateButton("ScrollLeftNormal.png", "ScrollLeftDown.png", "ScrollLeftInactive.png",
                location, "", cmdResultColLeft_Action);
            // Each scroll arrow is a repeating button, so holding it steps the grid more than
            // once, and each step's handler rechecks the limits.
            cmdResultColLeft.Repeat = true;
            cmdResultColLeft.Activation = TouchButton.ActivationState.OnRelease;

            location = new Point(colRightBtnLeft, scrollBtnTop);
            cmdResultColRight = CreateButton("ScrollRightNormal.png", "ScrollRightDown.png", "ScrollRightInactive.png",
                location, "", cmdResultColRight_Action);
            cmdResultColRight.Repeat = true;
            cmdResultColRight.Activation = TouchButton.ActivationState.OnRelease;

            location = new Point(rowScrollBtnLeft, rowUpBtnTop);
            cmdResultRowUp = CreateButton("ScrollUpNormal.png", "ScrollUpDown.png", "ScrollUpInactive.png",
                location, "", cmdResultRowUp_Action);
            cmdResultRowUp.Repeat = true;
            cmdResultRowUp.Activation = TouchButton.ActivationState.OnRelease;

            location = new Point(rowScrollBtnLeft, rowDownBtnTop);
            cmdResultRowDown = CreateButton("ScrollDownNormal.png", "ScrollDownDown.png", "ScrollDownInactive.png",
                location, "", cmdResultRowDown_Action);
            cmdResultRowDown.Repeat = true;
            cmdResultRowDown.Activation = TouchButton.ActivationState.OnRelease;
            // The arrow limits are set once here, before any protocol is shown, from whatever the
            // result panel reports for the protocol it was built with.
            UpdateColBtns();
            UpdateRowBtns();

            runpanel = new RunPanel(this, resultPanel);
            runpanel.Location = new System.Drawing.Point(runPanelLeft, 291);

            location = new Point(ratioBtnLeft, scrollBtnTop + 4);
            ratioDisplayPad.SetParent(this);
            // Edits made on ratioDisplayPad arrive through EditedAction at
            // ratioDisplaySetting_Action, which refuses them while the displayed protocol is being
            // read.
            ratioDisplaySetting = new SettingControl(ratioDisplayPad, location, "", "", "LargeEnumNormal.png", "LargeEnumDown.png");
            ratioDisplaySetting.Text = "Both Readings";
            ratioDisplaySetting.EditedAction += new SettingControl.EditedEventHandler(ratioDisplaySetting_Action);
            Controls.Add(ratioDisplaySetting);
            ratioDisplaySetting.BringToFront();

            location = new Point(fullBtnLeft, 291);
            cmdFull = CreateButton("FullButtonNormal.png", "FullButtonDown.png", "", location, "", cmdFull_Action);
            UpdateFullBtn();

            location = new Point(absCalcBtnLeft, scrollBtnTop);
            // The cycle control starts on index 0, the first entry of absStrings.
            cmdAbsCalc = new CycleSettingControl(null, location, null, null);
            cmdAbsCalc.Action += cmdAbsCalc_Action;
            cmdAbsCalc.ValueArray = absStrings;
            cmdAbsCalc.CurrentValueIndex = 0;
            Controls.Add(cmdAbsCalc);
            cmdAbsCalc.BringToFront();

            // Setting control offering CFing methods.
            // Will only be visible when the current multiplex protocol support it
            curveFitPad = new CurveFitPad();
            curveFitPad.SetParent(this);
            // The curve fit control sits at X 376 on the bottom row. With ClosePadOnEdit the pad
            // closes as soon as a method is picked, and the pick is handled in
            // curveFitSetting_Action.
            curveFitSetting = new SettingControl(curveFitPad, new Point(376, scrollBtnTop), "",
                "", "LargeEnumNormal.png", "LargeEnumDown.png");
            curveFitSetting.EditedAction += new SettingControl.EditedEventHandler(curveFitSetting_Action);
            curveFitSetting.ClosePadOnEdit = true;
            curveFitSetting.Notify = false;
            // Both the setting control and its pad are brought to the front so neither is covered
            // by controls created before them.
            curveFitSetting.BringToFront();
            Controls.Add(curveFitSetting);
            curveFitPad.BringToFront();
            
            // R2 statistics button
            location = new Point(recyclyBinImgLeft + 40, scrollBtnTop);
            cmdR2Value = CreateButton("ListNormal.png", "ListDown.png", "",
                location, "Statistics", cmdR2Value_Action);
            cmdR2Value.Visible = false;

            // The two log-axis toggles are placed 90 and 200 pixels to the right of the statistics
            // button.
            location = new Point(cmdR2Value.Location.X + 90, scrollBtnTop);

            cmdLogX = CreateButton("HeatNormal.png", "HeatDown.png", "",
                location, "", cmdLogX_Action);
            // Momentary is off, so each press flips State. The log-axis handlers read State to
            // choose a logarithmic or linear axis.
            cmdLogX.Momentary = false;
            cmdLogX.Notify = true;
            cmdLogX.PostLabel = "logX";
            cmdLogX.UseBackColor = true;
            cmdLogX.Visible = false;

            location = new Point(cmdR2Value.Location.X + 200, scrollBtnTop);

            cmdLogY = CreateButton("HeatNormal.png", "HeatDown.png", "",
                location, "", cmdLogY_Action);
            cmdLogY.Momentary = false;
            cmdLogY.Notify = true;
            cmdLogY.PostLabel = "logY";
            cmdLogY.UseBackColor = true;
            cmdLogY.Visible = false;
        }

        /// <summary>
        /// Switches the graph's X axis between logarithmic and linear from the toggle state. It
        /// then refreshes both the graph and the panel holding it so the new scale is drawn.
        /// </summary>
        private void cmdLogX_Action(object sender, EventArgs e)
        {
            if (cmdLogX.State)
            {
                cfGraphPanel.CFGraph.XAxis.AxisType = Mooseworks.GI.AxisType.Logarithmic;
            }
            else
            {
                cfGraphPanel.CFGraph.XAxis.AxisType = Mooseworks.GI.AxisType.Linear;
            }
            cfGraphPanel.CFGraph.Refresh();
            cfGraphPanel.Refresh();
        }

        /// <summary>
        /// Same as cmdLogX_Action but for the left Y axis.
        /// </summary>
        private void cmdLogY_Action(object sender, EventArgs e)
        {
            if (cmdLogY.State)
            {
                cfGraphPanel.CFGraph.YLeftAxis.AxisType = Mooseworks.GI.AxisType.Logarithmic;
            }
            else
            {
                cfGraphPanel.CFGraph.YLeftAxis.AxisType = Mooseworks.GI.AxisType.Linear;
            }
            cfGraphPanel.CFGraph.Refresh();
            cfGraphPanel.Refresh();
        }

        /// <summary>
        /// Builds a CoefficientValues form with one 150 by 30 label per value, stacked 35 pixels
        /// apart from a top of btnGap, and shows it modally. For a four-coefficient fit the labels
        /// sit at tops 10, 45, 80 and 115, then R2 at 150 and StdDev at 185. Values come from
        /// Instrument.CFAnalysis and the dose-response lists, not from the displayed protocol.
        /// </summary>
        private void cmdR2Value_Action(object sender, EventArgs e)
        {
            int locationTop = btnGap;

            CoefficientValues pan = new CoefficientValues();

            // Dose-Response shows one block per entry in Instrument.DoseResponseCoeff. Each block
            // has the coefficients and its own R2, taken from DoseResponseR2 at the same index,
            // and no standard deviation line.
            if (resultPanel.Protocol.GetMultiplexProtocol(resultPanel.RunIndex).CurveFit == "Dose-Response")
            { 
                string[] coeff = { "B", "T", "EC50", "S" };
                for (int j = 0; j < Instrument.DoseResponseCoeff.Count; j++)
                {
                    for (int i = 0; i < Instrument.CFAnalysis.SolutionVector.Count; i++)
                    {
                        Label labelA = new Label();
                        labelA.Size = new Size(150, 30);
                        labelA.Location = new Point(btnGap, locationTop);
                        locationTop += 35;
                        pan.Controls.Add(labelA);
                        // DoseResponseCoeff holds one list per fit, indexed like the solution
                        // vector. The coeff names cover four entries, so the vector must not be
                        // longer than four.
                        double value = Convert.ToDouble((((ArrayList)(Instrument.DoseResponseCoeff[j])))[i]);
                        if (value < 10000)
                        {
                            labelA.Text = (coeff[i] + ": " + value.ToString("0.000"));
                        }
                        else
                        {
                            // Values of 10000 or more are shown in exponent form so they fit the
                            // 150-pixel label.
                            labelA.Text = (coeff[i] + ": " + value.ToString("0.##0 e-0") );
                        }                        
                    }
                    Label labelR = new Label();
                    labelR.Size = new Size(150, 30);
                    labelR.Location = new Point(btnGap, locationTop);
                    locationTop += 35;
                    pan.Controls.Add(labelR);
                    labelR.Text = "R2: " + Convert.ToDouble(Instrument.DoseResponseR2[j]).ToString("0.0000");
                }
            }
            else
            {
                // Other fits label the coefficients A to D, or B, T, EC50 and S for 4 Parameters,
                // so the solution vector must hold at most four values. This branch also adds R2
                // and the standard deviation.
                string[] coeff = { "A", "B", "C", "D" };
                if (resultPanel.Protocol.GetMultiplexProtocol(resultPanel.RunIndex).CurveFit == "4 Parameters")
                {
                    coeff = new string[] { "B", "T", "EC50", "S" };
                }

                for (int i = 0; i < Instrument.CFAnalysis.SolutionVector.Count; i++)
                {
                    Label labelB = new Label();
                    labelB.Size = new Size(150, 30);
                    labelB.Location = new Point(btnGap, locationTop);
                    locationTop += 35;
                    pan.Controls.Add(labelB);
                    double value = Convert.ToDouble(Instrument.CFAnalysis.SolutionVector[i]);
                    if (value < 10000)
                    {
                        labelB.Text = (coeff[i] + ": " + value.ToString("0.000"));
                    }
                    else
                    {
                        labelB.Text = (coeff[i] + ": " + value.ToString("0.##0 e-0"));
                    }                
                }
                Label labelR2 = new Label();
                labelR2.Size = new Size(150, 30);
                labelR2.Location = new Point(btnGap, locationTop);
                locationTop += 35;
                pan.Controls.Add(labelR2);
                labelR2.Text = "R2: " + Instrument.CFAnalysis.R2.ToString("0.0000");

                // The standard deviation label is last, so locationTop is not advanced after it.
                Label labelStdDev = new Label();
                labelStdDev.Size = new Size(150, 30);
                labelStdDev.Location = new Point(btnGap, locationTop);
                pan.Controls.Add(labelStdDev);
                if (Instrument.CFAnalysis.StandardDeviationValue < 10000)
                {
                    labelStdDev.Text = ("StdDev: " + Instrument.CFAnalysis.StandardDeviationValue.ToString("0.000"));
                }
                else
                {
                    labelStdDev.Text = ("StdDev: " + Instrument.CFAnalysis.StandardDeviationValue.ToString("0.##0 e-0"));
                }
            }
            pan.ShowDialog();

        }

        /// <summary>
        /// Applies a curve fit picked on the pad to the multiplex protocol at the current run, then
        /// redraws the data in the current result mode. The stored method is read before anything
        /// changes, so a rejected pick can put the pad back.
        /// </summary>
        void curveFitSetting_Action(object sender, EventArgs e)
        {
            string originalCF = resultPanel.Protocol.GetMultiplexProtocol(resultPanel.RunIndex).CurveFit;
            string newCF = curveFitPad.GetCurveFit(curveFitPad.ActiveIndex);
            // Check if this is a valid change (i.e are we converting from 4P CF to measurement?)
            if (isCFCompatible(originalCF, newCF))
            {
                //get the available index for the triggered event and use that to set the new method of cfing
                //for the current wavelength set.
                curveFitSetting.Text = curveFitPad.GetCurveFit(curveFitPad.ActiveIndex);
                // The change is made on the in-memory protocol only; nothing here writes it back
                // to the result file.
                resultPanel.Protocol.GetMultiplexProtocol(resultPanel.RunIndex).CurveFit = curveFitSetting.Text;
                resultPanel.DrawData(true, Instrument.CurrentStatus.ResultMode);
                resultPanel.Refresh();
            }
            else
            {
                // On a rejected change the pad goes back to the stored method, so the pad and the
                // protocol stay in agreement.
                curveFitPad.ActiveIndex = getCFActiveIndex(originalCF);
                // The error dialog opens with the multiplex help topic.
                Instrument.MsgBox.MessageDialog("Curve Fitting", "Selected CF method is not compatible to the data", MessageBoxIcon.Error, (int)Help.Keys.Multiplex);
            }
        }

        /// <summary>
        /// This must match the order of entries in CurveFitPad. An unknown or empty name selects
        /// index 0 (Measurement).
        /// </summary>
        private int getCFActiveIndex(string curveFitMethod)
        {
            int activeIndex = 0;

            // Matching is exact and case-sensitive, so, for example, "linear fit" matches no case
            // and gives 0.
            switch (curveFitMethod)
            {
                case "Measurement":
                    {
                        activeIndex = 0;
                        break;
                    }
                case "Linear Fit":
                    {
                        activeIndex = 1;
                        break;
                    }
                case "Quadratic Fit":
                    {
                        activeIndex = 2;
                        break;
                    }
                case "Cubic Fit":
                    {
                        activeIndex = 3;
                        break;
                    }
                case "2 Parameters":
                    {
                        activeIndex = 4;
                        break;
                    }
                case "4 Parameters":
                    {
                        activeIndex = 5;
                        break;
                    }
                case "Cubic Spline":
                    {
                        activeIndex = 6;
                        break;
                    }
                case "Point to Point":
                    {
                        activeIndex = 7;
                        break;
                    }
                case "Dose-Response":
                    {
                        activeIndex = 8;
                        break;
                    }
                case "OD 260/280":
                    {
                        activeIndex = 9;
                        break;
                    }
            }
            return activeIndex;
        }
        /// <summary>
        /// Worked cases: "Linear Fit" to "Cubic Spline" returns true at the first curve check. "4
        /// Parameters" to "Dose-Response" returns false at the second. "Measurement" to "Linear
        /// Fit" returns false at the third. An empty originalCF with any other new name passes all
        /// checks and returns true.
        /// </summary>
        private bool isCFCompatible(string originalCF, string selectedNewCF)
        {
            // Rules: the same method is always allowed. A change between two curve methods (linear
            // to point-to-point) is allowed. A curve method cannot become Measurement,
            // Dose-Response or OD 260/280, and those three cannot change to anything else. Any
            // other name is allowed.
            if (originalCF == selectedNewCF)
            { return true; } // IF the CF methods are the same, we're fine
            // If we're converting from a 'curve'
            if ((originalCF == "Linear Fit") || (originalCF == "Quadratic Fit") || (originalCF == "Cubic Fit") ||
                (originalCF == "2 Parameters") || (originalCF == "4 Parameters") || (originalCF == "Cubic Spline") ||
                (originalCF == "Point to Point"))
            {
                //converting to another 'curve' is ok:
                if ((selectedNewCF == "Linear Fit") || (selectedNewCF == "Quadratic Fit") || (selectedNewCF == "Cubic Fit") ||
                    (selectedNewCF == "2 Parameters") || (selectedNewCF == "4 Parameters") || (selectedNewCF == "Cubic Spline") ||
                    (selectedNewCF == "Point to Point"))
                { return true; }
            }            
            if ((originalCF == "Linear Fit") || (originalCF == "Quadratic Fit") || (originalCF == "Cubic Fit") ||
                (originalCF == "2 Parameters") || (originalCF == "4 Parameters") || (originalCF == "Cubic Spline") ||
                (originalCF == "Point to Point"))
            {
                //if we're converting to a 'special' method, we're not ok:
                if ((selectedNewCF == "Measurement") || (selectedNewCF == "Dose-Response") ||
                    (selectedNewCF == "OD 260/280"))
                { return false; }
            }
            // Converting from a 'special' method to any other method is not ok
            if ((originalCF == "Measurement") || (originalCF == "Dose-Response") ||
                    (originalCF == "OD 260/280"))
            {
                    return false;
            }
            return true;
        }
        //---------------------------------------------------------------------
        private PlainButton CreateButton(
            string normalArt, string downArt, string inactiveArt, Point location,
            string label, EventHandler action)
        {
            PlainButton btn = new PlainButton(location, normalArt, downArt, inactiveArt, label, action);
            Controls.Add(btn);
            btn.BringToFront();
            return btn;
        }

        /// <summary>
        /// Ratio can be changed unless the protocol shown is the one being read right now.
        /// </summary>
        internal bool IsAbleToShowRatioData
        {
            get
            {
                //Ratio Data can only be shown if the displayed protocol is not the one currently being read            
                return (Instrument.CurrentStatus.RunState != RunState.Running) || (runningProtocol != displayProtocol);
            }
        }

        //---------------------------------------------------------------------
        private void ratioDisplaySetting_Action(object sender, SettingControl.LimitsEventArgs e)
        {
            if (IsAbleToShowRatioData)
            {
                SetRatioDisplay(ratioDisplayPad.SelectedText());
            }
            else
            {
                Instrument.MsgBox.MessageDialog("Ratio display", "Ratio cannot be set for data that is currently being read", MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Public, so the ratio can be set from outside as well as from the pad. The chosen text is
        /// kept on the control, decides ratio display on the result panel, and is stored as the
        /// Ratio of the multiplex protocol at the current run. displayProtocol must therefore
        /// already be set. The scroll arrows are then rechecked against the new display.
        /// </summary>
        public void SetRatioDisplay(string ratioType)
        {
            ratioDisplaySetting.Text = ratioType;
            // "Both Readings" is the setting that turns ratio display off; any other pad entry
            // turns it on and is stored on the protocol.
            resultPanel.DisplayRatio = (ratioDisplaySetting.Text != "Both Readings");
            displayProtocol.GetMultiplexProtocol(resultPanel.RunIndex).Ratio = ratioDisplaySetting.Text;
            UpdateColBtns();
            UpdateRowBtns();
        }

        /// <summary>
        /// Reads back the ratio control's current text, for example "Both Readings" when ratio
        /// display is off.
        /// </summary>
        public string RatioType
        {
            get { return ratioDisplaySetting.Text; }
        }

        //---------------------------------------------------------------------
        public void DisplayPreviousFile()
        {
            // Going back from file 0 reaches index -1, which is only shown when a run is in
            // progress.
            int index = resultsFileIndex - 1;
                        
            if ((index == -1) && (runningProtocol != null))
            {
                resultsFileIndex = index;
                DisplayProtocol(runningProtocol, false);
            }
            
            // Stored files are read only for indices 0 and above. When resultsFileIndex is already
            // -1, index becomes -2 and neither branch runs.
            if (index >= 0)
            {
                ReadDataFile(index);
            }
            
        }

        //---------------------------------------------------------------------
        public void DisplayNextFile()
        {
            int index = resultsFileIndex + 1;

            // Stepping past the last file does nothing.
            if (index < dataFiles.Length)
            {
                ReadDataFile(index);
            }
        }

        //---------------------------------------------------------------------
        public void DisplayConcentration(ResultMode resultMode)
        {
            resultPanel.DrawData(true, resultMode);
        }

        public int ResultsFileIndex
        {
            get { return resultsFileIndex; }
        }

        public int LastOpenedResultsFileIndex
        {
            get { return lastOpenedResultsFileIndex; }
        }

        public string CurrentOpenedResultFile
        {
            get { return currentOpenedResultFile; }
            set { currentOpenedResultFile = value; }
        }

        public int getRunIndex()
        {
            return resultPanel.RunIndex;
        }

        //---------------------------------------------------------------------
        public void ReadDataFile(int index)
        {
            lastOpenedResultsFileIndex = index;
            UIManager ui = UIManager.Instance();
            Protocol protocol = new Protocol();
            string sErrMsg;
            try
            {
                if (dataFiles.Length > 0)
                {
                    // A wait cursor is shown during the read and reset on both the normal and the
                    // exception path.
                    MouseCursor.Visible = true;

                    Cursor.Current = Cursors.WaitCursor;
                    bool fileRead = protocol.ReadDataFile(dataFiles[index].FullName, out sErrMsg);
                    // The header copy and notes buttons are reset to their enabled art before each
                    // read, so a disabled state left by an earlier failed load does not carry
                    // over.
                    resultsHeader.cmdFlashCopy.Art = new TouchButtonArt("FlashBtnNormal.png", "FlashBtnDown.png", "");
                    resultsHeader.cmdFlashCopy.Enabled = true;
                    resultsHeader.cmdFlashCopy.Visible = false;
                    resultsHeader.cmdFlashCopy.Visible = true;
                    resultsHeader.cmdExperimentNotes.Art = new TouchButtonArt("NotepadNormal.png", "NotepadDown.png", "");
                    resultsHeader.cmdExperimentNotes.Enabled = true;
                    resultsHeader.cmdExperimentNotes.Visible = false;
                    resultsHeader.cmdExperimentNotes.Visible = true;

                    // If the read fails, the short error is shown. If it succeeds but returns a
                    // message, the larger dialog shows the path and the message. Either way copy
                    // and notes are disabled.
                    if (!fileRead || !string.IsNullOrEmpty(sErrMsg))
                    {
                        string sImgFile = fileRead ? "DialogLarge.png" : "Dialog.png";
                        Dialog dialog = new Dialog(sImgFile);
                        DialogFrm dlg = new DialogFrm(dialog);
                        dlg.MessageIcon = MessageBoxIcon.Error;
                        dialog.MessageFont = new Font("Tahoma", 10, FontStyle.Regular);
                        dialog.Modal = true;
                        // The splash screen is closed before the error dialog is shown, here and
                        // in the catch.
                        App.CloseSplash();
                        if (!fileRead)
                            dlg.Show(AppConstants.ResultLoadErrorHeader, AppConstants.ResultLoadErrorMsg, -1, DialogButtons.OK);
                        else
                            dlg.Show(AppConstants.ResultLoadErrorHeader, "Error reading file: " + dataFiles[index].FullName + ".\n" + sErrMsg, -1, DialogButtons.OK);
                        resultsHeader.cmdFlashCopy.Art = new TouchButtonArt("FlashBtnNormalDisabled.png", "FlashBtnDown.png", "");
                        resultsHeader.cmdFlashCopy.Enabled = false;
                        resultsHeader.cmdFlashCopy.Visible = false;
                        resultsHeader.cmdFlashCopy.Visible = true;
                        resultsHeader.cmdExperimentNotes.Art = new TouchButtonArt("NotepadNormalDisabled.png", "NotepadDown.png", "");
                        resultsHeader.cmdExperimentNotes.Enabled = false;
                        resultsHeader.cmdExperimentNotes.Visible = false;
                        resultsHeader.cmdExperimentNotes.Visible = true;
                    }
                    MouseCursor.Visible = false;
                    Cursor.Current = Cursors.Default;
                    // The path is recorded even when the read reported a problem, so a later
                    // outlier change made on this screen is saved to this file.
                    currentOpenedResultFile = dataFiles[index].FullName;

                    // Files saved without a protocol name take it from the file name minus its
                    // four-character extension.
                    if (protocol.GetCurrProtocolSerobj().Filename == "")
                    {
                        string sFilename = dataFiles[index].Name;
                        // This Substring needs a name of at least four characters; a shorter name
                        // throws and lands in the catch.
                        protocol.GetCurrProtocolSerobj().Filename = sFilename.Substring(0, sFilename.Length - 4);
                    }
                }
            }
            catch (Exception ex)
            {
                MouseCursor.Visible = false;
                Cursor.Current = Cursors.Default;
                string filename = "no filename set";
                // The bounds check lets the error dialog name the file only when the index is
                // valid; otherwise it reports that no filename was set.
                if (dataFiles != null && index >= 0 && index < dataFiles.Length)
                {
                    filename = dataFiles[index].Name;
                }
                App.CloseSplash();
                Instrument.MsgBox.ErrorDialog("Results Load Error", string.Format("Could not load \"{0}\"", filename), ex);
            }

            // This runs even after a load error, so the screen then shows the new, possibly empty,
            // protocol, and the file index still moves.
            resultsFileIndex = index;
            DisplayProtocol(protocol, true);
            // The shared status is updated from the displayed protocol, including a file name that
            // may have been derived above.
            Instrument.CurrentStatus.AddProtocolFileName = protocol.GetCurrProtocolSerobj().Filename;
            Instrument.CurrentStatus.ExperimentNotes = protocol.GetCurrProtocolSerobj().ExperimentNotes;
        }

        //---------------------------------------------------------------------
        public void DisplayResult(string resultName)
        {
            UIManager ui = UIManager.Instance();
            dataFiles = ui.ResultsFilePad.GetDateSortedFiles();

            for (int i = 0; i < dataFiles.Length; i++)
            {
                // The first date-sorted file whose name starts with resultName is shown. If none
                // matches, the running protocol is shown if there is one.
                if (dataFiles[i].Name.StartsWith(resultName))
                {
                    ReadDataFile(i);
                    return;
                }
            }

            // With no match and no running protocol, nothing changes on screen, though dataFiles
            // has been reloaded.
            if (runningProtocol != null)
            {
                DisplayRunningProtocol();
            }
        }

        //---------------------------------------------------------------------
        private void cmdResultColRight_Action(object sender, EventArgs e)
        {
            resultPanel.NextColumn();
            UpdateColBtns();
        }

        //---------------------------------------------------------------------
        private void cmdResultColLeft_Action(object sender, EventArgs e)
        {
            resultPanel.PrevColumn();
            UpdateColBtns();
        }

        //---------------------------------------------------------------------
        private void cmdResultRowUp_Action(object sender, EventArgs e)
        {
            resultPanel.PrevRow();
            UpdateRowBtns();
        }

        //---------------------------------------------------------------------
        private void cmdResultRowDown_Action(object sender, EventArgs e)
        {
            resultPanel.NextRow();
            UpdateRowBtns();
        }

        //---------------------------------------------------------------------
        private void UpdateRunPanel()
        {
            if (displayProtocol.GetCurrProtocolSerobj().RunCount > 1 || displayProtocol.GetCurrProtocolSerobj().NumberOfProtocols > 1)
            {
                runpanel.Visible = true;
                runpanel.UpdatePanel();
            }
            else
            {
                runpanel.Visible = false;
            }
        }
        /// <summary>
        /// The protocol on screen, either runningProtocol or one read from a file; it is null until
        /// the first DisplayProtocol call. IsAbleToShowRatioData compares it by reference with
        /// runningProtocol.
        /// </summary>
        private Protocol displayProtocol;

        //---------------------------------------------------------------------
        public void UpdateCFSettingControl()
        {
            if (displayProtocol.GetMultiplexProtocol(resultPanel.RunIndex).Type == OperationType.Fluorescence ||    
                displayProtocol.GetMultiplexProtocol(resultPanel.RunIndex).Type == OperationType.Luminescence ||
                displayProtocol.GetMultiplexProtocol(resultPanel.RunIndex).Type == OperationType.Absorbance)
            {
                // Unhide the control
                curveFitSetting.Visible = true;
                curveFitSetting.Text = displayProtocol.GetMultiplexProtocol(resultPanel.RunIndex).CurveFit;
            }
            else
            {
                // Hide the current control (just incase it is visible)
                curveFitSetting.Visible = false;
                curveFitSetting.Text = "";
            }
            // When the control is hidden its text is empty, which selects pad index 0.
            curveFitPad.ActivateRadio(getCFActiveIndex(curveFitSetting.Text));
            
            curveFitPad.Refresh();
            curveFitSetting.Refresh();
            
        }


        //---------------------------------------------------------------------
        private void UpdateColBtns()
        {
            cmdResultColRight.InActive = resultPanel.RightLimit();
            cmdResultColLeft.InActive = resultPanel.LeftLimit();
        }

        //---------------------------------------------------------------------
        private void UpdateRowBtns()
        {
            cmdResultRowUp.InActive = resultPanel.UpLimit();
            cmdResultRowDown.InActive = resultPanel.DownLimit();
        }

        //---------------------------------------------------------------------
        private void cmdRatio_Action(object sender, EventArgs e)
        {
            resultPanel.DisplayRatio = (sender as TouchButton).State;
            UpdateColBtns();
            UpdateRowBtns();
        }
        
        //---------------------------------------------------------------------
        private void cmdFull_Action(object sender, EventArgs e)
        {
            resultPanel.FullPlate = !resultPanel.FullPlate;
            UpdateFullBtn();
        }

        //---------------------------------------------------------------------
        private void cmdAbsCalc_Action(object sender, EventArgs e)
        {
            // The cycle index becomes the absorbance method by direct cast, so indices 0, 1 and 2
            // become the AbsCalc values with those numbers.
            int index = (sender as CycleSettingControl).CurrentValueIndex;
            resultPanel.AbsCalcMethod = (AbsCalc)index;
        }

        //---------------------------------------------------------------------
        public void cmdFlashCopy_Action(object sender, EventArgs e)
        {
            System.IO.DirectoryInfo dataDirectory = Instrument.ProtocolFiles.GetDataDirectory();
            System.IO.FileInfo[] files = dataDirectory.GetFiles();

            if (files.Length > 0)
            {
                HelpKey = Help.Keys.SWFlash;
                flashCopyDlg.Show(displayProtocol, new EventHandler(cmdCopy_Action));
            }
            else
            {
                Instrument.MsgBox.MessageDialog("Results Copy Error", "No data to copy", MessageBoxIcon.Warning);
            }
        }

        //---------------------------------------------------------------------
        private void cmdCopy_Action(object sender, EventArgs e)
        {
            UIManager ui = UIManager.Instance();
            switch (flashCopyDlg.DialogResult)
            {
                case DialogResult.Yes:
                    copyAll = true;
                    CopyResults();
                    break;

                case DialogResult.No:
                    copyAll = false;
                    CopyResults();
                    break;

                case DialogResult.Cancel:
                    HelpKey = Help.Keys.SWResults;
                    break;
            }
        }

        //---------------------------------------------------------------------
        public void CopyResults()
        {
            DirectoryInfo flashRoot = new DirectoryInfo(FlashDrive.Root);

            // If the drive root exists the copy starts now; otherwise the user waits for a drive,
            // unless the request came from the service tab with no drive detected.
            if (flashRoot.Exists)
            {
                StartCopyToFlash();
            }
            else if (!FlashDrive.Detected && deleteOnServiceTab == true)
            {
                UIManager ui = UIManager.Instance();
                Instrument.MsgBox.MessageDialog("Result Copy Error", "USB flash drive not detected", MessageBoxIcon.Error);
                // The flag is cleared after the error, so a later copy from this tab waits for a
                // drive instead.
                deleteOnServiceTab = false;
            }
            else
            {
                WaitForFlash wait = new WaitForFlash("Copy Results", "");
                wait.WaitCancelled += new EventHandler(WaitCancelled);
                wait.ShowDialog(new WaitForFlash.Operation(StartCopy));
            }
        }

        private void WaitCancelled(object sender, EventArgs e)
        {
            HelpKey = Help.Keys.SWResults;
        }

        /// <summary>
        /// Runs for the wait dialog. StartCopyToFlash handles its own errors, so only exceptions
        /// that escape it reach this catch, which shows a short copy error and restores the help
        /// topic.
        /// </summary>
        private void StartCopy()
        {
            try
            {
                StartCopyToFlash();
            }
            catch (Exception)
            {
                HelpKey = Help.Keys.SWResults;
                UIManager ui = UIManager.Instance();
                Instrument.MsgBox.MessageDialog("Results Copy Error", "Could not copy to USB flash drive",
                    MessageBoxIcon.Error);
            }
        }

        //---------------------------------------------------------------------
        private void StartCopyToFlash()
        {
            UIManager ui = UIManager.Instance();
            // The shared dialog is closed before reuse, because it serves as the progress box and
            // later as the completion box.
            ui.Dialog.ForceClose();
            Dialog copyingDialog = ui.Dialog;
            copyingDialog.DialogIcon = "flashIcon.png";
            copyingDialog.Modal = true;
            try
            {
                // Precedence: a visible protocol file pad copies protocols. Otherwise Copy All,
                // then the checked results, then the single result shown.
                if (ui.FilePad.Visible)
                {
                    CopySelectedProtocolToFlash(copyingDialog);
                }                    
                else if (copyAll == true)
                {
                    CopyAllToFlash(copyingDialog);
                }
                else if (ui.ResultsFilePad.copySelected == true)
                {
                    CopySelectedToFlash(copyingDialog);
                }
                else
                {
                    CopyFileToFlash(copyingDialog);
                }

                HelpKey = Help.Keys.SWResults;
                copyingDialog.ForceClose();
                // DataWritten is set only on success; the catch paths leave it unchanged.
                FlashDrive.DataWritten = true;
                ShowCopyComplete();
            }
            catch (System.IO.DirectoryNotFoundException)
            {
                deleteOnServiceTab = false;
                copyingDialog.ForceClose();
                Instrument.MsgBox.MessageDialog("Copy Failed", "USB flash drive not found. Make sure the drive is plugged in.", MessageBoxIcon.Error);
            }
            catch (Exception exception)
            {
                deleteOnServiceTab = false;
                copyingDialog.ForceClose();
                Instrument.MsgBox.ErrorDialog("Copy Failed", "Error during file copy.", exception);
                // The logger is looked up on each failure and writes only when error logging is
                // enabled.
                ILog log = LogManager.GetLogger(typeof(ResultsTabPanel));
                if (log.IsErrorEnabled) { log.Error("USB CopyTo Error", exception); }
            }            
        }

        //---------------------------------------------------------------------
        private void CopyFileToFlash(Dialog copyingDialog)
        {
            copyingDialog.Show("Copy Results", "Copying file", DialogButtons.Cancel, null);
            Application.DoEvents();
            DirectoryInfo flashDirectory;
            // A negative index means the running protocol is shown. It is saved locally and then
            // serialized to the drive under the current results name, without a CSV copy.
            if (resultsFileIndex < 0)
            {
                if (FlashDrive.Detected)
                {
                // The running protocol is written to its local data file first. Only its current
                // protocol object is put in the list that is serialized to the drive.
                runningProtocol.WriteDataFile();
                List<ProtocolSerializable> list = new List<ProtocolSerializable>();
                list.Add(runningProtocol.GetCurrProtocolSerobj());

                flashDirectory = Instrument.ProtocolFiles.GetFlashDataDirectory();
                if (FlashDrive.Detected)
                {
                    // The drive file is named from Instrument.Status.ResultsFilename plus
                    // fileExtension; for example, a name run5 gives run5.xml.
                    XMLUtility.SerializeData(flashDirectory + @"\" + Instrument.Status.ResultsFilename + fileExtension, list);
                }
                list.Clear();
            }
            }
            else
            {
                flashDirectory = Instrument.ProtocolFiles.GetFlashDataDirectory();
                // The drive copy keeps the local file name.
                string destinationFileName = flashDirectory.FullName + @"\" + dataFiles[resultsFileIndex].Name;
                dataFiles[resultsFileIndex].CopyTo(destinationFileName, true);
                SaveToCSVFile(flashDirectory.FullName, dataFiles[resultsFileIndex]);
            }
        }

        //---------------------------------------------------------------------
        private void CopyAllToFlash(Dialog copyingDialog)
        {
            copyingDialog.Show("Copy Results", "Copying all result files", DialogButtons.Cancel, null);
            Application.DoEvents();
            DirectoryInfo flashDirectory = Instrument.ProtocolFiles.GetFlashDataDirectory();
            // A file that disappears during Copy All is skipped, and the remaining files and
            // archives are still copied.
            for (int i = 0; i < dataFiles.Length; i++)
            {
                try
                {
                    string destinationFileName = flashDirectory.FullName + @"\" + dataFiles[i].Name;
                    dataFiles[i].CopyTo(destinationFileName, true);
                    SaveToCSVFile(flashDirectory.FullName, dataFiles[i]);
                }
                // If there is no files when the user do an export all job, do nothing
                catch (FileNotFoundException)
                {
                    deleteOnServiceTab = false;
                    continue;
                }
            }

            flashDirectory = Instrument.ProtocolFiles.GetFlashArchiveDirectory();
            FileInfo[] archiveFiles = Instrument.ProtocolFiles.GetArchiveFiles();
            for (int i = 0; i < archiveFiles.Length; i++)
            {
                string destinationFileName = flashDirectory.FullName + @"\" + archiveFiles[i].Name;
                archiveFiles[i].CopyTo(destinationFileName, true);
                SaveToCSVFile(flashDirectory.FullName, archiveFiles[i]);
            }
            copyAll = false;
        }

        //---------------------------------------------------------------------
        private void CopySelectedProtocolToFlash(Dialog copyingDialog)
        {
            copyingDialog.Show("Copy Protocols", "Copying selected protocols", DialogButtons.Cancel, null);
            Application.DoEvents();
            DirectoryInfo flashDirectory;
            UIManager ui = UIManager.Instance();
            ProtocolInfo protocolInfo = new ProtocolInfo();
            if (ui.FilePad.Factory)
            {
                protocolInfo.Category = ProtocolCat.Factory;
            }
            else
            {
                protocolInfo.Category = ProtocolCat.User;
            }

            flashDirectory = Instrument.ProtocolFiles.GetFlashProtocolDirectory();

            // The list items are matched to files by position, so files are sorted by name to
            // follow the list order.
            FileInfo[] protocolFiles = ui.FilePad.GetFiles();
            Array.Sort(protocolFiles, new NameComparer());

            ListView.ListViewItemCollection items = ui.FilePad.fileListBox.Items;
            for (int i = 0; i < items.Count; i++)
            {
                try
                {
                    string destinationFileName = flashDirectory.FullName + @"\" + protocolFiles[i].Name;
                    if (items[i].Checked == true)
                    {
                        // Existing protocols on the drive are replaced only after the user
                        // confirms; result files are always overwritten.
                        if (File.Exists(destinationFileName))
                        {
                            DialogFrm dlg = new DialogFrm();
                            dlg.Show("Confirm File Replace", "Protocol named " +
                                protocolFiles[i].Name + " already exists. Overwrite?", -1, DialogButtons.YesNo);
                            DialogResult res = dlg.DialogResult;
                            // Answering No leaves the drive's file untouched and the loop moves
                            // on. New files are copied without overwrite.
                            if (res == DialogResult.Yes)
                            {
                                protocolFiles[i].CopyTo(destinationFileName, true);
                            }
                        }
                        else
                        {
                            protocolFiles[i].CopyTo(destinationFileName);
                        }
                    }
                }
                // If there is no files when the user do an export all job, do nothing
                catch (FileNotFoundException)
                {
                    deleteOnServiceTab = false;
                    continue;
                }
            }
        }

        //---------------------------------------------------------------------
        private void CopySelectedToFlash(Dialog copyingDialog)
        {
            copyingDialog.Show("Copy Results", "Copying selected result files", DialogButtons.Cancel, null);
            Application.DoEvents();
            DirectoryInfo flashDirectory = Instrument.ProtocolFiles.GetFlashDataDirectory();
            UIManager ui = UIManager.Instance();

            // The files are re-read in date order to match the results list positions used below.
            dataFiles = ui.ResultsFilePad.GetDateSortedFiles();

            for (int i = 0; i < ui.ResultsFilePad.fileListBox.Items.Count; i++)
            {
                try
                {
                    string destinationFileName = flashDirectory.FullName + @"\" + dataFiles[i].Name;
                    if (ui.ResultsFilePad.fileListBox.Items[i].Checked == true)
                    {
                        dataFiles[i].CopyTo(destinationFileName, true);
                        SaveToCSVFile(flashDirectory.FullName, dataFiles[i]);
                    }
                }
                // If there is no files when the user do an export all job, do nothing
                catch (FileNotFoundException)
                {
                    deleteOnServiceTab = false;
                    continue;
                }
            }
            // The checked-file mode and copyAll are single-use, so the next copy falls back to the
            // displayed file.
            ui.ResultsFilePad.copySelected = false;
        }

        //---------------------------------------------------------------------
        private void SaveToCSVFile(string destDir, FileInfo source)
        {
            try
            {
                List<ProtocolSerializable> protocols = null;
                // DeserializeData fills protocols through the ref argument; the list starts as
                // null.
                XMLUtility.DeserializeData(source.FullName, ref protocols);
                SaveToCSVFile(protocols, destDir, source.Name);
            }
            catch (Exception exception)
            {
                Instrument.MsgBox.ErrorDialog("Copy Failed", "Error during data deserialization.", exception);
                ILog log = LogManager.GetLogger(typeof(ResultsTabPanel));
                if (log.IsErrorEnabled) { log.Error("SaveToCSVFile", exception); }
            }
        }

        //---------------------------------------------------------------------
        public void SaveToCSVFile(List<ProtocolSerializable> protocols, string destDir, string destName)
        {
            try
            {
                bool shouldDoIt = (bool)ConfigSettings.Application.GetValue("UserInterface",
                    "ExportToCSV", true);
                // CSV export is on unless the UserInterface/ExportToCSV setting turns it off.
                if (!shouldDoIt) return;

                string csvDir = destDir + @"\CSV";
                if (!Directory.Exists(csvDir))
                {
                    Directory.CreateDirectory(csvDir);
                }
                // The CSV goes in a CSV subfolder beside the copied file, with the same base name.
                // For example, run1.xml becomes CSV\run1.csv.
                string csvFile = csvDir + @"\" + Path.GetFileNameWithoutExtension(destName) + ".csv";
                ExportToCSV(protocols, csvFile);
            }
            catch (Exception exception)
            {
                Instrument.MsgBox.ErrorDialog("Copy Failed", "Error during CSV generation.", exception);
                ILog log = LogManager.GetLogger(typeof(ResultsTabPanel));
                if (log.IsErrorEnabled) { log.Error("SaveToCSVFile", exception); }
            }                        
        }

        //---------------------------------------------------------------------
        private void ShowCopyComplete()
        {
            UIManager ui = UIManager.Instance();
            Dialog copyingDialog = ui.Dialog;
            copyingDialog.DialogIcon = "flashIcon.png";
            copyingDialog.Modal = true;
            if (ui.FilePad.Visible)
            {
                copyingDialog.Show("Copy Protocols", "Protocols copied to USB flash drive", DialogButtons.OK, null);
            }
            else
            {
                copyingDialog.Show("Copy Results", "Results copied to USB flash drive", DialogButtons.OK, null);
            }
            HelpKey = Help.Keys.SWResults;
            ui.ResultsFilePad.CmdOK.InActive = false;
            ui.ResultsFilePad.fileListBox.MultiSelectMode = false;
            ui.ResultsFilePad.fileListBox.MoveSelection(0);
            if (ui.ResultsFilePad.CmdMultiMode != null)
            {
                ui.ResultsFilePad.CmdMultiMode.Pressed = false;
                ui.ResultsFilePad.CmdMultiMode.State = false;
            }
        }

        /// <summary>
        /// Records whether the press began on the recycle bin, for the release handler to read. The
        /// hit test uses the image's own size, not the larger grey rectangle painted behind it.
        /// </summary>
        void ResultsTabPanel_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // The image is only created in OnPaint, so presses before the first paint are ignored.
            if (recycleBinImage == null)
            {
                return;
            }

            // The bounds are strict, so a press exactly on the image edge does not count as the
            // bin.
            if ((e.X > recyclyBinImgLeft) && (e.X < (recyclyBinImgLeft + (recycleBinImage.Width))) &&
                 (e.Y > recycleBinImgTop) && (e.Y < (recycleBinImgTop + (recycleBinImage.Height))))
            {
                includeOutlier = true;
            }
            else
            {
                includeOutlier = false;
            }
            // A press that does not end sleep mode plays the miss sound.
            if (Sleep.EndSleepMode() == false)
            {
                UIControls.Sounds sound = new UIControls.Sounds();
                sound.Miss();
            }
        }

        /// <summary>
        /// Turns the release point into a plate cell and, when the press began on the recycle bin,
        /// offers to clear the outlier flag of the well under the pointer. Integer division
        /// truncates toward zero, so a release slightly left of or above the grid still gives 0.
        /// The bounds tests further down reject such points.
        /// </summary>
        void ResultsTabPanel_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
			// A zero column width would divide by zero below, which happens before the grid is
			// laid out.
			if (resultPanel.ColWidth == 0)
				return;

            if (resultPanel.FullPlate)
            {
                // The click X is turned into a column. For example, with gridLeft 40 and ColWidth
                // 30, X = 100 gives column 2.
                clickedWellColIndex = (e.X - resultPanel.gridLeft) / resultPanel.ColWidth;
            }
            else
            {
                // FirstColumn is the column currently shown at the far left of the screen (index starts from zero)
                clickedWellColIndex = (e.X - resultPanel.gridLeft + resultPanel.FirstColumn * resultPanel.ColWidth) / resultPanel.ColWidth;
            }

            if (resultPanel.FullPlate)
            {
                // Y is measured against the result panel's Top as well as gridTop, while X uses
                // gridLeft alone. For example, with gridTop 20, Top 40 and RowHeight 25, Y = 110
                // gives row 2.
                clickedWellRowIndex = (e.Y - resultPanel.gridTop - resultPanel.Top) / resultPanel.RowHeight;
            }
            else
            {
                clickedWellRowIndex = (e.Y - resultPanel.gridTop - resultPanel.Top + resultPanel.FirstRow * resultPanel.RowHeight) / resultPanel.RowHeight;
            }
            // woffset counts mapped wells from A1 up to the clicked well, so it is the clicked
            // well's zero-based position in WellList. It stays -1 if no mapped well comes first.
            int woffset = -1;
            // Example: for a fully mapped 12-column plate and a release on row 1, column 2, row 0
            // brings woffset to 11 and row 1 adds three more. That gives 14, the fifteenth well,
            // B3. The break leaves only the inner loop, which is enough because the outer loop
            // ends at the clicked row.
            for (int r = 0; r <= clickedWellRowIndex; r++)
            {
                for (int c = 0; c < resultPanel.PlateColumns(resultPanel.RunIndex); c++)
                {
                    if (resultPanel.InWellMap(r, c, resultPanel.RunIndex))
                    {
                        woffset++;
                    }
                    if ((r == clickedWellRowIndex) && (c == clickedWellColIndex))
                    {
                        break;
                    }
                }
            }

            // A well is offered for re-inclusion only if the press began on the recycle bin, the
            // release is inside the grid on a mapped well, the view is OD, and the well is flagged
            // as an outlier.
            if ((includeOutlier == true) && (e.X > resultPanel.gridLeft) && (e.X < (resultPanel.gridLeft + resultPanel.Width)) &&
               (e.Y > resultPanel.gridTop) && (e.Y < resultPanel.Bottom) && (resultPanel.InWellMap(clickedWellRowIndex, clickedWellColIndex, resultPanel.RunIndex)) &&
               (Instrument.CurrentStatus.ResultMode == ResultMode.Raw) && woffset < resultPanel.Protocol.GetMultiplexProtocol(resultPanel.RunIndex).WellList.Count &&
               resultPanel.Protocol.GetMultiplexProtocol(resultPanel.RunIndex).WellList[woffset].IsOutlier == true)
            {
                DialogFrm dlg = new DialogFrm();
                dlg.Show("Outliers", " Include this result?", -1, DialogButtons.YesNo);
                DialogResult res = dlg.DialogResult;

                // Only a Yes answer clears the flag. The panel is then refreshed so the well
                // redraws.
                if (res == DialogResult.Yes)
                {
                    // WellList[woffset] is the same well the condition tested, so the flag cleared
                    // is the one under the pointer.
                    resultPanel.Protocol.GetMultiplexProtocol(resultPanel.RunIndex).WellList[woffset].IsOutlier = false;
                    // The whole protocol list is written back to the opened result file, so the
                    // change persists. A live run being shown has no opened file and is not written here.
                    if (resultsFileIndex >= 0)
                    {
                        XMLUtility.SerializeData(currentOpenedResultFile, resultPanel.Protocol.ProtocolList);
                    }
                    resultPanel.Refresh();
                }
            }
        }
        #region Export Results to CSV file

        /// <summary>
        /// Writes one CSV file, replacing any file of that name. It contains a description header
        /// and a blank line, then each step's header line and the tables that suit its type, then a
        /// blank line and the notes footer.
        /// </summary>
        private void ExportToCSV(List<ProtocolSerializable> list, string fileName)
        {
            using (StreamWriter writer = File.CreateText(fileName))
            {
                ExportResultsHeader(writer, list, fileName);
                writer.WriteLine();
                for (int i = 0; i < list.Count; i++)
                {
                    ProtocolSerializable protocol = list[i];
                    // The step number written is i + 1, so the first step is Step 1.
                    ExportHeader(writer, protocol, i);

                    if (protocol.Type != OperationType.Incubation && protocol.Type != OperationType.Shaking &&
                        protocol.Type != OperationType.UserPrompt && protocol.Type != OperationType.Dispense)
                    {
                        // Incubate, Shake, Prompt and Focus steps have a header line only and no
                        // result tables.
                        BitArray bits = CreateWellMapBits(protocol.WellMap, protocol.PlateRows, protocol.PlateColumns);
                        // Single-read, non-kinetic steps get a plate layout table. Read steps,
                        // multi-read steps, kinetic steps and dual-injector steps also get a
                        // per-well results table.
                        if (protocol.MultiReadsPerWell == false && protocol.Kinetics == false)
                        {
                            ExportPlateResults(writer, protocol, bits);
                        }
                        if ((protocol.Type == OperationType.Absorbance) || protocol.MultiReadsPerWell == true ||
                            (protocol.Kinetics == true) || (protocol.Inject[0] && protocol.Inject[1]
                            && protocol.Type != OperationType.Dispense))
                        {
                            ExportResults(writer, protocol, bits);
                        }
                    }
                }
                writer.WriteLine();
                ExportResultsFooter(writer, list);
            }
        }

        //---------------------------------------------------------------------
        private void ExportResultsHeader(StreamWriter writer, List<ProtocolSerializable> protocols, string fileName)
        {
            writer.WriteLine("Protocol Description");
            if (protocols.Count > 0)
                writer.WriteLine(RegionalSettings.RecordSeparator + string.Format("Protocol name: {0}", protocols[0].Label));
            writer.WriteLine(RegionalSettings.RecordSeparator + string.Format("Result File name: {0}", fileName));
            writer.WriteLine(RegionalSettings.RecordSeparator + string.Format("Total steps: {0}", protocols.Count));
            writer.WriteLine();
        }

        //---------------------------------------------------------------------
        private void ExportResultsFooter(StreamWriter writer, List<ProtocolSerializable> protocols)
        {
            if (protocols.Count > 0)
                writer.WriteLine(string.Format("Notes for the assay run: {0}", protocols[0].ExperimentNotes));
        }

        //---------------------------------------------------------------------
        private void ExportHeader(StreamWriter writer, ProtocolSerializable protocol, int index)
        {
            writer.Write(string.Format("Step {0}{1}", index + 1, RegionalSettings.RecordSeparator + protocol.Type));
            string secondWaveLength;
            switch (protocol.Type)
            {
                case OperationType.Absorbance:
                    secondWaveLength = "";
                    if (protocol.WaveLengthCount[0] > 1)
                    {
                        // The second wavelength is added only when the step reads more than one
                        // wavelength.
                        secondWaveLength = RegionalSettings.DecimalSeperator + " " + GetProtocolWaveLength(protocol, 1) + "nm";
                    }
                    // The plate size is columns times rows, so 12 columns and 8 rows give "96 well
                    // plate". The repeat and well-scanning texts come from GetRepeats and
                    // GetWellScanning.
                    writer.Write(RegionalSettings.RecordSeparator + "{0}nm{1}{2}{3} well plate{4}",
                        GetProtocolWaveLength(protocol, 0), secondWaveLength, GetRepeats(protocol.RunCount),
                        RegionalSettings.DecimalSeperator + " " + (((int)protocol.PlateColumns) * ((int)protocol.PlateRows)),
                        GetWellScanning(protocol));
                    break;

                case OperationType.Luminescence:
                    // Injector details are written only for injectors that are on, with a joiner
                    // between them when both are. Each gives the volume per well and the delay.
                    if (protocol.Inject[0] == true)
                    {
                        writer.Write(RegionalSettings.RecordSeparator + string.Format("{0}µl per well (Injector 1) {1}sec", protocol.Volume[0], protocol.Delay[0]));
                    }

                    if (protocol.Inject[1] == true)
                    {
                        if (protocol.Inject[0] == true)
                        {
                            writer.Write(RegionalSettings.DecimalSeperator + " ");
                        }
                        writer.Write(RegionalSettings.RecordSeparator + string.Format("{0}µl per well (Injector 2) {1}sec", protocol.Volume[1], protocol.Delay[1]));
                    }
                    writer.Write("{0}{1} well plate{2}{3}", GetRepeats(protocol.RunCount), RegionalSettings.DecimalSeperator + " " + (((int)protocol.PlateColumns) * ((int)protocol.PlateRows)), GetWellScanning(protocol), GetWellKinetics(protocol));
                    break;

                // The fluorescence filter name comes first, followed by the same injector, repeat,
                // plate size, scanning and kinetics details as luminescence.
                case OperationType.Fluorescence:
                    writer.Write(RegionalSettings.RecordSeparator + string.Format("{0}", protocol.FluoroFilter));

                    if (protocol.Inject[0] == true)
                    {
                        writer.Write(RegionalSettings.DecimalSeperator + string.Format(" {0}µl per well (Injector 1) {1}sec", protocol.Volume[0], protocol.Delay[0]));
                    }
                    if (protocol.Inject[1] == true)
                    {
                        if (protocol.Inject[0] == true)
                        {
                            writer.Write(RegionalSettings.DecimalSeperator);
                        }
                        writer.Write(string.Format(" {0}µl per well (Injector 2) {1}sec", protocol.Volume[1], protocol.Delay[1]));
                    }
                    writer.Write("{0}{1} well plate{2}{3}", GetRepeats(protocol.RunCount), RegionalSettings.DecimalSeperator + " " + (((int)protocol.PlateColumns) * ((int)protocol.PlateRows)), GetWellScanning(protocol), GetWellKinetics(protocol));
                    break;

                case OperationType.Shaking:
                    // Shaking writes its time in seconds, then intensity and type. Incubation
                    // below writes its time and its temperature in °C.
                    writer.Write(RegionalSettings.RecordSeparator + "{0}secs {1} {2}", protocol.ShakeTime, protocol.ShakeIntensity, protocol.ShakeType);
                    break;

                case OperationType.Incubation:
                    writer.Write(RegionalSettings.RecordSeparator + "{0}secs {1}°C", protocol.IncubateTime, protocol.IncubateTemp);
                    break;

                case OperationType.Dispense:
                    if (protocol.Inject[0] == true)
                    {
                        // Dispense lists injector volumes only, with no delay, repeats or plate
                        // size.
                        writer.Write(RegionalSettings.RecordSeparator + string.Format("{0}µl per well (Injector 1)", protocol.Volume[0]));
                    }
                    if (protocol.Inject[1] == true)
                    {
                        if (protocol.Inject[0] == true)
                        {
                            writer.Write(RegionalSettings.DecimalSeperator + " ");
                        }
                        writer.Write(RegionalSettings.RecordSeparator + string.Format("{0}µl per well (Injector 2)", protocol.Volume[1]));
                    }
                    break;

                case OperationType.UserPrompt:
                    writer.Write(RegionalSettings.RecordSeparator + protocol.PromptText);
                    break;
            }
            writer.WriteLine();
        }

        //---------------------------------------------------------------------
        private string GetWellKinetics(ProtocolSerializable protocol)
        {
            string text = "";
            if (protocol.Kinetics)
            {
                text = RegionalSettings.DecimalSeperator + " kinetics";
            }
            return text;
        }

        //---------------------------------------------------------------------
        private static string GetWellScanning(ProtocolSerializable protocol)
        {
            string text = "";
            if (protocol.MultiReadsPerWell)
            {
                text = RegionalSettings.DecimalSeperator + " well scanning";
            }
            return text;
        }

        //---------------------------------------------------------------------
        private static string GetRepeats(int n)
        {
            // This gives text such as ", 1 repeat" or ", 3 repeats".
            string text = RegionalSettings.DecimalSeperator + " " + n + " repeat";
            if (n > 1)
            {
                text += "s";
            }
            return text;
        }

        //---------------------------------------------------------------------
        private void ExportResults(StreamWriter writer, ProtocolSerializable protocol, BitArray bits)
        {
            writer.WriteLine("Results");
            if (protocol.MultiReadsPerWell || protocol.Kinetics)
            {
                ExportMultiReadsPerWellAndKineticsResultsTable(writer, protocol, bits);
            }
            else
            {
                ExportResultsTable(writer, protocol, bits);
            }
        }

        //---------------------------------------------------------------------
        private void ExportResultsTable(StreamWriter writer, ProtocolSerializable protocol, BitArray bits)
        {
            if (protocol.Type == OperationType.Absorbance)
            {
                if (protocol.RunCount > 1)
                {
                    writer.Write(RegionalSettings.RecordSeparator + RegionalSettings.RecordSeparator +
                        string.Format("{0}{1}", protocol.RefOnOff[0], RegionalSettings.RecordSeparator + protocol.RefOnOff[1]));
                    if (protocol.WaveLengthCount[0] > 1)
                    {
                        writer.Write(RegionalSettings.RecordSeparator + string.Format("{0}{1}", protocol.RefOnOff[2], RegionalSettings.RecordSeparator + protocol.RefOnOff[3]));
                    }
                }
                else
                {
                    writer.WriteLine(RegionalSettings.RecordSeparator + string.Format("{0}{1}", protocol.RefOnOff[0], RegionalSettings.RecordSeparator + protocol.Ref1WaveLength1));
                    writer.WriteLine(RegionalSettings.RecordSeparator + string.Format("{0}{1}", protocol.RefOnOff[1], RegionalSettings.RecordSeparator + protocol.Ref2WaveLength1));

                    if (protocol.WaveLengthCount[0] > 1)
                    {
                        writer.WriteLine(RegionalSettings.RecordSeparator + string.Format("{0}{1}", protocol.RefOnOff[2], RegionalSettings.RecordSeparator + protocol.Ref1WaveLength2));
                        writer.WriteLine(RegionalSettings.RecordSeparator + string.Format("{0}{1}", protocol.RefOnOff[3], RegionalSettings.RecordSeparator + protocol.Ref2WaveLength2));
                    }
                }
            }

            // The header row has one well label per plate position, plus a spare empty cell after
            // each when there are two values per well. A 96-well single-value plate gives 96 label
            // cells, A1 to H12.
            for (int r = 0; r < protocol.PlateRows; r++)
            {
                for (int c = 0; c < protocol.PlateColumns; c++)
                {
                    // Wells are labelled by row letter and 1-based column: r + 65 gives 'A' for
                    // row 0, so the first well is A1.
                    writer.Write(RegionalSettings.RecordSeparator + Convert.ToChar(r + 65) + (c + 1));
                    if ((protocol.WaveLengthCount[0] > 1) || (protocol.Inject[0] && protocol.Inject[1]))
                    {
                        writer.Write(RegionalSettings.RecordSeparator);
                    }
                }
            }
            writer.WriteLine();

            // One row per run, each lined up under the header cells written above.
            for (int run = 0; run < protocol.RunCount; run++)
            {
                if ((protocol.Type == OperationType.Absorbance) && (protocol.RunCount > 1))
                {
                    writer.Write(RegionalSettings.RecordSeparator + string.Format("Run {0}{1}{2}", run + 1, RegionalSettings.RecordSeparator + protocol.Ref1WaveLength1,
                        RegionalSettings.RecordSeparator + protocol.Ref2WaveLength1));
                    if (protocol.WaveLengthCount[0] > 1)
                    {
                        writer.Write(RegionalSettings.RecordSeparator + string.Format("{0}{1}", protocol.Ref1WaveLength2, RegionalSettings.RecordSeparator + protocol.Ref2WaveLength2));
                    }
                }
                ExportResultsTableRow(writer, protocol, bits, run);
            }
            writer.WriteLine();
        }

        //---------------------------------------------------------------------
        private void ExportResultsTableRow(StreamWriter writer, ProtocolSerializable protocol, BitArray bits, int run)
        {
            int index = 0;
            // With repeated dual-wavelength reads, Result holds all first-wavelength values and
            // then all second-wavelength values.
            bool doubleWaveReadRepeat = (protocol.Type == OperationType.Absorbance) && (protocol.RunCount > 1) && (protocol.WaveLengthCount[0] > 1);
            for (int r = 0; r < protocol.PlateRows; r = r + 1)
            {
                for (int c = 0; c < protocol.PlateColumns; c = c + 1)
                {
                    // WellList holds only the wells set in the map, in row-major order, so index
                    // moves on only for mapped wells and stays in step with the bit scan.
                    if (bits[(r * protocol.PlateColumns) + c])
                    {
                        writer.Write(RegionalSettings.RecordSeparator);
                        // A well with a null Result still gets its cells, left empty.
                        bool hasResults = protocol.WellList[index].Result != null;
                        if (doubleWaveReadRepeat)
                        {
                            if (hasResults && (protocol.WellList[index].Result.Count > ((run * 2))))
                            {                                
                                writer.Write((float)protocol.WellList[index].Result[run]);
                            }
                        }
                        else
                        {
                            if (hasResults && (protocol.WellList[index].Result.Count > (run)))
                            {                                
                                writer.Write((float)protocol.WellList[index].Result[run]);
                            }
                        }
                        if (protocol.WaveLengthCount[0] > 1)
                        {
                            writer.Write(RegionalSettings.RecordSeparator);
                            if (doubleWaveReadRepeat)
                            {
                                // The second-wavelength value is at (Count-1)/2 - run + run*2 + 1.
                                // For example, with RunCount 3 and Count 6, runs 0, 1 and 2 read
                                // indices 3, 4 and 5.
                                int y = ((run * 2) + 1);
                                if (hasResults && (protocol.WellList[index].Result.Count > y))
                                {                                    
                                    int ct = protocol.WellList[index].Result.Count - 1;
                                    ct = ct / 2;
                                    y = ((ct - run) + y);
                                    writer.Write((float)protocol.WellList[index].Result[y]);
                                }
                            }
                            else if (hasResults && (protocol.WellList[index].Result.Count > (protocol.RunCount + run)))
                            {                                
                                // Without repeats, the second wavelength follows the first
                                // RunCount values, so with RunCount 1 it is Result[1].
                                writer.Write((float)protocol.WellList[index].Result[protocol.RunCount + run]);
                            }
                        }
                        else if (protocol.Inject[0] && protocol.Inject[1])
                        {
                            writer.Write(RegionalSettings.RecordSeparator);
                            // When both injectors are on, the second injector's value comes right
                            // after the run's first value.
                            if (hasResults && (protocol.WellList[index].Result.Count > (run + 1)))
                            {                                
                                writer.Write((float)protocol.WellList[index].Result[run + 1]);
                            }
                        }
                        index = index + 1;
                    }
                    else
                    {
                        writer.Write(RegionalSettings.RecordSeparator);
                        if ((protocol.WaveLengthCount[0] > 1) || (protocol.Inject[0] && protocol.Inject[1]))
                        {
                            writer.Write(RegionalSettings.RecordSeparator);
                        }
                    }
                }
            }
            writer.WriteLine();
        }

        //---------------------------------------------------------------------
        private void ExportMultiReadsPerWellAndKineticsResultsTable(StreamWriter writer, ProtocolSerializable protocol, BitArray bits)
        {
            if (protocol.Type == OperationType.Absorbance)
            {
                writer.WriteLine(RegionalSettings.RecordSeparator + string.Format("{0}{1}", protocol.RefOnOff[0], RegionalSettings.RecordSeparator + protocol.Ref1WaveLength1));
                writer.WriteLine(RegionalSettings.RecordSeparator + string.Format("{0}{1}", protocol.RefOnOff[1], RegionalSettings.RecordSeparator + protocol.Ref2WaveLength1));
                writer.WriteLine(RegionalSettings.RecordSeparator + string.Format("Well{0}Read 1{1}nm", RegionalSettings.RecordSeparator, RegionalSettings.RecordSeparator + GetProtocolWaveLength(protocol, 0) + RegionalSettings.RecordSeparator));
            }
            else
            {
                if (protocol.Kinetics)
                {
                    writer.Write(RegionalSettings.RecordSeparator + "Well");
                    for (int kineticCount = 0; kineticCount < protocol.KineticCount; kineticCount++)
                    {
                        writer.Write(RegionalSettings.RecordSeparator + "Read " + (kineticCount + 1));
                    }
                    writer.WriteLine();
                }
                else
                {
                    writer.WriteLine(RegionalSettings.RecordSeparator + "Well" + RegionalSettings.RecordSeparator + "Read 1");
                }
            }
            int index = 0;
            for (int r = 0; r < protocol.PlateRows; r++)
            {
                for (int c = 0; c < protocol.PlateColumns; c++)
                {
                    // Every plate position gets its own line. Unmapped wells keep the label and
                    // have an empty value cell.
                    writer.Write(RegionalSettings.RecordSeparator + Convert.ToChar(r + 65) + (c + 1));
                    if (bits[(r * protocol.PlateColumns) + c])
                    {
                        if (protocol.WellList[index].Result != null)
                        {
                            foreach (float res in protocol.WellList[index].Result)
                                writer.Write(RegionalSettings.RecordSeparator + res);
                        }
                        else
                        {
                            writer.Write(RegionalSettings.RecordSeparator);
                        }
                        index++;
                    }
                    else
                    {
                        writer.Write(RegionalSettings.RecordSeparator);
                    }
                    writer.WriteLine();
                }
            }
            writer.WriteLine();
        }

        //---------------------------------------------------------------------
        private void ExportPlateResults(StreamWriter writer, ProtocolSerializable protocol, BitArray bits)
        {
            writer.WriteLine("PlateResults");
            Action<StreamWriter, ProtocolSerializable, BitArray, int> action;
            // Repeated runs use the table with one row per run; a single run uses the plate-shaped
            // table.
            if (protocol.RunCount > 1)
            {
                action = ExportMultiRunPlateResultsTable;
            }
            else
            {
                action = ExportOneRunPlateResultsTable;
            }

            // Dual wavelength, or both injectors on (except for Focus), writes two plate tables,
            // one for read 0 and one for read 1.
            if (protocol.WaveLengthCount[0] != 1 || protocol.Inject[0] && protocol.Inject[1] && protocol.Type != OperationType.Dispense)
            {
                action(writer, protocol, bits, 0);
                action(writer, protocol, bits, 1);
            }
            else
            {
                action(writer, protocol, bits, 0);
            }
        }

        //---------------------------------------------------------------------
        private void ExportMultiRunPlateResultsTable(StreamWriter writer, ProtocolSerializable protocol, BitArray bits, int readNumber)
        {
            if (protocol.Type == OperationType.Absorbance)
            {
                string waveLength = GetProtocolWaveLength(protocol, readNumber);
                writer.WriteLine(RegionalSettings.RecordSeparator + string.Format("Read {0}{1}nm", readNumber +
                    1, RegionalSettings.RecordSeparator + waveLength + RegionalSettings.RecordSeparator));
            }
            else
            {
                writer.WriteLine(RegionalSettings.RecordSeparator + string.Format("Read {0}", readNumber + 1));
            }

            writer.Write(RegionalSettings.RecordSeparator + RegionalSettings.RecordSeparator + "Time(s)");
            for (int r = 0; r < protocol.PlateRows; r++)
            {
                for (int c = 0; c < protocol.PlateColumns; c++)
                {
                    writer.Write(RegionalSettings.RecordSeparator + Convert.ToChar(r + 65) + (c + 1));
                }
            }
            writer.WriteLine();

            for (int run = 0; run < protocol.RunCount; run++)
            {                
                // index restarts at 0 for each run because every run row walks the whole plate
                // again.
                writer.Write(RegionalSettings.RecordSeparator + "Run " + (run + 1));
                int index = 0;
                writer.Write(RegionalSettings.RecordSeparator);
                // The time cell is left empty when the well list is empty or the first well has no
                // start time for this run.
                if (protocol.WellList.Count > 0 && protocol.WellList[0].StartTime != null && protocol.WellList[0].StartTime.Count > run)
                {
                    writer.Write(protocol.WellList[0].StartTime[run]);
                }
                
                for (int r = 0; r < protocol.PlateRows; r++)
                {
                    for (int c = 0; c < protocol.PlateColumns; c++)
                    {
                        if (bits[(r * protocol.PlateColumns) + c])
                        {
                            ArrayList results;
                            if (protocol.Type == OperationType.Absorbance)
                            {
                                // For a read step the plate table takes raw OD values; all other
                                // step types take the computed Result values.
                                results = protocol.WellList[index].OD;
                            }
                            else
                            {
                                results = protocol.WellList[index].Result;
                            }
                            writer.Write(RegionalSettings.RecordSeparator);
                            if (protocol.Type == OperationType.Absorbance && protocol.WaveLengthCount[0] > 1)
                            {
                                if (readNumber == 0)
                                {
                                    if (results != null && (results.Count > ((run * 2))))
                                    {
                                        writer.Write((float)results[run]);
                                    }
                                }
                                else
                                {
                                    // This uses the same second-half index as
                                    // ExportResultsTableRow. With RunCount 3 and 6 values, runs 0
                                    // to 2 map to 3 to 5.
                                    int x = ((run * 2) + 1);
                                    if (results != null && (results.Count > x))
                                    {
                                        int count = (results.Count - 1) / 2;
                                        x = ((count - run) + x);
                                        writer.Write((float)results[x]);
                                    }
                                }
                            }
                            else
                            {
                                // Values are grouped by read and then by run. For example, with
                                // RunCount 3, read 1 and run 2 use index 5.
                                int y = readNumber * protocol.RunCount + run;
                                if (results != null && (results.Count > y))
                                {
                                    writer.Write((float)results[y]);
                                }
                            }
                            index++;
                        }
                        else
                        {
                            // Unmapped wells are written as "X" so every row keeps one cell per
                            // plate column.
                            writer.Write(RegionalSettings.RecordSeparator + "X");
                        }
                    }
                }
                writer.WriteLine();
            }
            writer.WriteLine();
        }

        //---------------------------------------------------------------------
        private void ExportOneRunPlateResultsTable(StreamWriter writer, ProtocolSerializable protocol, BitArray bits, int readNumber)
        {
            if (protocol.Type == OperationType.Absorbance)
            {
                string waveLength = GetProtocolWaveLength(protocol, readNumber);
                writer.WriteLine(RegionalSettings.RecordSeparator + string.Format("Read {0}{1}nm", readNumber +
                    1, RegionalSettings.RecordSeparator + waveLength + RegionalSettings.RecordSeparator));
            }
            else
            {
                writer.WriteLine(RegionalSettings.RecordSeparator + string.Format("Read {0}", readNumber + 1));
            }

            writer.Write(RegionalSettings.RecordSeparator);

            for (int c = 0; c < protocol.PlateColumns; c++)
            {
                writer.Write(RegionalSettings.RecordSeparator + (c + 1));
            }
            writer.WriteLine();
            int index = 0;
            for (int r = 0; r < protocol.PlateRows; r++)
            {
                // Convert.ToChar(r + 65) gives the row letter: A for row 0 and H for row 7.
                writer.Write(RegionalSettings.RecordSeparator + Convert.ToChar(r + 65));

                for (int c = 0; c < protocol.PlateColumns; c++)
                {
                    // Focus steps never print values, even for mapped wells. Because index does
                    // not advance for them, WellList is not read.
                    if (bits[(r * protocol.PlateColumns) + c] && protocol.Type != OperationType.Dispense)
                    {
                        ArrayList results;
                        if (protocol.Type == OperationType.Absorbance)
                        {
                            results = protocol.WellList[index].OD;
                        }
                        else
                        {
                            results = protocol.WellList[index].Result;
                        }
                        writer.Write(RegionalSettings.RecordSeparator);
                        // A list too short for readNumber leaves the cell empty instead of reading
                        // past its end.
                        if (results != null && (results.Count > readNumber))
                        {
                            writer.Write((float)results[readNumber]);
                        }
                        index++;
                    }
                    else
                    {
                        writer.Write(RegionalSettings.RecordSeparator + "X");
                    }
                }
                writer.WriteLine();
            }
            writer.WriteLine();
        }
        //---------------------------------------------------------------------
        private static string GetProtocolWaveLength(ProtocolSerializable protocol, int waveLengthIndex)
        {
            string[] waveLength;
            if (waveLengthIndex == 0)
            {
                waveLength = protocol.WaveLength1;
            }
            else
            {
                waveLength = protocol.WaveLength2;
            }

            // Wavelength entries "A" or "B" show the second array element in brackets.
            string result = waveLength[0];
            // For example, a first element "A" with a second element "450" gives "A(450)"; any
            // other first element is returned alone.
            if (result == "A" || result == "B")
            {
                result = result + "(" + waveLength[1] + ")";
            }
            return result;
        }
        //---------------------------------------------------------------------
        public BitArray CreateWellMapBits(string wellMap, int rows, int cols)
        {
            string row;
            ulong rowNumber, mask;
            BitArray bits = new BitArray((cols * rows));
            for (int rowCount = 0; rowCount < rows; rowCount++)
            {
                // The mask is fetched again for every row because the inner loop shifts it away.
                mask = Protocol.GetRowMask(cols);
                int numCharsPerRow = Protocol.GetNumCharsPerRow(cols);
                // The well map must hold at least rows × numCharsPerRow characters; a shorter
                // string makes Substring throw.
                row = wellMap.Substring(rowCount * numCharsPerRow, numCharsPerRow);
                // Each row of the well map is a hex number whose bits mark wells in use. The mask
                // from GetRowMask starts at column 0 and is shifted right once per column, so the
                // leftmost column is the highest bit tested.
                rowNumber = UInt32.Parse(row, System.Globalization.NumberStyles.AllowHexSpecifier);
                for (int c = 0; c < cols; c++)
                {
                    // Bits are stored row-major at r * cols + c, and every export loop reads them
                    // with the same formula.
                    bits[(rowCount * cols) + c] = ((rowNumber & mask) == 0 ? false : true);
                    mask = mask >> 1;
                }
            }
            return bits;
        }
        #endregion
        #region Run state


        /// <summary>
        /// Locks the fit, ratio, notes and analysis controls for StartingRun and Running, and
        /// unlocks them for any other state. It must be called on each run state change for the
        /// controls to stay in step.
        /// </summary>
        public void InstrumentRunStateChanged(InstrumentStatus newStatus)
        {
            // Fit, ratio, notes and analysis controls are locked while a run starts and while it
            // reads.
            ProtocolInActive(newStatus.RunState == RunState.StartingRun || newStatus.RunState == RunState.Running);
        }

        /// <summary>
        /// True makes all four controls inactive and false makes them active again; nothing else on
        /// the panel is touched.
        /// </summary>
        private void ProtocolInActive(bool state)
        {
            curveFitSetting.InActive = state;
            ratioDisplaySetting.InActive = state;
            resultsHeader.cmdExperimentNotes.InActive = state;
            resultsHeader.cmdAnalysis.InActive = state;
        }
        #endregion

        /// <summary>
        /// ExportPlateResults binds its two table writers to this nested four-argument delegate,
        /// which takes precedence over the framework's generic Action of the same name.
        /// </summary>
        private delegate void Action<T1, T2, T3, T4>(T1 t1, T2 t2, T3 t3, T4 t4);
    }
}
