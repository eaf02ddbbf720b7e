/*
 * Numeric helpers shared across the statistics code: parsing of missing-value tokens, tolerance
 * tests, small math utilities, log-factorial, log-gamma and log-beta, incomplete gamma and beta
 * functions, a cubic solver, a Kolmogorov-Smirnov tail sum, piecewise-linear interpolation and
 * Givens rotations. All members are static. GammaIncomplete and BetaIncomplete each choose between
 * private series or continued-fraction helpers, and those helpers rely on LogGamma, EPS, FPMIN and
 * MAXITER. LogFactorial keeps a static cache, factList, that grows across calls. The string
 * overloads read their default formats from StatsSettings.
 */
using System;
using CenterSpace.NMath.Core;


#pragma warning disable 1591

namespace CenterSpace.NMath.Stats
{
  internal class Numerics
  {
    /// <summary>
    /// Absolute tolerance used by IsVirtualZero and IsVirtuallyEqual, and through them by
    /// IsVirtualOne, IsOrthogonal and IsOrthonormal; the comparisons are inclusive, so a difference
    /// of exactly 1e-10 still counts.
    /// </summary>
    internal static readonly double VirtualZero = 1.0E-10;
    internal static readonly double CloseToZero = 1.0E-5;

    // Risky Helper Functions

    internal static double Convert( String str )
    {
      // The listed tokens become NaN so that missing-data markers survive parsing; NA and N/A
      // match in any case through ToUpper. A null string passes the equality tests and then fails
      // on ToUpper.
      if ( str == "" || str == "?" || str.ToUpper() == "NA" ||
        str.ToUpper() == "N/A" || str == "." || str == "?" )
      {
        return Double.NaN;
      }
      // Any other text goes to Double.Parse under the current culture, which throws on text it
      // cannot read.
      return Double.Parse( str );
    }

    /// <summary>
    /// NaN and both infinities count as missing, so any non-finite value is treated the same way.
    /// </summary>
    internal static bool IsMissing( double d )
    {
      if ( Double.IsNaN( d ) )
      {
        return true;
      }
      if ( Double.IsPositiveInfinity( d ) )
      {
        return true;
      }
      if ( Double.IsNegativeInfinity( d ) )
      {
        return true;
      }
      return false;
    }

    internal static bool IsVirtualZero( double d )
    {
      return ( Math.Abs( d ) <= VirtualZero );
    }

    internal static bool IsVirtuallyEqual( double d1, double d2 )
    {
      return ( Math.Abs( d1 - d2 ) <= VirtualZero );
    }

    // Math Helpers

    internal static double NRSign( double x, double y )
    {
      // Returns x with its sign flipped when y is negative, not the magnitude of x: NRSign(-2, 1)
      // gives -2 and NRSign(2, -1) gives -2. A zero y counts as nonnegative.
      return y >= 0.0 ? x : -x;
    }

    internal static double Hypotenuse( double a, double b )
    {
      if ( Double.IsNaN( a ) || Double.IsNaN( b ) )
      {
        return double.NaN;
      }

      // Dividing by the larger magnitude keeps r at most 1, so neither input is squared directly
      // and large values do not overflow. For a = 3, b = 4 the second branch gives r = 0.75 and 4
      // * sqrt(1.5625) = 5.
      if ( Math.Abs( a ) > Math.Abs( b ) )
      {
        double r = b / a;
        return Math.Abs( a ) * Math.Sqrt( 1.0 + r * r );
      }
      else if ( b != 0.0 )
      {

        double r = a / b;
        return Math.Abs( b ) * Math.Sqrt( 1.0 + r * r );
      }
      else
      {
        // Reached only when both inputs are zero, since b is zero and |a| is not larger than |b|.
        return 0.0;
      }
    }

