using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Data;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Globalization;


using CenterSpace.NMath.Kernel;

namespace CenterSpace.NMath.Core
{
  /// <summary>
  /// A one dimensional vector of complex numbers with <see cref="float" />
  /// precision.
  /// </summary>
  /// 
  /// <remarks>
  /// <para>
  /// In addition to being one-dimension and holding complex numbers with
  /// <see cref="float" /> precision, a key difference between <see
  /// cref="FloatComplexVector" /> and the ubiquitous one-dimensional array is
  /// that a <see cref="FloatComplexVector" /> can be a slice of another vector (a
  /// <i>view</i> into the other vector or array).  This is shown in the
  /// following example: 
  /// <code>[C#]
  /// // create a vector with 5 elements
  /// FloatComplexVector v = new FloatComplexVector( 5 );
  /// // put 5-10 in the middle 5 elements
  /// v[ new Slice( 0, 7, 2 ) ] = 2 * FloatComplexVector.Ones( 5 );
  /// // v contains [ 2 0 2 0 2 0 0 0 0 0 ]
  ///
  /// // make an alias of element 1,3,5,7,9
  /// FloatComplexVector w = v[ new Slice( 1, 5, 2 ) ];
  ///
  /// // change the element in the middle of w
  /// w[ 2 ] = 6;
  ///
  /// // w contains [ 0 2 6 2 0 ]
  /// // v contains [ 2 0 2 0 6 0 0 0 0 0 ]
  /// </code>
  /// </para>
  /// 
  /// <para>
  /// Vectors data is stored in a <see cref="FloatComplexDataBlock" /> In an
  /// aliasing situation like the one above, two vectors both refer to the
  /// same block.
  /// </para>
  /// 
  /// <para>
  /// In <b>NMath</b>, vectors exhibit <i>reference semantics</i>.  That is,
  /// a variable of type <see cref="FloatComplexVector" /> is a reference to
  /// the object stored in memory not the object itself.  When you assign one
  /// <see cref="FloatComplexVector" /> to another, you're copying the
  /// reference, not the object.  Therefore, the two variables refer to the
  /// same underlying object; a change to one is visible through the other.
  /// If you want to copy the contents of a <see cref="FloatComplexVector" /> use
  /// the <see cref="Clone"/> method.
  /// </para>
  /// 
  /// <para>
  /// Indexing a <see cref="FloatComplexVector" /> is zero based.  Also, like
  /// C-arrays, a <see cref="FloatComplexVector" /> does not perform bounds
  /// checking on indexing operations.  If you need bounds checking use one
  /// of the functions that checks, such as <see cref="SetAt"/>. (Slicing
  /// operations that are out of bounds throw an exception.)
  /// </para>
  /// <para>
  /// The stride of a vector refers to the separation between elements of
  /// the vector in the underlying storage.  For example, if you have a
  /// vector with a stride of 2, you are sampling elements from the
  /// underlying data block every other position.  In most cases you can
  /// ignore the stride and treat vectors as if they were dynamically sized
  /// arrays.  But as mentioned above vectors can be aliases of other vectors
  /// and vectors can be slices of other vectors--in both cases a reference
  /// is made to an underlying block of data.  In short, it's possible for
  /// references to the same underlying block of data to have different
  /// strides.
  /// </para>
  /// 
  /// <para>
  /// By default vectors are displayed using square brackets. <list>
  /// <description>[ 1 2 3 ]</description> </list>
  /// </para>
  /// </remarks>
  /// 
  /// <example> Basic Vector Usage: 
  /// <code>[C#]
  /// // create a vector with 5 elements
  /// FloatComplexVector v = new FloatComplexVector( 5 );
  ///
  /// // put 1,2,3,4,5 on the diagonal of 5x5 matrix:
  /// FloatComplexVector w = 1 + (Fourier.E * (Pi / 2) * ( (1/new FloatComplexVector( 5 ).Increment( 1 ) ) - 1));
  ///
  /// // compute square root of w
  /// FloatComplexVector sqw = sqrt( w )
  /// 
  /// // multiply w and sqw element-wise
  /// FloatComplexVector wsqw = w * sqw;
  /// </code>
  /// </example>
  [Serializable]
  public class FloatComplexVector : IEnumerable, ICloneable, IXmlSerializable
  {
    /// <summary>
    /// Used to store Vector data as part of binary serialization
    /// </summary>
    private const string DataName = "Data";

    /// <summary>
    /// Attribute name of the length of the data
    /// </summary>
    public const string XmlLengthAttribute = "length";
    /// <summary>
    /// Element name storing the data
    /// </summary>
    public const string XmlDataElement = "Data";
    /// <summary>
    /// Name of a Datum element encapsulating the data in a Matrix or Array 
    /// </summary>
    public const string XmlDatumElement = "Datum";

    /// <summary>
    /// The block may be shared with other vectors. Every element access maps position i to block
    /// index i * stride_.
    /// </summary>
    private FloatComplexDataBlock block_;
    private int numElements_;
    /// <summary>
    /// A stride of 1 means the elements are contiguous. Only views created by slicing start with
    /// any other stride.
    /// </summary>
    private int stride_ = 1;
    private int current_ = -1;

    #region Constructors

    ///<summary>
    /// A constructor with no parameters is required for xml serialization.
    ///</summary>
    public FloatComplexVector()
    {
    }

    ///<summary>
    /// Constructs a vector with <paramref name="length"/> elements.
    /// </summary>
    /// <remarks>
    /// Complex vectors constructed with length n are initialized to zeros.
    /// </remarks>
    public FloatComplexVector( int length )
    {
      block_ = new FloatComplexDataBlock( length );
      numElements_ = length;

    }

    /// <summary>
    /// Initializes all elements of the vector to initVal.
    /// </summary>
    public FloatComplexVector( int length, FloatComplex initVal )
    {
      block_ = new FloatComplexDataBlock( length );
      for ( int i = 0; i < length; i++ )
      {
        block_[ i ] = initVal;
      }

      numElements_ = length;
    }

    /// <summary>
    /// Starts vector with value initVal and each successive element incremented by 
    /// increment.
    /// </summary>
    public FloatComplexVector( int length, FloatComplex initVal, FloatComplex increment )
    {
      block_ = new FloatComplexDataBlock( length );
      for ( int i = 0; i < length; i++ )
      {
        // Element i is initVal + i * increment. For example, initVal 1 with increment 2 gives 1,
        // 3, 5, 7 and so on.
        block_[ i ] = initVal + (float)i * increment;
      }

      numElements_ = length;
    }

    ///<summary>
    /// A constructor that uses C# parameter array syntax.
    ///</summary>
    public FloatComplexVector( params FloatComplex[] data )
    {
      // An empty params array is rejected here. Parsing "[ ]" still yields a zero-length vector.
      if ( data.Length < 1 )
      {
        throw new NMathException( "Creating a vector with invalid data" );
      }

      block_ = new FloatComplexDataBlock( data.Length );
      // The block was sized to data.Length, so copying block_.Data.Length elements takes exactly
      // the whole array.
      Array.Copy(data, block_.Data, block_.Data.Length);
      numElements_ = data.Length;
    }

    ///<summary>
    ///Construct a vector from two float vectors representing real and imaginary parts.
    ///</summary>
    public FloatComplexVector( FloatVector real, FloatVector imag )
    {
      // The real and imaginary parts must pair one to one. Mismatched lengths throw before any
      // storage is allocated.
      if ( real.Length != imag.Length )
      {
        throw new MismatchedSizeException( 
          "Constructing a new FloatComplexVector from a real vector " +
          "and an imaginary vector",
          real.Length,
          imag.Length );
      }
      block_ = new FloatComplexDataBlock( real.Length );
      for( int i = 0; i < real.Length; i++ )
      {
        block_[ i ] = new FloatComplex(real[i], imag[i]);
      }
      numElements_ = real.Length;
    }

    /// <summary>
    /// Initializes a vector with <paramref name="length"/> random values
    /// using a random number generator.
    /// </summary>
    /// <param name="length">length of the vector.</param>
    /// <param name="random">random number generator.</param>
    public FloatComplexVector( int length, RandomNumberGenerator random )
    {
      block_ = new FloatComplexDataBlock( length );
      // The generator fills the whole block, so every one of the length elements receives a random
      // value.
      random.Fill( block_.Data );
      numElements_ = length;
    }

    ///<summary>
    /// Makes a copy of <paramref name="other"/>. 
    ///</summary>
    public FloatComplexVector( FloatComplexVector other )
      : this( other.numElements_ )
    {
      // Chaining to this( n ) gives a new contiguous block with stride 1. The strided source is
      // then gathered into it, so the copy never aliases other.
      DotNetBlas.copy( other.numElements_, other.block_, other.stride_, block_,
        stride_ );
    }

    /// <summary>
    ///  Constructs a floatcomplexvector from a string. See <see cref="Parse(string)"/>.
    /// </summary>
    public FloatComplexVector( string s )
    {
      InternalParse( s );
    }

    ///<summary>
    /// Constructs a floatcomplexvector from a string. See <see cref="Parse(string,
    /// NumberStyles)"/>.
    ///</summary>
    public FloatComplexVector( string s, NumberStyles styles )
    {
      InternalParse( s, styles );
    }

