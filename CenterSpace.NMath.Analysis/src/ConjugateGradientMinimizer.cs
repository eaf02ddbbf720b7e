using System;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Analysis
{
    /// <summary>Represents a general multi-variable minimizer that uses
    /// derivative information.</summary>
    /// <remarks>
    /// ConjugateGradient finds the set of independent variables
    /// x that minimizes a multi-variable, objective function
    /// f at x to within the required tolerance and number of max iterations,
    /// whichever occurs first.
    /// </remarks>
    /// <include file='examples.xml' path='FMath/MinimizerBase/ConjugateGradient/*' />
    [Serializable]
    public class ConjugateGradientMinimizer : MinimizerBase, IMultiVariableDMinimizer
    {
        #region Constructors
        /// <summary>
        /// Constructs a ConjugateGradientMinimizer with the default tolerance and number of iterations.
        /// </summary>
        public ConjugateGradientMinimizer()
            : base( MinimizerBase.DEFAULT_TOLERANCE, MinimizerBase.DEFAULT_MAX_ITER )
        {
        }

        /// <summary>
        /// Constructs a ConjugateGradientMinimizer with a custom tolerance.
        /// </summary>
        /// <param name="tolerance">The error tolerance.</param>
        public ConjugateGradientMinimizer( double tolerance )
            : base( tolerance, MinimizerBase.DEFAULT_MAX_ITER )
        {
        }

        /// <summary>
        /// Constructs a ConjugateGradientMinimizer with a custom number of iterations.
        /// </summary>
        /// <param name="maxIterations">The maximum number of iterations.</param>
        public ConjugateGradientMinimizer( int maxIterations )
            : base( MinimizerBase.DEFAULT_TOLERANCE, maxIterations )
        {
        }

        /// <summary>
        /// Constructs a ConjugateGradientMinimizer with a custom tolerance and custom number of iterations.
        /// </summary>
        /// <param name="tolerance">The error tolerance.</param>
        /// <param name="maxIterations">The maximum number of iterations.</param>
        public ConjugateGradientMinimizer( double tolerance, int maxIterations )
            : base( tolerance, maxIterations )
        {
        }

        private ConjugateGradientMinimizer( bool ignore )
        {
        }
        #endregion Constructors
        #region ICloneable methods

        /// <summary>
        /// Returns a copy of the current ConjugateGradientMinimizer.
        /// </summary>
        /// <returns>
        /// A copy of the current ConjugateGradientMinimizer.
        /// </returns>
        public override object Clone()
        {
            return new ConjugateGradientMinimizer( false )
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
        /// Returns the a set of independent variables that minimizes the
        /// function, starting from a user supplied guess of the set of independent
        /// variables.
        /// </summary>
        /// <param name="f">The function to be minimized.</param>
        /// <param name="df">The gradient(s) corresponding to the function.</param>
        /// <param name="x">A user supplied guess of the set of independent variables
        /// that minimize the function.</param>
        /// <returns>The values of the independent variables that minimize
		/// the function.</returns>
		public DoubleVector Minimize( MultiVariableFunction f,
                                      MultiVariableFunction[] df,
                                      DoubleVector x )
            {
                // x is passed by ref to dlinemin, which replaces the local reference with a new
                // vector each step.
                error_ = double.MaxValue;
                iter_  = 0;
                double alpha;
                double beta;
                double fret;
                double fp;
                double gam;
                DoubleVector h   = new DoubleVector( x.Length );
                DoubleVector g   = new DoubleVector( x.Length );
                DoubleVector xi  = new DoubleVector( x.Length );

                fp = f.Evaluate( x );
                // df must have at least x.Length entries; the gradient is stored only up to
                // df.Length.
                for ( int j = 0; j < df.Length; j++ )
                {
                    xi[j] = df[j].Evaluate( x );
                }

                // Starting direction is steepest descent; h, g and xi are the same vector right
                // after this.
                h = -1.0 * xi;
                g = h;
                xi = g;
                while ( iter_ < max_ )
                {
                    iter_++;
                    InternalFunctions.dlinemin( f, df, ref x, ref xi, out fret );

                    // Stops when the line search no longer lowers f by more than the tolerance.
                    error_ = MinimizerBase.CalculateError( fret, fp );
                    if ( error_ < tolerance_ )
                    {
                        break;
                    }
                    fp = f.Evaluate( x );
                    for ( int j = 0; j < df.Length; j++ )
                    {
                        xi[j] = df[j].Evaluate( x );
                    }

                    gam = 0.0;
                    // Polak-Ribiere numerator: (xi + h) equals the change in gradient, since h
                    // holds the negated previous gradient.
                    gam = NMathFunctions.Sum( (xi+h)*xi );
                    alpha = NMathFunctions.Sum( h*h );

                    // A zero previous gradient makes beta undefined, so the loop stops there.
                    if ( alpha == 0.0 )
                        break;
                    beta = gam / alpha;

                    h = -1.0 * xi;
                    // g is built from the new steepest-descent direction plus beta times the
                    // previous search direction.
                    g = h + beta*g;
                    xi = g;
                }
                return x;
            }
        #endregion Minimize methods
    }
}
