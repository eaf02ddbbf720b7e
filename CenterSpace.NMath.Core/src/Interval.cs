using System;
using System.Xml.Serialization;

namespace CenterSpace.NMath.Core
{
  #region Interval class

  /// <summary>
  /// <c>Interval</c> represents a sub-interval of
  /// the real line with convenient testing methods.
  /// </summary>
  /// <example>
  /// The following code illustrates how to create and use an <see cref="Interval"/>.
  /// <code language="C#">
  /// // create (0,1)
  /// Interval interval = new Interval( 0, 1, Interval.Type.Open );
  /// 
  /// // check to see if 0.5 is in our interval
  /// bool isIn = interval.IsIn( 0.5 ); // isIn == true
  /// 
  /// // create a closed open interval [0,1)
  /// Interval closed = 
  ///   new Interval( 0, 1, Interval.Type.ClosedOpen );
  /// </code>
  /// You can also create <see cref="ClosedOpenInterval"/>:
  /// <code language="C#">
  /// // create [0,1) using the ClosedOpenInterval constructors
  /// // where the specification of the interval type is unnecessary
  /// ClosedOpenInterval closed1 = new ClosedOpenInterval( 0, 1 );
  /// 
  /// ClosedOpenInterval closed2 = new ClosedOpenInterval();
  /// </code>
  /// </example>
  [ Serializable ]
  public class Interval : Object, ICloneable
  {
    #region Intervalype public enum

    /// <summary>
    /// Enumeration of different interval types.
    /// </summary>
    /// <remarks>
    /// <para>For instance, to specify (open) interval (33.4,55.21), just use
    /// Open for the interval type and min=33.4, max = 55.21, etc.</para>
    /// </remarks>
    public enum Type
    {
      /// <summary>
      /// open interval (min, max)
      /// </summary>
      Open,
      /// <summary>
      /// closed interval [min, max]
      /// </summary>
      Closed,
      /// <summary>
      /// open closed interval (min, max]
      /// </summary>
      OpenClosed,
      /// <summary>
      /// closed open interval [min, max)
      /// </summary>
      ClosedOpen
    } ;

    #endregion IntervalType

    #region Constructors

    /// <summary>
    /// Creates the interval (0,1)
    /// </summary>
    public Interval()
    {
    }

    /// <summary>
    /// Creates an interval of the given type from the supplied numbers.
    /// </summary>
    /// <remarks>
    /// <para>Checks so that min is less than max, and swaps them if they
    /// are sent into the incorrect order.</para>
    /// </remarks>
    /// <param name="min">Minimum of interval</param>
    /// <param name="max">Maximum of interval</param>
    /// <param name="type">Interval type</param>

    public Interval( double min, double max, Type type )
    {
      // if the user transposed the input, transpose back
      if ( min < max )
      {
        // Any pair that is not strictly ascending takes the else branch, so min_ <= max_ holds for
        // every ordered pair. Equal endpoints give the same result on either branch.
        min_ = min;
        max_ = max;
      }
      else
      {
        min_ = max;
        max_ = min;
      }

      // The type is not checked against the bounds. An Open interval with equal endpoints contains
      // no numbers.
      intervalType_ = type;
    }

    #endregion

    #region Properties

    /// <summary>
    /// Returns the minimum.
    /// </summary>
    public double Min
    {
      get { return min_; }
    }

    /// <summary>
    /// Returns the maximum.
    /// </summary>
    public double Max
    {
      get { return max_; }
    }

