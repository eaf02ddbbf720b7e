using System;
using System.Text;

using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats {

  /// <summary>
  /// Perform a one-sample Z test.
  /// </summary>

  [Serializable]
  public class OneSampleZTest : ICloneable {
    #region Class Methods

    /// <summary>
    /// These defaults are static and not readonly, so DefaultAlpha and DefaultType can change them
    /// at run time. Each constructor reads them only at the moment it runs, so instances built
    /// earlier keep the values they were given.
    /// </summary>
    private static double DEFAULT_SAMPLE_MEAN = 0;
    private static int DEFAULT_SAMPLE_SIZE = 1;
    private static double DEFAULT_POPULATION_MEAN = 0;
    private static double DEFAULT_POPULATION_STANDARD_DEVIATION = 1;
    /// <summary>
    /// DefaultAlpha overwrites this field, so after such an assignment the parameterless and
    /// four-argument constructors use the new value and no longer use 0.01.
    /// </summary>
    private static double DEFAULT_ALPHA = 0.01;
    private static HypothesisType DEFAULT_TYPE = HypothesisType.TwoSided;
    #endregion Class Methods

    #region Constructors
    /// <summary>
    /// Create a <c>OneSampleZTest</c> with the default SampleMean (<c>0</c>), SampleSize (<c>1</c>), default PopulationMean (<c>0</c>), default PopulationStandardDeviation (<c>1</c>), base Alpha (<c>0.01</c>), and base hypothesis type (<c>HypothesisType.TwoSided</c>) to perform the Z test on.
    /// </summary>

    public OneSampleZTest()
      : this(DEFAULT_SAMPLE_MEAN, DEFAULT_SAMPLE_SIZE, DEFAULT_POPULATION_MEAN, DEFAULT_POPULATION_STANDARD_DEVIATION) { }
    /// <summary>
    /// Create a <c>OneSampleZTest</c> with the specified SampleMean, SampleSize, PopulationMean, PopulationStandardDeviation, default Alpha (<c>0.01</c>), and default hypothesis type (<c>HypothesisType.TwoSided</c>) to perform the Z test on.
    /// </summary>
    /// <param name="xbar">The mean of the sample.</param>
    /// <param name="n">The size of the sample.</param>
    /// <param name="mu0">The mean of the population.</param>
    /// <param name="sigma">The standard deviation of the population.</param>

    public OneSampleZTest(double xbar, int n, double mu0, double sigma)
      : this(xbar, n, mu0, sigma, DEFAULT_ALPHA, DEFAULT_TYPE) { }

    /// <summary>
    /// Field initializers run before the constructor body, so the standard normal already exists
    /// when the six-argument constructor calls ComputeValues. The mean is 0 and the deviation is 1
    /// because the statistic is standardized before it is passed to CDF and InverseCDF.
    /// </summary>
    private NormalDistribution distribution_ = new NormalDistribution(0.0, 1.0);
    /// <summary>
    /// Create a <c>OneSampleZTest</c>.
    /// </summary>
    /// <param name="xbar">The mean of the sample.</param>
    /// <param name="n">The size of the sample.</param>
    /// <param name="mu0">The mean of the population.</param>
    /// <param name="sigma">The standard deviation of the population.</param>
    /// <param name="alpha">The alpha value to test against.</param>
    /// <param name="type">The type of hypothesis test to perform.</param>

    public OneSampleZTest(double xbar, int n, double mu0, double sigma, double alpha, HypothesisType type) {
      // Every input is stored before ComputeValues runs because that method reads all six fields.
      // If the sample size or deviation is invalid, it throws from inside the constructor.
      alpha_ = alpha;
      type_ = type;
      xbar_ = xbar;
      n_ = n;
      mu0_ = mu0;
      sigma_ = sigma;

      // The derived fields are filled in here and again after each setter or Update, so the
      // getters never hold values from older inputs.
      ComputeValues();
    }
    /// <summary>
    /// Create a <c>OneSampleZTest</c> with the sample mean and size computed from 
    /// the specified data set, the specified population mean and standard deviation to 
    /// test, the default Alpha (<c>0.01</c>), and the default hypothesis type 
    /// (<c>HypothesisType.TwoSided</c>) to perform the Z test on.
    /// </summary>
    /// <remarks>
    /// Any <c>NaN</c> elements in <paramref name="data"/> are ignored.  If all of the 
    /// elements have a valid value, the sample size is equal to the length of the 
    /// <c>DoubleVector</c> and the mean is computed using the length.  If there are no 
    /// valid data values, the sample size is <c>0</c> and the sample mean is <c>NaN</c>.
    /// </remarks>
    /// <param name="data">The sample.</param>
    /// <param name="mu0">The mean of the population.</param>
    /// <param name="sigma">The standard deviation of the population.</param>

    public OneSampleZTest(DoubleVector data, double mu0, double sigma)
      : this(NMathFunctions.NaNMean(data), StatsFunctions.NaNCount(data), mu0, sigma) { }
    /// <summary>
    /// Create a <c>OneSampleZTest</c> with the sample mean and size computed from the 
    /// specified data set and specified population mean, standard deviation, alpha, 
    /// and hypothesis type.
    /// </summary>
    /// <remarks>
    /// Any <c>NaN</c> elements in <paramref name="data"/> are ignored.  If all of the 
    /// elements have a valid value, the sample size is equal to the length of the 
    /// <c>DoubleVector</c> and the mean is computed using the length.  If there are no 
    /// valid data values, the sample size is <c>0</c> and the sample mean is <c>NaN</c>.
    /// </remarks>
    /// <param name="data">The sample.</param>
    /// <param name="mu0">The mean of the population.</param>
    /// <param name="sigma">The standard deviation of the population.</param>
    /// <param name="alpha">The alpha value to test against.</param>
    /// <param name="type">The type of hypothesis test to perform.</param>

    public OneSampleZTest(DoubleVector data, double mu0, double sigma, double alpha, HypothesisType type)
      : this(NMathFunctions.NaNMean(data), StatsFunctions.NaNCount(data), mu0, sigma, alpha, type) { }
    /// <summary>
    /// Create a <c>OneSampleZTest</c> with the sample mean and size computed from 
    /// the specified data set, the specified population mean and standard deviation to 
    /// test, the default Alpha (<c>0.01</c>), and the default hypothesis type 
    /// (<c>HypothesisType.TwoSided</c>) to perform the Z test on.
    /// </summary>
    /// <param name="data">The sample.</param>
    /// <param name="mu0">The mean of the population.</param>
    /// <param name="sigma">The standard deviation of the population.</param>

    public OneSampleZTest(double[] data, double mu0, double sigma)
      : this(StatsFunctions.NaNMean(data), StatsFunctions.NaNCount(data), mu0, sigma) { }
    /// <summary>
    /// Create a <c>OneSampleZTest</c> with the sample mean and size computed from 
    /// the specified data set and the specified population mean, standard deviation, 
    /// alpha, and hypothesis type to perform the Z test on.
    /// </summary>
    /// <param name="data">The sample.</param>
    /// <param name="mu0">The mean of the population.</param>
    /// <param name="sigma">The standard deviation of the population.</param>
    /// <param name="alpha">The alpha value to test against.</param>
    /// <param name="type">The type of hypothesis test to perform.</param>

    public OneSampleZTest(double[] data, double mu0, double sigma, double alpha, HypothesisType type)
      : this(StatsFunctions.NaNMean(data), StatsFunctions.NaNCount(data), mu0, sigma, alpha, type) { }
    /// <summary>
    /// Create a <c>OneSampleZTest</c> with the sample mean and size computed from 
    /// the specified data set, the specified population mean and standard deviation to 
    /// test, the default Alpha (<c>0.01</c>), and the default hypothesis type 
    /// (<c>HypothesisType.TwoSided</c>) to perform the Z test on.
    /// </summary>
    /// <param name="data">The sample.</param>
    /// <param name="mu0">The mean of the population.</param>
    /// <param name="sigma">The standard deviation of the population.</param>

    public OneSampleZTest(Int32[] data, double mu0, double sigma)
      : this(StatsFunctions.Mean(data), data.Length, mu0, sigma) { }
    /// <summary>
    /// Create a <c>OneSampleZTest</c> with the sample mean and size computed from 
    /// the specified data set and the specified population mean, standard deviation, 
    /// alpha, and hypothesis type to perform the Z test on.
    /// </summary>
    /// <param name="data">The sample.</param>
    /// <param name="mu0">The mean of the population.</param>
    /// <param name="sigma">The standard deviation of the population.</param>
    /// <param name="alpha">The alpha value to test against.</param>
    /// <param name="type">The type of hypothesis test to perform.</param>

    public OneSampleZTest(Int32[] data, double mu0, double sigma, double alpha, HypothesisType type)
      : this(StatsFunctions.Mean(data), data.Length, mu0, sigma, alpha, type) { }
    /// <summary>
    /// Create a <c>OneSampleZTest</c> with the sample mean and size computed from 
    /// the specified data set, the specified population mean and standard deviation to 
    /// test, the default Alpha (<c>0.01</c>), and the default hypothesis type 
    /// (<c>HypothesisType.TwoSided</c>) to perform the Z test on.
    /// </summary>
    /// <remarks>
    /// If the specified <c>IDFColumn</c> contains any missing data values (<c>NaN</c>), 
    /// they are ignored in the calculation of <c>SampleMean</c> and <c>SampleSize</c>.
    /// </remarks>
    /// <param name="data">The sample.</param>
    /// <param name="mu0">The mean of the population.</param>
    /// <param name="sigma">The standard deviation of the population.</param>

    public OneSampleZTest(IDFColumn data, double mu0, double sigma)
      : this(StatsFunctions.NaNMean(data), StatsFunctions.NaNCount(data), mu0, sigma) { }
    /// <summary>
    /// Create a <c>OneSampleZTest</c> with the sample mean and size computed from 
    /// the specified data set and the specified population mean, standard deviation, 
    /// alpha, and hypothesis type to perform the Z test on.
    /// </summary>
    /// <remarks>
    /// If the specified <c>IDFColumn</c> contains any missing data values (<c>NaN</c>), 
    /// they are ignored in the calculation of <c>SampleMean</c> and <c>SampleSize</c>.
    /// </remarks>
    /// <param name="data">The sample.</param>
    /// <param name="mu0">The mean of the population.</param>
    /// <param name="sigma">The standard deviation of the population.</param>
    /// <param name="alpha">The alpha value to test against.</param>
    /// <param name="type">The type of hypothesis test to perform.</param>

    public OneSampleZTest(IDFColumn data, double mu0, double sigma, double alpha, HypothesisType type)
      : this(StatsFunctions.NaNMean(data), StatsFunctions.NaNCount(data), mu0, sigma, alpha, type) { }
    #endregion Constructors

    #region Properties
    /// <summary>
    /// The normal distribution used to compute p-values and critical values.
    /// </summary>

    public NormalDistribution Distribution {
      get { return distribution_; }
    }
    /// <summary>
    /// Get/Set the alpha value to test the statistic against.
    /// </summary>

    public double Alpha {
      get { return alpha_; }
      set { alpha_ = value; ComputeValues(); }
    }
    /// <summary>
    /// Get/Set the type of hypothesis test to perform.
    /// </summary>

    public HypothesisType Type {
      get { return type_; }
      set { type_ = value; ComputeValues(); }
    }
    /// <summary>
    /// Get the sample mean.
    /// </summary>

    public double Xbar {
      get { return xbar_; }
    }
    /// <summary>
    /// Get the sample size.
    /// </summary>

    public int N {
      get { return n_; }
    }
    /// <summary>
    /// Get the population mean.
    /// </summary>

    public double Mu0 {
      get { return mu0_; }
    }
    /// <summary>
    /// Get the population standard deviation
    /// </summary>

    public double Sigma {
      get { return sigma_; }
    }
    /// <summary>
    /// Get the computed Z-statistic.
    /// </summary>

    public double Statistic {
      get { return statistic_; }
    }
    /// <summary>
    /// Get the standard error of the mean.
    /// </summary>

    public double SEM {
      get { return sem_; }
    }
    /// <summary>
    /// Get the left-sided critical value.
    /// </summary>

    public double LeftCriticalValue {
      get { return leftcv_; }
    }
    /// <summary>
    /// Get the right-sided critical value.
    /// </summary>

    public double RightCriticalValue {
      get { return rightcv_; }
    }
    /// <summary>
    /// Get the lower confidence limit for the specified Alpha value and hypothesis type.
    /// </summary>

    public double LowerConfidenceLimit {
      get {
        if (type_ == HypothesisType.Left) {
          return Double.NegativeInfinity;
        }
        else {
          // Both limits use the upper critical value. The standard normal is symmetric, so
          // rightcv_ equals -leftcv_. With alpha 0.05 two-sided, xbar 10 and sem 2, rightcv_ is
          // about 1.96 and the interval is about 6.08 to 13.92.
          return xbar_ - rightcv_ * sem_;
        }
      }
    }
    /// <summary>
    /// Get the upper confidence limit for the specified Alpha value and hypothesis type.
    /// </summary>

    public double UpperConfidenceLimit {
      get {
        if (type_ == HypothesisType.Right) {
          // A right-sided test is open above, so its upper limit is infinite. The Left case is
          // handled the same way for the lower limit.
          return Double.PositiveInfinity;
        }
        else {
          return xbar_ + rightcv_ * sem_;
        }
      }
    }
    /// <summary>
    /// Get the probability of the statistic in the left-side of the distribution.
    /// </summary>

    public double LeftProbability {
      // pstat_ is the standard normal CDF evaluated at the statistic. A statistic of 0 gives 0.5
      // on each side.
      get { return pstat_; }
    }
    /// <summary>
    /// Get the probability of the statistic in the right-side of the distribution.
    /// </summary>

    public double RightProbability {
      get { return 1.0 - pstat_; }
    }
    /// <summary>
    /// Get the p-value for the chosen alternative.
    /// </summary>

    public double P {
      get {
        switch (type_) {
          case HypothesisType.Left:
            return LeftProbability;
          case HypothesisType.Right:
            return RightProbability;
          case HypothesisType.TwoSided:
            // The smaller tail is doubled so that the p-value cannot go above 1. For example, a
            // statistic of 1.96 gives a right tail of about 0.025, so P is about 0.05.
            return 2.0 * (LeftProbability < RightProbability ? LeftProbability : RightProbability);
          default:
            throw new InvalidArgumentException("Unknown HypothesisType enumerated value.");
        }
      }
    }
    /// <summary>
    /// Get a <c>bool</c> value indicating whether the test rejects the null hypothesis.
    /// </summary>
    /// <remarks>
    /// If this value is true, the test rejects the null hypothesis. If it is 
    /// false, the test does not reject the null hypothesis.
    /// <para>
    /// This value is equivalent to (P &lt; Alpha).</para>
    /// </remarks>

    public bool Reject {
      // The comparison is strict, so a p-value exactly equal to alpha retains the null hypothesis.
      get { return P < alpha_; }
    }
    /// <summary>
    /// Gets or sets the default significance level for all instances of this class.
    /// </summary>
    /// <remarks>
    /// If this property is not explicitly assigned, its initial value is 0.01.
    /// </remarks>

    public static double DefaultAlpha {
      get { return DEFAULT_ALPHA; }
      // Changing this value affects every instance built afterwards in the process, but none that
      // already exist.
      set { DEFAULT_ALPHA = value; }
    }
    /// <summary>
    /// Gets or sets the default <c>Type</c> for all instances of this class.
    /// </summary>
    /// <remarks>
    /// If this property is not explicitly assigned, its initial value is 
    /// <c>HypothesisType.TwoSided</c>.
    /// </remarks>

    public static HypothesisType DefaultType {
      get { return DEFAULT_TYPE; }
      set { DEFAULT_TYPE = value; }
    }
    #endregion Properties

    #region Update methods
    /// <summary>
    /// Update the <c>OneSampleZTest</c> with the given sample mean and sample size, without changing the test alpha or hypothesis type.
    /// </summary>
    /// <param name="xbar">The sample mean.</param>
    /// <param name="n">The number of samples.</param>

    public void Update(double xbar, int n) {
      // No check happens here. ComputeValues throws if n is below 1, and by that point the new
      // xbar and n are already stored.
      xbar_ = xbar;
      n_ = n;

      ComputeValues();
    }
    /// <summary>
    /// Update the <c>OneSampleZTest</c> with sample mean and sample size computed 
    /// from the specified data without changing the test alpha or hypothesis type.
    /// </summary>
    /// <remarks>
    /// Any <c>NaN</c> elements in <paramref name="data"/> are ignored.  If all of the 
    /// elements have a valid value, the sample size is equal to the length of the 
    /// <c>DoubleVector</c> and the mean is computed using the length.  If there are no 
    /// valid data values, the sample size is <c>0</c> and the sample mean is <c>NaN</c>.
    /// </remarks>
    /// <param name="data">The data the new sample mean and sample size will be computed 
    /// from.</param>

    public void Update(DoubleVector data) {
      // When every value is NaN, NaNCount returns 0, so ComputeValues throws instead of running
      // the test on an empty sample.
      Update(NMathFunctions.NaNMean(data), StatsFunctions.NaNCount(data));
    }
    /// <summary>
    /// Update the <c>OneSampleZTest</c> with sample mean and sample size computed from 
    /// the specified data without changing the test alpha or hypothesis type.
    /// </summary>
    /// <param name="data">The data the new sample mean and sample size will be computed 
    /// from.</param>

    public void Update(double[] data) {
      Update(StatsFunctions.NaNMean(data), StatsFunctions.NaNCount(data));
    }
    /// <summary>
    /// Update the <c>OneSampleZTest</c> with sample mean and sample size computed from 
    /// the specified data without changing the alpha or hypothesis type.
    /// </summary>
    /// <param name="data">The data the new sample mean and sample size will be computed 
    /// from.</param>

    public void Update(Int32[] data) {
      // This overload does no NaN filtering because an Int32 cannot be NaN. The length alone is
      // the sample size, and an empty array makes ComputeValues throw.
      Update(StatsFunctions.Mean(data), data.Length);
    }
    /// <summary>
    /// Update the <c>OneSampleZTest</c> with sample mean and sample size computed from 
    /// the specified data without changing the test alpha or hypothesis type.
    /// </summary>
    /// <remarks>
    /// If the specified <c>IDFColumn</c> contains any missing data values (<c>NaN</c>), 
    /// they are ignored in the calculation of <c>SampleMean</c> and <c>SampleSize</c>.
    /// </remarks>
    /// <param name="data">The data the new sample mean and sample size will be computed 
    /// from.</param>

    public void Update(IDFColumn data) {
      Update(StatsFunctions.NaNMean(data), StatsFunctions.NaNCount(data));
    }
    /// <summary>
    /// Update the <c>OneSampleZTest</c> with given population mean and population 
    /// standard deviation without changing the test alpha or hypothesis type.
    /// </summary>
    /// <param name="mu0">The population mean.</param>
    /// <param name="sigma">The population standard deviation.</param>

    public void Update(double mu0, double sigma) {
      // A sigma of 0 makes sem_ 0 and causes a throw. A negative sigma is not rejected. It flips
      // the sign of the statistic and also of the confidence limits.
      mu0_ = mu0;
      sigma_ = sigma;

      ComputeValues();
    }
    /// <summary>
    /// Update the <c>OneSampleZTest</c> with the specifeid sample mean, sample size, 
    /// population mean, and population standard deviation without changing the test 
    /// alpha or hypothesis type.
    /// </summary>
    /// <param name="xbar">The sample mean.</param>
    /// <param name="n">The sample size.</param>
    /// <param name="mu0">The mean of the population.</param>
    /// <param name="sigma">The standard deviation of the population.</param>

    public void Update(double xbar, int n, double mu0, double sigma) {
      xbar_ = xbar;
      n_ = n;
      mu0_ = mu0;
      sigma_ = sigma;

      ComputeValues();
    }
    /// <summary>
    /// Update the <c>OneSampleZTest</c> with the sample mean and sample size computed 
    /// from the specified data and specifeid population mean and population standard 
    /// deviation without changing the test alpha or hypothesis type.
    /// </summary>
    /// <remarks>
    /// Any <c>NaN</c> elements in <paramref name="data"/> are ignored.  If all of the 
    /// elements have a valid value, the sample size is equal to the length of the 
    /// <c>DoubleVector</c> and the mean is computed using the length.  If there are no 
    /// valid data values, the sample size is <c>0</c> and the sample mean is <c>NaN</c>.
    /// </remarks>
    /// <param name="data">The data the new sample mean and sample size will be computed 
    /// from.</param>
    /// <param name="mu0">The population mean.</param>
    /// <param name="sigma">The population standard deviation.</param>

    public void Update(DoubleVector data, double mu0, double sigma) {
      Update(NMathFunctions.NaNMean(data), StatsFunctions.NaNCount(data), mu0, sigma);
    }
    /// <summary>
    /// Update the <c>OneSampleZTest</c> with the sample mean and sample size computed 
    /// from the specified data and specifeid population mean and population standard 
    /// deviation without changing the test alpha or hypothesis type.
    /// </summary>
    /// <param name="data">The data the new sample mean and sample size will be computed 
    /// from.</param>
    /// <param name="mu0">The population mean.</param>
    /// <param name="sigma">The population standard deviation.</param>

    public void Update(double[] data, double mu0, double sigma) {
      Update(StatsFunctions.NaNMean(data), StatsFunctions.NaNCount(data), mu0, sigma);
    }
    /// <summary>
    /// Update the <c>OneSampleZTest</c> with the sample mean and sample size computed 
    /// from the specified data and specifeid population mean and population standard 
    /// deviation without changing the test alpha or hypothesis type.
    /// </summary>
    /// <param name="data">The data the new sample mean and sample size will be computed 
    /// from.</param>
    /// <param name="mu0">The population mean.</param>
    /// <param name="sigma">The population standard deviation.</param>

    public void Update(Int32[] data, double mu0, double sigma) {
      Update(StatsFunctions.Mean(data), data.Length, mu0, sigma);
    }
    /// <summary>
    /// Update the <c>OneSampleZTest</c> with the sample mean and sample size computed 
    /// from the specified data and specifeid population mean and population standard 
    /// deviation without changing the test alpha or hypothesis type.
    /// </summary>
    /// <remarks>
    /// If the specified <c>IDFColumn</c> contains any missing data values (<c>NaN</c>), 
    /// they are ignored in the calculation of <c>SampleMean</c> and <c>SampleSize</c>.
    /// </remarks>
    /// <param name="data">The data the new sample mean and sample size will be computed 
    /// from.</param>
    /// <param name="mu0">The population mean.</param>
    /// <param name="sigma">The population standard deviation.</param>

    public void Update(IDFColumn data, double mu0, double sigma) {
      Update(StatsFunctions.NaNMean(data), StatsFunctions.NaNCount(data), mu0, sigma);
    }
    #endregion Update methods

    #region Clone method
    /// <summary>
    /// Create a new <c>OneSampleZTest</c> with the same alpha, test type, sample mean,
    /// sample size, population mean, and population standard deviation.
    /// </summary>
    /// <returns> A clone of this <c>OneSampleZTest</c></returns>

    public object Clone() {
      // The default constructor computes values from the default inputs first. That run always
      // succeeds, and then every field is overwritten and computed again below.
      OneSampleZTest test = new OneSampleZTest();

      test.alpha_ = alpha_;
      test.type_ = type_;
      test.xbar_ = xbar_;
      test.n_ = n_;
      test.sigma_ = sigma_;
      test.mu0_ = mu0_;

      // statistic_, sem_, the critical values and pstat_ are not copied. They are recomputed from
      // the copied inputs, and the result matches the source.
      test.ComputeValues();

      return test;
    }
    #endregion Clone Method

    #region ToString method
    /// <summary>
    /// Returns a  summary of the hypothesis test, critical value, p-value, summary of the estimate, and confidence interval.
    /// </summary>
    /// <returns>A string detailing the results of the hypothesis test</returns>

    public override String ToString() {
      string newline = "\r\n";
      StringBuilder sb = new StringBuilder();

      sb.Append(newline);
      sb.Append("One Sample Z Test" + newline);
      sb.Append("-----------------" + newline);
      sb.Append(newline);
      sb.Append("Sample mean = " + xbar_ + newline);
      sb.Append("Sample size = " + n_ + newline);
      sb.Append("Population mean = " + mu0_ + newline);
      sb.Append("Population standard deviation = " + sigma_ + newline);
      sb.Append("Computed Z statistic: " + statistic_ + newline);
      sb.Append(newline);

      switch (type_) {
        case HypothesisType.Left:
          sb.Append("Hypothesis type: one-sided to the left" + newline);
          sb.Append("Null hypothesis: sample mean = population mean" + newline);
          sb.Append("Alt hypothesis: sample mean < population mean" + newline);
          break;
        case HypothesisType.Right:
          sb.Append("Hypothesis type: one-sided to the right" + newline);
          sb.Append("Null hypothesis: sample mean = population mean" + newline);
          sb.Append("Alt hypothesis: sample mean > population mean" + newline);
          break;
        case HypothesisType.TwoSided:
          sb.Append("Hypothesis type: two-sided" + newline);
          sb.Append("Null hypothesis: sample mean = population mean" + newline);
          sb.Append("Alt hypothesis: sample mean != population mean" + newline);
          break;
        default:
          throw new InvalidArgumentException("Unknown HypothesisType enumerated value.");
      }

      sb.Append("P-value: " + P + newline);
      sb.Append((Reject ? "REJECT " : "RETAIN ") + "the null hypothesis for alpha = " + alpha_ + newline);

      // 1 - alpha_ is the confidence level for all hypothesis types. With the default alpha of
      // 0.01, the output reads 0.99.
      sb.Append(1 - alpha_ + " confidence interval: " +
                  LowerConfidenceLimit + " " + UpperConfidenceLimit + newline);

      return sb.ToString();
    }
    #endregion ToString method

    #region Protected/private methods
    /// <summary>
    /// These name constants are not referenced anywhere in the code shown here.
    /// </summary>
    private const string alphaName_ = "alpha";
    private const string typeName_ = "type";
    private const string xbarName_ = "xbar";
    private const string nName_ = "N";
    private const string sigmaName_ = "sigma";
    private const string mu0Name_ = "mu0";
    private double alpha_;
    private HypothesisType type_;
    private double xbar_;
    private int n_;
    private double mu0_;
    private double sigma_;

    // Computed values
    private double statistic_;
    private double sem_;
    private double leftcv_;
    private double rightcv_;
    private double pstat_;

    /// <summary>
    /// Compute the test statistics
    /// </summary>

    private void ComputeValues() {
      // This check runs first so that the square root below always has a positive argument and the
      // division by n never sees 0.
      if(n_ < 1) {
        throw new InvalidArgumentException("Sample size cannot be less than one.");
      }

      // The standard error is sigma divided by the square root of n. For example, sigma 6 and n 9
      // give a standard error of 2.
      sem_ = sigma_/Math.Sqrt((double) n_);
      // A zero standard error would give an infinite or NaN statistic, so it is rejected before
      // the division.
      if(sem_ == 0) {
        throw new InvalidArgumentException("Faulty data. Standard error of the mean equals zero, causing division by zero.");
      }
      statistic_ = (xbar_ - mu0_)/sem_;
      pstat_ = distribution_.CDF(statistic_);

      // A one-sided test puts all of alpha in a single tail, while a two-sided test splits it in
      // half. With alpha 0.05, the one-sided critical values are about ±1.645 and the two-sided
      // ones are about ±1.96.
      switch (type_) {
        case HypothesisType.Right:
        case HypothesisType.Left:
          leftcv_ = distribution_.InverseCDF(alpha_);
          rightcv_ = distribution_.InverseCDF(1.0 - alpha_);
          break;
        case HypothesisType.TwoSided:
          leftcv_ = distribution_.InverseCDF(alpha_/2.0);
          rightcv_ = distribution_.InverseCDF(1.0 - alpha_/2.0);
          break;
        default:
          throw new InvalidArgumentException("Unknown HypothesisType enumerated value.");
      }
    }
    #endregion Protected/private methods
  }
}
