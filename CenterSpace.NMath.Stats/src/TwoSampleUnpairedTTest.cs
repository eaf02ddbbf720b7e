using System;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
/// <summary>
/// This class tests whether the means of two independent samples are equal,
/// given that standard deviations are unknown, but assumed equal. The pooled
/// algorithm is used as opposed to the separate variance algorithm.
/// </summary>
[Serializable]
public class TwoSampleUnpairedTTest : ICloneable{
        /// <summary>
        /// These defaults feed only the parameterless constructor. Samples of size 2 with standard
        /// deviation 1 keep ComputeValues from throwing.
        /// </summary>
        static double DEFAULT_SAMPLE_MEAN = 0;
        static double DEFAULT_SAMPLE_STANDARD_DEVIATION = 1;
        static int DEFAULT_SAMPLE_SIZE = 2;
        static double DEFAULT_ALPHA = .01;
        static HypothesisType DEFAULT_TYPE = HypothesisType.TwoSided;
         /// <summary>
        /// Reset TwoSampleUnpairedTTest class default Alpha value with the given alpha.
        /// Value is used when class constructor with no parameters is created.
        /// </summary>
        public static double DefaultAlpha {
            get { return DEFAULT_ALPHA; }
            // This changes the alpha for every instance created later in the process, but not for
            // instances that already exist.
            set { DEFAULT_ALPHA = value;}
        }
        /// <summary>
        /// Reset TwoSampleUnpairedTTest class default HypothesisType value with the
        /// given value. Value is used when class constructor with no parameters is created.
        /// </summary>
        public static HypothesisType DefaultType {
            get { return DEFAULT_TYPE; }
            set { DEFAULT_TYPE = value;}
        }
         
  /// <summary>
  /// constructs an instance with the default test type and alpha value,
  /// and samples of mean 0, standard deviation 1 and size 2
  /// </summary>
  public TwoSampleUnpairedTTest()
    : this(DEFAULT_SAMPLE_MEAN, DEFAULT_SAMPLE_STANDARD_DEVIATION, DEFAULT_SAMPLE_SIZE, DEFAULT_SAMPLE_MEAN, DEFAULT_SAMPLE_STANDARD_DEVIATION, DEFAULT_SAMPLE_SIZE) {
  }

  /// <summary>
  /// Constructs a test for specified parameters.
  /// </summary>
  /// <param name="xbar1">sample 1 mean</param>
  /// <param name="s1">sample 1 standard deviation</param>
  /// <param name="n1">sample 1 size</param>
  /// <param name="xbar2">sample 2 mean</param>
  /// <param name="s2">sample 2 standard deviation</param>
  /// <param name="n2">sample 2 size</param>
  public TwoSampleUnpairedTTest( double xbar1, double s1, int n1,
                                  double xbar2, double s2, int n2 )
    : this(xbar1, s1, n1, xbar2, s2, n2, DEFAULT_ALPHA, DEFAULT_TYPE){
  }

  /// <summary>
  /// Constructs a test for specified parameters.
  /// </summary>
  /// <param name="xbar1">sample 1 mean</param>
  /// <param name="s1">sample 1 standard deviation</param>
  /// <param name="n1">sample 1 size</param>
  /// <param name="xbar2">sample 2 mean</param>
  /// <param name="s2">sample 2 standard deviation</param>
  /// <param name="n2">sample 2 size</param>
  /// <param name="alpha">significance level for reject/fail test</param>
  /// <param name="type">hypothesis type</param>
  public TwoSampleUnpairedTTest( double xbar1, double s1, int n1,
                                  double xbar2, double s2, int n2,
                                  double alpha, HypothesisType type ) {
    // All fields must be set before ComputeValues runs, because it reads every one of them.
    xbar1_ = xbar1;
    s1_ = s1;
    n1_ = n1;
    xbar2_ = xbar2;
    s2_ = s2;
    n2_ = n2;
    alpha_ = alpha;
    type_ = type;
    ComputeValues();
  }

