using System;

namespace CenterSpace.NMath.Core {
  /// <summary>
  /// Signals an NMath arithmetic exception.
  /// </summary>
  public class NMathException : System.ApplicationException {
    /// <summary>
    /// Create a new NMath exception object.
    /// </summary>
    public NMathException() { }

    /// <summary>
    /// Create a new NMath exception object with a message.
    /// </summary>
    /// <param name="s"> A message to associate with this exception. </param>
    public NMathException( String s )
      : base(s) { }

    /// <summary>
    /// Create a new exception for a matrix or vector that involves
    /// an exception in another system exception.
    /// </summary>
    /// 
    /// <param name="s"> 
    /// A message to associate with this exception.
    /// </param>
    /// 
    /// <param name="e">
    /// The exception that occured.
    /// </param>
    public NMathException( string s, System.Exception e )
      : base(s, e) { }
  }

  /// <summary>
  /// Signals an exception when an operation is attempt on
  /// an object of the wrong size.
  /// </summary>
  public class MismatchedSizeException : NMathException {

    /// <summary>
    /// Create a new exception for a matrix or vector that fails
    /// a size requirment.
    /// </summary>
    public MismatchedSizeException()
      : base() { }

    /// <summary>
    /// Create a new exception for a matrix or vector that has a
    /// size mismatch with a message.
    /// </summary>
    /// 
    /// <param name="s"> 
    /// A message to associate with this exception.
    /// </param>
      
    public MismatchedSizeException( string s )
      : base(s) { }

    /// <summary>
    /// Create a new exception for a matrix or vector that involves
    /// an exception in another system exception.
    /// </summary>
    /// 
    /// <param name="s"> 
    /// A message to associate with this exception.
    /// </param>
    /// 
    /// <param name="e">
    /// The exception that occured.
    /// </param>
    public MismatchedSizeException( string s, System.Exception e )
      : base(s, e) { }

    /// <summary>
    /// Create a new exception for a matrix or vector that has a
    /// size mismatch.
    /// </summary>
    /// 
    /// <param name="operation"> 
    ///	The name of the matrix or vector operation that failed.
    /// </param>
    public MismatchedSizeException( string operation, int len1, int len2 )
      : base(string.Format("Operands have incompatible size: {0} {1}, and {2}",
                  operation, len1, len2)) { }

    /// <summary>
    /// Create a new exception for a matrix or vector that fails
    /// a size requirment.
    /// </summary>
    /// 
    /// <param name="operation"> 
    ///	The name of the matrix or vector operation that failed.
    /// </param>
    public MismatchedSizeException( string operation,
      int len1, int len2, int len3 )
      : base(string.Format("Operands have incompatible size: {0} {1}, {2} and {3}",
                  operation, len1, len2, len3)) { }

    /// <summary>
    /// Only the two vector lengths go into the message. The vectors themselves are not kept by the
    /// exception.
    /// </summary>
    public MismatchedSizeException( string operation,
      DoubleVector v1, DoubleVector v2 )
      : base(string.Format("Operands have incompatible vector lengths: {0} {1}, and {2}",
                  operation, v1.Length, v2.Length)) { }

    /// <summary>
    /// Each operand is written as a (rows,cols) pair. For example, "Add", 2, 3, 4, 5 gives
    /// "Operands have incompatible size: Add (2,3) and (4,5)".
    /// </summary>
    public MismatchedSizeException( string operation,
      int row1, int col1, int row2, int col2 )
      : base(string.Format("Operands have incompatible size: {0} ({1},{2}) and ({3},{4})",
                  operation, row1, col1, row2, col2)) { }

    /// <summary>
    /// The matrix dimensions are read when the message is built. A 2x3 and a 4x5 operand to
    /// "Multiply" give "Operands have incompatible matrix sizes: Multiply (2,3) and (4,5)". Because
    /// this derives from NMathException, catching NMathException also catches this.
    /// </summary>
    public MismatchedSizeException( string operation, DoubleMatrix A, DoubleMatrix B )
      : base(String.Format("Operands have incompatible matrix sizes: {0} ({1},{2}) and ({3},{4})",
                  operation, A.Rows, A.Cols, B.Rows, B.Cols)) { }
  }

}
