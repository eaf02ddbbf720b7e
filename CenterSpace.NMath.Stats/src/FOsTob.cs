using System;
using System.Data.SqlTypes;

namespace CenterSpace.NMath.Stats
{
	/// <summary>
	/// The super class of predictors of a string target
	/// </summary>
	[Serializable]
	internal abstract class FOsTob
	{
		protected FOsTob() {}

		/// <summary>
		/// Checks if a target fits to the predictor.
		/// </summary>
		/// <param name="x">The string target to be judged.</param>
		/// <returns>Whether the target fits to the predictor.</returns>
		internal abstract bool Predicate(string x);

		/// <summary>
		/// Joins multiple predictors of FOsTob in 
		/// an AND manner.
		/// </summary>
		/// <param name="array">Array of FOsTob.</param>
		/// <returns>A comined predidctor instance in FOsTob type.</returns>
		internal static FOsTob CombineByAnd(params FOsTob[] array)
		{
			return new PrivatePredicateAnd(array);
		}
		
		/// <summary>
		/// Joins multiple predictors of FOsTob in 
		/// an OR manner.
		/// </summary>
		/// <param name="array">Array of FOsTob.</param>
		/// <returns>A comined predidctor instance in FOsTob type.</returns>
		internal static FOsTob CombineByOr(params FOsTob[] array)
		{
			return new PrivatePredicateOr(array);
		}

		/// <summary>
		/// Joins multiple predictors of FOsTob in 
		/// an AND manner.
		/// </summary>
		private class PrivatePredicateAnd : FOsTob
		{
			private FOsTob[] array;

			internal PrivatePredicateAnd(params FOsTob[] array)
			{
				this.array = array;
			}

			internal override bool Predicate(string x)
			{
				bool bn = false;
				foreach(FOsTob obj in array) 
				{
					bn = obj.Predicate(x);
					// The check stops at the first false. An empty array yields true.
					if (!bn) return false;
				}			
				return true;
			}
		}


		/// <summary>
		/// Joins multiple predictors of FOsTob in 
		/// an OR manner.
		/// </summary>
		private class PrivatePredicateOr : FOsTob
		{
			private FOsTob[] array;

			internal PrivatePredicateOr(params FOsTob[] array)
			{
				this.array = array;
			}

			internal override bool Predicate(string x)
			{
				bool bn = true;
				foreach(FOsTob obj in array) 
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
