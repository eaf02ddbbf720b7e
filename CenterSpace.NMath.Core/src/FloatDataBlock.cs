using System;

namespace CenterSpace.NMath.Core
{
  //---------------------------------------------------------------------------

  /// <summary>Contiguous storage of float values shared by vectors and
  /// matrices.</summary>
  ///
  /// <remarks>
  /// <para>A <c>FloatDataBlock</c> is a view on a float array that starts at
  /// <c>Offset</c>. The indexer is relative to the offset, so
  /// <c>block[i]</c> is <c>Data[Offset + i]</c>. Several blocks may share
  /// one array; writing through one is seen by the others.</para>
  /// </remarks>
  [ Serializable ]
  public class FloatDataBlock
  {
    #region Private members

    private float[] data_;
    private int offset_;

    #endregion

    #region Constructors

    /// <summary>Creates a block of the given length, with all elements
    /// zero.</summary>
    public FloatDataBlock( int length )
    {
      data_ = new float[ length ];
      offset_ = 0;
    }

    /// <summary>Creates a block that views the given array, starting at
    /// <paramref name="offset"/>. The array is not copied.</summary>
    public FloatDataBlock( float[] data, int offset )
    {
      data_ = data;
      offset_ = offset;
    }

    #endregion

    #region Properties

    /// <summary>Gets the underlying array.</summary>
    public float[] Data
    {
      get { return data_; }
    }

    /// <summary>Gets the position in <c>Data</c> of element 0.</summary>
    public int Offset
    {
      get { return offset_; }
    }

    /// <summary>Gets the number of elements from <c>Offset</c> to the end
    /// of the underlying array.</summary>
    public int Length
    {
      get { return data_.Length - offset_; }
    }

    /// <summary>Gets/sets the element at <c>Data[Offset + i]</c>.</summary>
    public float this[ int i ]
    {
      get { return data_[ offset_ + i ]; }
      set { data_[ offset_ + i ] = value; }
    }

    #endregion
  }
}
