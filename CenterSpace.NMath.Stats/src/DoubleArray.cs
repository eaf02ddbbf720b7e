/*
 * Holds static helpers for plain double arrays: building, copying and reshaping them, sorting with
 * index tracking, tie-aware ranking, order selection, predicate filtering and counting,
 * descriptive statistics and empirical p-values taken from a sample. The sort, rank and order
 * helpers share the private DI struct, which pairs each value with its original position so the
 * index can be recovered after Array.Sort. Median relies on KthLargest, and ToZScore, Correlation
 * and the p-value helpers build on Mean, Variance, SD and CountIf. Some helpers change the
 * caller's array in place (Sort, Fill, ToFrequency, ToZScore, Apply, Reverse, KthLargest, and the
 * sort flag of the p-value and CI helpers), while others return new arrays. An instance only wraps
 * an array for lexicographic comparison and string output.
 */
using System;
using System.Text;
using System.Collections;

using CenterSpace.NMath.Core;
using CenterSpace.NMath.Stats;

namespace CenterSpace.NMath.Stats
{
#region DoubleArray class

internal class DoubleArray : IComparable
{
    /// <summary>
    /// Holds the caller's array itself, not a copy, so later changes by either side are visible to
    /// the other.
    /// </summary>
    double[] dArray;

//--------------------------------------------------------------- constructors
//
    internal DoubleArray( double[] dArray )
    {
        this.dArray = dArray;
    }

    internal DoubleArray( double[] dArray, bool sort )
    {
        this.dArray = dArray;
        // Sorts the caller's array in place because the field refers to it directly.
        if ( sort ) Array.Sort( this.dArray );
    }

//------------------------------------------------------------ static functions
// 
    internal static double[] Append( double[] dArray, double d )
    {
        int size = dArray.Length;
        // Returns a new array one longer and leaves the input untouched, e.g. [1,2] with 3 gives
        // [1,2,3].
        double[] newArray = new double[size+1];
        Array.Copy(dArray,0,newArray,0,size);      
        newArray[size] = d;
        return newArray;
    }

    internal static double[] Drop( double[] dArray, int index )
    {
        int size = dArray.Length;
        // An out-of-range index returns the same array instance rather than a copy; otherwise,
        // e.g. [a,b,c,d] with index 1 copies a and then the 2 elements after index 1, giving
        // [a,c,d].
        if ( index < 0 || index >= size ) return dArray;
        double[] newArray = new double[size-1];
        Array.Copy(dArray,0,newArray,0,index);
        Array.Copy(dArray,index+1,newArray,index,size-1-index);
        return newArray;
    }

    internal static double Median( double[] dArray )
    {
        int n = dArray.Length;

        // KthLargest reorders its argument, so working on a copy keeps the caller's array intact;
        // an empty input reaches KthLargest with K = 0 and throws IndexOutOfRangeException.
        double[] d = Copy(dArray);

        // For even n the two middle order statistics are averaged, e.g. [4,1,3,2] gives (2+3)/2 =
        // 2.5; for odd n = 5 the 3rd smallest is returned.
        if ( n%2 == 0 )
        {
            double a = KthLargest(d,n/2);
            double b = KthLargest(d,n/2+1);
            return (a+b)/2;
        }
        else
        {
            return KthLargest(d,(n+1)/2);
        }
    }

    internal static bool IsSorted( double[] dArray )
    {
        // Checks for non-decreasing order; empty and one-element arrays count as sorted.
        for ( int i=1; i < dArray.Length; i++ )
        {
            if ( dArray[i] < dArray[i-1] ) return false;
        }

        return true;
    }
   
    internal static int[] Sort( double[] dArray )
    {
        // Sorts dArray in place and returns, for each sorted position, the original index, e.g.
        // [3,1,2] becomes [1,2,3] with indices [1,2,0]; the relative order of equal values is not
        // preserved by Array.Sort.
        int[] index = new int[dArray.Length];

        DI[] array = new DI[index.Length];
        for ( int i = 0; i < array.Length; i++ )
        {
            array[i] = new DI(i,dArray[i]);
        }

        Array.Sort( array );

        for ( int i = 0; i < array.Length; i++ )
        {
            dArray[i] = array[i].d2;
            index[i] = array[i].i1;
        }

        return index;
    }

