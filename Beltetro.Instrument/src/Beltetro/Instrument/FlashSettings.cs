/*
 * Gives a single shared ConfigSettings, created on first use from a fixed file under the flash
 * drive root; FlashSettings itself only passes its path to ConfigSettings.
 */
using System.IO;
using Beltetro.LLC.Client;

namespace Beltetro.Instrument
{
	public class FlashSettings : ConfigSettings
	{
		private static ConfigSettings   advSettings;
		public static ConfigSettings Advanced
		{
            get
            {
                // Built on the first read and reused after that, so the path is fixed by
                // FlashDrive.Root as it was at that first read.
                if (advSettings == null)
                {
                    object dummy = FlashDrive.Detected;

                    string fileSpec = Path.Combine(FlashDrive.Root, @"Modulus Microplate\ConfigSettings.xml");

                    advSettings = new ConfigSettings(fileSpec);
                }

                return advSettings;
            }
		}
		
		public FlashSettings(string path)
            : base(path)
		{		
		}//end constructor
	}//end class
}//end namespace
