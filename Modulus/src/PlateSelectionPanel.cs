/*
 * Lets the user set the plate layout, multi-read scanning and plate format of the current protocol
 * step from three buttons in a small panel. The plate button copies the pad's well map, and for
 * read and dispense steps its well parameters and counters, into the step; the scanning toggle
 * turns on multiple reads per well only after confirming that clashing options will be switched
 * off; the format button changes the well count, shows an adapter prompt and locks scanning for 96
 * and 384 wells. Parent.Parent is cast to ReadTabPanel for refreshes, so the panel must sit two
 * levels inside one.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using Beltetro.Instrument;
using UIControls;

namespace Modulus
{
	internal class PlateSelectionPanel : Control
	{
		private SettingControl cmdPlate;
		private PlainButton cmdScanning;
		private UIControls.PlatePad platePad;

		private SettingControl pFormatSetting;

		/// <summary>
		/// Shared pad taken from the UIManager singleton when the panel is created;
		/// CreatePlateFormatSelectionButton adds it to the grandparent's controls rather than to
		/// this panel.
		/// </summary>
		private PlateFormatSelectionPad pFormatSelectionPad = UIManager.Instance().FormatSelectionPad;


		private const int panelWidth = 150;
		private const int panelHeight = 120;
		
		private const int plateBtnLeft = 10;
		private const int plateBtnTop = 2;

		private const int scanBtnLeft = 5;
		private const int scanBtnTop = 62;
		
		private const int plateFormatBtnLeft = 55;
		private const int plateFormatBtnTop = 62;
		
		/// <summary>
		/// The panel joins parent first because CreatePlateFormatSelectionButton reaches
		/// Parent.Parent, and platePad is stored before CreateControls because the plate and format
		/// buttons read it.
		/// </summary>
		public PlateSelectionPanel(Control parent, int left, int top, UIControls.PlatePad pad )
		{
			parent.Controls.Add(this);
			Top = top;
			Left = left;
			Size = new Size(panelWidth, panelHeight);
			platePad = pad;
			CreateControls();
			MouseDown += new MouseEventHandler( PlateSelectionPanel_MouseDown );
		}


		private void CreateControls()
		{
			CreatePlateButton();
			CreateScanningButton();
			CreatePlateFormatSelectionButton();
		}


		private void CreatePlateButton()
		{
			UIManager uiMgr = UIManager.Instance ();
			Point btnLoc = new Point (plateBtnLeft, plateBtnTop);
			cmdPlate = new SettingControl (platePad, btnLoc, "", "",
				"PlateBtnNormal.png", "PlateBtnDown.png");
			// EditedAction runs cmdPlate_Action, which copies the pad's selection into the current
			// step.
			cmdPlate.EditedAction += new SettingControl.EditedEventHandler (cmdPlate_Action);
			Controls.Add (cmdPlate);
			cmdPlate.BringToFront ();
		}


		private void cmdPlate_Action(object sender, SettingControl.LimitsEventArgs le)
		{
			UIManager uiMgr = UIManager.Instance ();
			Protocol protocol = Instrument.CurrentProtocol;

			// The well map is copied for every step type.
			protocol.GetCurrProtocolSerobj().WellMap = platePad.WellMap;
			// Well parameters and counters are copied only for the read and dispense steps; other types
			// keep just the well map.
			if (protocol.GetCurrProtocolSerobj().Type == OperationType.Absorbance ||
				protocol.GetCurrProtocolSerobj().Type == OperationType.Dispense ||
				protocol.GetCurrProtocolSerobj().Type == OperationType.Fluorescence ||
				protocol.GetCurrProtocolSerobj().Type == OperationType.Luminescence)
			{
				// Cleared first so AddWellParams builds the list from this plate's wells only.
				protocol.GetCurrProtocolSerobj().WellList.Clear();
				protocol.AddWellParams(platePad.SelectionPlate.PlateWells.AllWells, platePad.SelectionPlate.PlateWells.Cols,platePad.SelectionPlate.PlateWells.Rows);
				protocol.GetCurrProtocolSerobj().CurveFit = platePad.SelectionPlate.CurveFit;
				protocol.GetCurrProtocolSerobj().Units = platePad.SelectionPlate.Units;
				protocol.GetCurrProtocolSerobj().StandardCounter = platePad.SelectionPlate.StandardCounter;
				protocol.GetCurrProtocolSerobj().UnknownCounter = platePad.SelectionPlate.UnknownCounter;
				protocol.GetCurrProtocolSerobj().SampleCounter = platePad.SelectionPlate.SampleCounter;
				protocol.GetCurrProtocolSerobj().LastSampleColorIndex = platePad.SelectionPlate.LastSampleColorIndex;

				// Only a curve-fit pad with ApplySelectionToAllSteps set also calls
				// ReadTabPanel.ScriptButton.SetProtocolsWellMap with this protocol.
				if( platePad is PlatePadCurveFit )
				{
					if( ( (PlatePadCurveFit) platePad ).ApplySelectionToAllSteps )
					{
						ReadTabPanel.ScriptButton.SetProtocolsWellMap(protocol );

					}
				}
			}
			
			cmdPlate.Art.Icon = platePad.PlateIcon();
			( (ReadTabPanel) Parent.Parent ).UpdateTotals();
			// For fluorescence steps the direct parent is cast to ReadLumBody, so the panel must
			// sit in one whenever such a step is edited.
			if (protocol.GetCurrProtocolSerobj().Type == OperationType.Fluorescence)
			{
				((ReadLumBody)Parent).UpdateTotals();
			}
		}


		private void CreateScanningButton()
		{
			cmdScanning = new PlainButton(new Point(scanBtnLeft, scanBtnTop),
				"ScanBtnNormal.png", "ScanBtnDown.png", "",
				new EventHandler(cmdScanning_Action));
			Controls.Add(cmdScanning);
			cmdScanning.Momentary = false;
			cmdScanning.Notify = true;
			cmdScanning.BringToFront();
		}
		
		private void cmdScanning_Action(object sender, EventArgs e)
		{
			Protocol protocol = Instrument.CurrentProtocol;
			// The prompts run only while cmdScanning.State is true; otherwise MultiReadsPerWell is
			// simply set from the sender's state further down.
			if (cmdScanning.State)
			{
				Dialog dialog = new Dialog("Dialog.png");			
				DialogFrm frm = new DialogFrm(dialog);
				frm.MessageIcon = MessageBoxIcon.Warning;
				
				// Each clash is checked in turn with the same dialog form: dual wavelength on
				// absorbance, an enabled injector or kinetics on fluorescence and luminescence,
				// and a run count above 1 on any type. OK turns the clashing option off; Cancel
				// sets the toggle back to false, and options accepted in earlier prompts stay
				// changed.
				if (protocol.GetCurrProtocolSerobj().Type == OperationType.Absorbance &&
					protocol.ValuesPerWell == 2)
				{
					frm.Show("MultiScanning", "Dual wavelength will be disabled",
						-1, DialogButtons.OKCancel, null);
					if (frm.DialogResult == DialogResult.OK)
						protocol.GetCurrProtocolSerobj().SetWavelengthCount(InjectorID.Left, 1);
					else cmdScanning.State = false;
				}

				if (protocol.GetCurrProtocolSerobj().Type == OperationType.Fluorescence ||
					protocol.GetCurrProtocolSerobj().Type == OperationType.Luminescence)
				{
					if (protocol.GetCurrProtocolSerobj().GetInject(InjectorID.Left) ||
						protocol.GetCurrProtocolSerobj().GetInject(InjectorID.Right))
					{
						frm.Show("MultiScanning", "Injectors will be disabled",
							-1, DialogButtons.OKCancel, null);
						if (frm.DialogResult == DialogResult.OK)
						{
							protocol.GetCurrProtocolSerobj().SetInject(InjectorID.Left, false);
							protocol.GetCurrProtocolSerobj().SetInject(InjectorID.Right, false);
						}
						else cmdScanning.State = false;
					}
				}

				if (protocol.GetCurrProtocolSerobj().Type == OperationType.Fluorescence ||
					protocol.GetCurrProtocolSerobj().Type == OperationType.Luminescence)
				{
					if (protocol.GetCurrProtocolSerobj().Kinetics)
					{
						frm.Show("MultiScanning", "Kinetics will be disabled",
							-1, DialogButtons.OKCancel, null);
						if (frm.DialogResult == DialogResult.OK)
						{
							protocol.GetCurrProtocolSerobj().Kinetics = false;
							protocol.GetCurrProtocolSerobj().Kinetics = false;
						}
						else cmdScanning.State = false;
					}
				}

                if (protocol.GetCurrProtocolSerobj().RunCount > 1)
                {
                    frm.Show("MultiScanning", "Multiple reading selection will be disabled",
                             -1, DialogButtons.OKCancel, null);
                    if (frm.DialogResult == DialogResult.OK)
                    {
                        protocol.GetCurrProtocolSerobj().RunCount = 1;
                    }
                    else cmdScanning.State = false;
                }
			}
			// The value comes from the sender's State; when the sender is cmdScanning, any Cancel
			// above has already set it to false, so the step stores false.
			protocol.GetCurrProtocolSerobj().MultiReadsPerWell = ((TouchButton) sender).State;
			((ReadTabPanel) Parent.Parent).DisplayProtocol(protocol); 
		}

		public void UpdatePlateBtn (Protocol protocol, bool resetWellMap )
		{
			UIManager uiMgr = UIManager.Instance ();
			// Well count is columns times rows, e.g. 12 columns by 8 rows gives 96.
			platePad.WellCount = protocol.GetCurrProtocolSerobj().PlateColumns * protocol.GetCurrProtocolSerobj().PlateRows;
			platePad.ResetWellMap = protocol.GetCurrProtocolSerobj().WellMap;
			
			// Matches the exact runtime type name, so this branch, unlike the is-test in
			// cmdPlate_Action, skips any type derived from PlatePadCurveFit.
			if( this.platePad.GetType().Name.Equals("PlatePadCurveFit") == true )
			{
				// A non-default map brings the step's saved well parameters, curve fit, units,
				// counters and color index back into the pad; a default map resets the counters to
				// 1, the color index to 0 and the curve fit to Measurement.
				if( platePad.IsDefaultWellMap(platePad.WellCount, platePad.WellMap) == false )
				{
					protocol.RetrieveWellParams( platePad.SelectionPlate.PlateWells.AllWells);
					platePad.SelectionPlate.CurveFit = protocol.GetCurrProtocolSerobj().CurveFit;
					platePad.SelectionPlate.Units =  protocol.GetCurrProtocolSerobj().Units;
					platePad.SelectionPlate.StandardCounter = protocol.GetCurrProtocolSerobj().StandardCounter;
					platePad.SelectionPlate.UnknownCounter = protocol.GetCurrProtocolSerobj().UnknownCounter;
					platePad.SelectionPlate.SampleCounter = protocol.GetCurrProtocolSerobj().SampleCounter;
					platePad.SelectionPlate.LastSampleColorIndex = protocol.GetCurrProtocolSerobj().LastSampleColorIndex;
				}
				else
				{
					platePad.SelectionPlate.SampleCounter = 1;
					platePad.SelectionPlate.StandardCounter = 1;
					platePad.SelectionPlate.UnknownCounter = 1;
					platePad.SelectionPlate.LastSampleColorIndex = 0;
					platePad.SelectionPlate.PlateWells.ResetColorShades();
					platePad.SelectionPlate.CurveFit =  "Measurement";
				}
			}


			// The icon is refreshed and redrawn in both branches.
			cmdPlate.Art.Icon = platePad.PlateIcon();
			cmdPlate.Invalidate();
		}


		private void CreatePlateFormatSelectionButton()
		{
			Point selLoc;
			// Needs the panel already in its parent, which the constructor ensures before
			// CreateControls.
			Parent.Parent.Controls.Add(pFormatSelectionPad);
			selLoc = new Point(plateFormatBtnLeft, plateFormatBtnTop);			
			pFormatSetting = new SettingControl(pFormatSelectionPad, selLoc, "", "",
				"pFormatSelectionNormal.png", "pFormatSelectionDown.png");
			pFormatSetting.EditedAction += new SettingControl.EditedEventHandler(
				cmdFormatSetting_Action);
			Controls.Add(pFormatSetting);
			
			UIManager uiMgr = UIManager.Instance ();
			pFormatSetting.Text = this.platePad.WellCount.ToString();
			pFormatSetting.BringToFront();
		}


		private void cmdFormatSetting_Action(object sender, SettingControl.LimitsEventArgs le)
		{
			UIManager uiMgr = UIManager.Instance();
			UIControls.Dialog dialog = uiMgr.Dialog;
			dialog.YesLabel = "Continue";
			dialog.NoLabel = "OpenDoor";

			string msg = "";
			// The format pad's index maps to a well count, so index 4 means 96; when that matches
			// the current WellCount the switch and prompt are skipped and only the injector and
			// scanning rules below run.
			int[] pFormatRows = {6, 12, 24, 48, 96, 384, 1536};
			// An ActiveIndex outside 0 to 6 throws IndexOutOfRangeException at this lookup, and
			// index 6, 1536 wells, throws InvalidOperationException in the switch when the count
			// differs.
			if (pFormatRows[pFormatSelectionPad.ActiveIndex] != this.platePad.WellCount)
			{
				switch (pFormatSelectionPad.ActiveIndex)
				{
					case 0:
						pFormatSetting.Text = "6";
						// Each case passes UpdateProtocolsInfo two numbers whose product is the
						// new well count, from 2 × 3 = 6 up to 16 × 24 = 384; UpdatePlateBtn then
						// recomputes WellCount from the step's columns and rows.
						uiMgr.UpdateProtocolsInfo (2, 3, "00", "00");
						UpdatePlateBtn (Instrument.CurrentProtocol, true);
						dialog.MessageFont = new Font ("Tahoma", 14, FontStyle.Regular);
						dialog.MessageLabel.BackColor = Color.CornflowerBlue;
						dialog.MessageLabel.ForeColor = Color.White;
						msg="Please verify that arrow on Blue 6-48 plate well adapter label is facing up and pointed towards the interior of the instrument.";
						break;
					case 1:
						pFormatSetting.Text = "12";
						uiMgr.UpdateProtocolsInfo (3, 4, "000", "000");
						UpdatePlateBtn (Instrument.CurrentProtocol, true);
						dialog.MessageFont = new Font ("Tahoma", 14, FontStyle.Regular);
						dialog.MessageLabel.BackColor = Color.CornflowerBlue;
						dialog.MessageLabel.ForeColor = Color.White;
						msg="Please verify that arrow on Blue 6-48 plate well adapter label is facing up and pointed towards the interior of the instrument.";
						break;	
					case 2:
						pFormatSetting.Text = "24";
						uiMgr.UpdateProtocolsInfo (4, 6, "00000000", "00000000");
						UpdatePlateBtn (Instrument.CurrentProtocol, true);
						dialog.MessageFont = new Font ("Tahoma", 14, FontStyle.Regular);
						dialog.MessageLabel.BackColor = Color.CornflowerBlue;
						dialog.MessageLabel.ForeColor = Color.White;
						msg="Please verify that arrow on Blue 6-48 plate well adapter label is facing up and pointed towards the interior of the instrument.";
						break;	
					case 3:
						pFormatSetting.Text = "48";
						uiMgr.UpdateProtocolsInfo (6, 8, "000000000000", "000000000000");
						UpdatePlateBtn (Instrument.CurrentProtocol, true);
						dialog.MessageFont = new Font ("Tahoma", 14, FontStyle.Regular);
						dialog.MessageLabel.BackColor = Color.CornflowerBlue;
						dialog.MessageLabel.ForeColor = Color.White;
						msg="Please verify that arrow on Blue 6-48 plate well adapter label is facing up and pointed towards the interior of the instrument.";
						break;	
					case 4:
						pFormatSetting.Text = "96";
						uiMgr.UpdateProtocolsInfo (8, 12, "000000000000000000000000", "000000000000000000000000");
						UpdatePlateBtn (Instrument.CurrentProtocol, true);
						dialog.MessageFont = new Font ("Tahoma", 14, FontStyle.Regular);
						dialog.MessageLabel.BackColor = Color.Green;
						dialog.MessageLabel.ForeColor = Color.Black;
						msg="Please verify that arrow on Green 96 plate well adapter label is facing up and pointed towards the interior of the instrument.";
						break;
					case 5:
						pFormatSetting.Text = "384";
						uiMgr.UpdateProtocolsInfo (16, 24, "000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000",
						"000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000");
						UpdatePlateBtn (Instrument.CurrentProtocol, true);
						// The 384 message is the longest of these and gets a 10-point font instead
						// of 14.
						dialog.MessageFont = new Font ("Tahoma", 10, FontStyle.Regular);
						dialog.MessageLabel.BackColor = Color.Yellow;
						dialog.MessageLabel.ForeColor = Color.Black;
						msg="Please verify that arrow on Gold 384 STD plate well adapter label is facing up and pointed towards " +
							"the interior of the instrument. If using 384-well short plate, please verify that arrow on " +
							"Red 384 Short plate well adapter label is facing up and pointed towards the interior of the instrument.";
						break;
					case 6:
						throw new InvalidOperationException("Invalid Plate Format!");
					default: throw new InvalidOperationException("Invalid Plate Format!");
				}

				// Yes and No carry the Continue and OpenDoor labels set above; the reply is
				// handled in cmdPlateAdapterMessage_Action.
				dialog.Show("Plate Adapter", msg,
					DialogButtons.YesNo, new EventHandler(cmdPlateAdapterMessage_Action));
			}			
			// Reads WellCount after UpdatePlateBtn may have changed it. A 384-well plate turns
			// both injectors off on the current step; 96 or 384 clears MultiReadsPerWell on every
			// dispense and read step in the script and locks scanning, and any other count unlocks
			// it.
			bool activeBtn = this.platePad.WellCount == 384;
			if (activeBtn)
			{
				Instrument.CurrentProtocol.GetCurrProtocolSerobj().SetInject(InjectorID.Left, false);
				Instrument.CurrentProtocol.GetCurrProtocolSerobj().SetInject(InjectorID.Right, false);
			}

			if (activeBtn || this.platePad.WellCount == 96)
			{
				foreach (Protocol protocol in Instrument.ProtocolFiles.Script)
				{
					OperationType pType = protocol.GetCurrProtocolSerobj().Type;
					if (pType == OperationType.Dispense || pType == OperationType.Absorbance || 
						pType == OperationType.Fluorescence || pType == OperationType.Luminescence)
						protocol.GetCurrProtocolSerobj().MultiReadsPerWell = false;
				}
				cmdScanning.InActive = true;
			}
			else cmdScanning.InActive = false;
			
			( (ReadTabPanel) Parent.Parent ).DisplayProtocol( Instrument.CurrentProtocol );
		}


		private void cmdPlateAdapterMessage_Action(object sender, EventArgs e)
		{
			UIManager uiMgr = UIManager.Instance();
			UIControls.Dialog dialog = uiMgr.Dialog;
			switch(dialog.DialogResult)
			{
				case DialogResult.Yes:
					break;
				case DialogResult.No:
					// CloseDoor(false) is the same call cmdDoor_Action in the setup wizard makes
					// when the door is closed, matching the OpenDoor label.
					Instrument.CloseDoor (false);
					break;
			}
		}


		public void UpdatepFormatSelectionButton()
		{
			UIManager uiMgr = UIManager.Instance ();
			// Text is set from WellCount first because UpdatepFormatSelectionPad maps that text
			// back to a pad index.
			pFormatSetting.Text = platePad.WellCount.ToString ();
			UpdatepFormatSelectionPad();
			pFormatSetting.Invalidate();

		}


		private void UpdatepFormatSelectionPad()
		{
			// Text outside the six listed counts leaves ActiveIndex unchanged.
			switch( pFormatSetting.Text )
			{	
				case "6":
					pFormatSelectionPad.ActiveIndex = 0;
					break;
				case "12":
					pFormatSelectionPad.ActiveIndex = 1;
					break;
				case "24":
					pFormatSelectionPad.ActiveIndex = 2;
					break;
				case "48":
					pFormatSelectionPad.ActiveIndex = 3;
					break;
				case "96":
					pFormatSelectionPad.ActiveIndex = 4;
					break;
				case "384":
					pFormatSelectionPad.ActiveIndex = 5;
					break;
				default: break;
			}
		}


		/// <summary>
		/// Scanning stays locked for 12 or 24 plate columns and while a run is starting or running;
		/// dispense steps hide it.
		/// </summary>
		public void UpdateScanningSettings(Protocol protocol)
		{
			cmdScanning.State = protocol.GetCurrProtocolSerobj().MultiReadsPerWell;
			if (protocol.GetCurrProtocolSerobj().PlateColumns == 12 || protocol.GetCurrProtocolSerobj().PlateColumns == 24 ||
				Instrument.CurrentStatus.RunState == RunState.Running || Instrument.CurrentStatus.RunState == RunState.StartingRun)
				cmdScanning.InActive = true;
			else cmdScanning.InActive = false;
			// Visibility is set apart from the lock, so a locked toggle still shows on
			// non-dispense steps.
			if (protocol.GetCurrProtocolSerobj().Type == OperationType.Dispense) cmdScanning.Visible = false;
			else cmdScanning.Visible = true;
		}

		/// <summary>
		/// Write-only; the value goes to the plate and format buttons, but scanning is forced
		/// inactive for 12 or 24 plate columns whatever the value.
		/// </summary>
		public bool InActive
		{
			set
			{
				cmdPlate.InActive = value;
				if (Instrument.CurrentProtocol.GetCurrProtocolSerobj().PlateColumns == 12 ||
					Instrument.CurrentProtocol.GetCurrProtocolSerobj().PlateColumns == 24) cmdScanning.InActive = true;
				else cmdScanning.InActive = value;
				pFormatSetting.InActive = value;
			}
		}

		protected void PlateSelectionPanel_MouseDown(object sender, MouseEventArgs e)
		{
			// A press on the panel itself first tries to end sleep mode; when EndSleepMode returns
			// false the miss sound plays.
			if( !Sleep.EndSleepMode() )
			{
				Sounds sound = new Sounds();
				sound.Miss();
			}
		}
	}
}
