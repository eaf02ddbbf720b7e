using System;
using System.Security.Permissions;

using CenterSpace.NMath.Kernel;

namespace CenterSpace.NMath.Core 
{
  /// <summary>
  /// A one-dimensional subset of elements from an array.  This is similar to
  /// an range in Matlab.  For example, the Slice(0,5,2) corresponds to the
  /// Matlab range 0:2:9.  
  /// </summary>
  /// <remarks>
  /// There are three sets of member functions for computing the end point of
  /// a <c>Slice</c>. The default set returns an ending point <c>ep</c> such that
  /// <c>start+(numElements-1)*strid == ep</c>. If this alternate representation is 
  /// desired, then use one of the set methods that takes a <c>Position</c>. There are two versions
  /// of these functions: arrays that we know the size apriori use the version of these functions that
  /// takes an integer length. For arrays whose length we don't know, like vectors and matrices, we use
  /// the version of these functions that doesn't take a length and use the functions for explicitly
  /// determining actual length when we need it.
  /// </remarks>
  [Serializable]
  public class Slice : ICloneable
  {
    #region Static Methods

    /// <summary>
    /// Create a Slice containing all the elements of some range.
    /// </summary>
    public static Slice All
    {
      get {
        // All uses start 0, end -1 and count -1 as markers for "whole array, length unknown".
        // Length(len) and Begin(len) turn these into real values.
        Slice s = new Slice();
        s.start_ = 0;
        s.end_ = -1;
        s.numElements_ = -1;
        s.stride_ = 1;
        return s;
      }
    }

    #endregion

    #region Constructors

    /// <summary>
    /// Construct a <c>Slice</c> that contains all of the desired
    /// elements.  The elements are assumed to be contiguous.
    /// </summary>
    /// <param name="start">The index of the first element.</param>
    /// <param name="numElements">
    /// The number of elements in the range.
    /// </param>
    public Slice( int start, int numElements ) : this( start, numElements, DEFAULT_STRIDE) {}

    /// <summary>
    /// Construct a <c>Slice</c> that contains all of the desired
    /// elements.  
    /// </summary>
    /// <param name="start">The index of the first element.</param>
    /// <param name="numElements">The number of elements in the slice.</param>
    /// <param name="stride">The stride between elements.</param>
    public Slice( int start, int numElements, int stride )
    {
      this.Set(start, numElements, stride);
    }

    /// <summary>
    /// Hidden constructor for internal use.
    /// </summary>
    protected Slice()
    { }

    #endregion

    #region Public Properties

    /// <summary>
    /// Gets the slice's starting index in the array.
    /// </summary>
    public int Start
    {
      get {return this.start_;}
    }

    /// <summary>
    /// Gets the slice's ending npointindex.  Bear in mind that
    /// the last position in the array might not be in the slice, if
    /// the stride is greater than 1.
    /// </summary>
    public int End
    {
      get {return this.end_;}
    }

    /// <summary>
    /// Gets the slice's number of elements.  
    /// </summary>
    public int NumElements
    {
      get {return this.numElements_;}
    }