    /// <summary>
    /// Counts right shifts until i reaches zero, which is the bit length of a positive i: Bit(5)
    /// shifts through 2 and 1 to 0 and returns 3. Zero and negative inputs return 0.
    /// </summary>
    internal static int Bit( int i )
    {
      int j = 0;
      while ( i > 0 )
      {
        i >>= 1;
        j++;
      }
      return j;
    }

    internal static int Kronecker( int i, int j )
    {
      return ( i == j ) ? 1 : 0;
    }

    internal static bool BetweenZeroOne( double d )
    {
      return ( d >= 0.0 && d <= 1.0 );
    }

    internal static double LogOfSum( double[] valueList, int maxIndex )
    {
      // Log-sum-exp: each term is shifted by the value at maxIndex before it is exponentiated, so
      // large logs do not overflow, and negative-infinity entries are skipped. For logs 0 and ln 3
      // with maxIndex on ln 3, sum = 1/3 + 1 and the result is ln 3 + ln(4/3) = ln 4.
      double sum = 0.0;
      for ( int i = 0; i < valueList.Length; i++ )
      {
        if ( !Double.IsNegativeInfinity( valueList[i] ) )
          sum += Math.Exp( valueList[i] - valueList[maxIndex] );
      }
      // When the other terms add nothing, the sum stays at 1 and the maximum is returned as it is.
      if ( sum <= 1.0 )
        return valueList[maxIndex];

      return valueList[maxIndex] + Math.Log( sum );
    }

    internal static double LogOfSum( double logA, double logB )
    {
      double[] valueList = new double[2];
      valueList[0] = logA;
      valueList[1] = logB;
      // Passes the index of the larger argument, because the array overload expects maxIndex to
      // point at the maximum.
      return Numerics.LogOfSum( valueList, Math.Max( logA, logB ) == logA ? 0 : 1 );
    }

    /// <summary>
    /// Only 0/0 is intercepted, and it yields 0; any other zero denominator gives the IEEE result,
    /// an infinity or NaN.
    /// </summary>
    internal static double SafeDivide( double nom, double dnom )
    {
      // no division by zero check - see NRC 5.4

      if ( nom == 0.0 && dnom == 0.0 )
      {
        return 0.0;
      }
      else
      {
        return nom / dnom;
      }
    }

    internal static void Swap( ref int i1, ref int i2 )
    {
      int temp = i2;
      i2 = i1;
      i1 = temp;
    }

    internal static void Swap( ref double d1, ref double d2 )
    {
      double temp = d2;
      d2 = d1;
      d1 = temp;
    }

    internal static void Sort( ref int i1, ref int i2 )
    {
      if ( i1 > i2 )
        Swap( ref i1, ref i2 );
    }

    internal static void Sort( ref double d1, ref double d2 )
    {
      if ( d1 > d2 )
        Swap( ref d1, ref d2 );
    }

    internal static double Square( double x )
    {
      return x * x;
    }

    internal static double Cubic( double x )
    {
      return x * x * x;
    }

    internal static double FixPrecision( double d, int precision )
    {
      // A negative precision leaves the value unrounded.
      if ( precision < 0 )
        return d;
      else
        return Math.Round( d, precision );
    }

    internal static string ToString( int i, string format )
    {
      return i.ToString( format );
    }

    /// <summary>
    /// The overloads without a format fall back to StatsSettings.IntegerFormat or
    /// StatsSettings.NumericFormat.
    /// </summary>
    internal static string ToString( int i )
    {
      return Numerics.ToString( i, StatsSettings.IntegerFormat );
    }

    internal static string ToString( double d, string format )
    {
      return d.ToString( format );
    }

    internal static string ToString( double d )
    {
      return Numerics.ToString( d, StatsSettings.NumericFormat );
    }

