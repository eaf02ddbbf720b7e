using System;
using System.Globalization;             // For NumberStyles
using System.Runtime.InteropServices;   // For StructLayout

namespace CenterSpace.NMath.Core
{
  //---------------------------------------------------------------------------

  /// <summary>Single precision complex number.</summary>
  ///
  /// <remarks>
  /// <para>The layout is the two public float fields <c>real</c> and <c>imag</c>,
  /// in that order, so arrays of <c>FloatComplex</c> can be passed to native
  /// code as interleaved (re, im) pairs.</para>
  ///
  /// <para>The text format is <c>(re,im)</c>, with no space after the
  /// comma, so the vector readers can split their text on spaces.</para>
  /// </remarks>
  [ Serializable ]
  [ StructLayout( LayoutKind.Sequential ) ]
  public struct FloatComplex
  {
    #region Public fields

    /// <summary>The real part.</summary>
    public float real;

    /// <summary>The imaginary part.</summary>
    public float imag;

    #endregion

    #region Constructors

    /// <summary>Creates a complex number from its real and imaginary
    /// parts.</summary>
    public FloatComplex( double real, double imag )
    {
      this.real = (float) real;
      this.imag = (float) imag;
    }

    /// <summary>Creates a complex number with the given real part and a
    /// zero imaginary part.</summary>
    public FloatComplex( float real )
    {
      this.real = real;
      this.imag = 0.0f;
    }

    /// <summary>Creates a complex number from a string of the form
    /// <c>(re,im)</c>; see <see cref="Parse(string)"/>.</summary>
    public FloatComplex( string s )
    {
      this = Parse( s );
    }

    #endregion

    #region Properties

    /// <summary>Gets the real part.</summary>
    public float Real
    {
      get { return real; }
    }

    /// <summary>Gets the imaginary part.</summary>
    public float Imag
    {
      get { return imag; }
    }

    #endregion

    #region Static functions

    /// <summary>Parses a complex number of the form <c>(re,im)</c>. The
    /// parentheses and the imaginary part may be left out.</summary>
    public static FloatComplex Parse( string s )
    {
      // The styles Single.Parse uses by default.
      return Parse( s, NumberStyles.Float | NumberStyles.AllowThousands );
    }

    /// <summary>Parses a complex number of the form <c>(re,im)</c>, reading
    /// each part with the given number styles.</summary>
    public static FloatComplex Parse( string s, NumberStyles styles )
    {
      string str = s.Trim();
      if ( str.StartsWith( "(" ) )
	str = str.Substring( 1 );
      if ( str.EndsWith( ")" ) )
	str = str.Substring( 0, str.Length - 1 );

      string[] parts = str.Split( ',' );
      if ( parts.Length > 2 )
	throw new NMathFormatException( "Cannot parse a complex number from \"" + s + "\"." );

      FloatComplex z;
      z.real = Single.Parse( parts[0].Trim(), styles );
      z.imag = 0.0f;
      if ( parts.Length == 2 )
	z.imag = Single.Parse( parts[1].Trim(), styles );
      return z;
    }

    /// <summary>Returns the argument (phase angle) of a complex number, in
    /// radians, between -pi and pi.</summary>
    public static float Arg( FloatComplex c )
    {
      return (float) Math.Atan2( c.imag, c.real );
    }

    /// <summary>Returns the modulus of a complex number, e.g. 5 for 3 + 4i.</summary>
    public static float Norm( FloatComplex c )
    {
      // Computed in double precision, where the squares cannot overflow.
      double a = c.real;
      double b = c.imag;
      return (float) Math.Sqrt( a * a + b * b );
    }

    /// <summary>Returns the complex conjugate.</summary>
    public static FloatComplex Conj( FloatComplex c )
    {
      return new FloatComplex( c.real, -c.imag );
    }

    /// <summary>Creates a complex number from its modulus and argument.</summary>
    public static FloatComplex FromPolar( float r, float theta )
    {
      return new FloatComplex( r * Math.Cos( theta ), r * Math.Sin( theta ) );
    }

    #endregion

    #region Methods

    /// <summary>Tests equality, taking NaN parts as equal to each
    /// other.</summary>
    public bool NaNEquals( FloatComplex c )
    {
      bool re = ( real == c.real ) || ( Single.IsNaN( real ) && Single.IsNaN( c.real ) );
      bool im = ( imag == c.imag ) || ( Single.IsNaN( imag ) && Single.IsNaN( c.imag ) );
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
      return ( obj is FloatComplex ) && ( this == (FloatComplex) obj );
    }

    /// <summary>Returns a hash code.</summary>
    public override int GetHashCode()
    {
      return real.GetHashCode() ^ ( imag.GetHashCode() * 397 );
    }

    #endregion

    #region Operators

    /// <summary>Sum of two complex numbers.</summary>
    public static FloatComplex operator +( FloatComplex a, FloatComplex b )
    {
      return new FloatComplex( a.real + b.real, a.imag + b.imag );
    }

    /// <summary>Difference of two complex numbers.</summary>
    public static FloatComplex operator -( FloatComplex a, FloatComplex b )
    {
      return new FloatComplex( a.real - b.real, a.imag - b.imag );
    }

    /// <summary>Product of two complex numbers.</summary>
    public static FloatComplex operator *( FloatComplex a, FloatComplex b )
    {
      return new FloatComplex( a.real * b.real - a.imag * b.imag,
				a.real * b.imag + a.imag * b.real );
    }

    /// <summary>Quotient of two complex numbers.</summary>
    public static FloatComplex operator /( FloatComplex a, FloatComplex b )
    {
      // Scaled by the larger part of b (Smith's method) to avoid overflow.
      if ( Math.Abs( b.real ) >= Math.Abs( b.imag ) )
      {
	float r = b.imag / b.real;
	float d = b.real + r * b.imag;
	return new FloatComplex( ( a.real + r * a.imag ) / d, ( a.imag - r * a.real ) / d );
      }
      else
      {
	float r = b.real / b.imag;
	float d = b.imag + r * b.real;
	return new FloatComplex( ( r * a.real + a.imag ) / d, ( r * a.imag - a.real ) / d );
      }
    }

    /// <summary>Negation.</summary>
    public static FloatComplex operator -( FloatComplex a )
    {
      return new FloatComplex( -a.real, -a.imag );
    }

    /// <summary>Tests equality of both parts.</summary>
    public static bool operator ==( FloatComplex a, FloatComplex b )
    {
      return a.real == b.real && a.imag == b.imag;
    }

    /// <summary>Tests inequality of either part.</summary>
    public static bool operator !=( FloatComplex a, FloatComplex b )
    {
      return !( a == b );
    }

    /// <summary>Converts a real number to a complex number with zero
    /// imaginary part.</summary>
    public static implicit operator FloatComplex( float f )
    {
      return new FloatComplex( f );
    }

    #endregion
  }
}