  /// <summary>
  /// Constructs a test for specified parameters.
  /// </summary>
  /// <param name="data1">sample 1</param>
  /// <param name="data2">sample 2</param>
  public TwoSampleUnpairedTTest( DoubleVector data1, DoubleVector data2 )
    : this(NMathFunctions.NaNMean(data1), StatsFunctions.NaNStandardDeviation(data1, BiasType.Unbiased), StatsFunctions.NaNCount(data1)
        , NMathFunctions.NaNMean(data2), StatsFunctions.NaNStandardDeviation(data2, BiasType.Unbiased), StatsFunctions.NaNCount(data2), DEFAULT_ALPHA, DEFAULT_TYPE){
  }

  /// <summary>
  /// Constructs a test for specified parameters.
  /// </summary>
  /// <param name="data1">sample 1</param>
  /// <param name="data2">sample 2</param>
  /// <param name="alpha">significance level for reject/fail test</param>
  /// <param name="type">hypothesis type</param>
  public TwoSampleUnpairedTTest( DoubleVector data1, DoubleVector data2, double alpha, HypothesisType type )
  : this(NMathFunctions.NaNMean(data1), StatsFunctions.NaNStandardDeviation(data1, BiasType.Unbiased), StatsFunctions.NaNCount(data1)
        , NMathFunctions.NaNMean(data2), StatsFunctions.NaNStandardDeviation(data2, BiasType.Unbiased), StatsFunctions.NaNCount(data2), alpha, type){
  }

  /// <summary>
  /// Constructs a test for specified parameters.
  /// </summary>
  /// <param name="data1">sample 1</param>
  /// <param name="data2">sample 2</param>
  public TwoSampleUnpairedTTest( double[] data1, double[] data2 )
    : this(StatsFunctions.NaNMean(data1), StatsFunctions.NaNStandardDeviation(data1, BiasType.Unbiased), StatsFunctions.NaNCount(data1)
        , StatsFunctions.NaNMean(data2), StatsFunctions.NaNStandardDeviation(data2, BiasType.Unbiased), StatsFunctions.NaNCount(data2), DEFAULT_ALPHA, DEFAULT_TYPE){
  }

  /// <summary>
  /// Constructs a test for specified parameters.
  /// </summary>
  /// <param name="data1">sample 1</param>
  /// <param name="data2">sample 2</param>
  /// <param name="alpha">significance level for reject/fail test</param>
  /// <param name="type">hypothesis type</param>
  public TwoSampleUnpairedTTest( double[] data1, double[] data2, double alpha, HypothesisType type )
    : this(StatsFunctions.NaNMean(data1), StatsFunctions.NaNStandardDeviation(data1, BiasType.Unbiased), StatsFunctions.NaNCount(data1)
        , StatsFunctions.NaNMean(data2), StatsFunctions.NaNStandardDeviation(data2, BiasType.Unbiased), StatsFunctions.NaNCount(data2), alpha, type){
  }

  /// <summary>
  /// Constructs a test for specified parameters.
  /// </summary>
  /// <param name="data1">sample 1</param>
  /// <param name="data2">sample 2</param>
  public TwoSampleUnpairedTTest( int[] data1, int[] data2 )
    : this(StatsFunctions.Mean(data1), StatsFunctions.StandardDeviation(data1, BiasType.Unbiased), data1.Length
        , StatsFunctions.Mean(data2), StatsFunctions.StandardDeviation(data2, BiasType.Unbiased), data2.Length, DEFAULT_ALPHA, DEFAULT_TYPE){
  }

  /// <summary>
  /// Constructs a test for specified parameters.
  /// </summary>
  /// <param name="data1">sample 1</param>
  /// <param name="data2">sample 2</param>
  /// <param name="alpha">significance level for reject/fail test</param>
  /// <param name="type">hypothesis type</param>
  public TwoSampleUnpairedTTest( int[] data1, int[] data2, double alpha, HypothesisType type )
    : this(StatsFunctions.Mean(data1), StatsFunctions.StandardDeviation(data1, BiasType.Unbiased), data1.Length
        , StatsFunctions.Mean(data2), StatsFunctions.StandardDeviation(data2, BiasType.Unbiased), data2.Length, alpha, type){
  }

