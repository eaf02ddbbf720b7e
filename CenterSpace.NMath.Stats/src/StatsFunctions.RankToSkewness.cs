using System;
using System.Collections;

using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// Commonly used statistics functions.
  /// </summary>
  public partial class StatsFunctions : NMathFunctions
  {
    //---------------------------------------------------------------
    /// <summary>
    /// Returns the rank of a specified value within an array.
    /// </summary>
    /// <param name="data">The array in which to search.</param>
    /// <param name="val">The value to search for.</param>
    /// <param name="order">The order (ascending/descending) of the array.</param>
    /// <returns>The rank of the the value.</returns>
    public static int Rank( IDFColumn data,
                            double val,
                            SortingType order )
    {
      //---- Search data column type ----//
      if ( data is DFNumericColumn )
      {
        if ( order == SortingType.Descending )
        {
          // The search expects data sorted in the requested direction, so the column is passed
          // through Sort before searching. Both bounds are 0-based, and the rank returned is
          // 1-based.
          return DescendingRankSearch( (DFNumericColumn) Sort( data, SortingType.Descending ),
                                       0, data.Count-1, val );
        }
        else
        {
          return AscendingRankSearch( (DFNumericColumn) Sort( data, SortingType.Ascending ),
                                      0, data.Count-1, val );
        }
      }
      else if ( data is DFIntColumn )
      {
        // Integer columns follow the same path as numeric columns. val stays a double, so
        // comparisons promote the stored ints.
        if ( order == SortingType.Descending )
        {
          return DescendingRankSearch( (DFIntColumn) Sort( data, SortingType.Descending ),
                                       0, data.Count-1, val );
        }
        else
        {
          return AscendingRankSearch( (DFIntColumn) Sort( data, SortingType.Ascending ),
                                      0, data.Count-1, val );
        }
      }

      //---- For generic columns, default to Double ----//

      double[] dataDouble = new double[ data.Count ];

      // Try to convert to Double.  If that fails, report a conversion error.
      try
      {
        // Generic columns are converted element by element up front. The first value that cannot
        // become a double stops the loop.
        for ( int i = 0; i < dataDouble.Length; i++ )
        {
          dataDouble[i] = ConvertToDouble( data[i] );
        }
        // Once converted, ranking is delegated to the double[] overload with the same order.
        return Rank( dataDouble, val, order );
      }
      catch ( FormatException exc )
      {
        // Conversion failures are rewrapped so that callers see a Rank-specific error and not a
        // bare FormatException.
        throw new NMathFormatConvertException( "Rank", DOUBLE, exc );
      }
    }

    private static int DescendingRankSearch( DoubleVector data,
                                                   int lower,
                                                   int upper,
                                                double val )
    {
      // This binary search works over a range sorted in descending order and returns a 1-based
      // rank. It stops when the range has narrowed to two adjacent positions. The first call
      // passes 0 and Count-1; a range of one element, or none, is settled before it.
      if ( upper < lower+1 )
      {
        return ( upper < lower || val >= data[lower] ) ? lower+1 : lower+2;
      }
      if ( upper == lower+1 )
      {
        // A value at or above data[lower] ranks at lower's position. Ties therefore take the
        // earliest of the equal positions.
        if ( val >= data[lower] )
        {
          return lower+1;
        }
        else if ( val < data[upper] )
        {
          // A value below data[upper] goes after upper, which gives rank upper+2. This lets a
          // value smaller than every element rank as Count+1.
          return upper+2;
        }
        else
        {
          return upper+1;
        }
      }

      int index = (lower+upper)/2;

      // The midpoint stays inside the next range on both sides, so the range shrinks until upper
      // == lower+1 and never becomes empty.
      if ( val >= data[index] )
      {
        return DescendingRankSearch( data, lower, index, val );
      }
      else
      {
        return DescendingRankSearch( data, index, upper, val );
      }
    }

    private static int AscendingRankSearch( DoubleVector data,
                                                  int lower,
                                                  int upper,
                                               double val)
    {
      if ( upper < lower+1 )
      {
        return ( upper < lower || val <= data[lower] ) ? lower+1 : lower+2;
      }
      if ( upper == lower+1 )
      {
        // This is the ascending case. For {1,3,5,7} and val 4, the range narrows through (0,3) and
        // (1,3) to (1,2). Since 4 > 3 and 4 <= 5, the result is upper+1 = 3.
        if ( val <= data[lower] )
        {
          return lower+1;
        }
        else if ( val > data[upper] )
        {
          // A value above every element ranks as Count+1. A value at or below the first element
          // ranks as 1.
          return upper+2;
        }
        else
        {
          return upper+1;
        }
      }

      int index = (lower+upper)/2;

      // Using <= sends ties left, so equal values get the rank of their first occurrence.
      if ( val <= data[index] )
      {
        return AscendingRankSearch( data, lower, index, val );
      }
      else
      {
        return AscendingRankSearch( data, index, upper, val );
      }
    }

    private static int DescendingRankSearch( double[] data,
                                             int      lower,
                                             int      upper,
                                             double   val )
    {
      if ( upper < lower+1 )
      {
        return ( upper < lower || val >= data[lower] ) ? lower+1 : lower+2;
      }
      if ( upper == lower+1 )
      {
        if ( val >= data[lower] )
        {
          return lower+1;
        }
        else if ( val < data[upper] )
        {
          return upper+2;
        }
        else
        {
          return upper+1;
        }
      }

      int index = (lower+upper)/2;

      if ( val >= data[index] )
      {
        return DescendingRankSearch( data, lower, index, val );
      }
      else
      {
        return DescendingRankSearch( data, index, upper, val );
      }
    }

    private static int AscendingRankSearch( double[] data,
                                            int      lower,
                                            int      upper,
                                            double   val )
    {
      if ( upper < lower+1 )
      {
        return ( upper < lower || val <= data[lower] ) ? lower+1 : lower+2;
      }
      if ( upper == lower+1 )
      {
        if ( val <= data[lower] )
        {
          return lower+1;
        }
        else if ( val > data[upper] )
        {
          return upper+2;
        }
        else
        {
          return upper+1;
        }
      }

      int index = (lower+upper)/2;

      if ( val <= data[index] )
      {
        return AscendingRankSearch( data, lower, index, val );
      }
      else
      {
        return AscendingRankSearch( data, index, upper, val );
      }
    }

    private static int DescendingRankSearch( int[]   data,
                                             int     lower,
                                             int     upper,
                                             double  val )
    {
      if ( upper < lower+1 )
      {
        return ( upper < lower || val >= data[lower] ) ? lower+1 : lower+2;
      }
      if ( upper == lower+1 )
      {
        if ( val >= data[lower] )
        {
          return lower+1;
        }
        else if ( val < data[upper] )
        {
          return upper+2;
        }
        else
        {
          return upper+1;
        }
      }

      int index = (lower+upper)/2;

      if ( val >= data[index] )
      {
        return DescendingRankSearch( data, lower, index, val );
      }
      else
      {
        return DescendingRankSearch( data, index, upper, val );
      }
    }

    private static int AscendingRankSearch( int[]   data,
                                            int     lower,
                                            int     upper,
                                            double  val )
    {
      if ( upper < lower+1 )
      {
        return ( upper < lower || val <= data[lower] ) ? lower+1 : lower+2;
      }
      if ( upper == lower+1 )
      {
        if ( val <= data[lower] )
        {
          return lower+1;
        }
        else if ( val > data[upper] )
        {
          return upper+2;
        }
        else
        {
          return upper+1;
        }
      }

      int index = (lower+upper)/2;

      if ( val <= data[index] )
      {
        return AscendingRankSearch( data, lower, index, val );
      }
      else
      {
        return AscendingRankSearch( data, index, upper, val );
      }
    }



    private static int DescendingRankSearch( DFNumericColumn data,
                                             int             lower,
                                             int             upper,
                                             double          val )
    {
      if ( upper < lower+1 )
      {
        return ( upper < lower || val >= data[lower] ) ? lower+1 : lower+2;
      }
      if ( upper == lower+1 )
      {
        if ( val >= data[lower] )
        {
          return lower+1;
        }
        else if ( val < data[upper] )
        {
          return upper+2;
        }
        else
        {
          return upper+1;
        }
      }

      int index = (lower+upper)/2;

      if ( val >= data[index] )
      {
        return DescendingRankSearch( data, lower, index, val );
      }
      else
      {
        return DescendingRankSearch( data, index, upper, val );
      }
    }

    private static int AscendingRankSearch( DFNumericColumn data,
                                            int             lower,
                                            int             upper,
                                            double          val )
    {
      if ( upper < lower+1 )
      {
        return ( upper < lower || val <= data[lower] ) ? lower+1 : lower+2;
      }
      if ( upper == lower+1 )
      {
        if ( val <= data[lower] )
        {
          return lower+1;
        }
        else if ( val > data[upper] )
        {
          return upper+2;
        }
        else
        {
          return upper+1;
        }
      }

      int index = (lower+upper)/2;

      if ( val <= data[index] )
      {
        return AscendingRankSearch( data, lower, index, val );
      }
      else
      {
        return AscendingRankSearch( data, index, upper, val );
      }
    }

    private static int DescendingRankSearch( DFIntColumn data,
                                             int         lower,
                                             int         upper,
                                             double      val )
    {
      if ( upper < lower+1 )
      {
        return ( upper < lower || val >= data[lower] ) ? lower+1 : lower+2;
      }
      if ( upper == lower+1 )
      {
        if ( val >= data[lower] )
        {
          return lower+1;
        }
        else if ( val < data[upper] )
        {
          return upper+2;
        }
        else
        {
          return upper+1;
        }
      }

      int index = (lower+upper)/2;

      if ( val >= data[index] )
      {
        return DescendingRankSearch( data, lower, index, val );
      }
      else
      {
        return DescendingRankSearch( data, index, upper, val );
      }
    }

    private static int AscendingRankSearch( DFIntColumn data,
                                            int         lower,
                                            int         upper,
                                            double      val )
    {
      if ( upper < lower+1 )
      {
        return ( upper < lower || val <= data[lower] ) ? lower+1 : lower+2;
      }
      if ( upper == lower+1 )
      {
        if ( val <= data[lower] )
        {
          return lower+1;
        }
        else if ( val > data[upper] )
        {
          return upper+2;
        }
        else
        {
          return upper+1;
        }
      }

      int index = (lower+upper)/2;

      if ( val <= data[index] )
      {
        return AscendingRankSearch( data, lower, index, val );
      }
      else
      {
        return AscendingRankSearch( data, index, upper, val );
      }
    }

    private static int DescendingRankSearch( IDFColumn data,
                                             int       lower,
                                             int       upper,
                                             double    val )
    {
      try
      {
        if ( upper == lower+1 )
        {
          // Each comparison converts one element on demand instead of converting the whole column.
          if ( val >= ConvertToDouble( data[lower] ) )
          {
            return lower+1;
          }
          else if ( val < ConvertToDouble( data[upper] ) )
          {
            return upper+2;
          }
          else
          {
            return upper+1;
          }
        }

        int index = (lower+upper)/2;

        if ( val >= ConvertToDouble( data[index] ) )
        {
          return DescendingRankSearch( data, lower, index, val );
        }
        else
        {
          return DescendingRankSearch( data, index, upper, val );
        }
      }
      catch ( FormatException exc )
      {
        // A conversion failure at any depth of the recursion is wrapped here. Outer frames then
        // see NMathFormatConvertException, which their FormatException handler does not catch.
        throw new NMathFormatConvertException( "Rank", DOUBLE, exc );
      }
    }

    private static int AscendingRankSearch( IDFColumn data,
                                            int       lower,
                                            int       upper,
                                            double    val )
    {
      try
      {
        if ( upper == lower+1 )
        {
          // The comparisons mirror the typed ascending search, with conversion applied to each
          // probed element.
          if ( val <= ConvertToDouble( data[lower] ) )
          {
            return lower+1;
          }
          else if ( val > ConvertToDouble( data[upper] ) )
          {
            return upper+2;
          }
          else
          {
            return upper+1;
          }
        }

        int index = (lower+upper)/2;

        if ( val <= ConvertToDouble( data[index] ) )
        {
          return AscendingRankSearch( data, lower, index, val );
        }
        else
        {
          return AscendingRankSearch( data, index, upper, val );
        }
      }
      catch ( FormatException exc )
      {
        throw new NMathFormatConvertException( "Rank", DOUBLE, exc );
      }
    }


    //---------------------------------------------------------------
    /// <summary>
    /// Returns the ranks of the values in a specified array.
    /// </summary>
    /// <param name="data">The array for which to compute the ranks.</param>
    /// <param name="order">The order (ascending/descending) in which to rank.</param>
    /// <returns>The vector containing the ranks of the values.</returns>
    public static int[] Ranks( DoubleVector data,
                               SortingType order )
    {
      int      index, m, n, incr, istep, j;
      double   d;
      // The sort works on a clone so that the caller's vector keeps its order. The original data
      // is still needed below for tie detection.
      DoubleVector v = (DoubleVector) data.Clone();
      int[]    indices = new int[v.Length];

      for ( m=0; m<indices.Length; m++ )
      {
        // indices starts as the identity permutation and is swapped in step with v. After the
        // sort, indices[k] is the original position of the k-th smallest value.
        indices[m] = m;
      }

      // Can't rank a single number
      if ( data.Length == 1 )
      {
        // A single value always has rank 1. This check runs after indices is built but before the
        // sort, which would otherwise compute its step sizes from Log(1)=0.
        return new int[] { 1 };
      }

      // istep is set to a power of two, because Math.Pow(2, integer) returns one. The loops below
      // form a merge-exchange sorting network whose passes halve istep until it reaches zero.
      istep = (int) Math.Pow( 2, Math.Ceiling( Math.Log( v.Length ) / LOG_OF_TWO ) );
      do
      {
        // incr is reset to the same starting power on each outer pass, because the inner loop
        // halves it down to istep.
        incr = (int) Math.Pow( 2, Math.Ceiling( Math.Log( v.Length ) / LOG_OF_TWO ) );
        m = 0;
        n = istep;

        do
        {
          for ( j=0; j<v.Length-n; j++ )
          {
            // The bit test chooses which j take part in this round's compare-exchange. m is 0 on
            // the first round and istep on the rounds after.
            if ( ( (j+1) & istep ) == m )
            {
              // A strict > swaps only out-of-order pairs, so equal values are never exchanged
              // directly.
              if ( v[j] > v[j+n] )
              {
                    // The value and its original index must be swapped together. Otherwise indices
                    // would stop matching v.
                    d = v[j];
                v[j] = v[j+n];
              v[j+n] = d;

                    index = indices[j];
                indices[j] = indices[j+n];
              indices[j+n] = index;
              }
            }
          }

          // The inner loop ends once incr has come down to istep, which finishes the merge rounds
          // for this step size.
          if ( ( incr-istep ) == 0 )
          {
            break;
          }

          // The next rounds compare elements that are incr-istep apart, with incr halved and the
          // bit test now expecting istep.
          n = incr     - istep;
          incr = incr / 2;
          m = istep;
        }
        while ( true );

        istep = istep / 2;
      }
      while ( istep > 0 );

      if ( order == SortingType.Descending )
      {
        // Descending order is produced by reversing the ascending permutation instead of sorting
        // again.
        Array.Reverse( indices );
      }

      int[]    ranks = new int[indices.Length];

      for ( j=0; j<indices.Length; j++ )
      {
        // This is a scatter step: the element originally at indices[j] gets rank j+1. For {5,2,9}
        // ascending, indices is {1,0,2} and ranks is {2,1,3}.
        ranks[indices[j]] = j+1;
      }

      for ( j=0; j<indices.Length-1; j++ )
      {
        // Tied values sit next to each other in sorted order. Each run is scanned from its first
        // member, and the scan stops at the first different value.
        d = data[indices[j]];
        for ( int i=j+1; i<indices.Length; i++ )
        {
          if ( d != data[indices[i]] )
          {
            break;
          }
          else
          {
            // Every later member of a tie run copies the rank of the run's first member. For
            // {5,2,5} ascending, ranks is {2,1,2} and rank 3 is skipped. In descending order the
            // first member of the run is the one that comes first after the reversal.
            ranks[indices[i]] = ranks[indices[j]];
          }
        }
      }

      return ranks;
    }

    /// <summary>
    /// Returns the ranks of the values in a specified array.
    /// </summary>
    /// <param name="data">The array for which to compute the ranks.</param>
    /// <param name="order">The order (ascending/descending) in which to rank.</param>
    /// <returns>The vector containing the ranks of the values.</returns>
    public static int[] Ranks( double[] data,
                               SortingType order )
    {
      int       index, m, n, incr, istep, j;
      double    d;
      // The sort works on a copy so that the caller's array is not reordered. data is read
      // unchanged in the tie pass below.
      double[]  v = new double[data.Length];

      Array.Copy( data, v, data.Length );

      int[]    indices = new int[v.Length];

      for ( m=0; m<indices.Length; m++ )
      {
        indices[m] = m;
      }

      // Can't rank a single number
      if ( data.Length == 1 )
      {
        return new int[] { 1 };
      }

      // This uses the same merge-exchange network as the DoubleVector overload, with the sort and
      // the index permutation updated together.
      istep = (int) Math.Pow( 2, Math.Ceiling( Math.Log( v.Length ) / LOG_OF_TWO ) );
      do
      {
        incr = (int) Math.Pow( 2, Math.Ceiling( Math.Log( v.Length ) / LOG_OF_TWO ) );
        m = 0;
        n = istep;

        do
        {
          for ( j=0; j<v.Length-n; j++ )
          {
            if ( ( (j+1) & istep ) == m )
            {
              if ( v[j] > v[j+n] )
              {
                    d = v[j];
                v[j] = v[j+n];
              v[j+n] = d;

                    index = indices[j];
                indices[j] = indices[j+n];
              indices[j+n] = index;
              }
            }
          }

          if ( ( incr-istep ) == 0 )
          {
            break;
          }

          n = incr     - istep;
          incr = incr / 2;
          m = istep;
        }
        while ( true );
        istep = istep / 2;
      }
      while ( istep > 0 );

      if ( order == SortingType.Descending )
      {
        Array.Reverse( indices );
      }

      int[]    ranks = new int[indices.Length];

      for ( j=0; j<indices.Length; j++ )
      {
        ranks[indices[j]] = j+1;
      }

      for ( j=0; j<indices.Length-1; j++ )
      {
        // Exact != is used on doubles. Values that differ only by rounding get separate ranks, and
        // NaN never ties, not even with itself.
        d = data[indices[j]];
        for ( int i=j+1; i<indices.Length; i++ )
        {
          if ( d != data[indices[i]] )
          {
            break;
          }
          else
          {
            ranks[indices[i]] = ranks[indices[j]];
          }
        }
      }

      return ranks;
    }

    /// <summary>
    /// Returns the ranks of the values in a specified array.
    /// </summary>
    /// <param name="data">The array for which to compute the ranks.</param>
    /// <param name="order">The order (ascending/descending) in which to rank.</param>
    /// <returns>The vector containing the ranks of the values.</returns>
    public static int[] Ranks( int[]     data,
                               SortingType order )
    {
      int    index, m, n, incr, istep, j;
      int    d;
      // Integer values tie exactly, so the tie pass has no rounding concerns.
      int[]  v = new int[data.Length];

      Array.Copy( data, v, data.Length );

      int[]  indices = new int[v.Length];

      for ( m=0; m<indices.Length; m++ )
      {
        indices[m] = m;
      }

      // Can't rank a single number
      if ( data.Length == 1 )
      {
        return new int[] { 1 };
      }

      istep = (int) Math.Pow( 2, Math.Ceiling( Math.Log( v.Length ) / LOG_OF_TWO ) );
      do
      {
        incr = (int) Math.Pow( 2, Math.Ceiling( Math.Log( v.Length ) / LOG_OF_TWO ) );
        m = 0;
        n = istep;

        do
        {
          for ( j=0; j<v.Length-n; j++ )
          {
            if ( ( (j+1) & istep ) == m )
            {
              if ( v[j] > v[j+n] )
              {
                    // The integer element and its original index move together.
                    d = v[j];
                v[j] = v[j+n];
              v[j+n] = d;

                    index = indices[j];
                indices[j] = indices[j+n];
              indices[j+n] = index;
              }
            }
          }

          if ( ( incr-istep ) == 0 )
          {
            break;
          }

          n = incr     - istep;
          incr = incr / 2;
          m = istep;
        }
        while ( true );

        istep = istep / 2;
      }
      while ( istep > 0 );

      if ( order == SortingType.Descending )
      {
        Array.Reverse( indices );
      }

      int[]    ranks = new int[indices.Length];

      for ( j=0; j<indices.Length; j++ )
      {
        ranks[indices[j]] = j+1;
      }

      for ( j=0; j<indices.Length-1; j++ )
      {
        d = data[indices[j]];
        for ( int i=j+1; i<indices.Length; i++ )
        {
          if ( d != data[indices[i]] )
          {
            break;
          }
          else
          {
            ranks[indices[i]] = ranks[indices[j]];
          }
        }
      }

      return ranks;
    }

    /// <summary>
    /// Returns the ranks of the values in a specified <see cref="IDFColumn"/>.
    /// </summary>
    /// <param name="data">The column for which to compute the ranks.</param>
    /// <param name="order">The order (ascending/descending) in which to rank.</param>
    /// <returns>The vector containing the ranks of the values.</returns>
    public static int[] Ranks( IDFColumn data,
                               SortingType order )
    {
      int[] ranks = null;

      //---- Switch on data column type ----//

      //--------------//
      //--- Double ---//
      //--------------//
      if ( data is DFNumericColumn )
      {
        //---- Dataframe is Double, code easy ----//

        int     index, m, n, incr, istep, j;
        double  d;
        // Cloning keeps the caller's column order intact while v is sorted in place.
        DFNumericColumn v = (DFNumericColumn) data.Clone();

        int[]   indices = new int[v.Count];

        for ( m=0; m<indices.Length; m++ )
        {
          indices[m] = m;
        }

        // Can't rank a single element
        if ( v.Count == 1 )
        {
          return new int[] { 1 };
        }

        istep = (int) Math.Pow( 2, Math.Ceiling( Math.Log( v.Count ) / LOG_OF_TWO ) );
        do
        {
          incr = (int) Math.Pow( 2, Math.Ceiling( Math.Log( v.Count ) / LOG_OF_TWO ) );
          m = 0;
          n = istep;

          do
          {
            for ( j=0; j<v.Count-n; j++ )
            {
              if ( ( (j+1) & istep ) == m )
              {
                if ( v[j] > v[j+n] )
                {
                      d = v[j];
                  v[j] = v[j+n];
                v[j+n] = d;

                      index = indices[j];
                  indices[j] = indices[j+n];
                indices[j+n] = index;
                }
              }
            }

            if ( ( incr-istep ) == 0 )
            {
              break;
            }

            n = incr     - istep;
            incr = incr / 2;
            m = istep;
          }
          while ( true );

          istep = istep / 2;
        }
        while ( istep > 0 );

        if ( order == SortingType.Descending )
        {
          Array.Reverse( indices );
        }

        ranks = new int[indices.Length];

        for ( j=0; j<indices.Length; j++ )
        {
          ranks[indices[j]] = j+1;
        }

        for ( j=0; j<indices.Length-1; j++ )
        {
          // Tie detection reads the original unsorted column through indices, unboxing each entry
          // to double.
          d = (double) (Double) data[indices[j]];
          for ( int i=j+1; i<indices.Length; i++ )
          {
            if ( d != (double) (Double) data[indices[i]] )
            {
              break;
            }
            else
            {
              ranks[indices[i]] = ranks[indices[j]];
            }
          }
        }
      }

      //-------------//
      //--- Int32 ---//
      //-------------//
      else if ( data is DFIntColumn )
      {
        //---- Dataframe is Int32, code is easy ----//

        int     index, m, n, incr, istep, j;
        int     d;
        DFIntColumn v = (DFIntColumn) data.Clone();

        int[]   indices = new int[v.Count];

        for ( m=0; m<indices.Length; m++ )
        {
          indices[m] = m;
        }

        // Can't rank a single element
        if ( v.Count == 1 )
        {
          return new int[] { 1 };
        }

        istep = (int) Math.Pow( 2, Math.Ceiling( Math.Log( v.Count ) / LOG_OF_TWO ) );
        do
        {
          incr = (int) Math.Pow( 2, Math.Ceiling( Math.Log( v.Count ) / LOG_OF_TWO ) );
          m = 0;
          n = istep;

          do
          {
            for ( j=0; j<v.Count-n; j++ )
            {
              if ( ( (j+1) & istep ) == m )
              {
                if ( v[j] > v[j+n] )
                {
                      d = v[j];
                  v[j] = v[j+n];
                v[j+n] = d;

                      index = indices[j];
                  indices[j] = indices[j+n];
                indices[j+n] = index;
                }
              }
            }

            if ( ( incr-istep ) == 0 )
            {
              break;
            }

            n = incr     - istep;
            incr = incr / 2;
            m = istep;
          }
          while ( true );

          istep = istep / 2;
        }
        while ( istep > 0 );

        if ( order == SortingType.Descending )
        {
          Array.Reverse( indices );
        }

        ranks = new int[indices.Length];

        for ( j=0; j<indices.Length; j++ )
        {
          ranks[indices[j]] = j+1;
        }

        for ( j=0; j<indices.Length-1; j++ )
        {
          // Entries are unboxed to Int32 before comparing, so ties are found by value and not by
          // object reference.
          d = (int) (Int32) data[indices[j]];
          for ( int i=j+1; i<indices.Length; i++ )
          {
            if ( d != (int) (Int32) data[indices[i]] )
            {
              break;
            }
            else
            {
              ranks[indices[i]] = ranks[indices[j]];
            }
          }
        }
      }

      //--------------//
      //--- String ---//
      //--------------//
      else if ( data is DFStringColumn )
      {
        //---- Dataframe is String, code is easy,
        //                using generic sorting ----//

        int       index, m, n, incr, istep, j;
        string    d;
        // String columns are ordered with CompareTo, so ranks follow that comparison and not plain
        // byte values.
        DFStringColumn v = (DFStringColumn) data.Clone();

        int[]     indices = new int[v.Count];

        for ( m=0; m<indices.Length; m++ )
        {
          indices[m] = m;
        }

        // Can't rank a single element
        if ( v.Count == 1 )
        {
          return new int[] { 1 };
        }

        istep = (int) Math.Pow( 2, Math.Ceiling( Math.Log( v.Count ) / LOG_OF_TWO ) );
        do
        {
          incr = (int) Math.Pow( 2, Math.Ceiling( Math.Log( v.Count ) / LOG_OF_TWO ) );
          m = 0;
          n = istep;

          do
          {
            for ( j=0; j<v.Count-n; j++ )
            {
              if ( ( (j+1) & istep ) == m )
              {
                if ( v[j].CompareTo( v[j+n] ) > 0 )
                {
                      d = (String) v[j];
                  v[j] = (String) v[j+n];
                v[j+n] = d;

                      index = indices[j];
                  indices[j] = indices[j+n];
                indices[j+n] = index;
                }
              }
            }

            if ( ( incr-istep ) == 0 )
            {
              break;
            }

            n = incr     - istep;
            incr = incr / 2;
            m = istep;
          }
          while ( true );

          istep = istep / 2;
        }
        while ( istep > 0 );

        if ( order == SortingType.Descending )
        {
          Array.Reverse( indices );
        }

        ranks = new int[indices.Length];

        for ( j=0; j<indices.Length; j++ )
        {
          ranks[indices[j]] = j+1;
        }

        for ( j=0; j<indices.Length-1; j++ )
        {
          d = (String) data[indices[j]];
          for ( int i=j+1; i<indices.Length; i++ )
          {
            // The string != operator compares contents, so equal text in distinct string objects
            // counts as a tie.
            if ( d != (String) data[indices[i]] )
            {
              break;
            }
            else
            {
              ranks[indices[i]] = ranks[indices[j]];
            }
          }
        }
      }
      //--------------//
      //--- Object ---//
      //--------------//
      else
      {
        //---- Generic dataframes are more difficult ----//

        int index, m, n, incr, istep, j;

        // Must make sure that each element implements IComparable
        IComparable  d;
        IComparable[] v = new IComparable[data.Count];
        try
        {
          for ( j=0; j<data.Count; j++ )
          {
            // Every element is cast to IComparable before sorting, so a type that cannot be
            // compared fails before any work is done.
            v[j] = (IComparable) data[j];
          }
        }
        catch ( InvalidCastException )
        {
          // The cast failure is reported as a general error, because the problem is comparability
          // and not numeric conversion.
          throw new NMathException( "Method requires sorting which can only be performed on objects implementing IComparable." );
        }

        int[] indices = new int[v.Length];

        for ( m=0; m<indices.Length; m++ )
        {
          indices[m] = m;
        }

        // Can't rank a single element
        if ( data.Count == 1 )
        {
          return new int[] { 1 };
        }

        istep = (int) Math.Pow( 2, Math.Ceiling( Math.Log( v.Length ) / LOG_OF_TWO ) );
        try
        {
          do
          {
            incr = (int) Math.Pow( 2, Math.Ceiling( Math.Log( v.Length ) / LOG_OF_TWO ) );
            m = 0;
            n = istep;

            do
            {
              for ( j=0; j<v.Length-n; j++ )
              {
                if ( ( (j+1) & istep ) == m )
                {
                  // CompareTo may convert between types internally. A FormatException raised there
                  // is caught below and reported as a Ranks conversion error.
                  if ( v[j].CompareTo( v[j+n] ) > 0 )
                  {
                        d = v[j];
                    v[j] = v[j+n];
                  v[j+n] = d;

                        index = indices[j];
                    indices[j] = indices[j+n];
                  indices[j+n] = index;
                  }
                }
              }

              if ( ( incr-istep ) == 0 )
              {
                break;
              }

              n = incr     - istep;
              incr = incr / 2;
              m = istep;
            }
            while ( true );

            istep = istep / 2;
          }
          while ( istep > 0 );

          if ( order == SortingType.Descending )
          {
            Array.Reverse( indices );
          }

          ranks = new int[indices.Length];

          for ( j=0; j<indices.Length; j++ )
          {
            ranks[indices[j]] = j+1;
          }

          for ( j=0; j<indices.Length-1; j++ )
          {
            d = (IComparable) data[indices[j]];
            for ( int i=j+1; i<indices.Length; i++ )
            {
              // Object.Equals is used for ties, so boxed values match by their own Equals and not
              // by reference.
              if ( !Object.Equals( d, data[indices[i]] ) )
              {
                break;
              }
              else
              {
                ranks[indices[i]] = ranks[indices[j]];
              }
            }
          }
        }
        catch ( FormatException exc )
        {
          // Failures are wrapped with the Ranks name, so callers see one exception type for
          // conversion problems during the sort or the tie pass.
          throw new NMathFormatConvertException( "Ranks", DOUBLE, exc );
        }
      }

      return ranks;
    } // Ranks

    /// <summary>
    /// Returns the ranks of the values in a specified array,
    /// with the order given by the default static property
    /// <see cref="StatsSettings.Sorting"/>.
    /// </summary>
    /// <param name="data">The array for which to compute the ranks.</param>
    /// <returns>The vector containing the ranks of the values.</returns>
    public static int[] Ranks( DoubleVector data )
    {
      // When no order is given, the shared StatsSettings.Sorting value is used, so results depend
      // on that global setting.
      return Ranks( data, StatsSettings.Sorting );
    }

    /// <summary>
    /// Returns the ranks of the values in a specified array.
    /// The default sorting order is used.
    /// </summary>
    /// <param name="data">The array for which to compute the ranks.</param>
    /// <returns>The vector containing the ranks of the values.</returns>
    public static int[] Ranks( double[] data )
    {
      return Ranks( data, StatsSettings.Sorting );
    }

    /// <summary>
    /// Returns the ranks of the values in a specified array.
    /// The default sorting order is used.
    /// </summary>
    /// <param name="data">The array for which to compute the ranks.</param>
    /// <returns>The vector containing the ranks of the values.</returns>
    public static int[] Ranks( int[] data )
    {
      return Ranks( data, StatsSettings.Sorting );
    }

    /// <summary>
    /// Returns the ranks of the values in a specified <see cref="IDFColumn"/>.
    /// The default sorting order is used.
    /// </summary>
    /// <param name="data">The column for which to compute the ranks.</param>
    /// <returns>The vector containing the ranks of the values.</returns>
    public static int[] Ranks( IDFColumn data )
    {
      return Ranks( data, StatsSettings.Sorting );
    }


    /// <summary>
    /// Computes the root mean square (RMS) of an array.
    /// </summary>
    /// <param name="data">The array to compute the RMS of.</param>
    /// <returns>The root mean square of the array.</returns>
    public static double RMS( DoubleVector data )
    {
      double sum = 0;

      for ( int i=0; i<data.Length; i++ )
      {
        sum += data[i]*data[i];
      }
      // An empty input divides 0 by 0 and returns NaN instead of throwing. For {3,4},
      // sqrt((9+16)/2) ≈ 3.536.
      return Math.Sqrt( sum / data.Length );
    }

    /// <summary>
    /// Computes the root mean square (RMS) of an array.
    /// </summary>
    /// <param name="data">The array to compute the RMS of.</param>
    /// <returns>The root mean square of the array.</returns>
    public static double RMS( double[] data )
    {
      double sum = 0;

      for ( int i=0; i<data.Length; i++ )
      {
        sum += data[i]*data[i];
      }
      return Math.Sqrt( sum / data.Length );
    }

    /// <summary>
    /// Computes the root mean square (RMS) of an array.
    /// </summary>
    /// <param name="data">The array to compute the RMS of.</param>
    /// <returns>The root mean square of the array.</returns>
    public static double RMS( int[] data )
    {
      double sum = 0;

      for ( int i=0; i<data.Length; i++ )
      {
        sum += (double) data[i]*data[i];
      }
      return Math.Sqrt( sum / data.Length );
    }

    /// <summary>
    /// Computes the root mean square (RMS) of an <see cref="IDFColumn"/>.
    /// </summary>
    /// <param name="data">The column to compute the RMS of.</param>
    /// <returns>The root mean square of the column.</returns>
    public static double RMS( IDFColumn data )
    {
      double sum = 0;

      //---- Numeric Data Frame ----//
      if ( data is DFNumericColumn )
      {
        DFNumericColumn ddata = (DFNumericColumn) data;
        for ( int i=0; i<ddata.Count; i++ )
        {
          sum += ddata[i]*ddata[i];
        }
      }
      //---- Int Data Frame ----//
      else if ( data is DFIntColumn )
      {
        DFIntColumn ddata = (DFIntColumn) data;
        for ( int i=0; i<ddata.Count; i++ )
        {
          sum += (double) ddata[i]*ddata[i];
        }
      }
      //---- Generic Data Frame ----//
      else
      {
        try
        {
          double val;
          for ( int i=0; i<data.Count; i++ )
          {
            // Each value is converted once and squared. The first value that cannot be converted
            // stops the sum.
            val = ConvertToDouble(data[i]);
            sum += val * val;
          }
        }
        catch ( FormatException exc )
        {
          throw new NMathFormatConvertException( "RMS", DOUBLE, exc );
        }
      }
      // Every branch divides by the full Count, so an empty column returns NaN.
      return Math.Sqrt( sum / data.Count );
    }

    //---------------------------------------------------------------
    /// <summary>
    /// Computes the skewness of an array, using the default value
    /// of <see cref="StatsSettings.Bias"/> to determine bias
    /// correction.
    /// </summary>
    /// <param name="data">The array to compute skewness for.</param>
    /// <returns>The skewness.</returns>
    public static double Skewness( DoubleVector data )
    {
      // The bias correction follows the global StatsSettings.Bias. Changing that setting changes
      // results for callers that do not pass a type.
      return Skewness( data, StatsSettings.Bias );
    }

    /// <summary>
    /// Computes the skewness of an array, using the default value
    /// of <see cref="StatsSettings.Bias"/> to determine bias
    /// correction.
    /// </summary>
    /// <param name="data">The array to compute skewness for.</param>
    /// <returns>The skewness.</returns>
    public static double Skewness( double[] data )
    {
      return Skewness( data, StatsSettings.Bias );
    }

    /// <summary>
    /// Computes the skewness of an array, using the default value
    /// of <see cref="StatsSettings.Bias"/> to determine bias
    /// correction.
    /// </summary>
    /// <param name="data">The array to compute skewness for.</param>
    /// <returns>The skewness.</returns>
    public static double Skewness( int[] data )
    {
      return Skewness( data, StatsSettings.Bias );
    }

    /// <summary>
    /// Computes the skewness of an <see cref="IDFColumn"/>, using the
    /// default value of <see cref="StatsSettings.Bias"/> to determine
    /// bias correction.
    /// </summary>
    /// <param name="data">The column to compute skewness for.</param>
    /// <returns>The skewness.</returns>
    public static double Skewness( IDFColumn data )
    {
      return Skewness( data, StatsSettings.Bias );
    }
    //---------------------------------------------------------------
    /// <summary>
    /// Computes the skewness of an array which may contain invalid data
    /// (i.e. <c>Double.NaN</c>), using the default value
    /// of <see cref="StatsSettings.Bias"/> to determine
    /// bias correction.
    /// </summary>
    /// <param name="data">The array to compute skewness for.</param>
    /// <returns>The skewness.</returns>
    public static double NaNSkewness( DoubleVector data )
    {
      // NaN entries are skipped, and the global bias setting decides which correction applies.
      return NaNSkewness( data, StatsSettings.Bias );
    }

    /// <summary>
    /// Computes the skewness of an array which may contain invalid data
    /// (i.e. <c>Double.NaN</c>), using the default value
    /// of <see cref="StatsSettings.Bias"/> to determine
    /// bias correction.
    /// </summary>
    /// <param name="data">The array to compute skewness for.</param>
    /// <returns>The skewness.</returns>
    public static double NaNSkewness( double[] data )
    {
      return NaNSkewness( data, StatsSettings.Bias );
    }

    /// <summary>
    /// Computes the skewness of an array which may contain invalid data
    /// (i.e. <c>Double.NaN</c>), using the default value
    /// of <see cref="StatsSettings.Bias"/> to determine
    /// bias correction.
    /// </summary>
    /// <param name="data">The column to compute skewness for.</param>
    /// <returns>The skewness.</returns>
    public static double NaNSkewness( IDFColumn data )
    {
      return NaNSkewness( data, StatsSettings.Bias );
    }
    //---------------------------------------------------------------
    /// <summary>
    /// Computes the skewness of an array with
    /// correction for bias using
    /// the specified <see cref="BiasType"/>.
    /// </summary>
    /// <param name="data">The array to compute skewness for.</param>
    /// <param name="type">The <see cref="BiasType"/>.</param>
    /// <returns>The skewness of the sample.</returns>
    /// <exception cref="InvalidArgumentException">Thrown if length of data is less than three.</exception>
    public static double Skewness( DoubleVector data,
                                            BiasType type )
    {
      // Two sample sizes (3) needed to compute stdev
      // which is needed to compute skewness with bias
      // correction

      if ( data.Length < 3 )
      {
        // The unbiased factor below divides by (n-1)(n-2), so fewer than three values cannot be
        // corrected.
        throw new InvalidArgumentException( "Skewness requires at least three elements." );
      }

      double  diff;

      // Two summations to be faster
      // 1. Sum of all its elements
      double sum = 0;
      for ( int i=0; i<data.Length; i++ )
      {
        sum += data[i];
      }

      // The mean is computed in a separate first pass so that the second pass can sum exact
      // deviations instead of raw powers.
      double mean = sum / data.Length;

      // 2. Sum of the cubes and squares of the *difference* of each element
      //    from the sample mean. We can use this to calculate the variance
      //    using the *simple* forumla.
      double v = 0;
      double s3 = 0;
      for ( int i=0; i<data.Length; i++ )
      {
        // v collects squared deviations for the variance, and s3 collects cubed deviations for the
        // third central moment. Both come from the same pass.
        diff = data[i]-mean;
        v += (diff*diff);
        s3 += Math.Pow( diff, 3 );
      }

      //---- Variance ----//
      double var;
      if ( type ==  BiasType.Biased )
      {
        // The biased variance divides by n. It must match the later correction branch: both test
        // the same BiasType, so only the two combinations Biased/n and non-Biased/(n-1) occur.
        var = v / data.Length;
      }
      else
      {
        // Any type other than Biased takes the n-1 divisor here and the Unbiased factor below.
        var = v / ( data.Length -1 );
      }

      //---- Normalize to get skewness ----//
      double skewness = s3 / Math.Pow( Math.Sqrt( var ), 3 );

      //---- Correct for bias is unbiased estimator
      //     is requested          ----//

      double cnt = (double) data.Length;
      if ( type == BiasType.Unbiased )
      {
        // The unbiased branch scales by n/((n-1)(n-2)) on top of dividing by s^3, where s comes
        // from v/(n-1). For {1,2,6}, mean is 3, so v=14 and s3=18. Then s=sqrt(7)≈2.646,
        // s^3≈18.52, and the result is 18/18.52*3/2≈1.458. With n=2 this factor would divide by
        // zero, which is why three elements are required.
        skewness = ( cnt / ( ( cnt - 1 ) * ( cnt - 2 ) ) ) * skewness;
      }
      else
      {
        // The biased branch divides by n, so the result is (s3/n)/(v/n)^1.5. For {1,2,6},
        // 18/((14/3)^1.5)/3 ≈ 18/10.08/3 ≈ 0.595.
        skewness = skewness / cnt ;
      }

      return skewness;
    }

    /// <summary>
    /// Computes the skewness of an array with
    /// correction for bias using
    /// the specified <see cref="BiasType"/>.
    /// </summary>
    /// <param name="data">The array to compute skewness for.</param>
    /// <param name="type">The <see cref="BiasType"/>.</param>
    /// <returns>The skewness of the sample.</returns>
    /// <exception cref="InvalidArgumentException">Thrown if length of data is less than three.</exception>
    public static double Skewness( double[] data,
                                   BiasType type )
    {
      // Two sample sizes (3) needed to compute stdev
      // which is needed to compute skewness with bias
      // correction

      if ( data.Length < 3 )
      {
        throw new InvalidArgumentException( "Skewness requires at least three elements." );
      }

      double  diff;

      // Two summations to be faster
      // 1. Sum of all its elements
      double sum = 0;
      for ( int i=0; i<data.Length; i++ )
      {
        sum += data[i];
      }

      double mean = sum / data.Length;

      // 2. Sum of the cubes and squares of the *difference* of each element
      //    from the sample mean. We can use this to calculate the variance
      //    using the *simple* forumla.
      double v = 0;
      double s3 = 0;
      for ( int i=0; i<data.Length; i++ )
      {
        diff = data[i]-mean;
        v += (diff*diff);
        s3 += Math.Pow( diff, 3 );
      }

      //---- Variance ----//
      double var;
      if ( type ==  BiasType.Biased )
      {
        var = v / data.Length;
      }
      else
      {
        var = v / ( data.Length -1 );
      }

      //---- Normalize to get skewness ----//
      double skewness = s3 / Math.Pow( Math.Sqrt( var ), 3 );

      //---- Correct for bias is unbiased estimator
      //     is requested          ----//

      double cnt = (double) data.Length;
      if ( type == BiasType.Unbiased )
      {
        // This is the same n/((n-1)(n-2)) scaling as the DoubleVector overload. Using n=3 gives a
        // factor of 1.5.
        skewness = ( cnt / ( ( cnt - 1 ) * ( cnt - 2 ) ) ) * skewness;
      }
      else
      {
        // The biased result is (s3/n)/(v/n)^1.5. Equal inputs give NaN through a 0/0 division
        // above.
        skewness = skewness / cnt ;
      }

      return skewness;
    }

    /// <summary>
    /// Computes the skewness of an array with
    /// correction for bias using
    /// the specified <see cref="BiasType"/>.
    /// </summary>
    /// <param name="data">The array to compute skewness for.</param>
    /// <param name="type">The <see cref="BiasType"/>.</param>
    /// <returns>The skewness of the sample.</returns>
    /// <exception cref="InvalidArgumentException">Thrown if length of data is less than three.</exception>
    public static double Skewness( int[] data,
                                   BiasType type )
    {
      // Two sample sizes (3) needed to compute stdev
      // which is needed to compute skewness with bias
      // correction

      if ( data.Length < 3 )
      {
        throw new InvalidArgumentException( "Skewness requires at least three elements." );
      }

      double  diff;

      // Two summations to be faster
      // 1. Sum of all its elements
      double sum = 0;
      for ( int i=0; i<data.Length; i++ )
      {
        sum += data[i];
      }

      double mean = sum / data.Length;

      // 2. Sum of the cubes and squares of the *difference* of each element
      //    from the sample mean. We can use this to calculate the variance
      //    using the *simple* forumla.
      double v = 0;
      double s3 = 0;
      for ( int i=0; i<data.Length; i++ )
      {
        diff = data[i]-mean;
        v += (diff*diff);
        s3 += Math.Pow( diff, 3 );
      }

      //---- Variance ----//
      double var;
      if ( type ==  BiasType.Biased )
      {
        var = v / data.Length;
      }
      else
      {
        var = v / ( data.Length -1 );
      }

      //---- Normalize to get skewness ----//
      double skewness = s3 / Math.Pow( Math.Sqrt( var ), 3 );

      //---- Correct for bias is unbiased estimator
      //     is requested          ----//

      double cnt = (double) data.Length;
      if ( type == BiasType.Unbiased )
      {
        // Integer data is promoted to double when summed, so the mean and the deviations carry
        // fractions. For {1,2,6}, the unbiased result is ≈1.458.
        skewness = ( cnt / ( ( cnt - 1 ) * ( cnt - 2 ) ) ) * skewness;
      }
      else
      {
        // The biased result for {1,2,6} is ≈0.595.
        skewness = skewness / cnt ;
      }

      return skewness;
    }


    /// <summary>
    /// Computes the skewness of an <see cref="IDFColumn"/> with
    /// correction for bias using
    /// the specified <see cref="BiasType"/>.
    /// </summary>
    /// <param name="data">The column to compute skewness for.</param>
    /// <param name="type">The <see cref="BiasType"/>.</param>
    /// <returns>The skewness of the sample.</returns>
    /// <exception cref="InvalidArgumentException">Thrown if length of data is less than three.</exception>
    public static double Skewness( IDFColumn data,
                                   BiasType type )
    {
      // Two sample sizes (3) needed to compute stdev
      // which is needed to compute skewness with bias
      // correction

      if ( data.Count < 3 )
      {
        throw new InvalidArgumentException( "Skewness requires at least three elements." );
      }

      //---- Two sums to be faster ----//
      double sum = 0;
      double diff;
      double  v = 0;
      double s3 = 0;

      //---- Numeric Data Frame ----//
      if ( data is DFNumericColumn )
      {
        DFNumericColumn ddata = (DFNumericColumn) data;

        //---- 1 ----//
        // Sum of all elements
        for ( int i=0; i<ddata.Count; i++ )
        {
          sum += ddata[i];
        }

        double mean = sum / ddata.Count;


        //---- 2 ----//
        // Sum of the cubes and squares of diff from mean
        for ( int i=0; i<ddata.Count; i++ )
        {
          diff = ddata[i]-mean;
          v += (diff*diff);
          s3 += Math.Pow( diff, 3 );
        }
      }
      //---- Int Data Frame ----//
      else if ( data is DFIntColumn )
      {
        DFIntColumn ddata = (DFIntColumn) data;

        //---- 1 ----//
        // Sum of all elements
        for ( int i=0; i<ddata.Count; i++ )
        {
          sum += ddata[i];
        }

        double mean = sum / ddata.Count;


        //---- 2 ----//
        // Sum of the cubes and squares of diff from mean
        for ( int i=0; i<ddata.Count; i++ )
        {
          diff = ddata[i]-mean;
          v += (diff*diff);
          s3 += Math.Pow( diff, 3 );
        }
      }
      //---- Generic Data Frame ----//
      else
      {
        try
        {
          //---- 1 ----//
          // Sum of all elements
          for ( int i=0; i<data.Count; i++ )
          {
            // Each element is converted twice, once for the sum and once for the deviation. A
            // value that converts differently on each call would give inconsistent moments.
            sum += ConvertToDouble( data[i] );
          }

          double mean = sum / data.Count;

          //---- 2 ----//
          // Sum of the cubes and squares of diff from mean
          for ( int i=0; i<data.Count; i++ )
          {
            diff = ConvertToDouble( data[i]) - mean;
            v += (diff*diff);
            s3 += Math.Pow( diff, 3 );
          }
        }
        catch ( FormatException exc )
        {
          // A conversion failure in either pass is reported as a skewness conversion error, and no
          // partial result is returned.
          throw new NMathFormatConvertException( "Skewness", DOUBLE, exc );
        }
      }

      //---- Variance ----//
      double var;
      if ( type ==  BiasType.Biased )
      {
        // The divisor is the full element count, because generic columns have no skipped entries.
        var = v / data.Count;
      }
      else
      {
        var = v / ( data.Count -1 );
      }

      //---- Normalize to get skewness ----//
      double skewness = s3 / Math.Pow( Math.Sqrt( var ), 3 );

      //---- Correct for bias is unbiased estimator
      //     is requested          ----//

      double cnt = (double) data.Count;
      if ( type == BiasType.Unbiased )
      {
        // This correction uses the same factor as the array overloads, n/((n-1)(n-2)) with n equal
        // to data.Count.
        skewness = ( cnt / ( ( cnt - 1 ) * ( cnt - 2 ) ) ) * skewness;
      }
      else
      {
        skewness = skewness / cnt ;
      }

      return skewness;
    }
    //---------------------------------------------------------------
    /// <summary>
    /// Computes the skewness of an array which may contain invalid data
    /// (i.e. <c>Double.NaN</c>)
    /// with correction for bias with the
    /// specified <see cref="BiasType"/>.
    /// </summary>
    /// <param name="data">The array to compute skewness for.</param>
    /// <param name="type">The <see cref="BiasType"/>.</param>
    /// <returns>The skewness of the sample.</returns>
    /// <exception cref="InvalidArgumentException">Thrown if length of data is less than three.</exception>
    public static double NaNSkewness( DoubleVector data,
                                      BiasType         type )
    {
      // Two sample sizes (3) needed to compute stdev
      // which is needed to compute skewness with bias
      // correction

      ArrayList  indices = new ArrayList();

      int i;
      for( i=0; i<data.Length; i++ )
      {
        if ( ! Double.IsNaN( data[i] ) )
        {
          // Only positions of non-NaN values are kept, so every later count and divisor uses the
          // valid-value count, not data.Length. For {1,NaN,2,6}, n is 3 and the result equals
          // Skewness of {1,2,6}.
          indices.Add( i );
        }
      }
      // The three-value minimum applies after NaNs are dropped. A long vector with only two
      // numbers still throws.
      if ( indices.Count < 3 )
      {
        throw new InvalidArgumentException( "NaNSkewness requires at least three non-NaN elements." );
      }

      double  diff;

      // Two summations to be faster
      // 1. Sum of all its elements
      double sum = 0;
      for ( i=0; i<indices.Count; i++ )
      {
        // The ArrayList holds boxed ints, so each entry is unboxed with (int) before it is used as
        // an index.
        sum += ((DoubleVector)data)[(int) indices[i]];
      }

      double mean = sum / indices.Count;

      // 2. Sum of the cubes and squares of the *difference* of each element
      //    from the sample mean. We can use this to calculate the variance
      //    using the *simple* forumla.
      double v = 0;
      double s3 = 0;
      for ( i=0; i<indices.Count; i++ )
      {
        diff = ((DoubleVector)data)[(int) indices[i]]-mean;
        v += (diff*diff);
        s3 += Math.Pow( diff, 3 );
      }

      //---- Variance ----//
      double var;
      if ( type ==  BiasType.Biased )
      {
        // The divisor is indices.Count, the valid-value count, not data.Length.
        var = v / indices.Count;
      }
      else
      {
        var = v / ( indices.Count -1 );
      }

      //---- Normalize to get skewness ----//
      double skewness = s3 / Math.Pow( Math.Sqrt( var ), 3 );

      //---- Correct for bias is unbiased estimator
      //     is requested          ----//

      double cnt = (double) indices.Count;
      if ( type == BiasType.Unbiased )
      {
        // n here is the non-NaN count, so the correction factor matches the values actually used.
        skewness = ( cnt / ( ( cnt - 1 ) * ( cnt - 2 ) ) ) * skewness;

      }
      else
      {
        skewness = skewness / cnt ;
      }

      return skewness;
    }

    /// <summary>
    /// Computes the skewness of an array which may contain invalid data
    /// (i.e. <c>Double.NaN</c>)
    /// with correction for bias with the
    /// specified <see cref="BiasType"/>.
    /// </summary>
    /// <param name="data">The array to compute skewness for.</param>
    /// <param name="type">The <see cref="BiasType"/>.</param>
    /// <returns>The skewness of the sample.</returns>
    /// <exception cref="InvalidArgumentException">Thrown if length of data is less than three.</exception>
    public static double NaNSkewness( double[] data,
                                      BiasType type )
    {
      // Two sample sizes (3) needed to compute stdev
      // which is needed to compute skewness with bias
      // correction

      ArrayList  indices = new ArrayList();

      int i;
      for( i=0; i<data.Length; i++ )
      {
        if ( ! Double.IsNaN( data[i] ) )
        {
          // Positions are collected first so that the later passes visit only valid values in
          // their original order.
          indices.Add( i );
        }
      }
      // Three valid values are required because the unbiased factor divides by (n-1)(n-2) for that
      // count.
      if ( indices.Count < 3 )
      {
        throw new InvalidArgumentException( "NaNSkewness requires at least three non-NaN elements." );
      }

      double  diff;

      // Two summations to be faster
      // 1. Sum of all its elements
      double sum = 0;
      for ( i=0; i<indices.Count; i++ )
      {
        sum += data[(int) indices[i]];
      }

      double mean = sum / indices.Count;

      // 2. Sum of the cubes and squares of the *difference* of each element
      //    from the sample mean. We can use this to calculate the variance
      //    using the *simple* forumla.
      double v = 0;
      double s3 = 0;
      for ( i=0; i<indices.Count; i++ )
      {
        diff = data[(int) indices[i]]-mean;
        v += (diff*diff);
        s3 += Math.Pow( diff, 3 );
      }

      //---- Variance ----//
      double var;
      if ( type ==  BiasType.Biased )
      {
        var = v / indices.Count;
      }
      else
      {
        var = v / ( indices.Count -1 );
      }

      //---- Normalize to get skewness ----//
      double skewness = s3 / Math.Pow( Math.Sqrt( var ), 3 );

      //---- Correct for bias is unbiased estimator
      //     is requested          ----//

      double cnt = (double) indices.Count;
      if ( type == BiasType.Unbiased )
      {
        // This correction uses the non-NaN count. With NaNs removed it gives the same result as
        // Skewness on the remaining values.
        skewness = ( cnt / ( ( cnt - 1 ) * ( cnt - 2 ) ) ) * skewness;

      }
      else
      {
        skewness = skewness / cnt ;
      }

      return skewness;
    }
  }
}
