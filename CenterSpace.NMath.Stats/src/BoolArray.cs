/*
 * Wraps a bool array so it can serve as a hashable, comparable key, and gathers static helpers
 * that build, fill, copy, slice and join plain bool arrays. The wrapper keeps a reference to the
 * caller's array rather than a copy, and its implicit conversion hands that same array back.
 * Equality, ordering and hashing all read the element values, so two wrappers over equal contents
 * compare equal and hash alike.
 */
using System;
using System.Collections;

namespace CenterSpace.NMath.Stats
{
  internal class BoolArray : IComparable
  {
    /// <summary>
    /// Cached hash; -1 means not yet computed, so a hash that really equals -1 is recomputed on
    /// every call.
    /// </summary>
    private int hashCode = -1;

    internal BoolArray( bool[] bArray )
    {
      this.bArray = bArray;
    }

    /// <summary>
    /// With sort set, the caller's own array is sorted in place, putting all false values before
    /// true ones.
    /// </summary>
    internal BoolArray( bool[] bArray, bool sort )
    {
      this.bArray = bArray;
      if( sort ) Array.Sort( this.bArray );
    }

    public static implicit operator bool[]( BoolArray boolArray )
    {
      return boolArray.bArray;
    }

    /// <summary>
    /// Encodes each element as a character (true as '0', false as '1') and hashes the resulting
    /// string once, so the cached value reflects the contents at the first call.
    /// </summary>
    public override int GetHashCode()
    {
      if( hashCode == -1 )
      {
        char[] chars = new char[ bArray.Length ];
        for( int i = 0; i < bArray.Length; i++ )
        {
          if( bArray[ i ] ) chars[ i ] = '0'; else chars[ i ] = '1';
        }
        hashCode = new String( chars ).GetHashCode();
      }
      return hashCode;
    }

    public override bool Equals( object obj )
    {
      BoolArray boolArray = obj as BoolArray;
      return BoolArray.Equals( bArray, boolArray.bArray );
    }

    public override string ToString()
    {
      return Functions.ToString( bArray, "," );
    }

    public int CompareTo( object obj )
    {
      BoolArray boolArray = obj as BoolArray;
      return BoolArray.Compare( bArray, boolArray.bArray );
    }

    private bool[] bArray;

    #region Static functions returning a bool[]

    internal static int Count( bool[] array )
    {
      int c = 0;
      for( int i = 0; i < array.Length; i++ )
        if( array[ i ] ) c++;
      return c;
    }

    internal static bool Equals( bool[] array1, bool[] array2 )
    {
      if( array1.Length != array2.Length ) return false;
      for( int i = 0; i < array1.Length; i++ )
      {
        if( array1[ i ] != array2[ i ] ) return false;
      }
      return true;
    }

    /// <summary>
    /// Lexicographic order: the first differing element decides, with false before true; if one
    /// array is a prefix of the other, the shorter sorts first. For example {false, true} against
    /// {true} gives -1 at index 0.
    /// </summary>
    internal static int Compare( bool[] array1, bool[] array2 )
    {
      int a1Length = array1.Length, a2Length = array2.Length;
      int n = Math.Min( a1Length, a2Length );
      for( int i = 0; i < n; i++ )
      {
        int comp = array1[ i ].CompareTo( array2[ i ] );
        if( comp != 0 ) return comp;
      }
      if( a1Length > a2Length ) return 1;
      else if( a1Length < a2Length ) return -1;
      return 0;
    }

    internal static bool[] New( int count, bool aBool )
    {
      bool[] bArray = new bool[ count ];
      // A freshly created bool array already holds false, so only a true fill needs the extra
      // pass.
      if( !aBool ) return bArray;
      Fill( bArray, aBool );
      return bArray;
    }

    internal static bool[] Convert( ICollection c )
    {
      bool[] bArray = new bool[ c.Count ];
      IEnumerator it = c.GetEnumerator();
      for( int i = 0; i < bArray.Length; i++ )
      {
        it.MoveNext();
        String s = it.Current.ToString();
        // Blank, "F", "FALSE" or "N/A" in any case, "." and "?" all map to false; any other value
        // goes to Convert.ToBoolean, which throws for text it cannot parse.
        if( s == "" || s == "F" || s.ToUpper() == "FALSE" || s.ToUpper() == "N/A" || s == "." || s == "?" )
          bArray[ i ] = false;
        else
          bArray[ i ] = System.Convert.ToBoolean( it.Current );
      }
      return bArray;
    }

    internal static void Fill( bool[] bArray, int from, int length, bool aBool )
    {
      for( int i = from; i < from + length; i++ ) bArray[ i ] = aBool;
    }

    internal static void Fill( bool[] bArray, bool aBool )
    {
      Fill( bArray, 0, bArray.Length, aBool );
    }

    internal static bool[] Copy( bool[] bArray )
    {
      if( bArray == null ) return null;
      bool[] newArray = new bool[ bArray.Length ];
      Array.Copy( bArray, newArray, bArray.Length );
      return newArray;
    }

    internal static bool[] ToArray( ICollection c )
    {
      bool[] bArray = new bool[ c.Count ];
      c.CopyTo( bArray, 0 );
      return bArray;
    }

    internal static bool[] Append( bool[] b1, bool[] b2 )
    {
      bool[] bArray = new bool[ b1.Length + b2.Length ];
      Array.Copy( b1, 0, bArray, 0, b1.Length );
      Array.Copy( b2, 0, bArray, b1.Length, b2.Length );
      return bArray;
    }

    /// <summary>
    /// Drops length elements from the end: a 5-element array with length 2 yields its first 3.
    /// </summary>
    internal static bool[] Truncate( bool[] b1, int length )
    {
      bool[] bArray = new bool[ b1.Length - length ];
      Array.Copy( b1, 0, bArray, 0, bArray.Length );
      return bArray;
    }

    /// <summary>
    /// Drops length elements from the front, keeping the rest in order.
    /// </summary>
    internal static bool[] TruncateLeft( bool[] b1, int length )
    {
      bool[] bArray = new bool[ b1.Length - length ];
      Array.Copy( b1, length, bArray, 0, bArray.Length );
      return bArray;
    }

    /// <summary>
    /// Picks elements in the order of subset.Indices, so an index may appear more than once in the
    /// result.
    /// </summary>
    internal static bool[] SubArray( bool[] bArray, Subset subset )
    {
      bool[] bArray2 = new bool[ subset.Length ];
      int[] indices = subset.Indices;
      for( int i = 0; i < indices.Length; i++ ) bArray2[ i ] = bArray[ indices[ i ] ];
      return bArray2;
    }

    #endregion
  }
}
