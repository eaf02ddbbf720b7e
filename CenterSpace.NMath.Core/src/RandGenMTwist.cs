using System;
using System.Threading;

namespace CenterSpace.NMath.Core
{
    /// <summary>
    /// A uniform random number generator on (0, 1) using the Mersenne Twister MT19937 algorithm of
    /// Matsumoto and Nishimura (period 2^19937 - 1).
    /// </summary>
    /// <remarks>
    /// Each double is built from two 32-bit outputs (53 random bits) and lies strictly between 0
    /// and 1, so the distribution generators may take its logarithm. A generator made with a seed
    /// repeats its sequence for the same seed; the default constructor seeds from the clock.
    /// </remarks>
	[Serializable]
	public class RandGenMTwist : RandomNumberGenerator
	{
        private const int N = 624;
        private const int M = 397;
        private const uint MATRIX_A = 0x9908b0dfU;   // constant vector a
        private const uint UPPER_MASK = 0x80000000U; // most significant w-r bits
        private const uint LOWER_MASK = 0x7fffffffU; // least significant r bits

        private uint[] mt_ = new uint[N];  // the state vector
        private int mti_ = N + 1;          // mti_ == N+1 means mt_ is not initialized

        /// <summary>
        /// Counts the generators seeded from the clock, so that two made within one clock tick
        /// still differ.
        /// </summary>
        private static int instances_ = 0;

        /// <summary>
        /// Initializes the generator with a seed taken from the clock.
        /// </summary>
        public RandGenMTwist()
            : this( unchecked( (int) DateTime.Now.Ticks ^ ( Interlocked.Increment( ref instances_ ) * (int) 0x9E3779B1U ) ) )
        {
        }

        /// <summary>
        /// Initializes the generator with the given seed.
        /// </summary>
        /// <param name="seed">An integer seed for the random number generator.</param>
        public RandGenMTwist( int seed )
        {
            mt_[0] = unchecked( (uint) seed );
            for ( mti_ = 1; mti_ < N; mti_++ )
            {
                mt_[mti_] = unchecked( 1812433253U * ( mt_[mti_-1] ^ ( mt_[mti_-1] >> 30 ) ) + (uint) mti_ );
            }
        }

        /// <summary>
        /// Returns a copy of the generator in the same state, so it continues with the same
        /// sequence.
        /// </summary>
        public override object Clone()
        {
            RandGenMTwist clone = new RandGenMTwist( 0 );
            Array.Copy( mt_, clone.mt_, N );
            clone.mti_ = mti_;
            return clone;
        }

        /// <summary>
        /// Returns a uniform random double in the open interval (0, 1).
        /// </summary>
        public override double NextDouble()
        {
            uint a = NextUInt() >> 5;   // 27 bits
            uint b = NextUInt() >> 6;   // 26 bits
            // (a * 2^26 + b + 0.5) / 2^53
            return ( a * 67108864.0 + b + 0.5 ) * ( 1.0 / 9007199254740992.0 );
        }

        /// <summary>
        /// Returns a uniform random integer that is at least <paramref name="minValue"/> and less
        /// than <paramref name="maxValue"/>, or <paramref name="minValue"/> when the two are equal.
        /// </summary>
        public int Next( int minValue, int maxValue )
        {
            long range = (long) maxValue - minValue;
            return (int) ( minValue + (long) Math.Floor( NextDouble() * range ) );
        }

        /// <summary>
        /// Generates the next 32-bit output of MT19937.
        /// </summary>
        private uint NextUInt()
        {
            uint y;

            if ( mti_ >= N )
            {
                // generate N words at one time
                int kk;
                for ( kk = 0; kk < N - M; kk++ )
                {
                    y = ( mt_[kk] & UPPER_MASK ) | ( mt_[kk+1] & LOWER_MASK );
                    mt_[kk] = mt_[kk+M] ^ ( y >> 1 ) ^ ( ( y & 1U ) * MATRIX_A );
                }
                for ( ; kk < N - 1; kk++ )
                {
                    y = ( mt_[kk] & UPPER_MASK ) | ( mt_[kk+1] & LOWER_MASK );
                    mt_[kk] = mt_[kk+(M-N)] ^ ( y >> 1 ) ^ ( ( y & 1U ) * MATRIX_A );
                }
                y = ( mt_[N-1] & UPPER_MASK ) | ( mt_[0] & LOWER_MASK );
                mt_[N-1] = mt_[M-1] ^ ( y >> 1 ) ^ ( ( y & 1U ) * MATRIX_A );

                mti_ = 0;
            }

            y = mt_[mti_++];

            // Tempering
            y ^= ( y >> 11 );
            y ^= ( y << 7 ) & 0x9d2c5680U;
            y ^= ( y << 15 ) & 0xefc60000U;
            y ^= ( y >> 18 );

            return y;
        }
	}
}
