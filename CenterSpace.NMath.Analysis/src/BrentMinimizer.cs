using System;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Analysis
{
/// <summary>Represents a single parameter minimizer using Brent's method.</summary>
/// <remarks><para>
///    <c>BrentMinimizer</c> finds the parameter value x to a single parameter function
///    f such that f is unimodal over a specifed interval [a, c] and is minimized at x.
///    It is guaranteed to find such a value x to within
///    a user specified tolerance or degree of convergence.
/// </para>
///  <para>The method requires that the user provide an initial guess of a midpoint b
///  such that f(b) is less than f(a) and f(c) and a &lt;= b &lt;= c.</para></remarks>
/// <seealso cref="new BrentMinimizer(double, int)"/>
/// <seealso cref="Minimize(OneVariableFunction, double, double, double)"/>
[Serializable]
public class BrentMinimizer : MinimizerBase, IOneVariableMinimizer
{

#region Constructors
    /// <summary>Constructs a Brent minimizer with default tolerance and number of iterations.</summary>
    /// <remarks>The default tolerance is <c>MinimizerBase.DEFAULT_TOLERANCE</c>
    /// and the default number of iterations is <c>MinimizerBase.DEFAULT_MAX_ITER</c>.</remarks>
  public BrentMinimizer() : base( MinimizerBase.DEFAULT_TOLERANCE, MinimizerBase.DEFAULT_MAX_ITER ) {}

  /// <summary>Constructs a Brent minimizer with a user specified tolerance.</summary>
  /// <param name="tolerance">The desired error tolerance.</param>
  /// <remarks>The algorithm terminates when the error is &lt; <paramref name="tolerance"/>.
  /// At that point convergence has been reached.</remarks>
  /// <include file='examples.xml' path='FMath/LeastSquares/OneVariableMinimizers/BrentMinimizerConstructor/*' />
  public BrentMinimizer( double tolerance ) : base( tolerance, MinimizerBase.DEFAULT_MAX_ITER ) {}

  /// <summary>Constructs a Brent minimizer.</summary>
  /// <param name="maxIterations">The maximum number of iterations.</param>
  /// <remarks>The algorithm terminates at whichever of the two conditions is met first:
  /// either <paramref name="maxIterations"/> were completed or convergence is reached
  /// (and therefore the the error is less than <c>MinimizerBase.DEFAULT_TOLERANCE</c>)</remarks>
  ///<include file='examples.xml' path='fmath/LeastSquares/OneVariableMinimizers/BrentMinimizerConstructor/*' />
  public BrentMinimizer( int maxIterations ) : base( MinimizerBase.DEFAULT_TOLERANCE, maxIterations ) {}

  /// <summary> Constructs a Brent minimizer.</summary>
  /// <param name="tolerance">The desired error tolerance.</param>
  /// <param name="maxIterations">The maximum number of iterations.</param>
  /// <remarks>The algorithm terminates at whichever of the three conditions is met first:
  /// either <paramref name="maxIterations"/> were completed or convergence is reached
  /// (and therefore the the error is less than <paramref name="tolerance"/>) or the
  /// error is less than <paramref name="tolerance"/> </remarks>
  ///<include file='examples.xml' path='FMath/LeastSquares/OneVariableMinimizers/BrentMinimizerConstructor/*' />
  public BrentMinimizer( double tolerance, int maxIterations ) :
                                  base( tolerance, maxIterations ) {}

  /// <summary>
  /// Used only by Clone, which sets every inherited field through the initialiser.
  /// </summary>
  private BrentMinimizer( bool ignore ) {}
#endregion Constructors

  /// <summary>Returns a copy of a BrentMinimizer.</summary>
  /// <returns>A copy of a Brent minimizer.</returns>
  /// <remarks><para>A method from <see cref="ICloneable"/>.</para>
  /// <para> Because the minimizer is also
  /// valid as an IOneVariableMinimizer, it may be safer to use the
  /// clone method from <see cref="OneVariableFunctionFitter"/> when
  /// creating clones.
  /// </para> </remarks>
  public override object Clone()
  {
    // Copies all base state including the last error and iteration count, so the clone reports the
    // same results as the source until rerun.
    return new BrentMinimizer( false )
                {
                    error_     = error_,
                    tolerance_ = tolerance_,
                    iter_      = iter_,
                    max_       = max_
                };
  }

  /// <summary>Returns the value of the independent variable which
  /// minimizes the function.</summary>
  /// <param name="f">The function to be optimized</param>
  /// <param name="interval">The interval on which the function is to be minimized.</param>
  /// <returns>The value of the independent variable which minimizes the function to within
  /// the required degree of convergence.</returns>
  /// <remarks> This method determines the minima of a single valued, one-dimensional
  /// function, using Brent's method. Unlike
  /// other minimization methods that require the first (and in some cases the
  /// second) derivative, Brent's method makes no use of the derivative.</remarks>
  /// <seealso cref="Minimize(OneVariableFunction, double, double)"/>
  /// <seealso cref="Minimize(OneVariableFunction, double, double, double)"/>
  /// <seealso cref="new BrentMinimizer(double, int)"/>
  public double Minimize( OneVariableFunction f, Interval interval )
  {
    return Minimize( f, interval.Min, interval.Max );
  }



  /// <summary>Returns the value of the independent variable which
  /// minimizes the function.</summary>
  /// <param name="f">The function to be optimized.</param>
  /// <param name="a">The lower end of the interval which is to be minimized over.</param>
  /// <param name="c">The upper end of the interval which is to be minimized over.</param>
  /// <remarks> This method determines the minima of a single valued, one-dimensional
  /// function, using Brent's method. Unlike
  /// other minimization methods that require the first (and in some cases the
  /// second) derivative, Brent's method makes no use of the derivative.</remarks>
  /// <returns>The value of the independent variable which minimizes the function
  /// within the required degree of convergence.</returns>
  /// <seealso cref="Minimize(OneVariableFunction, Interval)"/>
  /// <seealso cref="Minimize(OneVariableFunction, double, double, double)"/>
  /// <seealso cref="new BrentMinimizer(double, int)"/>
  /// <seealso cref="OneVariableFunction"/>
  /// <seealso cref="OneVariableFunction.Evaluate"/>
  /// <seealso cref="NMath.Analysis.BrentMinimizer.MaxIterations"/>
  /// <seealso cref="NMath.Analysis.BrentMinimizer.Tolerance"/>
  ///  <include file='examples.xml' path='FMath/LeastSquares/OneVariableMinimizers/BrentMethod/*' />
  public double Minimize( OneVariableFunction f, double a, double c )
  {
    // FindInteriorPoint throws when no point below both endpoint values is found, so this overload
    // fails on monotone intervals.
    return Minimize( f, a, InternalFunctions.FindInteriorPoint( f, a, c ), c );
  }

  /// <summary>Returns the value of the independent variable which
  ///minimizes the function.</summary>
  /// <param name="bracket">An initial bracket.</param>
  /// <remarks> This method determines the minima of a single valued objective function, using
  /// Brent's method. Unlike other minimization methods that require the first (and in some
  /// cases the second) derivative, Brent's method makes no use of the derivative.</remarks>
  /// <returns>The value of the independent variable which minimizes the objective function
  /// within the required degree of convergence.</returns>
  /// <exception cref="InvalidArgumentException"> If the wrong relationship between lower
  /// interior and upper is found in the bracket and precise references where possible.</exception>
  /// <include file='examples.xml' path='fmath/LeastSquares/OneVariableMinimizers/BrentMethod/*' />
  public double Minimize( Bracket bracket )
  {
      return Minimize( bracket.Function,
                       bracket.Lower, bracket.Interior, bracket.Upper );
  }


  /// <summary>Returns the value of the independent variable which
  /// minimizes the function.</summary>
  /// <param name="f">The function to be optimized.</param>
  /// <param name="a">The lower end of the interval that is to be minimized over.</param>
  /// <param name="b">The midpoint of the interval that is to be minimized over,
  /// a &lt;= b &lt;= c.</param>
  /// <param name="c">The upper end of the interval which is to be minimized over.</param>
  /// <remarks> A good choice for abscissa b is the value which gives the minima of some
  /// approximation to the function on the interval [a, c].</remarks>
  /// <returns>The value of the independent variable which minimizes the function.</returns>
  /// <seealso cref="Minimize(OneVariableFunction, Interval)"/>
  /// <seealso cref="Minimize(OneVariableFunction, double, double)"/>
  /// <seealso cref="new BrentMinimizer(double, int)"/>
  public double Minimize( OneVariableFunction f, double a, double b, double c )
  {
    // pseudo translation of brent.c from "Numerical Recipes in C"
    double e = 0.0;
    double lower, upper, d = 0.0, x, w, v, u, tol1, tol2, xm;
    double fx, fu, fv, fw;
    // Endpoints may be given in either order; they are sorted into lower and upper.
    if ( a < c )
    {
        lower = a;
        upper = c;
    }
    else
    {
        lower = c;
        upper = a;
    }

    // x holds the best point so far, w the second best and v the previous value of w; all start at
    // the caller's midpoint b, which is not checked to lie inside the interval.
    x = w = v = b;
    fx = fw = fv = f.Evaluate( x );
    iter_ = 0;
    xm = 0.5 * ( lower + upper );

    while ( iter_ < max_ )
    {
      iter_++;
      // Tolerance is relative to |x|; double.Epsilon keeps it positive at x = 0 but is far too
      // small to give a useful absolute tolerance there.
      tol1 = tolerance_ * Math.Abs( x ) + double.Epsilon;
      tol2 = 2.0 * tol1;
      // Stops when the bracket around x is within about 4*tol1: for lower 0, upper 1, x = 0.5 this
      // needs tol1 of at least 0.25.
      if ( Math.Abs( x - xm ) <= tol2 - 0.5 * ( upper - lower ) )
      {
        break;
      }

      // A parabolic step is tried only if the step before last was larger than tol1, so steps must
      // keep shrinking for interpolation to continue.
      if ( Math.Abs( e ) > tol1 )
      {
        // Parabola through (x,fx), (w,fw), (v,fv); its minimum lies at x + p/q after the sign fix
        // below.
        double r = ( x - w ) * ( fx - fv );
        double q = ( x - v ) * ( fx - fw );
        double p = ( x - v ) * q - ( x - w ) * r;
        q = 2.0 * ( q - r );
        if ( q > 0.0 )
        {
          p = -p;
        }

        q = Math.Abs( q );
        double tmp = e;
        e = d;
        // The parabolic step is rejected if it is not less than half the step before last or
        // leaves the bracket; a golden-section step into the larger part is taken instead.
        if ( ( Math.Abs( p ) >= Math.Abs( 0.5 * q * tmp ) ) ||
             ( p <= q * ( lower - x ) ) ||
             ( p >= q * ( upper - x ) ) )
        {
          if ( x >= xm )
          {
            e = lower - x;
          }
          else
          {
            e = upper - x;
          }
          d = InternalFunctions.CGOLD * e;
        }
        else
        {
          d = p / q;
          u = x + d;
          // Keeps the trial point at least tol2 away from either end of the bracket by stepping
          // tol1 toward the middle.
          if ( ( u - lower ) < tol2 || ( upper - u ) < tol2 )
          {
            d = InternalFunctions.Sign( tol1, ( xm - x ) );
          }
        }
      }
      else
      {
        if ( x >= xm )
        {
          e = lower - x;
        }
        else
        {
          e = upper - x;
        }
        // Golden-section step: CGOLD (about 0.382) of the way into the larger subinterval.
        d = InternalFunctions.CGOLD * e;
      }

      if ( Math.Abs( d ) >= tol2 )
      {
        u = x + d;
      }
      else
      {
        // Steps smaller than tol1 are never evaluated, so the function is never sampled twice at
        // nearly the same point.
        u = x + InternalFunctions.Sign( tol1 - double.Epsilon, d );
      }
      fu = f.Evaluate( u );
      // On a tie (fu == fx) the new point becomes the best point, and the bracket shrinks on the
      // side away from it.
      if ( fu <= fx )
      {
        if ( u >= x )
        {
          lower = x;
        }
        else
        {
          upper = x;
        }
        v = w;
        w = x;
        x = u;
        fv = fw;
        fw = fx;
        fx = fu;
      }
      else
      {
        if ( u < x )
        {
          lower = u;
        }
        else
        {
          upper = u;
        }

        // Bookkeeping keeps w and v as the next-best distinct points for the next parabolic fit.
        if ( ( fu <= fw ) || ( w == x )  )
        {
          v = w;
          w = u;
          fv = fw;
          fw = fu;
        }
        else
        {
          if ( ( fu <= fv ) || ( v == x ) || ( v == w ) )
          {
            v = u;
            fv = fu;
          }
        }
      }
      xm = 0.5 * ( lower + upper );
    }

    // Divides by |x|, so a minimum at exactly 0 gives an infinite or NaN error.
    error_ = ( (Math.Abs( x - xm ) + 0.5 * ( upper - lower ) ) / 2.0 - double.Epsilon )  / Math.Abs( x );
    return x;
  }

}
}
