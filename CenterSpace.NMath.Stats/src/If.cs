/*
 * Nested predicate classes each store one or two bounds given at construction and answer Predicate
 * for a single value. They cover greater, greater-or-equal, less, less-or-equal, equal and range
 * tests, in double, int and string forms. The range forms use SetOpenType to choose which ends of
 * the range are included. The double forms also override ToString to give a short text of the
 * condition.
 */
using System;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
internal class If{
  /// <summary>
  /// Open means the bound itself is excluded, and Close means it is included. The first word refers
  /// to d1 and the last to d2.
  /// </summary>
  internal enum SetOpenType {BothOpen, BothClose, FirstOpenLastClose, FirstCloseLastOpen}; 
  [Serializable]
  internal class GT: FOdTob{
    internal GT( double d ) { this.d = d; }
    /// <summary>
    /// Any comparison involving NaN is false, so a NaN x or a NaN bound never matches any of the
    /// double predicates.
    /// </summary>
    internal override bool Predicate( double x ) {return x > d;}
    public override string ToString() { return ">"+d; }
    private double d;
  }
  [Serializable]
  internal class GTOrEq: FOdTob{
    internal GTOrEq( double d ) { this.d = d; }
    internal override bool Predicate( double x ) {return x >= d;}
    public override string ToString() { return ">="+d; }
    private double d;
  }
  [Serializable]
  internal class LT: FOdTob{
    internal LT( double d ) { this.d = d; }
    internal override bool Predicate( double x ) {return x < d;}
    public override string ToString() { return "<"+d; }
    private double d;
  }
  [Serializable]
  internal class LTOrEq: FOdTob{
    internal LTOrEq( double d ) { this.d = d; }
    internal override bool Predicate( double x ) {return x <= d;}
    public override string ToString() { return "<="+d; }
    private double d;
  }
  [Serializable]
  internal class Eq: FOdTob{
    internal Eq( double d ) { this.d = d; }
    /// <summary>
    /// Exact floating-point equality is used. For example, 0.1+0.2 does not match Eq(0.3), because
    /// the sum is not exactly 0.3 in binary.
    /// </summary>
    internal override bool Predicate( double x ) {return x == d;}
    public override string ToString() { return "="+d; }
    private double d;
  }
  [Serializable]
  internal class Between: FOdTob{
    internal Between( double d1, double d2, SetOpenType type ) { this.d1 = d1; this.d2 = d2; this.type = type;}
    /// <summary>
    /// Example: Between(1, 5, FirstCloseLastOpen) accepts 1 and 4.9 but rejects 5. If d1 &gt; d2,
    /// every variant rejects every x.
    /// </summary>
    internal override bool Predicate( double x ) {
      switch( type ){
      case SetOpenType.BothOpen:
        return (x > d1 && x < d2);
      case SetOpenType.BothClose:
        return (x >= d1 && x <= d2);
      case SetOpenType.FirstCloseLastOpen:
        return (x >= d1 && x < d2);
      case SetOpenType.FirstOpenLastClose:
        return (x >  d1 && x <= d2);
      // Reached only for a SetOpenType value outside the four named members, for instance an
      // out-of-range cast integer.
      default:
        return false;
      }
    }
    /// <summary>
    /// Writes interval notation with a square bracket for an included end and a parenthesis for an
    /// excluded end. For example, (2, 7, FirstOpenLastClose) gives "(2-7]".
    /// </summary>
    public override string ToString() {
      switch( type ){
      case SetOpenType.BothOpen:
        return "("+d1+"-"+d2+")";
      case SetOpenType.BothClose:
        return "["+d1+"-"+d2+"]";
      case SetOpenType.FirstCloseLastOpen:
        return "["+d1+"-"+d2+")";
      case SetOpenType.FirstOpenLastClose:
        return "("+d1+"-"+d2+"]";
      default:
        // For an unrecognised type this returns null rather than a string.
        return default(string);
      }
    }
    private double d1, d2;
    private SetOpenType type = SetOpenType.BothClose;
  }
  [Serializable]
  internal class IntGT: FOiTob{
    internal IntGT( int d ) { this.d = d; }
    internal override bool Predicate( int x ) {return x > d;}
    private int d;
  }
  [Serializable]
  internal class IntGTOrEq: FOiTob{
    internal IntGTOrEq( int d ) { this.d = d; }
    internal override bool Predicate( int x ) {return x >= d;}
    private int d;
  }
  [Serializable]
  internal class IntLT: FOiTob{
    internal IntLT( int d ) { this.d = d; }
    internal override bool Predicate( int x ) {return x < d;}
    private int d;
  }
  [Serializable]
  internal class IntLTOrEq: FOiTob{
    internal IntLTOrEq( int d ) { this.d = d; }
    internal override bool Predicate( int x ) {return x <= d;}
    private int d;
  }
  [Serializable]
  internal class IntEq: FOiTob{
    internal IntEq( int d ) { this.d = d; }
    internal override bool Predicate( int x ) {return x == d;}
    private int d;
  }
  [Serializable]
  internal class IntBetween: FOiTob{
    internal IntBetween( int d1, int d2, SetOpenType type ) { this.d1 = d1; this.d2 = d2; this.type = type;}
    /// <summary>
    /// Same end rules as the double range, but with integers there is no NaN case. For example, (3,
    /// 6, BothOpen) accepts only 4 and 5.
    /// </summary>
    internal override bool Predicate( int x ) {
      switch( type ){
      case SetOpenType.BothOpen:
        return (x > d1 && x < d2);
      case SetOpenType.BothClose:
        return (x >= d1 && x <= d2);
      case SetOpenType.FirstCloseLastOpen:
        return (x >= d1 && x < d2);
      case SetOpenType.FirstOpenLastClose:
        return (x >  d1 && x <= d2);
      default:
        return false;
      }
    }
    private int d1, d2;
    private SetOpenType type = SetOpenType.BothClose;
  }
  [Serializable]
  internal class StringGT: FOsTob{
    internal StringGT( string d ) { this.d = d; }
    /// <summary>
    /// string.CompareTo uses culture-sensitive ordering. It throws if x is null, and any non-null x
    /// compares greater than a null d.
    /// </summary>
    internal override bool Predicate( string x ) {return (x.CompareTo(d) > 0);}
    private string d="";
  }
  [Serializable]
  internal class StringGTOrEq: FOsTob{
    internal StringGTOrEq( string d ) { this.d = d; }
    internal override bool Predicate( string x ) {return (x.CompareTo(d) >= 0);}
    private string d;
  }
  [Serializable]
  internal class StringLT: FOsTob{
    internal StringLT( string d ) { this.d = d; }
    internal override bool Predicate( string x ) {return (x.CompareTo(d) < 0);}
    private string d;
  }
  [Serializable]
  internal class StringLTOrEq: FOsTob{
    internal StringLTOrEq( string d ) { this.d = d; }
    internal override bool Predicate( string x ) {return (x.CompareTo(d) <= 0);}
    private string d;
  }
  [Serializable]
  internal class StringEq: FOsTob{
    internal StringEq( string d ) { this.d = d; }
    /// <summary>
    /// The == operator compares characters exactly. Strings that CompareTo treats as equal can
    /// therefore still fail to match here.
    /// </summary>
    internal override bool Predicate( string x ) {return x == d;}
    private string d;
  }
  [Serializable]
  internal class StringBetween: FOsTob{
    internal StringBetween( string d1, string d2, SetOpenType type ) { this.d1 = d1; this.d2 = d2; this.type = type;}
    internal override bool Predicate( string x ) {
      switch( type ){
      case SetOpenType.BothOpen:
        // Each end is compared separately with CompareTo, so the range follows the same
        // culture-sensitive ordering and null rules as the single-bound string predicates.
        return ((x.CompareTo(d1) > 0) && (x.CompareTo(d2) < 0));
      case SetOpenType.BothClose:
        return ((x.CompareTo(d1) >= 0) && (x.CompareTo(d2) <= 0));
      case SetOpenType.FirstCloseLastOpen:
        return ((x.CompareTo(d1) >= 0) && (x.CompareTo(d2) < 0));
      case SetOpenType.FirstOpenLastClose:
        return ((x.CompareTo(d1) > 0) && (x.CompareTo(d2) <= 0));
      default:
        return false;
      }
    }
    private string d1, d2;
    private SetOpenType type = SetOpenType.BothClose;
  }//  end of StringBetween
}//end of class If
}// end namespace
