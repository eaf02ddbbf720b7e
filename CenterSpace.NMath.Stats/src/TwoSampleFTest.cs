using System;
using System.Text;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats {

  /// <summary>
  /// Class to perform two sample hypothesis test for the equality of
  /// variances for normal populations.
  /// </summary>
  [Serializable]
  public class TwoSampleFTest : ICloneable {

    /// <summary>Constructs a two sample F-Test.  The test will be
    /// performed with the population standard deviations equal to one and
    /// the sample sizes equal to two.  The default Type is
    /// HypothesisType.TwoSided, and the default Alpha level (probability of type I error) is 0.01.
    /// </summary>
    public TwoSampleFTest()
      : this( DEFAULT_STANDARD_DEVIATION, DEFAULT_SAMPLE_SIZE, 
              DEFAULT_STANDARD_DEVIATION, DEFAULT_SAMPLE_SIZE ) { }


    /// <summary>
    /// Constructs a two sample F-Test.  The default Type is
    /// HypothesisType.TwoSided, and the default Alpha level (probability of type I error) is 0.01.
    /// </summary>
    /// <param name="s1">Standard deviation of first sample.</param>
    /// <param name="n1">Sample size of first sample.</param>
    /// <param name="s2">Standard deviation of second sample.</param>
    /// <param name="n2">Sample size of second sample.</param>
    public TwoSampleFTest( double s1, int n1, double s2, int n2 )
      : this( s1, n1, s2, n2, DEFAULT_ALPHA, DEFAULT_TYPE ) { }

    /// <summary>
    /// Field initializers run before any constructor body, so this distribution exists before
    /// ComputeValues sets its degrees of freedom, wherever this declaration sits in the class.
    /// </summary>
    private FDistribution distribution_ = new FDistribution( 2, 2 );

    /// <summary>
    /// Constructs a two sample F-Test with the specified alpha level 
    /// (probability of type I error) and hypothesis type.
    /// </summary>
    /// <param name="s1">Standard deviation of first sample.</param>
    /// <param name="n1">Sample size of first sample.</param>
    /// <param name="s2">Standard deviation of second sample.</param>
    /// <param name="n2">Sample size of second sample.</param>
    /// <param name="alpha">Probability of type I error.</param>
    /// <param name="type">HypothesisType of test.</param>
    public TwoSampleFTest( double s1, int n1, double s2, int n2,
                           double alpha, HypothesisType type ) {
      // All four inputs must be stored before ComputeValues, which reads every one of them.
      s1_ = s1;
      n1_ = n1;
      s2_ = s2;
      n2_ = n2;
      alpha_ = alpha;
      type_ = type;

      // Validates the inputs and fills the statistic, its probability and the critical values, so
      // invalid sizes or a zero second deviation throw from the constructor.
      ComputeValues();
    }


    /// <summary>
    /// Constructs a two sample F-Test with the specified sample data. 
    /// The default Type is
    /// HypothesisType.TwoSided, and the default Alpha level (probability of type I error) is 0.01.
    /// </summary>
    /// <param name="data1">First sample.</param>
    /// <param name="data2">Second sample.</param>
    public TwoSampleFTest( DoubleVector data1, DoubleVector data2 )
      : this( StatsFunctions.NaNStandardDeviation( data1,
                                                   BiasType.Unbiased ),
              StatsFunctions.NaNCount( data1 ),
              StatsFunctions.NaNStandardDeviation( data2,
                                                   BiasType.Unbiased ),
              StatsFunctions.NaNCount( data2 ),
              DEFAULT_ALPHA, DEFAULT_TYPE ) { }


    /// <summary>
    /// Constructs a two sample F-Test with the specified sample data and
    /// alpha level (probability of type I error) and hypothesis type.
    /// </summary>
    /// <param name="data1">First sample.</param>
    /// <param name="data2">Second sample.</param>
    /// <param name="alpha">Probability of type I error.</param>
    /// <param name="type">HypothesisType of test.</param>
    public TwoSampleFTest( DoubleVector data1, DoubleVector data2,
                           double alpha, HypothesisType type ) 
      : this( StatsFunctions.NaNStandardDeviation( data1, 
                                                   BiasType.Unbiased ), 
              StatsFunctions.NaNCount( data1 ), 
              StatsFunctions.NaNStandardDeviation( data2, 
                                                   BiasType.Unbiased ), 
              StatsFunctions.NaNCount( data2 ), 
              alpha, type ) { }


    /// <summary>
    /// Constructs a two sample F-Test with the specified sample data. 
    /// The default Type is
    /// HypothesisType.TwoSided, and the default Alpha level (probability of type I error) is 0.01.
    /// </summary>
    /// <param name="data1">First sample.</param>
    /// <param name="data2">Second sample.</param>
    public TwoSampleFTest( double[] data1, double[] data2 )
      : this( StatsFunctions.NaNStandardDeviation( data1,
                                                   BiasType.Unbiased ),
              StatsFunctions.NaNCount( data1 ),
              StatsFunctions.NaNStandardDeviation( data2,
              BiasType.Unbiased ),
              StatsFunctions.NaNCount( data2 ),
              DEFAULT_ALPHA, DEFAULT_TYPE ) { }


    /// <summary>
    /// Constructs a two sample F-Test with the specified integer sample 
    /// data and alpha level (probability of type I error) and hypothesis type.
    /// </summary>
    /// <param name="data1">First sample.</param>
    /// <param name="data2">Second sample.</param>
    /// <param name="alpha">Probability of type I error.</param>
    /// <param name="type">HypothesisType of test.</param>
    public TwoSampleFTest( int[] data1, int[] data2,
                           double alpha, HypothesisType type ) 
      : this( StatsFunctions.StandardDeviation( data1, 
                                                   BiasType.Unbiased ), 
              data1.Length, 
              StatsFunctions.StandardDeviation( data2, 
                                                   BiasType.Unbiased ), 
              data2.Length, 
              alpha, type ) { }


    /// <summary>
    /// Constructs a two sample F-Test with the specified integer sample data. 
    /// The default Type is
    /// HypothesisType.TwoSided, and the default Alpha level (probability of type I error) is 0.01.
    /// </summary>
    /// <param name="data1">First sample.</param>
    /// <param name="data2">Second sample.</param>
    public TwoSampleFTest( int[] data1, int[] data2 )
      : this( StatsFunctions.StandardDeviation( data1,
                                                   BiasType.Unbiased ),
              data1.Length,
              StatsFunctions.StandardDeviation( data2,
                                                   BiasType.Unbiased ),

              data2.Length,

              DEFAULT_ALPHA, DEFAULT_TYPE ) { }


    /// <summary>
    /// Constructs a two sample F-Test with the specified sample data and
    /// alpha level (probability of type I error) and hypothesis type.
    /// </summary>
    /// <param name="data1">First sample.</param>
    /// <param name="data2">Second sample.</param>
    /// <param name="alpha">Probability of type I error.</param>
    /// <param name="type">HypothesisType of test.</param>
    public TwoSampleFTest( double[] data1, double[] data2,
                           double alpha, HypothesisType type ) 
      : this( StatsFunctions.NaNStandardDeviation( data1, 
                                                   BiasType.Unbiased ), 
              StatsFunctions.NaNCount( data1 ), 
              StatsFunctions.NaNStandardDeviation( data2, 
                                                   BiasType.Unbiased ), 
              StatsFunctions.NaNCount( data2 ), 
              alpha, type ) { }


    /// <summary>
    /// Constructs a two sample F-Test with the specified IDFColumn sample data. 
    /// The default Type is
    /// HypothesisType.TwoSided, and the default Alpha level (probability of type I error) is 0.01.
    /// </summary>
    /// <param name="data1">First sample.</param>
    /// <param name="data2">Second sample.</param>
    public TwoSampleFTest( IDFColumn data1, IDFColumn data2 )
      : this( StatsFunctions.NaNStandardDeviation( data1, 
                                                   BiasType.Unbiased ),
              StatsFunctions.NaNCount( data1 ), 
              StatsFunctions.NaNStandardDeviation( data2, 
                                                   BiasType.Unbiased ),
              StatsFunctions.NaNCount( data2 ), 
              DEFAULT_ALPHA, DEFAULT_TYPE ) { }


    /// <summary>
    /// Constructs a two sample F-Test with the specified IDFColumn sample data and
    /// alpha level (probability of type I error) and hypothesis type.
    /// </summary>
    /// <param name="data1">First sample.</param>
    /// <param name="data2">Second sample.</param>
    /// <param name="alpha">Probability of type I error.</param>
    /// <param name="type">HypothesisType of test.</param>
    public TwoSampleFTest( IDFColumn data1, IDFColumn data2,
                           double alpha, HypothesisType type )
      : this( StatsFunctions.NaNStandardDeviation( data1, 
                                                   BiasType.Unbiased ), 
              StatsFunctions.NaNCount( data1 ),
              StatsFunctions.NaNStandardDeviation( data2, 
                                                   BiasType.Unbiased ), 
              StatsFunctions.NaNCount( data2 ),
              alpha, type ) { }


    /// <summary>Gets the F distribution used by the test.</summary>
    public FDistribution Distribution {
      // The same instance is reused and its degrees of freedom are overwritten on every recompute,
      // so a caller holding it sees later changes.
      get { return distribution_; }
    }

    /// <summary>Gets number of numerator degrees of freedom.</summary>
    public int DegreesOfFreedom1 {
      get { return distribution_.DegreesOfFreedom1; }
    }

    /// <summary>Gets number of denominator degrees of freedom.</summary>
    public int DegreesOfFreedom2 {
      get { return distribution_.DegreesOfFreedom2; }
    }

    /// <summary>Gets or sets probability of type I error (significance level).</summary>
    public double Alpha {
      get { return alpha_; }
      // The critical values depend on alpha, so they are recomputed on every set.
      set { alpha_ = value; ComputeValues(); }
    }

    /// <summary>Gets or sets hypothesis type, left, right, or twosided.</summary>
    public HypothesisType Type {
      get { return type_; }
      // The type selects one-tailed or two-tailed critical values, so it also triggers a
      // recompute.
      set { type_ = value; ComputeValues(); }
    }

    /// <summary>Gets standard deviation of first sample.</summary>
    public double S1 {
      get { return s1_; }
    }

    /// <summary>Gets size of first sample.</summary>  
    public int N1 {
      get { return n1_; }
    }

    /// <summary>Gets standard deviation of second sample.</summary>
    public double S2 {
      get { return s2_; }
    }

    /// <summary>Gets size of second sample.</summary>
    public int N2 {
      get { return n2_; }
    }

    /// <summary>Gets the value of the computed test statistic.</summary>
    public double Statistic {
      get { return statistic_; }
    }

    /// <summary>Critical value of distribution corresponding to computed statistic.</summary>
    public double LeftCriticalValue {
      get { return leftcv_; }
    }

    /// <summary>Critical value of distribution corresponding to computed statistic.</summary>
    public double RightCriticalValue {
      get { return rightcv_; }
    }

    /// <summary>Confidence limit using computed statistic and critical value.</summary>
    public double LowerConfidenceLimit {
      get {
        // A left-sided test bounds the ratio only from above, so the lower limit is fixed at zero.
        if ( type_ == HypothesisType.Left )
          return 0;
        else
          return statistic_ / rightcv_;
      }
    }

    /// <summary> Confidence limit using computed statistic and critical value.</summary>
    public double UpperConfidenceLimit {
      get {
        // A right-sided test bounds the ratio only from below, so the upper limit is unbounded.
        if ( type_ == HypothesisType.Right )
          return Double.PositiveInfinity;
        else
          return statistic_ / leftcv_;
      }
    }

    /// <summary>
    /// Probability of computed statistic assuming null hypothesis is true.
    /// </summary>
    public double LeftProbability {
      // This is the F CDF at the statistic, computed in ComputeValues.
      get { return pstat_; }
    }

    /// <summary>
    /// Probability 1 - (left probability) of computed statistic assuming
    /// null hypothesis is true.
    /// </summary>
    public double RightProbability {
      get { return 1.0 - pstat_; }
    }


    /// <summary> Minimum probability required to reject null hypothesis. </summary>
    public double P {
      // Derived from the stored CDF value on each read, so it follows the current Type without a
      // recompute.
      get {
        switch ( type_ ) {
          case HypothesisType.Left:
            return( LeftProbability );
          case HypothesisType.Right:
            return( RightProbability );
          case HypothesisType.TwoSided:
            // Twice the smaller tail; for example a left probability of 0.03 gives P = 0.06.
            return( 2.0 * ( ( LeftProbability < RightProbability ) ?
                            ( LeftProbability ) : ( RightProbability ) ) );
          default:
            throw new InvalidArgumentException("Unknown HypothesisType enumerated value.");
        }
      }
    }


    /// <summary>
    /// Gets true if p &lt; alpha so the null hypothesis should be rejected,
    /// false otherwise (retain the null hypothesis).
    /// </summary>
    public bool Reject {
      // Strict comparison, so P exactly equal to alpha retains the null hypothesis.
      get { return( P < alpha_ ); }
    }


    /// <summary> Gets or sets the default probability of type I error.</summary>
    public static double DefaultAlpha {
      get { return DEFAULT_ALPHA; }
      // Shared by all instances, but only constructors called later read it; existing tests keep
      // their own alpha.
      set { DEFAULT_ALPHA = value; }
    }


    /// <summary> Gets or sets the default hypothesis type.</summary>
    public static HypothesisType DefaultType {
      get { return DEFAULT_TYPE; }
      set { DEFAULT_TYPE = value; }
    }


    // Default values
    private static double DEFAULT_STANDARD_DEVIATION = 1.0;
    /// <summary>
    /// Two is the smallest size ComputeValues accepts, so the parameterless constructor passes
    /// validation.
    /// </summary>
    private static int DEFAULT_SAMPLE_SIZE = 2;
    private static double DEFAULT_ALPHA = 0.01;
    private static HypothesisType DEFAULT_TYPE = HypothesisType.TwoSided;



    /// <summary> Resets the standard deviations and sample size. </summary> 
    public void Update( double s1, int n1, double s2, int n2 ) {
      s1_ = s1;
      n1_ = n1;
      s2_ = s2;
      n2_ = n2;
      // The fields are assigned before validation runs, so a throw here leaves the new inputs
      // stored.
      ComputeValues();
    }

    /// <summary> 
    /// Resets the sample sizes, standard deviation of first sample,
    /// and standard deviation of second sample to the sizes and standard deviations
    /// of the vector data. Only doubles will be used in calculating the
    /// sample size and standard deviation.
    /// </summary> 
    public void Update( DoubleVector data1, DoubleVector data2 ) {
      Update( StatsFunctions.NaNStandardDeviation( data1, BiasType.Unbiased ),
              StatsFunctions.NaNCount( data1 ),
              StatsFunctions.NaNStandardDeviation( data2, BiasType.Unbiased ),
              StatsFunctions.NaNCount( data2 ) );
    }


    /// <summary> 
    /// Resets the sample sizes, standard deviation of first sample,
    /// and standard deviation of second sample to the sizes and standard deviations
    /// of the array data. Only doubles will be used in calculating the
    /// sample size and standard deviation.
    /// </summary> 
    public void Update( double[] data1, double[] data2 ) {
      Update( StatsFunctions.NaNStandardDeviation( data1, BiasType.Unbiased ),
              StatsFunctions.NaNCount( data1 ),
              StatsFunctions.NaNStandardDeviation( data2, BiasType.Unbiased ),
              StatsFunctions.NaNCount( data2 ) );
    }


    /// <summary> 
    /// Resets the sample sizes, standard deviation of first sample,
    /// and standard deviation of second sample to the sizes and standard deviations
    /// of the array data.
    /// </summary> 
    public void Update( int[] data1, int[] data2 ) {
      // Integer arrays have no NaN to skip, so the full length is the sample size.
      Update( StatsFunctions.StandardDeviation( data1, BiasType.Unbiased ),
              data1.Length,
              StatsFunctions.StandardDeviation( data2, BiasType.Unbiased ),
              data2.Length );
    }


    /// <summary> 
    /// Resets the sample sizes, standard deviation of first sample,
    /// and standard deviation of second sample to the sizes and standard deviations
    /// of the IDFColumn data. Only doubles will be used in calculating the
    /// sample size and standard deviation.
    /// </summary> 
    public void Update( IDFColumn data1, IDFColumn data2 ) {
      Update( StatsFunctions.NaNStandardDeviation( data1, BiasType.Unbiased ),
              StatsFunctions.NaNCount( data1 ),
              StatsFunctions.NaNStandardDeviation( data2, BiasType.Unbiased ),
              StatsFunctions.NaNCount( data2 ) );
    }


    /// <summary>
    /// Deep copy clone function.
    /// </summary>
    public object Clone() {
      // The parameterless constructor computes values for the defaults first; they are overwritten
      // below and recomputed.
      TwoSampleFTest ztest = new TwoSampleFTest();

      ztest.alpha_ = alpha_;
      ztest.type_ = type_;

      ztest.n1_ = n1_;
      ztest.s1_ = s1_;
      ztest.n2_ = n2_;
      ztest.s2_ = s2_;

      // Rebuilds the computed values and the clone's own distribution instead of sharing this
      // instance's.
      ztest.ComputeValues();

      return ztest;
    }


    /// <summary>Two Sample F-Test results as a string.</summary>
    public override string ToString() {
      // Each report line ends with a carriage return and line feed regardless of platform.
      string os = "\r\n";
      StringBuilder sb = new StringBuilder();

      sb.Append( os );
      sb.Append( "Two Sample F Test" + os );
      sb.Append( "-----------------" + os );
      sb.Append( os );

      sb.Append( "Sample Sizes = " + n1_ + " and " + n2_ + os );
      sb.Append( "Standard Deviations = " +
                 s1_ + " and " + s2_ + os );

      // Variances are squared from the stored deviations, not kept separately.
      sb.Append( "Variances = " +
                 s1_ * s1_ + " and " + s2_ * s2_ + os );

      sb.Append( "Computed F statistic: " + statistic_ +
                 ", num df = " + distribution_.DegreesOfFreedom1 + ", denom df = " + distribution_.DegreesOfFreedom2 + os );

      sb.Append( os );

      switch ( type_ ) {
        case HypothesisType.Left:
          sb.Append( "Hypothesis type: one-sided to the left" + os );
          sb.Append( "Null hypothesis: true ratio of variances = 1" + os );
          sb.Append( "Alt hypothesis: true ratio of variances < 1" + os );
          break;
        case HypothesisType.Right:
          sb.Append( "Hypothesis type: one-sided to the right" + os );
          sb.Append( "Null hypothesis: true ratio of variances = 1" + os );
          sb.Append( "Alt hypothesis: true ratio of variances > 1" + os );
          break;
        case HypothesisType.TwoSided:
          sb.Append( "Hypothesis type: two-sided" + os );
          sb.Append( "Null hypothesis: true ratio of variances = 1" + os );
          sb.Append( "Alt hypothesis: true ratio of variances != 1" + os );
          break;
        default:
          throw new InvalidArgumentException("Unknown HypothesisType enumerated value.");
      }

      // P and Reject read the current type and alpha, so the report matches the last settings.
      sb.Append( "P-value: " + P + os );

      sb.Append( ( Reject ? "REJECT " : "RETAIN " ) +
                 "the null hypothesis for alpha = " + alpha_ + os );

      // With the default alpha of 0.01 this line is labelled as a 0.99 interval.
      sb.Append( ( 1.0 - alpha_ ) + " confidence interval: " + LowerConfidenceLimit +
                 " " + UpperConfidenceLimit + os );

      return sb.ToString();
    }


    /// <summary>
    /// Computes the F statistic, its probability from the F distribution,
    /// and the lower and upper critical values of the distribution based
    /// on alpha and the HypothesisType.
    /// </summary>
    private void ComputeValues() {
      // Each sample needs at least two values so that both degrees of freedom, n - 1, are at least
      // one.
      if ( n1_ < 2 || n2_ < 2 ) {
        throw new InvalidArgumentException( "Sample size cannot be less than two." );
      }
      // Only the denominator deviation is checked; a zero first deviation gives a statistic of
      // zero, which is allowed.
      if ( s2_ == 0.0 ) {
        throw new InvalidArgumentException( "Faulty data. Sample standard deviation of zero causes division by zero." );
      }

      // The ratio of sample variances, for example s1 = 2 and s2 = 1 give F = 4.
      statistic_ = ( s1_ * s1_ ) / ( s2_ * s2_ );
      // With n1 = 11 and n2 = 21 the distribution is F(10, 20).
      distribution_.DegreesOfFreedom1 = n1_ - 1;
      distribution_.DegreesOfFreedom2 = n2_ - 1;

      // Both degrees of freedom must be set before the CDF and inverse CDF calls below.
      pstat_ = distribution_.CDF( statistic_ );

      switch ( type_ ) {
        case HypothesisType.Right:
        case HypothesisType.Left:
          // One-sided tests put all of alpha in one tail, so both critical values use alpha rather
          // than alpha / 2.
          leftcv_ = distribution_.InverseCDF( alpha_ );
          rightcv_ = distribution_.InverseCDF( 1.0 - alpha_ );
          break;
        case HypothesisType.TwoSided:
          // A two-sided test splits alpha between the tails, for example 0.005 in each at alpha =
          // 0.01.
          leftcv_ = distribution_.InverseCDF( alpha_ / 2.0 );
          rightcv_ = distribution_.InverseCDF( 1.0 - alpha_ / 2.0 );
          break;
        default:
          throw new InvalidArgumentException("Unknown HypothesisType enumerated value.");
      }
    }

    /// <summary> Name of alpha property.</summary>
    private const string alphaName_ = "alpha";
    /// <summary> Name of type property.</summary>
    private const string typeName_ = "type";
    /// <summary> Name of n1 property.</summary>
    private const string n1Name_ = "n1";
    /// <summary> Name of s1 property.</summary>
    private const string s1Name_ = "s1";
    /// <summary> Name of n2 property.</summary>
    private const string n2Name_ = "n2";
    /// <summary> Name of s2 property.</summary>
    private const string s2Name_ = "s2";

    // User input values.
    double alpha_;
    HypothesisType type_;

    double s1_; // Standard deviation of sample.
    int n1_;    // Number of samples.

    double s2_; // Standard deviation of sample.
    int n2_;    // Number of samples.

    // Computed values
    double statistic_; // F statistic.
    double leftcv_; // Lower critical value.
    double rightcv_; // Upper critical value.
    double pstat_; // Probability of statistic_;

  } // class TwoSampleFTest

} // namespace CenterSpace.NMath.Stats
