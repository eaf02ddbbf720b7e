/*
 * Static helpers shared by the statistics code. They cover array and list copying, joining a
 * collection into text, linear searches, and a uniqueness check. Two further helpers work on NMath
 * matrices and vectors: one centres each matrix column and one scales a vector in place.
 */
using System;
using System.Collections;
using System.Text;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
	internal class Functions
	{
		/// <summary>
		/// When index is in range, copies source into target without the element at index. With 5
		/// elements and index 2, source 0..1 goes to target 0..1 and source 3..4 goes to target
		/// 2..3, so target needs room for total-1 items.
		/// </summary>
		internal static void Drop( Array source, int index, Array target )
		{
			int total = source.GetLength( 0 );
			if ( index < 0 || index >= total )
			{
				source.CopyTo( target, index );
				return;
			}
			
			Array.Copy( source, 0, target, 0, index );			//0..(index-1)
			Array.Copy( source, index+1, target, index, total-1-index ); //(index+1)..(total-1)
		}

		/// <summary>
		/// Builds a new list from the elements at the subset's indices, kept in the order the
		/// indices are given.
		/// </summary>
		internal static ArrayList SubList( ArrayList list, Subset subset )
		{
			object[] target = new object[subset.Length];
			int[] indices = subset.Indices;
			for( int i=0; i < indices.Length; i++ )
			{
				target[i] = list[indices[i]];
			}

			return new ArrayList( target );
		}


		internal static String ToString( ICollection c, String linker1 )
		{
			return ToString( c, linker1, null, false );
		}

		/// <summary>
		/// Dictionary entries are written as the key, then linker2 and the value when linkElement
		/// is set and the value is non-null. Nested collections are wrapped in brackets with ","
		/// between items. For example, a→1 and b→2 joined with ";" and "=" give "a=1;b=2".
		/// </summary>
		internal static String ToString( ICollection c, String linker1, String linker2, bool linkElement )
		{
			IEnumerator it = c.GetEnumerator();
			StringBuilder sb = new StringBuilder();

			while ( it.MoveNext() )
			{
				Object obj = it.Current;
				if ( obj is DictionaryEntry )
				{
					DictionaryEntry d = (DictionaryEntry)obj;
					sb.Append( d.Key );
					if ( d.Value != null && linkElement )
					{
						sb.Append( linker2 );

						ICollection subC = d.Value as ICollection;
						if ( subC != null )
						{
							sb.Append( "[" + ToString( subC, ",", linker2, true ) + "]" );
						}
						else
						{
							sb.Append( d.Value );
						}						
					}
				}
				else
				{
					sb.Append( obj );
				}

				sb.Append( linker1 );
			}

			// Removes the trailing separator that was added after the last item.
			if ( c.Count > 0 )	sb.Remove( sb.Length-linker1.Length, linker1.Length );

			return sb.ToString();
		}

		internal static int IndexOf( ICollection c, Object obj )
		{
			if ( c == null ) return -1;

			int i = 0;
			IEnumerator it = c.GetEnumerator();
			while( it.MoveNext() )
			{
				// Compares with obj.Equals, so obj must be non-null; the result is the position in
				// enumeration order.
				if ( obj.Equals( it.Current ) ) 	return i;
				++i;
			}

			return -1;
		}

		/// <summary>
		/// Items of subC not found in c are skipped, so the result can be shorter than subC. A
		/// value repeated in c always maps to its first position.
		/// </summary>
		internal static int[] IndicesOf( ICollection c, ICollection subC )
		{
			if ( c == null || subC == null ) return new int[0];

			IntList list = new IntList();
			IEnumerator it = subC.GetEnumerator();
			while( it.MoveNext() )
			{
				int i = IndexOf( c, it.Current );
				if ( i >= 0 ) list.Add( i );
			}

			return list.ToArray();
		}

		internal static bool Contains( ICollection c, Object obj )
		{
			IEnumerator it = c.GetEnumerator();
			while( it.MoveNext() )
			{
				if ( obj.Equals( it.Current ) ) 	return true;
			}

			return false;
		}

		internal static bool IsUnique( ICollection ic )
		{
			Set set = new Set( SetType.HashSet );
			IEnumerator it = ic.GetEnumerator();
			while( it.MoveNext() )
			{
				// Any return from Set.Add other than 1 is treated as a repeated element.
				if ( set.Add(it.Current) != 1 ) return false;
			}

			return true;
		}

		public static DoubleMatrix CenterData( DoubleMatrix X )
		{
			DoubleMatrix newX = (DoubleMatrix)X.Clone();	

			//Center the input data
			for( int i=0; i < X.Cols; i++ )
			{
				// Means are read from X while the writes go to newX.
				double mean = NMathFunctions.Mean( X.Col(i) );

				for( int j=0; j < X.Rows; j++ )
				{
					newX[j,i] = (newX[j,i] - mean);
				}
			}
			return newX;
		}

		public static void Normalize( DoubleVector x )
		{
			if ( x == null || x.Length == 0 ) return;

			// Divides by the Euclidean norm in place; an all-zero vector turns every element into
			// NaN, because 0/0 gives NaN.
			double total = Math.Sqrt( NMathFunctions.Dot(x,x) );
			for( int i=0; i < x.Length; i++ )
			{
				x[i] = x[i] / total;
			}
		}		
	}
}
