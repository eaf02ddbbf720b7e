using System;

using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
  #region Public Classes

  /// <summary>
  /// Negative binomial distribution.
  /// </summary>
  [Serializable]
  public class NegativeBinomialDistribution : ProbabilityDistribution,
    IRandomVariableMoments
  {
    #region Constructors

    /// <summary>
    /// Construct a NegativeBinomialDistribution object.
    /// </summary>
    /// <remarks>
    /// The distribution is initialized with 2 successes and probability of success 0.5 by
    /// default.
    /// </remarks>
    public NegativeBinomialDistribution()
      : this( 2, 0.5 )
    {}

    /// <overloads>
    /// Constructors for NegativeBinomialDistribution.
    /// </overloads>
    /// <summary>
    /// Construct a NegativeBinomialDistribution object with specified number of successes
    /// and probability of success.
    /// </summary>
    /// <param name="n">Number of successes.</param>
    /// <param name="p">Probability of success.</param>
    /// <exception cref="InvalidArgumentException">
    /// Thrown when invalid values for <paramref name="n"/> and <paramref name="p"/> are provided.
    /// </exception>
    public NegativeBinomialDistribution( int n, double p )
    {
      // n = 0 passes this check. p = 0 passes the next one, but then Mean and Variance divide by
      // zero.
      if( n < 0 )
        throw new InvalidArgumentException(
          "Number of sucesses must be >=0 in NegativeBinomialDistribution." );

      if( p < 0.0 || p > 1.0 )
        throw new InvalidArgumentException(
          "Probability of success in NegativeBinomialDistribution must be >= 0 and <= 1");

      // Both values are validated before either field is assigned, so a failed call leaves nothing
      // half set.
      n_ = n;
      p_ = p;
    }
    #endregion Constructors

    #region Public Properties

    /// <summary>
    /// Number of successes.
    /// </summary>
    /// <value>Number of successes.</value>
    public int N
    {
      get { return n_; }
      set {
        if( value < 0 )
          throw new InvalidArgumentException(
            "Number of successes must be >=0 in NegativeBinomialDistribution." );

        n_ = value;
      }
    }

    /// <summary>
    /// Probability of success.
    /// </summary>
    /// <value>Probability of success.</value>
    public double P
    {
      get { return p_; }
      set {
        if( value < 0.0 || value > 1.0 )
          throw new InvalidArgumentException(
            "Probability of success in NegativeBinomialDistribution must be >= 0 and <= 1");

        p_ = value;
      }
    }

    #endregion

    #region Public Methods
    /// <summary>
    /// Mean of this probability distribution.
    /// </summary>
    public double Mean
    {
      get { return n_*(1 - p_)/p_; }
    }

    /// <summary>
    /// Variance of this probability distribution.
    /// </summary>
    public double Variance
    {
      get { return n_*(1 - p_)/(p_*p_); }
    }

    /// <summary>
    /// Skewness of this probability distribution.
    /// </summary>
    public double Skewness
    {
      // With p = 1 or n = 0 the denominator is zero, so the result is infinite or NaN.
      get { return (2.0 - p_)/Math.Sqrt( n_*(1.0 - p_) ); }
    }

    /// <summary>
    /// Kurtosis of this probability distribution.
    /// </summary>
    public double Kurtosis
    {
      get { return (6.0*(1.0 - p_) + p_*p_)/(n_*(1 - p_)); }
    }

    /// <summary>
    /// Probability Density Function.
    /// </summary>
    /// <param name="x">Point at which to evaluate the PDF.</param>
    /// <returns>Probability that <paramref name="x"/> successes were achieved.</returns>
    public override double PDF( double x )
    {
      if( x < 0.0 )
        throw new InvalidArgumentException(
          "Bad x in negative binomial PDF function. x must be >= 0." );

      // A non-integer x has zero mass, because the distribution is discrete.
      int xi = (int)Math.Floor( x );
      if( xi != x )
      {
        return 0.0;
      }

      // With p = 1 every trial succeeds, so any x below n has probability zero.
      if( p_ == 1 && n_ > xi )
      {
        return 0.0;
      }

      return StatsFunctions.Binomial( xi - 1, n_ - 1 )*
        Math.Pow( p_, n_ )*Math.Pow( 1.0 - p_, xi - n_ );
    }

    /// <summary>
    /// Cumulative Distribution Function.
    /// </summary>
    /// <param name="x">Point at which to evaluate the CDF.</param>
    /// <returns>Cummulative probability that <paramref name="x"/> or fewer successes
    /// were achieved.
    /// </returns>
    public override double CDF( double x )
    {
      if( x < 0.0 )
        throw new InvalidArgumentException(
          "Bad x in negative binomial CDF function. x must be >= 0." );

      // x is floored, so CDF(2.7) equals CDF(2).
      int i, xi = (int)Math.Floor( x );

      double sum = 0.0;
      // The CDF is the sum of the PDF from 0 to floor(x), so the cost grows linearly with x.
      for( i = 0; i <= xi; i++ )
      {
        sum += PDF( i );
      }

      return sum;
    }

    /// <summary>
    /// Inverse Cumulative Distribution Function.
    /// </summary>
    /// <param name="p">Probability at which to evaluate the inverse CDF.</param>
    /// <returns>The value x such that P(X ≤ x) = p where X is this random variable.</returns>
    public override double InverseCDF( double p )
    {
      if( p < 0.0 || p > 1.0 )
        throw new InvalidArgumentException(
          "Bad p in negative binomial InverseCDF function. p must be >= 0 and <= 1." );

      // Returns 0 at the lower end and positive infinity at the upper end, because the search
      // below would not end for p = 1.
      if( p == 0.0 )
      {
        return 0.0;
      }

      if( p == 1.0 )
      {
        return double.PositiveInfinity;
      }

      // The search starts at the mean and walks up one unit at a time until the CDF reaches p.
      // That gives an upper bound for the bracketed search.
      double xp = this.Mean;
      double pp = this.CDF( xp );

      while( pp < p )
      {
        xp += 1.0;
        pp = this.CDF( xp );
      }

      // this "steps" too far, x <= xp
      double xx = xp;
      xp = this.InverseCdfUsingBracket( p, 0.0, xx );

      // The bracketed result is continuous. Rounding up to the next integer returns the smallest
      // integer whose CDF reaches p, and values within MACHINE_EPSILON of an integer are kept as
      // that integer.
      int ixp = (int)Math.Floor( xp );
      if( xp - ixp < MACHINE_EPSILON )
      {
        return (double)ixp;
      }
      else
      {
        return Math.Ceiling( xp );
      }
    }

    /// <summary>
    /// Makes a clone of this probability distribution.
    /// </summary>
    /// <remarks>
    /// All managed resources are copied.
    /// </remarks>
    /// <returns>
    /// A clone of this probability distribution.
    /// </returns>
    public override object Clone()
    {
      // The default constructor already passes validation. The fields are then overwritten
      // directly, with no repeat checks.
      NegativeBinomialDistribution dist = new NegativeBinomialDistribution();
      dist.n_ = n_;
      dist.p_ = p_;

      return dist;
    }

    /// <summary>
    /// Provides a string representation of this probability distribution.
    /// </summary>
    /// <returns>A string representation of this probability distribution.</returns>
    public override string ToString()
    {
      return String.Format(
        "Negative binomial distribution, n = {0}, p = {1}", n_, p_ );
    }

    #endregion

    #region Private Members
    private const string nName_ = "n";
    private const string pName_ = "p";

    private int n_;
    private double p_;

    #endregion Private Members
  }
  #endregion Public Classes
}
