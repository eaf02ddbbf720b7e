/*
 * Hides or shows the Windows CE mouse cursor by driving the ShowCursor display counter to a fixed
 * value, and remembers the last requested state. On other platforms it does nothing.
 */
using System;
using System.Runtime.InteropServices;

namespace UIControls
{
  public class MouseCursor
  {
    [DllImport("coredll.dll")]
    private static extern int ShowCursor(bool show);

    private static bool visible = true;

    public static void Hide()
    {
      if (Environment.OSVersion.Platform == PlatformID.WinCE)
      {
        int i = ShowCursor(false);
        // ShowCursor returns the new display count, and these two loops settle that count at
        // exactly -5 whatever it started at.
        while (i > -5)
        {
          i = ShowCursor(false);
        }
        while (i < -5)
        {
          i = ShowCursor(true);
        }
        visible = false;
      }
    }

    public static void Show()
    {
      if (Environment.OSVersion.Platform == PlatformID.WinCE)
      {
        // Settles the count at exactly 0, the lowest count at which the cursor is displayed.
        int i = ShowCursor(true);
        while (i < 0)
        {
          i = ShowCursor(true);
        }
        while (i > 0)
        {
          i = ShowCursor(false);
        }
        visible = true;
      }
    }


    public static bool Visible
    {
      get { return visible; }
      set
      {
        if (value)
          Show();
        else
          Hide();
      }
    }

    public static void Reset()
    {
      Visible = visible;
    }
  }
}
