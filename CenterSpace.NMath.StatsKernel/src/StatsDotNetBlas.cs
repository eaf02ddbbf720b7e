/*
 * Wraps native BLAS and LAPACK routines exposed by MatrixSupport for triangular matrix-vector
 * products, QR factorization, multiplying by or forming Q, and singular value decomposition in
 * single and double precision. Each wrapper passes a reference to the element at each data block's
 * Offset, so the native routine reads and overwrites the caller's storage in place. Most LAPACK
 * wrappers call twice: a workspace query with lwork = -1 writes the optimal size into work[0],
 * then a second call with an array of that size does the work. The info code of the second call is
 * returned unchanged: zero on success, negative when an argument was rejected.
 */
using System;
using CenterSpace.NMath.Core;
using CenterSpace.NMath.Kernel;

namespace CenterSpace.NMath.StatsKernel
{
  /// <summary>
  /// Holds no instance state; the only shared value is the static BLOCKSIZE, read by
  /// MultiplyByQFromQR.
  /// </summary>
  public class StatsDotNetBlas
  {
    //-------------------------------------------------------------------------
    // Static attributes.
    //-------------------------------------------------------------------------

    /// <summary>
    /// The block size used to size the workspace for multiplying by Q.
    /// </summary>
    private static int BLOCKSIZE = 64;

    //-------------------------------------------------------------------------
    // Sign dependent Blas and Lapack funtions
    //-------------------------------------------------------------------------

    /// <summary>
    /// Interface function to Lapack's dtrmv routine
    /// </summary>
    public static
      void TriangularProduct(sbyte uplo, sbyte trans, int n,
      DoubleDataBlock a, int lda,
      DoubleDataBlock x, int incx)
    {
      // 'N' makes the routine read the diagonal from a instead of assuming ones there; x is
      // overwritten with the product of the triangle of a (or its transpose) and x.
      sbyte diag = (sbyte)'N';
      // Only the first element is passed by reference; the routine walks n elements from there
      // using lda and incx as strides.
      MatrixSupport.nmath_trmv(ref uplo, ref trans, ref diag, ref n,
        ref a.Data[a.Offset], ref lda, ref x.Data[x.Offset], ref incx);
    }

    /// <summary>
    /// Interface function to Lapack's dgeqrf routine
    /// </summary>
    public static
      int QRDecomp(int m, int n, DoubleDataBlock a, int lda,
      DoubleDataBlock tau)
    {
      double[] work = new double[1];
      // An lwork of -1 is LAPACK's workspace query, so this first call computes nothing and only
      // stores the optimal size in work[0].
      int lwork = -1;
      int info = 0;
      MatrixSupport.nmath_geqrf(ref m, ref n, ref a.Data[a.Offset], ref lda,
        ref tau.Data[tau.Offset], ref work[0], ref lwork, ref info);

      // The size comes back as a double, for example 4096.0, which becomes lwork 4096 and a
      // 4096-element array; the first call's info is overwritten by the second call.
      lwork = (int)work[0];
      work = new double[lwork];
      MatrixSupport.nmath_geqrf(ref m, ref n, ref a.Data[a.Offset], ref lda,
        ref tau.Data[tau.Offset], ref work[0], ref lwork, ref info);

      // On success a holds R in and above its diagonal and the Householder vectors below it, with
      // their scalars in tau.
      return info;
    }

    /// <summary>
    /// Interface function to Lapack's dgeqp3 routine
    /// </summary>
    public static int QRDecompWithPivoting(
      int m, int n, DoubleDataBlock a, int lda, int[] jpvt, DoubleDataBlock tau)
    {
      double[] work = new double[1];
      int lwork = -1;
      int info = 0;
      // In dgeqp3 a nonzero entry of jpvt marks a column to keep at the front, so jpvt needs n
      // entries and zeros for free pivoting.
      MatrixSupport.nmath_geqp3(ref m, ref n, ref a.Data[a.Offset], ref lda,
        ref jpvt[0], ref tau.Data[tau.Offset], ref work[0], ref lwork, ref info);

      lwork = (int)work[0];
      work = new double[lwork];
      MatrixSupport.nmath_geqp3(ref m, ref n, ref a.Data[a.Offset], ref lda,
        ref jpvt[0], ref tau.Data[tau.Offset], ref work[0], ref lwork, ref info);

      // LAPACK fills jpvt with 1-based column numbers, so the array goes through AdjustIndicesDown
      // before returning.
      CenterSpace.NMath.Kernel.DotNetBlas.AdjustIndicesDown(jpvt);

      return info;
    }

