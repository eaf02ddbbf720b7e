using System;
using System.Xml.Serialization;
using System.Xml.Schema;
using CenterSpace.NMath.Kernel;

namespace CenterSpace.NMath.Core
{
  public partial class DoubleComplexVector
  {
    #region implicit operator
    /// <summary>Implicitly converts a <see cref="DoubleVector" /> to a
    /// <see cref="DoubleComplexVector" />.</summary>
    /// <param name="v">Real vector to convert.</param>
    /// <returns>New <see cref="DoubleComplexVector" /> with equivalent
    /// complex values</returns>
    public static implicit operator DoubleComplexVector(DoubleVector v)
    {
      // Each real becomes a complex with zero imaginary part, in a new dense vector.
      var result = new DoubleComplexVector(v.Length);
      for (var i = 0; i < v.Length; i++)
        result[i] = new DoubleComplex(v[i]);
      return result;
    }

    /// <summary>Implicitly converts a <see cref="FloatComplexVector" /> to a
    /// <see cref="DoubleComplexVector" />.</summary>
    /// <param name="v">Single precision complex vector to convert.</param>
    /// <returns>New <see cref="DoubleComplexVector" /> with equivalent
    /// complex values</returns>
    public static implicit operator DoubleComplexVector(FloatComplexVector v)
    {
      // Each single-precision element is widened to double in a new vector.
      var result = new DoubleComplexVector(v.Length);
      for (var i = 0; i < v.Length; i++)
        result[i] = new DoubleComplex(v[i]);
      return result;
    }

    #endregion implicit operator

    #region Equality

    /// <summary>Tests if DoubleComplexVector <paramref name="v"/> is
    /// equal to DoubleComplexVector <paramref name="w"/>.</summary>
    /// <param name="v">A vector.</param>
    /// <param name="w">Another vector.</param>
    /// <returns>True if the vectors are equal, false if they are not.</returns>
    /// <seealso cref="Equals(Object)"/>
    public static bool operator ==(DoubleComplexVector v, DoubleComplexVector w)
    {
      // Dispatches to w.Equals(v); if w is null, the result is true only when v is also null.
      if ((object)w != null)
        return w.Equals(v);

      return (object)v == null;
    }

    /// <summary>Tests if DoubleComplexVector <paramref name="v"/> is 
    /// not equal to DoubleComplexVector <paramref name="w"/>.</summary>
    /// <param name="v">A vector.</param>
    /// <param name="w">Another vector.</param>
    /// <returns>True if the vectors are not equal, false if they are.</returns>
    /// <seealso cref="Equals(Object)"/>
    public static bool operator !=(DoubleComplexVector v, DoubleComplexVector w)
    {
      return !(v == w);
    }

    #endregion

    /// <summary>Returns the negation of a vector.</summary>
    /// <param name="v">Vector to negate.</param>
    /// <returns>The negation of <paramref name="v"/>.
    /// </returns>
    public static DoubleComplexVector operator -(DoubleComplexVector v)
    {
      var result = new DoubleComplexVector(v.numElements_);
      // Negates into a new dense vector; v is left unchanged.
      DotNetBlas.Negate(v.numElements_, v.block_, v.stride_, result.block_, result.stride_);

      return result;
    }

    #region Add

    /// <summary>Adds DoubleComplexVector <paramref name="w"/> to
    /// DoubleComplexVector <paramref name="v"/> and returns a new
    /// DoubleComplexVector, without modifying either <paramref name="w"/>
    /// or <paramref name="v"/>.</summary>
    /// <param name="v">A DoubleComplexVector.</param>
    /// <param name="w">A DoubleComplexVector.</param>
    /// <returns>A new DoubleComplexVector that is the sum of <paramref name="v"/>
    /// and <paramref name="w"/>.</returns>
    /// <seealso cref="Add(DoubleComplexVector, DoubleComplexVector)"/>
    /// <seealso cref="Add(DoubleComplexVector, DoubleComplexVector, DoubleComplexVector)"/>
    public static DoubleComplexVector operator +(DoubleComplexVector v,
      DoubleComplexVector w)
    {
      if (v.numElements_ != w.numElements_)
        throw new MismatchedSizeException("Adding two vectors", v.numElements_,
          w.numElements_);

      var result = new DoubleComplexVector(v.numElements_);
      DotNetBlas.Add(v.numElements_, v.block_, v.stride_, w.block_, w.stride_,
                     result.block_, result.stride_);

      return result;
    }

