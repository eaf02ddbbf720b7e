using System;

namespace CenterSpace.NMath.Core {
  /// <summary>
  /// Represents a range for vector and matrix indexing.
  /// </summary>
  /// 
  /// <remarks>
  /// <para>
  /// The first integer is the starting index (0-based), the
  /// second integer is the ending index, and the third integer
  /// is the stride (like C++ STL's valarray).
  /// If the third is not supplied, it defaults to 1.
  /// </para>
  /// 
  /// <para>
  /// A <see cref="Range"/> is a selection comprised of a set
  /// of regularly spaced indices.
  /// </para>
  /// 
  /// <para>
  /// The strider leads to the natural construction of "downsampling" of a matrix
  /// such as rho[new Range(0, Position.MidPoint, 2), Range.All].
  /// </para>
  ///
  /// <para>
  /// Note that a negative stride can be used to traverse indices in
  /// decreasing order, e.g., <c>new Range(1, 0, -1)</c> selects index 1, then index 0.
  /// </para>
  /// </remarks>
  [Serializable]
  public class Range : Slice {
    /// <summary>
    /// Constructs a Range from <c>start</c> to <c>end</c> with
    /// a default stride of 1.  <c>start</c> must be a non-negative integer.
    /// </summary>
    /// <param name="start">
    /// The index at which the range starts.  Must be a non-negative
    /// integer.
    /// </param>
    /// <param name="end">
    /// The index at which the range ends.  Must be a non-negative
    /// integer.
    /// </param>
    public Range( int start, int end )
      : this(start, end, DEFAULT_STRIDE) {}

    /// <summary>
    /// Constructs a Range from <c>start</c> to <c>end</c>
    /// with a default stride of <c>stride</c>.  
    /// </summary>
    /// <param name="start">
    /// The index at which the range starts.  Must be
    /// a non-negative integer.
    /// </param>
    /// <param name="end">
    /// The index at which the range ends.  Must be
    /// a non-negative integer.
    /// </param>
    /// <param name="stride">
    /// The stride of the range. Must be non-zero.  Must be negative if the
    /// start is greater than the end.
    /// </param>
    public Range( int start, int end, int stride ) {
      // All argument checks happen in Set, which throws InvalidArgumentException for a bad start,
      // end or stride.
      Set(start, end, stride);
    }

    /// <summary>
    /// Constructs a Range from <c>start</c> to the indicated
    /// <see cref="Position"/> <c>position</c>
    /// with a default stride of 1.
    /// </summary>
    /// <param name="start">
    /// The index at which the range starts.
    /// Must be a non-negative integer.
    /// </param>
    /// <param name="position">
    /// The <see cref="Position"/> at which the range ends.
    /// </param>
    public Range( int start, Position position )
      : this(start, position, DEFAULT_STRIDE) {}

    /// <summary>
    /// Constructs a Range from <c>start</c> to
    /// the indicated <see cref="Position"/> with
    /// a stride of <c>stride</c>.
    /// </summary>
    /// <param name="start">
    /// The index at which the range starts.
    /// Must be a non-negative integer.
    /// </param>
    /// <param name="position">
    /// The <see cref="Position"/> at which the range ends.
    /// </param>
    /// <param name="stride">
    /// The stride of the range. Must be non-zero.  Must be negative if the
    /// start is greater than the <see cref="Position"/>.
    /// </param>
    public Range( int start, Position position, int stride ) {
      // Delegates to the Position overload of Set.
      Set(start, position, stride);
    }

    /// <summary>
    /// Constructs a Range from
    /// the beginning <see cref="Position"/> <c>position1</c> 
    /// and the ending <see cref="Position"/> <c>position2</c>
    /// with a default stride of 1.
    /// </summary>
    /// <param name="position1">
    /// The <see cref="Position"/> at which the range begins.
    /// </param>
    /// <param name="position2">
    /// The <see cref="Position"/> at which the range ends.
    /// </param>
    public Range( Position position1, Position position2 ) {
      // The three pairs listed below get stride -1. Any other pair, including two equal positions,
      // keeps stride 1.
      int stride = DEFAULT_STRIDE;
      if( (position1 == Position.MidPoint) && (position2 == Position.Start)
        || (position1 == Position.End) && (position2 == Position.MidPoint)
        || (position1 == Position.End) && (position2 == Position.Start) )
        stride = -1;

      Set(position1, position2, stride);
    }

    /// <summary>
    /// Constructs a Range from the beginning <see cref="Position"/> <c>position1</c> 
    /// and the ending <see cref="Position"/> <c>position2</c>
    /// with a stride of <c>stride</c>.
    /// </summary>
    /// <param name="position1">
    /// The <see cref="Position"/> at which the range begins.
    /// </param>
    /// <param name="position2">
    /// The <see cref="Position"/> at which the range ends.
    /// </param>
    /// <param name="stride">
    /// The stride of the range. Must be non-zero.  Must be negative if <c>position1</c>
    /// is greater than <c>position2</c>.
    /// </param>
    public Range( Position position1, Position position2, int stride ) {
      Set(position1, position2, stride);
    }

    /// <summary>
    /// Used only by Clone, which sets every field directly.
    /// </summary>
    private Range() { }

    /// <summary>
    /// Hides Slice.All with a Range from 0 to Position.End. Every call returns a new instance.
    /// </summary>
    new static public Range All {
      get {
        return new Range(0, Position.End);
      }
    }

    /// <summary>
    /// Copies the fields directly, so Set's checks are not rerun on the copy.
    /// </summary>
    override public Object Clone() {
      Range r = new Range();
      r.start_ = start_;
      r.end_ = end_;
      r.numElements_ = numElements_;
      r.stride_ = stride_;
      return r;
    }

    public override void Set( int start, int end, int stride ) {
      // Stride zero is rejected here, before it can reach the division that computes the element
      // count.
      if( start < 0 )
        throw new InvalidArgumentException("Start value of " + start +
          " is invalid.  It must be a non-negative integer");

      if( stride == 0 )
        throw new InvalidArgumentException
          ("Stride cannot be zero.");

      if( end < 0 )
        throw new InvalidArgumentException("End value of " + end
          + " is invalid.  It must be a non-negative value integer");

      // The sign of the stride must match the direction from start to end. When start equals end,
      // any nonzero stride is accepted and gives one element.
      if( (start < end && stride < 0) || (start > end && stride > 0) ) {
        throw new InvalidArgumentException
          ("Start is " + start + " and end is " + end +
            ".  This is not valid for a stride of " + stride + ".");
      }

      start_ = start;
      end_ = end;
      stride_ = stride;
      // Integer division truncates toward zero, so an end off the stride grid is not included.
      // Start 0, end 9, stride 2 gives 9/2 + 1 = 5 elements: 0, 2, 4, 6, 8. Start 5, end 0, stride
      // -2 gives 2 + 1 = 3 elements: 5, 3, 1. Both bounds are non-negative, so end - start cannot
      // overflow.
      numElements_ = (end_ - start_) / stride_ + 1;
    }
  }
}
