using System;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// TwoWayAnovaTable.
  /// </summary>
  [Serializable]
  public class TwoWayAnovaTable : DataFrame, ICloneable
  {
    public static readonly string
    InteractionRowKey = "Interaction",
    ErrorRowKey = "Error",
    TotalRowKey = "Total";

    // header names
    public static readonly string
    DegressOfFreedomColName = "Degrees of Freedom",
    SumOfSquaresColName = "SumOfSquares",
    MeanSquareColName = "Mean Square",
    FstatisticColName = "F",
    PvalueColName = "P";
    #region Constructors (3) 

    protected static readonly string RowKeyHeaderName = "Source";
    /// <summary>
    /// Clone constructor
    /// </summary>
    private TwoWayAnovaTable(bool clone)
    {
    }

    // Anova tables should only be created by an Anova object.
    /// <summary>
    /// Creates the TwoWayAnovaTable.
    /// </summary>
    internal TwoWayAnovaTable()
    {
      RowKeyHeader = RowKeyHeaderName;

      // columns
      var intCol = new DFIntColumn( DegressOfFreedomColName );
      // Column order fixes the argument order of every AddRow call in this class and its subclass:
      // degrees of freedom, sum of squares, mean square, F, P.
      AddColumn( intCol );
      AddColumn( new DFNumericColumn( SumOfSquaresColName ) );
      AddColumn( new DFNumericColumn( MeanSquareColName ) );
      AddColumn( new DFNumericColumn( FstatisticColName ) );
      AddColumn( new DFNumericColumn( PvalueColName ) );
    }

    /// <summary>
    /// parameterSumsOfSquares holds factor A's entries, then factor B's, then the interaction's,
    /// and each factor has levels minus one entries. Rows are added in the order A, B, interaction,
    /// error, total.
    /// </summary>
    internal TwoWayAnovaTable( Factor factorA, Factor factorB, DoubleVector parameterSumsOfSquares, LinearRegressionAnova lrAnova )
      : this()
    {
      // With A at 3 levels and B at 4, A takes entries 0-1 and B takes entries 2-4. The
      // interaction starts at 3 + 4 - 2 = 5 and takes 2 * 3 = 6 entries, so it covers 5-10.
      var s = new Slice( 0, factorA.NumberOfLevels - 1 );

      DoubleVector sos = parameterSumsOfSquares[ s ];
      AddAnovaRowForFactor( sos, lrAnova, factorA.Name );

      s.Set( factorA.NumberOfLevels - 1, factorB.NumberOfLevels - 1, 1 );
      sos = parameterSumsOfSquares[ s ];
      AddAnovaRowForFactor( sos, lrAnova, factorB.Name );

      s.Set( factorA.NumberOfLevels + factorB.NumberOfLevels - 2, ( factorA.NumberOfLevels - 1 ) * ( factorB.NumberOfLevels - 1 ), 1 );
      sos = parameterSumsOfSquares[ s ];
      AddAnovaRowForFactor( sos, lrAnova, InteractionRowKey );

      // The division is in double arithmetic, so zero error degrees of freedom gives an infinite
      // or NaN mean square rather than an exception. The error row has no F or P.
      int errorDegreesOfFreedom = lrAnova.ErrorDegreesOfFreedom;
      double residualSumOfSquares = lrAnova.ResidualSumOfSquares,
        residualMeanSquare = residualSumOfSquares / errorDegreesOfFreedom;
      AddRow( ErrorRowKey, errorDegreesOfFreedom, residualSumOfSquares, residualMeanSquare, StatsSettings.NumericMissingValue, StatsSettings.NumericMissingValue );

      // Total degrees of freedom and sum of squares are the error part plus the model part, e.g.
      // 20 + 11 = 31 degrees of freedom.
      AddRow( TotalRowKey, lrAnova.ErrorDegreesOfFreedom + lrAnova.ModelDegreesOfFreedom,
        lrAnova.ResidualSumOfSquares + lrAnova.RegressionSumOfSquares,
        StatsSettings.NumericMissingValue, StatsSettings.NumericMissingValue, StatsSettings.NumericMissingValue );
    }
    #endregion Constructors 

    #region Properties (15) 

    public double InteractionSumOfSquares
    {
      get
      {
        return SumOfSquares( InteractionRowKey );
      }
    }

    public double ErrorSumOfSquares
    {
      get
      {
        return SumOfSquares( ErrorRowKey );
      }
    }

    public double TotalSumOfSquares
    {
      get
      {
        return SumOfSquares( TotalRowKey );
      }
    }

    public int InteractionDegreesOfFreedom
    {
      get
      {
        return DegreesOfFreedom( InteractionRowKey );
      }
    }

    public int ErrorDegreesOfFreedom
    {
      get
      {
        return DegreesOfFreedom( ErrorRowKey );
      }
    }

    public int TotalDegreesOfFreedom
    {
      get
      {
        return DegreesOfFreedom( TotalRowKey );
      }
    }

    public double InteractionMeanSquare
    {
      get
      {
        return MeanSquare( InteractionRowKey );
      }
    }

    public double ErrorMeanSquare
    {
      get
      {
        return MeanSquare( ErrorRowKey );
      }
    }

    public double InteractionFstatistic
    {
      get
      {
        return Fstatistic( InteractionRowKey );
      }
    }

    public double InteractionFstatisticPvalue
    {
      get
      {
        return FstatisticPvalue( InteractionRowKey );
      }
    }
    #endregion Properties 

    #region Methods (16) 

    // Public Methods (10) 

    /// <summary>
    /// Sum of squares due to a factor.
    /// </summary>
    /// <param name="factorName">name of the factor</param>
    public double SumOfSquares( string factorName )
    {
      // Factor rows are keyed by factor name, and the other rows by the static row keys.
      return (double) this[ IndexOfKey( factorName ), IndexOfColumn( SumOfSquaresColName ) ];
    }

    /// <summary>
    /// Degrees of freedom for a factor.
    /// </summary>
    /// <param name="factorName">name of the factor</param>
    public int DegreesOfFreedom( string factorName )
    {
      return (int) this[ IndexOfKey( factorName ), IndexOfColumn( DegressOfFreedomColName ) ];
    }

    /// <summary>
    /// Mean square of a factor.</summary>
    /// <param name="factorName">name of the factor</param>
    public double MeanSquare( string factorName )
    {
      return (double) this[ IndexOfKey( factorName ), IndexOfColumn( MeanSquareColName ) ];
    }

    /// <summary>
    /// F-statistic for a factor.
    /// </summary>
    /// <param name="factorName">name of the factor</param>
    public double Fstatistic( string factorName )
    {
      return (double) this[ IndexOfKey( factorName ), IndexOfColumn( FstatisticColName ) ];
    }

    /// <summary>
    /// Fstatistic P-Value for a factor.
    /// </summary>
    /// <param name="factorName">name of the factor</param>
    public double FstatisticPvalue( string factorName )
    {
      return (double) this[ IndexOfKey( factorName ), IndexOfColumn( PvalueColName ) ];
    }

    /// <summary>
    /// Clones this TwoWayAnovaTable.
    /// </summary>
    /// <returns>A copy of this TwoWayAnovaTable.</returns>
    public object Clone()
    {
      // The bool constructor adds no columns, so the cloned columns added below are the only ones.
      TwoWayAnovaTable t = new TwoWayAnovaTable( true );
      for ( int i = 0; i < Cols; i++ )
      {
        t.columns_.Add( columns_[ i ].Clone() as DFColumn );
      }
      t.rowKeys_ = rowKeys_.Clone() as System.Collections.ArrayList;
      // The clone gets a new creation time rather than the source's.
      t.creationDate_ = System.DateTime.Now;
      t.rowKeyHeader_ = rowKeyHeader_;

      return t;
    }

    // Protected Methods (1) 

    /// <summary>
    /// Adds a row to the table for the given factor.
    /// </summary>
    /// <param name="factorSumOfSquares">the factor sum of squares vector</param>
    /// <param name="lrAnova">the linear regression analysis of variance</param>
    /// <param name="factorName">the factor name</param>
    protected virtual void AddAnovaRowForFactor( DoubleVector factorSumOfSquares,
      LinearRegressionAnova lrAnova, string factorName )
    {
      // Rows
      // Sum of Squares Column
      // sum squares due to this factor
      int fdf = factorSumOfSquares.Length;
      // The row's degrees of freedom equal the number of entries. An empty vector therefore gives
      // 0 degrees of freedom and a NaN mean square.
      double fSos = 0.0;

      for ( int i = 0; i < factorSumOfSquares.Length; i++ )
      {
        fSos += factorSumOfSquares[ i ];
      }

      // Degrees of Freedom Column
      // df for this factor
      // Mean Square Column
      // sos/df for this factor
      double fMs = fSos / fdf;

      // F-Statistic
      // mean square / residual mean square
      double fStat = fMs / lrAnova.MeanSquaredResidual;
      double pValue;
      // An F distribution needs positive denominator degrees of freedom, so the p-value is marked
      // missing when the error has none.
      if ( lrAnova.ErrorDegreesOfFreedom == 0 )
      {
        pValue = StatsSettings.NumericMissingValue;
      }
      else
      {
        // p-value of F-Statistic
        var f = new FDistribution( fdf, lrAnova.ErrorDegreesOfFreedom );
        // This is the upper tail, the probability of an F at least this large.
        pValue = 1.0 - f.CDF( fStat );
      }

      // local anova table
      AddRow( factorName, fdf, fSos, fMs, fStat, pValue );
    }
    #endregion Methods 
  }
}
