using System;

using CenterSpace.NMath.Core;
using StringFunction = CenterSpace.NMath.Core.NMathFunctions.StringFunction;
using StringUnaryFunction = CenterSpace.NMath.Core.NMathFunctions.StringUnaryFunction;
using StringBinaryFunction = CenterSpace.NMath.Core.NMathFunctions.StringBinaryFunction;
using DoubleUnaryFunction = CenterSpace.NMath.Core.NMathFunctions.DoubleUnaryFunction;
using DoubleBinaryFunction = CenterSpace.NMath.Core.NMathFunctions.DoubleBinaryFunction;
using DoubleIntFunction = CenterSpace.NMath.Core.NMathFunctions.DoubleIntFunction;

namespace CenterSpace.NMath.Stats
{
    /// <summary>
    /// Class representing a column of string values in a DataFrame.
    /// </summary>
    [Serializable]
    public class DFStringColumn : DFColumn
    {
        #region Protected construction

        /// <summary>
        /// Initializes a new instance of the <see cref="DFStringColumn"/> class.
        /// </summary>
        /// <remarks>
        /// This protected constructor is provided for serialization purposes.
        /// </remarks>
        protected DFStringColumn()
        {
        }

        #endregion

        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="DFStringColumn"/> class with the
        /// specified name.
        /// </summary>
        /// <param name="name">The name of the new column.</param>
        public DFStringColumn( string name )
            : base( name )
        {
            // A column built from a name alone takes the string missing value from the global
            // settings, so columns created later follow whatever the settings hold at that moment.
            MissingValue = StatsSettings.StringMissingValue;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DFStringColumn"/> class with the
        /// specified name and data.
        /// </summary>
        /// <param name="name">The name of the new column.</param>
        /// <param name="data">The data for the new column.</param>
        public DFStringColumn( string name, params string[] data )
            : this( name )
        {
            // Can't just use constructor that takes an IEnumerable.
            list_.AddRange( data );
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DFStringColumn"/> class with the
        /// specified name and data.
        /// </summary>
        /// <param name="name">The name of the new column.</param>
        /// <param name="data">The data to copy into the new DFStringColumn.</param>
        /// <remarks>
        /// Throws a <see cref="InvalidArgumentException"/> if the the input column
        /// cannot be converted to a column of strings.
        /// </remarks>
        public DFStringColumn( string name, IDFColumn data )
            : base( name )
        {
            // Only a source string column passes on its own missing value; any other column type
            // falls back to the global string missing value, since a numeric missing value has no
            // meaning as a string.
            if ( data is DFStringColumn )
            {
                MissingValue = ( (DFStringColumn)data ).MissingValue;
            }
            else
            {
                MissingValue = StatsSettings.StringMissingValue;
            }

            // Conversion runs element by element through Add, so a FormatException may surface
            // part way through, after some elements have been added; it is rethrown as
            // InvalidArgumentException with the original as inner exception.
            try
            {
                for ( int i = 0; i < data.Count; i++ )
                {
                    // Missing source elements are written as this column's missing value rather
                    // than converted, so a numeric NaN becomes the string missing value instead of
                    // the text of NaN.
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
            get { return typeof( string ); }
        }

        /// <summary>
        /// Gets or sets the missing value for the column.
        /// </summary>
        public string MissingValue
        {
            // The base field holds an object; the cast assumes only strings are ever stored here,
            // which the setter of this property ensures.
            get { return (string)missingValue_; }
            set { missingValue_ = value; }
        }

        /// <summary>
        /// Gets or sets the element at the specified index.
        /// </summary>
        public string this[int index]
            {
                get { return (string)base[index]; }
                set { base[index] = value; }
            }

        #endregion

        #region Public methods

        #region Apply methods

        #region Apply unary function to array

        /// <summary>
        /// Creates a new DFStringColumn with a function applied to all data.
        /// </summary>
        /// <param name="name">The name of the new column.</param>
        /// <param name="function">A string function to apply to the data.</param>
        /// <returns>A new DFStringColumn with a function applied to all data.</returns>
        public DFStringColumn Apply( string name, StringUnaryFunction function )
        {
            // The new column starts as a copy of the string form of every element, so it already
            // has Count entries and the loop below can assign by index without adding.
            DFStringColumn column = new DFStringColumn( name, ToStringArray() );

            for ( int i = 0; i < Count; i++ )
            {
                // Missing elements are passed to the function as they are; the function decides
                // what happens to the missing value.
                column[i] = function( this[i] );
            }

            return column;
        }

        #endregion

        #region Apply binary function to an array with another string

        /// <summary>
        /// Creates a new DFStringColumn with a function applied to all data.
        /// </summary>
        /// <param name="name">The name of the new column.</param>
        /// <param name="function">A string binary function to apply to the data.</param>
        /// <param name="s">The string to apply.</param>
        /// <returns>A new DFStringColumn with a function applied to all data.</returns>
        public DFStringColumn Apply( string name,
          StringBinaryFunction function, string s )
        {
            // Prefilled with the current strings so that indexed assignment stays within range;
            // every entry is then overwritten.
            DFStringColumn result = new DFStringColumn( name, ToStringArray() );

            for ( int i = 0; i < Count; i++ )
            {
                result[i] = function( this[i], s );
            }

            return result;
        }

        #endregion

        #region Apply binary function to array with another array

        /// <summary>
        /// Creates a new DFStringColumn with a binary function applied to all data.
        /// </summary>
        /// <param name="name">The name of the new column.</param>
        /// <param name="function">A string binary function to apply to the data.</param>
        /// <param name="column">The DFStringColumn argument to apply.</param>
        /// <returns>A new DFStringColumn with a function applied to all data.</returns>
        public DFStringColumn Apply( string name,
          StringBinaryFunction function,
          DFStringColumn column )
        {
            // Both columns must have the same length because elements are paired by index; an
            // empty pair passes and yields an empty column.
            if ( Count != column.Count )
            {
                throw new MismatchedSizeException( "Apply binary function",
                  Count, column.Count );
            }

            DFStringColumn result = new DFStringColumn( name, ToStringArray() );

            for ( int i = 0; i < Count; i++ )
            {
                result[i] = function( this[i], column[i] );
            }

            return result;
        }

        #endregion

        #region Apply logical function to array

        /// <summary>
        /// Creates a new DFStringColumn holding the elements for which a logical function
        /// returns true.
        /// </summary>
        /// <param name="name">The name of the new column.</param>
        /// <param name="function">A logical (boolean) string function to apply to the data.</param>
        /// <returns>
        /// A new DFStringColumn holding the elements for which the logical function returns true.
        /// </returns>
        public DFStringColumn Apply( string name,
          StatsFunctions.LogicalStringFunction function )
        {
            // Filtering works on a copy built through the column constructor, so the missing value
            // carries over and this column is left unchanged.
            DFStringColumn column = new DFStringColumn( name, this );

            // StatsFunctions.If gives the indices where the function holds; the result keeps only
            // those rows in their original order, and may be empty.
            return (DFStringColumn)column.SubColumn( new Subset( StatsFunctions.If( column, function ) ) );
        }

        #endregion

        #region Apply unary function to array, converting to numeric column

        /// <summary>
        /// Creates a new DFNumericColumn with a function applied to all data.
        /// </summary>
        /// <param name="name">The name of the new column.</param>
        /// <param name="function">A double unary function to apply to the data.</param>
        /// <returns>A new DFNumericColumn with a function applied to all data.</returns>
        public DFNumericColumn Apply( string name,
          DoubleUnaryFunction function )
        {

            // Each string is converted to double by the numeric column constructor, so text that
            // does not parse throws InvalidArgumentException before the function runs.
            DFNumericColumn column = new DFNumericColumn( name, this );

            // Transform changes the freshly built copy in place and returns it, so this column
            // keeps its strings.
            return column.Transform( function );
        }

        #endregion

        #region Apply binary function to array with a double, converting to a numeric column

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
            DFNumericColumn column = new DFNumericColumn( name, this );

            return column.Transform( function, d );
        }

        #endregion

        #region Apply double/int function to array with an int, converting to a numeric column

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
            DFNumericColumn column = new DFNumericColumn( name, this );

            return column.Transform( function, x );
        }

        #endregion

        #region Apply binary function to array with a DoubleVector, converting to a numeric column

        /// <summary>
        /// Creates a new DFNumericColumn with a function applied to all data.
        /// </summary>
        /// <param name="name">The name of the new column.</param>
        /// <param name="function">A double binary function to apply to the data.</param>
        /// <param name="v">The DoubleVector argument to apply.</param>
        /// <returns>A new DFNumericColumn with a function applied to all data.</returns>
        public DFNumericColumn Apply( string name,
          DoubleBinaryFunction function, DoubleVector v )
        {
            DFNumericColumn column = new DFNumericColumn( name, this );

            return column.Transform( function, v );
        }

        #endregion

        #region Apply binary function to array with a DFNumericColumn, converting to a numeric column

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
            // The length check against the argument column happens inside Transform, after the
            // conversion has already been done.
            DFNumericColumn result = new DFNumericColumn( name, this );

            return result.Transform( function, column );
        }

        #endregion

        #region Apply logical function to array, converting to a numeric column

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
            // Strings are converted to doubles first, so the condition is tested against numbers
            // and the rows kept form a numeric column.
            DFNumericColumn column = new DFNumericColumn( name, this );

            return (DFNumericColumn)column.SubColumn( new Subset( StatsFunctions.If( column, function ) ) );
        }

