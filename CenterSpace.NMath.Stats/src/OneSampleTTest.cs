using System;
using System.Text;
using CenterSpace.NMath.Core;
using NMathStats = CenterSpace.NMath.Stats;

namespace CenterSpace.NMath.Stats
{
  ///<summary>
  ///Computes a one-sample t-test.
  ///This class returns a value, <c>Reject</c>, that represents the result of the statistical
  ///test.  <c>Reject</c> equals <c>true</c> if the null hypothesis should be rejected at
  ///significance level <c>alpha</c>.
  ///</summary>
  ///<remarks>
  ///Expects variance to be unknown.
  ///</remarks>
  [Serializable]
  public class OneSampleTTest : System.ICloneable
  {
    #region Constructors

    /// <overloads>
    /// Constructors for OneSampleTTest.
    /// </overloads>
    /// <summary>
    /// Create a OneSampleTTest object.
    /// </summary>
    public OneSampleTTest()
      : this( DEFAULT_SAMPLE_MEAN, DEFAULT_SAMPLE_STANDARD_DEVIATION, DEFAULT_SAMPLE_SIZE, DEFAULT_POPULATION_MEAN )
    {}

    /// <summary>
    /// Create a OneSampleTTest object.
    /// </summary>
    /// <param name="xbar">The sample mean.</param>
    /// <param name="s">The sample standard deviation.</param>
    /// <param name="n">The sample size.</param>
    /// <param name="mu0">The population mean.</param>
    public OneSampleTTest( double xbar, double s, int n, double mu0 )
      : this( xbar, s, n, mu0, DEFAULT_ALPHA, DEFAULT_TYPE )
    {}

    /// <summary>
    /// Create a OneSampleTTest object.
    /// </summary>
    /// <param name="xbar">The sample mean.</param>
    /// <param name="s">The sample standard deviation.</param>
    /// <param name="n">The sample size.</param>
    /// <param name="mu0">The population mean.</param>
    /// <param name="alpha">The significance level.</param>
    /// <param name="type">The hypothesis type. Use enum values.</param>
    public OneSampleTTest( double xbar, double s, int n, double mu0, double alpha,
      HypothesisType type )
    {
      // The fields are set first because ComputeValues reads all of them, and it runs once here so
      // that every derived result is filled in before the object is used.
      xbar_ = xbar;
      s_ = s;
      n_ = n;
      mu0_ = mu0;
      alpha_ = alpha;
      type_ = type;
      ComputeValues();
    }

    /// <summary>
    /// Create a OneSampleTTest object.  Sample mean and standard deviation are computed
    /// from the DoubleVector data.
    /// </summary>
    /// <param name="data">The DoubleVector containing the sample.</param>
    /// <param name="mu0">The population mean.</param>
    public OneSampleTTest( DoubleVector data, double mu0 ) :
      this( NMathFunctions.NaNMean( data ), StatsFunctions.NaNStandardDeviation( data, BiasType.Unbiased ),
      StatsFunctions.NaNCount( data ), mu0, DEFAULT_ALPHA, DEFAULT_TYPE )
    {}

    /// <summary>
    /// Create a OneSampleTTest object.  Sample mean and standard deviation are computed
    /// from the DoubleVector data.
    /// </summary>
    /// <param name="data">The DoubleVector containing the sample.</param>
    /// <param name="mu0">The population mean.</param>
    /// <param name="alpha">The significance level.</param>
    /// <param name="type">The hypothesis type. Use enum values.</param>
    public OneSampleTTest( DoubleVector data, double mu0,
      double alpha, HypothesisType type ) :
      this( NMathFunctions.NaNMean( data ), StatsFunctions.NaNStandardDeviation( data, BiasType.Unbiased ),
      StatsFunctions.NaNCount( data ), mu0, alpha, type )
    {}

