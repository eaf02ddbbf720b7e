using System;
using CenterSpace.NMath.Core;
using StatsKernel = CenterSpace.NMath.StatsKernel;

namespace CenterSpace.NMath.Stats
{
  //---------------------------------------------------------------------------
  /// <summary>NMathStats DataFrame and matrix manipulation functions.</summary>
  //---------------------------------------------------------------------------

  public partial class StatsFunctions : NMathFunctions
  {
    #region Private class
    //---------------------------------------------------------------------------
    /// <summary>
    /// NMathStatsFormatConvertException is thrown when a column value cannot be
    /// converted to the supplied type of the function.
    /// </summary>
    //---------------------------------------------------------------------------
    internal class NMathFormatConvertException : InvalidArgumentException
    {
      private string method;
      private Type type;
      private FormatException exception;
      internal NMathFormatConvertException( string method,
                                            Type type,
                                            FormatException exception )
        : base( "Could not convert column data to " + type.ToString() +
                " in " + method, exception )
      {
        this.method = method;
        this.type = type;
        this.exception = exception;
      }

      /// <summary>
      /// The type and inner FormatException are taken from the earlier exception, and only the
      /// method name is replaced with the caller's.
      /// </summary>
      internal NMathFormatConvertException( string method,
                                            NMathFormatConvertException exception)
        : this( method, exception.type, exception.exception ) {}
    } 
    #endregion

    #region Obsolete delegates
    //-------------------------------------------------------------------------
    /// <summary>Delegate for use with logical generic functions.</summary>
    //-------------------------------------------------------------------------

    public delegate bool LogicalDoubleFunction( double d );

    //-------------------------------------------------------------------------
    /// <summary>Delegate for use with logical generic functions.</summary>
    //-------------------------------------------------------------------------

    public delegate bool LogicalIntFunction( int i );

    //-------------------------------------------------------------------------
    /// <summary>Delegate for use with logical generic functions.</summary>
    //-------------------------------------------------------------------------

    public delegate bool LogicalStringFunction( string s );

    //-------------------------------------------------------------------------
    /// <summary>
    /// Delegate that must be supplied to most generic IDFColumn methods.
    /// </summary>
    //-------------------------------------------------------------------------

    public delegate double DoubleIDFColumnFunction( IDFColumn data );

    //-------------------------------------------------------------------------
    /// <summary>
    /// Delegate that must be supplied to most generic IDFColumn methods.
    /// </summary>
    //-------------------------------------------------------------------------

    public delegate int IntIDFColumnFunction( IDFColumn data );

    //-------------------------------------------------------------------------
    /// <summary>
    /// Delegate that must be supplied to most generic IDFColumn methods.
    /// </summary>
    //-------------------------------------------------------------------------

    public delegate bool LogicalIDFColumnFunction( IDFColumn data );

    //-------------------------------------------------------------------------
    /// <summary>
    /// Delegate that must be supplied to most generic IDFColumn methods.
    /// </summary>
    //-------------------------------------------------------------------------

    public delegate string StringIDFColumnFunction( IDFColumn data );

    //---------------------------------------------------------------------------
    /// <summary>
    /// Delegate that must be supplied to most generic IDFColumn methods.
    /// </summary>
    //---------------------------------------------------------------------------

    public delegate DateTime DateTimeIDFColumnFunction( IDFColumn data );

    //---------------------------------------------------------------------------
    /// <summary>
    /// Delegate that must be supplied to most generic IDFColumn methods.
    /// </summary>
    //---------------------------------------------------------------------------

    public delegate object GenericIDFColumnFunction( IDFColumn data ); 
    #endregion

    #region Utility functions

    // Copy A, throwing excpetion if any values are not real.
    internal static DoubleMatrix CopyOnlyReal( DoubleMatrix A )
    {
      // The result is a new array of the same shape, filled element by element. The first NaN or
      // infinite value throws and reports its row and column, and any partial copy is discarded.
      DoubleMatrix B = new DoubleMatrix( A.Rows, A.Cols );
      for ( int row = 0; row < A.Rows; row ++ )
      {
        for ( int col = 0; col < A.Cols; col ++ )
        {
          double val = A[row, col];
          // NaN is checked before infinity, so the message names the exact kind of bad value
          // found.
          if ( Double.IsNaN( val ) )
          {
            string s = String.Format( "NaN value not allowed in matrix at " +
                                      "row {0}, col {1}.", row, col );
            throw new InvalidArgumentException( s );
          }
          else if ( Double.IsInfinity( val ) )
          {
            string s = String.Format( "Infinity value not allowed in matrix " +
                                      "at row {0}, col {1}.", row, col );
            throw new InvalidArgumentException( s );
          }
          
          B[row, col] = val;
        }
      }
      return B;
    }

    // Copy A, throwing excpetion if any values are not real.
    internal static FloatMatrix CopyOnlyReal( FloatMatrix A )
    {
      FloatMatrix B = new FloatMatrix( A.Rows, A.Cols );
      for ( int row = 0; row < A.Rows; row++ )
      {
        for ( int col = 0; col < A.Cols; col++ )
        {
          float val = A[row, col];
          if ( Single.IsNaN( val ) )
          {
            string s = String.Format( "NaN value not allowed in matrix at " +
                                      "row {0}, col {1}.", row, col );
            throw new InvalidArgumentException( s );
          }
          else if ( Single.IsInfinity( val ) )
          {
            string s = String.Format( "Infinity value not allowed in matrix " +
                                      "at row {0}, col {1}.", row, col );
            throw new InvalidArgumentException( s );
          }

          B[row, col] = val;
        }
      }
      return B;
    }

    // Copy v, throwing exception if any values are not real.
    internal static DoubleVector CopyOnlyReal( DoubleVector v )
    {
      // For an empty vector, the loop does not run and the result is an empty copy.
      DoubleVector u = new DoubleVector( v.Length );
      for ( int i = 0; i < v.Length; i ++ )
      {
        double val = v[i];
        if ( Double.IsNaN( val ) )
        {
          string s = String.Format( "NaN value not allowed in vector at index " +
                                    "{0}.", i );
          throw new InvalidArgumentException( s );
        }
        else if ( Double.IsInfinity( val ) )
        {
          string s = String.Format( "Infinity value not allowed in vector at " +
                                    "index {0}.", i );
          throw new InvalidArgumentException( s );
        }
        u[i] = val;
      }
      return u;
    }

