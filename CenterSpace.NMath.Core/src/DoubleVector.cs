using System;
using System.Collections;		// for IEnumerable
using System.Text;			// for StringBuilder
using System.Data;			// For ToDatatable
using System.IO;			// for TextReader, TextWriter
using System.Globalization;             // For NumberStyles
using CenterSpace.NMath.Kernel;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.Schema;

namespace CenterSpace.NMath.Core
{
  //---------------------------------------------------------------------------

  /// <summary>Vector of doubles. </summary>
  /// 
  /// <remarks>
  /// <para><c>DoubleVector</c>s are one-dimensional arrays of doubles. They
  /// can be indexed normally, or they support subsetting using a <see
  /// cref="Slice"/>. The following code demonstrates:
  /// <code>
  /// DoubleVector aVector = new DoubleVector( 100 );
  /// for ( int i = 0; i < 100; i++ ) aVector[i] = i;
  ///      
  /// // Set positions 3, 5, 7, and 9 to -1.
  /// aVector[ new Slice(3,4,2) ] = -1;
  ///      
  /// // Set increasing positions (4th, 7th...100th element) to 1.
  /// aVector[ new Slice(3) ] = 1
  /// </code></para>
  /// 
  /// <para><c>DoubleVector</c>s have many useful methods and supported
  /// operators. They share a default, no arguments constructor with their
  /// admittedly limited usefulness.</para>
  /// 
  /// <para>In addition to the traditional arithmetic operators, NMath's
  /// vector classes support the DataTable interface. The method
  /// <c>ToDataTable</c> returns a <c>DataTable</c> containing the elements
  /// of the vector. Conversely, the constructor <c>DoubleVector(DataTable)</c>
  /// fills a vectors from the first column of a <c>DataTable</c>.</para>
  ///
  /// <para>Conversion operators to facilitate working between vectors of
  /// different precisions are supplied. For example, a <c>DoubleVector</c>
  /// <c>y</c> may be assigned a <c>FloatVector</c> <c>x</c> as in: <c>y =
  /// x</c>.</para>
  /// </remarks>
  [ Serializable ]
  public class DoubleVector : IEnumerable, ICloneable, IXmlSerializable
  {
    #region IEnumerable Implementation

    /// <summary>
    /// A value type, so copying the enumerator also copies its position. Before the first MoveNext
    /// the index is -1 and Current throws.
    /// </summary>
    internal struct DoubleVectorEnumerator : IDoubleEnumerator
    {
      private const string INVALID_INDEX = "Use MoveNext before calling Current";

      private DoubleVector vector_;
      private int index_;

      public DoubleVectorEnumerator( DoubleVector vector )
      {
	index_ = -1;
	vector_ = vector;
      }
      
      object IEnumerator.Current
      {
	get { return Current; }
      }
      
      public double Current
      {
	get
	{
	  if ( index_ < 0 )
	  {
	    throw new InvalidOperationException( INVALID_INDEX );
	  }

	  // Reads through the vector's indexer, so stride is respected. Reading Current after MoveNext
	  // has returned false throws IndexOutOfRangeException.
	  return vector_[ index_ ];
	}
      }
      
      public bool MoveNext()
      {
	// The index keeps growing on every call past the end, and each of those calls returns false.
	index_++;
	if( index_ >= vector_.numElements_ )
	{
	  return false;
	}
	else
	{
	  return true;
	}
      }

      public void Reset()
      {
	index_=-1;
	vector_.current_=0;
      }
    }

    /// <summary>
    /// Returns an enumerator that can iterate through a collection.</summary>
    /// 
    /// <returns>An IEnumerator that can be used to iterate through a
    /// collection.</returns> 
    public IEnumerator GetEnumerator()
    {
      return this.GetDoubleEnumerator();
    }	

    /// <summary>
    /// Returns an enumerator that can iterate through a collection.</summary>
    /// 
    /// <returns>An IDoubleEnumerator that can be used to iterate through a
    /// collection.</returns> 
    public IDoubleEnumerator GetDoubleEnumerator()
    {
      return new DoubleVectorEnumerator( this );
    }	

    #endregion
    
    #region Constants

    private const string DataName = "Data";

    /// <summary>The length of the <c
    /// >DoubleVector</c>.</summary>
    public const string XmlLengthAttribute = "length";

    /// <summary>The data of a <c>DoubleVector</c>.</summary>
    public const string XmlDataElement = "Data";

    /// <summary>A single datum.</summary>
    public const string XmlDatumElement = "Datum";

    #endregion

    #region Private members

    /// <summary>
    /// Element i is stored at dataBlock_[i * stride_]. Several vectors can share one block, for
    /// example slices, shallow copies and block-constructed vectors.
    /// </summary>
    private DoubleDataBlock dataBlock_;
    private int numElements_;
    private int stride_ = 1;
    private int current_ = -1;    // for enumeration

    #endregion

    #region Constructors

    /// <summary>Creates an empty vector.</summary>
    public DoubleVector()
    {
    }

    /// <summary>Creates a vector of the specified length.</summary>
    public DoubleVector( int length )
    {
      // Length is taken as given; the block's own handling of zero or negative lengths decides
      // what happens.
      dataBlock_ = new DoubleDataBlock( length );
      numElements_ = length;
    }
    
    /// <summary>Creates a vector of the specified length, and initializes it 
    /// to a float value.</summary>
    public DoubleVector( int length, float initVal )
    {
      int i;
      dataBlock_ = new DoubleDataBlock( length );

      // set each element of the vector to the same initial value.  
      for ( i = 0;  i < length;  i++ )
	dataBlock_[ i ] = initVal;

      numElements_ = length;
    }

    /// <summary>Creates a vector of the specified length, and initializes it 
    /// to a double precision value.</summary>
    public DoubleVector( int length, double initVal )
    {
      int i;
      dataBlock_ = new DoubleDataBlock( length );

      // set each element of the vector to the same initial value.  
      for ( i = 0;  i < length;  i++ )
	dataBlock_[ i ] = initVal;

      numElements_ = length;
    }

    /// <summary>Creates a vector of the specified length, and initializes it 
    /// to an initial value and increment.</summary>
    public DoubleVector( int length, double initVal, double increment )
    {
      int i;
      dataBlock_ = new DoubleDataBlock( length );

      // set each element to the initial value plus its index times the
      // increment.
      for ( i = 0;  i < length;  i++ )
      {
	// Each element is computed from its index rather than by repeated addition, so rounding error
	// does not build up. For example, length 4, start 1 and increment 0.5 give 1, 1.5, 2, 2.5.
	dataBlock_[ i ] = initVal + i * increment;
      }

      numElements_ = length;
    }

    /// <summary>Creates a vector containing a copy of the specified 
    /// doubles.</summary>
    public DoubleVector( params double[] data )
    {
      // An empty argument list is rejected, so this constructor never yields a zero-length vector.
      if ( data.Length < 1 )
      {
        throw new NMathException(
          "Creating a vector with invalid data" );
      }

      dataBlock_ = new DoubleDataBlock( data.Length );
      // Copies the values, so later changes to the caller's array do not affect the vector.
      Array.Copy( data, dataBlock_.Data, data.Length );
      numElements_ = data.Length;
    }
    
    /// <summary>Creates a vector of the specified length, and initializes it 
    /// using the given random number generator.</summary>
    public DoubleVector( int length, RandomNumberGenerator random )
    {
      dataBlock_ = new DoubleDataBlock(length);
      // The generator fills the whole backing array of the new block.
      random.Fill(dataBlock_.Data);
      numElements_ = length;
    }
    
    /// <summary>Copy constructor.</summary>
    public DoubleVector( DoubleVector other ) 
      : this( other.numElements_ )
    {
      // The new vector always has stride 1, so a strided source is compacted into contiguous
      // storage.
      DotNetBlas.copy( other.numElements_, other.dataBlock_, other.stride_,
		       dataBlock_, stride_ );
    }

