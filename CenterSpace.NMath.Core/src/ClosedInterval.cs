using System;
using System.Security.Permissions;

namespace CenterSpace.NMath.Core 
{
  /// <summary>
  /// A ClosedInterval is interval for which both the endpoints are included in the interval.
  /// </summary>
  [Serializable]
  public class ClosedInterval : Interval
  {
    /// <summary>
    /// The default interval is [0, 1].
    /// </summary>
    public ClosedInterval()
	  : this( 0.0, 1.0 ) { }

    public ClosedInterval( double min, double max )
      : base( min, max, Interval.Type.Closed ) { }

    /// <summary>
    /// Sets or returns the type of the interval.
    /// </summary>
    /// <remarks>
    /// Setting this to a value other than <code>Interval.Type.Closed</code> causes the interval
    /// type to be changed to an <code>Interval</code>.
    /// </remarks>
    /// <exception cref="NMathException">Trying to change the type to a value other than
    /// <code>Closed</code>.</exception>
    public override Interval.Type IntervalType {
      get {
	    return intervalType_;
	  }
      set {
	    // Assigning the current type is accepted and changes nothing. Any other type throws, so a
	    // ClosedInterval always stays closed.
	    if( value != IntervalType ) {
	      throw new NMathException(
		    "Cannot change the interval type of a ClosedInterval. Use base class Interval instead.");
	    }
	  }
    }

#region ICloneable Members

    /// <summary>
    /// Returns a copy of the interval.
    /// </summary>
    /// <returns>A copy of the interval.</returns>
    public override object Clone()
    {
	  // The copy is always a ClosedInterval built from the same endpoints.
	  return new ClosedInterval( min_, max_ );
    }

#endregion

  } // End class ClosedInterval

} // End namespace CenterSpace.NMath.Core
