using System;

using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
    /// <summary>
    /// Boolean column of a <see cref="DataFrame"/>.
    /// </summary>
    // 
    /// <remarks>
    /// Used to store a variable in a <see cref="DataFrame"/>.
    /// </remarks>
    //
    /// <seealso cref="DFColumn"/>
    /// <seealso cref="DFDoubleColumn"/>
    /// <seealso cref="DFStringColumn"/>
    /// <seealso cref="DataFrame"/>
    [Serializable]
    public class DFBoolColumn : DFColumn
    {
        /// <summary>
        /// Create an unnamed boolean column. Used by serialization.
        /// </summary>
        // 
        protected DFBoolColumn()
        {
        }

        /// <summary>
        /// Create a named boolean column.
        /// </summary>
        // 
        // Overridden constructors.
        //
        public DFBoolColumn( string name )
            : base( name )
        {
        }

        /// <summary>
        /// Create a named boolean column lined to the specified boolean data.
        /// </summary>
        //
        public DFBoolColumn( string name, params bool[] data )
            : this( name )
        {
            // Stores the given flags as elements of the column.
            list_.AddRange( data );
        }


        /// <summary>
        /// Create a named boolean column with a copy of the given column data.
        /// </summary> 
        //
        public DFBoolColumn( string name, IDFColumn data )
            : base( name )
        {
            // Each element goes through Add and therefore through Convert. A FormatException from
            // a value that cannot be converted is rewrapped as InvalidArgumentException.
            try
            {
                for ( int i = 0; i < data.Count; i++ )
                    Add( data[i] );
            }
            catch ( FormatException exception )
            {
                throw new InvalidArgumentException(
                    "Could not convert data in column constructor.",
                    exception );
            }
        }


        /// <summary>
        /// Element type of the column.
        /// </summary> 
        //
        public override Type ColumnType
        {
            get
            {
                return typeof( System.Boolean );
            }
        }

        /// <summary>
        /// Whether or not the column is a <see cref="bool"/> column.
        /// </summary>
        //
        // Returns "true".
        //
        [Obsolete("Use is-operator to test if a data frame column is an instance of DFBoolColumn.")]
        public override bool IsBool
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// l-value and r-value where position is in [0, Count - 1].
        /// </summary>
        //
        public bool this[int position]
        {
            get
            {
                return (bool)base[position];
            }

            set
            {
                base[position] = value as object;
            }
        }


        /// <summary>
        /// Return new column corresponding to a unary operator applied to each 
        /// element of this column.
        /// </summary> 
        /// <param name="name">Name of the new column</param>
        /// <param name="function">Unary function</param>
        //
        // Transform and return new column
        //
        public DFBoolColumn Apply( string name,
            NMathFunctions.BooleanUnaryFunction function )
        {
            // The result is pre-filled with one false per element, so the indexer can assign every
            // position without going out of range.
            bool[] data = new bool[this.Count];
            DFBoolColumn result = new DFBoolColumn( name, data );

            for ( int i = 0; i < this.Count; i++ )
            {
                result[i] = function(this[i]);
            }

            return result;
        }


        /// <summary>
        /// Return new column corresponding to a binary operator applied to each 
        /// element of this column and a constant.
        /// </summary>
        /// <param name="name">Name of the new column</param>
        /// <param name="function">Binary function</param>
        /// <param name="b">Constant</param>
        //
        // Transform and return new column
        //
        public DFBoolColumn Apply( string name,
            NMathFunctions.BooleanBinaryFunction function, bool b )
        {
            bool[] data = new bool[this.Count];
            DFBoolColumn result = new DFBoolColumn( name, data );

            for ( int i = 0; i < this.Count; i++ )
            {
                result[i] = function(this[i], b);
            }

            return result;
        }

        /// <summary>
        /// Return new column corresponding to a binary operator applied to each 
        /// element of this column and the corresponding element of the given column
        /// </summary>
        /// <param name="name">Name of the new column</param>
        /// <param name="column">Column</param>
        /// <param name="function">Binary function</param>
        //
        // Transform and return new column
        //
        public DFBoolColumn Apply( string name, 
            NMathFunctions.BooleanBinaryFunction function,
            DFBoolColumn column )
        {
            // The operands are paired element by element, so the lengths must match before the
            // result is built.
            if ( this.Count != column.Count )
            {
                throw new MismatchedSizeException( "Apply binary function", this.Count, column.Count );
            }

            bool[] data = new bool[this.Count];
            DFBoolColumn result = new DFBoolColumn( name, data );

            for ( int i = 0; i < this.Count; i++ )
            {
                result[i] = function(this[i], column[i]);
            }

            return result;
        }

        /// <summary>
        /// Narrows base.Clean() to this column type. The cast assumes the base returns an instance
        /// of this class.
        /// </summary>
        public DFBoolColumn Clean()
        {
            return ( DFBoolColumn )base.Clean();
        }

        /// <summary>
        /// Returns a copy of this column.
        /// </summary>
        //
        public override object Clone()
        {
            // Uses the protected parameterless constructor, then SetClone fills in the name and
            // data.
            DFBoolColumn c = new DFBoolColumn();
            SetClone( this, c );
            return c;
        }

        /// <summary>
        /// Convert an object to the column type.  Used by the <see cref="Add"/>
        /// method to convert an object to the proper type before adding it to the
        /// column.
        /// </summary>
        // Override to convert to type of bool
        //
        public override object Convert( object obj )
        {
            // Goes through System.Convert.ToBoolean, so numbers map to true when nonzero, and
            // strings must read "True" or "False" in any case, or a FormatException is thrown.
            return System.Convert.ToBoolean( obj );
        }

        /// <summary>
        /// Returns whether the i-th element is missing.
        /// </summary>
        //
        // Doesn't currently support missing values; always returns false.
        //
        public override bool IsMissing( int i )
        {
            // A bool column cannot hold a missing marker, so every element is reported as present.
            return false;
        }


        /// <summary>
        /// Returns a column with the elements of this column over a given subset.
        /// </summary>
        //
        public override IDFColumn SubColumn( Subset subset )
        {
            DFBoolColumn c = new DFBoolColumn();
            SetClone( this, c, subset );
            return c;
        }

        /// <summary>
        /// Sets each element of this column to the result of a function
        /// without arguments and returns this column.
        /// </summary> 
        //
        public DFBoolColumn Transform( NMathFunctions.BooleanFunction function )
        {
            // Unlike Apply, each Transform overwrites this column in place and returns the same
            // instance, so calls can be chained.
            for ( int i = 0; i < this.Count; i++ )
            {
                this[i] = function();
            }

            return this;
        }


        /// <summary>
        /// Returns a column corresponding to a unary transform applied to each 
        /// element of this column.
        /// </summary> 
        //
        public DFBoolColumn Transform( NMathFunctions.BooleanUnaryFunction function )
        {
            for ( int i = 0; i < this.Count; i++ )
            {
                bool b = this[i];
                this[i] = function(b);
            }

            return this;
        }

        /// <summary>
        /// Returns a column corresponding to a binary transform applied to each 
        /// element (and a constant).
        /// </summary>
        /// <param name="function">Binary function.</param>
        /// <param name="b">Constant.</param>
        //
        public DFBoolColumn Transform(
            NMathFunctions.BooleanBinaryFunction function, bool b )
        {
            for ( int i = 0; i < this.Count; i++ )
            {
                bool d = this[i];
                this[i] = function(d, b);
            }

            return this;
        }

        /// <summary>
        /// Returns a column corresponding to a binary transform applied to each 
        /// element (and the corresponding element of a given column).
        /// </summary>
        /// <param name="function">Binary function.</param>
        /// <param name="column">Column.</param>
        //
        public DFBoolColumn Transform( 
            NMathFunctions.BooleanBinaryFunction function,
            DFBoolColumn column )
        {
            // The size is checked before any write, so a mismatch leaves this column unchanged.
            if ( this.Count != column.Count )
            {
                throw new MismatchedSizeException( "Apply binary function", this.Count, column.Count );
            }

            for ( int i = 0; i < this.Count; i++ )
            {
                bool d = this[i];
                this[i] = function(d, column[i]);
            }

            return this;
        }
    }
}