    /// <summary>Constructs a DoubleVector by parsing the string
    /// representation. </summary>
    ///
    /// <param name="s">A string representing the vector to parse.</param>
    /// 
    /// <remarks>This is the inverse of <see cref="ToString"/>.
    /// </remarks>
    /// 
    /// <seealso cref="ToString"/>
    /// <seealso cref="Write"/>
    public DoubleVector( string s )
    {
      InternalParse( s );
    }

    /// <summary>Constructs a DoubleVector by parsing the string
    /// representation. </summary>
    ///
    /// <param name="s">A string representing the vector to parse.</param>
    /// <param name="styles">A bitwise combination of NumberStyles values that
    /// indicates the permitted format of number items
    /// in <c>s</c>.</param> 
    ///
    /// <remarks>This is the inverse of <see cref="ToString"/>.
    /// </remarks>
    /// 
    /// <seealso cref="ToString"/>
    /// <seealso cref="Write"/>
    /// <seealso cref="Double.Parse"/>
    public DoubleVector( string s, NumberStyles styles )
    {
      InternalParse( s, styles );
    }

    /// <summary>Constructs a DoubleVector by parsing the text representation
    /// from the reader. </summary>
    ///
    /// <param name="reader">TextReader from which to parse the
    /// DoubleVector. </param>
    /// 
    /// <remarks>This is the inverse of <see cref="Write(TextWriter)"/>.
    /// </remarks>
    public DoubleVector( TextReader reader ) 
    {
      InternalParse( reader );
    }

    /// <summary>Constructs a DoubleVector by parsing the text representation
    /// from the reader. </summary>
    ///
    /// <param name="reader">TextReader from which to parse the
    /// DoubleVector. </param>
    /// <param name="styles">A bitwise combination of NumberStyles values that
    /// indicates the permitted format of number items
    /// in <c>s</c>.</param> 
    /// 
    /// <remarks>
    /// <para>This is the inverse of <see cref="Write(TextWriter)"/>.</para>
    /// <para>For more information, see <see cref="Double.Parse">
    /// Double.Parse</see>.</para>
    /// </remarks>
    /// 
    /// <seealso cref="Parse"/>
    /// <seealso cref="ToString"/>
    public DoubleVector( TextReader reader, NumberStyles styles ) 
    {
      InternalParse( reader, styles );
    }

    /// <summary>Constructs a vector as a (shallow) copy of the DoubleDataBlock
    /// provided. </summary>
    ///
    /// <param name="block"><c>DoubleDataBlock</c> from which to construct
    /// shallow <c>DoubleVector</c>. Note that this is NOT copied, meaning the
    /// vector will refer to its data directly, rather than a copy of the
    /// values. </param>
    /// 
    /// <param name="length">Number of elements in the
    /// <c>DoubleVector</c>.</param> 
    ///
    /// <param name="stride">Number of extra elements between elements of the
    /// vector.</param>
    /// 
    public DoubleVector( DoubleDataBlock block, int length, int stride )
    {
      // The block is shared, not copied, so writes through either owner are visible to both. The
      // stride is in block units.
      dataBlock_ = block;
      stride_ = stride;
      numElements_ = length;
      current_ = -stride;
    }

    /// <summary>Constructs a DoubleVector with data from first column of the
    /// DataTable provided.</summary>
    ///
    /// <param name="table"><c>DataTable</c> from which to construct
    /// vector. The type of this column must be convertible to double.</param>
    /// 
    /// <seealso cref="ToDataTable"/>
    public DoubleVector(  DataTable table ) : this ( new DataView( table ) )
    {
    }

    /// <summary>Constructs a DoubleVector with data from first column of the
    /// DataView provided.</summary>
    ///
    /// <param name="view"><c>DataView</c> from which to construct
    /// vector. The type of this column must be convertible to double.</param>
    public DoubleVector( DataView view ) :
      this( view.Count ) 
    {
      int k; // loop index
      for ( k = 0; k < numElements_; k++ )
	this[k] = Convert.ToDouble( view[k][0] );
    }

    /// <summary>Constructs a DoubleVector with data from first column of the
    /// DataRowCollection provided.</summary>
    ///
    /// <param name="rows"><c>DataRowCollection</c> from whose first colume
    /// the vector is to be constructed. The type of this column must
    /// convertible to double.</param>
    /// 
    /// <seealso cref="ToDataTable"/>
    public DoubleVector( DataRowCollection rows ) : 
      this( rows.Count )
    {
      // Only column 0 of each row is used, in collection order.
      int k; // loop index
      for ( k = 0; k < numElements_; k++ )
	this[k] = Convert.ToDouble( rows[k][0] );
    }

    /// <summary>Constructs a DoubleVector with data from first column of the
    /// DataRow array provided.</summary>
    ///
    /// <param name="rows">Array of <c>DataRows</c> from whose first colums the
    /// vector is to be constructed. The type of this column must convertible
    /// to double.</param>
    /// 
    /// <seealso cref="ToDataTable"/>
    public DoubleVector( DataRow[] rows ) : 
      this( rows.Length )
    {
      int k; // loop index
      for ( k = 0; k < numElements_; k++ )
	this[k] = Convert.ToDouble( rows[k][0] );
    }

    #endregion

    #region Properties

    /// <summary>Gets the stride of the vector. </summary>
    ///
    /// <remarks>Returns 1 for general vectors, and other values for subset
    /// vectors.</remarks>
    /// 
    public int Stride
    {
      get
      {
	return stride_;
      }
    }

    /// <summary>Gets the length of the vector.</summary>
    /// 
    /// <returns>The number of doubles in the vector.</returns>
    public int Length
    {
      get
      {
	return numElements_;
      }
    }

    /// <summary>Gets the index of the last element, that is
    /// <c>Length - 1</c>.</summary>
    public int MaxIndex
    {
      get
      {
	return numElements_ - 1;
      }
    }

    /// <summary>
    /// Gets or sets this <c>DoubleVector</c>'s <c>DoubleDataBlock</c>.
    /// </summary>
    public DoubleDataBlock DataBlock
    {
      get 
      { 
	return dataBlock_; 
      }
      set 
      {
	dataBlock_ = value;
      }
    }

    #endregion

    #region Indexing operators

    /// <summary>Gets or sets a vector-valued subset of the vector's
    /// elements. </summary>
    ///
    /// <param name="slice">A <see cref="Slice"/> representing the subset.
    /// </param>
    ///
    /// <returns>If used as a accessor, a new vector is returned, otherwise
    /// the element's value is retrieved.</returns>
    /// 
    /// <seealso cref="Slice"/>.
    public DoubleVector this[ Slice slice ]
    {
      get
      {
	// Begin and Length resolve the slice against this vector's length. They count in this vector's
	// element units, not block units.
	int startPosition = slice.Begin( numElements_ );
	int newLen = slice.Length( numElements_ );

	int newStride = slice.Stride;
        
	/* Check index ranges. */
	CheckSlice( startPosition, newLen, slice.Stride );

	/* Create the share data block. */
	DoubleDataBlock sharedBlock = 
	  new DoubleDataBlock( dataBlock_.Data,
			       (dataBlock_.Offset + (startPosition*stride_)) );

	// Returns a view onto the same storage. The start offset is scaled by this stride and the
	// strides multiply. For example, this stride 2 and slice(1,3,2) give offset +2 and stride 4.
	DoubleVector result = new DoubleVector(sharedBlock, newLen,
					      (stride_ * slice.Stride));
	return result;
      }
      set
      {
	// value may be longer than the slice; only its first newLen elements are written.
	int startPosition = slice.Begin( numElements_ );
	int newLen = slice.Length( numElements_ );
        
	/* Check index ranges. */
	if ( value.Length < slice.Length( numElements_ ) )
	{
	  string message = String.Format( "value must have at least {0} elements.", 
					  slice.Length( numElements_ ) );
	  throw new System.IndexOutOfRangeException( message );
	}

	// Checked before copying, so an out-of-range slice leaves the receiver untouched.
	CheckSlice( startPosition, newLen, slice.Stride );

	/* Else we copy values. */
	DotNetBlas.copy( newLen, value.dataBlock_, 0, value.stride_,
			 dataBlock_, 
			 startPosition*stride_, slice.Stride*stride_ );
      }
    }


