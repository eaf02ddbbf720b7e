using System;

using CenterSpace.NMath.Core;
using CenterSpace.NMath.Kernel;

namespace CenterSpace.NMath.Stats
{

  /// <summary>
  /// The class of least squares regression calculation algorithms based on 
  /// complete orthogonal decomposition of the regression matrix.
  /// </summary>
  /// <remarks>
  /// <para>
  /// The <c>CORegressionCalculation</c> class uses complete orthogonal
  /// factorization which takes advantage of <em>pivoting</em>. Pivoting
  /// permutes the problem rows to put the "well determined" rows before
  /// the "ill determined" rows. Pivoting is a process for taking a more
  /// complete and numerically stable problem-solving strategy.
  /// Complete orthogonal factorization has the following advantages over full QR
  /// factorization:
  /// </para>
  /// <ul>
  /// <li>
  /// <c>CORegressionCalculation</c> detects the
  /// rank of the problem and returns its parameter estimates
  /// for the minimal norm solution (i.e., it uses the Moore-Penrose
  /// psuedo-inverse).
  /// </li>
  /// <li>
  /// All operations are blocked level three BLAS operations with the
  /// possible exception of applying some permutations to some columns in
  /// the problem.
  /// </li>
  /// </ul>
  /// </remarks> 
  [Serializable]
  public class CORegressionCalculation : 
    IRegressionCalculation, ICloneable
  {
    #region Fields
    private const string toleranceName_ = "tolerance";
    private const string decompName_ = "decomp";
    private const string rankName_ = "rank";
    private const string pivotsName_ = "pivots";

    private int[] pivots_;
    private DoubleMatrix decomp_;
    private int rank_;
    private double tolerance_;
    #endregion //Fields

    #region Constructors

    /// <summary>
    /// Constructs an instance of the complete orthogonal algorithm.
    /// </summary>
    /// <param name="tolerance">If the ratio of a diagonal entry of R to the first
    /// diagonal entry goes below the tolerance specified, pivoting returns
    /// a reduced rank solution.</param>
    public CORegressionCalculation( double tolerance )
    {
      // A negative tolerance is clamped to zero here, but the Tolerance setter stores any value it
      // is given.
      tolerance_ = tolerance >= 0 ? tolerance : 0;
    }

    /// <summary>
    /// Constructs an instance of the complete orthogonal algorithm
    /// and set the tolerance property to zero.
    /// </summary>
    public CORegressionCalculation() : this( 0 )
    { }
    #endregion // Constructors

    #region Properties

    /// <summary>
    /// Indicates whether rank information is available.
    /// </summary>
    /// <value><c>true</c>. Rank information is available with
    /// these algorithms.</value>
    public bool RankAvailable
    {
      get { return true; }
    }

    /// <summary>
    /// Returns the calculated rank computed during parameter estimation.
    /// </summary>
    public int Rank
    {
      get { return rank_; }
    }

    /// <summary>
    /// Sets or gets the tolerance to use when determining the
    /// rank of the predictor matrix.
    /// </summary>
    public double Tolerance
    {
      get { return tolerance_; }
      set { tolerance_ = value; }
    }

    /// <summary>
    /// Indicates whether XTXInv is available.
    /// </summary>
    /// <value><c>false</c>. XTXInv is not available with these algorithms.
    /// </value>
    public bool XTXInvAvailable
    {
      get { return false; }
    }

    /// <summary>
    /// Accesses to the (X<sup>T</sup>X)<sup>-1</sup> matrix.
    /// </summary>
    /// <remarks>
    /// Should throw an exception since this is not available with this algorithm.
    /// </remarks>
    public DoubleMatrix XTXInv
    {
      get
      {
        // Any read of XTXInv throws; callers must check XTXInvAvailable first.
        throw new NMathException( "XTXInv is not available." );
      }
    }
	#endregion // Properties 
		
    #region Methods

    /// <summary>
    /// Calculates and returns the least squares parameter estimates
    /// using the complete orthogonal algorithms.
    /// </summary>
    /// <param name="regressionMatrix">The matrix to perform calculations on.
    /// </param>
    /// <param name="observations">The vector to perform calculations from.
    /// </param>
    /// <returns>The calculated least squares parameter estimates.
    /// </returns>
    public DoubleVector CalculateParameters( DoubleMatrix regressionMatrix, 
      DoubleVector observations )
    {
      if( regressionMatrix.Rows != observations.Length )
      {
        throw new MismatchedSizeException("CO regression calculation. Number " + 
          "of matrix rows not equal to vector length." );
      }
      // The factorization overwrites its matrix, so it works on a copy and leaves the caller's
      // regression matrix unchanged.
      decomp_ = StatsFunctions.CopyOnlyReal( regressionMatrix );
      pivots_ = new int[decomp_.Cols];

      // We make a copy of the problem vector because the
      // GiveBacks routines change the contents of the target.
      // We need to hold on to the original observations, since,  
      // if we're used with ResidualsCalculation sharing the
      // same IRegressionCalculation, it will need them for 
      // it's calculation.
      DoubleVector observeCopy = (DoubleVector)observations.Clone();

      // Calculate the rank while simultaneously solving the
      // least-squares problem
      rank_ = DotNetBlas.LeastSquareCO( decomp_.Rows, decomp_.Cols, 1,
        decomp_.DataBlock, decomp_.Rows, observeCopy.DataBlock, observeCopy.Length,
        pivots_, tolerance_ );

      string message;
      // A negative return reports which argument the kernel rejected, not a rank.
      if ( rank_ < 0 )
      {
        message = "Please notify CenterSpace technical support with the " +
          "following message:\nIllegal argument " + (-rank_) + 
          " in DotNetBlas.LeastSquareCO.";
        throw new NMathException( message );
      }
      // The solution occupies the first Cols entries of the overwritten right-hand side; the
      // remaining entries are dropped.
      Slice sl = new Slice( 0, regressionMatrix.Cols );
      return observeCopy[sl];
    }
    #endregion // Methods

    #region ICloneable Members
    /// <summary>
    /// Creates a shallow copy, that is, the properties are copied with no clones 
    /// being created. Currently this is a deep copy because the only properties 
    /// are values, but if the implementation changes there could be references 
    /// that are copied during the creation of the clone.
    /// </summary>
    /// <returns>A shallow copy.</returns>
    public object Clone()
    {
      // decomp cannot be cloned; it is created only when required.
      CORegressionCalculation coClone = new CORegressionCalculation( tolerance_ );
      // Rank, pivots and the factorization are not copied, so the clone must run
      // CalculateParameters again before Rank means anything.
      return coClone;
    }
    #endregion // ICloneable Members
  }
}