    /// <summary>
    /// Interface function to Lapack's dormqr routine
    /// </summary>
    public static
      int MultiplyByQFromQR(sbyte side, sbyte trans, int m, int n, int k,
      DoubleDataBlock a, int lda, DoubleDataBlock tau, DoubleDataBlock c, int ldc)
    {
      // No workspace query here: the size is the larger dimension times 64, for example m = 1000
      // and n = 5 give 64000, which covers the minimum dormqr needs whether Q is applied from the
      // left or the right.
      int lwork = System.Math.Max(m, n) * BLOCKSIZE;
      int info = 0;
      double[] work = new double[lwork];
      MatrixSupport.nmath_ormqr(ref side, ref trans, ref m, ref n, ref k,
        ref a.Data[a.Offset], ref lda, ref tau.Data[tau.Offset], ref c.Data[c.Offset],
        ref ldc, ref work[0], ref lwork, ref info);

      // On return c is overwritten with Q times c, its transpose product, or c times Q, as side
      // and trans select.
      return info;
    }

    /// <summary>
    /// Interface function to Lapack's dorgqr routine
    /// </summary>
    public static int GetQFromQR(int m, int n, int k,
      DoubleDataBlock a, int lda, DoubleDataBlock tau)
    {
      double[] work = new double[1];
      int lwork = -1;
      int info = 0;
      // Same query-then-run pattern as QRDecomp; dorgqr needs m >= n >= k.
      MatrixSupport.nmath_orgqr(ref m, ref n, ref k, ref a.Data[a.Offset], ref lda,
        ref tau.Data[tau.Offset], ref work[0], ref lwork, ref info);

      lwork = (int)work[0];
      work = new double[lwork];
      // Rebuilds Q from the k reflectors stored in a and tau, overwriting the first n columns of a
      // with orthonormal columns.
      MatrixSupport.nmath_orgqr(ref m, ref n, ref k, ref a.Data[a.Offset], ref lda,
        ref tau.Data[tau.Offset], ref work[0], ref lwork, ref info);

      return info;
    }

    /// <summary>
    /// Interface function to Lapack's sgesdd routine
    /// </summary>
    public static
      int SVDFromGeneralDC(sbyte jobz, int m, int n,
      FloatDataBlock a, int lda,
      FloatDataBlock s,
      FloatDataBlock u, int ldu,
      FloatDataBlock vt, int ldvt)
    {
      // Set leading dimensions (we're not interested in u or vt).
      if (jobz == 'N' || jobz == 'n')
      {
        // With jobz 'N' the routine never touches u or vt, but it still rejects a leading
        // dimension below 1, so 1 is forced whatever the caller passed.
        ldu = 1;
        ldvt = 1;
      }

      int lwork = -1;
      float[] work = new float[1];
      int info = 0;
      // gesdd needs an integer workspace of eight times the smaller dimension; for a 100 by 30
      // matrix that is 240 entries.
      int[] iwork = new int[(m < n ? m : n) * 8];
      MatrixSupport.nmath_gesdd(ref jobz, ref m, ref n,
        ref a.Data[a.Offset], ref lda,
        ref s.Data[s.Offset],
        ref u.Data[u.Offset], ref ldu,
        ref vt.Data[vt.Offset], ref ldvt,
        ref work[0], ref lwork, ref iwork[0], ref info);

      // The float holding the size is truncated to int before allocating.
      lwork = (int)work[0];
      work = new float[lwork];
      MatrixSupport.nmath_gesdd(ref jobz, ref m, ref n,
        ref a.Data[a.Offset], ref lda,
        ref s.Data[s.Offset],
        ref u.Data[u.Offset], ref ldu,
        ref vt.Data[vt.Offset], ref ldvt,
        ref work[0], ref lwork, ref iwork[0], ref info);

      return info;
    }