    /// <summary>Gets or sets the double precision number at the given
    /// position. </summary>
    ///
    /// <seealso cref="IndexOutOfRangeException"/>
    public double this[ int position ]
    {
      get
      {
	if ( position < 0 || position >= numElements_ )
	{
	  string message = String.Format( "index {0} is out of bounds.", 
					  position );
	    
	  throw new System.IndexOutOfRangeException( message );
	}
	// Maps the logical index to the block position. For example, stride 3 and position 2 read
	// block entry 6.
	return dataBlock_[position*stride_];
      }
      set
      {
	if ( (position < 0) || (position >= numElements_) )
	{
	  string message = String.Format( "index {0} is out of bounds.", 
					  position );
	    
	  throw new System.IndexOutOfRangeException( message );
	}
	dataBlock_[position*stride_] = value;
      }
    }

    #endregion

    #region Methods

    /// <summary>Appends the element x to this vector.</summary>
    /// 
    public DoubleVector Append( double x )
    {
      // Resize may allocate a new contiguous block, which detaches this vector from any storage it
      // shared.
      Resize( Length+1 );
      this[Length-1] = x;
      return this;
    }

    /// <summary>Appends the DoubleVector v to this vector. </summary>
    /// 
    public DoubleVector Append( DoubleVector v )
    {
      int L = Length;
      Resize( L + v.Length );
      // The range covers only the new tail, from old length L to the end. v must have at least
      // v.Length elements for the slice setter.
      this[ new Range(L,Position.End) ] = v;
      return this;
    }

    /// <summary>
    /// Returns the vector resized to the number of elements supplied.
    /// </summary>
    public DoubleVector Resize( int elements )
    {
      // Shrinking only lowers the count and keeps the existing block and stride, so storage stays
      // shared.
      if ( elements <= numElements_ )
      {
	numElements_ = elements;
	return this;
      }

      // Growing copies the live elements into a fresh contiguous block. The stride becomes 1 and
      // sharing ends.
      DoubleDataBlock newData = new DoubleDataBlock( elements );
      DotNetBlas.copy( numElements_, dataBlock_, stride_, newData, 1);
      dataBlock_ = newData;
      numElements_ = elements;
      stride_ = 1;
      
      return this;
    }


    /// <summary>Clones the vector. Returns a DoubleVector that contains a
    /// <i>deep</i> copy of this vector.</summary>
    /// 
    public object Clone()
    {
      // The result owns its storage with stride 1, independent of this vector.
      DoubleVector result = new DoubleVector( numElements_ );
      DotNetBlas.copy(numElements_, dataBlock_, stride_,
		     result.dataBlock_, result.stride_);
      return result;
    }

    /// <summary>Clones the vector. Returns a DoubleVector that contains a
    /// <i>shallow</i> copy of this vector.</summary>
    /// 
    public DoubleVector ShallowCopy()
    {
      // Shares the data block, so element writes through either vector affect both.
      DoubleVector temp = new DoubleVector();
      temp.dataBlock_ = dataBlock_;
      temp.stride_ = stride_;
      temp.current_ = current_;
      temp.numElements_ = numElements_;
      return temp;
    }

    /// <summary>Modifies the receiver converting it from a shallow to a deep
    /// copy. That means the it will own its own memory. Returns the receiver,
    /// modified. If the receiver's stride is not one, we compress the data to
    /// remove gaps.</summary>
    /// 
    public DoubleVector DeepenThisCopy()
    {
      // The new block holds exactly Length elements. For example, 3 elements at stride 2 become
      // entries 0, 1, 2 at stride 1.
      DoubleDataBlock newBlock = new DoubleDataBlock( numElements_ );
      DotNetBlas.copy( numElements_, dataBlock_, stride_, newBlock, 1 );
      dataBlock_ = newBlock;
      stride_ = 1;
      return this;
    }

    /// <summary>Returns a formatted string representation of the
    /// receiver. </summary>
    ///
    /// <param name="formatString">Format string to use for formatting.
    /// </param>
    /// 
    /// <returns>String representing the DoubleVector formatted according to
    /// the formatString</returns>
    /// 
    /// <seealso cref="ToString"/>
    public string ToString( string formatString ) 
    {
      StringBuilder result = new StringBuilder();
      int i; // loop index
      result.Append( '[' );
      for ( i = 0; i < numElements_; i++ ) 
      {
	result.Append( ' ' );
	// Index i is scaled by the stride. Only the first Length elements are printed even if the
	// block is larger.
	result.Append( dataBlock_[i * stride_].ToString( formatString ) );
      }
      // Length > 1 means at least one element was appended. So an empty vector prints "[]" and one
      // element prints "[ 1 ]".
      if ( result.Length > 1)
        result.Append( ' ' );
      result.Append( ']' );
      return result.ToString();
    }

    /// <summary>Returns a formatted string representation of the
    /// receiver. </summary>
    ///
    /// <returns>String representing the receiver.  </returns>
    /// 
    public override string ToString() 
    {
      // A null format uses double's default formatting.
      return ToString( null );
    }

    /// <summary>Writes a formatted string representation of the receiver to
    /// the given text writer. </summary>
    ///
    /// <param name="writer">TextWriter to which to write the receiver.
    /// </param>
    /// <param name="formatString">Format string to use for formatting.
    /// </param>
    /// 
    /// <seealso cref="ToString"/>
    public void Write( TextWriter writer, string formatString ) 
    {
      writer.Write( '[' );
      for ( int i = 0; i < numElements_; i++ ) 
      {
	writer.Write( ' ' );
	writer.Write( dataBlock_[i * stride_].ToString( formatString ) );
      }
      // Mirrors ToString so that the same text is produced for Parse to read back.
      if ( numElements_ > 0 )
        writer.Write(' ');
      writer.Write(']');
    }

    /// <summary>Writes the receiver to the given text writer.
    /// </summary>
    ///
    /// <param name="writer">TextWriter to which to write the receiver.
    /// </param>
    /// 
    /// <seealso cref="ToString"/>
    public void Write( TextWriter writer ) 
    {
      Write( writer, null );
    }

    /// <summary>Sets a range of the receiver to a constant value. </summary>
    ///
    /// <param name="slice">Range to be set.</param>
    ///
    /// <param name="d">The constant value to which to set the range.
    /// </param>
    /// 
    /// <returns>The receiver with the <c>Range</c> equal to <c>d</c>.</returns>
    public DoubleVector Set( Slice slice, double d ) 
    {
      int myIndex = slice.Begin( numElements_ );
      int len = slice.Length( numElements_ );
      int stride = slice.Stride;
      
      // The whole range is validated before any element is written.
      CheckSlice( myIndex, len, stride );
      
      int i;
      for ( i = 0; i < slice.Length( numElements_ ); i++ ) 
      {
	// myIndex is in element units; the indexer applies the receiver's stride.
	this[myIndex] = d;
	myIndex += stride;
      }
      return this;
    }

    /// <summary>Applies a unary function to each element of the receiver,
    /// returning a new vector. </summary>
    ///
    /// <param name="function">Delegate to %DoubleUnary %Function.</param>
    /// 
    /// <returns>A new vector containing the results.</returns>
    /// 
      public DoubleVector Apply( NMathFunctions.DoubleUnaryFunction function )
      {
	// The result is always a new contiguous vector, and the receiver is never modified.
	DoubleVector result = new DoubleVector( numElements_ );
	int i; // loop index
	for ( i=0; i<numElements_; i++ )
	  {
	    result[i]=function(this[i]);
	  }
	return result;
      }


    /// <summary>Applies a binary functions to each element of the receiver
    /// and the supplied double, returning a a new vector with the
    /// results. </summary>
    ///
    /// <param name="function">Delegate to a NMathFunctions.DoubleBinaryFunction.</param>
    ///
    /// <param name="x">A double.</param>
    ///
    /// <returns>A new vector containing the results.</returns>
    public DoubleVector Apply( NMathFunctions.DoubleBinaryFunction function,
			       double x )
      {
	DoubleVector result = new DoubleVector( numElements_ );

	int i; // loop index
	for ( i=0; i<numElements_; i++ )
	  {
	    result[i]=function(this[i],x);
	  }
	return result;
      }

