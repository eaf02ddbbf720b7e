using System;
using System.Data.SqlTypes;

namespace CenterSpace.NMath.Stats
{
	/// <summary>
	/// The super class of n variabes to 1 Function. 
	/// The new variable can be used to replace the old one or as a new variable.
	/// </summary>
	[Serializable]
	internal abstract class FOnTo1
	{
		protected FOnTo1() { }
		
		/// <summary>
		/// Takes as input an array of double, Calculate a stat on the input array.
		/// </summary>
		/// <param name="dArray">Double array</param>
		/// <returns>double</returns>
		internal abstract double Statistics(double[] dArray);

		internal abstract string Name
		{
			get;
		}

	}
}
