namespace CenterSpace.NMath.Stats {

    #region Using Directives

    using System;
    using System.Collections;
    using System.Text;
    using CenterSpace.NMath.Core;

    #endregion  // Using Directives

    /// <remarks>
    /// This class is for internal use only. It implements IComparable so we
    /// can sort a MultiDictionary with arrays as keys, and it defines
    /// GetHashCode() and Equals() so that arrays can be used as keys in
    /// non-sorted sets
    /// </remarks>
    internal class IntArray : IComparable {

        /// <summary>
        /// Create an IntArray from an int[].  If sort is true, sort the int[].
        /// </summary>
        internal IntArray( int[] iArray ) {
            // The caller's array is held, not copied. Later writes to it change this key's
            // equality, order and hash.
            this.iArray = iArray;
        }

        internal IntArray( int[] iArray, bool sort ) {
            this.iArray = iArray;
            // Sorting happens in place on the caller's array, since it is not copied.
            if ( sort ) Array.Sort( this.iArray );
        }

        private int[] iArray;

        /// <summary>
        /// -1 marks the hash as not yet computed. An array whose real hash is -1 is simply rehashed
        /// on every call. The cached value goes stale if the wrapped array is changed, so a key
        /// must not be changed after it is hashed.
        /// </summary>
        private int hashCode = -1;

        public static implicit operator int[]( IntArray intArray ) {
            // Hands out the wrapped array itself, so writes through it change this key.
            return intArray.iArray;
        }
        public override int GetHashCode() {
            if ( hashCode == -1 ) {
                hashCode = GetHashCode( iArray );
            }
            return hashCode;
        }

        public override bool Equals( object obj ) {
            IntArray other = obj as IntArray;
            return Equals( iArray, other.iArray );
        }

        public override string ToString() {
            return Functions.ToString( iArray, "," );
        }

        public int CompareTo( object obj ) {
            IntArray other = obj as IntArray;
            // Lexicographic order, where a proper prefix sorts before the longer array. {1, 2} <
            // {1, 2, 0} and {1, 3} > {1, 2, 5}.
            return Compare( iArray, other.iArray );
        }

        internal static int GetHashCode( int[] iArray ) {
            int hash = 0;
            for ( int i = 0; i < iArray.Length; i++ ) {
                // -1 is hashed as 255, and the product wraps silently on overflow. Example: {1, 2}
                // gives (0*37+1)*37+2 = 39, and {-1} gives 255.
                int value = ( iArray[i] == -1 ) ? 255 : iArray[i];
                hash = hash * 37 + value;
            }
            return hash;
        }

        internal static int[] Merge( int[][] iArray ) {
            int totalLength = 0;
            for ( int i = 0; i < iArray.Length; i++ ) {
                totalLength += iArray[i].Length;
            }
            int[] result = new int[totalLength];
            int start = 0;
            for ( int k = 0; k < iArray.Length; k++ ) {
                // Concatenates the arrays in order. {{1, 2}, {3}} gives {1, 2, 3}.
                Array.Copy( iArray[k], 0, result, start, iArray[k].Length );
                start += iArray[k].Length;
            }
            return result;
        }

        internal static int[] Append( int[] iArray, int i ) {
            int len = iArray.Length;
            int[] result = new int[len + 1];
            Array.Copy( iArray, 0, result, 0, len );
            result[len] = i;
            return result;
        }

        internal static int[] DropAt( int[] iArray, int index ) {
            int len = iArray.Length;
            // An out-of-range index returns the same instance, not a copy. Otherwise {5, 6, 7} at
            // index 1 gives a new {5, 7}.
            if ( index < 0 || index >= len )
                return iArray;
            int[] result = new int[len - 1];
            Array.Copy( iArray, 0, result, 0, index );
            Array.Copy( iArray, index + 1, result, index, len - 1 - index );
            return result;
        }

        internal static int ToInt32( int[] iArray ) {
            if ( iArray.Length >= 32 ) {
                throw new ArgumentException( "Invalid int array - size larger than 32!" );
            }
            int result = 0;
            // Element 0 becomes the lowest bit, and any nonzero element counts as a 1. {1, 1, 0,
            // 0, 0} gives 3. Lengths of 32 or more are rejected.
            for ( int i = iArray.Length - 1; i >= 0; i-- ) {
                result <<= 1;
                result += ( iArray[i] == 0 ) ? 0 : 1;
            }
            return result;
        }

