using System;
using System.Windows.Forms;

using CenterSpace.NMath.Core;

#region public class DFIntColumn : DFColumn
namespace CenterSpace.NMath.Stats
{
  // <summary>
  // NMath Stats DataFrame column of <c>System.Int32</c> objects.
  // </summary>
  // <example>
  // The following code illustrates how to create instances of <c>DFIntColumn</c>:
  // <code>
  // // Create a DFIntColumn called AGE
  // DFIntColumn ageColumn = new DFIntColumn( "AGE", new int[] { 23, 19, 45, 33} );
  // System.Console.WriteLine( ageColumn );
  //
  // // Create a DFIntColumn called EMP_ID using the NMath Core IntArray class
  // IntArray ids = new IntArray( 5, 0 );    
  // for( int i = 0; i < ids.Length; i++ )
  //    ids[i] = i;
  //
  // DFIntColumn idColumn = new DFIntColumn( "EMP_ID", ids );
  // System.Console.WriteLine( idColumn );
  //
  // // Create a DFIntColumn from an existing DFIntColumn
  // DFIntColumn ageCopy = new DFIntColumn( "AGE_COPY", ageColumn );
  // </code>
  // </example>
  [Serializable]
  public class DFIntColumn : DFColumn
  {
    #region Constructors

    /// <summary>
    /// Creates an empty NMath.Stats <c>DFIntColumn</c>.
    /// </summary>
    protected DFIntColumn()
    {
    }

    /// <summary>
    /// Creates an NMath.Stats <c>DFIntColumn</c> with specified 
    /// name.
    /// </summary>
    /// <param name="name">Name of the column.</param>
    public DFIntColumn( string name )
      : base( name )
    {
      // New columns take their format and missing value from the global StatsSettings at the time
      // they are built.
      IntegerFormat = StatsSettings.IntegerFormat;
      MissingValue = StatsSettings.IntegerMissingValue;
    }

    /// <summary>
    /// Creates an NMath.Stats <c>DFIntColumn</c> with specified 
    /// name and column data <c>System.Int32</c> array.
    /// </summary>
    /// <param name="name">Name of the column.</param>
    /// <param name="data">Column data.</param>
    public DFIntColumn( string name, params int[] data )
      : this( name )
    {
      // The missing-value marker is set by the constructor chained before this line, so stored
      // values that match it will read as missing.
      list_.AddRange( IntArray.ToArray( data ) );
    }

    /// <summary>
    /// Creates a new column from another DFColumn element.
    /// </summary>
    /// <param name="name">Name of the new column.</param>
    /// <param name="data">
    /// <para>
    /// The data passed can be either a <c>DFIntColumn</c> or 
    /// a <c>DFDoubleColumn</c>.
    /// </para>
    /// </param>
    /// <exception cref="InvalidArgumentException">If the original column 
    /// cannot be converted to an int array.</exception>
    public DFIntColumn( string name, IDFColumn data )
      : base( name )
    {
      // if column is an int column, copy the format and missing value
      if ( data.ColumnType == ColumnType )
      {
        // The cast is valid only because ColumnType was just matched to typeof(int). Another
        // column type reporting int would fail the cast here.
        IntegerFormat = ( (DFIntColumn)data ).IntegerFormat;
        MissingValue = ( (DFIntColumn)data ).MissingValue;
      }
      else  // otherwise, use the globals
      {
        IntegerFormat = StatsSettings.IntegerFormat;
        MissingValue = StatsSettings.IntegerMissingValue;
      }

      try
      {
        for ( int i = 0; i < data.Count; i++ )
        {
          // Missing entries are rewritten as this column's own marker, so a double column's
          // missing value carries over as missing rather than being converted as a number.
          if ( data.IsMissing( i ) )
            Add( MissingValue );
          else
            Add( data[i] );
        }
      }
      catch ( FormatException e )
      {
        // A value that cannot become an int surfaces as InvalidArgumentException, with the
        // FormatException kept as the inner exception.
        throw new InvalidArgumentException( 
          "Could not convert data in column constructor.", e );
      }
    }
    #endregion // Constructors

    #region Properties

    /// <summary>
    /// Returns the <c>System.Type</c> contained in this column.
    /// </summary>
    public override Type ColumnType
    {
      get
      {                
        return typeof(int);
      }
    }

