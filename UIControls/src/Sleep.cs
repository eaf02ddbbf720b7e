using System;
using System.Threading;

namespace UIControls
{
	/// <summary>
	/// Static inactivity timer: fires InactivateEvent once after inactiveSpan with no touches;
	/// EndSleepMode restarts it.
	/// </summary>
	public class Sleep
	{
		private const int sleepIntervalMinutes = 120;
		private static Timer sleepTimer;
		private static bool buzzerOn = true;
		public static bool BuzzerOn
		{
			get {return buzzerOn;}
			set {buzzerOn = value;}
		}

		public static System.TimeSpan InactiveSpan
		{
			get {return inactiveSpan;}
			set {inactiveSpan = value;}
		}
		private static TimeSpan inactiveSpan = new System.TimeSpan(0, sleepIntervalMinutes, 0);

		/// <summary>
		/// SleepMode is entered after <code>inactiveSpan</code> expires
		/// </summary>
		public static event System.EventHandler InactivateEvent;
        
		/// <summary>
		/// Sleepmode is exited after any action triggers this event
		/// </summary>
		public static event System.EventHandler ActivateEvent;

		private static bool sleepMode = false;
		public static bool SleepMode
		{
			get {return sleepMode;}
			set {sleepMode = value;}
		}

		/// <summary>
		/// Restarts the sleep timer and, if sleepMode is on, 
		/// raises the activate event and returns true
		/// </summary>
		/// <returns>True if sleepmode was on, False if not</returns>
		public static bool EndSleepMode()
		{
			// Before StartTimer there is no timer, so touches never report sleep.
			if (sleepTimer == null) 
			{
				return false;
			}
			// A -1 ms period makes the timer one-shot; each touch pushes the deadline back by
			// inactiveSpan.
			sleepTimer.Change(inactiveSpan, new TimeSpan(-1));
			if (sleepMode) 
			{
				if (ActivateEvent != null) 
				{
					// SleepMode is not cleared here; ActivateEvent handlers must reset it or each
					// later touch is swallowed as a wake-up.
					ActivateEvent(null, null);
				}
				return true;
			}
			else 
			{
				BuzzerOn = false;
				return false;
			}
		}

		/// <summary>
		/// Starts the sleep timer
		/// </summary>
		public static void StartTimer()
		{
			StartTimer(inactiveSpan);
		}
		
		/// <summary>
		/// starts or restarts the sleep timer with the given interval
		/// </summary>
		public static void StartTimer(System.TimeSpan setSpan)
		{
			inactiveSpan = setSpan;
			if (sleepTimer == null) 
			{
				sleepTimer = new Timer(new TimerCallback(onSleep), null, inactiveSpan, new TimeSpan(-1));
			} 
			else 
			{				
				sleepTimer.Change(inactiveSpan, new TimeSpan(-1));
			}
		}

		private static void onSleep(object state)
		{
			if (InactivateEvent != null)
			{
				// Runs on a thread pool thread, so handlers touching controls must marshal to the
				// UI thread.
				InactivateEvent(null, null);
			}
		}
	}
}