    /// <summary>Adds DoubleComplex <paramref name="s"/> to
    /// DoubleComplexVector <paramref name="v"/> 
    /// and returns a new DoubleComplexVector, without
    /// modifying either <paramref name="s"/> or 
    /// <paramref name="v"/>.</summary>
    /// <param name="v">A DoubleComplexVector.</param>
    /// <param name="s">A DoubleComplex.</param>
    /// <returns>A new DoubleComplexVector that is the sum of
    /// DoubleComplex <paramref name="s"/> and DoubleComplexVector 
    /// <paramref name="v"/>.
    /// </returns>
    /// <seealso cref="Add(DoubleComplexVector, DoubleComplex)"/>
    /// <seealso cref="Add(DoubleComplexVector, DoubleComplex, DoubleComplexVector)"/>
    public static DoubleComplexVector operator +(DoubleComplexVector v, DoubleComplex s)
    {
      // The result starts as all s, then v is added in place into it.
      var result = new DoubleComplexVector(v.Length, s);
      DotNetBlas.Add(result.Length, v.block_, v.stride_, result.block_, result.stride_);

      return result;
    }

    /// <summary>Adds DoubleComplexVector <paramref name="v"/> to
    ///  DoubleComplex <paramref name="s"/> and returns a new 
    /// DoubleComplexVector, 
    /// without modifying either <paramref name="s"/> or <paramref name="v"/>.
    /// </summary>
    /// <param name="s">A DoubleComplex.</param>
    /// <param name="v">A DoubleComplexVector. </param>
    /// <returns>A new DoubleComplexVector that is the sum of DoubleComplex <paramref name="s"/>
    /// and DoubleComplexVector <paramref name="v"/>.</returns>
    /// <seealso cref="Add(DoubleComplex, DoubleComplexVector)"/>
    /// <seealso cref="Add(DoubleComplex, DoubleComplexVector, DoubleComplexVector)"/>
    public static DoubleComplexVector operator +(DoubleComplex s, DoubleComplexVector v)
    {
      var result = new DoubleComplexVector(v.Length, s);
      DotNetBlas.Add(result.Length, v.block_, v.stride_, result.block_, result.stride_);

      return result;
    }
    #endregion

    #region Subtract

    /// <summary>Subtracts DoubleComplexVector <paramref name="w"/> from
    /// DoubleComplexVector <paramref name="v"/>
    /// and returns a new DoubleComplexVector, without modifying either
    /// <paramref name="w"/> or <paramref name="v"/>.</summary>
    /// <param name="v">A DoubleComplexVector.</param>
    /// <param name="w">A DoubleComplexVector.</param>
    /// <returns>A new DoubleComplexVector that is the difference of 
    /// <paramref name="v"/> and <paramref name="w"/>.</returns>
    /// <seealso cref="Subtract(DoubleComplexVector, DoubleComplexVector)"/>
    /// <seealso cref="Subtract(DoubleComplexVector, DoubleComplexVector, DoubleComplexVector)"/>
    public static DoubleComplexVector operator -(DoubleComplexVector v,
      DoubleComplexVector w)
    {
      if (v.numElements_ != w.numElements_)
        throw new MismatchedSizeException("Subtracting two vectors", v.numElements_,
          w.numElements_);

      var result = new DoubleComplexVector(v.numElements_);
      DotNetBlas.Subtract(v.numElements_, v.block_, v.stride_,w.block_, w.stride_,
                     result.block_, result.stride_);

      return result;
    }