    /// <summary>Applies a binary function to each element of the receiver and
    /// the supplied integer value, returning a new vector with the
    /// results. </summary>
    ///
    /// <param name="function">Delegate to a NMathFunctions.DoubleIntFunction.</param>
    ///
    /// <param name="x">An integer.</param>
    ///
    /// <returns>A new vector containing the results.</returns>
    public DoubleVector Apply( NMathFunctions.DoubleIntFunction function,
			       int x )
      {
	DoubleVector result = new DoubleVector( numElements_ );

	int i; // loop index
	for ( i=0; i<numElements_; i++ )
	  {
	    result[i]=function(this[i],x);
	  }
	return result;
      }


    /// <summary>Applies a binary functions to each element of the receiver
    /// and the corresponding element of the supplied vector. </summary>
    ///
    /// <param name="function">Delegate to a NMathFunctions.DoubleBinaryFunction.</param>
    ///
    /// <param name="v">A DoubleVector.</param>
    ///
    /// <returns>A new vector containing the results.</returns>
    /// <exception cref="MismatchedSizeException">If <c>this</c> and
    /// <c>v</c> have different numbers of elements.</exception>
      public DoubleVector Apply( NMathFunctions.DoubleBinaryFunction function,
				 DoubleVector v )
      {
	if ( numElements_ != v.numElements_ )
	{
	  throw new MismatchedSizeException("Apply binary function",
					    numElements_, v.numElements_ );
	}
	// Lengths are checked before allocation, so a mismatch allocates nothing.
	DoubleVector result = new DoubleVector( numElements_ );

	int i; // loop index
	for ( i=0; i<numElements_; i++ )
	  {
	    result[i]=function(this[i],v[i]);
	  }
	return result;
      }

    /// <summary>Transforms the receiver in place by a function taking no
    /// arguments, using the results to replace the elements of the
    /// receiver.</summary>
    ///
    /// <param name="function">Delegate to a NMathFunctions.DoubleFunction.</param>
    ///
    /// <returns>The receiver after transforming its elements as specified by
    /// <c>function</c>.</returns>
    public DoubleVector Transform( NMathFunctions.DoubleFunction function )
    {
      int i; // loop index
      for ( i=0; i < numElements_; i++ )
      {
	// The function is called once per element in index order, so a stateful generator fills the
	// elements in sequence.
	this[i] = function();
      }
      return this;
    }

    /// <summary>Transforms the receiver in place by a unary function, using
    /// the results to replace the elements of the receiver.</summary>
    ///
    /// <param name="function">Delegate to a
    /// NMathFunctions.DoubleUnaryFunction.</param>
    ///
    /// <returns>The receiver after transforming its elements as specified by
    /// <c>function</c>.</returns>
    public DoubleVector Transform( NMathFunctions.DoubleUnaryFunction function )
    {
      double x;

      int i; // loop index
      for ( i=0; i < numElements_; i++ )
      {
	x = this[i];
	// Each element is read before it is overwritten, so the function sees the old value.
	this[i] = function( x );
      }
      return this;
    }

    /// <summary>Transforms the receiver in place by a binary function,
    /// with a supplied integer serving as the second argument, using the
    /// results to replace the elements of the receiver.</summary>
    ///
    /// <param name="function">Delegate to a
    /// NMathFunctions.DoubleIntFunction.</param>
    ///
    /// <param name="x">An integer.</param>
    ///
    /// <returns>The receiver after transforming its elements as specified by
    /// <c>function</c>.</returns>
    public DoubleVector Transform( NMathFunctions.DoubleIntFunction function, 
				   int x )
    {
      double xi;

      int i; // loop index
      for ( i=0; i < numElements_; i++ )
      {
	xi = this[i];
	this[i] = function( xi, x );
      }
      return this;
    }

    /// <summary>Transforms the receiver in place by a binary function with a
    /// supplied double serving as the second argument, using the results to
    /// replace the elements of the receiver.</summary>
    ///
    /// <param name="function">Delegate to a NMathFunctions.DoubleBinaryFunction.</param>
    ///
    /// <param name="x">An double.</param>
    ///
    /// <returns>The receiver after transforming its elements as specified by
    /// <c>function</c>.</returns>
    /// <seealso cref="Transform(NMathFunctions.DoubleBinaryFunction,DoubleVector)"/>
    public DoubleVector Transform( NMathFunctions.DoubleBinaryFunction function,
				   double x )
    {
      double xi;

      int i; // loop index
      for ( i=0; i < numElements_; i++ )
      {
	xi = this[i];
	this[i] = function( xi, x );
      }
      return this;
    }

    /// <summary>Transforms the receiver in place by a binary function,
    /// using another vector for the second argument, using the results to
    /// replace the elements of the receiver.</summary>
    ///
    /// <param name="function">Delegate to a
    /// NMathFunctions.DoubleBinaryFunction.</param>
    ///
    /// <param name="v">A DoubleVector .</param>
    ///
    /// <returns>The receiver after transforming its elements as specified by
    /// <c>function</c>.</returns>
    public DoubleVector Transform( NMathFunctions.DoubleBinaryFunction function,
				   DoubleVector v )
    {
      // Lengths must match before anything is written, so a mismatch leaves the receiver
      // unchanged.
      if ( numElements_ != v.numElements_ )
      {
	throw new MismatchedSizeException("Apply binary function",
					  numElements_,
					  v.numElements_ );
      }
      double x;
      int i; // loop index
      for ( i=0; i < numElements_; i++ )
      {
	x = this[i];
	this[i] = function( x, v[i] );
      }
      return this;
    }

    /// <summary>
    /// Returns whether this instance and a specified object have the same
    /// value.  Two Vectors are equal if they have the same length and the
    /// same elements in the same order.  Vectors are <b>NOT</b> equal if they
    /// contain matching <c>NaN</c>s.  Use <see cref="NaNEquals"/> if this is
    /// what you want. 
    /// </summary>
    /// <param name="o">The object to test for equality. </param> 
    /// <returns>true if o is a DoubleVector, and if the receiver and o have
    /// the same value; otherwise, false.</returns>
    /// 
    /// <seealso cref="NaNEquals"/>
    public override bool Equals( object o ) 
    {
      // Exact type comparison: a subclass instance never equals a DoubleVector.
      if ( o == null || o.GetType() != GetType() ) // not same type or null
      {
	return false;
      }

      DoubleVector w = (DoubleVector)o;
      
      if ( w.numElements_ != numElements_ ) // not same size
      {
	return false;
      }
      
      int i; // loop index
      for ( i = 0; i < numElements_; i++ )
      {
	// NaN != NaN, so any NaN makes the vectors unequal. 0.0 and -0.0 compare equal.
	if ( (this[i] != w[i]) ) 
	{
	  return false;
	}
      }
      return true;
    }

    /// <summary>
    /// Returns whether this instance and a specified object have the same
    /// value.  Two Vectors are equal if they have the same length and the
    /// same, or matching <c>NaN</c>s, elements in the same order.
    /// </summary>
    /// 
    /// <param name="o">The object to test for equality. </param> 
    /// 
    /// <returns>true if o is a DoubleVector, and if the receiver and o have
    /// the same value, including matching <c>NaN</c>s; otherwise,
    /// false.</returns>
    /// 
    /// <seealso cref="Equals"/>
    public bool NaNEquals( object o ) 
    {
      if ( o == null || o.GetType() != GetType() ) // not same type or null
      {
	return false;
      }

      DoubleVector w = (DoubleVector)o;
      
      if ( w.numElements_ != numElements_ ) // not same size
      {
	return false;
      }
      
      int i; // loop index
      for ( i = 0; i < numElements_; i++ )
      {
	// Positions where both elements are NaN are skipped. A NaN on only one side still fails the
	// comparison below.
	if ( !( double.IsNaN( this[i] ) && double.IsNaN( w[i] ) ) )
	{
	  if ( (this[i] != w[i]) ) 
	  {
	    return false;
	  }
	}
      }
      return true;
    }


