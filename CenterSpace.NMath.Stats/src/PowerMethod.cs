/*
 * Finds the dominant eigenvalue and eigenvector of a square matrix by repeated multiplication.
 * Settings come from the constructors or the validated properties, CalculateDominantEigenvector
 * runs the iteration, and the result, status, message and iteration count stay in fields that the
 * read-only properties expose until the next run.
 */
using System;
using CenterSpace.NMath.Core;

// A couple of textbooks on numerical linear algebra define the power
// method with no convergence criteria at all - they just loop a
// fixed number of times. We'll be a little more industrial
// strength, we define
//   e_i = ||x_i - x_{i-1}||, each x_i scaled by its largest-magnitude element,
// and stop the algorithm when e_i < tolerance or i > max_iterations.

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// Solver for dominant eigenvector problems.
  /// </summary>
  public class PowerMethod
  {
    /// <summary>
    /// Public mutable statics: changing them alters the settings of instances constructed
    /// afterwards.
    /// </summary>
    public static double DEFAULT_TOLERANCE = 1e-8;
    public static int DEFAULT_MAX_ITERATIONS = 1000;

    public PowerMethod()
    {
      tolerance_ = DEFAULT_TOLERANCE;
      maxIterations_ = DEFAULT_MAX_ITERATIONS;
    }

    /// <summary>
    /// Constructors store the values directly; only the property setters reject non-positive ones.
    /// </summary>
    public PowerMethod( double tolerance, int maxIterations )
    {
      tolerance_ = tolerance;
      maxIterations_ = maxIterations;
    }

    public PowerMethod( double tolerance )
    {
      tolerance_ = tolerance;
      maxIterations_ = DEFAULT_MAX_ITERATIONS;
    }

    public PowerMethod( int maxIterations )
    {
      maxIterations_ = maxIterations;
      tolerance_ = DEFAULT_TOLERANCE;
    }

    #region Properties

    public double Tolerance
    {
      get
      {
        return tolerance_;
      }
      set
      {
        if( value <= 0 )
          throw new InvalidArgumentException( "Tolerance must be positive" );

        tolerance_ = value;
      }
    }

    public int MaxIterations
    {
      get
      {
        return maxIterations_;
      }
      set
      {
        if( value <= 0 )
          throw new InvalidArgumentException( "Max Iterations must be positive" );

        maxIterations_ = value;
      }
    }

    public DoubleVector DominantEigenvector
    {
      get
      {
        return dominantEigenvector_;
      }
    }

    public double DominantEigenvalue
    {
      get
      {
        return dominantEigenvalue_;
      }
    }

    public bool IsGood
    {
      get
      {
        return isGood_;
      }
    }

    public string Message
    {
      get
      {
        return message_;
      }
    }

    public int NumIterations
    {
      get
      {
        return numIterations_;
      }
    }

    #endregion

    public bool CalculateDominantEigenvector( DoubleMatrix A )
    {
      if( A.Rows != A.Cols )
        throw new InvalidArgumentException( "Matrix must be square for power method" );

      isGood_ = true;
      message_ = "Success";

      // Starts from the all-ones vector; each pass writes the product into dominantEigenvector_.
      DoubleVector x = new DoubleVector( A.Rows, 1 );
      dominantEigenvector_ = new DoubleVector( A.Rows );
      Slice sl = new Slice( 0, x.Length );

      numIterations_ = 0;
      double dif = 0;

      while( true )
      {

        // The check uses >, so up to maxIterations_ + 1 products are formed before giving up with
        // IsGood false.
        if( numIterations_ > maxIterations_ )
        {
          string msg = "Did not converge after " + numIterations_
            + " iterations with tol = " + tolerance_ + ". Error = " + dif
            + ", ||x|| = " + x.TwoNorm();

          if( isGood_ )
          {
            // First failure
            isGood_ = false;
            message_ = msg;
          }
          else
          {
            message_ += "\n"; message_ += msg;
          }
          break;
        }
        PLSFunctions.Product( A, x, dominantEigenvector_ );

        // Normalizes so the largest-magnitude entry is exactly 1; that entry's signed value before
        // scaling is the eigenvalue estimate, since at convergence A x = lambda x with that entry
        // of x equal to 1. For A = [[2,0],[0,1]]: (1,1) gives (2,1), lambda 2, scaled (1,0.5); the
        // next pass gives (1,0.25), so the error halves each pass and drops below 1e-8 after 27
        // passes.
        int maxIndex = NMathFunctions.MaxAbsIndex( dominantEigenvector_ );
        dominantEigenvalue_ = dominantEigenvector_[ maxIndex ];
        dominantEigenvector_.Scale( 1 / dominantEigenvalue_ );

        dif = PLSFunctions.EuclideanDistance( x, dominantEigenvector_ );
        if( dif < tolerance_ )
        {
          break;
        }
        x[ sl ] = dominantEigenvector_;
        numIterations_++;
      }

      // A zero product makes the scale factor infinite and yields NaN entries; this check then
      // overrides any earlier message.
      if( HasNan( dominantEigenvector_ ) )
      {
        message_ = "NaN's in eigenvector";
        isGood_ = false;
      }

      return isGood_;
    }

    #region Helper methods

    static private bool HasNan( DoubleVector v )
    {
      for( int i = 0; i < v.Length; i++ )
      {
        if( Double.IsNaN( v[ i ] ) ) return true;
      }
      return false;
    }

    #endregion

    #region Instance variables

    private double tolerance_;
    private int maxIterations_;

    private DoubleVector dominantEigenvector_;
    private double dominantEigenvalue_;
    private bool isGood_;
    private int numIterations_;
    private string message_;

    #endregion
  }
}
