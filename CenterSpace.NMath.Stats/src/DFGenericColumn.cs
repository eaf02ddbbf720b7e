using System;
using System.Collections;
using System.Collections.Generic;
using CenterSpace.NMath.Core;
using NMathFunctions = CenterSpace.NMath.Core.NMathFunctions;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// A <see cref="DFColumn"/> that stores arbitrary data.
  /// </summary>
  [Serializable]
  public class DFGenericColumn : DFColumn
  {
    //
    // Constructors
    //

    /// <summary>
    /// Protected constructor so that cloning can work, 
    /// but general construction will be disallowed.
    /// </summary>
    protected DFGenericColumn() : base() {}
    
    /// <summary>
    /// Constructs a <see cref="DFGenericColumn"/> that stores arbitrary objects.
    /// </summary>
    /// <param name="name">The name of the column.</param>
    /// <remarks>
    /// The <see cref="DFColumn.MissingValue"/>
    /// is set to the default for generic columns,
    /// <see cref="StatsSettings.GenericMissingValue"/>.
    /// </remarks>
    public DFGenericColumn( string name ) 
        : base( name )
    {
      // Set in the constructor so that every constructor chaining through this one starts with the
      // generic sentinel.
      MissingValue = StatsSettings.GenericMissingValue;
    }

    /// <summary>
    /// Constructs a <see cref="T:DFGenericColumn"/> containing
    /// with the contents of <paramref name="data"/>. 
    /// </summary>
    /// <param name="name">The name of the column.</param>
    /// <param name="data">Initial column data</param>
    /// <remarks>
    /// <para>
    /// The <see cref="DFColumn.MissingValue"/>
    /// is set to the default for generic columns,
    /// <see cref="StatsSettings.GenericMissingValue"/>.
    /// </para>
    /// </remarks>
    public DFGenericColumn( string name, ICollection data )
      : this( name, data, false )
    {}

    /// <summary>
    /// Copies data element by element. Entries the source reports as missing are stored as this
    /// column's own sentinel, so the missing marker carries over even when the two columns use
    /// different sentinels.
    /// </summary>
    public DFGenericColumn( string name, IDFColumn data )
        : base( name )
    {
      // MissingValue has to be chosen before the loop, because the loop writes it for missing
      // entries.
      if ( data is DFGenericColumn )
      {
        MissingValue = ( (DFGenericColumn)data ).MissingValue;
      }
      else
      {
        MissingValue = StatsSettings.GenericMissingValue;
      }
      for ( int i = 0; i < data.Count; i++ )
      {
        if ( data.IsMissing( i ) )
        {
          Add( MissingValue );
        }
        else
        {
          Add( data[i] );
        }
      }
    }

    /// <summary>
    /// Constructs a <see cref="T:DFGenericColumn"/> containing
    /// with the contents of <paramref name="data"/>. 
    /// </summary>
    /// <param name="name">The name of the column.</param>
    /// <param name="data">Initial column data</param>
    /// <param name="hasHeader">
    /// If this parameter is <see langword="true"/>, then the first item in
    /// <paramref name="data"/> is treated as a header and is not stored.
    /// </param>
    /// <remarks>
    /// <para>
    /// The <see cref="DFColumn.MissingValue"/>
    /// is set to the default for generic columns,
    /// <see cref="StatsSettings.GenericMissingValue"/>.
    /// </para>
    /// </remarks>
    internal DFGenericColumn( string name, ICollection data, bool hasHeader )
      : this( name )
    {      
      list_.AddRange( data );
      
      // The header is dropped after the copy, so the stored column holds one fewer item than data.
      if ( hasHeader )
      {
        list_.RemoveAt( 0 );
      }
    }

    /// <summary>
    /// Returns <see langword="typeof"/>( object ).
    /// </summary>
    public override Type ColumnType
    {
      get { return typeof( object ); }
    }

 
    /// <summary>
    /// Return a new column whose contents are the result of applying 
    /// the <paramref name="function"/> to each of the column's values, 
    /// cast into objects.
    /// </summary>
    /// <param name="name">Name of the new column.</param>
    /// <param name="function">The function to apply.</param>
    public DFGenericColumn Apply(
      string name, NMathFunctions.ObjectUnaryFunction function )
    {
      // The result starts as a copy of this column, so it has the same length, and each entry is
      // then overwritten. Missing entries are also passed to the function.
      DFGenericColumn result =
        new DFGenericColumn( name, (ICollection)ToArray() );

      for ( int i = 0; i < this.Count; i++ )
      {
        result[i] = function( this[i] );
      }
      return result;
    }

    /// <summary>
    /// Return a new column whose contents are the result of applying 
    /// <paramref name="function"/> to each of the column's values, 
    /// cast into objects.
    /// </summary>
    /// <param name="name">Name of the new column.</param>
    /// <param name="function">The function to apply</param>
    public DFGenericColumn Apply(
        string name, NMathFunctions.ObjectBinaryFunction function, object o )
    {
      DFGenericColumn result =
        new DFGenericColumn( name, (ICollection)this.ToArray() );

      for ( int i = 0; i < this.Count; i++ )
      {
        result[i] = function( this[i], o );
      }
      return result;
    }

    /// <summary>
    /// Applies function to every missing-value-free pair of elements in the 
    /// this object and in 
    /// <paramref name="column"/> and returns the result in a new vector of 
    /// objects.
    /// </summary>
    /// <param name="name">Name of the new column.</param>
    /// <param name="function">The function to apply.</param>
    /// <param name="column">Column of values to pair with the values in this object.</param>
    /// <exception cref="MismatchedSizeException">
    /// Thrown if <paramref name="column"/> is not
    /// of same length as this object.
    /// </exception>

    public DFGenericColumn Apply(
      string name, NMathFunctions.ObjectBinaryFunction function, 
      DFGenericColumn column )
    {
      // Elements are paired by index, so both columns must have the same Count.
      if ( Count != column.Count )
        throw new MismatchedSizeException( "Apply binary function", Count, column.Count );

      DFGenericColumn result =
        new DFGenericColumn( name, (ICollection)this.ToArray() );

      for ( int i = 0; i < this.Count; i++ )
      {
        result[i] = function( this[i], column[i] );
      }
      return result;
    }

    /// <summary>
    /// Apply a function to a column that converts each
    /// entry into a <see langword="double"/>.
    /// </summary>
    public DFNumericColumn Apply( string name, NMathFunctions.DoubleUnaryFunction function )
    {
      // Each of the numeric Apply overloads first converts this column into a new DFNumericColumn.
      // The transform then runs on that copy, leaving this column untouched.
      DFNumericColumn temp = new DFNumericColumn( name, (IDFColumn)this );
      return temp.Transform( function );
    }

    /// <summary>
    /// Apply a function, along with a single <see langword="double"/>, 
    /// to a column that converts each entry into a 
    /// <see langword="double"/> before applying the function.
    /// </summary>
    public DFNumericColumn Apply( string name, NMathFunctions.DoubleBinaryFunction function, double d )
    {
      DFNumericColumn temp = new DFNumericColumn( name, (IDFColumn)this );
      return temp.Transform( function, d );
    }

    /// <summary>
    /// Applies a function, along with an <see langword="int"/>, 
    /// to a column that converts each entry into a 
    /// <see langword="double"/> before applying the function.
    /// </summary>
    /// <param name="name">Name of the new column.</param>
    /// <param name="function">The function to apply.</param>
    /// <param name="x">An <see langword="int"/> value, usually an index.</param>
    public DFNumericColumn Apply(
      string name, 
      NMathFunctions.DoubleIntFunction function,
      int x
      )
    {
      DFNumericColumn temp = new DFNumericColumn( name, (IDFColumn)this );
      return temp.Transform( function, x );
    }

    /// <summary>
    /// Applies a function of two <see langword="doubles"/>,
    /// along with a vector of <see langword="double"/>,
    /// to a column that converts each entry into a
    /// <see langword="double"/> before applying the function.
    /// </summary>
    /// <param name="name">Name of the new column.</param>
    /// <param name="function">The function to apply.</param>
    /// <param name="v">A vector of <see langword="double"/>s,
    /// e.g. for storing intermediate values.</param>
    public DFNumericColumn Apply( 
      string name, NMathFunctions.DoubleBinaryFunction function, 
      DoubleVector v )
    {
      DFNumericColumn temp = new DFNumericColumn( name, (IDFColumn)this );
      return temp.Transform( function, v );
    }
    
    /// <summary>
    /// Applies a function of two <see langword="doubles"/>.
    /// Each entry in the specified column is converted to a <see langword="double"/>.
    /// </summary>
    public DFNumericColumn Apply(
        string name, NMathFunctions.DoubleBinaryFunction function, 
        DFNumericColumn column )
    {
      DFNumericColumn temp = new DFNumericColumn( name, (IDFColumn)this );
      return temp.Transform( function, column );
    }

    /// <summary>
    /// Apply a logical function that returns boolean to a column.  
    /// Each entry is converted into <see langword="double"/>.
    /// </summary>
    public DFNumericColumn Apply( string name, StatsFunctions.LogicalDoubleFunction function )
    {
      DFNumericColumn temp = new DFNumericColumn( name, (IDFColumn)this );
      // Keeps only the entries for which the logical function is true, so the result can be
      // shorter than this column.
      return (DFNumericColumn)temp.SubColumn( new Subset( StatsFunctions.If( (IDFColumn)temp, function ) ) );
    }


    /// <summary>
    /// Creates a new column corresponding to the given subset of the current one.
    /// </summary>
    public new DFGenericColumn Clean()
    {
      return (DFGenericColumn)base.Clean();
    }   
    
    /// <summary>
    /// Creates a deep copy of this object.
    /// </summary>
    /// <returns>A clone of this object.</returns>
    public override object Clone()
    {
      // Uses the protected constructor, and SetClone then fills in the name, data and sentinel.
      DFGenericColumn result = new DFGenericColumn();
      SetClone( this, result );
      return result;
    }

    /// <summary>
    /// Test whether value <paramref name="i"/> is the missing value sentinel.
    /// </summary>
    /// <remarks>
    /// Necessary because attempts to test 'this[ i ] == null' does not work.
    /// </remarks>
    public override bool IsMissing( int i )
    {
      // Calling Equals on a null entry would throw, so null is handled separately: it counts as
      // missing only when the sentinel is itself null.
      return ( this[i] == null ) ? MissingValue == null :
        this[i].Equals( MissingValue );
    }

    /// <summary>
    /// Select a subset of this column using the specified <see cref="Subset"/>.
    /// </summary>
    /// <param name="subset">A subset of this column specified by a vector of indices.</param>
    public override IDFColumn SubColumn( Subset subset )
    {
      DFGenericColumn result = new DFGenericColumn();
      SetClone( this, result, subset );
      return result;
    }    


    /// <summary>
    /// Apply a transformation to the entire column.
    /// </summary>
    public DFGenericColumn Transform( NMathFunctions.ObjectFunction function )
    {
      // Unlike Apply, every Transform overload changes this column in place and returns it so that
      // calls can be chained.
      for ( int i = 0; i < Count; i++ )
      {
        // The function takes no argument, so every entry is replaced regardless of its old value.
        this[i] = function();
      }
      return this;
    }

    /// <summary>
    /// Apply a transformation to all of the reference values in 
    /// this <see cref="T:DFGenericColumn"/>.
    /// </summary>
    /// <param name="function">The function to apply.</param>
    public DFGenericColumn Transform( NMathFunctions.ObjectUnaryFunction function )
    {
      for ( int i = 0; i < Count; i++ )
      {
        object d = this[i];
        this[i] = function( d );
      }
      return this;
    }

    /// <summary>
    /// Apply a transformation to all of the reference values,
    /// along with an additional <see langword="object"/>, 
    /// in this <see cref="T:DFGenericColumn"/>.
    /// </summary>
    /// <param name="function">The function to apply.</param>
    /// <param name="o">The object for the binary operation.</param>
    public DFGenericColumn Transform( NMathFunctions.ObjectBinaryFunction function, 
                                      object o )
    {
      for ( int i = 0; i < Count; i++ )
      {
        object d = this[i];
        this[i] = function( d, o );
      }
      return this;
    }

    
    /// <summary>
    /// Apply a transformation based on another column,
    /// usually element-wise.
    /// </summary>
    public DFGenericColumn Transform( NMathFunctions.ObjectBinaryFunction function,
                                      DFGenericColumn column )
    {
      // The size check comes before any write, so a mismatch leaves the column unchanged.
      if ( Count != column.Count )
        throw new MismatchedSizeException( "Apply binary function", Count, column.Count );

      for ( int i = 0; i < Count; i++ )
      {
        object d = this[i];
        this[i] = function( d, column[i] );
      }
      return this;
    }
  }
}
