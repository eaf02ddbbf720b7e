using System;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
   /// <summary>
   /// Implements the uniform distribution.
   /// </summary>
   /// <remarks>
   /// <para>
   /// The uniform distribution has probably density equal to <i>1/(B-A)</i>,
   /// <i>A</i> and <i>B</i> are the upper and lower limits of the distribution.
   /// </para>
   /// </remarks>
   /// <references>
   /// <para>
   /// This implementation uses the algorithms from the following:
   /// </para>
   /// <para>
   /// Johnson, N. L., Kotz, S., Balakrishnan, N. (1995). Continuous Univariate Distributions. (2nd edition).
   /// </para>
   /// <para>
   /// NIST/SEMATECH e-Handbook of Statistical Methods, http://www.itl.nist.gov/div898/handbook/, September, 2003.
   /// </para>
   /// </references>
   [Serializable]
   public class UniformDistribution : ProbabilityDistribution, IRandomVariableMoments
   {
      #region Properties
      /// <summary>
      /// Lower limit of the distribution. Default is zero.
      /// </summary>
      public double LowerLimit
      {
         get { return lowerLimit_; }
      }
      private double lowerLimit_ = 0;

      /// <summary>
      /// Upper limit of the distribution. Default is one.
      /// </summary>
      public double UpperLimit
      {
         get { return upperLimit_; }
      }
      private double upperLimit_ = 1;

      /// <summary>
      /// Mean, <c>Xbar</c>.
      /// </summary>
      public double Mean
      {
         // For example, limits [2,8] give mean 5 and variance 36/12 = 3.
         get { return (upperLimit_ + lowerLimit_)/2; }
      }

      /// <summary>
      /// Variance, <c>S²</c>.
      /// </summary>
      public double Variance
      {
         get { 
            double tmp = upperLimit_ - lowerLimit_;
            return tmp * tmp / 12; 
         }
      }

      /// <summary>
      /// Kurtosis, <c>kurt(x)</c>.
      /// </summary>
      public double Kurtosis
      {
         // This is excess kurtosis, which is constant for any uniform range. Skewness is 0 because
         // the density is symmetric.
         get{ return -1.2;}
      }

      /// <summary>
      /// Skewness, <c>skew(x)</c>.
      /// </summary>
      public double Skewness
      {
         get{ return 0.0;}
      }
      #endregion

      #region Constructors

      /// <summary>
      /// Constructs a uniform distribution with given upper and lower limits.
      /// </summary>
      /// <param name="lowerLimit">Lower limit of the distribution.</param>
      /// <param name="upperLimit">Upper limit of the distribution.</param>
      public UniformDistribution(double lowerLimit, double upperLimit)
      {
         SetLimits(lowerLimit, upperLimit);
      }

      /// <summary>
      /// Constructs a standard uniform distribution defined on [0,1].
      /// </summary>
      public UniformDistribution()
         : this(0, 1)
      {
      }

      #endregion

      #region Methods
      /// <summary>
      /// Sets the parameters upper and lower limits.
      /// </summary>
      /// <param name="lowerLimit">Lower limit of the distribution.</param>
      /// <param name="upperLimit">Upper limit of the distribution.</param>
      public void SetLimits(double lowerLimit,double upperLimit)
      {
         // Equal limits would make the width zero, and CDF and PDF would divide by zero. Reversed
         // limits are swapped, so lowerLimit_ < upperLimit_ always holds afterwards.
         if (lowerLimit == upperLimit)
         {
            throw new InvalidArgumentException(
               "Expected upper and lower limits to be different in UniformDistribution");
         }
         else if (lowerLimit < upperLimit)
         {
            lowerLimit_ = lowerLimit;
            upperLimit_ = upperLimit;
         }
         else
         {
            lowerLimit_ = upperLimit;
            upperLimit_ = lowerLimit;
         }
      }

      #region ProbabilityDistribution overrides

      /// <summary>
      /// Cumulative distribution function
      /// </summary>
      /// <param name="x">At which <i>x</i> the CDF is evaluated. </param>
      /// <returns>The CDF evaluated at <i>x</i>.</returns>
      public override double CDF(double x)
      {
         if (x <= lowerLimit_)
         {
            return 0.0;
         }
         else if (x >= upperLimit_)
         {
            return 1.0;
         }
         else 
         {
            return (x-lowerLimit_)/(upperLimit_-lowerLimit_);
         }
      }

      /// <summary>
      /// Inverse cumulative distribution function.
      /// </summary>
      /// <param name="p">A probability value between 0 and 1. </param>
      /// <returns>The value of <i>x</i> at which CDF(<i>x</i>) = <i>p</i>.</returns>
      /// <remarks>
      /// <para>
      /// Returns <see cref="Double.NaN">NaN</see> if <paramref name="p"/>
      /// is less than zero or greater than one.
      /// </para>
      /// </remarks>
      public override double InverseCDF(double p)
      {
         if (p < 0 || p > 1)
            return double.NaN;

         if (p == 0)
            return lowerLimit_;

         if (p == 1)
            return upperLimit_;

         // For example, p = 0.25 on [2,8] gives 2 + 0.25*6 = 3.5.
         return lowerLimit_ + p*(upperLimit_ - lowerLimit_);
      }
      
      /// <summary>
      /// Probability density function.
      /// </summary>
      /// <param name="x">At which <i>x</i> the PDF is evaluated. </param>
      /// <returns>The PDF evaluated at <i>x</i>.</returns>
      public override double PDF(double x)
      {
         // The end points are inside the support, so PDF is nonzero at both limits, while CDF is
         // exactly 0 at the lower limit.
         if (x < lowerLimit_ || x > upperLimit_)
            return (0.0);
         return 1.0/(upperLimit_ - lowerLimit_);
      }
      #endregion

      /// <summary>
      /// Creates a deep copy of the UniformDistribution.
      /// </summary>
      /// <returns>A new and identical copy of the UniformDistribution.</returns>
      public override object Clone()
      {
         return new UniformDistribution(lowerLimit_, upperLimit_);
      }

      /// <summary>
      /// Returns a string representation of a UniformDistribution.
      /// </summary>
      /// <returns>A string representation of a UniformDistribution.</returns>
      public override string ToString()
      {
         return string.Format("Uniform distribution, lower limit = {0}, upper limit = {1}",
                              lowerLimit_, upperLimit_);
      }

      #endregion

      #region Private

      private const string lowerLimitName_ = "LowerLimit";
      private const string upperLimitName_ = "UpperLimit";

      #endregion
   }
}