    internal static int ConvertToInteger( object obj )
    {
      return Convert.ToInt32( obj );
    }

    internal static double ConvertToDouble( object obj )
    {
      return Convert.ToDouble( obj );
    }

    static Type DOUBLE = typeof( double );
    static Type INTEGER = typeof( Int32 );
    #endregion

    #region math variables and functions

    /// <summary>
    /// This is the tolerance used when checking whether a real-valued result is close enough to an
    /// integer.
    /// </summary>
    private static readonly double MACHINE_EPSILON = 1e-12;

    // constants
    private static readonly double LOG_OF_TWO = Math.Log( 2 );
    private static readonly double[] gammaLogCof = new double[] {
      76.18009172947146, -86.50532032941678, 24.01409824083091,
      -1.231739572450155, 0.1208650973866179e-2, -0.5395239384953e-5 };
    /// <summary>
    /// Entry n is n!, from 0! to 22!. Values above 20! exceed long, so they are written as double
    /// literals.
    /// </summary>
    private static readonly double[] factorialLookup = new double[] 
    { 	1,
      1 , 2 , 6 , 24 , 120 , 
      720 , 5040 , 40320 , 362880 , 3628800 ,
      39916800 , 479001600 , 6227020800 , 87178291200 , 1307674368000 ,
      20922789888000 , 355687428096000 , 6402373705728000 , 121645100408832000 , 2432902008176640000 ,
      51090942171709440000d , 1124000727777607680000d , 25852016738884976640000d
		};
    
   
    #endregion

  }  // End class NMath StatsFunctions

  //---------------------------------------------------------------------------
  /// <summary>Parital Least Squares class.</summary>
  /// 
  /// <seealso cref="IPLS1Calc" />
  //---------------------------------------------------------------------------
  [Serializable]
  public class PLS1 : System.ICloneable
  {
    #region Serialization name constants
    private const string calculatorName_ = "calculator";
    private const string numComponentsName_ = "numComponents";
    private const string XName_ = "X";
    private const string yName_ = "y"; 
    #endregion

    #region Fields
    //-------------------------------------------------------------------------
    /// <summary>
    /// Default Partial Least Squares calculator, NIPALS algorithm calculator.
    /// </summary>
    //-------------------------------------------------------------------------
    public static IPLS1Calc DEFAULT_CALCULATOR = new PLS1NipalsAlgorithm();

    private IPLS1Calc calculator_;
    private int numComponents_;
    private DoubleMatrix X_;
    private DoubleVector y_;
    #endregion
   
    #region Constructors
    //-------------------------------------------------------------------------
    /// <summary>
    /// Construct an unitialized PLS1 object. No calculation is performed.
    /// </summary>
    //-------------------------------------------------------------------------
    public PLS1()
      : this( (IPLS1Calc)DEFAULT_CALCULATOR.Clone() )
    { }

    //-------------------------------------------------------------------------
    /// <summary>
    /// Construct a PLS1 object with the given IPLS1Calc object.
    /// </summary>
    /// 
    /// <param name="calculator">
    /// calculator object used to perform all computations.
    /// </param>
    //-------------------------------------------------------------------------
    public PLS1( IPLS1Calc calculator )
    {
      calculator_ = calculator;
    }

    //-------------------------------------------------------------------------
    /// <summary>
    /// Perform PLS computations with the supplied calculator object and input
    /// data.
    /// </summary>
    /// 
    /// <param name="calculator">
    /// calculator object used to perform all computations.
    /// </param>
    /// 
    /// <param name="X">
    /// predictor matrix of which the rows are observed in each of the variables.
    /// </param>
    /// 
    /// <param name="y">
    /// response vector.
    /// </param>
    ///
    /// <param name="numComponents">number of principal components.</param>
    //-------------------------------------------------------------------------
    public PLS1( IPLS1Calc calculator,
                 DoubleMatrix X, DoubleVector y, int numComponents )
    {
      // X and y are stored as references, not copies. Later changes to the caller's matrix will
      // affect recalculation.
      calculator_ = calculator;
      X_ = X;
      y_ = y;
      numComponents_ = numComponents;
      // Construction runs the calculation immediately. Any invalid input makes the constructor
      // fail.
      calculator_.Calculate( X, y, numComponents );
    }

    //-------------------------------------------------------------------------
    /// <summary>
    /// Perform PLS computations with the supplied input data. Use the default
    /// calculator which is the NIPALS algorithm calculator,
    /// PLS1NipalsAlgorithm.
    /// </summary>
    /// 
    /// <param name="X">
    /// predictor matrix of which the rows are observed in each of the variables.
    /// </param>
    /// 
    /// <param name="y">
    /// response vector.
    /// </param>
    ///
    /// <param name="numComponents">number of principal components.</param>
    //-------------------------------------------------------------------------
    public PLS1( DoubleMatrix X, DoubleVector y, int numComponents )
      : this( (IPLS1Calc)DEFAULT_CALCULATOR.Clone(), X, y, numComponents )
    { } 
    #endregion

    #region Properties

    //-------------------------------------------------------------------------
    /// <summary>
    /// True if the calculation was OK.
    /// </summary>
    /// 
    /// <remarks>
    /// Calls the corresponding method on the underlying calculator object.
    /// </remarks>
    //-------------------------------------------------------------------------
    public bool IsGood { get { return calculator_.IsGood; } }

    //-------------------------------------------------------------------------
    /// <summary>
    /// Status message.
    /// </summary>
    /// 
    /// <remarks>
    /// Calls the corresponding method on the underlying calculator object.
    /// </remarks>
    //-------------------------------------------------------------------------
    public string Message { get { return calculator_.Message; } }

    //-------------------------------------------------------------------------
    /// <summary>
    /// Number of principal components.
    /// </summary>
    //-------------------------------------------------------------------------
    public int NumComponents
    {
      get { return numComponents_; }
      set
      {
        numComponents_ = value;
        // Every assignment triggers a recalculation. On an instance built with the parameterless
        // constructor, X_ and y_ are still null at this point.
        calculator_.Calculate( X_, y_, numComponents_ );
      }
    }

