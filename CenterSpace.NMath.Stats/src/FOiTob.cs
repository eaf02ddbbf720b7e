using System;
using System.Data.SqlTypes;

namespace CenterSpace.NMath.Stats
{
	/// <summary>
	/// The super class of predictors of a int number.
	/// </summary>
	[Serializable]
	internal abstract class FOiTob
	{
		protected FOiTob() {}

		/// <summary>
		/// Checks if an int number fits to the predictor.
		/// </summary>
		/// <param name="x">The number to be judged.</param>
		/// <returns>Whether the number fits to the predictor.</returns>
		internal abstract bool Predicate(int x);


		/// <summary>
		/// Joins multiple predictors of FOiTob in 
		/// an AND manner.
		/// </summary>
		/// <param name="array">Array of FOiTob.</param>
		/// <returns>A comined predidctor instance in FOiTob type.</returns>
		internal static FOiTob CombineByAnd(params FOiTob[] array)
		{
			return new PrivatePredicateAnd(array);
		}

		/// <summary>
		/// Joins multiple predictors of FOiTob in 
		/// an OR manner.
		/// </summary>
		/// <param name="array">Array of FOiTob.</param>
		/// <returns>A comined predidctor instance in FOiTob type.</returns>
		internal static FOiTob CombineByOr(params FOiTob[] array)
		{
			return new PrivatePredicateOr(array);
		}

		/// <summary>
		/// Joins multiple predictors of FOiTob in 
		/// an AND manner.
		/// </summary>
		private class PrivatePredicateAnd : FOiTob
		{
			private FOiTob[] array;

			internal PrivatePredicateAnd(params FOiTob[] array)
			{
				this.array = array;
			}

			internal override bool Predicate(int x)
			{
				bool bn = false;
				foreach(FOiTob obj in array) 
				{
					bn = obj.Predicate(x);
					// The check stops at the first false. An empty array yields true.
					if (!bn) return false;
				}			
				return true;
			}
		}


		/// <summary>
		/// Joins multiple predictors of FOiTob in 
		/// an OR manner.
		/// </summary>
		private class PrivatePredicateOr : FOiTob
		{
			private FOiTob[] array;

			internal PrivatePredicateOr(params FOiTob[] array)
			{
				this.array = array;
			}

			internal override bool Predicate(int x)
			{
				bool bn = true;
				foreach(FOiTob obj in array) 
				{
					bn = obj.Predicate(x);
					// The check stops at the first true. An empty array yields false.
					if (bn) return true;
				}			
				return false;
			}
		}

	}
}
