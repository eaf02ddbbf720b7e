using System;
using System.Drawing;
using System.Windows.Forms;

namespace UIControls
{
    /// <summary>
    /// Pad with a plate for picking the wells to read and Cancel and OK beside it. The art, the
    /// well layout and the empty map follow the plate format.
    /// </summary>
    public class PlatePad : EditPad
    {
        private const int btnSize = 55;
        private const int btnGap = 5;
        private const int plateHeight = 343;
        private const int applyLeft = 10;
        private const int applyTop = 348;
        private const int defaultWellCount = 96;

        private Plate selectionPlate;
        private PlainButton cmdCancel;
        protected CheckBox cmdApplySelection;
        private Point screenLocation = new Point(140, 50);
        private string normalArt = "PlatePadNormal.png";
        private string downArt = "PlatePadDown.png";
        private string emptyMap;
        /// <summary>
        /// The map when the pad was opened, put back by Cancel.
        /// </summary>
        private string origWellMap;

        public PlatePad()
        {
            Initialize(normalArt, downArt, false);
            selectionPlate = new Plate(this);
            selectionPlate.BringToFront();

            cmdCancel = new PlainButton(new Point(0, 0), "CancelBtnNormal.png", "CancelBtnDown.png", "", new EventHandler(cmdCancel_Action));
            Controls.Add(cmdCancel);
            cmdCancel.BringToFront();
            CmdOK = new PlainButton(new Point(0, 0), "OKBtnNormal.png", "OKBtnDown.png", "OKBtnInactive.png", "", new EventHandler(cmdOK_Action));
            Controls.Add(CmdOK);
            CmdOK.BringToFront();

            // Only the curve-fit pad shows the choice of applying the wells to every step.
            cmdApplySelection = new CheckBox();
            cmdApplySelection.Location = new Point(applyLeft, applyTop);
            cmdApplySelection.Size = new Size(300, 26);
            cmdApplySelection.Text = "Apply selection to all steps";
            cmdApplySelection.Visible = false;
            Controls.Add(cmdApplySelection);
            cmdApplySelection.BringToFront();

            WellCount = defaultWellCount;
        }

        public Plate SelectionPlate
        {
            get { return selectionPlate; }
        }

        public Point ScreenLocation
        {
            set { screenLocation = value; }
        }

        public string NormalArt
        {
            get { return normalArt; }
            protected set { normalArt = value; }
        }

        public string DownArt
        {
            get { return downArt; }
            protected set { downArt = value; }
        }

        public string EmptyMap
        {
            get { return emptyMap; }
            protected set { emptyMap = value; }
        }

        /// <summary>
        /// Setting the count changes the plate format through UpdatePlate.
        /// </summary>
        public int WellCount
        {
            get { return selectionPlate.WellCount; }
            set { UpdatePlate(value); }
        }

        public string WellMap
        {
            get { return selectionPlate.WellMap; }
            set { selectionPlate.WellMap = value; }
        }

        public string ResetWellMap
        {
            set { selectionPlate.ResetWellMap = value; }
        }

        public bool Inactive
        {
            set { selectionPlate.InActive = value; }
        }

        public bool IsApplySelectionToAllStepsChecked
        {
            get { return cmdApplySelection.Checked; }
        }

        /// <summary>
        /// The default map of a format has no well selected, e.g. "00" for 6 wells.
        /// </summary>
        public bool IsDefaultWellMap(int wellCount, string wellMap)
        {
            return wellMap == EmptyWellMap(wellCount);
        }

        public Bitmap PlateIcon()
        {
            return selectionPlate.PlateIcon();
        }

        /// <summary>
        /// Called by the plate after every change; OK takes no empty plate.
        /// </summary>
        public void ShowSelection(PlateSelection selection)
        {
            CmdOK.InActive = (selection == PlateSelection.empty);
        }

        /// <summary>
        /// Sets the art, the wells and the empty map for 6, 12, 24, 48, 96 or 384 wells; any
        /// other format throws.
        /// </summary>
        public virtual void UpdatePlate(int format)
        {
            switch (format)
            {
                case 6:
                    NormalArt = "PlatePad6Normal.png";
                    DownArt = "PlatePad6Down.png";
                    break;
                case 12:
                    NormalArt = "PlatePad12Normal.png";
                    DownArt = "PlatePad12Down.png";
                    break;
                case 24:
                    NormalArt = "PlatePad24Normal.png";
                    DownArt = "PlatePad24Down.png";
                    break;
                case 48:
                    NormalArt = "PlatePad48Normal.png";
                    DownArt = "PlatePad48Down.png";
                    break;
                case 96:
                    NormalArt = "PlatePadNormal.png";
                    DownArt = "PlatePadDown.png";
                    break;
                case 384:
                    NormalArt = "PlatePad384Normal.png";
                    DownArt = "PlatePad384Down.png";
                    break;
                default:
                    throw new InvalidOperationException("Invalid plate format");
            }
            EmptyMap = EmptyWellMap(format);
            SkinPanel.ChangePanel(NormalArt, DownArt);
            // The plate leaves room on its right for the Cancel and OK column.
            selectionPlate.Size = new Size(SkinPanel.Width - btnSize - 2 * btnGap, plateHeight);
            selectionPlate.WellCount = format;
            selectionPlate.Skin = SkinPanel;
        }

        /// <summary>
        /// One hex character per four columns of each row, as Plate writes its maps.
        /// </summary>
        private string EmptyWellMap(int wellCount)
        {
            switch (wellCount)
            {
                case 6: return "00";
                case 12: return "000";
                case 24: return "00000000";
                case 48: return "000000000000";
                case 96: return "000000000000000000000000";
                case 384: return new string('0', 96);
                default: throw new InvalidOperationException("Invalid plate format");
            }
        }

        public override void ShowPad()
        {
            // Cancel and OK stand just right of the plate, whose width the pad sets.
            cmdCancel.SettingLocation = new Point(selectionPlate.Right + btnGap, selectionPlate.Bottom - 2 * btnSize - btnGap);
            CmdOK.SettingLocation = new Point(selectionPlate.Right + btnGap, selectionPlate.Bottom - btnSize);
            origWellMap = WellMap;
            base.ShowPad();
        }

        /// <summary>
        /// Puts back the wells the pad opened with, then closes through OK so the setting still
        /// gets its edit.
        /// </summary>
        public virtual void cmdCancel_Action(object sender, EventArgs e)
        {
            WellMap = origWellMap;
            cmdOK_Action(sender, e);
        }

        protected override void SetLocation(SettingControl setting)
        {
            Location = screenLocation;
        }
    }
}
