using CenterSpace.NMath.Core;
using System;

namespace CenterSpace.NMath.Analysis
{
  /// <summary>
  /// Integrates a two-variable function with non-variable limits or evaluates
  /// the integral of one variable in the function leaving a function
  /// which is a function of the orthogonal variable.
  /// </summary>
  [Serializable]
  public class TwoVariableIntegrator: ICloneable
  {
    #region fields
    /// <summary>The default integrator used for the dx functions.</summary>
    static private IIntegrator DEFAULT_DX_INTEGRATOR = 
      new GaussKronrodIntegrator();
    /// <summary>The default integrator used for the dy functions.</summary>
    static private IIntegrator DEFAULT_DY_INTEGRATOR = 
      new GaussKronrodIntegrator();
    #endregion


    #region Constructors

    /// <summary>
    /// Construct a TwoVariableIntegrator using the default integrator
    /// parameters for both the integration parameters.
    /// </summary>
    public TwoVariableIntegrator() : this(DEFAULT_DX_INTEGRATOR,
      DEFAULT_DY_INTEGRATOR)
    {
    }

    /// <summary>
    /// Construct a TwoVariableIntegrator with the one type of one-variable
    /// integrator.
    /// </summary>
    /// <param name="integrator">The integrator for both integration directions.
    /// </param>
    /// <remarks>
    /// Because both the integrations of both directions are carried out
    /// separately then even if the parameter types are the same, the
    /// parameters themselves are copies of each other to avoid conflicts
    /// in the integrator itsef.
    /// </remarks>
    public TwoVariableIntegrator(IIntegrator integrator) : 
      this(integrator, ((ICloneable)integrator).Clone() as IIntegrator) 
    { }

    /// <summary>
    /// Construct a TwoVariableIntegrator setting d[x|y] integrator types.
    /// </summary>
    /// <param name="dxIntegrator">The integrator for dx.</param>
    /// <param name="dyIntegrator">The integrator for dy.</param>
    /// <exception cref="InvalidArgumentException"><paramref name="dxIntegrator"/>
    /// is the same object as <paramref name="dyIntegrator"/>.
    /// </exception>
    public TwoVariableIntegrator(
      IIntegrator dxIntegrator, IIntegrator dyIntegrator)
    {
      // Dx calls the dy integrator from inside the dx integrator's callback, so one object would
      // be re-entered mid-integration. Object.Equals is also true when both are null, so two nulls
      // are rejected too.
      if (Object.Equals(dxIntegrator, dyIntegrator))
      {
        throw new InvalidArgumentException(
          "TwoVariableIntegrator requires separate dx, dy integrators.");
      }
      // The default constructor passes the static default integrators, so every
      // default-constructed instance shares those two objects.
      dxIntegrator_ = dxIntegrator;
      dyIntegrator_ = dyIntegrator;
      // The delegates are bound once to this instance. Dx and Dy read function_, the limit
      // functions and xsave_, which Integrate sets on each call. Concurrent calls on one instance
      // would overwrite each other's state.
      dx_ = new OneVariableFunction(new NMathFunctions.DoubleUnaryFunction(
        Dx));
      dy_ = new OneVariableFunction(new NMathFunctions.DoubleUnaryFunction(
        Dy));
    }
    #endregion

    #region Properties
    /// <summary>
    /// The integrator to be used for the dx integration by default.
    /// </summary>
    /// <exception cref="InvalidArgumentException"><paramref name="value"/>
    /// is the same object as <see cref="DyIntegrator"/>.</exception>
    public IIntegrator DxIntegrator
    {
      get
      {
        return dxIntegrator_;
      }
      set
      {
        // Same rule as the constructor: dx and dy must not be the same object.
        if (Object.Equals(value, dyIntegrator_))
        {
          throw new InvalidArgumentException(
            "TwoVariableIntegrator requires separate dx, dy integrators.");
        }
        dxIntegrator_ = value;
      }
    }

    /// <summary>
    /// The integrator to be used for the dy integration by default.
    /// </summary>
    public IIntegrator DyIntegrator
    {
      get
      {
        return dyIntegrator_;
      }
      set
      {
        if (Object.Equals(value, dxIntegrator_))
        {
          throw new InvalidArgumentException(
            "TwoVariableIntegrator requires separate dx, dy integrators.");
        }
        dyIntegrator_ = value;
      }
    }