  /// <summary>
  /// Constructs a test for specified parameters.
  /// </summary>
  /// <param name="data1">sample 1</param>
  /// <param name="data2">sample 2</param>
  public TwoSampleUnpairedTTest( IDFColumn data1, IDFColumn data2 )
    : this(StatsFunctions.NaNMean(data1), StatsFunctions.NaNStandardDeviation(data1, BiasType.Unbiased), StatsFunctions.NaNCount(data1)
        , StatsFunctions.NaNMean(data2), StatsFunctions.NaNStandardDeviation(data2, BiasType.Unbiased), StatsFunctions.NaNCount(data2), DEFAULT_ALPHA, DEFAULT_TYPE){
  }

  /// <summary>
  /// Constructs a test for specified parameters.
  /// </summary>
  /// <param name="data1">sample 1</param>
  /// <param name="data2">sample 2</param>
  /// <param name="alpha">significance level for reject/fail test</param>
  /// <param name="type">hypothesis type</param>
  public TwoSampleUnpairedTTest( IDFColumn data1, IDFColumn data2, double alpha, HypothesisType type )
    : this(StatsFunctions.NaNMean(data1), StatsFunctions.NaNStandardDeviation(data1, BiasType.Unbiased), StatsFunctions.NaNCount(data1)
        , StatsFunctions.NaNMean(data2), StatsFunctions.NaNStandardDeviation(data2, BiasType.Unbiased), StatsFunctions.NaNCount(data2), alpha, type){
  }

  /// <summary>
  /// The distribution used by the unpaired <i>t</i> test.
  /// </summary>
  public TDistribution Distribution {
    get { return distribution_;}
  }

  /// <summary>
  /// The degrees of freedom of the distribution used by the unpaired
  /// <i>t</i> test.
  /// </summary>
  public int DegreesOfFreedom {
    get { return distribution_.DegreesOfFreedom;}
  }

  /// <summary>
  /// The significance level.
  /// </summary>
  public double Alpha {
    get  {return alpha_;}
    // Assigning a new value recomputes the critical values and the stored results, so they stay
    // consistent with the new alpha.
    set  {alpha_ = value; ComputeValues();}
  }

  /// <summary>
  /// The alternative hypothesis type.
  /// </summary>
  public HypothesisType Type {
    get  {return type_;}
    set  {type_ = value; ComputeValues();}
  }

  /// <summary>
  /// The sample mean of sample 1.
  /// </summary>
  public double Xbar1 {
    get  {return xbar1_;}
  }

  /// <summary>
  /// The sample standard deviation of sample 1.
  /// </summary>
  public double S1 {
    get  {return s1_;}
  }

  /// <summary>
  /// The sample size of sample 1.
  /// </summary>
  public int N1 {
    get  {return n1_;}
  }

  /// <summary>
  /// The sample mean of sample 2.
  /// </summary>
  public double Xbar2 {
    get  {return xbar2_;}
  }

  /// <summary>
  /// The sample standard deviation of sample 2.
  /// </summary>
  public double S2 {
    get  {return s2_;}
  }

  /// <summary>
  /// The sample size of sample 2.
  /// </summary>
  public int N2 {
    get  {return n2_;}
  }

  /// <summary>
  /// Returns the pooled estimate of the population standard deviation.
  /// </summary>
  public double SPooled {
    get  {return sp_;}
  }

  /// <summary>
  /// The computed test statistic.
  /// </summary>
  public double Statistic {
    get  {return statistic_;}
  }

  /// <summary>
  /// The standard error of the mean.
  /// </summary>
  public double SEM {
    get  {return sem_;}
  }

  /// <summary>
  /// The nonrejection bound on the left side. Not meaningful
  /// for one-sided tests to the right.
  /// </summary>		
  public double LeftCriticalValue {
    get  {return leftcv_;}
  }

  /// <summary>
  /// The nonrejection bound on the right side. Not meaningful
  /// for one-sided tests to the left.
  /// </summary>		
  public double RightCriticalValue {
    get  {return rightcv_;}
  }

