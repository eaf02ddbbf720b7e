/*
 * Checks the matrix behaviour that other code relies on. Rows, columns, diagonals and sub-matrices
 * are views: writing through them changes the parent, and a clone of a view is a separate compact
 * copy. Assigning through slice indexers copies the values in, Resize keeps each element where it
 * was, and Transpose returns a copy. The norms, the complex conjugate transpose, and the index
 * range returned by native balancing are checked against hand-worked values.
 */
using System;
using CenterSpace.NMath.Core;
using CenterSpace.NMath.Kernel;
using Xunit;

namespace Tests.NMathCore
{
  // Rules of the matrix classes that the LU, least-squares and fitting code rest on.
  public class MatrixTests
  {
    /// <summary>
    /// Reads the values row by row, so element (i, j) is rowMajor[i * cols + j]. For example, M(2,
    /// 3, 1, -2, 3, 4, 5, -6) gives a[1, 0] = rowMajor[3] = 4. rowMajor needs at least rows * cols
    /// values.
    /// </summary>
    static DoubleMatrix M( int rows, int cols, params double[] rowMajor )
    {
      var a = new DoubleMatrix( rows, cols );
      for ( int i = 0; i < rows; i++ )
        for ( int j = 0; j < cols; j++ )
          a[i, j] = rowMajor[i * cols + j];
      return a;
    }

    [Fact]
    public void RowColDiagonalAndSubMatrixAreViews()
    {
      var a = new DoubleMatrix( 3, 3 );
      a.Row( 1 )[Slice.All] = new DoubleVector( 1.0, 2.0, 3.0 );
      a.Col( 2 ).Set( Slice.All, 7 );
      a.Diagonal( -1 ).Set( Slice.All, -1 );   // (1,0), (2,1)
      a.Diagonal( 1 ).Set( Slice.All, 5 );     // (0,1), (1,2)
      a.Diagonal().Set( Slice.All, 9 );
      DoubleMatrix sub = a[new Range( 1, 2 ), new Range( 0, 1 )];
      sub[1, 0] = 4;                            // (2,0)
      // Later writes overwrite earlier ones at the same element. For example, a[1,2] is 3 after
      // the row write, then 7 after the column write, and finally 5 after the superdiagonal write.
      Assert.Equal( new double[] { 9, 5, 7, -1, 9, 5, 4, -1, 9 },
                    new[] { a[0,0], a[0,1], a[0,2], a[1,0], a[1,1], a[1,2], a[2,0], a[2,1], a[2,2] } );

      // A clone of a view is compact and no longer shares storage.
      var c = (DoubleMatrix)sub.Clone();
      c[0, 0] = 100;
      // Offset 0, row stride 1 and column stride 2 mean the clone is a compact column-major 2 x 2
      // block. If c still shared storage, writing c[0,0] would change a[1,0].
      Assert.Equal( new[] { 0, 1, 2 }, new[] { c.DataBlock.Offset, c.RowStride, c.ColStride } );
      Assert.Equal( -1, a[1, 0] );
    }

    [Fact]
    public void SliceIndexersCopyIntoTheMatrix()
    {
      var a = new DoubleMatrix( 3, 3 );
      a[Slice.All, new Range( 1, Position.End )] = M( 3, 2, 1, 2, 3, 4, 5, 6 );
      // Writes rows 0 and 1 of column 0 only, so a[2,0] keeps the 0 that the block above left
      // there.
      a[new Slice( 0, 2 ), 0] = new DoubleVector( 8.0, 9.0 );
      Assert.Equal( new double[] { 8, 1, 2, 9, 3, 4, 0, 5, 6 },
                    new[] { a[0,0], a[0,1], a[0,2], a[1,0], a[1,1], a[1,2], a[2,0], a[2,1], a[2,2] } );
      Assert.Equal( new double[] { 3, 4 }, a[1, new Range( 1, 2 )].ToArray() );

      // Resize keeps each element in its place.
      a.Resize( 4, 2 );
      // The data is column-major. The new column 0 is 8, 9, then the added row's 0, then a padding
      // 0; column 1 is 1, 3, 5, 0. The third column is dropped.
      Assert.Equal( new double[] { 8, 9, 0, 0, 1, 3, 5, 0 }, a.DataBlock.Data );
    }

    [Fact]
    public void TransposeAndNorms()
    {
      DoubleMatrix a = M( 2, 3, 1, -2, 3, 4, 5, -6 );
      DoubleMatrix t = a.Transpose();
      Assert.Equal( new double[] { 1, -2, 3, 4, 5, -6 }, t.DataBlock.Data );
      t[0, 0] = 0;
      Assert.Equal( 1, a[0, 0] );
      // OneNorm is the largest absolute column sum: 1+4, 2+5, 3+6 gives 9. InfinityNorm is the
      // largest absolute row sum: 1+2+3 = 6 and 4+5+6 = 15, so 15.
      Assert.Equal( 9, a.OneNorm() );
      Assert.Equal( 15, a.InfinityNorm() );

      var z = new DoubleComplexMatrix( 2, 2 );
      z[0, 0] = new DoubleComplex( 3, 4 );
      z[1, 0] = 1.0;
      z[1, 1] = new DoubleComplex( 0, 1 );
      // Column 0 has |3+4i| + |1| = 6. The largest row sum is row 0's 5, since row 1 gives only 1
      // + 1.
      Assert.Equal( 6, z.OneNorm() );
      Assert.Equal( 5, z.InfinityNorm() );
      Assert.Equal( new DoubleComplex( 3, -4 ), z.ConjTranspose()[0, 0] );
    }

    [Fact]
    public void BalancingGivesTheRangeItLeavesUnisolated()
    {
      // Column-major [[1, 2, 3], [4, 5, 6], [0, 0, 7]]: the last row isolates the eigenvalue 7.
      DoubleComplex[] a = { 1, 4, 0, 2, 5, 0, 3, 6, 7 };
      double[] scale = new double[3];
      sbyte job = (sbyte)'P';
      int n = 3, ilo = 0, ihi = 0, info = -1;
      MatrixSupport.nmath_gebal( ref job, ref n, ref a[0], 3, ref ilo, ref ihi, ref scale[0], ref info );
      // Counting from one, rows 1 to 2 are left unisolated once 7 has been permuted to the end.
      // info 0 means success.
      Assert.Equal( new[] { 0, 1, 2 }, new[] { info, ilo, ihi } );
    }
  }
}
