using System;

using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// Two-way analysis of variance, computed as a linear regression on effect-coded factor
  /// columns.
  /// </summary>
  /// <remarks>
  /// The regression matrix holds (a-1) columns for factor A, then (b-1) for factor B, then
  /// (a-1)(b-1) interaction columns (the products of an A and a B column, B varying fastest).
  /// A level k &lt; a-1 is coded 1 in its own column; the last level is coded -1 in every
  /// column of its factor. Rows run by A level, then B level, then observation within the
  /// cell. The sum of squares of each parameter is its sequential (type I) sum of squares,
  /// with index 0 for the intercept and index c+1 for regression column c; in a balanced
  /// design the blocks are orthogonal, so the block sums do not depend on the column order.
  /// </remarks>
  [Serializable]
  public class TwoWayAnova : ICloneable
  {
    #region Constructors

    /// <summary>
    /// Performs a two-way ANOVA on the data in <paramref name="dataColIndex"/>, grouped by the
    /// factors in <paramref name="factorAColIndex"/> and <paramref name="factorBColIndex"/>.
    /// </summary>
    public TwoWayAnova( DataFrame data, int factorAColIndex, int factorBColIndex, int dataColIndex )
    {
      factorA_ = data.GetFactor( factorAColIndex );
      factorB_ = data.GetFactor( factorBColIndex );

      // cells_[k, j] holds the observations with A level k and B level j, in row order. The
      // regression matrix built next reads them.
      Subset[,] groupings = Subset.GetGroupings( factorA_, factorB_ );
      cells_ = new DFNumericColumn[factorA_.NumberOfLevels, factorB_.NumberOfLevels];
      for ( int k = 0; k < factorA_.NumberOfLevels; k++ )
        for ( int j = 0; j < factorB_.NumberOfLevels; j++ )
          cells_[k, j] = new DFNumericColumn( data[dataColIndex].Name, data[dataColIndex, groupings[k, j]] );

      FillInRegressionMatrix( data, factorAColIndex, factorBColIndex, dataColIndex );

      lr_ = new LinearRegression( regressionMatrix_, observations_, true );
      lrAnova_ = new LinearRegressionAnova( lr_ );

      // Sequential sums of squares: the squared entries of Q'y for the QR factorization of the
      // regression matrix with the intercept column in front.
      DoubleMatrix A = new DoubleMatrix( regressionMatrix_.Rows, regressionMatrix_.Cols + 1 );
      A.Col( 0 ).Set( Slice.All, 1.0 );
      A[Slice.All, new Slice( 1, regressionMatrix_.Cols )] = regressionMatrix_;
      DoubleVector qty = new QRDecomp( A ).QTx( observations_ );
      parameterSumsOfSquares_ = new DoubleVector( A.Cols );
      for ( int i = 0; i < A.Cols; i++ )
        parameterSumsOfSquares_[i] = qty[i] * qty[i];

      GetRegressionFactorParameters();
      GetRegressionInteractionParameters();
      CreateAnovaTable();
    }

    /// <summary>
    /// Used by Clone in this class and the derived classes.
    /// </summary>
    protected TwoWayAnova() {}

    #endregion

    #region Public Accessors

    /// <summary>
    /// Gets the ANOVA table.
    /// </summary>
    public TwoWayAnovaTable AnovaTable
    {
      get { return anovaTable_; }
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Creates a copy of this object.
    /// </summary>
    public virtual object Clone()
    {
      TwoWayAnova clone = new TwoWayAnova();
      clone.regressionMatrix_ = (DoubleMatrix)regressionMatrix_.Clone();
      clone.observations_ = observations_;
      clone.lr_ = (LinearRegression)lr_.Clone();
      clone.cells_ = (DFNumericColumn[,])cells_.Clone();
      clone.factorA_ = (Factor)factorA_.Clone();
      clone.factorB_ = (Factor)factorB_.Clone();
      clone.lrAnova_ = (LinearRegressionAnova)lrAnova_.Clone();
      clone.parameterSumsOfSquares_ = parameterSumsOfSquares_;
      clone.CreateAnovaTable();
      return clone;
    }

    #endregion

    #region Protected methods

    /// <summary>
    /// Builds the effect-coded factor A, factor B and interaction columns of the regression
    /// matrix from cells_, and the observations in the same row order.
    /// </summary>
    protected virtual void FillInRegressionMatrix( DataFrame data, int factorAColIndex, int factorBColIndex, int dataColIndex )
    {
      int n = factorA_.NumberOfLevels - 1;
      int m = factorB_.NumberOfLevels - 1;
      regressionMatrix_ = new DoubleMatrix( data.Rows, n + m + n * m );
      observations_ = new DoubleVector( data.Rows );

      int row = 0;
      for ( int k = 0; k <= n; k++ )
      {
        for ( int d = 0; d <= m; d++ )
        {
          for ( int j = 0; j < cells_[k, d].Count; j++ )
          {
            for ( int level = 0; level < n; level++ )
              regressionMatrix_[row, level] = EffectCode( k, level, n );
            for ( int level = 0; level < m; level++ )
              regressionMatrix_[row, n + level] = EffectCode( d, level, m );
            for ( int a = 0; a < n; a++ )
              for ( int b = 0; b < m; b++ )
                regressionMatrix_[row, n + m + a * m + b] = regressionMatrix_[row, a] * regressionMatrix_[row, n + b];
            observations_[row] = cells_[k, d][j];
            ++row;
          }
        }
      }
    }

    protected virtual void GetRegressionFactorParameters()
    {
      factorParameters_ = MakeFactorParameters( 1 );
    }

    protected virtual void GetRegressionInteractionParameters()
    {
      interactionParameters_ = MakeInteractionParameters( factorA_.NumberOfLevels + factorB_.NumberOfLevels - 1 );
    }

    protected virtual void CreateAnovaTable()
    {
      // Element 0 is the intercept, which has no row in the table.
      anovaTable_ = new TwoWayAnovaTable( factorA_, factorB_,
        parameterSumsOfSquares_[new Range( 1, parameterSumsOfSquares_.Length - 1 )], lrAnova_ );
    }

    /// <summary>
    /// One parameter per level but the last of factor A, then of factor B, at consecutive
    /// parameter indices from <paramref name="startParamIndex"/>.
    /// </summary>
    protected AnovaRegressionFactorParam[] MakeFactorParameters( int startParamIndex )
    {
      int n = factorA_.NumberOfLevels - 1;
      int m = factorB_.NumberOfLevels - 1;
      AnovaRegressionFactorParam[] parameters = new AnovaRegressionFactorParam[n + m];
      int col = startParamIndex;
      for ( int level = 0; level < n; level++, col++ )
        parameters[level] = new AnovaRegressionFactorParam( lr_, col, parameterSumsOfSquares_[col],
          factorA_.Name, factorA_.Levels[level], 1.0 );
      for ( int level = 0; level < m; level++, col++ )
        parameters[n + level] = new AnovaRegressionFactorParam( lr_, col, parameterSumsOfSquares_[col],
          factorB_.Name, factorB_.Levels[level], 1.0 );
      return parameters;
    }

    /// <summary>
    /// One parameter per pair of non-last levels of A and B, B varying fastest, at
    /// consecutive parameter indices from <paramref name="startParamIndex"/>.
    /// </summary>
    protected AnovaRegressionInteractionParam[] MakeInteractionParameters( int startParamIndex )
    {
      int n = factorA_.NumberOfLevels - 1;
      int m = factorB_.NumberOfLevels - 1;
      AnovaRegressionInteractionParam[] parameters = new AnovaRegressionInteractionParam[n * m];
      int col = startParamIndex;
      for ( int a = 0; a < n; a++ )
        for ( int b = 0; b < m; b++, col++ )
          parameters[a * m + b] = new AnovaRegressionInteractionParam( lr_, col, parameterSumsOfSquares_[col],
            factorA_.Name, factorA_.Levels[a], factorB_.Name, factorB_.Levels[b] );
      return parameters;
    }

    #endregion

    #region Private methods

    // Effect code of level k in column c of a factor with last level numCols.
    private static double EffectCode( int k, int c, int numCols )
    {
      if ( k == c )
        return 1;
      else if ( k == numCols )
        return -1;
      else
        return 0;
    }

    #endregion

    #region Fields

    protected DoubleMatrix regressionMatrix_;
    protected DoubleVector observations_;
    protected LinearRegression lr_;
    protected LinearRegressionAnova lrAnova_;
    protected DFNumericColumn[,] cells_;
    protected Factor factorA_;
    protected Factor factorB_;
    protected DoubleVector parameterSumsOfSquares_;
    protected TwoWayAnovaTable anovaTable_;
    protected AnovaRegressionFactorParam[] factorParameters_;
    protected AnovaRegressionInteractionParam[] interactionParameters_;

    #endregion
  }
}