    /// <summary>
    /// Gets or sets the <see cref="Interval.Type"/>.
    /// For <see cref="ClosedOpenInterval"/> this value cannot be changed.
    /// </summary>
    public virtual Interval.Type IntervalType
    {
      get { return intervalType_; }
      // The base class lets the type change freely. ClosedOpenInterval overrides this to refuse
      // any change.
      set { intervalType_ = value; }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Checks if the given number is in our interval with the correct
    /// endpoint type (open or closed).
    /// </summary>
    /// <param name="x">x</param>
    /// <returns><c>true</c> if <c>x</c> is in the interval, 
    /// <c>false</c> otherwise.</returns>
    public bool IsIn( double x )
    {
      // For [0,1), IsIn(0) is true and IsIn(1) is false. A NaN argument fails every comparison, so
      // it is never in any interval.
      switch ( intervalType_ )
      {
        case Type.Open:
          return ( ( x > min_ ) && ( x < max_ ) );
        case Type.Closed:
          return ( ( x >= min_ ) && ( x <= max_ ) );
        case Type.OpenClosed:
          return ( ( x > min_ ) && ( x <= max_ ) );
        case Type.ClosedOpen:
          return ( ( x >= min_ ) && ( x < max_ ) );
        default:
          // Only a value cast outside the four named types reaches this branch.
          return ( false );
      }
    }

    /// <summary>
    /// Lets you set the endpoints of the interval.
    /// </summary>
    /// <param name="min">Minimum value</param>
    /// <param name="max">Maximum value</param>
    public void SetEndPoints( double min, double max )
    {
      // Uses the same ordering rule as the constructor. The interval type is left unchanged.
      if ( min < max )
      {
        min_ = min;
        max_ = max;
      }
      else
      {
        // if the input were sent in the wrong order, transpose them back
        min_ = max;
        max_ = min;
      }
    }

    #endregion

    #region Object methods

    /// <summary>
    /// Returns a string representation of this instance consisting of the
    /// interval type characters (either [ or (, and either ] or )), and
    /// the values of the interval.  To change the string formatting of
    /// the interval values, use <see cref="Interval.ToString(string)"/>.
    /// </summary>
    /// <returns>Interval formatted as [x, y] or (x, y).</returns>
    public override string ToString()
    {
      // The format string is static, so when it is set it applies to every instance.
      if ( numberFormatString_ != null )
      {
        return ToString( numberFormatString_ );
      }

      char c1, c2;

      // Keep these brackets in step with the switch in ToString(string). A ClosedOpen interval on
      // 0 and 1 prints as "[0, 1)".
      switch ( intervalType_ )
      {
        case Type.Open:
          c1 = '(';
          c2 = ')';
          break;
        case Type.Closed:
          c1 = '[';
          c2 = ']';
          break;
        case Type.OpenClosed:
          c1 = '(';
          c2 = ']';
          break;
        case Type.ClosedOpen:
          c1 = '[';
          c2 = ')';
          break;
        default:
          c1 = '(';
          c2 = ')';
          break;
      }
      // Double.ToString() formats the endpoints with the current culture.
      return String.Format( "{0}{1}, {2}{3}", c1, min_.ToString(), max_.ToString(), c2 );
    }

    /// <summary>
    /// Returns a string representation of this instance using the specified format
    /// string.  See <see cref="Double.ToString(string)"/> for a description of
    /// appropriate formatting strings.
    /// </summary>
    /// <param name="format">
    /// A numeric format string; see <see cref="Double.ToString(string)"/> for a
    /// description of appropriate formatting strings.
    /// </param>
    /// <returns>
    /// A string representation of this instance.
    /// </returns>
    public string ToString( string format )
    {
      char c1, c2;

      switch ( intervalType_ )
      {
        case Type.Open:
          c1 = '(';
          c2 = ')';
          break;
        case Type.Closed:
          c1 = '[';
          c2 = ']';
          break;
        case Type.OpenClosed:
          c1 = '(';
          c2 = ']';
          break;
        case Type.ClosedOpen:
          c1 = '[';
          c2 = ')';
          break;
        default:
          c1 = '(';
          c2 = ')';
          break;
      }
      return String.Format( "{0}{1}, {2}{3}",
                            c1, min_.ToString( format ), max_.ToString( format ), c2 );
    }

    /// <summary>
    /// Tests whether the specified object equals this object.
    /// Two objects are only considered equal if the most derived type of
    /// both objects are the same.
    /// </summary>
    /// <returns>
    /// <c>true</c> if the specified object equals this object;
    /// otherwise <c>false</c>.
    /// </returns>
    public override bool Equals( object o )
    {
      // Requiring an exact type match keeps Equals symmetric. An Interval typed ClosedOpen on 0
      // and 1 never equals a ClosedOpenInterval on the same bounds.
      if ( o == null || o.GetType() != GetType() )
      {
        return false;
      }

      Interval val = (Interval) o;
      // Endpoints are compared exactly, with no tolerance.
      return (
        val.Min == min_ && val.Max == max_ && val.IntervalType == intervalType_ );
    }

    /// <summary>
    /// Serves as a hash function for a particular type, suitable for use in
    /// hashing algorithms and data structures like a hash table.
    /// </summary>
    /// <returns>A hash code for this instance.</returns>
    public override int GetHashCode()
    {
      // XOR of the three field hashes gives equal intervals equal hash codes, as Equals requires.
      int hash = min_.GetHashCode();
      hash ^= max_.GetHashCode();
      hash ^= intervalType_.GetHashCode();
      return hash;
    }

    #endregion Object methods

    //Name strings for serialization.
    private const string minName = "min";
    private const string maxName = "max";
    private const string typeName = "type";

    #region ICloneable Members

    /// <include file='codedoc/commonMembers.xml' path='doc/members[@name="clonable"]/Clone/*'/>
    public virtual Object Clone()
    {
      // The constructor's reordering does nothing here, because min_ <= max_ already holds.
      return new Interval( min_, max_, intervalType_ );
    }

    #endregion

    #region Data members

    /// <summary>
    /// Minimum value of the interval.
    /// </summary>
    protected double min_;

    /// <summary>
    /// Maximum value of the interval.
    /// </summary>
    protected double max_ = 1.0;

    /// <summary>
    /// An <see cref="Interval.Type"/> enumeration to specify the two endpoints'
    /// membership.
    /// </summary>
    protected Type intervalType_;

    #endregion

    #region Equality operators

    /// <summary>
    ///  Tests two specified objects for equality.
    /// </summary>   
    public static bool operator ==( Interval a, Interval b )
    {
      // Casting to object makes this a reference null test and keeps it from calling this operator
      // again.
      if ( (object) a == null )
        return ( (object) b == null );

      return a.Equals( b );
    }

    /// <summary>
    /// Tests two specified objects for inequality.
    /// </summary>   
    public static bool operator !=( Interval a, Interval b )
    {
      return !( a == b );
    }

    #endregion

    private static string numberFormatString_; // used in ToString methods
  } ;

