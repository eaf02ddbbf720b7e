/*
 * A plate-layout pad for choosing a curve fit, marking wells as blanks, unknowns, standards,
 * samples or replicates, and editing per-group values for the selected wells. The constructor
 * builds a bottom panel and a right-hand strip of controls and hooks the plate's mouse events.
 * ShowPad applies the stored fit and snapshots the plate and controls into the orig fields; cancel
 * restores that snapshot and then runs cmdOK_Action, while Close validates, takes a new snapshot
 * and sets ApplySelectionToAllSteps. The cfType field, set by curveFitSetting_Action, decides
 * which controls ShowHideControls shows and how Plate_MouseDownEvent reacts to a click. Every read
 * of the current well uses SelectionPlate.PlateWells.AllWells at [Left, Top], the selection's
 * first corner.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Modulus;

namespace UIControls
{
    /// <summary>
    /// Builds on PlatePad, from which it takes SelectionPlate, SkinPanel, WellCount, NormalArt,
    /// DownArt, EmptyMap, cmdApplySelection, cmdOK_Action and IsApplySelectionToAllStepsChecked.
    /// </summary>
    public class PlatePadCurveFit : PlatePad
    {
        /// <summary>
        /// Groups the curve-fit pad choices into four control layouts: curveFitSetting_Action maps
        /// index 0 to Measurement, 8 to FourParameterDose, 9 to OD and 1 to 7 to Other.
        /// </summary>
        private enum CFType
        {
            Measurement,
            OD,
            FourParameterDose,
            Other
        };

        /// <summary>
        /// The strip buttons are placed in pairs: cmdSample and cmdStandard share (20, 145), and
        /// cmdReplicate and cmdUnknown share (20, 195). In every fit type ShowHideControls leaves
        /// at most one button of each pair visible.
        /// </summary>
        private PlainButton cmdBlank;
        private PlainButton cmdUnknown;
        private PlainButton cmdStandard;
        private PlainButton cmdClear;
        private PlainButton cmdSample;
        private PlainButton cmdReplicate;
        /// <summary>
        /// Assigned in the constructor, with the artwork chosen by the regional decimal separator;
        /// it must exist before CreateCFPanel, because the number controls are built around it.
        /// </summary>
        private NumPad numPad;
        private KeySettingControl cmdSampleGroupId;
        private KeySettingControl cmdGroupId;
        private KeySettingControl cmdUnits;
        /// <summary>
        /// Labelled "PathLen", but its edits are written to WellParams.volume, and cmdVolume_Action
        /// clamps them to the range 0.05 to 1.0.
        /// </summary>
        private NumberSettingControl cmdVolume;
        private NumberSettingControl cmdConcDil;
        /// <summary>
        /// cmdExtCoeffManual, extCoeffSetting and cmdSampleGroupId all sit at (480, 5) in cfPanel.
        /// Visibility decides which one the user sees: the fit type, and in OD mode the Manual
        /// check box.
        /// </summary>
        private NumberSettingControl cmdExtCoeffManual;
        private System.Windows.Forms.CheckBox chkExtCoeffManual;
        private SettingControl extCoeffSetting;
        private SettingControl curveFitSetting;

        /// <summary>
        /// One keyPad serves cmdGroupId, cmdUnits and cmdSampleGroupId; the ext-coeff and curve-fit
        /// pads each serve a single setting control.
        /// </summary>
        private KeyPad keyPad = new KeyPad();
        private ExtCoeffPad extCoeffPad = new ExtCoeffPad();
        private CurveFitPad curveFitPad = new CurveFitPad();
        /// <summary>
        /// The sample group name shown when a sample well was last clicked; cmdSampleGroupId_Action
        /// passes it as the old name for EditSampleGroup.
        /// </summary>
        private string prevSampleGroupId;
        /// <summary>
        /// Name of the last accepted fit. It lets a repeated choice be skipped, and
        /// WarnCurveFitReset puts it back on the display when the user cancels.
        /// </summary>
        private string prevCurveFit;

        private System.Windows.Forms.Panel cfPanel;
        private System.Windows.Forms.Panel cfStrip;

        //cf panel configuration
        private const int cfPanelLeft = 0;
        /// <summary>
        /// 375 + 105 = 480, which is the pad Height set in UpdatePlate, so the panel fills the
        /// bottom of the pad. Its width of 638 fits within the 650-pixel pad.
        /// </summary>
        private const int cfPanelTop = 375;
        private const int cfPanelWidth = 638;
        private const int cfPanelHeight = 105;

        //cf strip
        private const int cfStripLeft = 560;
        /// <summary>
        /// 40 + 335 = 375, so the strip ends exactly where cfPanel begins; it starts at x = 560 on
        /// the right side of the pad.
        /// </summary>
        private const int cfStripTop = 40;
        private const int cfStripWidth = 80;
        private const int cfStripHeight = 335;

        /// <summary>
        /// True only while ShowPad runs. It lets curveFitSetting_Action apply the stored fit
        /// without the reset warning and without returning early when the fit is unchanged.
        /// </summary>
        private bool initialLoad = true;
        /// <summary>
        /// Set by cmdCancel_Action just before it calls cmdOK_Action, and cleared by ShowPad. Close
        /// reads it to skip validation and to leave ApplySelectionToAllSteps false.
        /// </summary>
        private bool canceling = false;

        /// <summary>
        /// Written into cmdVolume with ToString(), so it follows the current culture's decimal
        /// separator, for example "0,28" where a comma is used.
        /// </summary>
        internal const float DefaultVolumeValue = 0.28f;

        /// <summary>
        /// Starts as Measurement, the enum's default member, until curveFitSetting_Action assigns
        /// it.
        /// </summary>
        private CFType cfType;

        /// <summary>
        /// Written only in Close. It is true only when the pad closes without canceling and the
        /// inherited apply-to-all check is set.
        /// </summary>
        public bool ApplySelectionToAllSteps
        {
            get { return applySelectionToAllSteps; }
            private set { applySelectionToAllSteps = value; }
        }
        private bool applySelectionToAllSteps;

        /// <summary>
        /// Snapshot written by SaveOrigValues and read by cmdCancel_Action. origWells is
        /// reallocated by ShowPad with dimensions [Cols, Rows], matching the [column, row] indexing
        /// of AllWells.
        /// </summary>
        private Well[,] origWells;
        private string origCurveFit;
        private string origWellMap;
        private string origGroupId;
        private string origUnits;
        private string origSampleGroupId;
        private string origConcDil;
        private string origVolume;
        /// <summary>
        /// Holds either the manual number or the preset name, depending on origExtCoeffManual.
        /// Cancel writes it back into both ext-coeff controls.
        /// </summary>
        private string origCoeffSetting;
        private bool origExtCoeffManual;
        /// <summary>
        /// Group name loaded by SetGroup. cmdGroupId_Action restores it when the typed name is out
        /// of limits.
        /// </summary>
        private string previousName;
        /// <summary>
        /// The steps run in a fixed order: the pads are parented, the plate events are hooked, and
        /// then the panels are created. curveFitSetting and cmdUnits are used only after
        /// CreateCFPanel has built them; touching them earlier would throw a
        /// NullReferenceException.
        /// </summary>
        public PlatePadCurveFit()
            : base()
        {
            // A comma separator selects the regional numpad artwork. The third argument is true in
            // both cases.
            if (Modulus.RegionalSettings.IsCommaSeperator)
            {
                this.numPad = new NumPad("NumPadNormalRegional.png", "NumPadDownRegional.png", true);
            }
            else
            {
                this.numPad = new NumPad("NumPadNormal.png", "NumPadDown.png", true);
            }
            ScreenLocation = new Point(0, 0);

            numPad.SetParent(this);
            keyPad.SetParent(this);
            extCoeffPad.SetParent(this);
            curveFitPad.SetParent(this);

            // MouseDown loads the group panel from the well at the selection corner. MouseMove
            // disables the group controls and clears them on every move event.
            Plate.MouseDownEvent += new Plate.MouseDownEventHandler(Plate_MouseDownEvent);
            Plate.MouseMoveEvent += new Plate.MouseMoveEventHandler(Plate_MouseMoveEvent);

            CreateCFPanel();
            CreateCFStrip();

            curveFitSetting.Text = SelectionPlate.CurveFit;

            cmdUnits.Text = SelectionPlate.Units;
            prevCurveFit = SelectionPlate.CurveFit;

            // The inherited apply-selection control is shown on this pad; Close later reads
            // IsApplySelectionToAllStepsChecked.
            this.cmdApplySelection.Visible = true;
        }

        /// <summary>
        /// Plate has been selected. This function will be called to get
        /// the pad ready for users input.
        /// </summary>
        public override void ShowPad()
        {
            base.ShowPad();

            // initialLoad must be true before curveFitSetting_Action runs below, so that applying
            // the stored fit neither prompts for a reset nor returns early.
            initialLoad = true;
            canceling = false;

            // A fresh array is allocated on each show, so SaveOrigValues fills storage sized for
            // the current plate format.
            origWells = new Well[SelectionPlate.PlateWells.Cols, SelectionPlate.PlateWells.Rows];

            // An empty stored fit is shown as "Measurement", but the action is not called. cfType
            // and SelectionPlate.CurveFit therefore keep their current values.
            if (SelectionPlate.CurveFit.Equals(""))
            {
                curveFitSetting.Text = "Measurement";
                curveFitPad.SetRadio(curveFitSetting.Text);
            }
            else
            {
                curveFitSetting.Text = SelectionPlate.CurveFit;
                curveFitPad.SetRadio(curveFitSetting.Text);
                // With initialLoad set, this call sets cfType and the Conc. label, clears the
                // group fields and stores the fit, without showing a dialog.
                curveFitSetting_Action(this, null);
            }
            prevCurveFit = curveFitSetting.Text;
            cmdUnits.Text = SelectionPlate.Units;

            // The snapshot is taken after the fit is applied, so a cancel returns to the state the
            // pad opened with.
            SaveOrigValues();

            // The selection rectangle covers the whole plate: Left and Top are 0, Right is Cols
            // and Bottom is Rows. UnsetGroup below therefore reads well [0, 0] to choose between
            // "blank" and an empty name.
            SelectionPlate.PlateWells.Left = 0;
            SelectionPlate.PlateWells.Top = 0;
            SelectionPlate.PlateWells.Right = SelectionPlate.PlateWells.Cols;
            SelectionPlate.PlateWells.Bottom = SelectionPlate.PlateWells.Rows;

            // The sample group box stays disabled until Plate_MouseDownEvent finds a sample well
            // in four-parameter mode; EnableDisableControls never touches it.
            cmdSampleGroupId.Enabled = false;
            EnableDisableControls(false);
            keyPad.NewLocation = new Point(0, 120);

            ShowHideControls();
            EnableDisableControls(false);
            UnsetGroup();

            // Cleared so that any later change of fit goes through the reset warning.
            initialLoad = false;
        }

        /// <summary>
        /// Based on number of wells to be used for the plate, this function
        /// changes other appropriate items including the artwork and wells.
        /// </summary>
        /// <param name="pFormat">6, 12, 24, 48, 96, 384</param>
        public override void UpdatePlate(Int32 pFormat)
        {
            
            // The pad is a fixed 650 by 480 pixels for every format. Each format sets its own
            // artwork, plate size, WellCount and EmptyMap. Any other value throws
            // InvalidOperationException before the skin is changed. The EmptyMap strings match the
            // ones ResetMap writes for the same format.
            Width = 650;
            Height = 480;

            BackColor = Color.Silver;

            switch (pFormat)
            {
                case 6:
                    NormalArt = "PlatePad6Normal.png";
                    DownArt = "PlatePad6Down.png";
                    SelectionPlate.Size = new Size(492, 342);
                    SelectionPlate.WellCount = 6;
                    EmptyMap = "00";
                    break;
                case 12:
                    NormalArt = "PlatePad12Normal.png";
                    DownArt = "PlatePad12Down.png";
                    SelectionPlate.Size = new Size(495, 340);
                    SelectionPlate.WellCount = 12;
                    EmptyMap = "000";
                    break;
                case 24:
                    NormalArt = "PlatePad24Normal.png";
                    DownArt = "PlatePad24Down.png";
                    SelectionPlate.Size = new Size(490, 340);
                    SelectionPlate.WellCount = 24;
                    EmptyMap = "00000000";
                    break;
                case 48:
                    NormalArt = "PlatePad48Normal.png";
                    DownArt = "PlatePad48Down.png";
                    SelectionPlate.Size = new Size(495, 343);
                    SelectionPlate.WellCount = 48;
                    EmptyMap = "000000000000";
                    break;
                case 96:
                    NormalArt = "PlatePadNormal.png";
                    DownArt = "PlatePadDown.png";
                    SelectionPlate.Size = new Size(495, 343);
                    SelectionPlate.WellCount = 96; 
                    EmptyMap = "000000000000000000000000";
                    break;
                case 384:
                    NormalArt = "PlatePad384Normal.png";
                    DownArt = "PlatePad384Down.png";
                    SelectionPlate.Size = new Size(500, 340);
                    SelectionPlate.WellCount = 384; 
                    EmptyMap = "000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000";
                    break;
                default:
                    throw new InvalidOperationException("Invalid plate format");
            } 
            // The skin is changed only after the switch, so the artwork names picked above are
            // applied and then shared with the plate.
            this.SkinPanel.ChangePanel(NormalArt, DownArt);
            SelectionPlate.Skin = this.SkinPanel;
         
        }

        private void CreateCFPanel()
        {
            // The setting controls must exist before they are added to the panel. BringToFront
            // places the panel above the plate artwork.
            CreateCFPanelButtons();

            cfPanel = new System.Windows.Forms.Panel();
            cfPanel.Location = new System.Drawing.Point(cfPanelLeft, cfPanelTop);
            cfPanel.Size = new System.Drawing.Size(cfPanelWidth, cfPanelHeight);
            cfPanel.BackColor = Color.Silver;

            cfPanel.Controls.Add(cmdVolume);
            cfPanel.Controls.Add(cmdConcDil);
            cfPanel.Controls.Add(cmdGroupId);
            cfPanel.Controls.Add(cmdUnits);
            cfPanel.Controls.Add(cmdExtCoeffManual);
            cfPanel.Controls.Add(cmdSampleGroupId);
            cfPanel.Controls.Add(extCoeffSetting);
            cfPanel.Controls.Add(curveFitSetting);
            cfPanel.Controls.Add(chkExtCoeffManual);

            Controls.Add(cfPanel);
            cfPanel.BringToFront();
        }

        private void CreateCFStrip()
        {
            // CreateCFStripButtons first adds each button to the pad's own Controls. Adding a
            // control to cfStrip.Controls in WinForms moves it out of its previous parent, so the
            // buttons end up in the strip, and their points such as (20, 145) are relative to the
            // strip.
            CreateCFStripButtons();

            cfStrip = new System.Windows.Forms.Panel();
            cfStrip.Location = new System.Drawing.Point(cfStripLeft, cfStripTop);
            cfStrip.Size = new System.Drawing.Size(cfStripWidth, cfStripHeight);

            cfStrip.BackColor = Color.Silver;

            cfStrip.Controls.Add(cmdBlank);
            cfStrip.Controls.Add(cmdUnknown);
            cfStrip.Controls.Add(cmdStandard);
            cfStrip.Controls.Add(cmdSample);
            cfStrip.Controls.Add(cmdReplicate);
            cfStrip.Controls.Add(cmdClear);

            Controls.Add(cfStrip);
            cfStrip.BringToFront();
        }

        private void CreateCFPanelButtons()
        {
            // Because ClosePadOnEdit is set, the curve-fit pad closes on a pick, and
            // curveFitSetting_Action then does the work.
            curveFitSetting = new SettingControl(curveFitPad, new Point(70, 5), "Fit", "", "LargeEnumNormal.png", "LargeEnumDown.png");
            curveFitSetting.EditedAction += new SettingControl.EditedEventHandler(curveFitSetting_Action);
            curveFitSetting.ClosePadOnEdit = true;
            curveFitSetting.Notify = false;
            curveFitSetting.BringToFront();

            cmdGroupId = new KeySettingControl(keyPad, new Point(280, 5), "Name", "", "MediumEnumNormal.png", "MediumEnumDown.png", false);
            cmdGroupId.Text = "";
            cmdGroupId.ClosePadOnEdit = true;
            cmdGroupId.Notify = false;
            // cmdGroupId_Action treats e.OutOfLimits as the case of this reserved name, then
            // reverts the text and shows a warning.
            cmdGroupId.ForbiddenValue = "blank";
            cmdGroupId.EditedAction += new SettingControl.EditedEventHandler(cmdGroupId_Action);
            cmdGroupId.BringToFront();

            cmdUnits = new KeySettingControl(keyPad, new Point(480, 67), "Units", "", "MediumEnumNormal.png", "MediumEnumDown.png", false);
            cmdUnits.Text = "";
            cmdUnits.ClosePadOnEdit = true;
            cmdUnits.Notify = false;
            cmdUnits.EditedAction += new SettingControl.EditedEventHandler(cmdUnits_Action);
            cmdUnits.BringToFront();

            cmdSampleGroupId = new KeySettingControl(keyPad, new Point(480, 5), "Group", "", "MediumEnumNormal.png", "MediumEnumDown.png", false);
            cmdSampleGroupId.Text = "";
            cmdSampleGroupId.ClosePadOnEdit = true;
            cmdSampleGroupId.Notify = false;
            cmdSampleGroupId.EditedAction += new SettingControl.EditedEventHandler(cmdSampleGroupId_Action);
            cmdSampleGroupId.BringToFront();

            cmdConcDil = new NumberSettingControl(numPad, new Point(70, 50), "Conc.", "", "LargeEnumNormal.png", "LargeEnumDown.png");
            cmdConcDil.EditedAction += new SettingControl.EditedEventHandler(cmdConcDil_Action);
            cmdConcDil.ClosePadOnEdit = true;
            cmdConcDil.Notify = false;
            // Concentration or dilution accepts up to 1e9, in steps of 1e-7, with 7 decimals and 9
            // digits.
            cmdConcDil.MaxValue = 1000000000.0F;
            cmdConcDil.StepValue = 0.0000001F;
            cmdConcDil.DecimalLength = 7;
            cmdConcDil.NumberLength = 9;
            cmdConcDil.BringToFront();
            
            cmdVolume = new NumberSettingControl(numPad, new Point(305, 50), "PathLen", "", "MediumEnumNormal.png", "MediumEnumDown.png");
            cmdVolume.EditedAction += new SettingControl.EditedEventHandler(cmdVolume_Action);
            cmdVolume.ClosePadOnEdit = true;
            cmdVolume.Notify = false;
            // Only the step is set here; cmdVolume_Action enforces the 0.05 to 1.0 range after
            // each edit.
            cmdVolume.StepValue = 0.001F;
            cmdVolume.BringToFront();

            cmdExtCoeffManual = new NumberSettingControl(numPad, new Point(480, 5), "Ext.Coeff", "", "MediumEnumNormal.png", "MediumEnumDown.png");
            cmdExtCoeffManual.EditedAction += new SettingControl.EditedEventHandler(cmdExtCoeffManual_Action);
            cmdExtCoeffManual.ClosePadOnEdit = true;
            cmdExtCoeffManual.Notify = false;
            // The range for the manual coefficient, 0.001 to 5.0, is enforced in
            // cmdExtCoeffManual_Action, not by the control.
            cmdExtCoeffManual.StepValue = 0.001F;
            cmdExtCoeffManual.BringToFront();

            extCoeffSetting = new SettingControl(extCoeffPad, new Point(480, 5), "Ext.Coeff", "", "MediumEnumNormal.png", "MediumEnumDown.png");
            extCoeffSetting.EditedAction += new SettingControl.EditedEventHandler(extCoeffSetting_Action);
            extCoeffSetting.ClosePadOnEdit = true;
            extCoeffSetting.Notify = false;
            extCoeffSetting.BringToFront();

            chkExtCoeffManual = new System.Windows.Forms.CheckBox();
            // Location (560 - 80, 40) = (480, 40) and size (80, 335 - 305) = (80, 30). The check
            // box therefore sits in cfPanel just below the ext-coeff controls at (480, 5).
            chkExtCoeffManual.Location = new System.Drawing.Point(cfStripLeft - 80, cfStripTop);
            chkExtCoeffManual.Name = "chkExtCoeffManual";
            chkExtCoeffManual.Size = new System.Drawing.Size(cfStripWidth, cfStripHeight - 305);
            chkExtCoeffManual.Text = "Manual";
            chkExtCoeffManual.Click += new System.EventHandler(this.chkExtCoeffManual_Click);
            chkExtCoeffManual.BringToFront();
        }

        private void CreateCFStripButtons()
        {
            cmdSample = new PlainButton(new Point(20, 145), "SampleNormal.png", "SampleDown.png", "", new EventHandler(cmdSample_Action));
            Controls.Add(cmdSample);
            cmdSample.BringToFront();

            cmdStandard = new PlainButton(new Point(20, 145), "StandardNormal.png", "StandardDown.png", "", new EventHandler(cmdStandard_Action));
            Controls.Add(cmdStandard);
            cmdStandard.BringToFront();

            cmdReplicate = new PlainButton(new Point(20, 195), "RepBtnNormal.png", "RepBtnDown.png", "", new EventHandler(cmdReplicate_Action));
            Controls.Add(cmdReplicate);
            cmdReplicate.BringToFront();

            cmdUnknown = new PlainButton(new Point(20, 195), "UnknownNormal.png", "UnknownDown.png", "", new EventHandler(cmdUnknown_Action));
            Controls.Add(cmdUnknown);
            cmdUnknown.BringToFront();

            cmdBlank = new PlainButton(new Point(20, 245), "BlankBtnNormal.png", "BlankBtnDown.png", "", new EventHandler(cmdBlank_Action));
            Controls.Add(cmdBlank);
            cmdBlank.BringToFront();

            cmdClear = new PlainButton(new Point(20, 295), "ClearBtnNormal.png", "ClearBtnDown.png", "", new EventHandler(cmdClear_Action));
            Controls.Add(cmdClear);
            cmdClear.BringToFront();
        }

        private void cmdBlank_Action(Object sender, EventArgs e)
        {
            // Marks the selected wells as reference with a fixed index of 1. No counter changes,
            // and the group panel is not refreshed.
            SelectionPlate.PlateWells.MarkWells(SelectState.reference, 1, false, 0);
            
        }

        private void cmdUnknown_Action(Object sender, EventArgs e)
        {
            // The counter, shade and panel refresh happen only when MarkWells returns true, so
            // numbering advances only for a mark that succeeded.
            if (SelectionPlate.PlateWells.MarkWells(SelectState.unknown, SelectionPlate.UnknownCounter, false, 0))
            {
                SelectionPlate.IncrementUnknownCounter();
                SelectionPlate.PlateWells.ChangeUnknownShade();
                Plate_MouseDownEvent();
            }
        }

        private void cmdStandard_Action(Object sender, EventArgs e)
        {
            if (SelectionPlate.PlateWells.MarkWells(SelectState.standard, SelectionPlate.StandardCounter, false, 0))
            {
                SelectionPlate.IncrementStandardCounter();
                SelectionPlate.PlateWells.ChangeStandardShade();
                Plate_MouseDownEvent();
            }
        }

        private void cmdClear_Action(Object sender, EventArgs e)
        {
            // ClearWells takes the bounds in Top, Left, Bottom, Right order, unlike the [Left,
            // Top] indexing used for AllWells.
            SelectionPlate.PlateWells.ClearWells(SelectionPlate.PlateWells.Top,
                SelectionPlate.PlateWells.Left,SelectionPlate.PlateWells.Bottom,
                SelectionPlate.PlateWells.Right);

            // When the clear leaves the plate empty, the counters and shades reset, so the next
            // group marked is numbered 1 again.
            if (SelectionPlate.PlateWells.GetPlateSelection() == PlateSelection.empty)
            {
                ResetCounters();
            }
            ShowSelection(SelectionPlate.PlateWells.GetPlateSelection());

        }

        private void cmdConcDil_Action(object sender, SettingControl.LimitsEventArgs le)
        {
            // The text box is set to the string EditGroup returns, so it shows the value as the
            // model stored it.
            cmdConcDil.Text = SelectionPlate.PlateWells.EditGroup(WellParams.concDil, cmdConcDil.Text, 0.0f);
        }

        private void cmdVolume_Action(object sender, SettingControl.LimitsEventArgs le)
        {
            // Clamps the input, for example 1.5 to "1.0" and 0.01 to "0.05". Each text is built
            // with the regional separator because Convert.ToSingle parses with the current
            // culture.
            if (Convert.ToSingle(cmdVolume.Text) > 1.0f)
            {
                cmdVolume.Text = "1" + RegionalSettings.DecimalSeperator + "0";
            }
            if (Convert.ToSingle(cmdVolume.Text) < 0.05)
            {
                cmdVolume.Text = "0" + RegionalSettings.DecimalSeperator + "05";
            }
            SelectionPlate.PlateWells.EditGroup(WellParams.volume, cmdVolume.Text, 0.0f);
        }

        
        private void cmdGroupId_Action(object sender, SettingControl.LimitsEventArgs e)
        {
            //Do not allow user to name a group "Blank" if it already exists because
            //the "Blank" name is reserved for internal use
            if (e.OutOfLimits)
            {
                // The forbidden name is replaced by the name loaded in SetGroup before EditGroup
                // runs, so the group is written back under its earlier name.
                cmdGroupId.Text = previousName;
            }

            // The value found for this group name is passed as EditGroup's third argument along
            // with the new name.
            float concDil = SelectionPlate.PlateWells.FindConcDilForGroupId(cmdGroupId.Text);
            SelectionPlate.PlateWells.EditGroup(WellParams.standardReplicateGroupId, cmdGroupId.Text, concDil);

            // Reloads the panel from the edited well before the warning dialog opens.
            Plate_MouseDownEvent();

            if (e.OutOfLimits)
            {
                Dialog d = new Dialog("Dialog.png");
                DialogFrm dialog = new DialogFrm(d);
                dialog.MessageIcon = MessageBoxIcon.Hand;
                dialog.Show("Group Name", "This name is reserved for internal use. Please try different name", -1, DialogButtons.OK, null);
            }
        }

        private void cmdUnits_Action(Object sender, EventArgs e)
        {
            // Units are stored on the plate itself, not through EditGroup, so they are not tied to
            // the selected group.
            SelectionPlate.Units = cmdUnits.Text;
        }

        private void cmdExtCoeffManual_Action(object sender, EventArgs e)
        {
            // Clamps the input, for example 7 to "5.0" and 0 to "0.001", using the regional
            // separator so the text parses again.
            if (Convert.ToSingle(cmdExtCoeffManual.Text) > 5.0f)
            {
                cmdExtCoeffManual.Text = "5" + RegionalSettings.DecimalSeperator + "0";
            }
            if (Convert.ToSingle(cmdExtCoeffManual.Text) < 0.001)
            {
                cmdExtCoeffManual.Text = "0" + RegionalSettings.DecimalSeperator + "001";
            }
            SelectionPlate.PlateWells.EditGroup(WellParams.extCoeff, cmdExtCoeffManual.Text, 0.0f);
        }

        /// <summary>
        /// Update the model
        /// </summary>
        private void cmdSampleGroupId_Action(Object sender, EventArgs e)
        {
            //Update the model
            SelectionPlate.PlateWells.EditSampleGroup(prevSampleGroupId, cmdSampleGroupId.Text);
        }

        private void extCoeffSetting_Action(Object sender, EventArgs e)
        {
            // Maps pad indices 0 to 3 to preset names. Any other index leaves the text unchanged,
            // and that text is still written to the group.
            switch (extCoeffPad.ActiveIndex)
            {
                case 0: extCoeffSetting.Text = "dsDNA";
                    break;
                case 1: extCoeffSetting.Text = "RNA";
                    break;
                case 2: extCoeffSetting.Text = "ssDNA";
                    break;
                case 3: extCoeffSetting.Text = "Protein";
                    break;
            }
            SelectionPlate.PlateWells.EditGroup(WellParams.extCoeff, extCoeffSetting.Text, 0.0f);
        }

        private void curveFitSetting_Action(Object sender, EventArgs e)
        {
            bool flag = true;
            String curveFit = curveFitPad.GetCurveFit(curveFitPad.ActiveIndex);

            // After loading, picking the fit already in use does nothing. During ShowPad it
            // continues, so that cfType and the fields are set.
            if (!initialLoad && curveFit.Equals(prevCurveFit))  //nothing to do
            {
                return;
            }

            // In each branch a declined warning returns at once. cfType, prevCurveFit and
            // SelectionPlate.CurveFit then stay unchanged, and WarnCurveFitReset has already
            // restored the displayed fit.
            switch (curveFitPad.ActiveIndex)
            {
                case 0: //"Measurement"
                    if (!initialLoad)
                    {
                        flag = ReInitialize();
                    }
                    if (!flag) return;
                    cfType = CFType.Measurement;
                    break;

                case 1: //sigmoidal 5PL Calc
                case 2: //sigmoidal 4PL Calc
                case 3: //linear power fit Calc
                case 4: //linear no intercept Calc
                case 5: //linear fit Calc
                case 6: //power  Calc
                case 7: //Quadratic Calc
                    // Moving between two fits in indices 1 to 7, for example linear to quadratic,
                    // skips the reset because the layout stays Other. Arriving from any other type
                    // asks for confirmation first.
                    if (!initialLoad && cfType != CFType.Other)
                    {
                        flag = ReInitialize();
                    }
                    if (!flag) return;
                    cmdConcDil.PreLabel = "Conc.";
                    cfType = CFType.Other;
                    break;
                case 8: //Four Parameter Calc
                    if (!initialLoad)
                    {
                        flag = ReInitialize();
                    }
                    if (!flag) return;
                    cmdConcDil.PreLabel = "Dose";
                    cfType = CFType.FourParameterDose;
                    break;

                case 9: //OD
                    if (!initialLoad)
                    {
                        flag = ReInitialize();
                    }
                    if (!flag) return;
                    cmdConcDil.PreLabel = "Dilution";
                    cfType = CFType.OD;
                    break; ;

            }
            // An index outside 0 to 9 matches no case and reaches this point with cfType
            // unchanged.
            curveFitSetting.Text = curveFit;
            curveFitSetting.Refresh();

            //Clear fields for Measurement, OD and FourParameter
            cmdSampleGroupId.Text = "";
            cmdGroupId.Text = "";
            cmdExtCoeffManual.Text = "";
            // Clearing the fields here mirrors UnsetGroup, so every fit starts with an empty name,
            // concentration "0" and the default volume.
            cmdVolume.Text = DefaultVolumeValue.ToString();
            cmdConcDil.Text = "0";
            extCoeffSetting.Text = "";
            chkExtCoeffManual.Checked = false;

            cmdSampleGroupId.Refresh();
            cmdGroupId.Refresh();
            cmdExtCoeffManual.Refresh();
            cmdVolume.Refresh();
            cmdConcDil.Refresh();
            extCoeffSetting.Refresh();
            chkExtCoeffManual.Refresh();

            ShowHideControls();
            // prevCurveFit and the plate's fit are updated last, only after a change has been
            // accepted.
            prevCurveFit = curveFitPad.GetCurveFit(curveFitPad.ActiveIndex);
            SelectionPlate.CurveFit = curveFitSetting.Text;
        }

        private bool WarnCurveFitReset()
        {
            bool flag = false;
            Dialog d = new Dialog("Dialog.png");
            DialogFrm dialog = new DialogFrm(d);
            dialog.MessageIcon = MessageBoxIcon.Question;
            // DialogResult is read after Show returns. Any result other than Cancel counts as
            // consent to the reset.
            dialog.Show("Curve Fit change", "Changing curve fit will reset the wellmap", -1, DialogButtons.OKCancel, null); 

            if (dialog.DialogResult == System.Windows.Forms.DialogResult.Cancel)
            {
                //go back to previous curve fit
                curveFitSetting.Text = prevCurveFit;
                curveFitSetting.Refresh();
                // On cancel, the text and the pad radio are both set back to prevCurveFit so the
                // two stay in step.
                curveFitPad.SetRadio(curveFitSetting.Text);
                flag = false;
            }
            else
            {
                flag = true;
            }
            return flag;
        }

        /// <summary>
        /// The Sample command button was pressed. 
        /// </summary>
        private void cmdSample_Action(Object sender, EventArgs e)
        {
            //fill the Samples with numbers
            if (SelectionPlate.PlateWells.MarkWells(SelectState.standard,
                SelectionPlate.SampleCounter, true, SelectionPlate.LastSampleColorIndex))
            {
                // The color index is advanced before ChangeSampleShade reads LastSampleColorIndex,
                // so the shade uses the new index. Unlike the other mark buttons, this one does
                // not refresh the group panel.
                SelectionPlate.IncrementSampleCounter();
                SelectionPlate.IncrementSampleColorIndex();
                SelectionPlate.PlateWells.ChangeSampleShade(SelectionPlate.LastSampleColorIndex);
            }
        }

        /// <summary>
        /// The Replicate command button was pressed. 
        /// </summary>
        private void cmdReplicate_Action(Object sender, EventArgs e)
        {
            //fill the Standards with numbers
            if (SelectionPlate.PlateWells.MarkWellsReplicate(
                SelectionPlate.PlateWells.Top, SelectionPlate.PlateWells.Left,
                SelectionPlate.PlateWells.Bottom, SelectionPlate.PlateWells.Right,
                SelectionPlate.StandardCounter, cmdSampleGroupId.Text))
            {
                // MarkWellsReplicate receives the selection bounds and the current sample group
                // text. Only a success advances the standard counter and reloads the panel.
                SelectionPlate.IncrementStandardCounter();
                Plate_MouseDownEvent();
            }

        }

        private bool ReInitialize()
        {
            // Only after the user confirms are the map, counters, shades and group panel reset. A
            // cancel returns false and leaves them as they are.
            if (WarnCurveFitReset())
            {
                ResetMap();
                ResetCounters();
                EnableDisableControls(false);
                UnsetGroup();
                return true;
            }
            else return false;
        }

        private void ResetMap()
        {
            // Uses the same zero strings as UpdatePlate's EmptyMap for each format. An unlisted
            // WellCount leaves the map unchanged but still redraws the plate.
            switch (WellCount)
            {
                case 6:
                    SelectionPlate.ResetWellMap = "00";
                    break;
                case 12:
                    SelectionPlate.ResetWellMap = "000";
                    break;
                case 24:
                    SelectionPlate.ResetWellMap = "00000000";
                    break;
                case 48:
                    SelectionPlate.ResetWellMap = "000000000000";
                    break;
                case 96:
                    SelectionPlate.ResetWellMap = "000000000000000000000000";
                    break;
                case 384:
                    SelectionPlate.ResetWellMap = "000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000";
                    break;
            }
            SelectionPlate.PlateWells.ReDrawPlate();
        }


        /// <summary>
        /// cmdBlank, cmdClear and cmdGroupId are visible in all four layouts, and cmdExtCoeffManual
        /// is hidden in all of them. Only SetGroup and chkExtCoeffManual_Click show it, both in OD
        /// mode where the check box is visible.
        /// </summary>
        private void ShowHideControls()
        {
            switch (cfType)
            {
                case CFType.Measurement:
                    cmdBlank.Visible = true;
                    cmdUnknown.Visible = true;
                    cmdStandard.Visible = false;
                    cmdClear.Visible = true;
                    cmdGroupId.Visible = true;
                    cmdSampleGroupId.Visible = false;
                    cmdConcDil.Visible = false;
                    cmdVolume.Visible = false;
                    extCoeffSetting.Visible = false;
                    chkExtCoeffManual.Visible = false;
                    cmdExtCoeffManual.Visible = false;
                    cmdSample.Visible = false;
                    cmdReplicate.Visible = false;
                    break;

                case CFType.OD:
                    cmdBlank.Visible = true;
                    cmdUnknown.Visible = true;
                    cmdStandard.Visible = false;
                    cmdClear.Visible = true;
                    cmdGroupId.Visible = true;
                    cmdSampleGroupId.Visible = false;
                    cmdConcDil.Visible = true;
                    cmdVolume.Visible = true;
                    extCoeffSetting.Visible = true;
                    chkExtCoeffManual.Visible = true;
                    cmdExtCoeffManual.Visible = false;
                    cmdSample.Visible = false;
                    cmdReplicate.Visible = false;
                    break;

                case CFType.FourParameterDose:
                    cmdBlank.Visible = true;
                    cmdUnknown.Visible = false;
                    cmdStandard.Visible = false;
                    cmdSampleGroupId.Visible = true;
                    cmdClear.Visible = true;
                    cmdGroupId.Visible = true;
                    cmdConcDil.Visible = true;
                    cmdVolume.Visible = false;
                    extCoeffSetting.Visible = false;
                    chkExtCoeffManual.Visible = false;
                    cmdExtCoeffManual.Visible = false;
                    cmdSample.Visible = true;
                    cmdReplicate.Visible = true;
                    break;

                case CFType.Other:
                    cmdBlank.Visible = true;
                    cmdUnknown.Visible = true;
                    cmdStandard.Visible = true;
                    cmdClear.Visible = true;
                    cmdSampleGroupId.Visible = false;
                    cmdGroupId.Visible = true;
                    cmdConcDil.Visible = true;
                    cmdVolume.Visible = false;
                    extCoeffSetting.Visible = false;
                    chkExtCoeffManual.Visible = false;
                    cmdExtCoeffManual.Visible = false;
                    cmdSample.Visible = false;
                    cmdReplicate.Visible = false;
                    break;
            }            
        }

        private void EnableDisableControls(bool flag)
        {
            // Only the group-value controls are toggled. cmdSampleGroupId, cmdUnits and
            // curveFitSetting are left as they are.
            cmdGroupId.Enabled = flag;
            cmdExtCoeffManual.Enabled = flag;
            cmdConcDil.Enabled = flag;
            cmdVolume.Enabled = flag;
            extCoeffSetting.Enabled = flag;
            chkExtCoeffManual.Enabled = flag;
        }

        private void Plate_MouseMoveEvent()
        {
            // Leaves the group fields cleared while the selection changes; the next MouseDown
            // loads them again.
            EnableDisableControls(false);
            UnsetGroup();
        }

        private void Plate_MouseDownEvent()
        {
            // Disabled on every click. The four-parameter branch enables it again only for a
            // sample well.
            cmdSampleGroupId.Enabled = false;
            if (cfType == CFType.FourParameterDose)
            {
                // In four-parameter mode a sample well always gets the sample group box. The group
                // value controls are enabled only when that well is assigned. An assigned
                // reference well highlights the "blank" group instead.
                if (SelectionPlate.PlateWells.AllWells[SelectionPlate.PlateWells.Left, SelectionPlate.PlateWells.Top].isSample)
                {
                    if (SelectionPlate.PlateWells.AllWells[SelectionPlate.PlateWells.Left, SelectionPlate.PlateWells.Top].isAssigned)
                    {
                        cmdConcDil.PreLabel = "Dose";
                        EnableDisableControls(true);
                        SetGroup();
                    }
                    else
                    {
                        EnableDisableControls(false);
                        UnsetGroup();
                    }

                    // The sample group name is loaded and remembered in prevSampleGroupId so that
                    // a later edit renames that group.
                    cmdSampleGroupId.Enabled = true;
                    cmdSampleGroupId.Text = SelectionPlate.PlateWells.AllWells[SelectionPlate.PlateWells.Left, SelectionPlate.PlateWells.Top].sampleGroupId;
                    cmdSampleGroupId.Refresh();
                    prevSampleGroupId = cmdSampleGroupId.Text;                    
                }
                else if (SelectionPlate.PlateWells.AllWells[SelectionPlate.PlateWells.Left, SelectionPlate.PlateWells.Top].isAssigned &&
                    SelectionPlate.PlateWells.AllWells[SelectionPlate.PlateWells.Left, SelectionPlate.PlateWells.Top].selectState == SelectState.reference)
                {
                    EnableDisableControls(false);
                    SelectionPlate.PlateWells.HilitGroup("blank");
                }
                else
                {
                    EnableDisableControls(false);
                    UnsetGroup();
                }
            }
            else
            {
                if (SelectionPlate.PlateWells.AllWells[SelectionPlate.PlateWells.Left, SelectionPlate.PlateWells.Top].isAssigned)
                {
                    // Standards edit a "Conc." value and unknowns a "Dilution" value. Reference
                    // wells only highlight "blank", and any other state clears the panel with the
                    // label set for the fit type.
                    if (SelectionPlate.PlateWells.AllWells[SelectionPlate.PlateWells.Left, SelectionPlate.PlateWells.Top].selectState == SelectState.standard||
                    SelectionPlate.PlateWells.AllWells[SelectionPlate.PlateWells.Left, SelectionPlate.PlateWells.Top].selectState == SelectState.unknown)
                    {
                        if (SelectionPlate.PlateWells.AllWells[SelectionPlate.PlateWells.Left, SelectionPlate.PlateWells.Top].selectState == SelectState.standard)
                        {
                            cmdConcDil.PreLabel = "Conc.";
                        }
                        else
                        {
                            cmdConcDil.PreLabel = "Dilution";
                        }
                        EnableDisableControls(true);
                        SetGroup();
                    }
                    else if (SelectionPlate.PlateWells.AllWells[SelectionPlate.PlateWells.Left, SelectionPlate.PlateWells.Top].selectState == SelectState.reference)
                    {
                        EnableDisableControls(false);
                        SelectionPlate.PlateWells.HilitGroup("blank");
                    }
                    else
                    {
                        if (cfType == CFType.OD) cmdConcDil.PreLabel = "Dilution";
                        else cmdConcDil.PreLabel = "Conc.";
                        EnableDisableControls(false);
                        UnsetGroup();
                    }
                }
                else
                {
                    if (cfType == CFType.OD) cmdConcDil.PreLabel = "Dilution";
                    else cmdConcDil.PreLabel = "Conc.";
                    EnableDisableControls(false);
                    UnsetGroup();
                }
            }
        }

        private void SetGroup()
        {
            // previousName is taken from the well, so a rejected rename can restore it.
            cmdGroupId.Text = SelectionPlate.PlateWells.AllWells[SelectionPlate.PlateWells.Left, SelectionPlate.PlateWells.Top].standardReplicateGroupId;
            previousName = cmdGroupId.Text;
            cmdGroupId.Refresh();

            // Only OD mode loads the manual flag, the coefficient and the volume. The check state
            // decides which of the two ext-coeff controls is shown and filled.
            if (cfType == CFType.OD)
            {
                chkExtCoeffManual.Checked = SelectionPlate.PlateWells.AllWells[SelectionPlate.PlateWells.Left, SelectionPlate.PlateWells.Top].extCoeffManual;
                chkExtCoeffManual.Refresh();
                if (chkExtCoeffManual.CheckState == CheckState.Checked)
                {
                    cmdExtCoeffManual.Visible = true;
                    extCoeffSetting.Visible = false;
                    cmdExtCoeffManual.Text = SelectionPlate.PlateWells.AllWells[SelectionPlate.PlateWells.Left, SelectionPlate.PlateWells.Top].extCoeff;
                    cmdExtCoeffManual.Refresh();
                }
                else
                {
                    cmdExtCoeffManual.Visible = false;
                    extCoeffSetting.Visible = true;
                    extCoeffSetting.Text = SelectionPlate.PlateWells.AllWells[SelectionPlate.PlateWells.Left, SelectionPlate.PlateWells.Top].extCoeff;
                    extCoeffSetting.Refresh();
                }
                cmdVolume.Text = SelectionPlate.PlateWells.AllWells[SelectionPlate.PlateWells.Left, SelectionPlate.PlateWells.Top].volume.ToString();
                cmdVolume.Refresh();
            }
            cmdConcDil.Text = SelectionPlate.PlateWells.AllWells[SelectionPlate.PlateWells.Left, SelectionPlate.PlateWells.Top].concDil.ToString();
            cmdConcDil.Refresh();
            cmdSampleGroupId.Text = SelectionPlate.PlateWells.AllWells[SelectionPlate.PlateWells.Left, SelectionPlate.PlateWells.Top].sampleGroupId;
            cmdSampleGroupId.Refresh();
            // Highlights every well in the group named in cmdGroupId.
            SelectionPlate.PlateWells.HilitGroup(cmdGroupId.Text);

            //Set Conc. = 1 if this is an "Unknown" and conc_dil = 0, this is for backward compability
            if (SelectionPlate.PlateWells.AllWells[SelectionPlate.PlateWells.Left, SelectionPlate.PlateWells.Top].selectState == SelectState.unknown &&
                SelectionPlate.PlateWells.AllWells[SelectionPlate.PlateWells.Left, SelectionPlate.PlateWells.Top].concDil == 0 )
            {
                // This changes only the text box, after its last refresh, and makes no EditGroup
                // call, so the well's stored concDil stays 0.
                cmdConcDil.Text = "1";               
            }

        }

        private void UnsetGroup()
        {
            // A reference well shows the reserved "blank" name. Every other well gets an empty
            // name, and the value fields return to the same defaults curveFitSetting_Action uses.
            if (SelectionPlate.PlateWells.AllWells[SelectionPlate.PlateWells.Left, SelectionPlate.PlateWells.Top].selectState == SelectState.reference)
            {
                cmdGroupId.Text = "blank";
            }
            else
            {
                cmdGroupId.Text = "";
            }
            cmdGroupId.Refresh();
            chkExtCoeffManual.Refresh();
            cmdConcDil.Text = "0";
            cmdExtCoeffManual.Text = "";
            cmdExtCoeffManual.Refresh();
            cmdConcDil.Refresh();
            cmdVolume.Text = DefaultVolumeValue.ToString();
            cmdVolume.Refresh();
            extCoeffSetting.Text = "";
            extCoeffSetting.Refresh();
            // An empty name clears any group highlight left by SetGroup.
            SelectionPlate.PlateWells.HilitGroup("");
        }

        public override void cmdCancel_Action(object sender, EventArgs e)
        {
            //restore wells
            SelectionPlate.PlateWells.RestoreOrigWells(origWells);
            //restore Curve Fit
            SelectionPlate.CurveFit = origCurveFit;

            //restore units
            SelectionPlate.Units = origUnits;

            //restore WellMap
            SelectionPlate.WellMap = origWellMap;

            //restore group name setting
            cmdGroupId.Text = origGroupId;
            // The one saved coefficient string goes into both the manual box and the preset
            // control, whichever was in use.
            cmdExtCoeffManual.Text = origCoeffSetting;
            cmdSampleGroupId.Text = origSampleGroupId;
            cmdConcDil.Text = origConcDil;
            cmdVolume.Text = origVolume;
            extCoeffSetting.Text = origCoeffSetting;
            chkExtCoeffManual.Checked = origExtCoeffManual;
            // Must be set before cmdOK_Action, because Close reads it to skip validation and to
            // leave ApplySelectionToAllSteps false.
            canceling = true;
            cmdOK_Action(null, null);
        }

        public override void Close()
        {
            // Runs when ValidateFields reports a problem for the current fit. Choosing Cancel in
            // the dialog returns before base.Close, so the pad stays open with nothing saved.
            if (!canceling && !SelectionPlate.PlateWells.ValidateFields(curveFitSetting.Text))
            {
                Dialog d = new Dialog("Dialog.png");
                DialogFrm dialog = new DialogFrm(d);
                dialog.MessageIcon = MessageBoxIcon.Hand;
                dialog.Show("Validation", "One or more fields has a zero value. Do you want to ignore?", -1, DialogButtons.OKCancel, null);
                
                if (dialog.DialogResult == System.Windows.Forms.DialogResult.Cancel)
                {
                    return;
                }
            }
            
            // Clears the selection shadow before the snapshot, so the saved wells do not include
            // it.
            SelectionPlate.PlateWells.ResetShadow();

            // Saving a new snapshot on close means a later cancel in the same session returns to
            // this closed state.
            SaveOrigValues();

            //Apply the change to all eligible Step.
            ApplySelectionToAllSteps = !canceling && IsApplySelectionToAllStepsChecked;
            // Checked only now, after validation has passed.
            base.Close();
        }

        private void SaveOrigValues()
        {
            //Save the Wells
            SelectionPlate.PlateWells.SaveOrigWells(origWells);

            //Save the curve fit
            origCurveFit = SelectionPlate.CurveFit;

            origUnits = SelectionPlate.Units;

            //SaveWellMap
            origWellMap = SelectionPlate.WellMap;

            //Save all the controls
            origGroupId = cmdGroupId.Text;
            origSampleGroupId = cmdSampleGroupId.Text;
            origConcDil = cmdConcDil.Text;
            origVolume = cmdVolume.Text;
            origExtCoeffManual = chkExtCoeffManual.Checked;
            // Only the ext-coeff control in use is saved, chosen by the Manual check box.
            if (origExtCoeffManual)
            {
                origCoeffSetting = cmdExtCoeffManual.Text;
            }
            else
            {
                origCoeffSetting = extCoeffSetting.Text;
            }
        }
        private void ResetCounters()
        {
            // Numbering restarts at 1 for samples, standards and unknowns, and the sample color
            // index restarts at 0.
            SelectionPlate.SampleCounter = 1;
            SelectionPlate.StandardCounter = 1;
            SelectionPlate.UnknownCounter = 1;
            SelectionPlate.LastSampleColorIndex = 0;

            SelectionPlate.PlateWells.ResetColorShades();
        }

        private void chkExtCoeffManual_Click(object sender, EventArgs e)
        {
            // The checked state decides which ext-coeff control is visible. The current well's
            // extCoeff is set directly, and EditGroup then stores the manual flag for the whole
            // group.
            if (chkExtCoeffManual.Checked)
            {
                cmdExtCoeffManual.Visible = true;
                extCoeffSetting.Visible = false;
                cmdExtCoeffManual.Text = "";
                // A checked box clears the value, so the user must type a new manual coefficient.
                SelectionPlate.PlateWells.AllWells[SelectionPlate.PlateWells.Left, SelectionPlate.PlateWells.Top].extCoeff = "";
                SelectionPlate.PlateWells.EditGroup(WellParams.extCoeffManual, chkExtCoeffManual.Checked, 0.0f);
            }
            else
            {         
                cmdExtCoeffManual.Visible = false;
                extCoeffSetting.Visible = true;
                // Unchecking falls back to the "dsDNA" preset and writes it both to the current
                // well and, through EditGroup, to the group.
                extCoeffSetting.Text = "dsDNA";
                SelectionPlate.PlateWells.AllWells[SelectionPlate.PlateWells.Left, SelectionPlate.PlateWells.Top].extCoeff = "dsDNA";
                
                SelectionPlate.PlateWells.EditGroup(WellParams.extCoeffManual, chkExtCoeffManual.Checked, 0.0f);
                SelectionPlate.PlateWells.EditGroup(WellParams.extCoeff, extCoeffSetting.Text, 0.0f);
            }
            // Only the preset control is redrawn; in the checked case it is hidden anyway.
            extCoeffSetting.Refresh();
        }
    }
}