    /// <summary>
    /// Rotates the point clockwise by degree: it converts to polar form, subtracts the angle, wraps
    /// theta back into [-180, 180] and converts back. Rotating (1, 0) by 90 gives theta = -90,
    /// which is about (0, -1). Angles beyond plus or minus 360 throw.
    /// </summary>
    internal static DoublePair Rotate( DoublePair dp, double degree )
    {
      if ( degree > 360 || degree < -360 )
      {
        throw new ArgumentException( "Invalid argments for Numerics.Rotate!" );
      }
      if ( degree == 0 )
      {
        return dp;
      }

      double r2d = 180.0 / Math.PI;

      double len = Math.Sqrt( dp.First * dp.First + dp.Second * dp.Second );
      double theta = Math.Atan2( dp.Second, dp.First ) * r2d;
      theta = theta - degree;
      if ( theta < -180 ) theta = theta + 360;
      else if ( theta > 180 ) theta = theta - 360;

      return new DoublePair( Math.Cos( theta / r2d ) * len,
        Math.Sin( theta / r2d ) * len );
    }

    // To avoid the repetative calls Math.Log(i) on the same i in LogFactorial(),
    // we maintain a small list of previously computed log factorials.
    private static DoubleList factList = new DoubleList();

    internal static readonly double Log2 = Math.Log( 2.0 );

    /// <summary>
    /// Values from 100 up use Stirling's approximation with a 1/(12x) correction. Smaller values
    /// come from factList, where entry i holds ln(i!); the list is extended on demand by adding
    /// ln(i) to the previous entry. Calling LogFactorial(3) on an empty list stores 0, 0, ln 2 and
    /// ln 6.
    /// </summary>
    internal static double LogFactorial( int x )
    {
      if ( x >= 100 )
      {
        // Stirling's formula
        return x * Math.Log( ( double )x ) - x + 0.5 * Math.Log( 2 * x * Math.PI ) + 1.0 / ( 12 * x );
      }

      if ( factList.Count > x )
      {
        return ( double )factList[x];
      }

      // Seeds ln(0!) = 0 so the recurrence below always has a previous entry to build on.
      if ( factList.Count == 0 )
      {
        factList.Add( 0.0 );
      }

      for ( int i = factList.Count; i <= x; i++ )
      {
        factList.Add( ( double )factList[i - 1] + Math.Log( ( double )i ) );
      }
      return ( double )factList[x];
    }

    /// <summary>
    /// Works in logs so the intermediate factorials cannot overflow. For example, n = 5, k = 2
    /// gives ln 120 - ln 2 - ln 6 = ln 10.
    /// </summary>
    internal static double LogBinomial( int n, int k )
    {
      return LogFactorial( n ) - LogFactorial( k ) - LogFactorial( n - k );
    }

    internal static bool IsVirtualOne( double d )
    {
      return ( IsVirtuallyEqual( d, 1.0 ) );
    }

    internal static bool IsOrthogonal( double d1, double d2 )
    {
      return ( IsVirtualZero( d1 * d2 ) );
    }

    internal static bool IsOrthonormal( double d1, double d2 )
    {
      return ( IsVirtualOne( d1 * d2 ) );
    }

    /// <summary>
    /// Relative convergence tolerance shared by GammaSeries, GammaCF and BetaCF.
    /// </summary>
    internal static double EPS = 2.220446E-16; // DBL_EPSILON in float.h

    // Coefficients of the series used by LogGamma()
    private static readonly double[] LG_COEFF = new double[6] { 76.18009172947146,-86.50532032941678, 24.01409824083091,
                                                                -1.231739572450155,0.001208650973866179,-0.000005395239384953 };

    // This implementation is copied from 
    // http://www.library.cornell.edu/nr/cbookcpdf/c6-1.pdf
    internal static double LogGamma( double d )
    {
      // NaN returns at once. Otherwise the code adds LG_COEFF[i] / y for y = x+1 through x+6 and
      // combines that sum with the shifted logarithmic term tmp.
      if ( Double.IsNaN( d ) )
        return Double.NaN;

      double x = d;
      double sum = 1.000000000190015;
      double y;

      y = x;
      double tmp = x + 5.5;
      tmp -= (x + 0.5) * Math.Log(tmp);
      for (int i = 0; i <= 5; i++)
        sum += LG_COEFF[i] / ++y;

      return -tmp + Math.Log(2.5066282746310007 * sum / x);
    }

