using System;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats {

  /// <summary>
  /// Class to perform principal components analysis using floats.
  /// </summary>
  [Serializable]
  public class FloatPCA : ICloneable {

    private static bool DEFAULT_CENTER = true;
    private static bool DEFAULT_SCALE = false;

    private FloatMatrix x_;  // the data matrix
    private FloatMatrix v_;  // the right singular vectors of X
    private FloatVector d_;  // the singular values of X
    private bool center_;
    private bool scale_;
    private FloatVector means_;
    private FloatVector norms_;

    // no public default constructor
    private FloatPCA() {  }


    /// <summary>
    /// Calculates principal components from the data matrix
    /// using default settings.
    /// </summary>
    public FloatPCA( FloatMatrix data )
      : this( data, DEFAULT_CENTER, DEFAULT_SCALE, true ) { }


    /// <summary>
    /// Calculates principal components from the data matrix.
    /// </summary>
    public FloatPCA( FloatMatrix data, bool center, bool scale )
      : this( data, center, scale, true ) { }


    /// <summary>
    /// Calculate the principal components.
    /// </summary>
    private FloatPCA( FloatMatrix data, bool center, bool scale, bool clone ) {
      // Both public constructors pass true, so the caller's matrix is never centered or scaled in
      // place.
      if ( clone ) {
        x_ = (FloatMatrix) data.Clone();
      }
      else {
        x_ = data;
      }

      center_ = center;
      // Means are taken before centering, so they describe the data as passed in.
      means_ = NMathFunctions.Mean( x_ );
      if ( center_ ) CenterColumns();

      scale_ = scale;
      // Computed after centering, so when centering is on these are the norms of the centered
      // columns.
      norms_ = NMathFunctions.Sqrt( NMathFunctions.Sum( x_ * x_ ) );
      // Scaling divides each column by its norm, giving every column unit sum of squares.
      if ( scale_ ) ScaleColumns();

      // Compute the SVD decomposition.
      FloatSVDecomp svd = new FloatSVDecomp( x_ );

      // The right singular vectors are the loadings, and the singular values drive all variance
      // figures.
      v_ = svd.RightVectors;
      d_ = svd.SingularValues;
    }


    /// <summary>
    /// The original data matrix.
    /// </summary>
    public FloatMatrix Data { get { return x_; } }

    /// <summary>
    /// Returns the number of observations (rows) in the original data.
    /// </summary>
    public int NumberOfObservations { get { return x_.Rows; } }

    /// <summary>
    /// Returns the number of variables (columns) in the original data.
    /// </summary>
    public int NumberOfVariables { get { return x_.Cols; } }

    /// <summary>
    /// Returns true if the data before computing principal components
    /// was centered (each column had its mean subtracted).
    /// </summary>
    public bool IsCentered { get { return center_; } }

    /// <summary>
    /// Returns true if the data before computing principal components
    /// was scaled (each column was divided by the square root of
    /// it's sum of squares).
    /// </summary>
    public bool IsScaled { get { return scale_; } }

    /// <summary>
    /// Returns the mean of each column of the original data matrix.
    /// </summary>
    public FloatVector Means { get { return means_; } }

    /// <summary>
    /// Returns the square root of the sum of squares of each column
    /// of the original data matrix.
    /// </summary>
    public FloatVector Norms { get { return norms_; } }

    /// <summary>
    /// Returns a matrix whose columns contain the principal components loadings
    /// vectors.
    /// </summary>
    public FloatMatrix Loadings {
      get {
        return v_;
      }
    }

    /// <summary>
    /// Returns the matrix of principal component scores.
    /// </summary>
    public FloatMatrix Scores {
      get {
        if ( scale_ ) {
          // Scaled columns have unit sum of squares, so multiplying by sqrt(rows - 1) restores the
          // per-observation scale.
          return NMathFunctions.Product( x_, v_ ) *
                 (float) Math.Sqrt( x_.Rows - 1 );
        }
        else {
          return NMathFunctions.Product( x_, v_ );
        }
      }
    }

    /// <summary>
    /// Returns the Principal Component Eigenvalues.
    /// </summary>
    public FloatVector Eigenvalues {
      get {
        // Squares the deviations; the deviation 2 above gives an eigenvalue of 4.
        return NMathFunctions.Pow( StandardDeviations, 2.0F );
      }
    }

    /// <summary>
    /// Returns the Principal Component Standard Deviations.
    /// </summary>
    public FloatVector StandardDeviations {
      get {
        // Scaled data already has unit sum of squares per column, so the singular values are used
        // as they are.
        if ( scale_ ) {
          return d_;
        }
        else {
          // Unscaled, a singular value of 4 over 5 rows gives a deviation of 4 / sqrt(4) = 2.
          return d_ / (float) Math.Sqrt( x_.Rows - 1 );
        }
      }
    }

    /// <summary>
    /// Returns the proportion of variance contributed by each Principal Component.
    /// </summary>
    public FloatVector VarianceProportions {
      get {
        // Singular values of 3 and 4 give squares 9 and 16, so proportions 0.36 and 0.64.
        FloatVector tsq = NMathFunctions.Pow( d_, 2.0F );  // vector of sigma^2
        return tsq / NMathFunctions.Sum( tsq );  // normalized version
      }
    }

    /// <summary>
    /// Returns the cumulative proportion of variance contributed by the
    /// Principal Components.
    /// </summary>
    public FloatVector CumulativeVarianceProportions {
      get {
        return NMathFunctions.CumulativeSum( VarianceProportions );
      }
    }

    /// <summary>
    /// Returns the i-th Principal Component loading vector.
    /// </summary>
    public FloatVector this[int index] {
      get {
        // The bound is the column count of the data, which is also the column count of the
        // loadings.
        if ( index < 0 || index >= NumberOfVariables ) {
          throw new InvalidArgumentException("Principal component number out of range.");
        }
        return v_.Col( index );
      }
    }

    /// <summary>
    /// Deep copy.
    /// </summary>
    public object Clone() {
      FloatPCA clone = new FloatPCA();
      // Every matrix and vector is cloned, so the copy shares no storage with this instance.
      clone.x_ = (FloatMatrix) x_.Clone();
      clone.v_ = (FloatMatrix) v_.Clone();
      clone.d_ = (FloatVector) d_.Clone();
      clone.center_ = center_;
      clone.scale_ = scale_;
      clone.means_ = (FloatVector) means_.Clone();
      clone.norms_ = (FloatVector) norms_.Clone();

      return clone;
    }

    /// <summary>
    /// Returns the number of principal components whose cumulative variance
    /// proportion is >= the specified threshold.
    /// </summary>
    /// <param name="varianceProportion">number between 0 and 1</param>
    public int Threshold( double varianceProportion ) {
      if ( varianceProportion < 0 || varianceProportion > 1 ) {
        throw new InvalidArgumentException( "Variance proportion in PCA must be between 0 and 1." );
      }
      int n = 0;
      // With cumulative proportions 0.6, 0.9 and 1.0 and a threshold of 0.85, the loop stops at n
      // = 1 and 2 is returned.
      while ( n < CumulativeVarianceProportions.Length - 1 &&
               CumulativeVarianceProportions[n] < varianceProportion ) {
        n++;
      }
      // If n is zero then the specified variance was low enough that
      // all of the variance will still be present in the reduced data
      // matrix.  In that case we want to return at least one principal
      // component.
      return n + 1;
    }


    /// <summary>
    /// Uses the means stored beforehand, so it must run after means_ is computed.
    /// </summary>
    private void CenterColumns() {
      for ( int i = 0; i < x_.Rows; i++ ) {
        for ( int j = 0; j < x_.Cols; j++ ) {
          x_[i, j] -= means_[j];
        }
      }
    }

    /// <summary>
    /// Must run after norms_ is computed from the centered data.
    /// </summary>
    private void ScaleColumns() {
      for ( int i = 0; i < x_.Rows; i++ ) {
        for ( int j = 0; j < x_.Cols; j++ ) {
          x_[i, j] /= norms_[j];
        }
      }
    }

  } // class FloatPCA


}
