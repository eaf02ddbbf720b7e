using System;

using CenterSpace.NMath.Core;
using DoubleFunction = CenterSpace.NMath.Core.NMathFunctions.DoubleFunction;
using DoubleUnaryFunction = CenterSpace.NMath.Core.NMathFunctions.DoubleUnaryFunction;
using DoubleBinaryFunction = CenterSpace.NMath.Core.NMathFunctions.DoubleBinaryFunction;
using DoubleIntFunction = CenterSpace.NMath.Core.NMathFunctions.DoubleIntFunction;

namespace CenterSpace.NMath.Stats
{
    /// <summary>
    /// Class representing a column of double precision floating point values in a
    /// DataFrame.
    /// </summary>
    [Serializable]
    public class DFNumericColumn : DFColumn
    {
        #region Protected construction

        /// <summary>
        /// Initializes a new instance of the <see cref="DFNumericColumn"/> class.
        /// </summary>
        /// <remarks>
        /// This protected constructor is provided for serialization purposes.
        /// </remarks>
        protected DFNumericColumn()
        {
        }

        #endregion

        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="DFNumericColumn"/> class with the
        /// specified name.
        /// </summary>
        /// <param name="name">The name of the new column.</param>
        public DFNumericColumn( string name )
            : base( name )
        {
            // NumericFormat and MissingValue come from global settings when no source column
            // supplies them.
            NumericFormat = StatsSettings.NumericFormat;
            MissingValue = StatsSettings.NumericMissingValue;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DFNumericColumn"/> class with the
        /// specified name and data.
        /// </summary>
        /// <param name="name">The name of the new column.</param>
        /// <param name="data">The data for the new column.</param>
        public DFNumericColumn( string name, params double[] data )
            : this( name )
        {
            // Can't just use constructor that takes an IEnumerable, since C# can't build
            // a doubleVector from a list of doubles.
            list_.AddRange( data );
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DFNumericColumn"/> class with the
        /// specified name and data.
        /// </summary>
        /// <param name="name">The name of the new column.</param>
        /// <param name="data">The data for the new column.</param>
        public DFNumericColumn( string name, DoubleVector data )
            : this( name )
        {
            // Can't just use constructor that takes an IEnumerable, since C# can't build
            // a doubleVector from a list of doubles.
            for ( int i = 0; i < data.Length; i++ )
            {
                // Values are copied one by one, so later changes to the vector do not reach the
                // column.
                list_.Add( data[i] );
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DFNumericColumn"/> class with the
        /// specified name and data.
        /// </summary>
        /// <param name="name">The name of the new column.</param>
        /// <param name="data">The data for the new column.</param>
        public DFNumericColumn( string name, int[] data )
            : this( name )
        {
            // Can't just call the base constructor passing data, because C# can't 
            // covert from int [] to double [].
            list_.AddRange( DoubleArray.ToArray( data ) );
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DFNumericColumn"/> class with the
        /// specified name and data.
        /// </summary>
        /// <param name="name">The name of the new column.</param>
        /// <param name="data">The data to copy into the new DFNumericColumn.</param>
        /// <remarks>
        /// Throws a <see cref="InvalidArgumentException"/> if the the input column
        /// cannot be converted to a column of doubles.
        /// </remarks>
        public DFNumericColumn( string name, IDFColumn data )
            : base( name )
        {
            // Format and missing value are copied only from another double column; the cast relies
            // on ColumnType being double only for DFNumericColumn.
            if ( data.ColumnType == ColumnType )
            {
                NumericFormat = ( (DFNumericColumn)data ).NumericFormat;
                MissingValue = ( (DFNumericColumn)data ).MissingValue;
            }
            else
            {
                NumericFormat = StatsSettings.NumericFormat;
                MissingValue = StatsSettings.NumericMissingValue;
            }

            try
            {
                for ( int i = 0; i < data.Count; i++ )
                {
                    if ( data.IsMissing( i ) )
                    {
                        // Missing source entries become this column's missing value, so a string
                        // missing marker never goes through double conversion.
                        Add( MissingValue );
                    }
                    else
                    {
                        Add( data[i] );
                    }
                }
            }
            catch ( FormatException err )
            {
                throw new InvalidArgumentException( "Could not convert data in " +
                    "column constructor.", err );
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the type of data in the column.
        /// </summary>
        public override Type ColumnType
        {
            get { return typeof( double ); }
        }

        /// <summary>
        /// Gets or sets the precision of the floating point format.
        /// </summary>
        /// <returns>The precision of the floating point format.</returns>
        public int FloatPrecision
        {
            get
            {
                // Only formats of the form F followed by digits report a precision; any other
                // format, or null, reports -1. For example, F3 gives 3.
                if ( ( NumericFormat == null ) ||
                    ( NumericFormat[0] != 'F' ) )
                {
                    return -1;
                }

                // The digits after F are parsed as the precision; a bare F with nothing after it
                // would make int.Parse throw.
                return int.Parse( NumericFormat.Substring( 1,
                  NumericFormat.Length - 1 ) );
            }
            set
            {
                // A negative precision clears the format, which the NumericFormat setter turns
                // back into the global default.
                if ( value < 0 )
                {
                    NumericFormat = null;
                    return;
                }

                // For example, 2 stores the format F2.
                NumericFormat = "F" + value.ToString();
            }
        }

        /// <summary>
        /// Gets or sets the numeric format.
        /// </summary>
        /// <returns>The numeric format.</returns>
        public string NumericFormat
        {
            get
            {
                // The format lives in the column properties bag and falls back to the global
                // default when not set there.
                return properties_.GetStringValue( "NumericFormat",
                  StatsSettings.NumericFormat );
            }
            set
            {
                // Null is never stored; it means reset to the global default format.
                if ( value == null )
                {
                    properties_["NumericFormat"] = StatsSettings.NumericFormat;
                }
                else
                {
                    properties_["NumericFormat"] = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the missing value for the column.
        /// </summary>
        /// <returns>The missing value for the column.</returns>
        public double MissingValue
        {
            get { return (double)missingValue_; }
            set { missingValue_ = value; }
        }

        /// <summary>
        /// Gets or sets the element at the specified index.
        /// </summary>
        public double this[int position]
            {
                get { return (double)base[position]; }
                set { base[position] = value; }
            }

        #endregion

        #region Public methods

        #region Apply methods

        #region Apply unary function to array

        /// <summary>
        /// Creates a new DFNumericColumn with a function applied to all data.
        /// </summary>
        /// <param name="name">The name of the new column.</param>
        /// <param name="function">A double unary function to apply to the data.</param>
        /// <returns>A new DFNumericColumn with a function applied to all data.</returns>
        public DFNumericColumn Apply( string name,
          DoubleUnaryFunction function )
        {

            DFNumericColumn column =
              new DFNumericColumn( name, ToDoubleArray() );

            for ( int i = 0; i < Count; i++ )
            {
                column[i] = function( this[i] );
            }

            return column;
        }

        #endregion

        #region Apply binary function to array with a double

        /// <summary>
        /// Creates a new DFNumericColumn with a function applied to all data.
        /// </summary>
        /// <param name="name">The name of the new column.</param>
        /// <param name="function">A double binary function to apply to the data.</param>
        /// <param name="d">The double to apply.</param>
        /// <returns>A new DFNumericColumn with a function applied to all data.</returns>
        public DFNumericColumn Apply( string name,
          DoubleBinaryFunction function, double d )
        {
            DFNumericColumn column = new DFNumericColumn( name, ToDoubleArray() );

            for ( int i = 0; i < Count; i++ )
            {
                column[i] = function( this[i], d );
            }

            return column;
        }

        #endregion

        #region Apply double/int function to array with int

        /// <summary>
        /// Creates a new DFNumericColumn with a function applied to all data.
        /// </summary>
        /// <param name="name">The name of the new column.</param>
        /// <param name="function">A double/int function to apply to the data.</param>
        /// <param name="x">The int to apply.</param>
        /// <returns>A new DFNumericColumn with a function applied to all data.</returns>
        public DFNumericColumn Apply( string name,
          DoubleIntFunction function, int x )
        {
            DFNumericColumn column = new DFNumericColumn( name, ToDoubleArray() );

            for ( int i = 0; i < Count; i++ )
            {
                column[i] = function( this[i], x );
            }

            return column;
        }

        #endregion

        #region Apply binary function to array with a DoubleVector

        /// <summary>
        /// Creates a new DFNumericColumn with a function applied to all data.
        /// </summary>
        /// <param name="name">The name of the new column.</param>
        /// <param name="function">Function A double binary function to apply to the data.</param>
        /// <param name="v">The DoubleVector argument to apply.</param>
        /// <returns>A new DFNumericColumn with a function applied to all data.</returns>
        public DFNumericColumn Apply( string name,
          DoubleBinaryFunction function,
          DoubleVector v )
        {
            if ( Count != v.Length )
            {
                throw new MismatchedSizeException( "Apply binary function",
                  Count, v.Length );
            }

            DFNumericColumn column =
              new DFNumericColumn( name, ToDoubleArray() );

            for ( int i = 0; i < Count; i++ )
            {
                column[i] = function( this[i], v[i] );
            }

            return column;
        }

        #endregion

        #region Apply binary function to array with a DFNumericColumn

        /// <summary>
        /// Creates a new DFNumericColumn with a function applied to all data.
        /// </summary>
        /// <param name="name">The name of the new column.</param>
        /// <param name="function">A double binary function to apply to the data.</param>
        /// <param name="column">The DFNumericColumn argument to apply.</param>
        /// <returns>A new DFNumericColumn with a function applied to all data.</returns>
        public DFNumericColumn Apply( string name,
          DoubleBinaryFunction function,
          DFNumericColumn column )
        {
            if ( Count != column.Count )
            {
                throw new MismatchedSizeException( "Apply binary function",
                  Count, column.Count );
            }

            DFNumericColumn result =
              new DFNumericColumn( name, ToDoubleArray() );

            for ( int i = 0; i < Count; i++ )
            {
                result[i] = function( this[i], column[i] );
            }

            return result;
        }

        #endregion

        #region Apply logical function to array

        /// <summary>
        /// Creates a new DFNumericColumn holding the elements for which a logical function
        /// returns true.
        /// </summary>
        /// <param name="name">The name of the new column.</param>
        /// <param name="function">A logical (boolean) double function to apply to the data.</param>
        /// <returns>
        /// A new DFNumericColumn holding the elements for which the logical function returns true.
        /// </returns>
        public DFNumericColumn Apply( string name,
          StatsFunctions.LogicalDoubleFunction function )
        {
            DFNumericColumn column = new DFNumericColumn( name, this );
            return (DFNumericColumn)column.SubColumn(
              new Subset( StatsFunctions.If( column, function ) ) );
        }

        #endregion

        #endregion

        #region Clean

        /// <summary>
        /// Creates a new DFNumericColumn with all missing values removed.
        /// </summary>
        /// <returns>A new DFNumericColumn with all missing values removed.</returns>
        new public DFNumericColumn Clean()
        {
            return (DFNumericColumn)base.Clean();
        }

        #endregion

        #region Clone

        /// <summary>
        /// Creates a deep copy of a DFNumericColumn object.
        /// </summary>
        /// <returns>A deep copy of a DFNumericColumn object.</returns>
        public override object Clone()
        {
            DFNumericColumn column = new DFNumericColumn();
            DFColumn.SetClone( this, column );
            return column;
        }

        #endregion

        #region Convert

        /// <summary>
        /// Converts an object to a double.
        /// </summary>
        /// <param name="obj">The object to convert.</param>
        /// <returns>The converted object.</returns>
        public override object Convert( object obj )
        {
            return System.Convert.ToDouble( obj );
        }

        #endregion

        #region IsMissing

        /// <summary>
        /// Indicates if an element is missing.
        /// </summary>
        /// <param name="i">The index of element to check.</param>
        /// <returns>
        /// True if the element is Double.NaN or any other value treated as missing in the
        /// column metadata; false otherwise.
        /// </returns>
        public override bool IsMissing( int i )
        {
            // NaN always counts as missing. A non-NaN missing value is also compared with ==,
            // which is needed because NaN never equals NaN, including itself.
            return double.IsNaN( this[i] ) ||
                ( ( !double.IsNaN( MissingValue ) ) &&
                  ( this[i] == MissingValue )
                );
        }

        #endregion

        #region SubColumn

        /// <summary>
        /// Returns a new DFNumericColumn with a subset of the original.
        /// </summary>
        /// <param name="subset">An Subset object used to create a sub-column.</param>
        /// <returns>A new DFNumericColumn with a subset of the original.</returns>
        public override IDFColumn SubColumn( Subset subset )
        {
            DFNumericColumn column = new DFNumericColumn();
            DFColumn.SetClone( this, column, subset );
            return column;
        }

        #endregion

        #region ToString

        /// <summary>
        /// Returns a string representation of the value at the specified index.
        /// </summary>
        /// <param name="index"> The index of the value.</param>
        /// <returns> A string representation of the value at the specified index.</returns>
        public override string ToString( int index )
        {
            if ( IsMissing( index ) )
            {
                // Missing entries print as the global string missing value, not as this column's
                // number, so a round trip through strings turns the missing value into that
                // marker.
                return StatsSettings.StringMissingValue;
            }

            return Numerics.ToString( this[index], NumericFormat );
        }

        /// <summary>
        /// Returns an array containing a string representation for each element of the column. 
        /// </summary>
        /// <returns>An array containing a string representation for each element of the column. </returns>
        /// <newkeywords>
        /// column, convert to string array
        /// </newkeywords>
        public override string[] ToStringArray()
        {
            string[] data = new string[Count];

            for ( int i = 0; i < Count; i++ )
            {
                if ( IsMissing( i ) )
                {
                    data[i] = StatsSettings.StringMissingValue;
                }
                else
                {
                    // Numbers are formatted with the column's format, for example 3.14159 with F2
                    // gives 3.14.
                    data[i] = Numerics.ToString( this[i], NumericFormat );
                }
            }

            return data;
        }

        #endregion

        #region Transform methods

        #region Transform double function

        /// <summary>
        /// Tranforms a DFNumericColumn by applying an double function to
        /// each element in the column.
        /// </summary>
        /// <param name="function">The function to apply.</param>
        /// <returns>The column with the function applied to each element.</returns>
        public DFNumericColumn Transform( DoubleFunction function )
        {
            for ( int i = 0; i < Count; i++ )
            {
                // Every element, including missing ones, is overwritten by a fresh call in place.
                this[i] = function();
            }

            return this;
        }

        #endregion

        #region Transform double function to array

        /// <summary>
        /// Tranforms a DFNumericColumn by applying an double function to
        /// each element in the column.
        /// </summary>
        /// <param name="function">The function to apply.</param>
        /// <returns>The column with the function applied to each element.</returns>
        public DFNumericColumn Transform( DoubleUnaryFunction function )
        {
            for ( int i = 0; i < Count; i++ )
            {
                double elt = this[i];

                // NaN entries are passed to the function too; whether they stay missing depends on
                // the function.
                this[i] = function( elt );
            }

            return this;
        }

        #endregion

        #region Transform double/int function to array with an int

        /// <summary>
        /// Tranforms a DFNumericColumn by applying a double/int function to
        /// each element in the column.
        /// </summary>
        /// <param name="function">The function to apply.</param>
        /// <param name="x">The int to apply.</param>
        /// <returns>The column with the function applied to each element.</returns>
        /// <example>
        /// Example 1: Sums all the Salary values and 2000.
        /// <code>
        /// Salaries.Transform(delegate(double s, int x) {return s + x;}, 2000);
        /// </code>
        /// </example>
        public DFNumericColumn Transform( DoubleIntFunction function, int x )
        {
            for ( int i = 0; i < Count; i++ )
            {
                double elt = this[i];

                this[i] = function( elt, x );
            }

            return this;
        }

        #endregion

        #region Transform double function to array with a double

        /// <summary>
        /// Tranforms a DFNumericColumn by applying a double function to
        /// each element in the column.
        /// </summary>
        /// <param name="function">The function to apply.</param>
        /// <param name="d">The double to apply.</param>
        /// <returns>The column with the function applied to each element.</returns>
        /// <example>
        /// Example 1: Sums all the Salary values and 2000.
        /// <code>
        /// Salaries.Transform(delegate(double s, double x) {return s + x;}, 2000);
        /// </code>
        /// </example>
        public DFNumericColumn Transform( DoubleBinaryFunction function, double d )
        {
            for ( int i = 0; i < Count; i++ )
            {
                double elt = this[i];

                this[i] = function( elt, d );
            }

            return this;
        }

        #endregion

        #region Transform double function to array with a DoubleVector

        /// <summary>
        /// Tranforms a DFNumericColumn by applying a double function to
        /// each element in the column.
        /// </summary>
        /// <param name="function">The function to apply.</param>
        /// <param name="v">The DoubleVector argument to apply.</param>
        /// <returns>The column with the function applied to each element.</returns>
        public DFNumericColumn Transform( DoubleBinaryFunction function,
          DoubleVector v )
        {
            // Length check happens before any element changes, so a mismatch leaves the column
            // unchanged.
            if ( Count != v.Length )
            {
                throw new MismatchedSizeException( "Apply binary function",
                  Count, v.Length );
            }

            for ( int i = 0; i < Count; i++ )
            {
                double elt = this[i];

                this[i] = function( elt, v[i] );
            }

            return this;
        }

        #endregion

        #region Transform double function to array with a DFNumericColumn

        /// <summary>
        /// Tranforms a DFNumericColumn by applying a double function to
        /// each element in the column.
        /// </summary>
        /// <param name="function">The function to apply.</param>
        /// <param name="column">The DFNumericColumn argument to apply.</param>
        /// <returns>The column with the function applied to each element.</returns>
        public DFNumericColumn Transform( DoubleBinaryFunction function,
          DFNumericColumn column )
        {
            if ( Count != column.Count )
            {
                throw new MismatchedSizeException( "Apply binary function",
                  Count, column.Count );
            }

            for ( int i = 0; i < Count; i++ )
            {
                double elt = this[i];

                this[i] = function( elt, column[i] );
            }

            return this;
        }

        #endregion

        #endregion

        #endregion
    }
}
