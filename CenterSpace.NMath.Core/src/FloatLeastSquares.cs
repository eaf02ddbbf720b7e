using System;

namespace CenterSpace.NMath.Core
{
  #region LEAST_SQUARES info
  //
  //  Class Name:    FloatLeastSquares
  //
  //  Description:
  //
  //    This class fits the model
  //
  //      y = a0 + a1*x0 + a2*x1 + ... + e
  //
  //    to the observations y0, y1, ..., yn, where y is the response variable,
  //    and x1, x2, ..., xn are the predictor variables.
  //
  //    Once the regression has been constructed, the following output
  //    quantities are available:
  //
  //       X              -  Best-fit parameters (coefficients) to the model
  //       ResidualSumOfSquares             -  The SS of the residuals
  //       Yhat           -  Yhat= fitted values
  //       Rank           -  Rank of the matrix A
  //       Residuals      -  residuals
  //
  //  Mathematical Background:
  //
  //    Given
  //    n observations of m explanatory variables x0, ..., xn
  //    and one response variable y
  //    find the least squares regression of x with y: y = X*b.
  //
  // References:
  // dgelsy and dgeqpf from Lapack and xLEAST_SQUARECO from Linpack
  // For either we could have used R http://www.r-project.org/,
  // a GPL implementation of S
  //
  #endregion

  /// <summary>
  /// Represents a least squares problem solved
  /// according to the normal equation or QR factorization algorithm.
  /// </summary>
  [Serializable]
  public class FloatLeastSquares : ICloneable {
    #region PUBLIC METHODS

    #region Construction

    /// <summary>
    /// Constructs a FloatLeastSquares object to solve the
    /// least squares problem for the equation Ax = b.
    /// </summary>
    /// 
    /// <param name="A"> 
    /// An m-by-n matrix A; m must be at least as big as n.
    /// </param>
    /// 
    /// <param name="y">
    /// A vector with length equal to the number of rows in <c>A</c>.
    /// </param>
    /// 
    /// <seealso cref = "FloatLeastSquares(FloatMatrix A, FloatVector y, bool addIntercept)"/>
    /// <seealso cref = "FloatLeastSquares(FloatMatrix A, FloatVector y, float tolerance)"/>
    public FloatLeastSquares( FloatMatrix A, FloatVector y )
      : this(A, y, false, 0f) {}

    /// <summary>
    /// Constructs a FloatLeastSquares object to solve the
    /// least squares problem for the equation Ax = b with an addIntercept
    /// </summary>
    /// 
    /// <param name="A"> 
    /// An m-by-n matrix A; m must be at least as big as n.
    /// </param>
    /// 
    /// <param name="y">
    /// A vector with length equal to the number of rows in <c>A</c>.
    /// </param>
    /// 
    /// <param name="addIntercept">
    /// Automatically adds a constant column == 1.0 to X
    /// </param>
    /// <seealso cref = "FloatLeastSquares(FloatMatrix A, FloatVector y)"/>
    /// <seealso cref = "FloatLeastSquares(FloatMatrix A, FloatVector y, float tolerance)"/>
    public FloatLeastSquares( FloatMatrix A, FloatVector y, bool addIntercept )
      : this(A, y, addIntercept, 0f) {}

