/*
 * Models the number of failures before the first success in independent trials that each succeed
 * with probability p, on the support 0, 1, 2, and so on. The only code that assigns p_ is the P
 * setter. It checks the range and then refreshes the cached mean, variance, skewness and kurtosis,
 * so the moment properties just return stored fields. CDF, PDF and InverseCDF read p_ directly and
 * work with whole failure counts.
 */
using System;

using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// Geometric distributyions
  /// </summary>
  /// <remarks>
  /// <para>
  /// A geometric distribution has probability distribution
  /// </para>
  /// <img src="pdqmaths5.gif"/>
  /// </remarks>

  [Serializable]
  public class GeometricDistribution : ProbabilityDistribution, IRandomVariableMoments
  {
    #region Constructor

    /// <summary>
    /// Constructs a geometric distribution with the given success probability.
    /// </summary>
    /// <param name="p">Probability of success each trial.</param>

    public GeometricDistribution(double p)
    {
      // Assigning through the property rather than the field applies the range check and computes
      // the moments before the object is used.
      P = p;
    }

    #endregion // Constructor
    #region Properties

    public double P {
      get { return p_; }
      set
      {
        if ((value <= 0.0) || (value > 1.0)) {
          throw new InvalidArgumentException("Expected 0 < p <= 1 in GeometricDistribution");
        }
        p_ = value;
        ComputeMoments();
      }
    }

	public double Mean 
	{
		get {return mean_; }
	}
	public double Variance
	{
		get {return variance_; }
	}
	public double Kurtosis
	{
		get { return kurtosis_; }
	}
	public double Skewness
	{
		get { return skewness_; }
	}
    #endregion // Properties
	#region Methods and Functions

    /// <summary>
    /// Evalutates the cumulative distribution function at the given point.
    /// </summary>
    /// <remarks>
    /// <img src="geometric1.gif"/>
    /// </remarks>

    public override double CDF(double x)
    {
      if (x < 0)
      {
        throw new InvalidArgumentException("Expected x >= 0 in GeometricDistribution CDF");
      }
      // Non-integer x is floored, so the CDF is a step function; with p = 0.5 and x = 2.7, value
      // is 2 and the result is 1 - 0.5^3 = 0.875.
      int value = (int) Math.Floor(x);
      return 1 - Math.Pow(1 - p_, value + 1);
    }
    public override double InverseCDF(double p)
    {
      if (p < 0)
      {
        throw new InvalidArgumentException("Expected probability p >= 0 in GeometricDistribution InverseCDF");
      }
      // CDF(0) equals p_, so any probability up to p_ maps to zero failures.
      if (p <= p_)
      {
        return 0.0;
      }
      if (p == 1.0)
      {
         return Double.PositiveInfinity;
      }
      // Yields the smallest count k with CDF(k) >= p: for p_ = 0.5 and p = 0.8, x = log 0.2 / log
      // 0.5 + 1 ≈ 3.32, X = 3 and x0 = 2, and indeed CDF(1) = 0.75 < 0.8 <= CDF(2) = 0.875.
      double x = Math.Log(1 - p) / Math.Log(1 - p_) + 1;
      int X = (int) Math.Ceiling(x) - 1;
      int x0 = X - 1;
      return x0 < 0 ? 0 : x0;
    }
    public override double PDF(double x)
    {
      if (x < 0)
      {
        throw new InvalidArgumentException("Expected x >= 0 in GeometricDistribution PDF");
      }
      int value = (int) Math.Floor(x);
      // Mass sits at floor(x); p_ = 0.5 and x = 2 give 0.5 * 0.25 = 0.125.
      return p_ * Math.Pow(1 - p_, value);
    }
	public override object Clone()
	{
		return new GeometricDistribution(p_);
	}
    public override string ToString()
    {
      return string.Format("Geometric Distribution, p = {0}", p_);
    }
    private void ComputeMoments()
    {
      // Mean and variance count failures rather than trials, and the kurtosis is the excess over
      // the normal distribution's 3.
      mean_ = (1.0 - p_) / p_;
      variance_ = (1 - p_) / (p_ * p_);
      skewness_ = (2.0 - p_) / Math.Sqrt(1 - p_);
      kurtosis_ = 6.0 + p_ * p_ / (1 - p_);
    }

	#endregion
    private const string pName_ = "P";
    private double p_;
    private double mean_;
    private double variance_;
    private double skewness_;
    private double kurtosis_;

  }
}
