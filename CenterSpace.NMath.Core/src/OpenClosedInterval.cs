using System;

namespace CenterSpace.NMath.Core
{
  /// <summary>
  /// Represents an open/closed interval.
  /// </summary>
  [Serializable]
  public class OpenClosedInterval : Interval
  {
    /// <summary>Constructs the default interval (0.0,1.0>,
    /// embracing the range of real numbers from 0.0 to 1.0, excluding 0.0
    /// but including 1.0.</summary>
    public OpenClosedInterval() : 
      this( 0.0, 1.0 )
    {
    }

    /// <summary>Constructs an interval with the given min and max values.</summary>
    public OpenClosedInterval( double min, double max ) : 
      base( min, max, Interval.Type.OpenClosed )
    {
    }

    /// <summary>Get or set the interval's type.</summary>
    public override Interval.Type IntervalType
    {
      get 
      { 
	return intervalType_; 
      }
      set 
      { 
	// Only the current type is accepted. Assigning OpenClosed does nothing and any other type
	// throws, so an instance always excludes its lower bound and includes its upper bound.
	if ( value != IntervalType ) 
	{
	  throw new NMathException("Cannot change the interval type of an OpenClosedInterval. Use base class Interval instead.");
	}
      }
    }

    /// <summary>Creates a copy (not deep) of this object.</summary>
    public override object Clone()
    {
      // Only the two bounds are copied; the type is fixed by the constructor.
      return new OpenClosedInterval( min_, max_ );
    }
  }
}
