using System;

namespace CenterSpace.NMath.Core
{
    /// <summary>
    /// An one-variable function describing a natural cubic spline.
    /// </summary>
    /// <seealso cref="ClampedCubicSpline"/>
    /// <remarks>
    /// <para>
    /// A natural cubic spline has zero second derivative at the first and last nodes, so it needs
    /// no end-slope information beyond the tabulated data. For some references consult Press et
    /// al.  <i>Numerical Recipes in C++</i> and de Boor <i>A Practical Guide to Splines</i>.
    /// </para>
    /// <para>
    /// With two tabulated points the spline is the line through them; with three it is the
    /// parabola through them inside the range. Outside the range these are extended along the
    /// chord of the end segment.
    /// </para>
    /// </remarks>
    ///
    [Serializable]
    public class NaturalCubicSpline : CubicSpline
    {
        #region Construction

        /// <summary>
        /// Constructs a natural cubic spline from tabulated values.
        /// </summary>
        ///
        /// <param name="x">DoubleVector of x values.</param>
        /// <param name="y">DoubleVector of y values.</param>
        ///
        /// <exception cref="InvalidArgumentException">
        /// The values in x must be distinct and in increasing order, and the dimensions of x and y
        /// must agree.</exception>
        ///
        public NaturalCubicSpline( DoubleVector x, DoubleVector y )
            : base( x, y )
        {
            // The base constructor has already built the second-derivative table, since the
            // natural end conditions need no fields of this class.
        }
        #endregion Construction

        #region Private to protected overrides

        // Compute the second derivative table to obtain a twice
        // continuously differentiable curve with zero second derivative at both ends.
        protected override void ProcessTabulatedValues()
        {
            // If we don't have enough points bail out
            if ( xi_.Length < 4 )
            {
                // Special code will be used in such cases that do not use yDoublePrime.
                return;
            }

            int i, k;
            int n = xi_.Length;
            double sig, p;
            DoubleVector u = new DoubleVector( n - 1 );

            // Clear out the yDoublePrime and resize based on new tabulation

            yDoublePrime_ = new DoubleVector( n );

            // The natural condition at x0: the second derivative is zero.

            yDoublePrime_[ 0 ] = 0.0;
            u[ 0 ] = 0.0;

            for ( i = 1; i < n - 1; i++ )
            {
                sig = ( xi_[ i ] - xi_[ i - 1 ] ) / ( xi_[ i + 1 ] - xi_[ i - 1 ] );

                p = sig * yDoublePrime_[ i - 1 ] + 2.0;

                // During the forward sweep, yDoublePrime_ temporarily holds the elimination
                // factor, not a second derivative.
                yDoublePrime_[ i ] = ( sig - 1.0 ) / p;

                u[ i ] = ( yi_[ i + 1 ] - yi_[ i ] ) / ( xi_[ i + 1 ] - xi_[ i ] ) -
                         ( yi_[ i ] - yi_[ i - 1 ] ) / ( xi_[ i ] - xi_[ i - 1 ] );

                u[ i ] = ( 6.0 * u[ i ] / ( xi_[ i + 1 ] - xi_[ i - 1 ] ) - sig * u[ i - 1 ] ) / p;
            }

            // The natural condition at x[N-1]: the second derivative is zero.

            yDoublePrime_[ n - 1 ] = 0.0;

            // Back substitution; each step reads entry k + 1.
            for ( k = n - 2; k >= 0; k-- )
            {
                yDoublePrime_[ k ] = yDoublePrime_[ k ] * yDoublePrime_[ k + 1 ] + u[ k ];
            }
        }

        protected override double LinearInterpolation( double x )
        {
            // With only two points, the single segment between nodes 0 and 1 is used.
            return LinearInterpolation( x, 0, 1 );
        }

        private double LinearInterpolation( double x, int lower, int upper )
        {
            // The same weights serve inside and outside the segment, so outside it the chord is
            // extended.
            double high_x_weight = ( xi_[ upper ] - x ) / ( xi_[ upper ] - xi_[ lower ] );
            double low_x_weight = ( x - xi_[ lower ] ) / ( xi_[ upper ] - xi_[ lower ] );
            return high_x_weight * yi_[ lower ] + low_x_weight * yi_[ upper ];
        }

        /// <summary>
        /// This is used for exactly three points. The polynomial applies only inside the range, and
        /// outside it the chord of the end segment is followed.
        /// </summary>
        protected override double ParabolicInterpolation( double x )
        {
            if ( x <= xi_[ 0 ] )
            {
                return LinearInterpolation( x, 0, 1 );
            }

            if ( x >= xi_[ 2 ] )
            {
                return LinearInterpolation( x, 1, 2 );
            }

            var polynomial = new Polynomial( xi_, yi_ );
            return polynomial.Evaluate( x );
        }

        #endregion
    }
}
