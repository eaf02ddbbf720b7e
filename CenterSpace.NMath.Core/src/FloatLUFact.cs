using System;

using CenterSpace.NMath.Kernel;

namespace CenterSpace.NMath.Core
{
    /// <summary>
    /// A <c>class</c> that represents the LU factorization of a rectangular, single precision
    /// real (L &amp; U) factored matix.
    /// </summary>
    /// <remarks>
    /// The single precision twin of <see cref="DoubleLUFact"/>. The factorization is computed
    /// with partial pivoting and can be used to solve linear systems, compute the inverse, the
    /// determinant and the condition number of the factored matrix.
    /// </remarks>
    [Serializable]
    public class FloatLUFact
    {
        /// <summary>Used by functions that need the norms, but not the
        /// condition number</summary>
        internal FloatLUFact(FloatMatrix A, bool computeConditionNumber)
        {
            Factor(A);

            // Norms are kept only when a condition number may be asked for later.
            if (computeConditionNumber)
            {
                this.oneNorm_ = OneNorm(A);
                this.infNorm_ = A.InfinityNorm();
            }
            else
            {
                this.oneNorm_ = -1; // set these to negatives because,
                this.infNorm_ = -1; // by definition, they must be positive
            }
        }

        #region Private Members

        private FloatMatrix LU_;

        private float oneNorm_;
        private float infNorm_;

        private int info_;
        private int[] ipvt_;

        /// <summary>
        /// <c>true</c> if the factorization found an exactly zero pivot.
        /// </summary>
        private bool IsSingular
        {
            get { return info_ > 0; }
        }

        /// <summary>
        /// The one-norm (largest column sum) of A, which is the infinity-norm of its transpose.
        /// </summary>
        private static float OneNorm(FloatMatrix A)
        {
            return A.Transpose().InfinityNorm();
        }
        #endregion

        /// <summary>
        /// Calculates the reciprocal condition number of a square matrix.
        /// </summary>
        /// <param name="norm">
        /// Indicates which matrix norm to use in the condition number calculation.
        /// </param>
        /// <param name="estimate">
        /// True if the condition number is to be calculated using an approximaton
        /// algorithm.  If false, it will be calculated directly using the inverse
        /// matrix.
        /// </param>
        /// <returns>The condition number of the matrix.</returns>
        public float ConditionNumber( NormType norm, bool estimate )
        {
            if (LU_.Rows != LU_.Cols)
                throw new MatrixNotSquareException("Matrix determinant", LU_.Rows, LU_.Cols);

            int n = LU_.Rows;

            float cond = 0;

            if (norm == NormType.OneNorm)
            {
                if (!estimate)
                    cond = IsSingular ? 0 : 1 / (oneNorm_ * OneNorm(Inverse()));
                else
                    cond = DotNetBlas.LUCond((sbyte)'1', n, oneNorm_, LU_.DataBlock, n);
            }
            else if (norm == NormType.InfinityNorm)
            {
                if (!estimate)
                    cond = IsSingular ? 0 : 1 / (infNorm_ * Inverse().InfinityNorm());
                else
                    cond = DotNetBlas.LUCond((sbyte)'I', n, infNorm_, LU_.DataBlock, n);
            }
            else
                throw new NMathException("Unknown norm type in FloatMatrix::ConditionNumber");

            return cond;
        }

        /// <summary>
        /// Computes the determinant of the factored matrix.
        /// </summary>
        /// <returns>A <c>float</c> with the determinant.</returns>
        public float Determinant()
        {
            if (LU_.Cols != LU_.Rows)
                throw new MatrixNotSquareException("Matrix determinant", LU_.Rows, LU_.Cols);

            if (IsSingular)
                return 0;

            // Each pivot entry that differs from its own index is one row swap.
            int detType = 1;
            for (int i = 0; i < ipvt_.Length; i++)
                if (i != ipvt_[i]) 
                    detType = -detType;

            return detType * NMathFunctions.Product( LU_.Diagonal() );
        }

        /// <summary>
        /// Performs a LU Factorization.
        /// </summary>
        /// <param name="A">The matrix to factor.</param>
        private void Factor( FloatMatrix A )
        {
            // The factorization overwrites its input in place, so it runs on a clone of A.
            this.LU_ = (FloatMatrix)A.Clone();

            int pivotSize = (A.Rows > A.Cols) ? A.Rows : A.Cols;
            ipvt_ = new int[pivotSize];

            info_ = DotNetBlas.LUFactorization(LU_.Rows, LU_.Cols,
                                               LU_.DataBlock, ipvt_);

            if (info_ < 0)
            {
                string msg = String.Format(
                    "Invalid parameter in call to " +
                    "DotNetBlas.FloatLUFactorizaion: {0}", -info_);

                throw new NMathException(msg);
            }
        }

        /// <summary>
        /// Calculates the inverse of the factorized matrix.
        /// </summary>
        /// <returns>The inverse of the factorized matrix.</returns>
        public FloatMatrix Inverse()
        {
            int N = LU_.Rows;
            if (LU_.Cols != N)
                throw new MatrixNotSquareException("Matrix inversion", N, LU_.Cols);
            if ( this.IsSingular )
                throw new SingularMatrixException("Attempted to invert a singular matrix.");

            FloatMatrix retMatrix = (FloatMatrix)this.LU_.Clone();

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
        public FloatVector Solve(FloatVector b)
        {
            FloatMatrix tmpMatrix = new FloatMatrix(b.Length, 1); // matrix with one column
            tmpMatrix.Col(0)[Slice.All] = b;
            FloatMatrix retMatrix = this.Solve(tmpMatrix);

            return retMatrix.Col(0);
        }

        /// <summary>
        /// Returns the solution of the linear system defined by the factorized matrix and <paramref name="B"/>.
        /// </summary>
        /// <param name="B">The right hand side of the system.</param>
        /// <returns>The solution.</returns>
        public FloatMatrix Solve( FloatMatrix B )
        {
            int N = LU_.Rows;
            if (LU_.Cols != N)
                throw new MatrixNotSquareException("Linear solve", N, LU_.Cols);
            if ( this.IsSingular )
                throw new SingularMatrixException("Attempted linear solve with singular matrix.");
            if (N != B.Rows)
                throw new MismatchedSizeException("Linear solve", N, B.Rows);

            FloatMatrix retMatrix = (FloatMatrix)B.Clone();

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
