/*
 * Sets the power state of the device named BKL1: through the Windows CE SetDevicePower call, and
 * remembers the last state that was set successfully.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace UIControls
{
  public class BackLight
  {
    private const int POWER_NAME = 0x00000001;

    enum DevicePowerState : int
    {
      Unspecified = -1,
      D0,
      D1,
      D2,
      D3,
      D4
    }

    [DllImport("coredll.dll")]
    static extern int SetDevicePower(string device, int deviceFlags, DevicePowerState deviceState);

    private static bool powerOn = true;

    public static bool PowerOn
    {
      get { return powerOn; }
      set
      {
        if (Environment.OSVersion.Platform != PlatformID.WinCE)
        {
          throw new PlatformNotSupportedException();
        }
        // True selects D0, the full-power state, and false selects D4, the off state.
        DevicePowerState state = value ? DevicePowerState.D0 : DevicePowerState.D4;
        int retVal = SetDevicePower("BKL1:", POWER_NAME, state);
        if (retVal != 0)
        {
          throw (new Win32Exception(retVal, "SetDevicePower failed: Error " + retVal));
        }
        // The value is stored only after a zero return, so a failed call leaves PowerOn reporting
        // the previous state.
        powerOn = value;
      }
    }




  }
}
