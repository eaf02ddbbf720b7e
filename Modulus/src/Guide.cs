/*
 * Builds the 640×480 touch-screen start screen, which offers four choices: prepare a protocol
 * through the run wizard, select one through the select wizard, go to instrument control in the
 * main form, or open the manual. The constructor loads the shared string resources and creates
 * each input pad as a static field, so other screens reach them through this class.
 * Guide.Resources therefore has to be set by constructing a Guide before pages such as
 * MultiReadPage read it. Both wizards are child controls of this form, and F1 routes help to
 * whichever wizard is visible.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Resources;

using UIControls;

namespace Modulus
{
    public class Guide : System.Windows.Forms.Form
    {
        /// <summary>
        /// Layout constants are pixel positions on the 640×480 client area. The public ones are
        /// exposed so other screens can line up their banner, footer and buttons with this one.
        /// </summary>
        public const int FooterHeight = 60;
        public const int BannerHeight = 76;
        public const int BannerTextTop = 20;
        public const int BannerTextLeft = 65;      
        public const int RightBtnLoc = 540;
        public const int MiddleBtnLoc = 390;
        public const int LeftBtnLoc = 290;
        public const int FooterBtnTop = 432;
        
        /// <summary>
        /// The four main selector buttons share MainBtnsLeft and are spaced 61 pixels apart
        /// vertically: 148, 209, 270 and 331.
        /// </summary>
        const int prepareBtnTop = 148;
        const int selectBtnTop = 209;
        const int instrCtrlBtnTop = 270;
        const int manualBtnTop = 331;
        public const int MainBtnsLeft = 89;

        /// <summary>
        /// OnPaint draws the touch prompt here, 9 pixels below the 76-pixel banner.
        /// </summary>
        const int touchTextTop = 85;
        const int touchTextLeft = 130;

        /// <summary>
        /// Loaded once in the constructor and drawn at the top-left corner on every paint.
        /// </summary>
        Bitmap bannerArt;
        
        /// <summary>
        /// Static so any page can look up strings without holding a Guide reference. It stays null
        /// until a Guide has been constructed.
        /// </summary>
        static public ResourceManager Resources;
        static public Color WizBackColor = Color.FromArgb(192, 192, 192);
        static public Color WizHeaderColor = Color.Black;
        /// <summary>
        /// Static initializers run in textual order, so WizHeaderColor already holds black when
        /// this brush is built from it.
        /// </summary>
        static public Brush FooterColor = new SolidBrush(WizHeaderColor);
        static public Brush White = new SolidBrush(Color.White);
        static public Brush Black = new SolidBrush(Color.Black);
        static public Font BannerFont = new Font("Tahoma", 18, FontStyle.Regular);
        static public Font MediumFont = new Font("Tahoma", 14, FontStyle.Regular);
        static public Font SmallFont = new Font("Tahoma", 10, FontStyle.Regular);

        /// <summary>
        /// Shared input pads, one instance each, created and parented to this form by the
        /// constructor. Constructing a second Guide would replace all of them.
        /// </summary>
        public static NumPad GuideNumPad;
        public static EnumPad GuideEnumPad;
        public static PlatePad GuidePlatePad;
        /// <summary>
        /// Fixed positions applied to the plate pad and the protocol pad right after they are
        /// created.
        /// </summary>
        const int platePadLeft = 140;
        const int platePadTop = 50;
        public static KeyPad GuideKeyPad;
        public static ProtocolFilePad GuideProtocolPad;
        const int protocolPadLeft = 226;
        const int protocolPadTop = 82;
        public static NumPad GuideNumPadWithOk;

        GuideSelector cmdPrepare;
        GuideSelector cmdSelect;
        GuideSelector cmdInstControl;
        GuideSelector cmdManual;

        RunWizard runWizard;
        Modulus.SelectProtocol.SelectWizard selectWizard;
        
        public Guide()
        {
            // Designer setup runs first, and the 634×534 client size it sets is then overwritten
            // by the 640×480 touch-panel size below.
            InitializeComponent();

            //Touch Panel
            int clientY = 480;
            int clientX = 640;
            
            this.ClientSize = new System.Drawing.Size(clientX, clientY);

            int yOffSet = 24;
            int xOffSet = 1;

            // Places the window 1 pixel left of and 24 pixels above the screen origin, so that
            // much of its top and left edge lies off-screen.
            this.Location = new System.Drawing.Point(-xOffSet, -yOffSet);

            //Fonts & Colors
            Resources = UIControls.Resource.stringResMan;

            bannerArt = new Bitmap(UIControls.Resource.ResourceImage("WizBanner.png"));
            
            this.BackColor = WizBackColor;         

            // Create Wizard Run select buttons.
            cmdPrepare = new GuideSelector(Resources.GetString("prepare"), Resources.GetString("prepareSub1"), Resources.GetString("prepareSub2"),
                new System.Drawing.Point(MainBtnsLeft, prepareBtnTop), new EventHandler(cmdPrepare_Action));
            // Each selector shows white text normally and black while pressed; the EventHandler
            // given to its constructor is its action.
            cmdPrepare.NormalTextColor = Color.White;
            cmdPrepare.DownTextColor = Color.Black;
            this.Controls.Add(cmdPrepare);

            cmdSelect = new GuideSelector(Resources.GetString("select"), Resources.GetString("selectSub1"), Resources.GetString("selectSub2"),
                new System.Drawing.Point(MainBtnsLeft, selectBtnTop), new EventHandler(cmdSelect_Action));
            cmdSelect.NormalTextColor = Color.White;
            cmdSelect.DownTextColor = Color.Black;
            this.Controls.Add(cmdSelect);

            cmdInstControl = new GuideSelector(Resources.GetString("instCtrl"), Resources.GetString("instCtrlSub1"), Resources.GetString("instCtrlSub2"),
                new System.Drawing.Point(MainBtnsLeft, instrCtrlBtnTop), new EventHandler(cmdInstCtrl_Action));
            cmdInstControl.NormalTextColor = Color.White;
            cmdInstControl.DownTextColor = Color.Black;
            this.Controls.Add(cmdInstControl);

            cmdManual = new GuideSelector(Resources.GetString("manual"), Resources.GetString("manualSub1"), Resources.GetString("manualSub2"),
                new System.Drawing.Point(MainBtnsLeft, manualBtnTop), new EventHandler(cmdManual_Action));
            cmdManual.NormalTextColor = Color.White;
            cmdManual.DownTextColor = Color.Black;
            this.Controls.Add(cmdManual);

            
            // Regions that use a comma as the decimal separator get the regional pad art; the
            // other arguments stay the same.
            if (RegionalSettings.IsCommaSeperator == true)    // European
            {
                GuideNumPad = new NumPad("GuideNumPadNormalRegional.png", "GuideNumPadDownRegional.png", false);
            }
            else
            {
                GuideNumPad = new NumPad("GuideNumPadNormal.png", "GuideNumPadDown.png", false);
            }
            GuideNumPad.SetParent(this);

            // The same regional choice applies to the pad created with true as its third argument.
            if (RegionalSettings.IsCommaSeperator == true)    // European
            {
                GuideNumPadWithOk = new NumPad("NumPadNormalRegional.png", "NumPadDownRegional.png", true);
            }
            else
            {
                GuideNumPadWithOk = new NumPad("NumPadNormal.png", "NumPadDown.png", true);
            }
            GuideNumPadWithOk.SetParent(this);

            GuideEnumPad = new EnumPad("GuideEnumPadNormal.png", "GuideEnumPadDown.png");
            GuideEnumPad.SetParent(this);

            GuidePlatePad = new PlatePad();
            GuidePlatePad.SetParent(this);
            GuidePlatePad.ScreenLocation = new Point(platePadLeft, platePadTop);
            
            GuideKeyPad = new KeyPad();
            GuideKeyPad.SetParent(this);
            
            // This protocol pad is built with false as its OKButton argument, so it gets no
            // Rename, Delete or multi-select buttons.
            GuideProtocolPad = new ProtocolFilePad("GuideProtocolPadNormal.png", "GuideProtocolPadDown.png", false);
            GuideProtocolPad.SetParent(this);
            GuideProtocolPad.Location = new Point(protocolPadLeft, protocolPadTop);
                       
            // Both wizards get this form as their constructor argument and live as child controls.
            // Their Visible flags are what Guide_KeyDown tests and StartHelp clears.
            runWizard = new RunWizard(this);
            this.Controls.Add(runWizard);

            selectWizard = new SelectProtocol.SelectWizard(this);
            this.Controls.Add(selectWizard);
            
            // KeyPreview lets the form see key presses before the focused child control does, so
            // F1 works while a wizard control has focus.
            KeyPreview = true;
            this.KeyDown +=new KeyEventHandler(Guide_KeyDown);
            
        }

        /// <summary>
        /// F1 opens the help of the visible wizard, checking the run wizard first. With neither
        /// visible it opens the manual, as the Manual button does. Setting Handled keeps the key
        /// from reaching the focused control.
        /// </summary>
        private void Guide_KeyDown(object sender, KeyEventArgs e)
        {
            if( e.KeyCode == Keys.F1 )
            {
                e.Handled = true;
                if( runWizard.Visible )
                {
                    runWizard.cmdHelp_Action(null, null);
                } 
                else if (selectWizard.Visible)
                {
                    selectWizard.cmdHelp_Action(null, null);
                }
                else
                {
                    cmdManual_Action(null, null);
                }
            }
        }

        /// <summary>
        /// When no tab is selected yet, the Read tab is activated first so the main form does not
        /// open without one. The main form is then shown and the start screen hidden.
        /// </summary>
        private void cmdInstCtrl_Action(object sender, EventArgs e)
        {
            UIManager ui = UIManager.Instance();
            if (ui.TabSelector.currentTab == TabSelector.Tabs.None)
            {
                ui.ActivateTab(TabSelector.Tabs.Read);
            }
            ui.ShowMainForm(true);
            this.Visible = false;
        }

        /// <summary>
        /// Only Running and StartingRun count as busy; any other run state lets the run wizard
        /// start.
        /// </summary>
        private void cmdPrepare_Action(object sender, EventArgs e)
        {
            // A run in progress blocks starting the Wizard.
            Beltetro.Instrument.RunState runState = Beltetro.Instrument.Instrument.Status.RunState;
            if (runState == Beltetro.Instrument.RunState.Running
            || runState == Beltetro.Instrument.RunState.StartingRun)
            {
                // Instrument Busy
                Beltetro.Instrument.Instrument.MsgBox.MessageDialog(
                    "Instrument Busy",
                    "Stop the run in progress before creating a new protocol.",
                    MessageBoxIcon.Exclamation);
            }
            else
            {
                // Instrument Idle, start the Wizard
                runWizard.StartWizard();
            }
        }

        /// <summary>
        /// Shared by the Manual button and by the F1 fallback, which passes null for both
        /// arguments.
        /// </summary>
        private void cmdManual_Action(object sender, EventArgs e)
        {
            UIManager ui = UIManager.Instance();
            ui.ShowHelp(true);
        }

        /// <summary>
        /// Applies the same busy check as cmdPrepare_Action, with its own message, before starting
        /// the select wizard.
        /// </summary>
        private void cmdSelect_Action(object sender, EventArgs e)
        {
            Beltetro.Instrument.RunState runState = Beltetro.Instrument.Instrument.Status.RunState;
            if (runState == Beltetro.Instrument.RunState.Running
            || runState == Beltetro.Instrument.RunState.StartingRun)
            {
                // Instrument Busy
                Beltetro.Instrument.Instrument.MsgBox.MessageDialog(
                    "Instrument Busy",
                    "Stop the run in progress before selecting a new protocol.",
                    MessageBoxIcon.Exclamation);
            }
            else
            {
                // Instrument Idle, start the Wizard
                selectWizard.StartWizard();
            }
        }
        /// <summary>
        /// The banner image is drawn first so the white title and the black touch prompt land on
        /// top of it. Both strings are read from Resources on every paint.
        /// </summary>
        protected override void OnPaint( System.Windows.Forms.PaintEventArgs e)
        {
            e.Graphics.DrawImage( bannerArt, 0, 0);

            // Banner
            string bannerStr = Resources.GetString("banner");
            e.Graphics.DrawString(bannerStr, BannerFont, White, BannerTextLeft, BannerTextTop);

            // Touch Screen
            string touchStr = Resources.GetString("touch");
            e.Graphics.DrawString(touchStr, MediumFont, Black, touchTextLeft, touchTextTop);
        }
        /// <summary>
        /// Returns to the start screen: both wizards are hidden, then the form is brought to the
        /// front and shown.
        /// </summary>
        public void StartHelp()
        {
            runWizard.Visible = false;
            selectWizard.Visible = false;

            this.BringToFront();
            this.Visible = true;
        }
    

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            base.Dispose( disposing );
        }
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.SuspendLayout();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.ClientSize = new System.Drawing.Size(634, 534);
            this.Name = "Guide";
            this.Text = "Guide";
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Guide_MouseDown);
            this.ResumeLayout(false);

		}
		#endregion

        /// <summary>
        /// A press on the bare form goes first to Sleep.EndSleepMode. When that call returns false,
        /// the press is answered with the miss sound.
        /// </summary>
        private void Guide_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if( Sleep.EndSleepMode() == false )
            {
                UIControls.Sounds sound = new Sounds();
                sound.Miss();
            }
        }
    }
}