    /// <summary>
    /// Constructs a FloatLeastSquares object to solve the
    /// least squares problem for the equation Ax = b with a specific
    /// tolerance.
    /// </summary>
    ///
    /// <param name="A"> 
    /// An m-by-n matrix A; m must be at least as big as n.
    /// </param>
    /// 
    /// <param name="y">
    /// A vector with length equal to the number of rows in <c>A</c>.
    /// </param>
    /// 
    /// <param name="tolerance">
    /// A float value that is used to estimate the rank of the matrix A. If the QR
    /// decomposition of A is
    /// <br>
    /// 
    /// <c>A * P = Q * R</c>
    /// </br>
    /// <br>
    /// 
    /// then the rank of A (or at least a good estimate) is the number of elements of the
    /// diagonal of R whose absolute value is greater than the tolerance.
    /// </br>
    /// Note that the rank should be determined as the number of diagonals elements in R that are
    /// greater than <c>tolerance</c> since all elements of the diagonal of R are not necessarily
    /// positive, and not necessarily sorted in decreasing order.
    /// </param>
    /// 
    /// <seealso cref = "FloatLeastSquares(FloatMatrix A, FloatVector y)"/>
    /// <seealso cref = "FloatLeastSquares(FloatMatrix A, FloatVector y, bool addIntercept)"/>
    public FloatLeastSquares( FloatMatrix A, FloatVector y, float tolerance )
      : this(A, y, false, tolerance) {}

    /// <summary>
    /// Constructs a FloatLeastSquares object to solve the
    /// least squares problem for the equation Ax = b with specific
    /// tolerance an addIntercept. 
    /// </summary>
    public FloatLeastSquares( FloatMatrix A, FloatVector y, bool addIntercept,
      float tolerance ) {
      if( A.Rows != y.Length ) {
        throw new MismatchedSizeException
          ("Least Squares. Number of matrix rows not equal y vector length.");
      }
      // A negative tolerance is treated as zero, so the rank then counts every diagonal element of
      // R whose absolute value is above zero.
      tolerance_ = tolerance >= 0f ? tolerance : 0f;
      y_ = (FloatVector)y.Clone();

      // With an intercept, column 0 of the working matrix is all ones and A fills columns 1
      // onward, so coefficient 0 is the intercept. For example, a 5x2 A gives a 5x3 working matrix
      // and three coefficients.
      if( addIntercept ) {
        decomp_ = new FloatMatrix(A.Rows, A.Cols + 1);
        decomp_.Col(0).Set(new Range(0, Position.End), 1.0f);
        decomp_[Slice.All, new Range(1, Position.End)] 
          = NMathFunctions.CopyWithNoNaN(A);
      }
      else {
        // decomp_ is the working matrix handed to the solver below.
        decomp_ = NMathFunctions.CopyWithNoNaN(A);
      }

      // The solver records one pivot per column of the working matrix.
      pivots_ = new int[decomp_.Cols];
      // x_ holds y going into the solver and the coefficients coming out, so it needs max(Rows,
      // Cols) entries. For a 10x3 fit, x_ has 10 entries, y fills all of them, and X reads back
      // the first 3.
      x_ = new FloatVector(decomp_.Rows > decomp_.Cols ? decomp_.Rows : decomp_.Cols);
      x_[new Slice(0, y.Length)] = y;
      // A non-negative result is the estimated rank. A negative result -k names the k-th argument
      // of the call as illegal.
      rank_ = Kernel.DotNetBlas.LeastSquareCO(decomp_.Rows, decomp_.Cols,
        1, decomp_.DataBlock, decomp_.Rows, x_.DataBlock, x_.Length, pivots_,
        tolerance_);

      // A negative result is reported with the index of the bad argument rather than used as a
      // rank.
      if( rank_ < 0 ) {
        String s =  string.Format(@"Please notify CenterSpace technical support with " +
        "the following message:\n" +
        "Illegal argument {0} in DotNetBlas.LeastSquareCO.",
                            -rank_);

        throw new NMathException(s);
      }

      // The fitted values come from A without the ones column, so the intercept x_[0] is added to
      // each row separately.
      if( addIntercept ) {
        yHat_ = NMathFunctions.Product(A, X[new Range(1, Position.End)]);
        for( int i = 0; i < yHat_.Length; i++ ) {
          yHat_[i] = yHat_[i] + x_[0];
        }
      }
      else
        yHat_ = NMathFunctions.Product(A, X);
      // This must follow the yHat_ assignment, because the residuals are y - yHat_.
      CalcResiduals(y);
    }
    #endregion //Construction

    #region Accessors

