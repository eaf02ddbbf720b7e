/*
 * Wizard page where the user picks Luminescence, Fluorescence or Absorbance for
 * RunWizard.Protocol's current protocol object. When the page becomes active, it selects the radio
 * that matches the stored operation type. When the page is deactivated, it writes the chosen type
 * back and sets Result to the localized name. The radio indexes 0, 1 and 2 follow the AddRadio
 * order in the constructor, and every switch in the class relies on that order.
 */
using System;
using System.Windows.Forms;
using UIControls;
using Beltetro.Instrument;
using Beltetro.LLC.Client;
using Help = Beltetro.Instrument.Help;

namespace Modulus
{
    /// <summary>
    /// Selection of measurement type (Absorbance, Fluorescence or Luminescence)
    /// </summary>
    public class ReaderTypePage : RadioWizPage
    {
        /// <summary>
        /// The AddRadio order fixes the indexes: 0 is luminescence, 1 is fluorescence, 2 is
        /// absorbance.
        /// </summary>
        public ReaderTypePage(Control parent, string title)
            : base(parent, title)
        {
            BodyText = Guide.Resources.GetString("measMessage");
            AddRadio(Guide.Resources.GetString("luminescence"));
            AddRadio(Guide.Resources.GetString("fluorescence"));
            AddRadio(Guide.Resources.GetString("absorbance"));
        }

        public override bool Active
        {
            set
            {
                // The base page is updated first. Then the radio selection is loaded on
                // activation, or saved to the protocol on deactivation.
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

        /// <summary>
        /// Returns help key, associated with current page
        /// </summary>
        public override Beltetro.Instrument.Help.Keys HelpKey
        {
            get
            {
                // Any index outside 0–2 falls back to the luminescence help key.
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
        /// When ActiveIndex is outside 0–2, no case matches, so neither the protocol type nor
        /// Result changes.
        /// </summary>
        private void UpdateProtocol()
        {
            switch (ActiveIndex)
            {
                case 0:
                    RunWizard.Protocol.GetCurrProtocolSerobj().Type = OperationType.Luminescence;
                    Result = Guide.Resources.GetString("luminescence");
                    
                    break;
                case 1:
                    RunWizard.Protocol.GetCurrProtocolSerobj().Type = OperationType.Fluorescence;
                    Result = Guide.Resources.GetString("fluorescence");
                    break;
                case 2:
                    RunWizard.Protocol.GetCurrProtocolSerobj().Type = OperationType.Absorbance;
                    Result = Guide.Resources.GetString("absorbance");
                    break;
            }
        }

        private void DisplayProtocol()
        {
            // Starts at 0, so any operation type other than the three listed selects the
            // luminescence radio.
            int index = 0;

            switch (RunWizard.Protocol.GetCurrProtocolSerobj().Type)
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
