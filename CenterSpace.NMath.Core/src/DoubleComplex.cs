using System;
using System.Globalization;             // For NumberStyles
using System.Runtime.InteropServices;   // For StructLayout

namespace CenterSpace.NMath.Core
{
  //---------------------------------------------------------------------------

  /// <summary>Double precision complex number.</summary>
  ///
  /// <remarks>
  /// <para>The layout is the two public fields <c>real</c> and <c>imag</c>,
  /// in that order, so arrays of <c>DoubleComplex</c> can be passed to native
  /// code as interleaved (re, im) pairs.</para>
  ///
  /// <para>The text format is <c>(re,im)</c>, with no space after the
  /// comma, so the vector readers can split their text on spaces.</para>
  /// </remarks>
  [ Serializable ]
  [ StructLayout( LayoutKind.Sequential ) ]
  public struct DoubleComplex
  {
    #region Public fields

    /// <summary>The real part.</summary>
    public double real;

    /// <summary>The imaginary part.</summary>
    public double imag;

    #endregion

    #region Constructors

    /// <summary>Creates a complex number from its real and imaginary
    /// parts.</summary>
    public DoubleComplex( double real, double imag )
    {
      this.real = real;
      this.imag = imag;
    }

    /// <summary>Creates a complex number with the given real part and a
    /// zero imaginary part.</summary>
    public DoubleComplex( double real )
    {
      this.real = real;
      this.imag = 0.0;
    }

    /// <summary>Creates a copy of a complex number. Single precision complex
    /// numbers are widened through the implicit conversion.</summary>
    public DoubleComplex( DoubleComplex c )
    {
      this.real = c.real;
      this.imag = c.imag;
    }

    /// <summary>Creates a complex number from a string of the form
    /// <c>(re,im)</c>; see <see cref="Parse(string)"/>.</summary>
    public DoubleComplex( string s )
    {
      this = Parse( s );
    }

    #endregion

    #region Properties

    /// <summary>Gets the real part.</summary>
    public double Real
    {
      get { return real; }
    }

    /// <summary>Gets the imaginary part.</summary>
    public double Imag
    {
      get { return imag; }
    }

    #endregion

    #region Static functions

    /// <summary>Parses a complex number of the form <c>(re,im)</c>. The
    /// parentheses and the imaginary part may be left out.</summary>
    public static DoubleComplex Parse( string s )
    {
      // The styles Double.Parse uses by default.
      return Parse( s, NumberStyles.Float | NumberStyles.AllowThousands );
    }

    /// <summary>Parses a complex number of the form <c>(re,im)</c>, reading
    /// each part with the given number styles.</summary>
    public static DoubleComplex Parse( string s, NumberStyles styles )
    {
      string str = s.Trim();
      if ( str.StartsWith( "(" ) )
	str = str.Substring( 1 );
      if ( str.EndsWith( ")" ) )
	str = str.Substring( 0, str.Length - 1 );

      string[] parts = str.Split( ',' );
      if ( parts.Length > 2 )
	throw new NMathFormatException( "Cannot parse a complex number from \"" + s + "\"." );

      DoubleComplex z;
      z.real = Double.Parse( parts[0].Trim(), styles );
      z.imag = 0.0;
      if ( parts.Length == 2 )
	z.imag = Double.Parse( parts[1].Trim(), styles );
      return z;
    }

    /// <summary>Returns the argument (phase angle) of a complex number, in
    /// radians, between -pi and pi.</summary>
    public static double Arg( DoubleComplex c )
    {
      return Math.Atan2( c.imag, c.real );
    }

    /// <summary>Returns the modulus of a complex number, e.g. 5 for 3 + 4i.</summary>
    public static double Norm( DoubleComplex c )
    {
      double a = Math.Abs( c.real );
      double b = Math.Abs( c.imag );
      if ( a < b )
      {
	double t = a; a = b; b = t;
      }
      if ( a == 0.0 || Double.IsInfinity( a ) )
	return a;
      double r = b / a;
      return a * Math.Sqrt( 1.0 + r * r );
    }