    /// <summary>
    /// The coefficients of the least squares fit to the data.
    /// </summary>
    public FloatVector X {
      // Only the first Cols entries of x_ are coefficients. Any entries past them belong to the
      // space used for y.
      get {
        return x_[new Slice(0, decomp_.Cols)];
      }
    }

    /// <summary>
    /// The best approximation to the values of the vector <c>y</c>
    /// provided in the least squares problem.
    /// </summary>
    public FloatVector Yhat {
      get {
        return yHat_;
      }
    }

    /// <summary>
    /// The rank of the matrix A, determined from the QR decomposition of A.
    /// </summary>
    public int Rank {
      get {
        return rank_;
      }
    }

    /// <summary>
    /// Returns the residual sum of squares of the fit.
    /// </summary>
    public float ResidualSumOfSquares {
      // rss_ is summed in double and narrowed to float only when read.
      get {
        return (float)rss_;
      }
    }

    /// <summary>
    /// The residuals (y-Xb) of this least squares fit.
    /// </summary>
    public FloatVector Residuals {
      get {
        return residuals_;
      }
    }

    /// <summary>
    /// Returns the tolerance used to compute the rank of the matrix A.
    /// </summary>
    public double Tolerance {
      get {
        return tolerance_;
      }
    }
    #endregion //Accessors

    /// <summary>
    /// The private constructor is used so no fit is recomputed. Each member is cloned or copied one
    /// by one.
    /// </summary>
    public virtual object Clone() {
      FloatLeastSquares c = new FloatLeastSquares();
      c.pivots_ = new int[pivots_.Length];
      Array.Copy(pivots_, c.pivots_, pivots_.Length);
      c.decomp_ = (FloatMatrix)decomp_.Clone();
      c.yHat_ = (FloatVector)yHat_.Clone();
      c.x_ = (FloatVector)x_.Clone();
      c.tolerance_ = tolerance_;
      c.rss_ = rss_;
      c.residuals_ = (FloatVector)residuals_.Clone();
      c.rank_ = rank_;
      return c;
    }

    #endregion //PUBLIC METHODS

    #region Internal Serialization
    // Serialization Names
    private const string pivotsName = "pivots";
    private const string decompName = "decomp";
    private const string yHatName = "yhat";
    private const string xName = "x";
    private const string toleranceName = "tolerance";
    private const string rssName = "rss";
    private const string residualsName = "residuals";
    private const string rankName = "rank";
    #endregion

    #region PRIVATE Fields
    private int[] pivots_;
    private FloatMatrix decomp_;
    private FloatVector y_;
    private FloatVector yHat_;
    private FloatVector x_;
    private float tolerance_;
    /// <summary>
    /// -1 marks no fit yet. The public constructors always replace it with a sum that is zero or
    /// more.
    /// </summary>
    private double rss_ = -1;
    private FloatVector residuals_;
    private int rank_;
    #endregion //PRIVATE Fields

    #region PRIVATE methods

    /// <summary>
    /// Used only by Clone, which fills every field afterwards.
    /// </summary>
    private FloatLeastSquares() { }

    // CalcResiduals returns the residuals vector
    // from the fit.  User can use the residuals
    // times their transpose to determine the sum of squares
    private void CalcResiduals( FloatVector y ) {
      // Each difference and the running sum are kept in double, and each residual is narrowed to
      // float. For y = [1, 2] and yhat = [1.5, 1.5], the residuals are [-0.5, 0.5] and the sum of
      // squares is 0.5.
      double d;
      residuals_ = new FloatVector(y.Length);
      rss_ = 0;
      // yHat_ has A.Rows entries, which the size check at the start of the constructor makes equal
      // to y.Length.
      for( int i = 0; i < y.Length; i++ ) {
        d = y[i] - yHat_[i];
        residuals_[i] = (float)d;
        rss_ += d * d;
      }
    }
    #endregion //PRIVATE methods
  }
}