    /// <summary>
    /// Create a OneSampleTTest object.  Sample mean and standard deviation are computed
    /// from the double[] data.
    /// </summary>
    /// <param name="data">The double[] containing the sample.</param>
    /// <param name="mu0">The population mean.</param>
    public OneSampleTTest( double[] data, double mu0 ) :
      this( StatsFunctions.NaNMean( data ), StatsFunctions.NaNStandardDeviation( data, BiasType.Unbiased ),
      StatsFunctions.NaNCount( data ), mu0, DEFAULT_ALPHA, DEFAULT_TYPE )
    {}

    /// <summary>
    /// Create a OneSampleTTest object.  Sample mean and standard deviation are computed
    /// from the double[] data.
    /// </summary>
    /// <param name="data">The double[] containing the sample.</param>
    /// <param name="mu0">The population mean.</param>
    /// <param name="alpha">The significance level.</param>
    /// <param name="type">The hypothesis type. Use enum values.</param>
    public OneSampleTTest( double[] data, double mu0,
      double alpha, HypothesisType type ) :
      this( StatsFunctions.NaNMean( data ), StatsFunctions.NaNStandardDeviation( data, BiasType.Unbiased ),
      StatsFunctions.NaNCount( data ), mu0, alpha, type )
    {}

    /// <summary>
    /// Create a OneSampleTTest object.  Sample mean and standard deviation are computed
    /// from the int[] data.
    /// </summary>
    /// <param name="data">The int[] containing the sample.</param>
    /// <param name="mu0">The population mean.</param>
    public OneSampleTTest( int[] data, double mu0 ) :
      this( StatsFunctions.Mean( data ), StatsFunctions.StandardDeviation( data, BiasType.Unbiased ), data.Length,
      mu0, DEFAULT_ALPHA, DEFAULT_TYPE )
    {}

    /// <summary>
    /// Create a OneSampleTTest object.  Sample mean and standard deviation are computed
    /// from the int[] data.
    /// </summary>
    /// <param name="data">The int[] containing the sample.</param>
    /// <param name="mu0">The population mean.</param>
    /// <param name="alpha">The significance level.</param>
    /// <param name="type">The hypothesis type. Use enum values.</param>
    public OneSampleTTest( int[] data, double mu0,
      double alpha, HypothesisType type ) :
      this( StatsFunctions.Mean( data ), StatsFunctions.StandardDeviation( data, BiasType.Unbiased ),
      data.Length, mu0, alpha, type )
    {}

    /// <summary>
    /// Create a OneSampleTTest object.  Sample mean and standard deviation are computed
    /// from the IDFColumn data.
    /// </summary>
    /// <param name="data">The IDFColumn containing the sample.</param>
    /// <param name="mu0">The population mean.</param>
    public OneSampleTTest( IDFColumn data, double mu0 ) :
      this( StatsFunctions.NaNMean( data ), StatsFunctions.NaNStandardDeviation( data, BiasType.Unbiased ),
      StatsFunctions.NaNCount( data ), mu0, DEFAULT_ALPHA, DEFAULT_TYPE )
    {}

    /// <summary>
    /// Create a OneSampleTTest object.  Sample mean and standard deviation are computed
    /// from the IDFColumn data.
    /// </summary>
    /// <param name="data">The IDFColumn containing the sample.</param>
    /// <param name="mu0">The population mean.</param>
    /// <param name="alpha">The significance level.</param>
    /// <param name="type">The hypothesis type. Use enum values.</param>
    public OneSampleTTest( IDFColumn data, double mu0,
      double alpha, HypothesisType type ) :
      this( StatsFunctions.NaNMean( data ), StatsFunctions.NaNStandardDeviation( data, BiasType.Unbiased ),
      StatsFunctions.NaNCount( data ), mu0, alpha, type )
    {}
    #endregion Constructors

    #region Public Properties

    /// <summary>
    /// The t distribution whose degrees of freedom ComputeValues sets to n - 1 on every recompute.
    /// </summary>
    public TDistribution Distribution
    {
      get { return distribution_; }
    }