    /// <summary>Returns the complex conjugate.</summary>
    public static DoubleComplex Conj( DoubleComplex c )
    {
      return new DoubleComplex( c.real, -c.imag );
    }

    /// <summary>Creates a complex number from its modulus and argument.</summary>
    public static DoubleComplex FromPolar( double r, double theta )
    {
      return new DoubleComplex( r * Math.Cos( theta ), r * Math.Sin( theta ) );
    }

    #endregion

    #region Methods

    /// <summary>Tests equality, taking NaN parts as equal to each
    /// other.</summary>
    public bool NaNEquals( DoubleComplex c )
    {
      bool re = ( real == c.real ) || ( Double.IsNaN( real ) && Double.IsNaN( c.real ) );
      bool im = ( imag == c.imag ) || ( Double.IsNaN( imag ) && Double.IsNaN( c.imag ) );
      return re && im;
    }

    /// <summary>Returns the number as <c>(re,im)</c>, each part formatted
    /// with the given format string (which may be null).</summary>
    public string ToString( string format )
    {
      return "(" + real.ToString( format ) + "," + imag.ToString( format ) + ")";
    }

    /// <summary>Returns the number as <c>(re,im)</c>.</summary>
    public override string ToString()
    {
      return ToString( null );
    }

    /// <summary>Tests equality with another object.</summary>
    public override bool Equals( object obj )
    {
      return ( obj is DoubleComplex ) && ( this == (DoubleComplex) obj );
    }

    /// <summary>Returns a hash code.</summary>
    public override int GetHashCode()
    {
      return real.GetHashCode() ^ ( imag.GetHashCode() * 397 );
    }

    #endregion

    #region Operators

    /// <summary>Sum of two complex numbers.</summary>
    public static DoubleComplex operator +( DoubleComplex a, DoubleComplex b )
    {
      return new DoubleComplex( a.real + b.real, a.imag + b.imag );
    }

    /// <summary>Difference of two complex numbers.</summary>
    public static DoubleComplex operator -( DoubleComplex a, DoubleComplex b )
    {
      return new DoubleComplex( a.real - b.real, a.imag - b.imag );
    }

    /// <summary>Product of two complex numbers.</summary>
    public static DoubleComplex operator *( DoubleComplex a, DoubleComplex b )
    {
      return new DoubleComplex( a.real * b.real - a.imag * b.imag,
				a.real * b.imag + a.imag * b.real );
    }

    /// <summary>Quotient of two complex numbers.</summary>
    public static DoubleComplex operator /( DoubleComplex a, DoubleComplex b )
    {
      // Scaled by the larger part of b (Smith's method) to avoid overflow.
      if ( Math.Abs( b.real ) >= Math.Abs( b.imag ) )
      {
	double r = b.imag / b.real;
	double d = b.real + r * b.imag;
	return new DoubleComplex( ( a.real + r * a.imag ) / d, ( a.imag - r * a.real ) / d );
      }
      else
      {
	double r = b.real / b.imag;
	double d = b.imag + r * b.real;
	return new DoubleComplex( ( r * a.real + a.imag ) / d, ( r * a.imag - a.real ) / d );
      }
    }

    /// <summary>Negation.</summary>
    public static DoubleComplex operator -( DoubleComplex a )
    {
      return new DoubleComplex( -a.real, -a.imag );
    }

    /// <summary>Tests equality of both parts.</summary>
    public static bool operator ==( DoubleComplex a, DoubleComplex b )
    {
      return a.real == b.real && a.imag == b.imag;
    }

    /// <summary>Tests inequality of either part.</summary>
    public static bool operator !=( DoubleComplex a, DoubleComplex b )
    {
      return !( a == b );
    }

    /// <summary>Converts a real number to a complex number with zero
    /// imaginary part.</summary>
    public static implicit operator DoubleComplex( double d )
    {
      return new DoubleComplex( d, 0.0 );
    }

    /// <summary>Widens a single precision complex number.</summary>
    public static implicit operator DoubleComplex( FloatComplex c )
    {
      return new DoubleComplex( c.real, c.imag );
    }

    #endregion
  }
}
