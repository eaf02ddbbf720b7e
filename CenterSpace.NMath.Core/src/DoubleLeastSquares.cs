using System;
using System.Xml.Serialization;

namespace CenterSpace.NMath.Core
{
  #region Class DoubleLeastSquares

  /// <summary>
  /// <para>A least squares solver for fitting a linear model to a set of data points.</para>
  /// 
  /// <para>We use the method implemented in LINPACK based on Householder QR decompositions to 
  /// solve the least squares problem.</para>
  ///
  /// <para>In the case where you need to compute the intercept term you can do this in two
  /// ways. Either, 1) append a column of ones to your data matrix and set addIntercept
  /// to false, or 2) set addIntercept to true. If you choose option one, the least
  /// squares solution vector, x, will contain the intercept term in the component that
  /// corresponds to the column of ones. In the second approach, a column of ones is placed
  /// in front of your data matrix, so your solution vector x will have one more component
  /// than your data matrix has columns, and its first component is the intercept term.
  /// In either case the column space of your matrix must span the model space that you
  /// are interested in.</para>
  ///
  /// <para>If your data matrix fails to be of full column rank, this class will compute a
  /// Basic Least Squares solution. A Basic Least Squares solution is the solution that has the
  /// most number of zeros in the solution vector, x.</para>
  ///
  /// <para>Note on rank determination. This class will let you specify a tolerance value to
  /// determine the effective rank of the least squares problem directly when the class
  /// is constructed. The effective rank can change depending on the
  /// tolerance used. You should choose a value appropriate for your problem.</para>
  /// 
  /// <para>Example (Fitting a Line)</para>
  /// 
  /// <para>We will fit a line, <m>y = Ax + b</m> to the following data set using the
  /// addIntercept flag.</para>
  /// 
  /// <para><list type="table">
  /// <item>
  /// <description>X</description>
  /// <description>1.0</description>
  /// <description>3.0</description>
  /// <description>5.0</description>
  /// <description>7.3</description>
  /// </item>
  /// <item>
  /// <description>Y</description>
  /// <description>4.6</description>
  /// <description>16.0</description>
  /// <description>24.5</description>
  /// <description>36.9</description>
  /// </item>
  /// </list></para>
  /// 
  /// <para>In the following code, we use double[] arrays for x and y values, but this could just as 
  /// easily be column matrices, or any collection.
  /// 
  /// <code language="C#">
  /// double[] xvector = { 1.0, 3.0, 5.0, 7.3 };
  /// double[] yvector = { 4.6, 16.0, 24.5, 36.9 };
  /// DoubleMatrix A = new DoubleMatrix( 4, 1 );
  /// for (int row = 0; row &lt; 4; row++)
  ///     A[ row, 0 ] = xvector[ row ];
  /// DoubleVector y = new DoubleVector( yvector );
  /// DoubleLeastSquares ls = new DoubleLeastSquares( A, y, true );
  /// 
  /// // here we get the intercept and slope terms of our linear model, and also the residual
  /// // sum of squares of the fit
  /// double yIntercept = ls.X[ 0 ];
  /// double slope = ls.X[ 1 ];
  /// double residualSumOfSquares = ls.ResidualSumOfSquares;
  /// 
  /// Console.WriteLine( "slope is {0} yIntercept is {1} RSS is {2}", 
  ///                    slope, yIntercept, residualSumOfSquares );
  /// </code></para>
  /// </summary>
  ///
  /// <seealso cref="CholeskyOfInvFactorization"/>
  /// <seealso cref="QRFactorization"/>
  /// <seealso cref="LQFactorization"/>
  /// <seealso cref="LinearLeastSquares"/>
  /// <seealso cref="DoubleVector"/>
  /// <seealso cref="DoubleMatrix"/>
  /// <seealso cref="DoubleSymmetricMatrix"/>
  [Serializable]
  public class DoubleLeastSquares : ICloneable
  {
    #region Constructors

