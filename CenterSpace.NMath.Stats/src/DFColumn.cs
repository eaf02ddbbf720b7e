using System;
using System.Collections;
using System.Data;

using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// Data frame column implementation.
  /// </summary>
  /// <remarks>
  ///
  /// <para>
  /// Abstract base class for all concrete DFColumn classes (e.g.
  /// DFDoubleColumn).  Provides basic properties and functionally common to
  /// all DFColumn objects.
  /// <example>For example, common <see cref="DFColumn">DFColumn</see>
  /// properties are name and label.
  /// </example>
  /// </para>
  ///
  /// <para>
  /// Classes derived from DFColumn must also implement its own
  /// <see cref="Clone">Clone</see> method, its
  /// <see cref="ColumnType">ColumnType</see> property, and the
  /// <see cref="SubColumn(Subset)">SubColumn(Subset)</see> method.
  /// </para>
  ///
  /// </remarks>
  [Serializable]
  public abstract class DFColumn : IDFColumn
  {
    #region Constructors
    /// <summary>
    /// Each column gets its own list and properties, so instances never share storage.
    /// </summary>
    protected DFColumn()
    {
      list_ = new ArrayList();
      properties_ = new Dictionary();
    }

    protected DFColumn( string name ) : this()
    {
      name_ = name;
      // The label starts out equal to the name. Only the label can be changed later.
      label_ = name;
    }
    #endregion Constructors

    #region Public properties

    /// <summary>
    /// Returns the number of values in this data column.
    /// </summary>
    public int Count
    {
      get { return list_.Count; }
    }

    /// <summary>
    /// Returns true if this DFColumn contains bool data.
    /// </summary>
    [Obsolete( "Use is-operator to test if a data frame " +
      "column is an instance of DFBoolColumn." )]
    public virtual bool IsBool
    {
      get { return false; }
    }

    /// <summary>
    /// Returns true if this DFColumn contains DateTime data.
    /// </summary>
    [Obsolete( "Use is-operator to test if a data frame " +
      "column is an instance of DFDateTimeColumn." )]
    public virtual bool IsDateTime
    {
      get { return false; }
    }

    /// <summary>
    /// Returns true if this DFColumn contains numeric data.
    /// </summary>
    public bool IsNumeric
    {
      // Only the int and numeric column types count as numeric. Bool and date columns do not.
      get { return this is DFIntColumn || this is DFNumericColumn; }
    }

    /// <summary>
    /// Gets a value indicating whether access to the DFColumn is synchronized (thread-safe).
    /// </summary>
    /// <value><c>true</c> if access to the DFColumn is synchronized (thread-safe); otherwise, <c>false</c>.</value>
    public bool IsSynchronized
    {
      get { return false; }
    }

    /// <summary>
    /// Gets or sets the label of this column.
    /// </summary>
    /// <value>The label.</value>
    public string Label
    {
      get { return label_; }
      set { label_ = value; }
    }

    /// <summary>
    /// Gets the name of this column.
    /// </summary>
    /// <value>The name.</value>
    public string Name
    {
      get { return name_; }
    }

    /// <summary>
    /// Returns this DFcolumn object.
    /// </summary>
    public object SyncRoot
    {
      get { return this; }
    }

    /// <summary>
    /// Gets or sets the proxy for missing values.
    /// </summary>
    /// <value>The missing value proxy.</value>
    public object MissingValue
    {
      get { return missingValue_; }
      set { missingValue_ = value; }
    }

    public object this[int position]
    {
      get { return list_[position]; }
      set {
        // Values pass through Convert, so a subclass can coerce or reject them before they are
        // stored.
        list_[position] = this.Convert( value );
      }
    }
    #endregion Public properties

    #region Public methods

    /// <summary>
    /// Inserts the object obj to the column.
    /// </summary>
    /// <param name="obj">The object to add.</param>
    /// <remarks>
    /// Appends obj to the end of the column, or converts obj to the
    /// column's type and appends it to the end of the column.
    /// </remarks>
    public void Add( object obj )
    {
      list_.Add( this.Convert( obj ) );
    }

    /// <summary>
    /// The values are copied as stored, including any missing-value tokens.
    /// </summary>
    public Factor GetFactor()
    {
      object[] data = new object[ this.Count ];
      for( int i = 0; i < this.Count; i++ )
      {
        data[ i ] = this[ i ];
      }
      return new Factor( data, name_ );
    }

    public Factor GetFactor( object[] levels )
    {
      object[] data = new object[ this.Count ];
      for( int i = 0; i < this.Count; i++ )
      {
        data[ i ] = this[ i ];
      }
      return new Factor( levels, data, name_ );
    }

    /// <summary>
    /// Returns a new column without the missing entries. The original column is left unchanged.
    /// </summary>
    public virtual IDFColumn Clean()
    {
      bool[] bits = new bool[ this.Count ];
      for( int i = 0; i < this.Count; i++ )
      {
        bits[ i ] = !this.IsMissing( i );
      }
      return this.SubColumn( new Subset( bits ) );
    }

    /// <summary>
    /// Converts the value obj to the appropriate column object.
    /// </summary>
    /// <param name="obj">The value obj to convert.</param>
    /// <returns>The converted value.</returns>
    public virtual object Convert( object obj )
    {
      // The base class stores values unchanged. Typed subclasses override this to parse or coerce.
      return obj;
    }

    /// <summary>
    /// Copies all the elements of the current column to the provided array.
    /// </summary>
    /// <param name="array">Destination array</param>
    public void CopyTo( Array array )
    {
      CopyTo( array, 0 );
    }

    /// <summary>
    /// Copies all the elements of the current column to the provided array, starting
    /// at the specified position.
    /// </summary>
    /// <param name="array">A <see cref="Array"/> destination array.</param>
    /// <param name="position">The zero-based relative position in this column at
    /// which copying begins.</param>
    public void CopyTo( Array array, int position )
    {
      IEnumerator e = GetEnumerator();
      int i = 0;
      while( e.MoveNext() )
      {
        // position is the starting index in the destination array, not in this column.
        array.SetValue( e.Current, position + i );
        i++;
      }
    }

    /// <summary>
    /// Returns an enumerator that iterates through a collection.
    /// </summary>
    /// <returns>An IEnumerator object that can be used to iterate through the collection.</returns>
    public IEnumerator GetEnumerator()
    {
      return list_.GetEnumerator();
    }

    /// <summary>
    /// Determines if the i-th element value is "missing."
    /// </summary>
    /// <param name="i">index to check</param>
    /// <returns>true if element is missing</returns>
    public virtual bool IsMissing( int i )
    {
      // Uses object ==, which is reference equality unless a subclass overrides this method.
      return this[ i ] == this.MissingValue;
    }

    /// <summary>
    /// Inserts the value obj in the column at the given position.
    /// </summary>
    /// <param name="position">The position to insert obj.</param>
    /// <param name="obj">The value to insert.</param>
    /// <remarks>
    /// Converts obj to the correct type and inserts it into the
    /// column, shifting all following elements down one.
    /// </remarks>
    public void Insert( int position, object obj )
    {
      list_.Insert( position, this.Convert( obj ) );
    }

    /// <summary>
    /// Moves element i to index permutation[i]. permutation must cover every index from 0 to Count
    /// - 1. It works in place and returns this column.
    /// </summary>
    public DFColumn Permute( params int[] permutation )
    {
      // The copy is needed because writing into list_ while reading from it would overwrite values
      // that are not yet moved.
      ArrayList copy = list_.Clone() as ArrayList;
      for( int i = 0; i < copy.Count; i++ )
      {
        list_[ permutation[ i ] ] = copy[ i ];
      }
      return this;
    }

    /// <summary>
    /// Removes the element at the given position.
    /// </summary>
    /// <param name="position">The position of the element to remove.</param>
    /// <returns>The removed element.</returns>
    /// <remarks>
    /// After removing the element, the remaining elements are shifted down
    /// one position to fill the empty position left by removing element at
    /// postion.
    /// </remarks>
    public object RemoveAt( int position )
    {
      object removed = list_[ position ];
      list_.RemoveAt( position );
      return removed;
    }

    /// <summary>
    /// Return a new column, a subset of this column, specified by the
    /// given slice.
    /// </summary>
    /// <param name="slice">Specification of the subset to extract.</param>
    /// <returns>A new, extracted column.</returns>
    public IDFColumn SubColumn( Slice slice )
    {
      // A slice is expanded to explicit indices so that the abstract subset overload does the
      // extraction.
      return this.SubColumn( new Subset( IntArray.Index(
        slice.Begin( this.Count ), slice.Length( this.Count ),
        slice.Stride ) ) );
    }

    /// <summary>
    /// Returns a new array initialized with the column's contents.
    /// </summary>
    /// <returns>A new array.</returns>
    public Array ToArray()
    {
      return list_.ToArray( this.ColumnType );
    }

    /// <summary>
    /// Missing entries become NaN. Non-numeric columns are converted value by value, and a
    /// FormatException is wrapped with the method name.
    /// </summary>
    public double[] ToDoubleArray()
    {
      double[] db = new double[this.Count];
      if( this is DFNumericColumn )
      {
        for( int i = 0; i < this.Count; i++ )
        {
          if( this.IsMissing( i ) )
          {
            db[ i ] = double.NaN;
          }
          else
          {
            // The unboxing cast assumes numeric columns store doubles.
            db[ i ] = (double)this[ i ];
          }
        }
        return db;
      }
      else if( this is DFIntColumn )
      {
        for( int i = 0; i < this.Count; i++ )
        {
          if( this.IsMissing( i ) )
          {
            db[ i ] = double.NaN;
          }
          else
          {
            // The unboxing cast assumes int columns store ints.
            db[ i ] = (int)this[ i ];
          }
        }
        return db;
      }
      else
      {
        try
        {
          for( int i = 0; i < this.Count; i++ )
          {
            if( this.IsMissing( i ) )
            {
              db[ i ] = double.NaN;
            }
            else
            {
              db[ i ] = StatsFunctions.ConvertToDouble( this[ i ] );
            }
          }
          return db;
        }
        catch( FormatException e )
        {
          throw new StatsFunctions.NMathFormatConvertException(
            "ToDoubleArray()", typeof(double), e );
        }
      }
    }

    /// <summary>
    /// Returns a new DoubleVector initialized with the column's contents.
    /// </summary>
    /// <returns>A new DoubleVector</returns>
    public DoubleVector ToDoubleVector()
    {
      DoubleVector db = new DoubleVector( this.Count );
      if( this is DFNumericColumn )
      {
        for( int i = 0; i < this.Count; i++ )
        {
          if( this.IsMissing( i ) )
          {
            db[ i ] = double.NaN;
          }
          else
          {
            db[ i ] = (double)this[ i ];
          }
        }
        return db;
      }
      else if( this is DFIntColumn )
      {
        for( int i = 0; i < this.Count; i++ )
        {
          if( this.IsMissing( i ) )
          {
            db[ i ] = double.NaN;
          }
          else
          {
            db[ i ] = (int)this[ i ];
          }
        }
        return db;
      }
      else
      {
        try
        {
          for( int i = 0; i < this.Count; i++ )
          {
            if( this.IsMissing( i ) )
            {
              db[ i ] = double.NaN;
            }
            else
            {
              db[ i ] = StatsFunctions.ConvertToDouble( this[ i ] );
            }
          }
          return db;
        }
        catch( FormatException e )
        {
          throw new StatsFunctions.NMathFormatConvertException(
            "ToDoubleVector()", typeof(double), e );
        }
      }
    }

    public int[] ToIntArray()
    {
      if( ! ( this is DFIntColumn ) )
      {
        throw new NMathException( "Column:" + name_ + " is not integer." );
      }
      // The cast relies on ToArray returning an array of ColumnType, which is int for this column.
      return (int[]) ToArray();
    }

    public override string ToString()
    {
      return Functions.ToString( (ICollection)this, "," );
    }

    /// <summary>
    /// Returns  a string representation of the value at the given position.
    /// </summary>
    /// <param name="index">The index of the value.</param>
    /// <returns>The string representation.</returns>
    public virtual string ToString( int index )
    {
      if( this.IsMissing( index ) )
      {
        return StatsSettings.StringMissingValue;
      }
      else
      {
        return this[ index ].ToString();
      }
    }

    /// <summary>
    /// Returns a string representation of the values in this column as
    /// an array of strings.
    /// </summary>
    /// <returns>A string[] containing the column's values.</returns>
    public virtual string[] ToStringArray()
    {
      string[] sa = new string[this.Count];
      for( int i = 0; i < sa.Length; i++ )
      {
        if( this.IsMissing( i ) )
        {
          sa[ i ] = StatsSettings.StringMissingValue;
        }
        else
        {
          sa[ i ] = this[ i ].ToString();
        }
      }

      return sa;
    }

    public void Swap( int position1, int position2 )
    {
      object tmp = list_[ position1 ];
      list_[ position1 ] = list_[ position2 ];
      list_[ position2 ] = tmp;
    }

    /// <summary>
    /// Makes a clone of this data frame column.
    /// </summary>
    /// <returns>A clone of this data frame column.</returns>
    public abstract object Clone();

    public abstract IDFColumn SubColumn( Subset subset );

    /// <summary>
    /// Gets the type of the data frame column.
    /// </summary>
    public abstract System.Type ColumnType {
      get;
    }
    #endregion Public methods

    #region Protected methods
    /// <summary>
    /// This copies the list, so the target has a separate list. The element objects themselves are
    /// shared with the source.
    /// </summary>
    protected static void SetClone( DFColumn source, DFColumn target )
    {
      target.name_ = source.name_;
      target.label_ = source.label_;
      target.properties_ = source.properties_.Clone() as Dictionary;
      // The target's existing list is cleared and reused.
      target.list_.Clear();
      for( int i = 0; i < source.Count; i++ )
      {
        target.list_.Add( source.list_[ i ] );
      }
      target.missingValue_ = source.missingValue_;
    }

    /// <summary>
    /// Like the copy overload above, but only the elements selected by the subset are kept.
    /// </summary>
    protected static void SetClone( DFColumn source, DFColumn target, Subset subset )
    {
      target.name_ = source.name_;
      target.label_ = source.label_;
      target.properties_ = source.properties_.Clone() as Dictionary;
      target.list_ = Functions.SubList( source.list_, subset );
      target.missingValue_ = source.missingValue_;
    }
    #endregion Protected methods

    #region Parsing methods
    /// <summary>
    /// Parses a collection of strings into a DFColumn.
    /// </summary>
    /// <param name="data">The collection of strings to parse.</param>
    /// <returns>A DFColumn created from the collection of strings.</returns>
    public static DFColumn Parse( ICollection data )
    {
      return Parse( data, true );
    }

    public static DFColumn Parse( ICollection data, bool parse )
    {
      // The header comes from the first string of data.
      return Parse( data, true, null, parse );
    }

    public static DFColumn Parse( ICollection data, string headerName )
    {
      return Parse( data, headerName, true );
    }

    public static DFColumn Parse( ICollection data, string headerName, bool parse )
    {
      // The caller supplies the name, so no element is treated as a header.
      return Parse( data, false, headerName, parse );
    }

    /// <summary>
    /// Only picks an empty column type from the DataColumn type. Types not listed fall back to the
    /// generic column, and no values are copied.
    /// </summary>
    public static DFColumn Parse( DataColumn column )
    {
      if( column.DataType == typeof( double ) || column.DataType == typeof( float ) )
      {
        return new DFNumericColumn( column.ColumnName );
      }
      if( column.DataType == typeof( short ) || column.DataType == typeof( int ) ||
        column.DataType == typeof( ushort ) )
      {
        return new DFIntColumn( column.ColumnName );
      }
      if( column.DataType == typeof( System.DateTime ) )
      {
        return new DFDateTimeColumn( column.ColumnName );
      }
      if( column.DataType == typeof( bool ) )
      {
        return new DFBoolColumn( column.ColumnName );
      }
      if( column.DataType == typeof( string ) )
      {
        return new DFStringColumn( column.ColumnName );
      }
      return new DFGenericColumn( column.ColumnName );
    }

    internal static DFColumn Parse(
      ICollection data, bool hasHeader, string headerName, bool parse )
    {
      // The name comes from the first string, which is then removed from the strings, so they are
      // one shorter than data.
      string[] strings = StringArray.ToArray( data );
      string name = headerName;

      if( hasHeader )
      {
        name = StringArray.TrimFront( ref strings );
      }

      // The array is sized from data.Count, so it always covers strings, whether or not a header
      // was removed.
      bool[] missingValues = new bool[ data.Count ];
      for( int i = 0; i < strings.Length; i++ )
      {
        missingValues[ i ] = StatsSettings.ParseAsMissing( strings[ i ] );
      }

      // The first type that accepts every non-missing value wins, so "1", "2" becomes an int
      // column, not a double one. Any exception just moves on to the next type.
      if( parse )
      {
        // Try int, then double, then bool
        try
        {
          DFIntColumn intColumn = new DFIntColumn( name );
          for( int i = 0; i < strings.Length; i++ )
          {
            if( missingValues[ i ] )
            {
              intColumn.Add( intColumn.MissingValue );
            }
            else
            {
              intColumn.Add( strings[ i ] );
            }
          }
          return intColumn;
        }
        catch( Exception )
        { }

        try
        {
          DFNumericColumn doubleColumn = new DFNumericColumn( name );
          for( int i = 0; i < strings.Length; i++ )
          {
            if( missingValues[ i ] )
            {
              doubleColumn.Add( doubleColumn.MissingValue );
            }
            else
            {
              doubleColumn.Add( strings[ i ] );
            }
          }
          return doubleColumn;
        }
        catch( Exception )
        { }

        try
        {
          DFBoolColumn boolColumn = new DFBoolColumn( name );
          for( int i = 0; i < strings.Length; i++ )
          {
            if( missingValues[ i ] )
            {
              boolColumn.Add( boolColumn.MissingValue );
            }
            else
            {
              boolColumn.Add( strings[ i ] );
            }
          }
          return boolColumn;
        }
        catch( Exception )
        { }
      }
      // if at first you don't succeed
      DFStringColumn stringColumn = new DFStringColumn( name );
      for( int i = 0; i < strings.Length; i++ )
      {
        if( missingValues[ i ] )
        {
          stringColumn.Add( stringColumn.MissingValue );
        }
        else
        {
          stringColumn.Add( strings[ i ] );
        }
      }
      return stringColumn;
    }
    #endregion Parsing methods

    #region Protected members
    protected string name_ = "";
    protected string label_ = "";
    protected ArrayList list_;    // data values
    protected object missingValue_; // token for missing values
    internal Dictionary properties_;

    protected const string valuesName_ = "values";
    protected const string missingValueName_ = "missingValue";

    #endregion Protected members

    #region Private members
    private const string nameName_ = "name";
    private const string labelName_ = "label";
    private const string propertiesName_ = "properties";
    #endregion Private members
  }
}
