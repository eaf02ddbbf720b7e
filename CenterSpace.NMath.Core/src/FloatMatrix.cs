using System;

namespace CenterSpace.NMath.Core
{
  //---------------------------------------------------------------------------

  /// <summary>Matrix of floats, stored column by column.</summary>
  /// 
  /// <remarks>
  /// <para>Element (i,j) is stored at <c>DataBlock[i*RowStride + j*ColStride]</c>.
  /// A matrix made by a constructor, <c>Clone</c> or <c>Transpose</c> is
  /// compact: its block starts at offset 0, <c>RowStride</c> is 1 and
  /// <c>ColStride</c> is <c>Rows</c>, so the kernel can be handed the block
  /// with a leading dimension of <c>Rows</c>.</para>
  /// 
  /// <para><c>Row</c>, <c>Col</c> and <c>Diagonal</c> return views that
  /// share the matrix's storage; writing through a view changes the
  /// matrix.</para>
  /// </remarks>
  [ Serializable ]
  public class FloatMatrix : ICloneable
  {
    #region Private members

    private FloatDataBlock dataBlock_;
    private int rows_;
    private int cols_;
    private int rowStride_ = 1;
    private int colStride_;

    #endregion

    #region Constructors

    /// <summary>Creates a matrix of the given size, with all elements
    /// zero.</summary>
    public FloatMatrix( int rows, int cols )
    {
      dataBlock_ = new FloatDataBlock( rows * cols );
      rows_ = rows;
      cols_ = cols;
      colStride_ = rows;
    }

