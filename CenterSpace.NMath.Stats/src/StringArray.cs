/*
 * Wraps a string array as a hashable, comparable key and gathers static helpers over plain string
 * arrays: building and copying, joining and splitting, filtering, padding, and reading or writing
 * text files. The wrapper keeps a reference to the caller's array; equality uses ordinal element
 * comparison while ordering uses each string's CompareTo. The splitting helpers feed
 * ParseStatement, which strips block comments and keeps only assignment-like pieces. Several
 * helpers change the passed array in place instead of returning a new one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;

namespace CenterSpace.NMath.Stats
{
  internal class StringArray : IComparable
  {
    private int hashCode = -1;

    #region Object Construction and Beyond

    internal StringArray( String [] sArray )
    {
      this.sArray = sArray;
    }

    internal StringArray( String [] sArray, bool sort )
    {
      this.sArray = sArray;
      if( sort ) Array.Sort( this.sArray );
    }

    public static implicit operator String[]( StringArray stringArray )
    {
      return stringArray.sArray;
    }

    /// <summary>
    /// Hashes the concatenation of all elements once and caches it, so {"ab","c"} and {"a","bc"}
    /// share a hash while Equals still tells them apart.
    /// </summary>
    public override int GetHashCode()
    {
      if( hashCode == -1 )
      {
        StringBuilder sb = new StringBuilder();
        for( int i = 0; i < sArray.Length; i++ ) sb.Append( sArray[i] );
        hashCode = sb.ToString().GetHashCode();
      }
      return hashCode;
    }

    public override bool Equals( object obj )
    {
      StringArray stringArray = obj as StringArray;
      return StringArray.Equals( sArray, stringArray.sArray );
    }

    public override string ToString()
    {
      return Functions.ToString( sArray, "," );
    }

    public int CompareTo( object obj )
    {
      StringArray stringArray = obj as StringArray;
      return StringArray.Compare( sArray, stringArray.sArray );
    }


    #endregion

    private string [] sArray;

    #region Functions that return a string[].
    /// <summary>
    /// Prefixes each element's text with paste; the overload below appends it instead.
    /// </summary>
    internal static string[] Paste( string paste, ICollection c )
    {
      StringList newList = new StringList();
      IEnumerator iEnumerator = c.GetEnumerator();
      while( iEnumerator.MoveNext() )
      {
        newList.Add( paste + iEnumerator.Current );
      }
      return newList.ToArray();
    }

    internal static string[] Paste( ICollection c, string paste )
    {
      StringList newList = new StringList();
      IEnumerator iEnumerator = c.GetEnumerator();
      while( iEnumerator.MoveNext() )
      {
        newList.Add( iEnumerator.Current + paste );
      }
      return newList.ToArray();
    }

    /// <summary>
    /// Works from a copy so later slots still read original values; {"a","b","c"} becomes
    /// {"c","b","a"}.
    /// </summary>
    internal static void Reverse( String[] sArray )
    {
       String[] rsArray = Copy(sArray);
       for( int i = 0; i < sArray.Length; i++ )
       {
          sArray[i] = rsArray[sArray.Length - i - 1];
       }
    }

    internal static String[] Filter( String[] sArray, String filter )
    {

      // Empty, null or "*" returns the very same array. Otherwise an element is kept when the
      // pattern matches anywhere in it; any exception, such as from an invalid pattern or a null
      // element, yields an empty array.
      if( filter == "" || filter == null || filter == "*" ) return sArray;

      try
      {
        StringList newList = new StringList();

        for( int i = 0; i < sArray.Length; i++ )
          if( Regex.Match( sArray[i], filter ).Success ) newList.Add( sArray[i] );
        return newList.ToArray();
      }
      catch( Exception )
      {
        return new String[ 0 ];
      }
    }

    /// <summary>
    /// Replaces exact matches of aStr in place and returns how many changed.
    /// </summary>
    internal static int Replace( String[] c, string aStr, string bStr )
    {
      int nReplaced = 0;
      for( int i = 0; i < c.Length; i++ )
        if( c[ i ] == aStr )
        {
          c[ i ] = bStr;
          nReplaced++;
        }
      return nReplaced;
    }

    internal static void ToLower( String[] sArray )
    {
      for( int i = 0; i < sArray.Length; i++ ) sArray[ i ] = sArray[ i ].ToLower();
    }

    internal static void ToUpper( String[] sArray )
    {
      for( int i = 0; i < sArray.Length; i++ ) sArray[ i ] = sArray[ i ].ToUpper();
    }

    /// <summary>
    /// Puts linker between elements only, so an empty array gives an empty string and one element
    /// gives itself.
    /// </summary>
    internal static String ToString( String[] sArray, String linker )
    {
      StringBuilder sb = new StringBuilder();
      for( int i = 0; i < sArray.Length - 1; i++ )
      {
        sb.Append( sArray[ i ] );
        sb.Append( linker );
      }
      if( sArray.Length > 0 ) sb.Append( sArray[ sArray.Length - 1 ] );
      return sb.ToString();
    }

    internal static String ToString( String[] sArray )
    {
      return StringArray.ToString( sArray, "," );
    }

    internal static bool Equals( String[] array1, String[] array2 )
    {
      if( array1.Length != array2.Length ) return false;
      for( int i = 0; i < array1.Length; i++ )
      {
        if( array1[i] != array2[i] ) return false;
      }
      return true;
    }

    /// <summary>
    /// Element-by-element order decided by the first differing string; a shorter array that is a
    /// prefix of the longer sorts first.
    /// </summary>
    internal static int Compare( String[] array1, String[] array2 )
    {
      int a1Length = array1.Length, a2Length = array2.Length;
      int n = Math.Min( a1Length, a2Length );
      for( int i = 0; i < n; i++ )
      {
        int comp = array1[i].CompareTo( array2[i] );
        if( comp != 0 ) return comp;
      }
      if( a1Length > a2Length ) return 1;
      else if( a1Length < a2Length ) return -1;
      return 0;
    }

    internal static String[] New( int count, String initValue )
    {
      String[] sArray = new String[ count ];
      for( int i = 0; i < count; i++ ) sArray[ i ] = initValue;
      return sArray;
    }

    /// <summary>
    /// Calls ToString on every element, so elements must be non-null.
    /// </summary>
    internal static String[] ToArray( ICollection ic )
    {
      String[] sArray = new String[ ic.Count ];
      IEnumerator ie = ic.GetEnumerator();
      for( int i = 0; ie.MoveNext(); ) sArray[ i++ ] = ie.Current.ToString();
      return sArray;
    }

    /// <summary>
    /// Skips the first index items; with 5 items and index 2 the result holds items 2, 3 and 4 as
    /// text.
    /// </summary>
    internal static String[] ToArray( int index, ICollection ic )
    {
      String[] sArray = new String[ ic.Count - index ];

      IEnumerator ie = ic.GetEnumerator();
      for( int i = 0, j = 0; ie.MoveNext(); j++ )
        if( j >= index ) sArray[ i++ ] = ie.Current.ToString();
      return sArray;
    }

    /// <summary>
    /// Takes up to length items starting at index; slots left over when the collection runs out
    /// stay null.
    /// </summary>
    internal static String[] ToArray( int index, int length, ICollection ic )
    {
      String[] sArray = new String[ length ];

      IEnumerator ie = ic.GetEnumerator();
      for( int i = 0, j = 0; ie.MoveNext(); j++ )
        if( j >= index )
        {
          if( i == length ) break;
          sArray[ i++ ] = ie.Current.ToString();
        }
      return sArray;
    }

    internal static String[] ToArray( double[] dArray, String format )
    {
      String[] sArray = new String[ dArray.Length ];

      for( int i = 0; i < dArray.Length; i++ )
        sArray[i] = Numerics.ToString( dArray[ i ], format );
      return sArray;
    }

    internal static String[] Merge( String[] s1, String[] s2 )
    {
      String[] sArray = new String[ s1.Length + s2.Length ];
      Array.Copy( s1, 0, sArray, 0, s1.Length );
      Array.Copy( s2, 0, sArray, s1.Length, s2.Length );
      return sArray;
    }

    /// <summary>
    /// Removes and returns the first element, replacing the caller's variable with a shorter array;
    /// needs at least one element.
    /// </summary>
    internal static String TrimFront( ref String[] s1 )
    {
      String sc = s1[ 0 ];
      String[] sArray = new String[ s1.Length - 1 ];
      Array.Copy( s1, 1, sArray, 0, sArray.Length );
      s1 = sArray;
      return sc;
    }

    /// <summary>
    /// Removes and returns the last element the same way.
    /// </summary>
    internal static String Trim( ref String[] s1, int length )
    {
      String sc = s1[ s1.Length - 1 ];
      String[] sArray = new String[ s1.Length - 1 ];
      Array.Copy( s1, 0, sArray, 0, sArray.Length );
      s1 = sArray;
      return sc;
    }

    /// <summary>
    /// Shallow copy; null in gives null out.
    /// </summary>
    internal static String[] Copy( String[] sArray )
    {
      if( sArray == null ) return null;
      String[] newArray = new String[ sArray.Length ];
      Array.Copy( sArray, newArray, sArray.Length );
      return newArray;
    }

    internal static void Fill( String[] sArray, String str )
    {
       for( int i = 0; i < sArray.Length; i++ ) sArray[i] = str;
    }

    internal static String[] SubArray( String[] sArray, Subset subset )
    {
      String[] sArray2 = new String[ subset.Length ];
      int[] indices = subset.Indices;
      for( int i = 0; i < indices.Length; i++ ) sArray2[ i ] = sArray[ indices[ i ] ];
      return sArray2;
    }

    internal static int CountIf( String[] sArray, FOsTob ap )
    {
      int count = 0;
      for( int i = 0; i < sArray.Length; i++ )
      {
        bool p = ap.Predicate( sArray[ i ] );
        if( p ) count++;
      }
      return count;
    }

    /// <summary>
    /// Builds a Set of type SortedSet from the array and returns its keys as strings.
    /// </summary>
    internal static String[] Unique( String[] sArray )
    {
      // Use set operations to find unique elements.
      Set set = new Set( sArray, SetType.SortedSet );
      return StringArray.ToArray( set.Keys );
    }
    #endregion

    #region Other functions

    internal static String[] Split( String str )
    {
      return Split( str, " \t,;" );
    }

    /// <summary>
    /// Skips runs of delimiter characters and takes each run of other characters as one trimmed
    /// token, so no empty tokens appear: "a, b;;c" with the default delimiters gives {"a","b","c"}.
    /// </summary>
    internal static String[] Split( String str, String delim )
    {
      StringList tmp = new StringList();

      for( int i = 0; i < str.Length; )
      {
        while( ( i < str.Length ) && ( delim.IndexOf( str[ i ] ) >= 0 ) ) i++;		// skip empty strings
        int n = 0;
        while( ( i < str.Length ) && ( delim.IndexOf( str[ i ] ) < 0 ) )
        {
          n++;
          i++;
        }
        if( n > 0 )
        {
          String str2 = str.Substring( i - n, n );
          tmp.Add( str2.Trim() );
        }
        while( ( i < str.Length - 1 ) && ( delim.IndexOf( str[ i ] ) >= 0 ) ) i++;
      }
      return tmp.ToArray();
    }

    internal static String[] ParseStatement( String str )
    {
      //// Remove comments
      String regex = @"/\*[\s\S]*?\*/";
      String newStr = Regex.Replace( str, regex, String.Empty );

      /// Get statements.
      String[] sArray = StringArray.Split( newStr, ";" );

      IntList indices = new IntList();
      for( int i = 0; i < sArray.Length; i++ )
        if( sArray[ i ].IndexOf( "=" ) >= 0 ) indices.Add( i );

      return StringArray.SubArray( sArray, new Subset( indices.ToArray() ) );
    }

    internal static String[] Split2( String str, string delim )
    {

      // Create the parenthesis mask
      bool[] mask = new bool[ str.Length ];
      // Marks every character from a '(' through its matching ')' so delimiters inside parentheses
      // do not split; nested pairs are tracked with a depth counter, and a '(' with no closing
      // match leaves nothing marked.
      for( int i = 0; i < mask.Length; i++ )
      {
        if( str[ i ] == '(' )
        {
          int l = 0, from = i;
          i++;
          for( ; i < mask.Length; i++ )
          {
            if( str[ i ] == '(' ) l++;
            if( str[ i ] == ')' )
            {
              if( l == 0 ) break;
              l--;
            }
          }
          if( i < mask.Length ) for( int j = from; j <= i; j++ ) mask[ j ] = true;
        }
      }

      StringList tmp = new StringList();

      // Tokenizes like Split, except marked characters never count as delimiters: "f(a,b), c"
      // gives {"f(a,b)","c"}.
      for( int i = 0; i < str.Length; )
      {
        while( ( i < str.Length ) && !mask[ i ] && ( delim.IndexOf( str[ i ] ) >= 0 ) ) i++;		// skip empty strings
        int n = 0;
        while( ( i < str.Length ) && ( ( delim.IndexOf( str[ i ] ) < 0 ) || mask[ i ] ) )
        {
          n++;
          i++;
        }
        if( n > 0 )
        {
          String str2 = str.Substring( i - n, n );
          tmp.Add( str2.Trim() );
        }
        while( ( i < str.Length - 1 ) && !mask[ i ] && ( delim.IndexOf( str[ i ] ) >= 0 ) ) i++;
      }
      return tmp.ToArray();
    }

    internal static String[] Split2( String str )
    {
      string delim = " \t,;";
      return Split2( str, delim );
    }


    /// <summary>
    /// Pads each shorter string to length with spaces. Longer strings are cut to length when
    /// truncateOnly is set; otherwise their tail is replaced by their 1-based position, so with
    /// length 5 the twelfth element "abcdefgh" becomes "abc12". Throws ArgumentException when the
    /// position has more digits than length.
    /// </summary>
    internal static void FixLength( String[] sArray, int length, bool truncateOnly )
    {
      int id = 1;
      for( int i = 0; i < sArray.Length; i++ )
      {
        string str = sArray[ i ];
        if( sArray[ i ].Length <= length )
        {
           sArray[i] = str.PadRight( length, ' ' );
        }
        else if( truncateOnly )
        {
          sArray[ i ] = str.Substring( 0, length );
        }
        else
        {
          String si = id.ToString();
          if( si.Length > length ) throw new ArgumentException( "Invalid argument length." );
          int idx = length - si.Length;
          String l = str.Substring( 0, idx );
          sArray[ i ] = l + si;
        }
        id++;
      }
    }

    /// <summary>
    /// Returns 0 for an empty array.
    /// </summary>
    internal static int MaxLength( String[] sArray )
    {
      int mLength = 0;
      for( int i = 0; i < sArray.Length; i++ )
      {
        if( sArray[ i ].Length > mLength ) mLength = sArray[ i ].Length;
      }
      return mLength;
    }

    #endregion

    /// <summary>
    /// Opens an existing file, trims each line and drops the lines left empty.
    /// </summary>
    internal static string[] LoadText( String fileName )
    {
      StringList sList = new StringList();
      FileStream fStr = new FileStream( fileName, FileMode.Open );
      StreamReader sr = new StreamReader( fStr );

      String str;

      while( ( str = sr.ReadLine() ) != null )
      {
        str = str.Trim();
        if( str.Length > 0 ) sList.Add( str );
      }

      sr.Close();
      fStr.Close();

      return sList.ToArray();
    }

    /// <summary>
    /// Reads the whole file and splits it with Split on the given delimiter characters, so line
    /// breaks separate tokens only if delims contains them.
    /// </summary>
    internal static string[] LoadText( String fileName, string delims )
    {
      FileStream fStr = new FileStream( fileName, FileMode.Open );
      StreamReader sr = new StreamReader( fStr );

      string txt = sr.ReadToEnd();
      string[] sArray = Split( txt, delims );

      sr.Close();
      fStr.Close();

      return sArray;
    }

    /// <summary>
    /// Creates or overwrites the file and writes each item's ToString on its own line.
    /// </summary>
    internal static void SaveText( String fileName, IList list )
    {
      FileStream fStr = new FileStream( fileName, FileMode.Create );
      StreamWriter sw = new StreamWriter( fStr );

      for( int i = 0; i < list.Count; i++ ) sw.WriteLine( list[ i ].ToString() );

      sw.Close();
      fStr.Close();
    }
  }
}
