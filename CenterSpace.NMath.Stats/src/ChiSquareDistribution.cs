using System;

using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats {

  /// <summary>
  /// Represents a chi-square random variable distribution.
  /// </summary>
  /// <remarks>
  /// <para>Represents the distribution of the sum of squares of normal
  /// random population.  Chi-square is also referred to as X-square distribution.</para></remarks>
  [Serializable]
  public class ChiSquareDistribution : ProbabilityDistribution,
    IRandomVariableMoments {
    private const string dfName_ = "degreesOfFreedom";

    /// <summary>
    /// Constructs a chi-square random variable with default degrees of 
    /// freedom equal to one.
    /// </summary>
    public ChiSquareDistribution() : this( 1.0 ) {}

    /// <summary>
    /// Constructs a chi-square random variable with the given degrees of freedom.
    /// </summary>
    public ChiSquareDistribution(double df) {
      // distribution_ is created by its field initializer before this body runs, so the setter can
      // update it. A df of zero or below throws here at construction.
      DegreesOfFreedom = df;
    }

    /// <summary>
    /// Gets or set the degrees of freedom for this random variable.
		/// </summary>
    public double DegreesOfFreedom {
      get { return df_; }
      set {
        if ( value <= 0.0 ) {
          String excMsg = String.Format(
              "Expected positive degrees of freedom in ChiSquareDistribution, found df = {0}.",
              value );
          throw new InvalidArgumentException( excMsg );
        }
        // Alpha = df/2, together with the scale 2 from the field initializer, gives Gamma(k/2, 2).
        // For example, df 3 sets Alpha to 1.5.
        df_ = value;
        // Degrees of freedom == 2 * gamma alpha
        distribution_.Alpha = df_/2.0;
      }
    }

    #region RandomVariableMoments Members

    /// <summary>
    /// Mean of the distribution.
    /// </summary>
    /// <remarks>
    /// <para>The mean of the chi-square distribution is the value of the
    /// degrees of freedom.</para></remarks>
    public double Mean
    {
      get { return df_; }
    }

    /// <summary>
    /// Variance of the distribution.
    /// </summary>
    /// <remarks>
    /// <para>The variance of the chi-square distribution is twice the value
    /// of the degrees of freedom.</para></remarks>
    public double Variance
    {
      get { return 2.0*df_; }
    }

    /// <summary>
    /// Skewness of the distribution.
    /// </summary>
    /// <remarks>
    /// <para>The skewness of the chi-square distribution with <m>k</m>
    /// degrees of freedom is defined to be <m>\sqrt{8/k}</m>.
    /// </para></remarks>
    public double Skewness
    {
      // For example, df 8 gives sqrt(1) = 1.
      get { return Math.Sqrt(8.0 / df_); }
    }

    /// <summary>
    /// Kurtosis of the distribution.
    /// </summary>
    /// <remarks>
    /// <para>The kurtosis of the chi-square distribution with <m>k</m>
    /// degrees of freedom is defined to be <m>12/k</m>.
    /// </para></remarks>
    public double Kurtosis
    {
      // Excess-kurtosis form, which is zero for a normal distribution. For example, df 4 gives 3.
      get { return 12.0/df_; }
    }
    #endregion

    #region ProbabilityDistribution methods

    /// <summary>
    /// Evaluates the probability density function for this random variable.
    /// </summary>
    /// <param name="x">Point at which to evaluate the function.</param>
    public override double PDF(double x) {
      return distribution_.PDF(x);
    }

    /// <summary>
    /// Evaluates the cumulative density function for this random variable.
    /// </summary>
    /// <param name="x">Point at which to evaluate the function</param>
    public override double CDF(double x) {
      return distribution_.CDF(x);
    }

    /// <summary>
    /// Evaluates the inverse cumulative density function for this random variable.
    /// </summary>
    /// <param name="p">Point at which to evaluate the function.
    /// Value should be in [0,1].</param>
    public override double InverseCDF(double p) {
      return distribution_.InverseCDF(p);
    }

    /// <summary>
    /// Makes a deep copy of this random variable.
    /// </summary>
    public override object Clone() {
      // df is the only state. The copy builds its own gamma helper and shares nothing with this
      // instance.
      return new ChiSquareDistribution(df_ );
    }
    #endregion

    /// <summary>
    /// Return a statistics representation of this random variable.
    /// </summary>
    /// <returns>A string containing the information.</returns>
    public override string ToString() {
      return String.Format("Chi-square distribution, degrees of freedom = {0}",
          df_);
    }

    private double df_;

    // helper
    private GammaDistribution distribution_ = new GammaDistribution(1.0,2.0);
  }

}
