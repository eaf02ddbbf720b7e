using System;

namespace CenterSpace.NMath.Core
{
  //---------------------------------------------------------------------------

  /// <summary>Matrix of doubles, stored column by column.</summary>
  /// 
  /// <remarks>
  /// <para>Element (i,j) is stored at <c>DataBlock[i*RowStride + j*ColStride]</c>.
  /// A matrix made by a constructor, <c>Clone</c> or <c>Transpose</c> is
  /// compact: its block starts at offset 0, <c>RowStride</c> is 1 and
  /// <c>ColStride</c> is <c>Rows</c>, so the kernel can be handed the block
  /// with a leading dimension of <c>Rows</c>.</para>
  /// 
  /// <para><c>Row</c>, <c>Col</c>, <c>Diagonal</c> and the slice getters
  /// return views that share the matrix's storage; writing through a view
  /// changes the matrix.</para>
  /// </remarks>
  [ Serializable ]
  public class DoubleMatrix : ICloneable
  {
    #region Private members

    private DoubleDataBlock dataBlock_;
    private int rows_;
    private int cols_;
    private int rowStride_ = 1;
    private int colStride_;

    #endregion

    #region Constructors

    /// <summary>Creates a matrix of the given size, with all elements
    /// zero.</summary>
    public DoubleMatrix( int rows, int cols )
    {
      dataBlock_ = new DoubleDataBlock( rows * cols );
      rows_ = rows;
      cols_ = cols;
      colStride_ = rows;
    }

    /// <summary>Creates a matrix of the given size, with every element set
    /// to <paramref name="value"/>.</summary>
    public DoubleMatrix( int rows, int cols, double value )
      : this( rows, cols )
    {
      for ( int i = 0; i < rows * cols; i++ )
        dataBlock_[ i ] = value;
    }

    /// <summary>Creates a matrix with one column holding a copy of the given
    /// vector.</summary>
    public DoubleMatrix( DoubleVector v )
      : this( v.Length, 1 )
    {
      for ( int i = 0; i < rows_; i++ )
        dataBlock_[ i ] = v[ i ];
    }

