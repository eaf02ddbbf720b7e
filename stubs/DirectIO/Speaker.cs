// Stand-in for Beltetro.DirectIO.Speaker, the WinCE buzzer driver of the instrument's panel
// computer. There is no buzzer here: the stand-in keeps the tone and on/off state the callers set.
namespace Beltetro.DirectIO
{
    /// <summary>
    /// Buzzer: a tone frequency in hertz and an on/off switch.
    /// </summary>
    public static class Speaker
    {
        private static int frequency;
        private static bool on;

        public static void SetFrequency(int hz)
        {
            frequency = hz;
        }

        public static void TurnOn()
        {
            on = true;
        }

        public static void TurnOff()
        {
            on = false;
        }
    }
}