    /// <summary>
    /// Gets or sets the format used to generate strings showing 
    /// the values in this column.
    /// </summary>
    /// <remarks>
    /// All the possible integer format strings to be used with 
    /// <c>String.Format</c>.  Format specifiers here are case 
    /// sensitive and specifiers that accept precision specifiers 
    /// accept cardinal numbers (0, 1, 2, 3...). See MSDN help for 
    /// details.
    /// </remarks>
    public string IntegerFormat
    {
      get
      {        
        return properties_.GetStringValue( "IntegerFormat", 
          StatsSettings.IntegerFormat );                
      }
      set
      {
        // A null value resets the format to the global default, so the getter never returns null
        // from this setter.
        if( value == null )
        {
          properties_[ "IntegerFormat" ] = StatsSettings.IntegerFormat;
          return;          
        }
        properties_[ "IntegerFormat" ] = value;
      }
    }

    /// <summary>
    /// Gets or sets the missing value for this column.
    /// </summary>
    public int MissingValue
    {
      get
      {
        // The cast implies missingValue_ is stored as a wider or boxed type; the setter writes an
        // int, so the cast back holds.
        return (int)missingValue_;
      }
      set
      {
        // Changing the marker does not rewrite stored data. Cells equal to the old marker stop
        // counting as missing, and cells equal to the new one start.
        missingValue_ = value;
      }
    }

    /// <summary>
    /// Gets or sets the value at the specified index of the column.
    /// </summary>
    /// <param name="position">Index of value to set or get.</param>
    /// <returns>Value at the specified index of the column.</returns>
    public new int this[int position]
    {
      get
      {
        return (int)base[position];
      }
      set
      {
        base[ position ] = value;
      }
    }
    #endregion

    #region Methods

    /// <summary>
    /// Applies a function to the elements of the column and creates
    /// a new column of the same type with the resulting elements.
    /// </summary>
    /// <param name="name">Optional name of the new column.</param>
    /// <param name="function">A function.</param>
    /// <returns>A new column of the same type.</returns>
    public DFIntColumn Apply( String name, NMathFunctions.IntUnaryFunction function )
    {
      // The new column is built from a copy of the values, so writing to c never changes this
      // column.
      DFIntColumn c = new DFIntColumn( name, ToIntArray() );
      for ( int i = 0; i < Count; i++ )
      {
        // The function also runs on missing entries, and a result may coincide with the marker.
        // Note that c has the global missing value, not this column's.
        c[i] = function( this[i] );
      }
      return c;
    }

    /// <summary>
    /// Applies a function to the elements of the column and scalar and creates
    /// a new column of the same type with the resulting elements.
    /// </summary>
    /// <param name="name">Optional name of the new column.</param>
    /// <param name="function">A function.</param>
    /// <param name="x">A scalar.</param>
    /// <returns>A new column of the same type.</returns>
    public DFIntColumn Apply( String name, NMathFunctions.IntBinaryFunction function, 
      int x )
    {
      DFIntColumn c = new DFIntColumn( name, ToIntArray() );
      for ( int i = 0; i < Count; i++ )
      {
        c[i] = function( this[i], x );
      }
      return c;
    }

    /// <summary>
    /// Applies a two element function to the elements of the column and 
    /// another column, and creates a new column of the same type with the 
    /// resulting elements.
    /// </summary>
    /// <param name="name">Optional name of the new column.</param>
    /// <param name="function">A two element function to apply.</param>
    /// <param name="column">A second column.</param>
    /// <returns>A new column of the same type.</returns>
    /// <exception cref="MismatchedSizeException">If the two columns have
    /// different lengths.</exception>
    public DFIntColumn Apply( String name, NMathFunctions.IntBinaryFunction function,
      DFIntColumn column )
    {
      // The lengths must match, because element i is paired with element i of the other column.
      if ( Count != column.Count )
        throw new MismatchedSizeException( "Apply binary function", Count, column.Count);

      DFIntColumn c = new DFIntColumn( name, ToIntArray() );
      for ( int i = 0; i < Count; i++ )
      {
        c[i] = function( this[i], column[i] );
      }
      return c;
    }

    /// <summary>
    /// Applies a <c>LogicalIntFunction</c> to the elements of the column
    /// to generate a new <c>DFIntColumn</c>, with the elements for which the 
    /// <c>LogicalIntFunction</c> is true. This <see href="http://www.cs.uu.nl/docs/vakken/fp/Course/Chapter12.html">
    /// filtering</see> operation is similar to a combination of the XQuery <c>For</c> and 
    /// <c>Where</c> clauses.
    /// </summary>
    /// <param name="name">Name of new column.</param>
    /// <param name="function">A <c>LogicalIntFunction</c>.</param>
    public DFIntColumn Apply( String name, StatsFunctions.LogicalIntFunction function )
    {
      // The copy keeps this column's missing value, because the copy constructor takes it from an
      // int column.
      DFIntColumn c = new DFIntColumn( name, this );
      return (DFIntColumn)c.SubColumn( new Subset( StatsFunctions.If( c, function ) ) );
    }

