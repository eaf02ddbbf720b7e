using System;

using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
    /// <summary>
    /// Determines the parameters for a general linear model using
    /// singular value decomposition (SVD).
    /// </summary>
    [Serializable]
    public class SVDRegressionCalculation : IRegressionCalculation, ICloneable
    {
        #region Implementation

        #region Serialization

        private const string SolutionName = "Solution";
        private const string SVDecompName = "SVDecomp";
        private const string ToleranceName = "Tolerance";

        #endregion

        /// <summary>
        /// Starts empty so Clone can test its length before any Solve call has run.
        /// </summary>
        DoubleVector soln_ = new DoubleVector( 0 );
        DoubleSVDecomp decomp_;
        double tolerance_;

        #endregion

        #region Construction


        /// <summary>
        /// Constructs an SVDRegressionCalculation.
        /// </summary>
        /// <remarks> 
        /// The tolerance defaults to zero. Choosing an appropriate tolerance is a
        /// trade off between suppressing noise in the data, and losing information.
        /// Truncation means that the actual data, as much as possible, is fit, and components of
        /// the regression matrix that are close to linear dependence are suppressed.
        /// Suppression does not mean that those elements are forced to zero, rather the subspace
        /// of the observation space that is in that direction is suppressed.
        /// </remarks>
        public SVDRegressionCalculation()
        {
            decomp_ = new DoubleSVDecomp();
        }

        /// <summary>
        /// Constructs and Solves an SVD Least squares decomposition.
        /// </summary>
        /// <param name="A">A double matrix - the preconditioned model parameters.</param>
        /// <remarks>
        /// A, the model parameter matrix, should be preconditioned.  I.e. the first column
        /// should be all ones, and the remaining columns transformed so that their extremal values
        /// are -1 and 1 for least squares problems.
        /// The tolerance defaults to zero. Choosing an appropriate tolerance is a
        /// trade off between suppressing noise in the data, and losing information.
        /// Truncation means that the actual data, as much as possible, is fit, and components of
        /// the regression matrix that are close to linear dependence are suppressed.
        /// Suppression does not mean that those elements are forced to zero, rather the subspace
        /// of the observation space that is in that direction is suppressed.
        /// </remarks>
        public SVDRegressionCalculation( DoubleMatrix A )
        {
            // tolerance_ is still zero here, so Factor applies no truncation.
            Factor( A, tolerance_ );
        }

        /// <summary>
        /// Constructs and Solves an SVD Least squares decomposition.
        /// </summary>
        /// <param name="A">A double matrix - the preconditioned model parameters.</param>
        /// <param name="tolerance">Optional tolerance parameter.</param>
        /// <remarks>
        /// A, the model parameter matrix, should be preconditioned.  I.e. the first column
        /// should be all ones, and the remaining columns transformed so that their extremal values
        /// are -1 and 1 for least squares problems.
        /// Choosing an appropriate tolerance is a
        /// trade off between suppressing noise in the data, and losing information.  
        /// Truncation means that the actual data, as much as possible, is fit, and components of
        /// the regression matrix that are close to linear dependence are suppressed.
        /// Suppression does not mean that those elements are forced to zero, rather the subspace
        /// of the observation space that is in that direction is suppressed.
        /// </remarks>
        public SVDRegressionCalculation( DoubleMatrix A,
                                         double tolerance )
        {
            tolerance_ = tolerance;
            Factor( A, tolerance );
        }

        /// <summary>
        /// Gets the number of rows in the model.
        /// </summary>
        /// <returns>The number of observations in the model.</returns>
        public int Rows
        {
            get
            {
                return decomp_.Rows;
            }
        }


        /// <summary>
        /// Gets the number of columns (i.e. effects) in the model.
        /// </summary>
        /// <returns>The number of columns in the model.</returns>
        public int Cols
        {
            get
            {
                return decomp_.Cols;
            }
        }

        /// <summary>
        /// Indicates whether rank is available.
        /// </summary>
        /// <returns> <b>true</b> if rank is available, <b>false</b> if it is not.</returns>
        /// <remarks>
        /// Rank is calculated in the case of an SVD-based regression calculation. 
        /// As a result, this property will always be true.
        /// </remarks>
        public bool RankAvailable
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Gets the rank of the model.
        /// </summary>
        /// <returns>The rank.</returns>
        /// <remarks>
        /// Rank is calculated in the case of an SVD-based regression calculation.
        /// </remarks>
        public int Rank
        {
            get
            {
                return decomp_.Rank;
            }
        }


        /// <summary>
        /// Indicates whether XTXInv is available.
        /// </summary>
        /// <returns> <b>true</b> if XTXInv is available, <b>false</b> if it is not.</returns>
        /// <remarks>
        /// XTXInv is calculated in the case of an SVD-based regression calculation. 
        /// As a result, this property will always be true.
        /// </remarks>
        public bool XTXInvAvailable
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Gets the inverse of the cross-correlation matrix (X<sup>T</sup>X)<sup>-1</sup>.
        /// </summary>
        /// <returns> The inverse of the cross-correlation matrix.</returns>
        public DoubleMatrix XTXInv
        {
            get
            {
                // The cloned right vectors are scaled column by column, so the shared
                // decomposition stays unchanged.
                DoubleMatrix mat = (DoubleMatrix)decomp_.RightVectors.Clone();

                for ( int j = 0; j < mat.Cols; j++ )
                {
                    double sv = decomp_.SingularValue( j );

                    for ( int i = 0; i < mat.Rows; i++ )
                    {
                        // Builds V times the inverse of S squared; a zero singular value gives
                        // infinity, so this is only meaningful at full rank.
                        mat[i, j] = mat[i, j] * ( 1 / ( sv * sv ) );
                    }
                }

                // V S^-2 V^T equals (A^T A)^-1 when A = U S V^T has full column rank.
                return NMathFunctions.Product( mat, decomp_.RightVectors.Transpose() );
            }
        }

        /// <summary>
        /// Indicates whether the model is good, i.e., if the parameters can be determined.
        /// </summary>
        /// <remarks>
        /// If the number of observations is less than the number of parameters in the model,
        /// or the matrix is rank deficient, this function returns <b>false</b>, otherwise it
        /// returns <b>true</b>.
        /// </remarks>
        public bool IsGood
        {
            get
            {
                // Fewer observations than columns, or a rank below the column count, means the
                // parameters are not uniquely determined.
                if ( ( Rows < Cols ) || ( Rank < Cols ) )
                    return false;
                else
                    return true;
            }
        }

        /// <summary>
        /// Set/Get tolerance.  Tolerance truncates small singular values.
        /// </summary>
        /// <remarks>
        /// Choosing an appropriate tolerance is a trade off between suppressing noise in the data, and losing information.
        /// Truncation truncates regression matrix singular values, effectively suppressing the component of the model parameter
        /// matrix corresponding to that singular value.  This means that the data is, as much as possible, fit on the subspace
        /// of the observation space corresponding to the supressed singular value.
        /// </remarks>
        public double Tolerance
        {
            get
            {
                return tolerance_;
            }
            set
            {
                tolerance_ = value;
                // Truncation applies to the current decomposition at once; a later Factor starts
                // again from an untruncated decomposition.
                decomp_.Truncate( tolerance_ );
            }
        }

        /// <summary>
        /// Returns <b>true</b> if the singular value decomposition failed to converge.    
        /// </summary>
        public bool Fail
        {
            get
            {
                return decomp_.Fail;
            }
        }

        /// <summary>
        /// Factors the model paramater matrix to prepare for SVD calculation.
        /// </summary>
        /// <param name="A">The model parameter matrix.</param>
        /// <param name="tolerance">The tolerance for truncating singular values.</param>
        /// <remarks>
        /// The matrix A, the model parameter matrix, should be preconditioned.  I.e. the first column
        /// should be all ones, and the remaining columns transformed so that their extremal values
        /// are -1 and 1 for least squares problems.  This must be called before calling <B>Solve</B>.
        /// </remarks>
        public void Factor( DoubleMatrix A,
                            double tolerance )
        {
            // Always refactors from scratch, so an earlier truncation never carries over.
            decomp_ = new DoubleSVDecomp( A );

            // Zero or negative tolerance skips truncation and also leaves the stored tolerance
            // unchanged.
            if ( tolerance > 0 )
            {
                tolerance_ = tolerance;
                decomp_.Truncate( tolerance );
            }
        }

        /// <summary>
        /// Factors the model paramater matrix to prepare for SVD calculation.
        /// </summary>
        /// <param name="A">The model parameter matrix.</param>
        /// <remarks>
        /// The matrix A, the model parameter matrix, should be preconditioned.  I.e. the first column
        /// should be all ones, and the remaining columns transformed so that their extremal values
        /// are -1 and 1 for least squares problems.  This must be called before calling <B>Solve</B>.
        /// </remarks>
        public void Factor( DoubleMatrix A )
        {
            Factor( A, tolerance_ );
        }

        /// <summary>
        /// Solves the least squares problem for the given observation vector <b>b</b>.
        /// </summary>
        /// <param name="b">The observation vector.</param>
        /// <returns> The least squares solution vector.</returns>
        /// <remarks>
        /// Before this can be called, the model must be set, and the <B>Factor</B> method must be
        /// called.
        /// 
        /// In the case that the regression matrix is non-singular, the returned vector represents
        /// the parameters for a general linear model.
        /// </remarks>
        public DoubleVector Solve( DoubleVector b )
        {
            if ( b.Length != this.Rows )
            {
                throw new MismatchedSizeException( "Solve SVD Least Squares.",
                  Rows, Cols, b.Length );
            }

            // Checking rank first prevents division by zero singular values below; truncation can
            // lower the rank and trigger this.
            if ( Rank < Cols )
            {
                throw new SingularMatrixException(
                  "Solve SVD Least squares: Matrix does not have full rank." );
            }

            // U^T b projects the observations onto the left singular vectors.
            DoubleVector utb = NMathFunctions.Product( decomp_.LeftVectors.Transpose(), b );

            // x = V (U^T b / s), divided element by element; for example, U^T b = (4, 3) with s =
            // (2, 1) gives V times (2, 3).
            soln_ = NMathFunctions.Product( decomp_.RightVectors,
                                                 utb / decomp_.SingularValues );

            return soln_;
        }

        /// <summary>
        /// Does a least squares factorization and solution in one method call.
        /// </summary>
        /// <remarks>
        /// CalculateParameters does a factorization and solution for a least squares problem via
        /// a singular value decomposition with truncation.
        /// The regression matrix <b>A</b> is decomposed using SVD, singular values are
        /// truncated, and the least squares problem is solved for a given observation vector
        /// <b>b</b>.
        /// </remarks>
        /// <param name="regressionMatrix">The regression matrix.</param>
        /// <param name="observations">The observation vector.</param>
        /// <returns> The model parameters.</returns>
        /// <exception cref="SingularMatrixException">The matrix is not of full
        /// column rank.</exception>
        public DoubleVector CalculateParameters( DoubleMatrix regressionMatrix,
                                                 DoubleVector observations )
        {
            Factor( regressionMatrix, tolerance_ );

            // Checked before solving so that convergence failure and too few rows are reported as
            // a singular matrix, not as a size error.
            if ( Fail || !IsGood )
            {
                throw new
                  SingularMatrixException( "Solve SVD Least squares: " +
                                           "Matrix does not have full rank." );
            }

            return Solve( observations );
        }

        /// <summary>
        /// Returns a deep copy of the SVDRegressionCalculation object.
        /// </summary>
        /// <returns> A deep copy of the SVDRegressionCalculation object.</returns>
        public object Clone()
        {
            SVDRegressionCalculation calc = new SVDRegressionCalculation();

            // Tolerance is copied along with the decomposition, so the truncation already in the
            // decomposition and later factorizations both carry over.
            calc.tolerance_ = tolerance_;
            calc.decomp_ = (DoubleSVDecomp)( decomp_.Clone() );

            if ( soln_.Length > 0 )
            {
                calc.soln_ = (DoubleVector)soln_.Clone();
            }
            else
            {
                calc.soln_ = new DoubleVector( 0 );
            }

            return ( calc );
        }
        #endregion
    }
}
