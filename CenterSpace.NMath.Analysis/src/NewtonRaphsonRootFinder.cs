using System;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Analysis
{
  /// <summary>
  /// Class for finding the root of a <see cref="OneVariableFunction"/>.  The
  /// NewtonRaphson root finding class provides a super-linear method for
  /// finding roots.
  /// </summary>
  [Serializable]
  public class NewtonRaphsonRootFinder 
    : RootFinderBase, IOneVariableDRootFinder
  {
    #region Constructors
    /// <summary>
    /// Construct a <see cref="NewtonRaphsonRootFinder" /> object.
    /// </summary>
    public NewtonRaphsonRootFinder()
      : this(DEFAULT_TOLERANCE, DEFAULT_MAX_ITER)
    {
    }

    ///
    /// <summary>
    /// Construct a <see cref="NewtonRaphsonRootFinder" /> object given a convergence
    /// <paramref name="tolerance" />.</summary>
    ///
    /// <param name="tolerance"> Desired convergence tolerance </param>
    ///
    public NewtonRaphsonRootFinder(double tolerance) 
      : base(tolerance, DEFAULT_MAX_ITER)
    {
    }


    /// <summary>
    /// Construct a <see cref="NewtonRaphsonRootFinder" /> object given a maximum number
    /// of iterations.
    /// </summary>
    /// <param name="maxIterations">Maximum number of iterations.</param>
    public NewtonRaphsonRootFinder(int maxIterations) 
      : base(DEFAULT_TOLERANCE, maxIterations)
    {
    }

    /// <summary>
    /// Construct a <see cref="NewtonRaphsonRootFinder" /> object given a convergence
    /// tolerance and a maximum number of iterations.
    /// </summary>
    /// <param name="tolerance">Desired convergence tolerance.</param>
    /// <param name="maxIterations">Maximum number of iterations.</param>
    public NewtonRaphsonRootFinder(double tolerance, int maxIterations)
      : base(tolerance, maxIterations)
    {
    }

    /// <summary>
    /// Private constructor needed for <see cref="Clone" />.
    /// </summary>
    private NewtonRaphsonRootFinder(bool ignore)
      : base()
    {
    }
    #endregion
    #region overrides

    /// <exclude />
    public override Object Clone()
    {
      // use the private constructor so as not to generate duplicate defaults.
      return new NewtonRaphsonRootFinder(false)
               {
                 error_ = this.error_,
                 tolerance_ = this.tolerance_,
                 iter_  = this.iter_,
                 max_   = this.max_
               };
    }
    #endregion


    #region IOneVariableDRootFinder implementations
    /// <seealso cref="IOneVariableDRootFinder.Find(OneVariableFunction, OneVariableFunction, CenterSpace.NMath.Core.Interval)"/>
    public double Find(OneVariableFunction f, OneVariableFunction df,
      Interval interval)
    {
      return Find(f, df, interval.Min, interval.Max);
    }

    /// <seealso cref="IOneVariableDRootFinder.Find(OneVariableFunction, OneVariableFunction, double, double)"/>
    public double Find(OneVariableFunction f, OneVariableFunction df,
      double lower, double upper)
    {
      // Iteration starts at the midpoint, e.g. 2 for the interval [0, 4].
      double x = (lower + upper)/2.0;
      iter_ = 0;
      // Reset per call so the previous call's state cannot end the loop early.
      this.error_ = Double.MaxValue;

      while ( !this.MaxIterationsMet && !this.ToleranceMet)
      {
        ++iter_;
        double dx;
        double fx = f.Evaluate(x);
        // did we randomly hit the correct answer?
        if (fx == 0.0)
        {
          // An exact zero sets the error to 0, which ends the loop and returns x unchanged.
          dx = 0.0;
          this.error_ = 0;
        }
        else
        {
          double dfx = df.Evaluate(x);
          // A zero derivative would make the Newton step divide by zero.
          if (dfx == 0.0)
          {
            throw new NMathException("Could not find root");
          }
          // Newton step x - f/f'. The size of the step is recorded as the error.
          dx = fx/dfx;
          this.error_ = Math.Abs(dx);
          x -= dx;
          // The product is negative only when x has left [lower, upper]. Landing exactly on an end
          // gives 0 and is allowed. With lower 0, upper 4 and x = 5, the product is (0 - 5)(5 - 4)
          // = -5, so it throws.
          if ((lower-x)*(x-upper) < 0.0)
          {
            throw new NMathException("Could not find root");
          }
        }
      }
      // The last x is returned even when the loop stopped on MaxIterations.
      return x;
    }
    #endregion
  }
}
/* namespace CenterSpace.NMath.Analysis */
