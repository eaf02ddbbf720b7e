using System;

using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// Provides methods for computing values of the cumulative density 
  /// function and the probability density function and inverse cumulative 
  /// density function for a continuous triangular distribution.
  /// </summary>
  /// <remarks>
  /// The triangular distribution is often used as a subjective 
  /// description of a population for which there is only limited sample 
  /// data, especially in engineering.  It is based on 
  /// knowledge of the minimum and maximum and a modal value.
  /// </remarks>
  [ Serializable ]
  public class TriangularDistribution : ProbabilityDistribution,
    IRandomVariableMoments
  {
    #region Constructors

    /// <summary>
    /// Construct a TriangularDistribution that represents the distribution
    /// on the interval <c>[lowerLimit upperLimit]</c>.
    /// </summary>
    /// <param name="lowerLimit">Lower limit of the TriangularDistribution.</param>
    /// <param name="upperLimit">Upper limit of the TriangularDistribution.</param>
    public TriangularDistribution( double lowerLimit, double upperLimit )
    {
      // A mode is not given, so the two-argument overload uses the midpoint, which makes the
      // distribution symmetric.
      SetParameters( lowerLimit,  upperLimit );
    }

    /// <summary>
    /// Constructs a TriangularDistribution with a lower limit of 0 and
    /// an upper limit of 1.
    /// </summary>
    public TriangularDistribution()
      : this( 0.0, 1.0 )
    {}

    /// <summary>
    /// Construct a triangular distribution representing the distribution on 
    /// the interval <c>[lowerLimit upperLimit]</c>.
    /// </summary>
    /// <param name="lowerLimit">
    /// Lower limit of the TriangularDistribution.
    /// </param>
    /// <param name="upperLimit">
    /// Upper limit of the TriangularDistribution .
    /// </param>
    /// <param name="mode">
    /// Modal value of the TriangularDistribution, i.e. the value that
    /// the probability density function is a maximum at. The modal value 
    /// must lie between <c>lowerLimit</c> and <c>upperLimit</c>.
    /// </param>
    public TriangularDistribution( double lowerLimit, double upperLimit,
      double mode )
    {
      SetParameters( lowerLimit, upperLimit, mode );
    }
    #endregion // Constructors

    #region Properties

    /// <summary>
    /// The mean the TriangularDistribution. 
    /// </summary>
    /// <value>
    /// \(\mu = \frac{a + b + c}{3}\)
    /// </value>
    public double Mean
    {
      get
      {
        return mean_;
      }
    }

    /// <summary>
    /// The variance the TriangularDistribution.
    /// </summary>
    /// <value>
    /// \(\sigma^2 =\frac{a^2 + b^2 + c^2 - ab - ac - bc}{18}\)
    /// </value>
    public double Variance
    {
      get
      {
        return variance_;
      }
    }

    /// <summary>
    /// The Kurtosis of the TriangularDistribution. 
    /// </summary>
    /// <value>
    /// \(\gamma_2 = -0.6\)
    /// </value>
    /// <remarks>
    /// The kurtosis of the triangular distribution is constant. In other words
    /// it does not depend on the Lower, Upper, or Mode limits, 
    /// though the shape of this distribution in these different cases varies a lot.
    /// </remarks>
    public double Kurtosis
    {
      get
      {
        return kurtosis_;
      }
    }

    /// <summary>
    /// The Skewness of the TriangularDistribution.
    /// </summary>
    /// <value>
    /// \(\gamma_1 = \frac{\sqrt{2} (a+b-2c) (2a-b-c) (a-2b+c) }
    /// {5 (a^2 + b^2 + c^2 - ab - ac - bc)^{\frac{3}{2}}}\)
    /// </value>
    public double Skewness
    {
      get
      {
        return skewness_;
      }
    }

    /// <summary>
    /// Lower limit of the triangular distribution.
    /// </summary>
    public double LowerLimit
    {
      get
      {
        return a_;
      }
    }

    /// <summary>
    /// Upper limit of the triangular distribution.
    /// </summary>
    public double UpperLimit
    {
      get
      {
        return b_;
      }
    }

    /// <summary>
    /// Modal value of the triangular distribution, i.e. the value that
    /// the probability density function is a maximum at.
    /// </summary>
    public double Mode
    {
      get
      {
        return c_;
      }
    }

    #endregion // Properties

    #region ProbabilityDistribution Implementation
    /// <summary>
    /// The cumulative distribution function for the TriangularDistribution.
    /// </summary>
    /// <param name="x">
    /// Value at which to evaluate the cumulative distribution function.
    /// </param>
    /// <returns>
    /// The value of the triangular distribution F(x) at \(x\).
    /// \[ F(x) = \left\{ 
    /// \begin{array}{l} 
    /// 0 &amp; \mbox{if $x \le$ a} \\
    /// \frac{(x - a)^2}{d_{left}}  &amp; \mbox{if $a \le x \le c$} \\
    /// 1 - \frac {(b - x)^2}{d_{right}}  &amp; \mbox{if $c \le x \le b$} \\
    /// 1 &amp; \mbox{if $x \ge$ b} \end{array} \right. \]
    /// </returns>
    public override double CDF( double x )
    {
      // Outside the support the result is 0 or 1 directly. This also keeps the divisions below
      // away from a zero-width side.
      if ( x <= a_ )
        return 0.0;
      if ( x >= b_ )
        return 1.0;

      double dif;
      // When x equals c, this branch gives (c - a)^2 / d_left_ = (c - a) / (b - a), the same value
      // the right-hand formula gives, so the function is continuous at the mode.
      if ( x <= c_ )
      {
        dif = x - a_;
        // Example: a = 0, b = 2, c = 1 gives d_left_ = 2, so CDF(0.5) = 0.25 / 2 = 0.125.
        return (dif * dif) / d_left_;
      }
      else  
      {
        dif = b_ - x;
        return 1.0 - (dif * dif) / d_right_;
      }
    }

    /// <summary>
    /// The probability density function for the TriangularDistribution.
    /// </summary>
    /// <param name="x">
    /// Value at which to evaluate the probability density function.
    /// </param>
    /// <returns>
    /// The value of the triangular distribution f(x) at \(x\).
    /// \[ f(x) = \left\{ 
    /// \begin{array}{l} 
    /// \frac{2 (x - a) }{d_{left}}  &amp; \mbox{if $a \le x \lt c$} \\ 
    /// \frac{2}{b - a}  &amp; \mbox{if $x = c$} \\
    /// \frac{2 (b - x) }{d_{right}}  &amp; \mbox{if $c \lt x \le b$} \\ 
    /// 0 &amp; \mbox{otherwise} \end{array} \right. \]
    /// </returns>
    public override double PDF( double x )
    {
      // The mode is tested before the sides. When c equals a or b, one of d_left_ or d_right_ is
      // zero, and this test keeps the peak value 2 / (b - a) from dividing by it.
      if ( x < a_ || x > b_ )
        return 0.0;
      else if ( x == c_ )
        return 2.0 / intervalLength_;
      else if ( x < c_) 
        return (2.0 * ( x - a_ )) / d_left_; 
      else   
        return (2.0 * ( b_ - x )) / d_right_;
    }

    /// <summary>
    /// The inverse cumulative distribution function (quantile) for  
    /// the TriangularDistribution.
    /// </summary>
    /// <param name="p">
    /// Probability for which to evaluate the inverse cumulative 
    /// distribution function.
    /// </param>
    /// <returns>
    /// <list type="table">
    /// <item>
    /// <description>If \(0 &lt; p &lt; 1\) <c>InverseCDF</c>
    /// returns the value \(x\) such that \(CDF(x) = p\).</description>
    /// </item>
    /// <item>
    /// <description>If \(p &lt; 0\) or \(p &gt; 1\), <c>InverseCDF</c> 
    /// returns <c>NaN</c>.</description>
    /// </item>
    /// <item>
    /// <description>If \(0 &lt; p &lt; CDF(c)\), <c>InverseCDF</c> 
    /// returns \(\sqrt{d_{left} p} + a\).</description>
    /// </item>
    /// <item>
    /// <description>If \(CDF(c) &lt; p &lt; 1\), <c>InverseCDF</c> 
    /// returns \(b - \sqrt{d_{right}(1 - p)}\).</description>
    /// </item>
    /// </list>
    /// </returns>
    public override double InverseCDF( double p )
    {
      if ( p < 0.0 || p > 1.0 )
        return Double.NaN;

      // CDF(c) equals (c - a) / (b - a), the fraction of probability mass left of the mode. Values
      // of p up to that point invert the left-side quadratic.
      if ( p <= CDF( c_ ) ) 
        return Math.Sqrt( d_left_ * p ) + a_;
      else 
        return b_ - Math.Sqrt( d_right_ * ( 1.0 - p ) );
    }
    #endregion // ProbabilityDistribution Implementation

    #region Object Overrides
    /// <summary>
    /// Creates a copy of this TriangularDistribution instance.
    /// </summary>
    /// <returns>
    /// A copy of this TriangularDistribution instance.
    /// </returns>
    public override object Clone()
    {
      // The stored limits are already ordered, so the constructor's reordering keeps them as they
      // are.
      return new TriangularDistribution( a_, b_, c_ );
    }

    /// <summary>
    /// Converts this triangular distribution to a human-readable string.
    /// </summary>
    /// <returns>
    /// A string that represents this triangular distribution.
    /// </returns>
    public override string ToString()
    {
      return String.Format( "Triangular distribution, a = {0}, b = {1}, c = {2}",
        a_, b_, c_ );
    }
    #endregion // Object Overrides

    #region protected Methods

    private void ComputeMoments()
    {
      mean_ = ( a_ + b_ + c_) / 3.0;
      double num = a_ * a_ + b_ * b_ + c_ * c_;
      // This equals ab + ac + bc, so num - den is the numerator of the documented variance.
      double den = a_ * b_ + c_ * ( a_ + b_ );
      variance_ = ( num - den ) / 18.0;

      double temp1 = Math.Sqrt( 2.0 ) * ( a_ + b_ - 2.0 * c_ ) * 
        ( 2.0 * a_ - b_ - c_ ) * ( a_ - 2.0 * b_ + c_ );
      // temp2 undoes the division by 18, giving a^2 + b^2 + c^2 - ab - ac - bc. That sum is
      // positive because a < b, so the 1.5 power below is defined.
      double temp2 = 18.0 * variance_;
      // Example: a = 0, b = 1, c = 0 gives temp1 = sqrt(2) * 1 * (-1) * (-2) and temp3 = 5, so the
      // skewness is about 0.566.
      double temp3 = 5.0 * Math.Sqrt( temp2 * temp2 * temp2 );

      skewness_ =  temp1 / temp3;
    }

    private void SetUpperLowerLimits( double limit1, double limit2 )
    {
      // The limits may come in either order; they are sorted so that a_ is always below b_.
      if ( limit1 < limit2 )
      {
        a_ = limit1;
        b_ = limit2;
      }
      else if ( limit2 < limit1 )
      {
        a_ = limit2;
        b_ = limit1;
      }
      else
      {
        // Equal limits would make the interval length zero, and every density and CDF formula
        // divides by it.
        throw new InvalidArgumentException(
          "Lower and upper limits for triangular distrubtion " +
          "cannot be the same.");
      }
    }

    /// <summary>
    /// Construct a triangular distribution with default mode.
    /// </summary>
    /// <param name="limit1">Triangular distrbution lower limit.</param>
    /// <param name="limit2">Triangular distrbution upper limit.</param>
    private void SetParameters( double limit1, double limit2 )
    {
      // The midpoint lies between the limits in either order, so the mode check in the
      // three-argument overload always passes.
      double mode = ( limit1 + limit2 ) / 2.0;
      SetParameters( limit1,  limit2, mode);
    }

    /// <summary>
    /// Construct a triangular distribution with specified mode.
    /// </summary>
    /// <param name="lowerLimit">
    /// Lower limit of the TriangularDistribution .
    /// </param>
    /// <param name="upperLimit">
    /// Upper limit of the TriangularDistribution.
    /// </param>
    /// <param name="mode">
    /// Modal value of the TriangularDistribution.
    /// </param>
    public void SetParameters( double lowerLimit, double upperLimit, double mode )
    {
      SetUpperLowerLimits( lowerLimit, upperLimit );

      // This check runs after the limits are sorted, so it compares against the ordered a_ and b_,
      // not against the arguments as given.
      if ( mode < a_ || mode > b_ )
      {
        string message = String.Format(
          "The mode, {0}, is outside the lower and upper limits" +
          " {1} and {2}", mode, a_, b_ );
        throw new InvalidArgumentException( message );
      }

      c_ = mode;
      intervalLength_ = b_ - a_;
      // intervalLengthSqr_ is computed here but none of the shown formulas read it.
      intervalLengthSqr_ = intervalLength_ * intervalLength_;

      // d_left_ and d_right_ are the denominators of the two sides of the CDF. Either one is zero
      // when the mode sits at a limit.
      d_left_ = intervalLength_ * ( c_ - a_ );
      d_right_ = intervalLength_ * ( b_ - c_ );
      // This must run last, because the moments read a_, b_ and c_ and those are only final at
      // this point.
      ComputeMoments();
    }
    #endregion // Protected Methods

    
    const string aName_ = "Lower";
    const string bName_ = "Upper";
    const string cName_ = "Mode";

    double a_;
    double b_;
    double c_;

    double intervalLength_;
    double intervalLengthSqr_;

    double d_left_;   // used in CDF and PDF
    double d_right_;

    double mean_;
    double variance_;
    double skewness_;
    /// <summary>
    /// The constant -0.6 is excess kurtosis, so it is not recalculated when the parameters change.
    /// </summary>
    double kurtosis_ = -0.6;   // independent of a, b, c
  }
}
