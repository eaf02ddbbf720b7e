/*
 * Builds a panel with three shaking settings (time, intensity and type) and writes each edit
 * straight into Instrument.CurrentProtocol. Update loads a protocol into the controls, converting
 * the stored shake time from seconds to minutes and mapping intensity and type names to pad
 * indices. The edit handlers do the reverse, storing whole seconds and casting the pad's
 * ActiveIndex back to the enum. The constructor must add the panel to its parent before
 * CreateControls runs, because CreateControls parents both pads to Parent.Parent.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using UIControls;
using Beltetro.Instrument;

namespace Modulus
{
    public class ShakingPanel : Control
    {
        #region Constants
        private const int settingLeft = 200;
        private const int shakeTimeTop = 35;
        private const int shakeIntensityTop = 90;
        private const int shakeTypeTop = 145;
        private const int panelWidth = 520;
        private const int panelHeight = 220;
        private const int controlGap = 5;
        #endregion

        #region Private Members
        private NumberSettingControl cmdShakingTime;
        private SettingControl shakingIntensitySetting;
        private SettingControl shakingTypeSetting;
        private ShakingIntensityPad shakingIntensityPad = new ShakingIntensityPad();
        private ShakingTypePad shakingTypePad = new ShakingTypePad();
        #endregion

        #region Life Cycle

        /// <summary>
        /// The only contructor for this class.
        /// </summary>
        /// <param name="parent">Control to which this control will be added.</param>
        /// <param name="left">Intial x value of this control.</param>
        /// <param name="top">Initial y value of this control.</param>
        public ShakingPanel(Control parent, int left, int top)
        {
            // Added to the parent first because CreateControls reads Parent.Parent for the pads,
            // and Parent would still be null there otherwise.
            parent.Controls.Add(this);
            Top = top;
            Left = left;
            Size = new System.Drawing.Size(panelWidth, panelHeight);
            CreateControls();
            this.MouseDown += new MouseEventHandler(ShakingPanel_MouseDown);
        }

        #endregion

        #region Public Members
        /// <summary>
        /// Write-only property that passes the same flag to all three setting controls.
        /// </summary>
        public bool InActive
        {
            set
            {
                cmdShakingTime.InActive = value;
                shakingIntensitySetting.InActive = value;
                shakingTypeSetting.InActive = value;
            }
        }
        private void CreateControls()
        {
            String preLabel = "Time";
            String postLabel = "min.";
            UIManager manager = UIManager.Instance();
            cmdShakingTime = new NumberSettingControl(manager.NumPad,new Point(settingLeft, shakeTimeTop),preLabel, postLabel);
            cmdShakingTime.EditedAction += new SettingControl.EditedEventHandler(cmdShaking_Action);
            // Time is edited in minutes, 0.1 to 120 in 0.1 steps. The protocol stores seconds, so
            // this spans 6 to 7200 s.
            cmdShakingTime.MinValue = 0.1f;
            cmdShakingTime.MaxValue = 120f;
            cmdShakingTime.StepValue = 0.1f;
            // Shows 30 minutes until Update loads a protocol value.
            cmdShakingTime.CurrentValue = 30;
            this.Controls.Add(cmdShakingTime);

            // Both pads are parented to the panel's grandparent rather than to the panel itself.
            shakingIntensityPad.SetParent(Parent.Parent);
            shakingIntensitySetting = new SettingControl(shakingIntensityPad, new Point(settingLeft, shakeIntensityTop), "Intensity", "", "MediumEnumNormal.png", "MediumEnumDown.png");
            shakingIntensitySetting.EditedAction += new SettingControl.EditedEventHandler(intensitySetting_Action);
            this.Controls.Add(shakingIntensitySetting);
            this.shakingIntensitySetting.BringToFront();

            shakingTypePad.SetParent(Parent.Parent);
            shakingTypeSetting = new SettingControl(shakingTypePad, new Point(settingLeft, shakeTypeTop), "Type", "", "MediumEnumNormal.png", "MediumEnumDown.png");
            shakingTypeSetting.EditedAction += new SettingControl.EditedEventHandler(typeSetting_Action);           
            this.Controls.Add(shakingTypeSetting);
            this.shakingTypeSetting.BringToFront();
        }

        /// <summary>
        /// Updates the current protocol based on the user's selection in the intensity pad.
        /// </summary>
        private void intensitySetting_Action(object sender, SettingControl.LimitsEventArgs le)
        {
            shakingIntensitySetting.Text = shakingIntensityPad.SelectedText();
            Protocol protocol = Instrument.CurrentProtocol;
            // ActiveIndex is cast directly to ShakeIntensities, so the pad's order must match the
            // enum values and the name-to-index switch in Update.
            protocol.GetCurrProtocolSerobj().ShakeIntensity = (ShakeIntensities)shakingIntensityPad.ActiveIndex;
        }
        /// <summary>
        /// Updates the current protocol based on the user's selection in the type pad.
        /// </summary>
        private void typeSetting_Action(object sender, SettingControl.LimitsEventArgs le)
        {
            shakingTypeSetting.Text = shakingTypePad.SelectedText();
            Protocol protocol = Instrument.CurrentProtocol;
            protocol.GetCurrProtocolSerobj().ShakeType = (ShakeTypes)shakingTypePad.ActiveIndex;
        }
        /// <summary>
        /// Sets visibility as true and updates the shaking time, intensity and type controls.
        /// </summary>
        /// <param name="protocol">Protocol object used to update the GUI.</param>
        public void Update(Protocol protocol)
        {
            Visible = true;
            {
                // Converts stored seconds to minutes for display, e.g. 90 s shows as 1.5.
                cmdShakingTime.CurrentValue = protocol.GetCurrProtocolSerobj().ShakeTime / 60.0f;

                shakingIntensitySetting.Text = protocol.GetCurrProtocolSerobj().ShakeIntensity.ToString();
                // An intensity name with no case here leaves the pad's ActiveIndex unchanged.
                switch (shakingIntensitySetting.Text)
                {
                    case "Low":
                        shakingIntensityPad.ActiveIndex = 0;
                        break;
                    case "Medium":
                        shakingIntensityPad.ActiveIndex = 1;
                        break;
                    case "High":
                        shakingIntensityPad.ActiveIndex = 2;
                        break;
                    case "Variable":
                        shakingIntensityPad.ActiveIndex = 3;
                        break;
                }
                shakingTypeSetting.Text = protocol.GetCurrProtocolSerobj().ShakeType.ToString();
                // As with intensity, a type name with no case leaves the pad's ActiveIndex
                // unchanged.
                switch (shakingTypeSetting.Text)
                {
                    case "Linear":
                        shakingTypePad.ActiveIndex = 0;
                        break;
                    case "Orbital":
                        shakingTypePad.ActiveIndex = 1;
                        break;
                }
                UpdateDisplay();
            }            
        }
        #endregion

        #region Private Members
        private void UpdateDisplay()
        {
            cmdShakingTime.Visible = true;
        }

        #endregion

        #region Events handlers

        private void cmdShaking_Action(object sender, SettingControl.LimitsEventArgs le)
        {
            UIManager manager = UIManager.Instance();
            Protocol protocol = Instrument.CurrentProtocol;
            // Converts minutes back to whole seconds, e.g. 1.5 min gives 90 and 0.1 min gives 6.
            // Convert.ToInt16 rounds to the nearest integer, and the 120-minute maximum gives
            // 7200.
            protocol.GetCurrProtocolSerobj().ShakeTime = (int)Convert.ToInt16(cmdShakingTime.CurrentValue * 60.0f);

            // TimeLimitMessage receives the limits event after the value has been stored.
            manager.TimeLimitMessage(le);
        }
        #endregion

        protected void ShakingPanel_MouseDown(Object sender, MouseEventArgs e)
        {
            // Plays the miss sound when EndSleepMode returns false. A true result leaves the click
            // silent.
            if (Sleep.EndSleepMode() == false)
            {
                Sounds sound = new Sounds();
                sound.Miss();
            }
        }
    }
}