    /// <summary>Creates a matrix that views the given block. Nothing is
    /// copied.</summary>
    private FloatMatrix( FloatDataBlock block, int rows, int cols,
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
    public FloatDataBlock DataBlock
    {
      get { return dataBlock_; }
    }

    #endregion

    #region Indexing operators

    /// <summary>Gets or sets the element in row <paramref name="row"/> and
    /// column <paramref name="col"/>.</summary>
    public float this[ int row, int col ]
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
    public FloatMatrix this[ Slice rowSlice, Slice colSlice ]
    {
      set
      {
        FloatMatrix view = SubMatrix( rowSlice, colSlice );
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
      FloatMatrix result = new FloatMatrix( rows_, cols_ );
      for ( int j = 0; j < cols_; j++ )
        for ( int i = 0; i < rows_; i++ )
          result.dataBlock_[ i + j * rows_ ] = dataBlock_[ i * rowStride_ + j * colStride_ ];
      return result;
    }

    /// <summary>Returns a view of column <paramref name="col"/>.</summary>
    public FloatVector Col( int col )
    {
      if ( col < 0 || col >= cols_ )
        throw new System.IndexOutOfRangeException( String.Format( "column {0} is out of bounds.", col ) );
      FloatDataBlock block = new FloatDataBlock( dataBlock_.Data,
                                                 dataBlock_.Offset + col * colStride_ );
      return new FloatVector( block, rows_, rowStride_ );
    }

    /// <summary>Returns a view of row <paramref name="row"/>.</summary>
    public FloatVector Row( int row )
    {
      if ( row < 0 || row >= rows_ )
        throw new System.IndexOutOfRangeException( String.Format( "row {0} is out of bounds.", row ) );
      FloatDataBlock block = new FloatDataBlock( dataBlock_.Data,
                                                 dataBlock_.Offset + row * rowStride_ );
      return new FloatVector( block, cols_, colStride_ );
    }

    /// <summary>Returns a view of the main diagonal.</summary>
    public FloatVector Diagonal()
    {
      return new FloatVector( dataBlock_, Math.Min( rows_, cols_ ), rowStride_ + colStride_ );
    }

    /// <summary>Returns the largest sum of absolute values over the
    /// rows.</summary>
    public float InfinityNorm()
    {
      float norm = 0.0f;
      for ( int i = 0; i < rows_; i++ )
      {
        float sum = 0.0f;
        for ( int j = 0; j < cols_; j++ )
          sum += Math.Abs( this[ i, j ] );
        if ( sum > norm )
          norm = sum;
      }
      return norm;
    }

    /// <summary>Resizes the receiver to compact storage of the given size.
    /// Elements whose row and column are in both sizes keep their place; new
    /// elements are zero.</summary>
    public FloatMatrix Resize( int rows, int cols )
    {
      FloatMatrix result = new FloatMatrix( rows, cols );
      int m = Math.Min( rows, rows_ );
      int n = Math.Min( cols, cols_ );
      for ( int j = 0; j < n; j++ )
        for ( int i = 0; i < m; i++ )
          result.dataBlock_[ i + j * rows ] = this[ i, j ];
      TakeStorage( result );
      return this;
    }

    /// <summary>Resizes the receiver to compact storage of the given size,
    /// with all elements zero.</summary>
    public FloatMatrix ResizeAndClear( int rows, int cols )
    {
      TakeStorage( new FloatMatrix( rows, cols ) );
      return this;
    }

    /// <summary>Multiplies every element by <paramref name="s"/>, in
    /// place.</summary>
    private FloatMatrix Scale( float s )
    {
      for ( int j = 0; j < cols_; j++ )
        for ( int i = 0; i < rows_; i++ )
          this[ i, j ] *= s;
      return this;
    }

    /// <summary>Returns a new matrix, the transpose of the receiver, with
    /// compact storage.</summary>
    public FloatMatrix Transpose()
    {
      FloatMatrix result = new FloatMatrix( cols_, rows_ );
      for ( int j = 0; j < cols_; j++ )
        for ( int i = 0; i < rows_; i++ )
          result[ j, i ] = this[ i, j ];
      return result;
    }

    /// <summary>Applies a unary function to each element, returning a new
    /// matrix.</summary>
    public FloatMatrix Apply( NMathFunctions.FloatUnaryFunction function )
    {
      FloatMatrix result = new FloatMatrix( rows_, cols_ );
      for ( int j = 0; j < cols_; j++ )
        for ( int i = 0; i < rows_; i++ )
          result[ i, j ] = function( this[ i, j ] );
      return result;
    }

    /// <summary>Applies a binary function to each element and the
    /// corresponding element of <paramref name="m"/>, returning a new
    /// matrix.</summary>
    public FloatMatrix Apply( NMathFunctions.FloatBinaryFunction function, FloatMatrix m )
    {
      CheckSameSize( "Apply binary function", m );
      FloatMatrix result = new FloatMatrix( rows_, cols_ );
      for ( int j = 0; j < cols_; j++ )
        for ( int i = 0; i < rows_; i++ )
          result[ i, j ] = function( this[ i, j ], m[ i, j ] );
      return result;
    }

    /// <summary>Applies a binary function to each element and
    /// <paramref name="x"/>, returning a new matrix.</summary>
    public FloatMatrix Apply( NMathFunctions.FloatBinaryFunction function, float x )
    {
      FloatMatrix result = new FloatMatrix( rows_, cols_ );
      for ( int j = 0; j < cols_; j++ )
        for ( int i = 0; i < rows_; i++ )
          result[ i, j ] = function( this[ i, j ], x );
      return result;
    }

    /// <summary>Applies a function of a float and an integer to each element
    /// and <paramref name="x"/>, returning a new matrix.</summary>
    public FloatMatrix Apply( NMathFunctions.FloatIntFunction function, int x )
    {
      FloatMatrix result = new FloatMatrix( rows_, cols_ );
      for ( int j = 0; j < cols_; j++ )
        for ( int i = 0; i < rows_; i++ )
          result[ i, j ] = function( this[ i, j ], x );
      return result;
    }

    /// <summary>Applies a function to each column, returning a vector with
    /// one result per column.</summary>
    public FloatVector ApplyColumns( NMathFunctions.FloatVectorFloatFunction function )
    {
      FloatVector result = new FloatVector( cols_ );
      for ( int j = 0; j < cols_; j++ )
        result[ j ] = function( Col( j ) );
      return result;
    }

    #endregion

    #region Operators

    /// <summary>Multiplies two matrices element-wise, like the vector operator; the
    /// matrix product is NMathFunctions.Product.</summary>
    public static FloatMatrix operator * ( FloatMatrix a, FloatMatrix b )
    {
      a.CheckSameSize( "Multiplying two matrices", b );
      FloatMatrix result = new FloatMatrix( a.rows_, a.cols_ );
      for ( int j = 0; j < a.cols_; j++ )
        for ( int i = 0; i < a.rows_; i++ )
          result[ i, j ] = a[ i, j ] * b[ i, j ];
      return result;
    }

    /// <summary>Multiplies each element by a scalar.</summary>
    public static FloatMatrix operator * ( FloatMatrix a, float s )
    {
      return ( (FloatMatrix)a.Clone() ).Scale( s );
    }

    /// <summary>Multiplies each element by a scalar.</summary>
    public static FloatMatrix operator * ( float s, FloatMatrix a )
    {
      return ( (FloatMatrix)a.Clone() ).Scale( s );
    }

    /// <summary>Divides each element by a scalar.</summary>
    public static FloatMatrix operator / ( FloatMatrix a, float s )
    {
      FloatMatrix result = new FloatMatrix( a.rows_, a.cols_ );
      for ( int j = 0; j < a.cols_; j++ )
        for ( int i = 0; i < a.rows_; i++ )
          result[ i, j ] = a[ i, j ] / s;
      return result;
    }

    /// <summary>Adds two matrices, element-wise.</summary>
    public static FloatMatrix operator + ( FloatMatrix a, FloatMatrix b )
    {
      a.CheckSameSize( "Adding two matrices", b );
      FloatMatrix result = new FloatMatrix( a.rows_, a.cols_ );
      for ( int j = 0; j < a.cols_; j++ )
        for ( int i = 0; i < a.rows_; i++ )
          result[ i, j ] = a[ i, j ] + b[ i, j ];
      return result;
    }

    #endregion

    #region Private methods

    private void TakeStorage( FloatMatrix m )
    {
      dataBlock_ = m.dataBlock_;
      rows_ = m.rows_;
      cols_ = m.cols_;
      rowStride_ = 1;
      colStride_ = m.rows_;
    }

    /// <summary>Returns a view of the rows and columns given by the slices.</summary>
    private FloatMatrix SubMatrix( Slice rowSlice, Slice colSlice )
    {
      int rowStart = rowSlice.Begin( rows_ );
      int numRows = rowSlice.Length( rows_ );
      int colStart = colSlice.Begin( cols_ );
      int numCols = colSlice.Length( cols_ );
      CheckSlice( rowStart, numRows, rowSlice.Stride, rows_ );
      CheckSlice( colStart, numCols, colSlice.Stride, cols_ );

      FloatDataBlock block = new FloatDataBlock( dataBlock_.Data,
        dataBlock_.Offset + rowStart * rowStride_ + colStart * colStride_ );
      return new FloatMatrix( block, numRows, numCols,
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

    private void CheckSameSize( string operation, FloatMatrix m )
    {
      if ( rows_ != m.rows_ || cols_ != m.cols_ )
        throw new MismatchedSizeException( operation, rows_, cols_, m.rows_, m.cols_ );
    }

    #endregion
  }
}
