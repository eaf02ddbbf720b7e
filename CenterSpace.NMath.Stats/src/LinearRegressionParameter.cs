using System;
using System.Text;

using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats {
  /// <summary>
  /// Represents regression parameters in a linear regression model.
  /// </summary>
  /// <remarks>
  /// <para>A <see cref="LinearRegressionParameter"/> object represents a parameter
  /// in a <see cref="LinearRegression"/> object's linear model.  This object
  /// can be used to provide more detailed information about a regression parameter.
  /// For example a LinearRegressionParameter provides methods for calculating the
  /// parameter's confidence interval and t-statistic.</para>
  /// <para>See <a href="LinearRegression-example.htm">LinearRegression example</a>.</para></remarks>
  /// <seealso cref="LinearRegression"/>
  /// <seealso cref="AnovaRegressionParameter"/>
  /// <seealso cref="AnovaRegressionFactorParam"/>
  [Serializable]
  public
  class LinearRegressionParameter : ICloneable {
    private const string paramIndexName_ = "paramIndex";
    private const string parameterValueName_ = "parameterValue";
    private const string degreesOfFreedomName_ = "degreesOfFreedom";
    private const string modelVarianceName_ = "modelVariance";
    private const string parameterVarianceName_ = "parameterVariance";
    private const string betaName_ = "beta";

    /// <summary>
    /// SetRegression copies every value out of the regression. The object keeps no reference to it
    /// and does not follow later refits.
    /// </summary>
    protected int      paramIndex_;
    protected double   parameterValue_;
    protected int      degreesOfFreedom_;
    protected double   modelVariance_;
    protected double   parameterVariance_;
    protected double   beta_;
    
    /// <summary>
    /// Leaves every field at zero. Clone uses it and then fills the fields itself, so no regression
    /// object is needed.
    /// </summary>
    protected LinearRegressionParameter() {
    }

    /// <summary>
    /// Constructor which initializes a linear regression parameter object
    /// representing a parameter in a linear regression model.
    /// </summary>
    /// <param name="lr">The linear regression model.</param>
    /// <param name="paramIndex">Index of the regression parameter.</param>
    public LinearRegressionParameter(LinearRegression lr, int paramIndex) {
      SetRegression( lr, paramIndex );
    }

    /// <summary>
    /// The beta value for the parameter.
    /// </summary>
    /// <remarks>
    /// <para>A beta value is a parameter normalized by the standard deviation
    /// of the response variable.</para>
    /// </remarks>
    public double Beta {
      get { return beta_; }
    }

    /// <summary>
    /// The estimated value for the parameter.
    /// </summary>
    public double Value {
      get { return parameterValue_; }
    }

    /// <summary>
    /// The standard error of the parameter estimate.
    /// </summary>
    public double StandardError {
      get { return Math.Sqrt(parameterVariance_); }
    }

    /// <summary>
    /// The index of this parameter in the regression parameters.
    /// </summary>
    public int ParameterIndex {
      get { return paramIndex_; }
    }

    /// <summary>
    /// Sets the linear regression parameter for a specific parameter
    /// in a particular <see cref="LinearRegression"/> object.
    /// </summary>
    /// <param name="lr">The linear regression object.</param>
    /// <param name="paramIndex">The parameter index in the regression model.</param>
    public void SetRegression(LinearRegression lr,int paramIndex) {
      paramIndex_ = paramIndex;
      // paramIndex must be a valid index into both Parameters and XTXInv, and it is not
      // range-checked here.
      parameterValue_ = lr.Parameters[paramIndex_];
      modelVariance_ = lr.Variance;
      // Var(b_i) = s^2 * (X'X)^-1[i,i]. Example: a model variance of 4 and a diagonal entry of
      // 0.25 give 1.0, so StandardError is 1.0.
      parameterVariance_ = modelVariance_*lr.XTXInv[paramIndex_,paramIndex_];
      // These residual degrees of freedom, n - p, feed every t-distribution below. For example, 20
      // observations and 3 parameters give 17.
      degreesOfFreedom_ = lr.NumberOfObservations - lr.NumberOfParameters;
      beta_ = lr.CalculateBeta(paramIndex);
    }

    /// <summary>
    /// The parameter confidence interval.
    /// </summary>
    /// <param name="alpha">The confidence level.</param>
    /// <returns>The confidence interval for the parameter.</returns>
    public Interval ConfidenceInterval(double alpha) {
      TDistribution tDist = new TDistribution(degreesOfFreedom_);
      // alpha is the two-sided significance level. For example, 0.05 takes the 0.025 quantile of t
      // with the residual degrees of freedom.
      double t = tDist.InverseCDF(alpha/2.0);
      // The half-width is the standard error times that quantile.
      double s = Math.Sqrt(parameterVariance_)*t;
      return new Interval( parameterValue_ - s, parameterValue_ + s,
        Interval.Type.Closed );
    }

    /// <summary>
    /// Calculates the T-statistic for a given value of the parameter.
    /// </summary>
    /// <param name="b">Value of the parameter.</param>
    /// <returns>The t-statistic for the parameter value.</returns>
    /// <remarks>
    /// <para>The typical use of this method is to pass in a value of 0.0,
    /// as a value for the parameter, in order to test the hypothesis that
    /// the variable is not a predictor in the linear model.  Passing in zero
    /// returns the value of the test statistic.  (You can then compare this
    /// to <see cref="TStatisticCriticalValue"/> or
    /// <see cref="TStatisticPValue"/>.</para></remarks>
    /// <seealso cref="TStatisticCriticalValue"/>
    /// <seealso cref="TStatisticPValue"/>
    /// <seealso cref="AnovaRegressionFactorParam"/>
    public double TStatistic(double b) {
      // Example: Value 3.0, StandardError 1.5 and b = 0 give 2.0. A zero standard error gives an
      // infinite result, or NaN when Value equals b.
      return (parameterValue_ - b)/StandardError;
    }

    /// <summary>
    /// Calculates the p-value for the t-statistic based on a given value
    /// of the parameter.
    /// </summary>
    /// <param name="b">Value of the parameter.</param>
    /// <returns>The p-value of the parameter.</returns>
    /// <remarks>
    /// <para>The typical use of this method is to pass in a value of 0.0,
    /// as a value for the parameter, in order to test the hypothesis that the
    /// variable is not a predictor in the linear model.  Passing in zero returns
    /// the p-value for a 2-sided test.</para>
    /// </remarks>
    /// <seealso cref="AnovaRegressionFactorParam"/>
    public double TStatisticPValue(double b) {
      TDistribution tDist = new TDistribution(degreesOfFreedom_);
      double pvalue = tDist.CDF(TStatistic(b));
      // The smaller tail is doubled, so the result does not depend on the sign of the t-statistic.
      // A CDF of 0.975 gives a tail of 0.025 and a p-value of 0.05.
      double otherpvalue = 1.0 - pvalue;
      // 2-sided test
      return 2.0*(otherpvalue < pvalue ? otherpvalue : pvalue);
    }

    /// <summary>
    /// The critical value of the t-statistic for model parameter estimate
    /// at a particular confidence level.
    /// </summary>
    /// <param name="alpha">The confidence level (e.g., .05)</param>
    /// <returns>The critical T-statistic for a particular confidence level.</returns>
    public double TStatisticCriticalValue(double alpha) {
      TDistribution tDist = new TDistribution(degreesOfFreedom_);
      double crit = tDist.InverseCDF(alpha/2.0);
      // For alpha below 1 the alpha/2 lower-tail quantile is negative, so the absolute value gives
      // the positive critical magnitude.
      return Math.Abs(crit);
    }

    /// <summary>
    /// Returns a deep copy of this <see cref="LinearRegressionParameter"/> object.
    /// </summary>
    public object Clone() {
      // Copies field by field. The result holds the same numbers but no link to any regression.
      LinearRegressionParameter that = new LinearRegressionParameter();
      that.paramIndex_ = paramIndex_;
      that.parameterValue_ = parameterValue_;
      that.degreesOfFreedom_ = degreesOfFreedom_;
      that.modelVariance_ = modelVariance_;
      that.parameterVariance_ = parameterVariance_;
      that.beta_ = beta_;
      return that;
    }

    /// <summary>
    /// String representing this <see cref="LinearRegressionParameter"/> object.
    /// </summary>
    public override string ToString() {
      // The separator is a fixed CRLF, independent of the platform newline. The interval shown is
      // always the 0.05 one.
      string lineSep = "\r\n";
      StringBuilder str = new StringBuilder();
      str.Append(string.Format("Value                        : {0}", Value));
      str.Append(lineSep);
      str.Append(string.Format("Standard Error               : {0}", StandardError));
      str.Append(lineSep);
      str.Append(string.Format("t-Statistic for parameter = 0: {0}", TStatistic(0.0)));
      str.Append(lineSep);
      str.Append(string.Format("p-value for t-Statistic      : {0}", TStatisticPValue(0.0)));
      str.Append(lineSep);
      str.Append(string.Format("0.05 confidence interval     : {0}", ConfidenceInterval(0.05)));
      str.Append(lineSep);
      str.Append(string.Format("Beta                         : {0}", Beta));
      return str.ToString();
    }
  }

  /// <summary>
  /// Represents factors in an ANOVA linear model.
  /// </summary>
  /// <remarks>
  /// <para>An <see cref="AnovaRegressionParameter"/> object represents a parameter
  /// in a <see cref="LinearRegression"/> object's ANOVA model.  This object
  /// can be used to provide more detailed information about a regression parameter.
  /// For example a LinearRegressionParameter provides methods for calculating the
  /// parameter's confidence interval and t-statistic.</para></remarks>
  /// <seealso cref="LinearRegression"/>
  /// <seealso cref="LinearRegressionParameter"/>
  /// <seealso cref="AnovaRegressionFactorParam"/>
  [Serializable]
  public
  class AnovaRegressionParameter : LinearRegressionParameter {
    private const string sumOfSquaresName_ = "sumOfSquares";

    protected double       sumOfSquares_;
    
    /// <summary>
    /// Used only by Clone, which sets every field afterwards.
    /// </summary>
    protected AnovaRegressionParameter() {
    }

    // Internal constructor that sets class data.
    // Does not do any validation
    internal AnovaRegressionParameter(LinearRegression lr, int paramIndex,
      double sumOfSquares) : base(lr,paramIndex) {
      // The base constructor has already read the regression values, so only the sum of squares is
      // added here.
      sumOfSquares_ = sumOfSquares;
    }
    
    /// <summary>
    /// The sum of squares for this ANOVA parameter.
    /// </summary>
    public double SumOfSquares {
      get { return sumOfSquares_; }
    }
    
    /// <summary>
    /// Returns a deep copy of this <see cref="AnovaRegressionParameter"/> object.
    /// </summary>
    public new object Clone() {
      // Declared with new, so a call through ICloneable or through a base-class reference runs the
      // base Clone and returns the base type.
      AnovaRegressionParameter that = new AnovaRegressionParameter();
      that.paramIndex_         = paramIndex_;
      that.parameterValue_     = parameterValue_;
      that.degreesOfFreedom_   = degreesOfFreedom_;
      that.modelVariance_      = modelVariance_;
      that.parameterVariance_  = parameterVariance_;
      that.beta_               = beta_;
      that.sumOfSquares_       = sumOfSquares_;
      return that;
    }
  }

  /// <summary>
  /// Represents factors in an ANOVA linear model.
  /// </summary>
  /// <remarks>
  /// <para>An <see cref="AnovaRegressionFactorParam"/> object represents a factor
  /// in a <see cref="LinearRegression"/> object's ANOVA model.  This object
  /// contains more detailed information about a regression parameter.  In particular,
  /// <see cref="AnovaRegressionFactorParam"/> objects provide access to the factor's
  /// name, as well as the encoding and factor level of the parameter.</para></remarks>
  /// <seealso cref="LinearRegression"/>
  /// <seealso cref="LinearRegressionParameter"/>
  /// <seealso cref="AnovaRegressionParameter"/>
  [Serializable]
  public
  class AnovaRegressionFactorParam : AnovaRegressionParameter {
    private const string factorNameName_ = "factorName";
    private const string factorLevelTypeName_ = "factorLevelType";
    private const string factorLevelName_ = "factorLevel";
    private const string encodingName_ = "encoding";

    protected string factorName_;
    protected object factorLevel_;
    protected double encoding_;
    
    protected AnovaRegressionFactorParam() {
    }

    // Internal constructor that sets class data.
    // Does not do any validation
    internal AnovaRegressionFactorParam(LinearRegression lr, int paramIndex,
      double sumOfSquares, string factor, object factorLevel, double encoding)
      : base(lr,paramIndex,sumOfSquares) {
      // Stored exactly as given, without validation.
      factorName_  = factor;
      factorLevel_ = factorLevel;
      encoding_    = encoding;
    }
    
    /// <summary>
    /// The name of the original factor modeled by this <see cref="AnovaRegressionFactorParam"/>
    /// object.
    /// </summary>
    public string FactorName {
      get { return factorName_; }
    }
    /// <summary>
    /// The object representing the factor level for this parameter.
    /// </summary>
    public object FactorLevel {
      get { return factorLevel_; }
    }

    /// <summary>
    /// The encoding used for this factor.
    /// </summary>
    public double Encoding {
      get { return encoding_; }
    }

    
    /// <summary>
    /// Returns true if this <see cref="AnovaRegressionFactorParam"/> is equivalent
    /// to another <see cref="AnovaRegressionFactorParam"/>.
    /// </summary>
    public override bool Equals(Object other) {
      // Equality uses only the factor name and level. Value, errors, beta, encoding and sum of
      // squares are ignored.
      AnovaRegressionFactorParam that = other as AnovaRegressionFactorParam;
      if( that == null ) return false;
      return FactorName.Equals(that.FactorName) &&
        FactorLevel.Equals(that.FactorLevel);
    }
    
    /// <summary>
    /// A hash code suitable for using in hash tables.
    /// </summary>
    public override int GetHashCode() {
      // The hash is built from the same two fields that Equals compares, joined as text. For
      // example, name "Dose" with level 2 hashes the string "Dose2".
      string sHash = string.Concat(factorName_,FactorLevel);
      return sHash.GetHashCode();
    }

    /// <summary>
    /// Returns a deep copy of this <see cref="AnovaRegressionFactorParam"/> object.
    /// </summary>
    public new object Clone() {
      // Declared with new, so a call through ICloneable or through a base-class reference runs the
      // base Clone and drops the factor data.
      AnovaRegressionFactorParam that = new AnovaRegressionFactorParam();
      that.paramIndex_        = paramIndex_;
      that.parameterValue_    = parameterValue_;
      that.degreesOfFreedom_  = degreesOfFreedom_;
      that.modelVariance_     = modelVariance_;
      that.parameterVariance_ = parameterVariance_;
      that.beta_              = beta_;
      that.sumOfSquares_      = sumOfSquares_;
      that.factorName_        = factorName_;
      that.factorLevel_       = factorLevel_;
      that.encoding_          = encoding_;
      return that;
    }
  }
}
