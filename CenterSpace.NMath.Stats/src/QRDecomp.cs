/*
 * Computes and holds a QR factorization of a real matrix, with optional column pivoting, in the
 * packed form produced by the StatsDotNetBlas routines. Each public operation reads that packed
 * matrix and its tau scalars: Q, R and P are rebuilt from them on first request and cached, and
 * the multiply and solve helpers work on them directly. The constructors and Factor(DoubleMatrix)
 * copy the input, reset state and then call Factor(bool), which must run before anything else
 * reads QR_. Clone copies only the packed data, so a clone rebuilds its own cached matrices.
 */
using System;

using CenterSpace.NMath.Core;
using CenterSpace.NMath.Core.Nullable;

using CenterSpace.NMath.Kernel;
using CenterSpace.NMath.StatsKernel;

namespace CenterSpace.NMath.Stats
{

  [Serializable]
  internal class QRDecomp : ICloneable
  {
    #region Serialization constants

    private const string PivotingName = "Pivoting";
    private const string QRDecompName = "QRDecomp";
    private const string PivotIndicesName = "PivotIndices";
    private const string TauName = "Tau";

    #endregion


    #region Constructors

    /// <summary>
    /// Works on a copy of A made by CopyOnlyReal, so A is untouched. When pivot is true the indices
    /// array itself is stored and handed to the factor routine. tau has min(Rows, Cols) entries,
    /// e.g. 3 for a 5x3 input.
    /// </summary>
    internal QRDecomp( DoubleMatrix A, bool pivot, int[] indices )
    {
      pivoting_ = pivot;
      tau_ = new DoubleVector( (A.Cols < A.Rows) ? A.Cols : A.Rows );
      QR_ = (DoubleMatrix)StatsFunctions.CopyOnlyReal( A );
      if ( pivoting_ )
      {
        jpvt_ = indices;
      }
      else
      {
        jpvt_ = new int[A.Cols];
      }
      Factor( pivoting_ );
    }

    // used for cloning
    internal QRDecomp()
    {}

    /// <summary>
    /// Unpivoted factorization; the zero-filled index array is stored but Factor(bool) does not
    /// pass it on in this case.
    /// </summary>
    internal QRDecomp( DoubleMatrix A )
      : this( A, false, new int[A.Cols] )
    {}

    #endregion


    #region Properties

    internal int Rows
    {
      get
      {
        return QR_.Rows;
      }
    }

    internal int Cols
    {
      get
      {
        return QR_.Cols;
      }
    }

    /// <summary>
    /// Column i gets a single 1 at row jpvt_[i], so P times x moves x[i] to position jpvt_[i].
    /// Without pivoting P is the identity.
    /// </summary>
    internal DoubleMatrix P
    {
      get
      {
        if ( P_ == null )
        {
          P_ = new DoubleMatrix( Cols, Cols );
          if ( pivoting_ )
          {
            for ( int i = 0; i < jpvt_.Length; i++)
            {
              P_.Col(i)[jpvt_[i]] = 1.0;
            }
          }
          else
          {
            P_.Diagonal().Set( Slice.All, 1.0 );
          }
        }
        return P_;
      }
    }

    internal DoubleMatrix Q
    {
      get
      {
        // Q has min(Rows, Cols) columns. The cached Q_ keeps the full clone, and each call returns
        // a slice of it.
        int m = (QR_.Rows < QR_.Cols) ? QR_.Rows : QR_.Cols;

        if ( Q_ == null )
        {
          Q_ = (DoubleMatrix)QR_.Clone();
          StatsDotNetBlas.GetQFromQR( Q_.Rows, m, tau_.Length,
            Q_.DataBlock, Q_.Rows, tau_.DataBlock );
        }

        return Q_[new Slice( 0, Q_.Rows ), new Slice( 0, m )];
      }
    }