    /// <summary>Creates a matrix that views the given block. Nothing is
    /// copied.</summary>
    private DoubleMatrix( DoubleDataBlock block, int rows, int cols,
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
    public DoubleDataBlock DataBlock
    {
      get { return dataBlock_; }
    }

    #endregion

    #region Indexing operators

    /// <summary>Gets or sets the element in row <paramref name="row"/> and
    /// column <paramref name="col"/>.</summary>
    public double this[ int row, int col ]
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

    /// <summary>Gets a view of the rows and columns given by the slices, or
    /// copies a matrix into them.</summary>
    public DoubleMatrix this[ Slice rowSlice, Slice colSlice ]
    {
      get
      {
        int rowStart = rowSlice.Begin( rows_ );
        int numRows = rowSlice.Length( rows_ );
        int colStart = colSlice.Begin( cols_ );
        int numCols = colSlice.Length( cols_ );
        CheckSlice( rowStart, numRows, rowSlice.Stride, rows_ );
        CheckSlice( colStart, numCols, colSlice.Stride, cols_ );

        DoubleDataBlock block = new DoubleDataBlock( dataBlock_.Data,
          dataBlock_.Offset + rowStart * rowStride_ + colStart * colStride_ );
        return new DoubleMatrix( block, numRows, numCols,
                                 rowStride_ * rowSlice.Stride, colStride_ * colSlice.Stride );
      }
      set
      {
        DoubleMatrix view = this[ rowSlice, colSlice ];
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

    /// <summary>Gets a view of the rows given by the slice in column
    /// <paramref name="col"/>, or copies a vector into them.</summary>
    public DoubleVector this[ Slice rowSlice, int col ]
    {
      get
      {
        return Col( col )[ rowSlice ];
      }
      set
      {
        Col( col )[ rowSlice ] = value;
      }
    }

    /// <summary>Gets a view of the columns given by the slice in row
    /// <paramref name="row"/>, or copies a vector into them.</summary>
    public DoubleVector this[ int row, Slice colSlice ]
    {
      get
      {
        return Row( row )[ colSlice ];
      }
      set
      {
        Row( row )[ colSlice ] = value;
      }
    }

    #endregion

    #region Methods

    /// <summary>Returns a deep copy with compact storage.</summary>
    public object Clone()
    {
      DoubleMatrix result = new DoubleMatrix( rows_, cols_ );
      for ( int j = 0; j < cols_; j++ )
        for ( int i = 0; i < rows_; i++ )
          result.dataBlock_[ i + j * rows_ ] = dataBlock_[ i * rowStride_ + j * colStride_ ];
      return result;
    }

    /// <summary>Makes the receiver own compact storage, so that it no longer
    /// shares elements with the matrix it was taken from.</summary>
    public DoubleMatrix DeepenThisCopy()
    {
      DoubleMatrix copy = (DoubleMatrix)Clone();
      dataBlock_ = copy.dataBlock_;
      rowStride_ = 1;
      colStride_ = rows_;
      return this;
    }

    /// <summary>Returns a view of column <paramref name="col"/>.</summary>
    public DoubleVector Col( int col )
    {
      if ( col < 0 || col >= cols_ )
        throw new System.IndexOutOfRangeException( String.Format( "column {0} is out of bounds.", col ) );
      DoubleDataBlock block = new DoubleDataBlock( dataBlock_.Data,
                                                   dataBlock_.Offset + col * colStride_ );
      return new DoubleVector( block, rows_, rowStride_ );
    }

    /// <summary>Returns a view of row <paramref name="row"/>.</summary>
    public DoubleVector Row( int row )
    {
      if ( row < 0 || row >= rows_ )
        throw new System.IndexOutOfRangeException( String.Format( "row {0} is out of bounds.", row ) );
      DoubleDataBlock block = new DoubleDataBlock( dataBlock_.Data,
                                                   dataBlock_.Offset + row * rowStride_ );
      return new DoubleVector( block, cols_, colStride_ );
    }

    /// <summary>Returns a view of the main diagonal.</summary>
    public DoubleVector Diagonal()
    {
      return Diagonal( 0 );
    }

    /// <summary>Returns a view of the <paramref name="k"/>th diagonal: k &gt; 0
    /// above the main diagonal, k &lt; 0 below it. Element i of a sub-diagonal
    /// is (i-k, i); of a super-diagonal, (i, i+k).</summary>
    public DoubleVector Diagonal( int k )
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
      DoubleDataBlock block = new DoubleDataBlock( dataBlock_.Data, dataBlock_.Offset + start );
      return new DoubleVector( block, length, rowStride_ + colStride_ );
    }

    /// <summary>Returns the largest sum of absolute values over the
    /// rows.</summary>
    public double InfinityNorm()
    {
      double norm = 0.0;
      for ( int i = 0; i < rows_; i++ )
      {
        double sum = 0.0;
        for ( int j = 0; j < cols_; j++ )
          sum += Math.Abs( this[ i, j ] );
        if ( sum > norm )
          norm = sum;
      }
      return norm;
    }

    /// <summary>Returns the largest sum of absolute values over the
    /// columns.</summary>
    public double OneNorm()
    {
      double norm = 0.0;
      for ( int j = 0; j < cols_; j++ )
      {
        double sum = 0.0;
        for ( int i = 0; i < rows_; i++ )
          sum += Math.Abs( this[ i, j ] );
        if ( sum > norm )
          norm = sum;
      }
      return norm;
    }

    /// <summary>Resizes the receiver to compact storage of the given size.
    /// Elements whose row and column are in both sizes keep their place; new
    /// elements are zero.</summary>
    public DoubleMatrix Resize( int rows, int cols )
    {
      DoubleMatrix result = new DoubleMatrix( rows, cols );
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
    public DoubleMatrix ResizeAndClear( int rows, int cols )
    {
      TakeStorage( new DoubleMatrix( rows, cols ) );
      return this;
    }

    /// <summary>Multiplies every element by <paramref name="s"/>, in
    /// place.</summary>
    public DoubleMatrix Scale( double s )
    {
      for ( int j = 0; j < cols_; j++ )
        for ( int i = 0; i < rows_; i++ )
          this[ i, j ] *= s;
      return this;
    }

    /// <summary>Sets the elements in the given rows and columns to
    /// <paramref name="value"/>.</summary>
    public DoubleMatrix Set( Slice rowSlice, Slice colSlice, double value )
    {
      DoubleMatrix view = this[ rowSlice, colSlice ];
      for ( int j = 0; j < view.cols_; j++ )
        for ( int i = 0; i < view.rows_; i++ )
          view[ i, j ] = value;
      return this;
    }

    /// <summary>Returns a new matrix, the transpose of the receiver, with
    /// compact storage.</summary>
    public DoubleMatrix Transpose()
    {
      DoubleMatrix result = new DoubleMatrix( cols_, rows_ );
      for ( int j = 0; j < cols_; j++ )
        for ( int i = 0; i < rows_; i++ )
          result[ j, i ] = this[ i, j ];
      return result;
    }

    /// <summary>Applies a unary function to each element, returning a new
    /// matrix.</summary>
    public DoubleMatrix Apply( NMathFunctions.DoubleUnaryFunction function )
    {
      DoubleMatrix result = new DoubleMatrix( rows_, cols_ );
      for ( int j = 0; j < cols_; j++ )
        for ( int i = 0; i < rows_; i++ )
          result[ i, j ] = function( this[ i, j ] );
      return result;
    }

    /// <summary>Applies a binary function to each element and the
    /// corresponding element of <paramref name="m"/>, returning a new
    /// matrix.</summary>
    public DoubleMatrix Apply( NMathFunctions.DoubleBinaryFunction function, DoubleMatrix m )
    {
      CheckSameSize( "Apply binary function", m );
      DoubleMatrix result = new DoubleMatrix( rows_, cols_ );
      for ( int j = 0; j < cols_; j++ )
        for ( int i = 0; i < rows_; i++ )
          result[ i, j ] = function( this[ i, j ], m[ i, j ] );
      return result;
    }

    /// <summary>Applies a binary function to each element and
    /// <paramref name="x"/>, returning a new matrix.</summary>
    public DoubleMatrix Apply( NMathFunctions.DoubleBinaryFunction function, double x )
    {
      DoubleMatrix result = new DoubleMatrix( rows_, cols_ );
      for ( int j = 0; j < cols_; j++ )
        for ( int i = 0; i < rows_; i++ )
          result[ i, j ] = function( this[ i, j ], x );
      return result;
    }

    /// <summary>Applies a function of a double and an integer to each element
    /// and <paramref name="x"/>, returning a new matrix.</summary>
    public DoubleMatrix Apply( NMathFunctions.DoubleIntFunction function, int x )
    {
      DoubleMatrix result = new DoubleMatrix( rows_, cols_ );
      for ( int j = 0; j < cols_; j++ )
        for ( int i = 0; i < rows_; i++ )
          result[ i, j ] = function( this[ i, j ], x );
      return result;
    }

    /// <summary>Applies a function to each column, returning a vector with
    /// one result per column.</summary>
    public DoubleVector ApplyColumns( NMathFunctions.DoubleVectorDoubleFunction function )
    {
      DoubleVector result = new DoubleVector( cols_ );
      for ( int j = 0; j < cols_; j++ )
        result[ j ] = function( Col( j ) );
      return result;
    }

    /// <summary>Adds <paramref name="a"/> and <paramref name="b"/> element-wise
    /// into <paramref name="result"/>, which may be either of them.</summary>
    public static DoubleMatrix Add( DoubleMatrix a, DoubleMatrix b, DoubleMatrix result )
    {
      a.CheckSameSize( "Adding two matrices", b );
      a.CheckSameSize( "Adding two matrices and placing the result into a third", result );
      for ( int j = 0; j < a.cols_; j++ )
        for ( int i = 0; i < a.rows_; i++ )
          result[ i, j ] = a[ i, j ] + b[ i, j ];
      return result;
    }

    #endregion

    #region Operators

    /// <summary>Multiplies two matrices element-wise, like the vector operator; the
    /// matrix product is NMathFunctions.Product.</summary>
    public static DoubleMatrix operator * ( DoubleMatrix a, DoubleMatrix b )
    {
      a.CheckSameSize( "Multiplying two matrices", b );
      DoubleMatrix result = new DoubleMatrix( a.rows_, a.cols_ );
      for ( int j = 0; j < a.cols_; j++ )
        for ( int i = 0; i < a.rows_; i++ )
          result[ i, j ] = a[ i, j ] * b[ i, j ];
      return result;
    }

    /// <summary>Multiplies each element by a scalar.</summary>
    public static DoubleMatrix operator * ( DoubleMatrix a, double s )
    {
      return ( (DoubleMatrix)a.Clone() ).Scale( s );
    }

    /// <summary>Multiplies each element by a scalar.</summary>
    public static DoubleMatrix operator * ( double s, DoubleMatrix a )
    {
      return ( (DoubleMatrix)a.Clone() ).Scale( s );
    }

    /// <summary>Divides each element by a scalar.</summary>
    public static DoubleMatrix operator / ( DoubleMatrix a, double s )
    {
      DoubleMatrix result = new DoubleMatrix( a.rows_, a.cols_ );
      for ( int j = 0; j < a.cols_; j++ )
        for ( int i = 0; i < a.rows_; i++ )
          result[ i, j ] = a[ i, j ] / s;
      return result;
    }

    /// <summary>Adds two matrices, element-wise.</summary>
    public static DoubleMatrix operator + ( DoubleMatrix a, DoubleMatrix b )
    {
      return Add( a, b, new DoubleMatrix( a.rows_, a.cols_ ) );
    }

    /// <summary>Subtracts two matrices, element-wise.</summary>
    public static DoubleMatrix operator - ( DoubleMatrix a, DoubleMatrix b )
    {
      a.CheckSameSize( "Subtracting two matrices", b );
      DoubleMatrix result = new DoubleMatrix( a.rows_, a.cols_ );
      for ( int j = 0; j < a.cols_; j++ )
        for ( int i = 0; i < a.rows_; i++ )
          result[ i, j ] = a[ i, j ] - b[ i, j ];
      return result;
    }

    #endregion

    #region Private methods

    private void TakeStorage( DoubleMatrix m )
    {
      dataBlock_ = m.dataBlock_;
      rows_ = m.rows_;
      cols_ = m.cols_;
      rowStride_ = 1;
      colStride_ = m.rows_;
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

    private void CheckSameSize( string operation, DoubleMatrix m )
    {
      if ( rows_ != m.rows_ || cols_ != m.cols_ )
        throw new MismatchedSizeException( operation, this, m );
    }

    #endregion
  }
}
