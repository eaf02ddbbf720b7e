using System;

namespace CenterSpace.NMath.Core {
  
  /// <summary>
  /// Represents the LU factorization of a <see cref="DoubleComplexMatrix"/>.
  /// </summary>
  ///
  /// <remarks>
  /// <para>
  /// The factorization is stored in a packed form. The <see cref="L"/>, <see cref="U"/>
  /// and <see cref="P"/> properties unpack it into full matrices the first time
  /// they are retrieved.
  /// </para>
  /// 
  /// <para>
  /// <see cref="DoubleComplexLUFact"/> can be used for solving linear systems of equations,
  /// computing inverses, determinants and condition numbers.
  /// </para>
  /// </remarks>
  [Serializable]
  public class DoubleComplexLUFact : ICloneable {

    #region Serialization

    private const string LUName = "LU";
    private const string PivotsName = "Pivots";
    private const string InfoName = "Info";
    private const string OneNormName = "OneNorm";
    private const string InfNormName = "InfNorm";

    #endregion

    #region Constructors

    /// <overloads>
    /// <summary>
    /// Constructs a <see cref="DoubleComplexLUFact"/> from a <see cref="DoubleComplexMatrix"/>.
    /// </summary>
    /// </overloads>
    /// 
    /// <summary>
    /// Constructs an LU factorization from the given matrix.
    /// </summary>
    ///
    /// <param name="A">Matrix to factor.</param>
    ///
    public DoubleComplexLUFact(DoubleComplexMatrix A) {
      Factor(A);
      this.oneNorm_ = A.OneNorm();
      this.infNorm_ = A.InfinityNorm();
    }

    /// <summary>
    /// Constructs an LU factorization from the given matrix, keeping the norms
    /// needed for the condition number as specified by the <c>computeConditionNumber</c> parameter.
    /// </summary>
    ///
    /// <param name="A">Matrix to factor.</param>
    /// <param name="computeConditionNumber">Specify whether to compute condition number.</param>
    /// 
    /// <remarks>
    /// This constructor is for internal use only. Users should call the preferred constructor 
    /// that automatically computes the condition number.
    /// </remarks>
    ///
    internal DoubleComplexLUFact(DoubleComplexMatrix A, bool computeConditionNumber) {
      Factor(A);
      if (computeConditionNumber) {
        // Both norms come from the original A, not from the factors, and the condition number
        // relies on them.
        this.oneNorm_ = A.OneNorm();
        this.infNorm_ = A.InfinityNorm();
      } else {
        // -1 marks norms that were never computed. Note that Factor itself overwrites them with
        // the real norms anyway.
        this.oneNorm_ = -1.0;
        this.infNorm_ = -1.0;
      }
    }
    #endregion

    #region Private Constructor (for Clone method)
    private DoubleComplexLUFact() { }
    #endregion

    #region Properties
    
    /// <summary>
    /// Returns an array of pivots used during the factorization.
    /// </summary>
    ///
    /// <returns>An array of pivots.</returns>
    ///
    public int[] Pivots {
      get { return ipvt_; }
    }

    /// <summary>
    /// Returns the number of rows in the factorized matrix.
    /// </summary>
    ///
    public int Rows {
      get { return this.LU_.Rows; }
    }

    /// <summary>
    /// Returns the number of columns in the factorized matrix.
    /// </summary>
    ///
    public int Cols {
      get { return this.LU_.Cols; }
    }

    /// <summary>
    /// Returns the L matrix from the factorization.
    /// </summary>
    ///
    /// <value>
    /// The decomposition L matrix.
    /// </value>
    ///
    /// <remarks>
    /// <para>
    /// This matrix is lower triangular, and this property's value represents this matrix in
    /// standard DoubleComplexMatrix form.
    /// </para>
    ///  
    /// <para>
    /// This value lazy-evaluated, meaning that the first time the property is retrieved
    /// the matrix L is formed.
    /// </para>
    /// </remarks>
    /// 
    public DoubleComplexMatrix L {
      get {
        if (L_ == null) {
          // L is square with Rows rows and a unit diagonal. The strict lower diagonals are copied
          // from the packed LU_.
          L_ = new DoubleComplexMatrix(LU_.Rows, LU_.Rows);
          L_.Diagonal().Set(Slice.All, (DoubleComplex)1.0);  // 1s on the diagonal
          for (int i = 1; i < LU_.Rows; i++) {
            L_.Diagonal(-i)[Slice.All] = LU_.Diagonal(-i);
          }
        }
        return L_;
      }
    }