    ///<summary>
    /// Constructs a floatcomplexvector from a TextReader. See <see cref="Parse(TextReader)"/>.
    ///</summary>
    public FloatComplexVector( TextReader reader )
    {
      InternalParse( reader );
    }

    ///<summary>
    /// Constructs a floatcomplexvector from a string. See <see cref="Parse(TextReader
    /// , NumberStyles)"/>.
    ///</summary>
    public FloatComplexVector( TextReader reader, NumberStyles styles )
    {
      InternalParse( reader, styles );
    }

    /// <summary>
    /// Constructs a floatcomplexvector from a DataBlock. Internal constructor used by slicing.
    /// </summary>
    /// <param name="block">DataBlock</param>
    /// <param name="length">Length of the vector.</param>
    /// <param name="stride">Point to point step.</param>
    internal FloatComplexVector( FloatComplexDataBlock block, int length, int stride )
    {
      // The block is stored as given and not copied, so this vector and every other holder of the
      // block see the same elements.
      block_ = block;
      stride_ = stride;
      numElements_ = length;
      // A view starts its enumeration marker one stride before its first element, whereas other
      // constructors leave it at -1.
      current_ = -stride;
    }

    ///<summary>
    /// Constructs a real and imaginary vector from one dimensional real and
    /// imagingary data in <paramref name="DataColumn"/>s of
    /// <paramref name="DataTable"/>s.
    ///</summary>
    ///<param name="reals">Dimensional real data</param>
    ///<param name="imags">Dimensional imaginary data</param>
    public FloatComplexVector ( DataTable reals, DataTable imags )
      : this ( new FloatVector( reals ), new FloatVector( imags ) )
    {

    }

    ///<summary>
    /// Constructs a one dimensional vector with values stored in one dimensional
    /// <paramref name="DataView"/>s.
    ///</summary>
    ///<param name="reals">One dimensional real data</param>
    ///<param name="imags">One dimensional imaginary data</param>
    public FloatComplexVector ( DataView reals, DataView imags )
      : this ( new FloatVector (reals), new FloatVector( imags ) )
    {
    }
    
    ///<summary>
    /// Constructs a one dimensional vector with values stored in one dimensional
    /// imaginary and real <paramref name="DataRow"/> collections.
    ///</summary>
    ///<param name="reals">One dimensional real data</param>
    ///<param name="imags">One dimensional imaginary data</param>
    public FloatComplexVector ( DataRowCollection reals, DataRowCollection imags )
      : this ( new FloatVector (reals), new FloatVector ( imags ) )
    {

    }

    ///<summary>
    /// Constructs a one dimensional vector with values stored in two one dimensional <paramref name="DataRow[]"/>s.
    ///</summary>
    ///<param name="reals">One dimensional real data</param>
    ///<param name="imags">One dimensional imaginary data</param>
    public FloatComplexVector ( DataRow[] reals, DataRow[] imags )
      : this ( new FloatVector ( reals ), new FloatVector ( imags ) )
    {
    }
    #endregion Constructors

    #region Public Properties

    /// <summary>
    /// Gets the stride of the vector. 
    /// </summary>
    public int Stride
    {
      get { return stride_; }
    }

    /// <summary>
    /// Gets the number of elements in a vector.
    /// </summary>
    /// 
    /// <value>The number of elements in the vector.</value>
    public int Length
    {
      get { return numElements_; }
    }

    /// <summary>
    /// Returns the internally stored data block holding the Vector.
    /// </summary>
    public FloatComplexDataBlock DataBlock
    {
      get { return block_; }
    }
    #endregion Public Properties

    #region Public Indexers

    /// <summary>
    /// Gets or sets a slice of a vector. 
    /// </summary>
    public FloatComplexVector this[ Slice slice ]
    {
      get
      {
        int start = slice.Begin( numElements_ );
        int len = slice.Length( numElements_ );
        int stride = slice.Stride;
        CheckSlice( start, len, slice.Stride );
        // The slice view wraps the same Data array in a new block whose offset is moved to the
        // slice start, so writes through the view reach this vector's storage. For example, with a
        // block offset of 0, a vector stride of 2 and a slice start of 3, the new offset is 0 + 3
        // * 2 = 6.
        FloatComplexDataBlock storage = new FloatComplexDataBlock( block_.Data, 
          block_.Offset + start * stride_ );
        // The view's stride is the product of this vector's stride and the slice stride. A slice
        // with stride 2 taken from a vector with stride 2 steps 4 positions in the shared array
        // per element.
        FloatComplexVector s = new FloatComplexVector( storage,
          len, stride_ * slice.Stride );
        return s;
      }
      set
      {
        int start = slice.Begin( numElements_ );
        int len = slice.Length( numElements_ );

        // The value must supply at least as many elements as the slice covers. Extra elements in
        // value are ignored.
        if ( value.Length < slice.Length( numElements_ ) )
        {
          string s = String.Format( 
            "value must have at least {0} elements.",
            slice.Length( numElements_ ) );
          throw new IndexOutOfRangeException( s );
        }

        CheckSlice( start, len, slice.Stride );
        // The copy reads the source from position 0 with the source's own stride and writes from
        // start * stride_ with the combined stride. Both vectors' own strides are honoured, so
        // either one may itself be a view.
        DotNetBlas.copy( len, value.block_, 0, value.stride_, block_,
          start * stride_, slice.Stride * stride_ );
      }
    }

    /// <summary>
    /// Gets or sets the value at position <paramref name="position"/>.
    /// </summary>
    /// <exception cref="IndexOutOfRangeException">If the index is outside the
    /// range of the vector</exception>
    public FloatComplex this[ int position ]
    {
      get
      {
        if ( position < 0 || position >= numElements_ )
        {
          string s = String.Format( "index {0} is out of bounds.", position );
          throw new IndexOutOfRangeException( s );
        }

        return block_[ position * stride_ ];
      }
      set
      {
        if ( position < 0 || position >= numElements_ )
        {
          string s = String.Format( "index {0} is out of bounds.", position );
          throw new IndexOutOfRangeException( s );
        }

        block_[ position * stride_ ] = value;
      }
    }
    #endregion Public Indexers

    public FloatComplexVector Append( FloatComplex x )
    {
      // Resize runs first so the new last slot exists before it is written through the
      // bounds-checked indexer. If the vector grows it becomes detached from any shared block.
      Resize( Length + 1 );
      this[ Length - 1 ] = x;
      return this;
    }

    public FloatComplexVector Append( FloatComplexVector v )
    {
      // The old length is captured before Resize, because the range for the appended elements
      // starts at the first newly added slot. For example, appending 3 elements to a vector of
      // length 4 fills positions 4 to 6.
      int length = Length;
      Resize( length + v.Length );
      this[new Range( length, Position.End )] = v;
      return this;
    }


    #region IEnumerable Members

    /// <summary>
    /// Returns a <see cref="FloatComplexVector.FloatComplexVectorEnumerator" />
    /// which can iterate over the elements of self.
    /// </summary>
    /// <returns>See description.</returns>
    public IEnumerator GetEnumerator()
    {
      return GetFloatComplexEnumerator();
    }

    /// <summary>
    /// Returns a member of <see cref="FloatComplexVector.FloatComplexVectorEnumerator"
    /// />. <see cref="FloatComplexVector.FloatComplexVectorEnumerator"/> is nested class
    /// inside <see cref="FloatComplexVector"/> that implements <see
    /// cref="IFloatComplexEnumerator"/>.
    /// </summary>
    /// <returns>See description.</returns>
    public IFloatComplexEnumerator GetFloatComplexEnumerator()
    {
      return new FloatComplexVectorEnumerator( this );
    }

    #endregion

    /// <summary>
    /// The one-norm of a vector is the sum the absolute values of its
    /// coordinates.  The one norm is sometimes referred to as the <i>Manhatten
    /// Norm</i> or <i>Taxi-cab Norm</i>.
    /// </summary>
    public float OneNorm()
    {
      // This is the sum of the elementwise moduli. For example, [ 3+4i 1 ] gives 5 + 1 = 6.
      return NMathFunctions.Sum( NMathFunctions.Abs( this ) );
    }

    /// <summary>
    /// The two-norm of a vector is the square root of the sum of its
    /// coordinates squared.  The two norm is sometimes called the <i>Euclidean
    /// norm</i> and is the distance from 0 to the vector expressed in Cartesian
    /// coordinates.
    /// </summary>
    public float TwoNorm()
    {
      // The conjugate dot product of a vector with itself is the sum of |z|² and is real. For
      // example, [ 3+4i ] gives 25, whose square root is 5.
      return NMathFunctions.Sqrt( NMathFunctions.ConjDot(this,this).Real );
    }

    /// <summary>
    /// Returns the infinity-norm of a vector.  The infinity-norm is defined to be
    /// the maximum of the absolute values of its coordinates.
    /// </summary>
    public float InfinityNorm()
    {
      // This is the largest value returned by MaxAbsValue over the elements.
      return NMathFunctions.MaxAbsValue(this);
    }