    internal DoubleMatrix R
    {
      get
      {
        if ( R_ == null )
        {
          int m;
          Slice s;

          // For a tall or square input R is the leading Cols x Cols block, deep-copied so that
          // zeroing below does not write into QR_. For a wide input R is the whole Rows x Cols
          // upper trapezoid. Subdiagonals -1 through -(m-1) are then cleared, e.g. two
          // subdiagonals for a 5x3 input.
          if ( QR_.Rows >= QR_.Cols )
          {
            m = QR_.Cols;
            s = new Slice( 0, QR_.Cols );
            R_ = QR_[s, s];
            R_.DeepenThisCopy();
          }
          else
          {
            m = QR_.Rows;
            R_ = (DoubleMatrix)QR_.Clone();
          }

          Slice all = Slice.All;
          for ( int i = 1; i < m; i++ )
            R_.Diagonal(-i).Set( all, 0.0 );
        }

        return R_;
      }
    }

    internal bool Pivoting
    {
      get { return pivoting_; }
    }

    #endregion


    #region Public member functions

    internal DoubleVector Px( DoubleVector x )
    {
      if ( x.Length != QR_.Cols )
      {
        throw new MismatchedSizeException(
          "Multiply by P in QR", QR_.Cols, QR_.Cols, x.Length );
      }

      DoubleVector px = new DoubleVector( x.Length );

      // Example with jpvt_ = {2,0,1} and x = {a,b,c}: the loop writes px[2]=a, px[0]=b and
      // px[1]=c, giving {b,c,a}.
      if ( pivoting_ )
      {
        for ( int i = 0; i < px.Length; i++ )
        {
          px[jpvt_[i]] = x[i];
        }
      }
      else
      {
        px[Slice.All] = x;
      }

      return px;
    }

    internal DoubleVector PTx( DoubleVector x )
    {
      if ( x.Length != QR_.Cols )
      {
        throw new MismatchedSizeException(
          "Multiply by P transpose in QR", QR_.Cols, QR_.Cols, x.Length );
      }

      DoubleVector ptx = new DoubleVector( x.Length );

      if ( pivoting_ )
      {
        // This gathers where Px scatters. With the same jpvt_ = {2,0,1} and x = {a,b,c}, the
        // result is {c,a,b}.
        for ( int i = 0; i < ptx.Length; i++ )
          ptx[i] = x[jpvt_[i]];
      }
      else
      {
        ptx[Slice.All] = x;
      }

      return ptx;
    }

    internal DoubleMatrix QM( DoubleMatrix M )
    {
      // M must have min(Rows, Cols) rows. It is placed in the top rows of a zero matrix with Rows
      // rows, so the result is Rows x M.Cols.
      int m = (QR_.Cols < QR_.Rows) ? QR_.Cols : QR_.Rows;
      if ( M.Rows != m )
      {
        throw new MismatchedSizeException( 
          "Multiply by Q of QR", QR_.Rows, m, M.Rows, M.Cols );
      }

      DoubleMatrix M1 = new DoubleMatrix( QR_.Rows, M.Cols );
      Slice s = new Slice( 0, M.Rows );
      M1[s, Slice.All] = M;
      QM( M1, 'N' );
      return M1;
    }

    internal DoubleMatrix QTM( DoubleMatrix M )
    {
     if ( M.Rows != QR_.Rows )
     {
        throw new MismatchedSizeException(
          "Multiply by Q transpose of QR", QR_.Rows, QR_.Cols, M.Rows, M.Cols );
      }

      int m = (QR_.Rows < QR_.Cols) ? QR_.Rows : QR_.Cols;

      DoubleMatrix QTMMat = (DoubleMatrix)M.Clone();
      QM( QTMMat, 'T' );

      // Only the top min(Rows, Cols) rows are kept after Q transpose is applied.
      return QTMMat[ new Slice( 0, m ), Slice.All ];
    }

    internal DoubleVector Qx( DoubleVector x )
    {
      DoubleMatrix M = new DoubleMatrix( x );
      return QM( M ).Col( 0 );
    }

    internal DoubleVector QTx( DoubleVector x )
    {
      DoubleMatrix M = new DoubleMatrix( x );
      return QTM( M ).Col( 0 );
    }

