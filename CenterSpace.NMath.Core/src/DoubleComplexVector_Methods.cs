using System;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using CenterSpace.NMath.Kernel;

namespace CenterSpace.NMath.Core
{
  public partial class DoubleComplexVector
  {
    #region Xml

    /// <summary>
    /// Returns <c>null</c>
    /// </summary>
    /// <returns>Always <c>null</c></returns>
    public XmlSchema GetSchema()
    {
      // IXmlSerializable requires this method; null means no schema is supplied.
      return null;
    }

    /// <exclude />
    public void ReadXml(XmlReader reader)
    {
      // The length is the first attribute on the element, as WriteXml writes it.
      reader.MoveToElement();
      reader.MoveToFirstAttribute();
      reader.ReadAttributeValue();
      // The read length sets both the count and the size of the new block.
      numElements_ = reader.ReadContentAsInt();

      block_ = new DoubleComplexDataBlock(numElements_);

      // Elements are read only when the next node is named Data; otherwise the vector stays zeroed
      // at that length.
      if (reader.Read() && reader.Name.Equals(DataName))
      {
        bool emptyData = reader.IsEmptyElement;
        reader.Read(); // Read element start tag
        // Exactly Length Datum elements are read, each parsed by the DoubleComplex string
        // constructor.
        for (int i = 0; i < block_.Length; i++)
        {
          var re = new DoubleComplex(reader.ReadElementContentAsString());
          block_[i] = re;
        }
        if (!emptyData)
        {
          reader.ReadEndElement();
        }
        reader.ReadEndElement();
      }
    }

    /// <exclude />
    public void WriteXml(XmlWriter writer)
    {
      // write Length attribute
      writer.WriteStartAttribute(DoubleComplexVector.XmlLengthAttribute);
      // The length is written first as an attribute; ReadXml takes it from the first attribute.
      writer.WriteValue(numElements_);
      writer.WriteEndAttribute();

      // write Data element
      writer.WriteStartElement(DataName);

      for (int i = 0; i < numElements_; i++)
      {
        writer.WriteStartElement(DoubleComplexVector.XmlDatumElement);
        // Each element is written with the default ToString, which ReadXml parses back.
        writer.WriteValue(this[i].ToString());
        writer.WriteEndElement();
      }

      writer.WriteEndElement();
    }
    #endregion

    #region Parsing
    /// <include file='examples/Core_Examples.xml' path='//Method[@name="Parse(System.String)" and @class="DoubleComplexVector"]/*'/>
    public static DoubleComplexVector Parse(String s)
    {
      return new DoubleComplexVector(s);
    }

    /// <include file='examples/Core_Examples.xml' path='//Method[@name="Parse(System.String, System.Globalization.NumberStyles)" and @class="DoubleComplexVector"]/*'/>
    public static DoubleComplexVector Parse(String s, NumberStyles styles)
    {
      return new DoubleComplexVector(s, styles);
    }

    /// <include file='examples/Core_Examples.xml' path='//Method[@name="Parse(System.IO.TextReader)" and @class="DoubleComplexVector"]/*'/>
    public static DoubleComplexVector Parse(TextReader reader)
    {
      return new DoubleComplexVector(reader);
    }

    /// <include file='examples/Core_Examples.xml' path='//Method[@name="Parse(System.IO.TextReader, System.Globalization.NumberStyles)" and @class="DoubleComplexVector"]/*'/>
    public static DoubleComplexVector Parse(TextReader reader, NumberStyles styles)
    {
      return new DoubleComplexVector(reader, styles);
    }
    #endregion

    /// <summary>Returns a new DoubleComplexVector that is the negation of <paramref
    /// name="v"/>.</summary>
    /// <param name="v">The vector to be negated.</param>
    /// <returns>A new DoubleComplexVector that is the negation of <paramref
    /// name="v"/>.
    /// </returns>
    public static DoubleComplexVector Negate(DoubleComplexVector v)
    {
      return -v;
    }

    #region Add

    /// <summary>Returns a new DoubleComplexVector the sum of two other
    /// vectors.</summary>
    /// <param name="v">The first vector to be added to the second.</param>
    /// <param name="w">The second vector to be added to the first.</param>
    /// <returns>A new DoubleComplexVector the sum of two vectors.</returns>
    /// <seealso cref="operator +"/>
    public static DoubleComplexVector Add(DoubleComplexVector v,
      DoubleComplexVector w)
    {
      return v + w;
    }


