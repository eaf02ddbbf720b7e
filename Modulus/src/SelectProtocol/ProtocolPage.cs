/*
 * A wizard page that opens the guide protocol pad when it becomes active and points the pad at the
 * factory and user protocol directories for the operation type chosen in the wizard. When the page
 * is deactivated, it copies the chosen category and protocol name back into
 * SelectWizard.ProtocolInfo, closes the pad and sets the page Result. The help key follows the
 * list the pad is showing.
 */
namespace Modulus.SelectProtocol
{
    using System.Windows.Forms;

    using static Guide;
    using Beltetro.Instrument;
    using Help = Beltetro.Instrument.Help;
    using UIControls;

    public class ProtocolPage : WizardPage
    {
        public ProtocolPage(Control parent, string title) : 
            base(parent, title)
        {
        }

        public override bool Active
        {
            set
            {
                // The base state is updated before the pad is shown or hidden.
                base.Active = value;

                if(value)
                {
                    ShowProtocolPad();
                }
                else
                {
                    HideProtocolPad();
                }
            }
        }
        private void ShowProtocolPad()
        {
            // One temporary ProtocolInfo is reused: its category is switched to look up each
            // directory.
            ProtocolInfo protInfo = new ProtocolInfo();

            protInfo.OperationType = SelectWizard.ProtocolInfo.OperationType;
            protInfo.Category = ProtocolCat.Factory;
            GuideProtocolPad.FactoryDirectory = Instrument.ProtocolFiles.GetProtocolDirectory(protInfo);

            protInfo.Category = ProtocolCat.User;
            GuideProtocolPad.UserDirectory = Instrument.ProtocolFiles.GetProtocolDirectory(protInfo);
            // The pad opens on the factory list only when the wizard's current category is
            // Factory.
            GuideProtocolPad.Factory = SelectWizard.ProtocolInfo.Category == ProtocolCat.Factory;
            GuideProtocolPad.ShowWithoutSetting(-1);
        }
        private void HideProtocolPad()
        {

            // The pad's Factory flag shows which list the user left it on, and that list becomes
            // the wizard's category.
            if(GuideProtocolPad.Factory)
            {
                SelectWizard.ProtocolInfo.Category = ProtocolCat.Factory;
            }
            else
            {
                SelectWizard.ProtocolInfo.Category = ProtocolCat.User;
            }
            SelectWizard.ProtocolInfo.Name = GuideProtocolPad.SelectedProtocol;
            ((EditPad)GuideProtocolPad).Close();
            // Result is set from the name the pad was showing when the page was deactivated.
            Result = SelectWizard.ProtocolInfo.Name;

        }

        public override Help.Keys HelpKey
        {
            get 
            {
                // Factory and user protocol lists have separate help keys.
                if(GuideProtocolPad.Factory)
                {
                    return(Help.Keys.GUIDE_PROTOCOL_F);
                }
                return(Help.Keys.GUIDE_PROTOCOL_U);
            }
        }
    }
}
