using System;

namespace CenterSpace.NMath.Core
{
  //---------------------------------------------------------------------------

  /// <summary>Matrix of float precision complex numbers, stored column by
  /// column.</summary>
  /// 
  /// <remarks>
  /// <para>Element (i,j) is stored at <c>DataBlock[i*RowStride + j*ColStride]</c>.
  /// A matrix made by a constructor, <c>Clone</c> or a transpose is compact:
  /// its block starts at offset 0, <c>RowStride</c> is 1 and <c>ColStride</c>
  /// is <c>Rows</c>, so the kernel can be handed the block with a leading
  /// dimension of <c>Rows</c>.</para>
  /// 
  /// <para><c>Row</c>, <c>Col</c> and <c>Diagonal</c> return views that
  /// share the matrix's storage; writing through a view changes the
  /// matrix.</para>
  /// </remarks>
  [ Serializable ]
  public class FloatComplexMatrix : ICloneable
  {
    #region Private members

    private FloatComplexDataBlock dataBlock_;
    private int rows_;
    private int cols_;
    private int rowStride_ = 1;
    private int colStride_;

    #endregion

    #region Constructors

    /// <summary>Creates a matrix of the given size, with all elements
    /// zero.</summary>
    public FloatComplexMatrix( int rows, int cols )
    {
      dataBlock_ = new FloatComplexDataBlock( rows * cols );
      rows_ = rows;
      cols_ = cols;
      colStride_ = rows;
    }

    /// <summary>Creates a matrix with one column holding a copy of the given
    /// vector.</summary>
    public FloatComplexMatrix( FloatComplexVector v )
      : this( v.Length, 1 )
    {
      for ( int i = 0; i < rows_; i++ )
        dataBlock_[ i ] = v[ i ];
    }

    /// <summary>Creates a matrix that views the given block. Nothing is
    /// copied.</summary>
    private FloatComplexMatrix( FloatComplexDataBlock block, int rows, int cols,
                                 int rowStride, int colStride )
    {
      dataBlock_ = block;
      rows_ = rows;
      cols_ = cols;
      rowStride_ = rowStride;
      colStride_ = colStride;
    }

    #endregion

    #region Properties

    /// <summary>Gets the number of rows.</summary>
    public int Rows
    {
      get { return rows_; }
    }

    /// <summary>Gets the number of columns.</summary>
    public int Cols
    {
      get { return cols_; }
    }

    /// <summary>Gets the number of block positions between the elements of a
    /// column.</summary>
    public int RowStride
    {
      get { return rowStride_; }
    }

    /// <summary>Gets the number of block positions between the elements of a
    /// row.</summary>
    public int ColStride
    {
      get { return colStride_; }
    }

    /// <summary>Gets the block holding the matrix's elements.</summary>
    public FloatComplexDataBlock DataBlock
    {
      get { return dataBlock_; }
    }

    #endregion

    #region Indexing operators

    /// <summary>Gets or sets the element in row <paramref name="row"/> and
    /// column <paramref name="col"/>.</summary>
    public FloatComplex this[ int row, int col ]
    {
      get
      {
        CheckIndex( row, col );
        return dataBlock_[ row * rowStride_ + col * colStride_ ];
      }
      set
      {
        CheckIndex( row, col );
        dataBlock_[ row * rowStride_ + col * colStride_ ] = value;
      }
    }

    /// <summary>Copies a matrix into the rows and columns given by the
    /// slices.</summary>
    public FloatComplexMatrix this[ Slice rowSlice, Slice colSlice ]
    {
      set
      {
        FloatComplexMatrix view = SubMatrix( rowSlice, colSlice );
        if ( value.rows_ < view.rows_ || value.cols_ < view.cols_ )
        {
          string message = String.Format( "value must have at least {0} rows and {1} columns.",
                                          view.rows_, view.cols_ );
          throw new System.IndexOutOfRangeException( message );
        }
        for ( int j = 0; j < view.cols_; j++ )
          for ( int i = 0; i < view.rows_; i++ )
            view[ i, j ] = value[ i, j ];
      }
    }

    #endregion

    #region Methods

    /// <summary>Returns a deep copy with compact storage.</summary>
    public object Clone()
    {
      FloatComplexMatrix result = new FloatComplexMatrix( rows_, cols_ );
      for ( int j = 0; j < cols_; j++ )
        for ( int i = 0; i < rows_; i++ )
          result.dataBlock_[ i + j * rows_ ] = dataBlock_[ i * rowStride_ + j * colStride_ ];
      return result;
    }

