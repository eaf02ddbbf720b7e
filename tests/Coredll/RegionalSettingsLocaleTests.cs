using Modulus;
using Xunit;

namespace Modulus.Tests.Coredll
{
    public class RegionalSettingsLocaleTests
    {
        // Tools tab > Set Locale > Yes makes these two calls (ServiceTabPanel.localeSelectorComboBox_Action).
        [Fact]
        public void ToolsTabLocaleChangeIsAccepted()
        {
            Assert.True(RegionalSettings.SetSystemDefaultLCID(RegionalSettings.GetKey("German (Germany)")));
            Assert.Equal(0, RegionalSettings.SetSystemPowerState(null, 0x00800000, 0x00001000));
        }
    }
}