    /// <summary>
    /// This is n - 1. For example, with a sample size of 10 it is 9.
    /// </summary>
    public int DegreesOfFreedom
    {
      get { return distribution_.DegreesOfFreedom; }
    }

    /// <summary>
    /// Returns or sets the significance value alpha for the t-test.
    /// Default value = 0.01.
    /// </summary>
    /// <value>the significance value <c>alpha</c></value>
    public double Alpha
    {
      get { return alpha_; }
      // Setting this recomputes the critical values and the confidence limits, so they always
      // match the current alpha.
      set { alpha_ = value; ComputeValues(); }
    }

    /// <summary>
    /// Returns or sets the type of hypothesis test to perform.
    /// </summary>
    /// <value>The type of hypothesis test to perform.</value>
    public HypothesisType Type
    {
      get { return type_; }
      // Changing the type changes how the critical values split alpha, so the results are
      // recomputed.
      set { type_ = value; ComputeValues(); }
    }

    /// <summary>
    /// Returns the sample mean.
    /// </summary>
    /// <value>The sample mean, <c>xbar</c>.</value>
    public double Xbar
    {
      get { return xbar_; }
    }

    /// <summary>
    /// Returns the sample standard deviation.
    /// </summary>
    /// <value>The sample standard deviation.</value>
    public double S
    {
      get { return s_; }
    }

    /// <summary>
    /// Sample size.
    /// </summary>
    public int N
    {
      get { return n_; }
    }

    /// <summary>
    /// Returns the population mean.
    /// </summary>
    /// <value>The population mean.</value>
    public double Mu0
    {
      get { return mu0_; }
    }

    /// <summary>
    /// Returns the computed statistic value from the t-test.
    /// </summary>
    /// <value>Returns the computed statistic value.</value>
    public double Statistic
    {
      get { return statistic_; }
    }

    /// <summary>
    /// Returns the computed standard error in the mean.
    /// </summary>
    /// <value>
    /// Returns the computed standard error in the mean.
    /// </value>
    public double SEM
    {
      get { return sem_; }
    }

    /// <summary>
    /// Returns the left critical value that was used to compute the confidence intervals.
    /// </summary>
    /// <value>
    /// Returns the left critical value that was used to compute the confidence intervals.
    /// </value>
    public double LeftCriticalValue
    {
      get { return leftcv_; }
    }

    /// <summary>
    /// Returns the right critical value.
    /// </summary>
    /// <value>
    /// Returns the right critical value that was used to compute the confidence intervals.
    /// </value>
    public double RightCriticalValue
    {
      get { return rightcv_; }
    }

    /// <summary>
    /// Returns the lower confidence limit.
    /// </summary>
    /// <value>
    /// Returns the lower confidence limit of the confidence interval. Returns all
    /// values up to negative infinity for left hypothesis test.
    /// </value>
    public double LowerConfidenceLimit
    {
      get {
        if( type_ == HypothesisType.Left )
        {
          return double.NegativeInfinity;
        }

        // A t distribution is symmetric, so the left critical value is minus the right one. That
        // lets the lower limit be written with rightcv_. For example, with xbar = 10, rightcv =
        // 2.262 and SEM = 0.5, the lower limit is 10 - 1.131 = 8.869.
        return xbar_ - rightcv_*sem_;
      }
    }

    /// <summary>
    /// Returns the upper confidence limit.
    /// </summary>
    /// <value>
    /// Returns the upper confidence limit of the confidence
    /// interval. Returns all values up to positive infinity for right hypothesis test.
    /// </value>
    public double UpperConfidenceLimit
    {
      get {
        if( type_ == HypothesisType.Right )
        {
          return double.PositiveInfinity;
        }

        // In a Left test, rightcv_ is the 1 - alpha quantile. That gives a one-sided upper limit
        // whose lower bound is negative infinity.
        return xbar_ + rightcv_*sem_;
      }
    }

