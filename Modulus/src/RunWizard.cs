/*
 * A wizard that builds a new protocol step by step and saves it as a user protocol. A static
 * Protocol holds the protocol being built, and StartWizard replaces it with a fresh one before the
 * base class resets and shows the pages. CreatePages builds each page once, and AddPages rebuilds
 * the ordered page list on every page change from the protocol's operation type, kinetics flag,
 * run count and injector settings, so steps appear or drop out as choices change. Finish names the
 * protocol, writes it, opens it and switches to the Read tab.
 */
using System;
using System.Resources;
using System.Windows.Forms;
using Help = Beltetro.Instrument.Help;
using Beltetro.Instrument;
using UIControls;

namespace Modulus
{
	public class RunWizard : WizardBase
	{
		/// <summary>
		/// Static, so a single protocol is shared by every RunWizard and by any code that reaches
		/// it through the class.
		/// </summary>
		public static Protocol Protocol = new Protocol();
		
		private RadioWizPage welcomePage;
		private ReaderTypePage measurementPage;
		private MultiReadPage multiReadPage;
		private PlateFormatPage plateFormatPage;
		private DarkAdaptPage darkAdaptPage;
		private AbsDualPage absDualPage;
		private AbsWavePage absWavePage;
		private Filterpage filterPage;
		private InjectorsPage injectorsPage;
		private ReadingPage readingPage;
		private PlateWellsPage plateWellsPage;
		private KineticPage kineticPage;
		private RepeatPage repeatPage;
		private FinishPage finishPage;
		
		public RunWizard(Control parent) : base(parent)
		{
			// The base Initialize calls this class's CreatePages, so every page field is filled
			// before the progress control is built over wizPages.
			Initialize();
		}

		protected override void CreatePages()
        {
			welcomePage = new RadioWizPage(this, Guide.Resources.GetString("welcome"));
			welcomePage.BodyText = Guide.Resources.GetString("welcomeMessage");
			welcomePage.PressText = Guide.Resources.GetString("welcomePress");
			welcomePage.HelpKey = Help.Keys.WELCOME;

			measurementPage = new ReaderTypePage(this,Guide.Resources.GetString("measurement"));
			measurementPage.HelpKey = Help.Keys.READERTYPE;

			multiReadPage = new MultiReadPage(this, Guide.Resources.GetString("multiReads"));
			multiReadPage.HelpKey = Help.Keys.MULTIREADS;

			// This title is a fixed string, unlike the other titles, which come from the
			// resources.
			plateFormatPage = new PlateFormatPage(this, "Plate Format");
			plateFormatPage.HelpKey = Help.Keys.PLATEFORMAT;

			darkAdaptPage = new DarkAdaptPage(this, Guide.Resources.GetString("darkAdapt"));
			darkAdaptPage.HelpKey = Help.Keys.DARKADAPT;

			absWavePage = new AbsWavePage(this,Guide.Resources.GetString("reading"));
			absWavePage.HelpKey = Help.Keys.WAVELENGTH;

			absDualPage = new AbsDualPage(this,Guide.Resources.GetString("wavelength"));
			absDualPage.HelpKey = Help.Keys.WAVELENGTH;

			filterPage = new Filterpage(this, Guide.Resources.GetString("reading"));
			filterPage.HelpKey = Help.Keys.FILTERS;

			injectorsPage = new InjectorsPage(this, Guide.Resources.GetString("compounds"));
			injectorsPage.HelpKey = Help.Keys.COMPOUNDS;

			readingPage = new ReadingPage(this, Guide.Resources.GetString("reading"));
			readingPage.HelpKey = Help.Keys.READ;
			
			plateWellsPage = new PlateWellsPage(this, Guide.Resources.GetString("plateWells"));
			plateWellsPage.HelpKey = Help.Keys.PLATEWIZARD;

			kineticPage = new KineticPage(this, Guide.Resources.GetString("kineticTitle"));
			// The kinetic and repeat pages reuse the dark-adapt and multi-read help keys.
			kineticPage.HelpKey = Help.Keys.DARKADAPT;

			repeatPage = new RepeatPage(this, Guide.Resources.GetString("repeatTitle"));
			repeatPage.HelpKey = Help.Keys.MULTIREADS;

			finishPage = new FinishPage(this, Guide.Resources.GetString("finish"), 
				Guide.Resources.GetString("finishProtocolName"));

			finishPage.BodyText = Guide.Resources.GetString("finishMessage");
			finishPage.PressText = Guide.Resources.GetString("finishPress");
			finishPage.HelpKey = Help.Keys.FINISH;
			
			AddPages();
		}

		public override void StartWizard()
		{
			// This must come before base.StartWizard, which calls PageChanged, and that rebuilds
			// the page list from this Protocol.
			Protocol = new Protocol();
			base.StartWizard();
		}

