using System;

using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// Abstract base class of the probability distributions.
  /// </summary>
  /// <remarks>
  /// Derived classes supply the probability density function (PDF), the cumulative
  /// distribution function (CDF) and its inverse. Distributions without a closed-form
  /// inverse can use <see cref="InverseCdfUsingBracket(double, double, double)"/>, which
  /// searches a bracketing interval.
  /// </remarks>
  [ Serializable ]
  public abstract class ProbabilityDistribution : ICloneable
  {
    /// <summary>
    /// Closeness to an integer below which a bracketed result is taken as that integer.
    /// </summary>
    protected const double MACHINE_EPSILON = 1e-12;

    /// <summary>
    /// Returns the probability density function evaluated at x.
    /// </summary>
    public abstract double PDF( double x );

    /// <summary>
    /// Returns the cumulative distribution function evaluated at x.
    /// </summary>
    public abstract double CDF( double x );

    /// <summary>
    /// Returns the inverse cumulative distribution function evaluated at p.
    /// </summary>
    public abstract double InverseCDF( double p );

    /// <summary>
    /// Returns a copy of this distribution.
    /// </summary>
    public abstract object Clone();

    /// <summary>
    /// Inverts this distribution's CDF at p by searching the interval [lo, hi].
    /// </summary>
    protected double InverseCdfUsingBracket( double p, double lo, double hi )
    {
      return InverseCdfUsingBracket( new NMathFunctions.DoubleUnaryFunction( CDF ), p, lo, hi );
    }

    /// <summary>
    /// Returns the smallest x in [lo, hi] with cdf(x) &gt;= p, found by bisection on a
    /// non-decreasing cdf.
    /// </summary>
    /// <remarks>
    /// The upper end moves whenever cdf(mid) &gt;= p and the lower end otherwise, until the two
    /// ends are adjacent doubles or agree to full relative precision; the upper end is returned.
    /// For a step CDF this lands on the step, and when p &lt;= cdf(lo) the result is lo.
    /// </remarks>
    internal static double InverseCdfUsingBracket( NMathFunctions.DoubleUnaryFunction cdf,
      double p, double lo, double hi )
    {
      for ( int i = 0; i < BRACKET_MAX_ITER; i++ )
      {
        double mid = lo + 0.5 * ( hi - lo );
        if ( mid <= lo || mid >= hi || hi - lo <= DBL_EPSILON * ( Math.Abs( lo ) + Math.Abs( hi ) ) )
          break;
        if ( cdf( mid ) >= p )
          hi = mid;
        else
          lo = mid;
      }
      return hi;
    }

    private const int BRACKET_MAX_ITER = 2000;
    private const double DBL_EPSILON = 2.220446049250313e-16;
  }
}