    /// <summary>Returns a new DoubleComplexVector that is the result of adding a
    /// DoubleComplexVector and a DoubleComplex.</summary>
    /// <param name="v">The DoubleComplexVector to be added to the complex number.</param>
    /// <param name="s">The DoubleComplex to be added to the vector.</param>
    /// <returns>A new DoubleComplexVector that is the result of adding a
    /// DoubleComplexVector and a DoubleComplex.</returns>
    /// <seealso cref="operator +"/>
    public static DoubleComplexVector Add(DoubleComplexVector v, DoubleComplex s)
    {
      return v + s;
    }

    /// <summary>Returns a new DoubleComplexVector that is the result of adding a
    /// DoubleComplex and a DoubleComplexVector.</summary>
    /// <param name="s">The DoubleComplex to be added to the vector.</param>
    /// <param name="v">The DoubleComplexVector to be added to the complex number.</param>
    /// <returns>A new DoubleComplexVector that is the result of adding a
    /// DoubleComplex and a DoubleComplexVector.</returns>
    /// <seealso cref="operator +"/>
    public static DoubleComplexVector Add(DoubleComplex s, DoubleComplexVector v)
    {
      return s + v;
    }

    /// <summary>Adds two vectors, and places the result into a third vector.
    /// </summary>
    /// <param name="u">The first vector to be added.</param>
    /// <param name="v">The second vector to be added.</param>
    /// <param name="w">The vector where whose elements are the summed elements
    /// of <paramref name="u"/> and <paramref name="v"/>.</param>
    /// <seealso cref="operator +"/>
    public static void Add(DoubleComplexVector u, DoubleComplexVector v,
      DoubleComplexVector w)
    {
      // All three lengths must agree; w receives u + v element by element.
      if (u.numElements_ != v.numElements_ || u.numElements_ != w.numElements_)
        throw new MismatchedSizeException(
          "Adding two vectors and placing the result into a third",
          u.numElements_, v.numElements_, w.numElements_);

      DotNetBlas.Add(u.Length, u.block_, u.stride_, v.block_, v.stride_, w.block_, w.stride_);
    }

    /// <summary>
    /// Adds a vector and a complex number, and places the result into a second vector.
    /// </summary>
    /// <param name="u">The vector to be added.</param>
    /// <param name="s">The complex number to be added.</param>
    /// <param name="v">The vector where whose elements are the summed elements
    /// of <paramref name="u"/> and <paramref name="s"/>.</param>
    /// <seealso cref="operator +"/>
    public static void Add(DoubleComplexVector u, DoubleComplex s, DoubleComplexVector v)
    {
      if (u.numElements_ != v.numElements_)
        throw new MismatchedSizeException(
          "Adding a vector and a float complex and placing the result into a second vector",
          u.numElements_, v.numElements_);

      // v is filled with s first and u is then accumulated into it, so u and v must not share
      // storage.
      v.Set(Range.All, s);
      // After this call v[i] = u[i] + s.
      DotNetBlas.Add(u.Length, u.block_, u.stride_, v.block_, v.stride_);
    }

    /// <summary>
    /// Adds a DoubleComplex and a DoubleComplexVector, and places the result into a second vector.
    /// </summary>
    /// <param name="s">The complex number to be added.</param>
    /// <param name="u">The DoubleComplexVector to be added.</param>
    /// <param name="v">The vector where whose elements are the summed elements
    /// of <paramref name="s"/> and <paramref name="u"/>.</param>
    /// <seealso cref="operator +"/>
    public static void Add(DoubleComplex s, DoubleComplexVector u, DoubleComplexVector v)
    {
      if (u.numElements_ != v.numElements_)
        throw new MismatchedSizeException(
          "Adding a vector and a float complex and placing the result into a second vector",
          u.numElements_, v.numElements_);

      // Same order as the vector-first overload: fill v with s, then add u.
      v.Set(Range.All, s);
      DotNetBlas.Add(u.Length, u.block_, u.stride_, v.block_, v.stride_);
    }
    #endregion

    #region Subtract