  /// <summary>
  /// The asymptotic lower confidence limit of the difference between
  /// sample means. Not meaningful for one-sided tests to the left.
  /// </summary>
  public double LowerConfidenceLimit {
    // For the one-sided Left test, only the upper limit is finite. Both limits use rightcv_, which
    // is the upper quantile (1-alpha, or 1-alpha/2 for two-sided). The t distribution is
    // symmetric, so -leftcv_ would give the same result.
    get  {return (type_ == HypothesisType.Left) ? double.NegativeInfinity
                                            : (xbar1_-xbar2_) - rightcv_*sem_;}
  }

  /// <summary>
  /// The asymptotic upper confidence limit of the difference between
  /// sample means. Not meaningful for one-sided tests to the right.
  /// </summary>
  public double UpperConfidenceLimit {
    // As an example, with a mean difference of 2, sem_ of 0.5 and rightcv_ of 2.1, the two-sided
    // interval is 2 ± 1.05, which is 0.95 to 3.05.
    get  {return (type_ == HypothesisType.Right) ? double.PositiveInfinity
                                                     : (xbar1_-xbar2_) + rightcv_*sem_;}
  }

  /// <summary>
  /// The area under the Student's t curve to the left of the computed
  /// test statistic. This is the p-value for a one-sided test to the left.
  /// </summary>
  public double LeftProbability {
    get  {return pstat_;}
  }

  /// <summary>
  ///  The area under the Student's t curve to the right of the computed
  /// test statistic. This is the p-value for a one-sided test to the right.
  /// </summary>
  public double RightProbability {
    // Derived from the same CDF value, so the left and right probabilities always sum to 1.
    get  {return 1-pstat_;}
  }

  /// <summary>
  /// The probability that the decision to reject the null hypothesis
  /// was made in error. This is the p-value for a two-sided test, and the
  /// p-value for a one-sided test is determined from LeftProbability and
  /// RightProbability.
  /// </summary>
  public double P {
    get {
      switch( type_ ) {
      case HypothesisType.Left:
        return LeftProbability;     
      case HypothesisType.Right:
        return RightProbability;     
      case HypothesisType.TwoSided:
        // Doubles the smaller tail. For example, a left probability of 0.03 gives a two-sided
        // p-value of 0.06. The result stays at or below 1 because the smaller tail is at most 0.5.
        return 2 * (LeftProbability < RightProbability ? LeftProbability : RightProbability);     
      default:
        throw new InvalidArgumentException("Unknown HypothesisType enumerated value.");
      }
    }
  }

  /// <summary>
  /// True if test rejects the null hypothesis using alpha as the
  /// significance level
  /// </summary>
  public bool Reject {
    // The comparison is strict, so a p-value exactly equal to alpha retains the null hypothesis.
    get  {return P < alpha_;}
  }

  /// <summary>
  /// Reset sample 1 and sample 2 statistics with the given xbar, s, and n values.
  /// </summary>
  /// <param name="xbar1">new value for sample 1 mean</param>
  /// <param name="s1">new value for sample 1 standard deviation</param>
  /// <param name="n1">new value for sample 1 size </param>
  /// <param name="xbar2">new value for sample 2 mean</param>
  /// <param name="s2">new value for sample 2 standard deviation</param>
  /// <param name="n2">new value for sample 2 size </param>
  public void Update( double xbar1, double s1, int n1,
                      double xbar2, double s2, int n2 ) {
    // Alpha and type stay as they were; only the sample summaries are replaced.
    xbar1_ = xbar1;
    s1_ = s1;
    n1_ = n1;
    xbar2_ = xbar2;
    s2_ = s2;
    n2_ = n2;
    ComputeValues();
  }

  /// <summary>
  /// Reset sample statistics with the sample statistics of the given data sets.
  /// </summary>
  /// <param name="data1">new sample 1 data</param>
  /// <param name="data2">new sample 2 data</param>
  public void Update(DoubleVector data1, DoubleVector data2){
     // NaN entries are left out of the mean, the deviation and the count, so the sample size can
     // be smaller than the vector length.
     Update(NMathFunctions.NaNMean(data1), StatsFunctions.NaNStandardDeviation(data1, BiasType.Unbiased), StatsFunctions.NaNCount(data1)
        , NMathFunctions.NaNMean(data2), StatsFunctions.NaNStandardDeviation(data2, BiasType.Unbiased), StatsFunctions.NaNCount(data2));
  }

