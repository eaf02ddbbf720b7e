using System;

using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{

/// <summary>
/// Principal comonents analysis.
/// </summary>
/// <remarks>
/// <para>
/// Computes the standard principal components analysis of a data set.
/// You supply a <see cref="DoubleMatrix"/> of observations. The
/// observations are the rows of the matrix, and the variables are the
/// columns.  A data frame may also be used.
/// </para>
/// <para>
/// You may indicate whether or not to ’<c>center’</c> (mean subtraction)
/// and/or ’<c>scale</c>’ (unit variance adjustment) the data.  The center and
/// scale values are recorded and are available in the corresponding
/// properties.  Centering affects the interpretation of the principal components.
/// Scaling is advisable when the numeric variables
/// are measured on different scales.  The default for <see cref="IsCentered"/> is true
/// and the default for <see cref="IsScaled"/> is false. PCA is done on
/// the resulting data matrix via a singular value decomposition.
/// </para>
/// </remarks>
[Serializable]
public class DoublePCA : ICloneable {

  #region Construction and Cloning

  /// <summary>
  /// Parameterless constructor used only by Clone, which fills every field itself; it leaves all
  /// fields null.
  /// </summary>
  protected DoublePCA() {
  }

  /// <summary>
  /// Constructs a <see cref="DoublePCA"/> instance from a matrix of observations.
  /// </summary>
  /// <param name="data">A <see cref="DoubleMatrix"/> of observation data.</param>
  public DoublePCA(DoubleMatrix data) : this( data, DEFAULT_CENTER, DEFAULT_SCALE, true) {
  }

  /// <summary>
  /// Constructs a <see cref="DoublePCA"/> instance from a matrix of observations.
  /// </summary>
  /// <param name="data">A <see cref="DoubleMatrix"/> of observation data.</param>
  /// <param name="center">Indicates if columns are centered.</param>
  /// <param name="scale">Indicates if columns are scaled.</param>
  public DoublePCA(DoubleMatrix data, bool center, bool scale) : this( data, center, scale, true) {
  }

  /// <summary>
  /// Constructs a <see cref="DoublePCA"/> instance from a <see cref="DataFrame"/>.
  /// </summary>
  /// <param name="data">A <see cref="DataFrame"/> of observation data.</param>
  public DoublePCA(DataFrame data) : this( data.ToDoubleMatrix(), DEFAULT_CENTER, DEFAULT_SCALE, false) {
  }

  /// <summary>
  /// Constructs a <see cref="DoublePCA"/> instance from a <see cref="DataFrame"/>.
  /// </summary>
  /// <param name="data">A <see cref="DataFrame"/> of observation data.</param>
  /// <param name="center">Indicates if columns are centered.</param>
  /// <param name="scale">Indicates if columns are scaled.</param>
  public DoublePCA(DataFrame data, bool center, bool scale) : this( data.ToDoubleMatrix(), center, scale, false) {
  }

  private DoublePCA(DoubleMatrix data, bool center, bool scale, bool clone) {
    if (clone) {
      this.x_ = (DoubleMatrix) data.Clone(); 
    }
    else {
      this.x_ = data;
    }
    center_ = center;
    // Means are taken from the raw data before centering, so Means always reports the original
    // column means even when centering is off.
    means_ = NMathFunctions.Mean(x_);
    if (center_) {
      CenterColumns();
    }
    scale_ = scale;
    // Norms are computed after centering, so with centering they are column root sums of squares
    // about the mean; for a centered column 1, -1 the norm is sqrt(2).
    norms_ = NMathFunctions.Sqrt(NMathFunctions.Sum(x_ * x_));
    if (scale_) {
      ScaleColumns();
    }
    // Only the right vectors and singular values are kept; the left vectors are not needed because
    // Scores rebuilds them as x times v.
    DoubleSVDecomp s = new DoubleSVDecomp(x_);
    v_ = s.RightVectors;
    d_ = s.SingularValues;
  }

  public object Clone() {
    DoublePCA result = new DoublePCA();
    result.x_ = (DoubleMatrix) x_.Clone();
    result.v_ = (DoubleMatrix) v_.Clone();
    result.d_ = (DoubleVector) d_.Clone();
    result.center_ = center_;
    result.scale_ = scale_;
    result.means_ = (DoubleVector) means_.Clone();
    result.norms_ = (DoubleVector) norms_.Clone();
    return result;
  }
  #endregion

  #region Properties and Indexers

  /// <summary>
  /// The observation data.
  /// </summary>
  public DoubleMatrix Data {
    get {
      return x_;
    }
  }

  /// <summary>
  /// The number of observations.
  /// </summary>
  public int NumberOfObservations {
    get {
      return x_.Rows;
    }
  }

  /// <summary>
  /// The number of variables.
  /// </summary>
  public int NumberOfVariables {
    get {
      return x_.Cols;
    }
  }

  /// <summary>
  /// Indicates centering.
  /// </summary>
  public bool IsCentered {
    get {
      return center_;
    }
  }

  /// <summary>
  /// Indicates scaling.
  /// </summary>
  public bool IsScaled {
    get {
      return scale_;
    }
  }

  /// <summary>
  /// The variable means.
  /// </summary>
  public DoubleVector Means {
    get {
      return means_;
    }
  }

  /// <summary>
  /// The variable norms.
  /// </summary>
  public DoubleVector Norms {
    get {
      return norms_;
    }
  }

  /// <summary>
  /// The loadings.
  /// </summary>
  public DoubleMatrix Loadings {
    get {
      return v_;
    }
  }

  /// <summary>
  /// The scores.
  /// </summary>
  public DoubleMatrix Scores {
    get {
      if (scale_) {
        // Scaled columns have unit norm rather than unit variance, so scores are multiplied by
        // sqrt(n-1) to put them on the variance scale; with 5 rows the factor is 2.
        return (NMathFunctions.Product(x_, v_) * Math.Sqrt((double) (x_.Rows - 1)));
      }
      else {
        return NMathFunctions.Product(x_, v_);
      }
    }
  }

  /// <summary>
  /// The eigenvalues.
  /// </summary>
  public DoubleVector Eigenvalues {
    get {
      return NMathFunctions.Pow(StandardDeviations, 2.0);
    }
  }
  
  /// <summary>
  /// The standard deviations.
  /// </summary>
  public DoubleVector StandardDeviations {
    get {
      if (scale_) {
        // With scaled columns the singular values are returned as they stand; without scaling they
        // are divided by sqrt(n-1) to give standard deviations.
        return d_;
      }
      else {
        return (d_ / Math.Sqrt((double) (x_.Rows - 1)));
      }
    }
  }
  
  /// <summary>
  /// The proportions of variance accounted for by the successive.
  /// principal component vectors.
  /// </summary>
  public DoubleVector VarianceProportions {
    get {
      DoubleVector vp = NMathFunctions.Pow(d_, 2.0);
      // Squared singular values are divided by their sum, so the proportions add to 1; a matrix of
      // all zeros gives a zero sum and NaN entries.
      return vp / NMathFunctions.Sum(vp);
    }
  }

  /// <summary>
  /// The cumulated proportions of variance accounted for by the first k
  /// principal component vectors (k = 1:Dim(x)[2])
  /// </summary>
  public DoubleVector CumulativeVarianceProportions {
    get {
      return NMathFunctions.CumulativeSum(VarianceProportions);
    }
  }

  /// <summary>
  /// Returns the kth principal component.
  /// </summary>
  /// <param name="k">The desired principal component number.</param>
  /// <returns>The kth principal component.</returns>
  public DoubleVector this[int k] {
    get {
      // Valid k runs from 0 to NumberOfVariables - 1, and k selects a column of the loadings.
      if ((k < 0) || (k >= NumberOfVariables)) {
        throw new InvalidArgumentException("Principal component number out of range.");
      }
      return v_.Col(k);
    }
  }

  #endregion

  #region Methods

  /// <summary>
  /// Finds an index above which the proportion of variance falls below
  /// the given threshold.
  /// </summary>
  /// <param name="varianceProportion">The variance proportion threshold</param>
  /// <returns>The desired principal component index.</returns>
  public int Threshold(double varianceProportion) {
    if ((varianceProportion < 0.0) || 
          (varianceProportion > 1.0)) {
      throw new InvalidArgumentException(
            "Variance proportion in PCA must be between 0 and 1.");
    }

    int i = 0;
    // The index i is 0-based, and the returned value is i + 1, a component count; if the threshold
    // is never reached the result is the number of components.
    while ((i < CumulativeVarianceProportions.Length - 1) &&
          (CumulativeVarianceProportions[i] < varianceProportion)) {
      ++i;
    }
    return i + 1;
  }
  #endregion

  #region Protected members

  private void CenterColumns() {
    // Subtracts each column mean in place; this must run before the norms are taken.
    for (int row = 0; row < x_.Rows; ++row) {
      for (int col = 0; col < x_.Cols; ++col) {
        x_[row, col] = x_[row, col] - means_[col];
      }
    }
  }

  /// <summary>
  /// Divides each column by its norm in place; a column whose norm is zero yields NaN or infinity.
  /// </summary>
  private void ScaleColumns() {
    for (int row = 0; row < x_.Rows; ++row) {
      for (int col = 0; col < x_.Cols; ++col) {
        x_[row, col] = x_[row, col] / norms_[col];
      }
    }
  }

  protected DoubleMatrix x_;
  protected DoubleMatrix v_;
  protected DoubleVector d_;
  protected bool center_;
  protected bool scale_;
  protected DoubleVector means_;
  protected DoubleVector norms_;

  #endregion

  #region Static members
  static private bool DEFAULT_CENTER = true;
  static private bool DEFAULT_SCALE = false;
  #endregion
}
}