    /// <summary>
    /// Returns a hash code for this vector.
    /// </summary>
    /// <returns>A 32-bit signed integer hash code.</returns>
    public override int GetHashCode() 
    {
      int result = 1;
      for (int i = 0; i < numElements_; i++) 
      {
	// XOR does not depend on order, so vectors that are permutations of each other hash alike.
	// Equal vectors always hash alike.
	result ^= this[i].GetHashCode();
      }
      return result;
    }

    /// <summary>
    /// Increments every element of the vector by a scalar value.
    /// </summary>
    public DoubleVector Increment( double s )
    {
      for( int i = 0; i < Length; i++ )
      {
	this[i]+=s;
      }
      return this;
    }
	

    /// <summary>
    /// Calculate the 1-Norm of the vector.
    /// </summary>
    /// <returns>sum of absolute values</returns>
    /// <remarks>The return value of the 1-norm is double to avoid potential
    /// overflow.</remarks>
    public double OneNorm() 
    {
      return NMathFunctions.AbsSum(this);
    }
    

    /// <summary>
    /// Calculate the 2-Norm of the vector.
    /// </summary>
    /// <returns>square root of sum of squares</returns>
    public double TwoNorm() 
    {
      // Squares are summed before the root, so large elements can overflow to infinity even when
      // the norm itself is finite.
      return Math.Sqrt(NMathFunctions.Dot(this, this));
    }

    /// <summary>
    /// Calculate the square of 2-Norm of the vector. 
    /// This function can be helpful in avoid the floating point overflow which
    ///  might occur if we compute the 2-Norm and square the result
    /// </summary>
    /// <returns>sum of squares</returns>
    public double TwoNormSquared() 
    {
      // Uses the vector's own stride for both operands. It is the same sum that TwoNorm takes the
      // root of.
      return DotNetBlas.dot(numElements_,dataBlock_,stride_,dataBlock_,stride_);
    }


    /// <summary>
    /// Calculate the Infinity-Norm of the vector.
    /// </summary>
    /// <returns>maximum absolute value</returns>
    public double InfinityNorm() 
    {
      return NMathFunctions.MaxAbsValue(this);
    }
   

    /// <summary>
    /// Multiplies every component of this vector by a scalar.
    /// </summary>
    /// <remarks>
    /// The vector has same dimension.
    /// <para>
    /// This method alters the receiver in place.
    /// </para>
    /// </remarks>
    public DoubleVector Scale( double s )
    {
      DotNetBlas.Scale(numElements_, s, dataBlock_, stride_ ); 
      return this;
    }

    /// <summary>
    /// Resize this vector to <code>elements</code> and zero out all entries.
    /// </summary>
    public DoubleVector ResizeAndClear(int elements)
    {
      // The old contents and any sharing are dropped; the new block replaces them.
      numElements_ = elements;
      dataBlock_ = new DoubleDataBlock( numElements_ );
      stride_ = 1;
      return this;
    }

    /// <summary>Returns an array whose elements are copies of the
    /// DoubleVector's elements. </summary>
    /// 
    public double[] ToArray()
    {
      double[] result = new double[numElements_];
      for ( int i = 0; i < result.Length; i++ )
      {
	// Goes through the indexer, so the array is contiguous whatever the stride.
	result[i] = this[i];
      }
      return result;
    }

    /// <summary>
    /// Return a view of the vector with the elements in reverse order.
    /// </summary>
    public DoubleVector Reverse()
    {
      // Returns a view with a negative step over the same storage; writes to it change this
      // vector.
      return this[ new Range( Position.End, Position.Start, -1 ) ];
    }

    #region Private helper methods
    #region Tokenizer utility
    // Parses the vector from the reader using the default number format.
    private void InternalParse( TextReader reader )
    {
      // With style false, the styles argument is ignored and Double.Parse's default format is
      // used.
      InternalParse(reader,NumberStyles.None,false);
    }

    // Parses the vector from the reader using the given number styles.
    private void InternalParse( TextReader reader, NumberStyles styles )
    {
      InternalParse(reader,styles,true);
    }

    // Parses the vector from the reader. The input must start with '[';
    // numbers are separated by spaces and reading stops at ']'.
    private void InternalParse( TextReader reader, NumberStyles styles,
				bool style )
    {
      // skip leading white space, then require the '['
      int ioResult = reader.Read();
      // Only leading whitespace is skipped. The first other character must be '['.
      while (ioResult > -1 && Char.IsWhiteSpace((char)ioResult)) 
      {
        ioResult = reader.Read();
      }
      // End of input before '[' counts as badly formatted.
      if ((ioResult < 0) || (ushort)ioResult != '[') 
      {
	throw new NMathFormatException("Badly formatted stream");
      }     

      ArrayList tokens = new ArrayList();
      StringBuilder buffer = new StringBuilder();
      for (ioResult = reader.Read(); ioResult > -1; ioResult=reader.Read()) 
      {
	// Only a space or ']' ends a number. Tabs or newlines between numbers become part of a token
	// and fail in Double.Parse.
	if ((ushort)ioResult == ' ' || (ushort)ioResult == ']') 
	{
	  if (buffer.Length > 0) 
	  {
	    if (style)
	    {
	      tokens.Add(Double.Parse(buffer.ToString(),styles));
	    }
	    else 
	    {
	      tokens.Add(Double.Parse(buffer.ToString()));
	    }
	    buffer = new StringBuilder();
	  }
	} else
	  buffer.Append((char)ioResult);

	// Reading stops right after ']', leaving the rest of the stream unread for the caller.
	if ( (ushort)ioResult == ']' )
	  break;
      }
      dataBlock_ = new DoubleDataBlock(tokens.Count);
      numElements_ = tokens.Count;
      for (int i = 0; i < tokens.Count; i++) 
      {
	this[i] = (double)tokens[i];
      }
    }

    /// <summary>
    /// The string form ignores number styles, as the reader form does when style is false.
    /// </summary>
    private void InternalParse( string s )
    {
      InternalParse( s, NumberStyles.None, false );
    }

    private void InternalParse( string s, NumberStyles styles )
    {
      InternalParse( s, styles, true );
    }

    private void InternalParse( string s, NumberStyles styles, bool style )
    {
      s.Trim();
      string source = s;
      // Brackets are treated as separators, so they are optional here. For example, "[ 1 2 ]"
      // splits into "", "1", "2", "" and yields two values.
      string[] tokens = source.Split( new char[] {' ', '[', ']'});

      // The first pass counts the non-empty tokens so the array can be sized before parsing.
      int nTokens = 0;
      
      for ( int i = 0; i < tokens.Length; i++ )
      {
        tokens[i] = tokens[i].Trim();
        // Only take tokens with length > 0.

        if ( tokens[i].Length > 0 )
          nTokens++;
      }
      double[] vals = new double[ nTokens ];

      int j = 0;
      for ( int i = 0; i < tokens.Length; i++ )
      {
        tokens[i] = tokens[i].Trim();
        // Only take tokens with length > 0.
        if ( tokens[i].Length > 0 )
        {
          if ( style )
          {
            vals[ j ] = double.Parse( tokens[ i ], styles );
          }
          else
          {
            vals[ j ] = double.Parse( tokens[ i ] );
          }
          j++;
        }
      }
      dataBlock_ = new DoubleDataBlock( vals.Length );
      Array.Copy( vals, dataBlock_.Data, vals.Length );
      // j equals nTokens here, since both passes apply the same filter.
      numElements_ = j;
    }    
    #endregion

    /// <summary>Converts the vector to a DataTable with one column.</summary>
    /// 
    public DataTable ToDataTable() 
    {
      return ToDataTable( new DataTable() );
    }

