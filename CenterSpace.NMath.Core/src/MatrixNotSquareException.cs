using System;

namespace CenterSpace.NMath.Core {
  /// <summary>
  /// Signals an exception when an operation that needs a square matrix is
  /// given a matrix with different numbers of rows and columns.
  /// </summary>
  public class MatrixNotSquareException : NMathException {

    /// <summary>
    /// Create a new exception for a matrix that is not square, with a message.
    /// </summary>
    /// 
    /// <param name="s"> 
    /// A message to associate with this exception.
    /// </param>
    public MatrixNotSquareException( string s )
      : base(s) { }

    /// <summary>
    /// Create a new exception for a matrix that is not square. For example,
    /// "Linear solve", 2, 3 gives "Matrix is not square: Linear solve (2,3)".
    /// </summary>
    /// 
    /// <param name="operation"> 
    ///	The name of the matrix operation that failed.
    /// </param>
    /// <param name="rows">The number of rows of the matrix.</param>
    /// <param name="cols">The number of columns of the matrix.</param>
    public MatrixNotSquareException( string operation, int rows, int cols )
      : base(string.Format("Matrix is not square: {0} ({1},{2})",
                  operation, rows, cols)) { }
  }
}
