using System;
using CenterSpace.NMath.Core;
using CenterSpace.NMath.Kernel;

namespace CenterSpace.NMath.Stats
{

  /// <summary>
  /// Represents a logistic distribution.
  /// </summary>
  /// 
  /// <remarks>
  /// The logistic distribution, also known as the sech-squared 
  /// distribution, is a symmetric univariate probability distribution
  /// with the following probability density function: 
  /// <para>
  /// <img src="../images/LogisticDistribution-1.gif"/>
  /// </para>
  /// with the location and scale parameters.
  /// </remarks>
  [Serializable]
  public class LogisticDistribution : 
    ProbabilityDistribution, IRandomVariableMoments
  {
    // The name of the serialized instance fields.
    private const string locName_ = "location";
    /// <summary>
    /// These names are not read by the code shown here.
    /// </summary>
    private const string scaleName_ = "scale";

    private double loc_;
    private double scale_;

		#region Contructors

    /// <summary>
    /// Constructs a LogisticDistribution with the specified parameters.
    /// </summary>
    /// <param name="location">
    /// the location parameter of the new distribution
    /// </param>
    /// 
    /// <param name="scale">
    /// the scale parameter of the new distribution: must be positive
    /// </param>
    /// 
    /// <exception cref="InvalidArgumentException">
    /// if <paramref name="scale"/> is not positive.
    /// </exception>
    public LogisticDistribution( double location, double scale )
    {
      if( scale <= 0 )
      {
        // The message says variance although the value checked is the scale.
        string msg = string.Format( "Expected scale > 0 in LogisticDistribution. " +
          "Found variance = {0}", scale );
        throw new InvalidArgumentException( msg );
      }
      loc_ = location;
      scale_ = scale;
    }

    /// <summary>
    /// Constructs a LogisticDistribution with
    /// location parameter zero and scale parameter one.
    /// </summary>
    public LogisticDistribution() : this( 0.0, 1.0 )
    {}

    #endregion
		
		#region Properties

    /// <summary>
    /// Gets or sets the location parameter.
    /// </summary>
    public double Location
    {
      get { return loc_; }
      set { loc_ = value; }
    }

    /// <summary>
    /// Gets or sets the scale parameter.
    /// </summary>
    /// 
    /// <exception cref="InvalidArgumentException">
    /// if the value is non-positive.
    /// </exception>
    public double Scale
    {
      get { return scale_; }
      set 
      {
        if( value <= 0 )
        {
          string msg = string.Format( "Expected scale > 0 in LogisticDistribution. " +
            "Found scale = {0}", value );
          throw new InvalidArgumentException( msg );
        }
        scale_ = value; 
      }
    }
		#endregion
		#region ProbabilityDistribution overrides/Random variable members

    /// <summary>
    /// The mean of the logistic distribution, which is the location parameter.
    /// </summary>
    public double Mean
    {
      get { return loc_; }
    }

    /// <summary>
    /// The variance of the logistic distribution, exceeds
    /// the variance of the normal distribution.
    /// </summary>
    public double Variance
    {
      // Example: scale 1 gives a variance of pi squared over 3, about 3.29.
      get { return Math.PI * Math.PI * scale_ * scale_ / 3.0; }
    }

    /// <summary>
    /// The skewness of the logistic distribution; a symmetric distribution
    /// always has a skewness of zero.
    /// </summary>
    public double Skewness
    {
      get { return 0; }
    }

    /// <summary>
    /// The excess kurtosis of the logistic distribution, that is, its kurtosis
    /// minus the kurtosis of the normal distribution, which is 3.
    /// </summary>
    public double Kurtosis
    {
      // The excess kurtosis of the logistic distribution is a constant 6/5, whatever the
      // parameters.
      get { return 1.2; }
    }

    /// <summary>
    /// Computes the probablity density function of this random variable.
    /// </summary>
    /// 
    /// <param name="x">
    /// the real number at which to evaluate the PDF
    /// </param>
    /// 
    /// <returns>
    /// <img src="../images/LogisticDistribution-1.gif"/>
    ///	<para>
    /// where <img src="../images/LogisticDistribution-2.gif"/> 
    /// and <img src="../images/LogisticDistribution-3.gif"/>
    /// are the location and scale parameters, respectively.
    /// </para>
    /// </returns>
    public override double PDF( double x )
    {
      // For large (x - loc)/scale this exponential overflows to infinity, and the quotient then
      // becomes NaN.
      double exp = Math.Exp( (x - loc_) / scale_ );
      return exp / ( scale_ * Math.Pow( 1.0 + exp, 2.0 ) );
    }

    /// <summary>
    /// Computes the cumulative distribution function (CDF) of this 
    /// random variable.
    /// </summary>
    /// <param name="x">the real number at which to evaluate the CDF</param>
    /// <returns>
    /// <img src="../images/LogisticDistribution-4.gif"/>
    ///	<para>
    /// where <img src="../images/LogisticDistribution-2.gif"/> 
    /// and <img src="../images/LogisticDistribution-3.gif"/>
    /// are the location and scale parameters, respectively. The bounds on the
    /// result are 0 and 1.
    /// </para>
    /// </returns>
    public override double CDF( double x )
    {
      // Writing the exponent as (loc - x) makes the result tend to 1 as x grows and to 0 as x
      // falls, without dividing infinity by infinity.
      return 1.0 / ( 1.0 + Math.Exp( ( loc_ - x ) / scale_ ) );
    }

    /// <summary>
    /// Computes a double-precision number x such that the
    /// corresponding CDF of this probability
    /// distribution is equal to the specified value. In previous
    /// versions of NMath, this method with the name 
    /// <c>InverseLogisticCDF</c>.
    /// </summary>
    /// <param name="p">
    /// the value of the CDF for which to solve
    /// </param>
    /// <returns>
    /// a double <c>x</c>, such that <c>CDF(x) = p</c>
    /// </returns>
    /// <exception cref="NMathConvergenceException">
    /// if the method fails to converge to a double-precision number
    /// representable on this computer
    /// </exception>
    public override double InverseCDF( double p )
    {
      // Probabilities outside [0, 1] return NaN instead of throwing.
      if( p > 1.0 || p < 0.0 )
      {
        return Double.NaN;
      }
      if( p == 1.0 )
      {
        return Double.PositiveInfinity;
      }
      if( p == 0.0 )
      {
        return Double.NegativeInfinity;
      }

      //  find bounding interval
      double x1 = loc_;
      // The step is a multiple of the standard deviation, so the bracket search scales with the
      // distribution's spread.
      double increment = 1.2 * Math.Sqrt( Variance );
      double cdf = CDF( x1 );
      if( cdf > p )
      {
				// This walks left from the location in fixed steps until the CDF falls to p or
				// below, so the root lies within the last step.
				while( cdf > p ) 
				{
					x1 = x1 - increment;
					cdf = CDF( x1 );
				}
				double high = x1 + increment;
				double low = x1;
				return InverseCdfUsingBracket( p, low, high );
      }

	    // For p of 0.5 or more this walks right until the CDF reaches p, and CDF(loc) = 0.5 is the
	    // starting point.
	    while( cdf < p ) 
	    {
		    x1 = x1 + increment;
		    cdf = CDF( x1 );
	    }

	    double high2 = x1;
	    double low2 = x1 - increment;
	    return InverseCdfUsingBracket( p, low2, high2 );
    }

    /// <summary>
    /// Returns a deep copy.
    /// </summary>
    /// <returns>a copy of this distribution</returns>
    public override object Clone()
    {
      // The parameters are plain values, so a new instance is a full copy.
      return new LogisticDistribution( loc_, scale_ );
    }

		#endregion
		
		#region Object methods

    /// <summary>
    /// Returns a string representation of this distribution.
    /// </summary>
    /// <returns>String representation of this.</returns>
    public override string ToString()
    {
      return "Logistic distribution, location = " + loc_ + ", scale = "
        + scale_;
    }

		#endregion
  }
}