    /// <summary>Subtracts DoubleComplex <paramref name="s"/> from  a
    /// DoubleComplexVector <paramref name="v"/>, and returns a new 
    /// DoubleComplexVector, without modifying either <paramref name="v" />
    /// or <paramref name="s" />.</summary>
    /// <param name="v">A DoubleComplexVector.</param>
    /// <param name="s">A DoubleComplex.</param>
    /// <returns>A new DoubleComplexVector that is the difference of <paramref name="v"/>
    /// and <paramref name="s" />.
    /// </returns>
    /// <seealso cref="Subtract(DoubleComplexVector, DoubleComplex)"/>
    /// <seealso cref="Subtract(DoubleComplexVector, DoubleComplex, DoubleComplexVector)"/>
    public static DoubleComplexVector operator -(DoubleComplexVector v, DoubleComplex s)
    {
      // The result starts as -s and v is added, giving v[i] - s.
      var result = new DoubleComplexVector(v.numElements_, -s);
      DotNetBlas.Add(v.numElements_, v.block_, v.stride_, result.block_, result.stride_);

      return result;
    }

    /// <summary>Subtracts DoubleComplexVector <paramref name="v"/> from  a
    /// DoubleComplex <paramref name="s"/>, and returns a new 
    /// DoubleComplexVector, without modifying either <paramref name="v" />
    /// or <paramref name="s" />.</summary>
    /// <param name="s">A DoubleComplex.</param>
    /// <param name="v">A DoubleComplexVector.</param>
    /// <returns>A new DoubleComplexVector that is the difference of <paramref name="s"/>
    /// and <paramref name="v" />.
    /// </returns>
    /// <seealso cref="Subtract(DoubleComplex, DoubleComplexVector)"/>
    /// <seealso cref="Subtract(DoubleComplex, DoubleComplexVector, DoubleComplexVector)"/>
    public static DoubleComplexVector operator -(DoubleComplex s, DoubleComplexVector v)
    {
      // The result starts as s and v is subtracted in place, giving s - v[i].
      var result = new DoubleComplexVector(v.numElements_, s);
      DotNetBlas.Subtract(result.numElements_, result.block_, result.stride_, v.block_, v.stride_);

      return result;
    }
    #endregion

    #region Multipliction

    /// <summary>Performs an element by element product of two vectors.
    /// This is <b>NOT</b> the dot product.</summary>
    /// <param name="v">A DoubleComplexVector.</param>
    /// <param name="w">A DoubleComplexVector.</param>
    /// <returns>A new DoubleComplexVector with elements obtained by multiplying
    /// <paramref name="v"/> and <paramref name="w"/> element by element.</returns>
    /// <seealso cref="Multiply(DoubleComplexVector, DoubleComplexVector)"/>
    /// <seealso cref="Multiply(DoubleComplexVector, DoubleComplexVector, DoubleComplexVector)"/>
    public static DoubleComplexVector operator *(DoubleComplexVector v,
      DoubleComplexVector w)
    {
      if (v.numElements_ != w.numElements_)
        throw new MismatchedSizeException("Multiplying two vectors",
          v.numElements_, w.numElements_);

      var result = new DoubleComplexVector(v.numElements_);
      DotNetBlas.Multiply(v.numElements_, v.block_, v.stride_, w.block_, w.stride_,
                     result.block_, result.stride_);

      return result;
    }

    /// <summary>Multiplies DoubleComplexVector <paramref name="v"/> by
    /// DoubleComplex <paramref name="s"/>
    /// and returns a new DoubleComplexVector, without 
    /// modifying either <paramref name="v" />
    /// or <paramref name="s" />.</summary>
    /// <param name="v">A DoubleComplexVector.</param>
    /// <param name="s">A DoubleComplex.</param>
    /// <returns>A new DoubleComplexVector that is the product of
    /// <paramref name="v"/> and <paramref name="s" />.
    /// </returns>
    /// <seealso cref="Multiply(DoubleComplexVector, DoubleComplex)"/>
    /// <seealso cref="Multiply(DoubleComplexVector, DoubleComplex, DoubleComplexVector)"/>
    public static DoubleComplexVector operator *(DoubleComplexVector v, DoubleComplex s)
    {
      var result = new DoubleComplexVector(v.numElements_);

      // Scales v into a new dense result; v is unchanged.
      DotNetBlas.Multiply(v.numElements_, s, v.block_, v.stride_, result.block_, result.stride_);

      return result;
    }