    /// <summary>
    /// Returns the U matrix from the factorization.
    /// </summary>
    ///
    /// <value>
    /// The decomposition U matrix.
    /// </value>
    ///
    /// <remarks>
    /// <para>
    /// This matrix is upper triangular, and this property's value represents this matrix in
    /// standard DoubleComplexMatrix form.
    /// </para>
    ///  
    /// <para>
    /// This value lazy-evaluated, meaning that the first time the property is retrieved
    /// the matrix U is formed.
    /// </para>
    /// </remarks>
    /// 
    public DoubleComplexMatrix U {
      get {
        if (U_ == null) {
          // The loop runs Cols times, copying diagonals 0 through Cols-1 from LU_ to form the
          // upper triangle.
          U_ = new DoubleComplexMatrix(LU_.Rows, LU_.Cols);
          for (int i = 0; i < LU_.Cols; i++) {
            U_.Diagonal(i)[Slice.All] = LU_.Diagonal(i);
          }
        }
        return U_;
      }
    }

    /// <summary>
    /// Retrieves the permutation matrix for the factorization.
    /// </summary>
    ///
    /// <value>
    /// The decomposition P permutation matrix.
    /// </value>
    ///
    /// <remarks>
    /// <para>
    /// The permutation matrix is built from the permutation vector
    /// returned by the <see cref="Pivots"/> property. If your linear operator is the matrix
    /// <c>A</c>, then the matrix permutation used by the decomposition has the form
    /// </para>
    /// <para>
    /// <latex eqn="LU = PA" /> (In text, LU = PA)
    /// </para>
    ///  
    /// <para>
    /// This value lazy-evaluated, meaning that the first time the property is retrieved
    /// the matrix P is formed.
    /// </para>
    /// </remarks>
    ///
    public DoubleComplexMatrix P {
      get {
        if (P_ == null) {
          P_ = new DoubleComplexMatrix(LU_.Rows, LU_.Rows);
          P_.Diagonal().Set(Slice.All, (DoubleComplex)1.0);  // 1s on the diagonal
          DoubleComplexVector tempRow = new DoubleComplexVector(P_.Cols);
          // Applying the pivot row swaps in order reproduces the permutation.
          for (int i = 0; i < ipvt_.Length; i++) {
            tempRow[Slice.All] = P_.Row(i);
            P_.Row(i)[Slice.All] = P_.Row(ipvt_[i]);
            P_.Row(ipvt_[i])[Slice.All] = tempRow;
          }
        }
        return P_;
      }
    }

    /// <summary>
    /// Returns true if the <see cref="DoubleComplexMatrix">matrix</see> 
    /// that was decomposed was singular.
    /// </summary>
    ///
    /// <value>True if the original <see cref="DoubleComplexMatrix">matrix</see> 
    /// was singular.</value>
    ///
    /// <remarks>
    /// A <see cref="DoubleComplexMatrix">matrix</see> is considered singular if the
    /// factorization returned <c>info &gt; 0</c>.
    /// </remarks>
    ///
    public bool IsSingular {
      get {
        if (info_ > 0) { return true; } else { return false; }

      }
    }
    /// <summary>
    /// Returns true a solution to a system of equations may be computed with this object.
    /// </summary>
    ///
    /// <value>True if the original <see cref="DoubleComplexMatrix">matrix</see> 
    /// was not singular.</value>
    ///
    /// <remarks>
    /// A <see cref="DoubleComplexMatrix">matrix</see> is considered good if it is not singular,
    /// or simply <c>IsSingular = false</c>, where <c>info &lt;= 0</c>.
    /// </remarks>
    ///
    public bool IsGood {
      get { return !IsSingular; }
    }
    #endregion

    #region Methods
    
    /// <summary>
    /// LU factorize the input matrix.
    /// </summary>
    ///
    /// <param name="A">The matrix to factorize.</param>
    ///
    public void Factor(DoubleComplexMatrix A) {

      // A is copied, so the caller's matrix is left untouched and LU_ owns the packed factors.
      this.LU_ = (DoubleComplexMatrix)A.Clone();
      // The pivot array is sized by the smaller dimension, which matches the pivots produced for a
      // non-square matrix.
      int numElts = (A.Rows < A.Cols) ? A.Rows : A.Cols;  // number of elements in ipvt
      ipvt_ = new int[numElts];
      // A negative info_ means an argument was invalid. A positive value marks an exactly zero
      // pivot on U's diagonal, and IsSingular reports that case.
      info_ = CenterSpace.NMath.Kernel.DotNetBlas.LUFactorization(this.LU_.Rows, this.LU_.Cols, this.LU_.DataBlock, ipvt_);
      if (info_ < 0) {
        string reason = String.Format("Invalid parameter in call to DotNetBlas.DoubleComplexLUFactorizaion: {0}", -info_);
        throw new NMathException(reason);
      }
      this.oneNorm_ = A.OneNorm();
      this.infNorm_ = A.InfinityNorm();
      // The lazily unpacked L, U and P are cleared so that they are rebuilt from the new factors.
      this.P_ = null;
      this.L_ = null;
      this.U_ = null;
    }

