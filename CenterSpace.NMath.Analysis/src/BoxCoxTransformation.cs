using System;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Analysis
{
  /// <summary>
  /// Provides various statistical methods associated with the Box-Cox tranformation.
  /// </summary>
  public class BoxCoxTransformation
  {
    #region Private members
    private DoubleVector data_;
    private double lambda_;
    private DoubleVector temp_;

    /// <summary>
    /// The delegate is created once and shared by every instance.
    /// </summary>
    private static NMathFunctions.DoubleBinaryFunction PowerFunction2 = new NMathFunctions.DoubleBinaryFunction(Power2);

    #endregion

    #region Constructaor
    /// <summary>Construct a BoxCoxTransformation given a DoubleVector containing
    /// the set of data to be analyzed.</summary>
    /// <param name="data">A set of data.</param>
    public BoxCoxTransformation(DoubleVector data)
    {
      data_ = data;
      // Lambda is fixed at construction by minimizing the negative log-likelihood, with -2 and 2
      // given to the minimizer as the search interval. The data vector is stored, not copied.
      BrentMinimizer minimizer = new BrentMinimizer();
      lambda_ = minimizer.Minimize(new OneVariableFunction(
          new NMathFunctions.DoubleUnaryFunction(NegativeLogarithmOfLikelihood)),
          -2.0, 2.0);
    }
    #endregion

    #region properties
    /// <summary>
    /// Returns the power coefficient that provides a distribution whose variance
    /// is independent on its mean.
    /// </summary>
    /// <value>The power transformation coefficient.</value>
    public double Lambda
    {
      get {return lambda_;}
    }
    #endregion

    #region methods
    /// <summary>
    /// Transforms the data according to the Box-Cox transformation using lambda.
    /// </summary>
    /// <returns>A vector of the transformed data.</returns>
    /// <seealso cref="CenterSpace.NMath.Analysis.BoxCoxTransformation.Lambda"/>
    /// <remarks>
    /// For a lambda of zero, log is applied to each component of the data.
    /// Otherwise, (x<sup>lambda</sup> - 1)/lambda is applied to each
    /// component x of the data.
    /// </remarks> 
    public DoubleVector Transform()
    {
      // A clone is passed, so data_ is not touched whatever Transform does to its vector, and the
      // same data serves later calls.
      return this.TransformIt((DoubleVector)this.data_.Clone(), this.lambda_);
    }
    #endregion

    #region Private utilities
    private DoubleVector TransformIt(DoubleVector data, double lambda)
    {
      // Only an exact zero takes the log branch. Values close to zero use the power form.
      if (lambda == 0.0)
      {
          return (data.Transform(NMathFunctions.LogFunction));
      }
      else
      {
          return (data.Transform(PowerFunction2, lambda));
      }
    }

    private static double Power2(double x, double lambda)
    {
      // For example, x = 4 with lambda = 0.5 gives (2 - 1)/0.5 = 2.
      return ((Math.Pow(x, lambda) - 1.0)/ lambda);
    }

    private double NegativeLogarithmOfLikelihood(double x)
    {
      double mean, v;
      // Each likelihood evaluation transforms a fresh copy of the original data.
      this.temp_ = this.TransformIt((DoubleVector)this.data_.Clone(), x);

      mean = NMathFunctions.Mean(this.temp_);
      v = 0.0;
      double logSum = 0.0;

      for (int i = 0; i < this.temp_.Length; i++)
      {
          // The sum is divided by n, not n - 1.
          v += System.Math.Pow((this.temp_[i] - mean), 2.0)/ this.temp_.Length;
          // These are logs of the original data. A zero gives -Infinity and a negative value gives
          // NaN.
          logSum += System.Math.Log(this.data_[i]);
      }

      //Here the negative of the loglikelihood is minimized.
      double l = -this.temp_.Length/ 2.0 * System.Math.Log(v);
      // The Jacobian term of the transformation, (lambda - 1)·Σ log x.
      double rj_l = (x - 1.0)* logSum; 
      // Negated because the minimizer looks for a minimum and the likelihood should be maximized.
      return -(l + rj_l);
    }
    #endregion
  }
}
/* namespace CenterSpace.NMath.Analysis */
