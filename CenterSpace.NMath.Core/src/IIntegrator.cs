using System;

namespace CenterSpace.NMath.Core
{
  /// <summary> 
  /// Defines the interface for a one-dimensional function integrator.
  /// </summary>
  /// <seealso cref="GaussKronrod87Integrator"/>
  /// <seealso cref="GaussKronrodIntegrator"/>
  /// <seealso cref="GaussLegendreIntegrator"/>
  /// <seealso cref="IntervalBisectionIntegrator"/>
  /// <seealso cref="OneVariableFunction.Integrator"/>
  public interface IIntegrator : ICloneable
  {
    /// <summary>
    /// Computes an estimate of a one-dimensional integral.
    /// </summary>
    /// <param name="function">
    /// The function to be integrated.</param>
    /// <param name="a">The lower limit of the integral.
    /// </param>
    /// <param name="b">The upper limit of the integral.
    /// </param>
    /// <returns>An estimate of the integral of <paramref name="function"/>
    /// over (<paramref name="a"/>, <paramref name="b"/>).
    /// </returns>
    double Integrate( OneVariableFunction function, double a, double b );
  }
}