    /// <overloads>
    /// Construct a <c>DoubleLeastSquares</c> that can be used to solve a least-squares
    /// problem.
    /// </overloads>
    /// <summary>
    ///  See overloads for description.
    /// </summary>
    ///
    /// <remarks>
    /// See the overview for this class for how to use the
    /// <see cref="DoubleLeastSquares"/> class.
    /// 
    /// <para>Note that some of the functionality of the
    ///  <see cref="DoubleLeastSquares"/> class is
    ///  anticipated in the <see cref="QRFactorization"/> class. For performance in
    ///  calculations involving overdetermined and underdetermined systems
    ///  of linear equations using the <see cref="QRFactorization"/>
    ///  class is recommended.</para>
    /// </remarks>   
    ///
    ///<param name="A">The data.</param>
    ///<param name="y">The y-values.</param>
    public DoubleLeastSquares( DoubleMatrix A, DoubleVector y )
      : this( A, y, false, 0.0 )
    {
    }

    /// <summary>
    /// Construct a <c>DoubleLeastSquares</c> that can be used to solve a
    /// least-squares problem.
    /// </summary>
    /// <remarks>
    /// See the overview for this class for how to use the
    /// <see cref="DoubleLeastSquares"/> class.
    /// 
    /// <para>Note that some of the functionality of the
    ///  <see cref="DoubleLeastSquares"/> class is
    ///  anticipated in the <see cref="QRFactorization"/> class. For performance in
    ///  calculations involving overdetermined and underdetermined systems
    ///  of linear equations using the <see cref="QRFactorization"/>
    ///  class is recommended.</para>
    /// </remarks>   
    ///
    /// <param name="A">The data.</param>
    /// <param name="y">The y-values.</param>
    /// <param name="addIntercept">Flag indicating if we wish to fit an intercept term.</param>
    public DoubleLeastSquares( DoubleMatrix A, DoubleVector y, bool addIntercept )
      : this( A, y, addIntercept, 0.0 )
    {
    }

    /// <summary>
    /// Construct a <c>DoubleLeastSquares</c> that can be used to solve a
    /// least-squares problem.
    /// </summary>
    ///
    /// <remarks>
    /// <para>See the overview for this class for how to use the
    /// <see cref="DoubleLeastSquares"/> class.</para>
    /// 
    /// <para>Note that some of the functionality of the
    ///  <see cref="DoubleLeastSquares"/> class is
    ///  anticipated in the <see cref="QRFactorization"/> class. For performance in
    ///  calculations involving overdetermined and underdetermined systems
    ///  of linear equations using the <see cref="QRFactorization"/>
    ///  class is recommended.</para>
    /// </remarks>   
    ///
    ///<param name="A">The data.</param>
    ///<param name="y">The y-values.</param>
    ///<param name="tolerance">The factorization tolerance.</param>
    public DoubleLeastSquares( DoubleMatrix A, DoubleVector y, double tolerance )
      : this( A, y, false, tolerance )
    {
    }

    /// <summary>
    /// -1 means no fit has been computed. Every public constructor overwrites it through
    /// CalcResiduals, and Clone copies it over.
    /// </summary>
    private double rss_ = -1;

