using System;

using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// Provides methods for computing values of the cumulative density 
  /// function and the probability density function and inverse cumulative 
  /// density function for a continuous exponential distribution. 
  /// </summary>
  [ Serializable ]
  public class ExponentialDistribution : ProbabilityDistribution,
    IRandomVariableMoments
  {
    #region Constructors

    /// <summary>
    /// Constructs an ExponentialDistribution with the specified 
    /// \(\lambda\) parameter.
    /// </summary>
    public ExponentialDistribution( double lambda )
    {
      // This goes through the setter, which rejects lambda of zero or below.
      Lambda = lambda;
    }
    #endregion // Constructors

    #region Properties

    /// <summary>
    /// Gets or sets the \(\lambda\) parameter for ExponentialDistribution. 
    /// </summary>
    public double Lambda
    {
      get
      {
        return lambda_;
      }
      set
      {
        // Lambda must be positive. Mean and Variance divide by it, and a negative rate would make
        // the density negative.
        if ( value <= 0.0 )
          throw new InvalidArgumentException( 
            "Expected lambda > 0 in ExponentialDistribution" );
        lambda_ = value;
      }
    }

    #region IRandomVariableMoments Implementation
    /// <summary>
    /// The mean of the ExponentialDistribution. 
    /// </summary>
    /// <value>\(\mu = \frac{1}{\lambda}\)</value> 
    public double Mean
    {
      get
      {
        return 1.0 / lambda_;
      }
    }

    /// <summary>
    /// The variance of the ExponentialDistribution.
    /// </summary>
    /// <value>\(\sigma^2 = \frac{1}{\lambda^2}\)</value>
    public double Variance
    {
      get
      {
        return 1.0 / (lambda_ * lambda_);
      }
    }

    /// <summary>
    /// The Kurtosis of the ExponentialDistribution. 
    /// </summary>
    /// <value>\(\gamma_2 = 6\)</value>
    public double Kurtosis
    {
      get
      {
        return 6.0;
      }
    }

    /// <summary>
    /// The Skewness of the ExponentialDistribution.
    /// </summary>
    /// <value>\(\gamma_1 = 2\)</value>
    public double Skewness
    {
      get
      {
        return 2.0;
      }
    }
    #endregion // IRandomVariableMoments Implementation

    #endregion // Properties

    #region ProbabilityDistribution Implementation
    /// <summary>
    /// The cumulative distribution function for the ExponentialDistribution.
    /// </summary>
    /// <param name="x">
    /// Value at which to evaluate the cumulative distribution function.
    /// </param>
    /// <returns>
    /// If \(x &gt; 0\), <c>CDF</c> returns \(1 - e^{-\lambda x}\) 
    /// otherwise <c>CDF</c> returns 0.
    /// </returns>
    public override double CDF( double x )
    {
      // x = 0 returns 0 here, and the formula would also give 1 - e^0 = 0, so the two agree.
      if ( x <= 0.0 )
        return 0.0;
      else 
      {
        double temp = -lambda_ * x;
        return 1.0 - Math.Exp( temp );
      }
    }

    /// <summary>
    /// The inverse cumulative distribution function (quantile) for  
    /// the ExponentialDistribution.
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
    /// <description>If \(p &lt; 0\) or \(p &gt; 1\), <c>InverseCDF</c> 
    /// returns <c>NaN</c>.</description>
    /// </item>
    /// </list>
    /// </returns>
    public override double InverseCDF( double p )
    {
      if ( p < 0 || p > 1)
        return Double.NaN;
      else if ( p == 0.0 )
        return 0.0;
      else if ( p == 1.0 )
        return Double.PositiveInfinity;

      double temp = 1.0 - p;
      // Example: lambda = 2, p = 0.5 gives ln 2 / 2, about 0.347.
      return -( Math.Log( temp ) / lambda_);
    }

    /// <summary>
    /// The probability density function for the ExponentialDistribution.
    /// </summary>
    /// <param name="x">
    /// Value at which to evaluate the probability density function.
    /// </param>
    /// <returns>
    /// \[ \mathsf{PDF}(x) = \left\{ \begin{array}{cl} 
    /// \lambda e^{- \lambda x} &amp; x \ge 0 \\
    /// 0 &amp; x &lt; 0  \end{array} \right. \]
    /// </returns>
    public override double PDF( double x )
    {
      // Unlike CDF, x = 0 is inside the support here and returns lambda.
      if ( x < 0 )
        return 0.0;
      else
      {
        double temp = -lambda_ * x;
        return lambda_ * Math.Exp( temp );
      }
    }

    #endregion // ProbabilityDistribution Implementation

    #region Object Overrides

    /// <summary>
    /// Creates a copy of this ExponentialDistribution instance.
    /// </summary>
    /// <returns>
    /// A copy of this ExponentialDistribution instance.
    /// </returns>
    public override object Clone()
    {
      return new ExponentialDistribution ( lambda_ );
    }

    /// <summary>
    /// Converts this exponential distribution to a human-readable string.
    /// </summary>
    /// <returns>
    /// A string that represents this exponential distribution.
    /// </returns>
    public override string ToString()
    {
      return String.Format( "Exponential distribution, lambda = {0}",
        lambda_ );
    }
    #endregion // Object Overrides

    const string lambdaName_ = "Lambda";

    double lambda_;
  }
}
