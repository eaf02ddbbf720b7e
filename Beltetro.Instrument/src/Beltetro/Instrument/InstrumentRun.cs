using System;
using System.Collections.Generic;
using System.Threading;

using Modulus;

namespace Beltetro.Instrument
{
    /// <summary>
    /// InstrumentRun class handles the run logic of instrument
    /// </summary>
    class InstrumentRun
    {
        private Timer periodTimer;
        /// <summary>
        /// Starts at 2 because the first read of a repeat run happens outside the timer. Each tick
        /// performs the next read.
        /// </summary>
        private int runIndex = 2;
        private Protocol runningProtocol = null;
        private string filename = null;

        /// <summary>
        /// Get the current result file name
        /// </summary>
        internal string GetFileName
        {
            get { return filename; }
        }

        /// <summary>
        /// Determine whether it's a repeat run.
        /// </summary>
        internal bool RepeatRun
        {
            get
            {
                if (this.periodTimer != null)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Get repeat count of run.
        /// </summary>
        internal int RepeatRunCount
        {
            get
            {
                return this.runningProtocol.GetCurrProtocolSerobj().RunCount;
            }
        }

        /// <summary>
        /// Set run index of repeat run
        /// </summary>
        public int RepeatRunIndex
        {
            get { return this.runIndex; }
            set { this.runIndex = value; }
        }

        /// <summary>
        /// Initialize
        /// </summary>
        internal void Initialize(Protocol protocol)
        {
            this.runningProtocol = protocol;

            this.runIndex = 2;
            filename = Instrument.BuildResultFilename(protocol);

            //set run timer
            if (runningProtocol.GetCurrProtocolSerobj().RunCount > 1)
            {
                // The period -1 makes this a one-shot timer. Each callback re-arms it with Change,
                // so a slow read never overlaps the next tick.
                this.periodTimer = new Timer(new TimerCallback(this.onRunPeriod)
                        , null
                        , this.runningProtocol.GetCurrProtocolSerobj().RunPeriod * 1000
                        , -1);
            }
            else  // stop timer
            {
                this.Stoptimer();
            }
        }

        /// <summary>
        /// Though this function seems complicated, it does the job.
        /// </summary>
        /// <param name="state"></param>
        private void onRunPeriod(object state)
        {
            // if the instrument is currently running, wait until it's finished.
            if (Instrument.Status.RunState == RunState.Running)
            {
                // While a read is still in progress, the next read is retried in one second
                // instead of being started.
                Timer timer = this.periodTimer;
                if (timer != null)
                    timer.Change(1 * 1000
                        , -1);
                return;
            }
            else if (Instrument.Status.RunState != RunState.StartingRun)
            {
                // Any state other than Running or StartingRun ends the repeat sequence.
                this.Stoptimer();
                return;                
            }

            /// Reset the injection state, can't inject again in next period.
            runningProtocol.GetCurrProtocolSerobj().SetInject(InjectorID.Left, false);
            runningProtocol.GetCurrProtocolSerobj().SetInject(InjectorID.Right, false);
            
            Instrument.StartRead();
            // The repeat run finishes after the read numbered RunCount. For example, RunCount 3
            // reads at indices 2 and 3 from the timer.
            this.runIndex++;

            // repeat run is finished.
            if (this.runIndex > runningProtocol.GetCurrProtocolSerobj().RunCount)
            {
                this.Stoptimer();
                return;
            }

            // The timer can already have been stopped from another thread, so it is checked for
            // null before re-arming.
            if (this.periodTimer != null)
            {
                this.periodTimer.Change(this.runningProtocol.GetCurrProtocolSerobj().RunPeriod * 1000
                    , -1);
            }
        }

        /// <summary>
        /// Stop run timer.
        /// </summary>
        public void Stoptimer()
        {
            if (this.periodTimer != null)
            {
                this.periodTimer.Dispose();
                this.periodTimer = null;
            }
        }
    }

    /// <summary>
    /// Date time comparer for y-axis of plot.
    /// </summary>
    public class DateComparer : System.Collections.IComparer
    {
        public int Compare(Object info1, Object info2)
        {
            // The arguments are swapped so dates sort newest first.
            return DateTime.Compare((DateTime)info2, (DateTime)info1);
        }
    }
}
