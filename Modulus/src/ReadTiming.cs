/*
 * Estimates read durations in whole seconds from a Protocol's current settings and formats seconds
 * as short text. PlateTime models the moves between selected wells plus a per-well read time.
 * WellTime gives the time spent on one well in a kinetic run, and KinPlateTime combines the two
 * for a whole plate.
 */
using System;
using System.Collections;
using Beltetro.Instrument;

namespace Modulus
{
	internal class ReadTiming
	{
		/// <summary>
		/// Only readCount - 1 periods are added to plateSeconds: 5 readings at 2.5 s with a 30 s
		/// plate give 10 + 30 = 40.
		/// </summary>
		public int TotalSeconds( int readCount, float period, int plateSeconds)
		{
			return ((int)(period * (readCount-1)) + plateSeconds);
		}

		/// <summary>
		/// A period below 1.1 times plateSeconds is raised to that value through the ref parameter
		/// and true is returned; for example, a 20 s plate turns a 15 s period into 22.
		/// </summary>
		public bool Warning( ref float period, int plateSeconds )
		{
			bool test = period < plateSeconds * 1.1;
			if (test) period = plateSeconds * 1.1F;
			return test;
		}

		public int PlateTime(Protocol protocol, bool moveOnly)
		{
		    // move and wellTime accumulate seconds, while geigerHome and currentRow hold the
		    // column and row of the last position, starting at a per-type home.
		    float geigerHome;float fluorHome;float move = 2.5F;float wellTime=0;
			int currentRow;
			int filt1,filt2;

			switch ( protocol.GetCurrProtocolSerobj().Type )
			{
				case OperationType.Absorbance :
					geigerHome = 0;
					currentRow = 7;
                    fluorHome = .25F;
                    move += 4.8F;
                    //well read time
					if (protocol.ValuesPerWell == 2) 
					{
                        filt1 = Instrument.AbsFilterIndex(protocol.GetCurrProtocolSerobj().GetWavelength1(InjectorID.Left));
                        filt2 = Instrument.AbsFilterIndex(protocol.GetCurrProtocolSerobj().GetWavelength2(InjectorID.Left));
						// The filter distance wraps over six positions, so it never exceeds 3.
						// Indices 1 and 5 differ by 4, which counts as 2 and adds 0.84 to both the
						// per-well time and move.
						filt1 = Math.Abs(filt1 - filt2);
						if (filt1 > 3) filt1 = 6 - filt1;
						fluorHome += .42F * filt1;
						move += fluorHome;
					}
					break ;
				case OperationType.Luminescence :
                    geigerHome = 11;
                    currentRow = 0;
                    fluorHome = .1F + protocol.GetCurrProtocolSerobj().GetIntegrationTime(InjectorID.Left);
                    break ;
				case OperationType.Fluorescence :
					geigerHome = 11;
					currentRow = 0;
					fluorHome = 1.1F;
                    break ;
				default :
					geigerHome = 11;
					currentRow = 0;
					fluorHome = 1.1F;
                    break ;
			}

            BitArray wellMap = protocol.WellMapBits;

			for (int row = 0 ; row < protocol.GetCurrProtocolSerobj().PlateRows ; row++)
			{
				for (int column = 0 ; column < protocol.GetCurrProtocolSerobj().PlateColumns ; column++)
				{
					// Wells are visited in row-major order, and each selected bit adds 0.25 s per
					// column and row step from the last position.
					if ( wellMap[row * (protocol.GetCurrProtocolSerobj().PlateColumns) + column] == true )
					{
						move += (Math.Abs(column - geigerHome) + Math.Abs(row - currentRow)) * .25F;
                        //well read time
                        wellTime += fluorHome;
						geigerHome = column;
						currentRow = row;
					}
				}
			}
			// The return leg to column 11, row 0 adds 2.5 s plus its steps. One fluorescence well
			// at row 0, column 11 gives move 5 and well time 1.1, so the result is 5 for moveOnly
			// and 6 otherwise.
			move += 2.5F + ((Math.Abs(11 - geigerHome) + Math.Abs(-currentRow)) * .25F);

			if ( moveOnly == true ) 
				return (int)move;
			else
				return (int)(move+wellTime);
		}

        /// <summary>
        /// Interval times count, plus, for each injector that is on, 2 s, 0.01 s per volume unit
        /// and its delay. For example, interval 1 with 10 readings and a left injector at volume
        /// 100 with delay 3 gives 16.
        /// </summary>
        public float WellTime(Protocol protocol)
        {
            float wellTime = protocol.GetCurrProtocolSerobj().KineticIntTime * protocol.GetCurrProtocolSerobj().KineticCount;
            //add injection time
            if (protocol.GetCurrProtocolSerobj().GetInject(InjectorID.Left))  // pump 1
			{
                wellTime += 2 + (protocol.GetCurrProtocolSerobj().GetVolume(InjectorID.Left) * .01F) + (protocol.GetCurrProtocolSerobj().GetDelay(InjectorID.Left));
			}

            if (protocol.GetCurrProtocolSerobj().GetInject(InjectorID.Right))  // pump 2
            {
                wellTime += 2 + (protocol.GetCurrProtocolSerobj().GetVolume(InjectorID.Right) * .01F) + (protocol.GetCurrProtocolSerobj().GetDelay(InjectorID.Right));
			}
            return wellTime;
        }

        /// <summary>
        /// Only the move part of PlateTime is added, because per-well time comes from WellTime.
        /// </summary>
        public int KinPlateTime(Protocol protocol)
        {
            return (int)(protocol.WellMapTotal(0) * WellTime(protocol)) + PlateTime(protocol, true);

        }

		/// <summary>
		/// Each part has a leading space and zero parts are dropped, so 3725 gives " 1h 2m 5s".
		/// Hours come from TotalHours and do not wrap at a day, so 90000 gives " 25h".
		/// </summary>
		public string TimeString(int totalSeconds)
		{
			if (totalSeconds == 0) return " <1s" ;	// any time under one second

			TimeSpan tSpan = new TimeSpan(0,0,totalSeconds);

			string hours = BuildShortTime("h", (int)Math.Floor(tSpan.TotalHours));
			string mins = BuildShortTime("m", tSpan.Minutes);

            string seconds = string.Empty;

            if (tSpan.Seconds != 0)
                seconds = string.Format(" {0}s", tSpan.Seconds.ToString());

            return String.Format("{0}{1}{2}", hours, mins, seconds);
        }

        private string BuildShortTime(string unit, int value)
        {
            if (value == 0)
                return string.Empty;
            else
                return String.Format(" {0}{1}", value.ToString(), unit);
        }
	}
}
