using System;

namespace CenterSpace.NMath.Core
{
    /// <summary>
    /// An one-variable function describing a clamped cubic spline.
    /// </summary>
    /// <include file='examples/ClampedCubicSplineEx.cs' path='ex'/>
    /// <threadsafety static="true" instance="false"/>
    /// <seealso cref="NaturalCubicSpline"/>
    /// <remarks>
    /// <para>
    /// Clamped cubic splines are described in detail in numerous references. For
    /// some references consult Press et al.  <i>Numerical Recipes in C++</i> and
    /// de Boor <i>A Practical Guide to Splines</i>.
    /// </para>
    /// <para>
    /// The clamped spline uses end-slope information that is not contained in the
    /// tabulated data. The end slopes given in the constructor will be correct if
    /// they can be computed from the tabulted values. If they cannot be computed
    /// exactly, they should nevertheless be good approximations.  If the end slopes cannot
    /// be computed from the tabulated values or easily approximated, you may want
    /// to use <see cref="NaturalCubicSpline"/> which uses natural, i.e. zero, end-slope values.
    /// </para>
    /// </remarks>
    ///
    [Serializable]
    public class ClampedCubicSpline : CubicSpline
    {
        #region Construction

        /// <summary>
        /// Constructs a clamped cubic spline from tabulated values.
        /// </summary>
        ///
        /// <param name="x">DoubleVector of x values.</param>
        /// <param name="y">DoubleVector of y values.</param>
        /// <param name="leftEndSlope">
        /// The estimated derivative of the spline at the first node.
        /// </param>
        /// <param name="rightEndSlope">
        /// The estimated derivative of the spline at the last node.
        /// </param>
        ///
        /// <exception cref="ArgumentException">
        /// The values in x must be distinct and in increasing order.</exception>
        /// <exception cref="DimensionMismatchException">
        /// The dimensions of x and y must agree.</exception>
        /// <exception cref="ArgumentOutOfRangeException">
        /// <paramref name="x"/> must have more than 3 points.</exception>
        ///
        public ClampedCubicSpline( DoubleVector x, DoubleVector y,
            double leftEndSlope, double rightEndSlope )
            : base( x, y )
        {
            leftEndSlope_ = leftEndSlope;
            rightEndSlope_ = rightEndSlope;

            // The second-derivative table is built only after both slopes are set, because the
            // first and last rows of the system read them.
            ProcessTabulatedValues();
        }
        #endregion Construction

        #region Data Accessors

        /// <summary>
        /// Gets/sets the derivative of the spline at the first node.
        /// </summary>
        /// <value>
        /// The estimated derivative of the spline at the first node.
        /// </value>
        public double LeftEndSlope
        {
            get
            {
                return leftEndSlope_;
            }

            set
            {
                leftEndSlope_ = value;
                // Changing one slope invalidates the whole second-derivative table, so the table
                // is rebuilt on every set.
                ProcessTabulatedValues();
            }
        }

        /// <summary>
        /// Gets/sets the derivative of the spline at the last node.
        /// </summary>
        /// <value>
        /// The estimated derivative of the spline at the last node.
        /// </value>
        public double RightEndSlope
        {
            get
            {
                return rightEndSlope_;
            }

            set
            {
                rightEndSlope_ = value;
                ProcessTabulatedValues();
            }
        }

        #endregion

        #region Cloning

        /// <inheritdoc cref="IFunction.Clone()"/>
        /// 
        /// <remarks>
        /// If you clone a ClampedCubicSpline, you may replace the cloned differentiator
        /// and integrator to increase the computational speed by supplying information
        /// you know about the clone function used.
        /// </remarks>
        /// 
        /// <seealso cref="SetDifferentiator"/>
        /// <seealso cref="SetIntegrator"/>
        /// <seealso cref="DoubleVector.Resize(int)"/>
        public override Object Clone()
        {

            // The private constructor skips the base validation, so every field the spline reads
            // must be copied below.
            ClampedCubicSpline csClone = new ClampedCubicSpline();

            csClone.xi_ = (DoubleVector) xi_.Clone();
            csClone.differentiator_ = (IDifferentiator) differentiator_.Clone();
            csClone.integrator_ = (IIntegrator) integrator_.Clone();
            csClone.leftEndSlope_ = leftEndSlope_;
            csClone.rightEndSlope_ = rightEndSlope_;
            // The second-derivative table is copied rather than rebuilt, so the clone keeps the
            // same curve without redoing the solve.
            csClone.yDoublePrime_ = (DoubleVector) yDoublePrime_.Clone();
            csClone.yi_ = (DoubleVector) yi_.Clone();

            return csClone;
        }

        #endregion

        #region Set the End Slopes