    /// <summary>
    /// The default integrator used to integrate for dx integration.
    /// </summary>
    /// <exception cref="InvalidArgumentException"><paramref name="value"/>
    /// is the same object as <see cref="DefaultDyIntegrator"/>.</exception>
    static public IIntegrator DefaultDxIntegrator
    {
      get
      {
        return DEFAULT_DX_INTEGRATOR;
      }
      set
      {
        // The static defaults follow the same rule, so the default constructor never receives one
        // object twice.
        if (Object.Equals(value, DEFAULT_DY_INTEGRATOR))
        {
          throw new InvalidArgumentException(
            "TwoVariableIntegrator requires separate dx, dy integrators.");
        }
        DEFAULT_DX_INTEGRATOR = value;
      }
    }

    /// <summary>
    /// The default integrator used to integrate for dy integration.
    /// </summary>
    /// <exception cref="InvalidArgumentException"><paramref name="value"/>
    /// is the same object as <see cref="DefaultDxIntegrator"/>.</exception>
    static public IIntegrator DefaultDyIntegrator
    {
      get
      {
        return DEFAULT_DY_INTEGRATOR;
      }
      set
      {
        if (Object.Equals(value, DEFAULT_DX_INTEGRATOR))
        {
          throw new InvalidArgumentException(
            "TwoVariableIntegrator requires separate dx, dy integrators.");
        }
        DEFAULT_DY_INTEGRATOR = value;
      }
    }
    #endregion

    #region ICloneable implementation

    /// <summary>
    /// Creates a deep copy of this TwoVariableIntegrator object.
    /// </summary>
    /// <returns>A deep copy of this object.</returns>
    public Object Clone() 
    {
      // Both integrators are cloned, so the copy shares no integrator with this instance and the
      // two can run independently.
      return new TwoVariableIntegrator(
        (IIntegrator) ((ICloneable)dxIntegrator_).Clone(), 
        (IIntegrator) ((ICloneable)dyIntegrator_).Clone());
    }
    #endregion


    #region public methods
    /// <summary>
    /// Integrates a function specifying one variable as a function,
    /// and the range of evaluation and the actual Function. The other 
    /// variable is evaluated at its limits.
    /// </summary>
    /// <param name="function">The function to be integrated.</param>
    /// <param name="xLower">The smallest value to evaluate for the variable.
    /// </param>
    /// <param name="xUpper">The largest value to evaluate for the variable.
    /// </param>
    /// <param name="yLower">The value at which to evaluate the second variable.
    /// This value must be constant validity of the integral.</param>
    /// <param name="yUpper">The value at which to evaluate the second variable.
    /// This value must be constant for the validity of the integral.</param>
    /// <returns>The integral of the function <paramref name="function"/>.</returns>
    public double Integrate(MultiVariableFunction function, 
        double xLower, double xUpper,
        double yLower, double yUpper)
    {
      // Constant limits are wrapped as functions that ignore x, by storing them in fields that
      // YLower and YUpper return.
      yLower_ = yLower;
      yUpper_ = yUpper;
      yLowerFunction_ = new OneVariableFunction(
        new NMathFunctions.DoubleUnaryFunction(YLower));
      yUpperFunction_ = new OneVariableFunction(
        new NMathFunctions.DoubleUnaryFunction(YUpper));
      return Integrate(function, xLower, xUpper, yLowerFunction_, 
                              yUpperFunction_);
    }

    /// <summary>
    /// Integrates a function specifying one variable as a function,
    /// and the range of evaluation and the actual Function.
    /// </summary>
    /// <param name="function">The function to be integrated.</param>
    /// <param name="xLower">The smallest value to evaluate for the variable.
    /// </param>
    /// <param name="xUpper">The largest value to evaluate for the variable.
    /// </param>
    /// <param name="yLowerFunction">The function to be used to evaluate the 
    /// smallest value of the limit of y.</param>
    /// <param name="yUpper">The value at which to evaluate the second variable.
    /// This value must be constant for the validity of the integral.</param>
    /// <returns>The integral of the function of <paramref name="function"/>.
    /// </returns>
    public double Integrate(MultiVariableFunction function, 
        double xLower, double xUpper,
        OneVariableFunction yLowerFunction, double yUpper)
    {
      yUpper_ = yUpper;
      yUpperFunction_ = new OneVariableFunction(
        new NMathFunctions.DoubleUnaryFunction(YUpper));
      return Integrate(function, xLower, xUpper, yLowerFunction, 
                              yUpperFunction_);
    }