    /// <summary>
    /// Creates a new vector as a "shallow" copy of this instance. 
    /// </summary>
    ///
    /// <remarks>
    /// A shallow copy results in a vector which shares storage,
    /// stride, and number of elements with the original this.
    /// </remarks>
    /// 
    public FloatComplexVector ShallowCopy()
    {
      // Storage, stride, count and enumeration marker are shared or copied as they are, so a write
      // through either vector shows in both.
      FloatComplexVector shallow = new FloatComplexVector();
      shallow.block_ = this.block_;
      shallow.stride_ = this.stride_;
      shallow.current_ = this.current_;
      shallow.numElements_ = this.numElements_;

      return shallow;
    }

    #region ICloneable Members

    /// <summary>
    /// Makes a deep copy of the vector. 
    /// </summary>
    /// <returns>
    /// A deep copy of the vector.  
    /// </returns>
    public Object Clone()
    {
      // The copy is always contiguous with stride 1, whatever this vector's stride is. This is
      // unlike ShallowCopy.
      FloatComplexVector copy = new FloatComplexVector( numElements_ );
      DotNetBlas.copy( numElements_, block_, stride_, copy.block_,
        copy.stride_ );
      return copy;
    }


    #endregion

    /// <summary>
    /// Deepens this vector.  If this vector is a copy of a subvector of another
    /// vector, deepening results in copy of the elements of the vector stored in
    /// a new and separate block of memory.
    /// </summary>
    public FloatComplexVector DeepenThisCopy()
    {
      // The elements are packed into a fresh block with stride 1. From here on, changes to this
      // vector no longer show through other vectors that shared the old block, and changes to
      // those vectors no longer show here.
      FloatComplexDataBlock newData = new FloatComplexDataBlock( numElements_ );
      DotNetBlas.copy( numElements_, block_, stride_, newData, 1 );
      block_ = newData;
      stride_ = 1;

      return this;
    }

    /// <summary>
    /// Returns a hash code for a vector.
    /// </summary>
    public override int GetHashCode()
    {
      // Bitwise XOR hash (not recomended for very large objects, but
      // for typical NMath use should be OK.  Used to define
      // GetHashCode, which is used in hashtables.
      // Microsoft suggests that the GetHashCode() function
      // evenly distribute the hash keys across all 32-bit int values
      // to maximize the efficiency of the hash table.
      // The idea is to create a function that is portable (i.e., does
      // not rely on pointer locations, etc.) that will turn
      // the data contained in the object into a 4-byte signed
      // integer suitable for use by the hash table.
      // (See, e.g., Practical Algorithms for Programmers, Ant
      // Gersting, John Wiley & Sons Press, p. 324.)
      int hash = 1;

      // XOR makes the hash independent of element order, and equal elements cancel in pairs. [ a a
      // ] hashes to 1, the same as an empty vector, and [ a b ] matches [ b a ]. Vectors that are
      // equal under Equals always hash alike because they hold the same elements.
      for ( int i = 0; i < Length; i++ )
      {
        hash ^= this[ i ].GetHashCode();
      }

      return hash;
    }

    /// <summary>
    /// Returns a printable vector output.  Use & lt;see ct="Console.WriteLine()
    /// ">Console.WriteLine()&lt;/see> to display to the console and
    /// &lt;see cref="System.Windows.Forms.MessageBox.Show()"> MessageBox.Show()&lt;/see>
    /// to display to a GUI. Uses default formatting.
    /// </summary>
    /// <returns>See description.</returns>
    public override string ToString()
    {
      return ToString( null );
    }

    /// <summary>
    /// Returns a printable vector output using a <paramref name="formatString"/>.
    /// Use & lt;see cref="Console.WriteLine()">Console.WriteLine()&lt;/see> to display
    /// to the console and &lt;see cref="System.Windows.Forms.MessageBox.Show()">
    /// MessageBox.Show()&lt;/see> to display to a GUI. 
    /// </summary>
    /// <returns>See description.</returns>
    public string ToString( string formatString )
    {
      StringBuilder sb = new StringBuilder();
      sb.Append( '[' );

      for ( int i = 0; i < numElements_; i++ )
      {
        // Elements are read at i * stride_, so a view prints only its own elements and not the
        // whole shared block.
        sb.Append( ' ' );        sb.Append( block_[ i*stride_ ].ToString(formatString) );
      }
      // The builder holds more than "[" only when at least one element was written. An empty
      // vector therefore prints "[]", and a non-empty one prints "[ a b ]".
      if ( sb.Length > 1)
      {
	      sb.Append( ' ' );
      }        
      sb.Append( ']' );
      return sb.ToString();
    }

    /// <summary>
    /// Write a vector to a given TextWriter.
    /// </summary>
    /// <param name="writer">The TextWriter.</param>
    public void Write( TextWriter writer )
    {
      Write( writer, null );
    }

    /// <summary>
    /// Write a vector to a given TextWriter with given formatString.
    /// </summary>
    /// <param name="writer">The TextWriter.</param>
    /// <param name="formatString">Formatting details.</param>
    public void Write( TextWriter writer, string formatString )
    {
      writer.Write( '[' );

      for ( int i = 0; i < numElements_; i++ )
      {
        writer.Write( ' ' );        writer.Write( block_[ i*stride_ ].ToString(formatString) );
      }
      // This matches ToString: a trailing space is written only when elements were written.
      if ( numElements_ > 0 )
      {
	      writer.Write( ' ' );
      }        
      writer.Write( ']' );
    }

    /// <summary>
    /// Set a slice of a vector.
    /// </summary>
    /// <param name="slice">The slice to set.</param>
    /// <param name="d">The float to set the slice to.</param>
    public FloatComplexVector Set( Slice slice, FloatComplex d )
    {
      int start = slice.Start;
      int length = slice.Length( numElements_ );
      int stride = slice.Stride;
      CheckSlice( start, length, stride );

      for ( int i = 0; i < length; ++i )
      {
        // Each write goes through the bounds-checked indexer, and start advances by the slice
        // stride. For example, a slice with start 0 and stride 3 over 3 elements sets positions 0,
        // 3 and 6.
        this[ start ] = d;
        start += stride;
      }

      return this;
    }

    /// <summary>
    /// Applies <paramref name="function"/> to each element of the vector.
    /// Returns a <see cref="FloatComplexVector" /> of the evaluated elements.
    /// </summary>
    /// 
    /// <remarks>
    /// A <b>function object</b> is any external object can be called with
    /// parentheses from C#. To define a function object type, you create a
    /// class that can be constructed with a regular non-default constructor
    /// call. This constructor specifies how the class will save any data
    /// necessary to do its job. For example, the function object class
    /// <see cref="NMathFunctions.FloatComplexPowerFunction" /> 
    /// needs to be given an <see cref="float" /> parameter 
    /// which it uses to compute complex numbers raised to an <see cref="float" /> power.
    /// </remarks>
    ///  
    /// <example> 
    /// This example creates a new vector y of the same size as x, but
    /// where every element is equal to the corresponding element of
    /// x squared:
    /// <code>
    /// FloatComplexVector x = { 0, 1, 2, 3 };
    /// FloatComplexVector y = x.Apply( new FloatComplexPowerFunction( 2 ) );
    /// Console.WriteLine( y.ToString( "f0" ) );
    /// </code>
    /// The resulting terminal display is: 
    /// <code>
    /// [ 0 1 4 9 ]
    /// </code>
    /// </example>
    ///
    /// <param name="function">Function object of
    /// <see cref="NMathFunctions.FloatComplexUnaryFunction" /> type.</param>
    /// <returns>Evaluated vector.</returns>
    public FloatComplexVector Apply( NMathFunctions.FloatComplexUnaryFunction function )
    {
      // The result is a new contiguous vector, and this vector is left unchanged.
      FloatComplexVector result = new FloatComplexVector( numElements_ );
      for ( int i = 0; i < numElements_; ++i )
      {
        result[ i ] = function( this[ i ] );
      }

      return result;
    }
    /// <summary>
    /// This overload maps each complex element to a float and collects the results in a FloatVector
    /// of the same length.
    /// </summary>
    public FloatVector Apply( NMathFunctions.FloatComplexUnaryFunction2 function )
    {
      FloatVector result = new FloatVector( numElements_ );
      for ( int i = 0; i < numElements_; ++i )
      {
        result[ i ] = function( this[ i ] );
      }
      
      return result;
    }

    /// <summary>
    /// Applies <paramref name="function"/> to each <paramref name="x"/> and each
    /// element of the vector.  Returns a <see cref="FloatComplexVector" /> of the
    /// evaluated elements.
    /// </summary>
    public FloatComplexVector Apply( NMathFunctions.FloatComplexBinaryFunction function,
      FloatComplex x )
    {
      FloatComplexVector result = new FloatComplexVector( numElements_ );
      for ( int i = 0; i < numElements_; ++i )
      {
        result[ i ] = function( this[ i ], x );
      }

      return result;
    }

    /// <summary>
    /// Applies <paramref name="function"/> to each <paramref name="x"/> and each
    /// element of the vector.  Returns a <see cref="FloatComplexVector" /> of the
    /// evaluated elements.
    /// </summary>
    public FloatComplexVector Apply( NMathFunctions.FloatComplexIntFunction function,
      int x )
    {
      FloatComplexVector result = new FloatComplexVector( numElements_ );
      for ( int i = 0; i < numElements_; ++i )
      {
        result[ i ] = function( this[ i ], x );
      }

      return result;
    }