    /// <overloads>
    /// <summary>
    /// Solves the system of equations <c>AX = B</c> for <c>X.</c>
    /// </summary>
    /// </overloads>
    /// 
    /// <summary>
    /// Solves the system of equations <c>AX = B</c> for multiple right hand sides.
    /// </summary>
    ///
    /// <param name="B">Matrix on right side of multiplication.</param>
    /// <exception cref="SingularMatrixException">
    /// If the matrix is singular.
    /// </exception>
    /// <exception cref="MismatchedSizeException">
    /// If the right-side matrix has an incorrect number of rows.
    /// </exception>
    ///
    /// <remarks>
    /// <para>
    /// <see cref="DoubleComplexLUFact.IsSingular"/> and
    /// <see cref="DoubleComplexLUFact.IsGood"/>
    /// report information regarding the singularity
    /// of the original <see cref="DoubleComplexMatrix">matrix</see>
    /// </para>
    /// </remarks>
    ///
    public DoubleComplexMatrix Solve(DoubleComplexMatrix B) {
      const string name = "Linear solve";
      int rows = LU_.Rows;
      if (LU_.Cols != rows) {
        throw new MatrixNotSquareException(name, rows, LU_.Cols);
      }
      if (IsSingular) {
        throw new SingularMatrixException("Attempted linear solve with singular matrix.");
      }
      if (rows != B.Rows) {
        throw new MismatchedSizeException(name, rows, B.Rows);
      }

      DoubleComplexMatrix X = (DoubleComplexMatrix)B.Clone();
      // The stored pivots and the packed LU_ are reused, so the factorization is not repeated. The
      // result overwrites the copy of B.
      int info_ = CenterSpace.NMath.Kernel.DotNetBlas.LUSolve(rows, X.Cols, this.LU_.DataBlock, rows, this.ipvt_, X.DataBlock, X.Rows);
      if (info_ < 0) {
        string reason = String.Format("Invalid parameter in call to DotNetBlas.LUSolve: {0}", -info_);
        throw new NMathException(reason);
      }
      return X;
    }

    /// <summary>
    /// Solves the system of equations <c>Ax = b</c> for a single right hand side.
    /// </summary>
    ///
    /// <param name="b">Vector on right side of multiplication.</param>
    /// <exception cref="SingularMatrixException">
    /// If the matrix is singular.
    /// </exception>
    /// <exception cref="MismatchedSizeException">
    /// If the right-side vector has an incorrect length.
    /// </exception>
    ///
    /// <remarks>
    /// <para>
    /// <see cref="DoubleComplexLUFact.IsSingular"/> and
    /// <see cref="DoubleComplexLUFact.IsGood"/>
    /// report information regarding the singularity
    /// of the original <see cref="DoubleComplexMatrix">matrix</see>
    /// </para>
    /// </remarks>
    ///
    public DoubleComplexVector Solve(DoubleComplexVector b) {
      // The vector becomes a single-column matrix, so the matrix overload does all the checks.
      DoubleComplexMatrix B = new DoubleComplexMatrix(b);
      DoubleComplexMatrix X = Solve(B);
      return X.Col(0);
    }

    /// <summary>
    /// Computes the inverse of the matrix.
    /// </summary>
    ///
    /// <returns>The inverse of the matrix that was input to the factorization.</returns>
    ///
    /// <exception cref="SingularMatrixException">
    /// When attempting to invert a singular matrix.
    /// </exception>
    ///
    /// <remarks>
    /// <para>
    /// <see cref="DoubleComplexLUFact.IsSingular"/> and <see cref="DoubleComplexLUFact.IsGood"/>
    /// report information regarding the singularity
    /// of the original <see cref="DoubleComplexMatrix">matrix</see>.
    /// </para>
    /// </remarks>
    ///
    public DoubleComplexMatrix Inverse() {
      const string name = "Matrix inversion";
      int n = LU_.Rows;
      if (LU_.Cols != n) {
        throw new MatrixNotSquareException(name, n, LU_.Cols);
      }
      if (IsSingular) {
        throw new SingularMatrixException("Attempted to invert a singular matrix.");
      }

      // The inverse is formed in place on a copy of LU_, which leaves the factors intact for later
      // calls.
      DoubleComplexMatrix I = (DoubleComplexMatrix)LU_.Clone();
      int info_ = CenterSpace.NMath.Kernel.DotNetBlas.LUInverse(n, I.DataBlock, I.Rows, this.ipvt_);
      if (info_ < 0) {
        string reason = String.Format("Invalid parameter in call to DotNetBlas.LUInverse: {0}", -info_);
        throw new NMathException(reason);
      }
      
      return I;
    }