        internal static int Replace( int[] c, int aInt, int bInt ) {
            int result = 0;
            // Changes c in place and returns how many elements were replaced.
            for ( int i = 0; i < c.Length; i++ ) {
                if ( c[i] == aInt ) {
                    c[i] = bInt;
                    result++;
                }
            }
            return result;
        }

        /// <summary>
        /// Creates an array of specified length from an int value.
        /// </summary>
        /// <remarks>
        /// A 1 in the result array indicates that a particular a particular
        /// bit in argument int is "on".
        /// </remarks>
        /// <param name="iValue">the int value</param>
        /// <param name="length">length of the result array</param>
        /// <returns>the int array representation</returns>
        /// <example>
        /// <code>
        /// int[] i = IntArray.ToArray(3,5);  // return new int[] { 1, 1, 0, 0, 0 );
        /// </code>
        /// </example>
        internal static int[] ToArray( int iValue, int length ) {
            if ( length > 32 ) {
                throw new ArgumentException( "Invalid int array - size larger than 32!" );
            }
            int[] result = new int[length];
            for ( int i = 0; i < length; i++ ) {
                // Bit i of iValue goes to result[i], so only the low length bits are read.
                result[i] = ( iValue >> i ) & 1;
            }
            return result;
        }

        internal static void Reverse( int[] iArray ) {
            // Reads come from a copy because the in-place writes would overwrite values still to
            // be read.
            int[] temp = Copy( iArray );
            for ( int i = 0; i < iArray.Length; i++ ) {
                iArray[i] = temp[iArray.Length - i - 1];
            }
        }

        internal static string ToString( int[] iArray, string linker ) {
            StringBuilder builder = new StringBuilder();
            // No linker follows the last element, and an empty array gives "". {1, 2, 3} with ","
            // gives "1,2,3".
            for ( int i = 0; i < iArray.Length - 1; i++ ) {
                builder.Append( iArray[i] );
                builder.Append( linker );
            }
            if ( iArray.Length > 0 ) {
                builder.Append( iArray[iArray.Length - 1] );
            }
            return builder.ToString();
        }
        internal static string ToString( int[] iArray ) {
            return ToString( iArray, "," );
        }

        internal static bool Equals( int[] array1, int[] array2 ) {
            if ( array1.Length != array2.Length ) {
                return false;
            }
            for ( int i = 0; i < array1.Length; i++ ) {
                if ( array1[i] != array2[i] ) {
                    return false;
                }
            }
            return true;
        }

        internal static int Compare( int[] array1, int[] array2 ) {
            int length1 = array1.Length, length2 = array2.Length;
            for ( int i = 0, length = Math.Min( length1, length2 ); i < length; i++ ) {
                int cmp = array1[i].CompareTo( array2[i] );
                if ( cmp != 0 )
                    return cmp;
            }
            if ( length1 > length2 )
                return 1;
            if ( length1 < length2 )
                return -1;
            return 0;
        }

        /// <summary>
        /// Create an int array, inilialized to aInt
        /// </summary>
        /// <param name="count">array size</param>
        /// <param name="aInt">value for each element</param>
        /// <returns>new initialized array</returns>
        internal static int[] New( int count, int aInt ) {
            int[] result = new int[count];
            // New int arrays are already zeroed, so the fill is skipped.
            if ( aInt == 0 )
                return result;
            Fill( result, aInt );
            return result;
        }

        /// <summary>
        /// Create a 2-D int array, inilialized to aInt
        /// </summary>
        /// <param name="xCount">x-size</param>
        /// <param name="yCount">y-size</param>
        /// <param name="aInt">value for each element</param>
        /// <returns>new initialized 2-D array</returns>
        internal static int[][] New( int xCount, int yCount, int aInt ) {
            int[][] result = new int[xCount][];
            for ( int i = 0; i < result.Length; i++ ) {
                result[i] = New( yCount, aInt );
            }
            return result;
        }

        /// <summary>
        /// Create a 2-D int array, inilialized to aInt
        /// </summary>
        /// <param name="xCount">x-size</param>
        /// <param name="yCount">y-size</param>
        /// <param name="aInt">value for each element</param>
        /// <returns>new initialized 2-D array</returns>
        internal static int[,] NewMatrix( int xCount, int yCount, int aInt ) {
            int[,] result = new int[xCount, yCount];
            for ( int i = 0; i < xCount; i++ ) {
                for ( int j = 0; j < yCount; j++ ) {
                    result[i, j] = aInt;
                }
            }
            return result;
        }