    /// <summary>
    /// Applies a function to the elements of the int column  and creates
    /// a new column of corresponding type with the resulting elements.
    /// </summary>
    /// <param name="name">Name of new column.</param>
    /// <param name="function">A <c>DoubleUnaryFunction</c>.</param>
    public DFNumericColumn Apply( String name, NMathFunctions.DoubleUnaryFunction function)
    {
      // Conversion to numeric goes through the IDFColumn constructor, which is expected to carry
      // missing entries across as missing.
      DFNumericColumn c = new DFNumericColumn( name, this);
      return c.Transform( function );
    }

    /// <summary>
    /// Applies a two element function to the elements of the column and a
    /// scalar and creates a new column of corresponding type with the resulting 
    /// elements.
    /// </summary>
    /// <param name="name">Optional name of the new column.</param>
    /// <param name="function">A two element function to apply.</param>
    /// <param name="d">A scalar.</param>
    public DFNumericColumn Apply( String name, NMathFunctions.DoubleBinaryFunction function, 
      double d )
    {
      DFNumericColumn c = new DFNumericColumn( name, this );
      return c.Transform( function, d );
    }

    /// <summary>
    /// Applies a NMathFunctions.DoubleIntFunction to the elements of the int 
    /// column and a scalar and creates a new column of corresponding type with 
    /// the resulting elements.
    /// </summary>
    /// <param name="name">Optional name of the new column.</param>
    /// <param name="function">A NMathFunctions.DoubleIntFunction to apply.</param>
    /// <param name="x">A scalar.</param>
    public DFNumericColumn Apply( String name, NMathFunctions.DoubleIntFunction function, 
      int x )
    {
      DFNumericColumn c = new DFNumericColumn( name, this );
      return c.Transform( function, x );
    }

    /// <summary>
    /// Applies a two element function to the elements of the column and a 
    /// vector and creates a new column of corresponding type with the 
    /// resulting elements.
    /// </summary>
    /// <param name="name">Optional name of the new column.</param>
    /// <param name="function">A two element function to apply.</param>
    /// <param name="v">A vector.</param>
    /// <exception cref="MismatchedSizeException">If the vector has a
    /// different length.</exception>
    public DFNumericColumn Apply( String name, NMathFunctions.DoubleBinaryFunction function,
      DoubleVector v )
    {
      DFNumericColumn c = new DFNumericColumn( name, this );
      return c.Transform( function, v );
    }

    /// <summary>
    /// Applies a two element function to the elements of the column and 
    /// another column, and creates a new column of corresponding type with the 
    /// resulting elements.
    /// </summary>
    /// <param name="name">Optional name of the new column.</param>
    /// <param name="function">A two element function to apply.</param>
    /// <param name="column">A second column.</param>
    /// <returns>A new numeric column.</returns>
    /// <exception cref="MismatchedSizeException">If the two columns have
    /// different lengths.</exception>
    public DFNumericColumn Apply( String name, NMathFunctions.DoubleBinaryFunction function,
      DFNumericColumn column )
    {
      DFNumericColumn c = new DFNumericColumn( name, this );
      return c.Transform( function, column );
    }

    /// <summary>
    /// Applies a <c>LogicalDoubleFunction</c> to the elements of the column
    /// to generate a new <c>DFNumericColumn</c>, with the elements for which the 
    /// <c>LogicalDoubleFunction</c> is true. This <see href="http://www.cs.uu.nl/docs/vakken/fp/Course/Chapter12.html">
    /// filtering</see> operation is similar to a combination of the XQuery <c>For</c> and 
    /// <c>Where</c> clauses.
    /// </summary>
    /// <param name="name">Name of new column.</param>
    /// <param name="function">A <c>LogicalDoubleFunction</c>.</param>
    public DFNumericColumn Apply( String name, StatsFunctions.LogicalDoubleFunction function )
    {
      DFNumericColumn c = new DFNumericColumn( name, this );
      return (DFNumericColumn)c.SubColumn( new Subset( StatsFunctions.If( c, function ) ) );
    }

    /// <summary>
    /// Returns a copy of this <c>DFIntColumn</c> with rows containing 
    /// missing values removed.
    /// </summary>
    /// <returns>Clean <c>DFIntColumn</c>.</returns>
    public new DFIntColumn Clean()
    {
      // The cast is valid because SubColumn, which Clean presumably relies on, is overridden below
      // to return a DFIntColumn.
      return (DFIntColumn)base.Clean();
    }

    /// <summary>
    /// Returns a deep copy of this DFIntColumn.
    /// </summary>
    /// <returns>A deep copy of this DFIntColumn.</returns>
    public override Object Clone()
    {
      // The parameterless constructor leaves the format and marker unset; SetClone is relied on to
      // copy them together with the data.
      DFIntColumn clone = new DFIntColumn();
      DFColumn.SetClone( this, clone );
      return clone;
    }