    /// <summary>
    /// Returns the probability that the null hypothesis is true on the left side of
    /// the t-distribution.
    /// </summary>
    /// <value>
    /// Returns the probability that the null hypothesis is true on the left
    /// side of the t-distribution.
    /// </value>
    public double LeftProbability
    {
      // This is the CDF of the t statistic, P(T <= t), as set in ComputeValues.
      get { return pstat_; }
    }

    /// <summary>
    /// Returns the probability that the null hypothesis is true on the right side of
    /// the t-distribution.
    /// </summary>
    /// <value>
    /// Returns the probability that the null hypothesis is true on the right
    /// side of the t-distribution.
    /// </value>
    public double RightProbability
    {
      // This is the upper tail, P(T > t). Together with LeftProbability it sums to 1.
      get { return 1D-pstat_; }
    }

    /// <summary>
    /// Returns the p-value of the t-test.
    /// </summary>
    /// <value>The p-value of the t-test.</value>
    public double P
    {
      get {
        switch( type_ )
        {
        case HypothesisType.Left:
          return LeftProbability;
        case HypothesisType.Right:
          return RightProbability;
        case HypothesisType.TwoSided:
          // The two-sided p-value is twice the smaller tail. For example, with left = 0.03 and
          // right = 0.97, P is 0.06.
          return 2D*(LeftProbability < RightProbability ? LeftProbability : RightProbability);
        default:
          throw new InvalidArgumentException("Unknown HypothesisType enumerated value.");
        }
      }
    }

    /// <summary>
    /// Returns true if the null hypothesis should be rejected at significance level <c>alpha</c>.
    /// </summary>
    /// <value>
    /// Returns true if the null hypothesis should be rejected at significance level <c>alpha</c>.
    /// </value>
    public bool Reject
    {
      // The comparison is strict, so a p-value exactly equal to alpha retains the null hypothesis.
      get { return this.P < alpha_; }
    }

    /// <summary>
    /// Gets or sets the default value of the significance level alpha.
    /// </summary>
    /// <value>The default significance level <c>alpha</c>.</value>
    /// <remarks>
    /// Used in the class' constructors.  Defaults to 0.01.
    /// </remarks>
    public static double DefaultAlpha
    {
      get { return DEFAULT_ALPHA; }
      // This changes a static value shared by the whole process. It only affects objects
      // constructed afterwards, because existing instances keep their own alpha_.
      set { DEFAULT_ALPHA = value; }
    }

    /// <summary>
    /// Returns or sets the default hypothesis type.
    /// </summary>
    /// <value>
    /// The default hypothesis type.
    /// </value>
    /// <remarks>
    /// Used in the class' constructors.  Defaults to HypothesisType.TwoSided.
    /// </remarks>
    public static HypothesisType DefaultType
    {
      get { return DEFAULT_TYPE; }
      // This is process-wide like DefaultAlpha. It only affects later constructions and field
      // initialisers.
      set { DEFAULT_TYPE = value; }
    }

    #endregion

    #region Public methods
    /// <summary>
    /// This replaces the sample summary and recomputes. If n &lt; 2 or the standard error is zero,
    /// it throws after the fields have already been overwritten.
    /// </summary>
    public void Update(double xbar, double s, int n)
    {
      xbar_ = xbar;
      s_ = s;
      n_ = n;
      ComputeValues();
    }

    public void Update(double mu0)
    {
      mu0_ = mu0;
      ComputeValues();
    }

    public void Update( double xbar, double s, int n, double mu0)
    {
      // mu0 is stored before delegating, so the single ComputeValues call in the three-argument
      // Update sees the new population mean.
      mu0_ = mu0;
      Update( xbar, s, n );
    }

    public void Update(double[] data)
    {
      // NaN entries are skipped, so n_ counts only the non-NaN values and may be smaller than
      // data.Length.
      xbar_ = StatsFunctions.NaNMean(data);
      s_ = StatsFunctions.NaNStandardDeviation(data, BiasType.Unbiased);
      n_ = StatsFunctions.NaNCount(data);
      ComputeValues();
    }

