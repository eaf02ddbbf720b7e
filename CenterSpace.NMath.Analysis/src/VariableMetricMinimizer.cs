/*
 * Quasi-Newton minimization of a multivariable function, given one partial-derivative function per
 * coordinate. Starting from the identity matrix H, each iteration line-searches along -H·g and
 * stops when the step or the scaled gradient is small. Otherwise it updates H from the step and
 * the gradient change, so H acts as an inverse Hessian approximation, exposed through Hessian.
 */
using System;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Analysis
{

  [Serializable]
  public class VariableMetricMinimizer : 
    MinimizerBase, IMultiVariableDMinimizer, ICloneable
  {
    // Class Constants

    private static double STEP_MAX = 100.0;
    /// <summary>
    /// Threshold for the step-size stopping test; it is so close to zero that the test only stops
    /// when the line search barely moves x.
    /// </summary>
    private static double TOL_X = 2e-323;

    // Instance Fields

    private DoubleMatrix hessian_;
    
    // Constructors

    public VariableMetricMinimizer() : 
      base( MinimizerBase.DEFAULT_TOLERANCE, MinimizerBase.DEFAULT_MAX_ITER )
    {}

    public VariableMetricMinimizer( double tolerance ) :
      base( tolerance, MinimizerBase.DEFAULT_MAX_ITER )
    {}

    public VariableMetricMinimizer( int maxIterations ) :
      base( MinimizerBase.DEFAULT_TOLERANCE, maxIterations )
    {}

    public VariableMetricMinimizer( double tolerance, int maxIterations ) :
      base( tolerance, maxIterations )
    {}

    private VariableMetricMinimizer( bool ignore )
    {}


    // Properties

    public DoubleMatrix Hessian
    {
      // Null until Minimize has run; Clone does not copy it.
      get { return hessian_; }
    }

    // Methods

    public override object Clone()
    {
      VariableMetricMinimizer result =
        new VariableMetricMinimizer( false )
        {
          error_     = error_
        , tolerance_ = tolerance_
        , iter_      = iter_
        , max_       = max_
        };
        
      return result;
    }

    /// <summary>
    /// Minimizes the provided function.
    /// </summary>
    public DoubleVector Minimize( MultiVariableFunction f,
                                  MultiVariableFunction[] df,
                                  DoubleVector x )
    {
      // df needs one entry per coordinate of x, because the loops index df by coordinate.
      int i, j, n = x.Length;
      double den, fp, stepMax, sum, temp, test, fa, a2, g, gdg, fad, sumg, sumdg;
      DoubleVector p = new DoubleVector( n );
      DoubleVector dgg = new DoubleVector( n );
      DoubleVector g1 = new DoubleVector( n );
      // H is reset to the identity on every call, so the first search direction is plain steepest
      // descent.
      hessian_ = new DoubleMatrix( n, n );
      hessian_.Diagonal().Set( Slice.All, 1.0 );
      DoubleVector xi = new DoubleVector( n );
      DoubleVector hdg = new DoubleVector( n );

      error_ = double.MaxValue;
      iter_ = 0;
      fp = f.Evaluate( x );
      for( i = 0; i < df.Length; i++ )
      {
        g1[i] = df[i].Evaluate( x );
      }

      gdg = 0.0;
      hdg = -g1;
      sumg = NMathFunctions.Sum( x * x );
      // Caps the line-search step. For example, x = (3, 4) and n = 2 give 100 * max(5, 2) = 500.
      stepMax = STEP_MAX * Math.Max( Math.Sqrt( sumg ), n );
      while( iter_ < max_ )
      {
        iter_++;
        fa = InternalFunctions.LineSearch( x, fp, g1, hdg, ref xi, stepMax, f );
        fp = fa;
        // From here hdg holds the step actually taken rather than the search direction.
        hdg = xi - x;
        x = xi;
        sum = 0.0;
        for( j = 0; j < x.Length; j++ )
        {
          // Relative change per coordinate; a |x| below 1 is treated as 1, so small coordinates
          // use the absolute change.
          temp = Math.Abs( hdg[j] ) / Math.Max( Math.Abs( x[j] ), 1.0 );
          if( temp > sum )
          {
            sum = temp;
          }
        }

        error_ = sum;
        if( sum < TOL_X )
        {
          break;
        }

        // The old gradient is kept in p so that the gradient change can be formed after
        // re-evaluation.
        p = (DoubleVector)g1.Clone();
        for( i = 0; i < x.Length; i++ )
        {
          g1[i] = df[i].Evaluate( x );
        }

        sum = 0.0;
        // The gradient is scaled by coordinate size and by max(f, 1), making this test relative.
        den = Math.Max( fa, 1.0 );
        for( i = 0; i < x.Length; i++ )
        {
          temp = Math.Abs( g1[i] ) *
            Math.Max( Math.Abs( x[i] ), 1.0 ) / den;
          if( temp > sum )
          {
            sum = temp;
          }
        }

        error_ = sum;
        if( sum < tolerance_ )
        {
          break;
        }

        p = g1 - p;
        for( i = 0; i < dgg.Length; i++ )
        {
          dgg[i] = 0.0;
          for( j = 0; j < p.Length; j++ )
          {
            dgg[i] = dgg[i] + hessian_[i, j] * p[j];
          }
        }

        // g is the squared step length, sumdg the squared gradient change, a2 = dg·H·dg and gdg =
        // dg·step.
        g = NMathFunctions.Sum( hdg * hdg );
        sumdg = NMathFunctions.Sum( p * p );
        a2 = NMathFunctions.Sum( p * dgg );
        gdg = NMathFunctions.Sum( p * hdg );
        // The update runs only when the curvature term is large enough relative to the step and
        // gradient-change sizes, by machine precision; otherwise the current matrix is kept.
        test = gdg * gdg - 2.220446049250313e-16 * sumdg * g;
        if( test > 0.0 )
        {
          gdg = 1.0 / gdg;
          fad = 1.0 / a2;
          p = gdg * hdg - fad * dgg;
          for( i = 0; i < hdg.Length; i++ )
          {
            for( j = 0; j < hdg.Length; j++ )
            {
              // Adds s·sT/(s·y) - (Hy)(Hy)T/(y·Hy) + (y·Hy)·u·uT, where s is the step, y the
              // gradient change and u the vector p.
              hessian_[i, j] =
                hessian_[i, j] + (
                  gdg * hdg[i] * hdg[j]
                  - fad * dgg[i] * dgg[j] + a2 * p[i] * p[j]
                );
            }
          }
        }

        // New search direction -H·g, built from the updated matrix and the new gradient.
        for( i = 0; i < hdg.Length; i++ )
        {
          hdg[i] = 0.0;
          for( j = 0; j < hdg.Length; j++ )
          {
            hdg[i] = hdg[i] - hessian_[i, j] * g1[j];
          }
        }
      }

      // Returned after convergence or after max_ iterations; error_ holds the last test value.
      return x;
    }
    
  }  

}
