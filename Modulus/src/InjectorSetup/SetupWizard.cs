/*
 * Runs the injector setup wizard: the constructor sets art and help, loads this assembly's string
 * resources and builds a shared progress dialog and numpad, and CreatePages builds the pages in
 * step order. The chosen injectors, action and flush options live in public static fields that
 * pages read and write directly, so they carry over from one wizard to the next. Each page change
 * adds or drops the flush sequence page according to Actions and recomputes Injectors from the
 * injectors page. SequencePage turns its radio choice into FlushType.
 */
using System;
using System.Resources;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using UIControls;

using Beltetro.Instrument;
using Help = Beltetro.Instrument.Help;

namespace Modulus.InjectorSetup
{
	public class SetupWizard : WizardBase
	{
		/// <summary>
		/// Static selection state shared by the wizard and its pages; each default holds until a
		/// page or PageChanged replaces it.
		/// </summary>
		public static InjectorOptions Injectors = InjectorOptions.injector1;
		public static ActionOptions Actions = ActionOptions.prime;
		public static FlushOptions FlushType = FlushOptions.standard;
		public static int FlushCycles = 3;

		/// <summary>
		/// Assigned only in the constructor; until a SetupWizard has been built, GetResString and
		/// SequencePage's constructor would call GetString on null.
		/// </summary>
		private static ResourceManager SetupResources;
		/// <summary>
		/// Static, so each new wizard replaces the dialog and numpad that other code reaches
		/// through these fields.
		/// </summary>
		public static ProgressDialog progressDialog;
		public static NumPad SetupNumPad;
		private RadioWizPage welcomePage;
		private ActionPage actionPage;
		private InjectorsPage injectorsPage;
		private SequencePage sequencePage;
		private PumpPage pumpPage;
		private RadioWizPage finishPage;
		
		public SetupWizard(Control parent) : base(parent)
		{
			BackColor = Color.FromArgb(192, 192, 192);
			HeaderColor = Color.Black;
			BackArt = "SetupWizProgressBack.png";
			BtnNormalArt = "SetupWizBtnNormal.png";
			BtnDownArt = "SetupWizBtnDown.png";
			HelpBtnNormalArt = "SetupHelpBtnNormal.png";
			HelpBtnDownArt = "SetupHelpBtnDown.png";
			helpKey = Help.Keys.SetupGuide;
			Assembly myAssembly = Assembly.GetExecutingAssembly();
			SetupResources = new ResourceManager("Modulus.InjectorSetup.Resources", myAssembly);
			progressDialog = new ProgressDialog("DialogLarge.png");
			progressDialog.Location = new Point(158,145);
			progressDialog.ForeColor = Color.Black;
			progressDialog.SetParent(this);
			if( RegionalSettings.IsCommaSeperator )
			{
				SetupNumPad = new NumPad("GuideNumPadNormalRegional.png", "GuideNumPadDownRegional.png", false);
			}
			else
			{
				SetupNumPad = new NumPad("GuideNumPadNormal.png", "GuideNumPadDown.png", false);
			}


			SetupNumPad.SetParent(this);
			CreateDoorButton();
			Initialize();
		}


		/// <summary>
		/// Reads a string by key from the resource manager the constructor set up.
		/// </summary>
		public static string GetResString(string resString)
		{
			return SetupResources.GetString(resString);
		}