    /// <summary>
    /// Interface function to Lapack's sgesvd routine
    /// </summary>
    public static
      int SVDFromGeneral(sbyte jobu, sbyte jobvt, int m, int n,
      FloatDataBlock a, int lda,
      FloatDataBlock s,
      FloatDataBlock u, int ldu,
      FloatDataBlock vt, int ldvt)
    {
      // Set leading dimensions (we're not interested in u or vt).
      switch (jobu)
      {
        case (sbyte)'N':
        case (sbyte)'n':
        // 'O' overwrites a with the left singular vectors, so like 'N' it leaves u unreferenced
        // and a leading dimension of 1 passes the argument check; 'A' and 'S' keep the caller's
        // ldu.
        case (sbyte)'O':
        case (sbyte)'o':
          ldu = 1;
          break;
      }
      switch (jobvt)
      {
        case (sbyte)'N':
        case (sbyte)'n':
        // The same rule for vt: 'O' writes the right singular vectors into a instead.
        case (sbyte)'O':
        case (sbyte)'o':
          ldvt = 1;
          break;
      }

      // The query call needs no integer workspace, unlike gesdd.
      int lwork = -1;
      float[] work = new float[1];
      int info = 0;
      MatrixSupport.nmath_gesvd(ref jobu, ref jobvt, ref m, ref n,
        ref a.Data[a.Offset], ref lda,
        ref s.Data[s.Offset],
        ref u.Data[u.Offset], ref ldu,
        ref vt.Data[vt.Offset], ref ldvt,
        ref work[0], ref lwork, ref info);

      lwork = (int)work[0];
      work = new float[lwork];
      MatrixSupport.nmath_gesvd(ref jobu, ref jobvt, ref m, ref n,
        ref a.Data[a.Offset], ref lda,
        ref s.Data[s.Offset],
        ref u.Data[u.Offset], ref ldu,
        ref vt.Data[vt.Offset], ref ldvt,
        ref work[0], ref lwork, ref info);

      return info;
    }

    /// <summary>
    /// Interface function to Lapack's dgesdd routine
    /// </summary>
    public static
      int SVDFromGeneralDC(sbyte jobz, int m, int n,
      DoubleDataBlock a, int lda,
      DoubleDataBlock s,
      DoubleDataBlock u, int ldu,
      DoubleDataBlock vt, int ldvt)
    {
      // Set leading dimensions (we're not interested in u or vt).
      if (jobz == 'N' || jobz == 'n')
      {
        // Double-precision twin of the float overload above, with the same forced leading
        // dimensions.
        ldu = 1;
        ldvt = 1;
      }

      int lwork = -1;
      double[] work = new double[1];
      int info = 0;
      // Same eight-times-minimum integer workspace as the float version.
      int[] iwork = new int[(m < n ? m : n) * 8];
      MatrixSupport.nmath_gesdd(ref jobz, ref m, ref n,
        ref a.Data[a.Offset], ref lda,
        ref s.Data[s.Offset],
        ref u.Data[u.Offset], ref ldu,
        ref vt.Data[vt.Offset], ref ldvt,
        ref work[0], ref lwork, ref iwork[0], ref info);

      // The queried size is exact enough here, since a double can hold any int value.
      lwork = (int)work[0];
      work = new double[lwork];
      MatrixSupport.nmath_gesdd(ref jobz, ref m, ref n,
        ref a.Data[a.Offset], ref lda,
        ref s.Data[s.Offset],
        ref u.Data[u.Offset], ref ldu,
        ref vt.Data[vt.Offset], ref ldvt,
        ref work[0], ref lwork, ref iwork[0], ref info);

      return info;
    }

    /// <summary>
    /// Interface function to Lapack's dgesvd routine
    /// </summary>
    public static
      int SVDFromGeneral(sbyte jobu, sbyte jobvt, int m, int n,
      DoubleDataBlock a, int lda,
      DoubleDataBlock s,
      DoubleDataBlock u, int ldu,
      DoubleDataBlock vt, int ldvt)
    {
      // Set leading dimensions (we're not interested in u or vt).
      switch (jobu)
      {
        // As in the float version, 'N' and 'O' leave u unreferenced, so ldu is set to 1.
        case (sbyte)'N':
        case (sbyte)'n':
        case (sbyte)'O':
        case (sbyte)'o':
          ldu = 1;
          break;
      }
      switch (jobvt)
      {
        case (sbyte)'N':
        case (sbyte)'n':
        case (sbyte)'O':
        case (sbyte)'o':
          ldvt = 1;
          break;
      }

      int lwork = -1;
      double[] work = new double[1];
      int info = 0;
      MatrixSupport.nmath_gesvd(ref jobu, ref jobvt, ref m, ref n,
        ref a.Data[a.Offset], ref lda,
        ref s.Data[s.Offset],
        ref u.Data[u.Offset], ref ldu,
        ref vt.Data[vt.Offset], ref ldvt,
        ref work[0], ref lwork, ref info);

      lwork = (int)work[0];
      work = new double[lwork];
      // Second call does the decomposition: s receives the singular values in descending order,
      // and u and vt receive vectors only as jobu and jobvt request.
      MatrixSupport.nmath_gesvd(ref jobu, ref jobvt, ref m, ref n,
        ref a.Data[a.Offset], ref lda,
        ref s.Data[s.Offset],
        ref u.Data[u.Offset], ref ldu,
        ref vt.Data[vt.Offset], ref ldvt,
        ref work[0], ref lwork, ref info);

      return info;
    }


  }
}
