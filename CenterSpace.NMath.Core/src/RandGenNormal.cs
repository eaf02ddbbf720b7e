namespace CenterSpace.NMath.Core
{
    using System;
    using System.Xml.Serialization;
    using CenterSpace.NMath.Core;

    /// <summary>
    /// Generates random numbers from a normal distribution.
    /// </summary>
    [Serializable]
    public class RandGenNormal : RandomNumberGenerator
    {
        private static double DEFAULT_MEAN = 0;
        private static double DEFAULT_VARIANCE = 1;

        // Serialization names
        private const string MeanName = "Mean";
        private const string VarianceName = "Variance";
        private const string HaveNextRandomName = "HaveNextRandom";
        private const string NextRandomName = "NextRandom";

        #region Data Members
        private double mean_;
        private double variance_;
        private double stdDeviation_;

        private double nextRandom_;
        private bool haveNextRandom_;
        #endregion

        #region Constructors

        public RandGenNormal()
            : this(DEFAULT_MEAN, DEFAULT_VARIANCE)
        { }

        /// <summary>
        /// Constructs a generator with a mean of 0 and variance of 1, and with the seed indicated.
        /// </summary>
        /// <param name="seed">the value of the seed</param>
        public RandGenNormal(int seed)
            : this(DEFAULT_MEAN, DEFAULT_VARIANCE, seed)
        { }

        /// <summary>
        /// Constructs a generator with the distribution mean and variance indicated.
        /// </summary>
        /// <param name="mean">the value of the mean</param>
        /// <param name="variance">the value of the variance</param>
        public RandGenNormal(double mean, double variance)
            : this(mean, variance, new UniformRandomNumber(new RandGenMTwist().NextDouble))
        { }

        /// <summary>
        /// Constructs a generator with the given mean, variance and seed.
        /// </summary>
        /// <param name="mean">the distribution mean</param>
        /// <param name="variance">the distribution variance</param>
        /// <param name="seed">the value of the seed</param>
        public RandGenNormal(double mean, double variance, int seed)
            : this(mean, variance, new UniformRandomNumber(new RandGenMTwist(seed).NextDouble))
        { }

        /// <summary>
        /// Constructs a generator with the uniform random number generator supplied.
        /// </summary>
        /// <param name="rand">the uniform random number generator</param>
        public RandGenNormal(UniformRandomNumber rand)
            : this(DEFAULT_MEAN, DEFAULT_VARIANCE, rand)
        { }

        /// <summary>
        /// Constructs a generator with the given mean, variance and uniform
        /// random number generator.
        /// </summary>
        /// <param name="mean">the distribution mean</param>
        /// <param name="variance">the distribution variance</param>
        /// <param name="rand">the uniform random number generator to be used</param>
        public RandGenNormal(double mean, double variance, UniformRandomNumber rand)
            : base(rand)
        {
            // Zero variance is accepted and yields the mean every time. The Variance setter does
            // not repeat this check.
            if (variance < 0)
            {
                throw new InvalidArgumentException(
                    string.Format("Negative variance {0} not allowed.", variance));
            }

            mean_ = mean;
            variance_ = variance;
            stdDeviation_ = Math.Sqrt(variance_);
        }
        #endregion

        /// <include file='nmath_examples.xml' path='//Examples/Example[@name="RandomNumberGeneration2aGeneralTemplate"]/*' />

        /// <summary>
        /// Distribution mean.
        /// </summary>
        /// <remarks>Calling this property will cause the generator to
        /// discard any cached random number. To get the most efficient generation,
        /// therefore, do not set this property inside a loop.
        /// </remarks>
        public double Mean
        {
            get { return mean_; }
            set 
            { 
                mean_ = value;
                // The cached second deviate was scaled with the old parameters, so it is
                // discarded.
                haveNextRandom_ = false;
            }
        }

        /// <summary>
        /// Distribution variance.
        /// </summary>
        /// <remarks>Calling this property will cause the generator to
        /// discard any cached random number. To get the most efficient generation,
        /// therefore, do not set this property inside a loop.
        /// </remarks>
        public double Variance
        {
            get { return variance_; }
            set 
            { 
                variance_ = value;
                stdDeviation_ = Math.Sqrt(variance_);
                haveNextRandom_ = false;
            }
        }

        /// <include file='nmath_examples.xml' path='//Examples/Example[@name="RandomNumberGeneration2aGeneralTemplate"]/*' />
        public override Object Clone()
        {
            RandGenNormal newobj = new RandGenNormal();
            newobj.mean_ = mean_;
            newobj.variance_= variance_;
            // The cached deviate is copied too, so the clone returns the same sequence as the
            // original.
            newobj.haveNextRandom_= haveNextRandom_;
            newobj.nextRandom_ = nextRandom_;
            newobj.UniformDeviateMethod = CloneUniformSource();
            newobj.stdDeviation_ = Math.Sqrt(variance_);

            return newobj;
        }

        public override void Fill( double[] v )
        {
            for( int i = 0; i < v.Length; i++ )
            {
                v[i] = Next();
            }
        }

        public override void Fill( DoubleComplex[] v )
        {
            for( int i = 0; i < v.Length; i++ )
            {
                v[i] = new DoubleComplex( Next(), Next() );
            }
        }

        public double Next()
        {
            // Each polar step produces two deviates. The second is cached and returned on the next
            // call.
            if( haveNextRandom_ )
            {
                haveNextRandom_ = false;
                return nextRandom_;
            }
            double x1, x2, w;

            do
            {
                x1 = 2.0 * rand_() - 1.0;
                x2 = 2.0 * rand_() - 1.0;
                w = x1 * x1 + x2 * x2;
            } while ( w >= 1.0 || w == 0.0 );

            // This is the polar Box-Muller factor. For example, w = 0.5 gives sqrt(-2*ln 0.5/0.5),
            // which is about 1.665.
            double l = Math.Sqrt( ( -2 * Math.Log( w ) / w ) );

            nextRandom_ = mean_ + x1 * stdDeviation_ * l;
            haveNextRandom_ = true;

            // The standard case skips scaling. It gives the same value as the general formula with
            // mean 0 and standard deviation 1.
            if (mean_ == 0.0 && variance_ == 1.0)
            {
                return x2 * l;
            }
            
            return mean_ + stdDeviation_ * x2 * l;
        }

        /// <summary>
        /// Returns the next random number.
        /// </summary>
        public override double NextDouble()
        {
            return Next();
        }

        public override DoubleComplex NextDoubleComplex()
        {
            return new DoubleComplex( Next(), Next() );
        }
    }
}
