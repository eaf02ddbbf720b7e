using System;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Analysis
{

  /// <summary>
  /// Performs least squares fits to multi-valued functions.
  /// </summary>
  [Serializable]  
  public class MultiVariableFunctionFitter : ICloneable
  {
    #region fields
    private const String FunctionName = "Function";
    private const String MinimizerName = "Minimizer";

    private DoubleParameterizedFunctional f_;
    private INonlinearLeastSqMinimizer minimizer_;
    #endregion
    #region Constructors

    /// <summary>
    /// Constructs a MultiVariableFunctionFitter using the default Minimizer type.
    /// </summary>
    /// <param name="f">The multi-valued parameterized function to fit.</param>
    public MultiVariableFunctionFitter(DoubleParameterizedFunctional f)
    {
      f_ = f;
      // The second constructor chains here, then replaces this default minimizer.
      minimizer_ = new LevenburgMarquardtMinimizer();
    }

    /// <summary>
    /// Constructs a MultiVariableFunctionFitter using the specified Minimizer type.
    /// </summary>
    /// <param name="f">The multi-valued parameterized function to fit.</param>
    /// <param name="minimizer">The minimizer to use on the function.</param>
    public MultiVariableFunctionFitter(DoubleParameterizedFunctional f,
      INonlinearLeastSqMinimizer minimizer) : this(f)
    {
      minimizer_ = minimizer;
    }

    /// <summary>
    /// Used only by Clone, which fills both fields itself.
    /// </summary>
    private MultiVariableFunctionFitter(bool ignore) {}
    #endregion

    #region Properties
    /// <summary>
    /// The minimization algorithm to be used for the fitting.
    /// </summary>
    public INonlinearLeastSqMinimizer Minimizer
    {
      get
      {
        return minimizer_;
      }
      set
      {
        minimizer_ = value;
      }
    }

    /// <summary>
    /// The function to be fit.  The domain of this function should match
    /// the number of columns of the x-parameters to <see cref="MultiVariableFunctionFitter.Fit"/>
    /// method.
    /// </summary>
    public DoubleParameterizedFunctional Function
    {
      get
      {
        return f_;
      }
      set 
      {
        f_ = value;
      }
    }
    #endregion


    #region IClonable implementation
    /// <summary>
    /// Creates a deep copy of this object.
    /// </summary>
    /// <returns>A deep copy of this object.</returns>
    public Object Clone() 
    {
      return new MultiVariableFunctionFitter(false)
        {
            f_ = (DoubleParameterizedFunctional) f_.Clone(),
            minimizer_ = (INonlinearLeastSqMinimizer) minimizer_.Clone() 
        };
    }
    #endregion
    #region public methods
    /// <summary>
    /// Fits a function to least squares to the input x values and y values given
    /// the initial parameters.
    /// </summary>
    /// <param name="xValues">The input X values.</param>
    /// <param name="yValues">The input Y values to which to fit.</param>
    /// <param name="initialParameters">The initial parameters from which to
    /// start for <see cref="MultiVariableFunctionFitter.Minimizer"/>.</param>
    /// <returns>The vector of parameters which minimize the sum of the squares of
    /// the residues for input X and Y values.</returns>
    public DoubleVector Fit(DoubleMatrix xValues, DoubleVector yValues,
      DoubleVector initialParameters)
    {
      int numPoints = xValues.Rows;
      // There must be one x row per y value.
      if (numPoints != yValues.Length)
      {
        throw new InvalidArgumentException(
          "Number of parameters and y values are not equal.");
      }
      // At least as many points as parameters are required. An equal count is accepted.
      if (numPoints < initialParameters.Length)
      {
        throw new InvalidArgumentException(
          "Underdetermined system - fewer points than function parameters.");
      }
      // The minimized function maps the parameter count to one residual per point.
      FMin functionMinimizer = new FMin(f_, xValues, yValues,
        initialParameters.Length);
      return minimizer_.Minimize(functionMinimizer, initialParameters);
    }

    /// <summary>
    /// Computes the residual vector r=(y[i] - f.evaluate(X[i]))
    /// for a solution vector to a set of X and Y values.
    /// </summary>
    /// <param name="xValues">The X input values.</param>
    /// <param name="yValues">The Y input values.</param>
    /// <param name="solution">The solution vector.</param>
    /// <returns>The residues of the least square fit to the input X and Y values.
    /// </returns>
    public DoubleVector ResidualVector(DoubleMatrix xValues, DoubleVector yValues,
      DoubleVector solution)
    {
      if (xValues.Rows != yValues.Length)
      {
        throw new InvalidArgumentException(
          "Number of parameters and y values are not equal.");
      }
      DoubleVector result = new DoubleVector(yValues.Length);
      // Each entry is the function at the candidate parameters for row i.
      for (int i=0; i<result.Length; i++)
      {
        result[i] = f_.Evaluate(solution, xValues.Row(i));
      }
      // This returns f(X[i]) - y[i], the opposite sign of FMin.Evaluate. The sum of squares is the
      // same either way.
      return result - yValues;
    }
    #endregion
    private sealed class FMin : DoubleMultiVariableFunction
    {
      DoubleParameterizedFunctional ftnl_;
      DoubleMatrix xValues_;
      DoubleVector y_;
      public FMin(DoubleParameterizedFunctional ftnl, DoubleMatrix xValues,
        DoubleVector y, int numParameters) : base(numParameters, y.Length)
      {
        ftnl_ = ftnl;
        xValues_ = xValues;
        y_ = y;
      }
      public override void Evaluate(DoubleVector parameters, ref DoubleVector y)
      {
        // The residual is y - f, one entry per data point. The minimizer works on the sum of their
        // squares.
        for (int i = 0; i < y.Length; i++)
        {
          y[i] = y_[i] - ftnl_.Evaluate(parameters, xValues_.Row(i));
        }
      }
      public override void Jacobian(DoubleVector parameters, ref DoubleMatrix jac)
      {
        // The gradient buffer is allocated once and reused for every row.
        DoubleVector grad = new DoubleVector(parameters.Length);
        for (int i = 0; i < jac.Rows; i++)
        {
          // Each row of the Jacobian is one data point, and each column is one parameter.
          ftnl_.GradientWithRespectToParams(parameters, xValues_.Row(i), ref grad);
          for (int j = 0; j < jac.Cols; j++)
          {
            // The sign is negated because the residual is y - f, so d(residual)/dp = -df/dp.
            jac[i,j] = -grad[j];
          }
        }
      }
    }
  }
}
/* namespace CenterSpace.NMath.Analysis */
