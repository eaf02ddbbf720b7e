using System;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Analysis
{
  /// <summary>
  /// Abstract class representing a vector-valued function of a vector, y = f(x), with y of
  /// length <see cref="YDimension"/>.
  /// </summary>
  /// <remarks>
  /// Derived classes override <see cref="Evaluate"/> and <see cref="Jacobian"/>.
  /// </remarks>
  [Serializable]
  public abstract class DoubleMultiVariableFunction
  {
    /// <summary>
    /// Constructs a function from R^xDimension to R^yDimension.
    /// </summary>
    protected DoubleMultiVariableFunction( int xDimension, int yDimension )
    {
      yDimension_ = yDimension;
    }

    /// <summary>
    /// Gets the dimension of the range.
    /// </summary>
    public int YDimension
    {
      get { return yDimension_; }
    }

    /// <summary>
    /// Evaluates the function at <paramref name="x"/>, writing the result into <paramref name="y"/>.
    /// </summary>
    public abstract void Evaluate( DoubleVector x, ref DoubleVector y );

    /// <summary>
    /// Computes the YDimension by x-length matrix of partial derivatives at
    /// <paramref name="x"/> into <paramref name="jac"/>.
    /// </summary>
    public abstract void Jacobian( DoubleVector x, ref DoubleMatrix jac );

    private int yDimension_;
  }
}
