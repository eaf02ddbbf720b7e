using System;
using System.Collections;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// A set of non-negative integers, ordered increasingly.
  /// </summary>
  /// <remarks>
  /// <para>
  /// Implemented as a BitArray of non-negative integers.
  /// The bits which are 1-set reprepresent the elements of the set.
  /// It is used in several places wherever non-missing data is selected
  /// from a column containing missing values.
  /// The BitArray only works very easily with non-negative integers.
  /// </para>
  /// </remarks>
  /// <exception cref="System.ArgumentOutOfRangeException">
  /// <para><paramref name="maxIndex"/> is negative.
  /// </para>
  /// </exception>
  internal class IndexSet
  {
    internal IndexSet( int maxIndex )
    {
      // The capacity is fixed here, and valid members are 0 through maxIndex - 1. A negative
      // maxIndex makes BitArray throw.
      bArray = new BitArray( maxIndex );
      count = 0;
    }

    /// <summary>
    /// Clears existing contents of the set.
    /// </summary>
    internal void Clear()
    {
      count = 0;
      bArray.SetAll( false );
    }

    /// <summary>
    /// The maximum number of elements this set can store.
    /// </summary>
    internal int Capacity { get { return bArray.Length; } }

    /// <summary>
    /// The number of elements actually in the set.
    /// </summary>
    internal int Count { get { return count; } }

    /// <summary>
    /// Query if <paramref name="index"/> is in the set.
    /// </summary>
    internal bool Contains( int index )
    {
      // Indexes outside the capacity throw rather than returning false.
      return bArray[index];
    }

    /// <summary>
    /// Add the integer <paramref name="index"/> to the set.
    /// </summary>
    /// <exception cref="System.ArgumentOutOfRangeException">
    /// <paramref name="index"/> exceeds <see cref="Capacity"/>.
    /// </exception>
    internal void Add( int index )
    {
      // count changes only when the bit actually flips, so adding a member twice or removing an
      // absent one keeps count accurate.
      if ( !bArray[index] ) count++;
      bArray[index] = true;
    }

    /// <summary>
    /// Take <paramref name="index"/> out of the set.
    /// </summary>
    internal void Remove( int index )
    {
      if ( bArray[index] ) count--;
      bArray[index] = false;
    }

    /// <summary>
    /// Create an <see langword="int"/>[] containing the elements of the set.
    /// </summary>
    internal int[] ToArray()
    {
      // The array has exactly count slots and is filled by an ascending scan, so the result is
      // sorted.
      int[] result = new int[ count ];
      int j = 0;

      for ( int i = 0; i < bArray.Length; i++ )
      {
        if ( bArray[i] ) result[j++] = i;
      }

      return result;
    }

    BitArray bArray;
    int count;
  }
}