    /// <summary>
    /// Gets the slice's stride.
    /// </summary>
    public int Stride
    {
      get {return this.stride_;}
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Copies a Slice.
    /// </summary>
    /// <returns>
    /// A deep copy of a Slice.
    /// </returns>
    public virtual object Clone()
    {
      // The fields are copied directly, so position-based slices keep their marker values.
      Slice s = new Slice();
      s.start_ = this.start_;
      s.end_ = this.end_;
      s.numElements_ = this.numElements_;
      s.stride_ = this.stride_;
      return s;
    }

    /// <summary>
    /// Length of the Slice supplying one of the len functions.
    /// </summary>
    /// <param name="len">the value of size of the Slice, as determined by InnerArray.Length.</param>
    /// <returns>the current length of the Slice.</returns>
    public virtual int Length( int len ) {
        // A len of 0 or less returns the stored count, which is -1 for position-based slices.
        int retLen = -1; // -1 is the error signal
        if ( len <= 0 ) // then we don't know the length, so use the stored value
            retLen = numElements_;
        else {
            // we need to determine the proper value for actual length even though these are apriori defined lengths
            switch ( start_ ) {
            case 0:
                switch( end_ ) {
                case 0:
                    retLen = 1;
                    break;
                case -2:
                    // This runs from the start to the middle. For len 9 and stride 2, the middle
                    // is 4 and the result is 4/2+1 = 3 elements: 0, 2 and 4.
                    retLen = ( ( ( ( len + 1 ) / 2 ) - 1 ) / stride_ ) + 1;
                    break;
                case -1:
                    // This runs over the whole array. For len 10 and stride 3, the result is 9/3+1
                    // = 4 elements: 0, 3, 6 and 9.
                    retLen = ( ( len - 1 ) / stride_ ) + 1;
                    break;
                default:
                    retLen = numElements_;
                    break;
                }
                break;
            case -2:
                switch( end_ ) {
                case 0:
                    // This runs from the start to the middle with a negative stride, so the stride
                    // is negated to count the steps.
                    retLen = ( ( ( ( len + 1 ) / 2 ) - 1 ) / ( -stride_ ) ) + 1;
                    break;
                case -2:
                    retLen = 1;
                    break;
                case -1:
                    // This runs from the middle to the end. For len 6 and stride 1, 6-3 = 3 steps
                    // plus 1 gives 4 elements: 2, 3, 4 and 5.
                    retLen = ( ( len - ( ( len + 1 ) / 2 ) ) / stride_ ) + 1;
                    break;
                default:
                    // If the explicit end lies on the wrong side of the middle for the stride's
                    // sign, the length stays at -1.
                    int middle = ( ( ( len + 1 ) / 2 ) - 1 );
                    if ( ( stride_ > 0 && end_ >= middle ) || ( stride_ < 0 && end_ <= middle ) )
                        retLen = ( ( end_ - middle ) / stride_ ) + 1;
                    break;
                }
                break;
            case -1:
                switch( end_ ) {
                case 0:
                    // This runs from the end back to the start. For len 10 and stride -3, the
                    // result is 9/3+1 = 4 elements: 9, 6, 3 and 0.
                    retLen = ( ( len - 1 ) / ( -stride_ ) ) + 1;
                    break;
                case -2:
                    retLen = ( ( len - ( ( len + 1 ) / 2 ) ) / ( -stride_ ) ) + 1;
                    break;
                case -1:
                    retLen = 1;
                    break;
                default:
                    if ( stride_ < 0 )
                        retLen = ( ( len - 1 - end_ ) / ( -stride_ ) ) + 1;
                    else
                        retLen = 1;
                    break;
                }
                break;
            default:
                switch( end_ ) {
                case 0:
                    retLen = numElements_;
                    break;
                case -2:
                    // An explicit start that lies past the middle in the stride's direction leaves
                    // the length at -1.
                    int middle = ( ( ( len + 1 ) / 2 ) - 1 );
                    if ( ( stride_ > 0 && middle >= start_ ) || ( stride_ < 0 && middle <= start_ ) )
                        retLen = ( ( middle - start_ ) / stride_ ) + 1;
                    break;
                case -1:
                    if ( stride_ > 0 ) {
                        // A start at or beyond len leaves the length at -1.
                        if ( len > start_ )
                            retLen = ( ( len - start_ - 1 ) / stride_ ) + 1;
                    }
                    else
                        retLen = ( start_ / ( -stride_ ) ) + 1;
                    break;                
                default:
                    retLen = numElements_;
                    break;
                }
                break;
            }
        }
        return retLen;
    }

    /// <summary>
    /// First element of the Slice supplying one of the len functions.
    /// </summary>
    /// <param name="len">the value of size of the Slice, as determined by InnerArray.Length.</param>
    /// <returns>the first element of the Slice.</returns>
    public virtual int Begin( int len ) {
        // Explicit start indices are returned unchanged. Only the 0, -2 and -1 markers depend on
        // len.
        int retFirst = start_;
        switch( start_ ) {
        case 0:
            retFirst = 0;
            break;
        case -2:
            retFirst = ( ( len + 1 ) / 2 ) - 1;
            break;
        case -1:
            retFirst = len - 1;
        break;
        default:
            break;
        }
        return retFirst;
   }
	
   /// <summary>
    /// Set the endpoints of a Slice with a given start point, number of elements and stride.
    /// </summary>
    /// <param name="start">the value for the first element.</param>
    /// <param name="numElements">the total number of elements in the Slice.</param>
    /// <param name="stride">the spacing between elements in the Slice.</param>
    public virtual void Set( int start, int numElements, int stride )
    {
      // Start and count are checked before any field changes, so a rejected call leaves the slice
      // as it was.
      if( start < 0 )
        throw new InvalidArgumentException( "Start value of " + start +
          " is invalid.  It must be a non-negative integer" );
      if( numElements <= 0 )
        throw new InvalidArgumentException( "Number of elements was " + numElements +
          ".  It must be a positive number" );
      if( stride == 0 )
          throw new InvalidArgumentException( "Stride cannot be zero." );
      // The last index is start+(count-1)·stride. For example, Slice(0,5,2) ends at 8, and
      // Slice(8,5,-2) ends at 0. A negative stride is allowed only while the last index stays at 0
      // or above.
      int end = start + (numElements - 1) * stride;
      if( end < 0 )
          throw new InvalidArgumentException( "Start of " + start + ", numElements of " +
            numElements + " and stride of " + stride +
            " would result in a negative ending point." );
      start_ = start;
      numElements_ = numElements;
      stride_ = stride;
      end_ = end;
    }

    /// <summary>
    /// Set one of the Slice endpoints using a Position constant.  The other endpoint is
    /// specified as the resulting endpoint using a given number of elements and stride.
    /// </summary>
    /// <param name="start">the value for the first element.</param>
    /// <param name="position">a Position constant indicating the relative position 
    /// for the end of the Slice.</param>
    /// <param name="stride">the spacing of the elements of the Slice.</param>
    public void Set( int start, Position position, int stride )
    {
      if( start < 0 )
        throw new InvalidArgumentException( "Start value of " + start +
          " is invalid.  It must be a non-negative integer" );
      if( stride == 0 )
          throw new InvalidArgumentException( "Stride cannot be zero." );

      switch( position ) {
      case Position.Start:
        if( stride > 0 && start > 0 )
          throw new InvalidArgumentException( "Stride of " + stride + 
            " is invalid.  Start is greater than end so stride must be negative." );
        // This runs back to the first element, so the stride must be negative unless start is 0.
        // For start 6 and stride -2, the result is 6/2+1 = 4 elements: 6, 4, 2 and 0.
        end_ = (int)Position.Start;
        numElements_ = ( -start / stride ) + 1;
        break;
      case Position.MidPoint:
        end_ = (int)Position.MidPoint;
        // The count takes the marker value and is resolved later by Length(len).
        numElements_ = end_;
        break;
      default:
        if( stride < 0 )
            throw new InvalidArgumentException( "Stride of " + stride + 
             " is invalid.  Start is less than end so stride must be positive." );
        end_ = (int)Position.End;            
        numElements_ = end_;
        break;
      }
      start_ = start;
      stride_ = stride;
    }
		
    /// <summary>
    /// Set one of the Slice endpoints using a Position constant.  The other endpoint is
    /// specified as the resulting endpoint using a given number of elements and stride.
    /// </summary>
    /// <param name="position">a Position constant indicating the relative position 
    /// for the start of the Slice.</param>
    /// <param name="end">the value for the last element.</param>
    /// <param name="stride">the spacing of the elements of the Slice.</param>
    public void Set( Position position, int end, int stride )
    {
      if( end < 0 )
        throw new InvalidArgumentException( "End value of " + end +
          " is invalid.  It must be a non-negative integer" );
      if( stride == 0 )
          throw new InvalidArgumentException( "Stride cannot be zero." );

      switch( position ) {
      case Position.Start:
        // An explicit slice from 0 up to end. The fields are set here, not through the virtual
        // Set(int, int, int), which Range overrides to take an end index.
        if( stride < 0 && end > 0 )
          throw new InvalidArgumentException( "Stride of " + stride +
            " is invalid.  Start is less than end so stride must be positive." );
        start_ = 0;
        numElements_ = ( end / stride ) + 1;
        end_ = ( numElements_ - 1 ) * stride;
        break;
      case Position.MidPoint:
        start_ = (int)Position.MidPoint;
        end_ = end;
        numElements_ = start_;
        break;
      default:
        if( stride > 0 )
          throw new InvalidArgumentException( "Stride of " + stride + " is invalid.  Must be negative." );
        start_ = (int)Position.End;
        end_ = end;
        numElements_ = start_;
        break;
      }
      stride_ = stride;
    }

    /// <summary>
    /// Sets the endpoints of the Slice using Position constants to denote relative positions and
    /// a given stride.
    /// </summary>
    /// <param name="position1">a Position constant indicating the relative position 
    /// for the start of the Slice.</param>
    /// <param name="position2">a Position constant indicating the relative position 
    /// for the end of the Slice.</param>
    /// <param name="stride">the spacing of the elements of the Slice.</param>
    public void Set( Position position1, Position position2, int stride )
    {
      if( stride == 0 )
          throw new InvalidArgumentException( "Stride cannot be zero." );
      switch( position1 ) {
      case Position.Start:
        this.Set( 0, position2, stride );
        break;
      case Position.End:
        switch( position2 ) {
        case Position.Start:
          if( stride > 0 )
            throw new InvalidArgumentException( "Stride of " + stride + " is invalid for a range from end to start." );
          start_ = (int)Position.End;
          end_ = (int)Position.Start;
          break;
        case Position.MidPoint:
          if( stride > 0 )
            throw new InvalidArgumentException( "Stride of " + stride + " is invalid for a range from end to middle." );
	      start_ = (int)Position.End;
          end_ = (int)Position.MidPoint;
          break;
        default: // Position.End
          start_ = (int)Position.End;
          end_ = (int)Position.End;
          break;
        }
        break;
      default: // Position.MidPoint
        switch( position2 ) {
        case Position.Start:
          if( stride > 0 )
            throw new InvalidArgumentException( "Stride of " + stride + " is invalid for a range from middle to start." );
          start_ = (int)Position.MidPoint;
          end_ = (int)Position.Start;
          break;
        case Position.End:
          if( stride < 0 )
            throw new InvalidArgumentException( "Stride of " + stride + " is invalid for a range from start to end." );
          start_ = (int)Position.MidPoint;
          end_ = (int)Position.End;
          break;
        default: // Position.MidPoint
          start_ = (int)Position.MidPoint;
          end_ = (int)Position.MidPoint;
          break;
        }
        break;
      }
      stride_ = stride;
      // The count depends on the array length, so Length(len) computes it on demand.
      numElements_ = -1; // Delay calculation of number of Elements until the data size is know.
    }
    #endregion

		#region Protected Fields
    /// <summary>
    /// The starting index of the slice.
    /// </summary>
    protected int start_;

    /// <summary>
    /// The ending index of the slice.
    /// </summary>
    protected int end_;

    /// <summary>
    /// The number of elements in the slice.
    /// </summary>
    protected int numElements_ = -1;

    /// <summary>
    /// The stride in the slice.
    /// </summary>
    protected int stride_ = DEFAULT_STRIDE;
		#endregion

		#region Private Constants

    private const string StartName = "Start";
    private const string EndName = "End";
    private const string StrideName = "Stride";
    private const string ElementsName = "Elements";
		#endregion

    #region Private Static Constants
    protected static int DEFAULT_STRIDE = 1;
    #endregion
  } // Slice
} // namespace CenterSpace.NMath.Core