    /// <summary>
    /// Applies <paramref name="function"/> to each pair of elements of this and the
    /// given vector.  Returns a <see cref="FloatComplexVector" /> of the evaluated
    /// elements.
    /// </summary>
    public FloatComplexVector Apply( NMathFunctions.FloatComplexBinaryFunction function,
      FloatComplexVector v )
    {
      // Both operands must have the same length. The check runs before the result is allocated.
      if ( numElements_ != v.numElements_ )
      {
        throw new MismatchedSizeException(
          "Apply binary function",
          numElements_,
          v.numElements_ );
      }

      FloatComplexVector result = new FloatComplexVector( numElements_ );
      for ( int i = 0; i < numElements_; ++i )
      {
        result[ i ] = function( this[ i ], v[ i ] );
      }

      return result;
    }

    /// <summary>
    /// Transforms the vector by <paramref name="function"/>.
    /// </summary>
    public FloatComplexVector Transform( NMathFunctions.FloatComplexFunction function )
    {
      for ( int i = 0; i < numElements_; ++i )
      {
        // The generator is called once per element, in increasing index order, and its
        // argument-free results fill the vector in place.
        this[ i ] = function();
      }

      return this;
    }

    /// <summary>
    /// Transforms the vector by <paramref name="function"/>.
    /// </summary>
    public FloatComplexVector Transform( NMathFunctions.FloatComplexUnaryFunction function )
    {
      for ( int i = 0; i < numElements_; ++i )
      {
        // The old value is read into temp before the same slot is overwritten, so the function
        // sees the original element.
        FloatComplex temp = this[ i ];
        this[ i ] = function( temp );
      }

      return this;
    }

    /// <summary>
    /// Transforms the vector by <paramref name="function"/> where the second
    /// argument of the function is <paramref name="x"/>.
    /// </summary>
    public FloatComplexVector Transform( NMathFunctions.FloatComplexBinaryFunction function,
      FloatComplex x )
    {
      for ( int i = 0; i < numElements_; ++i )
      {
        FloatComplex temp = this[ i ];
        this[ i ] = function( temp, x );
      }

      return this;
    }

    /// <summary>
    /// Transforms the vector by <paramref name="function"/> where the second
    /// argument of the function is <paramref name="x"/>.
    /// </summary>
    public FloatComplexVector Transform( NMathFunctions.FloatComplexIntFunction function,
      int x )
    {
      for ( int i = 0; i < numElements_; ++i )
      {
        FloatComplex temp = this[ i ];
        this[ i ] = function( temp, x );
      }

      return this;
    }

    /// <summary>
    /// Transforms the vector by <paramref name="function"/> applied to each
    /// corresponding element of the vector and <paramref name="v"/>.
    /// </summary>
    public FloatComplexVector Transform( NMathFunctions.FloatComplexBinaryFunction function,
      FloatComplexVector v )
    {
      // A length mismatch throws before any element is changed, so the vector is never left partly
      // transformed.
      if ( numElements_ != v.numElements_ )
      {
        throw new MismatchedSizeException(
          "Apply binary function",
          numElements_,
          v.numElements_ );
      }

      for ( int i = 0; i < numElements_; ++i )
      {
        FloatComplex temp = this[ i ];
        this[ i ] = function( temp, v[ i ] );
      }

      return this;
    }

