using System;

namespace CenterSpace.NMath.Core
{
  #region RandGenGeometric class

  /// <summary>
  /// A random number generator that outputs a sequence of geometrically-
  /// distributed random numbers.
  /// </summary>
  ///
  /// <remarks>
  /// <para>By default the Mersenne-Twister generator <see cref="RandGenMTwist"/>
  /// is used as the source of uniformly-distributed random numbers.</para>
  /// <para>See <see cref="RandomNumberGenerator.UniformRandomNumber"/>.</para>
  /// </remarks>
  [ Serializable ]
  public class RandGenGeometric : RandomNumberGenerator
  {
    #region Constructors.

    /// <overloads>
    /// Constructs a <see cref="RandGenGeometric"/> for
    /// use in generating random numbers according to the geometric
    /// distribution.
    /// </overloads>
    ///
    /// <summary>
    /// See overloads for description.
    /// </summary>
    ///
    /// <remarks>
    /// <para>The supplied delegate to the uniformly distributed random number
    /// generator is used to implement this <see cref="RandGenGeometric"/>.</para>
    /// </remarks>   
    /// <param name="p">The probability parameter of the distribution.</param>
    /// <param name="rand">A delegate to a function returning a
    /// uniformly-distributed random number.</param>
    public RandGenGeometric ( double p,
      RandomNumberGenerator.UniformRandomNumber rand )
      : base( rand )
    {
      // Assigning through P makes the constructor apply the same non-negative check as the setter.
      P = p;
    }

    /// <summary>
    /// Constructs a <see cref="RandGenGeometric"/> for use in generating
    /// random numbers according to the geometric distribution.
    /// </summary>
    /// 
    /// <remarks>
    /// <para>This random number generator uses the default
    /// <see cref="RandGenMTwist"/> as its source of
    /// uniformly-distributed random numbers.</para>
    /// </remarks>
    public RandGenGeometric ( double p )
      : this( p, new RandomNumberGenerator.UniformRandomNumber( new RandGenMTwist().NextDouble ) )
    {
    }

    /// <summary>
    /// Constructs a <see cref="RandGenGeometric"/> for use in generating
    /// random numbers according to the geometric distribution.
    /// </summary>
    ///
    /// <remarks>
    /// <para>This random number generator uses the random number generator
    /// <see cref="RandGenMTwist"/>, seeded with <c>seed</c>, as its source of
    /// uniformly-distributed random numbers.</para>
    /// </remarks>
    public RandGenGeometric ( double p, int seed )
      : this( p, new RandomNumberGenerator.UniformRandomNumber(new RandGenMTwist(seed).NextDouble) )
    {
    }
    #endregion

    #region RandGenGeometric properties.

    /// <summary>
    /// Gets or sets the probability parameter governing the distribution.
    /// </summary>
    /// <remarks>
    /// <para><see cref="P">P</see> must be non-negative.</para>
    /// </remarks>
    public double P
    {
      get
      {
        return p_;
      }
      set
      {
        // Only negative values are rejected here.
        if ( value < 0.0 )
        {
          throw new InvalidArgumentException ( "Expected non-negative probability parameter in RandGenGeometric" );
        }
        p_ = value;
      }
    }

    #endregion

    #region Object methods.

    /// <include file='codedoc/commonMembers.xml' path='doc/members[@name="clonable"]/Clone/*'/>
    public override Object Clone()
    {
      // The uniform source is cloned with the object it targets, so the clone continues the same
      // uniform sequence independently.
      return new RandGenGeometric( p_, CloneUniformSource() );
    }

    #endregion

    #region RandomNumberGenerator methods.

    /// <include file='codedoc/commonMembers.xml' path='doc/members[@name="random"]/NextDouble/*'/>
    /// <example>
    /// The following code illustrates how to use this method.
    /// <code language="C#">
    ///RandGenGeometric rand = new RandGenGeometric(0.5);
    ///
    ///// next sample
    ///double x = rand.NextDouble(); // x is between 0 and  infinity, returned as a double
    /// </code>
    /// </example>
    public override double NextDouble()
    {
      // Inverse transform: floor(ln U / ln(1 - p)) gives a whole number of 0 or more. For example,
      // p = 0.5 and U = 0.3 give -1.204 / -0.693 = 1.737, which floors to 1.
      return Math.Floor(Math.Log(rand_.Invoke()) / Math.Log(1 - p_));
    }

    /// <summary>
    /// Returns a random number.
    /// </summary>
    /// <remarks>
    /// Hides the <see cref="RandomNumberGenerator.Next()"/> method of the
    /// base class to return a <c>double</c> instead of an <c>int</c>.
    /// </remarks>
    /// <returns>A random number.</returns>
    public double Next()
    {
      // Draws the same way as NextDouble.
      return this.NextDouble();
    }
    #endregion

    #region Data members.

    /// <summary>
    /// The parameter <m>P</m> governing the distribution.
    /// </summary>
    private double p_;

    private const string PName_ = "P";

    #endregion
  }
  #endregion RandomGenGeometric class
}
