using System;

namespace CenterSpace.NMath.Core
{
  /// <summary>
  /// An integrator which uses Romberg's method: the trapezoid rule on 1, 2, 4, ... subintervals,
  /// refined by Richardson extrapolation.
  /// </summary>
  /// <remarks>
  /// <para>
  /// Row k of the Romberg tableau starts with the trapezoid estimate on 2^k subintervals; each
  /// further entry eliminates the next even power of the step size. Refinement stops when two
  /// successive diagonal entries agree to a relative tolerance of 1e-10, or after 20 rows.
  /// This integrator doesn't accept infinite integration ranges or range endpoints where the
  /// integrand has a singularity.
  /// </para>
  /// </remarks>
  /// <seealso cref="GaussKronrodIntegrator"/>
  [Serializable]
  public class RombergIntegrator : IIntegrator, ICloneable
  {
    #region Public Constructor
    /// <summary>
    /// Constructs a new RombergIntegrator.
    /// </summary>
    public RombergIntegrator()
    {
    }
    #endregion

    #region ICloneable Members

    /// <summary>
    /// Returns a copy of the RombergIntegrator.
    /// </summary>
    /// <returns>A copy of the integrator.</returns>
    public object Clone()
    {
      // The integrator keeps no state between integrations.
      return new RombergIntegrator();
    }
    #endregion

    #region IIntegrator Members
    /// <summary>
    /// Integrates the function over the given range.
    /// </summary>
    /// <param name="function">The function to be integrated.</param>
    /// <param name="lower">The lower bound of integration.</param>
    /// <param name="upper">The upper bound of integration.</param>
    /// <returns>The integral of the function over the given range.</returns>
    public double Integrate( OneVariableFunction function, double lower, double upper )
    {
      double h = upper - lower;
      double[] previous = new double[MAXIMUM_ORDER];
      double[] current = new double[MAXIMUM_ORDER];

      // Row 0: the trapezoid rule on the whole interval.
      previous[0] = 0.5 * h * ( function.Evaluate( lower ) + function.Evaluate( upper ) );

      for ( int k = 1; k < MAXIMUM_ORDER; k++ )
      {
        // The trapezoid estimate on 2^k subintervals reuses the previous one and adds the
        // 2^(k-1) new midpoints.
        h *= 0.5;
        int newPoints = 1 << ( k - 1 );
        double sum = 0.0;
        for ( int i = 0; i < newPoints; i++ )
          sum += function.Evaluate( lower + ( 2 * i + 1 ) * h );
        current[0] = 0.5 * previous[0] + h * sum;

        // Richardson extrapolation along the row: R(k,j) = R(k,j-1) + (R(k,j-1) - R(k-1,j-1)) / (4^j - 1).
        double factor = 1.0;
        for ( int j = 1; j <= k; j++ )
        {
          factor *= 4.0;
          current[j] = current[j-1] + ( current[j-1] - previous[j-1] ) / ( factor - 1.0 );
        }

        // Stop once the diagonal settles; at least 5 rows (17 points) are used, so that a
        // chance agreement on a coarse grid does not end the refinement.
        double change = Math.Abs( current[k] - previous[k-1] );
        if ( k >= MINIMUM_ORDER && ( change <= TOLERANCE * Math.Abs( current[k] ) || change == 0.0 ) )
          return current[k];

        double[] swap = previous;
        previous = current;
        current = swap;
      }

      return previous[MAXIMUM_ORDER - 1];
    }
    #endregion

    #region Private Fields

    private const double TOLERANCE = 1e-10;
    private const int MINIMUM_ORDER = 4;
    private const int MAXIMUM_ORDER = 20;

    #endregion
  } // End Class RombergIntegrator
} // End namespace CenterSpace.NMath.Core