    #region Equality Comparisons
    /// <summary>
    /// Determines whether two vectors are the same length and have the same corresponding
    /// complex elements.
    /// </summary>
    public override bool Equals( object o )
    {
      // The exact runtime type must match. An instance of a derived type never equals a
      // FloatComplexVector, even when it holds the same elements.
      if ( o == null || o.GetType() != GetType() )
      {
        return  false;
      }

      FloatComplexVector other = (FloatComplexVector) o;

      // Vectors of different lengths are never equal. The element loop only runs when the lengths
      // match.
      if ( other.numElements_ != numElements_ )
      {
        return false;
      }

      for ( int i = 0; i < numElements_; i++ )
      {
        // Comparison is element by element through the indexer, so vectors with different strides
        // or views into different blocks can still be equal.
        if ( this[ i ] != other[ i ] )
        {
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Determines whether two vectors are the same length and have the same corresponding
    /// elements, testing each element component pair by invoking <see cref="float.NaNEquals"/>.
    /// </summary>
    /// <seealso cref="float.NaNEquals"/>
    public bool NaNEquals( object o )
    {
      if ( o == null || o.GetType() != GetType() )
      {
        return  false;
      }

      FloatComplexVector other = (FloatComplexVector) o;

      if ( other.numElements_ != numElements_ )
      {
        return false;
      }

      for ( int i = 0; i < numElements_; i++ )
      {
        // This differs from Equals only in the per-element test, which is delegated to
        // FloatComplex.NaNEquals.
        if ( !this[ i ].NaNEquals( other[ i ] ) )
        {
          return false;
        }
      }

      return true;
    }
    #endregion

    /// <summary>
    /// Increments the vector elements in place.
    /// </summary>
    public FloatComplexVector Increment( FloatComplex s )
    {
      for ( int i = 0; i < Length; i++ )
      {
        // This updates the vector in place through the indexer, so on a view the change shows in
        // the parent's shared block.
        this[ i ] += s;
      }

      return this;
    }

    /// <summary>
    /// Scales the vector in place.
    /// </summary>
    public FloatComplexVector Scale( FloatComplex s )
    {
      for ( int i = 0; i < Length; i++ )
      {
        // Scaling is in place as well. Each element is multiplied by s once, in index order.
        this[ i ] *= s;
      }

      return this;
    }

    ///<summary>
    /// Resizes a vector to be <paramref name="elements"/> in length and zeros all elements.
    ///</summary>    
    ///<returns>Returns <see langword="this"/>, resized.</returns>

    public FloatComplexVector ResizeAndClear(int elements)
    {
      // The count is set first because the new zeroed block is sized from it. The old block, and
      // any sharing with other vectors, is dropped.
      numElements_ = elements;
      block_ = new FloatComplexDataBlock(numElements_);
      stride_ = 1;
      
      return this;
    }

    ///<summary>
    /// Resizes a vector to be <paramref name="elements"/> in length. The remaining
    /// elements are not cleared.
    ///</summary>    
    ///<returns>Returns <see langword="this"/>, resized.</returns>
    public FloatComplexVector Resize( int elements )
    {
      // First check if the size is getting smaller.
      if ( elements <= numElements_ )
      {
        // Shrinking only lowers the count and keeps the same block and stride. The dropped
        // elements stay in storage, and a view keeps writing into its parent.
        numElements_ = elements;
        return this;
      }
      
      // If we need a bigger vector, then copy over the old data into a new vector. We do not do
      // realloc because the old data may be a view of another vector.
      
      FloatComplexDataBlock block = new FloatComplexDataBlock(elements);
      // Growing always copies the current elements into a new contiguous block. After that the
      // vector no longer shares storage with any vector it was sliced from, and writes stop
      // reaching the parent.
      DotNetBlas.copy( numElements_, block_, stride_, block, 1 );
      block_ = block;
      numElements_ = elements;
      // The new block is packed, so the stride must go back to 1 to match it. Keeping the old
      // stride would index past the copied elements.
      stride_ = 1;
              
      return this;
    }
    #region Parsing

    private void InternalParse( TextReader reader )
    {
      // Without explicit styles, FloatComplex.Parse is called with its default number handling.
      InternalParse( reader, NumberStyles.None, false );
    }

    private void InternalParse( TextReader reader, NumberStyles styles )
    {
      InternalParse( reader, styles, true );
    }

    private void InternalParse( TextReader reader, NumberStyles styles, bool style )
    {
      int c = reader.Read();
      // Leading whitespace is skipped. The first non-blank character must be '[', and an empty
      // stream also throws.
      for ( ; c > -1 && Char.IsWhiteSpace( (char) c ); c = reader.Read() );
      if ( c < 0 || ((char) c) != '[' )
      {
        throw new NMathFormatException( "Badly formatted stream" );
      }
      ArrayList al = new ArrayList();
      StringBuilder token = new StringBuilder();
      for ( c = reader.Read(); c > -1; c = reader.Read() )
      {
        // A space outside a pair, ')' or ']' ends the current token. '(' is not a delimiter, so it
        // stays in the token that is passed to FloatComplex.Parse.
        if ( ( ((char) c) == ' ' && !( token.Length > 0 && token[0] == '(' ) ) || ((char) c) == ')' || ((char) c) == ']' )
        {
          // Runs of delimiters produce empty tokens, and those are skipped. Several spaces
          // therefore do not create extra elements.
          if ( token.Length > 0 )
          {
            if ( style )
            {
              al.Add( FloatComplex.Parse( token.ToString(), styles ) );
            }
            else
            {
              al.Add( FloatComplex.Parse( token.ToString() ) );
            }
            // A fresh builder is used for each token so that characters from one number never
            // carry into the next.
            token = new StringBuilder();
          }
        }
        else if ( ((char) c) != ' ' )
        {
          token.Append( (char) c );
        }
        // Reading stops at the first ']' after that character has ended any pending token.
        // Whatever follows in the reader is left unread. If the stream ends with no ']', a token
        // with no closing delimiter is dropped.
        if ( ((char) c) == ']' )
        {
          break;
        }
      }

      // The element count is only known once the whole stream has been read, which is why tokens
      // are collected in the list first and storage is allocated afterwards.
      block_ = new FloatComplexDataBlock( al.Count );
      numElements_ = al.Count;
      for ( int i = 0; i < al.Count; ++i )
      {
        this[ i ] = (FloatComplex) al[ i ];
      }
    }

    private void InternalParse( string s )
    {
      // The flag selects whether the styles argument is passed to FloatComplex.Parse or left out.
      InternalParse( s, NumberStyles.None, false );
    }

    private void InternalParse( string s, NumberStyles styles )
    {
      InternalParse( s, styles, true );
    }

    private void InternalParse( string s, NumberStyles styles, bool style )
    {

      string trunc = s.Trim();

      // Brackets and parentheses both act as separators, and the blank pieces between them are
      // discarded. For example, "[ (1,2) (3,4) ]" leaves the two items "1,2" and "3,4". Whitespace
      // alone does not split items.
      string[] items = trunc.Split('[', ']', '(', ')' );
      int len = 0;
      // The first pass counts the non-empty items so the array can be sized exactly. The second
      // pass then parses them.
      for ( int i = 0; i < items.Length; ++i )
      {
        items[ i ] = items[ i ].Trim();
        if ( items[ i ].Length > 0 )
        {
          ++len;
        }
      }

      FloatComplex[] ar = new FloatComplex[ len ];
      int j = 0;
      for ( int i = 0; i < items.Length; ++i )
      {
        if ( items[ i ].Length > 0 )
        {
          if ( style )
          {
            ar[ j ] = FloatComplex.Parse( items[ i ], styles );
          }
          else
          {
            ar[ j ] = FloatComplex.Parse( items[ i ] );
          }
          ++j;
        }
      }

      block_ = new FloatComplexDataBlock( ar.Length );
      Array.Copy( ar, block_.Data, ar.Length );
      // j equals len at this point, because both passes test the same trimmed items.
      numElements_ = j;
    }

    #endregion Parsing

    #region Data Table Conversions

    /// <summary>
    /// Converts a vector of complex values to a <see cref="DataTable" /> with
    /// a single column of real valued data.  Each of the vector's values
    /// occupies a <see cref="DataRow" />.
    /// </summary>
    /// <returns><see cref="DataTable" /> of real valued data.</returns>
    public DataTable ToRealDataTable()
    {
      // Only the real parts are exported. The imaginary parts need ToImagDataTable.
      return NMathFunctions.Real( this ).ToDataTable();
    }

    /// <summary>
    /// Converts a vector of complex values to a <see cref="DataTable" /> with
    /// a single column of real valued data.  Each of the vector's values
    /// occupies a <see cref="DataRow" />.
    /// </summary>
    /// <returns><see cref="DataTable" /> of real valued data.</returns>
    public DataTable ToRealDataTable( string name )
    {
      return NMathFunctions.Real( this ).ToDataTable( name );
    }

    /// <summary>
    /// Converts a vector of complex values to a <see cref="DataTable" /> with
    /// a single column of imaginary valued data.  Each of the vector's
    /// values occupies a <see cref="DataRow" />.
    /// </summary>
    /// <returns><see cref="DataTable" /> of real valued data.</returns>
    public DataTable ToImagDataTable()
    {
      // Only the imaginary parts are exported, as float values.
      return NMathFunctions.Imag( this ).ToDataTable();
    }

    /// <summary>
    /// Converts a vector of complex values to a <see cref="DataTable" /> with
    /// a single column of imaginary valued data.  Each of the vector's
    /// values occupies a <see cref="DataRow" />.
    /// </summary>
    /// <returns><see cref="DataTable" /> of real valued data.</returns>
    public DataTable ToImagDataTable( string name )
    {
      return NMathFunctions.Imag( this ).ToDataTable( name );
    }

    #endregion

    // Checks to see if a slice is out of bounds.
    private void CheckSlice( int start, int len, int stride )
    {
      // slice is always forward so we only need to check
      // the endpoint and start
      int end = start + stride * ( len - 1 );
      // Only the first and last positions are tested. For a forward slice, every position in
      // between lies inside that span. For example, a slice with start 1, length 5 and stride 2
      // ends at 1 + 2 * 4 = 9, which needs at least 10 elements.
      if ( start >= numElements_ || end >= numElements_ )
      {
        string s = String.Format( "Slice({0},{1},{2}) is out of bounds.",
          start, len, stride );
        throw new IndexOutOfRangeException( s );
      }
    }

    /// <summary>
    /// Returns a one-dimensional array with the same complex <see cref="float" />
    /// data as the vector.
    /// </summary>
    public FloatComplex[] ToArray()
    {
      FloatComplex[] arr = new FloatComplex[ numElements_ ];
      for ( int i = 0; i < arr.Length; ++i )
      {
        arr[ i ] = this[ i ];
      }

      return arr;
    }

    /// <summary>
    /// Returns a complex <see cref="float" /> vector with
    /// elements in the reverse order of this vector.
    /// </summary>
    public FloatComplexVector Reverse()
    {
      // The result is a slice of this vector, so it shares storage, and writing through it changes
      // this vector.
      return this[new Range(Position.End, Position.Start, -1)];
    }

    #region Xml Serialization
    /// <summary>
    /// This returns no schema, so the XML shape is defined only by ReadXml and WriteXml.
    /// </summary>
    public XmlSchema GetSchema()
    {

      return null;
    }

    public void ReadXml( XmlReader reader )
    {
      reader.MoveToElement();
      reader.MoveToFirstAttribute();  //By convention it is stored as an attribute
      reader.ReadAttributeValue(); //This, at last, sets the reader on the value of the attribute
      // The first attribute is read as the length, which is how WriteXml emits it. Moving the
      // length to another attribute position would break reading.
      numElements_ = reader.ReadContentAsInt();
      // Storage is allocated from the stored length before any Datum is read. If no Data element
      // follows, the result is a zero-filled vector of that length.
      block_ = new FloatComplexDataBlock( numElements_ );

      if ( reader.Read() && reader.Name.Equals( XmlDataElement ) )
      {
        bool emptyData = reader.IsEmptyElement;
        reader.Read();

        // Exactly length Datum elements are consumed, one per slot, and each is parsed with the
        // FloatComplex string constructor.
        for ( int i = 0; i < block_.Length; i++ )
        {
          FloatComplex val = new FloatComplex( reader.ReadElementContentAsString() );
          block_[ i ] = val;
        }
        if ( !emptyData )
        {
          reader.ReadEndElement();
        }
        reader.ReadEndElement();
      }

    }

    public void WriteXml( XmlWriter writer )
    {
      // write the length of the vectors
      writer.WriteStartAttribute( XmlLengthAttribute );
      writer.WriteValue( numElements_ );
      writer.WriteEndAttribute();
      writer.WriteStartElement( XmlDataElement );
      for ( int i = 0; i < numElements_; i++ )
      {
        writer.WriteStartElement(XmlDatumElement);
        // Each element is written with its default ToString, and ReadXml parses that same text
        // back. The two formats must be kept in step for a round trip.
        writer.WriteValue(this[i].ToString());
        writer.WriteEndElement();
      }
      writer.WriteEndElement();
    }

    #endregion Xml Serialization

    #region Statics

    /// <summary>
    /// Constructs a floatcomplexvector from a string. See <see cref="Parse(string)"/>.
    /// </summary>
    public static FloatComplexVector Parse( string s )
    {
      return new FloatComplexVector( s );
    }

    ///<summary>
    /// Constructs a floatcomplexvector from a string. See <see cref="Parse(string,
    /// NumberStyles)"/>.
    ///</summary>
    public static FloatComplexVector Parse( string s, NumberStyles styles )
    {
      return new FloatComplexVector( s, styles );
    }

    ///<summary>
    /// Constructs a floatcomplexvector from a TextReader. See <see cref="Parse(TextReader)"/>.
    ///</summary>
    public static FloatComplexVector Parse( TextReader reader )
    {
      return new FloatComplexVector( reader );
    }

    ///<summary>
    /// Constructs a floatcomplexvector from a string. See <see cref="Parse(TextReader
    /// , NumberStyles)"/>.
    ///</summary>
    public static FloatComplexVector Parse( TextReader reader, NumberStyles styles )
    {
      return new FloatComplexVector( reader, styles );
    }

    /// <summary>
    /// Returns the negation of the given vector.
    /// </summary>
    /// <returns>See description.</returns>
    public static FloatComplexVector Negate( FloatComplexVector v )
    {
      return -v;
    }

    /// <summary>
    /// Add once vector to another.
    /// </summary>
    /// <param name="v">Vector to add.</param>
    /// <param name="w">Vector to add.</param>
    /// <returns>Result of vector addition.</returns>
    public static FloatComplexVector Add( FloatComplexVector v, FloatComplexVector w )
    {
      return v + w;
    }

    /// <summary>
    /// Add a vector to a float complex.
    /// </summary>
    /// <param name="v">Vector to add.</param>
    /// <param name="s">Complex to add.</param>
    /// <returns>Sum of vector and complex.</returns>
    public static FloatComplexVector Add( FloatComplexVector v, FloatComplex s )
    {
      return v + s;
    }

    /// <summary>
    /// Add a vector to a float complex.
    /// </summary>
    /// <param name="s">Complex to add.</param>
    /// <param name="v">Vector to add.</param>
    /// <returns>Sum of vector and complex.</returns>
    public static FloatComplexVector Add( FloatComplex s, FloatComplexVector v )
    {
      return s + v;
    }

    /// <summary>
    /// Adds vector to another vector storing the result in a third vector.
    /// </summary>
    /// <param name="u">Vector to add.</param>
    /// <param name="v">Vector to add.</param>
    /// <param name="w">Vector to store the result.</param>
    /// <returns>See description.</returns>
    public static void Add( FloatComplexVector u, FloatComplexVector v, FloatComplexVector w )
    {
      if ( u.numElements_ != v.numElements_
        || u.numElements_ != w.numElements_ )
      {
        throw new MismatchedSizeException(
          "Adding two vectors and placing the result into a third",
          u.numElements_, v.numElements_, w.numElements_ );
      }

      DotNetBlas.Add( u.Length, u.block_, u.stride_, v.block_,
        v.stride_, w.block_, w.stride_ );
    }

    /// <summary>
    /// Adds float complex to vector storing the result in a second vector.
    /// </summary>
    /// <param name="u">Vector to add.</param>
    /// <param name="s">Complex to add.</param>
    /// <param name="v">Vector to store the result.</param>
    /// <returns>See description.</returns>
    public static void Add( FloatComplexVector u, FloatComplex s, FloatComplexVector v )
    {
      if ( u.numElements_ != v.numElements_ )
      {
        throw new MismatchedSizeException(
          "Adding a vector and a float complex and " +
          "placing the result into a second vector",
          u.numElements_, v.numElements_ );
      }

      // v is filled with s first, and u is then accumulated into it, so v ends up as u + s. These
      // two steps must stay in this order.
      v.Set( Range.All, s );
      DotNetBlas.Add( u.Length, u.block_, u.stride_, v.block_, v.stride_ );
    }

    /// <summary>
    /// Adds float complex to vector storing the result in a second vector.
    /// </summary>
    /// <param name="s">Complex to add.</param>
    /// <param name="u">Vector to add.</param>
    /// <param name="v">Vector to store the result.</param>
    /// <returns>See description.</returns>
    public static void Add( FloatComplex s, FloatComplexVector u, FloatComplexVector v )
    {
      if ( u.numElements_ != v.numElements_ )
      {
        throw new MismatchedSizeException(
          "Adding a vector and a float complex and " +
          "placing the result into a second vector",
          u.numElements_, v.numElements_ );
      }

      // This is the same two-step fill-then-accumulate used by the overload with the scalar on the
      // other side, because addition commutes.
      v.Set( Range.All, s );
      DotNetBlas.Add( u.Length, u.block_, u.stride_, v.block_, v.stride_ );
    }

    /// <summary>
    /// Subtract a vector from another vector.
    /// </summary>
    /// <param name="v">Vector to subtract.</param>
    /// <param name="w">Vector to subtract.</param>
    /// <returns>Result of vector subtraction.</returns>
    public static FloatComplexVector Subtract( FloatComplexVector v, FloatComplexVector w )
    {
      return v - w;
    }

    /// <summary>
    /// Subtract a float complex from a vector.
    /// </summary>
    /// <param name="v">Vector to subtract.</param>
    /// <param name="s">Complex to subtract.</param>
    /// <returns>Result of complex-vector subtraction.</returns>
    public static FloatComplexVector Subtract( FloatComplexVector v, FloatComplex s )
    {
      return v - s;
    }

    /// <summary>
    /// Subtract a vector from a float complex.
    /// </summary>
    /// <param name="s">Complex to subtract.</param>
    /// <param name="v">Vector to subtract.</param>
    /// <returns>Result of complex-vector subtraction.</returns>
    public static FloatComplexVector Subtract( FloatComplex s, FloatComplexVector v )
    {
      return s - v;
    }

    /// <summary>
    /// Subtracts vector from another vector storing the result in a third
    /// vector.
    /// </summary>
    /// <param name="u">Vector to subtract.</param>
    /// <param name="v">Vector to subtract.</param>
    /// <param name="w">Vector to store the result.</param>
    /// <returns>See description.</returns>
    public static void Subtract( FloatComplexVector u, FloatComplexVector v, FloatComplexVector w )
    {
      if ( u.numElements_ != v.numElements_
        || u.numElements_ != w.numElements_ )
      {
        throw new MismatchedSizeException(
          "Subtracting two vectors and placing the result into a third",
          u.numElements_, v.numElements_, w.numElements_ );
      }

      DotNetBlas.Subtract( u.Length, u.block_, u.stride_, v.block_, v.stride_,
        w.block_, w.stride_ );
    }

    /// <summary>
    /// Subtracts float complex from a vector storing the result in a second vector.
    /// </summary>
    /// <param name="u">Vector to subtract.</param>
    /// <param name="s">Number to subtract.</param>
    /// <param name="v">Vector to store the result.</param>
    /// <returns>See description.</returns>
    public static void Subtract( FloatComplexVector u, FloatComplex s, FloatComplexVector v )
    {
      if ( u.numElements_ != v.numElements_ )
      {
        throw new MismatchedSizeException(
          "Subracting a complex number from a vector and " +
          "placing the result into a second vector",
          u.numElements_, v.numElements_ );
      }

      // Filling with -s and then adding u gives u - s without a separate subtract routine.
      v.Set( Range.All, -s );
      DotNetBlas.Add( u.Length, u.block_, u.stride_, v.block_, v.stride_ );
    }

    /// <summary>
    /// Subtracts vector from a float complex storing the result in a second vector.
    /// </summary>
    /// <param name="s">Number to subtract.</param>
    /// <param name="u">Vector to subtract.</param>
    /// <param name="v">Vector to store the result.</param>
    /// <returns>See description.</returns>
    public static void Subtract( FloatComplex s, FloatComplexVector u, FloatComplexVector v )
    {
      if ( u.numElements_ != v.numElements_ )
      {
        throw new MismatchedSizeException(
          "Subtracting a vector from a complex number and " +
          "placing the result into a second vector",
          u.numElements_, v.numElements_ );
      }

      // A temporary vector filled with s serves as the left operand, so v receives s - u element
      // by element.
      FloatComplexVector lop = new FloatComplexVector( u.numElements_, s );
      DotNetBlas.Subtract( lop.Length, lop.block_, lop.stride_, u.block_,
        u.stride_, v.block_, v.stride_ );
    }

    /// <summary>
    /// Multiply once vector to another.
    /// </summary>
    /// <param name="v">Vector to multiply.</param>
    /// <param name="w">Vector to multiply.</param>
    /// <returns>Result of vector multiplication.</returns>
    public static FloatComplexVector Multiply( FloatComplexVector v, FloatComplexVector w )
    {
      return v * w;
    }

    /// <summary>
    /// Multiply a vector to a float complex.
    /// </summary>
    /// <param name="v">Vector to multiply.</param>
    /// <param name="s">Number to multiply.</param>
    /// <returns>Product of vector and complex.</returns>
    public static FloatComplexVector Multiply( FloatComplexVector v, FloatComplex s )
    {
      return v * s;
    }

    /// <summary>
    /// Multiply a vector to a float complex.
    /// </summary>
    /// <param name="s">Number to multiply.</param>
    /// <param name="v">Vector to multiply.</param>
    /// <returns>Product of vector and complex.</returns>
    public static FloatComplexVector Multiply( FloatComplex s, FloatComplexVector v )
    {
      return s * v;
    }

    /// <summary>
    /// Multiplies vector to another vector storing the result in a third
    /// vector.
    /// </summary>
    /// <param name="u">Vector to multiply.</param>
    /// <param name="v">Vector to multiply.</param>
    /// <param name="w">Vector to store the result.</param>
    /// <returns>See description.</returns>
    public static void Multiply( FloatComplexVector u, FloatComplexVector v, FloatComplexVector w )
    {
      if ( u.numElements_ != v.numElements_
        || u.numElements_ != w.numElements_ )
      {
        throw new MismatchedSizeException(
          "Multiplying two vectors and placing the result into a third",
          u.numElements_, v.numElements_, w.numElements_ );
      }

      DotNetBlas.Multiply( u.Length, u.block_, u.stride_, v.block_,
        v.stride_, w.block_, w.stride_ );
    }

    /// <summary>
    /// Multiply vector to float complex, storing the result in a second vector.
    /// </summary>
    /// <param name="u">Vector to multiply.</param>
    /// <param name="s">Number to multiply.</param>
    /// <param name="v">Vector to store the result.</param>
    /// <returns>See description.</returns>
    public static void Multiply( FloatComplexVector u, FloatComplex s, FloatComplexVector v )
    {
      if ( u.numElements_ != v.numElements_ )
      {
        throw new MismatchedSizeException(
          "Multiplying a vector and a complex number " +
          "and placing the result into a second vector",
          u.numElements_, v.numElements_ );
      }

      DotNetBlas.Multiply( u.numElements_, s, u.block_, u.stride_, v.block_,
        v.stride_ );
    }

    /// <summary>
    /// Multiplies float complex by vector storing the result in a second vector.
    /// </summary>
    /// <param name="s">Number to multiply.</param>
    /// <param name="u">Vector to multiply.</param>
    /// <param name="v">Vector to store the result.</param>
    /// <returns>See description.</returns>
    public static void Multiply( FloatComplex s, FloatComplexVector u, FloatComplexVector v )
    {
      if ( u.numElements_ != v.numElements_ )
      {
        throw new MismatchedSizeException(
          "Multiplying a vector and a complex number " +
          "and placing the result into a second vector",
          u.numElements_, v.numElements_ );
      }

      DotNetBlas.Multiply( u.numElements_, s, u.block_, u.stride_, v.block_,
        v.stride_ );
    }

    /// <summary>
    /// Divide once vector by another.
    /// </summary>
    /// <param name="v">Vector to divide.</param>
    /// <param name="w">Vector to divide.</param>
    /// <returns>Result of vector division.</returns>
    public static FloatComplexVector Divide( FloatComplexVector v, FloatComplexVector w )
    {
      return v / w;
    }

    /// <summary>
    /// Divides a vector by a float complex.
    /// </summary>
    /// <param name="v">Vector to divide.</param>
    /// <param name="s">Number to divide.</param>
    /// <returns>Quotient of vector and complex.</returns>
    public static FloatComplexVector Divide( FloatComplexVector v, FloatComplex s )
    {
      return v / s;
    }

    /// <summary>
    /// Divides a vector by a float complex.
    /// </summary>
    /// <param name="s">Number to divide.</param>
    /// <param name="v">Vector to divide.</param>
    /// <returns>Quotient of vector and complex.</returns>
    public static FloatComplexVector Divide( FloatComplex s, FloatComplexVector v )
    {
      return s / v;
    }

    /// <summary>
    /// Divides vector by a second vector storing the result in a third vector.
    /// </summary>
    /// <param name="u">Vector to divide.</param>
    /// <param name="v">Vector to divide.</param>
    /// <param name="w">Vector to store the result.</param>
    /// <returns>See description.</returns>
    public static void Divide( FloatComplexVector u, FloatComplexVector v, FloatComplexVector w )
    {
      if ( u.numElements_ != v.numElements_
        || u.numElements_ != w.numElements_ )
      {
        throw new MismatchedSizeException(
          "Dividing a vector by another vector and" +
          " placing the result into a third",
          u.numElements_, v.numElements_, w.numElements_ );
      }

      DotNetBlas.Divide( u.Length, u.block_, u.stride_, v.block_, v.stride_,
        w.block_, w.stride_ );
    }

    /// <summary>
    /// Divides vector by float complex, storing the result in a second vector.
    /// </summary>
    /// <param name="u">Vector to divide.</param>
    /// <param name="s">Complex to divide by.</param>
    /// <param name="v">Vector to store the result.</param>
    /// <returns>See description.</returns>
    public static void Divide( FloatComplexVector u, FloatComplex s, FloatComplexVector v )
    {
      if ( u.numElements_ != v.numElements_ )
      {
        throw new MismatchedSizeException(
          "Dividing a vector by a complex number " +
          "and placing the result into a second vector",
          u.numElements_, v.numElements_ );
      }

      // Dividing by s is done as multiplying by 1 / s. The reciprocal is computed once for all
      // elements. For example, s = 2i gives 1 / s = -0.5i.
      DotNetBlas.Multiply( u.numElements_, ( 1.0f / s ), u.block_, u.stride_,
        v.block_, v.stride_ );
    }

    /// <summary>
    /// Divides float complex by vector storing the result in a second vector.
    /// </summary>
    /// <param name="s">Complex to divide by.</param>
    /// <param name="u">Vector to divide.</param>
    /// <param name="v">Vector to store the result.</param>
    /// <returns>See description.</returns>
    public static void Divide( FloatComplex s, FloatComplexVector u, FloatComplexVector v )
    {
      if ( u.numElements_ != v.numElements_ )
      {
        throw new MismatchedSizeException(
          "Dividing a complex number by a vector " +
          "and placing the result into a second vector",
          u.numElements_, v.numElements_ );
      }

      // A constant vector filled with s is divided element by element by u, which gives s / u[i]
      // in v.
      FloatComplexVector lop = new FloatComplexVector( u.numElements_, s );
      DotNetBlas.Divide( u.numElements_, lop.block_, lop.stride_, u.block_,
        u.stride_, v.block_, v.stride_ );
    }

    /// <summary>
    /// Implicitly converts <paramref name="v"/> of type <see cref="FloatVector"/> to
    /// <see cref="FloatComplexVector"/>.
    /// </summary>
    ///<returns>See description.</returns>
    public static implicit operator FloatComplexVector( FloatVector v )
    {
      // The conversion always allocates a new complex vector. Later changes to the source
      // FloatVector do not show in it.
      FloatComplexVector result = new FloatComplexVector( v.Length );
      for ( int i = 0; i < result.Length; ++i )
      {
        // Each real value is wrapped with the single-argument FloatComplex constructor.
        result[ i ] = new FloatComplex( v[ i ] );
      }
      return result;
    }

    /// <summary>
    /// Tests a <paramref name="v"/> and <paramref name="w"/> for equality.
    /// </summary>
    /// <returns>See description.</returns>
    public static bool operator ==( FloatComplexVector v,
      FloatComplexVector w )
    {
      // The call is dispatched on w so that a null v needs no special case, since Equals returns
      // false for null. When w is null the result is true only if v is null too.
      if ( (object) w != null )
      {
        return w.Equals( v );
      }
      else
      {
        return ( (object) v == null );
      }
    }

    /// <summary>
    /// Tests a <paramref name="v"/> and <paramref name="w"/> for inequality.
    /// </summary>
    /// <returns>See description.</returns>
    public static bool operator !=( FloatComplexVector v, FloatComplexVector w )
    {
      // Inequality is defined as the negation of ==, so the two operators can never disagree.
      return !( v == w );
    }

    /// <summary>
    /// Returns the negation of the given vector.
    /// </summary>
    /// <returns>See description.</returns>
    public static FloatComplexVector operator -( FloatComplexVector v )
    {
      // The result is contiguous, so negating a view never writes into the view's parent.
      FloatComplexVector result = new FloatComplexVector( v.numElements_ );
      DotNetBlas.Negate( v.numElements_, v.block_, v.stride_, result.block_, 
        result.stride_ );

      return result;
    }

    /// <summary>
    /// Add once vector to another.
    /// </summary>
    /// <param name="v">Vector to add.</param>
    /// <param name="w">Vector to add.</param>
    /// <returns>Result of vector addition.</returns>
    public static FloatComplexVector operator +( FloatComplexVector v, FloatComplexVector w )
    {
      if ( v.numElements_ != w.numElements_ )
      {
        throw new MismatchedSizeException(
          "Adding two vectors",
          v.numElements_,
          w.numElements_ );
      }

      // The result gets its own block, and neither operand is modified.
      FloatComplexVector result = new FloatComplexVector( v.numElements_ );
      DotNetBlas.Add( v.numElements_, v.block_, v.stride_, w.block_,
        w.stride_, result.block_, result.stride_ );

      return result;
    }

    /// <summary>
    /// Add a vector to a float complex.
    /// </summary>
    /// <param name="v">Vector to add.</param>
    /// <param name="s">Number to add.</param>
    /// <returns>Sum of vector and complex.</returns>
    public static FloatComplexVector operator +( FloatComplexVector v, FloatComplex s )
    {
      // The result starts as a vector filled with s, and v is added into it in place. No second
      // temporary is needed.
      FloatComplexVector result = new FloatComplexVector( v.Length, s );
      DotNetBlas.Add( result.Length, v.block_, v.stride_, result.block_,
        result.stride_ );

      return result;
    }

    /// <summary>
    /// Add a vector to a float complex.
    /// </summary>
    /// <param name="s">Number to add.</param>
    /// <param name="v">Vector to add.</param>
    /// <returns>Sum of vector and complex.</returns>
    public static FloatComplexVector operator +( FloatComplex s, FloatComplexVector v )
    {
      FloatComplexVector result = new FloatComplexVector( v.Length, s );
      DotNetBlas.Add( result.Length, v.block_, v.stride_, result.block_,
        result.stride_ );

      return result;
    }

    /// <summary>
    /// Subtract a vector from another vector.
    /// </summary>
    /// <param name="v">Vector to subtract.</param>
    /// <param name="w">Vector to subtract.</param>
    /// <returns>Result of vector subtraction.</returns>
    public static FloatComplexVector operator -( FloatComplexVector v, FloatComplexVector w )
    {
      if ( v.numElements_ != w.numElements_ )
      {
        throw new MismatchedSizeException(
          "Subtracting two vectors",
          v.numElements_,
          w.numElements_ );
      }

      FloatComplexVector result = new FloatComplexVector( v.numElements_ );
      DotNetBlas.Subtract( v.numElements_, v.block_, v.stride_, w.block_,
        w.stride_, result.block_, result.stride_ );

      return result;
    }

    /// <summary>
    /// Subtract a vector from a float complex.
    /// </summary>
    /// <param name="v">Vector to subtract.</param>
    /// <param name="s">Number to subtract.</param>
    /// <returns>Result of complex-vector subtraction.</returns>
    public static FloatComplexVector operator -( FloatComplexVector v, FloatComplex s )
    {
      // v - s is computed as a fill with -s and then an in-place add of v.
      FloatComplexVector result = new FloatComplexVector( v.numElements_, -s );
      DotNetBlas.Add( v.numElements_, v.block_, v.stride_, result.block_,
        result.stride_ );

      return result;
    }

    /// <summary>
    /// Subtract a vector from a float complex.
    /// </summary>
    /// <param name="s">Number to subtract.</param>
    /// <param name="v">Vector to subtract.</param>
    /// <returns>Result of complex-vector subtraction.</returns>
    public static FloatComplexVector operator -( FloatComplex s, FloatComplexVector v )
    {
      // The result starts filled with s, and v is subtracted from it in place, which gives s -
      // v[i].
      FloatComplexVector result = new FloatComplexVector( v.numElements_, s );
      DotNetBlas.Subtract( result.numElements_, result.block_, result.stride_,
        v.block_, v.stride_ );

      return result;
    }

    /// <summary>
    /// Multiply once vector to another.
    /// </summary>
    /// <param name="v">Vector to multiply.</param>
    /// <param name="w">Vector to multiply.</param>
    /// <returns>Product of vector and complex.</returns>
    public static FloatComplexVector operator *( FloatComplexVector v, FloatComplexVector w )
    {
      if ( v.numElements_ != w.numElements_ )
      {
        throw new MismatchedSizeException(
          "Multiplying two vectors",
          v.numElements_,
          w.numElements_ );
      }

      FloatComplexVector result = new FloatComplexVector( v.numElements_ );
      DotNetBlas.Multiply( v.numElements_, v.block_, v.stride_, w.block_,
        w.stride_, result.block_, result.stride_ );

      return result;
    }

    /// <summary>
    /// Multiply a vector to a float complex.
    /// </summary>
    /// <param name="v">Vector to multiply.</param>
    /// <param name="s">Number to multiply.</param>
    /// <returns>Product of vector and complex.</returns>
    public static FloatComplexVector operator *( FloatComplexVector v, FloatComplex s )
    {
      FloatComplexVector result = new FloatComplexVector( v.numElements_ );
      DotNetBlas.Multiply( v.numElements_, s, v.block_, v.stride_,
        result.block_, result.stride_ );

      return result;
    }

    /// <summary>
    /// Multiply a vector to a float complex.
    /// </summary>
    /// <param name="s">Number to multiply.</param>
    /// <param name="v">Vector to multiply.</param>
    /// <returns>Product of vector and complex.</returns>
    public static FloatComplexVector operator *( FloatComplex s, FloatComplexVector v )
    {
      FloatComplexVector result = new FloatComplexVector( v.numElements_ );
      DotNetBlas.Multiply( v.numElements_, s, v.block_, v.stride_,
        result.block_, result.stride_ );

      return result;
    }

    /// <summary>
    /// Divides one vector by another.
    /// </summary>
    /// <param name="v">Vector to divide.</param>
    /// <param name="w">Vector to divide.</param>
    /// <returns>Quotient of vector and complex.</returns>
    public static FloatComplexVector operator /( FloatComplexVector v, FloatComplexVector w )
    {
      if ( v.numElements_ != w.numElements_ )
      {
        throw new MismatchedSizeException(
          "Dividing two vectors",
          v.numElements_,
          w.numElements_ );
      }

      // Sizing by w is the same as sizing by v, because the check above requires equal lengths.
      FloatComplexVector result = new FloatComplexVector( w.numElements_ );
      DotNetBlas.Divide( v.numElements_, v.block_, v.stride_, w.block_,
        w.stride_, result.block_, result.stride_ );

      return result;
    }

    /// <summary>
    /// Divides a vector by a float complex.
    /// </summary>
    /// <param name="v">Vector to divide.</param>
    /// <param name="s">Number to divide.</param>
    /// <returns>Quotient of vector and complex.</returns>
    public static FloatComplexVector operator /( FloatComplexVector v, FloatComplex s )
    {
      FloatComplexVector result = new FloatComplexVector( v.numElements_ );
      // This uses the same reciprocal multiplication as the static Divide by a scalar.
      DotNetBlas.Multiply( v.numElements_, ( 1.0f / s ), v.block_, v.stride_,
        result.block_, result.stride_ );

      return result;
    }

    /// <summary>
    /// Divides a vector by a float complex.
    /// </summary>
    /// <param name="s">Number to divide.</param>
    /// <param name="v">Vector to divide.</param>
    /// <returns>Quotient of vector and complex.</returns>
    public static FloatComplexVector operator /( FloatComplex s, FloatComplexVector v )
    {
      // The result starts filled with s and is divided in place by v, which gives s / v[i].
      FloatComplexVector result = new FloatComplexVector( v.numElements_, s );
      DotNetBlas.Divide( v.numElements_, result.block_, result.stride_,
        v.block_, v.stride_ );

      return result;
    }

    #endregion

    /// <summary>
    /// Provides a float complex enumerator for a <see cref="FloatComplexVector" />
    /// object.
    /// </summary>
    /// 
    /// <remarks>
    /// The compiler and runtime make reference to this class internally (via
    /// explicit synchronous interface member implementation) so that
    /// C#'s foreach statement iterates over the vector as expected.
    /// </remarks>
    /// 
    /// <example>
    /// This example shows how C#'s foreach statement can be used because the
    /// compiler introduces references to <see cref="FloatComplexVector.FloatComplexVectorEnumerator" />.
    /// It also shows how or
    /// <see
    /// cref="FloatComplexVector.FloatComplexVectorEnumerator" /> can be
    /// used directly.
    /// 
    /// <code>
    /// FloatComplexVector x( 5, 3.0f ); 
    /// 
    /// // Using FloatComplexVector.FloatComplexVectorEnumerator by 
    /// // reference:
    /// FloatComplexVector.FloatComplexVectorEnumerator e = 
    ///   x.GetFloatComplexEnumerator();
    /// while ( e.MoveNext() )
    /// {     
    ///   Console.Write( e.Current );
    /// }
    /// 
    /// // Using FloatComplexVector.FloatComplexVectorEnumerator by value:
    /// foreach ( float complex d in x )
    /// {     
    ///   Console.Write( d);
    /// }      
    /// </code>
    /// </example>
    internal struct FloatComplexVectorEnumerator : IEnumerator, IFloatComplexEnumerator
    {
      /// <summary>
      /// This is a struct, so a copy of an enumerator carries its own index, and advancing the copy
      /// does not move the original.
      /// </summary>
      private FloatComplexVector vector_;

      private int index_;

      private const string INVALID_INDEX = "Use MoveNext before calling Current";

      /// <summary>
      /// Constructs an <see cref="FloatComplexVector.FloatComplexVectorEnumerator" />
      /// given a <see cref="FloatComplexVector" />.
      /// </summary>
      public FloatComplexVectorEnumerator( FloatComplexVector vector )
      {
        // The index starts before the first element, so Current throws until MoveNext has been
        // called.
        index_ = -1;
        vector_ = vector;
      }

      #region IFloatComplexEnumerator Properties


      /// <summary>
      /// The non-generic Current boxes the element returned by the typed Current.
      /// </summary>
      object System.Collections.IEnumerator.Current
      {
        get
        {
          return Current;
        }
      }

      /// <summary>
      /// Gets the current element in the enumeration.
      /// </summary>
      ///
      /// <value>The element at the current position of
      /// the enumeration.</value>
      ///
      /// <exception cref="System.InvalidOperationException">
      /// <see cref="Current" /> may not be accessed until <see
      /// cref="MoveNext()" /> has
      /// been called. 
      /// </exception> 
      ///
      /// <remarks>
      /// Repeated calls to <see cref="Current" /> return the same element
      /// until <see cref="MoveNext()" /> is called to
      /// advance the enumeration.
      /// </remarks>
      public FloatComplex Current
      {
        get
        {
          // Only a negative index is rejected here. Past the end, the vector's indexer raises
          // IndexOutOfRangeException.
          if ( index_ < 0 )
          {
            throw new InvalidOperationException( INVALID_INDEX );
          }
          // Elements are read through the indexer, so a strided view enumerates only its own
          // elements.
          return vector_[ index_ ];
        }
      }

      #endregion IFloatComplexEnumerator Properties

      #region IEnumerator Methods

      /// <summary>
      /// Advances the enumerator to the next element of this float complex vector. 
      /// </summary>
      ///
      /// <returns><see langword="true" />, if the enumerator was successfully advanced,
      /// <see langword="false" />, if the enumerator has passed the end of the
      /// complex float vector.</returns>
      public bool MoveNext()
      {
        // The index keeps rising on every call, even after the end has been reached. A later
        // Current call then fails in the indexer.
        ++index_;

        if ( index_ >= vector_.numElements_ )
        {
          return false;
        }
        else
        {
          return true;
        }
      }

      /// <summary>
      /// Sets the enumerator to its initial position, before the first element.
      /// </summary>
      public void Reset()
      {
        index_ = -1;
        vector_.current_ = 0;
      }

      #endregion IEnumerator Methods
    }
  }
}
