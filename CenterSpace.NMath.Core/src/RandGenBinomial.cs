using System;
namespace CenterSpace.NMath.Core
{
    /// <summary>
    /// A binomial random number generator.
    /// </summary>
    ///
    /// <remarks>
    /// This class generates numbers according to a
    /// <a href="http://en.wikipedia.org/wiki/Binomial_distribution">binomial
    /// distibution</a>. This distribution is not only intereting in it's own
    /// right, it is also the basis for many probabilistic models.
    /// </remarks>
    [Serializable]
    public class RandGenBinomial : RandomNumberGenerator
    {
        #region Constructors

        /// <summary>
        /// Construct a binomial distribution using a
        /// proable of the number of trials and probability of success.
        /// </summary>
        ///
        /// <param name="trials">
        /// Trials of the distribution, i.e. the number of independent
        /// Bernoulli observations on which the event that the random variable
        /// counts is recorded.
        /// </param>
        ///
        /// <param name="probability">
        /// Probability of success.  It is the probability of obtaining "yes ",
        /// "true " or "1" versus "no", "false " or "0".  Equivalently this is
        /// the probability of choosing a 1 from a large population where
        /// the proportion of 1′s is probability.
        /// </param>
        public RandGenBinomial( int trials, double probability ) :
            this( trials, probability, new UniformRandomNumber( new RandGenMTwist().NextDouble ) ) { }

        /// <summary>
        /// Construct a binomial distribution using a
        /// proable of the number of trials and probability of success
        /// </summary>
        ///
        /// <param name="trials">
        /// Trials of the distribution, i.e. the number of independent
        /// Bernoulli observations on which the event that the random variable
        /// counts is recorded.
        /// </param>
        ///
        /// <param name="probability">
        /// Probability of success.  It is the probability of obtaining "yes",
        /// "true" or "1" versus "no", "false" or "0".  Equivalently this is
        /// the probability of choosing a 1 from a large population where
        /// the proportion of 1's is probability.
        /// </param>
        ///
        /// <param name="seed">
        /// Seed used for random number generation.
        /// </param>
        public RandGenBinomial( int trials, double probability, int seed ) :
            this( trials, probability, new UniformRandomNumber( new RandGenMTwist( seed ).NextDouble ) ) { }

        /// <summary>
        /// Construct a binomial distribution using a
        /// proable of the number of trials and probability of success.
        /// </summary>
        ///
        /// <param name="trials">
        /// Trials of the distribution, i.e. the number of independent
        /// Bernoulli observations on which the event that the random variable
        /// counts is recorded.
        /// </param>
        ///
        /// <param name="probability">
        /// Probability of success.  It is the probability of obtaining "yes",
        /// "true" or "1" versus "no", "false" or "0".  Equivalently this is
        /// the probability of choosing a 1 from a large population where
        /// the proportion of 1′s is probability.
        /// </param>
        ///
        /// <param name="uniform">
        /// A uniform random number generator used to generate
        /// uniformly distributed values on the interval [0, 1]).
        /// </param>
        public RandGenBinomial( int trials, double probability, UniformRandomNumber uniform ) : base( uniform )
        {
            this.trials_ = trials;
            this.probability_ = probability;
        }

        /// <summary>
        /// Used only by Clone, which sets every field itself; the uniform source is assigned there
        /// too.
        /// </summary>
        private RandGenBinomial() { }

        #endregion Constructors

        #region Public Properties

        /// <summary>
        /// Trials of the distribution.
        /// </summary>
        ///
        /// <remarks>
        /// The number of independent Bernoulli observations on which the event
        /// that the random variable counts is recorded.
        /// </remarks>
        public int Trials { get { return trials_; } }

        /// <summary>
        /// The probability.
        /// </summary>
        ///
        /// <value>The probability of success.</value>
        ///
        /// <remarks>
        /// The probability of success.  It is the probability of obtaining "yes "
        /// "true " or "1" versus "no", "false " or "0".  Equivalently this is
        /// the probability of choosing a 1 from a large population where
        /// the proportion of "1′s" is probability.
        /// </remarks>
        public double Probability { get { return probability_; } }

        #endregion Public Properties

        #region ICloneable Members

        /// <summary>
        /// Copies the n- and p-dependent caches with their nold_ and pold_ markers, so the clone
        /// continues in the same state; the uniform source is cloned, not shared.
        /// </summary>
        public override Object Clone()
        {
            RandGenBinomial bin = new RandGenBinomial();
            bin.trials_ = this.trials_;
            bin.probability_ = this.probability_;
            bin.UniformDeviateMethod = CloneUniformSource();
            bin.pold_ = this.pold_;
            bin.pc_ = this.pc_;
            bin.plog_ = this.plog_;
            bin.pclog_ = this.pclog_;
            bin.en_ = this.en_;
            bin.oldg_ = this.oldg_;
            bin.nold_ = this.nold_;
            return bin;
        }

