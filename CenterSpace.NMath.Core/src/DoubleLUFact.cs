using System;
using System.Runtime.Serialization.Formatters.Binary;

using CenterSpace.NMath.Kernel;

namespace CenterSpace.NMath.Core
{
    /// <summary>
    /// A <c>class</c> that represents the LU factorization of a rectangular, real (L &amp; U)
    /// factored matix.
    /// </summary>
    /// <example>
    /// <para>
    /// This first example shows how to use a <c>DoubleLUFact</c> object to solve a general
    /// banded symmetric linear system Ax=b.  The main step is performing the LU factorization
    /// of the matrix A.  Then the factorized matrix can be used to solve the linear system.
    /// </para>
    /// 
    /// <code region='DoubleLUFactorization' lang='cs' title='General Linear System Solver.'>
    /// </code>
    /// 
    /// <para>
    /// In the next example we use a LU factorization to find the inverse of the same matrix.
    /// Again the main step is performing the factorization.
    /// </para>
    /// 
    /// <code region='DoubleInvLUFactorization' lang='cs' title='Compute inverse using LU Factorization.'>
    /// </code>
    /// </example>
    [Serializable]
    public class DoubleLUFact : ICloneable
    {
        /// <summary>
        /// Initializes the <see cref="DoubleLUFact"/> object with a matrix <paramref name="A"/>.
        /// </summary>
        /// <param name="A">A <see cref="DoubleMatrix"/> to factor.</param>
        public DoubleLUFact(DoubleMatrix A)
        {
            // Factor works on a clone, so A is left as it was and its norms can still be read
            // after the factorization.
            this.Factor(A);

            this.oneNorm_ = A.OneNorm();
            this.infNorm_ = A.InfinityNorm();
        }

        /// <summary>Used by functions that need the norms, but not the
        /// condition number</summary>
        internal DoubleLUFact(DoubleMatrix A, bool computeConditionNumber)
        {
            Factor(A);

            // Norms are kept only when a condition number may be asked for later.
            if (computeConditionNumber)
            {
                this.oneNorm_ = A.OneNorm();
                this.infNorm_ = A.InfinityNorm();
            }
            else
            {
                // -1 cannot be a real norm, so it marks the norms as not computed.
                this.oneNorm_ = -1; // set these to negatives because,
                this.infNorm_ = -1; // by definition, they must be positive
            }
        }

        /// <summary>Hidden constructor for cloning use only</summary>
        private DoubleLUFact()
        {
        }

        /// <summary>
        /// The pivot array.
        /// </summary>
        public int[] Pivots
        {
            // This is the live pivot array, not a copy. Changing its entries changes later solves,
            // inverses, determinants and P.
            get { return ipvt_; }
        }

        /// <summary>
        /// Returns the number of rows in the factorization.
        /// </summary>
        public int Rows
        {
            get { return LU_.Rows; } 
        }

        /// <summary>
        /// Returns the number of columns in the factorization.
        /// </summary>
        public int Cols
        {
            get { return LU_.Cols; } 
        }

        #region Factrorization Components

        /// <summary>
        /// Returns the lower factorization.
        /// </summary>
        public DoubleMatrix L
        {
            get
            {
                if (L_ == null)
                {
                    // L is square with the row count and has a unit diagonal. Its strict lower
                    // part is copied from LU_ one sub-diagonal at a time. It is built on first use
                    // and cached until the next Factor.
                    L_ = new DoubleMatrix(LU_.Rows, LU_.Rows);
                    L_.Diagonal().Set(Slice.All, 1);

                    for (int i = 1; i < LU_.Rows; i++)
                        L_.Diagonal(-i)[Slice.All] = LU_.Diagonal(-i);
                }
                return L_;
            }
        }

        /// <summary>
        /// Returns the upper factorization.
        /// </summary>
        public DoubleMatrix U
        {
            get
            {
                if (U_ == null)
                {
                    // U has the shape of LU_. Only the main diagonal and the super-diagonals
                    // 0..Cols-1 are copied from LU_, so everything below the diagonal stays zero.
                    U_ = new DoubleMatrix(LU_.Rows, LU_.Cols);

                    for (int i = 0; i < LU_.Cols; i++)
                        U_.Diagonal(i)[Slice.All] = LU_.Diagonal(i);
                }
                return U_;
            }
        }

        /// <summary>
        /// Returns the permutation factorization.
        /// </summary>
        public DoubleMatrix P
        {
            get
            {
                if (P_ == null)
                {
                    // P starts as the identity. The recorded row interchanges are then replayed in
                    // order, so the order of the loop matters. Each ipvt_ entry is used directly
                    // as a zero-based row index.
                    P_ = new DoubleMatrix(LU_.Rows, LU_.Rows);
                    P_.Diagonal().Set(Slice.All, 1);
                    
                    DoubleVector itmp = new DoubleVector(P_.Cols);
                    
                    for (int i = 0; i < Math.Min(LU_.Rows, LU_.Cols); i++)
                    {
                        itmp[Slice.All] = P_.Row(i);
                        P_.Row(i)[Slice.All] = P_.Row(ipvt_[i]);
                        P_.Row(ipvt_[i])[Slice.All] = itmp;
                    }
                }

                return P_;
            }
        }
        #endregion

