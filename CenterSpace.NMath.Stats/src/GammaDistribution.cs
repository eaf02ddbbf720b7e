using System;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
   /// <summary>
   /// Implements the gamma distribution.
   /// </summary>
   /// <remarks>
   /// <para>
   /// <see cref="GammaDistribution"/> uses the shape parameter <c>alpha</c>,
   /// and the scale parameter <c>beta</c>.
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
   public class GammaDistribution : ProbabilityDistribution, IRandomVariableMoments
   {
      #region Constructors

      /// <summary>
      /// Constructs a gamma distribution with <i>alpha = 1</i> and <i>beta = 1</i>,
      /// the standard exponential distribution.
      /// </summary>
      public GammaDistribution()
         : this(1.0, 1.0)
      {
      }

      /// <summary>
      /// Constructs a gamma distribution with given parameters.
      /// </summary>
      /// <param name="alpha">
      /// Shape parameter for the distribution.  Default value is 1.
      /// </param>
      /// <param name="beta">
      /// Scale parameter for the distribution.  Default value is 1.
      /// </param>
      public GammaDistribution(double alpha, double beta)
      {
         Alpha = alpha;
         Beta = beta;
      }

      #endregion

      #region Properties

      /// <summary>
      /// Shape parameter <i>alpha</i>, defined on <i>(0,
      /// infinity)</i>.
      /// </summary>
      public double Alpha
      {
         get { return alpha_; }
         set
         {
            // Zero or negative values throw before assignment, so alpha_ keeps its earlier value
            // on failure.
            if (value <= 0.0)
            {
               string message = string.Format("Expected alpha > 0, found alpha = {0}", value);
               throw new InvalidArgumentException(message);
            }
            alpha_ = value;
         }
      }

      /// <summary>
      /// Scale parameter <i>beta</i>, defined on the interval <i>(0, infinity)</i>.
      /// </summary>
      public double Beta
      {
         get { return beta_; }
         set
         {
            if (value <= 0.0)
            {
               string message = string.Format("Expected beta > 0, found beta = {0}", value);
               throw new InvalidArgumentException(message);
            }
            beta_ = value;
         }
      }

      #region IRandomVariableMoments Members

      /// <summary>
      /// Mean, <c>Xbar</c>.
      /// </summary>
      public double Mean
      {
         get { return alpha_ * beta_; }
      }

      /// <summary>
      /// Variance, <c>S²</c>.
      /// </summary>
      public double Variance
      {
         get { return alpha_ * beta_ * beta_; }
      }

      /// <summary>
      /// Skewness, <c>skew(x)</c>.
      /// </summary>
      public double Skewness
      {
         // Kurtosis below is excess kurtosis. For example, alpha 4 gives skewness 1 and kurtosis
         // 1.5.
         get { return 2 / Math.Sqrt(alpha_); }
      }

      /// <summary>
      /// Kurtosis, <c>kurt(x)</c>.
      /// </summary>
      public double Kurtosis
      {
         get { return 6 / alpha_; }
      }

      #endregion
      #endregion

      #region ProbabilityDistribution overrides

      /// <summary>
      /// Probablity density function.
      /// </summary>
      /// <param name="x">At which <i>x</i> the PDF is evaluated. </param>
      /// <returns>The PDF evaluated at <i>x</i>.</returns>
      /// <remarks>
      /// <para>
      /// Returns zero if <paramref name="x"/> is less than or equal to zero.
      /// </para>
      /// </remarks>
      public override double PDF(double x)
      {
         if (x <= 0.0)
         {
            return 0.0;
         }

         double z = x / beta_;
         // The density is computed in log space as alpha*ln(x/beta) - ln(x) - x/beta -
         // lnGamma(alpha), which equals the log of x^(alpha-1) e^(-x/beta) / (Gamma(alpha)
         // beta^alpha). This avoids overflow of the power and Gamma terms for large alpha.
         double logDensity = alpha_ * Math.Log(z) - Math.Log(x) - z - StatsFunctions.GammaLn(alpha_);
         return Math.Exp(logDensity);
      }

      /// <summary>
      /// Cumulative distribution function.
      /// </summary>
      /// <param name="x">At which <i>x</i> the CDF is evaluated. </param>
      /// <returns>The CDF evaluated at <i>x</i>.</returns>
      /// <remarks>
      /// <para>
      /// Returns zero if <paramref name="x"/> is less than or equal to zero.
      /// </para>
      /// </remarks>
      public override double CDF(double x)
      {
         if (x <= 0.0)
         {
            return 0.0;
         }

         // The scale is removed first, so the regularized incomplete gamma is evaluated at x/beta.
         return StatsFunctions.IncompleteGamma(alpha_, x / beta_);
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
         if ( p < 0.0 || p > 1.0 )
         {
            return double.NaN;
         }

         if ( p == 0.0 )
         {
            return 0.0;
         }

         if ( p == 1.0 )
         {
            return double.PositiveInfinity;
         }

         double x1;
         double x2, deltaX;
         double mean = Mean;
         // A bracket [x1,x2] with CDF(x1) <= p < CDF(x2) is needed for the root search. If the
         // mean already exceeds p, [0, mean] serves.
         if ( CDF(mean) > p )
         {
            x1 = 0.0;
            x2 = mean;
         }
         else
         {
            // The search steps right from the mean. The step is multiplied by 10 before the 1st,
            // 6th, 11th and later steps, so the first step is 160 standard deviations. The loop
            // ends because p < 1 and CDF tends to 1.
            deltaX = 16.0 * Math.Sqrt(Variance);
            x2 = mean;
            int i = 0;

            while ( true )
            {
               if ( i%5 == 0 )
               {
                  deltaX *= 10.0;
               }
               x2 += deltaX;
               if ( CDF(x2) > p )
               {
                  x1 = x2 - deltaX;
                  break;
               }
               ++i;
            }
         }

         // The bracket is degenerate, and x1 is returned directly instead of searching.
         if ( x1 == x2 )
         {
            return x1;
         }

         return InverseCdfUsingBracket(p, x1, x2);
      }

      #endregion

      #region Methods
      /// <summary>
      /// Creates a deep copy of the GammaDistribution.
      /// </summary>
      /// <returns>A new and identical copy of the GammaDistribution.</returns>
      public override object Clone()
      {
         return new GammaDistribution(alpha_, beta_);
      }

      /// <summary>
      /// Returns a string representation of a GammaDistribution.
      /// </summary>
      /// <returns>A string representation of a GammaDistribution.</returns>
      public override string ToString()
      {
         return string.Format("Gamma distribution, alpha = {0}, beta = {1}",
                              alpha_, beta_);
      }
      #endregion

      #region Private

      private const string alphaName_ = "alpha";
      private const string betaName_ = "beta";

      private double alpha_;
      private double beta_;

      #endregion
   }
}
