using System;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{

  /// <summary>
  /// Represents a continuous distribution in which the ratio of
  /// two variables, each divided by its degrees of freedom, is distributed
  /// as <c>F(df1,df2)</c>, where <c>df1</c> is the numerator degrees of
  /// freedom and <c>df2</c> is the denominator degrees of freedom.
  /// </summary>
  /// 
  /// <remarks>
  /// <para>
  /// The Snedecor <c>F</c> Distribution was developed by George W. Snedecor 
  /// and R. A. Fisher to determine
  /// whether two normally distributed samples have the same variance.
  /// The ratio of two values is greater for groups with greater variability.
  /// Percentage points for the distribution of this ratio are used to test
  /// the "significance" of the groups. The Snedecor <c>F</c> ratio is used
  /// in analysis of variance (ANOVA).
  /// </para>
  /// 
  /// <para>
  /// The probability density function of the <c>F</c> distribution is
  /// <img src="../images/FDistribution-1.gif"/>
  /// </para>
  /// </remarks>
  [Serializable]
  public class FDistribution : ProbabilityDistribution, IRandomVariableMoments
  {
    // The name of the serialized instance fields.
    private const string df1Name_ = "degreesOfFreedom1";
    /// <summary>
    /// These names are not read by the code shown here.
    /// </summary>
    private const string df2Name_ = "degreesOfFreedom2";

    private int df2_;
    private int df1_;

		#region Constructors

    /// <summary>
    /// Constructs an F distribution with one degree of freedom in the numerator
    /// and one degree of freedom in the denominator.
    /// </summary>
    public FDistribution() : this( 1, 1 ) {}
 
    /// <summary>
    /// Constructs an F distribution with the specified degrees of freedom in
    /// the numerator and denominator.
    /// </summary>
    /// <param name="df1">the degrees of freedom in the numerator
    /// </param>
    /// <param name="df2">the degrees of freedom in the denominator
    /// </param>
    public FDistribution( int df1, int df2 )
    {
      // These assignments go through the property setters, so non-positive degrees of freedom
      // throw here as well.
      DegreesOfFreedom1 = df1;
      DegreesOfFreedom2 = df2;
    }

    #endregion
		
		#region Properties

    /// <summary>
    /// Gets or sets degrees of freedom in the numerator.
    /// The minimum allowable value is 1.
    /// </summary>
    /// <exception cref="InvalidArgumentException">if the value is
    /// less than 1</exception>
    public int DegreesOfFreedom1
    {
      get { return df1_; }
      set 
      {
        if( value <= 0 )
        {
          string msg = string.Format( "Expected positive degrees of freedom in "
            + "FDistribution, found df1 = {0}.", value );
          throw ( new InvalidArgumentException( msg ) );
        }
        df1_ = value; 
      }
    }

    /// <summary>
    /// Gets or sets degrees of freedom in the denominator.
    /// The minimum allowable value is 1.
    /// </summary>
    /// <exception cref="InvalidArgumentException">if the value is
    /// less than 1</exception>
    public int DegreesOfFreedom2
    {
      get { return df2_; }
      set 
      { 
        if( value <= 0 )
        {
          string msg = string.Format( "Expected positive degrees of freedom in "
            + "FDistribution, found df2 = {0}.", value );
          throw ( new InvalidArgumentException( msg ) );
        }
        df2_ = value;  
      }
    }
		#endregion
		#region ProbabilityDistribution overrides/Random variable members

    /// <summary>
    /// The mean of the Snedecor F distribution. The mean value is defined
    /// only when the number of denominator degrees of freedom is greater than 2.
    /// If the number of degrees of freedom in the denominator is less than or
    /// equal to 2, this method returns <c>Double.NaN</c>.
    /// </summary>
    public double Mean
    {
      get
      {
        double d = (double)df2_;
        // Example: df2 = 10 gives a mean of 10/8 = 1.25, and only df2 affects the mean.
        if ( d > 2 )
          return d / ( d - 2 );
        return Double.NaN;
      }
    }

    /// <summary>
    /// The variance of the Snedecor F distribution. The variance is defined
    /// only when the number of denominator degrees of freedom is greater than 4.
    /// If the number of degrees of freedom in the denominator is less than or
    /// equal to 4, this method returns <c>Double.NaN</c>.
    /// </summary>
    public double Variance
    {
      get
      {
        if( df2_ > 4 )
        {
          // The local df1 holds the denominator df2_ and df2 holds the numerator df1_; the formula
          // is written in terms of these swapped names.
          double df1 = (double)df2_;
          double df2 = (double)df1_;
          double df11 = df1 - 2;
          return 2 * df1 * df1 * ( df1 + df2 - 2 ) / 
            ( df2 * df11 * df11 * ( df1 - 4 ) );
        }
        return Double.NaN;
      }
    }

    /// <summary>
    /// The skewness of the Snedecor F distribution. The skewness is defined
    /// only when the number of denominator degrees of freedom is greater than 6.
    /// If the number of degrees of freedom in the denominator is less than or
    /// equal to 6, this method returns <c>Double.NaN</c>.
    /// </summary>
    /// <remarks>
    /// Negative values indicate that the distribution has a tail larger than the
    /// right-hand tail. Positive values indicate the opposite behavior.
    /// </remarks>
    public double Skewness
    {
      get
      {
        if( df2_ > 6 )
        {
          // Here too df1 is the denominator degrees of freedom and df2 the numerator.
          double df1 = (double)df2_;
          double df2 = (double)df1_;
          return 2 * ( 2 * df2 + df1 - 2 ) * 
                Math.Sqrt( 2 * ( df1 - 4 ) ) / 
                ( Math.Sqrt( df2 ) * ( df1 - 6 ) * Math.Sqrt( df2 + df1 - 2 ) );
        }
        return Double.NaN;
      }
    }

    /// <summary>
    /// The kurtosis of the Snedecor F distribution. The kurtosis is defined
    /// only when the number of denominator degrees of freedom is greater than 8.
    /// If the number of degrees of freedom in the denominator is less than or
    /// equal to 8, this method returns <c>Double.NaN</c>.
    /// </summary>
    public double Kurtosis
    {
      get
      {
        if( df2_ > 8 )
        {
          // Again df1 holds the denominator and df2 the numerator degrees of freedom.
          double df1 = (double)df2_;
          double df2 = (double)df1_;
          double df12 = df1 * df1;
          double df13 = df12 * df1;
          double df22 = df2 * df2;
          double ten = 20 * df1 - 8 * df12 + df13 + 44 * df2 - 32 * df1 *
            df2 + 5 * df12 * df2 - 22 * df22 + 5 * df1 * df22;
          double eleven = df2 * ( df1 - 6 ) * ( df1 - 8 ) * ( df2 + df1 - 2 );
          return 12 * ( -16 + ten ) / eleven;
        }
        return Double.NaN;
      }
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
    /// The value of the PDF at the specified value of x.
    /// </returns>
    public override double PDF( double x )
    {
      if( x <= 0 )
      {
        return 0;
      }
      double y = (double)df2_;
      double v = (double)df1_;
      double p5Y = 0.5 * y;
      double p5V = 0.5 * v;
      // The density is built as a log difference and then exponentiated, which keeps large powers
      // of the degrees of freedom from overflowing.
      double first = p5Y * Math.Log( y ) + p5V * Math.Log( v ) +
        ( p5V - 1 ) * Math.Log( x );
      double second = ( p5V + p5Y ) * Math.Log( y + v * x ) + 
        Math.Log( StatsFunctions.Beta( p5V, p5Y ) ); 
      double lR = first - second;
      return Math.Exp( lR );
    }

    /// <summary>
    /// Computes the cumulative distribution function (CDF) of this 
    /// random variable.
    /// </summary>
    /// <param name="x">the real number at which to evaluate the CDF</param>
    /// <returns>
    /// <img src="../images/FDistribution-2.gif"/>
    ///	<para>
    /// where <c><img src="../images/FDistribution-3.gif"/></c> 
    /// and <c><img src="../images/FDistribution-4.gif"/></c>
    /// are the degrees of freedom in the numerator and the denominator,
    /// respectively, and 
    /// <c>I<sub>x</sub>(a,b)</c> is the incomplete beta function.
    /// The bounds on the result are 0 and 1.
    /// </para>
    /// </returns>
    public override double CDF( double x )
    {
      if( x <= 0 )
      {
        return 0;
      }
      double y = (double)df2_;
      double v = (double)df1_;
      // z = df2/(df2 + df1*x), the standard mapping from F to the beta variable, goes to 0 as x
      // grows, so 1 - I_z tends to 1.
      double z = 0.5 * y / ( 0.5 * y + 0.5 * v * x );
      double a = 0.5 * df2_;
      double b = 0.5 * df1_;
      return 1.0 - StatsFunctions.IncompleteBeta( a, b, z );
    }

    /// <summary>
    /// Computes a double-precision number <c>F</c> such that the
    /// corresponding CDF of the 
    /// distribution is equal to the specified value. In previous
    /// versions of NMath, this method with the name 
    /// <c>InverseFCDF</c>.
    /// </summary>
    /// <param name="p">
    ///	the value of the CDF for which to solve; must be between 0 and 1 (inclusive)
    /// </param>
    /// <returns>
    /// a double <c>z</c>, such that <c>CDF(z) = p</c>
    /// </returns>
    /// <exception cref="NMathConvergenceException">
    /// if the method encounters an error, and cannot return a valid value.
    /// </exception>
    public override double InverseCDF( double p )
    {
      if( p < 0 || p > 1 )
      {
        return Double.NaN;
      }

      if( p == 0 )
      {
        // An F variable is never negative, so p = 0 maps to x = 0 rather than to negative
        // infinity.
        return 0;
      }

      if( p == 1 )
      {
        return Double.PositiveInfinity;
      }

      // The mean exists only when df2 > 2, yet the test is df2 >= 3, which is the same rule for
      // integers; otherwise 3 is used as a starting point.
      double sX = ( df2_ >= 3 ) ? this.Mean : 3.0;

      double hi;
      double lo;
      double cP = this.CDF( sX );
      if( cP > p )
      {
        // The CDF at the start already exceeds p, so the root lies between 0 and the start.
        lo = 0;
        hi = sX;
      }
      else
      {
        double df1;
        double df2;

        // convert DF(s) into a double
        df1 = ( df2_ <= 4 )  ? 5 : df2_;
        df2 = ( df1_ <= 2 ) ? 3 : df1_;

        double df21 = df1 - 2;
        // The step begins at 16 standard deviations, using the clamped values, and grows tenfold
        // every five steps, so heavy tails are still bracketed quickly.
        double u =
          16 * Math.Sqrt( ( 2 * df1 * df1 * ( df1 + df2 - 2 ) ) /
          ( df2 * df21 * df21 * ( df1 - 4 ) ) );
        hi = sX;
          
        for( int ctr = 0; ; ++ctr )
        {
          if( ctr % 5 == 0 )
          {
            u *= 10;
          }
          hi += u;
          if( CDF( hi ) > p )
          {
            lo = hi - u;
            break;
          }
        }
      }
      // A degenerate bracket, such as a start of zero, is returned directly instead of being
      // searched.
      if( lo == hi )
      {
        return lo;
      }
      return InverseCdfUsingBracket( p, lo, hi );
    }

    /// <summary>
    /// Returns a deep copy.
    /// </summary>
    /// <returns>a copy of this distribution</returns>
    public override object Clone()
    {
      // The degrees of freedom are plain ints, so a new instance is a full copy.
      return new FDistribution( df1_, df2_ );
    }

		#endregion
		
		#region Object methods

    /// <summary>
    /// Returns a string representation of this distribution.
    /// </summary>
    /// <returns>String representation of this.</returns>
    public override string ToString()
    {
      return "F distribution, degrees of freedom = " + df1_ + "," + df2_;
    }

        #endregion
  }
}
