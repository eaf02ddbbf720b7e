/*
 * Weibull distribution with CDF 1 - exp(-(x/scale)^shape) for x > 0 and zero elsewhere. Scale and
 * shape are cached alongside the mean, variance, skewness and kurtosis. Every change to them,
 * whether through the constructor, either property setter or SetParameters, ends in
 * ComputeMoments, so the moment getters stay in step with the parameters. The moments are built
 * from gamma function values, each computed as the exponential of StatsFunctions.GammaLn.
 */
using System;

using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// Weibull distribution with a scale and a shape parameter.
  /// </summary>

  [Serializable]
  public class WeibullDistribution : ProbabilityDistribution, IRandomVariableMoments
  {
 
    #region Constructors

    public WeibullDistribution(double scale, double shape)
    {
      if (scale <= 0.0) {
        throw new InvalidArgumentException("Expected positive scale parameter in Weibull distribution");
      }
      if (shape <= 0.0) {
        throw new InvalidArgumentException("Expected positive shape parameter in Weibull distribution");
      }
      scale_ = scale;
      shape_ = shape;
      ComputeMoments();
    }

    #endregion // Constructors
    #region Properties

    public double Scale
    {
      get { return scale_; }
      set
      {
        if (value < 0.0) {
          throw new InvalidArgumentException("Expected scale parameter fow WeibullDistribution to be positive. Found <= 0");
        }
        scale_ = value;
        ComputeMoments();
      }
    }
    public double Shape
    {
      get { return shape_; }
      set
      {
        if (value < 0.0) {
          throw new InvalidArgumentException("Expected shape parameter fow WeibullDistribution to be positive. Found <= 0");
        }
        shape_ = value;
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

    public override double CDF(double x)
    {
      if (x <= 0)
      {
        return 0.0;
      }
      // With scale 2, shape 1 and x = 2, a = 1 and the result is 1 - e^-1 ≈ 0.632.
      double a = Math.Pow(x / scale_, shape_);
      return 1.0 - Math.Exp(-a);
    }
    public override double InverseCDF(double p)
    {
      // Probabilities outside [0, 1] give NaN instead of an exception, and the two endpoints are
      // returned directly rather than through the logarithm.
      if ((p > 1) || (p < 0)) { return Double.NaN;}
      if (p == 1.0) { return Double.PositiveInfinity; }
      if (p == 0.0) { return 0; }

      double invShape = 1 / shape_;
      // Inverts the CDF: with scale 2 and shape 1, p ≈ 0.632 gives -ln(0.368) ≈ 1 and so a result
      // of 2, matching the CDF example.
      return scale_ * Math.Pow(-Math.Log(1.0 - p), invShape);
    }
    public override double PDF(double x)
    {
      if (x <= 0)
      {
        return 0.0;
      }
      return shape_ / scale_ * Math.Pow(x / scale_, shape_ - 1.0) * Math.Exp(-Math.Pow(x / scale_, shape_));
    }
	public override object Clone()
	{
		return new WeibullDistribution(scale_, shape_);
	}
    public override string ToString()
    {
      return string.Format("Weibull distribution, shape = {0}, scale = {1}",
        shape_, scale_);
    }
	public void SetParameters(double scale, double shape)
	{
      // Both parameters are checked before either is stored, so a failed call leaves the
      // distribution unchanged; the moments are then recomputed once for the pair.
      if (scale <= 0.0)
      {
        throw new InvalidArgumentException("Expected scale to be positive in WeibullDistribution, found <= 0");
      }
      if (shape <= 0.0)
      {
        throw new InvalidArgumentException("Expected shape to be positive in WeibullDistribution, found <= 0");
      }
      scale_ = scale;
      shape_ = shape;
      ComputeMoments();
	}
	#endregion
    #region Private methods
    private void ComputeMoments()
    {
      // Raw moments are scale^n * Gamma(1 + n/shape); the variance and skewness turn them into
      // central ones, the skewness using E[(X-mu)^3] = E[X^3] - 3*mu*variance - mu^3. For scale 2
      // and shape 1 the mean is 2, the variance 8 - 4 = 4, and the skewness (48 - 24 - 8) / 8 = 2.
      mean_ = scale_ * Gamma(1 + 1.0 / shape_);
	  variance_ = scale_ * scale_ * Gamma(1 + 2.0 / shape_) - mean_ * mean_;
	  double sd = Math.Sqrt(variance_);
	  skewness_ =
	    (Gamma(1 + 3.0 / shape_) * Math.Pow(scale_, 3) - 
		3 * mean_ * variance_ - Math.Pow(mean_, 3)) / Math.Pow(sd, 3);
	  kurtosis_ = ComputeKurtosis();
    }
	private static double Gamma(double x)
	{
		return Math.Exp(StatsFunctions.GammaLn(x));
	}
	/// Gamma(x) squared
	private static double GammaSqr(double x)
	{
		double gamma = Gamma(x);
		return gamma * gamma;
	}
	/// <summary>
	/// The excess kurtosis depends on shape alone, because scale cancels between the numerator and
	/// the squared variance term. For shape 1, the Gamma values 1, 2, 6 and 24 give (-6 + 24 - 12 -
	/// 24 + 24) / (2 - 1)^2 = 6.
	/// </summary>
	private double ComputeKurtosis()
	{
      double shape = shape_;
	  double inverseShape = 1.0 / shape;
	  double onePlusInverseShape = 1 + inverseShape;
	  double numerator = 
		  -6 * Math.Pow(Gamma(onePlusInverseShape),4) +
		  12 * GammaSqr(onePlusInverseShape) * Gamma(1 + 2 * inverseShape) - 
		  3 * GammaSqr(1 + 2 * inverseShape) - 
		  4 * Gamma(onePlusInverseShape) * Gamma(1 + 3 * inverseShape) +
		  Gamma(1 + 4 * inverseShape);
	  return numerator / 
		  Math.Pow(Gamma(1 + 2 * inverseShape) -
		  GammaSqr(onePlusInverseShape), 2);
	}
    #endregion
    #region Private Fields

    private const string scaleName_ = "Scale";
    private const string shapeName_ = "Shape";
    double scale_;
    double shape_;
	double mean_;
	double variance_;
	double skewness_;
	double kurtosis_;

    #endregion

  }
}