        #endregion

        #endregion

        #region Clean

        /// <summary>
        /// Creates a new DFStringColumn with all missing values removed.
        /// </summary>
        /// <returns>A new DFStringColumn with all missing values removed.</returns>
        new public DFStringColumn Clean()
        {
            // The base returns the same runtime type as the clone or subcolumn it builds, which is
            // why this cast holds.
            return (DFStringColumn)base.Clean();
        }

        #endregion

        #region Clone

        /// <summary>
        /// Creates a deep copy of a DFStringColumn object.
        /// </summary>
        /// <returns>A deep copy of a DFStringColumn object.</returns>
        public override object Clone()
        {
            // The protected constructor leaves MissingValue unset; SetClone is relied on to copy
            // the data and the column metadata.
            DFStringColumn column = new DFStringColumn();
            DFColumn.SetClone( this, column );
            return column;
        }

        #endregion

        #region Convert

        /// <summary>
        /// Converts an object to a string.
        /// </summary>
        /// <param name="obj">The object to convert.</param>
        /// <returns>The converted object.</returns>
        public override object Convert( object obj )
        {
            // Used by the base class when values are added; any object is turned into its string
            // form, so for the shown types this does not throw a FormatException.
            return System.Convert.ToString( obj );
        }

        #endregion

        #region IsMissing

