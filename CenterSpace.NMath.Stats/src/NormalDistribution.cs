using System;

using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// Class NormalDistribution represents the normal (Gaussian) probability distribution
  /// with a given mean and variance.
  /// </summary>
  [ Serializable ]
  public class NormalDistribution : ProbabilityDistribution
  {
    #region Constructors

    /// <summary>
    /// Constructs a normal distribution with the given mean and variance.
    /// </summary>
    /// <param name="mean">The mean of the distribution.</param>
    /// <param name="variance">The variance (not the standard deviation) of the distribution.</param>
    public NormalDistribution( double mean, double variance )
    {
      mean_ = mean;
      variance_ = variance;
      sigma_ = Math.Sqrt( variance );
    }
    #endregion // Constructors

    #region ProbabilityDistribution Implementation

    public override double PDF( double x )
    {
      double z = ( x - mean_ ) / sigma_;
      return Math.Exp( -0.5 * z * z ) / ( sigma_ * root2pi );
    }

    public override double CDF( double x )
    {
      return StandardCDF( ( x - mean_ ) / sigma_ );
    }

    public override double InverseCDF( double p )
    {
      if ( p < 0 || p > 1 )
        return Double.NaN;
      else if ( p == 0.0 )
        return Double.NegativeInfinity;
      else if ( p == 1.0 )
        return Double.PositiveInfinity;
      else if ( p == 0.5 )
        return mean_;

      // Work in the lower tail, q <= 0.5, and mirror at the end.
      double q = ( p < 0.5 ) ? p : 1.0 - p;

      // Starting value from the rational approximation of Abramowitz and Stegun 26.2.23
      // (absolute error below 4.5e-4) ...
      double t = Math.Sqrt( -2.0 * Math.Log( q ) );
      double z = -( t - ( 2.515517 + t * ( 0.802853 + t * 0.010328 ) ) /
        ( 1.0 + t * ( 1.432788 + t * ( 0.189269 + t * 0.001308 ) ) ) );

      // ... refined by Halley steps on StandardCDF(z) - q.
      for ( int i = 0; i < 3; i++ )
      {
        double e = StandardCDF( z ) - q;
        double u = e * root2pi * Math.Exp( 0.5 * z * z );
        z = z - u / ( 1.0 + 0.5 * z * u );
      }

      if ( p > 0.5 )
        z = -z;
      return mean_ + sigma_ * z;
    }

    #endregion // ProbabilityDistribution Implementation

    #region Object Overrides

    public override object Clone()
    {
      return new NormalDistribution( mean_, variance_ );
    }

    #endregion // Object Overrides

    #region Private Methods

    // Standard normal CDF through the incomplete gamma function: for z < 0 it is
    // Q(1/2, z^2/2) / 2, which keeps full relative precision in the lower tail.
    private static double StandardCDF( double z )
    {
      double half = 0.5 * StatsFunctions.IncompleteGammaComplement( 0.5, 0.5 * z * z );
      return ( z < 0 ) ? half : 1.0 - half;
    }

    #endregion // Private Methods

    #region Private Data Members

    static readonly double root2pi = Math.Sqrt( 2.0 * Math.PI );

    double mean_;
    double variance_;
    double sigma_;

    #endregion // Private Data Members
  }
}