    /// <summary>Converts the vector to a DataTable with one column.</summary>
    /// 
    ///<param name="name">The TableName of the created DataTable.</param> 
    public DataTable ToDataTable( string name ) 
    {
      return ToDataTable( new DataTable( name ) );
    }

    private DataTable ToDataTable( DataTable table ) 
    {
      // A single double column; the table constructors read column 0 back, so the conversion
      // round-trips.
      table.Columns.Add( "column1", typeof( double ) );
      // The row array is reused, since Rows.Add copies the values into a new row.
      object[] rowVals = new object[1];
      for ( int i = 0; i < numElements_; i++ ) 
      {
	rowVals[0] = this[i];
	table.Rows.Add( rowVals );
      }
      return table;
    }

    /// <summary>
    /// Tests whether the given slice is valid. 
    /// </summary>
    /// 
    /// <param name="start">Where the slice begins.</param>
    /// 
    /// <param name="len">How long the slice is.</param>
    /// 
    /// <param name="stride">How far between elements of the conceptual slice.
    /// </param>
    /// 
    /// <exception cref="IndexOutOfRangeException">If the slice extends beyond
    /// the size of the vector.</exception>
    ///
    private void CheckSlice( int start, int len, int stride )
    {
      // Index of the last element the slice touches. For example, start 3, length 4 and stride 2
      // give 9, which must be below Length.
      int endPosition = start + (stride * (len - 1));
      
      if( ( start >= numElements_ ) || (endPosition >= numElements_ ) )
      {
	string message = String.Format( "Slice({0},{1},{2}) is out of bounds.", 
					start, len, stride );
	throw new System.IndexOutOfRangeException( message );
      }
    }
    #endregion
    #endregion

    # region IXmlSerializable Implementation

    /// <summary>For internal use by XML serialization.</summary>
    public XmlSchema GetSchema()
    {
      return null;
    }

    /// <summary>For internal use by XML serialization.</summary>
    public void ReadXml( XmlReader reader )
    {
      // Expects the length attribute to be the first attribute of the element, as WriteXml emits
      // it.
      reader.MoveToElement();
      reader.MoveToFirstAttribute();
      reader.ReadAttributeValue();

      numElements_ = reader.ReadContentAsInt();
      dataBlock_ = new DoubleDataBlock( numElements_ );
      // Reads exactly Length Datum elements under Data, then the closing tags of Data and of this
      // element.
      if ( reader.Read() )
      {
	if ( reader.Name.Equals( XmlDataElement ) )
	{
	  bool emptyData = reader.IsEmptyElement;
	  reader.Read();
	  for ( int i = 0; i < dataBlock_.Length; i++ )
	  {
	    double d = reader.ReadElementContentAsDouble();
	    dataBlock_[i] = d;
	  }
	  if ( !emptyData )
	  {
	    reader.ReadEndElement();
	  }
	  reader.ReadEndElement();
	}
      }
    }
    
    /// <summary>For internal use by XML serialization.</summary>
    public void WriteXml( XmlWriter writer )
    {
      // The attribute must be written before any child element, since XmlWriter does not allow
      // attributes after content.
      writer.WriteStartAttribute( XmlLengthAttribute );
      writer.WriteValue( numElements_ );
      writer.WriteEndAttribute();

      writer.WriteStartElement( XmlDataElement );
      for ( int i = 0; i < numElements_; i++ )
      {
	writer.WriteStartElement( XmlDatumElement );
	writer.WriteValue( this[ i ] );
	writer.WriteEndElement();
      }
      writer.WriteEndElement();
    }

    #endregion
    #region Static methods

    /// <summary> Parses the string to its double representation.</summary>
    /// <param name="s">The String to parse. </param>
    /// <returns>The resulting object.</returns>
    /// <seealso cref="DoubleVector(string)"/> 
    public static DoubleVector Parse( string s ) 
    {
      return new DoubleVector( s );
    }

    /// <summary> Parses the string to its double representation with the
    /// provided <c>NumberStyle</c>.</summary>  
    /// <param name="s">The string to parse. </param>
    /// <param name="styles">Flags to used when parsing. </param>
    /// <returns>The resulting object.</returns>
    /// <seealso cref="DoubleVector(String,NumberStyles)"/>
    public static DoubleVector Parse( string s, NumberStyles styles ) 
    {
      return new DoubleVector( s, styles );
    }

    /// <summary>Parses the underlying stream to construct the vector.
    /// </summary> 
    /// <param name="reader">TextReader from which to parse the
    /// vector. </param>
    /// <returns>The resulting object.</returns>
    /// <seealso cref="DoubleVector(TextReader)"/>
    public static DoubleVector Parse( TextReader reader ) 
    {
      return new DoubleVector( reader );
    }

    /// <summary> Parses the underlying stream to construct its double
    /// representation with the provided <c>NumberStyle</c>.</summary>  
    /// <param name="reader">The TextReader from which to parse vector.</param>
    /// <param name="styles">Flags to used when parsing. </param>
    /// <returns>The resulting object.</returns>
    /// <seealso cref="DoubleVector(TextReader,NumberStyles)"/>
    public static DoubleVector Parse( TextReader reader, NumberStyles styles ) 
    {
      return new DoubleVector( reader, styles );
    }
    
    /// <summary>
    /// Returns the negation of the given vector.
    /// </summary>
    public static DoubleVector Negate( DoubleVector v )
    {
      return -v;
    }

    /// <summary>
    /// Returns the vector incremented by one.
    /// </summary>
    public static DoubleVector Increment( DoubleVector v )
    {
      // The ++ operator changes v's elements in place, so the argument itself ends up incremented.
      return v++;
    }

    /// <summary>
    /// Returns the vector decremented by one.
    /// </summary>
    public static DoubleVector Decrement( DoubleVector v )
    {
      // The -- operator changes v's elements in place, so the argument itself ends up decremented.
      return v--;
    }


    /// <summary>
    /// Returns the sum of the given vectors.
    /// </summary>
    public static DoubleVector Add( DoubleVector v, DoubleVector w )
    {
      return v + w;
    }

    /// <summary>
    /// Returns the given vector with the given scalar added.
    /// </summary>
    public static DoubleVector Add( DoubleVector v, double s )
    {
      return v + s;
    }

    /// <summary>
    /// Returns the given vector with the given scalar added.
    /// </summary>
    public static DoubleVector Add( double s, DoubleVector v )
    {
      return s + v;
    }

    /// <summary>
    /// Adds the two vectors and places the result in the result vector.
    /// </summary>
    public static void Add( DoubleVector u, DoubleVector v, DoubleVector w )
    {
      if ( u.numElements_ != v.numElements_ || u.numElements_ != w.numElements_)
        throw new MismatchedSizeException(
          "Adding two vectors and placing the result into a third",
          u.numElements_, v.numElements_, w.numElements_ );

      DotNetBlas.Add(u.Length, u.dataBlock_, u.stride_, 
		     v.dataBlock_, v.stride_, 
		     w.dataBlock_, w.stride_);
    }

    /// <summary>
    /// Adds the vector and scalar and places the result in the second vector.
    /// This form is provided solely to maintain similarity with the other
    /// element-wise operations.
    /// </summary>
    public static void Add( DoubleVector u, double s, 
			    DoubleVector v )
    {
      if ( u.numElements_ != v.numElements_ )
        throw new MismatchedSizeException(
          "Adding a vector and a float and placing the result into a second vector",
          u.numElements_, v.numElements_ );

      // v is filled with s before u is read, so v must not share storage with u.
      v.Set(Range.All, s);
      DotNetBlas.Add(u.Length, u.dataBlock_, u.stride_,   
		   v.dataBlock_, v.stride_);
    }

    /// <summary>
    /// Adds the vector and scalar and places the result in the second vector.
    /// This form is provided solely to maintain similarity with the other
    /// element-wise operations.
    /// </summary>
    public static void Add( double s, DoubleVector u, 
			    DoubleVector v )
    {
      if ( u.numElements_ != v.numElements_ )
        throw new MismatchedSizeException(
          "Adding a vector and a float and placing the result into a second vector",
          u.numElements_, v.numElements_ );

      v.Set(Range.All, s);
      DotNetBlas.Add(u.Length, u.dataBlock_, u.stride_,   
		   v.dataBlock_, v.stride_);
    }


