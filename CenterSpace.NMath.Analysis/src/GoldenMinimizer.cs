/*
 * Golden-section search for a minimum of a one-variable function, starting from two ends and an
 * interior point. These come directly, from a Bracket, or with the interior point from
 * InternalFunctions.FindInteriorPoint. Two interior probes x1 and x2 split [x0, x3]. Each
 * iteration discards the end segment beyond the higher probe and evaluates f once at a new probe.
 */
using System;
using CenterSpace.NMath.Core;


namespace CenterSpace.NMath.Analysis
{

  [Serializable]
  public class GoldenMinimizer : MinimizerBase, IOneVariableMinimizer, ICloneable
  {
    // Constructors

    public GoldenMinimizer() : 
      base( MinimizerBase.DEFAULT_TOLERANCE, MinimizerBase.DEFAULT_MAX_ITER )
    {}

    public GoldenMinimizer( double tolerance ) :
      base( tolerance, MinimizerBase.DEFAULT_MAX_ITER )
    {}

    public GoldenMinimizer( int maxIterations ) :
      base( MinimizerBase.DEFAULT_TOLERANCE, maxIterations )
    {}

    public GoldenMinimizer( double tolerance, int maxIterations ) :
      base( tolerance, maxIterations )
    {}

    private GoldenMinimizer( bool ignore )
    {}


    // Methods

    public override object Clone()
    {
      GoldenMinimizer result =
        new GoldenMinimizer( false )
        {
          error_     = error_
        , tolerance_ = tolerance_
        , iter_      = iter_
        , max_       = max_
        };
        
      return result;
    }

    public double Minimize( OneVariableFunction f, Interval interval )
    {
      return Minimize( f, interval.Min, interval.Max );
    }
    
    public double Minimize( OneVariableFunction f, double a, double c )
    {
      return Minimize(
        f,
        a,
        InternalFunctions.FindInteriorPoint( f, a, c ),
        c
        );
    }

    /// <remarks>
    /// The Lower, Interior and Upper values of the bracket are used
    /// as the starting points of the search.
    /// </remarks>
    public double Minimize( Bracket bracket )
    {
      return Minimize(
        bracket.Function,
        bracket.Lower,
        bracket.Interior,
        bracket.Upper
        );
    }
    
    public double Minimize( OneVariableFunction f,
                            double a, double b, double c )
    {
      double temp, u;

      // The ends are sorted so that a < c; b is not checked to lie between them.
      if ( a > c )
      {
        temp = a;
        a = c;
        c = temp;
      }
  
      double x0 = a;
      double x3 = c;
      
      double x1, x2;
      // The second probe goes into the larger segment around b. For example, a = 0, b = 1, c = 4
      // keeps x1 = 1 and places x2 between 1 and 4.
      if ( ( c - b ) > ( b - a ) )
      {
        x1 = b;
        x2 = b + InternalFunctions.CGOLD*( c - b );
      }
      else
      {
        x1 = b - InternalFunctions.CGOLD*( b - a );
        x2 = b;
      }
  
  
      double f1 = f.Evaluate( x1 );
      double f2 = f.Evaluate( x2 );

      iter_ = 1;
      // The error is the interval width divided by |x1| + |x2|, so the tolerance is relative.
      error_ = Math.Abs( x3 - x0 ) / ( Math.Abs( x1 ) + Math.Abs( x2 ) );
      while ( iter_ < max_ && error_ > tolerance_ )
      {
        // If f2 < f1, [x0, x1] is dropped and the old x2 and f2 are reused as x1 and f1, so only
        // one new evaluation is needed.
        if ( f2 < f1 )
        {                           //One possible outcome
          x0 = x1;
          x1 = x2;
          x2 = InternalFunctions.RGOLD*x1 + InternalFunctions.CGOLD*x3;
          f1 = f2;
          f2 = f.Evaluate( x2 );
        }
        else
        {                           //The other outcome
          // Otherwise [x2, x3] is dropped and the old x1 is reused as x2.
          x3 = x2;
          x2 = x1;
          x1 = InternalFunctions.RGOLD*x2 + InternalFunctions.CGOLD*x0;
          f2 = f1;
          f1 = f.Evaluate( x1 );
        }

        iter_++;
        error_ = Math.Abs( x3 - x0 ) / ( Math.Abs( x1 ) + Math.Abs( x2 ) );
      }

      // The result is the lower of the two latest probes, never x0 or x3.
      if ( f1 < f2 )
      {                              //Output the best of the two
        u = x1;                    //most recent function evaluations
      }
      else
      {
        u = x2;
      }

      return u;
    }

  }  
}
