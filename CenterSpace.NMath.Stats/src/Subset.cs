using System;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// An ordered list of row or column indices used to pick parts of data frames, columns
  /// and arrays.
  /// </summary>
  [Serializable]
  public class Subset : ICloneable
  {
    /// <summary>
    /// Constructs the subset 0, 1, ..., n - 1. The indices may be set afterwards.
    /// </summary>
    public Subset( int n )
    {
      indices_ = new int[n];
      for ( int i = 0; i < n; i++ )
        indices_[i] = i;
    }

    /// <summary>
    /// Constructs a subset holding the given indices, in the given order.
    /// </summary>
    public Subset( int[] indices )
    {
      indices_ = (int[])indices.Clone();
    }

    /// <summary>
    /// Constructs a subset holding the positions at which <paramref name="mask"/> is true.
    /// </summary>
    public Subset( bool[] mask )
    {
      int count = 0;
      for ( int i = 0; i < mask.Length; i++ )
        if ( mask[i] ) count++;
      indices_ = new int[count];
      count = 0;
      for ( int i = 0; i < mask.Length; i++ )
        if ( mask[i] ) indices_[count++] = i;
    }

    /// <summary>
    /// The number of indices in the subset.
    /// </summary>
    public int Length
    {
      get { return indices_.Length; }
    }

    /// <summary>
    /// The indices of the subset.
    /// </summary>
    public int[] Indices
    {
      get { return indices_; }
    }

    /// <summary>
    /// Gets or sets the index at the given position.
    /// </summary>
    public int this[int position]
    {
      get { return indices_[position]; }
      set { indices_[position] = value; }
    }

    /// <summary>
    /// Returns a new subset without the entry at the given position.
    /// </summary>
    public Subset Remove( int position )
    {
      int[] remaining = new int[indices_.Length - 1];
      Array.Copy( indices_, 0, remaining, 0, position );
      Array.Copy( indices_, position + 1, remaining, position, indices_.Length - position - 1 );
      return new Subset( remaining );
    }

    /// <summary>
    /// Deep copy of this subset.
    /// </summary>
    public object Clone()
    {
      return new Subset( indices_ );
    }

    /// <summary>
    /// Returns one subset per level of the factor: element i holds, in order, the positions
    /// whose data value is level i.
    /// </summary>
    public static Subset[] GetGroupings( Factor factor )
    {
      int[] data = factor.Data;
      Subset[] groups = new Subset[factor.NumberOfLevels];
      for ( int level = 0; level < groups.Length; level++ )
      {
        bool[] mask = new bool[data.Length];
        for ( int i = 0; i < data.Length; i++ )
          mask[i] = ( data[i] == level );
        groups[level] = new Subset( mask );
      }
      return groups;
    }

    /// <summary>
    /// Returns the cells of two crossed factors: element [k, j] holds, in order, the positions
    /// with level k of <paramref name="factorA"/> and level j of <paramref name="factorB"/>.
    /// </summary>
    public static Subset[,] GetGroupings( Factor factorA, Factor factorB )
    {
      int[] a = factorA.Data;
      int[] b = factorB.Data;
      Subset[,] groups = new Subset[factorA.NumberOfLevels, factorB.NumberOfLevels];
      for ( int k = 0; k < factorA.NumberOfLevels; k++ )
      {
        for ( int j = 0; j < factorB.NumberOfLevels; j++ )
        {
          bool[] mask = new bool[a.Length];
          for ( int i = 0; i < a.Length; i++ )
            mask[i] = ( a[i] == k && b[i] == j );
          groups[k, j] = new Subset( mask );
        }
      }
      return groups;
    }

    private int[] indices_;
  }
}
