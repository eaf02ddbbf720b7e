using System;

namespace CenterSpace.NMath.Core
{
  /// <summary> 
  /// Defines the interface for a one-dimensional function differentiator.
  /// </summary>
  /// <remarks>
  /// See <see cref="CenterSpace.NMath.Core.OneVariableFunction.Differentiator">OneVariableFunction.Differentiator</see>
  /// for more information about using differentiators.
  /// </remarks>
  /// <seealso cref="NumericalDifferentiator"/>
  /// <seealso cref="CalculusDifferentiator"/>
  /// <seealso cref="CenterSpace.NMath.Core.OneVariableFunction.Differentiator"/>

  public interface IDifferentiator : ICloneable
  {
    /// <summary>
    /// Computes the derivative of a one-dimensional-valued function.
    /// </summary>
    /// <param name="function">
    /// The function to be differentiated.</param>
    /// <param name="x">Value to evaluate the derivative at.
    /// </param>
    /// <returns>
    /// An estimate to the derivative of <paramref name="function"/> at <paramref name="x"/>.
    /// </returns>
    double Differentiate(OneVariableFunction function, double x);
  }
}