    internal static int[] Rank( double[] dArray )
    {
        // Returns each element's 0-based position in sorted order without touching the input, e.g.
        // [3,1,2] gives [2,0,1]; tied values get distinct ranks in no fixed order.
        int[] index = new int[dArray.Length];

        DI[] array = new DI[index.Length];
        for ( int i = 0; i < array.Length; i++ )
        {
            array[i] = new DI(i,dArray[i]);
        }

        Array.Sort( array );

        for ( int i = 0; i < index.Length; i++ )
        {
            index[array[i].i1] = i;
        }

        return index;
    }

    // indices that would sort the array
    internal static int[] Order( double[] dArray )
    {
        // Same pairing as Rank but records the inverse permutation, e.g. [3,1,2] gives [1,2,0];
        // the input is not modified.
        int[] index = new int[dArray.Length];

        DI[] array = new DI[index.Length];
        for ( int i = 0; i < array.Length; i++ )
        {
            array[i] = new DI(i,dArray[i]);
        }

        Array.Sort( array );

        for ( int i = 0; i < index.Length; i++ )
        {
            index[i] = array[i].i1;
        }

        return index;
    }

    internal static double[] Rank( double[] dArray, out double s )
    {
        // Normalize factor for tie correction.
        // Note: cubic stays constant, do compute here only for convenience
        int n = dArray.Length;
        double cubic = Numerics.Cubic(n);

        // Returns 1-based ranks where tied values share the mean of their positions, and sets s to
        // the sum of t*t*t - t over tie groups of size t divided by Cubic(n) - n.
        double[] rank = new double[dArray.Length];

        DI[] array = new DI[rank.Length];
        for ( int i = 0; i < array.Length; i++ )
        {
            array[i] = new DI(i,dArray[i]);
        }

        Array.Sort( array );

        // raking, taking ties into account
        s = 0;
        int row = 0;
        while (row < rank.Length)
        {
            int tieRow = row;
            double value = array[tieRow].d2;
            // The do-while always advances at least once, so an untied value forms a group of one;
            // sorting puts equal values next to each other so one scan finds each group.
            do tieRow++; while (tieRow < rank.Length && array[tieRow].d2 == value);

            int nTies = tieRow - row;
            s += nTies * nTies * nTies - nTies;
            // Ranks row+1 through row+nTies average to row + (nTies+1)/2, e.g. [10,20,20,30] gives
            // ranks [1,2.5,2.5,4] and adds 6 to s for the pair.
            double midVal = row + (nTies + 1) / 2.0;
            for (int i = 0; i < nTies; i++)
            {
                rank[array[row + i].i1] = midVal;
            }
            row = tieRow;
        }

        s /= (cubic - n);

        return rank;
    }


    internal static bool HasMissingData( double[] dArray )
    {
        for ( int i = 0; i < dArray.Length; i++ )
        {
            if ( Numerics.IsMissing( dArray[i] ) ) return true;
        }

        return false;
    }

    internal static double[] RemoveMissingData( double[] dArray )
    {
        DoubleList list = new DoubleList();
        // Presetting capacity to the input length avoids regrowth; the result keeps the original
        // order of non-missing values, tested with Numerics.IsMissing.
        list.Capacity = dArray.Length;

        for ( int i = 0; i < dArray.Length; i++ )
        {
            if ( !Numerics.IsMissing( dArray[i] ) ) list.Add( dArray[i] );
        }


        return list.ToArray();
    }

    internal static double[] Random( int size )
    {
        double[] d = new double[size];
        // A fresh generator is created on each call and each value comes from its NextDouble.
        RandGenMTwist rng = new RandGenMTwist();
        for ( int i = 0; i < d.Length; i++ )
        {
            d[i] = rng.NextDouble();
        }
        return d;
    }

    internal static double[] Filter( double[] dArray, string filter )
    {
        // An empty, null or "*" filter returns the input instance itself, not a copy.
        if ( filter == "" || filter == null || filter == "*" ) return dArray;

        try
        {
            DoubleList dArrayList = new DoubleList();
            FOdTob fo = FOdTob.GetInstance( filter );

            for ( int i = 0; i < dArray.Length; i++ )
            {
                if ( fo.Predicate( dArray[i] ) ) dArrayList.Add( dArray[i] );
            }

            return dArrayList.ToArray();
        }
        catch ( Exception )
        {
            // Any exception while building or evaluating the filter yields an empty array, the
            // same result as a filter that matches nothing.
            return new double[0];
        }
    }

