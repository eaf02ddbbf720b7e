using System;
using System.Data.SqlTypes;

namespace CenterSpace.NMath.Stats
{
	/// <summary>
	/// The super class of function that maps a variable x to a new variable y. 
	/// The new variable can be used to replace the old one or as a new variable.
	/// </summary>
	[Serializable]
	internal abstract class FO1To1
	{
		protected FO1To1() { }

		/// <summary>
		/// Combine multiple functions of FO1To1 in a nested manner.
		/// The order of input functions in the array will be the order taken to execute.
		/// </summary>
		/// <param name="fos">An array of functions of FO1To1.</param>
		/// <returns>A new function FO1To1 is returned.</returns>
		internal static FO1To1 Combine(params FO1To1[] fos)
		{
			// The array is kept by reference, not copied, so changing it later changes the
			// combined function.
			return new Private1to1( fos );
		}

		/// <summary>
		/// Combines FO1To1 functions so that the output of each
		/// one goes into the next one for actual calculation.
		/// </summary>
		private class Private1to1 : FO1To1
		{
			private FO1To1[] fos;

			internal Private1to1(params FO1To1[] fos)
			{
				this.fos = fos;
			}

			internal override double Transform(double x)
			{
				double x1 = x;
				// The functions are applied in array order, so Combine(a, b) computes b(a(x)). An
				// empty array returns x unchanged.
				foreach (FO1To1 fo in fos)
					x1 = fo.Transform( x1 );
				return x1;
			}

			internal override string GetRepresentation(string v)
			{
				string v1 = (string)v.Clone();
				// Representations nest in the same order as Transform, so the last function ends
				// up outermost.
				foreach(FO1To1 fo in fos)
					v1 = fo.GetRepresentation( v1 );
				return v1;
			}

		}

		/// <summary>
		/// Performs the transformation of a single value to single value.
		/// </summary>
		/// <param name="x">A single value.</param>
		/// <returns>The new value.</returns>
		internal abstract double Transform(double x);

		/// <summary>
		/// Gets a textual representation of the function applied to v.
		/// </summary>
		/// <param name="v">string</param>
		/// <returns>string</returns>
		internal abstract string GetRepresentation(string v);
	}
}