    public void Update(double[] data, double mu0)
    {
      mu0_ = mu0;
      Update( data );
    }

    public void Update(int[] data)
    {
      // An int array cannot hold NaN, so every element is counted and n_ is simply the length.
      xbar_ = StatsFunctions.Mean(data);
      s_ = StatsFunctions.StandardDeviation(data, BiasType.Unbiased);
      n_ = data.Length;
      ComputeValues();
    }

    public void Update(int[] data, double mu0)
    {
      mu0_ = mu0;
      Update( data );
    }

    public void Update( DoubleVector data)
    {
      xbar_ = NMathFunctions.NaNMean(data);
      s_ = StatsFunctions.NaNStandardDeviation(data, BiasType.Unbiased);
      n_ = StatsFunctions.NaNCount(data);
      ComputeValues();
    }

    public void Update( DoubleVector data, double mu0)
    {
      mu0_ = mu0;
      Update( data );
    }

    public void Update(IDFColumn data)
    {
      xbar_ = StatsFunctions.NaNMean(data);
      s_ = StatsFunctions.NaNStandardDeviation(data, BiasType.Unbiased);
      n_ = StatsFunctions.NaNCount(data);
      ComputeValues();
    }

    public void Update( IDFColumn data, double mu0)
    {
      mu0_ = mu0;
      Update( data );
    }

    /// <summary>
    /// Make a clone, a deep copy.
    /// </summary>
    /// <returns>The clone.</returns>
    public object Clone()
    {
      // The parameterless constructor runs ComputeValues on the defaults (n = 2, s = 1), which
      // cannot throw. The copied fields are then recomputed.
      OneSampleTTest ztst = new OneSampleTTest();
      ztst.alpha_ = alpha_;
      ztst.type_  = type_;
      ztst.xbar_  = xbar_;
      ztst.n_     = n_;
      ztst.s_     = s_;
      ztst.mu0_   = mu0_;
      ztst.ComputeValues();
      return ztst;
    }

    /// <summary>
    /// Returns a string containing the result.
    /// </summary>
    /// <returns>The string</returns>
    public override string ToString()
    {
      // Windows line endings are used regardless of platform.
      const string newl = "\r\n";

      StringBuilder s = new StringBuilder();
      s.Append(newl);
      s.Append("One Sample t Test" + newl);
      s.Append("-----------------" + newl);
      s.Append( newl );
      s.Append( "Sample mean = " + xbar_ + newl  );
      s.Append( "Sample standard deviation = " + s_ + newl );
      s.Append( "Sample size = " + n_ + newl  );
      s.Append( "Population mean = " + mu0_ + newl );
      s.Append( "Computed t statistic: " + statistic_ + ", df = " + DegreesOfFreedom + newl );
      s.Append( newl );
      switch( type_ )
      {
      case HypothesisType.Left:
        s.Append( "Hypothesis type: one-sided to the left" + newl );
        s.Append( "Null hypothesis: sample mean = population mean" + newl );
        s.Append( "Alt hypothesis: sample mean < population mean" + newl );
        break;
      case HypothesisType.Right:
        s.Append( "Hypothesis type: one-sided to the right" + newl );
        s.Append( "Null hypothesis: sample mean = population mean" + newl );
        s.Append( "Alt hypothesis: sample mean > population mean" + newl );
        break;
      case HypothesisType.TwoSided:
        s.Append( "Hypothesis type: two-sided" + newl );
        s.Append( "Null hypothesis: sample mean = population mean" + newl );
        s.Append( "Alt hypothesis: sample mean != population mean" + newl );
        break;
      default:
        throw new InvalidArgumentException("Unknown HypothesisType enumerated value.");
      }

      s.Append( "P-value: " + P + newl );
      s.Append( (Reject?"REJECT ":"RETAIN ") + "the null hypothesis for alpha = " + alpha_ + newl );
      s.Append( (1-alpha_) + " confidence interval: " + LowerConfidenceLimit + " " +
                          UpperConfidenceLimit + newl );

      return s.ToString();
    }
    #endregion Public methods

