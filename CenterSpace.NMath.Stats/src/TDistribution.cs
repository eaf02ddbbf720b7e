using System;

using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{ 
  /// <summary>
  /// Provides methods for computing values of the cumulative density 
  /// function and the probability density function and inverse cumulative 
  /// density function for a continuous t distribution. 
  /// </summary>
  /// <remarks>
  ///   <para>
  ///   The t distribution 
  ///   is a symmetric and continuous distribution 
  ///   on the interval \((-\infty, \infty)\), defined by the specified degrees
  ///   of freedom.
  ///   </para>
  ///   <para>
  ///   If \(X\) is distributed as as Student's t distribution with parameter \(\nu\), 
  ///   then the probability density function is 
  ///   \[f_X(x) = \frac{1}{\sqrt{\nu}B(\nu /2, 1/2)}\left [ 1 + \frac{x^2}{\nu} \right ]^{-(\nu+1)/2}\]
  ///   where \(B\) is the beta function.
  ///   </para>
  /// </remarks>
  [ Serializable ]
  public class TDistribution : ProbabilityDistribution, IRandomVariableMoments
  { 
    #region Constructors

    /// <summary>
    /// Constructs a TDistribution object with the specified degrees of
    /// freedom.
    /// </summary>
    /// <param name="df">Degrees of freedom in the distribution.</param>
    public TDistribution( int df )
    {
      // This goes through the setter, so degrees of freedom of zero or below throw.
      DegreesOfFreedom = df;
    }

    /// <summary>
    /// Constructs a TDistribution object with one degree of freedom.
    /// </summary>
    public TDistribution()
      : this(1)
    {}
    #endregion // Constructors

    #region Properties

    #region IRandomVariableMoments Implementation
    /// <summary>
    /// The mean of the t distribution. 
    /// </summary>
    /// <remarks>
    /// Defined only for t distribution with 2 or more degrees of freedom.
    /// If the distribution has less than 2 degrees of freedom, Mean is 
    /// Double.NaN.
    /// </remarks>
    /// <value>
    /// \(\mu = 0\)
    /// </value>
    public double Mean
    {
      get
      {
        // The threshold follows the documented rule: with fewer than 2 degrees of freedom the mean
        // is reported as NaN.
        if ( degreesOfFreedom_ < 2 )
          return Double.NaN;
        else
          return 0.0;
      }
    }

    /// <summary>
    /// The variance of the t distribution. 
    /// </summary>
    /// <remarks>
    /// Defined only for t distribution with 3 or more degrees of freedom.
    /// If the distribution has less than 3 degrees of freedom, Variance is 
    /// Double.NaN.
    /// </remarks>
    /// <value>
    /// \(\sigma^2 = \nu/(\nu - 2)\)
    /// </value>
    public double Variance
    {
      get
      {
        if ( degreesOfFreedom_ < 3 )
          return Double.NaN;
        else
          return (double)degreesOfFreedom_ / 
            (double)(degreesOfFreedom_ - 2.0);
      }
    }

    /// <summary>
    /// The Skewness of the t distribution. 
    /// </summary>
    /// <value>
    /// \(\gamma_1 = 0\)
    /// </value>
    public double Skewness
    {
      get
      {
        return 0.0;
      }
    }

    /// <summary>
    /// The Kurtosis of the t distribution. 
    /// </summary>
    /// <remarks>
    /// Defined only for t distribution with 5 or more degrees of freedom.
    /// If the distribution has less than 5 degrees of freedom, Kurtosis is 
    /// Double.NaN.
    /// </remarks>
    /// <value>
    /// \(\gamma_2 = 6/(\nu - 4)\)
    /// </value>
    public double Kurtosis
    {
      get
      {
        if ( degreesOfFreedom_ < 5 )
          return Double.NaN;
        else
          return 6.0 / ( (double)degreesOfFreedom_ - 4.0);
      }
    }

    #endregion


    /// <summary>
    /// Gets or sets the degrees of freedom property.
    /// <para>
    /// The degrees of freedom must be positive.  If degrees of freedom &lt;= 0,
    /// an InvalidArgumentException is thrown.
    /// </para>
    /// </summary>
    public int DegreesOfFreedom
    {
      get
      {
        return degreesOfFreedom_;
      }
      set
      {
        if ( value <= 0 )
        {
          string msg = String.Format( "Expected positive degrees of freedom" +
            " in TDistribution, found df = {0}.", value );
          throw new InvalidArgumentException( msg );
        }
        degreesOfFreedom_ = value;
      }
    }
    #endregion // Properties

    #region ProbabilityDistribution Implementation
    /// <summary>
    /// The probability density function for the TDistribution.
    /// </summary>
    /// <param name="t">
    /// Value at which to evaluate the probability density function.
    /// </param>
    /// <returns>
    /// \[
    /// f(t) = \frac{1}
    /// {\sqrt{\nu} \beta(0.5\nu, 0.5)}\left(1 + \frac{t^2}{\nu}\right)^
    /// {-(\nu + 1)/2}
    /// where \beta is the Beta function.
    /// \]
    /// </returns>
    public override double PDF( double t)
    {
      double nu = (double)degreesOfFreedom_;
      // This is written as (nu / (nu + t^2)) raised to a power, which equals the documented (1 +
      // t^2 / nu) raised to -(nu + 1) / 2. It stays finite and goes to 0 as t grows large.
      double numerator = Math.Pow ( nu / ( nu + t * t ), ( 1.0 + nu ) / 2.0 );

      double denominator = Math.Sqrt( nu ) *  
        StatsFunctions.Beta( 0.5 * nu, 0.5);

      return  numerator / denominator;
    }

    /// <summary>
    /// The cumulative distribution function for the TDistribution.
    /// </summary>
    /// <param name="z">
    /// Value at which to evaluate the cumulative distribution function.
    /// </param>
    /// <returns>  
    /// \[
    /// \begin{align}
    /// f(x) &amp; = \int_{-\infty}^x \frac{1}
    /// {\sqrt{\nu} \beta(0.5\nu, 0.5)}\left(1 + \frac{t^2}{\nu}\right)^
    /// {-(\nu + 1)/2} dt \\
    /// &amp; = 1 - \frac{1}{2}I\left(\frac{\nu}{2}, \frac{1}{2}; \frac{\nu}
    /// {z^2 + \nu}\right)
    /// \end{align}
    /// where I is the normalized incomplete beta function.
    /// \]  
    /// The quantity \(I\) is computed using 
    /// <see cref="StatsFunctions.IncompleteBeta(double, double, double)">
    /// IncompleteBeta</see> in the
    /// <see cref="CenterSpace.NMath.Stats">CenterSpace.NMath.Stats</see>
    /// namespace.
    /// </returns>
    public override double CDF( double z )
    {
      double nu = (double)degreesOfFreedom_;
      // The argument nu / (z^2 + nu) lies in (0, 1], and equals 1 at z = 0. So that case gives I =
      // 1 and a CDF of 0.5.
      double normalizedIncompleteBeta = StatsFunctions.IncompleteBeta(
        0.5 * nu, 0.5, nu / ( z * z + nu ) );

      double distributionFunc = 1.0 - 0.5 * normalizedIncompleteBeta;

      // The incomplete-beta form gives the upper-half value. Negative z uses the symmetry CDF(-z)
      // = 1 - CDF(z).
      return ( z >= 0.0 ) ? distributionFunc : 1.0 - distributionFunc;
    }

    /// <summary>
    /// The inverse cumulative distribution function (quantile) for  
    /// the TDistribution.
    /// </summary>
    /// <param name="p">
    /// Value at which to evaluate the inverse cumulative distribution function.
    /// </param>
    /// <returns>
    /// <list type="table">
    /// <item>
    /// <description>If \(0 &lt; p &lt; 1\) <c>InverseCDF</c>
    /// returns the value \(x\) such that \(CDF(x) = p\).</description>
    /// </item>
    /// <item>
    /// <description>If \(p = 0\), <c>InverseCDF</c>
    /// returns \(-\infty\).  If \(p = 1\), <c>InverseCDF</c>
    /// returns \(+\infty\).</description>
    /// </item>
    /// <item>
    /// <description>If \(p &lt; 0\) or \(p &gt; 1\), <c>InverseCDF</c> 
    /// returns <c>NaN</c>.</description>
    /// </item>
    /// </list>
    /// </returns>
    public override double InverseCDF( double p )
    {
      if ( p < 0.0 || p > 1.0 )
        return Double.NaN;
      else
      {
        if ( p == 0.0 )
          return Double.NegativeInfinity;
        else if ( p == 1.0 )
          return Double.PositiveInfinity;
      }

      double a = 0.0;
      // sqrt(Variance) gives the step scale. For 2 or fewer degrees of freedom Variance is NaN, so
      // sqrt(3) is used as the fallback scale instead.
      double temp = ( degreesOfFreedom_ > 2 ) ? Math.Sqrt( Variance ) :
        Math.Sqrt( 3.0 ); 

      // Example: nu = 4 gives a variance of 2, so the step is about 21.2.
      double stepSize = 15.0 * temp;

      double b;
      double a2;
      double val = CDF( a );
      // The search steps away from 0 until the CDF crosses p, which gives a bracket one step wide
      // around the quantile.
      if ( val > p )
      {
        while ( val > p )
        {
          // This loop ends because p is greater than 0 here and the CDF approaches 0 as a
          // decreases.
          a -= stepSize;
          val = CDF( a );
        }
        b = a + stepSize;
        a2 = a;
      }
      else
      {
        while ( val < p )
        {
          a += stepSize;
          val = CDF( a );
        }
        b = a;
        a2 = a - stepSize;
      }

      return InverseCdfUsingBracket( p, a2, b );
    }
    #endregion ProbabilityDistribution

    #region Object Overrides

    /// <summary>
    /// Creates a copy of this TDistribution instance.
    /// </summary>
    /// <returns>A copy of this TDistribution instance.</returns>
    public override object Clone()
    {
      return new TDistribution( degreesOfFreedom_ );
    }

    /// <summary>
    /// Converts this TDistribution to a human-readable string.
    /// </summary>
    /// <returns>
    /// A string that represents this TDistribution.
    /// </returns>
    public override string ToString()
    {
      return String.Format( "t distribution, degrees of freedom = {0}",
        degreesOfFreedom_ );
    }
    #endregion // Object Overrides

    const string dfName_ = "degreesOfFreedom";

    int degreesOfFreedom_;
  }
}
