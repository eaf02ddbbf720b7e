using System;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// Data structure used in sorting independent and dependent data.
  /// </summary>
  /// <remarks>
  /// Implements <see cref="IComparable"/>.
  /// </remarks>
  [Serializable]
  internal struct DoublePair : IComparable
  {
    internal static readonly DoublePair NaN = new DoublePair(
        double.NaN, double.NaN );

    internal double First;
    internal double Second;

    #region Constructors
    
    internal DoublePair( double f, double s )
    {
      First = f;
      Second = s;
    }

    #endregion

    #region Properties

    /// <summary>
    /// Returns true if both halves of the pair are NaN.
    /// </summary>
    internal bool IsNaN
    {
      // Both halves must be NaN; a pair with one NaN half does not count as IsNaN.
      get { return double.IsNaN( First ) && double.IsNaN( Second ); }
    }

    #endregion // Properties

    #region IComparable Members

    public int CompareTo(object obj)
    {
      // Unboxing throws if obj is not a DoublePair, including when obj is null.
      DoublePair temp = (DoublePair)obj;
      // Ordering is lexicographic: First decides, and Second only breaks ties. double.CompareTo
      // puts NaN before every number, so NaN pairs sort first.
      int result = First.CompareTo( temp.First );
      if ( result != 0 ) return result;
      return Second.CompareTo( temp.Second );
    }

    #endregion

    public override string ToString()
    {
      string result = "[";
      result += First;
      result += ",";
      result += Second;
      result += "]";
      return result;
    }
  }
}