    internal static double LogBeta( double a, double b )
    {
      return LogGamma( a ) + LogGamma( b ) - LogGamma( a + b );
    }

    internal static double Erfc( double x )
    {
      if ( Double.IsNaN( x ) )
      {
        return Double.NaN;
      }

      // The approximation is evaluated on |x|. A negative x then uses the reflection erfc(-y) = 2
      // - erfc(y) at the end.
      double y = Math.Abs( x );
      double t = 1.0 / ( 1.0 + 0.5 * y );
      double ans = t * Math.Exp( -y * y - 1.26551223 +
        t * ( 1.00002368 + t * ( 0.37409196 + t * ( 0.09678418 + t * ( -0.18628806 +
        t * ( 0.27886807 + t * ( -1.13520398 + t * ( 1.48851587 + t * ( -0.82215223 +
        t * 0.17087277 ) ) ) ) ) ) ) ) );
      if ( x >= 0.0 )
      {
        return ans;
      }
      return 2.0 - ans;
    }

    private static readonly double FPMIN = 1.0E-30; // Number near the smallest representable floating-point number
    /// <summary>
    /// Iteration cap for GammaCF and BetaCF: each loop runs at most 999 passes and then returns NaN
    /// to signal that it did not converge.
    /// </summary>
    private static readonly double MAXITER = 1000.0;

    /// <summary>
    /// Series for the lower regularized incomplete gamma. Each term grows by x/ap, and the loop
    /// stops once a term falls below EPS relative to the running sum; the sum is then scaled by
    /// exp(-x) x^a / Gamma(a). There is no iteration cap, and a nonpositive a or a negative x
    /// yields NaN.
    /// </summary>
    private static double GammaSeries( double a, double x )
    {
      if ( a <= 0.0 || x < 0.0 )
      {
        return double.NaN;
      }

      double gln = LogGamma( a );
      double ap = a;
      double sum = 1.0 / a;
      double del = sum;
      do
      {
        ap++;
        del *= x / ap;
        sum += del;
      } while ( Math.Abs( del ) >= Math.Abs( sum ) * EPS );

      return sum * Math.Exp( -x + a * Math.Log( x ) - gln );
    }

    /// <summary>
    /// Evaluates the upper regularized incomplete gamma as a continued fraction in the modified
    /// Lentz form. c and d are clamped to FPMIN so no step divides by zero, and h accumulates the
    /// product until a factor de lies within EPS of 1.
    /// </summary>
    private static double GammaCF( double a, double x )
    {
      if ( a <= 0.0 || x <= 0.0 )
      {
        return double.NaN;
      }

      double gln = LogGamma( a );
      double b = x + 1.0 - a; // set up for evaluating continued fraction
      double c = 1.0 / FPMIN;
      double d = 1.0 / b;
      double h = d;

      double an;
      for ( int i = 1; i < MAXITER; i++ )
      {
        an = -i * ( i - a );
        b += 2.0;
        d = an * d + b;
        if ( Math.Abs( d ) < FPMIN )
        {
          d = FPMIN;
        }
        c = b + an / c;
        if ( Math.Abs( c ) < FPMIN )
        {
          c = FPMIN;
        }
        d = 1.0 / d;
        double de = d * c;
        h *= de;
        if ( Math.Abs( de - 1.0 ) < EPS )
        {
          return Math.Exp( -x + a * Math.Log( x ) - gln ) * h;
        }
      }
      return double.NaN;
    }

