using System;

namespace CenterSpace.NMath.Core
{
  /// <summary> 
  /// Indicates where the evaluation of the function is taking place, relative to 
  /// the specified abscissa.
  /// </summary>
  /// <remarks>
  /// This enumeration is used for defining finite difference methods.
  /// </remarks>
  /// <seealso cref="CenterSpace.NMath.Core.OneVariableFunction.Differentiator"/>
  public enum Position 
  {
    /// <summary>
    /// Evaluation is at the midpoint relative to the specified abscissa.
    /// </summary>
    MidPoint=-2,
    /// <summary>
    /// Evaluation is before the specified abscissa.
    /// </summary>
    Start=0,
    /// <summary>
    /// Evaluation is after the specified abscissa.
    /// </summary>
    End=-1
  };
}
