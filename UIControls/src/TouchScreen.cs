using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Globalization;
using System.Text;

namespace UIControls
{
  /// <summary>
  /// Provides operations on the touch screen calibration data.
  /// </summary>
  public class TouchScreen
  {
    /// <summary>
    /// Runs the touch screen calibration form.
    /// </summary>
    public static void Calibrate()
    {
      if (Environment.OSVersion.Platform != PlatformID.WinCE)
      {
        throw new PlatformNotSupportedException();
      }

      // Blocks until calibration is done, then disposes the form.
      using (TouchScreenForm calForm = new TouchScreenForm())
      {
        calForm.ShowDialog();
      }
    }

    private const string CalibrationKeyName = @"\Software\Hampshire\CurrentVersion\Global";

    /// <summary>
    /// Clears any previously-determined touch screen calibration coefficients.
    /// </summary>
    public static void ClearCalibrationData()
    {
      if (Environment.OSVersion.Platform == PlatformID.WinCE)
      {
        // Passing false means a missing key is not an error.
        Registry.LocalMachine.DeleteSubKey(CalibrationKeyName, false);
      }
    }

    private class WinCE
    {
      public const uint HKEY_LOCAL_MACHINE = 0x80000002;

      [DllImport("coredll.dll")]
      public static extern int RegFlushKey(uint hKey);
    }

    public static void SaveCalibrationData()
    {
      if (Environment.OSVersion.Platform == PlatformID.WinCE)
      {
        // Flushes all of HKEY_LOCAL_MACHINE so the calibration values survive a restart; the
        // return code is ignored.
        WinCE.RegFlushKey(WinCE.HKEY_LOCAL_MACHINE);
      }
    }

    /// <summary>
    /// Dumps the calibration data to a string for diagnostic purposes.
    /// </summary>
    /// <returns>The dumped calibration data, or null if the data isn't found.</returns>
    public static string CalibrationData
    {
      get
      {
        if (Environment.OSVersion.Platform == PlatformID.WinCE)
        {
          try
          {
            StringBuilder sb = new StringBuilder();
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(CalibrationKeyName))
            {
              // Throws when the key is absent; the catch below turns that into a null result.
              string[] names = key.GetValueNames();
              Array.Sort(names);
              // Sorted names give a stable order; only 4-byte binary values are listed, as
              // unsigned integers.
              foreach (string name in names)
              {
                byte[] bytes = key.GetValue(name) as byte[];
                if (bytes != null && bytes.Length == 4)
                {
                  sb.AppendFormat(CultureInfo.InvariantCulture, "{0}={1},", name, BitConverter.ToUInt32(bytes, 0));
                }
              }
            }
            // Output is name=value pairs joined by commas with no trailing comma, for example
            // a=1,b=2.
            return sb.ToString().TrimEnd(new char[] { ','});
          }
          catch
          {
          }
        }
        return null;
      }
    }
  }
}