    internal DoubleVector Rx( DoubleVector x )
    {
      if ( x.Length != this.Cols )
      {
        throw new MismatchedSizeException( "R from QR times a vector.", this.Rows, this.Cols, x.Length );
      }

      DoubleVector RX;

      // For a tall or square input the triangular product reads the upper triangle of QR_ in
      // place, with leading dimension Rows, and overwrites the copy RX.
      if ( QR_.Cols <= QR_.Rows )
      {
        RX = (DoubleVector)x.Clone();
        char uplo = 'U';
        char transa = 'N';

        StatsDotNetBlas.TriangularProduct( (sbyte)uplo, (sbyte)transa, QR_.Cols, 
          QR_.DataBlock, QR_.Rows, RX.DataBlock, RX.Stride );
      }
      else
      {
        RX = new DoubleVector( this.Rows );
        int start = 0;
        Range r = new Range( 0, 0 );

        // For a wide input, row i of R is zero left of column i. The dot product therefore spans
        // columns i to the end, e.g. for a 2x4 input RX[1] uses columns 1..3.
        for ( int i = 0; i < RX.Length; i++ )
        {
          r.Set( start, Position.End, 1 );
          RX[i] = NMathFunctions.Dot( QR_.Row( i )[r], x[r] );
          start++;
        }
      }
      return RX;
    }

    internal DoubleVector RTx( DoubleVector x )
    {
      if ( x.Length != ((QR_.Rows < QR_.Cols) ? QR_.Rows : QR_.Cols) )
      {
        throw new MismatchedSizeException( "R transpose from QR times a vector.", this.Rows, this.Cols, x.Length );
      }

      DoubleVector RTx;

      if ( QR_.Cols <= QR_.Rows )
      {
        RTx = (DoubleVector)x.Clone();
        char uplo = 'U';
        char transa = 'T';

        StatsDotNetBlas.TriangularProduct( (sbyte)uplo, (sbyte)transa, QR_.Cols, 
          QR_.DataBlock, QR_.Rows, RTx.DataBlock, RTx.Stride );
      }
      else
      {
        // For a wide input, row i of R transpose is nonzero only up to column i. The index range
        // grows by one per row until it reaches the last index of x (Rows - 1), then stays fixed
        // for the remaining Cols - Rows rows.
        DoubleMatrix QRT = QR_.Transpose();
        RTx = new DoubleVector( QRT.Rows );
        int start = 0;
        Range r = new Range( 0, 0 );

        for ( int i = 0; i < RTx.Length; i++ )
        {
          r.Set( 0, start, 1 );
          RTx[i] = NMathFunctions.Dot( QRT.Row( i )[r], x[r] );
          if ( start < (QRT.Cols - 1) )
            start++;
        }
      }
      return RTx;
    }

    /// <summary>
    /// Solves R y = x by a triangular solve rather than forming the inverse. The input must not be
    /// wide.
    /// </summary>
    internal DoubleVector RInvx( DoubleVector x )
    {
      if ( QR_.Rows < QR_.Cols )
      {
        throw new SingularMatrixException( "QR Decomposition is singular." );
      }
      return RInvx( x, 'N' );
    }

    internal DoubleVector RTInvx( DoubleVector x )
    {
      if ( QR_.Rows < QR_.Cols )
      {
        throw new SingularMatrixException( 
          "QR Decomposition is singular." );
      }
      return RInvx( x, 'T' );
    }

    internal DoubleVector RDiagonal()
    {
      return (DoubleVector)QR_.Diagonal().Clone();
    }

    /// <summary>
    /// Refactors a new matrix. This overload always turns pivoting on and clears the cached Q, R
    /// and P so that they are rebuilt from the new factors.
    /// </summary>
    internal void Factor( DoubleMatrix A )
    {
      pivoting_ = true;
      jpvt_ = new int[A.Cols];
      Q_ = null;
      R_ = null;
      P_ = null;
      tau_ = new DoubleVector( (A.Cols < A.Rows) ? A.Cols : A.Rows );
      QR_ = (DoubleMatrix)StatsFunctions.CopyOnlyReal( A );
      Factor( pivoting_ );
    }

    #endregion Public member functions


    #region ICloneable