    //-------------------------------------------------------------------------
    /// <summary>
    /// Calculator object that computes the PLS1 results.
    /// </summary>
    //-------------------------------------------------------------------------
    public IPLS1Calc Calculator
    {
      get { return calculator_; }
      set
      {
        calculator_ = value;
        // A new calculator only recalculates when data and a positive component count have been
        // supplied. This allows the calculator to be swapped on an instance that has not been
        // calculated yet.
        if ( X_ != null && y_ != null && numComponents_ > 0 )
        {
          calculator_.Calculate( X_, y_, numComponents_ );
        }
      }
    } 

    //-------------------------------------------------------------------------
    /// <summary>Predictor matrix.</summary>
    //-------------------------------------------------------------------------
    public DoubleMatrix PredictorMatrix { get { return X_; } }

    //-------------------------------------------------------------------------
    /// <summary>Response vector.</summary>
    //-------------------------------------------------------------------------
    public DoubleVector ResponseVector { get { return y_; } } 
    #endregion

    #region Methods

    //-------------------------------------------------------------------------
    /// <summary>
    /// Performs PLS calculation on the given X, y, and number of components.
    /// </summary>
    /// 
    /// <remarks>
    /// Calls the corresponding method on the underlying calculator object.
    /// </remarks>
    //-------------------------------------------------------------------------
    public void Calculate( DoubleMatrix X, DoubleVector y, int numComponents )
    {
      X_ = X;
      y_ = y;
      numComponents_ = numComponents;
      calculator_.Calculate( X, y, numComponents );
    }

    //-------------------------------------------------------------------------
    /// <summary>
    /// Performs PLS calculation on the given X, y, and number of components.
    /// </summary>
    /// 
    /// <remarks>
    /// Calls the corresponding method on the underlying calculator object.
    /// </remarks>
    //-------------------------------------------------------------------------
    public void Calculate( DataFrame X, DoubleVector y, int numComponents )
    {
      Calculate( X.ToDoubleMatrix(), y, numComponents );
    }

    //-------------------------------------------------------------------------
    /// <summary>
    /// Returns an exact copy of the PLS1 object.
    /// </summary>
    //-------------------------------------------------------------------------
    public object Clone()
    {
      // The default constructor first attaches a copy of DEFAULT_CALCULATOR, which is then
      // replaced by a clone of this object's calculator. This way the copies never share calculator state. X_
      // and y_ must be non-null for this to work.
      PLS1 pls1 = new PLS1();
      pls1.calculator_ = (IPLS1Calc)calculator_.Clone();
      pls1.numComponents_ = numComponents_;
      pls1.X_ = (DoubleMatrix)X_.Clone();
      pls1.y_ = (DoubleVector)y_.Clone();
      return pls1;
    }

    //-------------------------------------------------------------------------
    /// <summary>
    /// Predicts a response given a predictor vector.
    /// </summary>
    /// 
    /// <remarks>
    /// Calls the corresponding method on the underlying calculator object.
    /// </remarks>
    //-------------------------------------------------------------------------
    public double Predict( DoubleVector x ) { return calculator_.Predict( x ); }

    //-------------------------------------------------------------------------
    /// <summary>
    /// Predicts response given a matrix of predictor vectors stacked by column.
    /// </summary>
    /// 
    /// <remarks>
    /// Calls the corresponding method on the underlying calculator object.
    /// </remarks>
    //-------------------------------------------------------------------------
    public DoubleVector Predict( DoubleMatrix Z )
    {
      return calculator_.Predict( Z );
    } 
    #endregion

  }  // End class PLS1

  //---------------------------------------------------------------------------
  /// <summary>
  /// This is the singular value decomposition of a real m-by-n matrix A.
  /// </summary>
  /// 
  /// <remarks>
  /// The singular value decomposition can be used to solve a variety of
  /// problems in linear algebra, including solving systems of linear
  /// equations, identifying the null space of a matrix, and performing
  /// least squares fits to data.
  /// <para/>
  /// Mathematically, the singular value decomposition of a matrix A is a
  /// factorization of the form A = U S V<sup>T</sup>, where U and V are
  /// orthogonal matrices and S is a "diagonal" matrix of singular values.
  /// The singular values are nonnegative real numbers, usually listed in
  /// decreasing order down the diagonal of S. The V<sup>T</sup> notation
  /// represents the transpose of the matrix V. The column vectors of U are
  /// called the left singular vectors of A, and the column vectors of V
  /// are called the right singular vectors of A.
  /// </remarks>
  //---------------------------------------------------------------------------
  [Serializable]
  class DoubleSVDecomp : ICloneable
  {
    #region Serialization name constants
    private const string LeftVectorsName = "LeftVectors";
    private const string RightVectorsName = "RightVectors";
    private const string SingularValuesName = "SingularValues";
    private const string ColsName = "Cols";
    private const string RowsName = "Rows";
    private const string InfoName = "Info";
    #endregion

    #region Fields

    private int rows_;
    private int cols_;
    private DoubleMatrix leftVectors_;
    private DoubleMatrix rightVectors_;
    private DoubleVector singularValues_;
    private int info_;
    
    #endregion

    #region Constructors

    internal DoubleSVDecomp()
    {}

    //-------------------------------------------------------------------------
    /// <summary>
    /// Constructs and computes a singular value decomposition of a real m-by-n
    /// matrix A.
    /// </summary>
    /// 
    /// <param name="A">
    /// Matrix to be factored into a singular value decomposition.
    /// </param>
    /// 
    /// <param name="computeLeftVectors">
    /// Indicates if the left singular vectors should be computed. To compute
    /// the left singular vector for singular value i, call
    /// the method LeftVector(i). 
    /// </param>
    /// 
    /// <param name="computeRightVectors">
    /// Indicates if the right singular vectors should be computed. To compute
    /// the right singular vector for singular value i, call the
    /// method RightVector(i).
    /// </param>
    /// 
    /// <param name="computeFull">
    /// Indicates if the full matrices of singular vectors should be computed (as
    /// opposed to a short ones). The left singular matrix has size min(m,n).
    /// The right singular matrix has size min(m,n)-by-n. 
    /// </param>
    //-------------------------------------------------------------------------
    internal DoubleSVDecomp( DoubleMatrix A, 
                            bool computeLeftVectors, bool computeRightVectors,
                            bool computeFull )
    {
      Factor( A, computeLeftVectors, computeRightVectors, computeFull );
    }