    /// <summary>
    /// Regular Incomplete Gamma Function.  Automatically determines which
    /// function to use between series and continued fraction.  See "Mathematical
    /// Methods for Physics and Engineering," Riley, Hobson, Bence, 2006.
    /// </summary>
    /// <param name="a"></param>
    /// <param name="x"></param>
    /// <returns></returns>
    internal static double GammaIncomplete( double a, double x )
    {
      if ( Double.IsNaN( x ) )
      {
        return double.NaN;
      }

      // Uses the series below x = a + 1 and the complement of the continued fraction above it. For
      // a = 2, x = 2.5 uses the series and x = 3 uses 1 - GammaCF. A NaN from either helper passes
      // through.
      if ( x < a + 1.0 )
      {
        return GammaSeries( a, x );
      }

      return 1.0 - GammaCF( a, x );
    }

    /// <summary>
    /// Continued fraction for the incomplete beta, with the same FPMIN clamping as GammaCF. Each
    /// pass applies one even-indexed and one odd-indexed coefficient aa and stops when the combined
    /// factor del is within EPS of 1.
    /// </summary>
    private static double BetaCF( double alpha, double beta, double x )
    {
      double a = alpha + beta;
      double b = alpha + 1.0;
      double c = alpha - 1.0;
      double d = 1.0;

      double f = 1.0 - a * x / b;
      if ( Math.Abs( f ) < FPMIN )
      {
        f = FPMIN;
      }

      f = 1.0 / f;
      double h = f;

      for ( int m = 1; m < MAXITER; m++ )
      {
        double dm = ( double )m + ( double )m;
        double aa = m * ( beta - m ) * x / ( ( c + dm ) * ( alpha + dm ) );
        f = 1.0 + aa * f;
        if ( Math.Abs( f ) < FPMIN )
        {
          f = FPMIN;
        }

        d = 1.0 + aa / d;
        if ( Math.Abs( d ) < FPMIN )
        {
          d = FPMIN;
        }

        f = 1.0 / f;
        h *= ( f * d );

        aa = -( alpha + m ) * ( a + m ) * x / ( ( alpha + dm ) * ( b + dm ) );

        f = 1.0 + aa * f;

        if ( Math.Abs( f ) < FPMIN )
        {
          f = FPMIN;
        }

        d = 1.0 + aa / d;
        if ( Math.Abs( d ) < FPMIN )
        {
          d = FPMIN;
        }

        f = 1.0 / f;

        double del = f * d;
        h *= del;

        if ( Math.Abs( del - 1.0 ) < EPS )
        {
          return h;
        }
      }
      return double.NaN;
    }


    /// <summary>
    /// Regularized Incomplete Beta Function 
    /// </summary>
    /// <param name="alpha">&gt; 0.0</param>
    /// <param name="beta">&gt; 0.0</param>
    /// <param name="x">(0.0 - 1.0)</param>
    /// <returns></returns>
    internal static double BetaIncomplete( double alpha, double beta, double x )
    {
      if ( Double.IsNaN( x ) )
        return Double.NaN;

      // Out-of-range x is clamped: 0 or below gives 0, and 1 or above gives 1. As a result, the
      // logarithms below see only values strictly between 0 and 1.
      if ( x <= 0.0 )
      {
        return 0.0;
      }
      else
        if ( x >= 1.0 )
          return 1.0;

      // bt is the prefactor x^alpha (1-x)^beta / B(alpha, beta), computed in logs through
      // LogGamma.
      double bt = Math.Exp( LogGamma( alpha + beta ) - LogGamma( alpha ) -
          LogGamma( beta ) + alpha * Math.Log( x ) + beta * Math.Log( 1.0 - x ) );

      // The direct fraction is used below (alpha+1)/(alpha+beta+2). Above that point the code uses
      // the symmetry I_x(a,b) = 1 - I_{1-x}(b,a) with the parameters swapped. For alpha = beta = 2
      // the split falls at x = 0.5.
      if ( x < ( alpha + 1.0 ) / ( alpha + beta + 2.0 ) )
      {
        return bt * BetaCF( alpha, beta, x ) / alpha;
      }
      else
      {
        return 1.0 - bt * BetaCF( beta, alpha, 1.0 - x ) / beta;
      }
    }

