using System;

using CenterSpace.NMath.Core;
using CenterSpace.NMath.Kernel;

namespace CenterSpace.NMath.Stats
{

/// <summary>
///  Utility functions used by the Partial Least Squares (PLS) routines.
/// </summary>
	internal class PLSFunctions
	{
	  #region Static methods

    /// <summary>
    ///  Returns a copy of a matrix centered by subtracting off the 
    ///  corresponding column means.
    /// </summary>
    ///  
    /// <param name="X">  
    ///  The matrix to be centered; it is not modified.
    /// </param>
    /// 
    /// <returns>
    ///  The centered copy of the matrix.
    /// </returns>
	public static DoubleMatrix CenterData( DoubleMatrix X )
    {
      // Cloning first keeps the caller's matrix untouched and gives a result of the same shape to
      // overwrite.
      DoubleMatrix result = (DoubleMatrix)X.Clone();
      
      for( int i=0; i<X.Cols; i++ )
      {
        DoubleVector X_i = X.Col(i);
        // Example: a column 1, 2, 6 has mean 3 and centers to -2, -1, 3.
        double mean_i = NMathFunctions.Mean(X_i);
        for( int j=0; j<X.Rows; j++ )
        {
          result[j,i] = X[j,i] - mean_i;
        }
      }
      return result;
    }

    /// <summary>
    /// Given two matrices performs a columnwise vector subtraction.
    /// </summary>
    /// <param name="A">Left hand side matrix; computation result is 
    /// stored here.</param>
    /// <param name="B">Right hand side matrix.</param>
    public static void Decrement( DoubleMatrix A, DoubleMatrix B )
    {
      // Check for dimension matching, since no normal noting is done on the
      // two matrices here, basic blas subroutines in the blas kernel modifies data
      // pointed to by both matrices, so differing dimension well cause data overflow.
      if ( A.Cols != B.Cols || A.Rows != B.Rows )
      {
        throw( new MismatchedSizeException( "Decrement Matrix",
          A.Rows, A.Cols, B.Rows, B.Cols ) );
      }

      for( int i = 0; i < A.Cols; ++i )
      {
        // The subtraction runs column by column with each column's own stride, so A is overwritten
        // in place and B is only read.
        DotNetBlas.Subtract( A.Rows, A.Col(i).DataBlock, A.Col(i).Stride, 
          B.Col(i).DataBlock, B.Col(i).Stride );
      }
    }

    /// <summary>
    /// Subtract subtracts the mean from inputed vector to "center" vector about 0
    /// </summary>
    /// <param name="v">The inputed vector.</param>
    public static void CenterData( DoubleVector v )
    {
      // The vector is modified in place, unlike the matrix overload, which returns a copy.
      double vMean = NMathFunctions.Mean(v);
      for( int j=0; j<v.Length; j++ )
        v[j] = v[j] - vMean;
    }

 
    /// <summary>
    /// Normalize divides each vector element by two norm to normalize a vector.
    /// </summary>
    /// <param name="x">Vector to by normalized, result is also stored here.</param>
    /// <returns>  
    /// The normalized vector. 
    /// </returns> 
    public static DoubleVector Normalize( DoubleVector x )
    {
      if( x == null || x.Length == 0 )
      {
        // x is 0-dim, nothing to do.
        return x;
      }

      // A vector of all zeros has norm zero, so the scale factor becomes infinity and the elements
      // become NaN.
      double invLength = 1.0/x.TwoNorm();
      x.Scale( invLength );
      return x;
    }

    /// <summary>
    /// Euclidean of distance.
    /// </summary>
    /// <param name="v"> 
    /// One first vector to use in the Euclidean distance calculation.
    /// </param>
    /// <param name="w">  
    /// The second vector to use in the Euclidean distance calculation.
    /// </param>
    /// <returns>
    /// The Euclidean distance between the vectors.
    /// </returns>
    public static double EuclideanDistance( DoubleVector v, DoubleVector w )
    {
      // The exception names NormSqr although it is raised from this method.
      if ( v.Length != w.Length )
        throw( new MismatchedSizeException( "NormSqr", v.Length, w.Length) );

      double sum = 0.0;
      double tmp;
      for( int i=0; i < v.Length; i++ )
      {
        tmp = v[i] - w[i];
        sum += tmp*tmp;
      }

      return Math.Sqrt(sum);
    }

    /// <summary>
    /// Matrix-vector product, calls kernel routine Blas.Product to 
    /// perform the calculation, computation result is stored in the 
    /// pre-allocated vector passed by client code.
    /// </summary>
    /// <param name="A">Coefficient matrix for multiplication.</param>
    /// <param name="x">Multiplication vector.</param>
    /// <param name="result">Computation result.</param>
    public static void Product( DoubleMatrix A, DoubleVector x, DoubleVector result )
    {
      // Check client code has supplied parameter values as intended.
      if( A.Cols != x.Length )
      {
        throw ( new MismatchedSizeException( "Matrix/Vector multiply", 
          A.Cols, x.Length ) );
      }
      if( A.Rows != result.Length )
      {
        throw ( new MismatchedSizeException( "Matrix/Vector multiply",
          A.Rows, result.Length ) );
      }

      // Must clear result vector before use, kernel routine only adds calculation 
      // results to the passed vector, and won't initialize it..
      result.Set( Slice.All, 0.0 );
      // The kernel adds into result, so the zeroing just above must stay before this call.
      DotNetBlas.Product( A.Rows, A.Cols, A.DataBlock, A.RowStride,
        A.ColStride, x.DataBlock, x.Stride, result.DataBlock, result.Stride );
    }

    #endregion // Static methods
	}
}
