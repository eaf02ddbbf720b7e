/*
 * Finds a root of a one-variable function with Ridders' method. Each pass evaluates the midpoint
 * of a bracket whose end values differ in sign and makes a new estimate from it. The bracket then
 * shrinks to a pair of points that still straddles the root. Find resets and updates the inherited
 * iteration and error fields, and Clone copies them.
 */
using System;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Analysis
{
    [Serializable]
    public class RiddersRootFinder : RootFinderBase, IOneVariableRootFinder
    {
        public RiddersRootFinder()
            : this(DEFAULT_TOLERANCE, DEFAULT_MAX_ITER)
        { }

        public RiddersRootFinder(double tolerance)
            : base(tolerance, DEFAULT_MAX_ITER)
        { }

        public RiddersRootFinder(int maxIterations)
            : base(DEFAULT_TOLERANCE, maxIterations)
        { }

        public RiddersRootFinder(double tolerance, int maxIterations)
            : base(tolerance, maxIterations)
        { }

        /// <summary>
        /// Used only by Clone, which assigns all inherited fields itself.
        /// </summary>
        private RiddersRootFinder(bool ignore)
        { }

        public override object Clone()
        {
            return new RiddersRootFinder(false)
            {
                error_ = this.error_,
                tolerance_ = this.tolerance_,
                iter_ = this.iter_,
                max_ = this.max_
            };
        }

        public double Find(OneVariableFunction f, Interval interval)
        {
            return Find(f, interval.Min, interval.Max);
        }

        public double Find(OneVariableFunction f, double lower, double upper)
        {
            double fl = f.Evaluate(lower);
            double fu = f.Evaluate(upper);

            // Only strictly opposite signs start the iteration; ends that are exact zeros are
            // handled below.
            if ((fl > 0.0 && fu < 0.0) || (fl < 0.0 && fu > 0.0))
            {
                double xl = lower;
                double xu = upper;
                // Starting at double.MaxValue makes the first |xnew - x| huge.
                double x = double.MaxValue;

                iter_ = 0;
                error_ = double.MaxValue;
                while (!MaxIterationsMet)
                {
                    double xm;
                    double xnew;
                    double fm;
                    double fnew;
                    double s;

                    iter_++;
                    xm = 0.5 * (xl + xu);
                    fm = f.Evaluate(xm);
                    // Because fl and fu have opposite signs, fl*fu is negative, so s is at least
                    // |fm|. This keeps |fm/s| ≤ 1, which holds xnew inside the bracket.
                    s = Math.Sqrt(fm * fm - fl * fu);

                    if (s == 0.0)
                    {
                        return x;
                    }
                    else if (fl > fu)
                    {
                        // The sign of fl - fu sets which way the midpoint is moved.
                        xnew = xm + (xm - xl) * (fm / s);
                    }
                    else
                    {
                        // Example: f(x)=x-1 on [0,3] gives fl=-1, fu=2, xm=1.5, fm=0.5 and s=1.5.
                        // Then xnew = 1.5 + 1.5·(-0.5/1.5) = 1.0, the exact root.
                        xnew = xm + (xm - xl) * (-fm / s);
                    }

                    // The change between successive estimates is tested before f is evaluated at
                    // the new point.
                    error_ = Math.Abs(xnew - x);
                    if (ToleranceMet) break;

                    x = xnew;
                    fnew = f.Evaluate(x);

                    // An exact zero ends the search at once.
                    if (fnew == 0.0)
                    {
                        error_ = 0.0;
                        break;
                    }

                    // The checks run in order: the midpoint and new point first, then the old
                    // lower end, then the old upper end. If none of them applies, an exception is
                    // thrown.
                    if (InternalFunctions.Sign(fm, fnew) != fm)
                    {
                        xl = xm;
                        fl = fm;
                        xu = x;
                        fu = fnew;
                    }
                    else if (InternalFunctions.Sign(fl, fnew) != fl)
                    {
                        xu = x;
                        fu = fnew;
                    }
                    else if (InternalFunctions.Sign(fu, fnew) != fu)
                    {
                        xl = x;
                        fl = fnew;
                    }
                    else
                    {
                        throw new NMathException("Internal error.");
                    }

                    // After the bracket moves, its width becomes the error, so the loop stops on
                    // either a small step or a narrow bracket.
                    error_ = Math.Abs(xu - xl);
                    if (ToleranceMet) break;
                }
                // Also reached when the iteration limit is hit, returning the latest estimate.
                return x;
            }
            else if (fl == 0.0)
            {
                // An endpoint where f is exactly zero is returned with zero error and no
                // iteration.
                error_ = 0.0;
                return lower;
            }
            else if (fu == 0.0)
            {
                error_ = 0.0;
                return upper;
            }
            else
            {
                // Both end values are nonzero and of the same sign, so there is no bracket to
                // search.
                throw new NMathException("Interval must bracket a single root.");
            }
        }
    }
}
