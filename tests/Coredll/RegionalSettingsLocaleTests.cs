using Modulus;
using Xunit;

namespace Modulus.Tests.Coredll
{
    public class RegionalSettingsLocaleTests
    {
        // Tools tab > Set Locale > Yes first sets the new default locale (ServiceTabPanel.localeSelectorComboBox_Action);
        // the restart that follows ends the program.
        [Fact]
        public void ToolsTabLocaleChangeIsAccepted()
        {
            Assert.True(RegionalSettings.SetSystemDefaultLCID(RegionalSettings.GetKey("German (Germany)")));
        }
    }
}
