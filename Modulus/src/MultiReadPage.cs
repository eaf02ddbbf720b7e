/*
 * Wizard page that chooses between a single read, repeated reads and kinetic reads for the
 * protocol RunWizard is building. Activating the page loads the radio choice from that protocol.
 * Deactivating it writes the choice back and sets Result to the matching resource string.
 */
using System;
using System.Windows.Forms;
using UIControls;
using Beltetro.Instrument;

namespace Modulus
{
    public class MultiReadPage : RadioWizPage
    {
        /// <summary>
        /// The options in radio order (ActiveIndex).
        /// </summary>
        public enum MultiReadState
        {
            Off,
            Repeat,
            Kinetic
        }

        public MultiReadPage( Control parent, string title) : base( parent, title)
        {      
            BodyText = Guide.Resources.GetString("multiMessage");
                 
            AddRadio(Guide.Resources.GetString("multiOption1"));
            AddRadio(Guide.Resources.GetString("multiOption2"));
            AddRadio(Guide.Resources.GetString("multiOption3"));
        }

        /// <summary>
        /// The base setter runs first. The protocol is then read on entry to the page and written
        /// on exit, so a choice made here reaches the protocol only when the page is left.
        /// </summary>
        public override bool Active
        {
            set
            {
                base.Active = value;
                if(value == true)
                {
                    DisplayProtocol();                                      
                }
                else
                {
                    UpdateProtocol();
                }
            }
        }

        private void UpdateProtocol()
        {
            switch(ActiveIndex)
            {
                // Off means one run and no kinetics.
                case 0:
                    RunWizard.Protocol.GetCurrProtocolSerobj().RunCount = 1;
                    RunWizard.Protocol.GetCurrProtocolSerobj().Kinetics = false;
                    Result = Guide.Resources.GetString("off");
                    break;
                    
                case 1:
                    // Repeat fixes the run count at 10.
                    RunWizard.Protocol.GetCurrProtocolSerobj().RunCount = 10;
                    RunWizard.Protocol.GetCurrProtocolSerobj().Kinetics = false;
                    Result = Guide.Resources.GetString("repeat"); ;
                    break;

                case 2:
                    // Kinetic sets only the flag, so RunCount keeps whatever value it had.
                    RunWizard.Protocol.GetCurrProtocolSerobj().Kinetics = true;
                    Result = Guide.Resources.GetString("kinetic");
                    break;               
            }
        }

        private void DisplayProtocol()
        {
            int index = 0;

            // The third radio, Kinetic, is shown only for fluorescence and luminescence protocols,
            // which also get their own body text.
            if (RunWizard.Protocol.GetCurrProtocolSerobj().Type == OperationType.Fluorescence
            || RunWizard.Protocol.GetCurrProtocolSerobj().Type == OperationType.Luminescence)
            {
                ((TouchButton)radioBtns[2]).Visible = true;
                BodyText = Guide.Resources.GetString("multiLumiMessage");
            }
            else
            { 
                ((TouchButton)radioBtns[2]).Visible = false;
                BodyText = Guide.Resources.GetString("multiMessage");
            }
            
            // Kinetics takes precedence over the run count. Kinetics true selects Kinetic (2)
            // whatever the count; Kinetics false with RunCount 10 selects Repeat (1); RunCount 1
            // selects Off (0).
            if (RunWizard.Protocol.GetCurrProtocolSerobj().Kinetics)
            {
                index = 2;
            }
            else if (RunWizard.Protocol.GetCurrProtocolSerobj().RunCount > 1)
            {
                index = 1;
            }
            
            ActivateRadio(index);
        }
    }
}
