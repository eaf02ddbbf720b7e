namespace CenterSpace.NMath.Core
{
    using System;
    using System.Xml.Serialization;

    /// <summary>
    /// Generates random numbers from a Pareto distribution.
    /// </summary>
    /// <include file='nmath_examples.xml' path='//Examples/Example[@name="RandGenPareto"]/*' />
    [Serializable]
    public class RandGenPareto : RandomNumberGenerator
    {
        private static double DEFAULT_C_PARAMETER = 1;

        /// <name>Serialization</name>

        private const string CName = "C";

        private double c_;

        #region Constructors
        
        public RandGenPareto()
            : this( DEFAULT_C_PARAMETER )
        {
        }

        /// <summary>
        /// Constructs a generator with a shape parameter of 1 and the seed indicated.
        /// </summary>
        /// <param name="seed">the value of the seed</param>
        public RandGenPareto( int seed )
            : this( DEFAULT_C_PARAMETER, seed )
        {
        }

        public RandGenPareto( double c )
            : this( c, new UniformRandomNumber(new RandGenMTwist().NextDouble) )
        {
        }

        /// <summary>
        /// Constructs a generator with the Pareto shape parameter (c) and seed indicated.
        /// </summary>
        /// <param name="c">the Pareto shape parameter</param>
        /// <param name="seed">the value of the seed</param>
        public RandGenPareto( double c, int seed )
            : this( c, new UniformRandomNumber( new RandGenMTwist(seed).NextDouble ) )
        {
        }

        public RandGenPareto( UniformRandomNumber rand )
            : this( DEFAULT_C_PARAMETER, rand )
        {
        }

        /// <summary>
        /// Constructs a generator with the Pareto shape parameter (c) and
        /// the uniform random number generator (rand) to be used.
        /// </summary>
        /// <param name="c">the Pareto shape parameter</param>
        /// <param name="rand">the uniform random number generator</param>
        public RandGenPareto( double c, UniformRandomNumber rand )
            : base( rand )
        { 
            // The shape parameter must be strictly positive, because Next raises the uniform
            // deviate to the power -1/c.
            if (c <= 0)
            {
                throw new InvalidArgumentException(
                    string.Format("Pareto shape parameter {0} <= 0 not allowed.", c));
            }

            c_ = c;
        }
        #endregion

        /// <summary>
        /// Pareto distribution shape parameter.
        /// </summary>
        public double C 
        {
            get { return c_; }
            set 
            {
                if( value <= 0 )
                {
                    throw new InvalidArgumentException( 
                        string.Format( "Pareto shape parameter {0} <= 0 not allowed.", value ) );
                }

                c_ = value;
            }
        }

        /// <include file='nmath_examples.xml' path='//Examples/Example[@name="RandomNumberGeneration2aGeneralTemplate"]/*' />
        public override Object Clone()
        {
            // The default constructor makes its own uniform source, which is replaced at once by a
            // clone of this generator's source. The clone therefore continues from the same state.
            RandGenPareto newobj = new RandGenPareto();
            newobj.c_ = c_;
            newobj.UniformDeviateMethod = CloneUniformSource();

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
                // The real and imaginary parts are two independent draws, taken in that order.
                v[i] = new DoubleComplex( Next(), Next() );
            }
        }

        /// <summary>
        /// Returns the next random number.
        /// </summary>
        public double Next()
        {
            // Inverse-transform sampling: a uniform u in (0,1] gives u^(-1/c), which is at least
            // 1. For example, with c = 2 and u = 0.25 the result is 2.
            return Math.Pow( rand_(), -1/c_ );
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