    /// <summary>Subtracts the second vector, <paramref name="w"/>, from
    /// the first, <paramref name="v"/>
    /// and returns a new DoubleComplexVector.</summary>
    /// <param name="v">The vector to subtract from.</param>
    /// <param name="w">The vector to be subtracted.</param>
    /// <returns>A new DoubleComplexVector where each element of <paramref name="w"/>
    /// is subtracted from each element of <paramref name="v"/>.</returns>
    /// <seealso cref="operator -"/>
    public static DoubleComplexVector Subtract(DoubleComplexVector v,
      DoubleComplexVector w)
    {
      return v - w;
    }


    /// <summary>Subtracts a complex number <paramref name="s"/> from a
    /// <see cref="DoubleComplexVector" /> <paramref name="v"/> and returns a new
    /// <see cref="DoubleComplexVector" />.</summary>
    /// <param name="v">The DoubleComplexVector in the subtraction.</param>
    /// <param name="s">The DoubleComplex in the subtraction.</param>
    /// <returns>A new DoubleComplexVector the substraction of a DoubleComplex from a
    /// DoubleComplexVector.</returns>
    /// <seealso cref="operator -"/>
    public static DoubleComplexVector Subtract(DoubleComplexVector v, DoubleComplex s)
    {
      return v - s;
    }

    /// <summary>Subtracts a <see cref="DoubleComplexVector" /> <paramref name="v" /> from a
    /// complex number <paramref name="s"/> and returns a new
    /// <see cref="DoubleComplexVector" />.</summary>
    /// <param name="s">The DoubleComplex in the subtraction.</param>
    /// <param name="v">The DoubleComplexVector in the substraction.</param>
    /// <returns>A new DoubleComplexVector resulting from the substraction of a DoubleComplexVector
    /// from a DoubleComplex.</returns>
    /// <seealso cref="operator -"/>
    public static DoubleComplexVector Subtract(DoubleComplex s, DoubleComplexVector v)
    {
      return s - v;
    }

    /// <summary>
    /// Subtracts a DoubleComplexVector from another, and places the result into a
    /// third vector.
    /// </summary>
    /// <param name="u">The vector to be subtracted from.</param>
    /// <param name="v">The vector to be subtracted.</param>
    /// <param name="w">The vector where whose elements are the elements of
    /// <paramref name="v"/> subtracted from <paramref name="u"/>.</param>
    /// <seealso cref="operator -"/>
    public static void Subtract(DoubleComplexVector u, DoubleComplexVector v,
      DoubleComplexVector w)
    {
      if (u.numElements_ != v.numElements_ || u.numElements_ != w.numElements_)
        throw new MismatchedSizeException(
          "Subtracting two vectors and placing the result into a third",
          u.numElements_, v.numElements_, w.numElements_);

      DotNetBlas.Subtract(u.Length, u.block_, u.stride_, v.block_, v.stride_, w.block_, w.stride_);
    }

    /// <summary>
    /// Subtracts a complex number from a vector, and places the result into a second vector.
    /// </summary>
    /// <param name="u">The vector to be subtracted from.</param>
    /// <param name="s">The number to be subtracted.</param>
    /// <param name="v">The vector where whose elements are <paramref name="u"/>
    /// minus <paramref name="s"/>.</param>
    /// <seealso cref="operator -"/>
    public static void Subtract(DoubleComplexVector u, DoubleComplex s, DoubleComplexVector v)
    {
      if (u.numElements_ != v.numElements_)
        throw new MismatchedSizeException(
          "Subracting a complex number from a vector and placing the result into a second vector",
          u.numElements_, v.numElements_);

      // Subtraction is done as adding -s: v is filled with -s, then u is added.
      v.Set(Range.All, -s);
      DotNetBlas.Add(u.Length, u.block_, u.stride_, v.block_, v.stride_);
    }

    /// <summary>
    /// Subtracts a vector from a complex number, and places the result into a second vector.
    /// </summary>
    /// <param name="s">The number to be subtracted from.</param>
    /// <param name="u">The vector to be subtracted.</param>
    /// <param name="v">The vector where whose elements are <paramref name="s"/>
    /// minus <paramref name="u"/>.</param>
    /// <seealso cref="operator -"/>
    public static void Subtract(DoubleComplex s, DoubleComplexVector u, DoubleComplexVector v)
    {
      if (u.numElements_ != v.numElements_)
        throw new MismatchedSizeException(
          "Subtracting a vector from a complex number and placing the result into a second vector",
          u.numElements_, v.numElements_);

      // A temporary vector of s lets the three-vector kernel compute s - u[i].
      var tmp = new DoubleComplexVector(u.numElements_, s);
      DotNetBlas.Subtract(tmp.Length, tmp.block_, tmp.stride_, u.block_, u.stride_, v.block_, v.stride_);
    }
    #endregion