        #endregion ICloneable Members

        #region IRandomNumberGenerator Members

        /// <summary>
        /// Fills an array of integers with random binomial deviates.
        /// </summary>
        ///
        /// <param name="v">Array of integer to fill.</param>
        public void Fill( int[] v )
        {
            for( int i = 0; i < v.Length; i++ )
            {
                v[i] = this.Next();
            }
        }

        #endregion IRandomNumberGenerator Members

        #region Methods

        /// <summary>
        /// Returns a single random binomial deviate.
        /// </summary>
        ///
        /// <returns>The next binomial random deviate.</returns>
        public int Next()
        {
            // One uniform is drawn and thrown away on every call, so each deviate uses one more
            // value from the source than its branch does; removing it changes every seeded
            // sequence.
            rand_(); // Discard one uniform deviate.

            int j, bnl;
            double am, em, g, angle, p, sq, t, y;

            double p0 = probability_;
            // Working with p at most 0.5 keeps the mean small for the cheaper branches; the result
            // is mirrored back at the end. For p 0.8 and 30 trials, p becomes 0.2 and a draw of 5
            // becomes 25.
            p = ( p0 <= 0.5 ) ? p0 : 1.0 - p0;  // Choose that binomial
            // probability less
            // than 0.5 and later
            // reflect.
            am = trials_ * p;  // Mean of the deviate to be produced.

            // With fewer than 25 trials each trial is simulated with one uniform.
            if( trials_ < 25 ) // Use the direct method while n is small.
            {
                bnl = 0;
                for( j = 1; j <= trials_; j++ )
                {
                    if( rand_() < p ) ++bnl;
                }
            }
            else if( am < 1.0 ) // Use the binomial probability formula
            {
                g = Math.Exp( -1.0 * am );
                t = 1.0;
                for( j = 0; j <= trials_; j++ )
                {
                    t *= rand_();
                    if( t < g ) break;
                }
                // Caps the count at trials_ when the loop runs through without breaking.
                bnl = ( j <= trials_ ? j : trials_ );
            }
            else // Use the rejection method.
            {
                // Only gamma(n+1) depends on n alone, so it is cached keyed on trials_; nold_
                // starts at -1 to force the first fill.
                if( trials_ != nold_ ) // If n has changed, then recompute some
                {
                    // quantities.
                    en_ = trials_;
                    oldg_ = NMathFunctions.GammaLn( en_ + 1.0 );
                    nold_ = trials_;
                }
                // Cached on the reflected p, not on probability_; pold_ starts at -1 so the first
                // pass always fills it.
                if( p != pold_ ) // 'p' has changed so we need to recompute
                {
                    // cached quantities
                    pc_ = 1.0 - p;
                    plog_ = Math.Log( p );
                    pclog_ = Math.Log( pc_ );
                    pold_ = p;
                }
                // Computed on every call because am depends on both n and p, while pc_ already
                // holds 1-p.
                sq = Math.Sqrt( 2.0 * am * pc_ );

                do
                {
                    do
                    {
                        angle = Math.PI * rand_();
                        y = Math.Tan( angle );
                        em = sq * y + am;
                    } while( em < 0.0 || em >= ( en_ + 1.0 ) ); // Reject.
                    em = Math.Floor( em );
                    // 1.2 keeps the Lorentzian envelope above the binomial probability so t acts
                    // as an acceptance ratio.
                    t = 1.2 * sq * ( 1.0 + y * y ) * Math.Exp( oldg_ - NMathFunctions.GammaLn( em + 1.0 ) - NMathFunctions.GammaLn( en_ - em + 1.0 ) +
                                                         em * plog_ + ( en_ - em ) * pclog_ );
                } while( rand_() > t ); // Reject. This happens about 1.5 times per
                // deviate,
                // on average.
                bnl = (int)em; // Use the Stirling approximation of a
                // factorial is used to compare with
                // the acceptance ratio.
            }
            // p differs from probability_ only when it was reflected above 0.5, so the count of
            // successes is turned back around here.
            if( p != probability_ ) bnl = trials_ - bnl;

            return bnl;
        }

        #endregion Methods

        #region RandomNumberGenerator overrides

        public override double NextDouble()
        {
            return Next();
        }

        #endregion

        #region Private member variables

        private int trials_;
        private double probability_;

        /// <summary>
        /// -1 is never a reflected probability, so the first rejection-branch call fills the p
        /// cache.
        /// </summary>
        private double pold_ = -1;
        private double pc_;
        private double plog_;
        private double pclog_;
        private double en_;
        private double oldg_;
        private int nold_ = -1;

        #endregion

        #region Names for serialization

        private const string TrialsName = "Trials";
        private const string ProbabilityName = "Probability";

        #endregion
    }
}