    //-------------------------------------------------------------------------
    /// <summary>
    /// Constructs an factor a singular value decomposition of a real m-by-n
    /// matrix A. Computes the singular values, left vectors, and right
    /// vectors.
    /// </summary>
    /// 
    /// <param name="A">
    /// Matrix to be factored into a singular value decomposition.
    /// </param>
    //-------------------------------------------------------------------------
    internal DoubleSVDecomp( DoubleMatrix A )
    {
      Factor( A );
    }

    #endregion Constructors

    #region Properties

    //-------------------------------------------------------------------------
    /// <summary>Number of rows.</summary>
    //-------------------------------------------------------------------------
    internal int Rows { get { return rows_; } }

    //-------------------------------------------------------------------------
    /// <summary>Number of columns.</summary>
    //-------------------------------------------------------------------------
    internal int Cols { get { return cols_; } }

    //-------------------------------------------------------------------------
    /// <summary>
    /// Number of computed left singular vectors. If computeLeftVectors
    /// was set to false in Factor then the number of left vectors is
    /// zero.
    /// </summary>
    //-------------------------------------------------------------------------
    internal int NumberLeftVectors { get { return leftVectors_.Cols; } }

    //-------------------------------------------------------------------------
    /// <summary>
    /// Number of computed right singular vectors. If computeRightVectors
    /// was set to false in Factor then the number of right vectors is
    /// zero.
    /// </summary>
    //-------------------------------------------------------------------------
    internal int NumberRightVectors { get { return rightVectors_.Cols; } }

    //-------------------------------------------------------------------------
    /// <summary>
    /// A matrix whose columns are the left singular vectors. If m > n and /full/ is false, 
    /// the number of columns is n, so this matrix is m-by-n. If m &lt;= n or `full' is true, 
    /// the number of columns is m, so the matrix is m-by-m. finally, if computeLeftVectors
    /// was set to false in Factor then the LeftVectors property is 
    /// a zero-by-zero matrix.
    /// </summary>
    //-------------------------------------------------------------------------
    internal DoubleMatrix LeftVectors { get { return leftVectors_; } }

    //-------------------------------------------------------------------------
    /// <summary>
    /// A matrix whose columns are the right singular vectors, or, more precisely, 
    /// the first min(m,n) rows of V<sup>T</sup>, where V<sup>T</sup> is the 
    /// transpose of the matrix V in the singular value decomposition. 
    /// If m &lt; n and `full' is false, the number of columns is n, 
    /// so this matrix is m-by-n. If m &gt;= n or `full' is true, the number if columns
    /// is m, so the matrix is m-by-m. Finally, if computeRightVectors
    /// was set to false in Factor then RightVectors property is a 
    /// zero-by-zero matrix.
    /// </summary>
    //-------------------------------------------------------------------------
    internal DoubleMatrix RightVectors { get { return rightVectors_; } }

    //-------------------------------------------------------------------------
    /// <summary>
    /// The singular values of the matrix A in decreasing order.
    /// </summary>
    //-------------------------------------------------------------------------
    internal DoubleVector SingularValues { get { return singularValues_; } }

    //-------------------------------------------------------------------------
    /// <summary>
    /// The number of positive singular values. Rank is useful for
    /// determining the null space of a matrix.
    /// </summary>
    //-------------------------------------------------------------------------
    internal int Rank
    {
      get
      {
        int rank = 0;
        // Rank counts the leading positive values and stops at the first one that is not positive.
        // This assumes decreasing order. After Truncate, the zeroed tail is excluded.
        while ( rank < singularValues_.Length && singularValues_[rank] > 0 )
        { rank ++; }
        return rank;
      }
    }

    //-------------------------------------------------------------------------
    /// <summary>
    /// True if the SVD factorization failed.
    /// </summary>
    //-------------------------------------------------------------------------
    internal bool Fail
    {
      get 
      { 
        // info_ is the status code from the last native call. Any nonzero value counts as failure,
        // including a positive non-convergence code that Factor does not throw on.
        if ( info_ == 0 )
          return false;
        else
          return true;
      }
    } 

    #endregion

    #region Methods

    //-------------------------------------------------------------------------
    /// <summary>
    /// Returns the left singular vector associated with the
    /// i<sup>th</sup> singular value.
    /// </summary>
    /// 
    /// <param name="i">Index of the singular vector.</param>
    //-------------------------------------------------------------------------
    internal DoubleVector LeftVector( int i )
    {      
      return leftVectors_.Col( i );
    }

    //-------------------------------------------------------------------------
    /// <summary>
    /// Returns the right singular vector associated with the
    /// i<sup>th</sup> singular value.
    /// </summary>
    /// 
    /// <param name="i">Index of the singular vector.</param>
    //-------------------------------------------------------------------------
    internal DoubleVector RightVector( int i )
    {
      return rightVectors_.Col( i );
    }

    //-------------------------------------------------------------------------
    /// <summary>
    /// Returns the i<sup>th</sup> singular value.
    /// </summary>
    //-------------------------------------------------------------------------
    internal double SingularValue( int i )
    {
      return singularValues_[i];
    }

    //-------------------------------------------------------------------------
    /// <summary>
    /// Zeros out all the singular values that are less than the specified
    /// tolerance. The full sets of left and right singular vectors are
    /// maintained.
    /// </summary>
    //-------------------------------------------------------------------------
    internal void Truncate( double tolerance )
    {
      Truncate( tolerance, false );
    }
  
    //-------------------------------------------------------------------------
    /// <summary>
    /// Computes the singular value decomposition factorization of the real
    /// m-by-n matrix, A. The singular values, left and right singular
    /// vectors are computed. 
    /// </summary>
    //-------------------------------------------------------------------------
    internal void Factor( DoubleMatrix A )
    {
      Factor( A, true, true, false);
    }

    //-------------------------------------------------------------------------
    /// <summary>Returns an exact copy of the DoubleSVDecomp object.</summary>
    //-------------------------------------------------------------------------

