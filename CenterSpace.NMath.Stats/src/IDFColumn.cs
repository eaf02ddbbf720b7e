using System;
using System.Collections;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// A data frame column.
  /// </summary>
  /// <remarks>
  /// This column type can be used for DataFrame <see cref="IDataFrame.Rows">rows</see>
  /// where each row may contain values of different types.
  /// </remarks>
  public interface IDFColumn : ICloneable, ICollection
  {
    #region Properties

    /// <summary>
    /// The data type enumeration.
    /// </summary>
    Type ColumnType { get; }

    /// <summary>
    /// Returns <c>true</c> if the column data is bool, otherwise <c>false</c>.
    /// </summary>
    [Obsolete( "Use is-operator to test if a data frame column is an instance of DFBoolColumn." )]
    bool IsBool { get; }

    /// <summary>
    /// Returns <c>true</c> if the column data is DateTime, otherwise <c>false</c>.
    /// </summary>
    [Obsolete( "Use is-operator to test if a data frame column is an instance of DFDateTimeColumn." )]
    bool IsDateTime { get; }

    /// <summary>
    /// Returns <c>true</c> if the column data type is numeric, otherwise returns <c>false</c>.
    /// </summary>
    bool IsNumeric { get; }

    /// <summary>
    /// The column label.
    /// </summary>
    /// <remarks>
    /// Labels are used by plot functions as labels on axes, for plot titles, and
    /// for data frame concatenation.
    /// </remarks>
    string Label { get; set; }

    /// <summary>
    /// The value used in place of any missing value for the column.
    /// <seealso cref="DataFrame.MissingValues"/>
    /// </summary>
    object MissingValue { get; set; }

    /// <summary>
    /// The column's name.
    /// </summary>
    string Name { get; }

    /// <summary>
    /// Gets or sets an object value at the given position. Use for untyped access to column data.
    /// </summary>
    object this[ int position ] { get; set; }

    #endregion

    #region Methods

    /// <summary>
    /// Appends a value to the end of the data frame column.
    /// </summary>
    /// <remarks>
    /// This operation can only be performed on column rows
    /// since columns are fixed length.
    /// </remarks>
    /// <param name="obj">The value to append. This value must be a types that
    /// that can be converted to the column <see cref="ColumnType"/>.</param>
    /// <exception cref="InvalidArgumentException"><paramref name="obj"/> was
    /// not a valid type.</exception>
    /// <exception cref="InvalidOperationException">Cannot add to a data frame column.</exception>
    void Add( object obj );

    /// <summary>
    /// Returns a column with all cells of the column whose index is listed
    /// in <c>HasMissing</c> removed.
    /// </summary>
    IDFColumn Clean();

    /// <summary>
    /// Converts the given value to the data type of the <see cref="ColumnType"/>.
    /// </summary>
    object Convert( object obj );

    /// <summary>
    /// Returns a factor based on the value of this data frame column.
    /// </summary>
    /// <returns>A new factor.</returns>
    Factor GetFactor();

    /// <summary>
    /// Returns a factor based on the given levels and the value of this data frame column.
    /// </summary>
    /// <param name="levels">The ordered levels of the factor to be built. Must contain
    /// <em>at least</em> the unique values of the column.</param>
    /// <returns>A new factor.</returns>
    Factor GetFactor( object[] levels );

    /// <summary>
    /// Inserts a value at the given position.
    /// </summary>
    void Insert( int position, object obj );

    /// <summary>
    /// Returns true if data frame is missing its value at the specified index.
    /// </summary>
    bool IsMissing( int i );

    /// <summary>
    /// Removes and returns a value at the given position.
    /// </summary>
    object RemoveAt( int position );

    /// <summary>
    /// Returns a new column with the data in the given <see cref="Slice"/>.
    /// </summary>
    /// <remarks>
    /// This operation can only be performed on column rows since columns are
    /// fixed length.
    /// </remarks>
    IDFColumn SubColumn( Slice slice );

    /// <summary>
    /// Returns a new column with the data at the given <see cref="Subset"/>.
    /// </summary>
    /// <remarks>
    /// This operation can only be performed on column rows since columns are
    /// fixed length.
    /// </remarks>
    IDFColumn SubColumn( Subset subset );

    /// <summary>
    /// Swaps the data values at two given indices in the DFColumn
    /// </summary>
    void Swap( int position1, int position2 );
    /// <summary>
    /// Returns the column values as an untyped array.
    /// </summary>
    Array ToArray();
    /// <summary>
    /// Returns a string form of each value in position order. See ToString(int) for a single cell.
    /// </summary>
    string[] ToStringArray();
    /// <summary>
    /// Returns the values as doubles for numeric calculation.
    /// </summary>
    double[] ToDoubleArray();
    DoubleVector ToDoubleVector();
    /// <summary>
    /// Returns the values as integers.
    /// </summary>
    int[] ToIntArray();
    /// <summary>
    /// Returns a string representation of the object at the given index in this 
    /// column.
    /// </summary>
    /// <param name="index">The index of the object.</param>
    /// <returns>A string representation.</returns>
    string ToString( int index );

    #endregion
  }
}
