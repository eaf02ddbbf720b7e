using System;

using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
  #region LognormalDistribution class

  /// <summary>
  /// Lognormal probability distribution.
  /// </summary>
  [Serializable]
  public class LognormalDistribution : ProbabilityDistribution,
    IRandomVariableMoments
  {
    #region Constructors
    /// <summary>
    /// Construct a distribution with given mu and sigma.
    /// </summary>
    /// <param name="mu">mean of the distribution's associated normal distribution</param>
    /// <param name="sigma">
    /// standard deviation of the distribution's associated normal distribution
    /// </param>
    /// <exception cref="InvalidArgumentException">
    /// Thrown when <paramref name="sigma"/> is non-positive.
    /// </exception>
    public LognormalDistribution( double mu, double sigma )
    {
      mu_ = mu;
      sigma_ = sigma;
      // ComputeMoments also checks sigma, so an invalid sigma throws here before the object can be
      // used.
      ComputeMoments();
    }

    /// <summary>
    /// Constructor with a standard distribution's associated normal distribution.
    /// </summary>
    public LognormalDistribution() : this( 0.0, 1.0 ) {}
    #endregion Constructors

    #region Public Properties

    /// <summary>
    /// Returns or sets mu, the mean of the distribution's associated normal.
    /// </summary>
    /// <value>
    /// The mean of the distribution's associated normal distribution.
    /// </value>
    public double Mu
    {
      get { return mu_; }
      set {
        mu_ = value;
        // Every derived value depends on mu, so it is recomputed on each set.
        this.ComputeMoments();
      }
    }

    /// <summary>
    /// Returns or sets sigma, the standard deviation of the distribution's
    /// associated normal.
    /// </summary>
    /// <value>The standard deviation of the distribution's
    /// assosciated normal distribution.
    /// </value>
    public double Sigma
    {
      get { return sigma_; }
      set {
        // This checks sigma before assigning it, so the old sigma stays if the value is rejected.
        if( value <= 0.0 )
        {
          string message = String.Format(
            "Expected sigma > 0 in LognormalDistribution. Found sigma = {0}", value );
          throw new InvalidArgumentException( message );
        }

        sigma_ = value;
        this.ComputeMoments();
      }
    }

    /// <summary>
    /// The mean of this probability distribution.
    /// </summary>
    public double Mean
    {
      get { return mean_; }
    }

    /// <summary>
    /// The Kurtosis of this probability distribution.
    /// </summary>
    public double Kurtosis
    {
      get { return kurtosis_; }
    }

    /// <summary>
    /// The Skewness of this probability distribution.
    /// </summary>
    public double Skewness
    {
      get { return skewness_; }
    }

    /// <summary>
    /// The Variance of this probability distribution.
    /// </summary>
    public double Variance
    {
      get { return variance_; }
    }
    #endregion Public Properties

    #region Public Methods
    /// <summary>
    /// Sets <paramref name="mu"/> and <paramref name="sigma"/> in one shot.
    /// </summary>
    /// <param name="mu">Mean of the associated normal distribution.</param>
    /// <param name="sigma">
    /// Standard deviation of the associated normal distribution.
    /// </param>
    public void SetParameters( double mu, double sigma )
    {
      // The fields are assigned before ComputeMoments validates them. If sigma is not positive it
      // throws with sigma_ already overwritten.
      this.mu_ = mu;
      this.sigma_ = sigma;
      ComputeMoments();
    }

    /// <summary>
    /// Cumulative distribution function with the lognormal probability
    /// distribution.
    /// </summary>
    /// <param name="x">point at which to evaluate the CDF</param>
    /// <returns>probability that random variable is less or equal to <paramref name="x"/></returns>
    public override double CDF( double x )
    {
      // This is Phi((ln x - mu) / sigma), written through erf. For example, with mu = 0 and x = 1,
      // temp is 0 and the CDF is 0.5.
      double temp = ( Math.Log( x ) - mu_ )/sigmaRoot2_;
      return 0.5 + 0.5*Erf( temp );
    }

    /// <summary>
    /// Evaluates the inverse CDF for the probability distribution.
    /// </summary>
    /// <param name="p">probability at which to evaluate the inverse CDF
    /// </param>
    /// <returns>the value x such that P(X ≤ x) = p where X is this random variable
    /// </returns>
    public override double InverseCDF( double p )
    {
      // Out-of-range p returns NaN rather than throwing, unlike PDF, which throws.
      if( p > 1.0 || p < 0.0 )
        return double.NaN;
      if( p == 1.0 )
        return double.PositiveInfinity;
      if( p == 0.0 )
        return 0.0;

      // The lognormal quantile is exp of the associated normal's quantile, because exp is
      // increasing.
      return Math.Exp( associatedNormal_.InverseCDF( p ) );
    }

    /// <summary>
    /// Probability density function for the lognormal probability distribution.
    /// </summary>
    /// <param name="x">point at which to evaluate the PDF
    /// </param>
    /// <remarks>
    /// <paramref name="x"/> must be non-negative.
    /// </remarks>
    /// <returns>the probability density at <paramref name="x"/></returns>
    /// <exception cref="InvalidArgumentException">
    /// Thrown when <paramref name="x"/> is negative.
    /// </exception>
    public override double PDF( double x )
    {
      // The density is 0 at x = 0, which avoids log(0) and division by zero below.
      if( x < 0 )
        throw new InvalidArgumentException(
          "Expected non-negative value for x in LognormalDistribution PDF" );
      if( x == 0 )
        return 0;

      double theLog = Math.Log( x ) - mu_;
      double sqrOfLog = theLog*theLog;
      // This is the density 1 / (x * sigma * sqrt(2 pi)) * exp(-(ln x - mu)^2 / (2 sigma^2)),
      // using the precomputed sigma terms.
      return ( 1.0/( x*sigmaRoot2pi_ ) )*Math.Exp( -sqrOfLog/twoSigmaSqr_ );
    }

    /// <summary>
    /// Makes a clone of this probability distribution (deep copy).
    /// </summary>
    /// <returns>A clone of this probability distribution (deep copy).</returns>
    public override object Clone()
    {
      // Building the copy through the constructor recomputes all cached moments and the associated
      // normal.
      return new LognormalDistribution( mu_, sigma_ );
    }

    /// <summary>
    /// Provides a string representation of this probability distribution.
    /// </summary>
    /// <returns>
    /// A string representation of this probability distribution.
    /// </returns>
    public override String ToString()
    {
      return String.Format(
        "Lognormal distribution, mu = {0}, sigma = {1}", mu_, sigma_ );
    }

    #endregion Public Methods

    #region Private Methods
    /// <summary>
    /// Validates sigma and caches the moments and the constants used by CDF, PDF and InverseCDF. It
    /// must run after every change to mu or sigma.
    /// </summary>
    private void ComputeMoments()
    {
      if( sigma_ <= 0.0 )
      {
        string message = String.Format(
          "Expected sigma > 0 in LognormalDistribution. Found sigma = {0}", sigma_ );
        throw new InvalidArgumentException( message );
      }
      double sigmaSqr = sigma_*sigma_;
      double e_sigmaSqr = Math.Exp( sigmaSqr );
      // For example, with mu = 0 and sigma = 1, the mean is e^0.5, about 1.6487.
      mean_ = Math.Exp( mu_ + sigmaSqr/2.0 );
      variance_ = ( e_sigmaSqr - 1.0 )*Math.Exp( 2.0*mu_ + sigmaSqr );
      skewness_ = ( e_sigmaSqr + 2.0 )*Math.Sqrt( e_sigmaSqr - 1.0 );
      // This is excess kurtosis, because 3 is subtracted.
      kurtosis_ =
        Math.Exp( 4.0*sigmaSqr ) + 2.0*Math.Exp( 3.0*sigmaSqr ) +
        3.0*Math.Exp( 2.0*sigmaSqr ) - 6.0;

      twoSigmaSqr_ = 2.0*sigmaSqr;
      sigmaRoot2pi_ = sigma_*root2pi;
      sigmaRoot2_ = sigma_*Math.Sqrt( 2.0 );
      // This is rebuilt on every change, so InverseCDF always uses the current mu and sigma.
      associatedNormal_ = new NormalDistribution( mu_, sigma_*sigma_ );
    }

    private static Double Erf( Double x )
    {
      // erf(x) through the incomplete gamma function, odd in x
      return ( x < 0 ) ? -StatsFunctions.IncompleteGamma( .5, x*x )
                       : StatsFunctions.IncompleteGamma( .5, x*x );
    }
    #endregion Private Methods

    #region Private Data Members

    // root2pi is sqrt of 2*pi
    static readonly double root2pi = Math.Sqrt( 2.0*Math.PI );

    // member variables hold "distribution parameters"
    double mu_;          // mean of distribution's associated normal
    double sigma_;       // standard deviation of distribution's associated normal

    // member variables holding precomputed moments
    double mean_;
    double variance_;
    double skewness_;
    double kurtosis_;

    // member variables holding precomputed
    // values used repeatedly in evaluation formulas
    double twoSigmaSqr_;
    double sigmaRoot2pi_;
    double sigmaRoot2_;

    // distribution's associated normal distribution
    NormalDistribution associatedNormal_;

    const string muName = "Mu";
    const string sigmaName = "Sigma";

    #endregion End of Private Data Members

  } // LognormalDistribution class
  #endregion
}