        /// <summary>
        /// Convert a collection to an array
        /// </summary>
        /// <param name="c">collection to convert</param>
        /// <returns>array</returns>
        internal static int[] Convert( ICollection c ) {
            int[] result = new int[c.Count];
            IEnumerator e = c.GetEnumerator();
            for ( int i = 0; i < result.Length; i++ ) {
                e.MoveNext();
                // Each item goes through System.Convert.ToInt32, so other numeric types and
                // numeric strings are accepted.
                result[i] = System.Convert.ToInt32( e.Current );
            }
            return result;
        }

        /// <summary>
        /// Fill array with a value
        /// </summary>
        /// <param name="iArray">array to fill</param>
        /// <param name="from">starting index</param>
        /// <param name="length">number of elements to fill</param>
        /// <param name="aInt">value to fill with</param>
        internal static void Fill( int[] iArray, int from, int length, int aInt ) {
            // from + length must not exceed the array length. A length of 0 writes nothing.
            for ( int i = from; i < from + length; i++ ) {
                iArray[i] = aInt;
            }
        }

        /// <summary>
        /// Fill the whole array with a value
        /// </summary>
        /// <param name="iArray">array to fill</param>
        /// <param name="aInt">value to fill with</param>
        internal static void Fill( int[] iArray, int aInt ) {
            Fill( iArray, 0, iArray.Length, aInt );
        }

        /// <summary>
        /// Copy an array
        /// </summary>
        /// <param name="iArray">the array to copy</param>
        /// <returns>array copy</returns>
        internal static int[] Copy( int[] iArray ) {
            if ( iArray == null ) {
                return null;
            }
            int[] resultArray = new int[iArray.Length];
            Array.Copy( iArray, resultArray, iArray.Length );
            return resultArray;
        }

        /// <summary>
        /// Copy a matrix
        /// </summary>
        /// <param name="iMatrix">the matrix to copy</param>
        /// <returns>matrix copy</returns>
        internal static int[,] Copy( int[,] iMatrix ) {
            if ( iMatrix == null ) {
                return null;
            }
            int[,] resultMatrix = new int[iMatrix.GetLength( 0 ), iMatrix.GetLength( 1 )];
            // Copies all elements of the rectangular array in one call, row by row.
            Array.Copy( iMatrix, resultMatrix, iMatrix.Length );
            return resultMatrix;
        }

