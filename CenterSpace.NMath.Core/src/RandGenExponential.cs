using System;
using System.Runtime.Serialization.Formatters.Binary;

namespace CenterSpace.NMath.Core
{
    /// <summary>
    /// This random number generator uses the inverse method to transform a uniform 
    /// distribution into an exponential distribution.
    /// </summary>
	[Serializable]
	public class RandGenExponential : RandomNumberGenerator
	{
        private const string LambdaName = "Lambda";

        /// <summary>
        /// This is static and not readonly, so it is shared by every instance that uses a default
        /// lambda.
        /// </summary>
        private static double DEFAULT_LAMBDA = 1.0;  // Rate parameter
        private double lambda_ = 1.0;   // Rate paramter (currently set to the standard form)

        /// <summary>
        /// Initializes the random number generator with the default lambda and the default 
        /// uniform random number generator.  
        /// </summary>
        public RandGenExponential()
          : this( DEFAULT_LAMBDA )
        {
        }

        /// <summary>
        /// Initializes the random number generator with the given seed in the default lambda and 
        /// the default uniform random number generator. 
        /// </summary>
        /// <param name="seed">An integer seed for the random number generator.</param>
        public RandGenExponential(int seed) : this(DEFAULT_LAMBDA, seed)
        {
        }

        /// <summary>
        /// Initializes the random number generator with the given lambda and the default uniform
        /// random number generator.
        /// </summary>
        /// <param name="lambda">The lambda of the random number generator.</param>
        public RandGenExponential(double lambda)
            : this(lambda, new UniformRandomNumber(new RandGenMTwist().NextDouble))
        {
        }

        /// <summary>
        /// Initializes the random number generator with the given lambda.  The uniform random number
        /// generator is initialized with the given seed.
        /// </summary>
        /// <param name="lambda">The lambda of the exponential</param>
        /// <param name="seed">An integer seed for the uniform random number generator.</param>
        public RandGenExponential(double lambda, int seed)
          : this(lambda, new UniformRandomNumber(new RandGenMTwist(seed).NextDouble)) 
        {
        }

        /// <summary>
        /// Initializes the random number generator with the given uniform random number generator
        /// function.  The lambda is set to the default lambda.
        /// </summary>
        /// <param name="rand">The uniform random number generator function.</param>
        public RandGenExponential(UniformRandomNumber rand) : this(DEFAULT_LAMBDA, rand) 
        {
        }

        /// <summary>
        /// Initializes the random number generator with the lambda and uniform random number generator
        /// function.
        /// </summary>
        /// <param name="lambda">The lambda for the random number generator.</param>
        /// <param name="rand">The uniform random number generator function.</param>
        public RandGenExponential(double lambda, UniformRandomNumber rand) : base(rand)
        {
            // Lambda is stored as given without any check. A zero or negative lambda flows
            // straight into Next.
            lambda_ = lambda;
        }

        /// <summary>
        /// Gets or sets the lambda of the random number generator.
        /// </summary>
        public double Lambda
        {
            get { return lambda_; }
            set { lambda_ = value; }
        }

        #region ICloneable Members

        /// <summary>
        /// Returns a copy of the random number  generator.
        /// </summary>
        /// <returns>A copy of the random number generator.</returns>
        public override object Clone()
        {
            // The parameterless constructor builds a default uniform source first. It is then
            // replaced with a clone of this instance's source, so the copy continues the same
            // sequence independently.
            RandGenExponential rng = new RandGenExponential();
            rng.lambda_ = this.lambda_;
            rng.UniformDeviateMethod = CloneUniformSource();

            return rng;
        }

        #endregion
        #region RandomNumberGenerator Overrides

        /// <summary>
        /// Fills a vector with exponentially deviated double-precision floating-point number.
        /// </summary>
        /// <param name="v">The vector to be filled with exponentially deviated number.</param>
        public override void Fill(double[] v)
        {
            for (int i = 0; i < v.Length; i++) 
                v[i] = this.Next();
        }

        /// <summary>
        /// Fills a vector with exponentially deviated complex double-precision floating-poit numbers.
        /// </summary>
        /// <param name="v">The vector to be filled with exponentially deviated numbers.</param>
        public override void Fill(DoubleComplex[] v)
        {
            // Each complex value consumes two draws, real part first, then imaginary.
            for (int i = 0; i < v.Length; i++) 
                v[i] = new DoubleComplex(this.Next(), this.Next());

        }

        /// <summary>
        /// Returns exponentially distributed double-precision floating-point number.
        /// </summary>
        /// <returns>An exponentially distributed number.</returns>
        /// <remarks>This function returns the next double deviate in the sequence. NextDouble() is defined since it is an abstract method in the base class and is used
        /// for other methods in the base class that aren't specific to this derived class.
        /// </remarks>
        public double Next()
        {
            // u is mapped to [-1, 1) and then straight back, so ui equals the uniform draw apart
            // from rounding. -ln(ui)/lambda is the inverse of the exponential CDF. For example, ui
            // = 0.5 and lambda = 2 give ln2/2 ≈ 0.3466. A draw of exactly 0 gives positive
            // infinity.
            double u = (2.0 * rand_.Invoke()) - 1.0;
            double ui = (u + 1.0) / 2.0;
            return -Math.Log(ui) / lambda_;
        }


		/// <summary>
		/// Returns exponentially distributed double-precision floating-point number.
		/// </summary>
		/// <returns>An exponentially distributed number.</returns>
		/// <remarks>This is a wrapper function for Next() and this implements the abstract method in the base class.
		/// </remarks>
		public override double NextDouble()
		{
			// The base class calls NextDouble, so it must produce the same exponential deviate as
			// Next.
			return Next();
		}

        /// <summary>
        /// Returns a exponentially distributed complex double-precision floating-point number.
        /// </summary>
        /// <returns>A complex exponetially distributed number.</returns>
        public override DoubleComplex NextDoubleComplex()
        {
            return new DoubleComplex(this.Next(), this.Next());
        }

	#endregion
	}
}