    // helpers for SolveCubic()

    internal static double Asinh( double x )
    {
      return Math.Log( x + Math.Sqrt( 1.0 + x * x ) );
    }

    internal static double Acosh( double x )
    {
      if ( Double.IsNaN( x ) )
        return Double.NaN;

      // Needs x >= 1; below that the second square root is of a negative number and the result is
      // NaN.
      return 2.0 * Math.Log( Math.Sqrt( x / 2.0 + 0.5 ) + Math.Sqrt( x / 2.0 - .5 ) );
    }

    internal static double Atanh( double x )
    {
      if ( Double.IsNaN( x ) )
        return Double.NaN;

      // Needs |x| < 1; at 1 or -1 one of the logarithms becomes infinite.
      return Math.Log( 1.0 + x ) / 2.0 - Math.Log( 1.0 - x ) / 2.0;
    }

    /// <summary>
    /// Solve cubic funcion of six cases
    /// </summary>
    /// <returns>
    /// root has no imaginary case.
    /// 1. Trivial case (a3=0, a2=0, a1=0)
    /// 2. Monomial funcion (a3=0, a2=0)
    /// 3. Quadratic funcion (a3=0)
    /// 4. Cuberic funcion 
    /// </returns>
    internal static double[] SolveCubic( double a3, double a2, double a1, double a0 )
    {
      // case 1 Handle cases for trivial cases (trivial Math.cases)
      if ( a1 == 0 && a2 == 0 && a3 == 0 )
      {
        // When every non-constant coefficient is zero, no roots are reported, whatever a0 is.
        return new double[0];
      }

      // case 2 Monomial cases
      else if ( a3 == 0 && a2 == 0 )
      {
        return new double[1] { -a0 / a1 };
      }

      // case 3: a3 == 0
      else if ( a3 == 0 )
      {
        // Uses the quadratic discriminant: a negative y, meaning complex roots, returns an empty
        // array; zero gives one double root; positive gives two roots.
        double y = a1 * a1 - 4 * a0 * a2;

        switch ( Math.Sign( y ) )
        {
          case 0:
            return new double[1] { -a1 / ( 2 * a2 ) };
          case 1:
            return new double[2] { ( -a1 + Math.Sqrt( y ) ) / ( 2 * a2 ), ( -a1 - Math.Sqrt( y ) ) / ( 2 * a2 ) };
          case -1:
            return new double[0];
          default:
            return new double[0];
        }
      }

      // case 4

      // convert to depressed cubic: x^3 + Ax + B = 0
      a2 /= a3;
      // Dividing by a3 makes the cubic monic. A and B then describe the shifted cubic in t = x +
      // a2/3, and the final loop undoes the shift by adding b = -a2/3.
      a1 /= a3;
      a0 /= a3;
      double A = ( 3 * a1 - a2 * a2 ) / 3.0;
      double B = ( 9 * a1 * a2 - 27 * a0 - 2 * a2 * a2 * a2 ) / 27;

      if ( A == 0 )
      {
        // With A zero the shifted cubic reduces to a pure cube, solved by a signed real cube root
        // of B.
        return new double[1] { Math.Sign( B ) * Math.Pow( Math.Abs( B ), 1.0 / 3 ) - a2 / 3.0 };
      }

      // _A_ = (3/|A|)^(3/2) scales B into _d, so the roots come from a unit trigonometric or
      // hyperbolic identity and are afterwards scaled by a = 2 sqrt(|A|/3).
      double _A_ = Math.Sqrt( Cubic( 3 / Math.Abs( A ) ) );

      double _d = B * _A_ / 2;

      DoubleList roots = new DoubleList();
      if ( A > 0 )
      {
        // A positive A has a single real root, found through sinh.
        roots.Add( Math.Sinh( Asinh( _d ) / 3 ) );
      }
      else
      {
        // For a negative A, |_d| >= 1 gives one real root via cosh, while |_d| < 1 gives three
        // real roots via cos at angles 2π/3 apart. For x^3 - 3x: A = -3, B = 0, _d = 0, giving
        // unit roots 0.866, -0.866 and 0, which scale by 2 to √3, -√3 and 0.
        if ( _d >= 1 )
        {
          roots.Add( Math.Cosh( Acosh( _d ) / 3 ) );
        }
        else if ( _d <= -1 )
        {
          roots.Add( -1.0 * Math.Cosh( Acosh( -_d ) / 3 ) );
        }
        else
        {
          roots.Add( Math.Cos( Math.Acos( _d ) / 3 ) );
          roots.Add( Math.Cos( Math.Acos( _d ) / 3 + ( Math.PI / 3 * 2 ) ) );
          roots.Add( Math.Cos( Math.Acos( _d ) / 3 + ( Math.PI / 3 * 4 ) ) );
        }
      }

      double[] sol = roots.ToArray();
      double a = 2.0 * Math.Sqrt( Math.Abs( A ) / 3.0 );
      double b = -a2 / 3.0;

      for ( int i = 0; i < sol.Length; i++ )
      {
        sol[i] = a * sol[i] + b;
      }

      return sol;
    }