    /// <summary>Returns a view of column <paramref name="col"/>.</summary>
    public FloatComplexVector Col( int col )
    {
      if ( col < 0 || col >= cols_ )
        throw new System.IndexOutOfRangeException( String.Format( "column {0} is out of bounds.", col ) );
      FloatComplexDataBlock block = new FloatComplexDataBlock( dataBlock_.Data,
                                                                 dataBlock_.Offset + col * colStride_ );
      return new FloatComplexVector( block, rows_, rowStride_ );
    }

    /// <summary>Returns a view of row <paramref name="row"/>.</summary>
    public FloatComplexVector Row( int row )
    {
      if ( row < 0 || row >= rows_ )
        throw new System.IndexOutOfRangeException( String.Format( "row {0} is out of bounds.", row ) );
      FloatComplexDataBlock block = new FloatComplexDataBlock( dataBlock_.Data,
                                                                 dataBlock_.Offset + row * rowStride_ );
      return new FloatComplexVector( block, cols_, colStride_ );
    }

    /// <summary>Returns a view of the main diagonal.</summary>
    public FloatComplexVector Diagonal()
    {
      return Diagonal( 0 );
    }

    /// <summary>Returns a view of the <paramref name="k"/>th diagonal: k &gt; 0
    /// above the main diagonal, k &lt; 0 below it. Element i of a sub-diagonal
    /// is (i-k, i); of a super-diagonal, (i, i+k).</summary>
    public FloatComplexVector Diagonal( int k )
    {
      int start, length;
      if ( k >= 0 )
      {
        start = k * colStride_;
        length = Math.Min( rows_, cols_ - k );
      }
      else
      {
        start = -k * rowStride_;
        length = Math.Min( rows_ + k, cols_ );
      }
      if ( length < 0 )
        throw new System.IndexOutOfRangeException( String.Format( "diagonal {0} is out of bounds.", k ) );
      FloatComplexDataBlock block = new FloatComplexDataBlock( dataBlock_.Data, dataBlock_.Offset + start );
      return new FloatComplexVector( block, length, rowStride_ + colStride_ );
    }

    /// <summary>Returns the largest sum of moduli over the rows.</summary>
    public float InfinityNorm()
    {
      float norm = 0.0f;
      for ( int i = 0; i < rows_; i++ )
      {
        float sum = 0.0f;
        for ( int j = 0; j < cols_; j++ )
          sum += FloatComplex.Norm( this[ i, j ] );
        if ( sum > norm )
          norm = sum;
      }
      return norm;
    }

    /// <summary>Returns the largest sum of moduli over the columns.</summary>
    public float OneNorm()
    {
      float norm = 0.0f;
      for ( int j = 0; j < cols_; j++ )
      {
        float sum = 0.0f;
        for ( int i = 0; i < rows_; i++ )
          sum += FloatComplex.Norm( this[ i, j ] );
        if ( sum > norm )
          norm = sum;
      }
      return norm;
    }

    /// <summary>Returns a new matrix, the transpose of the receiver, with
    /// compact storage.</summary>
    public FloatComplexMatrix Transpose()
    {
      FloatComplexMatrix result = new FloatComplexMatrix( cols_, rows_ );
      for ( int j = 0; j < cols_; j++ )
        for ( int i = 0; i < rows_; i++ )
          result[ j, i ] = this[ i, j ];
      return result;
    }

    /// <summary>Returns a new matrix, the conjugate transpose of the
    /// receiver, with compact storage.</summary>
    public FloatComplexMatrix ConjTranspose()
    {
      FloatComplexMatrix result = new FloatComplexMatrix( cols_, rows_ );
      for ( int j = 0; j < cols_; j++ )
        for ( int i = 0; i < rows_; i++ )
          result[ j, i ] = FloatComplex.Conj( this[ i, j ] );
      return result;
    }

    /// <summary>Applies a unary function to each element, returning a new
    /// matrix.</summary>
    public FloatComplexMatrix Apply( NMathFunctions.FloatComplexUnaryFunction function )
    {
      FloatComplexMatrix result = new FloatComplexMatrix( rows_, cols_ );
      for ( int j = 0; j < cols_; j++ )
        for ( int i = 0; i < rows_; i++ )
          result[ i, j ] = function( this[ i, j ] );
      return result;
    }

    /// <summary>Applies a real-valued function to each element, returning a
    /// new real matrix.</summary>
    public FloatMatrix Apply( NMathFunctions.FloatComplexUnaryFunction2 function )
    {
      FloatMatrix result = new FloatMatrix( rows_, cols_ );
      for ( int j = 0; j < cols_; j++ )
        for ( int i = 0; i < rows_; i++ )
          result[ i, j ] = function( this[ i, j ] );
      return result;
    }

