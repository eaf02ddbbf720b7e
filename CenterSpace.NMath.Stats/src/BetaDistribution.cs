using System;

using CenterSpace.NMath.Core;


namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// Provides methods for computing values of the cumulative density 
  /// function and the probability density function and inverse cumulative 
  /// density function for a Beta distribution. 
  /// </summary>
  /// <remarks>
  ///   <para>
  ///   The is a continuous distribution 
  ///   on the interval \((0, 1)\), defined by \(\alpha\) and \(\beta\) 
  ///   parameters, each of which must be greater than 0.  For \(\alpha = 
  ///   \beta = 1\) this becomes a uniform distribution on the interval  \((0, 
  ///   1)\).  The mean for the Beta distribution is 
  ///   \[\mu = \frac{\alpha}{\alpha + \beta}\],
  ///   and the variance is 
  ///   \[\frac{\alpha \beta}{(\alpha + \beta)^2 (\alpha + \beta + 1)}\]  
  ///   If the Bernoulli trails are success = heads,  and failure = tails, then 
  ///   the Beta distribution is  
  ///   the  distribution of the probability value \(p_i\) if \(p_i\) comes 
  ///   from a uniform distribution of probability values priors.
  ///   </para>
  /// </remarks>
  [ Serializable ]
  public class BetaDistribution : ProbabilityDistribution,
    IRandomVariableMoments
  {
    #region Constructors

    /// <summary>
    /// Constructs a BetaDistribution with \(\alpha = 1\) and \(\beta = 1\)
    /// </summary>
    public BetaDistribution()
      : this( 1.0, 1.0 )
    { }

    /// <summary>
    /// Constructs a BetaDistribution with the specified \(\alpha\) and 
    /// \(\beta\) parameters.
    /// </summary>
    /// <param name="alpha">\(\alpha\) parameter of the BetaDistribution.</param>
    /// <param name="beta">\(\beta\) parameter of the BetaDistribution.</param> 
    public BetaDistribution( double alpha, double beta )
    {
      // Both parameters go through the property setters, so a value of zero or below throws
      // InvalidArgumentException before the object exists.
      Alpha = alpha;
      Beta = beta;
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets or sets the \(\alpha\) parameter of the BetaDistribution.
    /// </summary>
    /// \(\alpha\) must be greater than 0.
    public double Alpha
    {
      get
      {
        return alpha_;
      }
      set
      {
        // Zero is rejected along with negatives: the density divides by Beta(alpha, beta), and the
        // moment formulas below divide by alpha times beta.
        if ( value <= 0.0 )
        {
          string msg = String.Format( "Expected alpha > 0, found alpha = {0}", value );
          throw new InvalidArgumentException( msg );
        }
        alpha_ = value;
      }
    }

    /// <summary>
    /// Gets or sets the  \(\beta\) parameter of the BetaDistribution.
    /// </summary>
    /// \(\beta\) must be greater than 0.
    public double Beta
    {
      get
      {
        return beta_;
      }
      set
      {
        if ( value <= 0.0 )
        {
          string msg = String.Format( "Expected beta > 0, found beta = {0}", value );
          throw new InvalidArgumentException( msg );
        }
        beta_ = value;
      }
    }

    #endregion

    #region IRandomVariableMoments Implementation

    /// <summary>
    /// The mean of the BetaDistribution.
    /// </summary>
    /// <value>
    /// \(\frac{\alpha}{\alpha + \beta}\)
    /// </value>
    public double Mean
    {
      get
      {
        // Example: alpha = 2, beta = 3 gives 2 / 5 = 0.4.
        return alpha_ / ( alpha_ + beta_ );
      }
    }

    /// <summary>
    /// The variance of the BetaDistribution. 
    /// </summary>
    /// <value>
    /// \(\frac{\alpha \beta}{(\alpha + \beta)^2 (\alpha + \beta + 1)}\)
    /// </value>
    public double Variance
    {
      get
      {
        double temp = alpha_ + beta_;
        // temp is alpha + beta. Example: alpha = 2, beta = 3 gives 6 / (25 * 6) = 0.04.
        return alpha_ * beta_ / ( temp * temp * ( temp + 1.0 ) );
      }
    }

    /// <summary>
    /// The Skewness of the BetaDistribution. 
    /// </summary>
    /// <value>
    /// \(\frac{2(\beta - \alpha)\sqrt{\alpha + \beta + 1}}{\sqrt{\alpha 
    /// \beta}(\alpha + \beta + 2)} \)
    /// </value>
    public double Skewness
    {
      get
      {
        double s = alpha_ + beta_;
        double tmp = Math.Sqrt( alpha_ * beta_ );
        // The sign follows beta - alpha, so the result is zero when alpha equals beta and positive
        // when beta is larger.
        return ( 2.0 * ( beta_ - alpha_ ) * Math.Sqrt( s + 1.0 ) ) / 
          ( tmp * ( s + 2.0 ) );
      }
    }

    /// <summary>
    /// The Kurtosis of the BetaDistribution. 
    /// </summary>
    /// <value>
    /// \(\frac{6(\alpha^3 + \alpha^2(1 - 2\beta) + \beta^2(\beta + 1) - 
    /// 2 \alpha \beta(\beta + 2))}{ \alpha \beta (\alpha + \beta + 2) \alpha + 
    /// \beta + 3)}\)
    /// </value>
    public double Kurtosis
    {
      get
      {
        double s = alpha_ + beta_;
        double tmp = alpha_ * beta_;
        // This is excess kurtosis, the same form as the documented value. Example: alpha = beta =
        // 1 gives 6 * (1 - 1 + 2 - 6) / (1 * 4 * 5) = -1.2.
        return ( 6.0 * ( Math.Pow( alpha_, 3.0 ) + alpha_ * alpha_ *
          ( 1.0 - 2.0 * beta_ ) + beta_ * beta_ * ( beta_ + 1.0 ) - 
          2.0 * tmp * ( beta_ + 2.0 ) ) / ( tmp * ( s + 2.0 ) * ( s + 3.0 ) ) );
      }
    }

    #endregion

    #region ProbabilityDistribution Implementation
    /// <summary>
    /// The probability density function for the BetaDistribution.
    /// </summary>
    /// <param name="x">
    /// Value at which to evaluate the probability density function.
    /// </param>
    /// <returns>
    /// If \(0 &lt; x &lt; 1\)
    /// \[
    /// f(x) = \frac{x^{\alpha - 1}(1 - x)^{\beta - 1}}{\beta(\alpha, 
    /// \beta)},
    /// \] 
    /// where 
    /// \[ \beta(\alpha, \beta) = 
    /// \int_0^1 x^{\alpha - 1} (1 - x)^{\beta - 1} \,dx \],
    /// otherwise 0.
    /// </returns>
    public override double PDF( double x )
    {
      // The endpoints themselves return 0. Evaluating the formula there would give infinity when a
      // parameter is below 1, or 0 raised to a power.
      if ( x <= 0.0 || x >= 1.0 )
        return 0.0;
      else
      {
        return ( Math.Pow( x, alpha_ - 1.0 ) * 
          Math.Pow( 1.0 - x, beta_ - 1.0 ) ) / 
          StatsFunctions.Beta( alpha_, beta_ );
      }
    }

    /// <summary>
    /// The cumulative distribution function for the BetaDistribution.
    /// </summary>
    /// <param name="x">
    /// Value at which to evaluate the cumulative distribution function.
    /// </param>
    /// <returns>
    /// If \(0 &lt; x &lt; 1\)
    /// \[ CDF(x) = \frac{1}{\beta(\alpha, 
    /// \beta)} \int_0^x t^{\alpha - 1} (1 - t)^{\beta - 1} \,dt, \]
    /// where 
    /// \[ \beta(\alpha, \beta) = 
    /// \int_0^1 x^{\alpha - 1} (1 - x)^{\beta - 1} \,dx \];
    /// if \(x \le 0\), 0;
    /// if \(x \ge 1\), 1.
    /// </returns>
    public override double CDF( double x )
    {
      // Values outside (0, 1) are answered directly, so IncompleteBeta only ever receives x
      // strictly inside the interval.
      if ( x <= 0.0 )
        return 0.0;
      else if ( x >= 1.0 )
        return 1.0;
      else
        return StatsFunctions.IncompleteBeta( alpha_, beta_, x );
    }

    /// <summary>
    /// The inverse cumulative distribution function (quantile) for  
    /// the BetaDistribution.
    /// </summary>
    /// <param name="p">
    /// Probability for which to evaluate the inverse cumulative 
    /// distribution function.
    /// </param>
    /// <returns>
    /// <list type="table">
    /// <item>
    /// <description>If \(0 &lt; p &lt; 1\) <c>InverseCDF</c>
    /// returns the value \(x\) such that \(CDF(x) = p\).</description>
    /// </item>
    /// <item>
    /// <description>If \(p = 0\), <c>InverseCDF</c>
    /// returns 0; if \(p = 1\), <c>InverseCDF</c>
    /// returns 1.</description>
    /// </item>
    /// <item>
    /// <description>If \(p &lt; 0\) or \(p &gt; 1\), <c>InverseCDF</c> 
    /// returns <c>NaN</c>.</description>
    /// </item>
    /// </list>
    /// </returns>
    public override double InverseCDF( double p )
    {
      // The endpoints are returned directly. Only p strictly inside (0, 1) reaches the bracketed
      // search over the fixed support [0, 1].
      if ( p < 0.0 || p > 1.0 )
        return Double.NaN;
      else if ( p == 0.0 )
        return 0.0;
      else if ( p == 1.0 )
        return 1.0;
      else
        return InverseCdfUsingBracket( p, 0.0, 1.0 );
    }

    #endregion

    #region Object Overrides

    /// <summary>
    /// Creates a copy of this BetaDistribution instance.
    /// </summary>
    /// <returns>A copy of this BetaDistribution instance.</returns>
    public override object Clone()
    {
      // The constructor checks the parameters again; they are already positive, so this call
      // cannot throw.
      return( new BetaDistribution( alpha_, beta_ ) );
    }

    /// <summary>
    /// Converts this BetaDistribution to a human-readable string.
    /// </summary>
    /// <returns>
    /// A string that represents this BetaDistribution.
    /// </returns>
    public override string ToString()
    {
      return( String.Format( "Beta distribution, alpha = {0}, beta = {1}",
        alpha_, beta_ ) );
    }

    #endregion

    #region Fields

    const string alphaName_ = "alpha";
    const string betaName_ = "beta";

    double alpha_;
    double beta_;
    #endregion // Fields
  }
}
