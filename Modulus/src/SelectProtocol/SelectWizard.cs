/*
 * A three-page wizard (welcome, protocol choice, finish) that opens an existing protocol. The
 * static ProtocolInfo holds the selection; StartWizard resets it to a factory luminescence
 * protocol before the pages are shown. Each page change points the finish page's help at the
 * selected operation type, and Finish opens the selection, switches to the Read tab and hides the
 * guide.
 */
using System;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using UIControls;
using Modulus.SelectProtocol;
using Beltetro.Instrument;
using Help = Beltetro.Instrument.Help;

namespace Modulus.SelectProtocol
{
	public class SelectWizard : WizardBase
	{
		public static ResourceManager SelectResources;
		public static ProtocolInfo ProtocolInfo = new ProtocolInfo();
		
		private RadioWizPage welcomePage;
		private ProtocolPage protocolPage;
		private RadioWizPage finishPage;

		public SelectWizard(Control parent) : base(parent)
		{
			Assembly assembly = Assembly.GetExecutingAssembly();
			// Must come before Initialize, since Initialize calls CreatePages, which reads every
			// title and message from SelectResources. The static field is replaced each time a
			// SelectWizard is built.
			SelectResources = new ResourceManager("Modulus.SelectProtocol.Resources", assembly);		
			Initialize();
		}

		protected override void CreatePages()
        {
			welcomePage = new RadioWizPage(this, SelectResources.GetString("welcome"));
			welcomePage.BodyText = SelectResources.GetString("welcomeMessage");
			welcomePage.PressText = SelectResources.GetString("welcomePress");
			welcomePage.HelpKey = Help.Keys.WELCOME;

			protocolPage = new ProtocolPage(this, SelectResources.GetString("protocol"));
			protocolPage.HelpKey = Help.Keys.SELECTPROTOCOL;

			finishPage = new RadioWizPage(this, SelectResources.GetString("finish"));
			finishPage.BodyText = SelectResources.GetString("finishMessage");
			finishPage.PressText = SelectResources.GetString("finishPress");
			finishPage.HelpKey = Help.Keys.FINISH_LUMINESCENCE;

			wizPages.Add(welcomePage);
			wizPages.Add(protocolPage);
			wizPages.Add(finishPage);
		}

		protected override void PageChanged()
		{
			// An operation type other than these three keeps the finish page's previous help key.
			switch(ProtocolInfo.OperationType)
			{
				case OperationType.Absorbance:
					finishPage.HelpKey = Help.Keys.FINISH_ABSORBANCE;
					break;
				case OperationType.Luminescence:
					finishPage.HelpKey = Help.Keys.FINISH_LUMINESCENCE;
					break;
				case OperationType.Fluorescence:
					finishPage.HelpKey = Help.Keys.FINISH_FLUORESCENCE;
					break;
			}
			base.PageChanged();
		}

		public override void StartWizard()
		{
			// Defaults are set before base.StartWizard, so the first PageChanged already sees
			// Luminescence.
			SetDefaultProtocols();
			base.StartWizard();
		}

		private void SetDefaultProtocols()
		{
			ProtocolInfo.OperationType = OperationType.Luminescence;
			ProtocolInfo.Category = ProtocolCat.Factory;
			ProtocolInfo.Name = "Luminescence Protocol";
		}

        protected override void cmdFinish_Action(object sender, EventArgs e)
        {
			UIManager uiManager = UIManager.Instance();
			uiManager.OpenProtocol(ProtocolInfo);
			uiManager.ActivateTab(TabSelector.Tabs.Read);
			uiManager.ShowGuide(false);
		}
   	}
}
