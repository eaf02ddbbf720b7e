/*
 * A 640 by 480 wizard frame that subclasses fill with pages. The constructor sets only colours and
 * art names. Initialize, which a subclass must call, creates the help and navigation buttons, gets
 * the pages from the subclass through CreatePages, then builds the progress control over wizPages
 * and the header labels. pageIndex marks the current page; Back and Next first let that page step
 * internally and move pageIndex only when it declines. Every move goes through PageChanged, which
 * a subclass may override to rebuild the list.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;
using UIControls;
using Beltetro.Instrument;
using Help = Beltetro.Instrument.Help;

namespace Modulus
{
	public class WizardBase: Control
	{
		/// <summary>
		/// Initialize and the button builders read these, so a subclass can change them after the
		/// base constructor and before Initialize.
		/// </summary>
		protected Color HeaderColor;
		protected string BackArt;
		protected string BtnNormalArt;
		protected string BtnDownArt;
		protected string HelpBtnNormalArt;
		protected string HelpBtnDownArt;
		
		private const int titleLeft = 190;
		private const int titleWidth = 300;
		private const int titleHeight = 30;
		private const int titleMessageLeft = 320;
		private const int titleMessageTop = 5;
		private const int titleMessageWidth = 330;
		private const int titleMessageHeight = 70;
		
		
		private Brush HeaderBrush;
        private PlainButton cmdBack;
        private PlainButton cmdNext;
        private PlainButton cmdFinish;
        private PlainButton cmdCancel;
        private PlainButton cmdHelp; 
		private RunProgress runProgress;
		private TouchLabel titleLabel = new TouchLabel();
		private	TouchLabel subTitleLabel = new TouchLabel();
		TouchLabel titleMessageLabel = new TouchLabel();
		/// <summary>
		/// When no page is active, cmdHelp_Action shows the last key it found, starting from
		/// WELCOME.
		/// </summary>
		protected Help.Keys helpKey = Help.Keys.WELCOME;

		private int pageIndex;
		/// <summary>
		/// Subclasses may clear and refill this list; pageIndex always indexes whatever it holds at
		/// that moment.
		/// </summary>
		protected ArrayList wizPages = new ArrayList();

		public PlainButton CmdCancel
		{
			get{return cmdCancel;}
			set{cmdCancel = value;}
		}

		public PlainButton CmdBack
		{
			get{return cmdBack;}
			set{cmdBack = value;}
		}

		public PlainButton CmdNext
		{
			get{return cmdNext;}
			set{cmdNext = value;}
		}

		
		public string TitleMessage
		{
			set
			{
				titleMessageLabel.Text = value;
				titleMessageLabel.Visible = true;
			}
		}

		/// <summary>
		/// Static and write-only: setting it from any wizard changes nextVisible for all of them,
		/// and it takes effect at the next ActivateButtons call.
		/// </summary>
		public static bool NextButtonVisible
		{
			set {nextVisible = value;}
		}

		public WizardBase(Control parent)
		{
			Parent = parent;
			
			Location = new Point(0,0);
			Size = new Size(640,480);
			Visible = false;
			ForeColor = Color.White;

			
			BackColor = Guide.WizBackColor;
			HeaderColor = Guide.WizHeaderColor;
			BackArt = "WizProgressBack.png";
			BtnNormalArt = "WizBtnNormal.png";
			BtnDownArt = "WizBtnDown.png";
			HelpBtnNormalArt = "RunHelpBtnNormal.png";
			HelpBtnDownArt = "RunHelpBtnDown.png";
		
			MouseDown += new MouseEventHandler(this.WizardBase_MouseDown);
		}

		protected void Initialize()
        {
			// Order matters: HeaderColor must be set before the brush is made, and CreatePages
			// must fill wizPages before RunProgress is built from it.
			HeaderBrush = new SolidBrush(HeaderColor);
		
			CreateHelpButton();
			CreateWizButtons();
			CreatePages();
			
			runProgress = new RunProgress(wizPages, BackArt);
			Controls.Add(runProgress);

			titleMessageLabel.Location = new Point(titleMessageLeft, titleMessageTop);
			titleMessageLabel.Font = Guide.SmallFont;
			titleMessageLabel.Size = new Size(titleMessageWidth, titleMessageHeight);
			titleMessageLabel.BackColor = HeaderColor;
			Controls.Add(titleMessageLabel);

			titleLabel.Location = new Point(titleLeft, 20);
            titleLabel.Font = Guide.BannerFont;
            titleLabel.Size = new Size(titleWidth, titleHeight);
			titleLabel.BackColor = HeaderColor;
			Controls.Add(titleLabel);

			// Sits under the title: the title starts at y 20 and is 30 high, so the subtitle
			// starts at y 50.
			subTitleLabel.Location = 
				new Point(220 , titleLabel.Bottom);
            subTitleLabel.Font = Guide.MediumFont;
			subTitleLabel.Size = new Size(titleWidth, titleHeight);
			subTitleLabel.BackColor = HeaderColor;
			Controls.Add(subTitleLabel);
		}

		protected virtual void CreatePages() {}

		private void CreateWizButtons()
        {
			cmdBack = new PlainButton(new Point(290,432),BtnNormalArt,BtnDownArt
				,Guide.Resources.GetString("backBtn")
				,new System.EventHandler(this.cmdBack_Action));
			cmdNext = new PlainButton(new Point(390,432),BtnNormalArt,BtnDownArt
				,Guide.Resources.GetString("nextBtn")
				,new System.EventHandler(this.cmdNext_Action));
			// Finish shares Next's position at (390,432); ActivateButtons keeps only one of them
			// visible.
			cmdFinish = new PlainButton(new Point(390,432),BtnNormalArt,BtnDownArt
				,Guide.Resources.GetString("finish")
				,new System.EventHandler(this.cmdFinish_Action));
			cmdCancel = new PlainButton(new Point(540,432),BtnNormalArt,BtnDownArt
				,Guide.Resources.GetString("cancelBtn")
				,new System.EventHandler(this.cmdCancel_Action));

			cmdBack.Notify = true;
			cmdNext.Notify = true;
			cmdFinish.Notify = true;
			cmdCancel.Notify = true;

			Controls.Add(cmdBack);
			Controls.Add(cmdNext);
			Controls.Add(cmdFinish);
			Controls.Add(cmdCancel);
		}

		private void CreateHelpButton()
		{
			cmdHelp = new PlainButton(new Point(560,0),HelpBtnNormalArt,
										HelpBtnDownArt, "", 
										new System.EventHandler(this.cmdHelp_Action));
			Controls.Add(cmdHelp);
		}
		internal void cmdHelp_Action(object sender, EventArgs e)
		{
			UIManager uiManager = UIManager.Instance();
			
			// Check which page is active and set the help key according
			foreach (WizardPage page in wizPages)
			{
				if (page.Active == true)
				{
					helpKey = page.HelpKey;
					break;
				}
			}
				uiManager.ShowKeyHelp(helpKey);
		}
        	
		public virtual void StartWizard()
		{
			pageIndex = 0;
			// All pages are reset before the first is made active, and PageChanged runs only after
			// that, so an overriding PageChanged sees the reset state.
			foreach (WizardPage page in wizPages) page.Reset();
			NextButtonVisible = true;
			((WizardPage)wizPages[0]).Active = true;
			PageChanged();
			ClearHeader();
			Visible = true;
			BringToFront();
		}

		protected override void OnPaint (PaintEventArgs e)
		{
			// The 76-pixel header band and the footer from y 420 to 480 are filled with the header
			// colour.
			Rectangle footer = new Rectangle(0,420,640,60);
			Rectangle header = new Rectangle(0,0,640,76);
			e.Graphics.FillRectangle(HeaderBrush,header);
			e.Graphics.FillRectangle(HeaderBrush,footer);
		}

		private void cmdBack_Action(object sender, EventArgs e)
		{
			ClearHeader();
			NextButtonVisible = true;
			// Back on the first page does nothing. PrevPage returning true means the page handled
			// the step itself, so only the display is refreshed; otherwise PageChanged runs before
			// the earlier page is marked active.
			if(pageIndex > 0)
			{
				if (((WizardPage)wizPages[pageIndex]).PrevPage() == false) // do we go to the previous page?
				{
					//Only move one page if one page is not complex
					pageIndex--;
					PageChanged();
					((WizardPage)wizPages[pageIndex]).Active = true;
				}
				else
					PageChanged();
			}
		}

		private void cmdNext_Action(object sender, EventArgs e)
		{
			NextPage();
		}

		public void NextPage()
		{
			ClearHeader();
			// Next on the last page does nothing. After a move, ActivateButtons runs again once
			// the new page is active, on top of the call inside PageChanged.
			if(pageIndex < wizPages.Count - 1)
			{
				if (((WizardPage)wizPages[pageIndex]).NextPage() == false) // do we go to the next page?
				{
					//Only move one page if one page is not complex
					pageIndex++;
					PageChanged();
					((WizardPage)wizPages[pageIndex]).Active = true;
					ActivateButtons();
				}
				else
					PageChanged();
			}
		}

		protected virtual void cmdFinish_Action(object sender, EventArgs e) {}

		protected virtual void PageChanged()
		{
			ActivateButtons();
			SetTitle();
			ShowSubTitle();
			runProgress.Invalidate();
		}

		private void ClearHeader()
		{
			titleMessageLabel.Visible = false;
			titleMessageLabel.Text = "";
		}

		
		private void ActivateButtons()
		{
			if(pageIndex == 0)
				cmdBack.Visible = false;
			else
				cmdBack.Visible = true;
			
			// On the last page Finish replaces Next whatever nextVisible says.
			if(pageIndex == wizPages.Count - 1)
			{
				cmdFinish.Visible = true;
				cmdNext.Visible = false;
			}
			else
			{
				cmdNext.Visible = nextVisible;
				cmdFinish.Visible = false;
			}
		}

		private void SetTitle()
		{
			titleLabel.Text = ((WizardPage)wizPages[pageIndex]).Title;
		}

		private void ShowSubTitle()
		{
			subTitleLabel.Text = "";
			// Only pages whose direct base type is WizardComplexPage get a subtitle; a class
			// derived further down does not match and shows none.
			if(wizPages[pageIndex].GetType().BaseType == typeof(WizardComplexPage))
			{
				subTitleLabel.Text = ((WizardComplexPage)wizPages[pageIndex]).GetMainSubTitle();
			}
		}

		
		private void cmdCancel_Action(object sender, EventArgs e)
		{
			CloseWizard();			
		}

		/// <summary>
		/// Closes the guide's input pads before hiding, so none stay open over other screens.
		/// </summary>
		protected virtual void CloseWizard()
		{
			Guide.GuideEnumPad.Close();
			Guide.GuideNumPad.Close();
			Guide.GuidePlatePad.Close();
			Guide.GuideProtocolPad.Close();
			Guide.GuideNumPadWithOk.Close();
			Hide();
		}

		protected void WizardBase_MouseDown(object sender, MouseEventArgs e)
		{
			// A press that wakes the device from sleep is used up by waking; any other press on
			// the bare wizard surface plays a miss sound.
			if (Sleep.EndSleepMode() == true)
				return;
			Sounds sound = new Sounds();
			sound.Miss();
		}
		
		private static bool nextVisible = true;
	}
}
