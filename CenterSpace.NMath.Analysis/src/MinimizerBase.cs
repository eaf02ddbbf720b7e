using System;

namespace CenterSpace.NMath.Analysis
{

  /// <summary>
  /// Encapsulates basic minimization functionality.
  /// </summary>
  ///
  /// <remarks>
  /// <para>
  /// The user controls the convergence tolerance and the maximum number of
  /// iterations. Derived classes update <see cref="Iterations"/> and
  /// <see cref="Error"/> during a minimization.
  /// </para>
  /// </remarks>
  [Serializable]
  public abstract class MinimizerBase : ICloneable
  {

    #region constants
    /// <summary>
    /// Defaults used by the derived minimizers' constructors.
    /// </summary>
    protected static int DEFAULT_MAX_ITER = 1000;
    protected static double DEFAULT_TOLERANCE = 0.0000001;
    #endregion

    #region Constructors

    /// <summary>
    /// Construct a <see cref="MinimizerBase" /> object given a convergence
    /// tolerance and a maximum number of iterations.
    /// </summary>
    /// <param name="tolerance">Desired convergence tolerance.</param>
    /// <param name="maxIterations">Maximum number of iterations.</param>
    protected MinimizerBase(double tolerance, int maxIterations)
    {
      this.Tolerance = tolerance;
      this.MaxIterations = maxIterations;
    }

    /// <summary>
    /// Don't allow users to use a 0-arg constructor.
    /// </summary>
    protected MinimizerBase() {}
    #endregion

    #region Properties

    /// <summary>
    /// Controls the accuracy required in the minimum.
    /// </summary>
    public double Tolerance
    {
      get { return this.tolerance_; }
      set { this.tolerance_ = value; }
    }

    /// <summary>
    /// Controls the maximum number of iterations allowed.
    /// </summary>
    public int MaxIterations
    {
      get { return this.max_; }
      set { this.max_ = value; }
    }

    /// <summary>
    /// Indicates the number of iterations required by last call to one of the
    /// minimize methods.
    /// </summary>
    public int Iterations
    {
      get { return iter_; }
    }

    /// <summary>
    /// Gets the error of the last minimization.
    /// </summary>
    public double Error
    {
      get { return error_; }
    }

    #endregion

    /// <summary>
    /// Fractional difference of two values: 2|a - b| / (|a| + |b| + TINY). TINY keeps the
    /// measure finite when both values are zero.
    /// </summary>
    public static double CalculateError(double a, double b)
    {
      return 2.0 * Math.Abs(a - b) / (Math.Abs(a) + Math.Abs(b) + TINY);
    }

    /// <summary>
    /// Allows users to clone minimizer object.
    /// </summary>
    /// <returns>A copy of this object.</returns>
    public abstract Object Clone();

    #region fields
    private const double TINY = 1.0e-10;

    protected double tolerance_;
    protected double error_ = Double.MaxValue;
    protected int iter_;
    protected int max_;
    #endregion
  }
}
/* namespace CenterSpace.NMath.Analysis */