        /// <summary>
        /// Sets the estimated first derivatives of the function at the first
        /// and last nodes.
        /// </summary>
        ///
        /// <param name="leftEndSlope">
        /// The estimated first derivative at the first node.
        /// </param>
        /// <param name="rightEndSlope">The estimated first derivative at the
        /// last node.</param>
        public void SetEndSlopes( double leftEndSlope, double rightEndSlope )
        {
            leftEndSlope_ = leftEndSlope;
            rightEndSlope_ = rightEndSlope;
            // Setting both slopes here rebuilds the table once, where setting both properties
            // would rebuild it twice.
            ProcessTabulatedValues();
        }

        #endregion

        #region Serialize/deserialize

        private const string leftEndSlopeName = "leftEndSlope";
        private const string rightEndSlopeName = "rightEndSlope";

        #endregion

        #region Private Data in addition to the Base Class

        private double leftEndSlope_;
        private double rightEndSlope_;

        #endregion

        #region Private to protected overrides

        // Private default constructor for cloning
        private ClampedCubicSpline() { }

        // Compute the second derivative table to obtain a twice
        // continuously differentiable curve using the clamped cubic spline method.
        protected override void ProcessTabulatedValues()
        {
            // If we don't have enough points bail out
            if ( xi_.Length < 4 )
            {
                // Special code will be used in such cases that do not use yDoublePrime.
                return;
            }

            // With fewer than 4 points the method returns early and leaves the table untouched,
            // because linear or parabolic interpolation is used instead.
            int i, k;
            int n = xi_.Length;
            double sig, p;
            DoubleVector u = new DoubleVector( n - 1 );

            // Clear out the yDoublePrime and resize based on new tabulation

            yDoublePrime_ = new DoubleVector( n );

            // Specify the endslope condition at x0.

            yDoublePrime_[ 0 ] = -0.5;

            // This is the first row of the tridiagonal system, where the diagonal value of -0.5
            // and this right-hand side enforce the left slope. A repeated x value divides by zero
            // here.
            u[ 0 ] = 3.0 / ( xi_[ 1 ] - xi_[ 0 ] ) *
                 ( ( yi_[ 1 ] - yi_[ 0 ] ) / ( xi_[ 1 ] - xi_[ 0 ] ) - leftEndSlope_ );

            for ( i = 1; i < n - 1; i++ )
            {
                // The ratio sig lies strictly between 0 and 1 only when the x values are strictly
                // increasing. For x = 0, 1, 3, sig = 1/3.
                sig = ( xi_[ i ] - xi_[ i - 1 ] ) / ( xi_[ i + 1 ] - xi_[ i - 1 ] );

                p = sig * yDoublePrime_[ i - 1 ] + 2.0;

                // During the forward sweep, yDoublePrime_ temporarily holds the elimination
                // factor, not a second derivative.
                yDoublePrime_[ i ] = ( sig - 1.0 ) / p;

                u[ i ] = ( yi_[ i + 1 ] - yi_[ i ] ) / ( xi_[ i + 1 ] - xi_[ i ] ) -
                         ( yi_[ i ] - yi_[ i - 1 ] ) / ( xi_[ i ] - xi_[ i - 1 ] );

                // The second divided difference is scaled by 6 and reduced by the previous row, as
                // in forward elimination.
                u[ i ] = ( 6.0 * u[ i ] / ( xi_[ i + 1 ] - xi_[ i - 1 ] ) - sig * u[ i - 1 ] ) / p;
            }

            // Specify the 2nd endslope condition at x[N-1].

            double qn = 0.5;

            // The last row mirrors the first, with qn = 0.5 and the right end slope replacing the
            // left one.
            double un = 3.0 / ( xi_[ n - 1 ] - xi_[ n - 2 ] ) *
                ( rightEndSlope_ - ( yi_[ n - 1 ] - yi_[ n - 2 ] ) /
                ( xi_[ n - 1 ] - xi_[ n - 2 ] ) );


            // Solve the tridiagonal system

            yDoublePrime_[ n - 1 ] = ( un - qn * u[ n - 2 ] ) / ( qn * yDoublePrime_[ n - 2 ] + 1.0 );

            // Back substitution overwrites each factor with the final second derivative. It must
            // run from high to low k, because each step reads entry k + 1.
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
            // Outside the segment, the curve is extended along the user-given end slope, not the
            // chord. Both sides use the left and right slopes even when the segment is 1 to 2.
            if ( x <= xi_[ lower ] )
                return yi_[ lower ] + leftEndSlope_ * ( x - xi_[ lower ] );

            if ( x >= xi_[ upper ] )
                return yi_[ upper ] + rightEndSlope_ * ( x - xi_[ upper ] );

            double high_x_weight = ( xi_[ upper ] - x ) / ( xi_[ upper ] - xi_[ lower ] );
            double low_x_weight = ( x - xi_[ lower ] ) / ( xi_[ upper ] - xi_[ lower ] );
            return high_x_weight * yi_[ lower ] + low_x_weight * yi_[ upper ];
        }

        /// <summary>
        /// This is used for exactly three points. The polynomial applies only inside the range, and
        /// outside it the end slopes are followed.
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
    }
    #endregion
}