    /// <summary>
    /// Reset sample statistics with the sample statistics of the given data sets.
    /// </summary>
    /// <param name="data1">new sample 1 data</param>
    /// <param name="data2">new sample 2 data</param>
  public void Update( double[] data1, double[] data2 ){
    Update(StatsFunctions.NaNMean(data1), StatsFunctions.NaNStandardDeviation(data1, BiasType.Unbiased), StatsFunctions.NaNCount(data1)
         , StatsFunctions.NaNMean(data2), StatsFunctions.NaNStandardDeviation(data2, BiasType.Unbiased), StatsFunctions.NaNCount(data2));
  }

      /// <summary>
      /// Reset sample statistics with the sample statistics of the given data sets.
      /// </summary>
      /// <param name="data1">new sample 1 data</param>
      /// <param name="data2">new sample 2 data</param>
  public void Update( int[] data1, int[] data2 ){
    // The int overloads use the full Length as n, since ints have no NaN to exclude.
    Update(StatsFunctions.Mean(data1), StatsFunctions.StandardDeviation(data1, BiasType.Unbiased), data1.Length
         , StatsFunctions.Mean(data2), StatsFunctions.StandardDeviation(data2, BiasType.Unbiased), data2.Length);
  }

    /// <summary>
    /// Reset sample statistics with the sample statistics of the given data sets.
    /// </summary>
    /// <param name="data1">new sample 1 data</param>
    /// <param name="data2">new sample 2 data</param>
  public void Update( IDFColumn data1, IDFColumn data2 ){
    Update(StatsFunctions.NaNMean(data1), StatsFunctions.NaNStandardDeviation(data1, BiasType.Unbiased), StatsFunctions.NaNCount(data1)
         , StatsFunctions.NaNMean(data2), StatsFunctions.NaNStandardDeviation(data2, BiasType.Unbiased), StatsFunctions.NaNCount(data2));
  }

        /// <summary>
        /// cloning method as required by interface
        /// </summary>
        /// <returns>a copy of this test</returns>
  public object Clone(){
    // The parameterless constructor runs ComputeValues once on the defaults. The fields are then
    // copied over and the values recomputed, so a clone does not share this instance's
    // distribution object.
    TwoSampleUnpairedTTest t = new TwoSampleUnpairedTTest();
    t.alpha_ = alpha_;
    t.type_ = type_;
    t.xbar1_ = xbar1_;
    t.n1_ = n1_;
    t.s1_ = s1_;
    t.xbar2_ = xbar2_;
    t.n2_ = n2_;
    t.s2_ = s2_;
    t.ComputeValues();
    return t;
  }

  /// <summary>
  /// nice formatting for display
  /// </summary>
  /// <returns>a text summary of the test</returns>
  public override string ToString(){
    String n = "\r\n";
    System.Text.StringBuilder sb = new System.Text.StringBuilder();
    sb.Append(n);
    sb.Append("Two Sample t Test (Unpaired)" + n);
    sb.Append("----------------------------" + n);
    sb.Append(n);
    sb.Append("Sample means = " + xbar1_ + " and " + xbar2_ + n);
    sb.Append("Sample standard deviations = " + s1_ + " and " + s2_ + n);
    sb.Append("Sample sizes = " + n1_ + " and " + n2_ + n);
    sb.Append("Difference in means = " + (xbar1_ - xbar2_) + n);
    sb.Append("Pooled standard deviation = " + sp_ + n);
    sb.Append("Computed t statistic: " + statistic_ + ", df = " + distribution_.DegreesOfFreedom + n );
    sb.Append(n);
    switch( type_ ) {
    case HypothesisType.Left:
      sb.Append("Hypothesis type: one-sided to the left" + n);		
      sb.Append("Null hypothesis: true difference in means = 0" + n);		
      sb.Append("Alt hypothesis: true difference in means < 0" + n);		
      break;
    case HypothesisType.Right:
      sb.Append("Hypothesis type: one-sided to the right" + n);		
      sb.Append("Null hypothesis: true difference in means = 0" + n);		
      sb.Append("Alt hypothesis: true difference in means > 0" + n);		
      break;
    case HypothesisType.TwoSided:
      sb.Append("Hypothesis type: two-sided" + n);		
      sb.Append("Null hypothesis: true difference in means = 0" + n);		
      sb.Append("Alt hypothesis: true difference in means != 0" + n);		
      break;
    default:
        throw new InvalidArgumentException("Unknown HypothesisType enumerated value.");
    }
    sb.Append("P-value: " + P + n);
    sb.Append("Decision:" + (Reject ? " REJECT " : " RETAIN ") + "the null hypothesis for alpha = " + alpha_ + n);
    // The level is printed as 1-alpha regardless of type. For a one-sided test, one of the two
    // limits is infinite.
    sb.Append(1-alpha_ + " confidence interval: " + LowerConfidenceLimit + " " + UpperConfidenceLimit + n);
    return sb.ToString();
  }


