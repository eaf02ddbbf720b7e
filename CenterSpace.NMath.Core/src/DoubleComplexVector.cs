using System;
using System.Data;
using System.Collections;
using System.IO;
using System.Text;
using System.Globalization;
using System.Xml.Serialization;
using System.Xml.Schema;
using CenterSpace.NMath.Kernel;

namespace CenterSpace.NMath.Core
{
  /// <summary>A zero-based vector of double precision complex numbers.</summary>
  /// <remarks>
  /// <para>
  /// Apply functions return a new instance, that is, they do not modify the
  /// original vector; Transform functions modify the vector in place. Arithmetic
  /// operators have been overloaded to implement element by element vector arithmetic.
  /// </para>
  /// </remarks>
  [Serializable]
  public partial class DoubleComplexVector : IEnumerable, ICloneable, IXmlSerializable
  {
    /// <summary>
    /// Element name read back by ReadXml; it matches XmlDataElement, so writer and reader agree
    /// only while both stay "Data".
    /// </summary>
    private const string DataName = "Data";

    /// <summary>
    /// The name of the XML attribute for XML serialiation of the <see
    /// cref="DoubleComplexVector" /> Length property.
    /// </summary>
    public const string XmlLengthAttribute = "length";
    /// <summary>
    /// The name of the XML element for XML serialiation of the <see
    /// cref="DoubleComplexVector" /> data.
    /// </summary>
    public const string XmlDataElement = "Data";
    /// <summary>
    /// The name of the XML element for a single vector datum for XML serialiation of the <see
    /// cref="DoubleComplexVector" />.
    /// </summary>
    public const string XmlDatumElement = "Datum";

    /// <summary>Storage</summary>
    private DoubleComplexDataBlock block_;

    /// <summary>Number of elements</summary>
    private int numElements_;

    /// <summary>Stride</summary>
    private int stride_ = 1;

    /// <summary>Iterator (-stride if looking at address before Data)</summary>
    private int current_ = -1;

    /// <overloads>Initializes a new instance of the <see
    /// cref="DoubleComplexVector" /> class.</overloads>
    /// <summary>Initializes a new instance of the <see
    /// cref="DoubleComplexVector" /> class of empty zero length.</summary>
    public DoubleComplexVector() { }



    /// <summary>Initializes a new instance of the <see
    /// cref="DoubleComplexVector" /> class of length <paramref
    /// name="length" />.</summary>
    /// <param name="length">The length of the new vector.</param>
    public DoubleComplexVector(int length)
    {
      // The vector starts at stride 1 over a fresh block, so element i is block index i.
      block_ = new DoubleComplexDataBlock(length);
      numElements_ = length;
    }

