/*
 * Draws a 640x47 header strip above a results view. It shows the current protocol's prefix, label
 * and type, its read date and time, and an error text with an icon when the result code is
 * nonzero. It also hosts buttons for stepping through result files, picking a file, notes, flash
 * copy and analysis. The parent must be a ResultsTabPanel; the constructor, painting and the
 * navigation, list and analysis paths cast Parent to it. Painting uses either the protocol itself
 * or the MultiplexProtocolList entry at the parent's run index. The analysis button moves the
 * global ResultMode through Raw, Analysis and Graph, updates both panels and writes the protocol
 * list back to an opened result file.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.Remoting.Messaging;
using System.Xml.XPath;
using Beltetro.Instrument;
using Beltetro.LLC.Client;
using UIControls;
using Help = Beltetro.Instrument.Help;
using Instrument = Beltetro.Instrument;

namespace Modulus
{	
	//=========================================================================================
	/// <summary>
	/// A panel for displaying a summary of the results returned by the instrument. The panel
	/// displays the protocol name, experiment, and a combobox that allows the user to
	/// select a well.
	/// </summary>
	//=========================================================================================
	public class ResultsHeader : Panel
	{
		#region Data Area
		//=========================================================================================
		private const int btnTop = 2;

		private const int flashBtnLeft = 407;
		private const int experimentNotesBtn = 425;
		private const int nextBtnLeft = 528;
		private const int prevBtnLeft = 480;
		private const int listBtnLeft = 580;

        private const int folderLocationLeft = 368;
        private const int analysisLocationLeft = 310;
        private const int excelReportLocationLeft = 368;
        private const int nameLeft = 1;
		private const int dateLeft = 1;
        private const int errIconLeft = 238; //238
        private const int errIconTop = 25; //25
        private const int errorLeft = 262; //262
        private const int errorTop = 25; //25
        private const int dateTop = 28;
        private const int langPackNotInstalledErrorCode = -2147319784;

		private Bitmap errorIcon;
        /// <summary>
        /// Its RunIndex picks the multiplex entry that analysis works on; it is shown or hidden as
        /// the mode changes.
        /// </summary>
        ResultPanel resultPanel;
        public PlainButton cmdFlashCopy;
        private PlainButton cmdPrevResults;
        private PlainButton cmdNextResults;
        private SettingControl cmdListResults;
        public ExperimentNotesSettingControl cmdExperimentNotes;
        public PlainButton cmdAnalysis;

        /// <summary>
        /// While this is null OnPaint draws no text, only the background.
        /// </summary>
        Protocol protocol;
        public Protocol Protocol
        {
            get { return protocol; }
            set { protocol = value; }
        }

        private Font			labelFont = new Font("Tahoma", 11, FontStyle.Regular);
		private Brush			labelBrush = new SolidBrush(Color.White);

        private Font			dateFont = new Font("Tahoma", 9, FontStyle.Regular);
		private Brush			dateBrush = new SolidBrush(Color.Black);
		//------------------

		private Color			stdBackColor = Color.FromArgb(149, 149, 149);
		/// <summary>
		/// OnPaint switches to this color when the shown run's result code is nonzero and back to
		/// stdBackColor when it is zero.
		/// </summary>
		private Color			errBackColor = Color.FromArgb(233, 125, 125);
		private object missing = Type.Missing;
		#endregion

		#region Methods
		//-----------------------------------------------------------------------------------------
		public ResultsHeader(Control parent, int left, int top, ResultPanel resultPanel)
		{	
			UIManager uim = UIManager.Instance();	
			//Set panel's parameters
			Parent = parent;
			Location = new Point(left, top);
			Size = new Size(640, 47);
			BackColor = stdBackColor;

			Point point = new Point(experimentNotesBtn, btnTop);
			// Notes control shares the results file pad and stays latched after a press because
			// Momentary is false.
			cmdExperimentNotes = new ExperimentNotesSettingControl(uim.ResultsFilePad, point, "", "", "NotepadNormal.png", "NotepadDown.png", true);
			cmdExperimentNotes.Activation = TouchButton.ActivationState.OnPress;
			cmdExperimentNotes.Momentary = false;
			Controls.Add(cmdExperimentNotes);
			cmdExperimentNotes.BringToFront();

			point = new Point(analysisLocationLeft, btnTop);
			// Starts with the Raw art; ProcessAnalysisAction swaps the art to match each mode it
			// enters.
			cmdAnalysis = new PlainButton(point, "RawBtnNormal.png", "RawBtnDown.png", "", new System.EventHandler(cmdAnalysis_Action));
			Controls.Add(cmdAnalysis);
		
			//Create the buttons
			point = new Point(prevBtnLeft, btnTop);
			// Previous and Next carry inactive art, shown when ActivateButtons sets InActive.
			cmdPrevResults = CreatePlainButton("PrevResultNormal.png",
								"PrevResultDown.png", "PrevResultInactive.png", point,
								new EventHandler(cmdPrevResults_Action));
		
			point = new Point(nextBtnLeft, btnTop);
			cmdNextResults = CreatePlainButton("NextResultNormal.png",
								"NextResultDown.png", "NextResultInactive.png", point,
								new EventHandler(cmdNextResults_Action));

			point = new Point(folderLocationLeft, btnTop);
			// The handler lives on the parent, so Parent, assigned at the top of the constructor,
			// must already be a ResultsTabPanel or this cast throws.
			cmdFlashCopy = CreatePlainButton("FlashBtnNormal.png",
											 "FlashBtnDown.png", "",
											 point,
											 new EventHandler(((ResultsTabPanel)Parent).cmdFlashCopy_Action));

			point = new Point(listBtnLeft, btnTop);
			cmdListResults = CreateButton(uim.ResultsFilePad
										  , "FileBtnNormal.png"
										  , "FileBtnDown.png"
										  , point);
			// EditedAction goes to cmdListResults_Action, which reads the chosen entry from
			// ResultsFilePad.
			cmdListResults.EditedAction += new SettingControl.EditedEventHandler(cmdListResults_Action);
			// CreateButton sets Momentary to true; this button overrides it to false.
			cmdListResults.Momentary = false;
			cmdListResults.UseBackColor = true;
			cmdListResults.DownTextColor = Color.Black;
			cmdListResults.CenterLabelVert = true;
			cmdListResults.CenterLabelHoriz = true;
			//-------------------

			errorIcon = new Bitmap(Resource.ResourceImage("SmallStop.png"));
			this.resultPanel = resultPanel;
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ResultsHeader_MouseDown);
			return;		
		}
		//------------------

		//-----------------------------------------------------------------------------------------
		private PlainButton CreatePlainButton(string normalArt
									, string downArt
									, string inactiveArt
									, Point location
									, EventHandler action)
		{
			// Each button is added to this panel, fires on press and is raised above earlier
			// controls.
			PlainButton button = new PlainButton(location,
												normalArt, downArt, inactiveArt, "",
												action);
			button.Activation = TouchButton.ActivationState.OnPress;
			Controls.Add(button);
			button.BringToFront();
			return button;
		}
		//------------------

		//-----------------------------------------------------------------------------------------
		private SettingControl CreateButton(EditPad pad
											, string normalArt
											, string downArt
										    , Point location)
		{
			
			// Empty label strings leave the button showing only its art.
			SettingControl button = new SettingControl(pad, location, "", "", normalArt, downArt);
			button.Activation = TouchButton.ActivationState.OnPress;
			//Places a '>' after text, a line if the state is not known
			button.Momentary = true;
			Controls.Add(button);
			button.BringToFront();
			return button;
		}
		//------------------
		
		//-----------------------------------------------------------------------------------------
		public void ActivateButtons(int index, int fileCount)
        {
			// Both buttons start enabled and are then disabled case by case; index -1 means an
			// empty folder, where Previous is always off.
			cmdPrevResults.InActive = false;
			cmdNextResults.InActive = false;

			if (index == -1)	//empty folder
			{
				cmdPrevResults.InActive = true;
				//Can still go forward if 1 file in folder
				if (fileCount < 1)
					cmdNextResults.InActive = true;
			}
			else
			{
				// At index 0, Previous stays on only while the parent reports a RunningProtocol.
				if (index == 0 && ((ResultsTabPanel)Parent).RunningProtocol == null)
					cmdPrevResults.InActive = true;
				// Next is turned off at the last file: with fileCount 3, index 2 gives 3 - 2 = 1,
				// which is below 2, while index 1 gives 2 and leaves Next on.
				if (fileCount-index < 2)
					cmdNextResults.InActive = true;
			}
			return;
		}
		//------------------

		//-----------------------------------------------------------------------------------------
		protected override void OnPaint(PaintEventArgs e)
		{
			// The run index must be valid in MultiplexProtocolList whenever that list is
			// non-empty, since all three blocks below index it.
			int runIndex = ((ResultsTabPanel)Parent).getRunIndex();
            int protocolResult = 0;
            
            if(protocol != null) 
            {
				// An empty multiplex list means a single run whose own Result is used; otherwise
				// the entry at runIndex supplies the code.
				if(protocol.GetCurrProtocolSerobj().MultiplexProtocolList.Count == 0)
				{
					protocolResult = protocol.GetCurrProtocolSerobj().Result;
				}
				else
				{
					protocolResult = ((MultiplexProtocol)protocol.GetCurrProtocolSerobj().MultiplexProtocolList[runIndex]).result;
				}
			}

			//----------------------------------------------
			//Write the protocol type, label and time
			//----------------------------------------------
			if(protocol != null)
			{
				string protocolTypeLable;
				if(protocol.GetCurrProtocolSerobj().MultiplexProtocolList.Count == 0)
				{
					// Label format is Prefix:Label(Type), for example "P:Assay(Absorbance)".
					protocolTypeLable = protocol.GetCurrProtocolSerobj().Prefix + ":" + protocol.GetCurrProtocolSerobj().Label + "("+ protocol.GetCurrProtocolSerobj().Type.ToString() + ")";
				}
				else
				{
					protocolTypeLable = protocol.GetCurrProtocolSerobj().Prefix + ":" + ((MultiplexProtocol)protocol.GetCurrProtocolSerobj().MultiplexProtocolList[runIndex]).label + "("+ ((MultiplexProtocol)protocol.GetCurrProtocolSerobj().MultiplexProtocolList[runIndex]).operationType.ToString() + ")";
				}
				e.Graphics.DrawString(protocolTypeLable, labelFont, labelBrush, nameLeft, 1);
			}
			//--------------------
			
			//----------------------------------------------
			//Write the time
			//----------------------------------------------
            if (protocol != null)
            { 
			    string protocolLable;
			    // Any exception while reading dates, drawing or choosing the background in this
			    // block is caught, and "No data read" is drawn instead.
			    try
			    {
					DateTime dateTimeValue;
				    if(protocol.GetCurrProtocolSerobj().MultiplexProtocolList.Count == 0)
					{
						dateTimeValue = protocol.GetCurrProtocolSerobj().DateRead;
						protocolLable = dateTimeValue.ToLongDateString() + " " + protocol.GetCurrProtocolSerobj().DateRead.ToLongTimeString();
					}
					else
					{
						protocolLable = ((MultiplexProtocol)protocol.GetCurrProtocolSerobj().MultiplexProtocolList[runIndex]).dateRead.ToLongDateString() + " " + ((MultiplexProtocol)protocol.GetCurrProtocolSerobj().MultiplexProtocolList[runIndex]).dateRead.ToLongTimeString();
					}
				   			   
                    e.Graphics.DrawString(protocolLable, dateFont, dateBrush, dateLeft, dateTop);
                    
                    // Error text and icon are drawn only for a nonzero code, to the right of the
                    // date line.
                    if (protocolResult != 0)
                    { 
					    //----------------------------------------------
					    //Write the error message
					    //----------------------------------------------
					    e.Graphics.DrawString(ErrorMessage(protocolResult), dateFont, dateBrush, errorLeft, dateTop);
                        //----------------------------------------------

                        //----------------------------------------------
                        //Draw the error icon
                        //----------------------------------------------
                        e.Graphics.DrawImage(errorIcon, errIconLeft, errIconTop);
                        //----------------------------------------------
                    }
                    // The background follows the code, so the whole strip shows whether the
                    // displayed run failed.
                    if(protocolResult==0)
                    {
                        BackColor = stdBackColor;
                    }
                    else
                    {
                        BackColor = errBackColor;
                    }
			    }
			    catch
			    {
    				
				    string err = "No data read";
				    e.Graphics.DrawString(err, dateFont, dateBrush, dateLeft, dateTop);
			    }
            }
		}
		//------------------

		//-----------------------------------------------------------------------------------------
		private string ErrorMessage(int result)
		{
			// Codes -1 to -3 have local texts; every other code, positive ones included, takes its
			// text from InstrumentErrorException.
			if (result == -1)
				return "Unknown error";
			if (result == -2)
				return "Run stopped by user";
			if (result == -3)
				return "Different temp. than specified";
			
			return new InstrumentErrorException(result).Message;
		}
		//------------------

		//-----------------------------------------------------------------------------------------
		private void cmdPrevResults_Action(object sender, EventArgs e)
		{
			((ResultsTabPanel)Parent).DisplayPreviousFile();
			// The parent changes the file first, then the header is redrawn with the new protocol.
			Refresh();
		}
		//-----------------------------------------------------------------------------------------
		private void cmdNextResults_Action(object sender, EventArgs e)
		{
			((ResultsTabPanel)Parent).DisplayNextFile();	
			Refresh();
		}
		//-----------------------------------------------------------------------------------------
		private void cmdAnalysis_Action(object sender, EventArgs e)
		{
			// Analysis is ignored while the instrument is running.
			if(Instrument.Instrument.CurrentStatus.RunState == RunState.Running)
			{
				return;
			}

			// For a nonzero result, analysis is refused when the run has more than one run count
			// with two values per well, or when the last well has no Result; the WellList must not
			// be empty here.
			if(protocol.GetMultiplexProtocol(resultPanel.RunIndex).Result != 0) 
			{
				ProtocolSerializable mp = protocol.GetMultiplexProtocol(resultPanel.RunIndex);
				if( (mp.RunCount > 1 && protocol.ValuesPerWell == 2) || mp.WellList[mp.WellList.Count-1].Result == null) 
				{
					Instrument.Instrument.MsgBox.MessageDialog("Curve Fitting", "Run was interrupted. Analysis cannot be performed.", MessageBoxIcon.Hand);
					return;
				}
			}

			// The mouse cursor is shown as a wait cursor for the processing and hidden and reset
			// after it.
			MouseCursor.Visible = true;
			Cursor.Current = Cursors.WaitCursor;
			// Only these three operation types reach ProcessAnalysisAction; any other type only
			// toggles the cursor.
			switch (protocol.GetMultiplexProtocol(resultPanel.RunIndex).Type)

			{
				case(OperationType.Absorbance):
				case(OperationType.Fluorescence):
				case(OperationType.Luminescence):
					ProcessAnalysisAction();
					break;
			}
			MouseCursor.Visible = false;
			Cursor.Current = Cursors.Default;
		}
		//------------------

		//-----------------------------------------------------------------------------------------
		private void ProcessAnalysisAction()
		{
			int i;
			// The current mode picks one step: Raw goes to Analysis, Analysis goes to Graph (or
			// back to Raw for Measurement and OD 260/280), and Graph goes to Raw. Early returns
			// skip the shared update and save steps at the end.
			if (Instrument.Instrument.CurrentStatus.ResultMode == ResultMode.Raw)
			{
				//If raw, and mode = 'measurement', then present full data can't cycle
				if (protocol.GetMultiplexProtocol(resultPanel.RunIndex).CurveFit == "Measurement" &&
					protocol.GetMultiplexProtocol(resultPanel.RunIndex).Kinetics)
				{
					// Kinetic Measurement data stays in Raw, with nothing redrawn or saved.
					return;
				}
				else if (protocol.GetMultiplexProtocol(resultPanel.RunIndex).CurveFit == "Measurement")
				{
					// i becomes 1 at the first well whose SelectState is reference and the loop
					// stops; with none, i stays 0 and the mode stays Raw.
					i = 0;
					foreach (WellDetails well in protocol.GetMultiplexProtocol(resultPanel.RunIndex).WellList)
					{
						if (well.SelectState == SelectState.reference)
						{
							i++;
							break;
						}
					}
					if (i == 0)
					{
						return;	//no sample wells
					}
				}

				//Don't analyze if both readings are shown without a ratio
				if ((resultPanel.getValuesPerWell() == 2) &&
					((ResultsTabPanel)Parent).RatioType == "Both Readings" &&
					protocol.GetMultiplexProtocol(resultPanel.RunIndex).CurveFit != "OD 260/280")
				{
					// Two readings per well shown without a ratio block analysis unless the fit is
					// OD 260/280.
					Instrument.Instrument.MsgBox.MessageDialog("Curve Fitting", "Select ratio", MessageBoxIcon.Hand);
					return;
				}

				resultPanel.Show();
				((ResultsTabPanel)Parent).cfGraphPanel.Hide();

				// Entering Analysis shows the concentration view in the result panel and swaps the
				// button to the calculation art.
				Instrument.Instrument.CurrentStatus.ResultMode = ResultMode.Analysis;
				cmdAnalysis.Art = new TouchButtonArt("CalcNormal.png","CalcDown.png");
				((ResultsTabPanel)Parent).DisplayConcentration(Instrument.Instrument.Status.ResultMode);
			}
            
			else if (Instrument.Instrument.CurrentStatus.ResultMode == ResultMode.Analysis)
			{
				// These two fits have no graph step, so Analysis returns straight to Raw.
				if (protocol.GetMultiplexProtocol(resultPanel.RunIndex).CurveFit == "Measurement" ||
					protocol.GetMultiplexProtocol(resultPanel.RunIndex).CurveFit == "OD 260/280")
				{
					Instrument.Instrument.CurrentStatus.ResultMode = ResultMode.Raw;
					cmdAnalysis.Art = new TouchButtonArt("RawBtnNormal.png","RawBtnDown.png");
				}
				else
				{
					// The error flag keeps the mode at Analysis when the Dose-Response data is
					// rejected.
					bool error = false;
					//Check to see if any of the wells have been processed.
					//Specifically, if it's dose response and everything is empty, then
					// the curve fit fails, but the problem is not with the algo.
					if (protocol.GetMultiplexProtocol(resultPanel.RunIndex).CurveFit == "Dose-Response")
					{
						try
						{
							((ResultsTabPanel)Parent).cfGraphPanel.CalculateXYArrays(Instrument.Instrument.EC50XValues, Instrument.Instrument.EC50YValues, Instrument.Instrument.CFAnalysis,
								Instrument.Instrument.GetXSymbolPoints(protocol, resultPanel.RunIndex), Instrument.Instrument.GetYSymbolPoints(protocol, resultPanel.RunIndex), protocol.GetMultiplexProtocol(resultPanel.RunIndex).Units);
						}
						catch (Exception ex)
						{
							// Only this exact message is shown to the user and handled; any other
							// exception is rethrown to the caller.
							if (ex.Message == "Input data is not correct for curve fitting.")
							{
								Instrument.Instrument.MsgBox.MessageDialog("Curve Fitting", ex.Message, MessageBoxIcon.Hand);
								error = true;
							}
							else { throw; }
						}
					}
					else
					{
						((ResultsTabPanel)Parent).cfGraphPanel.CalculateXYArrays(Instrument.Instrument.CFAnalysis,
							Instrument.Instrument.GetXSymbolPoints(protocol, resultPanel.RunIndex),
							Instrument.Instrument.GetYSymbolPoints(protocol, resultPanel.RunIndex), protocol.GetMultiplexProtocol(resultPanel.RunIndex).Units);
					}
					// On success the mode becomes Graph and the result panel is hidden, leaving
					// the curve graph visible.
					if (!error)
					{
						Instrument.Instrument.CurrentStatus.ResultMode = ResultMode.Graph;
						cmdAnalysis.Art = new TouchButtonArt("GraphNormal.png", "GraphDown.png");
						//Don't display result before curve or is concentration is displayed during  curve
						resultPanel.Hide();
					}
				}
			}
			else if (Instrument.Instrument.CurrentStatus.ResultMode == ResultMode.Graph)
			{
				// Leaving Graph shows the result panel again, hides the graph and resets the
				// button to Raw art.
				resultPanel.Show();
				((ResultsTabPanel)Parent).cfGraphPanel.Hide();
				Instrument.Instrument.CurrentStatus.ResultMode = ResultMode.Raw;
				cmdAnalysis.Art = new TouchButtonArt("RawBtnNormal.png","RawBtnDown.png");
			}
			((ResultsTabPanel)Parent).UpdateFullBtn();
			((ResultsTabPanel)Parent).UpdateResultMode(Instrument.Instrument.CurrentStatus.ResultMode, protocol);
			// After any completed step both the result panel and its parent are redrawn.
			resultPanel.Refresh();
			resultPanel.Parent.Invalidate();
			//for the result mode changes. A live run being shown has no opened file and is not written here.
			if(((ResultsTabPanel)Parent).ResultsFileIndex >= 0)
				XMLUtility.SerializeData(((ResultsTabPanel)Parent).CurrentOpenedResultFile, protocol.ProtocolList);
			// Redraws the header so its art and colors match the new mode.
			Refresh();
			return;
		}
		//------------------
		
		//-----------------------------------------------------------------------------------------
		private void cmdListResults_Action(object sender, SettingControl.LimitsEventArgs le)
		{
			UIManager m = UIManager.Instance();
			// The chosen name is displayed through the parent and also stored as the status's
			// AddProtocolFileName.
			string item = m.ResultsFilePad.SelectedProtocol;
			((ResultsTabPanel)Parent).DisplayResult(item);
			Instrument.Instrument.CurrentStatus.AddProtocolFileName = item;
		}
		//------------------
		#endregion

		private static bool readyToLoadReport = true;

		private void ResultsHeader_MouseDown(object sender, MouseEventArgs e)
		{
			// A miss sound plays when Sleep.EndSleepMode returns false.
			if (!Sleep.EndSleepMode())
			{
				Sounds sounds=new Sounds();
				sounds.Miss();
			}
		}
	}
}