		protected override void cmdFinish_Action(object sender, EventArgs e)
		{
			UIManager uiManager = UIManager.Instance();
			Protocol.GetCurrProtocolSerobj().Label = finishPage.ProtocolName;

			// Copy current protocol and open it
			ProtocolInfo pi = new ProtocolInfo();
			pi.OperationType = Protocol.GetCurrProtocolSerobj().Type;
			pi.Name = Protocol.GetCurrProtocolSerobj().Label;
			pi.Category = ProtocolCat.User;
			// The category is set on the protocol object as well as on pi, so both record User.
			Protocol.GetCurrProtocolSerobj().Category = pi.Category;
		
			Beltetro.Instrument.Instrument.ProtocolFiles.GetProtocolDirectory(pi);

			// A result other than true means the write failed: Finish returns with the wizard
			// still showing and nothing opened.
			Boolean bError = Protocol.WriteProtocolFile(pi);
			if (bError != true) // Problem writing out protocol file.
			{
				return;
			}

			uiManager.OpenProtocol(pi);
			// The flag is true only while ActivateTab runs and is cleared right after it.
			uiManager.IsNewProtocolPageVisible = true;
			uiManager.ActivateTab(TabSelector.Tabs.Read);
			uiManager.IsNewProtocolPageVisible = false;
			uiManager.ShowGuide(false);
		}

		#region page stuff
		protected override void PageChanged()
		{
			// Clearing and refilling the list on each change lets earlier answers add or remove
			// later pages. base.PageChanged then updates the buttons, title and progress for the
			// new list.
			wizPages.Clear();
			AddPages();
			base.PageChanged();
		}

		private void AddPages()
		{
			// Index 3 is the slot just after welcome, measurement and multi-read, so type-specific
			// pages go before plate format. Each insert advances it, which keeps them in order.
			// Example for absorbance: welcome, measurement, multi-read, dual, wave, plate format,
			// plate wells, finish.
			int pageIndex = 3;
			bool kinetic = false;
			wizPages.Add(welcomePage);
			wizPages.Add(measurementPage);
			wizPages.Add(multiReadPage);
			wizPages.Add(plateFormatPage);
			wizPages.Add(plateWellsPage);
			wizPages.Add(finishPage);

			switch(Protocol.GetCurrProtocolSerobj().Type)
			{
				case OperationType.Absorbance:
					wizPages.Insert(pageIndex++, absDualPage);
					wizPages.Insert(pageIndex++, absWavePage);
					ResetPage(injectorsPage);
					// A kinetic choice on the multi-read page is cleared for absorbance.
					if (((MultiReadPage)multiReadPage).ActiveIndex == (int)MultiReadPage.MultiReadState.Kinetic)
					{
						ResetPage(multiReadPage);
					}
					break;
				case OperationType.Luminescence:
					if(Protocol.GetCurrProtocolSerobj().Kinetics == true)
					{
						wizPages.Insert(pageIndex++,darkAdaptPage);
						kinetic = true;
					}

					// The injectors page appears only for kinetic runs or a run count of 1;
					// otherwise its choice is reset.
					if (Protocol.GetCurrProtocolSerobj().Kinetics == true || Protocol.GetCurrProtocolSerobj().RunCount == 1)
						wizPages.Insert(pageIndex++,injectorsPage);
					else
						ResetPage(injectorsPage);
					wizPages.Insert(pageIndex++,readingPage);

					// Integration is offered only when luminescence is not kinetic.
					if (Protocol.GetCurrProtocolSerobj().Kinetics == true)
						((ReadingPage)readingPage).Integration = false;
					else
						((ReadingPage)readingPage).Integration = true;

					ResetPage(absDualPage);										
					break;
				case OperationType.Fluorescence:
					wizPages.Insert(pageIndex++, filterPage);
					if(Protocol.GetCurrProtocolSerobj().Kinetics == true)
					{
						wizPages.Insert(pageIndex++,darkAdaptPage);
						kinetic = true;
					}

					if (Protocol.GetCurrProtocolSerobj().Kinetics == true || Protocol.GetCurrProtocolSerobj().RunCount == 1)
						wizPages.Insert(pageIndex++,injectorsPage);
					else
						ResetPage(injectorsPage);

					// The reading page is added only when either injector is on, and then always
					// without integration. Example, kinetic fluorescence with the left injector:
					// welcome, measurement, multi-read, filter, dark adapt, injectors, reading,
					// plate format, plate wells, kinetic, finish.
					bool inject0 = (Protocol.GetCurrProtocolSerobj().GetInject(InjectorID.Left) == true); 
					bool inject1 = (Protocol.GetCurrProtocolSerobj().GetInject(InjectorID.Right) == true);
					if (inject0 == true || inject1 == true) 
					{
						wizPages.Insert(pageIndex++,readingPage);				
						((ReadingPage)readingPage).Integration = false;
					}

					ResetPage(absDualPage);
					break;
			}
			// The kinetic or repeat page always goes just before finish. kinetic stays false for
			// absorbance, so absorbance never gets the kinetic page, and repeat appears only for a
			// run count above 1.
			if(kinetic)
				wizPages.Insert(wizPages.Count - 1, kineticPage);
			else
			{
				if (Protocol.GetCurrProtocolSerobj().RunCount > 1)
					wizPages.Insert(wizPages.Count - 1, repeatPage);
			}
		}
		/// <summary>
		/// Used on pages left out of the list: it returns ActiveIndex to 0 and clears Active, so a
		/// choice made on them earlier is dropped.
		/// </summary>
		private void ResetPage(RadioWizPage page)
		{
			page.ActiveIndex = 0;
			page.Active = false;
		}
		#endregion
	}
}