    public object Clone()
    {
      // The parameterless constructor leaves every field unset. Each field is copied here, so the
      // clone shares no arrays with this object. The clone assumes Factor has already run, since a
      // null matrix would throw on Clone.
      DoubleSVDecomp svd = new DoubleSVDecomp();
      svd.rows_ = rows_;
      svd.cols_ = cols_;
      svd.leftVectors_ = (DoubleMatrix) leftVectors_.Clone();
      svd.rightVectors_ = (DoubleMatrix) rightVectors_.Clone();
      svd.singularValues_ = (DoubleVector) singularValues_.Clone();
      svd.info_ = info_;

      return svd;
    }

    #region Factor & Truncate implementations
    //-----------------------------------------------------------------------

    private void Factor( DoubleMatrix A,
                       bool computeLeftVectors, bool computeRightVectors,
                       bool computeFull )
    {
      rows_ = A.Rows;
      cols_ = A.Cols;

      int singularValuesLength;
      // The number of singular values is min(rows, cols). For example, a 5-by-3 matrix gives 3.
      // This also sets the inner dimension of the short U and V transposed buffers.
      if ( A.Rows < A.Cols )
      {
        singularValuesLength = A.Rows;
      }
      else
      {
        singularValuesLength = A.Cols;
      }

      DoubleMatrix leftVectors, rightVectors;
      // Work on a checked copy, because the LAPACK routines overwrite their input array, and
      // because NaN or infinite entries have to be rejected before they reach native code. The
      // caller's A is never modified.
      DoubleMatrix localA = StatsFunctions.CopyOnlyReal( A );
      singularValues_ = new DoubleVector( singularValuesLength );
      
      // short (us,or) with Divide & Conquer
      if ( computeLeftVectors && computeRightVectors != false &&
           computeFull == false )
      {
        sbyte jobType = (sbyte) 'S';
        // Short job 'S': U is rows-by-k and V transposed is k-by-cols, where k = min(m, n). The
        // leading dimensions passed are these buffers' own row counts, because storage is
        // column-major.
        leftVectors = new DoubleMatrix( A.Rows, singularValuesLength );
        rightVectors = new DoubleMatrix( singularValuesLength, A.Cols );
        info_ = StatsKernel.StatsDotNetBlas.SVDFromGeneralDC( jobType, localA.Rows, localA.Cols,
                                                              localA.DataBlock, localA.Rows, singularValues_.DataBlock, 
                                                              leftVectors.DataBlock, leftVectors.Rows,
                                                              rightVectors.DataBlock, rightVectors.Rows );

      }
      else
// only left (u) is true - large, only use vector computation, Divide & Conquer
      if ( computeLeftVectors && !computeRightVectors && !computeFull )
      {
        // When rows < cols, the left-only request goes through divide and conquer and V is thrown
        // away. Otherwise the plain routine runs with a job of 'N' for V transposed and computes U
        // alone.
        if ( rows_ < cols_ )
        {
          char jobType = 'S';
          leftVectors = new DoubleMatrix( A.Rows, singularValuesLength );
          rightVectors = new DoubleMatrix( singularValuesLength, A.Cols );

          info_ = StatsKernel.StatsDotNetBlas.SVDFromGeneralDC( (sbyte)jobType, localA.Rows, localA.Cols,
                                                                localA.DataBlock, localA.Rows, singularValues_.DataBlock,
                                                                leftVectors.DataBlock, leftVectors.Rows,
                                                                rightVectors.DataBlock, rightVectors.Rows );
          // The divide-and-conquer path has no job mode that returns U alone, so V transposed is
          // computed in full and then discarded here. This keeps NumberRightVectors at zero, as
          // documented.
          rightVectors.ResizeAndClear( 0, 0);
        }
        else
          // use the LAPACK dgesvd
        {
          sbyte jobTypeU = (sbyte) 'S';
          sbyte jobTypeVT = (sbyte) 'N';
          leftVectors = new DoubleMatrix( A.Rows, singularValuesLength );
          rightVectors = new DoubleMatrix( 0, 0 );
          info_ = StatsKernel.StatsDotNetBlas.SVDFromGeneral( jobTypeU, jobTypeVT,
                                                              localA.Rows, localA.Cols,
                                                              localA.DataBlock, localA.Rows, singularValues_.DataBlock,
                                                              leftVectors.DataBlock, leftVectors.Rows,
                                                              rightVectors.DataBlock, rightVectors.Rows );
        }
      }
      else
// onlyright (v) is true - short, no Divide & Conquer---dgesvd
      if ( !computeLeftVectors && computeRightVectors != false && 
           computeFull == false )
      {
        sbyte jobTypeU = (sbyte) 'N';
        sbyte jobTypeVT = (sbyte) 'S';
        leftVectors = new DoubleMatrix( 0, 0 );
        rightVectors = new DoubleMatrix( singularValuesLength, A.Cols );
        info_ = StatsKernel.StatsDotNetBlas.SVDFromGeneral( jobTypeU, jobTypeVT,
                                                    localA.Rows, localA.Cols,
                                                    localA.DataBlock, localA.Rows, singularValues_.DataBlock,
                                                    leftVectors.DataBlock, leftVectors.Rows,
                                                    rightVectors.DataBlock, rightVectors.Rows );
      }
      else
// full (u,v) is true - Divide & Conquer
      if ( computeLeftVectors && computeRightVectors != false &&
           computeFull != false )
      {
        sbyte jobType = (sbyte) 'A';
        // Job 'A' needs square U (m-by-m) and square V transposed (n-by-n). For example, a 5-by-3
        // matrix gives a 5x5 U and a 3x3 V.
        leftVectors = new DoubleMatrix( A.Rows, A.Rows );
        rightVectors = new DoubleMatrix( A.Cols, A.Cols );
        info_ = StatsKernel.StatsDotNetBlas.SVDFromGeneralDC( jobType,
                                                    localA.Rows, localA.Cols,
                                                    localA.DataBlock, localA.Rows, singularValues_.DataBlock,
                                                    leftVectors.DataBlock, leftVectors.Rows,
                                                    rightVectors.DataBlock, rightVectors.Rows );
      }
      else
// full,large (u),(vector computation),Divide & Conquer
      if ( computeLeftVectors && !computeRightVectors && computeFull != false )
      {
        if ( rows_ < cols_ )
        {
          char jobType = 'A';
          leftVectors = new DoubleMatrix( A.Rows, A.Rows );
          rightVectors = new DoubleMatrix( A.Cols, A.Cols );
          info_ = StatsKernel.StatsDotNetBlas.SVDFromGeneralDC( (sbyte)jobType, localA.Rows, localA.Cols,
                                                                localA.DataBlock, localA.Rows, singularValues_.DataBlock,
                                                                leftVectors.DataBlock, leftVectors.Rows,
                                                                rightVectors.DataBlock, rightVectors.Rows );
          // Same as the short case: V transposed comes out of the 'A' job as a by-product and is
          // dropped, so only U is exposed.
          rightVectors.ResizeAndClear( 0, 0 );
        }
        else
        {
          sbyte jobTypeU = (sbyte) 'A';
          sbyte jobTypeVT = (sbyte) 'N';
          leftVectors = new DoubleMatrix( A.Rows, A.Rows );
          rightVectors = new DoubleMatrix( 0, 0 );
          info_ = StatsKernel.StatsDotNetBlas.SVDFromGeneral( jobTypeU, jobTypeVT,
                                                      localA.Rows, localA.Cols,
                                                      localA.DataBlock, localA.Rows, singularValues_.DataBlock,
                                                      leftVectors.DataBlock, leftVectors.Rows,
                                                      rightVectors.DataBlock, rightVectors.Rows );
        }
      }
      else
// full, (v), no Divisde & Conquer
      if ( !computeLeftVectors && computeRightVectors!=false && 
           computeFull!=false )
      {
        sbyte jobTypeU = (sbyte) 'N';
        sbyte jobTypeVT = (sbyte) 'A';
        leftVectors = new DoubleMatrix( 0, 0 );
        rightVectors = new DoubleMatrix( A.Cols, A.Cols );
        info_ = StatsKernel.StatsDotNetBlas.SVDFromGeneral( jobTypeU,  jobTypeVT,
                                                    localA.Rows, localA.Cols,
                                                    localA.DataBlock, localA.Rows, singularValues_.DataBlock,
                                                    leftVectors.DataBlock, leftVectors.Rows,
                                                    rightVectors.DataBlock, rightVectors.Rows );
      }
      else
// singluar values only
      if ( !computeLeftVectors && !computeRightVectors )
      {
        // With job 'N', only the singular values are written. The 0-by-0 vector buffers are passed
        // only to satisfy the signature.
        sbyte jobTypeU = (sbyte) 'N';
        leftVectors = new DoubleMatrix( 0, 0 );
        rightVectors = new DoubleMatrix( 0, 0 );
        info_ = StatsKernel.StatsDotNetBlas.SVDFromGeneralDC( jobTypeU, localA.Rows, localA.Cols,
                                                      localA.DataBlock, localA.Rows, singularValues_.DataBlock,
                                                      leftVectors.DataBlock, leftVectors.Rows,
                                                      rightVectors.DataBlock, rightVectors.Rows );
      }
      else
      {
        // This branch is reached only for !computeLeftVectors && !computeRightVectors together
        // with any computeFull, which the earlier branch already catches. In practice every
        // combination of flags is handled above.
        throw new NMathException( "Unrecoverable error in DoubleSVDecomp " +
                                   "Factor method." );
      }


      // A negative info means argument number -info was rejected by the routine. A positive info
      // means the iteration did not converge, and that case is not thrown. It is only reported
      // through Fail, and the results should not be used when Fail is true.
      if ( info_ < 0 )
      {
        string msg = String.Format("Argument {0} in dgesdd/dgesvd had an " +
                                   "illegal value.", -info_ );
        throw new NMathException( msg );
      }
      
      leftVectors_ = leftVectors;
      // The routines fill rightVectors as rows of V transposed. Transposing here makes the right
      // singular vectors the columns, so RightVector(i) can use Col(i) in the same way
      // LeftVector(i) does. A 0-by-0 placeholder stays 0-by-0.
      rightVectors_ = rightVectors.Transpose();
      // singularValues is already right above

    }  // end private Factor