    internal static double KthLargest( double[] dArray, int K )
    {
        // Quickselect with median-of-three pivots that returns the element at ascending position
        // K-1 (K = 1 is the smallest) and leaves dArray partly reordered; K must lie in [1,
        // Length], e.g. [5,1,4,2,3] with K = 2 returns 2.
        int lower = 0, upper = dArray.Length - 1;
        int elem, guard, winner;

        elem = K - 1;

        while ( true )
        {
            // Once at most two elements remain in the window they are put in order and the target
            // slot holds the answer.
            if ( upper <= lower + 1 )
            {
                if ( upper == lower + 1 && dArray[upper] < dArray[lower] )
                {
                    Numerics.Swap( ref dArray[lower], ref dArray[upper] );
                }

                return dArray[elem];
            }

            int middle = (lower + upper) >> 1;
            // Moving the middle element to lower+1 and ordering the three values leaves
            // dArray[lower] <= pivot <= dArray[upper], which stops both scans below without bounds
            // checks.
            Numerics.Swap( ref dArray[middle], ref dArray[lower + 1] );


            /* arrange dArray[lower] <= dArray[lower+1] <= dArray[upper] */
            if ( dArray[lower] > dArray[upper] )
            {
                Numerics.Swap( ref dArray[lower], ref dArray[upper] );
            }

            if ( dArray[lower + 1] > dArray[upper] )
            {
                Numerics.Swap( ref dArray[lower + 1], ref dArray[upper] );
            }

            if ( dArray[lower] > dArray[lower + 1] )
            {
                Numerics.Swap( ref dArray[lower], ref dArray[lower + 1] );
            }

            guard = lower + 1;
            winner = upper;
            double pivot = dArray[lower + 1];

            while ( true )
            {
                do guard++; while ( dArray[guard] < pivot );
                do winner--; while ( dArray[winner] > pivot );

                if ( winner < guard ) break;

                Numerics.Swap( ref dArray[guard], ref dArray[winner] );
            }

            /* Insert partitioning element */
            dArray[lower + 1] = dArray[winner];
            dArray[winner] = pivot;

            // The search narrows to the side holding elem; when winner equals elem both bounds
            // move, upper drops below lower, and the next pass returns the pivot already in its
            // final slot.
            if ( winner >= elem ) upper = winner - 1;
            if ( winner <= elem ) lower = guard;
        }
    }


    // reverse (in place)
    internal static void Reverse( double[] dArray )
    {
        // A copy is read from because reversing in one array would overwrite values not yet read,
        // e.g. [1,2,3] becomes [3,2,1].
        double[] copy = Copy( dArray );
        for ( int i = 0; i < dArray.Length; i++ )
        {
            dArray[i] = copy[dArray.Length - i - 1];
        }
    }

    internal static double[][] ToLowerTriangle( double[] dArray, int dimension )
    {
        // check size
        int n = dimension * (dimension + 1) / 2;
        // A packed lower triangle of dimension d has d(d+1)/2 values read row by row, e.g. d = 3
        // needs 6 values giving rows [a0], [a1,a2], [a3,a4,a5].
        if ( dArray.Length != n )
        {
            throw new ArgumentException( "Invalid array: " + n + " elements expected.");
        }

        double[][] lt = new double[dimension][];

        int index = 0;
        for ( int i = 0; i < dimension; i++ )
        {
            lt[i] = new double[i+1];
            for ( int j = 0; j <= i; j++ ) lt[i][j] = dArray[index++];
        }

        return lt;
    }


    internal static string ToString( double[] dArray, string linker )
    {
        StringBuilder s = new StringBuilder();
        // Puts the linker between elements only, with none after the last; an empty array gives an
        // empty string.
        for ( int i = 0; i < dArray.Length-1; i++ )
        {
            s.Append( Numerics.ToString( dArray[i] ) );
            s.Append( linker );

        }
        if ( dArray.Length > 0 ) s.Append( Numerics.ToString( dArray[dArray.Length-1] ) );

        return s.ToString();
    }

    internal static string ToString( double[] dArray )
    {
        return ToString( dArray, ",");
    }