		/// <summary>
		/// The sequence page is not added here; PageChanged inserts it only for flushing.
		/// </summary>
		protected override void CreatePages()
		{
			welcomePage = new RadioWizPage(this, SetupResources.GetString("welcome"));
			welcomePage.BodyText = SetupResources.GetString("welcomeMessage");
			welcomePage.PressText = SetupResources.GetString("welcomePress");
			welcomePage.BackColor = BackColor;
			welcomePage.HelpKey = Help.Keys.SetupGuide;

			actionPage = new ActionPage(this, SetupResources.GetString("action"));
			actionPage.BackColor = BackColor;
			actionPage.HelpKey = Help.Keys.SetupGuide;
			
			injectorsPage = new InjectorsPage(this, SetupResources.GetString("injectors"));
			injectorsPage.BackColor = BackColor;
			injectorsPage.HelpKey = Help.Keys.SetupGuide;
			
			sequencePage = new SequencePage(this, SetupResources.GetString("sequence"));
			sequencePage.BackColor = BackColor;
			sequencePage.HelpKey = Help.Keys.PrimePumps;

			pumpPage = new PumpPage(this, SetupResources.GetString("performAction"));
			pumpPage.BackColor = BackColor;
			pumpPage.HelpKey = Help.Keys.ActionOptions;

			finishPage = new FinishPage(this, SetupResources.GetString("finish"));
			finishPage.BackColor = BackColor;
			finishPage.HelpKey = Help.Keys.ActionOptions;

			// The order of adds is the step order: welcome, action, injectors, pump, finish, so
			// index 3 is the pump page until PageChanged inserts the sequence page there.
			wizPages.Add(welcomePage);
			wizPages.Add(actionPage);
			wizPages.Add(injectorsPage);
			wizPages.Add(pumpPage);
			wizPages.Add(finishPage);
		}

		
		/// <summary>
		/// Builds a hidden door button at a fixed spot with its label 45 pixels down; a press runs
		/// cmdDoor_Action.
		/// </summary>
		public static PlainButton CreateDoorButton()
		{
			Point btnLoc = new Point(182,138);

			PlainButton btnDoor = new PlainButton(btnLoc, "SetupDoorBtnNormal.png", 
			                                      "SetupDoorBtnDown.png", "Door",
			                                      new EventHandler(cmdDoor_Action));
			btnDoor.SetFont (new Font ("Tahoma", 12, FontStyle.Bold));
			btnDoor.CenterLabelHoriz = true;
			btnDoor.CenterLabelVert = false;
			btnDoor.LabelLocation = new Point (0, 45);
			btnDoor.Visible = false;	
			
			return btnDoor;
		}
			
		private static void cmdDoor_Action(object sender, EventArgs e)
		{
			// Asks for the opposite of the current door state: true when the door is open, false
			// when it is closed.
			Instrument.CloseDoor( !Instrument.Status.DoorClosed );
		}
		/// <summary>
		/// Keeps the sequence page at index 3, before the pump page, only while the action is
		/// FLUSH; this must run before the base moves pages.
		/// </summary>
		protected override void PageChanged()
		{
			if (Actions == ActionOptions.flush)
			{
				// The check keeps repeated page changes while flushing from inserting the page
				// again.
				if (wizPages[3] != sequencePage)
					wizPages.Insert(3, sequencePage);
			}
			else wizPages.Remove(sequencePage);
			// The injectors page's radios (none, injector 1, injector 2, both) sit one above the
			// InjectorOptions values that the pump page sends.
			Injectors = (InjectorOptions)(injectorsPage.ActiveIndex - 1);

			base.PageChanged();
		}


		protected override void cmdFinish_Action(object sender, EventArgs e)
		{
			// Finishing only hides the parent control and does not call the base handler.
			Parent.Visible = false;
		}

		protected override void CloseWizard()
		{
			Parent.Visible = false;
			base.CloseWizard();
		}
	}


	/// <summary>
	/// Lets the user choose standard or custom flush when flushing.
	/// </summary>
	public class SequencePage : RadioWizPage
	{
		/// <summary>
		/// DisplayAction casts FlushType straight to a radio index, so the radios line up only
		/// while standard and custom are values 0 and 1 of FlushOptions, in this add order.
		/// </summary>
		public SequencePage(Control parent, string title) : base(parent, title)
		{
			BodyText = SetupWizard.GetResString("sequenceMessage");
			RadioNormalArt = "SetupWizRadioNormal.png";
			RadioDownArt = "SetupWizRadioDown.png";
			AddRadio(SetupWizard.GetResString("standardFlush"));
			AddRadio(SetupWizard.GetResString("customFlush"));
		}


		public override bool Active
		{
			set
			{
				// Entering the page shows the stored FlushType; leaving it writes the selected
				// radio back to FlushType and Result.
				base.Active = value;
				if (value)
					DisplayAction();
				else UpdateAction();
			}
		}


		private void UpdateAction()
		{
			// An index other than 0 or 1 leaves FlushType and Result as they were.
			switch (ActiveIndex)
			{
				case 0: 
					SetupWizard.FlushType = FlushOptions.standard;
					Result = SetupWizard.GetResString("standardFlush");
					break;
				case 1: 
					SetupWizard.FlushType = FlushOptions.custom;
					Result = SetupWizard.GetResString("customFlush");
					break;
			}
		}


		private void DisplayAction()
		{
			ActivateRadio((int)SetupWizard.FlushType);
		}
	}
}
