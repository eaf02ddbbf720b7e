namespace CenterSpace.NMath.Core
{
    using System;
    using CenterSpace.NMath.Kernel;

    /// <summary>
    /// Solution to a linear least squares problem.
    /// </summary>
    /// <remarks>
    /// <para>
    /// For details on the least squares algorithm that solves the 
    /// equation X*b = y see 
    /// 
    /// C. L. Lawson and R. J. Hanson, "Solving Least Squares Problems",
    /// Prentice-Hall, Inc., Englewood Cliffs, NJ, 1974,
    /// 
    /// In particular Chapter 24 which
    /// describes the algorithm and is the basis for its implementation
    /// in the NMath library.
    /// </para>
    /// <para>
    /// The DoubleComplexLeastSquares object stores the solution, fitted values, and residuals
    /// of a least squares problem.  It also creates
    /// a QR decomposition of the independent variables, X, in the least squares
    /// problem.  This decomposition is saved even though it is not
    /// directly available to the user.  This decomposition is used to
    /// determine the rank of the independent variables.  The rank is
    /// an important piece of information for determining the validity
    /// of the fit.
    /// </para>
    /// <para>
    /// The DoubleComplexLeastSquares class provides a simple interface for solving
    /// linear least square problems.  Given a Y 
    /// vector of dependent variables and an X matrix of independent 
    /// variables the class provides methods for calculating the
    /// solution vector, fitted values, and residuals.
    /// </para>
    /// <para>
    /// Least squares problems are generally described by the 
    /// equation:
    /// 
    /// Xb = y,
    /// 
    /// where X is an m x n matrix (considered
    /// the independent variables), b is and n-vector (the parameters
    /// of the model), and y is a m-vector (considered to be the 
    /// dependent variables).  The x's and y's are considered to be
    /// variables and b to be the parameters.
    /// </para>
    /// <para> 
    /// For example, a simple linear problem would be:
    /// 
    /// Xb = y, 
    /// 
    /// where X = 
    /// 
    /// 1 x1,
    /// 
    /// 1 x2,
    /// 
    /// ...,
    /// 
    /// 1 xn,
    /// 
    /// b = (b0, b1), and y = (y1, ..., yn).
    /// </para>
    /// <para>
    /// If there is some random error associated with the y's and the
    /// x's are considered fixed values then the solution to b gives
    /// the least squares fit of a line to the data set, y.  b0 is the
    /// intercept and b1 is the slope.
    /// </para>
    /// <para>
    /// Decompositions for linear least squares algorithms provide an 
    /// advantage over the normal equation approach used in classical
    /// least squares.  A decomposition results in a better conditioned
    /// solution that is less susceptible to round-off error.
    /// </para>
    /// </remarks>
    [Serializable]
    public class DoubleComplexLeastSquares : ICloneable
    {
        /// <name>Serialization</name>

        private const string pivotsName      = "pivots";
        private const string decompName      = "decomp";
        private const string yHatName        = "yhat";
        private const string xName           = "x";
        private const string toleranceName   = "tolerance";
        private const string rssName         = "rss";
        private const string residualsName   = "residuals";
        private const string rankName        = "rank";
        private int[]   pivots_;
        private DoubleComplexMatrix decomp_;
        private DoubleComplexVector yHat_;
        private DoubleComplexVector x_;
        private double tolerance_;
        private DoubleComplexVector residuals_;
        private int     rank_;

        private double  rss_ = -1.0;

        #region Constructors

		/// <name>Constructors</name>
        /// <summary>
        /// Constructs the DoubleComplexLeastSquares object from the 
        /// DoubleComplexMatrix of independent variables and the DoubleComplexVector of dependent 
        /// variables.
        /// </summary>
        /// <param name="A">
        /// A matrix of independent variables.
        /// </param>
        /// <param name="y">
        /// A vector of dependent variables.
        /// </param>
        public DoubleComplexLeastSquares( DoubleComplexMatrix A,
                              DoubleComplexVector     y )
            : this( A, y, false, 0 )
        {
        }

		/// <summary>
        /// Constructs the DoubleComplexLeastSquares object from the 
        /// DoubleComplexMatrix of independent variables and the DoubleComplexVector of dependent 
        /// variables.
        /// </summary>
		/// <remarks>
        /// Indicate whether you want an intercept term by
        /// calling this constructor with the addIntercept 
        /// boolean flag.  If your independent variable
        /// matrix already contains a columns of 1's and you
        /// you have a non statistically significant
        /// intercept term by this flag then the versions of
        /// software up to 2.2.0 on the R and S -plus statistical 
        /// packages manipulated Givens rotations in such a way
        /// that a rank deficient exception was caused by the 
        /// interaction of the rows of 1's.  We have not seen
        /// this behavior in our tests of NMath against
        /// R and S -plus.  
        /// </remarks>
        /// <param name="A">
        /// A matrix of independent variables.
        /// </param>
        /// <param name="y">
        /// A vector of dependent variables.
        /// </param>
        /// <param name="addIntercept">
        /// Flag indicating an intercept term should be included.  If false
        /// then A .* x = y.  If true then A .* x + b = y.
        /// </param>
        public DoubleComplexLeastSquares( DoubleComplexMatrix A,
                              DoubleComplexVector     y,
                              bool     addIntercept )
            : this( A, y, addIntercept, 0 )
        {
        }

		/// <summary>
        /// Constructs the DoubleComplexLeastSquares object from the 
        /// DoubleComplexMatrix of independent variables and the DoubleComplexVector of dependent 
        /// variables.  The tolerance for throwing away independent 
        /// variables from the model is also set.
        /// </summary>
		/// <remarks>
        /// The selection and deletion of independent variables
        /// is done as per the description in:
        /// C. L. Lawson and R. J. Hansen, "Solving Least Squares Problems,"
        /// Prentice-Hall, New Jersey, 1974.
        /// 
        /// The tolerance is used to determine whether or not an independent
        /// variable should be omitted from the model.  If the diagonal
        /// element for that variable is num less than the tolerance 
        /// then that variable gets deleted.
        /// </remarks>
        /// <param name="A">
        /// A matrix of independent variables.
        /// </param>
        /// <param name="y">
        /// A vector of dependent variables.
        /// </param>
        /// <param name="tolerance">
        /// A tolerance for omitting inconsequential variables..
        /// </param>
        public DoubleComplexLeastSquares( DoubleComplexMatrix A,
                              DoubleComplexVector     y,
                              double tolerance )
            : this( A, y, false, tolerance )
        {
        }

		/// <summary>
        /// Constructs the DoubleComplexLeastSquares object from the 
        /// DoubleComplexMatrix of independent variables and the DoubleComplexVector of dependent 
        /// variables.  The tolerance for throwing away independent 
        /// variables from the model is also set.  An intercept term
        /// can also be optionally added.
        /// </summary>
		/// <remarks>
        /// The selection and deletion of independent variables
        /// is done as per the description in:
        /// C. L. Lawson and R. J. Hansen, "Solving Least Squares Problems,"
        /// Prentice-Hall, New Jersey, 1974.
        /// 
        /// The tolerance is used to determine whether or not an independent
        /// variable should be omitted from the model.  If the diagonal
        /// element for that variable is num less than the tolerance 
        /// then that variable gets deleted.
        /// 
        /// Indicate whether you want an intercept term by calling this 
        /// constructor with 
        /// the addIntercept set true.  If your independent variable
        /// matrix already contains a columns of 1's and you have a
        /// non statistically significant intercept term by this flag 
        /// then the versions of
        /// software up to 2.2.0 on the R and S -plus statistical 
        /// packages manipulated Givens rotations in such a way
        /// that a rank deficient exception was caused by the 
        /// interaction of the rows of 1's.  We have not seen
        /// this behavior in our tests of NMath against
        /// R and S -plus.  
        /// </remarks>
        /// <param name="A">
        /// A matrix of independent variables.
        /// </param>
        /// <param name="y">
        /// A vecto of dependent variables.
        /// </param>
        /// <param name="addIntercept">
        /// Flag indicating an intercept term should be included.  If false
        /// then A .* x = y.  If true then A .* x + b = y.
        /// </param>
        /// <param name="tolerance">
        /// A tolerance for omitting inconsequential variables.
        /// </param>
        public DoubleComplexLeastSquares( DoubleComplexMatrix A,
                              DoubleComplexVector     y,
                              bool     addIntercept,
                              double tolerance )
        {
            // Each row of A must pair with exactly one observation in y.
            if ( A.Rows != y.Length )
            {
                throw new MismatchedSizeException(
                "Least Squares. Number of matrix rows not equal y vector length." );
            }

            // A negative tolerance is clamped to 0.
            tolerance_ = (tolerance >= 0) ? tolerance : 0;

            // Copy the independent variable matrix to a matrix for decomposition.
            // This allows LeastSquaresVector to be const with respect to A.
            if ( addIntercept )
            {
                decomp_ = new DoubleComplexMatrix( A.Rows, A.Cols + 1 );
                // With an intercept, column 0 is all ones and A shifts one column right. The
                // solution element 0 is then the intercept and elements 1.. are A's coefficients.
                decomp_.Col(0).Set( new Range( 0, Position.End ), new DoubleComplex( 1, 0 ) );
                decomp_[ Slice.All, new Range( 1, Position.End ) ] = NMathFunctions.CopyWithNoNaN( A );
            }
            else
            {
                decomp_ = NMathFunctions.CopyWithNoNaN( A );
            }

            // Create space for decomposition variables.
            pivots_   = new int[ decomp_.Cols ];
            // The solver returns the solution in the same buffer as the right-hand side. The
            // buffer therefore needs max(rows, cols) elements, enough for y when tall and for the
            // full solution when wide.
            x_        = new DoubleComplexVector( 
                            ( decomp_.Rows > decomp_.Cols )
                                ? decomp_.Rows : decomp_.Cols
                        );
            
            // Set the start of the vector to be the data.
            x_[new Slice( 0, y.Length )] = y;

            // Calculate the least squares vector
            rank_ = DotNetBlas.LeastSquareCO( 
                        decomp_.Rows,
                        decomp_.Cols,
                        1,
                        decomp_.DataBlock,
                        decomp_.Rows,
                        x_.DataBlock,
                        x_.Length,
                        pivots_,
                        tolerance_
                    );

            // A non-negative return is the numerical rank. A negative return means argument number
            // -rank_ was invalid.
            if ( rank_ < 0 )
            {
                string msg = String.Format(
"Please notify CenterSpace technical support with the following message:\n" +
"Illegal argument {0} in DotNetBlas.LeastSquareCO.", -rank_ );
                throw new NMathException( msg );
            }

            if ( addIntercept )
            {
                // Fitted values use the caller's A, not the NaN-scrubbed copy. With an intercept,
                // only coefficients 1.. multiply A, and the intercept in x_[0] is added to each
                // row.
                yHat_ = NMathFunctions.Product( A, this.X[ 
                    new Range( 1, Position.End ) ] );

                for ( int i = 0; i < yHat_.Length; i++ )
                {
                    yHat_[i] += x_[0];
                }
            }
            else
            {
                yHat_ = NMathFunctions.Product( A, this.X );
            }

            CalcResiduals( y );
        }

        /// <summary>
        /// Used only by Clone, which sets every field itself.
        /// </summary>
        private DoubleComplexLeastSquares()
        {
        }

#endregion

        /// <name>Computed Solution Results</name>

        /// <summary>
        /// The minimum least squares solution.
        /// </summary>
        public DoubleComplexVector X
        { 
            get
            {
                // The solution occupies the first Cols elements of x_. Any elements after that are
                // solver workspace left from the right-hand side.
                return x_[ new Slice( 0, decomp_.Cols ) ];
            }
        }

        /// <summary>
        /// The fitted values of the model.
        /// </summary>
        public DoubleComplexVector Yhat
        { 
            get
            {
                return yHat_;
            }
        }

        /// <summary>
        /// The rank of the decomposed matrix.  An indication of
        /// how many variables in the model were independent.  
        /// 
        /// Chapter 26 of the Lawson and Hanson text provides a description 
        /// of how the tolerance variable is used to determine the rank.  
        /// </summary>
        public int Rank
        { 
            get
            {
                return rank_;
            }
        }

        /// <summary> 
        /// A statistic indicating how well the model fits the data.
        /// </summary>
        public double ResidualSumOfSquares
        { 
            get
            {
                return rss_;
            }
        }

        /// <summary> 
        /// Residuals are a measure of the difference between the
        /// predicted value and the actual value of a model.
        /// </summary>
        public DoubleComplexVector Residuals
        {
            get
            {
                return residuals_;
            }
        }

		/// <summary>
		/// The tolerance used to determine the rank of the independent variable
        /// matrix.
		/// </summary>
        public double Tolerance
        {
            get 
            {
                return tolerance_;
            }
        }


        /// <name>Private Helper Methods</name>
        private void CalcResiduals( DoubleComplexVector y )
        {
            residuals_ = new DoubleComplexVector( y.Length );
            rss_ = 0;

            for ( int i = 0; i < y.Length; i++ ) 
            {
                DoubleComplex diff = y[i] - yHat_[i];
                residuals_[i] = diff;
                // Each term is the squared modulus of a complex residual. For example, 3+4i
                // contributes 9+16 = 25.
                rss_ += (diff.Real * diff.Real) + (diff.Imag * diff.Imag);
            }
        }

        /// <name>Cloning</name>
        /// <include file='nmath_examples.xml' path='//Examples/Example[@name="DoubleComplexLeastSquaresClone"]/*' />

        public virtual Object Clone()
        {
            DoubleComplexLeastSquares newobj = new DoubleComplexLeastSquares();

            newobj.pivots_       = new int[ pivots_.Length ];
            Array.Copy( pivots_, newobj.pivots_, pivots_.Length );
            newobj.decomp_       = (DoubleComplexMatrix) decomp_.Clone();
            newobj.yHat_         = (DoubleComplexVector) yHat_.Clone();
            newobj.x_            = (DoubleComplexVector) x_.Clone();
            newobj.tolerance_    = tolerance_;
            newobj.rss_          = rss_;
            newobj.residuals_    = (DoubleComplexVector) residuals_.Clone();
            newobj.rank_         = rank_;

            return newobj;
        }
    }
}
