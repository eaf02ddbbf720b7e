using System;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Analysis
{
    /// <summary>Represents a Powell general multi-variable minimizer.</summary>
    /// <remarks>
    ///   <para>
    ///   <c>PowellMinimizer</c> finds the set of input variables x
    ///   for a multivariate function f such that
    ///   f is minimized at x.  It is guaranteed to
    ///   find such a set of variables x to within
    ///   a user specified tolerance or degree of convergence.
    ///   </para>
    ///   <para>
    ///   The user must provide an initial guess of a set of
    ///   input variables that minimize the function,
    ///   <c>x</c> = <c>{ x1, ..., xn }</c>.  In other words,
    ///   the user must supply a starting point.
    ///   </para>
    /// </remarks>
    [Serializable]
        public class PowellMinimizer : MinimizerBase, IMultiVariableMinimizer
    {
    #region Constructors
        /// <summary>Constructs a Powell minimizer with default tolerance and number of iterations.</summary>
        /// <remarks>The default tolerance is <c>MinimizerBase.DEFAULT_TOLERANCE</c>
        /// and the default number of iterations is <c>MinimizerBase.DEFAULT_MAX_ITER</c>.</remarks>
        public PowellMinimizer()
            : base( MinimizerBase.DEFAULT_TOLERANCE, MinimizerBase.DEFAULT_MAX_ITER )
        {
        }

        /// <summary>Constructs a Powell minimizer with a user specified tolerance.</summary>
        /// <param name="tolerance">The desired error tolerance.</param>
        /// <remarks>The algorithm terminates when the error is &lt; <paramref name="tolerance"/>.
        /// At that point convergence has been reached.</remarks>
        /// <include file='examples.xml' path='fmath/LeastSquares/MultiVariableRawMinimizers/PowellMinimizerConstructor/*' />
        public PowellMinimizer( double tolerance )
            : base( tolerance, MinimizerBase.DEFAULT_MAX_ITER )
        {
        }

        /// <summary>Constructs a Powell a Powell minimizer.</summary>
        /// <param name="maxIterations">The maximum number of iterations.</param>
        /// <remarks>The algorithm terminates at whichever of the two conditions is met first:
        /// either <paramref name="maxIterations"/> were completed or convergence is reached
        /// (and therefore the the error is less than <c>MinimizerBase.DEFAULT_TOLERANCE</c>
        /// </remarks>
        /// <include file='examples.xml' path='fmath/LeastSquares/MultiVariableRawMinimizers/PowellMinimizerConstructor/*' />
        public PowellMinimizer( int maxIterations )
            : base( MinimizerBase.DEFAULT_TOLERANCE, maxIterations )
        {
        }

        /// <summary>Construcs a Powell minimizer.</summary>
        /// <param name="tolerance">The desired error tolerance.</param>
        /// <param name="maxIterations">The maximum number of iterations.</param>
        /// <remarks>The algorithm terminates at whichever of the three conditions is met first:
        /// either <paramref name="maxIterations"/> were completed or convergence is reached
        /// (and therefore the the error is less than <paramref name="tolerance"/>) or the
        /// error is less than <paramref name="tolerance"/> </remarks>
        /// <include file='examples.xml' path='fmath/LeastSquares/MultiVariableRawMinimizers/PowellMinimizerConstructor/*' />
        public PowellMinimizer( double tolerance, int maxIterations )
            : base( tolerance, maxIterations )
        {
        }

        /// <summary>
        /// Used only by Clone, which copies every inherited field.
        /// </summary>
        private PowellMinimizer( bool ignore )
        {
        }

        #endregion Constructors

        #region ICloneable methods

        /// <summary>
        ///   Returns a copy of a PowellMinimizer.
        /// </summary>
        /// <returns>
        ///   A copy of a Powell minimizer.
        /// </returns>
        public override object Clone()
        {
            return new PowellMinimizer( false )
                {
                    error_     = error_,
                    tolerance_ = tolerance_,
                    iter_      = iter_,
                    max_       = max_
                };
        }

        #endregion ICloneable methods

        #region Minimize methods

        /// <summary>
        /// Returns the vector of independent variables which
        /// minimizes the function.
        /// </summary>
        /// <param name="f">Objective function.</param>
        /// <param name="x">Starting point.</param>
        /// <returns>The values of the independent variables which minimize
        /// the function.</returns>
        public DoubleVector Minimize( MultiVariableFunction f,
                                      DoubleVector x )
        {
            DoubleMatrix dir = new DoubleMatrix( x.Length, x.Length );
            // Default directions are the coordinate axes, one column per variable.
            dir.Diagonal().Set( Slice.All, 1.0 );

            return this.Minimize( f, x, dir );
        }

        /// <summary>
        /// Returns the vector of independent variables which
        /// minimizes the function.
        /// </summary>
        /// <param name="f">Objective function.</param>
        /// <param name="p">The starting point.</param>
        /// <param name="D">Matrix of directions.</param>
        /// <returns>
        /// The values of the independent variables which minimize the function.
        /// </returns>
        public DoubleVector Minimize( MultiVariableFunction f,
                                      DoubleVector p,
                                      DoubleMatrix D )
        {
            if ( D.Rows != p.Length || D.Cols != p.Length )
            {
                throw new MismatchedSizeException( "Sizes do not match." );
            }

            DoubleVector pt   = (DoubleVector)p.Clone();
            DoubleVector ptt  = new DoubleVector( p.Length );
            DoubleVector xit  = new DoubleVector( p.Length );

            // fret is updated in place by each line minimization and always holds f at the current
            // p.
            double fret = f.Evaluate( p );

            error_ = double.MaxValue;
            iter_ = 0;

            while ( error_ >= tolerance_ && iter_ < max_ )
            {
                double fp = fret;
                double del;
                double ft;

                int ibig = 0;
                del = 0.0; // "Biggest decrease in f.
                for ( int i = 0; i < p.Length; i++ )
                {
                    // Column i is copied out; linemin then replaces xit with the displacement
                    // actually taken.
                    xit = D[Slice.All, i];
                    ft = fret;

                    InternalFunctions.linemin( f, ref p, ref xit, out fret );
                    // Records which direction gave the largest single decrease; it is the
                    // candidate to be dropped.
                    if ( Math.Abs( ft - fret ) > del )
                    {
                        del = Math.Abs( ft - fret );
                        ibig = i;
                    }
                }
                iter_++;
                // Error is measured on the whole sweep's decrease, before the extrapolation step.
                error_ = MinimizerBase.CalculateError( fp, fret );

                for ( int j = 0; j < p.Length; j++ )
                {
                    // "Construct extrapolated point and average
                    //  direction moved.
                    ptt[j] = 2.0 * p[j] - pt[j];
                    // xit becomes the net displacement of this sweep and pt its new start point.
                    xit[j] = p[j] - pt[j];
                    pt[j] = p[j];
                }
                ft = f.Evaluate( ptt );

                // The new direction is kept only if extrapolating to 2p - pt beats the sweep's
                // start value and the test below is negative.
                if ( ft < fp )
                {
                    double t = 2.0 * ( fp - 2.0*fret + ft ) *
                               DelSqrd( fp, fret, del ) - del * Sqrd( fp - ft );
                    if ( t < 0.0 )
                    {
                        InternalFunctions.linemin( f, ref p, ref xit, out fret);
                        for ( int j = 0; j < p.Length; j++ )
                        {
                            // The biggest-decrease direction is replaced by the last column, and
                            // the new direction takes the last slot.
                            D[j, ibig] = D[j, p.Length-1];
                            D[j, p.Length-1] = xit[j];
                        }
                    }
                }
            }

            return p;
        }

        private static double Sqrd( double d )
        {
            return d*d;
        }

        private static double DelSqrd( double a, double b, double c )
        {
            return  (a-b-c)*(a-b-c);
        }
        #endregion Minimize methods
    }
}