    // Supplementary functions in Numerical Recipes - Kolmogorov-Smirnov statistics

    internal static double Q_KS( double lambda )
    {
      // Sums the alternating series 2 Σ (-1)^(j-1) exp(-2 j² λ²). It stops when a term is small
      // against the previous term or against the running sum; if 100 terms pass without that, it
      // returns 1.0.
      int j;
      double EPS1 = .001;
      double EPS2 = 1.0e-8;

      double a2 = -2.0 * lambda * lambda;
      double fac = 2.0;
      double sum = 0.0;
      double temp, termbf = 0.0;

      for ( j = 1; j <= 100; j++ )
      {
        temp = fac * Math.Exp( a2 * j * j );
        sum += temp;
        if ( Math.Abs( temp ) <= EPS1 * termbf || Math.Abs( temp ) <= EPS2 * sum )
        {
          return sum;
        }
        fac = -fac;
        termbf = Math.Abs( temp );
      }
      // Diverged
      return 1.0;
    }

    // Supplementary functions in Numerical Recipes - 
    // Order Statistics Approximate 

    private static double Approximate( double[] x, double[] y, double v )
    {
      int n = x.Length;

      int lo = 0;
      int hi = n - 1;
      int mid = 0;

      // Values outside [x[0], x[n-1]] are not extrapolated and give NaN.
      if ( v < x[lo] )
      {
        return double.NaN;
      }
      else if ( v > x[hi] )
      {
        return double.NaN;
      }
      else
      {
        // The binary search keeps x[lo] <= v <= x[hi] and ends with lo and hi adjacent. For x =
        // {0, 1, 2}, y = {0, 10, 30} and v = 1.5 it stops at lo = 1, hi = 2 and returns 10 + 20 *
        // 0.5 = 20.
        while ( lo < hi - 1 )
        {
          mid = ( lo + hi ) / 2;
          if ( v < x[mid] )
          {
            hi = mid;
          }
          else
          {
            lo = mid;
          }
        }
      }

      if ( v == x[hi] )
      {
        return y[hi];
      }
      else
        if ( v == x[lo] )
        {
          return y[lo];
        }
        else
        {
          return y[lo] + ( y[hi] - y[lo] ) * ( ( v - x[lo] ) / ( x[hi] - x[lo] ) );
        }
    }