    /// <summary>
    /// Returns the difference of the two given vectors.
    /// </summary>
    public static DoubleVector Subtract( DoubleVector v, DoubleVector w )
    {
      return v - w;
    }

    /// <summary>
    /// Returns the given vector with the given scalar subtracted.
    /// </summary>
    public static DoubleVector Subtract( DoubleVector v, double s )
    {
      return v - s;
    }

    /// <summary>
    /// Returns the given vector with the given scalar subtracted.
    /// </summary>
    public static DoubleVector Subtract( double s, DoubleVector v )
    {
      return s - v;
    }

    /// <summary>
    /// Returns the element-wise product of the given vectors.
    /// </summary>
    public static DoubleVector Multiply( DoubleVector v, DoubleVector w )
    {
      return v * w;
    }

   /// <summary>
    /// Subtracts the two vectors and places the result in the result vector.
    /// u == w is OK.
    /// </summary>
    public static void Subtract( DoubleVector u, DoubleVector v,
				 DoubleVector w )
    {
      if ( u.numElements_ != v.numElements_ || u.numElements_ != w.numElements_)
	throw new MismatchedSizeException(
          "Subtracting two vectors and placing the result into a third",
          u.numElements_, v.numElements_,
	  w.numElements_ );

      DotNetBlas.Subtract(u.Length, u.dataBlock_, u.stride_, 
			  v.dataBlock_, v.stride_, 
			  w.dataBlock_, w.stride_);
    }


    /// <summary>
    /// Subtracts the scalar from the vector and places the result in the
    /// second vector.  This form is provided solely to maintain similarity
    /// with the other element-wise operations.
    /// </summary>
    public static void Subtract( DoubleVector u, double s, 
				 DoubleVector v ) 
    {
      if ( u.numElements_ != v.numElements_ )
        throw new MismatchedSizeException(
          "Subracting a float from a vector and placing the result into a second vector",
          u.numElements_, v.numElements_ );

      // v is filled with -s before u is added, so v must not share storage with u.
      v.Set(Range.All, -s);
      DotNetBlas.Add(u.Length, u.dataBlock_, u.stride_,   
		   v.dataBlock_, v.stride_);
    }


    /// <summary>
    /// Subtracts the vector from the scalar and places the result in the
    /// second vector.  This form is provided solely to maintain similarity
    /// with the other element-wise operations.
    /// </summary>
    public static void Subtract( double s, DoubleVector u, 
				 DoubleVector v )
    {
      if ( u.numElements_ != v.numElements_ )
        throw new MismatchedSizeException(
          "Subtracting a vector from a float and placing the result into a second vector",
          u.numElements_, v.numElements_ );

      // temp holds s in every element, so the element-wise subtraction gives s - u[i].
      DoubleVector temp = new DoubleVector( u.numElements_, s );
      DotNetBlas.Subtract(temp.numElements_, temp.dataBlock_, temp.stride_,
			  u.dataBlock_, u.stride_, 
		   v.dataBlock_, v.stride_);
    }

    /// <summary>
    /// Returns the product of multiplying the vector by the scalar
    /// term. 
    /// </summary>
    public static DoubleVector Multiply( DoubleVector v, double s )
    {
      return v * s;
    }

    /// <summary>
    /// Returns the product of multiplying the vector by the scalar
    /// term. 
    /// </summary>
    public static DoubleVector Multiply( double s, DoubleVector v )
    {
      return s * v;
    }


    /// <summary>
    /// Multiplies the two vectors and places the result in the result vector.
    /// u == w is OK.
    /// </summary>
    public static void Multiply( DoubleVector u, DoubleVector v,
				 DoubleVector w )
    {
      if ( u.numElements_ != v.numElements_ || u.numElements_ != w.numElements_)
        throw new MismatchedSizeException(
          "Multiplying two vectors and placing the result into a third",
          u.numElements_, v.numElements_, w.numElements_ );

      DotNetBlas.Multiply(u.Length, u.dataBlock_, u.stride_, 
			  v.dataBlock_, v.stride_,
			  w.dataBlock_, w.stride_);
    }


   /// <summary>
    /// Multiplies the vector by the scalar and places the result in the second
    /// vector.
    /// </summary>
    public static void Multiply( DoubleVector u, double s, 
				 DoubleVector v )
    {
      if ( u.numElements_ != v.numElements_ )
        throw new MismatchedSizeException(
          "Multiplying a vector and a double and placing the result into a second vector",
          u.numElements_, v.numElements_ );

      // Runs directly on the strides of u and v; no temporary vector is made.
      DotNetBlas.Multiply( u.numElements_, s, u.dataBlock_, u.stride_, 
			   v.dataBlock_, v.stride_ );
    }

    /// <summary>
    /// Multiplies the vector by the scalar and places the result in the second
    /// vector.
    /// </summary>
    public static void Multiply( double s, DoubleVector u, 
				 DoubleVector v )
    {
      Multiply( u, s, v );
    }


    /// <summary>
    /// Returns the quotient of the first vector by the second vector.
    /// </summary>
    public static DoubleVector Divide( DoubleVector v, DoubleVector w )
    {
      return v / w;
    }

    /// <summary>
    /// Returns a vector that is the result of dividing the given vector by the
    /// given scalar.
    /// </summary>
    public static DoubleVector Divide( DoubleVector v, double s )
    {
      return v / s;
    }

    /// <summary>
    /// Returns the vector result of dividing the given scalar by the given
    /// vector, element-wise.
    /// </summary>
    public static DoubleVector Divide( double s, DoubleVector v )
    {
      return s / v;
    }

    /// <summary>
    /// Divides the two vectors and places the result in the result vector.
    /// v == w is OK.
    /// </summary>
    public static void Divide( DoubleVector u, DoubleVector v,
				 DoubleVector w )
    {
      if ( u.numElements_ != v.numElements_ || u.numElements_ != w.numElements_)
        throw new MismatchedSizeException(
          "Dividing a vector by another vector and placing the result into a third",
          u.numElements_, v.numElements_, w.numElements_ );

      DotNetBlas.Divide(u.Length, u.dataBlock_, u.stride_,
			v.dataBlock_, v.stride_,
			w.dataBlock_, w.stride_);
    }

   /// <summary>
    /// Divides the vector by the scalar and places the result in the second
    /// vector.
    /// </summary>
    public static void Divide( DoubleVector u, double s, DoubleVector v )
    {
      if ( u.numElements_ != v.numElements_ )
        throw new MismatchedSizeException(
          "Dividing a vector by a scalar and placing the result into a second vector",
	  u.numElements_, v.numElements_ );

      // Division is done as multiplication by 1/s. With s = 0 the results become infinite or NaN
      // and no exception is thrown.
      DotNetBlas.Multiply( u.numElements_, 1.0/s, u.dataBlock_, u.stride_, 
			   v.dataBlock_, v.stride_ );
    }


    /// <summary>
    /// Divides the scalar by the given vector and places the result in the
    /// second vector.
    /// </summary>
    public static void Divide( double s, DoubleVector u, DoubleVector v )
    {
      if ( u.numElements_ != v.numElements_ )
        throw new MismatchedSizeException(
          "Dividing a scalar by a vector and placing the result into a second vector",
          u.numElements_, v.numElements_ );

      // temp holds s in every element, so the element-wise division gives s / u[i].
      DoubleVector temp = new DoubleVector( u.numElements_, s );
      DotNetBlas.Divide( temp.numElements_, temp.dataBlock_, temp.stride_,
			 u.dataBlock_, u.stride_, 
			 v.dataBlock_, v.stride_ );
    }

    #endregion

    #region Operator overloads 

    // Conversion operators
    /// <summary>Converts the argument vector to a DoubleVector. </summary>
    public static implicit operator DoubleVector( FloatVector v )
    {
      DoubleVector result = new DoubleVector( v.Length );
      for ( int i = 0; i < result.Length; i++ )
      {
	// float widens to double exactly, so no precision is lost.
	result[ i ] = v[ i ];
      }
      return result;
    }

