/*
 * Builds a three-row one-way analysis-of-variance table on a DataFrame. The internal constructor
 * sets the row-key header, adds an integer degrees-of-freedom column and four numeric columns,
 * then adds the between-groups, within-groups and total rows with every cell set to the
 * StatsSettings missing-value markers. The read-only properties find a cell by row key and column
 * name and cast it to int or double. Clone builds a fresh table of the same shape and copies each
 * cell across by position.
 */
using System;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// A ONE WAY Analysis Variance Table.
  /// </summary>
	[Serializable]
  public class OneWayAnovaTable : DataFrame, ICloneable
  {
    #region Static Fields (7) 

    /// <summary>
    /// These row keys are also the lookup keys passed to IndexOfKey, so a key must match exactly,
    /// including the trailing spaces in the total key.
    /// </summary>
    public static readonly string
    // row names
    BetweenGroupsRowKey = "Between groups",
    WithinGroupsRowKey = "Within groups",
    TotalRowKey = "Total         ";

    // header names
    public static readonly string
    DegressOfFreedomColName = "Degrees of Freedom",
    SumOfSquaresColName = "Sum Of Squares",
    MeanSquareColName = "Mean Square",
    FstatisticColName = "F",
    PvalueColName = "P";

    private static readonly string RowKeyHeaderName = "Source        ";
    #endregion Static Fields 

    #region Constructors (1) 

    // Anova tables should only be created by an Anova object.
    // pass in an anova table object that will have the values filled in.
    internal OneWayAnovaTable()
    {
      // The header is set before any column or row is added.
      RowKeyHeader = RowKeyHeaderName;

      // columns
      AddColumn( new DFIntColumn( DegressOfFreedomColName ) );
      // This column order fixes the positions that each AddRow argument list below follows and
      // that Clone copies by index.
      AddColumn( new DFNumericColumn( SumOfSquaresColName ) );
      AddColumn( new DFNumericColumn( MeanSquareColName ) );
      AddColumn( new DFNumericColumn( FstatisticColName ) );
      AddColumn( new DFNumericColumn( PvalueColName ) );

      // fill in rows
      int betweenDf = StatsSettings.IntegerMissingValue;
      // Each row starts out holding missing-value markers, so any cell that is never filled in
      // reads back as that marker.
      double betweenSumSquares = StatsSettings.NumericMissingValue;
      double betweenMeanSquares = StatsSettings.NumericMissingValue;
      double flStatistic = StatsSettings.NumericMissingValue;
      double fPvalue = StatsSettings.NumericMissingValue;
      AddRow( BetweenGroupsRowKey, betweenDf, betweenSumSquares, betweenMeanSquares, flStatistic, fPvalue );

      // The same marker values are reused for the within-groups row, and fStatistic and fPvalue
      // are reset from the previous row.
      int withinDf = StatsSettings.IntegerMissingValue;
      double withinSumSquares = StatsSettings.NumericMissingValue;
      double withinMeanSquares = StatsSettings.NumericMissingValue;
      flStatistic = StatsSettings.NumericMissingValue;
      fPvalue = StatsSettings.NumericMissingValue;
      AddRow( WithinGroupsRowKey, withinDf, withinSumSquares, withinMeanSquares, flStatistic, fPvalue );

      // The total row uses the same layout as the other two rows, with markers in all five cells.
      int totalDf = StatsSettings.IntegerMissingValue;
      double totalSumSquares = StatsSettings.NumericMissingValue;
      double totalMeanSquares = StatsSettings.NumericMissingValue;
      flStatistic = StatsSettings.NumericMissingValue;
      fPvalue = StatsSettings.NumericMissingValue;
      AddRow( TotalRowKey, totalDf, totalSumSquares, totalMeanSquares, flStatistic, fPvalue );
    }
    #endregion Constructors 

    #region Properties (16) 

    public double SumOfSquaresBetween
    {
      get { return SumOfSquares( BetweenGroupsRowKey ); }
    }

    public double SumOfSquaresWithin
    {
      get { return SumOfSquares( WithinGroupsRowKey ); }
    }

    public double SumOfSquaresTotal
    {
      get { return SumOfSquares( TotalRowKey ); }
    }

    public int DegreesOfFreedomBetween
    {
      get { return DegreesOfFreedom( BetweenGroupsRowKey ); }
    }

    public int DegreesOfFreedomWithin
    {
      get { return DegreesOfFreedom( WithinGroupsRowKey ); }
    }

    public int DegreesOfFreedomTotal
    {
      get { return DegreesOfFreedom( TotalRowKey ); }
    }

    public double MeanSquareBetween
    {
      get { return MeanSquare( BetweenGroupsRowKey ); }
    }

    public double MeanSquareWithin
    {
      get { return MeanSquare( WithinGroupsRowKey ); }
    }

    public double MeanSquareTotal
    {
      get { return MeanSquare( TotalRowKey ); }
    }

    /// <summary>
    /// The F statistic and its p-value are read only from the between-groups row.
    /// </summary>
    public double FStatistic
    {
      get
      {
        return (double) this[ IndexOfKey( BetweenGroupsRowKey ), IndexOfColumn( FstatisticColName ) ];
      }
    }

    public double FStatisticPValue
    {
      get
      {
        return (double) this[ IndexOfKey( BetweenGroupsRowKey ), IndexOfColumn( PvalueColName ) ];
      }
    }
    #endregion Properties 

    #region Methods (2) 

    // Public Methods (1) 

    /// <summary>
    /// Clones this OneWayAnovaTable.
    /// </summary>
    /// <returns>A copy of this OneWayAnovaTable.</returns>
    public object Clone()
    {
      // A new table already has the same three rows and five columns in the same order, so the row
      // and column indexes of both tables line up for the copy.
      OneWayAnovaTable t = new OneWayAnovaTable();
      for ( int r = 0; r < t.Rows; r++ )
      {
        for ( int c = 0; c < t.Cols; c++ )
        {
          t[ r, c ] = this[ r, c ];
        }
      }

      return t;
    }
    
    // Private Methods (4) 

    private double SumOfSquares( string source )
    {
      // The cast must match the column's type: int for degrees of freedom and double for the
      // numeric columns.
      return (double) this[ IndexOfKey( source ), IndexOfColumn( SumOfSquaresColName ) ];
    }

    private int DegreesOfFreedom( string source )
    {
      return (int) this[ IndexOfKey( source ), IndexOfColumn( DegressOfFreedomColName ) ];
    }

    private double MeanSquare( string source )
    {
      return (double) this[ IndexOfKey( source ), IndexOfColumn( MeanSquareColName ) ];
    }
    #endregion Methods 
  }
}
