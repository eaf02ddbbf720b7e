using System;
using Beltetro.Instrument;

namespace Modulus
{
    public partial class ReadingPage
    {
        /// <summary>
        /// Adds the stored value and unit to the summary line of each setting of one injector
        /// whose sub-page has been passed. subIndex is the sub-page shown within this injector's
        /// group (the settings before it are done); the row is the injector's place in subValues.
        /// </summary>
        private void SetInjectorResults(int subIndex, InjectorID injectorID)
        {
            string[] values = subValues[(int)injectorID];
            // The values are read from the injector SaveSetting wrote them to: when only the
            // second injector is on, its settings come first.
            InjectorID valueID = injectorID;
            if (RunWizard.Protocol.GetCurrProtocolSerobj().GetInject(InjectorID.Left) == false)
                valueID = InjectorID.Right;

            // Once the page has been left, the sub-page it was left from is done as well.
            int done = Active ? subIndex : subIndex + 1;
            for (int item = 0; item < Math.Min(done, subItemCount); item++)
            {
                switch (item)
                {
                    case (int)ReadingPage.settingType.volume:
                        values[item] += " " + RunWizard.Protocol.GetCurrProtocolSerobj().GetVolume(valueID).ToString()
                            + " " + Guide.Resources.GetString("microliter");
                        break;
                    case (int)ReadingPage.settingType.delay:
                        values[item] += " " + RunWizard.Protocol.GetCurrProtocolSerobj().GetDelay(valueID).ToString()
                            + " " + Guide.Resources.GetString("seconds");
                        break;
                    case (int)ReadingPage.settingType.speed:
                        values[item] += " " + RunWizard.Protocol.GetCurrProtocolSerobj().GetDispSpeed(valueID).ToString()
                            + " " + Guide.Resources.GetString("microL/sec");
                        break;
                    case (int)ReadingPage.settingType.integration:
                        values[item] += " " + RunWizard.Protocol.GetCurrProtocolSerobj().GetIntegrationTime(valueID).ToString()
                            + " " + Guide.Resources.GetString("seconds");
                        break;
                }
            }
        }
    }
}
