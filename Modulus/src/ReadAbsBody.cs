/*
 * Holds the absorbance read settings: two selectors choosing among four instrument filters and the
 * custom letters A and B, a toggle between one and two wavelengths, two numeric fields for the
 * custom wavelengths, and a plate selection panel. Edits write straight into the current
 * protocol's serialized object and then notify the parent ReadTabPanel. Update works the other
 * way, setting the toggle, selector indices, custom numbers, and the visibility and position of
 * the custom fields from a protocol. Letters are stored under InjectorID.Left, while
 * updateWavelengthAAndB keeps each custom number under InjectorID.Right of the same wavelength.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using UIControls;
using Beltetro.Instrument;

namespace Modulus
{
	/// <summary>
	/// ReadAbsBody is the main body class for Absorbance
	/// </summary>
	public class ReadAbsBody:Control
	{
		//Wavelength settings
		private const int wavelengthLeftX = 240;
		private const int wavelengthTopY = 100;
		private const int locOffset = 130;

		//Custom wavelength settings
		private const int leftCustomWaveX = 240;
		private const int rightCustomWaveX = 370;
		private const int customWaveTopY = 150;

		//panel dimensions
		private const int panelWidth = 520;
		private const int panelHeight = 220;
		
		private EnumSettingControl cmdLeftWavelength;
		private EnumSettingControl cmdRightWavelength;
		private PlainButton cmdWaves;
		/// <summary>
		/// Both selectors share these six choices. CreateFilters fills slots 0-3 with instrument
		/// filters, and they stay empty if the list is short. Slots 4 and 5 are fixed to the custom
		/// letters A and B, which FilterIndex maps to 4 and 5.
		/// </summary>
		private string[] absorbanceFilters = {"", "", "", "", "A", "B"};
		private string[] waveCountArray = {"1", "2"};
		private PlateSelectionPanel plateSelectionPanel; 

		//Plate selection settings
        private const int plateSelectionBodyLextX = 0;
        private const int plateSelectionBodyTopY = 5;

        NumberSettingControl wavelengthA;
        NumberSettingControl wavelengthB;

        //label settingss
        private const int labelTop = 5;

        //Injector settings
        private const int leftInjectorLeftX = 0;
        private const int injectorTopY = 10;

		/// <summary>
		/// The parent must be a ReadTabPanel, since the toggle and selector handlers cast Parent to
		/// that type.
		/// </summary>
		public ReadAbsBody(Control parent, int left, int top)
		{
			parent.Controls.Add(this);
			Top = top;
			Left = left;
			Size = new Size(panelWidth, panelHeight);
			// Index 0 is placed at x 240 and index 1 at 240 + 130 = 370; the custom fields use the
			// same two x positions, so each sits under the selector it belongs to.
			cmdLeftWavelength = CreateWaveSetting(0);
			cmdRightWavelength = CreateWaveSetting(1);
            wavelengthA = CreateWavelengthA();
            wavelengthB = CreateWavelengthB();
			MouseDown += new MouseEventHandler(ReadAbsBody_MouseDown);
			CreateFilters();
			CreateWavesButton();
            plateSelectionPanel = new PlateSelectionPanel(this, plateSelectionBodyLextX, plateSelectionBodyTopY, UIManager.Instance().PlatePadCurveFit);
		}

		private void CreateWavesButton()
		{
			Point buttonLocation = new Point(310, 50);
			cmdWaves = new PlainButton(buttonLocation,"Wave1.png","Wave2.png", "", new EventHandler(cmdWaves_Action));
			// The button is non-momentary, so it keeps an on/off State that cmdWaves_Action reads
			// as the wavelength count.
			cmdWaves.Momentary = false;
			cmdWaves.Notify = true;
			Controls.Add(cmdWaves);
			cmdWaves.BringToFront();
		}

		private void cmdWaves_Action(object sender, EventArgs e)
		{
			//update wave counts
			Protocol protocol = Instrument.CurrentProtocol;
			
			// On means two wavelengths and off means one; the parent is then asked to redisplay
			// the whole protocol.
			if(cmdWaves.State)
			{
			   protocol.GetCurrProtocolSerobj().SetWavelengthCount(InjectorID.Left,2);
			}
			else
			{
				protocol.GetCurrProtocolSerobj().SetWavelengthCount(InjectorID.Left,1);
               
			}
			
			//Show updated protocol
			((ReadTabPanel)Parent).DisplayProtocol(protocol);
		}

		//instantiating filter list from instrument
		private void CreateFilters()
		{
			int i;
			string[] list = Instrument.GetFilterList();
			//limiting filters to fit disordered array, making sure A and B will still display in last two
			int max = Math.Min(4, list.Length);		
			for(i = 0; i < max; i++)
			{
				absorbanceFilters[i] = list[i];
			}
		}

		public bool InActive
		{
			set
			{
				cmdLeftWavelength.InActive = value;
				cmdRightWavelength.InActive = value;
				//If its not multiread multiwell, then the waves option is set to active
				if(!Instrument.CurrentProtocol.GetCurrProtocolSerobj().MultiReadsPerWell)
					cmdWaves.InActive = value;
				else
					cmdWaves.InActive = true;
                plateSelectionPanel.InActive = value;
			}
		}

		private EnumSettingControl CreateWaveSetting(int readIndex)
		{
			string units = "nm";
			string label = "Wavelength";
			Point location = new Point(wavelengthLeftX + readIndex * locOffset, wavelengthTopY);
			//blank out label on second wave setting
			if(readIndex == 1)
				label = "";
			UIManager UI = UIManager.Instance();
			EnumSettingControl control = new EnumSettingControl(UI.EnumPad, location, label, units);
			control.ValueArray = absorbanceFilters;
			// ButtonIndex tells the shared edit handler which protocol wavelength, first or
			// second, this selector writes.
			control.ButtonIndex = readIndex;
			control.EditedAction += new SettingControl.EditedEventHandler(cmdWavelength_Action);
			Controls.Add(control);
			return control;
		}

        //Create the Wavelength for custom Filter A
        private NumberSettingControl CreateWavelengthA()
        {
            Point wavelengthLocation = new Point(leftCustomWaveX, customWaveTopY);
            wavelengthA = new NumberSettingControl(UIManager.Instance().NumPad,wavelengthLocation, "A", "nm");
            wavelengthA.EditedAction += new SettingControl.EditedEventHandler(wavelengthA_Action);
            // Both custom fields start at 450 nm and accept 200 to 1100 nm in 1 nm steps until
            // Update loads a stored value.
            wavelengthA.CurrentValue = 450.0f;
            wavelengthA.MinValue = 200.0f;
            wavelengthA.MaxValue = 1100.0f;
            wavelengthA.StepValue = 1.0f;
            Controls.Add(wavelengthA);
            return wavelengthA;
        }       

        private void wavelengthA_Action(object sender, SettingControl.LimitsEventArgs e)
        {
            // The new number is stored first, and then the limit message for the edit is shown.
            updateWavelengthAAndB();
            UIManager.Instance().wavelengthLimitMessage(e);
        }

        //Create the Wavelength B for custom filter B
        private NumberSettingControl CreateWavelengthB()
        {
            Point wavelengthLocation = new Point(rightCustomWaveX, customWaveTopY);
            wavelengthB = new NumberSettingControl(UIManager.Instance().NumPad, wavelengthLocation, "B", "nm");
            wavelengthB.EditedAction += new SettingControl.EditedEventHandler(wavelengthB_Action);
            wavelengthB.CurrentValue = 450.0f;
            wavelengthB.MinValue = 200.0f;
            wavelengthB.MaxValue = 1100.0f;
            wavelengthB.StepValue = 1.0f;
            Controls.Add(wavelengthB);
            return wavelengthB;
        }

        private void wavelengthB_Action(object sender, SettingControl.LimitsEventArgs e)
        {
            updateWavelengthAAndB();
            UIManager.Instance().wavelengthLimitMessage(e);
        }

        //loads wavelengths, to avoid repeated code instead of using DisplayProtocol
        private void updateWavelengthAAndB()
        {
            // Letters A or B chosen by the selectors live under InjectorID.Left; the matching
            // custom number is written as text under InjectorID.Right of the same wavelength.
            // Example: first = B and second = A stores B's number as the first wavelength and A's
            // number as the second. Slots that hold a filter value are left as they are.
            Protocol protocol = Instrument.CurrentProtocol;
            ProtocolSerializable sp = protocol.GetCurrProtocolSerobj();

            //If either wavelengths are A, setting wavelength A
            if(sp.GetWavelength1(InjectorID.Left) == "A")
                sp.SetWavelength1(InjectorID.Right, wavelengthA.CurrentValue.ToString());
            if(sp.GetWavelength2(InjectorID.Left) == "A")
                sp.SetWavelength2(InjectorID.Right, wavelengthA.CurrentValue.ToString());
            
            //If either wavelengths are B, setting wavelength B
            if(sp.GetWavelength1(InjectorID.Left) == "B")
                sp.SetWavelength1(InjectorID.Right, wavelengthB.CurrentValue.ToString());
            if(sp.GetWavelength2(InjectorID.Left) == "B")
                sp.SetWavelength2(InjectorID.Right, wavelengthB.CurrentValue.ToString());
        }

		private void cmdWavelength_Action(object sender, SettingControl.LimitsEventArgs le)
		{
			
			Protocol protocol = Instrument.CurrentProtocol;
			// The sender is the selector that was edited; ButtonIndex 0 writes the first
			// wavelength and any other index writes the second.
			int buttonIndex = ((TouchButton)sender).ButtonIndex;
			
			string value = ((EnumSettingControl)sender).CurrentValue;
			if(buttonIndex == 0)
				protocol.GetCurrProtocolSerobj().SetWavelength1(InjectorID.Left, value);
			else
				protocol.GetCurrProtocolSerobj().SetWavelength2(InjectorID.Left, value);
			
            //Setting wavelength positions and visibility
			//Wavelength A is first wavelength
			if(protocol.GetCurrProtocolSerobj().GetWavelength1(InjectorID.Left) == "A" &&
			   protocol.GetCurrProtocolSerobj().GetWavelength2(InjectorID.Left) == "B")
			{
				// Cases are checked in order: both custom letters, then only A, then only B, then
				// none. The left x (240) is used for the field belonging to the first wavelength
				// and the right x (370) for the second.
				wavelengthA.Visible = true;
				wavelengthB.Visible = true;
				wavelengthA.SettingLocation = new Point(leftCustomWaveX,customWaveTopY);
				wavelengthB.SettingLocation = new Point(rightCustomWaveX,customWaveTopY);
			}
            //Wavelength B is first wavelength
			else if (protocol.GetCurrProtocolSerobj().GetWavelength1(InjectorID.Left) == "B" &&
			         protocol.GetCurrProtocolSerobj().GetWavelength2(InjectorID.Left) == "A")
			{
				wavelengthA.Visible = true;
				wavelengthB.Visible = true;
				wavelengthA.SettingLocation = new Point(rightCustomWaveX,customWaveTopY);
				wavelengthB.SettingLocation = new Point(leftCustomWaveX,customWaveTopY);
			}
			//Only custom wavelength is A
			else if(protocol.GetCurrProtocolSerobj().GetWavelength1(InjectorID.Left) == "A" ||
			        protocol.GetCurrProtocolSerobj().GetWavelength2(InjectorID.Left) == "A")
			{
				// This case covers A paired with a filter or with A again; A's field goes under
				// the first selector that holds it.
				wavelengthA.Visible = true;
				wavelengthB.Visible = false;
				if(protocol.GetCurrProtocolSerobj().GetWavelength1(InjectorID.Left) == "A")
					wavelengthA.SettingLocation = new Point(leftCustomWaveX,customWaveTopY);
				else
					wavelengthA.SettingLocation = new Point(rightCustomWaveX,customWaveTopY);
			}
			//Only custom wavelength is B
			else if(protocol.GetCurrProtocolSerobj().GetWavelength1(InjectorID.Left) == "B" ||
			        protocol.GetCurrProtocolSerobj().GetWavelength2(InjectorID.Left) == "B")
			{
				wavelengthA.Visible = false;
				wavelengthB.Visible = true;
				if(protocol.GetCurrProtocolSerobj().GetWavelength1(InjectorID.Left) == "B")
					wavelengthB.SettingLocation = new Point(leftCustomWaveX,customWaveTopY);
				else
					wavelengthB.SettingLocation = new Point(rightCustomWaveX,customWaveTopY);
			}
			else
			{
				wavelengthA.Visible = false;;
				wavelengthB.Visible = false;
			}
			
			// This runs after the layout, so the protocol's custom numbers match the current
			// letters before the parent recomputes totals.
			updateWavelengthAAndB();
			Refresh();
			((ReadTabPanel)Parent).UpdateTotals();
		}

		public void Update(Protocol protocol)
		{
            // The plate panel is refreshed first, then the wave toggle from the stored wavelength
            // count, where a count above 1 turns it on.
            plateSelectionPanel.UpdatePlateBtn(protocol, false);
            plateSelectionPanel.UpdatepFormatSelectionButton();
            plateSelectionPanel.UpdateScanningSettings(protocol);

			cmdWaves.State = protocol.GetCurrProtocolSerobj().GetWavelengthCount(InjectorID.Left) > 1;
			string w2;
			
			Visible = true;
			if(protocol.GetCurrProtocolSerobj().GetWavelength1(InjectorID.Left) == "A" &&
			   protocol.GetCurrProtocolSerobj().GetWavelength2(InjectorID.Left) == "B")
			{
				// This is the same placement chain as in cmdWavelength_Action, driven only by the
				// stored letters.
				wavelengthA.Visible = true;
				wavelengthB.Visible = true;
				wavelengthA.SettingLocation = new Point(leftCustomWaveX,customWaveTopY);
				wavelengthB.SettingLocation = new Point(rightCustomWaveX,customWaveTopY);
			}
			else if (protocol.GetCurrProtocolSerobj().GetWavelength1(InjectorID.Left) == "B" &&
			         protocol.GetCurrProtocolSerobj().GetWavelength2(InjectorID.Left) == "A")
			{
				wavelengthA.Visible = true;
				wavelengthB.Visible = true;
				wavelengthA.SettingLocation = new Point(rightCustomWaveX,customWaveTopY);
				wavelengthB.SettingLocation = new Point(leftCustomWaveX,customWaveTopY);
			}
			else if(protocol.GetCurrProtocolSerobj().GetWavelength1(InjectorID.Left) == "A" ||
			        protocol.GetCurrProtocolSerobj().GetWavelength2(InjectorID.Left) == "A")
			{
				wavelengthA.Visible = true;
				wavelengthB.Visible = false;
				if(protocol.GetCurrProtocolSerobj().GetWavelength1(InjectorID.Left) == "A")
					wavelengthA.SettingLocation = new Point(leftCustomWaveX,customWaveTopY);
				else
					wavelengthA.SettingLocation = new Point(rightCustomWaveX,customWaveTopY);
			}
			else if(protocol.GetCurrProtocolSerobj().GetWavelength1(InjectorID.Left) == "B" ||
			        protocol.GetCurrProtocolSerobj().GetWavelength2(InjectorID.Left) == "B")
			{
				wavelengthA.Visible = false;
				wavelengthB.Visible = true;
				if(protocol.GetCurrProtocolSerobj().GetWavelength1(InjectorID.Left) == "B")
					wavelengthB.SettingLocation = new Point(leftCustomWaveX,customWaveTopY);
				else
					wavelengthB.SettingLocation = new Point(rightCustomWaveX,customWaveTopY);
			}
			else
			{
				wavelengthA.Visible = false;;
				wavelengthB.Visible = false;
			}
			
			if(protocol.GetCurrProtocolSerobj().GetWavelengthCount(InjectorID.Left) > 1){
				cmdRightWavelength.Visible = true;
			}
			else
			{
				// With one wavelength the right selector is hidden and the second wavelength is
				// overwritten in the protocol with "450". After that, only the custom field
				// matching the first wavelength's letter can stay visible, and both fields hide if
				// the first holds a filter value.
				cmdRightWavelength.Visible = false;
				if(protocol.GetCurrProtocolSerobj().GetWavelength2(InjectorID.Left) == "A" && protocol.GetCurrProtocolSerobj().GetWavelength1(InjectorID.Left) != "A"){
					wavelengthA.Visible = false;
				}
				if(protocol.GetCurrProtocolSerobj().GetWavelength2(InjectorID.Left) == "B" && protocol.GetCurrProtocolSerobj().GetWavelength1(InjectorID.Left) != "B"){
					wavelengthB.Visible = false;
				}
				w2 = "450";
				protocol.GetCurrProtocolSerobj().SetWavelength2(InjectorID.Left, w2);
				if(protocol.GetCurrProtocolSerobj().GetWavelength1(InjectorID.Left) == "A")
				{
					wavelengthB.Visible = false;
				}
				else if (protocol.GetCurrProtocolSerobj().GetWavelength1(InjectorID.Left) == "B")
				{
					wavelengthA.Visible = false;
				}
				else
				{
					wavelengthA.Visible = false;
					wavelengthB.Visible = false;
				}
			}
			
			// Custom numbers are read back from WaveLength1[1] or WaveLength2[1] and parsed with
			// Convert.ToSingle, which throws if the stored text is not numeric. When both letters
			// are the same, the first wavelength's number wins.
			if(protocol.GetCurrProtocolSerobj().GetWavelength1(InjectorID.Left) == "A")
				wavelengthA.CurrentValue = Convert.ToSingle(protocol.GetCurrProtocolSerobj().WaveLength1[1]);
			else if(protocol.GetCurrProtocolSerobj().GetWavelength2(InjectorID.Left) == "A")
				wavelengthA.CurrentValue = Convert.ToSingle( protocol.GetCurrProtocolSerobj().WaveLength2[1]);
			if(protocol.GetCurrProtocolSerobj().GetWavelength1(InjectorID.Left) == "B")
				wavelengthB.CurrentValue = Convert.ToSingle(protocol.GetCurrProtocolSerobj().WaveLength1[1]);
			else if(protocol.GetCurrProtocolSerobj().GetWavelength2(InjectorID.Left) == "B")
				wavelengthB.CurrentValue = Convert.ToSingle(protocol.GetCurrProtocolSerobj().WaveLength2[1]);
			
			// FilterIndex turns each stored wavelength into a selector index; when only one
			// wavelength is used, the second is already "450" here.
			cmdLeftWavelength.CurrentValueIndex = FilterIndex(protocol, protocol.GetCurrProtocolSerobj().GetWavelength1(InjectorID.Left));
			cmdRightWavelength.CurrentValueIndex = FilterIndex(protocol, protocol.GetCurrProtocolSerobj().GetWavelength2(InjectorID.Left));

			
			// This overrides any earlier InActive setting for the toggle each time Update runs.
			DisableWaveLengthSelection(protocol.GetCurrProtocolSerobj().MultiReadsPerWell || 
				Instrument.CurrentStatus.RunState == RunState.StartingRun || Instrument.CurrentStatus.RunState == RunState.Running);
			
			Invalidate();
			Refresh();
		}
		
		private void DisableWaveLengthSelection(bool state)
		{
			// to Disable Read waves selection when multiple reads per well is selected
			// Or when the instrument is running a protocol
			cmdWaves.InActive = state;
		}

		/// <summary>
		/// Maps A to 4 and B to 5; otherwise it walks the ascending filter slots until the distance
		/// starts to grow. Example with filters 340, 405, 450, 620: 500 gives distances 160, 95,
		/// 50, 120, so it returns 2 (450). 700 never turns back and returns 3. With only 340 and
		/// 405 loaded, 700 hits the empty slot 2 and returns 1.
		/// </summary>
		public int FilterIndex(Protocol protocol, string wavelength)
		{
			if (wavelength == "A")
				return 4;
			else if (wavelength == "B")
				return 5;
			
			// need to find the closest wavelength match
			int oldDiff = int.MaxValue;
			int nwl = int.Parse(wavelength);

			// This assumes slots 0-3 hold numeric, ascending wavelengths; an empty slot left by a
			// short filter list ends them. int.Parse throws when the wavelength string is not
			// numeric.
			for (int idx = 0; idx < 4; idx++)
			{
				if (absorbanceFilters[idx] == "")
					return Math.Max(0, idx - 1);
				int wl = int.Parse(absorbanceFilters[idx]);
				
				if (wl == nwl)
					return idx;
				
				int diff = Math.Abs((int)(wl - nwl));
				if (diff > oldDiff)
					return idx - 1;
				
				oldDiff = diff;
			}

			return 3;
		}
		
		/// <summary>
		/// Only presses on the panel's own area arrive here; when Sleep.EndSleepMode returns false,
		/// the miss sound is played.
		/// </summary>
		private void ReadAbsBody_MouseDown(Object sender, MouseEventArgs e)
		{
			//Wake up system if it is sleeping.
			if (Sleep.EndSleepMode() == false)
			{
				Sounds click = new Sounds();
				click.Miss();
			}				
		}
	}
}