    /// <summary>Multiplies DoubleComplexVector <paramref name="v"/> by
    /// DoubleComplex <paramref name="s"/>
    /// and returns a new DoubleComplexVector, without 
    /// modifying either <paramref name="v" />
    /// or <paramref name="s" />.</summary>
    /// <param name="s">A DoubleComplex.</param>
    /// <param name="v">A DoubleComplexVector.</param>
    /// <returns>A new DoubleComplexVector that is the product of 
    /// <paramref name="v"/> and <paramref name="s" />.
    /// </returns>
    /// <seealso cref="Multiply(DoubleComplex, DoubleComplexVector)"/>
    /// <seealso cref="Multiply(DoubleComplex, DoubleComplexVector, DoubleComplexVector)"/>
    public static DoubleComplexVector operator *(DoubleComplex s, DoubleComplexVector v)
    {
      var result = new DoubleComplexVector(v.numElements_);
      DotNetBlas.Multiply(v.numElements_, s, v.block_, v.stride_, result.block_, result.stride_);

      return result;
    }
    #endregion

    #region Division

    /// <summary>Returns a vector of element by element quotients by dividing 
    /// vector <paramref name="v"/> by
    /// vector <paramref name="w"/>.</summary>
    /// <param name="v">A vector.</param>
    /// <param name="w">A vector.</param>
    /// <returns>A new DoubleComplexVector with elements obtained by dividing
    /// <paramref name="v"/> and <paramref name="w"/> element by element.</returns>
    /// <seealso cref="Divide(DoubleComplexVector, DoubleComplexVector)"/>
    /// <seealso cref="Divide(DoubleComplexVector, DoubleComplexVector, DoubleComplexVector)"/>
    public static DoubleComplexVector operator /(DoubleComplexVector v,
      DoubleComplexVector w)
    {
      if (v.numElements_ != w.numElements_)
        throw new MismatchedSizeException("Dividing two vectors", v.numElements_,
          w.numElements_);

      // Sized from w, which equals v's length after the check.
      var result = new DoubleComplexVector(w.numElements_);
      DotNetBlas.Divide(v.numElements_, v.block_, v.stride_, w.block_, w.stride_,
                     result.block_, result.stride_);

      return result;
    }

    /// <summary>Returns a DoubleComplexVector by dividing 
    /// vector <paramref name="v"/> by DoubleComplex <paramref name="s" />.</summary>
    /// <param name="v">A DoubleComplexVector.</param>
    /// <param name="s">A DoubleComplex.</param>
    /// <returns>A new DoubleComplexVector that is the quotient of vector <paramref name="v"/>
    /// and DoubleComplex <paramref name="s" />.</returns>
    /// <seealso cref="Divide(DoubleComplexVector, DoubleComplex)"/>
    /// <seealso cref="Divide(DoubleComplexVector, DoubleComplex, DoubleComplexVector)"/>
    public static DoubleComplexVector operator /(DoubleComplexVector v, DoubleComplex s)
    {
      var result = new DoubleComplexVector(v.numElements_);

      // A single reciprocal 1/s is applied by multiplication to every element.
      DotNetBlas.Multiply(v.numElements_, 1d/s, v.block_, v.stride_, result.block_, result.stride_);

      return result;
    }

    /// <summary>Returns a DoubleComplexVector by dividing DoubleComplex <paramref name="s"/>
    /// by vector <paramref name="v"/>.</summary>
    /// <param name="s">A DoubleComplex.</param>
    /// <param name="v">A DoubleComplexVector.</param>
    /// <returns>A new DoubleComplexVector that is the quotient of <paramref name="s"/>
    /// and DoubleComplexVector <paramref name="v" />.</returns>
    /// <seealso cref="Divide(DoubleComplex, DoubleComplexVector)"/>
    /// <seealso cref="Divide(DoubleComplex, DoubleComplexVector, DoubleComplexVector)"/>
    public static DoubleComplexVector operator /(DoubleComplex s, DoubleComplexVector v)
    {
      var result = new DoubleComplexVector(v.numElements_, s);
      // The result starts as s and is divided in place by v, giving s / v[i].
      DotNetBlas.Divide(v.numElements_, result.block_, result.stride_, v.block_, v.stride_);

      return result;
    }
    #endregion
  }
}