  private void ComputeValues(){
    // The pooled variance divides by n1+n2-2, and each sample adds n-1 degrees of freedom. Sizes
    // below 2 are rejected before any field derived from them is changed.
    if( n1_ < 2 || n2_ < 2 ) {
      throw new InvalidArgumentException("Sample size cannot be less than two.");
    }
    // find pooled sample standard deviation
    double t1 = (n1_-1) * s1_ * s1_;
    double t2 = (n2_-1) * s2_ * s2_;
    // Pools by degrees of freedom. For example, sums of 16 and 36 with n1=5 and n2=7 give
    // sqrt(52/10), about 2.28.
    sp_ = Math.Sqrt((t1 + t2)/(n1_+n2_-2));
    //find standard error of the mean
    sem_ = sp_*Math.Sqrt(1/(double)n1_ + 1/(double)n2_);
    // A zero here happens only when both standard deviations are zero. Without this check the
    // statistic would become infinite or NaN.
    if( sem_ == 0 ) {
      throw new InvalidArgumentException("Faulty data. Standard error of the mean " +
                            "equals zero, causing division by zero.");
    }
    // A positive value means sample 1 has the larger mean. This matches the "Right" hypothesis
    // that the difference is greater than 0.
    statistic_ = (xbar1_ - xbar2_)/sem_;
    // The degrees of freedom must be set before the CDF and inverse-CDF calls below, because they
    // read them.
    distribution_.DegreesOfFreedom = n1_ + n2_ - 2;
    pstat_ = distribution_.CDF(statistic_);
    switch( type_ ) {
    case HypothesisType.Right:
    case HypothesisType.Left:
      // One-sided tests put all of alpha in a single tail. Both bounds are still stored, and the
      // accessors use only the relevant one.
      leftcv_ = distribution_.InverseCDF(alpha_);
      rightcv_ = distribution_.InverseCDF(1-alpha_);
      break;
    case HypothesisType.TwoSided:
      // Two-sided tests split alpha across both tails. For example, with alpha = 0.01, each tail
      // has 0.005.
      leftcv_ = distribution_.InverseCDF(alpha_/2);
      rightcv_ = distribution_.InverseCDF(1-alpha_/2);
      break;
    default:
      throw new InvalidArgumentException("Unknown HypothesisType enumerated value.");
    }
  }

  
  // The state of this hypothesis test
  private double alpha_;   
  private HypothesisType type_;
  private double xbar1_;
  private int n1_;
  private double s1_;
  private double xbar2_;
  private int n2_;
  private double s2_;
  private double sp_;  // pooled standard deviation
  private double statistic_;

  private double sem_;
  private double leftcv_;
  private double rightcv_;
  private double pstat_;

  //
  // Student's t distribution
  //
  private TDistribution distribution_ = new TDistribution();

  //
  // Serialization strings
  //
  private const String alphaName_ = "alpha";
  private const String typeName_ = "type";
  private const String xbar1Name_ = "xbar1";
  private const String n1Name_ = "n1";
  private const String s1Name_ = "s1";
  private const String xbar2Name_ = "xbar2";
  private const String n2Name_ = "n2";
  private const String s2Name_ = "s2";

}  // End class TwoSampleUnpairedTTest.
}//  End namespace CenterSpace.NMath.Stats
