/*
 * Minimizes a one-variable function using its derivative, starting from two ends and an interior
 * point. These come directly, from a Bracket, or with the interior point from
 * InternalFunctions.FindInteriorPoint. The loop keeps a shrinking interval [lower, upper], the
 * best point x, the second-best w and the previous w in v, each with its function and derivative
 * values. Each pass tries secant steps on the derivative, falls back to halving toward the
 * downhill end, evaluates f and df once at the new point, and updates the interval and history.
 */
using System;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Analysis
{

  [Serializable]
  public class DBrentMinimizer : MinimizerBase, IOneVariableDMinimizer    
  {
    // Constructors

    public DBrentMinimizer() : 
      base( MinimizerBase.DEFAULT_TOLERANCE, MinimizerBase.DEFAULT_MAX_ITER )
    {}

    public DBrentMinimizer( double tolerance ) :
      base( tolerance, MinimizerBase.DEFAULT_MAX_ITER )
    {}

    public DBrentMinimizer( int maxIterations ) :
      base( MinimizerBase.DEFAULT_TOLERANCE, maxIterations )
    {}

    public DBrentMinimizer( double tolerance, int maxIterations ) :
      base( tolerance, maxIterations )
    {}

    private DBrentMinimizer( bool ignore )
    {}


    // Methods

    public override object Clone()
    {
      // Built through the private constructor, whose flag is ignored; the four protected base
      // fields are copied, so the clone also carries the last run's iteration count and error.
      DBrentMinimizer result =
        new DBrentMinimizer( false )
        {
          error_     = error_
        , tolerance_ = tolerance_
        , iter_      = iter_
        , max_       = max_
        };
        
      return result;
    }

    public double Minimize( OneVariableFunction f,
                            OneVariableFunction df,
                            Interval interval )
    {
      return Minimize( f, df, interval.Min, interval.Max );
    }
    
    public double Minimize( OneVariableFunction f,
                            OneVariableFunction df,
                            double a, double c)
    {
      // The interior point comes from InternalFunctions.FindInteriorPoint; the five-argument
      // overload sorts a and c, so either order is accepted.
      return Minimize(
        f,
        df,
        a,
        InternalFunctions.FindInteriorPoint( f, a, c ),
        c
        );
    }
    
    /// <remarks>
    /// The Lower, Interior and Upper values of the bracket are used
    /// as the starting points of the search.
    /// </remarks>
    public double Minimize( Bracket bracket, OneVariableFunction df )
    {
      // df must be the derivative of bracket.Function, because only the function is taken from the
      // bracket.
      return Minimize(
        bracket.Function,
        df,
        bracket.Lower,
        bracket.Interior,
        bracket.Upper
        );
    }
    
    public double Minimize( OneVariableFunction f,
                            OneVariableFunction df,
                            double a,
                            double b,
                            double c )
    {
      bool ok1, ok2;
      double lower, upper, u, v, x, w, d, e, fu, fx, fw, fv, du, dx, dw, dv,
        m, tol1, tol2, d1, d2, u1, u2, olde;

      d = 0.0;
      e = 0.0;
      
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

      // All history points start at b, and e starts at 0, so the first iteration takes a halving
      // step.
      x = w = v = b;

      fx = fw = fv = f.Evaluate( x );

      dx = dw = dv = df.Evaluate( x );

      iter_ = 0;

      m = 0.5 * ( lower + upper );
      error_ = MinimizerBase.CalculateError( lower, upper );
      while ( iter_ < max_ && error_ >= tolerance_ )
      {
        iter_++;
        // Adding double.Epsilon keeps tol1 positive when x is 0.
        tol1 = tolerance_ * Math.Abs( x ) + double.Epsilon;
        tol2 = 2.0 * tol1;
        error_ = MinimizerBase.CalculateError( lower, upper );

        if ( Math.Abs( e ) > tol1 )
        {
          // Starting d1 and d2 at twice the interval width puts u1 and u2 outside the interval, so
          // a secant whose two derivatives are equal is rejected.
          d1 = 2.0 * ( upper - lower );
          d2 = d1;
          if ( dw != dx )
          {
            // Secant step to where the derivative, interpolated linearly between w and x, reaches
            // zero. For example, x = 1, dx = 2, w = 0, dw = -2 gives d1 = -0.5 and u1 = 0.5.
            d1 = ( w - x ) * dx / ( dx - dw );
          }
          if ( dv != dx )
          {
            d2 = ( v - x ) * dx / ( dx - dv );
          }
          u1 = x + d1;
          u2 = x + d2;
          // A trial point is accepted only if it lies strictly inside the interval and moves
          // against the derivative, that is downhill.
          ok1 = ( lower - u1 ) * ( u1 - upper ) > 0.0 && ( dx * d1 ) <= 0.0;
          ok2 = ( lower - u2 ) * ( u2 - upper ) > 0.0 && ( dx * d2 ) <= 0.0;
          olde = e;
          e = d;
          if ( ok1 || ok2 )
          {
            if ( ok1 && ok2 )
            {
              if ( Math.Abs( d1 ) < Math.Abs( d2 ) )
              {
                d = d1;
              }
              else
              {
                d = d2;
              }
            }
            else if ( ok1 )
            {
              d = d1;
            }
            else
            {
              d = d2;
            }
            // A secant step is used only if it is at most half the step before last, which forces
            // steady shrinkage; a larger step is replaced by halving.
            if ( Math.Abs( d ) <= Math.Abs( 0.5 * olde ) )
            {
              u = x + d;
              if ( u - lower < tol2 || upper - u < tol2 )
              {
                d = InternalFunctions.Sign( tol1, m - x );
              }
            }
            else
            {
              // A non-negative derivative means f rises at x, so the step goes half way toward
              // lower.
              if ( dx >= 0.0 )
              {
                e = lower - x;
              }
              else
              {
                e = upper - x;
              }
              d = 0.5 * e;
            }
          }
          else
          {
            if ( dx >= 0.0 )
            {
              e = lower - x;
            }
            else
            {
              e = upper - x;
            }
            d = 0.5 * e;
          }
        }
        else
        {
          if ( dx >= 0.0 )
          {
            e = lower - x;
          }
          else
          {
            e = upper - x;
          }
          d = 0.5 * e;
        }

        if ( Math.Abs( d ) >= tol1 )
        {
          u = x + d;
          fu = f.Evaluate( u );
        }
        else
        {
          // Steps shorter than tol1 are rounded up to tol1. If even that raises f, x is taken as
          // the minimum and the loop stops.
          u = x + InternalFunctions.Sign( tol1, d );
          fu = f.Evaluate( u );
          if ( fu > fx )
          {
            error_ = MinimizerBase.CalculateError( x, u );
            break;
          }
        }

        du = df.Evaluate( u );

        // An improving u becomes the new x, and the old x closes the interval on the side away
        // from u.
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
          fv = fw;
          dv = dw;
          w = x;
          fw = fx;
          dw = dx;
          x = u;
          fx = fu;
          dx = du;
        }
        else
        {
          // A worse u still shrinks the interval on its own side and may replace w or v.
          if ( u < x )
          {
            lower = u;
          }
          else
          {
            upper = u;
          }
  
          if ( fu <= fw || w == x )
          {
            v = w;
            fv = fw;
            dv = dw;
            w = u;
            fw = fu;
            dw = du;
          }
          else if ( fu < fv || v == x || v == w )
          {
            v = u;
            fv = fu;
            dv = du;
          }
        }
      }

      // x is returned whether the loop ended by tolerance, by the tol1 test or by reaching max_.
      return x;                     // Min
    }

  }  
}
