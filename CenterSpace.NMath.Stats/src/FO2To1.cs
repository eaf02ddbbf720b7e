using System;
using System.Data.SqlTypes;

namespace CenterSpace.NMath.Stats
{
	/// <summary>
	/// The super class of function that maps a variable x to a new variable y based on an existing variable z. 
	/// <p>The new variable can be used to replace the old one or as a new variable.</p>
	/// </summary>
	[Serializable]
	internal abstract class FO2To1 
	{
		protected FO2To1() { }

		/// <summary>
		/// Performs the transformation of two single values one to another.
		/// </summary>
		/// <param name="x">Single value x.</param>
		/// <param name="y">Single value y.</param>
		/// <returns>The return value of the function.</returns>
		internal abstract double Transform (double x, double y);
	}
}
