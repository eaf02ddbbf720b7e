using System;
using System.Data;			// For ToDatatable
using CenterSpace.NMath.Kernel;

namespace CenterSpace.NMath.Core
{
  //---------------------------------------------------------------------------

  /// <summary>Vector of floats. </summary>
  /// 
  /// <remarks>
  /// <para><c>FloatVector</c>s are one-dimensional arrays of floats, the
  /// single precision twin of <see cref="DoubleVector"/>. They can be
  /// indexed normally, or they support subsetting using a <see
  /// cref="Slice"/>; a slice shares the vector's storage.</para>
  /// </remarks>
  [ Serializable ]
  public class FloatVector : ICloneable
  {
    #region Private members

    /// <summary>
    /// Element i is stored at dataBlock_[i * stride_]. Several vectors can share one block, for
    /// example slices and block-constructed vectors.
    /// </summary>
    private FloatDataBlock dataBlock_;
    private int numElements_;
    private int stride_ = 1;

    #endregion

    #region Constructors

    /// <summary>Creates a vector of the specified length.</summary>
    public FloatVector( int length )
    {
      dataBlock_ = new FloatDataBlock( length );
      numElements_ = length;
    }

    /// <summary>Creates a vector that views the given data block.</summary>
    ///
    /// <param name="block">The data block to share.</param>
    /// <param name="length">The number of elements in the vector.</param>
    /// <param name="stride">Number of block positions between elements of the
    /// vector.</param>
    public FloatVector( FloatDataBlock block, int length, int stride )
    {
      dataBlock_ = block;
      stride_ = stride;
      numElements_ = length;
    }

    /// <summary>Constructs a FloatVector with data from first column of the
    /// DataTable provided.</summary>
    ///
    /// <param name="table"><c>DataTable</c> from which to construct
    /// vector. The type of this column must be convertible to float.</param>
    public FloatVector( DataTable table ) : this ( new DataView( table ) )
    {
    }

    /// <summary>Constructs a FloatVector with data from first column of the
    /// DataView provided.</summary>
    public FloatVector( DataView view ) :
      this( view.Count ) 
    {
      int k; // loop index
      for ( k = 0; k < numElements_; k++ )
	this[k] = Convert.ToSingle( view[k][0] );
    }

    /// <summary>Constructs a FloatVector with data from first column of the
    /// DataRowCollection provided.</summary>
    public FloatVector( DataRowCollection rows ) : 
      this( rows.Count )
    {
      int k; // loop index
      for ( k = 0; k < numElements_; k++ )
	this[k] = Convert.ToSingle( rows[k][0] );
    }

    /// <summary>Constructs a FloatVector with data from first column of the
    /// DataRow array provided.</summary>
    public FloatVector( DataRow[] rows ) : 
      this( rows.Length )
    {
      int k; // loop index
      for ( k = 0; k < numElements_; k++ )
	this[k] = Convert.ToSingle( rows[k][0] );
    }

    #endregion

    #region Properties

    /// <summary>Gets the stride of the vector. </summary>
    public int Stride
    {
      get
      {
	return stride_;
      }
    }

    /// <summary>Gets the length of the vector.</summary>
    public int Length
    {
      get
      {
	return numElements_;
      }
    }

    /// <summary>
    /// Gets this <c>FloatVector</c>'s <c>FloatDataBlock</c>.
    /// </summary>
    public FloatDataBlock DataBlock
    {
      get 
      { 
	return dataBlock_; 
      }
    }

    #endregion

    #region Indexing operators

    /// <summary>Gets or sets a vector-valued subset of the vector's
    /// elements. The subset returned shares the vector's storage.</summary>
    public FloatVector this[ Slice slice ]
    {
      get
      {
	int startPosition = slice.Begin( numElements_ );
	int newLen = slice.Length( numElements_ );

	CheckSlice( startPosition, newLen, slice.Stride );

	FloatDataBlock sharedBlock = 
	  new FloatDataBlock( dataBlock_.Data,
			      (dataBlock_.Offset + (startPosition*stride_)) );

	return new FloatVector( sharedBlock, newLen, (stride_ * slice.Stride) );
      }
      set
      {
	int startPosition = slice.Begin( numElements_ );
	int newLen = slice.Length( numElements_ );
        
	if ( value.Length < newLen )
	{
	  string message = String.Format( "value must have at least {0} elements.", 
					  newLen );
	  throw new System.IndexOutOfRangeException( message );
	}

	CheckSlice( startPosition, newLen, slice.Stride );

	DotNetBlas.copy( newLen, value.dataBlock_, 0, value.stride_,
			 dataBlock_, 
			 startPosition*stride_, slice.Stride*stride_ );
      }
    }

