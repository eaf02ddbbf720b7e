using System;

namespace CenterSpace.NMath.Core
{
    /// <summary>
    /// Poisson generator over a pluggable uniform source. Results are whole numbers returned as
    /// double; mean, oldm_ and the g_/sq_/alxm_ cache together decide the next draws.
    /// </summary>
    [Serializable]
    public class RandGenPoisson : RandomNumberGenerator
    {
        public RandGenPoisson() : this( DEFAULT_MEAN ) { }
        public RandGenPoisson( int seed ) : this( DEFAULT_MEAN, seed ) { }
        public RandGenPoisson( double mean ) : this( mean, new UniformRandomNumber( new RandGenMTwist().NextDouble ) ) { }
        public RandGenPoisson( double mean, int seed ) : this( mean, new UniformRandomNumber( new RandGenMTwist( seed ).NextDouble ) ) { }
        public RandGenPoisson( UniformRandomNumber rand ) : this( DEFAULT_MEAN, rand ) { }
        public RandGenPoisson( double mean, UniformRandomNumber rand ) : base( rand ) { mean_ = mean; }

        #region Public Properties

        public double Mean
        {
            get { return mean_; }
            set { mean_ = value; }
        }

        #endregion Public Properties

        #region ICloneable Members

        /// <summary>
        /// Copies the cached values and oldm_ along with the mean, so the clone does not recompute
        /// them, and clones the uniform source so both generators then produce the same sequence
        /// independently.
        /// </summary>
        public override Object Clone()
        {
            RandGenPoisson poi = new RandGenPoisson();
            poi.mean_ = this.mean_;
            poi.g_ = this.g_;
            poi.sq_ = this.sq_;
            poi.alxm_ = this.alxm_;
            poi.oldm_ = this.oldm_;
            poi.UniformDeviateMethod = CloneUniformSource();
            return poi;
        }

        #endregion ICloneable Members

        #region IRandomNumberGenerator Members

        /// <summary>
        /// Fills an array of double with Poisson deviates.
        /// </summary>
        ///
        /// <param name="v">Array of double to fill.</param>
        public override void Fill( double[] v )
        {
            for( int i = 0; i < v.Length; i++ )
            {
                v[i] = this.Next();
            }
        }

        /// <summary>
        /// Fills an array of DoubleComplex with Poisson deviates.
        /// </summary>
        ///
        /// <param name="v">Array of DoubleComplex to fill.</param>
        public override void Fill( DoubleComplex[] v )
        {
            for( int i = 0; i < v.Length; i++ )
            {
                v[i] = new DoubleComplex( this.Next(), this.Next() );
            }
        }

        #endregion IRandomNumberGenerator Members

        #region Methods

        /// <summary>
        /// Returns a single random Poisson deviate.
        /// </summary>
        ///
        /// <returns>The next random Poisson deviate.</returns>
        public double Next()
        {
            double em, t, y; // algorithm dependent variables

            // Below 12 the product-of-uniforms method is used; its loop runs about mean+1 times,
            // so larger means switch to rejection.
            if( mean_ < 12.0 ) // Use direct eperiment method.
            {
                // oldm_ starts at -1, so the first call always fills the cache; setting Mean only
                // marks it stale, it is refreshed here.
                if( mean_ != oldm_ )
                {
                    oldm_ = mean_;
                    g_ = Math.Exp( -mean_ );
                }

                // Instead of adding exponential deviates it is equivalent to test
                // the product of uniform deviates for value less than e^ - x.

                em = -1;
                // The loop counts how many uniforms it takes for the running product to drop to
                // e^-mean; with mean 1, g_ is about 0.368.
                t = 1.0;
                do
                {
                    ++em;
                    // A uniform of exactly 0 makes t zero and ends the loop at once.
                    t *= rand_();
                } while( t > g_ );
            }
            else // Use rejection method.
            {
                // To save compute time some cached values are recomputed only
                // when mean_ is changed.

                if( mean_ != oldm_ )
                {
                    oldm_ = mean_;
                    // sq_ scales the Lorentzian proposal; for mean 12 it is about 4.9.
                    sq_ = Math.Sqrt( 2.0 * mean_ );
                    alxm_ = Math.Log( mean_ );
                    // g_ here holds log(mean^mean / mean!), not e^-mean as in the direct branch;
                    // the two meanings share one field and the branch chosen by mean_ decides
                    // which applies.
                    g_ = mean_ * alxm_ - NMathFunctions.GammaLn( mean_ + 1.0 );
                }
                while( true )
                {
                    // Put x equal to the deviate of a lorentzian distribution and
                    // y equal to that deviate times the square - root - of - the - sine
                    // function + mean.

                    double x = Math.Tan( Math.PI * rand_() );
                    y = sq_ * x + mean_;
                    // Negative proposals are rejected outright since counts cannot be negative.
                    if( y >= 0.0 )
                    {
                        em = Math.Floor( y );
                        // 0.9 keeps the acceptance ratio at or below 1 for the comparison with the
                        // next uniform.
                        t = 0.9 * ( 1.0 + x * x ) * Math.Exp( em * alxm_ - NMathFunctions.GammaLn( em + 1.0 ) - g_ );
                        if( rand_() <= t ) break;
                    }
                }
            }
            return em;
        }

        #endregion Methods

        #region RandomNumberGenerator overrides

        public override double NextDouble()
        {
            return Next();
        }

        public override DoubleComplex NextDoubleComplex()
        {
            return new DoubleComplex( Next(), Next() );
        }

        #endregion

        #region Private member variables

        /// <summary>
        /// Used by the constructors that take no mean.
        /// </summary>
        private static double DEFAULT_MEAN = 1.0;

        private double mean_ = 1;
        /// <summary>
        /// -1 never equals a usable mean, so the first Next always computes the cache.
        /// </summary>
        private double oldm_ = -1;
        private double g_;
        private double sq_;
        private double alxm_;

        #endregion

        #region Names for serialization

        private const string MeanName = "Mean";
        private const string GName = "G";
        private const string SQName = "SQ";
        private const string ALXMName = "ALXM";
        private const string OldMName = "OldM";

        #endregion
    }
}
