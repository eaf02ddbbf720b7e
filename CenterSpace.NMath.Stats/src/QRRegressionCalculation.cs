using System;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{

  /// <summary>
  /// Least squares System solver using the QR Decomposition method for
  /// factoring the matrix of the system.
  /// </summary>
  [Serializable]
  public class QRRegressionCalculation : IRegressionCalculation, ICloneable
  {
    /// <summary>		
    /// Construct an <see cref="QRRegressionCalculation"/> object.
    /// </summary>
    /// <remarks>		
    /// This constructor allows for constructing an object that can be used 
    /// to solve mutliple regression problems.  Use the    
    /// <see cref='CenterSpace.NMath.Stats.QRRegressionCalculation.Factor(DoubleMatrix, double)'/> method repeatedly with
    /// different regression matrices and their associated tolerance. The 
    /// <see cref='CenterSpace.NMath.Stats.QRRegressionCalculation.CalculateParameters(DoubleMatrix, DoubleVector)'/>
    /// method can be used to compute least square estimates (LSE) repeatedly with
    /// different system vectors once a factorization has been computed.
    /// </remarks>
    public QRRegressionCalculation() 
    {
      // The parameterless form only creates an empty decomposition so that Factor can be called
      // later; Rank stays 0 until then.
      decomp_ = new QRDecomp();
    }

    /// <summary>		
    /// Construct an <see cref="QRRegressionCalculation"/> object from a matrix <paramref name="A"/>.
    /// </summary>	
    /// <remarks>		
    /// <para>
    /// This constructor pivots the matrix to gain insight into the rank of
    /// the matrix. It also calculates an internal solution.
    /// </para>
    /// <para>
    /// It will be flagged as 'bad' if the rank is deficient.
    /// </para>
    /// </remarks>
    public QRRegressionCalculation(DoubleMatrix A) 
    {
      // A tolerance of 0 means the rank count below stops only at a diagonal entry of R that is
      // exactly zero.
      Factor(A, 0.0);
    }

    /// <summary>		
    /// Construct an <see cref="QRRegressionCalculation"/> object with a tolerance for a 
    /// matrix which possible is rank deficient from a matrix 
    /// <paramref name="A"/>.
    /// </summary>	
    /// <remarks>
    /// <para>
    /// This constructor uses pivoting to gain insight into the rank of
    /// the matrix. It uses no more significant digits than the parameter
    /// <paramref name="tolerance"/> requests in this computation (0 signifies the 
    /// default tolerance).  It also calculates an internal solution.
    /// </para>
    /// <para>
    /// It will be flagged as 'bad' if the matrix is rank deficient.
    /// </para>
    /// </remarks>
    public QRRegressionCalculation(DoubleMatrix A, double tolerance) 
    {
      Factor(A, tolerance);
    }

    /// <summary>
    /// Returns the number of rows in the matrix.
    /// </summary>	
    /// <returns>
    /// The number of rows in the matrix.
    /// </returns>	
    public int Rows 
    {
      get { return decomp_.Rows; } 
    }

    /// <summary>
    /// Returns the number of columns in the matrix.
    /// </summary>	
    /// <returns>
    /// the number of columns in the matrix.
    /// </returns>	
    public int Cols 
    {
      get { return decomp_.Cols; }
    }

    /// <summary>
    /// Returns true; the rank is always available.
    /// </summary>
    public bool RankAvailable
    {
      get { return true; }
    }

    /// <summary>
    /// Returns the rank of the current object.
    /// </summary>	
    /// <returns>
    /// The rank of the current object.
    /// </returns>	
    /// <remarks>
    /// If the state is 'good' then the rank equals the number of columns.
    /// </remarks>
    public int Rank { get { return rank_; } }

    /// <summary>
    /// The state of the solution. This returns true if all is well, and
    /// false if the solution suffers from a rank deficiency.
    /// </summary>	
    public bool IsGood 
    {
      get
      {
        // With fewer rows than columns the rank can be at most Rows, so such a system is never
        // reported as good, even when every available pivot passed.
        if ((Rows < Cols) || (rank_ < Cols)) 
          return false;

        return true;
      }
    }

    /// <summary>
    /// Returns the tolerance in effect.
    /// </summary>	
    /// <returns>
    /// The tolerance in effect.
    /// </returns>	
    /// <remarks>		
    /// The member function <see cref='CenterSpace.NMath.Stats.QRRegressionCalculation.Factor(DoubleMatrix, double)'/> uses this
    /// tolerance to decide when a pivot is too small - i.e. the matrix is too rank
    /// deficient. A value of (0) uses the default tolerance.
    /// </remarks>
    public double Tolerance
    {
      get { return tolerance_; }
      // Negative values are clamped to 0 here. Factor stores its argument without this clamp.
      set { tolerance_ = (value >= 0.0) ? value : 0.0; }
    }

    /// <summary>
    /// Returns true if <see cref="XTXInv"/> is available.
    /// </summary>
    public bool XTXInvAvailable
    {
      // (X'X)^-1 is offered only for an unpivoted decomposition, because R^-1 R^-T equals (X'X)^-1
      // only when X = QR without column exchanges.
      get { return !decomp_.Pivoting; }
    }

    /// <summary>
    /// Returns the matrix <c>(X'X)^-1</c> computed in the least squares fit.
    /// </summary>
    /// <exception cref="NMathException">
    /// <para>
    /// Thrown if the calculation
    /// failed or if the matrix is rank deficient, see 
    /// <see cref="IRegressionCalculation.IsGood"/></para>
    /// </exception>
    /// <remarks>
    /// This property returns the value of <c>R.Inverse * ( R.Inverse )'</c> when the
    /// matrix passed to this object during construction was full rank (see
    /// <see cref="IRegressionCalculation.IsGood"/>) and 
    /// <see cref="XTXInvAvailable"/> is true, and otherwise raises an exception.
    /// </remarks>
    public DoubleMatrix XTXInv
    {
      get
      {
        if ( decomp_.Pivoting )
        {
          throw new NMathException( "XTXInv not supported." );
        }
        DoubleMatrix rInverse = decomp_.RInv();        
        // With X = QR and Q orthonormal, X'X = R'R, so (X'X)^-1 = R^-1 (R^-1)'.
        return NMathFunctions.Product( rInverse, rInverse.Transpose() ); 
      }
    }

   

    /// <summary>
    /// Computes the factorization of the regression matrix <paramref name="A"/> 
    /// using the Tolerance property to determine the rank of <paramref name="A"/>.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Does not compute a solution for the system.
    /// </para>
    /// <para>
    /// This allows a user to construct a single <see cref="QRRegressionCalculation"/> object 
    /// and use multiple regression matrices with it. To solve with new 
    /// constraint vectors see the Solve methods.
    /// </para>
    /// </remarks>
    public void Factor(DoubleMatrix A, double tolerance) 
    {
      tolerance_ = tolerance;

      // The decomposition is replaced before the rank is measured, so Rows and Cols below already
      // refer to the new matrix A.
      decomp_ = new QRDecomp(A);

      DoubleMatrix r = decomp_.R;
      // Only the leading min(Rows, Cols) diagonal entries of R exist, which bounds the rank.
      int nmin = (this.Rows < this.Cols) ? this.Rows : this.Cols;
      this.rank_ = 0;

      // Counts leading diagonal entries of R whose magnitude exceeds the tolerance and stops at
      // the first one that does not. For example, a diagonal of 5, 0.3, 1e-12 with tolerance 1e-10
      // gives rank 2. Entries after the first small one are not examined.
      while (rank_ < nmin) 
      {
        if (Math.Abs(r[rank_, rank_]) <= tolerance) 
          break;

        rank_ += 1;
      }
    }

    /// <summary>
    /// Computes the factorization of the regression matrix <paramref name="A"/>
    /// using the default tolerance to determine the rank of <paramref name="A"/>.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Does not solve the linear equations for a given system vector.
    /// </para>
    /// <para>
    /// This method allows you to construct a single object and use multiple
    /// regression matrices with it. To solve for new system vectors see the Solve methods.
    /// </para>
    /// </remarks>
    public void Factor(DoubleMatrix A) 
    {
      Factor(A, 0.0);
    }

    /// <summary>
    /// Solve the factored linear system with the vector <paramref name="b"/>.
    /// </summary>
    public DoubleVector Solve(DoubleVector b) 
    {
      // b must have one entry per row of the factored matrix. The exception reports Rows and Cols
      // along with b's length.
      if (b.Length != Rows) 
        throw new MismatchedSizeException("Solve QR Least Squares.", 
          Rows, Cols, b.Length);

      // Least squares through QR: form z = Q'b, back-solve R y = z, then undo the column
      // permutation to get x = P y.
      DoubleVector z = decomp_.QTx(b);
      // The solution is kept in soln_ because ResidualVector reuses it instead of taking x as an
      // argument.
      soln_ = decomp_.Px(decomp_.RInvx(z));

      return soln_;
    }
    
    /// <summary>	
    /// Return the residual vector of the LSE problem.
    /// </summary>	
    /// <returns>
    /// The vector of residual errors, i.e., the difference <c>A * x - b</c>
    /// where <c>x</c> is the least squares solution.
    /// </returns>	
    public DoubleVector ResidualVector(DoubleVector b) 
    {
      // Rebuilds A x as Q R P' x from the factors, so it reflects the most recent Solve. b should
      // be the same vector passed to that Solve, or the residual pairs a solution with the wrong
      // right-hand side.
      return decomp_.Qx(decomp_.Rx(decomp_.PTx(soln_))) - b;
    }
    
		/// <summary>	
		/// Returns the residual sum of squares
		/// </summary>	
		/// <returns>
		/// The square of the Euclidean norm of the vector of residual errors,
		/// i.e., the difference <c>A * x - b</c> where <c>x</c> is the least squares
		/// solution.
		/// </returns>	
    public double ResidualNormSqr(DoubleVector b) 
    {
      // The result is ||A x - b||^2; no square root is taken.
      DoubleVector resid = ResidualVector(b); 
      double ss = 0;
      for (int i = 0 ; i < resid.Length ; i++) 
      {
        ss += resid[i] * resid[i];
      }
      return ss;
    }

    /// <summary>	
    /// Make a deep copy of this object.
    /// </summary>	
    /// <returns>
    /// The new copy.
    /// </returns>	
    /// <filterpriority>2</filterpriority>
    public object Clone() 
    {
      QRRegressionCalculation copy = new QRRegressionCalculation();

      copy.decomp_ = (QRDecomp)decomp_.Clone();
      copy.rank_ = rank_;
      copy.tolerance_ = tolerance_;
      // Before any Solve, soln_ is the empty vector from its initializer, so the copy gets a new
      // empty vector as well.
      if ( soln_.Length > 0 )
      {
        copy.soln_ = (DoubleVector)soln_.Clone();
      }
      else
      {
        copy.soln_ = new DoubleVector( 0 );
      }

      return copy;
    }

    public DoubleVector CalculateParameters( DoubleMatrix regressionMatrix, 
                                             DoubleVector observations )
    {
      // Refactors with the stored tolerance on every call, so any earlier factorization is
      // discarded.
      Factor( regressionMatrix, tolerance_ );
      // Throws before solving rather than returning estimates from a rank-deficient system.
      if ( !IsGood )
      {
        throw new SingularMatrixException( "Solve QR Least squares: "
          +"Matrix does not have full rank." );
      }
      return Solve( observations );
    }

    private const string SolutionName  = "Solution";
    private const string QRDecompName  = "QRDecomp";
    private const string RankName      = "Rank";
    private const string ToleranceName = "Tolerance";
    
    #region Fields

    private QRDecomp decomp_;
    private double tolerance_;
    private int rank_;
    /// <summary>
    /// Starts empty so that Clone can read its Length before Solve has ever run.
    /// </summary>
    private DoubleVector soln_ = new DoubleVector( 0 );

    #endregion

  }
}