    #region Multiply

    /// <summary>Returns the element by element product of two vectors.
    /// </summary>
    /// <param name="v">A DoubleComplexVector.</param>
    /// <param name="w">Another DoubleComplexVector.</param>
    /// <returns>A new DoubleComplexVector.</returns>
    /// <seealso cref="operator *"/>
    public static DoubleComplexVector Multiply(DoubleComplexVector v, DoubleComplexVector w)
    {
      return v * w;
    }

    /// <summary>Returns a vector multiplied by a complex number.</summary>
    /// <param name="v">The DoubleComplexVector to be multiplied.</param>
    /// <param name="s">The DoubleComplex to be multiplied.</param>
    /// <returns>The product of a DoubleComplexVector and a DoubleComplex.</returns>
    /// <seealso cref="operator *"/>
    public static DoubleComplexVector Multiply(DoubleComplexVector v, DoubleComplex s)
    {
      return v * s;
    }

    /// <summary>Returns a vector multiplied by a complex number.</summary>
    /// <param name="s">The DoubleComplex to be multiplied.</param>
    /// <param name="v">The DoubleComplexVector to be multiplied.</param>
    /// <returns>The product of a DoubleComplex and a DoubleComplexVector.</returns>
    /// <seealso cref="operator *"/>
    public static DoubleComplexVector Multiply(DoubleComplex s, DoubleComplexVector v)
    {
      return s * v;
    }

    /// <summary>
    /// Multiplies two vectors, and places the result into a third vector.
    /// </summary>
    /// <param name="u">The first vector to be multipled.</param>
    /// <param name="v">The second vector to be multiplied.</param>
    /// <param name="w">The vector where whose elements are the elements of
    /// <paramref name="u"/> multiplied by those of <paramref name="v"/>.</param>
    /// <seealso cref="operator *"/>
    public static void Multiply(DoubleComplexVector u, DoubleComplexVector v,
      DoubleComplexVector w)
    {
      if (u.numElements_ != v.numElements_ || u.numElements_ != w.numElements_)
        throw new MismatchedSizeException(
          "Multiplying two vectors and placing the result into a third",
          u.numElements_, v.numElements_, w.numElements_);

      DotNetBlas.Multiply(u.Length, u.block_, u.stride_,
        v.block_, v.stride_, w.block_, w.stride_);
    }

    /// <summary>
    /// Multiplies a vector and a complex number, and places the result into a second vector.
    /// </summary>
    /// <param name="u">The vector to be multiplied.</param>
    /// <param name="s">The number to be multiplied.</param>
    /// <param name="v">The vector where whose elements are the products of
    /// <paramref name="s"/> and <paramref name="u"/> multiplied.</param>
    /// <seealso cref="operator *"/>
    public static void Multiply(DoubleComplexVector u, DoubleComplex s, DoubleComplexVector v)
    {
      if (u.numElements_ != v.numElements_)
        throw new MismatchedSizeException(
          "Multiplying a vector and a complex number and placing the result into a second vector",
          u.numElements_, v.numElements_);
      DotNetBlas.Multiply(u.numElements_, s, u.block_, u.stride_, 
        v.block_, v.stride_);
    }

    /// <summary>
    /// Multiplies a vector and a complex number, and places the result into a second vector.
    /// </summary>
    /// <param name="s">The number to be multiplied.</param>
    /// <param name="u">The vector to be multiplied.</param>
    /// <param name="v">The vector where whose elements are the products of
    /// <paramref name="u"/> and <paramref name="s"/> multiplied.</param>
    /// <seealso cref="operator *"/>
    public static void Multiply(DoubleComplex s, DoubleComplexVector u, DoubleComplexVector v)
    {
      if (u.numElements_ != v.numElements_)
        throw new MismatchedSizeException(
          "Multiplying a vector and a complex number and placing the result into a second vector",
          u.numElements_, v.numElements_);
      DotNetBlas.Multiply(u.numElements_, s, u.block_, u.stride_, 
        v.block_, v.stride_);
    }
    #endregion

