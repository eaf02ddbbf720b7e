/*
 * Measurement-type page of the protocol selection wizard. It offers Luminescence, Fluorescence and
 * Absorbance and keeps the choice in SelectWizard.ProtocolInfo.OperationType. Activating the page
 * selects the radio that matches the stored type. Leaving the page stores the chosen type and sets
 * Result to its localized name from SelectWizard.SelectResources. Radio indexes 0, 1 and 2 are
 * tied to the AddRadio order in the constructor.
 */
using System.Windows.Forms;
using UIControls;
using Beltetro.Instrument;
using Beltetro.LLC.Client;
using Help = Beltetro.Instrument.Help;

namespace Modulus.SelectProtocol
{
    /// <summary>
    /// Lets user select the measurement type.
    /// </summary>
    public class MeasurementPage : RadioWizPage
    {
        /// <summary>
        /// Index order set here (0 luminescence, 1 fluorescence, 2 absorbance) must match the
        /// switches in HelpKey, UpdateProtocol and DisplayProtocol.
        /// </summary>
        public MeasurementPage(Control parent, string title) : base(parent, title)
        {
            BodyText = SelectWizard.SelectResources.GetString("measMessage");
            AddRadio(SelectWizard.SelectResources.GetString("luminescence"));
            AddRadio(SelectWizard.SelectResources.GetString("fluorescence"));
            AddRadio(SelectWizard.SelectResources.GetString("absorbance"));
        }

        public override bool Active
        {
            set
            {
                // The base state is set before the selection is either shown or saved.
                base.Active = value; 

                if (value)
                {
                    DisplayProtocol();
                }
                else
                {
                    UpdateProtocol();
                }
            }
        }

        public override Beltetro.Instrument.Help.Keys HelpKey
        {
            get
            {
                // Indexes outside 0–2 return the luminescence help key.
                switch (ActiveIndex)
                {
                    case 0:
                        return Beltetro.Instrument.Help.Keys.ReaderTypeLum;

                    case 1:
                        return Beltetro.Instrument.Help.Keys.ReaderTypeFlo;

                    case 2:
                        return Beltetro.Instrument.Help.Keys.ReaderTypeAbs;

                    default:
                        return Beltetro.Instrument.Help.Keys.ReaderTypeLum;
                }
            }
        }
        
        /// <summary>
        /// When no radio index 0–2 is active, OperationType and Result keep their previous values.
        /// </summary>
        private void UpdateProtocol()
        {
            switch (ActiveIndex)
            {
                case 0:
                    SelectWizard.ProtocolInfo.OperationType = OperationType.Luminescence;
                    Result = SelectWizard.SelectResources.GetString("luminescence");
                    
                    break;
                case 1:
                    SelectWizard.ProtocolInfo.OperationType = OperationType.Fluorescence;
                    Result = SelectWizard.SelectResources.GetString("fluorescence");
                    break;
                case 2:
                    SelectWizard.ProtocolInfo.OperationType = OperationType.Absorbance;
                    Result = SelectWizard.SelectResources.GetString("absorbance");
                    break;
            }
        }

        private void DisplayProtocol()
        {
            // Defaults to 0, so an unlisted operation type shows luminescence as selected.
            int index = 0;

            switch (SelectWizard.ProtocolInfo.OperationType)
            {
                case OperationType.Luminescence:
                    index = 0;
                    break;
                case OperationType.Fluorescence:
                    index = 1;
                    break;
                case OperationType.Absorbance:
                    index = 2;
                    break;
            }
            ActivateRadio(index);
        }
    }
}
