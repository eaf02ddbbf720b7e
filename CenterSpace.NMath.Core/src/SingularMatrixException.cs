using System;

namespace CenterSpace.NMath.Core {
  /// <summary>
  /// Signals an exception when an operation needs a non-singular matrix and
  /// the matrix given is singular.
  /// </summary>
  public class SingularMatrixException : NMathException {

    /// <summary>
    /// Create a new exception for a singular matrix with a message.
    /// </summary>
    /// 
    /// <param name="s"> 
    /// A message to associate with this exception.
    /// </param>
    public SingularMatrixException( string s )
      : base(s) { }
  }
}