    /// <summary>
    /// Approximate
    /// </summary>
    /// <param name="x">Input vector of x-coordinates.  x must be ordered by increasing
    /// value.</param>
    /// <param name="y">Input vector of y-coordinates.</param>   
    /// <param name="xOut">Output vector of x-coordinates at which the spline
    /// is to be evaluated.  These points can be nonuniformly spaced.</param>
    /// <returns>Output vector of interpolated y-coordinates at xOut.</returns>
    internal static double[] Approximate( double[] x, double[] y, double[] xOut )
    {
      // Requires equal lengths, at least two points and ascending x; after that, each xOut point
      // is evaluated on its own.
      if ( x.Length != y.Length )
      {
        throw new ArgumentException( "Length does not match." );
      }

      if ( x.Length < 2 )
      {
        throw new ArgumentException( "Need at least two points to approximate." );
      }

      if ( !DoubleArray.IsSorted( x ) )
      {
        throw new ArgumentException( "Input x must be sorted." );
      }

      double[] yOut = new double[xOut.Length];
      for ( int i = 0; i < yOut.Length; i++ )
      {
        yOut[i] = Approximate( x, y, xOut[i] );
      }

      return yOut;
    }

    // Supplementary functions in Numerical Recipes - 3rd Ed.

    /// <summary>
    /// s = sin, c = cos.
    /// After this function c^2 + s^2 = 1.
    /// </summary>
    internal static double GivensRotation( double x1, double x2, out double c, out double s )
    {
      // A zero x1 gives the pure swap c = 0, s = 1 and passes x2 through; a zero x2 gives the
      // identity.
      if ( x1 == 0 )
      {
        c = 0.0;
        s = 1.0;
        return x2;
      }
      else if ( x2 == 0 )
      {
        c = 1.0;
        s = 0.0;
        return x1;
      }
      else
      {
        // c = 1/sqrt(1+w²) and s = w c, so c x1 + s x2 equals sqrt(x1² + x2²) with the sign of x1.
        // For x1 = 3, x2 = 4: c = 0.6, s = 0.8 and the result is 5; for x1 = -3 it is -5.
        double w = x2 / x1;
        double t = w * w;
        c = Math.Sqrt( 1.0 / ( t + 1.0 ) );
        s = w * c;
        return c * x1 + s * x2;
      }
    }

    internal static double GivensRotation( double[] x, out double[] c, out double[] s )
    {
      double[] xx = DoubleArray.Copy( x );
      int n = x.Length;
      c = new double[n - 1];
      s = new double[n - 1];
      // Folds each element, from the second-to-last down to the first, into the last slot and
      // stores the c and s used at each index. The returned value has the magnitude of the
      // Euclidean norm of x. An empty x makes n - 1 negative, and the allocation throws.
      for ( int i = n - 2; i >= 0; i-- )
      {
        xx[n - 1] = Numerics.GivensRotation( xx[i], xx[n - 1], out c[i], out s[i] );
      }

      return xx[n - 1];
    }

    internal static double GivensRotation2( double x1, double x2, out double c, out double s )
    {
      // The same rotation with the roles of c and s exchanged: s = 1/sqrt(1+w²), c = w s, and the
      // zero cases swapped. As a result, s x1 + c x2 again gives sqrt(x1² + x2²) with the sign of
      // x1.
      if ( x1 == 0 )
      {
        c = 1.0;
        s = 0.0;
        return x2;
      }
      else if ( x2 == 0 )
      {
        c = 0.0;
        s = 1.0;
        return x1;
      }
      else
      {
        double w = x2 / x1;
        double t = w * w;
        s = Math.Sqrt( 1.0 / ( t + 1.0 ) );
        c = w * s;
        return s * x1 + c * x2;
      }
    }

    internal static double GivensRotation2( double[] x, out double[] c, out double[] s )
    {
      double[] xx = DoubleArray.Copy( x );
      int n = x.Length;
      c = new double[n - 1];
      s = new double[n - 1];
      // The same folding as the array GivensRotation, but the stored c and s follow the
      // GivensRotation2 convention.
      for ( int i = n - 2; i >= 0; i-- )
      {
        xx[n - 1] = Numerics.GivensRotation2( xx[i], xx[n - 1], out c[i], out s[i] );
      }

      return xx[n - 1];
    }
  }
}
