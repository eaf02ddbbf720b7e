namespace CenterSpace.NMath.Core
{
    using System;
    using CenterSpace.NMath.Kernel;

    /// <summary>
    /// LU factorization of a FloatComplexMatrix.
    /// </summary>
    /// <remarks>
    /// The factorization is computed with partial pivoting.  It can be used
    /// to solve linear systems, compute the inverse, the determinant, and
    /// the condition number of the factored matrix.
    /// </remarks>
    [Serializable]
    public class FloatComplexLUFact : ICloneable
    {
        /// <name>Serialization</name>

        private const string PivotsName    = "Pivots";
        private const string InfoName      = "Info";
        private const string OneNormName   = "OneNorm";
        private const string InfNormName   = "InfNorm";
        private FloatComplexMatrix LU_;
        private FloatComplexMatrix U_;
        private FloatComplexMatrix P_;
        private FloatComplexMatrix L_;
        private float oneNorm_;
        private float infNorm_;
        private int     info_;
        private int[]   ipvt_;

        #region Constructors

        /// <name>Constructors</name>
        /// <summary>
        /// Constructs the LU factorization of the given matrix.
        /// </summary>
        /// <param name="A">
        /// The matrix to factor.
        /// </param>
        public FloatComplexLUFact( FloatComplexMatrix A )
        {
            // Factor also records the one- and infinity-norms of A, so these two lines recompute
            // values Factor has already stored; the exact condition number divides by them.
            Factor( A );
            oneNorm_ = A.OneNorm();
            infNorm_ = A.InfinityNorm();
        }

        /// <summary>
        /// When computeConditionNumber is false the norms are set to -1 after Factor has stored
        /// them. This marks them unusable, and ConditionNumber would then return a negative or
        /// meaningless reciprocal rather than throwing.
        /// </summary>
        internal FloatComplexLUFact( FloatComplexMatrix A, bool computeConditionNumber )
        {
            Factor( A );
            if ( computeConditionNumber )
            {
                oneNorm_ = A.OneNorm();
                infNorm_ = A.InfinityNorm();
                return;
            }
            oneNorm_ = -1;
            infNorm_ = -1;
        }

        /// <summary>
        /// Used only by Clone, which fills every field itself. L_, U_ and P_ stay null and are
        /// rebuilt lazily from LU_ on first access.
        /// </summary>
        private FloatComplexLUFact()
        {
        }

        #endregion

        /// <summary>
        /// The pivot indices of the factorization.
        /// </summary>
        public int[] Pivots
        {
            get
            {
                return ipvt_;
            }
        }

        /// <summary>
        /// The number of rows in the factored matrix.
        /// </summary>
        public int Rows
        {
            get
            {
                return LU_.Rows;
            }
        }

        /// <summary>
        /// The number of columns in the factored matrix.
        /// </summary>
        public int Cols
        {
            get
            {
                return LU_.Cols;
            }
        }

        /// <summary>
        /// The unit lower triangular factor.
        /// </summary>
        public FloatComplexMatrix L
        {
            get
            {
                // The cast to object forces a reference comparison, so any == operator overloaded
                // on the matrix type is bypassed. L is built once and cached until Factor clears
                // it.
                if ( (object) L_ == null )
                {
                    // L is square with Rows x Rows elements and a unit diagonal. The multipliers
                    // below the diagonal come from the strictly lower part of the packed LU_
                    // storage.
                    L_ = new FloatComplexMatrix( LU_.Rows, LU_.Rows );
                    L_.Diagonal().Set( Slice.All, new FloatComplex( 1, 0 ) );
                    for ( int i = 1; i < LU_.Rows; i++ )
                    {
                        L_.Diagonal( -i )[ Slice.All ] = LU_.Diagonal( -i );
                    }
                }
                return L_;
            }
        }

        /// <summary>
        /// The upper triangular factor.
        /// </summary>
        public FloatComplexMatrix U
        {
            get
            {
                if ( (object) U_ == null )
                {
                    // U has the same shape as the factored matrix. It takes the main diagonal and
                    // every superdiagonal up to Cols-1 from the packed LU_ storage.
                    U_ = new FloatComplexMatrix( LU_.Rows, LU_.Cols );
                    for ( int i = 0; i < LU_.Cols; i++ )
                    {
                        U_.Diagonal( i )[ Slice.All ] = LU_.Diagonal( i );
                    }
                }
                return U_;
            }
        }

        /// <summary>
        /// The permutation matrix.
        /// </summary>
        public FloatComplexMatrix P
        {
            get
            {
                if ( (object) P_ == null )
                {
                    // P is built by applying the recorded row interchanges in order to an identity
                    // matrix.
                    P_ = new FloatComplexMatrix( LU_.Rows, LU_.Rows );
                    P_.Diagonal().Set( Slice.All, new FloatComplex( 1, 0 ) );
                    // The row is copied into a separate vector first, because both of the next two
                    // assignments write rows of P_ itself.
                    FloatComplexVector row = new FloatComplexVector( P_.Cols );
                    for ( int i = 0; i < ipvt_.Length; i++ )
                    {
                        row[ Slice.All ] = P_.Row( i );
                        P_.Row( i )[ Slice.All ] = P_.Row( ipvt_[i] );
                        P_.Row( ipvt_[i] )[ Slice.All ] = row;
                    }
                }
                return P_;
            }
        }

        /// <summary>
        /// True if the factored matrix is singular.
        /// </summary>
        public bool IsSingular
        {
            get
            {
                // A positive info_ from the factorization marks an exactly zero pivot, which means
                // a singular matrix. A negative info_ never reaches here, because Factor throws on
                // it.
                return info_ > 0;
            }
        }

        /// <summary>
        /// True if the factored matrix is not singular.
        /// </summary>
        public bool IsGood
        {
            get
            {
                return !IsSingular;
            }
        }

        /// <name>Cloning</name>
        public object Clone()
        {
            // The cached L_, U_ and P_ are not copied. The clone rebuilds them from its own LU_
            // when they are first requested.
            FloatComplexLUFact newobj = new FloatComplexLUFact();

            newobj.LU_       = (FloatComplexMatrix) LU_.Clone();
            newobj.ipvt_     = new int[ ipvt_.Length ];
            Array.Copy( ipvt_, newobj.ipvt_, ipvt_.Length );
            newobj.oneNorm_  = oneNorm_;
            newobj.infNorm_  = infNorm_;
            newobj.info_     = info_;

            return newobj;
        }

        /// <summary>
        /// Computes the reciprocal of the condition number of the factored matrix
        /// in the given norm, either exactly or as an estimate.
        /// </summary>
        public float ConditionNumber( NormType norm, bool estimate )
        {
            // The condition number is only defined for square matrices. The exception text says
            // "Matrix determinant", but the check guards ConditionNumber.
            if ( LU_.Rows != LU_.Cols )
            {
                throw new MatrixNotSquareException( "Matrix determinant", LU_.Rows, LU_.Cols );
            }

            int n = LU_.Rows;
            // The result is a reciprocal condition number. It is near 1 for a well-conditioned
            // matrix and 0 for a singular one. For example, a norm of 4 and an inverse norm of 0.5
            // give 1/(4*0.5) = 0.5.
            float rcond = 0;

            if ( norm == NormType.OneNorm )
            {
                if ( !estimate )
                {
                    if ( IsSingular )
                    {
                        rcond = 0;
                    }
                    else
                    {
                        // The exact path forms the full inverse, which is far more costly than the
                        // estimate. The singular check above is needed because Inverse throws on a
                        // singular matrix.
                        rcond = 1 / ( oneNorm_ * Inverse().OneNorm() );
                    }
                }
                else
                {
                    // The estimate works directly on the packed factors and the stored norm. The
                    // character selects the norm passed to the routine.
                    rcond = DotNetBlas.LUCond( (sbyte) '1', n, oneNorm_, LU_.DataBlock, n );
                }
            }
            else if ( norm == NormType.InfinityNorm )
            {
                if ( !estimate )
                {
                    if ( IsSingular )
                    {
                        rcond = 0;
                    }
                    else
                    {
                        rcond = 1 / ( infNorm_ * Inverse().InfinityNorm() );
                    }
                }
                else
                {
                    rcond = DotNetBlas.LUCond( (sbyte) 'I', n, infNorm_, LU_.DataBlock, n );
                }
            }
            else
            {
                throw new NMathException( "Unknown norm type in FloatComplexMatrix::ConditionNumber" );
            }

            return rcond;
        }

        /// <summary>
        /// Computes the determinant of the factored matrix.
        /// </summary>
        public FloatComplex Determinant()
        {
            if ( LU_.Cols != LU_.Rows )
            {
                throw new MatrixNotSquareException( "Matrix determinant", LU_.Rows, LU_.Cols );
            }

            if ( IsSingular )
            {
                return new FloatComplex( 0, 0 );
            }

            int sign = 1;
            // Every entry where ipvt_[i] differs from i is one row interchange, and each
            // interchange flips the sign of the determinant.
            for ( int i = 0; i < ipvt_.Length; i++ )
            {
                if ( i != ipvt_[i] )
                {
                    sign = -sign;
                }
            }

            // The determinant is the signed product of U's diagonal, since L has a unit diagonal.
            // For example, a diagonal of (2, 3) with one interchange gives -6.
            return (float) sign * NMathFunctions.Product( LU_.Diagonal() );
        }

        /// <summary>
        /// Computes the LU factorization of the given matrix.
        /// </summary>
        public void Factor( FloatComplexMatrix A )
        {
            // A is cloned so the factorization can overwrite LU_ in place without changing the
            // caller's matrix.
            LU_ = (FloatComplexMatrix) A.Clone();
            // The pivot array is sized to the smaller dimension, one entry per elimination step,
            // so both tall and wide matrices fit.
            int size = ( A.Rows < A.Cols ) ? A.Rows : A.Cols;
            ipvt_ = new int[ size ];

            info_ = DotNetBlas.LUFactorization( LU_.Rows, LU_.Cols, LU_.DataBlock, ipvt_ );

            // A negative info_ means argument number -info_ was invalid. It is reported as an
            // exception rather than stored as a singular result.
            if ( info_ < 0 )
            {
                string msg = String.Format(
                    "Invalid parameter in call to DotNetBlas.FloatComplexFactorizaion: {0}", -info_ );
                throw new NMathException( msg );
            }

            oneNorm_ = A.OneNorm();
            infNorm_ = A.InfinityNorm();
            // The cached L, U and P belong to any previous factorization, so they are cleared here
            // to be rebuilt from the new LU_.
            P_ = null;
            L_ = null;
            U_ = null;
        }

        /// <summary>
        /// Computes the inverse of the factored matrix.
        /// </summary>
        public FloatComplexMatrix Inverse()
        {
            int n = LU_.Rows;
            if ( LU_.Cols != n )
            {
                throw new MatrixNotSquareException( "Matrix inversion", n, LU_.Cols );
            }

            if ( IsSingular )
            {
                throw new SingularMatrixException( "Attempted to invert a singular matrix." );
            }

            // The inversion overwrites its input, so it runs on a copy and the stored factors stay
            // reusable.
            FloatComplexMatrix inv = (FloatComplexMatrix) LU_.Clone();
            int info = DotNetBlas.LUInverse( n, inv.DataBlock, inv.Rows, ipvt_ );

            if ( info < 0 )
            {
                string msg = String.Format(
                    "Invalid parameter in call to DotNetBlas.LUInverse: {0}", -info );
                throw new NMathException( msg );
            }

            return inv;
        }

        /// <summary>
        /// Solves the linear system A*X = B for each column of B.
        /// </summary>
        public FloatComplexMatrix Solve( FloatComplexMatrix B )
        {
            int n = LU_.Rows;
            if ( LU_.Cols != n )
            {
                throw new MatrixNotSquareException( "Linear solve", n, LU_.Cols );
            }

            if ( IsSingular )
            {
                throw new SingularMatrixException( "Attempted linear solve with singular matrix." );
            }

            if ( n != B.Rows )
            {
                throw new MismatchedSizeException( "Linear solve", n, B.Rows );
            }

            // The solve overwrites its right-hand side with the solution, so B is copied first and
            // the caller's B is left unchanged.
            FloatComplexMatrix X = (FloatComplexMatrix) B.Clone();
            int info = DotNetBlas.LUSolve( n, X.Cols, LU_.DataBlock, n, ipvt_, X.DataBlock, X.Rows );

            if ( info < 0 )
            {
                string msg = String.Format(
                    "Invalid parameter in call to DotNetBlas.LUSolve: {0}", -info );
                throw new NMathException( msg );
            }

            return X;
        }

        /// <summary>
        /// Solves the linear system A*x = b.
        /// </summary>
        public FloatComplexVector Solve( FloatComplexVector b )
        {
            // The vector becomes a single-column matrix, so the matrix solve applies and column 0
            // of the result is x.
            FloatComplexMatrix B = new FloatComplexMatrix( b );
            FloatComplexMatrix X = Solve( B );
            return X.Col( 0 );
        }
    }
}