        /// <summary>
        /// Indicates if an element is the missing value.
        /// </summary>
        /// <param name="i">The index of element to check.</param>
        /// <returns>True if the element has the value MissingValue; false otherwise.</returns>
        public override bool IsMissing( int i )
        {
            // Missing is an exact string match with the column's missing value, so differences in
            // case or surrounding spaces count as ordinary data.
            return this[i] == MissingValue;
        }

        #endregion

        #region SubColumn

        /// <summary>
        /// Returns a new DFStringColumn with a subset of the original.
        /// </summary>
        /// <param name="subset">An Subset object used to create a sub-column.</param>
        /// <returns>A new DFStringColumn with a subset of the original.</returns>
        public override IDFColumn SubColumn( Subset subset )
        {
            DFStringColumn column = new DFStringColumn();
            DFColumn.SetClone( this, column, subset );
            return column;
        }

        #endregion

        #region ToFactor

        /// <summary>
        /// Converts the DFStringColumn to a Factor.
        /// </summary>
        /// <returns>The Factor obtained by converting the column.</returns>
        public Factor ToFactor()
        {
            // The cast assumes ToArray returns a string array for this column type; the factor
            // takes the column name.
            return new Factor( (string[])ToArray(), Name );
        }

        #endregion

        #region Transform methods

        #region Transform with string function

        /// <summary>
        /// Applies a str function to each element in the
        /// column.
        /// </summary>
        /// <param name="function">The function to apply.</param>
        /// <returns>The column with the function applied to each element.</returns>
        /// <remarks>
        /// Applies the function
        /// and replaces each value in the column with the result.
        /// </remarks>
        public DFStringColumn Transform( StringFunction function )
        {
            // The function takes no argument, so every element, including missing ones, is
            // replaced by a freshly produced value in place.
            for ( int i = 0; i < Count; i++ )
            {
                this[i] = function();
            }

            return this;
        }

        #endregion

        #region Transform str function to array

        /// <summary>
        /// Transforms a DFStringColumn applying a unary string 
        /// function to each element.
        /// </summary>
        /// <param name="function">The function to apply.</param>
        /// <returns>The column with the function applied to each element.</returns>
        /// <example>
        /// Example 1: Convert all characters in a column from upper case to lower case.
        /// <code>
        /// Addresses.Transform( delegate(string s) {return s.ToLower();} );
        /// </code>
        /// </example>
        public DFStringColumn Transform( StringUnaryFunction function )
        {
            // In-place form: unlike Apply, this changes and returns this same column, so callers
            // holding a reference see the new values.
            for ( int i = 0; i < Count; i++ )
            {
                string elt = this[i];
                this[i] = function( elt );
            }

            return this;
        }

        #endregion

        #region Transform binary str function to array with another string

        /// <summary>
        /// Transforms a DFStringColumn applying a binary string function to
        /// each element in the column.
        /// </summary>
        /// <param name="function">The function to apply.</param>
        /// <param name="s">The string to apply.</param>
        /// <returns>The column with the function applied to each element.</returns>
        public DFStringColumn Transform( StringBinaryFunction function, string s )
        {
            for ( int i = 0; i < Count; i++ )
            {
                string elt = this[i];
                this[i] = function( elt, s );
            }

            return this;
        }

        #endregion

        #region Transform binary str function to array with another array

        /// <summary>
        /// Transforms a DFStringColumn applying a binary string function using
        /// the array passed as input.
        /// </summary>
        /// <param name="function">A string binary function to apply.</param>
        /// <param name="column">The DFStringColumn argument to apply.</param>
        /// <returns>The column with the function applied to each element.</returns>
        /// <example>
        /// Example 1: Concatenate Title and LastName.
        /// <code>
        /// Title.Transform( delegate(string title, string lastName) {return title + lastName;},
        ///                  LastName );
        /// </code>
        /// </example>
        public DFStringColumn Transform( StringBinaryFunction function,
            DFStringColumn column )
        {
            // Length check comes before any write, so a mismatch leaves the column unchanged.
            if ( Count != column.Count )
            {
                throw new MismatchedSizeException( "Apply binary function",
                  Count, column.Count );
            }

            for ( int i = 0; i < Count; i++ )
            {
                string elt = this[i];
                this[i] = function( elt, column[i] );
            }

            return this;
        }

        #endregion

        #endregion

        #endregion
    }
}
