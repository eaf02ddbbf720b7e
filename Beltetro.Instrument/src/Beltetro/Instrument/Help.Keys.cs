/*
 * Lists the topic keys the help form can open, and a comparer for string group names that puts
 * "blank" before every other name and orders the rest by string.CompareTo. Help picks a topic by a
 * key's name, not its numeric value.
 */
using System;
using System.Windows.Forms;

using UIControls;
using Beltetro.LLC.Client;

namespace Beltetro.Instrument
{
    public partial class Help : System.Windows.Forms.Form
    {      
      
        /// <summary>
        /// Each member's name is compared as text with a HelpTopic's Key, so renaming one makes
        /// ShowKeyHelp fall back to the first topic.
        /// </summary>
        public enum Keys
        {
            ProtocolWizard, LumProtocol, FluoProtocol, AbsProtocol, FluOpticalKits, PlateSetUp, IntegrationTime,
            SaveProtocol, Repeat, AbsFilter, LumKinetic, SelectPlateFormat, PresetProtocol, UserProtocol, 
            StartStopRun, InjectorCare, ChangeStoredProtocols, FluNotIn, LumNotIn, AbsNotIn, ErrorNoFilter, 
            ErrorWrongFilter, PMTact, CFMethodNotCompatible, FieldHasZeroValue, WillResetWellMap,
            InjectorWizard, InjectorRetrieval, InjectorPrime, InjectorFlush, ResultsDisplay, Results,
            USBIcon, USBPort, Tools, Home,
            // Keys the screens open; added after the ones above, which keep their values.
            About, ActionOptions, GUIDE_PROTOCOL_F, GUIDE_PROTOCOL_U, LoadProtocol, LoadProtocolFactory,
            LoadResults, Main, Multiplex, PressInjectors, PrimePumps, PumpFlush, PumpPrime, PumpPurge,
            ReadProtocol, ReaderTypeAbs, ReaderTypeFlo, ReaderTypeLum, RunWizardMainScreen, SWFlash,
            SWResults, SetupGuide, StaticRead3C, StaticRead3D, WELCOME, WellFormatSelection, WellSelection,
            READERTYPE, MULTIREADS, PLATEFORMAT, DARKADAPT, WAVELENGTH, FILTERS, COMPOUNDS, READ,
            PLATEWIZARD, FINISH, FINISH_ABSORBANCE, FINISH_FLUORESCENCE, FINISH_LUMINESCENCE, SELECTPROTOCOL
        }


        
    }//end class
    ////////////////////////////ui classes///////////////////////////
    internal class GroupComparer : System.Collections.IComparer
    {
        /// <summary>
        /// Both arguments must be strings, or the casts throw; for example "blank" against "Abs"
        /// gives -1, and two "blank" values give 0.
        /// </summary>
        public int Compare(object a, object b)
        {
            string sa = (string)a;
            string sb = (string)b;

            if (sa == "blank")
            {
                if (sb == "blank") return 0;
                else return -1;
            }
            else if (sb == "blank") return 1;
            else return sa.CompareTo(sb);
        }
    }
}//end namespace
