using System;

namespace CenterSpace.NMath.Core {
  /// <summary>
  /// Produces random samples from the beta distribution.
  /// </summary>
  /// <remarks>
  /// This method is based on:
  /// R. C. H. Cheng, "From Alpha Generator to Beta Generator", 
  /// Communications Of The ACM, Vol. 27, No 10, pp 1013--17, 
  /// October 1984.
  /// </remarks>
  /// <example>
  /// If you plot a histogram of the values produced using 
  /// this class, you will get a distribution that looks like:
  /// <IMG src="../images/RandBetaExample.gif"> 
  /// </example>
  [Serializable]
  public class RandGenBeta : RandomNumberGenerator {
    #region PUBLIC METHODS

    /// <summary>
    /// Constructs a generator using the shape parameters
    /// <c>alpha = 1.0</c> and <c>beta = 1.0</c>
    /// and default uniform random number generator (based on
    /// <see cref="RandGenMTwist"/>).
    /// </summary>
    public RandGenBeta()
      : this(DEFAULT_ALPHA, DEFAULT_BETA) { }

    /// <summary>
    /// Constructs a beta distribution using the shape parameters
    /// <c>alpha = 1.0</c> and <c>beta = 1.0</c>
    /// and the default uniform random number generator (based on
    /// <see cref="RandGenMTwist"/>)
    /// initialized with <c>seed</c>.
    /// </summary>
    /// <param name="seed">
    /// The seed value.
    /// </param>
    public RandGenBeta( int seed )
      : this(DEFAULT_ALPHA, DEFAULT_BETA, seed) { }

    /// <summary>
    /// Constructs a generator using the shape parameters
    /// <c>alpha</c> and <c>beta = 1.0</c>
    /// and default uniform random number generator (based on
    /// <see cref="RandGenMTwist"/>).
    /// </summary>
    /// <param name="alpha">
    /// The shaping parameter.
    /// </param>
    public RandGenBeta( double alpha )
      : this(alpha, DEFAULT_BETA) { }

    /// <summary>
    /// Constructs a beta distribution using the shape parameters
    /// <c>alpha</c> and <c>beta</c>
    /// and the default uniform random number generator (based on
    /// <see cref="RandGenMTwist"/>)
    /// initialized with <c>seed</c>.
    /// </summary>
    /// <param name="alpha">
    /// The shaping parameter.
    /// </param>
    /// <param name="seed">
    /// The seed value.
    /// </param>
    public RandGenBeta( double alpha, int seed )
      : this(alpha, DEFAULT_BETA, seed) { }

    /// <summary>
    /// Constructs a generator using the shape parameters
    /// <c>alpha_</c> and <c>beta_</c>
    /// and default uniform random number generator (based on
    /// <see cref="RandGenMTwist"/>).
    /// </summary>
    /// <param name="alpha">
    /// The first shape parameter.
    /// </param>
    /// <param name="beta">
    /// The second shape parameter.
    /// </param>
    public RandGenBeta( double alpha, double beta )
      : this(alpha, beta, new UniformRandomNumber(new RandGenMTwist().NextDouble)) { }

    /// <summary>
    /// Constructs a beta distribution using the shape parameters
    /// <c>alpha</c> and <c>beta</c>
    /// and the default uniform random number generator (based on
    /// <see cref="RandGenMTwist"/>)
    /// initialized with <c>seed</c>.
    /// </summary>
    /// <param name="alpha">
    /// The first shape parameter.
    /// </param>
    /// <param name="beta">
    /// The second shape parameter.
    /// </param>
    /// <param name="seed">
    /// The seed value.
    /// </param>
    public RandGenBeta( double alpha, double beta, int seed )
      : this(alpha, beta, new
    UniformRandomNumber(new RandGenMTwist(seed).NextDouble)) { }

    /// <summary>
    /// Constructs a generator using the shape parameter
    /// <c>alpha_ = 1.0</c> and <c>beta = 1.0</c>
    /// and the given uniform random number generator to generate
    /// samples.
    /// </summary>
    /// <param name="rand">
    /// A function to produce uniformly distributed
    /// random numbers.
    /// </param>
    public RandGenBeta( UniformRandomNumber rand )
      : this(DEFAULT_ALPHA, DEFAULT_BETA, rand) { }

    /// <summary>
    /// Constructs a generator using the shape parameter
    /// <c>alpha_</c> and <c>beta = 1.0</c>
    /// and the given uniform random number generator to generate
    /// samples.
    /// </summary>
    /// <param name="rand">
    /// A function to produce uniformly distributed
    /// random numbers.
    /// </param>
    public RandGenBeta( double alpha, UniformRandomNumber rand )
      : this(alpha, DEFAULT_BETA, rand) { }

