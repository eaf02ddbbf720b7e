using System;
using CenterSpace.NMath.Core;
using NMathFunctions = CenterSpace.NMath.Core.NMathFunctions;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// Calculates the Kolmogorov-Smirnoff two-sample test for goodness of fit.
  /// </summary>
  /// <remarks>
  /// <para>
  /// This test compares the two empirical distributions determined by two data sets
  /// <c>data1</c> and <c>data2</c> to determine whether or not they are from the
  /// same distribution. If <c>data1</c> and <c>data2</c> are from the same distribution
  /// then the value of the <see cref="Statistic"/> property (<c>D</c>) should converge
  /// toward zero as the sizes of the data sets grow. The statistic <c>D</c> is
  /// defined to be the maximum distance between the two empirical distribution functions,
  /// e.g. the maximum difference between the cumulative distribution values of
  /// each data set:
  /// </para>
  /// <para>
  /// <c>D = Sup( | cdf1(x) - cdf2(x) | )</c>
  /// </para>
  /// <para>
  /// The sizes of the data sets may differ and, if there are
  /// MissingValues present in either set, then they are omitted from the calculation.
  /// </para>
  /// <para>
  /// <c>NaN</c> values in either data set are omitted from the calculation.
  /// </para>
  /// </remarks>
  [Serializable]
  public class TwoSampleKSTest : ICloneable
  {
    /// <summary>
    /// Default constructor.
    /// </summary>
    public TwoSampleKSTest()
    {
    }

    /// <summary>
    /// Compute the KS Statistic on two data sets.
    /// </summary>
    /// <param name="data1">The first of two data sets.</param>
    /// <param name="data2">The second of two data sets.</param>
    /// <remarks>
    /// This constructor sets the test's significance level (<see cref="Alpha"/>)
    /// to the current default alpha (<see cref="DefaultAlpha"/>). Use the appropriate
    /// constructor below to
    /// set the alpha level at construction.  The test's significance level
    /// can be changed and the results recalculated by setting the
    /// <see cref="Alpha"/> property on an existing test object.
    /// </remarks>
    public TwoSampleKSTest(DoubleVector data1, DoubleVector data2)
      :
      this(data1, data2, DEFAULT_ALPHA)
    { }


    /// <summary>
    /// Compute the KS Statistic on two data sets.
    /// </summary>
    /// <param name="data1">The first of two data sets.</param>
    /// <param name="data2">The second of two data sets.</param>
    /// <remarks>
    /// <para>This constructor sets the test's
    /// significance level (<see cref="Alpha"/>) using the parameter
    /// <paramref name="alpha"/>.  The test's significance level
    /// can be changed and the results recalculated by setting the
    /// <see cref="Alpha"/> property on an existing test object.
    /// </para>
    /// </remarks>
    /// <exception cref="InvalidArgumentException">
    /// Thrown if a data set contains no valid values.</exception>
    public TwoSampleKSTest(DoubleVector data1, DoubleVector data2, double alpha)
    {
      // Alpha has to be set before Update, because Update computes P immediately while Reject and
      // CriticalValue read alpha_ later.
      alpha_ = alpha;
      Update(data1, data2);
    }

    /// <summary>
    /// Compute the KS Statistic on two data sets.
    /// </summary>
    /// <param name="data1">The first of two data sets.</param>
    /// <param name="data2">The second of two data sets.</param>
    /// <remarks>
    /// This constructor sets the test's significance level (<see cref="Alpha"/>)
    /// to the current default alpha (<see cref="DefaultAlpha"/>). Use the appropriate
    /// constructor below to
    /// set the alpha level at construction.  The test's significance level
    /// can be changed and the results recalculated by setting the
    /// <see cref="Alpha"/> property on an existing test object.
    /// </remarks>
    public TwoSampleKSTest(int[] data1, int[] data2)
      :
      this(data1, data2, DEFAULT_ALPHA)
    { }


    /// <summary>
    /// Compute the KS Statistic on two data sets.
    /// </summary>
    /// <param name="data1">The first of two data sets.</param>
    /// <param name="data2">The second of two data sets.</param>
    /// <remarks>
    /// <para>This constructor sets the test's
    /// significance level (<see cref="Alpha"/>) using the parameter
    /// <paramref name="alpha"/>.  The test's significance level
    /// can be changed and the results recalculated by setting the
    /// <see cref="Alpha"/> property on an existing test object.
    /// </para>
    /// </remarks>
    /// <exception cref="InvalidArgumentException">
    /// Thrown if a data set contains no valid values.</exception>
    public TwoSampleKSTest(int[] data1, int[] data2, double alpha)
    {
      alpha_ = alpha;
      Update(data1, data2);
    }

    /// <summary>
    /// Compute the KS Statistic on two data sets.
    /// </summary>
    /// <param name="data1">The first of two data sets.</param>
    /// <param name="data2">The second of two data sets.</param>
    /// <remarks>
    /// <para>This constructor sets the test's
    /// significance level (<see cref="Alpha"/>) to the current default
    /// alpha (<see cref="DefaultAlpha"/>). Use the appropriate constructor
    /// below to
    /// set the alpha level at construction.  The test's significance level
    /// can be changed and the results recalculated by setting the
    /// <see cref="Alpha"/> property on an existing test object.
    /// </para>
    /// </remarks>
    public TwoSampleKSTest(double[] data1, double[] data2)
      :
      this(data1, data2, DEFAULT_ALPHA)
    { }


    /// <summary>
    /// Compute the KS Statistic on two data sets.
    /// </summary>
    /// <param name="data1">The first of two data sets.</param>
    /// <param name="data2">The second of two data sets.</param>
    /// <remarks>
    /// <para>This constructor sets the test's
    /// significance level (<see cref="Alpha"/>) using the parameter
    /// <paramref name="alpha"/>.  The test's significance level
    /// can be changed and the results recalculated by setting the
    /// <see cref="Alpha"/> property on an existing test object.
    /// </para>
    /// </remarks>
    /// <exception cref="InvalidArgumentException">
    /// Thrown if a data set contains no valid values.</exception>
    public TwoSampleKSTest(double[] data1, double[] data2, double alpha)
    {
      alpha_ = alpha;
      Update(data1, data2);
    }


    /// <summary>
    /// Compute the KS Statistic on two data sets.
    /// </summary>
    /// <param name="data1">The first of two data sets.</param>
    /// <param name="data2">The second of two data sets.</param>
    /// <remarks>
    /// This constructor sets the test's significance level (<see cref="Alpha"/>)
    /// to the current default alpha (<see cref="DefaultAlpha"/>). Use the appropriate
    /// constructor below to
    /// set the alpha level at construction.  The test's significance level
    /// can be changed and the results recalculated by setting the
    /// <see cref="Alpha"/> property on an existing test object.
    /// </remarks>
    public TwoSampleKSTest(IDFColumn data1, IDFColumn data2)
      :
      this(data1, data2, DEFAULT_ALPHA)
    { }


    /// <summary>
    /// Compute the KS Statistic on two data sets.
    /// </summary>
    /// <param name="data1">The first of two data sets.</param>
    /// <param name="data2">The second of two data sets.</param>
    /// <remarks>
    /// <para>This constructor sets the test's
    /// significance level (<see cref="Alpha"/>) using the parameter
    /// <paramref name="alpha"/>.  The test's significance level
    /// can be changed and the results recalculated by setting the
    /// <see cref="Alpha"/> property on an existing test object.
    /// </para>
    /// </remarks>
    /// <exception cref="InvalidArgumentException">
    /// Thrown if a data set contains no valid values.</exception>
    public TwoSampleKSTest(IDFColumn data1, IDFColumn data2, double alpha)
    {
      alpha_ = alpha;
      Update(data1, data2);
    }


    /// <summary>
    /// Returns the last calculated <c>D</c> statistic.
    /// </summary>
    public double Statistic { get { return statistic_; } }

    /// <summary>
    /// Returns the last calculated probability.
    /// </summary>
    public double P { get { return p_; } }

    /// <summary>
    /// Returns the number of values in
    /// the first data set, taking into account the omission of missings for it.
    /// </summary>
    public int N1 { get { return N1_; } }

    /// <summary>
    /// Returns the number of values in
    /// the second data set, taking into account the omission of missings for it.
    /// </summary>
    public int N2 { get { return N2_; } }

    /// <summary>
    /// The significance level for the test.
    /// </summary>
    /// <remarks>
    /// Set by the <see cref="DefaultAlpha"/> property when
    /// constructing with the primary constructor, i.e., the one taking
    /// only the two data vectors. Use the other constructors to use a
    /// different significance value.
    /// </remarks>
    /// <seealso cref="DefaultAlpha"/>
    public double Alpha
    {
      get { return alpha_; }
      // Changing Alpha does not recompute P or the statistic. Reject and CriticalValue read the
      // new value each time they are called.
      set { alpha_ = value; }
    }

    /// <summary>
    /// Returns true if the test rejects the null hypothesis at the
    /// significance level <see cref="Alpha"/>.
    /// </summary>
    /// <remarks>
    /// Returns <see langword="true" /> if the probability returned by the
    /// <see cref="P"/> property is below <see cref="Alpha"/>.
    /// </remarks>
    public bool Reject
    {
      // The comparison is strict, so P equal to Alpha does not reject.
      get { return p_ < alpha_; }
    }

    /// <summary>
    /// Returns the critical value based on the significance level <see cref="Alpha"/>.
    /// </summary>
    public double CriticalValue
    {
      // Depends on ksConst_, so the critical value reflects the sample sizes from the last Update.
      get { return GetCriticalValue( alpha_ ); }
    }


    /// <summary>
    /// The default significance level for tests.
    /// </summary>
    public static double DefaultAlpha
    {
      get { return DEFAULT_ALPHA; }
      // This value is static and shared by every instance. It affects only objects constructed
      // after the change; existing objects keep their own alpha_.
      set { DEFAULT_ALPHA = value; }
    }


    /// <summary>
    /// Update the calculation of the KS Statistic with new data.
    /// </summary>
    /// <param name="data1">The first of two data sets.</param>
    /// <param name="data2">The second of two data sets.</param>
    public void Update(DoubleVector data1, DoubleVector data2)
    {
      // The merge in ComputeKSStatistic requires both inputs to be sorted ascending, and NaNs have
      // to be removed first so every comparison is meaningful.
      Compute( NMathFunctions.Sort( StatsFunctions.NaNRemove( data1 ) ),
               NMathFunctions.Sort( StatsFunctions.NaNRemove( data2 ) ) );
    }


    /// <summary>
    /// Update the calculation of the KS Statistic with new data.
    /// </summary>
    /// <param name="data1">The first of two data sets.</param>
    /// <param name="data2">The second of two data sets.</param>
    public void Update(int[] data1, int[] data2)
    {
      // int data has no NaN, so sorting is the only preparation needed.
      Compute( StatsFunctions.Sort( data1 ), StatsFunctions.Sort( data2 ) );
    }


    /// <summary>
    /// Update a calculation of the KS Statistic with new data.
    /// </summary>
    /// <param name="data1">The first of two data sets.</param>
    /// <param name="data2">The second of two data sets.</param>
    public void Update(double[] data1, double[] data2)
    {
      Compute( StatsFunctions.Sort( StatsFunctions.NaNRemove( data1 ) ),
               StatsFunctions.Sort( StatsFunctions.NaNRemove( data2 ) ) );
    }


    /// <summary>
    /// Update a calculation of the KS Statistic with new data.
    /// </summary>
    /// <param name="data1">The first of two data sets.</param>
    /// <param name="data2">The second of two data sets.</param>
    public void Update(IDFColumn data1, IDFColumn data2)
    {
      // Each column is converted into a new numeric column before NaN removal and sorting. The
      // returned values are cast back to DFNumericColumn so that the DFNumericColumn overload of
      // Compute is chosen.
      Compute( (DFNumericColumn)StatsFunctions.Sort( StatsFunctions.NaNRemove( (IDFColumn)new DFNumericColumn( data1.Name, data1 ) ) ),
               (DFNumericColumn)StatsFunctions.Sort( StatsFunctions.NaNRemove( (IDFColumn)new DFNumericColumn( data2.Name, data2 ) ) ) );
    }


    /// <summary>
    /// Makes a deep copy of the test object.
    /// </summary>
    public object Clone()
    {
      // Only the computed scalars are copied; no data is retained. ksConst_ is copied so the
      // copy's CriticalValue matches the original's.
      TwoSampleKSTest copy = new TwoSampleKSTest();
      copy.N1_ = N1_;
      copy.N2_ = N2_;
      copy.ksConst_ = ksConst_;
      copy.p_ = p_;
      copy.statistic_ = statistic_;
      copy.alpha_ = alpha_;
      return copy;
    }

    private double GetCriticalValue( double alpha )
    {
      NMathFunctions.DoubleUnaryFunction function =
        new NMathFunctions.DoubleUnaryFunction( KSCDF );

      // Inverts the statistic's CDF at 1 - alpha. D never exceeds 1, so the bracket [0, 1.05]
      // contains every reachable value.
      double x = ProbabilityDistribution.InverseCdfUsingBracket(
        function, 1.0 - alpha, 0.0, 1.05 );

      return Math.Abs( x );
    }

    private void Compute( double[] sorted1, double[] sorted2 )
    {
      N1_ = sorted1.Length;
      N2_ = sorted2.Length;
      statistic_ = ComputeKSStatistic( sorted1, sorted2 );
      double rootn1p2 =
        Math.Sqrt( (double)N1_ * N2_ / ( N1_ + N2_ ) );
      // The effective-size term sqrt(N1 N2 / (N1 + N2)) is adjusted by 0.12 + 0.11/sqrt. For
      // example, N1 = N2 = 50 gives sqrt = 5, so ksConst = 5 + 0.12 + 0.022 = 5.142.
      ksConst_ = rootn1p2 + 0.12 + 0.11 / rootn1p2;
      // P is the asymptotic tail probability evaluated at the scaled statistic ksConst * D.
      p_ = ProbKS( ksConst_ * statistic_ );
    }


    private double ComputeKSStatistic( double[] sorted1, double[] sorted2 )
    {
      int num1 = 0, num2 = 0;
      double val1 = 0.0, val2 = 0.0, dist, maxDist = 0.0, cdf1 = 0.0, cdf2 = 0.0;
      bool finished1 = false, finished2 = false;
      int index1 = 0, index2 = 0;

      // Both samples must be non-empty. This also keeps the divisions by N1_ and N2_ below away
      // from zero.
      if ( sorted1.Length == 0 || sorted2.Length == 0 )
      {
        throw new InvalidArgumentException(
          "Both data sets must contain one or more " +
          "valid values in TwoSampleKSTest." );
      }

      // Merge walk over both sorted samples, tracking each empirical CDF. When the current values
      // are equal, both branches run in the same pass, so tied values step both CDFs before the
      // distance is measured. For example, {1,2} and {2,3} give distances 0.5, 0.5 and 0, so D =
      // 0.5.
      do
      {
        if ( !finished1 ) val1 = sorted1[index1];
        if ( !finished2 ) val2 = sorted2[index2];
        // Once a sample is exhausted its last value stays in val1 or val2, and only the other
        // sample keeps advancing until it is also exhausted.
        // Decided before sample 1 steps, so exhausting sample 1 in this pass does not also step
        // sample 2 before the distance is measured.
        bool step2 = finished1 || ( val2 <= val1 && !finished2 );
        if ( finished2 || ( val1 <= val2 && !finished1 ) )
        {
          num1++;
          cdf1 = (double)num1 / N1_;
          if ( index1 < sorted1.Length - 1 )
          {
            index1++;
          }
          else
          {
            finished1 = true;
          }
        }
        if ( step2 )
        {
          num2++;
          cdf2 = (double)num2 / N2_;
          if ( index2 < sorted2.Length - 1 )
          {
            index2++;
          }
          else
          {
            finished2 = true;
          }
        }
        // Measured after each step; the loop ends with both CDFs at 1, so the final distance is 0.
        dist = Math.Abs( cdf2 - cdf1 );
        if ( dist > maxDist ) maxDist = dist;
      } while ( !finished1 || !finished2 );
      return maxDist;
    }


    private void Compute( int[] sorted1, int[] sorted2 )
    {
      N1_ = sorted1.Length;
      N2_ = sorted2.Length;
      statistic_ = ComputeKSStatistic( sorted1, sorted2 );
      double rootn1p2 =
        Math.Sqrt( (double)N1_ * N2_ / ( N1_ + N2_ ) );
      ksConst_ = rootn1p2 + 0.12 + 0.11 / rootn1p2;
      p_ = ProbKS( ksConst_ * statistic_ );
    }


    private double ComputeKSStatistic( int[] sorted1, int[] sorted2 )
    {
      int num1 = 0, num2 = 0;
      double val1 = 0.0, val2 = 0.0, dist, maxDist = 0.0, cdf1 = 0.0, cdf2 = 0.0;
      bool finished1 = false, finished2 = false;
      int index1 = 0, index2 = 0;

      if ( sorted1.Length == 0 || sorted2.Length == 0 )
      {
        throw new InvalidArgumentException(
          "Both data sets must contain one or more " +
          "valid values in TwoSampleKSTest." );
      }

      do
      {
        if ( !finished1 ) val1 = sorted1[index1];
        if ( !finished2 ) val2 = sorted2[index2];
        bool step2 = finished1 || ( val2 <= val1 && !finished2 );
        if ( finished2 || ( val1 <= val2 && !finished1 ) )
        {
          num1++;
          cdf1 = (double)num1 / N1_;
          if ( index1 < sorted1.Length - 1 )
          {
            index1++;
          }
          else
          {
            finished1 = true;
          }
        }
        if ( step2 )
        {
          num2++;
          cdf2 = (double)num2 / N2_;
          if ( index2 < sorted2.Length - 1 )
          {
            index2++;
          }
          else
          {
            finished2 = true;
          }
        }
        dist = Math.Abs( cdf2 - cdf1 );
        if ( dist > maxDist ) maxDist = dist;
      } while ( !finished1 || !finished2 );
      return maxDist;
    }

    private void Compute( DoubleVector sorted1, DoubleVector sorted2 )
    {
      N1_ = sorted1.Length;
      N2_ = sorted2.Length;
      statistic_ = ComputeKSStatistic( sorted1, sorted2 );
      double rootn1p2 =
        Math.Sqrt( (double)N1_ * N2_ / ( N1_ + N2_ ) );
      ksConst_ = rootn1p2 + 0.12 + 0.11 / rootn1p2;
      p_ = ProbKS( ksConst_ * statistic_ );
    }

    private double ComputeKSStatistic( DoubleVector sorted1, DoubleVector sorted2 )
    {
      int num1 = 0, num2 = 0;
      double val1 = 0.0, val2 = 0.0, dist, maxDist = 0.0, cdf1 = 0.0, cdf2 = 0.0;
      bool finished1 = false, finished2 = false;
      int index1 = 0, index2 = 0;

      if ( sorted1.Length == 0 || sorted2.Length == 0 )
      {
        throw new InvalidArgumentException(
          "Both data sets must contain one or more " +
          "valid values in TwoSampleKSTest." );
      }

      do
      {
        if ( !finished1 ) val1 = sorted1[index1];
        if ( !finished2 ) val2 = sorted2[index2];
        bool step2 = finished1 || ( val2 <= val1 && !finished2 );
        if ( finished2 || ( val1 <= val2 && !finished1 ) )
        {
          num1++;
          cdf1 = (double)num1 / N1_;
          if ( index1 < sorted1.Length - 1 )
          {
            index1++;
          }
          else
          {
            finished1 = true;
          }
        }
        if ( step2 )
        {
          num2++;
          cdf2 = (double)num2 / N2_;
          if ( index2 < sorted2.Length - 1 )
          {
            index2++;
          }
          else
          {
            finished2 = true;
          }
        }
        dist = Math.Abs( cdf2 - cdf1 );
        if ( dist > maxDist ) maxDist = dist;
      } while ( !finished1 || !finished2 );
      return maxDist;
    }

    private void Compute( DFNumericColumn sorted1, DFNumericColumn sorted2 )
    {
      N1_ = sorted1.Count;
      N2_ = sorted2.Count;
      statistic_ = ComputeKSStatistic( sorted1, sorted2 );
      double rootn1p2 =
        Math.Sqrt( (double)N1_ * N2_ / ( N1_ + N2_ ) );
      ksConst_ = rootn1p2 + 0.12 + 0.11 / rootn1p2;
      p_ = ProbKS( ksConst_ * statistic_ );
    }

    private double ComputeKSStatistic( DFNumericColumn sorted1, DFNumericColumn sorted2 )
    {
      int num1 = 0, num2 = 0;
      double val1 = 0.0, val2 = 0.0, dist, maxDist = 0.0, cdf1 = 0.0, cdf2 = 0.0;
      bool finished1 = false, finished2 = false;
      int index1 = 0, index2 = 0;

      if ( sorted1.Count == 0 || sorted2.Count == 0 )
      {
        throw new InvalidArgumentException(
          "Both data sets must contain one or more " +
          "valid values in TwoSampleKSTest." );
      }

      do
      {
        if ( !finished1 ) val1 = sorted1[index1];
        if ( !finished2 ) val2 = sorted2[index2];
        bool step2 = finished1 || ( val2 <= val1 && !finished2 );
        if ( finished2 || ( val1 <= val2 && !finished1 ) )
        {
          num1++;
          cdf1 = (double)num1 / N1_;
          if ( index1 < sorted1.Count - 1 )
          {
            index1++;
          }
          else
          {
            finished1 = true;
          }
        }
        if ( step2 )
        {
          num2++;
          cdf2 = (double)num2 / N2_;
          if ( index2 < sorted2.Count - 1 )
          {
            index2++;
          }
          else
          {
            finished2 = true;
          }
        }
        dist = Math.Abs( cdf2 - cdf1 );
        if ( dist > maxDist ) maxDist = dist;
      } while ( !finished1 || !finished2 );
      return maxDist;
    }


    // Computes the Kolmogorov-Smirnov significance probability.
    private static double ProbKS( double alam )
    {
      // Sums the alternating series 2 * sum over j of (-1)^(j-1) * exp(-2 j^2 alam^2).
      int limit = 100;
      double eps1 = 0.001, eps2 = 1.0e-8;
      int j;
      double a2, fac = 2.0, sum = 0.0, term, termBF = 0.0;

      a2 = -2.0 * alam * alam;
      for ( j = 1; j <= limit; j++ )
      {
        term = fac * Math.Exp( a2 * j * j );
        sum += term;
        // Stops once a term falls to 0.1% of the previous term's magnitude or to 1e-8 of the
        // running sum.
        if ( Math.Abs( term ) <= eps1 * termBF || Math.Abs( term ) <= eps2 * sum )
          return sum;

        fac = -fac;
        termBF = Math.Abs( term );
      }
      // For alam near 0 the terms barely shrink, so the loop can run out of terms. Returning 1
      // there matches P = 1 for a tiny statistic.
      return 1.0;  // got to end, didn't converge, return 1.0
    }

    private double KSCDF( double x )
    {
      // The CDF of D is 1 minus the tail probability, using this object's current ksConst_.
      return 1.0 - ProbKS( ksConst_ * x );
    }

    /// <summary>
    /// Default significance level.
    /// </summary>
    static double DEFAULT_ALPHA = 0.01;

    private const string N1Name_ = "N1";
    private const string N2Name_ = "N2";
    private const string ksConstName_ = "ksConst";
    private const string pName_ = "p";
    private const string statisticName_ = "statistic";
    private const string alphaName_ = "alpha";

    private int N1_;
    private int N2_;
    private double ksConst_;
    private double p_;
    private double statistic_;
    private double alpha_ = DEFAULT_ALPHA;
  }
}
