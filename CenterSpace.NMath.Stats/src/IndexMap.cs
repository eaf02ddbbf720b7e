using System;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
  // This is a helper class used to keep track of a reordering
  // of samples.  If no reordering is made, the map contains
  // an array of ints 0-N.

  class IndexMap
  {
    #region Instance Variables (2) 

    private IndexMap indexMap_;
    private int[] map_;

    #endregion Instance Variables 
    #region Constructors (2) 

    internal IndexMap( int length )
    {
      // With this constructor indexMap_ stays null, so the indexer returns i itself. map_ is read
      // only by Debug.
      map_ = new int[ length ];
      for ( int i = 0; i < length; i++ )
        map_[ i ] = i;
    }

    public IndexMap( IndexMap map, int[] order )
    {
      indexMap_ = map;
      map_ = order;
    }
    #endregion Constructors 

    #region Indexers (1) 

    public int this[ int i ]
    {
      get
      {
        if ( indexMap_ == null )
          return i;

        // This resolves through the chain: with order {2,0,1} over a base map, this[0] is the base
        // map's entry 2.
        return indexMap_[ map_[ i ] ];
      }
    }
    #endregion Indexers 

    #region Methods (1) 

    public string Debug()
    {
      System.Text.StringBuilder sb = new System.Text.StringBuilder();
      for ( int i = 0; i < map_.Length; i++ )
      {
        sb.Append( map_[ i ] );
        sb.Append( "," );
      }
      // This drops the trailing comma, so map_ needs at least one entry; on an empty builder
      // Remove throws.
      sb.Remove( sb.Length - 1, 1 );
      if ( indexMap_ != null )
      {
        sb.Append( " ==> " );
        sb.Append( indexMap_.Debug() );
      }

      return sb.ToString();
    }
    #endregion Methods 
  }
}