    /// <summary>
    /// Constructs a generator using the shape parameters
    /// <c>alpha_</c> and <c>beta_</c>
    /// and the given uniform random number generator to generate
    /// samples.
    /// </summary>
    /// <param name="rand">
    /// A function to produce uniformly distributed
    /// random numbers.
    /// </param>
    public RandGenBeta( double alpha, double beta, UniformRandomNumber rand )
      : base(rand) {
      // Set the new variable.
      alpha_ = new RandGenGamma(alpha, 1.0, rand);
      // Both gamma generators draw from the same uniform source rand, so their draws interleave on
      // one stream. Scale 1 is what makes the ratio in Next beta distributed.
      beta_ = new RandGenGamma(beta, 1.0, rand);
    }


    /// <summary> 
    /// Alpha shape parameter.
    /// </summary>
    /// <value> 
    /// The shape parameter must be positive.
    /// </value>
    /// <exception cref="InvalidArgumentException">
    /// If <c>Alpha</c> is set to a non-positive value.
    /// </exception>
    public double Alpha {
      get {
        // Alpha is stored only as the order of the first gamma generator.
        return alpha_.Order;
      }
      set {
        // Zero and negative values are rejected before the generator changes, so a failed set
        // leaves the old order in place.
        if( value <= 0.0 )
          throw new InvalidArgumentException("Alpha must be positive.");
        alpha_.Order = value;
      }
    }

    /// <summary> 
    /// Beta shape parameter.
    /// </summary>
    /// <value> 
    /// The shape parameter must be positive.
    /// </value>
    /// <exception cref="InvalidArgumentException">
    /// If <c>Beta</c> is set to a non-positive value.
    /// </exception>
    public double Beta {
      get {
        return beta_.Order;
      }
      set {
        if( value <= 0.0 )
          throw new InvalidArgumentException("Beta must be positive.");
        beta_.Order = value;
      }
    }

    /// <summary>
    /// Returns a deep copy of this <see cref="RandGenBeta"/>.
    /// </summary>
    override public Object Clone() {
      // Starts from a default instance, then replaces both gamma generators with new ones that
      // carry the current orders.
      RandGenBeta r = new RandGenBeta();
      UniformRandomNumber rand = CloneUniformSource();
      r.alpha_ = new RandGenGamma(Alpha, 1.0, rand);
      r.beta_ = new RandGenGamma(Beta, 1.0, rand);
      r.UniformDeviateMethod = rand;
      return r;
    }

    /// <summary>
    /// Fills a supplied array with random beta numbers.
    /// </summary>
    public override void Fill( Double[] v ) {
      for( int i = 0; i < v.Length; ++i ) {
        v[i] = Next();
      }
    }

    /// <summary>
    /// Fills a supplied array with random beta numbers.
    /// </summary> 
    public override void Fill( DoubleComplex[] v ) {
      for( int i = 0; i < v.Length; ++i ) {
        // Writing through a ref sets the array element in place. The real part is drawn before the
        // imaginary part.
        ref DoubleComplex dc = ref v[i];
        dc = new DoubleComplex(Next(), Next());
      }
    }

    /// <summary>
    /// Returns a random <c>Double</c> distributed 
    /// as a beta distribution with the specified
    /// <c>alpha</c> and <c>beta</c>.
    /// </summary>
    public double Next() {
      // If a ~ Gamma(alpha, 1) and b ~ Gamma(beta, 1), then a/(a+b) is Beta(alpha, beta). For
      // example, a = 2 and b = 3 give 0.4. When a is 0, the result is 0 and beta_ is not drawn
      // from, which also avoids 0/0 and uses one fewer value from the stream.
      double a = alpha_.Next();
      if( a != 0.0 )
        return a / (a + beta_.Next());
      else
        return a;
    }

    /// <summary>
    /// Returns a random <c>Double</c> distributed as a
    /// beta distribution.
    /// </summary>
    override public Double NextDouble() {
      // Same stream and result as Next.
      return Next();
    }

    /// <summary>
    /// Returns a random <c>DoubleComplex</c> with 
    /// both Real and Imaginary parts beta random double. 
    /// </summary>
    override public DoubleComplex NextDoubleComplex() {
      // Arguments are evaluated left to right, so the real part is drawn first.
      return new DoubleComplex(Next(), Next());
    }
    #endregion

    #region PRIVATE

    #region serialization names
    const String AlphaName = "Alpha";
    const String BetaName = "Beta";
    #endregion serialization names

    /// <summary>
    /// With both shapes at 1, the beta distribution is uniform on [0, 1].
    /// </summary>
    static double DEFAULT_ALPHA = 1.0;
    static double DEFAULT_BETA = 1.0;

    RandGenGamma alpha_;  // gamma distribution with order alpha_, scale 1
    RandGenGamma beta_;   // gamma distribution with order beta_, scale 1

    private RandGenBeta( bool ignore ) { }
    #endregion PRIVATE
  }
}