    //-------------------------------------------------------------------------
    internal void Truncate( double tolerance, bool computeFull )
    {
      // A tolerance of zero or less leaves the decomposition unchanged.
      if ( tolerance <= 0 ) return;

      int zeroIndex = -1;
      // This relies on the singular values being in decreasing order. The first value below the
      // tolerance marks the cutoff, and everything after it is treated as negligible, even a
      // larger value if one appeared later.
      for ( int i = 0; i < singularValues_.Length; i ++ )
      {
        if ( singularValues_[i] < tolerance )
        {
          zeroIndex = i;
          break;
        }
      }

      if ( zeroIndex >= 0 )
      {
        // Values are zeroed from the cutoff to the end, so Rank becomes zeroIndex. For example,
        // values {5, 2, 1e-9} with tolerance 1e-6 become {5, 2, 0}, and Rank is 2.
        singularValues_.Set( new Range( zeroIndex, Position.End ), 0d );
        if ( !computeFull )
        {
          // When computeFull is false, the vector matrices keep only the first zeroIndex columns,
          // so their column counts match the nonzero singular values.
          leftVectors_.Resize( leftVectors_.Rows, zeroIndex );
          rightVectors_.Resize( rightVectors_.Rows, zeroIndex );
        }
      }
    } // end private Truncate
    #endregion

    #endregion Methods
  }  // End of class DoubleSVDecomp

  //---------------------------------------------------------------------------
  /// <summary>
  /// Represents a Poisson distribution.
  /// </summary>
  //---------------------------------------------------------------------------
   