    /// <summary>
    /// Construct a <c>DoubleLeastSquares</c> that can be used to solve a
    /// least-squares problem.
    /// </summary>
    ///
    /// <remarks>
    /// <para>See the overview for this class for how to use the
    /// <see cref="DoubleLeastSquares"/> class.</para>
    /// 
    /// <para>Note that some of the functionality of the
    ///  <see cref="DoubleLeastSquares"/> class is
    ///  anticipated in the <see cref="QRFactorization"/> class. For performance in
    ///  calculations involving overdetermined and underdetermined systems
    ///  of linear equations using the <see cref="QRFactorization"/>
    ///  class is recommended.</para>
    /// </remarks>   
    ///
    /// <param name="A">The data.</param>
    /// <param name="y">The y-values.</param>
    /// <param name="tolerance">The factorization tolerance.</param>
    /// <param name="addIntercept">Flag indicating if we wish to fit an intercept term.</param>
    public DoubleLeastSquares( DoubleMatrix A, DoubleVector y, bool addIntercept, double tolerance )
    {
      // Each row of A is one observation paired with one y value. The intercept option adds a
      // column, not a row, so the check is the same either way.
      if ( A.Rows != y.Length )
      {
        throw new MismatchedSizeException( "Least Squares. Number of matrix rows not equal y vector length." );
      }

      // A negative tolerance is stored as 0.0, so Tolerance never reports a negative value.
      tolerance_ = tolerance >= 0.0 ? tolerance : 0.0;

      y_ = (DoubleVector) y.Clone();

      if ( addIntercept == true )
      {
        // The matrix gets one extra column for the intercept. For example, a 4x1 data matrix
        // becomes 4x2, the solution has 2 components, and X[0] is the intercept.
        decomp_ = new DoubleMatrix( A.Rows, A.Cols + 1 );

        // set the first column to be all ones
        decomp_.Col( 0 ).Set( new Range( 0, Position.End ), 1.0 );
        // The data fills columns 1 and up, so column 0 stays the ones column that yields the
        // intercept.
        decomp_[ Slice.All, new Range( 1, Position.End ) ] = NMathFunctions.CopyWithNoNaN( A );
      }
      else
      {
        // The solver is handed decomp_'s storage, never A's, so A still holds the caller's data
        // when Yhat is formed below.
        decomp_ = NMathFunctions.CopyWithNoNaN( A );
      }


      // The solver fills one pivot entry per column of the possibly widened matrix.
      pivots_ = new int[ decomp_.Cols ];
      // x_ carries y into the solver and the solution out of it, so it needs max(rows, cols)
      // entries. For example, 4 rows and 2 columns give length 4; 3 rows and 5 columns give length
      // 5.
      x_ = new DoubleVector( decomp_.Rows > decomp_.Cols ? decomp_.Rows : decomp_.Cols );

      // y fills the leading rows. When there are more columns than rows, the trailing entries
      // start at zero.
      x_[ new Slice( 0, y.Length ) ] = y;

      // The arguments are: rows, columns, one right-hand side, rows as the leading dimension of
      // decomp_, and x_'s length as its leading dimension. The return value is the effective rank
      // under tolerance_.
      rank_ = CenterSpace.NMath.Kernel.DotNetBlas.LeastSquareCO( decomp_.Rows,
                                                                 decomp_.Cols, 1,
                                                                 decomp_.DataBlock,
                                                                 decomp_.Rows,
                                                                 x_.DataBlock, x_.Length,
                                                                 pivots_, tolerance_ );
      // A negative result gives the position of a rejected argument. For example, -3 names
      // argument 3.
      if ( rank_ < 0 )
      {
        string msg = String.Format( "Please notify CenterSpace technical support with the following message:\nIllegal argument {0} in DotNetBlas.LeastSquareCO.",
          -rank_ );
        throw new NMathException( msg );
      }

      if ( addIntercept == true )
      {
        // The predictions use the original A with coefficients 1 and up. The intercept X[0] is
        // then added to each row in place of multiplying the ones column.
        yHat_ = NMathFunctions.Product( A, X[ new Range( 1, Position.End ) ] );

        for ( int i = 0; i < yHat_.Length; i++ )
          yHat_[ i ] += x_[ 0 ];
      }
      else
      {
        yHat_ = NMathFunctions.Product( A, X );
      }

      // Residuals are taken against the caller's y, so they have A.Rows entries even with the
      // intercept column.
      CalcResiduals( y );
    }

    private DoubleLeastSquares()
    {
    }

    #endregion

    #region Properties

    /// <summary>
    /// Returns a vector of coefficients such that <c>A</c>*<c>x</c> = <c>y</c>, where
    /// <c>A</c> is the original data matrix supplied to this least squares problem and
    /// <c>y</c> a vector of original y-values.
    /// </summary>
    ///
    /// <remarks>
    /// This property returns one least squares-solution for your data set.
    ///
    /// <para>Note that if this class was constructed with the flag addIntercept = true
    /// set, then the returned solution vector x has one more component than the number of
    /// columns of the original data matrix A that was supplied. The first component of X is
    /// the y-intercept, which came about from placing a column of 1's in front of the original
    /// data matrix supplied, and the remaining components correspond to the columns of A.
    /// </para>
    /// </remarks>
    public DoubleVector X
    {
      // Only the first decomp_.Cols entries of x_ are the solution. With 4 rows and 2 columns, x_
      // has 4 entries and X holds the first 2.
      get { return x_[ new Slice( 0, decomp_.Cols ) ]; }
    }