  #endregion Interval class

  #region ClosedOpenInterval class

  /// <summary>
  /// <c>ClosedOpenInterval</c> represents the common interval [0,1).
  /// </summary>
  /// <example>
  /// The following code illustrates how to create and use a
  /// <see cref="ClosedOpenInterval"/>.
  /// <code language="C#">
  /// // create [0,1)
  /// ClosedOpenInterval interval = new ClosedOpenInterval ( 0, 1 );
  /// 
  /// // check to see if 0.5 is in our interval
  /// bool isIn = interval.IsIn( 0.5 ); // isIn == true
  /// </code>
  /// You can also create a more traditional <see cref="Interval"/>:
  /// <code language="C#">
  /// // create (0,1)
  /// Interval open = new Interval ( 0, 1, Interval.Type.Open );
  /// 
  /// // create [0,1]
  /// Interval closed1 = 
  ///   new Interval ( 0, 1, Interval.Type.Closed );
  ///
  /// // create (0,1]
  /// Interval openClosed = 
  ///   new Interval ( 0, 1, Interval.Type.OpenClosed );   
  /// </code>
  /// </example>
  [Serializable]
  public class ClosedOpenInterval : Interval
  {
    /// <summary>
    /// Creates the interval [0,1).
    /// </summary>
    public ClosedOpenInterval()
      : this( 0.0, 1.0 )
    {}

    /// <summary>
    /// Creates the interval [<c>min</c>,<c>max</c>).
    /// </summary>
    /// <param name="min">Minimum</param>
    /// <param name="max">Maximum</param>
    public ClosedOpenInterval( double min, double max )
      : base( min, max, Interval.Type.ClosedOpen )
    {
    }

    /// <summary>
    /// Retrieves the <see cref="Interval.Type"/> for the
    /// interval.
    /// </summary>
    /// <remarks>
    /// <para>The interval type for <see cref="ClosedOpenInterval"/>
    /// is <c>Type.ClosedOpen</c>.  This property throws an exception if
    /// it is set to a different type.</para>
    /// </remarks>
    public override Interval.Type IntervalType
    {
      get { return intervalType_; }
      set
      {
        // Setting ClosedOpen is accepted but does nothing. Any other value throws, so the type
        // never changes.
        if ( value != IntervalType )
        {
          throw new NMathException ( "Cannot change the interval type of a ClosedOpenInterval. Use base class Interval instead." );
        }
      }
    }

    #region ICloneable Members

    /// <include file='codedoc/commonMembers.xml' path='doc/members[@name="clonable"]/Clone/*'/>
    public override Object Clone()
    {
      // Cloning keeps the derived type, so Equals still matches the original.
      return new ClosedOpenInterval( min_, max_ );
    }

    #endregion
  } ;

  #endregion ClosedOpenInterval class
}
