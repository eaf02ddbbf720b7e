using System;

namespace CenterSpace.NMath.Core
{
  /// <summary>
  /// Specifies the norm to use when computing the condition number, 
  /// norm, or reciprocal condition number of a matrix.
  /// </summary>
  /// <seealso cref="DenseMatrix.Condition"/>
  /// <seealso cref="DenseMatrix.Norm">DenseMatrix.Norm</seealso>
  /// <seealso cref="DenseMatrix.ReciprocalCondition"/>
  public enum NormType 
  { 
    /// <summary>
    /// Specifies the infinity norm.
    /// </summary>
    InfinityNorm=0,
    /// <summary>
    /// Specifies the 1-norm.
    /// </summary>
    OneNorm=1
  };
}