    /// <summary>Initializes a new instance of the <see
    /// cref="DoubleComplexVector" />
    /// class of length <paramref name="length" />, each element intialized
    /// to <paramref name="initVal" />.</summary>
    /// <param name="length">The length of the vector.</param>
    /// <param name="initVal">The initial value of each element.</param>
    public DoubleComplexVector(int length, FloatComplex initVal)
    {
      // The block is sized to length and every slot is overwritten by the loop, widening each
      // FloatComplex to DoubleComplex.
      block_ = new DoubleComplexDataBlock(length);

      for (int i = 0; i < length; i++)
        block_[i] = (DoubleComplex)initVal;

      numElements_ = length;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="DoubleComplexVector" />
    /// class of length <paramref name="length" />, each element intialized
    /// to <paramref name="initVal" />.
    /// </summary>
    /// <param name="length">The length of the vector.</param>
    /// <param name="initVal">The initial value of each element.</param>
    public DoubleComplexVector(int length, DoubleComplex initVal)
    {
      // Every slot of the new block is set to initVal; a length of zero leaves an empty vector.
      block_ = new DoubleComplexDataBlock(length);
      for (int i = 0; i < length; i++)
        block_[i] = initVal;

      numElements_ = length;
    }

    /// <summary>Initializes a new instance of the <see
    /// cref="DoubleComplexVector" />
    /// class of length <paramref name="length" /> , with first
    ///  element initialized to <paramref name="initVal" />
    /// and each successive element initialized to the value
    /// of the previous element plus <paramref name="increment" />.
    /// </summary>
    /// <param name="length">The length of the new vector.</param>
    /// <param name="initVal">The value of the first element.</param>
    /// <param name="increment">The value to add to each successive element.</param>
    public DoubleComplexVector(int length, DoubleComplex initVal,
      DoubleComplex increment)
    {
      // Element i is initVal + i*increment, computed from the index rather than by summing, so
      // rounding does not build up. Example: initVal (1,0), increment (0,2) gives (1,0), (1,2),
      // (1,4).
      block_ = new DoubleComplexDataBlock(length);
      for (int i = 0; i < length; i++)
        block_[i] = initVal + (double)i * increment;

      numElements_ = length;
    }

    /// <summary>Initializes a new instance of the <see
    /// cref="DoubleComplexVector" /> with its elements set to the values of
    /// <paramref name="data" />.</summary>
    /// <param name="data">Elements used to initialized the vector.</param>
    /// <remarks>The first value is at index 0.</remarks>
    public DoubleComplexVector(params DoubleComplex[] data)
    {
      // An empty params array is rejected, unlike the length constructors, which accept zero.
      if (data.Length < 1)
        throw new NMathException("Creating a vector with invalid data");

      block_ = new DoubleComplexDataBlock(data.Length);

      // The array is copied into the block, so later changes to data do not reach the vector.
      Array.Copy(data, block_.Data, data.Length);

      numElements_ = data.Length;
    }

    /// <summary>Initializes a new instance of the <see
    /// cref="DoubleComplexVector" /> from a real <see
    /// cref="DoubleVector"/> and an imaginary <see cref="DoubleVector"
    /// />.</summary>
    /// <param name="real">Real parts of the complxes</param>
    /// <param name="imag">Imaginary parts of the complexes</param>
    public DoubleComplexVector(DoubleVector real, DoubleVector imag)
    {
      // Real and imaginary parts are paired by index, so both inputs must have the same length.
      if (real.Length != imag.Length)
        throw new MismatchedSizeException(
          "Constructing a new DoubleComplexVector from a real vector and an imaginary vector",
          real.Length, imag.Length);

      block_ = new DoubleComplexDataBlock(real.Length);

      for (int i = 0; i < real.Length; i++)
        block_[i] = new DoubleComplex(real[i], imag[i]);

      numElements_ = real.Length;
    }

    /// <summary>Initializes a new instance of the <see
    /// cref="DoubleComplexVector" /> class of length <paramref
    /// name="length" /> with each element uniformly distributed random
    /// values using a generator <paramref name="random"/>.</summary>
    public DoubleComplexVector(int length, RandomNumberGenerator random)
    {
      // The generator fills the whole backing array of the new block.
      block_ = new DoubleComplexDataBlock(length);
      random.Fill(block_.Data);
      numElements_ = length;
    }

    /// <summary>Initializes a new instance of the <see
    /// cref="DoubleComplexVector" /> class that is a copy of another.</summary>
    /// <param name="other">The vector to be copied</param>
    public DoubleComplexVector(DoubleComplexVector other)
      : this(other.numElements_)
    {
      // Copies through the other vector's stride into this dense stride-1 block, so a strided view
      // becomes a compact copy.
      DotNetBlas.copy(other.numElements_, other.block_, other.stride_, block_, stride_);
    }

    /// <summary>Initializes a new instance of the <see
    /// cref="DoubleComplexVector" /> class from a formatted string.</summary>
    /// <param name="s">string representatation of vector</param>
    /// <remarks>The format is:
    /// "[ (&lt;<i>real</i>&gt;, &lt;<i>imaginary</i>&gt;) ... (&lt;<i>real</i>&gt;, &lt;<i>imaginary</i>&gt;)]".</remarks>
    public DoubleComplexVector(string s)
    {
      InternalParse(s);
    }

    /// <summary>Initializes a new instance of the <see
    /// cref="DoubleComplexVector" /> class from a formatted string.</summary>
    /// <param name="s">string representatation of vector</param>
    /// <param name="styles">The parsing style</param>
    /// <remarks>
    /// <para>The format is:
    /// "[ (real, imaginary) ... (real,imaginary)]".</para>
    /// <para>
    /// All double values are parsed using NumberStyles <paramref name="styles"/>.
    /// </para>
    /// </remarks>
    public DoubleComplexVector(string s, NumberStyles styles)
    {
      InternalParse(s, styles);
    }

    /// <summary>Initializes a new instance of the <see
    /// cref="DoubleComplexVector" /> class from a formatted text stream.</summary>
    /// <param name="reader">The stream to read from.</param>
    /// <remarks>The format is:
    /// "[ (&lt;<i>real</i>&gt;, &lt;<i>imaginary</i>&gt;) ... (&lt;<i>real</i>&gt;, &lt;<i>imaginary</i>&gt;)]".</remarks>
    public DoubleComplexVector(TextReader reader)
    {
      InternalParse(reader);
    }

    /// <summary>Initializes a new instance of the <see
    /// cref="DoubleComplexVector" /> class from a formatted text stream.</summary>
    /// <param name="reader">The stream to read from.</param>
    /// <param name="styles">The parsing style</param>
    /// <remarks>
    /// <para>The format is:
    /// "[ (real, imaginary) ... (real,imaginary)]".</para>
    /// <para>
    /// All double values are parsed using NumberStyles <paramref name="styles"/>.
    /// </para>
    /// </remarks>
    public DoubleComplexVector(TextReader reader, NumberStyles styles)
    {
      InternalParse(reader, styles);
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="DoubleComplexVector" /> class that
    /// shares a data block.
    /// </summary>
    /// <param name="block">The data block shared by the new vector.</param>
    /// <param name="length">The length of the new vector.</param>
    /// <param name="stride">The number of memory elements between successive vectorelements.</param>
    internal DoubleComplexVector(DoubleComplexDataBlock block, int length, int stride)
    {
      // The block is shared, not copied; writes through this vector are seen by every vector
      // holding the same block.
      block_ = block;
      stride_ = stride;
      numElements_ = length;
      // The iterator starts one stride before the first element, as the field comment on current_
      // requires.
      current_ = -stride;
    }

    /// <summary>Construct a DoubleComplexVector from a <see
    /// cref="System.Data.DataTable"/>.</summary>
    /// <param name="reals">The <see cref="DataTable"/> containing real components</param>
    /// <param name="imags">The <see cref="DataTable"/> containing imaginary components</param>
    /// <remarks>Only the first column with a type of double is used. Thus several columns may be available in the <see cref="DataTable"/>, but only first with type <see cref="double"/> will be used for real and imaginary components respectively.</remarks>
    public DoubleComplexVector(DataTable reals, DataTable imags)
      : this (new DoubleVector(reals), new DoubleVector(imags))
    {
    }

    /// <summary>Construct a DoubleComplexVector from a <see
    /// cref="System.Data.DataView"/>.</summary>
    /// <param name="reals">The <see cref="DataView"/> containing real components</param>
    /// <param name="imags">The <see cref="DataView"/> containing imaginary components</param>
    /// <remarks>Only the first column with a type of double is used. Thus several columns may be available, but only first with type <see cref="double"/> will be used for real and imaginary components respectively.</remarks>
    public DoubleComplexVector(DataView reals, DataView imags)
      : this(new DoubleVector(reals), new DoubleVector(imags))
    {
    }

    /// <summary>Construct a DoubleComplexVector from a <see
    /// cref="System.Data.DataRowCollection"/>.</summary>
    /// <param name="reals">The rows containing real components</param>
    /// <param name="imags">The rows containing imaginary components</param>
    /// <remarks>Only the first column with a type of double is used. Thus several columns may be available, but only first with type <see cref="double"/> will be used for real and imaginary components respectively.</remarks>
    public DoubleComplexVector(DataRowCollection reals, DataRowCollection imags)
      : this(new DoubleVector(reals), new DoubleVector(imags))
    {
    }

    /// <summary>Construct a DoubleComplexVector from an array of <see
    /// cref="DataRow"/>s.</summary>
    /// <param name="reals">The rows containing real components</param>
    /// <param name="imags">The rows containing imaginary components</param>
    /// <remarks>Only the first column with a type of double is used. Thus several columns may be available, but only first with type <see cref="double"/> will be used for real and imaginary components respectively.</remarks>
    public DoubleComplexVector(DataRow[] reals, DataRow[] imags)
      : this(new DoubleVector(reals), new DoubleVector(imags))
    {
    }

    /// <summary>Gets the element stride.</summary>
    /// <value>The distance between successive vector elements.</value>
    public int Stride
    {
      // Stride counts block slots between logical neighbours; element i lives at block index
      // i*Stride.
      get { return stride_; }
    }

    /// <summary>Gets the number of elements in the vector.</summary>
    /// <value>The number of elements in the vector.</value>
    public int Length
    {
      get { return numElements_; }
    }

    /// <summary>
    /// Gets the block containing the vector's elements.
    /// </summary>
    /// <value>
    /// The structure containing the vector's elements.
    /// </value>

    public DoubleComplexDataBlock DataBlock
    {
      // The returned block is the live storage and may be shared with other views.
      get { return block_; }
    }

    /// <summary>Gets or sets a section of the vector.</summary>
    /// <value>The section of the vector defined by <paramref
    /// name="slice"/>.</value>
    /// <exception cref="System.IndexOutOfRangeException">A slice to be
    /// gotten or set would fall outside the bounds of the vector.</exception>
    public DoubleComplexVector this[Slice slice]
    {
      get
      {
        // Begin and Length resolve the slice against this vector's length.
        int start = slice.Begin(numElements_);
        int len = slice.Length(numElements_);
        int stride = slice.Stride;

        // Checked in this vector's logical indices before any block offset is applied.
        CheckSlice(start, len, slice.Stride);

        // The new block shares this array, offset to the start element; start is scaled by this
        // stride, so slices of slices compose.
        DoubleComplexDataBlock block = new DoubleComplexDataBlock(block_.Data, block_.Offset + start * stride_);

        // The view's stride is the product of both strides. Example: this stride 2, slice stride 3
        // gives 6 block slots per step.
        return new DoubleComplexVector(block, len, stride_ * slice.Stride);
      }
      set
      {
        int start = slice.Begin(numElements_);
        int len = slice.Length(numElements_);

        // value may be longer than the slice; only its first len elements are copied.
        if (value.Length < slice.Length(numElements_))
        {
          String msg = String.Format(
            "value must have at least {0} elements.",
            slice.Length(numElements_));
          throw new IndexOutOfRangeException(msg);
        }

        CheckSlice(start, len, slice.Stride);

        // Copies value into this storage from block index start*stride_, stepping
        // slice.Stride*stride_ slots.
        DotNetBlas.copy(len, value.block_, 0, value.stride_, block_, start*stride_, slice.Stride*stride_);
      }
    }

    /// <summary>Gets or sets an element of the vector.</summary>
    /// <value>The element at postion <paramref name="position"/>.</value>
    /// <exception cref="System.IndexOutOfRangeException"><paramref
    /// name="position"/> would index an element outside the bounds of the
    /// vector</exception>
    public DoubleComplex this[int position]
    {
      get
      {
        // Bounds are checked against the logical length, not the block, which may be larger after
        // a shrinking Resize.
        if (position < 0 || position >= numElements_)
        {
          String msg = String.Format("index {0} is out of bounds.", position);
          throw new IndexOutOfRangeException(msg);
        }
        // A logical index is scaled by stride into the shared block.
        return block_[position * stride_];
      }
      set
      {
        if (position < 0 || position >= numElements_)
        {
          String msg = String.Format("index {0} is out of bounds.", position);
          throw new IndexOutOfRangeException(msg);
        }
        // A write here changes every view sharing this block.
        block_[position*stride_] = value;
      }
    }

    /// <summary>
    /// Append a <see cref="DoubleComplex"/> to an existing <see
    /// cref="DoubleComplexVector" />.
    /// </summary>
    /// <param name="x"><see cref="DoubleComplex"/> to append.</param>
    /// <returns>Updated <see cref="DoubleComplexVector" />.</returns>
    /// <remarks>This version is the most memory wasteful. Don't use many
    /// times in a row.</remarks>
    public DoubleComplexVector Append(DoubleComplex x)
    {
      // Every call reallocates and copies the whole vector, so appending n items one by one costs
      // O(n²) copying.
      Resize(this.Length + 1);
      // After Resize the stride is 1 and the block is freshly owned, so this write touches no
      // earlier view.
      this[this.Length - 1] = x;
      return this;
    }

    /// <summary>Append a <see cref="DoubleComplexVector" /> to an existing
    /// <see cref="DoubleComplexVector" />.</summary>
    /// <param name="v"><see cref="DoubleComplexVector" /> to append.</param>
    /// <returns>
    /// Updated <see cref="DoubleComplexVector" />.
    /// </returns>
    public DoubleComplexVector Append(DoubleComplexVector v)
    {
      int pos = this.Length;
      // Resize grows the block and leaves the old elements at indices 0 to pos-1.
      Resize(pos + v.Length);
      // The range from pos to the end is exactly v.Length long, so the slice setter copies all of
      // v.
      this[new Range(pos, Position.End)] = v;
      return this;
    }
    #region IEnumerable Members

    /// <summary>Implements IEnumerable.GetEnumerator().</summary>
    public IEnumerator GetEnumerator()
    {
      return GetDoubleComplexEnumerator();
    }

    /// <summary>A new DoubleComplex enumerator.</summary>
    public IDoubleComplexEnumerator GetDoubleComplexEnumerator()
    {
      return new DoubleComplexVectorEnumerator(this);
    }

    #endregion

    /// <summary>
    /// Iterates through the indexer, so it honours stride and reads elements live rather than from
    /// a snapshot.
    /// </summary>
    internal struct DoubleComplexVectorEnumerator : IDoubleComplexEnumerator, IEnumerator
    {
      private const string INVALID_INDEX = "Use MoveNext before calling Current";

      private DoubleComplexVector vector_;
      private int index_;

      public DoubleComplexVectorEnumerator(DoubleComplexVector vector)
      {
        index_ = -1;
        vector_ = vector;
      }

      #region IEnumerator
      object IEnumerator.Current
      {
        get { return Current; }
      }

      #endregion

      #region IDoubleComplexEnumerator Members

      public DoubleComplex Current
      {
        get
        {
          // Current is invalid until MoveNext has been called once.
          if (index_ < 0)
            throw new InvalidOperationException(INVALID_INDEX);
          return vector_[index_];
        }
      }

      public bool MoveNext()
      {
        index_++;
        // MoveNext returns false once past the last element; an empty vector ends on the first
        // call.
        if (index_ >= vector_.numElements_)
          return false;

        return true;
      }

      public void Reset()
      {
        index_ = -1;
        // Reset also writes the vector's current_ field, which the enumerator itself never reads.
        vector_.current_ = 0;
      }

      #endregion
    }

    //--------------------------------------------------------------
    // Methods

    #region Accessing vector data

    /// <summary>Finds the one norm of this vector.</summary>
    /// <returns>The one norm of this vector.</returns>
    public Double OneNorm()
    {
      // Sum of the element moduli |re + i·im|, not of |re| + |im|.
      return NMathFunctions.Sum(NMathFunctions.Abs(this));
    }

    /// <summary>Computes the two norm of this vector.</summary>
    /// <returns>The two norm of this vector.</returns>
    public Double TwoNorm()
    {
      // conj(x)·x gives the sum of squared moduli, which is real; its square root is the Euclidean
      // norm.
      return NMathFunctions.Sqrt(NMathFunctions.ConjDot(this, this).Real);
    }

    /// <summary>Computes the infinity norm of the vector.</summary>
    /// <returns>The infinity norm of the vector.</returns>
    public Double InfinityNorm()
    {
      return NMathFunctions.MaxAbsValue(this);
    }

    /// <summary>Makes a new DoubleComplexVector that shares
    /// data with this one.</summary>
    /// <returns>Returns a view of this DoubleComplexVector.</returns>
    public DoubleComplexVector ShallowCopy()
    {
      // The result shares the block, so writes through either vector are seen by both.
      DoubleComplexVector result = new DoubleComplexVector();

      result.block_ = block_;
      result.stride_ = stride_;
      result.current_ = current_;
      result.numElements_ = numElements_;
      return result;
    }
    #endregion

    /// <summary>Clone this vector, performing a deep copy.</summary>
    /// <returns>A deep copy of this vector.</returns>
    /// <remarks>
    /// The result of this method has stride 1.
    /// </remarks>
    public object Clone()
    {
      // The result is dense with stride 1, whatever stride this vector has.
      DoubleComplexVector result = new DoubleComplexVector(numElements_);
      DotNetBlas.copy(numElements_, block_, stride_, result.block_, result.stride_);

      return result;
    }

    /// <summary>
    /// Make a deep copy of this vector in place; i.e., this vector will not
    /// share data with any other vectors.
    /// </summary>
    /// <returns>This instance of the vector but with a deep copy of the data.</returns>
    public DoubleComplexVector DeepenThisCopy()
    {
      // Copies only the logical elements, so any slack or interleaved slots in the old block are
      // dropped.
      DoubleComplexDataBlock block = new DoubleComplexDataBlock(numElements_);
      DotNetBlas.copy(numElements_, block_, stride_, block, 1);

      // Views made earlier keep the old block and no longer see writes to this vector.
      block_ = block;
      stride_ = 1;

      return this;
    }

    /// <summary>Get the hashcode</summary>
    /// <returns>The 32-bit hashcode</returns>
    public override Int32 GetHashCode()
    {
      // XOR of element hashes ignores order, so permuted vectors hash alike; equal vectors still
      // hash alike, as Equals needs.
      int hashCode = 1;
      for (int i = 0; i < Length; ++i)
        hashCode ^= this[i].GetHashCode();

      return hashCode;
    }

    /// <summary>Returns a string representation of this vector.</summary>
    /// <returns>A string representation of this vector.</returns>
    /// <remarks>The format is:
    /// "[ (&lt;<i>real</i>&gt;, &lt;<i>imaginary</i>&gt;) ...
    /// (&lt;<i>real</i>&gt;, &lt;<i>imaginary</i>&gt;)]".</remarks>
    public override String ToString()
    {
      return ToString(null);
    }

    /// <summary>
    /// Returns a string representation of this vector using <paramref
    /// name="formatString" /> to format the elements of the vector.
    /// </summary>
    /// <param name="formatString">The format string.</param>
    /// <returns>A string representation of this vector.</returns>
    /// <remarks>The format is:
    /// "[ (&lt;<i>real</i>&gt;, &lt;<i>imaginary</i>&gt;) ...
    /// (&lt;<i>real</i>&gt;, &lt;<i>imaginary</i>&gt;)]".
    /// Each element is proceeded by a space.</remarks>
    public String ToString(string formatString)
    {
      StringBuilder sb = new StringBuilder();
      sb.Append('[');

      for (int i = 0; i < numElements_; i++)
      {
        sb.Append(' ');
        // Elements are read at i*stride_, so only logical elements are printed.
        sb.Append((block_[i * stride_]).ToString(formatString));
      }
      // The closing space is added only when at least one element was written, so an empty vector
      // prints "[]".
      if (sb.Length > 1)
        sb.Append(' ');
      sb.Append(']');

      return sb.ToString();
    }

    /// <summary>
    /// Writes the vector to a text stream using
    /// its <see cref="DoubleComplex.ToString()" /> method.
    /// </summary>
    /// <param name="writer">The stream to write to.</param>
    /// <remarks>The format is:
    /// "[ (&lt;<i>real</i>&gt;, &lt;<i>imaginary</i>&gt;) ...
    /// (&lt;<i>real</i>&gt;, &lt;<i>imaginary</i>&gt;)]".
    /// Each element is proceeded by a space.
    /// </remarks>
    public void Write(TextWriter writer)
    {
      Write(writer, null);
    }


    /// <summary>
    /// Writes the vector to a text stream using the given format.
    /// </summary>
    /// <param name="writer">The stream to write to.</param>
    /// <param name="formatString">The format string.</param>
    /// <remarks>The format is:
    /// "[ (&lt;<i>real</i>&gt;, &lt;<i>imaginary</i>&gt;) ...
    /// (&lt;<i>real</i>&gt;, &lt;<i>imaginary</i>&gt;)]".
    /// Each element is proceeded by a space.
    /// </remarks>
    public void Write(TextWriter writer, string formatString)
    {
      writer.Write('[');

      for (int i = 0; i < numElements_; i++)
      {
        writer.Write(' ');
        writer.Write((block_[i * stride_]).ToString(formatString));
      }
      // Same closing rule as ToString: an empty vector writes "[]".
      if (numElements_ > 0)
        writer.Write(' ');
      writer.Write(']');
    }

    /// <summary>Sets a slice of the vector.</summary>
    /// <param name="d">The element to be set.</param>
    /// <param name="slice">The slice of the vector to be set. <paramref
    /// name="slice"/>.</param>
    /// <exception cref="System.IndexOutOfRangeException">
    /// The <paramref name="slice"/> would fall outside of this vector.
    /// </exception>
    /// <returns>
    /// A reference to the vector with the updated slice.
    /// </returns>
    public DoubleComplexVector Set(Slice slice, DoubleComplex d)
    {
      // Uses slice.Start directly, not Begin(numElements_) as the slice indexer does.
      int index = slice.Start;
      int length = slice.Length(numElements_);
      int stride = slice.Stride;

      CheckSlice(index, length, slice.Stride);

      for (int i = 0; i < length; ++i)
      {
        // Each write goes through the bounds-checked indexer.
        this[index] = d;
        index += slice.Stride;
      }

      return this;
    }

    #region Apply functions

    /// <summary>Apply a complex unary function to all the elements of this
    /// vector.</summary>
    /// <param name="function">The function to apply.</param>
    /// <returns>A new vector with the function applied to each of its
    /// elements.</returns>
    public DoubleComplexVector Apply(
      NMathFunctions.DoubleComplexUnaryFunction function)
    {
      // The result is a new dense vector; this vector is left unchanged.
      DoubleComplexVector result = new DoubleComplexVector(numElements_);

      for (int i = 0; i < numElements_; i++)
        result[i] = function(this[i]);

      return result;
    }

    /// <summary>Apply the DoubleComplex unary function to all the elements of this
    /// vector, but get a DoubleVector result.</summary>
    /// <param name="function">The function to apply.</param>
    /// <returns>A new vector with the function applied to each of its
    /// elements and gotten in real.</returns>
    public DoubleVector Apply(
      NMathFunctions.DoubleComplexUnaryFunction2 function)
    {
      // The function maps each complex element to a double, so the result is a real vector.
      DoubleVector result = new DoubleVector(numElements_);

      for (int i = 0; i < numElements_; i++)
        result[i] = function(this[i]);

      return result;
    }

    /// <summary>Apply a complex binary function to all the elements of this
    /// vector.</summary>
    /// <param name="function">The function to apply.</param>
    /// <param name="x">The right-hand side of the function.</param>
    /// <returns>A new vector with the function applied to each of its
    /// elements.</returns>
    public DoubleComplexVector Apply(
      NMathFunctions.DoubleComplexBinaryFunction function, DoubleComplex x)
    {
      DoubleComplexVector result = new DoubleComplexVector(numElements_);

      for (int i = 0; i < numElements_; i++)
        result[i] = function(this[i], x);

      return result;
    }

    /// <summary>Apply an integer argument function to all the elements of this
    /// vector.</summary>
    /// <param name="function">The function to apply.</param>
    /// <param name="x">The right-hand side of the function.</param>
    /// <returns>A new vector with the function applied to each of its
    /// elements.</returns>
    public DoubleComplexVector Apply(
      NMathFunctions.DoubleComplexIntFunction function, int x)
    {
      DoubleComplexVector result = new DoubleComplexVector(numElements_);

      for (int i = 0; i < numElements_; i++)
        result[i] = function(this[i], x);

      return result;
    }

    /// <summary>Apply a complex binary function to all the elements of this
    /// vector against the elements of another vector.</summary>
    /// <param name="function">The function to apply.</param>
    /// <param name="v">The vector on the right-hand side of the
    /// function.</param>
    /// <returns>A new vector with the function applied to each of its
    /// elements and the corresponding element of <paramref
    /// name="v"/>.</returns>
    public DoubleComplexVector Apply(
      NMathFunctions.DoubleComplexBinaryFunction function,
      DoubleComplexVector v)
    {
      // The vectors are paired by index, so their lengths must match.
      if (numElements_ != v.numElements_)
        throw new MismatchedSizeException("Apply binary function",
          numElements_, v.numElements_);

      DoubleComplexVector result = new DoubleComplexVector(numElements_);

      for (int i = 0; i < numElements_; i++)
        result[i] = function(this[i], v[i]);

      return result;
    }
    #endregion Apply functions

    #region Transform functions

    /// <summary>Transform a function on all the elements of this
    /// vector.</summary>
    /// <param name="function">The function to apply.</param>
    /// <returns>A reference to this vector with the function applied to each of its
    /// elements.</returns>
    public DoubleComplexVector Transform(
      NMathFunctions.DoubleComplexFunction function)
    {
      // The function takes no argument and is called once per element, in index order, so a
      // stateful generator fills the vector in sequence.
      for (int i = 0; i < numElements_; i++)
        this[i] = function();

      return this;
    }

    /// <summary>Transform a unary complex function on all the elements of this
    /// vector.</summary>
    /// <param name="function">The function to apply.</param>
    /// <returns>A reference to this vector with the function applied to each of its
    /// elements.</returns>
    public DoubleComplexVector Transform(
      NMathFunctions.DoubleComplexUnaryFunction function)
    {
      // Reads and writes go through the indexer, so the change shows in every view sharing the
      // block.
      DoubleComplex elm;
      for (int i = 0; i < numElements_; i++)
      {
        elm = this[i];
        this[i] = function(elm);
      }

      return this;
    }

    /// <summary>Transform a binary function on all the elements of this
    /// vector.</summary>
    /// <param name="function">The function to apply.</param>
    /// <param name="x">The value to apply in the function.</param>
    /// <returns>A reference to this vector with the function applied to each of its
    /// elements.</returns>
    public DoubleComplexVector Transform(
      NMathFunctions.DoubleComplexBinaryFunction function, DoubleComplex x)
    {
      DoubleComplex elm;
      for (int i = 0; i < numElements_; i++)
      {
        elm = this[i];
        this[i] = function(elm, x);
      }

      return this;
    }

    /// <summary>Transform an integer argument function on all the elements of this
    /// vector.</summary>
    /// <param name="function">The function to apply.</param>
    /// <param name="x">The value to apply in the function.</param>
    /// <returns>A reference to this vector with the function applied to each of its
    /// elements.</returns>
    public DoubleComplexVector Transform(
      NMathFunctions.DoubleComplexIntFunction function, int x)
    {
      DoubleComplex elm;
      for (int i = 0; i < numElements_; i++)
      {
        elm = this[i];
        this[i] = function(elm, x);
      }

      return this;
    }

    /// <summary>Transform a binary function using the elements of this
    /// vector and the elements of another.</summary>
    /// <param name="function">The function to apply.</param>
    /// <param name="v">The vector to use in the function.</param>
    /// <returns>A reference to this vector with the function applied to each of its
    /// elements.</returns>
    public DoubleComplexVector Transform(
      NMathFunctions.DoubleComplexBinaryFunction function,
      DoubleComplexVector v)
    {
      // Lengths must match; if v shares storage with this vector, earlier writes can change later
      // reads of v.
      if (numElements_ != v.numElements_)
        throw new MismatchedSizeException("Apply binary function",
          numElements_, v.numElements_);

      DoubleComplex elm;
      for (int i = 0; i < numElements_; i++)
      {
        elm = this[i];
        this[i] = function(elm, v[i]);
      }

      return this;
    }

    #endregion

    #region Equals

    /// <include file='doc_core2/Vector_Class_Methods.xml' path='//Method[@name="Equals"]/*'/>
    public override bool Equals(Object o)
    {
      // An exact type match is required, so subclasses never compare equal to the base type.
      if (o == null || o.GetType() != GetType())
        return false;

      DoubleComplexVector v = (DoubleComplexVector)o;

      if (v.numElements_ != numElements_)
        return false;

      for (int i = 0; i < numElements_; i++)
      {
        // Compared with !=, so an element holding NaN makes vectors unequal; NaNEquals handles
        // that case.
        if (this[i] != v[i])
          return false;
      }

      return true;
    }

    /// <include file='doc_core2/Vector_Class_Methods.xml' path='//Method[@name="NaNEquals"]/*'/>
    public bool NaNEquals(object o)
    {
      if (o == null || o.GetType() != GetType())
        return false;

      DoubleComplexVector v = (DoubleComplexVector)o;

      if (v.numElements_ != numElements_)
        return false;

      for (int i = 0; i < numElements_; i++)
      {
        // Like Equals, except that NaNs in matching positions count as equal.
        if (!this[i].NaNEquals(v[i]))
          return false;
      }

      return true;
    }
    #endregion

    #region Arithmetic

    /// <summary>Increments this vector by a scalar complex number <paramref name="s"/>.
    /// </summary>
    /// <param name="s">The scalar to increment this vector with.</param>
    /// <returns>A referenece to this vector, incremented by the scalar
    /// complex number <paramref name="s"/>.</returns>
    public DoubleComplexVector Increment(DoubleComplex s)
    {
      // Updates in place; views sharing the block see the change.
      for (int i = 0; i < Length; ++i)
        this[i] += s;

      return this;
    }

    /// <summary>Scales this vector by the scalar complex factor <paramref name="s"/>.
    /// </summary>
    /// <param name="s">The scalar to scale this vector by.</param>
    /// <returns>A reference to this vector, scaled by the scalar complex factor
    /// <paramref name="s"/>.</returns>
    public DoubleComplexVector Scale(DoubleComplex s)
    {
      for (int i = 0; i < Length; ++i)
        this[i] *= s;

      return this;
    }

    #endregion Arithmetic

    #region Resizing

    /// <include file='doc_core2/Vector_Class_Methods.xml' path='//Method[@name="Resize(System.Int32)"]/*'/>
    public DoubleComplexVector ResizeAndClear(int elements)
    {
      // The old contents are dropped and stride is reset to 1 to match the fresh stride-1
      // sized block.
      numElements_ = elements;
      block_ = new DoubleComplexDataBlock(numElements_);
      stride_ = 1;
      return this;
    }

    /// <include file='doc_core2/Vector_Class_Methods.xml' path='//Method[@name="Resize(System.Int32)"]/*'/>
    public DoubleComplexVector Resize(int elements)
    {
      // Shrinking or keeping the size changes only the count; the block and stride stay, so shared
      // views are unaffected.
      if (elements <= numElements_) // Don't worry, this includes equal too.
      {
        numElements_ = elements; // If equal leave it alone, else shrink it.
        return this;
      }

      // Growing copies the live elements into a dense new block and leaves the new tail at its
      // default value.
      DoubleComplexDataBlock block = new DoubleComplexDataBlock(elements);
      DotNetBlas.copy(numElements_, block_, stride_, block, 1);

      block_ = block;
      numElements_ = elements;
      // The new block is compact, so stride is reset to 1 and this vector no longer shares
      // storage.
      stride_ = 1;

      return this;
    }

    #endregion

    #region Parsing

    #region IO

    private void InternalParse(TextReader reader)
    {
      // The flag false selects the parse without a NumberStyles argument; styles is ignored.
      InternalParse(reader, NumberStyles.None, false);
    }

    private void InternalParse(TextReader reader, NumberStyles styles)
    {
      InternalParse(reader, styles, true);
    }

    private void InternalParse(TextReader reader, NumberStyles styles, bool style)
    {
      // read '['
      var openDelim = reader.Read();

      // Leading whitespace before '[' is skipped.
      while (openDelim > -1 && char.IsWhiteSpace((char)openDelim))
        openDelim = reader.Read();

      // The opening '[' is required; end of stream or any other first character throws.
      if (openDelim < 0 || openDelim != '[')
        throw new NMathFormatException("Badly formatted stream");

      var reals = new ArrayList();
      var sb = new StringBuilder();
      
      // read loop
      var next = reader.Read();
      while (next > -1)
      {
        // A space outside a pair, ')' or ']' ends a token; ')' is dropped, so a token is the text
        // from '(' up to it.
        if ((next == ' ' && !(sb.Length > 0 && sb[0] == '(')) || next == ')' || next == ']')
        {
          // parse
          if (sb.Length > 0)
          {
            // Only non-empty tokens are parsed, so repeated spaces add no elements.
            if (style)
              reals.Add(DoubleComplex.Parse(sb.ToString(), styles));
            else
              reals.Add(DoubleComplex.Parse(sb.ToString()));

            sb = new StringBuilder();
          }
        }
        else if (next != ' ')
        {
          // Every other character, including '(' and ',', is kept in the token for
          // DoubleComplex.Parse.
          sb.Append((char) next);
        }

        // end at ']'
        if (next == ']')
          break;

        // Reading stops after ']'; text after it stays in the reader.
        next = reader.Read();
      }

      // create the vector
      block_ = new DoubleComplexDataBlock(reals.Count);
      // The count comes from the parsed list, so a stream with no complete element gives length
      // zero.
      numElements_ = reals.Count;

      // transfer
      for (var i = 0; i < reals.Count; i++)
        this[i] = (DoubleComplex)reals[i]; // now we should get no errors (because of checks)
    }

    private void InternalParse(String s)
    {
      // Parses with DoubleComplex.Parse's own defaults, not NumberStyles.None.
      InternalParse(s, NumberStyles.None, false);
    }

    private void InternalParse(String s, NumberStyles styles)
    {
      InternalParse(s, styles, true);
    }

    private void InternalParse(String s, NumberStyles styles, bool style)
    {
      // remove blanks at front and back
      var str = s.Trim();

      // Split on square brackets and parentheses
      var subStrings = str.Split(new char[] { '[', ']', '(', ')' });

      // It's ok to have substrings that are just empty space,
      // so trim and skip them.
      // First count how many there are.
      int NumSubStrings = 0;
      for (var i = 0; i < subStrings.Length; i++)
      {
        // Trimming drops the blank pieces left between ")" and "(" or around the brackets.
        subStrings[i] = subStrings[i].Trim();
        if (subStrings[i].Length > 0)
          ++NumSubStrings;
      }

      // Now create the array of sub-strings, and parse them.
      var ReIms = new DoubleComplex[NumSubStrings];

      // Every non-empty piece between brackets and parentheses is parsed as one complex number, in
      // order.
      var counter = 0;
      for (var i = 0; i < subStrings.Length; i++)
      {
        if (subStrings[i].Length > 0)
        {
          if (style)
            ReIms[counter] = DoubleComplex.Parse(subStrings[i], styles);
          else
            ReIms[counter] = DoubleComplex.Parse(subStrings[i]);
          ++counter;
        }
      }

      // create the vector

      block_ = new DoubleComplexDataBlock(ReIms.Length);
      // ReIms is sized from the non-empty count, so counter equals ReIms.Length here.
      Array.Copy(ReIms, block_.Data, ReIms.Length);

      numElements_ = counter;
    }

    #endregion IO

    #region Data Tables
    /// <summary>Create a real <see cref="System.Data.DataTable"/>.</summary>
    public DataTable ToRealDataTable()
    {
      // The real parts go into a new real vector before conversion, so the table is a copy.
      return NMathFunctions.Real(this).ToDataTable();
    }
    /// <summary>Create a real <see cref="System.Data.DataTable"/> with the
    /// given table name.</summary>
    /// <param name="name">Table name</param>
    public DataTable ToRealDataTable(String name)
    {
      return NMathFunctions.Real(this).ToDataTable(name);
    }
    /// <summary>Create an imaginary <see cref="System.Data.DataTable"/>.</summary>
    public DataTable ToImagDataTable()
    {
      return NMathFunctions.Imag(this).ToDataTable();
    }
    /// <summary>Create an imaginary <see cref="System.Data.DataTable"/> with the
    /// given table name.</summary>
    /// <param name="name">Table name</param>
    public DataTable ToImagDataTable(String name)
    {
      return NMathFunctions.Imag(this).ToDataTable(name);
    }


    #endregion Data Tables

    private void CheckSlice(int start, int len, int stride)
    {
      // The index of the last element the slice touches. Example: start 1, len 4, stride 2 gives
      // 7.
      int last = start + stride * (len - 1);
      // Only the upper bound is checked; start and last are tested against the logical length.
      if (start >= numElements_ || last >= numElements_)
      {
        String msg = String.Format("Slice({0},{1},{2}) is out of bounds.",
          start, len, stride);
        throw new IndexOutOfRangeException(msg);
      }
    }
    #endregion

    /// <summary>Returns the elements of this vector as a new array.</summary>
    /// <returns>An array holding a copy of the elements of this vector.</returns>
    public DoubleComplex[] ToArray()
    {
      // A dense copy in logical order; writes to the array do not reach the vector.
      DoubleComplex[] result = new DoubleComplex[numElements_];
      for (int i = 0; i < result.Length; i++)
        result[i] = this[i];

      return result;
    }

    /// <summary>Returns a view of this vector with its elements in reverse
    /// order.</summary>
    /// <returns>A vector that shares data with this one, in reverse order.</returns>
    public DoubleComplexVector Reverse()
    {
      // A view with negative stride over the same block; writes through it change this vector.
      return this[new Range(Position.End, Position.Start, -1)];
    }
  }
}
