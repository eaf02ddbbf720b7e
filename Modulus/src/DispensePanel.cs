/*
 * Edits the dispensing part of the current protocol. Two toggle buttons pick the left injector,
 * the right injector, both or neither, and four numeric controls set volume and speed for each
 * side. Button clicks encode the two toggle states into the protocol's PumpIndex (0 to 3).
 * UpdateInjectorSettings then decodes that index back into button states, control visibility and
 * labels, and writes the per-side inject flags. Update(Protocol) loads stored values into the
 * controls and reapplies the index, forcing both injectors off for 384-well plates. Every numeric
 * edit is written straight to Instrument.CurrentProtocol.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using UIControls;
using Beltetro.Instrument;

namespace Modulus
{
    /// <summary>
    /// Child controls are positioned in pixels inside this panel. Left-side settings sit at x=200
    /// and right-side settings at x=320, on three rows: setup button, injector buttons, then volume
    /// and speed.
    /// </summary>
    public class DispensePanel : Control
    {
        /// <summary>
        /// Panel size in pixels, applied by the constructor.
        /// </summary>
        const int panelWidth = 520;
        const int panelHeight = 220;
        const int settingLeft = 200;
        const int dispenseVolTop = 125;
        const int injectorTop = 70;
        /// <summary>
        /// Places the right injector button 50 px to the right of the left one, which sits at x=200
        /// on the same row.
        /// </summary>
        const int rightInjectorLeft = 250;
        const int dispenseSpeedTop = 175;
        private const int setupBtnLeft = 200;
        private const int setupBtnTop = 15;
        /// <summary>
        /// Offset of the plate selection panel, which is created with this panel as its parent.
        /// </summary>
        private const int plateSelectionBodyLextX = 0;
        private const int plateSelectionBodyTopY = 5;
        /// <summary>
        /// Volume and speed editors for each injector. Their values reach the protocol only through
        /// the EditedAction handlers below.
        /// </summary>
        private NumberSettingControl cmdLeftDispVolume;
        private NumberSettingControl cmdRightDispVolume;
        private NumberSettingControl cmdLeftDispSpeed;
        private NumberSettingControl cmdRightDispSpeed;
        private PlainButton cmdLeftInjector;
        private PlainButton cmdRightInjector;
        private PlainButton cmdSetupWizard;
        private PlateSelectionPanel plateSelectionPanel;


        /// <summary>
        /// Attaches itself to the parent, so the caller does not add it. It then sizes itself,
        /// builds all child controls and hooks the mouse-down handler for sleep mode.
        /// </summary>
        public DispensePanel(Control parent,
            int left, int top)
        {
            parent.Controls.Add(this);

            this.Top = top;
            this.Left = left;
            this.Size = new Size(panelWidth, panelHeight);

            CreateControls();
            this.MouseDown += new MouseEventHandler(DispensePanel_MouseDown);
        }

        /// <summary>
        /// Builds every child control with its ranges and defaults. The setup button is created
        /// before the plate selection panel so it can be brought to the front first. Labels set
        /// here are only the initial ones, because UpdateInjectorSettings rewrites them whenever
        /// the pump index is applied.
        /// </summary>
        private void CreateControls()
        {
            string preLabel = "Volume";
            string postLabel = "µL";
            UIManager ui = UIManager.Instance();
            this.cmdLeftDispVolume = new NumberSettingControl((EditPad)ui.NumPad, new Point(200, dispenseVolTop), preLabel, postLabel);
            this.cmdLeftDispVolume.EditedAction += new SettingControl.EditedEventHandler(this.cmdLeftDispVolume_Action);
            // Volume range is 25 to 200 µL in steps of 1, starting at 50. The handler casts the
            // value to int before storing it.
            this.cmdLeftDispVolume.MinValue = 25;
            this.cmdLeftDispVolume.MaxValue = 200;
            this.cmdLeftDispVolume.StepValue = 1;
            this.cmdLeftDispVolume.CurrentValue = 50;
            this.Controls.Add(this.cmdLeftDispVolume);

            // The right-hand editor on each row shows only the unit, because the left-hand editor
            // beside it carries the row name.
            preLabel = "";
            this.cmdRightDispVolume = new NumberSettingControl((EditPad)ui.NumPad, new Point(320, dispenseVolTop), preLabel, postLabel);
            this.cmdRightDispVolume.EditedAction += new SettingControl.EditedEventHandler(this.cmdRightDispVolume_Action);
            this.cmdRightDispVolume.MinValue = 25;
            this.cmdRightDispVolume.MaxValue = 200;
            this.cmdRightDispVolume.StepValue = 1;
            this.cmdRightDispVolume.CurrentValue = 50;
            this.Controls.Add(this.cmdRightDispVolume);

            this.cmdLeftInjector = new PlainButton(new Point(200, injectorTop), "LeftInjectorNormal.png", "LeftInjectorDown.png",
                "", new EventHandler(this.cmdLeftInjector_Action));
            // Momentary is false, so State keeps its on/off value after a click. Notify and State
            // are read by the click handlers to work out the pump index. Left starts on and right
            // off, which matches index 1 until Update runs.
            this.cmdLeftInjector.Momentary = false;
            this.cmdLeftInjector.Notify = true;
            this.cmdLeftInjector.State = true;
            this.Controls.Add(this.cmdLeftInjector);
            this.cmdLeftInjector.BringToFront();

            // Same as the left injector button but starting off, so the initial combination is
            // left only.
            this.cmdRightInjector = new PlainButton(new Point(rightInjectorLeft, injectorTop), "RightInjectorNormal.png", "RightInjectorDown.png",
                "", new EventHandler(this.cmdRightInjector_Action));
            this.cmdRightInjector.Momentary = false;
            this.cmdRightInjector.Notify = true;
            this.cmdRightInjector.State = false;
            this.Controls.Add(this.cmdRightInjector);
            this.cmdRightInjector.BringToFront();

            preLabel = "Speed";
            postLabel = "µl/sec";
            this.cmdLeftDispSpeed = new NumberSettingControl((EditPad)ui.NumPad, new Point(200, dispenseSpeedTop), preLabel, postLabel);
            this.cmdLeftDispSpeed.EditedAction += new SettingControl.EditedEventHandler(this.cmdLeftDispSpeed_Action);
            // Speed accepts 16.67 to 500 in steps of 0.1, but the handler casts to int when
            // storing. For example, an entry of 16.67 is saved as 16, and 200.5 as 200.
            this.cmdLeftDispSpeed.MinValue = 16.67F;
            this.cmdLeftDispSpeed.MaxValue = 500;
            this.cmdLeftDispSpeed.StepValue = 0.1F;
            this.cmdLeftDispSpeed.CurrentValue = 200;
            this.Controls.Add(this.cmdLeftDispSpeed);

            preLabel = "";
            this.cmdRightDispSpeed = new NumberSettingControl((EditPad)ui.NumPad, new Point(320, dispenseSpeedTop), preLabel, postLabel);
            this.cmdRightDispSpeed.EditedAction += new SettingControl.EditedEventHandler(this.cmdRightDispSpeed_Action);
            this.cmdRightDispSpeed.MinValue = 16.67F;
            this.cmdRightDispSpeed.MaxValue = 500;
            this.cmdRightDispSpeed.StepValue = 0.1F;
            this.cmdRightDispSpeed.CurrentValue = 200;
            this.Controls.Add(this.cmdRightDispSpeed);

            //We are adding moving these first since we want to be over the top of Plate image if they ovelap
            CreateSetupButton();

            // The plate selection panel is built last and adds itself to this panel, drawing from
            // the shared PlatePad.
            plateSelectionPanel = new PlateSelectionPanel(this, plateSelectionBodyLextX, plateSelectionBodyTopY, ui.PlatePad);
        }

        /// <summary>
        /// Write-only switch that passes the same InActive value to all seven child controls and to
        /// the plate selection panel.
        /// </summary>
        public bool InActive
        {
            set
            {
                this.cmdLeftInjector.InActive = value;
                this.cmdRightInjector.InActive = value;
                this.cmdLeftDispVolume.InActive = value;
                this.cmdRightDispVolume.InActive = value;
                this.cmdLeftDispSpeed.InActive = value;
                this.cmdRightDispSpeed.InActive = value;
                this.cmdSetupWizard.InActive = value;

                this.plateSelectionPanel.InActive = value;
            }
        }

        /// <summary>
        /// Both injector handlers do the same work. They encode the current pair of toggle states
        /// into PumpIndex, then read that index back from the protocol to sync the visible controls
        /// and inject flags.
        /// </summary>
        private void cmdLeftInjector_Action(object sender, EventArgs e)
        {
            UpdatePumpIndex(cmdLeftInjector.State, cmdRightInjector.State);
            UpdateInjectorSettings(Beltetro.Instrument.Instrument.CurrentProtocol.GetCurrProtocolSerobj().PumpIndex);
        }

        private void cmdRightInjector_Action(object sender, EventArgs e)
        {
            UpdatePumpIndex(cmdLeftInjector.State, cmdRightInjector.State);
            UpdateInjectorSettings(Beltetro.Instrument.Instrument.CurrentProtocol.GetCurrProtocolSerobj().PumpIndex);
        }

        /// <summary>
        /// Encoding: left only is 1, right only is 2, both is 3, neither is 0. For example, left on
        /// and right off stores 1. The value goes to Instrument.CurrentProtocol, not to a protocol
        /// passed in.
        /// </summary>
        private void UpdatePumpIndex(bool leftPump, bool rightPump)
        {
            Protocol protocol = Beltetro.Instrument.Instrument.CurrentProtocol;
            if (leftPump == true && rightPump == true)
            {
                protocol.GetCurrProtocolSerobj().PumpIndex = (short)3;
            }
            else if (leftPump == true)
            {
                protocol.GetCurrProtocolSerobj().PumpIndex = (short)1;
            }
            else if (rightPump == true)
            {
                protocol.GetCurrProtocolSerobj().PumpIndex = (short)2;
            }
            else
            {
                protocol.GetCurrProtocolSerobj().PumpIndex = (short)0;
            }
        }



        /// <summary>
        /// Creates the Setup button with its label placed 28 px from the left and centred only
        /// vertically. It is brought to the front so it stays above anything overlapping it.
        /// </summary>
        private void CreateSetupButton()
        {
            Point btnLoc = new Point(setupBtnLeft, setupBtnTop);
            this.cmdSetupWizard = new PlainButton(btnLoc, "SetupBtnNormal.png", "SetupBtnDown.png", "Setup",
                new EventHandler(this.cmdSetupWizard_Action));
            cmdSetupWizard.Notify = true;
            this.cmdSetupWizard.DownTextColor = Color.Black;
            cmdSetupWizard.CenterLabelVert = true;
            cmdSetupWizard.CenterLabelHoriz = false;
            this.cmdSetupWizard.LabelLocation = new Point(28, 0);
            this.Controls.Add(this.cmdSetupWizard);
            this.cmdSetupWizard.BringToFront();

        }

        /// <summary>
        /// Opens the setup wizard through the UI manager singleton.
        /// </summary>
        private void cmdSetupWizard_Action(object sender, EventArgs e)
        {
            UIManager ui = UIManager.Instance();
            ui.ShowSetupWizard(true);
        }


        /// <summary>
        /// Stores the left volume as an int for InjectorID.Left, then hands the limit event data to
        /// the UI manager, which reports out-of-range edits.
        /// </summary>
        private void cmdLeftDispVolume_Action(object sender, SettingControl.LimitsEventArgs le)
        {
            UIManager ui = UIManager.Instance();
            Protocol protocol = Beltetro.Instrument.Instrument.CurrentProtocol;
            protocol.GetCurrProtocolSerobj().SetVolume(InjectorID.Left, (int)this.cmdLeftDispVolume.CurrentValue);
            ui.DispenseVolumeLimitMessage(le);
        }

        /// <summary>
        /// Right-side counterpart of the left volume handler, writing InjectorID.Right.
        /// </summary>
        private void cmdRightDispVolume_Action(object sender, SettingControl.LimitsEventArgs le)
        {
            UIManager ui = UIManager.Instance();
            Protocol protocol = Beltetro.Instrument.Instrument.CurrentProtocol;
            protocol.GetCurrProtocolSerobj().SetVolume(InjectorID.Right, (int)this.cmdRightDispVolume.CurrentValue);
            ui.DispenseVolumeLimitMessage(le);
        }

        /// <summary>
        /// Stores the left speed truncated to int. Unlike the volume handlers, the speed handlers
        /// do not report limits through the UI manager.
        /// </summary>
        private void cmdLeftDispSpeed_Action(object sender, SettingControl.LimitsEventArgs le)
        {
            UIManager ui = UIManager.Instance();
            Protocol protocol = Beltetro.Instrument.Instrument.CurrentProtocol;
            protocol.GetCurrProtocolSerobj().SetDispSpeed(InjectorID.Left, (int)this.cmdLeftDispSpeed.CurrentValue);
        }

        /// <summary>
        /// Right-side counterpart of the left speed handler.
        /// </summary>
        private void cmdRightDispSpeed_Action(object sender, SettingControl.LimitsEventArgs le)
        {
            UIManager ui = UIManager.Instance();
            Protocol protocol = Beltetro.Instrument.Instrument.CurrentProtocol;
            protocol.GetCurrProtocolSerobj().SetDispSpeed(InjectorID.Right, (int)this.cmdRightDispSpeed.CurrentValue);
        }

        /// <summary>
        /// Shows the panel and refreshes the plate selection panel. It then copies the volumes and
        /// speeds of the given protocol into the four editors and finally applies the protocol's
        /// pump index to the buttons and labels.
        /// </summary>
        public void Update(Protocol protocol)
        {
            this.Visible = true;

            this.plateSelectionPanel.UpdatePlateBtn(protocol, false);
            this.plateSelectionPanel.UpdatepFormatSelectionButton();
            this.plateSelectionPanel.UpdateScanningSettings(protocol);
            this.cmdLeftDispVolume.CurrentValue = (float)protocol.GetCurrProtocolSerobj().GetVolume(InjectorID.Left); ;
            this.cmdRightDispVolume.CurrentValue = (float)protocol.GetCurrProtocolSerobj().GetVolume(InjectorID.Right); ;
            this.cmdLeftDispSpeed.CurrentValue = (float)protocol.GetCurrProtocolSerobj().GetDispSpeed(InjectorID.Left); ;
            this.cmdRightDispSpeed.CurrentValue = (float)protocol.GetCurrProtocolSerobj().GetDispSpeed(InjectorID.Right); ;

            // On a 384-well plate both injectors are switched off and disabled, and PumpIndex is
            // reset to 0 on CurrentProtocol. The later call then hides all four editors. On other
            // plates the buttons are re-enabled, but their states come from the stored index.
            if (UIManager.Instance().PlatePad.WellCount == 384)
            {
                this.cmdLeftInjector.State = false;
                this.cmdRightInjector.State = false;
                this.cmdLeftInjector.Enabled = false;
                this.cmdRightInjector.Enabled = false;

                UpdatePumpIndex(cmdLeftInjector.State, cmdRightInjector.State);
            }
            else
            {
                this.cmdLeftInjector.Enabled = true;
                this.cmdRightInjector.Enabled = true;

            }

            UpdateInjectorSettings(protocol.GetCurrProtocolSerobj().PumpIndex);
        }

        /// <summary>
        /// Maps a pump index to button states, editor visibility and labels. Hidden editors get
        /// empty labels. An index outside 0 to 3 matches no case, so the buttons keep their current
        /// states, yet the inject flags below are still written from them.
        /// </summary>
        private void UpdateInjectorSettings(int pumpIndex)
        {
            switch (pumpIndex)
            {
                case 0:
                    cmdLeftInjector.State = false;
                    cmdRightInjector.State = false;
                    this.cmdLeftDispVolume.Visible = false;
                    this.cmdRightDispVolume.Visible = false;
                    this.cmdLeftDispSpeed.Visible = false;
                    this.cmdRightDispSpeed.Visible = false;
                    this.cmdLeftDispVolume.PreLabel = "";
                    this.cmdLeftDispVolume.PostLabel = "";
                    this.cmdLeftDispSpeed.PreLabel = "";
                    this.cmdLeftDispSpeed.PostLabel = "";
                    this.cmdRightDispVolume.PreLabel = "";
                    this.cmdRightDispVolume.PostLabel = "";
                    this.cmdRightDispSpeed.PreLabel = "";
                    this.cmdRightDispSpeed.PostLabel = "";
                    break;
                case 1:
                    cmdLeftInjector.State = true;
                    cmdRightInjector.State = false;
                    this.cmdLeftDispVolume.Visible = true;
                    this.cmdLeftDispSpeed.Visible = true;
                    this.cmdRightDispVolume.Visible = false;
                    this.cmdRightDispSpeed.Visible = false;
                    this.cmdLeftDispVolume.PreLabel = "Volume";
                    this.cmdLeftDispVolume.PostLabel = "µL";
                    this.cmdLeftDispSpeed.PreLabel = "Speed";
                    this.cmdLeftDispSpeed.PostLabel = "µL/sec";
                    this.cmdRightDispVolume.PreLabel = "";
                    this.cmdRightDispVolume.PostLabel = "";
                    this.cmdRightDispSpeed.PreLabel = "";
                    this.cmdRightDispSpeed.PostLabel = "";
                    break;
                case 2:
                    cmdLeftInjector.State = false;
                    cmdRightInjector.State = true;
                    this.cmdLeftDispVolume.Visible = false;
                    this.cmdLeftDispSpeed.Visible = false;
                    this.cmdRightDispSpeed.Visible = true;
                    this.cmdRightDispVolume.Visible = true;
                    this.cmdLeftDispVolume.PreLabel = "";
                    this.cmdLeftDispVolume.PostLabel = "";
                    this.cmdLeftDispSpeed.PreLabel = "";
                    this.cmdLeftDispSpeed.PostLabel = "";
                    this.cmdRightDispVolume.PreLabel = "Volume";
                    this.cmdRightDispVolume.PostLabel = "µL";
                    this.cmdRightDispSpeed.PreLabel = "Speed";
                    this.cmdRightDispSpeed.PostLabel = "µL/sec";
                    break;
                // When both injectors are on, the right editors keep only their units, because the
                // visible left editors on the same rows already show Volume and Speed.
                case 3:
                    cmdLeftInjector.State = true;
                    cmdRightInjector.State = true;
                    this.cmdLeftDispVolume.Visible = true;
                    this.cmdLeftDispSpeed.Visible = true;
                    this.cmdRightDispSpeed.Visible = true;
                    this.cmdRightDispVolume.Visible = true;
                    this.cmdLeftDispVolume.PreLabel = "Volume";
                    this.cmdLeftDispVolume.PostLabel = "µL";
                    this.cmdLeftDispSpeed.PreLabel = "Speed";
                    this.cmdLeftDispSpeed.PostLabel = "µL/sec";
                    this.cmdRightDispVolume.PreLabel = "";
                    this.cmdRightDispVolume.PostLabel = "µL";
                    this.cmdRightDispSpeed.PreLabel = "";
                    this.cmdRightDispSpeed.PostLabel = "µL/sec";
                    break;
            }

            // Inject flags are always written from the final button states, so they stay
            // consistent with PumpIndex for indexes 0 to 3.
            Protocol protocol = Beltetro.Instrument.Instrument.CurrentProtocol;
            protocol.GetCurrProtocolSerobj().SetInject(InjectorID.Left, cmdLeftInjector.State);
            protocol.GetCurrProtocolSerobj().SetInject(InjectorID.Right, cmdRightInjector.State);

            // Repaints the panel, then invalidates each numeric editor and calls Update on it so
            // the new labels and visibility are drawn at once rather than on a later paint.
            this.Refresh();
            this.cmdLeftDispVolume.Invalidate();
            this.cmdLeftDispSpeed.Invalidate();
            this.cmdRightDispVolume.Invalidate();
            this.cmdRightDispSpeed.Invalidate();

            this.cmdLeftDispVolume.Update();
            this.cmdLeftDispSpeed.Update();
            this.cmdRightDispVolume.Update();
            this.cmdRightDispSpeed.Update();
        }

        /// <summary>
        /// If EndSleepMode returns false, the panel only plays the miss sound. Otherwise the
        /// handler does nothing further.
        /// </summary>
        protected void DispensePanel_MouseDown(Object sender, MouseEventArgs e)
        {
            if (Sleep.EndSleepMode() == false)
            {
                // if this mouse down is to end sleep mode, don't pass it on
                Sounds sound = new Sounds();
                sound.Miss();
            }
        }
    }

}