    internal static int Compare( double[] array1, double[] array2 )
    {
        int length1 = array1.Length;
        int length2 = array2.Length;

        // lexicographical comparison
        //
        int n = Math.Min( length1, length2 );
        // Compares element by element; if one array is a prefix of the other the shorter one is
        // less, e.g. [1,2] against [1,2,0] gives -1.
        for ( int i = 0; i < n; i++ )
        {
            int c = array1[i].CompareTo( array2[i] );
            if ( c != 0 ) return c;
        }

        // arrays are identical over the first min(length) elements
        // therefore, the shorter array compares less
        if ( length1 > length2 ) return 1;
        if ( length1 < length2 ) return -1;
        return 0;
    }



    internal static double[] New( int count, double aDouble )
    {
        double[] a = new double[count];

        // New arrays are already zero-filled, so filling is skipped for zero.
        if ( aDouble == 0.0 ) return a;

        Fill( a, aDouble );

        return a;
    }

    internal static double[][] New( int xCount, int yCount, double aDouble )
    {
         double[][] a;

         a = new double[xCount][];
         
         // Each row is a separate array of yCount values, so rows can be changed independently.
         for ( int i = 0; i < a.Length; i++ )
         {
             a[i] = New( yCount, aDouble ); 
         }

         return a; 
    }

    internal static double[,] NewMatrix( int xCount, int yCount, double aDouble )
    {
        double[,] a = new double[xCount,yCount];

        for ( int i = 0; i < xCount; i++ )
        {
            for ( int j = 0; j < yCount; j++ )
            {
                a[i,j] = aDouble;
            }
        }

        return a; 
    }

    internal static double[] ToArray( int[] iArray )
    {
        double[] dArray = new double[iArray.Length];
        for ( int i = 0; i < iArray.Length; i++ )
        {
            dArray[i] = iArray[i];
        }

        return dArray;
    }

    internal static double[] Convert( ICollection c )
    {
        double[] d = new double[c.Count];

        IEnumerator enumerator = c.GetEnumerator();
        for ( int i = 0; i < d.Length; i++ )
        {
            enumerator.MoveNext();
            // Each element is turned to text and parsed by Numerics.Convert; a null element throws
            // at ToString.
            d[i] = Numerics.Convert( enumerator.Current.ToString() );
        }

        return d;
    }

    internal static double [] SafeConvert( ICollection c )
        {
            double[] d = new double[c.Count];

            IEnumerator enumerator = c.GetEnumerator();
            for ( int i = 0; i < d.Length; i++ )
            {
                enumerator.MoveNext();
                try
                {
                    d[i] = System.Convert.ToDouble( enumerator.Current );
                }
                catch ( Exception )
                {
                     d[i] = Double.NaN;
                     continue;
                }
            }

            return d;
        }

    internal static double[] Copy( double[] dArray )
    {
        // Null passes through as null; otherwise a new array with the same values is returned.
        if ( dArray == null ) return null;

        double[] d = new double[dArray.Length];

        Array.Copy( dArray, 0, d, 0, dArray.Length );
        return d;
    }

    internal static double[] Append( double[] d1, double[] d2 )
    {
        double[] d = new double[d1.Length + d2.Length];
        Array.Copy( d1, 0, d, 0, d1.Length );
        Array.Copy( d2, 0, d, d1.Length,  d2.Length );
        return d;
    }

    internal static void Fill( double[] dArray, int from, int length, double aDouble )
    {
        // Fills positions from through from+length-1; a range past the end throws
        // IndexOutOfRangeException.
        for ( int i = from; i < from+length; i++ )
        {
            dArray[i] = aDouble;
        }
    }

    internal static void Fill( double[] dArray, double aDouble )
    {
        for ( int i = 0; i < dArray.Length; i++ )
        {
            dArray[i] = aDouble;
        }
    }



    internal static double[] ToArray( ICollection c )
    {
        double[] d = new double[c.Count];

        // Unlike Convert and SafeConvert, CopyTo does no parsing or numeric conversion of the
        // elements.
        c.CopyTo( d, 0 );
        return d;
    }
    internal static double[] SubArray( double[] dArray, Subset subset )
    {
        double[] newArray = new double[subset.Length];
        int[] subset_indices = subset.Indices;

        // The result follows the subset's index order, so repeated indices repeat values.
        for ( int i = 0; i < subset_indices.Length; i++ )
        {
            newArray[i] = dArray[subset_indices[i]];
        }

        return newArray;
    }

    internal static void ToFrequency( double[] dArray ) 
    {
        double div = 0.0;

        // Dividing by the total makes the values sum to 1, e.g. [1,3] becomes [0.25,0.75]; a zero
        // total gives NaN or infinities.
        for ( int i = 0; i < dArray.Length; i++ ) div += dArray[i];

        for ( int i = 0; i < dArray.Length; i++ )
        {
            dArray[i] = dArray[i] / div;
        }
    }

