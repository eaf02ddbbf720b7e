using System;

namespace CenterSpace.NMath.Core {
  /// <summary>
  /// Signals an NMath invalid argument exception.
  /// </summary>
  public class InvalidArgumentException : NMathException {
    /// <summary>
    /// Create a new exception for a matrix or vector that has a
    /// invalid argument.
    /// </summary>
    public InvalidArgumentException()
      : base() { }

    /// <summary>
    /// Create a new exception for a matrix or vector that has a
    /// invalid argument with a message.
    /// </summary>
    /// 
    /// <param name="s"> 
    /// A message to associate with this exception.
    /// </param>
    public InvalidArgumentException( string s )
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
    public InvalidArgumentException( String s, System.Exception e )
      : base(s, e) { }

    /// <summary>
    /// Create a new exception for a matrix or vector that has a
    /// invalid argument.
    /// </summary>
    /// 
    /// <param name="operation"> 
    /// The name of the matrix or vector operation that failed.
    /// </param>
    /// <param name="rows">
    /// The number of rows of the matrix
    /// </param>
    /// <param name="cols">
    /// The number of cols of the matrix
    /// </param>
    public InvalidArgumentException( string operation, int rows, int cols )
      : base(string.Format("{0} requires a square matrix. Found dimensions {1}x{2}",
                  operation, rows, cols)) { }
  }

}
