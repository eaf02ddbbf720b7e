/*
 * Checks that applying a locale ID sets the application locale, decimal and record separators, and
 * comma flag together, expecting 1034 to map to 3082.
 */
using Xunit;

namespace Modulus.Tests.Controls
{
	[Collection("UIControls")]
	public class RegionalSettingsTests
	{
		[Theory]
		[InlineData(1033, 1033, ".", ",")]
		[InlineData(1031, 1031, ",", ";")]
		[InlineData(1034, 3082, ",", ";")]
		public void LocaleSetsSeparators(int lcid, int appLcid, string decimalSeparator, string recordSeparator)
		{
			RegionalSettings.SetLoacleVariables(lcid);

			Assert.Equal(appLcid, RegionalSettings.ApplicationCurrentLocaleLCID);
			Assert.Equal(decimalSeparator, RegionalSettings.DecimalSeperator);
			Assert.Equal(recordSeparator, RegionalSettings.RecordSeparator);
			Assert.Equal(decimalSeparator == ",", RegionalSettings.IsCommaSeperator);
			// Restores 1033 for later tests sharing this static state; this line is skipped if an
			// assertion fails.
			RegionalSettings.SetLoacleVariables(1033);
		}
	}
}