    /// <summary>
    /// Converts an object to int32.
    /// </summary>
    /// <param name="obj">Object to be converted.</param>
    /// <returns>The converted object.</returns>
    public override Object Convert( Object obj )
    {
      return System.Convert.ToInt32( obj );
    }

    /// <summary>
    /// Tests if the value at the specified index is a missing value.
    /// </summary>
    /// <param name="i">The index of the elements to check.</param>
    /// <returns>true if the value is missing; false otherwise.</returns>
    public override bool IsMissing( int i )
    {
      // Missing is detected by value alone, so a real value equal to MissingValue cannot be told
      // apart from a missing one.
      return this[i] == MissingValue;
    }

    /// <summary>
    /// Creates a new column from the subset of the current column's data
    /// specified by the subset.
    /// </summary>
    /// <param name="subset">Subset of the current column to copy.</param>
    /// <returns>New column based upon the specified subset of the current column.</returns>
    public override IDFColumn SubColumn( Subset subset )
    {
      DFIntColumn result = new DFIntColumn();
      DFColumn.SetClone( this, result, subset );
      return result;
    }

    /// <summary>
    /// Returns a printable string corresponding to the cell at the specified
    /// index in the column.
    /// </summary>
    /// <param name="index">Index of the value which will be converted to a string.</param>
    /// <returns>A string representation of the value at the specified index.</returns>
    public override string ToString(int index)
    {
      // Missing cells print the global missing string, not the number used as the marker.
      if ( IsMissing( index ) )
        return StatsSettings.StringMissingValue;

      return Numerics.ToString( this[index], IntegerFormat );
    }

    /// <summary>
    /// Converts the column to a string array.
    /// </summary>
    /// <returns>The column values as strings.</returns>
    public override string[] ToStringArray()
    {
      string[] raw = new string[ Count ];
      for ( int i = 0; i < Count; i++ )
      {
        if ( IsMissing( i ) )
          raw[i] = StatsSettings.StringMissingValue;
        else
          raw[ i ] = Numerics.ToString( this[i], IntegerFormat );
      }
      return raw;
    }

    /// <summary>
    /// Replaces each element with the values returned by the function
    /// and returns the Column for convenience.
    /// </summary>
    /// <param name="function">A function.</param>
    /// <returns>The same column, for convenience.</returns>
    public DFIntColumn Transform( NMathFunctions.IntFunction function )
    {
      for ( int i = 0; i < Count; i++ )
      {
        // The generator takes no argument and is called once per row, in order from the first row
        // to the last.
        this[i] = function();
      }

      return this;
    }

    /// <summary>
    /// Applies function to each element and replaces the element with
    /// the return value, returning the column for convenience.
    /// </summary>
    /// <param name="function">A function.</param>
    /// <returns>The same column, for convenience.</returns>
    public DFIntColumn Transform( NMathFunctions.IntUnaryFunction function )
    {
      int value;
      for ( int i = 0; i < Count; i++ )
      {
        value = this[i];
        // This changes the column in place, and missing entries are passed to the function like
        // any other value.
        this[i] = function( value );
      }

      return this;
    }

    /// <summary>
    /// Applies a two-element function to each element and a scalar and 
    /// and replaces the element with the return value, returning the 
    /// column for convenience.
    /// </summary>
    /// <param name="function">A two element function to apply.</param>
    /// <param name="x">A scalar.</param>
    /// <returns>The original column for convenience.</returns>
    public DFIntColumn Transform( NMathFunctions.IntBinaryFunction function, int x )
    {
      int value;
      for ( int i = 0; i < Count; i++ )
      {
        value = this[i];
        this[i] = function( value, x );
      }

      return this;
    }

    /// <summary>
    /// Applies a two-element function to each element of the column and 
    /// the corresponding element of the second column, replacing the 
    /// element with the return value, and returning the original column 
    /// for convenience.
    /// </summary>
    /// <param name="function">A two element function to apply.</param>
    /// <param name="column">The second column.</param>
    /// <returns>The original column for convenience.</returns>
    /// <exception cref="MismatchedSizeException">If the two columns have
    /// a different number of rows.</exception>
    public DFIntColumn Transform( NMathFunctions.IntBinaryFunction function, DFIntColumn column )
    {
      // The size is checked before anything is written, so a mismatch leaves this column
      // unchanged.
      if ( Count != column.Count )
        throw new MismatchedSizeException( "Apply binary function", Count, column.Count);

      int value;
      for ( int i = 0; i < Count; i++ )
      {
        value = this[i];
        this[i] = function( value, column[i] );
      }

      return this;
    }
    #endregion
  }
}
#endregion // public class DFIntColumn : DFColumn