    internal static void RemoveMissing( ref double[] dArray )
    {
        IntList indexList = new IntList();

        for ( int i = 0; i < dArray.Length; i++ )
        {
            if ( !Double.IsNaN( dArray[i] ) ) indexList.Add( i );
        }

        // Replaces the caller's reference with a new array holding the non-NaN values in order.
        dArray = SubArray( dArray, new Subset( indexList.ToArray() ) );
    }


    internal static void ToFrequency( double[,] dMatrix )
    {
        double div = 0.0;
        int columns = dMatrix.GetLength( 1 );
        int rows = dMatrix.GetLength( 0 );

        // The matrix is scaled by its grand total over all cells, not per row or column.
        for ( int i = 0; i < rows; i++ )
            for ( int j = 0; j < columns; j++ )
                div += dMatrix[i,j];

        for ( int i = 0; i < rows; i++ )
            for ( int j = 0; j < columns; j++ )
            {
                dMatrix[i,j] = dMatrix[i,j]/div;
            }
    }

    internal static void ToZScore( double[] dArray )
    {
        double m, s;
        m = Mean( dArray );
        s = SD( dArray );

        // With zero spread every value equals the mean, so all become 0 instead of a division by
        // zero; otherwise, e.g. [1,2,3] with mean 2 and sample SD 1 becomes [-1,0,1].
        if ( s == 0 )
        {
            for ( int i = 0; i < dArray.Length; i++ )
            {
                dArray[i] = 0;
            }
            return;
        }

        for ( int i = 0; i < dArray.Length; i++ )
        {
            dArray[i] = (dArray[i] - m)/s;
        }
    }

    internal static void Apply( double[] dArray, FO1To1 fo )
    {
        for ( int i = 0; i < dArray.Length; i++ )
        {
            // Overwrites the input, whereas Transform below writes into a new array.
            dArray[i] = fo.Transform( dArray[i] );
        }
    }

    internal static double[] Transform( double[] dArray, FO1To1 fo )
    {
        double[] d = new double[dArray.Length];

        for ( int i = 0; i < dArray.Length; i++ )
        {
            d[i] = fo.Transform( dArray[i] );
        }

        return d;
    }

    internal static int CountIf( double[] dArray, FOdTob predicate )
    {
        int d = 0;

        for ( int i = 0; i < dArray.Length; i++ )
        {
            if ( predicate.Predicate( dArray[i] ) ) d++;
        }

        return d;
    }

    internal static int CountIf( double[] dArray, FOdTob fo, out int[] indices )
    {
        IndexSet indexSet = new IndexSet( dArray.Length );

        for ( int i = 0; i < dArray.Length; i++ )
        {
            if ( fo.Predicate( dArray[i] ) ) indexSet.Add( i );
        }

        // The returned count always equals the number of matching indices.
        indices = indexSet.ToArray();
        return indices.Length;
    }

    /// <summary>
    /// Counts values in the bins [range[i], range[i+1]], so k bounds give k-1 counts. Only the last
    /// bin is closed at both ends; every other bin is [range[i], range[i+1]).
    /// </summary>
    internal static int[] CountRange( double[] dArray, double[] range )
    {
        int[] counts = new int[range.Length-1];


        for ( int i = 0; i < range.Length-1; i++ )
        {
            // E.g. range [0,1,2] counts [0,1) then [1,2], so 2 falls in the last bin and values
            // outside [0,2] are not counted; a one-element range gives an empty result.
            FOdTob fo = new If.Between( range[i], range[i+1], 
                        (i==range.Length-2 ? If.SetOpenType.BothClose : If.SetOpenType.FirstCloseLastOpen ) );
            counts[i] = CountIf( dArray, fo );
        }

        return counts;
    }


    internal static double MinValue( double[] dArray )
    {
        return dArray[MinIndex( dArray )];
    }

    internal static int MinIndex( double[] dArray )
    {
        // Starting at Double.MaxValue with a strict comparison keeps the first minimum; an empty
        // array returns index 0, so MinValue then throws.
        double min = Double.MaxValue; 
        int index = 0;

        for ( int i = 0; i < dArray.Length; i++ )
        {
            if ( dArray[i] < min )
            {
                min = dArray[i];
                index = i;
            }
        }


        return index;
    }