    #region Divide

    /// <summary>Returns the element by element division of the first vector,
    /// <paramref name="v"/>, by the second, <paramref name="w"/>.</summary>
    /// <param name="v">The left hand side of the division.</param>
    /// <param name="w">The right hand side of the division.</param>
    /// <returns>A new vector of quotients.</returns>
    /// <seealso cref="operator /"/>
    public static DoubleComplexVector Divide(DoubleComplexVector v, DoubleComplexVector w)
    {
      return v / w;
    }

    /// <summary>Returns a vector divided by a complex number.</summary>
    /// <param name="v">The DoubleComplexVector to be divided.</param>
    /// <param name="s">The DoubleComplex to divide by.</param>
    /// <returns>The quotient of a DoubleComplexVector and a DoubleComplex.</returns>
    /// <seealso cref="operator /"/>
    public static DoubleComplexVector Divide(DoubleComplexVector v, DoubleComplex s)
    {
      return v / s;
    }

    /// <summary>Returns a complex number divided by a vector.</summary>
    /// <param name="s">The DoubleComplex to be divided.</param>
    /// <param name="v">The DoubleComplexVector to divide by.</param>
    /// <returns>The quotient of a DoubleComplex and a DoubleComplexVector.</returns>
    /// <seealso cref="operator /"/>
    public static DoubleComplexVector Divide(DoubleComplex s, DoubleComplexVector v)
    {
      return s / v;
    }

    /// <summary>Divides two vectors, and places the result into a third
    /// vector.</summary>
    /// <param name="u">The vector to be divided.</param>
    /// <param name="v">The vector to divide by.</param>
    /// <param name="w">The vector where whose elements are the elements of
    /// <paramref name="u"/> divided by those of <paramref name="v"/>.</param>
    /// <seealso cref="operator /"/>
    public static void Divide(DoubleComplexVector u, DoubleComplexVector v,
      DoubleComplexVector w)
    {
      if (u.numElements_ != v.numElements_ || u.numElements_ != w.numElements_)
        throw new MismatchedSizeException(
          "Dividing a vector by another vector and placing the result into a third",
          u.numElements_, v.numElements_, w.numElements_);

      DotNetBlas.Divide(u.Length, u.block_, u.stride_, v.block_, v.stride_, w.block_, w.stride_);
    }

    /// <summary>
    /// Divides a vector by a complex number, and places the result into a second vector.
    /// </summary>
    /// <param name="u">The vector to be divided.</param>
    /// <param name="s">The number to be divided by.</param>
    /// <param name="v">The vector where whose elements are <paramref name="u"/>
    /// divided by <paramref name="s"/>.</param>
    /// <seealso cref="operator /"/>
    public static void Divide(DoubleComplexVector u, DoubleComplex s, DoubleComplexVector v)
    {
      if (u.numElements_ != v.numElements_)
        throw new MismatchedSizeException(
          "Dividing a vector by a complex number and placing the result into a second vector",
          u.numElements_, v.numElements_);
      // Dividing by s is done as multiplying by 1/s, one complex division for the whole vector.
      DotNetBlas.Multiply(u.numElements_, 1d/s, u.block_, u.stride_, 
        v.block_, v.stride_);
    }

    /// <summary>
    /// Divides a complex number by a vector, and places the result into a second vector.
    /// </summary>
    /// <param name="s">The number to be divided.</param>
    /// <param name="u">The vector to be used as the divisor.</param>
    /// <param name="v">The vector where whose elements are <paramref name="s"/>
    /// divided by <paramref name="u"/>.</param>
    /// <seealso cref="operator /"/>
    public static void Divide(DoubleComplex s, DoubleComplexVector u, DoubleComplexVector v)
    {
      if (u.numElements_ != v.numElements_)
        throw new MismatchedSizeException(
          "Dividing a complex number by a vector and placing the result into a second vector",
          u.numElements_, v.numElements_);

      // Temporary vector of s for the vector-by-vector divide, giving s / u[i].
      var tmp = new DoubleComplexVector(u.numElements_, s);
      DotNetBlas.Divide(u.numElements_, tmp.block_, tmp.stride_, 
        u.block_, u.stride_, v.block_, v.stride_);
    }
    #endregion
  }
}
