/*
 * Shared numeric helpers for the minimizers: golden-ratio constants and a sign-transfer function,
 * a search for a bracketing interior point, line minimizations along a direction, and a
 * backtracking line search. linemin and dlinemin turn a multi-variable function into a function of
 * the step t, f(p + t*d), minimize it with BrentMinimizer (values only) or DBrentMinimizer (values
 * plus directional derivative), then move p by the chosen step. Both replace their ref arguments,
 * so callers such as PowellMinimizer and ConjugateGradientMinimizer see the new point in p and the
 * displacement actually taken in d.
 */
using System;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Analysis
{
  internal class InternalFunctions : NMathFunctions
  {
    internal static readonly double GOLD = 1.618033988749895;
    internal static readonly double RGOLD = GOLD - 1.0;
    /// <summary>
    /// CGOLD is 1 - 0.618..., about 0.382, the fraction of the larger side that BrentMinimizer
    /// steps into when it falls back to a golden-section step.
    /// </summary>
    internal static readonly double CGOLD = 1.0 - RGOLD;

    /// <summary>
    /// Returns |x1| with the sign of x2, and a zero x2 counts as positive; for example Sign(3,
    /// -0.5) is -3 and Sign(-3, 0) is 3.
    /// </summary>
    internal static double Sign( double x1, double x2 )
    {
      if ( x2 >= 0.0 )
      {
        return Math.Abs( x1 );
      }
      else
      {
        return -Math.Abs( x1 );
      }
    }

    /// <summary>
    /// ALF is the sufficient-decrease factor in LineSearch's acceptance test, and TOLX sets the
    /// relative step size below which LineSearch gives up.
    /// </summary>
    private static double ALF = 1.0e-4;
    private static double TOLX = 1.0e-7;

    /// <summary>
    /// Probes ever finer grids for a point whose value is below both endpoint values. On [0, 8] it
    /// tries 4, then 2 and 6, then 1, 3, 5 and 7. Each level samples only new odd multiples of the
    /// spacing, so 127 interior points at most are evaluated before NMathException is thrown.
    /// </summary>
    internal static double FindInteriorPoint( OneVariableFunction f,
                                              double lower,
                                              double upper )
    {
      // Interval will be subdivided n times.
      int num = 7;
      double interior;

      // Switch bounds if required.
      if ( lower > upper )
      {
        // interior serves as the swap temporary here before it holds a probe point.
        interior = lower;
        lower = upper;
        upper = interior;
      }
      double lowerValue = f.Evaluate( lower );
      double upperValue = f.Evaluate( upper );

      // Keep subdividing the interval by a power of
      // two, until we find an interior point significantly
      // less than the lower and upper values.

      double offset;
      int j = 0;
      double h = upper - lower;
      bool found = false;
      do
      {
        // Interval becomes h/(2^j).
        offset = h /Math.Pow( 2.0, (double)j );

        // Start out at the middle of the interval.
        interior = lower + 0.5 * offset;

        while ( interior < upper )
        {
          double interiorValue = f.Evaluate( interior );
          if ( ( interiorValue < lowerValue ) &&
               ( interiorValue < upperValue ) )
          {
            found = true;
            break;
          }
          interior += offset;
        }
        if ( found )
        {
          break;
        }
        j++;
      } while ( j < num );

      if ( !found )
      {
        throw new NMathException( "Could not find interior point" );
      }

      return interior;
    }


    internal static void linemin( MultiVariableFunction f,
                                 ref DoubleVector p, ref DoubleVector d,
                                 out double fmin )
    {

      // alpha is the step length along d that minimizes f, measured in units of d.
      double alpha = LineMinimize( f, p, d );

      d = d*alpha; // Scales d by alpha.

      p += d;
      fmin = f.Evaluate( p );
    }


    /// <summary>
    /// Minimizes f(p + t*d) over t with Brent at tolerance 2e-8, starting from a bracket built from
    /// t = 0 and t = 1.
    /// </summary>
    private static double LineMinimize( MultiVariableFunction f,
                                        DoubleVector p,
                                        DoubleVector d )
    {
      LineFunction f1Dim = new LineFunction( f, p, d );

      Bracket b = new Bracket( f1Dim.Function, 0.0, 1.0 );
      const double TOL = 2.0e-8;
      BrentMinimizer brent = new BrentMinimizer( TOL );

      return brent.Minimize( b );
    }

    internal static void dlinemin( MultiVariableFunction f,
                                   MultiVariableFunction[] df,
                                   ref DoubleVector p, ref DoubleVector d,
                                   out double fmin )
    {

      double alpha = DLineMinimize( f, df, p, d);

      d = d*alpha; // Scales d by alpha.

      p += d;
      fmin = f.Evaluate( p );
    }

    private static double DLineMinimize( MultiVariableFunction f1Dim,
                                         MultiVariableFunction[] df1Dim,
                                         DoubleVector xold, DoubleVector d )
    {
      LineFunction f = new LineFunction( f1Dim, xold, d );
      // Determine bracket on the minimum.
      Bracket b = new Bracket( f.Function, 0.0, 1.0 );
      // Supplies the derivative along the line so that DBrentMinimizer can use slope information
      // as well as values.
      DLineFunction df = new DLineFunction( df1Dim, xold, d );

      const double TOL = 2.0e-8;
      DBrentMinimizer brent = new DBrentMinimizer( TOL );
      return brent.Minimize( b , df.Function );
    }

    private class LineFunction
    {
      private NMathFunctions.DoubleVectorDoubleFunction f_;
      private DoubleVector p_;
      private DoubleVector d_;

      internal LineFunction( MultiVariableFunction f,
                              DoubleVector p, DoubleVector d )
      {
        f_ = f.Function;
        p_ = p;
        d_ = d;
      }

      /// <summary>
      /// Evaluates the original function at p + x*d; p and d are the references captured at
      /// construction.
      /// </summary>
      internal double Evaluate( double x )
      {
        DoubleVector xt = p_+x*d_;
        return f_( xt );
      }
      internal OneVariableFunction Function
      {
        get
        {
          return new
             OneVariableFunction( new NMathFunctions.DoubleUnaryFunction(
                                                Evaluate ) );
        }
      }

    }

    private class DLineFunction
    {
      private NMathFunctions.DoubleVectorDoubleFunction[] df_;
      private DoubleVector p_;
      private DoubleVector xi_;

      internal DLineFunction( MultiVariableFunction[] df,
                                            DoubleVector p,
                                            DoubleVector xi )
      {
        df_ = new NMathFunctions.DoubleVectorDoubleFunction[df.Length];
        for ( int i = 0; i < df.Length; i++ )
        {
          df_[i] = df[i].Function;
        }
        p_ = p;
        xi_ = xi;
      }

      /// <summary>
      /// Chain rule: the derivative of f(p + t*xi) is the gradient at that point dotted with xi.
      /// For f = x² + y², p = (1, 0), xi = (1, 1) and t = 0, it gives (2, 0)·(1, 1) = 2.
      /// </summary>
      internal double Evaluate( double x )
      {
        DoubleVector vx = p_+x*xi_;
        double val = 0.0;
        for ( int i = 0; i < df_.Length; i++ )
        {
          val += df_[i]( vx ) * xi_[i];
        }
        return val;
      }
      internal OneVariableFunction Function
      {
        get
        {
          return new
             OneVariableFunction( new NMathFunctions.DoubleUnaryFunction(
                                                               Evaluate ) );
        }
      }
    }

	// BACKTRACKING METHOD
    // ITERATIVE WITH ALF CONVERGENCE CRITERION
    // CONVERGENCE = (f(x_new)-f(xold)) <= (lambda*gradf'*p)
    // where 0 < lambda < .5
	internal static double LineSearch(
                   DoubleVector xold, double fold,
                   DoubleVector g,
					DoubleVector p, ref DoubleVector x,
                    double stpmax, MultiVariableFunction func )
    {
      // Backtracking search: it tries the full step alam = 1 along p and accepts a step once f ≤
      // fold + ALF*alam*(g·p). Otherwise it picks a shorter step from a quadratic model on the
      // first retry and from a cubic model after that.
      double sum, fpredict;
      int i;
      double alam2 = 0.0, f2 = 0.0, rhs1, rhs2, a, b, disc;
      double alam_tmp;
      double tmplam;
      double alam = 1.0;

      // TEMPORARY SELECTION CRITERION for iteration
      sum = NMathFunctions.Sum( p*p );
      sum = Math.Sqrt( sum );
      // Longer steps are rescaled to length stpmax.
      if ( sum > stpmax )
      {
         p *= stpmax / sum; // ADJUST SEARCH VECTOR DIRECTION
      }

      // fpredict is the slope of f along p at xold; it must be negative for the acceptance test to
      // demand a decrease.
      fpredict = NMathFunctions.Sum( g*p );

      double test = 0.0;

      // MAXIMUM STEP SIZE:  SQRT( TOLERANCE )
      for ( i = 0; i < p.Length; i++ )
      {
        tmplam = Math.Abs( p[i] ) / Math.Max( ( Math.Abs( xold[i] ) ), 1.0 );
        if  ( tmplam > test )
        {
          test = tmplam;
        }
      }

      // For p = (2, 0) and xold = (4, 0), test = 0.5 and alamin = 2e-7. An all-zero p makes alamin
      // infinite, so the first pass returns with x = xold.
      double alamin = TOLX / test;

      double f = 0.0;
      while ( true )
      {
        x = xold + alam*p;

        f = func.Evaluate( x );

        if ( alam < alamin )
        {
          x = xold;
          return f;
        }
        else if ( f <= fold + ALF*alam*fpredict )
        {
          return f;
        }
        else
        {
          if ( alam == 1.0 )
          {
            // Quadratic through fold, slope fpredict and f at alam = 1; with fold = 1, fpredict =
            // -2 and f = 3 it gives 2/(2*4) = 0.25.
            alam_tmp = -fpredict / ( 2*( f - fold - fpredict ) );
          }
          else
          {
            rhs1 = f - fold - alam*fpredict;
            rhs2 = f2 - fold - alam2*fpredict;

            // a and b are the cubic and quadratic coefficients of the cubic fitted through the
            // last two trial steps.
            a = ( rhs1 / ( alam*alam ) - rhs2 / ( alam2*alam2 ) ) / ( alam - alam2 );
            b = ( -alam2*rhs1/( alam*alam ) + alam*rhs2 / ( alam2*alam2 ) ) / ( alam - alam2 );
            if ( a == 0 )
            {
              alam_tmp = -fpredict / ( 2.0*b );
            }
            else
            {
              disc = b*b - 3.0*a*fpredict;
              if ( disc < 0.0 )
              {
                throw new NMathException("Internal error.");
              }
              // Positive root of the cubic's derivative 3a*λ² + 2b*λ + fpredict = 0.
              alam_tmp = ( -b + Math.Sqrt( disc ) ) / ( 3.0*a );
            }

            // In the cubic case the new step is at most half the previous one.
            if ( alam_tmp > 0.5*alam )
            {
              alam_tmp = 0.5*alam;
            }
          }
        }
        // The current trial is kept as the second point for the next cubic fit.
        alam2 = alam;
        f2 = f;
        // The step never shrinks below a tenth of the previous one.
        alam = Math.Max( alam_tmp, 0.1*alam );
      }
	}
  }
}