    /// <summary>
    /// Integrates a function specifying one variable as a function,
    /// and the range of evaluation and the actual Function.
    /// </summary>
    /// <param name="function">The function to be integrated.</param>
    /// <param name="xLower">The smallest value to evaluate for the variable.
    /// </param>
    /// <param name="xUpper">The largest value to evaluate for the variable.
    /// </param>
    /// <param name="yLower">The value at which to evaluate the second variable.
    /// This value must be constant for the validity of the integral.</param>
    /// <param name="yUpperFunction">The function to be used to evaluate the 
    /// largest value of the limit of y.</param>
    /// <returns>The integral of the function of <paramref name="function"/>.
    /// </returns>
    public double Integrate(MultiVariableFunction function, 
        double xLower, double xUpper,
        double yLower, OneVariableFunction yUpperFunction)
    {
      yLower_ = yLower;
      yLowerFunction_ = new OneVariableFunction(
        new NMathFunctions.DoubleUnaryFunction(YLower));
      return Integrate(function, xLower, xUpper, yLowerFunction_, 
                              yUpperFunction);
    }

    /// <summary>
    /// Integrates a function specifying one variable as a function,
    /// and the range of evaluation and the actual Function.
    /// </summary>
    /// <param name="function">The function to be integrated.</param>
    /// <param name="xLower">The smallest value to evaluate for the variable.
    /// </param>
    /// <param name="xUpper">The largest value to evaluate for the variable.
    /// </param>
    /// <param name="yLowerFunction">The function to be used to evaluate the 
    /// smallest value of the limit of y.</param>
    /// <param name="yUpperFunction">The function to be used to evaluate the 
    /// largest value of the limit of y.</param>
    /// <returns>The integral of the function of <paramref name="function"/>.
    /// </returns>
    public double Integrate(MultiVariableFunction function, 
        double xLower, double xUpper,
        OneVariableFunction yLowerFunction, OneVariableFunction yUpperFunction)
    {
      // These must be stored before integrating, because Dx and Dy read them during the
      // integration.
      function_ = function;
      yLowerFunction_ = yLowerFunction;
      yUpperFunction_ = yUpperFunction;
      // Outer integral over x. Each evaluation of dx_ runs a full inner integral over y.
      return dxIntegrator_.Integrate(dx_, xLower, xUpper);
    }
    #endregion
    #region private methods

    private double Dx(double x)
    {
      // Dy receives only y, so the current x must be saved before the inner integration starts.
      xsave_ = x;
      // The inner limits are evaluated at the current x, which allows non-rectangular regions. For
      // example, limits 0 and x cover the triangle under y = x.
      return dyIntegrator_.Integrate(dy_, 
        yLowerFunction_.Evaluate(x), yUpperFunction_.Evaluate(x));
    }

    private double Dy(double y)
    {
      // The argument order is (x, y).
      return function_.Evaluate(new DoubleVector(xsave_, y));
    }

    private double YLower(double x)
    {
      return yLower_;
    }

    private double YUpper(double x)
    {
      return yUpper_;
    }
    #endregion

    #region private variables
    private const String FunctionName = "Function";
    private const String DXName = "DX";
    private const String DYName = "DY";
    private const String DXIntegratorName = "DXIntegrator";
    private const String DYIntegratorName = "DYIntegrator";
    private const String yLowerFunctionName = "YLowerFunction";
    private const String yLowerName = "YLower";
    private const String yUpperFunctionName = "YUpperFunction";
    private const String yUpperName = "YUpper";
    private const String XSaveName = "XSave";

    private MultiVariableFunction function_;
    private OneVariableFunction dx_;
    private OneVariableFunction dy_;
    private IIntegrator dxIntegrator_;
    private IIntegrator dyIntegrator_;
    private OneVariableFunction yLowerFunction_;
    private OneVariableFunction yUpperFunction_;
    private double yLower_;
    private double yUpper_;
    private double xsave_;
    #endregion
  }
}
/* namespace CenterSpace.NMath.Analysis */