    internal static double MaxValue( double[] dArray )
    {
        return dArray[MaxIndex( dArray )];
    }
    
    internal static int MaxIndex( double[] dArray )
    {
        // Starting at Double.MinValue with a strict comparison keeps the first maximum; an empty
        // array returns index 0, so MaxValue then throws.
        double max = Double.MinValue; 
        int index = 0;

        for ( int i = 0; i < dArray.Length; i++ )
        {
            if ( dArray[i] > max )
            {
                max = dArray[i];
                index = i;
            }
        }


        return index;
    }

    internal static double SumIf( double[] dArray, FOdTob predicate )
    {
        double sum = 0.0;

        for ( int i = 0; i < dArray.Length; i++ )
        {
            if ( predicate.Predicate( dArray[i] ) ) sum += dArray[i];
        }

        return sum;
    }


    internal static double Sum( double[] dArray )
    {
        double sum = 0.0;

        for ( int i = 0; i < dArray.Length; i++ )
        {
            sum += dArray[i];
        }

        return sum;
    }

    internal static double AbsSum( double[] dArray )
    {
        double sum = 0.0;

        for ( int i = 0; i < dArray.Length; i++ )
        {
            sum += Math.Abs( dArray[i] );
        }

        return sum;
    }

    internal static double Sum( double[,] dMatrix )
    {
        double sum = 0.0;
        int columns = dMatrix.GetLength( 1 );
        int rows = dMatrix.GetLength( 0 );

        for ( int i = 0; i < rows; i++ )
            for ( int j = 0; j < columns; j++ )
                sum += dMatrix[i,j];

        return sum;
    }


    internal static double[] Combine( double[] array1, double[] array2, FO2To1 fo )
    {
        // The result takes the length of array1, so array2 must have at least as many elements.
        double[] result = new double[array1.Length];

        for ( int i = 0; i < array1.Length; i++ )
        {
            result[i] = fo.Transform( array1[i], array2[i] );
        }

        return result;
    }


    internal static double InnerProduct( double[] array1, double[] array2, FO2To1 fo )
    {
        double result = 0.0;

        for ( int i = 0; i < array1.Length; i++ )
        {
            result += fo.Transform( array1[i], array2[i] );
        }

        return result;
    }

    internal static double Statistics( double[] dArray, FOnTo1 nto1 )
    {
        return nto1.Statistics( dArray );
    }


    internal static double Mean( double[] dArray )
    {
        // An empty array gives 0/0, which is NaN.
        return Sum( dArray )/dArray.Length;
    }

    internal static double Entropy( double[] dArray )
    {
        double entropy = 0.0;
        for ( int i = 0; i < dArray.Length; i++ )
        {
            // Uses the natural log and skips values at or below Numerics.VirtualZero, treating p
            // log p as 0 there, e.g. [0.5,0.5] gives ln 2, about 0.693.
            if ( !( dArray[i] <= Numerics.VirtualZero ) ) entropy += dArray[i]*Math.Log( dArray[i] );
        }
        return -1.0*entropy;

    }

    internal static double EntropyBase2( double[] dArray )
    {
        double entropy = 0.0;
        for ( int i = 0; i < dArray.Length; i++ )
        {
            // Skips only exact zeros, then rescales the natural-log sum by Numerics.Log2.
            if ( dArray[i] != 0.0 ) entropy += dArray[i]*Math.Log( dArray[i] );
        }
        return -1.0*entropy/Numerics.Log2;
    }

    internal static double Diversity( double[] dArray )
    {
        double div = 0.0;
        for ( int i = 0; i < dArray.Length; i++ )
        {
            // Returns one minus the sum of squares, e.g. [0.5,0.5] gives 0.5.
            div += dArray[i]*dArray[i];
        }

        return 1.0 - div;
    }

    internal static double Variance( double[] dArray )
    {
        double mean = Mean( dArray );

        double sumOfSquares = 0.0;
        int n = 0;
        for ( int i = 0; i < dArray.Length; i++ )
        {
            sumOfSquares += (mean - dArray[i])*(mean - dArray[i]);
            n++;
        }

        // Sample variance with an n-1 denominator, e.g. [1,2,3] gives (1+0+1)/2 = 1; a single
        // value gives 0/0, which is NaN.
        return sumOfSquares/(n-1);
    }