    /// <summary>
    /// Returns the determinant of the factorized <see cref="DoubleComplexMatrix"/>.
    /// </summary>
    ///
    /// <value>The determinant of the factored <see cref="DoubleComplexMatrix"/>.</value>
    ///
    /// <remarks>
    /// <para>
    /// This operation uses the permutation vector to compute the sign of the determinant.  It then
    /// multiples the diagonal elements of the U matrix.
    /// </para>
    /// </remarks>
    ///
    public DoubleComplex Determinant() {
      if (this.LU_.Cols != this.LU_.Rows) {
        throw new MatrixNotSquareException("Matrix determinant", this.LU_.Rows, this.LU_.Cols);
      }

      // A zero pivot makes the diagonal product zero, so the loop is skipped.
      if (IsSingular) {
        return (DoubleComplex)0.0;
      }

      int sgn = 1;
      // Each pivot that differs from its own index is one row swap and flips the sign. For
      // example, pivots {1,1,2} give one swap and a sign of -1.
      for (int i = 0; i < ipvt_.Length; i++) {
        if (i != ipvt_[i]) {
          sgn = -sgn;
        }
      }

      return sgn * NMathFunctions.Product(LU_.Diagonal());
    }
    /// <summary>
    /// Returns the condition number of the factorized <see cref="DoubleComplexMatrix"/>.
    /// </summary>
    ///
    /// <returns>The condition number of the factorized <see cref="DoubleComplexMatrix"/> 
    /// in the specified norm.</returns>
    /// 
    /// <param name="norm">The matrix norm to use. See 
    /// <see cref="CenterSpace.NMath.Core.NormType"/> for valid values.</param>
    /// <param name="estimate">If true, compute a cheap estimate; 
    /// otherwise computed exactly using matrix inversion.</param>
    ///
    /// <remarks>
    /// Returns zero if the matrix is singular.
    /// </remarks>
    /// 
    /// <exception cref="MatrixNotSquareException">
    /// If the factorized <see cref="DoubleComplexMatrix">matrix</see> is not square
    /// </exception>
    public double ConditionNumber(NormType norm, bool estimate) {
      if (this.LU_.Rows != this.LU_.Cols) {
        throw new MatrixNotSquareException("Matrix determinant", this.LU_.Rows, this.LU_.Cols);
      }
      int n = LU_.Rows;
      double rcond = 0.0;
      if (norm == NormType.OneNorm) {
        if (!estimate) {
          if (IsSingular) {        
            rcond = 0.0;
          } else {
            // This is the exact reciprocal condition, 1 / (||A|| * ||A^-1||), so the value
            // returned is rcond in (0, 1]. A singular matrix gives 0.
            rcond = 1.0 / (oneNorm_ * this.Inverse().OneNorm());
          }
        } else {
          // The estimate path does not check IsSingular and leaves that to the kernel routine.
          rcond = NMath.Kernel.DotNetBlas.LUCond((sbyte)'1', n, oneNorm_, LU_.DataBlock, n);
        }
      } else if (norm == NormType.InfinityNorm) {
        if (!estimate) {
          if (IsSingular) { 
            rcond = 0.0;
          } else {
            rcond = 1.0 /
            (infNorm_ * this.Inverse().InfinityNorm());
          }
        } else {
          rcond = NMath.Kernel.DotNetBlas.LUCond((sbyte)'I', n, infNorm_, LU_.DataBlock, n);
        }
      } else {
        throw new NMathException("Unknown norm type in DoubleComplexMatrix::ConditionNumber");
      }
      return rcond;
    }
    #endregion

    #region ICloneable Members

    /// <summary>
    /// Creates a DeepCopy of this object.
    /// </summary>
    ///
    /// <returns>A copy of the object.</returns>
    /// 
    public object Clone() {
      // The private constructor skips factoring. The unpacked L, U and P are left null and rebuild
      // on demand.
      DoubleComplexLUFact fact = new DoubleComplexLUFact();
      fact.LU_ = (DoubleComplexMatrix)this.LU_.Clone();
      fact.ipvt_ = new int[ipvt_.Length];
      Array.Copy(ipvt_, fact.ipvt_, ipvt_.Length);
      fact.oneNorm_ = this.oneNorm_;
      fact.infNorm_ = this.infNorm_;
      fact.info_ = this.info_;
      return fact;
    }

    #endregion

    #region Private Data Members
    
    private DoubleComplexMatrix LU_;
    private DoubleComplexMatrix U_;
    private DoubleComplexMatrix P_;
    private DoubleComplexMatrix L_;
    private double oneNorm_, infNorm_;
    private int info_;
    private int[] ipvt_;
    #endregion

  }
}