    /// <summary>
    /// Predicted y-values for the given x-values.
    /// </summary>
    public DoubleVector Yhat
    {
      get { return yHat_; }
    }

    /// <summary>
    /// Effective rank of the supplied data matrix.
    /// </summary>
    public int Rank
    {
      get { return rank_; }
    }

    /// <summary>
    /// Residual sum of squared error for the computed least-squares solution.
    /// </summary>
    public double ResidualSumOfSquares
    {
      get { return rss_; }
    }

    /// <summary>
    /// The residuals, such that y = <see cref="Yhat"/> + <c>residuals</c>. The
    /// residuals have the same dimension as the number of rows of the
    /// original matrix supplied, also when using the <b>addIntercept</b> option.
    /// </summary>
    public DoubleVector Residuals
    {
      get { return residuals_; }
    }

    /// <summary>
    /// Returns the factorization tolerance used in this least
    /// squares problem.
    /// </summary>
    public double Tolerance
    {
      get { return tolerance_; }
    }

    #endregion Properties

    #region Utility methods

    /// <summary>
    /// Needs yHat_ already set, which is why the constructor calls it last. Example: y = 4.6 and
    /// yHat = 4.1 give residual 0.5, which adds 0.25 to the sum.
    /// </summary>
    private void CalcResiduals( DoubleVector y )
    {
      residuals_ = new DoubleVector( y.Length );
      // Starting from zero means a repeat call replaces the sum and does not add to it.
      rss_ = 0;

      for ( int i = 0; i < y.Length; i++ )
      {
        double temp = y[ i ] - yHat_[ i ];
        residuals_[ i ] = temp;
        rss_ += temp * temp;
      }
    }

    #endregion Utility methods

    //Name strings for serialization.
    private const string pivotsName = "pivots";
    private const string decompName = "decomp";
    private const string yHatName = "yhat";
    private const string xName = "x";
    private const string toleranceName = "tolerance";
    private const string rssName = "rss";
    private const string residualsName = "residuals";
    private const string rankName = "rank";

    #region ICloneable Members

    /// <include file='codedoc/commonMembers.xml' path='doc/members[@name="clonable"]/Clone/*'/>
    public virtual Object Clone()
    {
      // The private constructor runs no solve. The state comes from copying this instance's fields
      // below.
      DoubleLeastSquares ls = new DoubleLeastSquares();

      // This is ugly.  But fast.  It doesn't seem to be possible to have this kind
      // of thing done in a private constructor.

      ls.pivots_ = new int[ pivots_.Length ];
      // The clone gets its own pivot array, so it shares no pivot storage with the original.
      Array.Copy( pivots_, ls.pivots_, pivots_.Length );

      ls.decomp_ = (DoubleMatrix) decomp_.Clone();
      ls.yHat_ = (DoubleVector) yHat_.Clone();
      ls.x_ = (DoubleVector) x_.Clone();
      ls.tolerance_ = tolerance_;
      ls.rss_ = rss_;
      ls.residuals_ = (DoubleVector) residuals_.Clone();
      ls.rank_ = rank_;

      return ls;
    }

    #endregion

    #region Data members

    private int[] pivots_;
    /// <summary>
    /// This is the matrix as handed to the solver, with the ones column first when addIntercept was
    /// set.
    /// </summary>
    private DoubleMatrix decomp_;
    private DoubleVector y_;
    private DoubleVector yHat_;
    /// <summary>
    /// Holds y going into the solver; after the solve, its leading decomp_.Cols entries hold the
    /// solution.
    /// </summary>
    private DoubleVector x_;
    private double tolerance_;
    private DoubleVector residuals_;
    private int rank_;

    #endregion
  }

  #endregion
}