    internal static double SD( double[] dArray )
    {
        return Math.Sqrt( Variance( dArray ) );
    }

    internal static double Covariance( double[] array1, double[] array2 )
    {
        double mean1 = Mean( array1 );
        double mean2 = Mean( array2 );

        double sum = 0.0;
        for ( int i = 0; i < array1.Length; i++ )
        {
            sum += (array1[i]-mean1)*(array2[i]-mean2);
        }

        // Uses the same n-1 denominator as Variance, so Correlation's ratio is the Pearson
        // coefficient; array2 must be at least as long as array1.
        return sum/(array1.Length - 1);
    }

    internal static double Correlation( double[] array1, double[] array2 )
    {
        return Covariance( array1, array2 )/ 
               Math.Sqrt(Variance( array1 )*Variance( array2 ));
    }


    internal static double LeftPValue( double[] dArray, double dValue, bool sort )
    {
        if ( sort ) Array.Sort( dArray);

        // Fraction of values at or below dValue, e.g. [1,2,3,4] at 2 gives 0.5; the sort flag only
        // reorders the caller's array because CountIf scans all elements.
        return (double)CountIf( dArray, new If.LTOrEq( dValue ) )/dArray.Length;
    }

    internal static double RightPValue( double[] dArray, double dValue, bool sort )
    {
        if ( sort ) Array.Sort( dArray);

        return (double)CountIf( dArray, new If.GTOrEq( dValue ) )/dArray.Length;
    }

    internal static double TwoSidedPValue( double[] dArray, double dValue, bool sort )
    {
        if ( sort ) Array.Sort( dArray);

        double left = LeftPValue( dArray, dValue, false );
        double right = RightPValue( dArray, dValue, false );

        // Doubles the smaller tail, e.g. [1,2,3,4] at 2 gives left 0.5 and right 0.75, so 1.0.
        return Math.Min( left, right ) * 2;
    }

    internal static DoublePair CI( double[] dArray, double range, bool sort )
    {
       if ( sort ) Array.Sort( dArray);

       // Percentile positions are truncated, e.g. 100 sorted values with range 0.95 give n = 2 and
       // m = 96; the array must already be sorted or sort must be true.
       int n = (int)(dArray.Length*(1-range)/2);
       int m = (int)(dArray.Length*(1+range)/2 - 1);

        // The smaller index goes first so the pair is always lower then upper bound.
        if ( n < m )
        {
            return new DoublePair( dArray[n], dArray[m] );
        }
        else
        {
            return new DoublePair( dArray[m], dArray[n] );
        }
    }


//------------------------------------------------------- conversion functions

    public static implicit operator double[]( DoubleArray doubleArray )
    {
        // Returns the wrapped array itself, so writes through the result change this instance.
        return doubleArray.dArray;
    }

//--------------------------------------------------------------- utility
//
    struct DI : IComparable
    {
        /// <summary>
        /// Pairs an original index with its value; CompareTo orders by value only, so ties keep no
        /// fixed index order.
        /// </summary>
        internal int i1; internal double d2;

        internal DI( int i1, double d2 )
        {
            this.i1 = i1;
            this.d2 = d2;
        }

        public int CompareTo(object obj) 
        {
            // The cast throws InvalidCastException if obj is not a DI.
            DI instanceData = (DI)obj;
            return this.d2.CompareTo( instanceData.d2 );
        }


    }

//----------------------------------------------------------- String utilities
//
    public override string ToString()
    {
        return ToString( this.dArray );
    }

    internal string ToString( string linker )
    {
        return ToString( this.dArray, linker );
    }

    internal static string ToFormattedString( double[] dArray, string format )
    {
        StringBuilder s = new StringBuilder();

        for ( int i = 0; i < dArray.Length - 1; i++ )
        {
            s.Append( Numerics.ToString( dArray[i], format ) );
            // Separates values with tabs and passes the format to Numerics.ToString for each
            // element.
            s.Append( "\t" );
        }

        if ( dArray.Length > 0 )
        {
            s.Append( Numerics.ToString( dArray[dArray.Length - 1], format ) );
        }

        return s.ToString();
    }

//----------------------------------------------------------------- IComparable

    public int CompareTo( object obj )
    {
        // If obj is null or not a DoubleArray, array is null and the next line throws
        // NullReferenceException.
        DoubleArray array = obj as DoubleArray;

        return DoubleArray.Compare( this.dArray, array.dArray );
    }

}

#endregion
}