        /// <summary>
        /// Count the number of elements satisfying a predicate
        /// </summary>
        /// <param name="iArray">collection to search</param>
        /// <param name="predicate">predicate to test</param>
        /// <returns>count</returns>
        internal static int CountIf( int[] iArray, FOiTob predicate ) {
            int count = 0;
            for ( int i = 0; i < iArray.Length; i++ ) {
                if ( predicate.Predicate( iArray[i] ) ) {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Count the number of elements satisfying a predicate
        /// </summary>
        /// <param name="iArray">collection to search</param>
        /// <param name="fo">predicate to apply</param>
        /// <param name="indices">indices of satisfying elements</param>
        /// <returns>count</returns>
        internal static int CountIf( int[] iArray, FOiTob fo,
            out int[] indices ) {
            // The IndexSet is sized to Length, which bounds the largest index it can hold.
            IndexSet result = new IndexSet( iArray.Length );
            for ( int i = 0; i < iArray.Length; i++ ) {
                if ( fo.Predicate( iArray[i] ) ) {
                    result.Add( i );
                }
            }
            indices = result.ToArray();
            return indices.Length;
        }

        /// <summary>
        /// Create an array of ints indexed from 0 to length-1
        /// </summary>
        /// <param name="length">size of the array</param>
        /// <returns>indexed array</returns>
        internal static int[] Index( int length ) {
            return Index( 0, length );
        }

        /// <summary>
        /// Create an array of ints indexed from startIndex to
        /// startIndex+length-1,
        /// INCREMENTED BY one
        /// </summary>
        /// <param name="length">size of the indexed array</param>
        /// <param name="startIndex"></param>
        /// <returns>indexed array</returns>
        internal static int[] Index( int startIndex, int length ) {
            int[] indices = new int[length];
            for ( int i = 0; i < length; i++ ) {
                indices[i] = i + startIndex;
            }
            return indices;
        }

        /// <summary>
        /// Create an array of ints indexed from startIndex to
        /// startIndex+length-1,
        /// INCREMENTED BY stepSize
        /// </summary>
        /// <param name="length">size of the indexed array</param>
        /// <param name="startIndex"></param>
        /// <param name="stepSize"></param>
        /// <returns>indexed array</returns>
        internal static int[] Index( int startIndex, int length, int stepSize ) {
            int[] indices = new int[length];
            for ( int i = 0; i < length; i++ ) {
                // Index(2, 4, 3) gives {2, 5, 8, 11}.
                indices[i] = i * stepSize + startIndex;
            }
            return indices;
        }

        /// <summary>
        /// Create an array from a collection.
        /// </summary>
        /// <param name="c">collection to convert.</param>
        /// <returns>int array</returns>
        internal static int[] ToArray( ICollection c ) {
            int[] result = new int[c.Count];
            // Unlike Convert, items are not converted. CopyTo into int[] throws if an item is not
            // a boxed int.
            c.CopyTo( result, 0 );
            return result;
        }

        internal static int[] ToArray( double[] dArray ) {
            int[] ia = new int[dArray.Length];
            for ( int i = 0; i < dArray.Length; i++ ) {
                // The cast truncates toward zero: 2.9 gives 2 and -2.9 gives -2.
                ia[i] = (int) dArray[i];
            }
            return ia;
        }

        /// <summary>
        /// Get a sub-array.
        /// </summary>
        /// <param name="iArray">array</param>
        /// <param name="subset">subset determining the sub-array</param>
        /// <returns>subarray</returns>
        internal static int[] SubArray( int[] iArray, Subset subset ) {
            int[] subArray = new int[subset.Length];
            int[] subIndices = subset.Indices;
            for ( int i = 0; i < subIndices.Length; i++ ) {
                subArray[i] = iArray[subIndices[i]];
            }
            return subArray;
        }

        /// <summary>
        /// Merge two int arrays
        /// </summary>
        /// <param name="i1">first int array</param>
        /// <param name="i2">second int array</param>
        /// <returns>merged array</returns>
        internal static int[] Merge( int[] i1, int[] i2 ) {
            int[] result = new int[i1.Length + i2.Length];
            Array.Copy( i1, 0, result, 0, i1.Length );
            Array.Copy( i2, 0, result, i1.Length, i2.Length );
            return result;
        }

        internal static void Shuffle( int[] iArray ) {
            RandGenMTwist rand = new RandGenMTwist();
            Shuffle( iArray, rand );
        }

        internal static void Shuffle( int[] iArray, int preserveNo ) {
            RandGenMTwist rand = new RandGenMTwist();
            Shuffle( iArray, preserveNo, rand );
        }

        internal static void Shuffle( int[] iArray, RandGenMTwist rand ) {
            for ( int i = 0; i < iArray.Length; i++ ) {
                // Position i swaps with a position from i onward, and positions before i are never
                // touched again.
                int k = rand.Next( i, iArray.Length - 1 );
                int ki = iArray[i];
                int kj = iArray[k];
                iArray[i] = kj;
                iArray[k] = ki;
            }
        }

        internal static void Shuffle( int[] iArray, int preserveNo, RandGenMTwist rand ) {
            // Moves whole blocks of preserveNo consecutive elements, keeping each block's inner
            // order. The last Length % preserveNo elements are never moved. With Length 10 and
            // preserveNo 3, n is 3 and element 9 stays put. preserveNo 0 throws
            // DivideByZeroException.
            int n = iArray.Length/preserveNo;
            for ( int i = 0; i < n; i++ ) {
                int k = rand.Next( i, n );
                // Block i is saved first because the next copy overwrites it with block k.
                int[] temp = new int[preserveNo];
                Array.Copy( iArray, i*preserveNo, temp, 0, preserveNo );
                Array.Copy( iArray, k*preserveNo, iArray, i*preserveNo,
                    preserveNo );
                Array.Copy( temp, 0, iArray, k*preserveNo, preserveNo );
            }
        }

        internal static bool IsPermutation( int[] iArray ) {
            // Works on a copy so the caller's order is kept. True only if the array holds each of
            // 0 to Length-1 exactly once, and an empty array gives true.
            int[] tempArray = Copy( iArray );
            Array.Sort( tempArray );
            for ( int i = 0; i < tempArray.Length; i++ ) {
                if ( tempArray[i] != i ) {
                    return false;
                }
            }
            return true;
        }

        internal static int MinValue( int[] iArray ) {
            return iArray[MinIndex( iArray )];
        }

        internal static int MinIndex( int[] iArray ) {
            int min = int.MaxValue;
            // Returns the first index on ties. On an empty array it returns 0, so MinValue then
            // throws IndexOutOfRangeException.
            int index = 0;
            for ( int i = 0; i < iArray.Length; i++ ) {
                if ( iArray[i] < min ) {
                    min = iArray[i];
                    index = i;
                }
            }
            return index;
        }

        internal static int MaxValue( int[] iArray ) {
            return iArray[MaxIndex( iArray )];
        }

        internal static int MaxIndex( int[] iArray ) {
            int max = int.MinValue;
            // Returns the first index on ties. On an empty array it returns 0, so MaxValue then
            // throws IndexOutOfRangeException.
            int index = 0;
            for ( int i = 0; i < iArray.Length; i++ ) {
                if ( iArray[i] > max ) {
                    max = iArray[i];
                    index = i;
                }
            }
            return index;
        }

        /// <summary>
        /// Sum all the elements of an array.
        /// </summary>
        /// <param name="iArray">int array</param>
        /// <returns>int</returns>
        internal static int Sum( int[] iArray ) {
            int sum = 0;
            for ( int i = 0; i < iArray.Length; i++ ) {
                // The total wraps silently on overflow.
                sum += iArray[i];
            }
            return sum;
        }

        internal static int Sum( int[,] iMatrix ) {
            int sum = 0;
            for ( int i = 0; i < iMatrix.GetLength( 0 ); i++ ) {
                for ( int j = 0; j < iMatrix.GetLength( 1 ); j++ ) {
                    sum += iMatrix[i, j];
                }
            }
            return sum;
        }

        /// <summary>
        /// Sum all the elements of an array.
        /// </summary>
        /// <param name="iArray">int array</param>
        /// <returns>int</returns>
        static internal int SumIf( int[] iArray ) {
            int sum = 0;
            for ( int i = 0; i < iArray.Length; i++ ) {
                sum += iArray[i];
            }
            return sum;
        }

        static internal int SumIf( int[] iArray, FOiTob predicate ) {
            int sum = 0;
            for ( int i = 0; i < iArray.Length; i++ ) {
                if ( predicate.Predicate( iArray[i] ) ) {
                    sum += iArray[i];
                }
            }
            return sum;
        }

        /// <summary>
        /// Returns a new collection with unique values.
        /// </summary>
        /// <param name="iArray">int array</param>
        /// <returns>array</returns>
        internal static int[] Unique( int[] iArray ) {
            Set s = new Set( iArray, SetType.SortedSet );
            return ToArray( s.Keys );
        }

        internal static int[] ReverseSelect( int[] total, int[] selected ) {
            Set totalSet = new Set( total, SetType.SortedSet );
            Set selectedSet = new Set( selected, SetType.SortedSet );
            return ToArray( Set.Difference( totalSet, selectedSet ).Keys );
        }

        internal static int[] ReverseSelect( int totalNumber, int[] selected ) {
            // Returns the values of 0 to totalNumber-1 that are not in selected.
            Set totalSet = new Set( Index( totalNumber ), SetType.SortedSet );
            Set selectedSet = new Set( selected, SetType.SortedSet );
            return ToArray( Set.Difference( totalSet, selectedSet ).Keys );
        }

        /// <summary>
        /// Ranks are 0-based. Equal values get consecutive ranks in order of appearance. Example:
        /// {30, 10, 30} gives {1, 0, 2}, and with reverse it gives {1, 2, 0}.
        /// </summary>
        internal static int[] Rank( IList aList, bool reverse ) {
            Set aSet = new Set( aList, SetType.SortedMultiSet );
            SortedList indexList = aSet.ToSortedList();
            int startIndex = 0;
            // Turns each value's count into the first rank for that value (a running total).
            // Counts {10:1, 30:2} become starts {10:0, 30:1}.
            for ( int i = 0; i < indexList.Count; i++ ) {
                int temp = startIndex;
                startIndex += ( (Integer) indexList.GetByIndex( i ) ).IntValue;
                indexList.SetByIndex( i, temp );
            }
            int[] rank = new int[aList.Count];
            for ( int i = 0; i < aList.Count; i++ ) {
                object temp = aList[i];
                int index = (int) indexList[temp];
                rank[i] = index;
                // The next occurrence of the same value takes the following rank.
                indexList[temp] = index + 1;
            }
            if ( reverse ) {
                for ( int i = 0; i < aList.Count; i++ ) {
                    rank[i] = aList.Count - rank[i] - 1;
                }
            }
            return rank;
        }
    }
}