    /// <summary>Applies a binary function to each element and
    /// <paramref name="x"/>, returning a new matrix.</summary>
    public FloatComplexMatrix Apply( NMathFunctions.FloatComplexBinaryFunction function, FloatComplex x )
    {
      FloatComplexMatrix result = new FloatComplexMatrix( rows_, cols_ );
      for ( int j = 0; j < cols_; j++ )
        for ( int i = 0; i < rows_; i++ )
          result[ i, j ] = function( this[ i, j ], x );
      return result;
    }

    /// <summary>Applies a function of a complex number and an integer to each
    /// element and <paramref name="x"/>, returning a new matrix.</summary>
    public FloatComplexMatrix Apply( NMathFunctions.FloatComplexIntFunction function, int x )
    {
      FloatComplexMatrix result = new FloatComplexMatrix( rows_, cols_ );
      for ( int j = 0; j < cols_; j++ )
        for ( int i = 0; i < rows_; i++ )
          result[ i, j ] = function( this[ i, j ], x );
      return result;
    }

    /// <summary>Applies a function to each column, returning a vector with
    /// one result per column.</summary>
    public FloatComplexVector ApplyColumns( NMathFunctions.FloatComplexVectorFunction function )
    {
      FloatComplexVector result = new FloatComplexVector( cols_ );
      for ( int j = 0; j < cols_; j++ )
        result[ j ] = function( Col( j ) );
      return result;
    }

    #endregion

    #region Operators

    /// <summary>Multiplies each element by a scalar.</summary>
    public static FloatComplexMatrix operator * ( float s, FloatComplexMatrix a )
    {
      FloatComplexMatrix result = new FloatComplexMatrix( a.rows_, a.cols_ );
      for ( int j = 0; j < a.cols_; j++ )
        for ( int i = 0; i < a.rows_; i++ )
          result[ i, j ] = s * a[ i, j ];
      return result;
    }

    /// <summary>Divides each element by a scalar.</summary>
    public static FloatComplexMatrix operator / ( FloatComplexMatrix a, FloatComplex s )
    {
      FloatComplexMatrix result = new FloatComplexMatrix( a.rows_, a.cols_ );
      for ( int j = 0; j < a.cols_; j++ )
        for ( int i = 0; i < a.rows_; i++ )
          result[ i, j ] = a[ i, j ] / s;
      return result;
    }

    /// <summary>Adds two matrices, element-wise.</summary>
    public static FloatComplexMatrix operator + ( FloatComplexMatrix a, FloatComplexMatrix b )
    {
      if ( a.rows_ != b.rows_ || a.cols_ != b.cols_ )
        throw new MismatchedSizeException( "Adding two matrices", a.rows_, a.cols_, b.rows_, b.cols_ );
      FloatComplexMatrix result = new FloatComplexMatrix( a.rows_, a.cols_ );
      for ( int j = 0; j < a.cols_; j++ )
        for ( int i = 0; i < a.rows_; i++ )
          result[ i, j ] = a[ i, j ] + b[ i, j ];
      return result;
    }

    #endregion

    #region Private methods

    /// <summary>Returns a view of the rows and columns given by the slices.</summary>
    private FloatComplexMatrix SubMatrix( Slice rowSlice, Slice colSlice )
    {
      int rowStart = rowSlice.Begin( rows_ );
      int numRows = rowSlice.Length( rows_ );
      int colStart = colSlice.Begin( cols_ );
      int numCols = colSlice.Length( cols_ );
      CheckSlice( rowStart, numRows, rowSlice.Stride, rows_ );
      CheckSlice( colStart, numCols, colSlice.Stride, cols_ );

      FloatComplexDataBlock block = new FloatComplexDataBlock( dataBlock_.Data,
        dataBlock_.Offset + rowStart * rowStride_ + colStart * colStride_ );
      return new FloatComplexMatrix( block, numRows, numCols,
                                      rowStride_ * rowSlice.Stride, colStride_ * colSlice.Stride );
    }

    private void CheckIndex( int row, int col )
    {
      if ( row < 0 || row >= rows_ || col < 0 || col >= cols_ )
      {
        string message = String.Format( "index ({0},{1}) is out of bounds.", row, col );
        throw new System.IndexOutOfRangeException( message );
      }
    }

    private static void CheckSlice( int start, int len, int stride, int size )
    {
      int endPosition = start + ( stride * ( len - 1 ) );
      if ( len > 0 && ( start < 0 || start >= size || endPosition < 0 || endPosition >= size ) )
      {
        string message = String.Format( "Slice({0},{1},{2}) is out of bounds.", start, len, stride );
        throw new System.IndexOutOfRangeException( message );
      }
    }

    #endregion
  }
}
