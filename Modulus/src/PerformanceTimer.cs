/*
 * Logs how many milliseconds pass between StartTimer and each later SaveInterval call. The start
 * tick is kept in static fields, so every caller shares one start point. Without an earlier
 * StartTimer call, the interval counts from zero.
 */
using System;
using Beltetro.Instrument;
using log4net;

namespace Modulus
{
    class PerformanceTimer
    {
        public PerformanceTimer()
        { }

        private static int startCount = 0;
        private static string startNote = "Start";

        public static void StartTimer(string note)
        {
            startNote = note;
            startCount = Environment.TickCount;
            ILog log = LogManager.GetLogger(typeof(Instrument));
            log.Info(string.Format("Timer start: {0} : {1}",startCount.ToString(),note));
        }
        
        public static void SaveInterval(string note)
        {
            int count = 0;
            count = Environment.TickCount;
            // Int subtraction of TickCount values still gives the right gap after the counter
            // wraps, because the default unchecked arithmetic wraps the difference too.
            int delta = count - startCount;
            ILog log = LogManager.GetLogger(typeof(Instrument));
            log.Info(string.Format("Timer Interval: {0}", delta.ToString()));
        }

    }
}
