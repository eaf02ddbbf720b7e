/*
 * Holds string- or object-keyed settings in sorted key order and reads them back as typed values.
 * Index and Load build instances, and Add is overridden so a repeated key replaces the earlier
 * value instead of throwing, which Index, Load and Clone all rely on. The required getters first
 * check for the key, so a missing key and a bad conversion give different messages. The getters
 * that take a default return it when the key is missing, and conversion errors are not caught
 * there. The array getters return an empty array when the key is missing.
 */
using System;
using System.Collections;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
	[Serializable]
	internal class Dictionary: SortedList
	{		
		/// <summary>
		/// Maps each element of the sorted set built from c to its position, so sorted values b, a,
		/// c become a→0, b→1, c→2.
		/// </summary>
		internal static Dictionary Index( ICollection c )
		{
			Set set = new Set( c, SetType.SortedSet );
			Dictionary dic = new Dictionary();
			int index = 0;
			for( int i=0; i < set.Count; i++ )
			{
				dic.Add( set[i], index++ );
			}
			return dic;
		}

		internal static Dictionary Load( string script )
		{
			string[] strs = StringArray.ParseStatement( script );
			Dictionary dic = new Dictionary();
			for( int i=0; i < strs.Length; i++ )
			{
				// The first "=" splits name from value, so "x = a=b" yields key "x" and value
				// "a=b"; statements with no "=" or starting with "=" are skipped, and a later
				// repeat of a name overwrites the earlier one.
				int j = strs[i].IndexOf( "=" );
				if ( j > 0 )
				{
					string name = strs[i].Substring( 0, j );
					string value = strs[i].Substring( j+1 );
					dic.Add( name.Trim(), value.Trim() );
				}
			}

			return dic;
		}
		
		/// <summary>
		/// Reading a missing key returns null, because that is how SortedList's indexer behaves,
		/// rather than throwing.
		/// </summary>
		internal object this[object key]
		{
			get
			{
				return base[key];
			}

			set
			{
				object obj = base[key];

				if ( obj == null )
				{
					base.Add( key, value );
				}
				else
				{
					base[key] = value;
				}
			}
		}
		
		public override void Add( object key, object val )
		{
			if ( base.ContainsKey( key ) ) 
			{
				base[key] = val;
			}
			else
			{
				base.Add( key, val );
			}
		}


		internal string[] StringKeys { get { return StringArray.ToArray( this.Keys ); } }
		
		internal int[] IntKeys
		{
			get
			{
				int[] ks = new int[this.Count];
				for( int i=0; i < this.Count; i++ ) ks[i] = (int)this.GetKey(i);
				return ks;
			}
		}

		internal object GetValue( object key, object defaultValue )
		{
			object value = base[key];
			return value!=null ? value : defaultValue;
		}

		private object GetValue( object key )
		{
			object value = base[key];
			if ( value == null ) throw new Exception( "The following field is required:" + key.ToString() );

			return value;
		}

		internal int GetIntValue( object key )
		{
			// Called only for its exception, so a missing key reports "required" before the
			// conversion is tried.
			GetValue(key);
			try
			{
				// Convert.ToInt32 rounds a boxed double, so 2.5 becomes 2, but it throws on the
				// string "2.5".
				return Convert.ToInt32(base[key]);
			}
			catch( Exception )
			{
				throw new Exception( "Numeric value is required for field:" + key.ToString() );
			}
		}

		internal int GetIntValue( object key, int defaultValue )
		{
			object value = base[key];
			// Unlike the one-argument overload, a value that can't be converted throws the raw
			// conversion exception.
			return value==null ? defaultValue : Convert.ToInt32(value);
		}
		
		internal double GetDoubleValue( object key )
		{
			GetValue(key);
			try
			{
				return Convert.ToDouble(base[key]);
			}
			catch ( Exception )
			{
				throw new Exception( "Numeric value is required for field:" + key.ToString() );
			}
		}

		internal double GetDoubleValue( object key, double defaultValue )
		{
			object value = base[key];
			return value==null ? defaultValue : Convert.ToDouble(value);
		}

		internal bool GetBoolValue( object key )
		{
			GetValue(key);
			try
			{
				return Convert.ToBoolean(base[key]);
			}
			catch ( Exception )
			{
				throw new Exception( "Boolean value is required for field:" + key.ToString() );
			}
		}

		internal bool GetBoolValue( object key, bool defaultValue )
		{
			object value = base[key];
			return value==null ? defaultValue : Convert.ToBoolean(value);
		}
		
		internal string GetStringValue( object key )
		{
			GetValue(key);
			try
			{
				return Convert.ToString(base[key]);
			}
			catch ( Exception )
			{
				throw new Exception( "String value is required for field:" + key.ToString() );
			}
		}

		internal string GetStringValue( object key, string defaultValue )
		{
			object value = base[key];
			return value==null ? defaultValue : value.ToString();
		}

		internal int[] GetIntArrayValue( object key )
		{
			object value = base[key];
			if ( value == null )  return new int[0];

			// An int[] value is returned as the stored instance, so changes to the result change
			// the entry.
			if ( value is int[] )	return (int[])value;

			try
			{
				// Any other value is turned into text and split on whitespace, commas, semicolons
				// and parentheses.
				string[] strs = StringArray.Split( value.ToString(), " \t\r\n,;()" );
				return IntArray.Convert( strs );
			}
			catch( Exception )
			{
				throw new Exception( "Numeric array value is required for field:" + key.ToString() );
			}
		}

		internal double[] GetDoubleArrayValue( object key )
		{
			object value = base[key];
			if ( value == null )  return new double[0];

			if ( value is double[] )	return (double[])value;

			try
			{
				string[] strs = StringArray.Split( value.ToString(), " \t\r\n,;()" );
				return DoubleArray.Convert( strs );
			}
			catch( Exception )
			{
				throw new Exception( "Numeric array value is required for field:" + key.ToString() );
			}
		}

		internal string[] GetStringArrayValue( object key )
		{
			object value = base[key];
			if ( value == null )  return new string[0];

			// Unlike the numeric array getters, there is no conversion step here that can fail.
			if ( value is string[] )
			{
				return (string[])value;
			}
			else
			{
				return StringArray.Split( value.ToString(), " \t\r\n,;()" );
			}
		}

		/// <summary>
		/// Reads a table written as nested parentheses, one group per row; every row must have as
		/// many cells as the first row, and rows are stacked top to bottom before the DataFrame is
		/// built.
		/// </summary>
		internal DataFrame GetDataFrame( object key, bool hasHeader, bool hasRowKey, bool parse )
		{
			string s = GetStringValue( key ); //eg. ((a,b), (c,d), (e,f))
			s = s.TrimStart( new char[]{'\r', '\n', ' ', '\t', ',', ';'} );
			s = s.TrimEnd( new char[]{'\r', '\n', ' ', '\t', ',', ';'} );

			// Text of two characters or fewer, including "()", is rejected. So the empty-frame
			// return below is reached only when the inner text yields no rows or no cells.
			if ( s.Length <= 2 || s[0] != '(' || s[s.Length-1] != ')' )
			{
				throw new Exception( "Table value is expected for field:" + key );
			}

			s = s.Substring( 1, s.Length-2 );
			// Split2 must keep each parenthesised row as one item, because each item is checked
			// below for its own opening and closing brackets.
			string[] ss = StringArray.Split2( s, " \r\n\t,;" );
			int rowCount = ss.Length;
			int colCount = 0;
			Table table = new Table();				
		
			for( int i=0; i < rowCount; i++ )
			{
				string row = ss[i];//eg.  (a, b)
				if ( row.Length <= 2 || row[0] != '(' || row[row.Length-1] != ')' )
				{
					throw new Exception( "Table value is expected for field:" + key );
				}
				row = row.Substring( 1, row.Length-2 );
				string[] values = StringArray.Split2( row, " \r\n\t,;" );

				if ( i == 0 )
				{
					colCount = values.Length;
				}
				else
				{
					if ( values.Length != colCount )
					{
						throw new Exception( "Table value is expected for field:" + key );
					}
				}

				table.Add( DirectionType.Bottom, values );
			}

			if ( rowCount == 0 || colCount == 0 ) return new DataFrame();

			return new DataFrame( table, hasHeader, hasRowKey, parse );
		}

		public override string ToString()
		{
			string newline = "\r\n";
			// Entries are written as key=value, separated by ";" and a line break, with collection
			// values in brackets.
			return Functions.ToString( this, ";"+newline, "=", true );
		}

		internal string ToString( string itemLinker, string keyValueLinker )
		{
			return Functions.ToString( this, itemLinker, keyValueLinker, true );
		}

		public override Object Clone()
		{
			// Shallow copy: entries are copied, but the keys and values they reference are not.
			Dictionary dic = new Dictionary();
			foreach( DictionaryEntry entry in this ) dic.Add( entry.Key, entry.Value );
			return dic;
		}
	}
}
