using System;
using System.Threading;
using Beltetro.LLC.Client;

namespace Beltetro.Instrument
{
	/// <summary>
	/// Switches the PMT on and off through the instrument client and reports
	/// the PMT state once the activation period has elapsed.
	/// </summary>
	public class InstrumentPMT
	{
		// Instrument Client Proxy object provided at construction
		private InstrumentClient instrumentClient;

		// timer responsible for PMT activation
		private Timer activationTimer;
		/// <summary>
		/// The PMT counts as activated only after this span, five minutes, unless
		/// StartPMTActivationTimer cuts it short.
		/// </summary>
		private TimeSpan activationSpan = new TimeSpan(0,5,0);	
		
		public InstrumentPMT(InstrumentClient instrumentClient)
		{		
			this.instrumentClient = instrumentClient;  
			
			Instrument.PMTStatus( PMTState.Deactivated );
		}//end constructor
		
		public TimeSpan ActivationSpan
		{
			get {return activationSpan;}
		}
		
        public void Activate(bool state, ref InstrumentStatus currentStatus)
        {
            instrumentClient.ActivatePMT( state );

            if ( state )
            {
                currentStatus.PMTState = PMTState.Activating;
                // Recorded so callers can tell how much of the activation span has passed.
                currentStatus.PMTActivationStartTime = DateTime.Now;

                // One-shot timer: fires once after the activation span, period -1 disables
                // repeats. Its callback runs on a thread-pool thread, not the UI thread.
                if (activationTimer != null)
                {
                    activationTimer.Dispose();
                }
                activationTimer = new Timer(new TimerCallback(onActivated), null, (int)activationSpan.TotalMilliseconds, -1);
            }
            else
            {
                // Cancels a pending activation so onActivated cannot mark a switched-off PMT as
                // activated.
                if (activationTimer != null)
                {
                    activationTimer.Dispose();
                    activationTimer = null;
                }
                currentStatus.PMTState = PMTState.Deactivated;
            }
        }//end function Activate

		public void StartPMTActivationTimer()
		{
			// let the timer fire right away if it exists
			if( activationTimer != null )
			{
				// Reschedules the pending one-shot timer to fire immediately, skipping the rest of
				// the warm-up.
				activationTimer.Change( 0,-1 );
			}
			else
			{
				// With no timer pending there is nothing to wait for, so the state is set
				// directly.
				Instrument.PMTStatus( PMTState.Activated );
			}
		}
		
		/// <summary> state changes when the PMT activation timer has expired. </summary>
		private void onActivated( object state )
		{			
			Instrument.PMTStatus( PMTState.Activated );
        }
        #region Clear Function
        /// <summary>
        /// Stops any pending activation and records the PMT as deactivated without calling the
        /// instrument client.
        /// </summary>
        public void Clear(ref InstrumentStatus currentStatus)
        {
            if (activationTimer != null)
            {
                activationTimer.Dispose();
                activationTimer = null;
            }
            currentStatus.PMTState = PMTState.Deactivated;

        }
        #endregion
	}

}