  [Serializable]
  public class PoissonDistribution : ProbabilityDistribution,
                                     IRandomVariableMoments
  {
    #region Serialization name constants
    const string meanName_ = "mean";
    #endregion

    #region Fields
    // mean
    private double mean_;
    #endregion

    #region Constructor
    //-------------------------------------------------------------------------
    /// <summary>
    /// Constructs a Poisson distribution.
    /// </summary>
    /// 
    /// <param name="lambda">
    /// Mean (and variance) of the distribution, must be greater than 0.
    /// </param>
    //-------------------------------------------------------------------------
    public PoissonDistribution( double lambda )
    {
      Mean = lambda;
    }  
    #endregion

    #region Properties

    //-------------------------------------------------------------------------
    /// <summary>
    /// Mean of the Poisson distribution.
    /// </summary>
    /// 
    /// <exception cref="InvalidArgumentException">
    /// When value is not greater then 0.
    /// </exception>
    /// 
    /// <remarks>
    /// Note also that Poisson distribution mean and variance are equal.
    /// </remarks>
    //-------------------------------------------------------------------------
    public double Mean
    {
      get { return mean_; }
      set
      {
        // The mean must be strictly positive. A value of zero is rejected here, and that rule is
        // what keeps Skewness and Kurtosis finite.
        if ( value <= 0 )
        {
          throw new InvalidArgumentException(
            String.Format( "Expected mean > 0 in PoissonDistribution. " +
                            "Found mean = {0}", value ) );
        }
        mean_ = value;
      }
    }

    //-------------------------------------------------------------------------
    /// <summary>
    /// Variance of the Poisson distribution.
    /// </summary>
    /// 
    /// <exception cref="InvalidArgumentException">
    /// When value is not greater then 0.
    /// </exception>
    /// 
    /// <remarks>
    /// Note also that Poisson distribution mean and variance are equal.
    /// </remarks>
    //-------------------------------------------------------------------------
    public double Variance
    {
      get { return mean_; }
      set
      {
        // For a Poisson distribution, variance equals the mean, so this setter writes the same
        // field as Mean and follows the same rule of being greater than zero.
        if ( value <= 0 )
        {
          throw new InvalidArgumentException(
            String.Format( "Expected variance > 0 in PoissonDistribution. " +
                            "Found variance = {0}", value ) );
        }
        mean_ = value;
      }
    }

    //-------------------------------------------------------------------------
    /// <summary>
    /// Skewness of the Poisson distribution.
    /// </summary>
    //-------------------------------------------------------------------------
    public double Skewness
    {
      // The skewness is lambda^-1/2. For example, lambda = 4 gives 0.5.
      get { return 1 / Math.Sqrt( mean_ ); }
    }

    //-------------------------------------------------------------------------
    /// <summary>
    /// Kurtosis of the Poisson distribution.
    /// </summary>
    //-------------------------------------------------------------------------
    public double Kurtosis
    {
      // This returns the excess kurtosis, 1/lambda, not the raw kurtosis, which would be 3 +
      // 1/lambda.
      get { return 1 / mean_; }
    }
    #endregion


    #region Methods

    //-------------------------------------------------------------------------
    /// <summary>
    /// Returns the probability that a Poisson distributed random variable X
    /// equals x.
    /// </summary>
    /// 
    /// <param name="x">Value of Random variable.</param>
    //-------------------------------------------------------------------------
    public override double PDF( double x )
    {
      // The Poisson distribution only has mass at nonnegative integers. A value that is not an
      // integer, such as 2.5, or a negative value returns 0.
      int x2 = (int) Math.Floor( x );
      if ( x < 0 || x2 != x )
        return 0;

      // The probability is computed in log space to avoid overflow in lambda^x and x!. The formula
      // is log p = x*ln(lambda) - lambda - lnGamma(x+1). For example, lambda = 2 and x = 3 give p
      // = 8e^-2/6, which is about 0.180.
      double logp = x2 * Math.Log( mean_ ) - mean_ - StatsFunctions.GammaLn( x2 + 1 );
      return Math.Exp( logp );
    }

    //-------------------------------------------------------------------------
    /// <summary>
    /// Returns the probability that a Poisson distributed random variable X
    /// is less than or equal to a value x.
    /// </summary>
    //-------------------------------------------------------------------------
    public override double CDF( double x )
    {
      // The CDF is a step function over floor(x), so for example CDF(2.7) equals CDF(2).
      if ( x < 0 ) return 0;

      double floor = Math.Floor( x );
      // The first two steps are computed in closed form. For example, with lambda = 2, floor 0
      // gives e^-2, about 0.135, and floor 1 gives 3e^-2, about 0.406. All other values go through
      // the regularized incomplete gamma function.
      if ( floor == 0 )
      {
        return Math.Exp( -mean_ );
      }
      else if ( floor == 1 )
      {
        return Math.Exp( -mean_ ) * (1 + mean_);        
      }

      // cdf = 1 - P(floor + 1, lambda)
      return ( 1 - StatsFunctions.IncompleteGamma(floor + 1, mean_) );      
    }

    //-------------------------------------------------------------------------
    /// <summary>
    /// Computes the minimum value to be returned by a Poisson distribution, 
    /// x3, satisfying CDF(x3) >= p.
    /// </summary>
    //-------------------------------------------------------------------------
    public override double InverseCDF( double p )
    {
      // Probabilities outside [0, 1] give NaN instead of throwing.
      if ( p > 1 || p < 0 )
        return Double.NaN;
      
      // For p = 1, no finite count reaches a CDF of exactly 1, so the result is infinity.
      if ( p == 1 )
        return double.PositiveInfinity;
      
      if ( p == 0 )
        return 0;
      
      // find value in bracket
      int middle = (int) Math.Ceiling( mean_ );
      int high;
      int low;
      int test = middle;
      double value = CDF( test );
      
      if ( value == p )
        return test;
      
      if ( value > p ) 
      {
        high = test;
        low = 0;
      }
      else 
      {
        // middle is at least 1, because lambda > 0, so the step is always positive and the loop
        // keeps moving forward.
        int inc = 2 * middle;
        while ( value < p )
        {
          test += inc;
          value = CDF( test );
        }
        high = test;
        // low is the last test point whose CDF was still below p, so the answer lies in (low,
        // high].
        low = test - inc;
      }

      double inverse = InverseCdfUsingBracket( p, low, high );
      int inverseInt = (int) Math.Floor( inverse );
      // The bracket search returns a real number. A result within 1e-12 above an integer is
      // rounded down to that integer, and anything larger is rounded up, so the result is the
      // smallest integer k with CDF(k) >= p.
      if ( inverse - inverseInt < MACHINE_EPSILON )
        return inverseInt;
      else
        return Math.Ceiling( inverse );
    }  

    //-------------------------------------------------------------------------
    /// <summary>Returns a deep copy of the object.</summary>
    //-------------------------------------------------------------------------
    public override object Clone() 
    { 
      // A new object holding only lambda is enough, because lambda is the only state.
      return new PoissonDistribution( mean_ ); 
    } 

    //-------------------------------------------------------------------------
    /// <summary>
    /// Returns a <see cref="System.String">String</see> representation of the
    /// PoissonDistrbution.
    /// </summary>
    /// 
    /// <returns>
    /// A <see cref="System.String">String</see> representation of the
    /// the PoissonDistrbution.
    /// </returns>
    //-------------------------------------------------------------------------
    public override string ToString()
    {
      return string.Format( "Poisson distribution, lambda = {0}", mean_ );
    }
    #endregion

  }  // End of class PoissonDistribution  