    /// <summary>Gets or sets the single precision number at the given
    /// position. </summary>
    public float this[ int position ]
    {
      get
      {
	if ( position < 0 || position >= numElements_ )
	{
	  string message = String.Format( "index {0} is out of bounds.", 
					  position );
	  throw new System.IndexOutOfRangeException( message );
	}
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

    /// <summary>
    /// Returns the vector resized to the number of elements supplied.
    /// </summary>
    public FloatVector Resize( int elements )
    {
      // Shrinking only lowers the count; growing copies into a fresh contiguous block.
      if ( elements <= numElements_ )
      {
	numElements_ = elements;
	return this;
      }

      FloatDataBlock newData = new FloatDataBlock( elements );
      DotNetBlas.copy( numElements_, dataBlock_, stride_, newData, 1);
      dataBlock_ = newData;
      numElements_ = elements;
      stride_ = 1;
      
      return this;
    }

    /// <summary>Clones the vector. Returns a FloatVector that contains a
    /// <i>deep</i> copy of this vector.</summary>
    public object Clone()
    {
      FloatVector result = new FloatVector( numElements_ );
      DotNetBlas.copy(numElements_, dataBlock_, stride_,
		      result.dataBlock_, result.stride_);
      return result;
    }

    /// <summary>Sets a range of the receiver to a constant value. </summary>
    ///
    /// <returns>The receiver with the <c>Range</c> equal to <c>d</c>.</returns>
    public FloatVector Set( Slice slice, float d ) 
    {
      int myIndex = slice.Begin( numElements_ );
      int len = slice.Length( numElements_ );
      int stride = slice.Stride;
      
      CheckSlice( myIndex, len, stride );
      
      int i;
      for ( i = 0; i < len; i++ ) 
      {
	this[myIndex] = d;
	myIndex += stride;
      }
      return this;
    }

    /// <summary>Applies a unary function to each element of the receiver,
    /// returning a new vector. </summary>
    public FloatVector Apply( NMathFunctions.FloatUnaryFunction function )
    {
      FloatVector result = new FloatVector( numElements_ );
      int i; // loop index
      for ( i=0; i<numElements_; i++ )
      {
	result[i]=function(this[i]);
      }
      return result;
    }

    /// <summary>Applies a binary function to each element of the receiver
    /// and the supplied float, returning a new vector with the
    /// results. </summary>
    public FloatVector Apply( NMathFunctions.FloatBinaryFunction function,
			      float x )
    {
      FloatVector result = new FloatVector( numElements_ );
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
    public FloatVector Apply( NMathFunctions.FloatIntFunction function,
			      int x )
    {
      FloatVector result = new FloatVector( numElements_ );
      int i; // loop index
      for ( i=0; i<numElements_; i++ )
      {
	result[i]=function(this[i],x);
      }
      return result;
    }

    /// <summary>Applies a binary function to each element of the receiver
    /// and the corresponding element of the supplied vector. </summary>
    ///
    /// <exception cref="MismatchedSizeException">If <c>this</c> and
    /// <c>v</c> have different numbers of elements.</exception>
    public FloatVector Apply( NMathFunctions.FloatBinaryFunction function,
			      FloatVector v )
    {
      if ( numElements_ != v.numElements_ )
      {
	throw new MismatchedSizeException("Apply binary function",
					  numElements_, v.numElements_ );
      }
      FloatVector result = new FloatVector( numElements_ );
      int i; // loop index
      for ( i=0; i<numElements_; i++ )
      {
	result[i]=function(this[i],v[i]);
      }
      return result;
    }

    /// <summary>Converts the vector to a DataTable with one column.</summary>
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
      table.Columns.Add( "column1", typeof( float ) );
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
    /// <exception cref="IndexOutOfRangeException">If the slice extends beyond
    /// the size of the vector.</exception>
    private void CheckSlice( int start, int len, int stride )
    {
      int endPosition = start + (stride * (len - 1));
      
      if( ( start >= numElements_ ) || (endPosition >= numElements_ ) )
      {
	string message = String.Format( "Slice({0},{1},{2}) is out of bounds.", 
					start, len, stride );
	throw new System.IndexOutOfRangeException( message );
      }
    }

    #endregion

    #region Operator overloads 

    /// <summary>
    /// Divides the vector by the scalar, element-wise.
    /// </summary>
    public static FloatVector operator / ( FloatVector v, float s )
    {
      FloatVector result = (FloatVector) v.Clone();
      DotNetBlas.Scale( result.numElements_, 1.0f/s, result.dataBlock_, result.stride_ );
      return result;
    }

    #endregion
  }
}