        #region Singularity Testing

        /// <summary>
        /// Returns <c>true</c> if the matrix is singular.
        /// </summary>
        public bool IsSingular
        {
            get
            {
                // A positive code from the factorization is read as singular. Zero means a usable
                // factorization, and negative codes make Factor throw.
                if (info_ > 0)
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// Returns <c>true</c> if the matrix is good.
        /// </summary>
        public bool IsGood
        {
            get { return !IsSingular; }
        }
       #endregion 

        #region Private Members

        private const string LUName = "LU";
        private const string PivotsName = "Pivots";
        private const string InfoName = "Info";
        private const string OneNormName = "OneNorm";
        private const string InfNormName = "InfNorm";

        private DoubleMatrix LU_;
        private DoubleMatrix U_;
        private DoubleMatrix P_;
        private DoubleMatrix L_;

        private double oneNorm_;
        private double infNorm_;

        private int info_;
        private int[] ipvt_;
        #endregion

        #region ICloneable Members

        /// <summary>
        /// Creates a deep copy of the object.
        /// </summary>
        /// <returns>A deep copy.</returns>
        public object Clone()
        {
            // The private constructor skips factoring. L_, U_ and P_ are not copied, so the clone
            // rebuilds them lazily from its own LU_.
            DoubleLUFact luf = new DoubleLUFact(); // Calling private constructor.
            luf.LU_ = (DoubleMatrix)this.LU_.Clone();

            luf.ipvt_ = new int[this.ipvt_.Length];
            Array.Copy(this.ipvt_, luf.ipvt_, this.ipvt_.Length);

            luf.oneNorm_ = this.oneNorm_;
            luf.infNorm_ = this.infNorm_;
            luf.info_ = this.info_;

            return luf;
        }

        #endregion

        /// <summary>
        /// Calculates the condition number of a square matrix.
        /// </summary>
        /// <remarks>
        /// The condition number is right only for matrices that represent linear transformations
        /// among finite-dimensional metric vector spaces. The definition of the
        /// condition number has been extended to rectangular matrices and non-linear
        /// maps between infinite-dimensional normed vector spaces (such as a partial
        /// differential operator).
        /// 
        /// The values returned by the condition number is an estimate of the number
        /// of decimal digits that will be lost when solving a linear system with the
        /// matrix.  One can expect to lose as many decimal places of accuracy as the
        /// conditional number, with a maximum of a total loss of all digits.
        /// </remarks>
        /// <param name="norm">
        /// Indicates which matrix norm to use in the condition number calculation.
        /// </param>
        /// <param name="estimate">
        /// True if the condition number is to be calculated using an approximaton
        /// algorithm.  If false, it will be calculated directly using the inverse
        /// matrix.
        /// </param>
        /// <returns>The condition number of the matrix.</returns>
        public double ConditionNumber( NormType norm, bool estimate )
        {
            // The condition number is only defined here for square factorizations.
            if (LU_.Rows != LU_.Cols)
                throw new MatrixNotSquareException("Matrix determinant", LU_.Rows, LU_.Cols);

            int n = LU_.Rows;

            // For details on these two calls, see the Basic Linear Algebra Subroutines (BLAS)
            // Regerence Guide at http://www.netlib.org/blas/blasqr.html.

            double cond = 0;

            // The nested if/else has no braces, and each else binds to the nearest if. The result
            // is the reciprocal condition 1/(||A||·||A⁻¹||). The identity gives 1, values near 0
            // mean ill-conditioned, and a singular matrix gives exactly 0 on the direct path.
            if (norm == NormType.OneNorm)
                if (!estimate)
                    if (IsSingular)
                        cond = 0;
                    else
                        cond = 1 / (oneNorm_ * Inverse().OneNorm());
                else
                    cond = DotNetBlas.LUCond((sbyte)'1', n, oneNorm_, LU_.DataBlock, n);
            else
                if (norm == NormType.InfinityNorm)
                if (!estimate)
                    if (IsSingular)
                        cond = 0;
                    else
                        cond = 1 / (infNorm_ * Inverse().InfinityNorm());
                else
                    cond = DotNetBlas.LUCond((sbyte)'I', n, infNorm_, LU_.DataBlock, n);
            else
                throw new NMathException("Unknown norm type in DoubleMatrix::ConditionNumber");

            return cond;
        }

        /// <summary>
        /// Computes the determinant of the factored matrix.
        /// </summary>
        /// <returns>A <c>double</c> with the determinant.</returns>
        public double Determinant()
        {
            if (LU_.Cols != LU_.Rows)
                throw new MatrixNotSquareException("Matrix determinant", LU_.Rows, LU_.Cols);

            if (IsSingular)
                return 0;

            // Each pivot entry that differs from its own index is one row swap, and each swap
            // flips the sign of the determinant. For example, pivots {1,1,2} have one swap, so the
            // sign is -1.
            int detType = 1;
            for (int i = 0; i < ipvt_.Length; i++)
                if (i != ipvt_[i]) 
                    detType = -detType;

            // The determinant of a unit-lower L times U is the product of U's diagonal, up to the
            // sign of the permutation.
            return detType * NMathFunctions.Product( LU_.Diagonal() );
        }

        /// <summary>
        /// Performs a LU Factorization.
        /// </summary>
        /// <param name="A">The matrix to factor.</param>
        public void Factor( DoubleMatrix A )
        {
            // The factorization overwrites its input in place, so it runs on a clone of A.
            this.LU_ = (DoubleMatrix)A.Clone();

            // The pivot array gets max(rows, cols) entries. For a 3x5 matrix that is 5.
            int pivotSize = (A.Rows > A.Cols) ? A.Rows : A.Cols;
            ipvt_ = new int[pivotSize];

            info_ = DotNetBlas.LUFactorization(LU_.Rows, LU_.Cols,
                                               LU_.DataBlock, ipvt_);

            // A negative code gives the position of the argument the routine rejected. Its
            // absolute value goes into the message.
            if (info_ < 0)
            {
                string msg = String.Format(
                    "Invalid parameter in call to " +
                    "DotNetBlas.DoubleLUFactorizaion: {0}", -info_);

                throw new NMathException(msg);
            }

            this.oneNorm_ = A.OneNorm();
            this.infNorm_ = A.InfinityNorm();

            // Drop the cached components so they are rebuilt from the new LU_ instead of the
            // previous factorization.
            P_ = null;
            L_ = null;
            U_ = null;
        }


        /// <summary>
        /// Calculates the inverse of the factorized matrix.
        /// </summary>
        /// <returns>The inverse of the factorized matrix.</returns>
        public DoubleMatrix Inverse()
        {
            int N = LU_.Rows;
            if (LU_.Cols != N)
                throw new MatrixNotSquareException("Matrix inversion", N, LU_.Cols);
            if ( this.IsSingular )
                throw new SingularMatrixException("Attempted to invert a singular matrix.");

            // The inverse is formed in place, so it works on a copy. That keeps LU_ reusable for
            // further solves.
            DoubleMatrix retMatrix = (DoubleMatrix)this.LU_.Clone();

            int info = DotNetBlas.LUInverse(N, retMatrix.DataBlock, retMatrix.Rows, ipvt_);
            if (info < 0)
            {
                string msg = String.Format(
                    "Invalid parameter in call to " +
                    "DotNetBlas.LUInverse: {0}", -info);

                throw new NMathException(msg);
            }

            return retMatrix;
        }

        /// <summary>
        /// Returns the solution of the linear system defined by the factorized matrix and <paramref name="b"/>.
        /// </summary>
        /// <param name="b">The right hand side of the system.</param>
        /// <returns>The solution.</returns>
        public DoubleVector Solve(DoubleVector b)
        {
            // The vector becomes an N x 1 matrix so the matrix solve does the work. Column 0 holds
            // the answer.
            DoubleMatrix tmpMatrix = new DoubleMatrix(b); // matrix with one column
            DoubleMatrix retMatrix = this.Solve(tmpMatrix);

            return retMatrix.Col(0);
        }

        /// <summary>
        /// Returns the solution of the linear system defined by the factorized matrix and <paramref name="B"/>.
        /// </summary>
        /// <param name="B">The right hand side of the system.</param>
        /// <returns>The solution.</returns>
        public DoubleMatrix Solve( DoubleMatrix B )
        {
            int N = LU_.Rows;
            if (LU_.Cols != N)
                throw new MatrixNotSquareException("Linear solve", N, LU_.Cols);
            if ( this.IsSingular )
                throw new SingularMatrixException("Attempted linear solve with singular matrix.");
            if (N != B.Rows)
                throw new MismatchedSizeException("Linear solve", N, B.Rows);

            // The solve overwrites the right-hand side with the solution, so B is cloned to leave
            // the caller's data unchanged.
            DoubleMatrix retMatrix = (DoubleMatrix)B.Clone();

            // LU_ is square here, so N serves as both its order and its leading dimension.
            int info = DotNetBlas.LUSolve(N, retMatrix.Cols, LU_.DataBlock, N,
                                          ipvt_, retMatrix.DataBlock, retMatrix.Rows);
            if (info < 0)
            {
                string msg = String.Format(
                    "Invalid parameter in call to " +
                    "DotNetBlas.LUSolve: {0}", -info);

                throw new NMathException(msg);
            }

            return retMatrix;
        }
    }
}