  //---------------------------------------------------------------------------
  // NON-NEGATIVE MATRIX FACTORIZATION
  //---------------------------------------------------------------------------
  /// <summary>
  /// A wrapper class for data used in non-negative matrix factorization.
  /// </summary>
  /// 
  /// <remarks>
  /// The purpose of this class is to allow subset indexing using Indexers.
  /// </remarks>
  /// 
  /// <version>NMath Stats Version 4.0</version>
  //---------------------------------------------------------------------------
  [Serializable]
  [Obsolete( "Deprecated." )]
  public class NNMFData : System.ICloneable
  {
    #region Serialization name constants
    private const string dataName_ = "data";
    #endregion

    #region Fields
    DoubleMatrix data_;
    #endregion
   
    #region Constructors
    //-------------------------------------------------------------------------
    /// <summary>Constructs an NNMFData object from a DoubleMatrix.</summary>
    /// 
    /// <param name="data">DoubleMatrix representing data.</param>
    //-------------------------------------------------------------------------
    public NNMFData( DoubleMatrix data )
    {
      data_ = data;
    }

    //-------------------------------------------------------------------------
    /// <summary>Constructs an NNMFData object from a DataFrame.</summary>
    /// 
    /// <param name="data">DataFrame representing data.</param>
    //-------------------------------------------------------------------------
    public NNMFData( DataFrame data ) : this( data.ToDoubleMatrix() ) {}

    private NNMFData() {} 
    #endregion

    #region Properties

    //-------------------------------------------------------------------------
    /// <summary>The data, a DoubleMatrix.</summary>
    //-------------------------------------------------------------------------
    public DoubleMatrix Data
    {
      get { return data_; }
      set { data_ = value; }
    }

    //-------------------------------------------------------------------------
    /// <summary>The data, a DataFrame</summary>
    //-------------------------------------------------------------------------
    public DataFrame DataFrame 
    { 
      // This is write-only. The frame is converted to a matrix at assignment, so later edits to
      // the frame are not seen.
      set { data_ = value.ToDoubleMatrix(); }
    }

    //-------------------------------------------------------------------------
    /// <summary>Mulidimensional slice indexer.</summary>
    //-------------------------------------------------------------------------
    public DoubleMatrix this[Slice rowSlice, 
                              CenterSpace.NMath.Core.Slice colSlice]
    {
      // This returns data_ indexed directly by both slices, with no element-by-element copy as in
      // the subset indexers.
      get { return data_[rowSlice, colSlice]; }
    }

    //-------------------------------------------------------------------------
    /// <summary>
    /// Indexer for selecting a subset of rows and columns defined by a slice.
    /// </summary>
    //-------------------------------------------------------------------------
    public DoubleMatrix this[Subset rowSubset, Slice colSlice]
    {
      get
      {
        // The rows are picked by the subset, which may be in any order or contain duplicates. Each
        // one is copied through the column slice. The column count comes from the slice length
        // over the full width.
        DoubleMatrix m = new DoubleMatrix( rowSubset.Length,
                                           colSlice.Length(data_.Cols) );
        for( int i = 0; i < rowSubset.Length; i++ )
          m.Row(i)[CenterSpace.NMath.Core.Slice.All] = 
                                               data_.Row(rowSubset[i])[colSlice];
        return m;
      }
    }

    //-------------------------------------------------------------------------
    /// <summary>
    /// Indexer for selecting a subset of rows defined by a slice and a subset
    /// of columns.
    /// </summary>
    //-------------------------------------------------------------------------
    public DoubleMatrix this[Slice rowSlice, Subset colSubset]
    {
      get
      {
        // This mirrors the row-subset indexer: each selected column is filled from the chosen rows
        // of the slice.
        DoubleMatrix m = new DoubleMatrix( rowSlice.Length(data_.Rows),
                                           colSubset.Length );
        for( int i = 0; i < colSubset.Length; i++ )
          m.Col(i)[CenterSpace.NMath.Core.Slice.All] = 
                                               data_.Col(colSubset[i])[rowSlice];
        return m;
      }
    }
      
    //-------------------------------------------------------------------------
    /// <summary>Mulidimensional subset indexer.</summary>
    //-------------------------------------------------------------------------
    public DoubleMatrix this[Subset rowSubset, Subset colSubset]
    {
      get 
      {
        // This copies element by element. Either subset may repeat or reorder indices, and the
        // result follows the subset order.
        DoubleMatrix m = new DoubleMatrix( rowSubset.Length, colSubset.Length );
        for( int i = 0; i < m.Rows; i++ )
          for( int j = 0; j < m.Cols; j++ )
            m[i, j] = data_[rowSubset[i], colSubset[j]];
        return m;
      }
    }
    #endregion

    #region Methods

    //-------------------------------------------------------------------------
    /// <summary>Returns an exact copy of the NNMFData object.</summary>
    //-------------------------------------------------------------------------
    public object Clone()
    {
      NNMFData nnmfData = new NNMFData();
      // The matrix is cloned so that the copy shares no storage with the original.
      nnmfData.data_ = (DoubleMatrix) data_.Clone();
      return nnmfData;
    }

    private static bool HasConstantStride( int[] indices )
    {
      // Arrays of zero or one index count as evenly strided.
      if ( indices.Length <= 1 ) return true;
      
      // The stride is taken from the first pair and every later gap must match it. For example,
      // {2, 5, 8} has stride 3, and {1, 2, 4} does not qualify.
      int stride = indices[1] - indices[0];
      
      for ( int i = 1; i < indices.Length - 1; i ++ )
      {
        if ( indices[i + 1] - indices[i] != stride )
        {
          return false;
        }
      }
      return true;
    }  
    #endregion

  }  // End of NNMFData class
}
