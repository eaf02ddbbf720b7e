using System;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Analysis
{
  /// <summary>
  /// Class for finding the root of a <see cref="OneVariableFunction"/> with the
  /// secant method.
  /// </summary>
  /// <remarks>
  /// <para>The secant method is a super-linear root finding method.  Although the
  /// secant method may not always converge to a root, it is very fast when it
  /// does converge.  The secant method requires two initial bounds on the root.
  /// These bounds differ from the brackets of the bisection method which require
  /// that the bounds bracket a root.</para>
  /// </remarks>
  [Serializable]
  public class SecantRootFinder : RootFinderBase, IOneVariableRootFinder
  {
    #region Constructors
    /// <summary>
    /// Construct a <see cref="SecantRootFinder" /> object.
    /// </summary>
    public SecantRootFinder()
      : this(DEFAULT_TOLERANCE, DEFAULT_MAX_ITER)
    {
    }

    ///
    /// <summary>
    /// Construct a <see cref="SecantRootFinder" /> object given a convergence
    /// <paramref name="tolerance" />.</summary>
    ///
    /// <param name="tolerance"> Desired convergence tolerance </param>
    ///
    public SecantRootFinder(double tolerance) 
      : base(tolerance, DEFAULT_MAX_ITER)
    {
    }


    /// <summary>
    /// Construct a <see cref="SecantRootFinder" /> object given a maximum number
    /// of iterations.
    /// </summary>
    /// <param name="maxIterations">Maximum number of iterations.</param>
    public SecantRootFinder(int maxIterations) 
      : base(DEFAULT_TOLERANCE, maxIterations)
    {
    }

    /// <summary>
    /// Construct a <see cref="SecantRootFinder" /> object given a convergence
    /// tolerance and a maximum number of iterations.
    /// </summary>
    /// <param name="tolerance">Desired convergence tolerance.</param>
    /// <param name="maxIterations">Maximum number of iterations.</param>
    public SecantRootFinder(double tolerance, int maxIterations)
      : base(tolerance, maxIterations)
    {
    }

    /// <summary>
    /// Private constructor needed only for <see cref="Clone" />.
    /// </summary>
    private SecantRootFinder(bool ignore)
      : base()
    {}
    #endregion

    #region overrides
    /// <exclude />
    public override Object Clone()
    {
      // use the private constructor so as not to generate duplicate defaults.
      return new SecantRootFinder(false)
               {
                 error_ = this.error_,
                 tolerance_ = this.tolerance_,
                 iter_  = this.iter_,
                 max_   = this.max_
               };
    }
    #endregion

    #region IOneVariableRootFinder implementations
    /// <seealso cref="IOneVariableRootFinder.Find(OneVariableFunction, CenterSpace.NMath.Core.Interval)"/>
    public double Find(OneVariableFunction f, Interval interval)
    {
      return this.Find(f, interval.Min, interval.Max);
    }

    /// <seealso cref="IOneVariableRootFinder.Find(OneVariableFunction, double, double)"/>
    public double Find(OneVariableFunction f, double lower, double upper)
    {
      // Note: upper and lower do not bracket the root

      double fb = f.Evaluate(lower);
      // The two starting points need not bracket the root. The swap puts the point with the
      // smaller |f| in c, and c is the value updated and returned.
      double fc = f.Evaluate(upper);
      double b, c;
      double xxx;
      if (Math.Abs(fb) < Math.Abs(fc))
      {
        c = lower;
        b = upper;
        // switch fb,fc in place
        double tmp = fb;
        fb = fc;
        fc = tmp;
      }
      else
      {
        b = lower;
        c = upper;
      }

      // Resetting here keeps a previous call's error or count from ending this loop early.
      this.error_ = Double.MaxValue;
      iter_ = 0;
      while ( !this.MaxIterationsMet && !this.ToleranceMet)
      {
        ++iter_;
        // Equal function values make the secant flat, and the step below would divide by zero.
        if (fc == fb)
        {
          throw new NMathException("Could not find root");
        }
        // Secant step from b to c. For f(x) = x - 2 with b = 0 (fb = -2) and c = 3 (fc = 1): xxx =
        // (0 - 3)·1/(1 + 2) = -1, so c becomes 2.
        xxx = (b-c)*fc/(fc-fb);
        b = c;
        fb = fc;
        c += xxx;
        fc = f.Evaluate(c);
        // The error is the absolute size of the last step.
        this.error_ = Math.Abs(xxx);
      }
      // The latest estimate is returned even when the loop stopped on MaxIterations. Callers check
      // ToleranceMet to tell the cases apart.
      return c;
    }
    #endregion
  }
}
/* namespace CenterSpace.NMath.Analysis */
