/*
 * Stores a column of DateTime values for a data frame, with a per-column date format and a
 * DateTime marker for missing cells. Constructors take their format and missing marker from
 * StatsSettings, except that converting from another DateTime column copies that column's
 * settings. The Apply overloads build a new column from a per-element function, while the
 * Transform overloads overwrite this column's cells and return it for chaining. Missing cells are
 * found by equality with the marker, and string output shows StatsSettings.StringMissingValue for
 * them.
 */
using System;
using CenterSpace.NMath.Core;
using DateTimeFunction = CenterSpace.NMath.Core.NMathFunctions.DateTimeFunction;
using DateTimeUnaryFunction = CenterSpace.NMath.Core.NMathFunctions.DateTimeUnaryFunction;
using DateTimeBinaryFunction = CenterSpace.NMath.Core.NMathFunctions.DateTimeBinaryFunction;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// A time date column for a <see cref="IDataFrame"/>.
  /// </summary>
  [Serializable]
  public class DFDateTimeColumn : DFColumn
  {
    #region Constructors

    /// <summary>
    /// Sets no format or missing value; Clone and SubColumn create instances this way and fill them
    /// through SetClone.
    /// </summary>
    protected DFDateTimeColumn() { }

    public DFDateTimeColumn( string name )
      : base( name )
    {
      DateFormat = StatsSettings.DateTimeFormat;
      MissingValue = StatsSettings.DateTimeMissingValue;
    }

    public DFDateTimeColumn( string name, params DateTime[] data )
      : this( name )
    {
      list_.AddRange( data );
    }

    /// <summary>
    /// Construct from an <see cref="IDFColumn"/>. Performs conversion of the data
    /// of the given column.
    /// </summary>
    /// <param name="name">The name of the column being created.</param>
    /// <param name="data">The data column to convert.</param>
    /// <exception cref="InvalidArgumentException">Could not convert to DateTime given the
    /// format of the data.</exception>
    public DFDateTimeColumn( string name, IDFColumn data )
      : base( name )
    {
      // A source reporting DateTime as its type is cast to DFDateTimeColumn to borrow its format
      // and missing marker.
      if( data.ColumnType == ColumnType )
      {
        DateFormat = ( (DFDateTimeColumn)data ).DateFormat;
        MissingValue = ( (DFDateTimeColumn)data ).MissingValue;
      }
      else
      {
        DateFormat = StatsSettings.DateTimeFormat;
        MissingValue = StatsSettings.DateTimeMissingValue;
      }

      try
      {
        for( int i = 0; i < data.Count; i++ )
        {
          // Missing source cells become this column's marker; a FormatException raised while
          // adding any other value is rethrown as InvalidArgumentException.
          if( data.IsMissing( i ) ) Add( MissingValue );
          else Add( data[ i ] );  // These will be implicitly cast as DateTypes
        }
      }
      catch( FormatException ex )
      {
        throw new InvalidArgumentException( "Could not convert data in column constructor.", ex );
      }
    }

    #endregion

    public override Type ColumnType
    {
      get { return typeof( DateTime ); }
    }

    [Obsolete( "Use is-operator to test if a data frame column is an instance of DFDateTimeColumn." )]
    public override bool IsDateTime
    {
      get { return true; }
    }

    /// <summary>
    /// The value used in place of any missing value for the column.
    /// <seealso cref="DataFrame.MissingValues"/>
    /// </summary>
    /// <remarks>
    /// This property is redeclared with a covariant (more derived) type.
    /// </remarks>
    public new DateTime MissingValue
    {
      get
      {
        return (DateTime)missingValue_;
      }
      set
      {
        missingValue_ = value;
      }
    }

    /// <summary>
    /// Gets or sets the date item at the given position.
    /// </summary>
    public new DateTime this[ int index ]
    {
      get
      {
        return (DateTime)( base[ index ] );
      }
      set
      {
        base[ index ] = value;
      }
    }

    public string DateFormat
    {
      // Kept in the column's property bag under "DateFormat" and null when never set;
      // DateTime.ToString(null) then uses the general format.
      get { return properties_.GetStringValue( "DateFormat", null ); }
      set { properties_[ "DateFormat" ] = value; }
    }

    /// <summary>
    /// The result is a new column built through the name-only constructor, so it carries the
    /// StatsSettings format and marker rather than this column's; missing cells are passed to the
    /// function like any other value.
    /// </summary>
    public new DFDateTimeColumn Apply( string name, DateTimeUnaryFunction function )
    {
      DateTime[] results = new DateTime[ this.Count ];
      DFDateTimeColumn dfc = new DFDateTimeColumn( name, results );

      for( int i = 0; i < this.Count; i++ )
        dfc[ i ] = function( this[ i ] );

      return dfc;
    }

    public DFDateTimeColumn Apply( string name, DateTimeBinaryFunction function, DateTime date )
    {
      DateTime[] results = new DateTime[Count];
      DFDateTimeColumn dfc = new DFDateTimeColumn( name, results );

      for( int i = 0; i < this.Count; i++ )
        dfc[ i ] = function( this[ i ], date );

      return dfc;
    }

    public DFDateTimeColumn Apply( string name, DateTimeBinaryFunction function, DFDateTimeColumn column )
    {
      // Both columns must have the same count, otherwise MismatchedSizeException; element i of
      // each is paired.
      if( this.Count != column.Count ) throw new MismatchedSizeException( "Apply binary function", this.Count, column.Count );
      DateTime[] results = new DateTime[ this.Count ];
      DFDateTimeColumn dfc = new DFDateTimeColumn( name, results );
      for( int i = 0; i < this.Count; i++ ) dfc[ i ] = function( this[ i ], column[ i ] );
      return dfc;
    }

    public new DFDateTimeColumn Clean() { return (DFDateTimeColumn)base.Clean(); }
    public override object Clone()
    {
      DFDateTimeColumn clone = new DFDateTimeColumn();
      SetClone( this, clone );
      return clone;
    }

    public override object Convert( object obj )
    {
      return System.Convert.ToDateTime( obj );
    }

    /// <summary>
    /// Equality test against the marker, so a genuine date equal to MissingValue also counts as
    /// missing.
    /// </summary>
    public override bool IsMissing( int i )
    {
      return this[ i ] == MissingValue;
    }

    public override IDFColumn SubColumn( Subset subset )
    {
      DFDateTimeColumn clone = new DFDateTimeColumn();
      SetClone( this, clone, subset );
      return clone;
    }

    /// <summary>
    /// Missing cells print as the shared missing string; others are formatted with DateFormat.
    /// </summary>
    public override string ToString( int index )
    {
      if( IsMissing( index ) ) return StatsSettings.StringMissingValue;
      return this[ index ].ToString( DateFormat );
    }

    public override string[] ToStringArray()
    {
      string[] sa = new string[Count];
      for( int i = 0; i < Count; i++ )
        if( IsMissing( i ) ) sa[ i ] = StatsSettings.StringMissingValue;
        else sa[ i ] = this[ i ].ToString( DateFormat );
      return sa;
    }

    /// <summary>
    /// Calls the function once per cell and stores each result, replacing every value including
    /// missing ones; returns this column, not a copy.
    /// </summary>
    public DFDateTimeColumn Transform( DateTimeFunction function )
    {
      for( int i = 0; i < this.Count; i++ )
        this[ i ] = function();
      return this;
    }

    public DFDateTimeColumn Transform( DateTimeUnaryFunction function )
    {
      for( int i = 0; i < this.Count; i++ )
      {
        DateTime d = this[ i ];
        this[ i ] = function( d );
      }
      return this;
    }

    public DFDateTimeColumn Transform( DateTimeBinaryFunction function, DateTime date )
    {
      for( int i = 0; i < this.Count; i++ )
      {
        DateTime d = this[ i ];
        this[ i ] = function( d, date );
      }
      return this;
    }

    /// <summary>
    /// Same size check as the binary Apply, but results overwrite this column in place.
    /// </summary>
    public DFDateTimeColumn Transform( DateTimeBinaryFunction function, DFDateTimeColumn column )
    {
      if( this.Count != column.Count ) throw new MismatchedSizeException( "Apply binary function", this.Count, column.Count );
      for( int i = 0; i < this.Count; i++ )
      {
        DateTime d = this[ i ];
        this[ i ] = function( d, column[ i ] );
      }
      return this;
    }

  }
}
