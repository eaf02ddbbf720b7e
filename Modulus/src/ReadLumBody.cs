/*
 * Builds and refreshes the read-parameter body for luminescence and fluorescence protocols. It
 * holds two integration-time settings, left and right injector panels with toggle buttons, a
 * kinetics toggle and panel, a plate selection panel, an optical-kit filter setting and a setup
 * button. The parent must be a ReadTabPanel that has a parent of its own, because the handlers
 * cast Parent and the filter pad attaches to Parent.Parent. Each handler writes one value into the
 * current protocol's serialized object, then asks the tab panel to redisplay or recompute totals.
 * Update(protocol) goes the other way: it forces some protocol values off, then sets each child's
 * state, position and visibility and the body's height.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Beltetro.Instrument;
using UIControls;

namespace Modulus
{
    /// <summary>Luminescence Instrument Parameters</summary>
    public class ReadLumBody : Control
    {
        #region Fields

		private const int integrationLeftX = 130;
		private const int integrationTopY  =  60;
		private const int panelWidth       = 520;
		/// <summary>
		/// Normal height. Update grows it to 300 when kinetics is on, because the kinetics panel
		/// starts at y=210.
		/// </summary>
		private const int panelHeight      = 220;
		private const int labelTop         =   5;
		private const int leftInjectorLeftX= 120;
		private const int InjectorRightX   = 284;
		private const int injectorTopY     =   0;
		private const int kineticsLeft     =   0;
		private const int kineticsTop      = 210;
        private const int setupBtnLeft     =   5;
        private const int setupBtnTop      = 124;
        private const int kineticBtnLeft   = 105;
        private const int kineticBtnTop    = 127;
        private const int injectorLeftX    =   5;
        /// <summary>
        /// The right injector button shares injectorsTopY with the left one, which sits at x=5.
        /// </summary>
        private const int rightInjectorLeftX=55;
        private const int injectorsTopY    = 170;
        private const int plateSelectionBodyLextX = 0;
        private const int plateSelectionBodyTopY = 5;
        private const int filterLeftX      = 280;

        /// <summary>
        /// Created with ButtonIndex 0 and 1, and the edit handler casts that index to InjectorID to
        /// pick which integration time it writes.
        /// </summary>
        UIControls.NumberSettingControl cmdLeftIntegration;
		UIControls.NumberSettingControl cmdRightIntegration;
		InjectorPanel                   leftInjectorPanel;
		InjectorPanel                   rightInjectorPanel;
		KineticsPanel                   kineticsPanel;
        public KineticsPanel KineticsPanel
        {
            get { return kineticsPanel; }
        }
		UIControls.PlainButton          cmdKinetics;
        UIControls.PlainButton          cmdLeftInjector;
        UIControls.PlainButton          cmdRightInjector;
        PlateSelectionPanel             plateSelectionPanel;
        /// <summary>
        /// Built with the field, so it already exists when CreateFilterSetting attaches it and
        /// wraps it in filterSetting.
        /// </summary>
        UIControls.FilterPad            filterPad = new UIControls.FilterPad();
        UIControls.SettingControl       filterSetting;
        UIControls.PlainButton          cmdSetupWizard;
        /// <summary>
        /// Read only by UpdateSetupButton, so changing it takes effect only on the next
        /// UpdateSetupButton or Update call.
        /// </summary>
        public bool                     setupEnabled;
        #endregion

        #region Constructor

		public ReadLumBody(Control parent, int left, int top)
		{
			// Added to the parent first, so Parent and Parent.Parent are set before
			// CreateFilterSetting and the handlers need them.
			parent.Controls.Add(this);
			
			Top      = top;
			Left     = left;
			Size     = new Size(panelWidth, panelHeight);

			leftInjectorPanel  = new InjectorPanel(this, leftInjectorLeftX, injectorTopY, InjectorID.Left);
			rightInjectorPanel = new InjectorPanel(this, InjectorRightX,    injectorTopY, InjectorID.Right);
			kineticsPanel      = new KineticsPanel(this, kineticsLeft, kineticsTop);

			cmdLeftIntegration  = CreateIntegrationSetting(0);
			cmdRightIntegration = CreateIntegrationSetting(1);
			this.MouseDown += new MouseEventHandler(ReadAbsBody_MouseDown);
            CreateKineticsButton();
            CreateSetupButton();
            CreateInjectorButtons();
            plateSelectionPanel = new PlateSelectionPanel(this, plateSelectionBodyLextX, plateSelectionBodyTopY, UIManager.Instance().PlatePadCurveFit);
            // Runs last because the filter setting is placed from leftInjectorPanel.Height.
            CreateFilterSetting();
        }

        private void CreateFilterSetting()
        {
            filterPad.SetParent(this.Parent.Parent);
            // Placed 5 px below the left injector panel's height, at x=280.
            Point location = new Point(filterLeftX, leftInjectorPanel.Height + 5);
            filterSetting = new SettingControl(filterPad, location, "Optical Kit", "", "MediumEnumNormal.png", "MediumEnumDown.png");
            filterSetting.EditedAction += new SettingControl.EditedEventHandler(filterSetting_Action);
            this.Controls.Add(filterSetting);
            filterSetting.BringToFront();
        }

        private void filterSetting_Action(object sender, SettingControl.LimitsEventArgs le)
        {
            Protocol protocol = Beltetro.Instrument.Instrument.CurrentProtocol;
            // Pad indexes 0 to 4 map to UV, Blue, Green, Red and AFC, the reverse of
            // SetFilterPadSelection. Any other index leaves the label and the protocol filter
            // unchanged, though the tab panel is still refreshed.
            switch (filterPad.ActiveIndex)
            {
                case 0:
                    filterSetting.Text = "UV";
                    protocol.GetCurrProtocolSerobj().FluoroFilter = FluorometerFP.UV;
                    break;
                case 1:
                    filterSetting.Text = "Blue";
                    protocol.GetCurrProtocolSerobj().FluoroFilter = FluorometerFP.Blue;
                    break;
                case 2:
                    filterSetting.Text = "Green";
                    protocol.GetCurrProtocolSerobj().FluoroFilter = FluorometerFP.Green;
                    break;
                case 3:
                    filterSetting.Text = "Red";
                    protocol.GetCurrProtocolSerobj().FluoroFilter = FluorometerFP.Red;
                    break;
                case 4:
                    filterSetting.Text = "AFC";
                    protocol.GetCurrProtocolSerobj().FluoroFilter = FluorometerFP.AFC;
                    break;
                default: break;
            }
            ((ReadTabPanel)this.Parent).UpdateFluoBtn(protocol);
        }

        private void CreateKineticsButton()
        {
            Point location = new Point(kineticBtnLeft, kineticBtnTop);
            cmdKinetics = new UIControls.PlainButton(location, "KineticsBtnNormal.png", "KineticsBtnDown.png", "", new EventHandler(cmdKinetics_Action));
            // Latching, so State holds the kinetics on/off value that cmdKinetics_Action copies
            // into the protocol.
            cmdKinetics.Momentary = false;
            cmdKinetics.Notify = true;
            this.Controls.Add(cmdKinetics);
            cmdKinetics.BringToFront();
        }

        private void cmdKinetics_Action(object sender, EventArgs e)
        {
            Protocol protocol = Beltetro.Instrument.Instrument.CurrentProtocol;
            // The whole protocol is redisplayed so Update can show the kinetics panel and resize
            // this body.
            protocol.GetCurrProtocolSerobj().Kinetics = ((UIControls.TouchButton)sender).State;
            ((ReadTabPanel)this.Parent).DisplayProtocol(protocol);
        }

        private void CreateSetupButton()
        {
            Point location = new Point(setupBtnLeft, setupBtnTop);
            cmdSetupWizard = new UIControls.PlainButton(location, "SetupBtnNormal.png", "SetupBtnDown.png", "Setup", new EventHandler(cmdSetupWizard_Action));
            cmdSetupWizard.Notify = true;
            cmdSetupWizard.DownTextColor = Color.Black;
            cmdSetupWizard.CenterLabelVert = true;
            cmdSetupWizard.CenterLabelHoriz = false;
            cmdSetupWizard.LabelLocation = new Point(28, 0);
            this.Controls.Add(cmdSetupWizard);
            cmdSetupWizard.BringToFront();
            // Stays hidden until UpdateSetupButton sees setupEnabled with a luminescence or
            // fluorescence protocol.
            cmdSetupWizard.Visible = false;
        }

        private void cmdSetupWizard_Action(object sender, EventArgs e)
        {
            UIManager ui = UIManager.Instance();
            ui.ShowSetupWizard(true);
        }

        private void CreateInjectorButtons()
        {
            Point location = new Point(injectorLeftX, injectorsTopY);
            cmdLeftInjector = new UIControls.PlainButton(location, "LeftInjectorNormal.png", "LeftInjectorDown.png", "", new EventHandler(cmdLeftInjector_Action));
            cmdLeftInjector.Momentary = false;
            cmdLeftInjector.Notify = true;
            this.Controls.Add(cmdLeftInjector);
            cmdLeftInjector.BringToFront();
            // Point is a struct, so changing X on this local copy moves only the right button, to
            // x=55 at the same y=170.
            location.X = rightInjectorLeftX;
            cmdRightInjector = new UIControls.PlainButton(location, "RightInjectorNormal.png", "RightInjectorDown.png", "", new EventHandler(cmdRightInjector_Action));
            cmdRightInjector.Momentary = false;
            cmdRightInjector.Notify = true;
            this.Controls.Add(cmdRightInjector);
            cmdRightInjector.BringToFront();
        }

        private void cmdLeftInjector_Action(object sender, EventArgs e)
        {
            SetInject(sender, InjectorID.Left);
        }

        private void cmdRightInjector_Action(object sender, EventArgs e)
        {
            SetInject(sender, InjectorID.Right);
        }

        /// <summary>
        /// Both injector toggles route here. The pressed button's latched State becomes that
        /// injector's inject flag, and the redisplay then shows or hides the matching injector
        /// panel.
        /// </summary>
        private void SetInject(object sender, InjectorID injector)
        {
            Protocol protocol = Beltetro.Instrument.Instrument.CurrentProtocol;
            protocol.GetCurrProtocolSerobj().SetInject(injector, ((UIControls.TouchButton)sender).State);
            ((ReadTabPanel)this.Parent).DisplayProtocol(protocol);
        }

        private UIControls.NumberSettingControl CreateIntegrationSetting(int readIndex)
        {
			string	label	= "Integ.";
			string	units	= "sec";
			Point	location;

			// Any index other than 1 gets x=130; index 1 goes 60 px left, to x=70. Update later
			// repositions both through SettingLocation.
			if (readIndex != 1)
                location = new Point(integrationLeftX, integrationTopY);
			else
                location = new Point(integrationLeftX - 60, integrationTopY);
            UIManager ui = UIManager.Instance();
			UIControls.NumberSettingControl setting = new UIControls.NumberSettingControl(ui.NumPad, location, label, units);
			setting.EditedAction += new UIControls.SettingControl.EditedEventHandler(cmdIntegration_Action);
            this.Controls.Add(setting);

            // Editable range is 0.1 to 10.0 sec in 0.1 sec steps, which gives 100 possible values.
            setting.MinValue   = .1F;
			setting.MaxValue   = 10.0F;
			setting.StepValue  = .1F;
			setting.ButtonIndex= readIndex;
			return (setting);
		}

		private void cmdIntegration_Action(object sender, UIControls.SettingControl.LimitsEventArgs le)
		{
            UIManager       ui = UIManager.Instance();
			Protocol    protocol = Beltetro.Instrument.Instrument.CurrentProtocol;

			int    readIndex = (int)((UIControls.TouchButton)sender).ButtonIndex;

			// Writes the edited time, then hands the limits event to UIManager for its message and
			// has the tab panel recompute totals.
			protocol.GetCurrProtocolSerobj().SetIntegrationTime((InjectorID)readIndex, (float)((UIControls.NumberSettingControl)sender).CurrentValue);
            ui.IntegrationLimitMessage(le);
            ((ReadTabPanel)this.Parent).UpdateTotals();
		}
		#endregion

		#region Public Methods ---------------------------------------

		/// <summary>
		/// Write-only. It covers the settings and panels but not the kinetics and injector toggle
		/// buttons, which ProtocolInActive handles.
		/// </summary>
		public bool InActive
		{
			set
			{
				this.cmdLeftIntegration.InActive  = value;
				this.cmdRightIntegration.InActive = value;
				leftInjectorPanel.InActive        = value;
				rightInjectorPanel.InActive       = value; 
                filterSetting.InActive            = value;
                kineticsPanel.InActive            = value;
                plateSelectionPanel.InActive      = value;
            }
		}

		public void Update(Protocol protocol)
		{
            // Plate selection is refreshed before any protocol value is forced below.
            plateSelectionPanel.UpdatePlateBtn(protocol, false);
            plateSelectionPanel.UpdatepFormatSelectionButton();
            plateSelectionPanel.UpdateScanningSettings(protocol);
            this.Visible   = true;

            // A 24-column plate turns kinetics off in the protocol itself, not just on screen.
            if (protocol.GetCurrProtocolSerobj().PlateColumns == 24)
            {
                protocol.GetCurrProtocolSerobj().Kinetics = false;
            }
            cmdKinetics.State = protocol.GetCurrProtocolSerobj().Kinetics;
            // The kinetics toggle goes inactive for multiple reads per well, a 24-column plate, or
            // while a run is starting or running.
            DisableKineticsSelection((protocol.GetCurrProtocolSerobj().MultiReadsPerWell || protocol.GetCurrProtocolSerobj().PlateColumns == 24 || Beltetro.Instrument.Instrument.CurrentStatus.RunState == RunState.Running || Beltetro.Instrument.Instrument.CurrentStatus.RunState == RunState.StartingRun));
            // Buttons are synced from the protocol before DisableInjectors, which may clear them
            // and write that back. For example, with a front-only pump a set right-inject flag
            // becomes false here.
            UpdateInjectorSettings(protocol); 
            UIManager ui = UIManager.Instance();
            // Same conditions as for kinetics, plus RunCount above 1.
            DisableInjectors(protocol, ((protocol.GetCurrProtocolSerobj().RunCount > 1) || (protocol.GetCurrProtocolSerobj().PlateColumns == 24) || protocol.GetCurrProtocolSerobj().MultiReadsPerWell || (Beltetro.Instrument.Instrument.CurrentStatus.RunState == RunState.Running) || (Beltetro.Instrument.Instrument.CurrentStatus.RunState == RunState.StartingRun)));
            bool left, right;
            // Read after DisableInjectors, so an injector forced off hides its panel and
            // integration setting.
            if (protocol.GetCurrProtocolSerobj().GetInject(InjectorID.Left))
			{
                this.leftInjectorPanel.Update(protocol);
                this.leftInjectorPanel.Visible = true;
                // Placed 130 px right of the left injector panel's left edge and 5 px below its
                // bottom.
                cmdLeftIntegration.SettingLocation = new Point(leftInjectorPanel.Left + integrationLeftX, leftInjectorPanel.Bottom + 5);
                cmdLeftIntegration.Visible = true;
                left = true;
			}
			else
			{
                this.leftInjectorPanel.Visible = false;
                cmdLeftIntegration.Visible = false;
                left = false;
			}
            if (protocol.GetCurrProtocolSerobj().GetInject(InjectorID.Right))
			{
                this.rightInjectorPanel.Update(protocol);
                this.rightInjectorPanel.Visible = true;
                // Here x = panel left - 60 + 130, which is 70 px right of the right panel's left
                // edge; with that panel at x=284 the setting lands at 354.
                cmdRightIntegration.SettingLocation = new Point(rightInjectorPanel.Left - integrationTopY + integrationLeftX, rightInjectorPanel.Bottom + 5);
                cmdRightIntegration.Visible = true;
                right = true;
			}
			else
			{
                this.rightInjectorPanel.Visible = false;
                cmdRightIntegration.Visible = false;
                right = false;
			}
            // With neither injector on, the left setting serves as the only integration time and
            // sits at (280, 110).
            if(!left && !right)
            {
                cmdLeftIntegration.SettingLocation = new Point(filterLeftX, 110);
                cmdLeftIntegration.Visible = true;
            }
            leftInjectorPanel.BringToFront();
            cmdLeftIntegration.BringToFront();
            // Raised in this order, so the kinetics toggle ends up above the other two.
            cmdKinetics.BringToFront();
            // Both values load even when hidden, so a setting shown later already holds the
            // protocol's time.
            cmdLeftIntegration.CurrentValue  = (float)protocol.GetCurrProtocolSerobj().GetIntegrationTime(InjectorID.Left);
			cmdRightIntegration.CurrentValue = (float)protocol.GetCurrProtocolSerobj().GetIntegrationTime(InjectorID.Right);
			// Kinetics hides both integration settings and grows the body from 220 to 300 px tall
			// to fit the kinetics panel at y=210.
			if (protocol.GetCurrProtocolSerobj().Kinetics)
			{
				cmdLeftIntegration.Visible  = false;
				cmdRightIntegration.Visible = false;
				kineticsPanel.Update(protocol);
				kineticsPanel.Visible = true;
				this.Size = new Size(panelWidth, 300);
			}
			else
			{
				kineticsPanel.Visible = false;
				this.Size = new Size(panelWidth, panelHeight);
			}
            SetFilterPadSelection(protocol.GetCurrProtocolSerobj().FluoroFilter);
            // The enum name gives the same texts that filterSetting_Action writes.
            filterSetting.Text = (protocol.GetCurrProtocolSerobj().FluoroFilter).ToString();
            // Fluorescence shows the filter and hides both integration settings, overriding the
            // visibility set above. Other types hide the filter.
            if (protocol.GetCurrProtocolSerobj().Type == OperationType.Fluorescence)
            {
                filterSetting.Visible = true;
                cmdLeftIntegration.Visible = false;
                cmdRightIntegration.Visible = false;
            }
            else
            {
                filterSetting.Visible = false;
            }
            UpdateSetupButton();
            Invalidate();
        }

        /// <summary>
        /// Reverse of the mapping in filterSetting_Action; an enum value not listed selects index
        /// 0.
        /// </summary>
        private void SetFilterPadSelection(FluorometerFP filterEnum)
        {
            int index = 0;
            switch (filterEnum)
            {
                case FluorometerFP.UV:
                    index = 0;
                    break;
                case FluorometerFP.Blue:
                    index = 1;
                    break;
                case FluorometerFP.Green:
                    index = 2;
                    break;
                case FluorometerFP.Red:
                    index = 3;
                    break;
                case FluorometerFP.AFC:
                    index = 4;
                    break;
            }
            filterPad.ActivateRadio(index);
        }

        /// <summary>
        /// Forwards to the kinetics panel only.
        /// </summary>
        public void UpdateTotals()
		{
			kineticsPanel.UpdateTotals();			
		}

        private void DisableKineticsSelection(bool state)
        {
            cmdKinetics.InActive = state;
        }

        private void DisableInjectors(Protocol protocol, bool state)
        {
            // When state is true both toggles are cleared and disabled; otherwise they are enabled
            // and marked active.
            if (state)
            {
                this.cmdLeftInjector.State = false;
                this.cmdRightInjector.State = false;
                cmdLeftInjector.Enabled = false;
                cmdRightInjector.Enabled = false;
            }
            else
            {
                cmdLeftInjector.Enabled = true;
                cmdRightInjector.Enabled = true;
                this.cmdLeftInjector.InActive = false;
                this.cmdRightInjector.InActive = false;
            }
            // Pump configuration is applied last, so its Enabled values and cleared States win
            // over the lines above. The pump field is an int compared with PumpConfiguration
            // values cast to int, and an unlisted value changes nothing here.
            if (Beltetro.Instrument.Instrument.Config != null)
            {
                switch (Beltetro.Instrument.Instrument.Config.Instrument.pump)
                {
                    case (int)PumpConfiguration.NoPump:
                        this.cmdLeftInjector.State = false;
                        this.cmdRightInjector.State = false;
                        cmdLeftInjector.Enabled = false;
                        cmdRightInjector.Enabled = false;
                        break;
                    case (int)PumpConfiguration.Front:
                        this.cmdRightInjector.State = false;
                        cmdLeftInjector.Enabled = true;
                        cmdRightInjector.Enabled = false;
                        break;
                    case (int)PumpConfiguration.Back:
                        this.cmdLeftInjector.State = false;
                        cmdLeftInjector.Enabled = false;
                        cmdRightInjector.Enabled = true;
                        break;
                    case (int)PumpConfiguration.FrontAndBack:
                        cmdLeftInjector.Enabled = true;
                        cmdRightInjector.Enabled = true;
                        break;
                }
                // Button states, possibly cleared above, go back into the protocol. With Config
                // null this step is skipped, so the protocol keeps its inject flags even when
                // state cleared the buttons.
                protocol.GetCurrProtocolSerobj().SetInject(InjectorID.Left, this.cmdLeftInjector.State);
                protocol.GetCurrProtocolSerobj().SetInject(InjectorID.Right, this.cmdRightInjector.State);
            }
        }

        public void UpdateSetupButton()
        {
            Protocol protocol = Beltetro.Instrument.Instrument.CurrentProtocol;
            // Reads CurrentProtocol rather than taking a parameter.
            if (setupEnabled && (protocol.GetCurrProtocolSerobj().Type == OperationType.Luminescence || protocol.GetCurrProtocolSerobj().Type == OperationType.Fluorescence))
            {
                cmdSetupWizard.Visible = true;
            }
            else
            {
                cmdSetupWizard.Visible = false;
            }
        }

        private void UpdateInjectorSettings(Protocol protocol)
        {
            this.cmdLeftInjector.State = protocol.GetCurrProtocolSerobj().GetInject(InjectorID.Left);
            this.cmdRightInjector.State = protocol.GetCurrProtocolSerobj().GetInject(InjectorID.Right);
        }

        /// <summary>
        /// Sets the toggles and plate selection to state. Multiple reads per well or a 24-column
        /// plate keeps the injector and kinetics toggles inactive even when state is false.
        /// </summary>
        public void ProtocolInActive(bool state)
        {
            this.cmdKinetics.InActive = state;
            this.cmdLeftInjector.InActive = state;
            this.cmdRightInjector.InActive = state;
            plateSelectionPanel.InActive = state;
            if (Beltetro.Instrument.Instrument.CurrentProtocol.GetCurrProtocolSerobj().MultiReadsPerWell || Beltetro.Instrument.Instrument.CurrentProtocol.GetCurrProtocolSerobj().PlateColumns == 24)
            {
                this.cmdLeftInjector.InActive = true;
                this.cmdRightInjector.InActive = true;
                cmdKinetics.InActive = true;
            }
        }

        private void ReadAbsBody_MouseDown(object sender, MouseEventArgs e)
        {
            // A press on the body's background first tries to end sleep mode, and a false result
            // from EndSleepMode is answered with the miss sound.
            if (!UIControls.Sleep.EndSleepMode())
            {
                Sounds sounds = new Sounds();
                sounds.Miss();
            }
        }
        #endregion
    }
}