    public Object Clone()
    {
      // The cached Q_, R_ and P_ are left null in the copy and recomputed on demand from the
      // copied packed data.
      QRDecomp cpy = new QRDecomp();

      cpy.pivoting_ = this.pivoting_;

      if ( QR_ != null )
      {
        cpy.QR_ = (DoubleMatrix)QR_.Clone();
      }

      if ( jpvt_ != null )
      {
        cpy.jpvt_ = (int[])jpvt_.Clone();
      }

      if ( tau_ != null )
      {
        cpy.tau_ = (DoubleVector)tau_.Clone();
      }

      return cpy;
    }

    #endregion // ICloneable implementation


    #region Private member functions

    internal DoubleMatrix RInv()
    {
      if ( QR_.Rows < QR_.Cols )
      { 
        throw new SingularMatrixException( 
          "QR Decomposition is singular." ); 
      }

      char uplo = 'U';
      char transa = 'N';
      // Because wide inputs are rejected above, n is Cols. Solving against the identity yields R
      // inverse column by column.
      int n = ( QR_.Rows > QR_.Cols ) ? QR_.Cols : QR_.Rows;

      DoubleMatrix RI = new DoubleMatrix( n, n );
      RI.Diagonal().Set( Slice.All, 1.0 );
      DotNetBlas.SolveTriSystem( (sbyte)uplo, (sbyte)transa, RI.Rows, RI.Cols, QR_.DataBlock, QR_.Rows, 
        RI.DataBlock, RI.Rows );

      return RI;
    }

    private DoubleVector RInvx( DoubleVector x, char transa )
    {
      if ( QR_.Rows < QR_.Cols )
      { 
        throw new SingularMatrixException( 
          "QR Decomposition is singular." );
      }

      if ( x.Length != QR_.Cols )
      {
        throw new MismatchedSizeException( "Multiply by R inverse", QR_.Rows, QR_.Cols, x.Length );
      }

      char uplo = 'U';
      // The solve overwrites its right-hand side, so x is cloned first. transa 'T' solves with R
      // transpose instead.
      DoubleVector xres = (DoubleVector)x.Clone();

      DotNetBlas.SolveTriSystem( (sbyte)uplo, (sbyte)transa, xres.Length, 1, QR_.DataBlock, QR_.Rows, 
        xres.DataBlock, xres.Length );

      return xres;
    }

    /// <summary>
    /// Applies Q (trans 'N') or Q transpose ('T') from the left, in place on M, using the
    /// reflectors stored in QR_ and tau_.
    /// </summary>
    private void QM( DoubleMatrix M, char trans )
    {
      char side = 'L';
      StatsDotNetBlas.MultiplyByQFromQR( (sbyte)side, (sbyte)trans, M.Rows, M.Cols,
        tau_.Length, QR_.DataBlock, QR_.Rows, tau_.DataBlock, M.DataBlock, M.Rows );
    }

    internal void Factor( bool pivot )
    {
      // In the pivoted branch jpvt_ is passed to the routine alongside the packed matrix and tau_.
      // That array is the one P, Px and PTx index by.
      if ( pivot )
      {
        StatsDotNetBlas.QRDecompWithPivoting( QR_.Rows, QR_.Cols, QR_.DataBlock, 
          QR_.Rows, jpvt_, tau_.DataBlock );
      }
      else
      {
        StatsDotNetBlas.QRDecomp( QR_.Rows, QR_.Cols, QR_.DataBlock, QR_.Rows, tau_.DataBlock );
      }
    }

    #endregion Private members


    #region Fields

    private bool pivoting_;

    // Matrix containing Q and R encoded.
    private DoubleMatrix QR_;
    /// <summary>
    /// Scalars that go with the packed matrix and are needed to rebuild or apply Q; length
    /// min(Rows, Cols).
    /// </summary>
    private DoubleVector tau_;
    private int[] jpvt_;

    // These matrices are computed when the class member property is queried.
    private DoubleMatrix Q_;
    /// <summary>
    /// Null until the matching property is read. Factor(DoubleMatrix) resets them to null.
    /// </summary>
    private DoubleMatrix R_;
    private DoubleMatrix P_;

    #endregion
  }
}
