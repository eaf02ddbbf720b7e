/*
 * Provides conditional sums, special functions and summary statistics that work on DoubleVector,
 * plain arrays and data-frame columns. The column overloads look at the runtime type of each
 * IDFColumn: DFNumericColumn and DFIntColumn are indexed directly, and any other column has its
 * cells converted with ConvertToDouble or ConvertToInteger. FormatException from a conversion is
 * rethrown as NMathFormatConvertException. GammaLn underlies Beta, IncompleteBeta,
 * IncompleteGamma, FactorialLn and BinomialLn, and it reads the shared gammaLogCof table.
 * IncompleteBeta hands off to betacf, and IncompleteGamma hands off to gser or gcf. Factorial
 * reads the shared factorialLookup table for small n.
 */
using System;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
  public partial class StatsFunctions : NMathFunctions
  {
    /// <summary>
    /// Adds sum[i] for each row whose data value passes the integer predicate. For example, data
    /// [1,2,3] with predicate x &gt; 1 and sum [10,20,30] gives 20 + 30 = 50. An empty pair of
    /// columns returns 0.
    /// </summary>
    public static double SumIf( IDFColumn data, LogicalIntFunction function, IDFColumn sum )
    {
      // Rows are matched by index, so both columns must have the same count. This also lets the
      // loops below use either column's Count as the bound.
      if ( data.Count != sum.Count )
        throw new MismatchedSizeException( "Columns must have the same length to apply SumIf function." );

      double result = 0;
      // If data is a DFIntColumn, the predicate gets its int values unconverted. Otherwise each
      // data cell goes through ConvertToInteger first.
      if ( data is DFIntColumn )
      {
        DFIntColumn intData = (DFIntColumn)data;
        if ( sum is DFNumericColumn )
        {
          DFNumericColumn doubleSum = (DFNumericColumn)sum;
          for ( int i = 0; i < intData.Count; i++ )
            if ( function.Invoke( intData[i] ) )
              result += doubleSum[i];
        }
        else if ( sum is DFIntColumn )
        {
          DFIntColumn intSum = (DFIntColumn)sum;
          for ( int i = 0; i < intData.Count; i++ )
            if ( function.Invoke( intData[i] ) )
              result += intSum[i];
        }
        else
        {
          // If sum is neither numeric nor int, each selected sum cell is converted to double. Only
          // rows whose predicate is true are converted, so a bad cell in an unselected row raises
          // no error.
          try
          {
            for ( int i = 0; i < intData.Count; i++ )
              if ( function.Invoke( intData[i] ) )
                result += ConvertToDouble( sum[i] );
          }
          catch ( FormatException fe )
          { throw new NMathFormatConvertException( "SumIf", DOUBLE, fe ); }
        }
      }
      else
      {
        // This outer handler reports a failed conversion of a sum cell as DOUBLE. The inner
        // handlers report failures on data cells as INTEGER, so the caller can tell which column
        // could not be converted.
        try
        {
          int intElement;
          if ( sum is DFNumericColumn )
          {
            DFNumericColumn numericSum = (DFNumericColumn)sum;
            for ( int i = 0; i < numericSum.Count; i++ )
            {
              // Every data cell is converted, whether its row is selected or not, because the
              // predicate needs the int value to decide.
              try { intElement = ConvertToInteger( data[i] ); }
              catch ( FormatException fe )
              { throw new NMathFormatConvertException( "SumIf", INTEGER, fe ); }

              if ( function.Invoke( intElement ) )
                result += numericSum[i];
            }
          }
          else if ( sum is DFIntColumn )
          {
            DFIntColumn intSum = (DFIntColumn)sum;
            for ( int i = 0; i < intSum.Count; i++ )
            {
              try { intElement = ConvertToInteger( data[i] ); }
              catch ( FormatException fe )
              { throw new NMathFormatConvertException( "SumIf", INTEGER, fe ); }

              if ( function.Invoke( intElement ) )
                result += intSum[i];
            }
          }
          else
          {
            // Here both columns are generic, so data is converted to int and the selected sum
            // cells are converted to double.
            for ( int i = 0; i < data.Count; i++ )
            {
              try { intElement = ConvertToInteger( data[i] ); }
              catch ( FormatException fe )
              { throw new NMathFormatConvertException( "SumIf", INTEGER, fe ); }

              if ( function.Invoke( intElement ) )
                result += ConvertToDouble( sum[i] );
            }
          }
        }
        catch ( FormatException fe )
        { throw new NMathFormatConvertException( "SumIf", DOUBLE, fe ); }
      }

      return result;
    }

    /// <summary>
    /// Same conditional sum, except that NaN entries in data are skipped before the predicate is
    /// called. A NaN in sum on a selected row is still added. For example, data [1, NaN, 3] with a
    /// predicate that is always true and sum [5,6,7] gives 12.
    /// </summary>
    public static double NaNSumIf( DoubleVector data, LogicalDoubleFunction function,
      DoubleVector sum )
    {
      if ( data.Length != sum.Length )
        throw new MismatchedSizeException( "Vectors must have the same size" +
          " to apply NaNSumIf function." );

      double result = 0;
      for ( int i = 0; i < data.Length; i++ )
        if ( !Double.IsNaN( data[i] ) && function.Invoke( data[i] ) )
          result += sum[i];

      return result;
    }

    /// <summary>
    /// Array form of the DoubleVector overload, with the same NaN handling and the same length
    /// check.
    /// </summary>
    public static double NaNSumIf( double[] data, LogicalDoubleFunction function,
      double[] sum )
    {
      if ( data.Length != sum.Length )
        throw new MismatchedSizeException( "Arrays must have the same" +
          " length to apply NaNSumIf function." );

      double result = 0;
      for ( int i = 0; i < data.Length; i++ )
        if ( !Double.IsNaN( data[i] ) && function.Invoke( data[i] ) )
          result += sum[i];

      return result;
    }

    /// <summary>
    /// Column form with a double predicate. Rows whose data cell IsMissing are skipped before the
    /// predicate is called, so the predicate never sees a missing value.
    /// </summary>
    public static double NaNSumIf( IDFColumn data, LogicalDoubleFunction function,
      IDFColumn sum )
    {
      if ( data.Count != sum.Count )
        throw new MismatchedSizeException( "Columns must have the same length" +
          " to apply NaNSumIf function." );

      double result = 0;
      // Numeric and int data are passed to the predicate as they are. Int values widen to double
      // implicitly.
      if ( data is DFNumericColumn )
      {
        DFNumericColumn numericData = (DFNumericColumn)data;
        if ( sum is DFNumericColumn )
        {
          DFNumericColumn numericSum = (DFNumericColumn)sum;
          for ( int i = 0; i < numericData.Count; i++ )
            if ( !numericData.IsMissing( i ) && function.Invoke( numericData[i] ) )
              result += numericSum[i];
        }
        else if ( sum is DFIntColumn )
        {
          DFIntColumn intSum = (DFIntColumn)sum;
          for ( int i = 0; i < numericData.Count; i++ )
            if ( !numericData.IsMissing( i ) && function.Invoke( numericData[i] ) )
              result += intSum[i];
        }
        else
        {
          // Each selected sum cell is converted on its own, so a FormatException stops the whole
          // sum at the first bad cell.
          try
          {
            for ( int i = 0; i < numericData.Count; i++ )
              if ( !data.IsMissing( i ) && function.Invoke( numericData[i] ) )
                result += ConvertToDouble( sum[i] );
          }
          catch ( FormatException fe )
          { throw new NMathFormatConvertException( "NaNSumIf", DOUBLE, fe ); }
        }
      }
      else if ( data is DFIntColumn )
      {
        DFIntColumn intData = (DFIntColumn)data;
        if ( sum is DFNumericColumn )
        {
          DFNumericColumn numericSum = (DFNumericColumn)sum;
          for ( int i = 0; i < intData.Count; i++ )
            if ( !intData.IsMissing( i ) && function.Invoke( intData[i] ) )
              result += numericSum[i];
        }
        else if ( sum is DFIntColumn )
        {
          DFIntColumn intSum = (DFIntColumn)sum;
          for ( int i = 0; i < intData.Count; i++ )
            if ( !intData.IsMissing( i ) && function.Invoke( intData[i] ) )
              result += intSum[i];
        }
        else
        {
          try
          {
            for ( int i = 0; i < intData.Count; i++ )
              if ( !data.IsMissing( i ) && function.Invoke( intData[i] ) )
                result += ConvertToDouble( sum[i] );
          }
          catch ( FormatException fe )
          { throw new NMathFormatConvertException( "NaNSumIf", DOUBLE, fe ); }
        }
      }
      else
      {
        // For a generic data column, the missing check comes before ConvertToDouble, so missing
        // cells are never converted.
        try
        {
          if ( sum is DFNumericColumn )
          {
            DFNumericColumn numericSum = (DFNumericColumn)sum;
            for ( int i = 0; i < numericSum.Count; i++ )
              if ( !data.IsMissing( i ) && function.Invoke( ConvertToDouble( data[i] ) ) )
                result += numericSum[i];
          }
          else if ( sum is DFIntColumn )
          {
            DFIntColumn intSum = (DFIntColumn)sum;
            for ( int i = 0; i < intSum.Count; i++ )
              if ( !data.IsMissing( i ) && function.Invoke( ConvertToDouble( data[i] ) ) )
                result += intSum[i];
          }
          else
          {
            for ( int i = 0; i < data.Count; i++ )
              if ( !data.IsMissing( i ) && function.Invoke( ConvertToDouble( data[i] ) ) )
                result += ConvertToDouble( sum[i] );
          }
        }
        catch ( FormatException fe )
        { throw new NMathFormatConvertException( "NaNSumIf", DOUBLE, fe ); }
      }

      return result;
    }

    /// <summary>
    /// Rows whose data entry is missing are skipped before the function is called.
    /// The missing check is made on data in every branch.
    /// </summary>
    public static double NaNSumIf( IDFColumn data, LogicalIntFunction function,
      IDFColumn sum )
    {
      if ( data.Count != sum.Count )
        throw new MismatchedSizeException( "Columns must have the same length" +
          " to apply SumIf function." );

      double result = 0;
      if ( data is DFIntColumn )
      {
        DFIntColumn intData = (DFIntColumn)data;
        if ( sum is DFNumericColumn )
        {
          DFNumericColumn doubleSum = (DFNumericColumn)sum;
          for ( int i = 0; i < intData.Count; i++ )
            if ( !intData.IsMissing( i ) && function.Invoke( intData[i] ) )
              result += doubleSum[i];
        }
        else if ( sum is DFIntColumn )
        {
          DFIntColumn intSum = (DFIntColumn)sum;
          for ( int i = 0; i < intData.Count; i++ )
            if ( !intData.IsMissing( i ) && function.Invoke( intData[i] ) )
              result += intSum[i];
        }
        else
        {
          try
          {
            for ( int i = 0; i < intData.Count; i++ )
              if ( !data.IsMissing( i ) && function.Invoke( intData[i] ) )
                result += ConvertToDouble( sum[i] );
          }
          catch ( FormatException fe )
          { throw new NMathFormatConvertException( "NaNSumIf", DOUBLE, fe ); }
        }
      }
      else
      {
        // For data that is not a DFIntColumn, IsMissing is tested before ConvertToInteger. This
        // keeps missing cells out of the conversion and out of the predicate.
        try
        {
          int intElement;
          if ( sum is DFNumericColumn )
          {
            DFNumericColumn numericSum = (DFNumericColumn)sum;
            for ( int i = 0; i < numericSum.Count; i++ )
              if ( !data.IsMissing( i ) )
              {
                // A conversion failure on data is reported as INTEGER and on sum as DOUBLE, the
                // same as in SumIf.
                try { intElement = ConvertToInteger( data[i] ); }
                catch ( FormatException fe )
                { throw new NMathFormatConvertException( "NaNSumIf", INTEGER, fe ); }

                if ( function.Invoke( intElement ) )
                  result += numericSum[i];
              }
          }
          else if ( sum is DFIntColumn )
          {
            DFIntColumn intSum = (DFIntColumn)sum;
            for ( int i = 0; i < intSum.Count; i++ )
              if ( !data.IsMissing( i ) )
              {
                try { intElement = ConvertToInteger( data[i] ); }
                catch ( FormatException fe )
                { throw new NMathFormatConvertException( "NaNSumIf", INTEGER, fe ); }

                if ( function.Invoke( intElement ) )
                  result += intSum[i];
              }
          }
          else
          {
            for ( int i = 0; i < data.Count; i++ )
              if ( !data.IsMissing( i ) )
              {
                try { intElement = ConvertToInteger( data[i] ); }
                catch ( FormatException fe )
                { throw new NMathFormatConvertException( "NaNSumIf", INTEGER, fe ); }
                if ( function.Invoke( intElement ) )
                  result += ConvertToDouble( sum[i] );
              }
          }
        }
        catch ( FormatException fe )
        { throw new NMathFormatConvertException( "NaNSumIf", DOUBLE, fe ); }
      }

      return result;
    }

    /// <summary>
    /// Evaluates the continued fraction used by IncompleteBeta. It advances c and d through a
    /// forward recurrence and multiplies their product into del until a step changes del by less
    /// than 1e-15 in relative terms. It needs x below roughly (a+1)/(a+b+2) to converge quickly,
    /// and IncompleteBeta guarantees this by swapping arguments.
    /// </summary>
    private static double betacf( double a, double b, double x )
    {
      int m, m2;
      double aa, c, d, del, step, qab, qam, qap;

      qab = a + b;
      qap = a + 1;
      qam = a - 1;

      // c starts at 1 and d at the reciprocal of the first denominator, so del starts as that
      // first partial value.
      c = 1.0;
      d = 1.0 - qab * x / qap;

      // Any denominator that comes within 1e-200 of zero is clamped to 1e-200. This keeps the 1.0
      // / d and aa / c divisions from blowing up.
      if ( Math.Abs( d ) < 1e-200 )
        d = 1e-200;

      d = 1.0 / d;
      del = d;

      for ( m = 1; m <= 1000; m++ )
      {
        m2 = 2 * m;

        // This is the even term of iteration m. Each pass of the loop applies one even and one odd
        // coefficient before testing for convergence.
        aa = m * (b - m) * x / ((qam + m2) * (a + m2));

        d = 1.0 + aa * d;

        if ( Math.Abs( d ) < 1e-200 )
          d = 1e-200;

        c = 1.0 + aa / c;

        if ( Math.Abs( c ) < 1e-200 )
          c = 1e-200;

        d = 1.0 / d;

        del *= d * c;

        // This is the odd term, built from a+m and a+b+m. It is negative for positive a, b and x.
        aa = -(a + m) * (qab + m) * x / ((a + m2) * (qap + m2));

        d = 1.0 + aa * d;

        if ( Math.Abs( d ) < 1e-200 )
          d = 1e-200;

        c = 1.0 + aa / c;

        if ( Math.Abs( c ) < 1e-200 )
          c = 1e-200;

        d = 1.0 / d;

        step = d * c;
        del *= step;

        // Convergence is tested only after the odd step. A step within 1e-15 of 1 means del no
        // longer changes.
        if ( Math.Abs( step - 1 ) < 1e-15 )
          break;
      }
      // If the loop runs all 1000 iterations without breaking, m ends at 1001 and the method
      // throws instead of returning an inaccurate value.
      if ( m >= 1000 )
        throw new NMathException( "Failure to converge after " + 1000 +
          " iterations in betacf." );

      return del;
    }

    /// <summary>
    /// Returns the regularized incomplete beta I_x(a,b). The prefactor x^a (1-x)^b / B(a,b) is
    /// built in logs from GammaLn, then multiplied by the continued fraction from betacf.
    /// </summary>
    public static double IncompleteBeta( double a, double b, double x )
    {
      if ( x < 0.0 || x > 1.0 )
        throw new InvalidArgumentException( "Bad x in IncompleteBeta function. x must be >= 0 and <= 1." );

      double temp;
      // At x = 0 or x = 1 the log terms would be infinite, so the prefactor is set to 0. For
      // positive a and b, x = 0 then returns 0 and x = 1 returns 1.
      if ( x == 0.0 || x == 1.0 )
        temp = 0.0;
      else
        temp = Math.Exp( GammaLn( a + b ) - GammaLn( a ) - GammaLn( b ) + a * Math.Log( x ) + b * Math.Log( 1.0 - x ) );

      // Below the threshold (a+1)/(a+b+2) the fraction converges directly. Above it, the identity
      // I_x(a,b) = 1 - I_{1-x}(b,a) is used. For example, a = b = 2 gives a threshold of 0.5, so x
      // = 0.3 takes the direct path and x = 0.7 takes the complement path.
      if ( x < (a + 1.0) / (a + b + 2.0) )
        return temp * betacf( a, b, x ) / a;

      return 1.0 - temp * betacf( b, a, 1.0 - x ) / b;
    }

    /// <summary>
    /// Beta function.
    /// </summary>
    /// <param name="z">input value, z</param>
    /// <param name="w">input value, w</param>
    /// <returns>Value of the Beta function at z and w.</returns>
    public static double Beta( double z, double w )
    {
      // The product of the gammas is formed as a sum of their logs and only then exponentiated.
      // This avoids overflowing the gamma values themselves for large z or w.
      return Math.Exp( GammaLn( z ) + GammaLn( w ) - GammaLn( z + w ) );
    }

    /// <summary>
    /// Natural log of Gamma function.  Calculates 
    /// the natural log of the Gamma function for x > 0.
    /// 
    /// Accurate to about 2x10^-10.
    /// </summary>
    /// <param name="x">value at which to evaluate log of Gamma function</param>
    public static double GammaLn( double x )
    {
      double y, tmp, ser;
      int j;

      // Adds six terms gammaLogCof[j]/(x+j+1) to a base constant and combines the result with a
      // (x+5.5) log term. The argument must be positive, because Math.Log of the scaled series is
      // taken at the end.
      y = x;
      tmp = y + 5.5;
      tmp -= (y + 0.5) * Math.Log( tmp );
      ser = 1.000000000190015;

      // The pre-increment makes y equal x+1 through x+6 across the six terms. The input x itself
      // is used only in the final division.
      for ( j = 0; j <= 5; j++ )
        ser += gammaLogCof[j] / (++y);

      return -tmp + Math.Log( 2.5066282746310007 * ser / x );
    }

    /// <summary>
    /// Incomplete Gamma function.
    /// </summary>
    /// <param name="a">input value, a</param>
    /// <param name="x">input value, x</param>
    public static double IncompleteGamma( double a, double x )
    {
      return IncompleteGamma( a, x, false );
    }

    /// <param name="a">input value, a</param>
    /// <param name="x">input value, x</param>
    public static double IncompleteGammaComplement( double a, double x )
    {
      return IncompleteGamma( a, x, true );
    }

    /// <summary>
    /// Returns the regularized lower incomplete gamma P(a,x), or the upper value Q = 1 - P when
    /// complement is true. It requires x &gt;= 0 and a &gt; 0.
    /// </summary>
    public static double IncompleteGamma( double a, double x, bool complement )
    {
      if ( x < 0.0 || a <= 0.0 )
        throw new InvalidArgumentException( "Invalid arguments in routine gammp." );

      double gamser, gammcf;

      // The series in gser is used when x < a+1, and the continued fraction in gcf is used
      // otherwise. Each helper produces one of P or Q, and the other is taken as 1 minus it. For
      // example, a = 2, x = 1 takes the series, and a = 2, x = 5 takes the fraction and returns 1
      // - gammcf for P.
      if ( x < (a + 1.0) )
      {
        double gln;
        gser( out gamser, a, x, out gln );
        if ( !complement )
          return gamser;
        else
          return 1 - gamser;
      }
      else
      {
        double gln;
        gcf( out gammcf, a, x, out gln );
        if ( !complement )
          return 1 - gammcf;
        else
          return gammcf;
      }
    }

    /// <summary>
    /// GAMMA_ITMAX caps the iterations in both gser and gcf. GAMMA_TINY is the floor that gcf
    /// applies to its denominators.
    /// </summary>
    const int GAMMA_ITMAX = 2000;
    const double GAMMA_TINY = 1.0e-300;

    /// <summary>
    /// Computes the upper incomplete gamma Q(a,x) as a continued fraction, evaluated with the same
    /// c/d recurrence as betacf. It then multiplies by exp(-x + a ln x - lnΓ(a)).
    /// </summary>
    private static void gcf( out double gammcf, double a, double x, out double gln )
    {
      gln = GammaLn( a );
      double an;
      // b starts at x + 1 - a and grows by 2 on each iteration. c starts huge (1/GAMMA_TINY) so
      // that the first c update reduces to b + an / c, which is about b.
      double b = x + 1 - a;
      double c = 1.0 / GAMMA_TINY;
      double d = 1.0 / b;
      double del;
      double h = d;

      int i;
      for ( i = 1; i <= GAMMA_ITMAX; i++ )
      {
        // an = -i(i-a) is the numerator of the i-th fraction term.
        an = -i * (i - a);
        b += 2.0;
        d = an * d + b;
        if ( Math.Abs( d ) < GAMMA_TINY )
          d = GAMMA_TINY;
        c = b + an / c;
        if ( Math.Abs( c ) < GAMMA_TINY )
          c = GAMMA_TINY;
        d = 1.0 / d;
        del = d * c;
        h *= del;
        // The loop stops once a step multiplies h by a factor within MACHINE_EPSILON of 1.
        if ( Math.Abs( del - 1.0 ) < MACHINE_EPSILON )
          break;
      }
      // i exceeds GAMMA_ITMAX only when the loop finished without a break.
      if ( i > GAMMA_ITMAX )
        throw new NMathException( "Failure to converge in gcf." );

      // h holds the fraction value. The exponential prefactor is built in logs so that x^a does
      // not overflow.
      gammcf = Math.Exp( -x + a * Math.Log( x ) - gln ) * h;
    }

    /// <summary>
    /// Computes the lower incomplete gamma P(a,x) by series summation. Each term is the previous
    /// one times x/(a+n), starting from 1/a. gln is returned to the caller as lnΓ(a).
    /// </summary>
    internal static void gser( out double gamser, double a, double x, out double gln )
    {
      int n;
      double sum, del, ap;

      gln = GammaLn( a );
      // x = 0 gives P = 0 without summing. Negative x is rejected here as well, because the method
      // is internal and may be called without the check in IncompleteGamma.
      if ( x <= 0.0 )
      {
        if ( x < 0.0 )
          throw new InvalidArgumentException( "x is less than zero in routine gser" );

        gamser = 0.0;
        return;
      }
      else
      {
        ap = a;
        // del and sum both start at 1/a, the zeroth term of the series.
        del = sum = 1.0 / a;
        for ( n = 1; n <= GAMMA_ITMAX; n++ )
        {
          ap += 1.0;
          del *= x / ap;
          sum += del;
          // Summation stops when the newest term falls below MACHINE_EPSILON relative to the
          // running sum. The sum is then scaled by exp(-x + a ln x - lnΓ(a)).
          if ( Math.Abs( del ) < Math.Abs( sum ) * MACHINE_EPSILON )
          {
            gamser = sum * Math.Exp( -x + a * Math.Log( x ) - (gln) );
            return;
          }
        }
      }
      // This is reached only after GAMMA_ITMAX terms without meeting the tolerance.
      throw new NMathException( "Failure to converge in gser." );
    }

    #region Factorial and Binomial

    /// <summary>
    /// Factorial function n!
    /// </summary>
    /// <param name="n">number to take factorial of.</param>
    public static double Factorial( int n )
    {
      // n = 0 is accepted and read from the table. Only negative n throws.
      if ( n < 0 )
        throw new InvalidArgumentException( "Factorial N must be a positive integer." );
      // For n below 24 the value comes straight from factorialLookup.
      if ( n < 24 )
        return factorialLookup[n];

      // Larger n goes through exp(ln n!). Floor(value + 0.5) rounds to the nearest whole number to
      // absorb the error in GammaLn.
      return Math.Floor( Math.Exp( FactorialLn( n ) ) + 0.50 );
    }

    /// <summary>
    /// Natural Log of Factorial function ln(n!)
    /// </summary>
    /// <param name="n">number whose log of factorial is desired</param>
    public static double FactorialLn( int n )
    {
      if ( n < 0 )
        throw new InvalidArgumentException( "LogFactorial N must be a positive integer." );
      // Uses ln n! = lnΓ(n+1).
      return GammaLn( n + 1.0 );
    }

    /// <summary>
    /// Binomial function.
    /// </summary>
    /// <param name="n">n count</param>
    /// <param name="m">m count</param>
    public static double Binomial( int n, int m )
    {
      // Out-of-range inputs return 0 instead of throwing. Because n < 1 is tested first,
      // Binomial(0,0) also returns 0.
      if ( n < 1 || m < 0 || m > n )
        return 0;

      if ( m == 0 || m == n )
        return 1;

      // Choosing 1 or n-1 items from n always gives n. For example, Binomial(7,6) returns 7
      // without any factorials.
      if ( m == 1 || m == n - 1 )
        return n;

      // For n below 24 every factorial comes from the lookup table, so this exact ratio is used.
      if ( n < 24 )
        return Factorial( n ) / (Factorial( m ) * Factorial( n - m ));

      // For n of 24 or more, the log form is exponentiated and rounded to the nearest integer. For
      // example, Binomial(30,3) takes this path.
      return Math.Floor( Math.Exp( BinomialLn( n, m ) ) + 0.50 );
    }

    /// <summary>
    /// Natural Log of Binomial function.
    /// </summary>
    /// <param name="n">n count</param>
    /// <param name="m">m count</param>
    public static double BinomialLn( int n, int m )
    {
      // There is no range check here. m > n makes n - m negative, and then FactorialLn throws.
      return FactorialLn( n ) - FactorialLn( m ) - FactorialLn( n - m );
    }

    #endregion

    #region Central Moments

    /// <summary>
    /// Returns the sum of (x - mean)^order over all elements. The sum is not divided by the count.
    /// For example, [1,2,3] with order 2 has mean 2 and returns 1 + 0 + 1 = 2.
    /// </summary>
    public static double CentralMoment( DoubleVector data, int order )
    {
      // Calculate data mean.
      double sum = 0.0;
      int i;
      for ( i = 0; i < data.Length; i++ )
        sum += data[i];
      // For empty data the mean is 0/0 = NaN, but the second loop never runs, so the method
      // returns 0.
      double mean = sum / data.Length;

      // Calculate moment.
      sum = 0;
      for ( int j = 0; j < data.Length; j++ )
        sum += Math.Pow( data[j] - mean, order );

      return sum;
    }

    /// <summary>
    /// Array form, identical to the DoubleVector version.
    /// </summary>
    public static double CentralMoment( double[] data, int order )
    {
      // Calculate data mean.
      double sum = 0.0;
      int i;
      for ( i = 0; i < data.Length; i++ )
        sum += data[i];
      double mean = sum / data.Length;

      // Calculate moment.
      sum = 0;
      for ( int j = 0; j < data.Length; j++ )
        sum += Math.Pow( data[j] - mean, order );

      return sum;
    }

    /// <summary>
    /// The int values are summed into a double, so the mean keeps its fraction. For example, [1,2]
    /// has mean 1.5.
    /// </summary>
    public static double CentralMoment( int[] data, int order )
    {
      // Calculate data mean.
      double sum = 0.0;
      int i;
      for ( i = 0; i < data.Length; i++ )
        sum += data[i];
      double mean = sum / data.Length;

      // Calculate moment.
      sum = 0;
      for ( int j = 0; j < data.Length; j++ )
        sum += Math.Pow( data[j] - mean, order );

      return sum;
    }

    /// <summary>
    /// For columns, numeric and int data are read directly, and any other column type is converted
    /// cell by cell with ConvertToDouble on both passes.
    /// </summary>
    public static double CentralMoment( IDFColumn data, int order )
    {
      // Calculate data mean.
      double sum = 0.0;
      int n = data.Count;
      double mean;
      if ( data is DFNumericColumn )
      {
        DFNumericColumn numericData = (DFNumericColumn)data;
        for ( int i = 0; i < n; i++ )
          sum += numericData[i];
        mean = sum / n;

        // Calculate moment.
        sum = 0;
        for ( int i = 0; i < n; i++ )
          sum += Math.Pow( numericData[i] - mean, order );
      }
      else if ( data is DFIntColumn )
      {
        DFIntColumn intData = (DFIntColumn)data;
        for ( int i = 0; i < n; i++ )
          sum += intData[i];
        mean = sum / n;

        // Calculate moment.
        sum = 0;
        for ( int i = 0; i < n; i++ )
          sum += Math.Pow( intData[i] - mean, order );
      }
      else
      {
        // Each cell is converted twice, once for the mean and once for the moment. A
        // FormatException on either pass is reported as a DOUBLE conversion failure.
        try
        {
          for ( int i = 0; i < n; i++ )
            sum += ConvertToDouble( data[i] );
          mean = sum / n;

          // Calculate moment.
          sum = 0;
          for ( int i = 0; i < n; i++ )
            sum += Math.Pow( ConvertToDouble( data[i] ) - mean, order );
        }
        catch ( FormatException fe )
        { throw new NMathFormatConvertException( "CentralMoment", DOUBLE, fe ); }
      }

      return sum;
    }

    /// <summary>
    /// Same sum of powered deviations, but NaN entries are left out of both the mean and the sum.
    /// For example, [1, NaN, 3] with order 2 has mean 2 and returns 2.
    /// </summary>
    public static double NaNCentralMoment( DoubleVector data, int order )
    {
      // Calculate data mean.
      double sum = 0.0;
      int count = 0;
      int i;
      for ( i = 0; i < data.Length; i++ )
      {
        if ( !Double.IsNaN( data[i] ) )
        {
          sum += data[i];
          count++;
        }
      }
      // count counts only the non-NaN entries. If every entry is NaN the mean is NaN, no terms are
      // added, and 0 is returned.
      double mean = sum / count;

      // Calculate moment.
      sum = 0;
      for ( int j = 0; j < data.Length; j++ )
        if ( !Double.IsNaN( data[j] ) )
          sum += Math.Pow( data[j] - mean, order );

      return sum;
    }

    public static double NaNCentralMoment( double[] data, int order )
    {
      // Calculate data mean.
      double sum = 0.0;
      int count = 0;
      int i;
      for ( i = 0; i < data.Length; i++ )
      {
        if ( !Double.IsNaN( data[i] ) )
        {
          sum += data[i];
          count++;
        }
      }
      double mean = sum / count;

      // Calculate moment.
      sum = 0;
      for ( int j = 0; j < data.Length; j++ )
        if ( !Double.IsNaN( data[j] ) )
          sum += Math.Pow( data[j] - mean, order );

      return sum;
    }

    /// <summary>
    /// Column form that skips cells whose IsMissing is true in both passes. It uses the same type
    /// dispatch as CentralMoment.
    /// </summary>
    public static double NaNCentralMoment( IDFColumn data, int order )
    {
      // Calculate data mean.
      double sum = 0.0;
      int n = data.Count;
      double mean;
      int count = 0;
      if ( data is DFNumericColumn )
      {
        DFNumericColumn numericData = (DFNumericColumn)data;
        for ( int i = 0; i < n; i++ )
        {
          if ( !numericData.IsMissing( i ) )
          {
            sum += numericData[i];
            count++;
          }
        }
        mean = sum / count;

        // Calculate moment.
        sum = 0;
        for ( int i = 0; i < n; i++ )
          if ( !numericData.IsMissing( i ) )
            sum += Math.Pow( numericData[i] - mean, order );
      }
      else if ( data is DFIntColumn )
      {
        DFIntColumn intData = (DFIntColumn)data;
        for ( int i = 0; i < n; i++ )
        {
          if ( !intData.IsMissing( i ) )
          {
            sum += intData[i];
            count++;
          }
        }
        mean = sum / count;

        // Calculate moment.
        sum = 0;
        for ( int i = 0; i < n; i++ )
          if ( !intData.IsMissing( i ) )
            sum += Math.Pow( intData[i] - mean, order );
      }
      else
      {
        // IsMissing is checked before ConvertToDouble, so missing cells are never converted.
        try
        {
          for ( int i = 0; i < n; i++ )
          {
            if ( !data.IsMissing( i ) )
            {
              sum += ConvertToDouble( data[i] );
              count++;
            }
          }
          mean = sum / count;

          // Calculate moment.
          sum = 0;
          for ( int i = 0; i < n; i++ )
            if ( !data.IsMissing( i ) )
              sum += Math.Pow( ConvertToDouble( data[i] ) - mean, order );
        }
        catch ( FormatException fe )
        { throw new NMathFormatConvertException( "NaNCentralMoment", DOUBLE, fe ); }
      }

      return sum;
    }
    #endregion

    #region Correlation

    /// <summary>
    /// Returns the Pearson correlation. The covariance and both standard deviations are divided by
    /// n, so the n cancels. For example, [1,2,3] and [2,4,6] give covariance 4/3 and deviations
    /// sqrt(2/3) and sqrt(8/3), for a ratio of 1.
    /// </summary>
    public static double Correlation( DoubleVector data1, DoubleVector data2 )
    {
      if ( data1.Length != data2.Length )
        throw new MismatchedSizeException( "Correlation", data1.Length, data2.Length );

      // Empty and single-point inputs are rejected before the means are taken. With one point,
      // both deviations would be zero.
      if ( data1.Length == 0 )
        throw new InvalidArgumentException( "Data in correlation method has zero length." );

      if ( data1.Length == 1 )
        throw new InvalidArgumentException( "Single data point is insufficient for correlation." );

      double sum1 = 0;
      double sum2 = 0;
      int i;
      for ( i = 0; i < data1.Length; i++ )
      {
        sum1 += data1[i];
        sum2 += data2[i];
      }
      double mean1 = sum1 / data1.Length;
      double mean2 = sum2 / data2.Length;

      double covariance = 0;
      int j;
      for ( j = 0; j < data1.Length; j++ )
        covariance += ((data1[j] - mean1) * (data2[j] - mean2));

      // var holds the covariance divided by n, not a variance.
      double var = covariance / data1.Length;

      sum1 = 0.0;
      sum2 = 0.0;
      int k;
      for ( k = 0; k < data1.Length; k++ )
      {
        sum1 += ((data1[k] - mean1) * (data1[k] - mean1));
        sum2 += ((data2[k] - mean2) * (data2[k] - mean2));
      }

      // These are population standard deviations, with n as the divisor.
      double sdev1 = Math.Sqrt( sum1 / data1.Length );
      double sdev2 = Math.Sqrt( sum2 / data2.Length );

      // A constant input makes its deviation zero. That would make the ratio 0/0, so it throws
      // instead.
      if ( sdev1 * sdev2 == 0.0 )
        throw new InvalidArgumentException( "One of the standard deviations is zero." );

      return var / (sdev1 * sdev2);
    }

    /// <summary>
    /// Array form, identical to the DoubleVector version, with the same checks.
    /// </summary>
    public static double Correlation( double[] data1, double[] data2 )
    {
      if ( data1.Length != data2.Length )
        throw new MismatchedSizeException( "Correlation", data1.Length,
          data2.Length );

      if ( data1.Length == 0 )
        throw new InvalidArgumentException( "Data in correlation method has" +
          " zero length." );

      if ( data1.Length == 1 )
        throw new InvalidArgumentException( "Single data point is insufficient" +
          " for correlation." );

      double sum1 = 0.0, sum2 = 0.0;
      int i;
      for ( i = 0; i < data1.Length; i++ )
      {
        sum1 += data1[i];
        sum2 += data2[i];
      }
      double mean1 = sum1 / data1.Length;
      double mean2 = sum2 / data2.Length;

      double covariance = 0.0;
      int j;
      for ( j = 0; j < data1.Length; j++ )
        covariance += ((data1[j] - mean1) * (data2[j] - mean2));

      double var = covariance / data1.Length;

      sum1 = 0.0;
      sum2 = 0.0;
      int k;
      for ( k = 0; k < data1.Length; k++ )
      {
        sum1 += ((data1[k] - mean1) * (data1[k] - mean1));
        sum2 += ((data2[k] - mean2) * (data2[k] - mean2));
      }

      double sdev1 = Math.Sqrt( sum1 / data1.Length );
      double sdev2 = Math.Sqrt( sum2 / data2.Length );

      if ( sdev1 * sdev2 == 0.0 )
        throw new
          InvalidArgumentException( "One of the standard deviations is zero." );

      return var / (sdev1 * sdev2);
    }

    /// <summary>
    /// The int inputs are summed and differenced in double, so the means and deviations keep their
    /// fractions.
    /// </summary>
    public static double Correlation( int[] data1, int[] data2 )
    {
      if ( data1.Length != data2.Length )
        throw new MismatchedSizeException( "Correlation", data1.Length,
          data2.Length );

      if ( data1.Length == 0 )
        throw new InvalidArgumentException( "Data in correlation method has" +
          " zero length." );

      if ( data1.Length == 1 )
        throw new InvalidArgumentException( "Single data point is insufficient" +
          " for correlation." );

      double sum1 = 0, sum2 = 0;
      int i;
      for ( i = 0; i < data1.Length; i++ )
      {
        sum1 += data1[i];
        sum2 += data2[i];
      }
      double mean1 = sum1 / data1.Length;
      double mean2 = sum2 / data2.Length;

      double covariance = 0;
      int j;
      for ( j = 0; j < data1.Length; j++ )
        covariance += ((data1[j] - mean1) * (data2[j] - mean2));

      double var = covariance / data1.Length;

      sum1 = 0.0;
      sum2 = 0.0;
      int k;
      for ( k = 0; k < data1.Length; k++ )
      {
        sum1 += ((data1[k] - mean1) * (data1[k] - mean1));
        sum2 += ((data2[k] - mean2) * (data2[k] - mean2));
      }

      double sdev1 = Math.Sqrt( sum1 / data1.Length );
      double sdev2 = Math.Sqrt( sum2 / data2.Length );

      if ( sdev1 * sdev2 == 0.0 )
        throw new InvalidArgumentException( "One of the standard deviations is zero." );

      return var / (sdev1 * sdev2);
    }

    #endregion
  }
}