    #region Private members
    /// <summary>
    /// Field initialisers read the static defaults at construction time, so changes to DefaultAlpha
    /// show up here.
    /// </summary>
    private double alpha_  = DEFAULT_ALPHA;

    private HypothesisType type_ = DEFAULT_TYPE;

    private double xbar_;
    private int n_;
    private double s_;
    private double mu0_;


    private double statistic_;      // computed t-test statistic
    private double sem_;            // computed standard error in the mean.
    private double leftcv_;         // left critical value
    private double rightcv_;        // right critical value
    private double pstat_;          // computed probability / P-value

    private static double DEFAULT_SAMPLE_MEAN = 0;
    /// <summary>
    /// The default sample size is 2, the smallest value ComputeValues accepts.
    /// </summary>
    private static int DEFAULT_SAMPLE_SIZE = 2;
    private static double DEFAULT_SAMPLE_STANDARD_DEVIATION = 1;
    private static double DEFAULT_POPULATION_MEAN = 0;
    private static double DEFAULT_ALPHA = 0.01;
    private static HypothesisType DEFAULT_TYPE = HypothesisType.TwoSided;

    // internal use
    TDistribution distribution_ = new TDistribution();

    private const string alphaName_   = "alpha";
    private const string typeName_    = "type";
    private const string xbarName_    = "xbar";
    private const string nName_  = "n";
    private const string sName_  = "s";
    private const string mu0Name_    = "mu0";

    /// <summary>
    /// Derives the SEM, the t statistic, the p-value and the critical values from xbar, s, n, mu0,
    /// alpha and type. It must run after any of these change, or the getters return stale results.
    /// </summary>
    private void ComputeValues()
    {
      // A sample of fewer than two gives zero degrees of freedom and no unbiased standard
      // deviation.
      if (n_ < 2)
      {
        throw new InvalidArgumentException("Sample size cannot be less than two.");
      }

      // For example, with s = 2 and n = 16, the SEM is 2 / 4 = 0.5.
      sem_ = s_/Math.Sqrt(n_);
      // A zero SEM, which happens when s = 0, would make the t statistic infinite or NaN, so it is
      // rejected here.
      if (sem_ == 0)
      {
        throw new InvalidArgumentException(
          "Faulty data. Standard error of the mean equals zero, "+
          "causing division by zero.");
      }

      // For example, with xbar = 10.5, mu0 = 10 and SEM = 0.5, the statistic is 1.0.
      statistic_ = (xbar_ - mu0_)/sem_;

      // The degrees of freedom must be set before the CDF and InverseCDF calls below, since both
      // depend on them.
      distribution_.DegreesOfFreedom = n_ - 1;
      pstat_ = distribution_.CDF( statistic_ );

      switch( type_ )
      {
      case HypothesisType.Right:
      case HypothesisType.Left:
        // One-sided tests put all of alpha in one tail. For example, alpha = 0.05 uses the 0.05
        // and 0.95 quantiles.
        leftcv_ = distribution_.InverseCDF( alpha_ );
        rightcv_ = distribution_.InverseCDF( 1D-alpha_ );
        break;
      case HypothesisType.TwoSided:
        // A two-sided test splits alpha across both tails. For example, alpha = 0.05 uses the
        // 0.025 and 0.975 quantiles.
        leftcv_ = distribution_.InverseCDF( alpha_/2D );
        rightcv_ = distribution_.InverseCDF( 1D-alpha_/2D );
        break;
      default:
        throw new InvalidArgumentException("Unknown HypothesisType enumerated value.");
      }
    }
    #endregion Private members
  } //end class OneSampleTTest
} // end namespace CenterSpace.NMath.Stats