    /// <summary>
    /// Compares two Vectors for equality.  The operator "==" is defined such
    /// so as to be consistent with the <c>Equals</c> method.
    /// </summary>
    /// <returns>true if the receiver and o have the same value; otherwise,
    /// false.</returns>
    /// <seealso cref="Equals"/>
    public static bool operator ==( DoubleVector v, DoubleVector w )
    {
      // Both operands null compare equal. If only w is null the result is false; otherwise Equals
      // handles a null v.
      return (object)w == null ? (object)v == null : w.Equals(v);
    }

    /// <summary>
    /// Compares two Vectors for inequality.  The operator "!=" is defined such
    /// so as to be consistent with the <c>Equals</c> method.
    /// </summary>
    /// <returns>true if the receiver and o have different values; otherwise,
    /// false.</returns>
    /// <seealso cref="Equals"/>
    public static bool operator !=( DoubleVector v, DoubleVector w )
    {
      return !(v == w);
    }

    /// <summary>
    /// Unary plus, no operation.
    /// </summary>
    public static DoubleVector operator + ( DoubleVector v )
    {
      return v;
    }
    

    /// <summary>
    /// Unary minus sign, element-wise.
    /// </summary>
    public static DoubleVector operator - ( DoubleVector v )
    {
      // The result is a new contiguous vector; v is unchanged.
      DoubleVector result = new DoubleVector( v.numElements_ );
      DotNetBlas.Negate(v.numElements_, v.dataBlock_, v.stride_,
			result.dataBlock_, result.stride_ );
      return result;
    }

    /// <summary>
    /// Increment operator, element-wise.
    /// </summary>
    public static DoubleVector operator ++ ( DoubleVector v )
    {
      // The receiver's storage is changed in place, and so is any vector that shares it.
      DotNetBlas.Increment( v.numElements_, v.dataBlock_, v.stride_);
	return v;
    }
    
    /// <summary>
    /// Decrement operator, element-wise.
    /// </summary>
    public static DoubleVector operator -- ( DoubleVector v )
    {
	DotNetBlas.Decrement( v.numElements_, v.dataBlock_,v.stride_);
	return v;
    }

    /// <summary>
    /// Adds two vectors, element-wise.
    /// </summary>
    public static DoubleVector operator + ( DoubleVector v, DoubleVector w )
    {
      if ( v.numElements_ != w.numElements_ )
        throw new MismatchedSizeException( "Adding two vectors",
          v.numElements_, w.numElements_ );

      DoubleVector result = new DoubleVector( v.numElements_ );
      DotNetBlas.Add( v.numElements_,
		      v.dataBlock_, v.stride_,
		      w.dataBlock_, w.stride_,
		      result.dataBlock_, result.stride_ );
      return result;
    }
    
    /// <summary>
    /// Adds a scalar to each member of the vector.
    /// </summary>
    public static DoubleVector operator + ( DoubleVector v, double s )
    {
      // result starts out filled with s, and v is then added element-wise into it.
      DoubleVector result = new DoubleVector( v.numElements_, s);
      DotNetBlas.Add(v.numElements_,
		     v.dataBlock_, v.stride_,
		     result.dataBlock_, result.stride_ );
      return result;
    }

    /// <summary>
    /// Adds a scalar to each member of the vector.
    /// </summary>
    public static DoubleVector operator + ( double s, DoubleVector v )
    {
      DoubleVector result = new DoubleVector( v.numElements_, s);
      DotNetBlas.Add(v.numElements_,
		     v.dataBlock_, v.stride_,
		     result.dataBlock_, result.stride_ );
      return result;
    }


    /// <summary>
    /// Subtracts two vectors, element-wise.
    /// </summary>
    public static DoubleVector operator - ( DoubleVector v, DoubleVector w )
    {
      if ( v.numElements_ != w.numElements_ )
        throw new MismatchedSizeException( "Subtracting two vectors",
          v.numElements_, w.numElements_ );

      DoubleVector result = new DoubleVector( v.numElements_ );
      DotNetBlas.Subtract( v.numElements_,
			   v.dataBlock_, v.stride_,
			   w.dataBlock_, w.stride_,
			   result.dataBlock_, result.stride_ );
      return result;


    }

    /// <summary>
    /// Subtracts a scalar from each member of the vector.
    /// </summary>
    public static DoubleVector operator - ( DoubleVector v, double s )
    {
      // Filling with -s and adding v gives v[i] - s.
      DoubleVector result = new DoubleVector( v.numElements_, -s);
      DotNetBlas.Add(v.numElements_, 
		     v.dataBlock_, v.stride_,
		     result.dataBlock_, result.stride_ );
      return result;
    }

    /// <summary>
    /// Subtracts each member of the vector from a scalar.
    /// </summary>
    public static DoubleVector operator - ( double s, DoubleVector v )
    {
      // result starts as s and v is subtracted from it, giving s - v[i].
      DoubleVector result = new DoubleVector( v.numElements_, s);
      DotNetBlas.Subtract(v.numElements_, 
			  result.dataBlock_, result.stride_,
			  v.dataBlock_, v.stride_ );
      return result;
    }

    /// <summary>
    /// Multiplies two vectors, element-wise.
    /// </summary>
    public static DoubleVector operator * ( DoubleVector v, DoubleVector w )
    {
      if ( v.numElements_ != w.numElements_ )
        throw new MismatchedSizeException( "Multiplying two vectors",
          v.numElements_, w.numElements_ );
      
      DoubleVector result = new DoubleVector( v.numElements_ );
      DotNetBlas.Multiply( v.numElements_, 
			   v.dataBlock_, v.stride_,
			   w.dataBlock_, w.stride_,
			   result.dataBlock_, result.stride_ );
      return result;
    }

    /// <summary>
    /// Multiplies the vector by the scalar, element-wise.
    /// </summary>
    public static DoubleVector operator * ( DoubleVector v, double s )
    {
      DoubleVector result = new DoubleVector( v.numElements_ );
      DotNetBlas.Multiply( v.numElements_, s,
			   v.dataBlock_, v.stride_,
			   result.dataBlock_, result.stride_ );
      return result;
    }

    /// <summary>
    /// Multiplies the vector by the scalar, element-wise.
    /// </summary>
    public static DoubleVector operator * ( double s, DoubleVector v )
    {
      DoubleVector result = new DoubleVector( v.numElements_ );
      DotNetBlas.Multiply( v.numElements_, s,
			   v.dataBlock_, v.stride_,
			   result.dataBlock_, result.stride_ );
      return result;
    }

    /// <summary>
    /// Divides two vectors, element-wise.
    /// </summary>
    public static DoubleVector operator / ( DoubleVector v, DoubleVector w )
    {
      if ( v.numElements_ != w.numElements_ ) 
        throw new MismatchedSizeException( "Dividing two vectors",
          v.numElements_, w.numElements_ );

      DoubleVector result = new DoubleVector( v.numElements_ );
      DotNetBlas.Divide( v.Length, 
			 v.dataBlock_, v.stride_,
			 w.dataBlock_, w.stride_,
			 result.dataBlock_, result.stride_ );
      return result;
    }

    /// <summary>
    /// Divides the vector by the scalar, element-wise.
    /// </summary>
    public static DoubleVector operator / ( DoubleVector v, double s )
    {
      // Uses the reciprocal, so results can differ from true division in the last bit. With s = 0
      // they become infinite or NaN.
      return (1.0/s) * v;
    }

    /// <summary>
    /// Divides the scalar by the vector, element-wise.
    /// </summary>
    public static DoubleVector operator / ( double s, DoubleVector v )
    {
      // result starts as s and is divided by v element-wise, giving s / v[i].
      DoubleVector result = new DoubleVector( v.numElements_, s);

      DotNetBlas.Divide(v.numElements_, 
			result.dataBlock_, result.stride_,
			v.dataBlock_, v.stride_ );
      return result;
    }
    #endregion
  }

}
